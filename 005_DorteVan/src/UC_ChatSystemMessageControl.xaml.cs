/*
 * A chat row for a system message that decides whether the current user may delete it. The
 * decision uses the conversation type and the site's team-delete setting. It then shows a
 * right-click context menu or a delete checkbox. Ticking or unticking the checkbox adjusts the
 * chat screen's delete counter and clears its select-all box. GetMsgIdforDelete later reports
 * MsgId only for rows that are ticked and deletable. Each handler logs and swallows its
 * exceptions.
 */
#region References
using DorteVan.Data;
using SeldaTra;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
#endregion
namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatSystemMessageControl.xaml
    /// </summary>
	public partial class UC_ChatSystemMessageControl : UserControl
	{
		/// <summary>
		/// The owning chat screen, set by the constructor. Handlers read its conversation, site
		/// settings and delete state through this reference.
		/// </summary>
		ChatScreen chatScreenObj;
        ChatScreen chatScreen;
        /// <summary>
        /// Starts empty, and this class only reads it.
        /// </summary>
        public string MsgId = string.Empty;
		private MessageData message;
		public chatContextMenu moContextMenu;
		public UC_ChatSystemMessageControl(ChatScreen chatScreen, MessageData message)
		{
			this.InitializeComponent();
			this.chatScreenObj = chatScreen;
			this.message = message;
			// Both handlers keep chatScreenObj.DeleteMessgaeCount in step with this row's
			// checkbox.
			this.chkboxDelete.Checked += new System.Windows.RoutedEventHandler(this.chkDelete_Checked);
			this.chkboxDelete.Unchecked += new System.Windows.RoutedEventHandler(this.chkDelete_Unchecked);
		}

		/// <summary>
		/// Returns true when deletion is blocked, and only group chats and huddles can be blocked.
		/// With setting A, only an S-type user or the conversation creator may delete. N blocks
		/// everyone. U also lets the message's sender delete. Any other type, an unknown setting or
		/// an exception returns false, which allows deletion.
		/// </summary>
		private bool EnterpriceSetting()
		{
			try
			{
				// Each comparison is made case-insensitive by upper-casing both sides.
				if (this.chatScreenObj.conversation.type.ToUpper() == "groupchat".ToUpper() || this.chatScreenObj.conversation.type.ToUpper() == "huddle".ToUpper())
				{
					if (this.chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "A")
					{
						if (this.chatScreenObj.MainFrameControl.CurrentSite.userType.ToUpper() == "S" || this.chatScreenObj.conversation.creator_id == this.chatScreenObj.MainFrameControl.CurrentSite.UserPrimaryID)
						{
							return false;
						}
						return true;
					}
					else if (this.chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "N")
					{
						return true;
					}
					else if (this.chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "U")
					{
						if (this.chatScreenObj.MainFrameControl.CurrentSite.userType.ToUpper() == "S" || this.chatScreenObj.conversation.creator_id == this.chatScreenObj.MainFrameControl.CurrentSite.UserPrimaryID || message.from == this.chatScreenObj.MainFrameControl.CurrentSite.UserPrimaryID)
						{
							return false;
						}
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("SendChatMessageControl EnterpriceSetting" + ex.Message, LoggingLevel.Error);
			}
			return false;
		}

		private void imgDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}

		private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				try
				{
					DeleteMessageSettings();
				}
				catch (Exception ex)
				{
					Helper.WriteToLogFile("setSendChatMessageControl UserControl_MouseRightButtonUp Ex_" + ex.Message, LoggingLevel.Error);
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("SendChatMessageControl UserControl_MouseRightButtonUp" + ex.Message, LoggingLevel.Error);
			}

		}
		private void DeleteMessageSettings()
		{
			try
			{
				// While the screen is in leave confirmation, or this row is already ticked, any
				// open menu is removed instead of shown.
				if (chatScreenObj.leaveConfirmation || chkboxDelete.IsChecked == true)
				{
					if (this.moContextMenu != null)
						this.moContextMenu.DeleteContextMenu(this);
					this.moContextMenu = null;
					return;
				}
				else
				{
					if ((this.chatScreenObj != null) && (this.chatScreenObj.MainFrameControl != null))
					{
						if (!this.EnterpriceSetting())
						{
							// The menu is created once and reused on later right-clicks.
							if (this.moContextMenu == null)
							{
								this.moContextMenu = new chatContextMenu();
							}
							this.moContextMenu.CreateContextMenu(this);
							return;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("SendChatMessageControl UserControl_MouseRightButtonUp" + ex.Message, LoggingLevel.Error);
			}
		}

		public void deleteMessage()
		{
			try
			{
				if (chatScreenObj != null)
				{
					// A row with no message, or with subtype UMC or UUC, is only hidden. Any other
					// row asks the screen's sub view to enter delete mode and then ticks itself.
					if (message == null)
					{
						this.Visibility = Visibility.Collapsed;
					}
					else if (message.subType == "UMC" || message.subType == "UUC")
					{
						this.Visibility = Visibility.Collapsed;
					}
					else
					{
						chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
						CheckForDeleteCheck();
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("SendChatMessageControl deleteMessage" + ex.Message, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Shows the delete box, then hides and disables it if EnterpriceSetting blocks deletion.
		/// For an enabled but unticked row, the screen's select-all box is cleared. DeleteSelectAll
		/// is set to false around that change and back to true afterwards, the same bracket
		/// chkDelete_Unchecked uses.
		/// </summary>
		internal void CheckForDelete()
		{
			try
			{
				chkDelete.Visibility = Visibility.Visible;
				chkDelete.IsEnabled = true;
				if (EnterpriceSetting())
				{
					chkDelete.IsEnabled = false;
					chkDelete.Visibility = Visibility.Collapsed;
				}
				if (chkDelete.IsEnabled)
				{
					if (chkboxDelete.IsChecked == false)
					{
						chatScreenObj.DeleteSelectAll = false;
						chatScreenObj.chkSelectAll.IsChecked = false;
						chatScreenObj.DeleteSelectAll = true;
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("setSendChatMessageControl CheckForDelete Ex_" + ex.Message, LoggingLevel.Error);
			}
		}

		internal void CheckForDeleteUncheck()
		{
			try
			{
				// Only a shown, enabled box is changed. Changing IsChecked raises
				// chkDelete_Unchecked or chkDelete_Checked, which updates the counter.
				if (chkDelete.IsEnabled && chkDelete.Visibility == Visibility.Visible)
				{
					chkboxDelete.IsChecked = false;
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message, LoggingLevel.Error);
			}
		}
		internal void CheckForDeleteCheck()
		{
			try
			{
				if (chkDelete.IsEnabled && chkDelete.Visibility == Visibility.Visible)
				{
					chkboxDelete.IsChecked = true;
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message, LoggingLevel.Error);
			}
		}

		private void chkDelete_Unchecked(object sender, RoutedEventArgs e)
		{
			try
			{
				// This guard keeps the counter from going below zero.
				if (chatScreenObj.DeleteMessgaeCount > 0)
				{
					chatScreenObj.DeleteMessgaeCount = chatScreenObj.DeleteMessgaeCount - 1;
					chatScreenObj.DeleteSelectAll = false;
					chatScreenObj.chkSelectAll.IsChecked = false;
					chatScreenObj.DeleteSelectAll = true;
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Unchecked Ex_" + ex.Message, LoggingLevel.Error);
			}
		}

		private void chkDelete_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				chatScreenObj.DeleteMessgaeCount = chatScreenObj.DeleteMessgaeCount + 1;
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Checked Ex_" + ex.Message, LoggingLevel.Error);
			}
		}
		/// <summary>
		/// Returns MsgId for a ticked, shown and enabled row, and an empty string otherwise. A
		/// ticked row with no message, or with a UMC or UUC subtype, is also hidden here and
		/// returns empty.
		/// </summary>
		internal string GetMsgIdforDelete()
		{
			string MsgIdForDelete = string.Empty;
			try
			{
				if (this.chkboxDelete.IsChecked == true && chkDelete.IsEnabled && chkDelete.Visibility == Visibility.Visible)
				{

					if (message == null)
					{
						this.Visibility = Visibility.Collapsed;
						return MsgIdForDelete;
					}
					if (message.subType == "UMC" || message.subType == "UUC")
					{
						this.Visibility = Visibility.Collapsed;
						return MsgIdForDelete;
					}
					return MsgId;
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("setSendChatMessageControl GetMsgIdforDelete Ex_" + ex.Message, LoggingLevel.Error);
			}
            return MsgIdForDelete;
		}
    }
}
