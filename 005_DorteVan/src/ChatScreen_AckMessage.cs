/*
 * Keeps track of message acknowledgements for one chat screen. It updates the delivery ticks on
 * sent messages when the server reports an ack, and builds the "acknowledged by N of M" text and
 * icons for sent and received messages. It also fetches acknowledgement reports and acknowledged
 * message bodies from the server and shows them. Tap and report-request handlers start the
 * screen's fetch methods on a background thread through delegate BeginInvoke; the fetch methods
 * here block on the JSON connector and post their results back through the screen's Dispatcher to
 * the display methods. All state lives on the wrapped ChatScreen: the conversation's message list,
 * which is replaced after a cloned copy is edited, the sentMessages map of pending send controls,
 * and the ChatListBox items. A received message that needs an ack starts in a placeholder layout;
 * a tap fetches its body, which replaces the placeholder, may insert an attachment row below it,
 * and marks the cached message as acked.
 */
namespace DorteVan
{
	using DorteVan.Data;
	using SeldaTra;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Windows;
	using System.Windows.Documents;
	using DorteVan.Acknowledgement;
	using System.Windows.Media.Imaging;
	using System.Windows.Threading;
	/// <summary>
	/// Has no state of its own beyond the screen reference, so several instances built over the
	/// same screen would act on the same conversation and list box.
	/// </summary>
	public class ChatScreen_AckMessage
	{
		//************Ack stuff starts****************

		private ChatScreen chatScreen;


		/// <summary>
		/// Stores the screen as given; there is no null check here, which is why the methods test
		/// it before use.
		/// </summary>
		public ChatScreen_AckMessage(ChatScreen chatScreen)
		{
			this.chatScreen = chatScreen;
		}

		/// <summary>
		/// An empty ID marks every message that has a non-null status other than "Seen" as seen;
		/// any other ID marks only the first matching message and then stops scanning.
		/// </summary>
		public void SetMessageStatusToSeen(string messagedID)
		{
			try
			{
				if (chatScreen != null)
				{
					// The copy is edited and then assigned back as a whole, so readers of the
					// message list see either the old list or the finished one.
					List<MessageData> cloned_messageList = chatScreen.conversation.messageList.Clone() as List<MessageData>;
					foreach (MessageData msgData in cloned_messageList)
					{
						if (msgData != null)
						{
							// Messages whose status is null are left alone in both cases, so a
							// message that never had a delivery status does not become "Seen".
							if (messagedID == string.Empty && msgData.msg_delivery_status != null && msgData.msg_delivery_status != "Seen")
							{
								msgData.msg_delivery_status = "Seen";
							}
							else if (msgData.msgID == messagedID && msgData.msg_delivery_status != null && msgData.msg_delivery_status != "Seen")
							{
								msgData.msg_delivery_status = "Seen";
								// A matching message that is already "Seen" does not stop the
								// loop, so a later message with the same ID can still be updated.
								break;
							}
						}
					}
					// The list is reassigned even when nothing changed, for example when no ID
					// matched.
					chatScreen.conversation.messageList = cloned_messageList;
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs SetMessageStatusToSeen ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Three cases depend on whether the ack's local id is still pending in sentMessages. A
		/// pending "H" ack shows the half tick and links the local send to its server message_id. A
		/// pending ack of any other type shows the full tick on the control whose message carries
		/// that server id. A non-pending "F" or "D" ack in a one-to-one chat shows full ticks on
		/// all send controls.
		/// </summary>
		public void UpdateAckStatus(AckData ack)
		{
			try
			{
				if (chatScreen != null)
				{
					Console.WriteLine("ack.id = " + ack.id + "  message_id.id = " + ack.message_id);
					// The conversation ids "-1" and "0" are rejected in both branches, so such
					// acks change nothing.
					if (ack.conversation_id != "-1" && ack.conversation_id != "0" && chatScreen.sentMessages.Keys.Contains(ack.id) && ack.id.Length > 0)
					{
						// Keeps the server message id to conversation id mapping for later
						// lookups; an id that is already mapped is not added again, so
						// Dictionary.Add cannot throw on a duplicate.
						if (ack.message_id != string.Empty && !chatScreen.conversation.messageListDictionary.ContainsKey(ack.message_id))
						{
							chatScreen.conversation.messageListDictionary.Add(ack.message_id, chatScreen.conversation.id);
						}

						// This calls the screen's own status method with the local ack id, not the
						// server message_id.
						chatScreen.setMessageStatusToSeen(ack.id);

						// Safe to index because the condition above checked that the key is
						// present.
						UC_ChatSendMessageControl chat_sendcontrol = chatScreen.sentMessages[ack.id];
						Console.WriteLine(ack.type + " inside ack.id = " + ack.id + "  message_id.id = " + ack.message_id);
						// A type of "H" is the first ack for a send. After it the local send
						// control is linked to the server id and taken out of the pending map.
						if (ack.type == "H")
						{
							for (int i = 0; i < chatScreen.ChatListBox.Items.Count; i++)
							{
								UC_ChatSendMessageControl local_chatsendcontrol = chatScreen.ChatListBox.Items[i] as UC_ChatSendMessageControl;

								if (local_chatsendcontrol != null)
								{
									// Every send control that shows neither the full tick nor the
									// close icon is set to the half tick, not just the one this
									// ack is for.
									if (local_chatsendcontrol.Sentmessage != null && local_chatsendcontrol.imgFullAck.Visibility == Visibility.Collapsed && Equals(local_chatsendcontrol.imgChatClose.Visibility, Visibility.Visible) == false)
									{
										local_chatsendcontrol.imgFullAck.Visibility = Visibility.Collapsed;
										local_chatsendcontrol.imgRefreshSend.Visibility = Visibility.Collapsed;
										local_chatsendcontrol.imgHalfAck.Visibility = Visibility.Visible;
										Console.WriteLine("inside ack.id = " + ack.id + "  message_id.id = " + ack.message_id);
									}
									// Copies the server message id onto the control whose local
									// message id matches, so the report and error paths can find
									// the message by MsgId later.
									if (local_chatsendcontrol.Sentmessage != null && local_chatsendcontrol.Sentmessage.id == ack.id)
									{
										local_chatsendcontrol.MsgId = ack.message_id;
										Console.WriteLine("Set ID = " + local_chatsendcontrol.MsgId);
									}
								}
							}
							// Only now does the sent message get its server msgID and get appended
							// to the conversation's cached list.
							if (chat_sendcontrol.Sentmessage != null)
							{
								chat_sendcontrol.Sentmessage.msgID = ack.message_id;
								chatScreen.conversation.messageList.Add(chat_sendcontrol.Sentmessage);
							}
							// The shared static is overwritten with the server message id of the
							// latest acked send.
							SeldaTra.Constants.LAST_MESSAGE_RECEIVE_TIME = ack.message_id;
							// Group chats and huddles keep the half tick on the acked control at
							// this stage.
							if (chatScreen.conversation.type == "groupchat" || chatScreen.conversation.type == "huddle")
							{
								chat_sendcontrol.imgHalfAck.Visibility = Visibility.Visible;
								chat_sendcontrol.imgFullAck.Visibility = Visibility.Collapsed;
							}

							// Once removed from sentMessages, a later ack with the same local id
							// falls into the non-pending branch below.
							chatScreen.removeControlFromSentMessage(chat_sendcontrol, ack.id);
						}
						else
						{
							// Finds the control by server msgID, which the "H" branch set, so a
							// full ack that arrives before its "H" ack matches no control here.
							for (int i = 0; i < chatScreen.ChatListBox.Items.Count; i++)
							{
								UC_ChatSendMessageControl local_chatsendcontrol = chatScreen.ChatListBox.Items[i] as UC_ChatSendMessageControl;

								// Only the first match is handled; the loop breaks even when the
								// tick is left unchanged.
								if (local_chatsendcontrol != null && local_chatsendcontrol.Sentmessage != null && local_chatsendcontrol.Sentmessage.msgID == ack.message_id)
								{
									if ((chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle") && local_chatsendcontrol.imgChatClose.Visibility != Visibility.Visible)
									{
										local_chatsendcontrol.imgFullAck.Visibility = Visibility.Visible;
										local_chatsendcontrol.imgRefreshSend.Visibility = Visibility.Collapsed;
										local_chatsendcontrol.imgHalfAck.Visibility = Visibility.Collapsed;
									}
									break;
								}
							}
							// Group chats and huddles stay in sentMessages after non-"H" acks, so
							// later acks for them still take the pending branch.
							if (chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle")
							{
								chatScreen.removeControlFromSentMessage(chat_sendcontrol, ack.id);
							}
						}
					}
					else if (ack.conversation_id != "-1" && ack.conversation_id != "0")
					{
						// Only "F" and "D" acks are handled here. The guard inside also leaves
						// group chats and huddles alone, and any control whose close icon is
						// showing.
						if (ack.type == "F" || ack.type == "D")
						{
							for (int i = 0; i < chatScreen.ChatListBox.Items.Count; i++)
							{
								UC_ChatSendMessageControl local_chatsendcontrol = chatScreen.ChatListBox.Items[i] as UC_ChatSendMessageControl;
								// for one-2-one chat ack from other side is not so important
								if (local_chatsendcontrol != null && chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle" && local_chatsendcontrol.imgChatClose.Visibility != Visibility.Visible)
								{
									local_chatsendcontrol.imgFullAck.Visibility = Visibility.Visible;
									local_chatsendcontrol.imgRefreshSend.Visibility = Visibility.Collapsed;
									local_chatsendcontrol.imgHalfAck.Visibility = Visibility.Collapsed;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs UpdateAckStatus ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Runs on a background thread: the report request blocks on the network, and the window is
		/// then opened through the screen's Dispatcher with the raw JSON and the same sender.
		/// </summary>
		public void GetChatAcknowledgmentReport(object sender)
		{
			try
			{
				if (chatScreen != null)
				{
					FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
					string ackReport = string.Empty;
					string msgId = string.Empty;
					// Sent message case
					if (sender is UC_ChatSendMessageControl)
					{
						UC_ChatSendMessageControl ucChatSendMessage = sender as UC_ChatSendMessageControl;
						// A sent message's own msgID is preferred over the control's MsgId. For a
						// receive control only MsgId is used.
						if (ucChatSendMessage.Sentmessage != null)
						{
							msgId = ucChatSendMessage.Sentmessage.msgID;
						}
						else if (!string.IsNullOrEmpty(ucChatSendMessage.MsgId))
						{
							msgId = ucChatSendMessage.MsgId;
						}
						if (!string.IsNullOrEmpty(msgId))
						{
							ackReport = jsonConnector.GetAcknowledgementReport(msgId);
							// BeginInvoke queues the window for the UI thread without waiting, so
							// this background call returns at once.
							chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoWorkDelegateForAcknowledgementReport(chatScreen.ShowChatAcknowledgmentReportWindow), ackReport, ucChatSendMessage);
						}

					}
					else if (sender is UC_ChatReceiveMessageControl)
					{
						// Received message case
						UC_ChatReceiveMessageControl ucChatReceiveMessage = sender as UC_ChatReceiveMessageControl;
						// When no id is found, no request is made and no window is opened.
						if (!string.IsNullOrEmpty(ucChatReceiveMessage.MsgId))
						{
							msgId = ucChatReceiveMessage.MsgId;
						}
						if (!string.IsNullOrEmpty(msgId))
						{
							ackReport = jsonConnector.GetAcknowledgementReport(msgId);
							chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoWorkDelegateForAcknowledgementReport(chatScreen.ShowChatAcknowledgmentReportWindow), ackReport, ucChatReceiveMessage);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs GetChatAcknowledgmentReport ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Shows status text and icons on a sent message, using counts stored on the MessageData.
		/// Group chats get team counts. Any other conversation gets single-recipient text, and only
		/// once exactly one ack is recorded.
		/// </summary>
		public void SetAckedMsgReportStatus(MessageData message,UC_ChatSendMessageControl ucChatSendMessage)
		{
			try
			{
				if (chatScreen != null && message != null && ucChatSendMessage != null && chatScreen.IsAckRequired(message))
				{
					
							string ackedStatusMessage = string.Empty;
							// Both counts come back from the screen's parser as integers; judging
							// by the fallback below, a zero or negative expected count means it is
							// unknown.
							int totalAckRecorded = chatScreen.TryToParse(message.workflow_participants_count);
							int totalAckexpected = chatScreen.TryToParse(message.conversation_members_count);
							// Falls back to the member count minus one; for example, counts of "0"
							// in a conversation with 4 members give 3 expected acks.
							totalAckexpected = totalAckexpected > 0 ? totalAckexpected : chatScreen.conversation.members.Count - 1;
							// A group chat that expects only one ack uses the single-recipient
							// branch below, not the team text.
							if (chatScreen.conversation.type == "groupchat" && totalAckexpected > 1)
							{
								// Example: 3 of 5 recorded gives the team format filled with 3 and
								// 5 and the bordered icon; 5 of 5 gives the all-acked text and the
								// solid icon.
								ackedStatusMessage = totalAckRecorded.Equals(totalAckexpected) ? Properties.Resources.AckStatusReportForAllAcked : string.Format(Properties.Resources.AckStatusReportForTeam, totalAckRecorded, totalAckexpected);
								if (totalAckexpected == totalAckRecorded)
								{
									//Read ack icon change on message read by all
									if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "T")
									{
										ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/read_receipt_colored_green.png"));
									}
									else if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "D")
									{
										//Done Ack icon change on message read by all
										ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/timerTheme.png"));
										ucChatSendMessage._txtDeleteMsg.Text = "This message will auto delete on next refresh.";
										ucChatSendMessage.txtDeleteMsg.Text = "This message will auto delete on next refresh.";
										ucChatSendMessage.txtDeleteFileMsg.Text = "This message will auto delete on next refresh.";
										// The "Done" tag is what
										// ShowChatAcknowledgmentReportWindow checks to build the
										// report from local members instead of the server JSON.
										ucChatSendMessage.ImgAcknowledgement.Tag = "Done";
									}
								}
								else if (totalAckRecorded > 0)
								{
									//Read icon with green border
									if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "T")
									{
										ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/read_receipt_green_border.png"));
									}
									else if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "D")
									{
										//Done Icon with green border
										ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/timerThemeBorder.png"));
									}
								}

							}
							else if (totalAckRecorded == 1)
							{
								// Only the first word of the conversation's userName goes into the
								// single-recipient text.
								ackedStatusMessage = string.Format(Properties.Resources.AckStatusReport, chatScreen.conversation.userName.Split(' ').FirstOrDefault());
								if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "T")
								{
									//Read ack icon change on message read by all
									ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/read_receipt_colored_green.png"));
								}
								else if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "D")
								{
									// Done Ack icon change on message read by all
									ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/timerTheme.png"));
									ucChatSendMessage._txtDeleteMsg.Text = "This message will auto delete on next refresh.";
									ucChatSendMessage.txtDeleteFileMsg.Text = "This message will auto delete on next refresh.";
									ucChatSendMessage.txtDeleteMsg.Text = "This message will auto delete on next refresh.";
									ucChatSendMessage.ImgAcknowledgement.Tag = "Done";
								}

							}
							// When no branch set any text, for example with 0 acks outside a group
							// chat, the status line keeps whatever it had.
							if (!string.IsNullOrEmpty(ackedStatusMessage))
							{
								chatScreen.Dispatcher.Invoke(new Action(() =>
								{
									ucChatSendMessage.txtTotalAcknowlegedStatus.Text = ackedStatusMessage;
								}));
							}
					 
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs GetChatAcknowledgmentReport ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		// Ack report for receive message
		public void SetAckedMsgReportStatus(MessageData message, UC_ChatReceiveMessageControl ucChatReceiveMessage)
		{
			// Receive-side version: it runs only when the screen says the message is acked and
			// sets just the status text, with no icon changes. Outside group chats it always uses
			// the self text.
			try
			{
				int totalAckRecorded;
				int totalAckexpected;
				if (chatScreen != null && message != null && ucChatReceiveMessage != null && chatScreen.IsAcked(message))
				{
							
							string ackedStatusMessage = string.Empty;
							totalAckRecorded = chatScreen.TryToParse(message.workflow_participants_count);
							totalAckexpected = chatScreen.TryToParse(message.conversation_members_count);
							// The same fallback as on the send side, so a message with unknown
							// counts in a 4-member group expects 3.
							totalAckexpected = ((totalAckexpected > 0) ? totalAckexpected : chatScreen.conversation.members.Count - 1);
							if (chatScreen.conversation.type == "groupchat" && totalAckexpected > 1)
							{
								if (totalAckRecorded.Equals(totalAckexpected))
								{
									ackedStatusMessage = Properties.Resources.AckStatusReportForAllAcked;
								}
								else
								{
									ackedStatusMessage = string.Format(Properties.Resources.AckStatusReportForTeam, totalAckRecorded, totalAckexpected);
								}
							}
							else
							{
								// Unlike the send side, the full userName is passed here, not its
								// first word.
								ackedStatusMessage = string.Format(Properties.Resources.AckStatusReportForSelf, chatScreen.conversation.userName);
							}
							if (!string.IsNullOrEmpty(ackedStatusMessage))
							{
								chatScreen.Dispatcher.Invoke(new Action(() =>
								{
									ucChatReceiveMessage.txtTotalAcknowlegedStatus.Text = ackedStatusMessage;
								}));
							}
						
					
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs GetChatAcknowledgmentReport ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Runs on the UI thread and opens a modal window. First it handles a suspended site or a
		/// deactivated user, then it chooses between a local member list, the error handler and the
		/// server report.
		/// </summary>
		public void ShowChatAcknowledgmentReportWindow(string lstrMessagesJson, object sender)
		{
			try
			{
				if (chatScreen != null)
				{
					string colleaguesNames;
					if (lstrMessagesJson != string.Empty)
					{
						DataSet ackdataSet = FenroDorJsonConnector.GetDataSetFromJSON(lstrMessagesJson, "ms_response");
						// The error table is only used here to spot a suspended site or a
						// deactivated user; any other server error falls through to the checks
						// below.
						if ((ackdataSet.Tables["error"]) != null)
						{
							bool isSiteSuspended = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(ackdataSet);
							if (isSiteSuspended)
							{
								// Logout is started through a second asynchronous delegate, and
								// the message box is shown from a Dispatcher task. Returning right
								// away means no report window is opened.
								chatScreen.Dispatcher.BeginInvoke(new Action(() =>
								{
									UpdateNotificationUIDelegate updateNotifyUIDelegate = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
									updateNotifyUIDelegate.BeginInvoke(null, null);
									string errorMessage = chatScreen.MainFrameControl.getErrorMessageString(ackdataSet);
									ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject);
								})
											, null);
								return;
							}
						}
					}

					//fetch the colleagues name 
					colleaguesNames = string.Empty;
					// The window's heading label comes from the site's plural profile label, or
					// "Colleagues" when there is no site or no label.
					if (chatScreen.MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(chatScreen.MainFrameControl.CurrentSite.profile_label_plural))
					{
						colleaguesNames = "Colleagues";
					}
					else
					{
						colleaguesNames = chatScreen.MainFrameControl.CurrentSite.profile_label_plural;
					}
					// Sent message case
					if (sender is UC_ChatSendMessageControl)
					{
						UC_ChatSendMessageControl ucChatSendMessageControl = sender as UC_ChatSendMessageControl;
						//  For Done and Blue Ack// Sent 
						if (ucChatSendMessageControl.ImgAcknowledgement.Tag != null && ucChatSendMessageControl.Sentmessage.ack_type == "D" && ucChatSendMessageControl.ImgAcknowledgement.Tag.ToString().ToUpper().Equals("DONE"))
						{
							// For a "Done" delete-type send, the list is built from local members
							// rather than from the server response, so the JSON is not parsed
							// here.
							DataTable dataTable = CreateLocalJson();
							ChatAcknowledgmentReport ackReport = new ChatAcknowledgmentReport(dataTable, colleaguesNames);
							ucChatSendMessageControl.PnlAcknowledgement.Visibility = Visibility.Visible;
							ucChatSendMessageControl.UCSendCircularProgressBar.Visibility = Visibility.Collapsed;
							ackReport.Owner = chatScreen.MainFrameControl.tabchatscreen;
							ucChatSendMessageControl.PnlAcknowledgement.Visibility = Visibility.Visible;
							ucChatSendMessageControl.UCSendCircularProgressBar.Visibility = Visibility.Collapsed;
							ackReport.ShowDialog();
						}
						else
						{
							// This is a substring test on the whole response, so any JSON
							// containing the text "error" anywhere is treated as a failure.
							if (string.IsNullOrEmpty(lstrMessagesJson) || lstrMessagesJson.Contains("error"))
							{
								AckReportErrorHandler(lstrMessagesJson, ucChatSendMessageControl);
								ucChatSendMessageControl.UCSendCircularProgressBar.Visibility = Visibility.Collapsed;
								ucChatSendMessageControl.PnlAcknowledgement.Visibility = Visibility.Visible;
							}
							else
							{
								ChatAcknowledgmentReport ackReport = new ChatAcknowledgmentReport(lstrMessagesJson, colleaguesNames);
								ackReport.Owner = chatScreen.MainFrameControl.tabchatscreen;
								// Queued rather than run at once; it runs when the UI thread next
								// processes its queue, which includes the modal loop of the
								// ShowDialog call below.
								chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
								{
									ucChatSendMessageControl.txtTotalAcknowlegedStatus.Text = ackReport.AcknowledgmentReport.GetAckedStatusText(chatScreen.conversation, ucChatSendMessageControl);
									//This is to set at least single count if swiped from Stack (no access to messageString)
									if (ucChatSendMessageControl.txtTotalAcknowlegedStatus.Text == string.Empty)
									{
										// Example: a swiped message whose report gives no text is
										// shown as "0/1" instead of a blank status.
										ucChatSendMessageControl.txtTotalAcknowlegedStatus.Text = "0/1";
									}
								}));
								ucChatSendMessageControl.PnlAcknowledgement.Visibility = Visibility.Visible;
								ucChatSendMessageControl.UCSendCircularProgressBar.Visibility = Visibility.Collapsed;
								ackReport.ShowDialog();
							}
						}
					}
					else if (sender is UC_ChatReceiveMessageControl)
					{
						// Received message case
						UC_ChatReceiveMessageControl ucChatReceiveMessageControl = sender as UC_ChatReceiveMessageControl;

						// Receive controls have no acknowledgement panel, so only their progress
						// bar is reset.
						if (string.IsNullOrEmpty(lstrMessagesJson) || lstrMessagesJson.Contains("error"))
						{
							AckReportErrorHandler(lstrMessagesJson, ucChatReceiveMessageControl);
							ucChatReceiveMessageControl.UCRecieveCircularProgressBar.Visibility = Visibility.Collapsed;
						}
						else
						{
							ChatAcknowledgmentReport ackReport = new ChatAcknowledgmentReport(lstrMessagesJson, colleaguesNames);
							ackReport.Owner = chatScreen.MainFrameControl.tabchatscreen;
							// The status text is computed from the report and the conversation, so
							// it replaces the value set earlier by SetAckedMsgReportStatus.
							chatScreen.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
							{

								ucChatReceiveMessageControl.txtTotalAcknowlegedStatus.Text = ackReport.AcknowledgmentReport.GetAckedStatusText(chatScreen.conversation, ucChatReceiveMessageControl);

							}));
							ucChatReceiveMessageControl.UCRecieveCircularProgressBar.Visibility = Visibility.Collapsed;
							ackReport.ShowDialog();
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs GetChatAcknowledgmentReport ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Adds a string column only if none with that name exists, so calling it twice with the
		/// same name is harmless; new rows get the default value.
		/// </summary>
		public void AddColumnsToDT(string clmName, DataTable pdtDatatable, string defaultvalue = "")
		{
			if (!pdtDatatable.Columns.Contains(clmName))
			{
				DataColumn dataColumn = new DataColumn(clmName);
				dataColumn.DataType = typeof(string);
				dataColumn.DefaultValue = defaultvalue;
				pdtDatatable.Columns.Add(dataColumn);
			}
		}

		/// <summary>
		/// Builds the rows the report window shows for a completed "Done" message. In group types
		/// these are the team members other than the current user; in a one-to-one "chat" it is a
		/// single row for the other user.
		/// </summary>
		private DataTable CreateLocalJson()
		{
			DataTable dt = new DataTable();
			try
			{
				AddColumnsToDT("id", dt);
				AddColumnsToDT("name", dt);
				AddColumnsToDT("photo", dt);
				AddColumnsToDT("presence_option_id", dt);
				// Every type except "chat", including group chats and huddles, reads members from
				// the screen's team member list.
				if (chatScreen.conversation.type != "chat")
				{
					// Each item is cast to UC_TeamMemberControl. An item of another type throws,
					// the exception is logged, and the rows added so far are returned.
					foreach (UC_TeamMemberControl item in chatScreen.btnTeamList.lbMemberList.Items)
					{
						if (item != null && item.DataContext != null)
						{
							UserData mu = (UserData)item.DataContext;
							// The current user is left out, matching the "members minus one"
							// expected count used elsewhere.
							if (mu.id != chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
							{
								DataRow dr = dt.NewRow();
								dr["name"] = mu.name;
								dr["id"] = mu.id;
								dr["photo"] = mu.photo;
								dr["presence_option_id"] = mu.presence_option_id;
								dt.Rows.Add(dr);
							}
						}
					}
				}
				else if (chatScreen.conversation.type == "chat")
				{
					DataRow dr = dt.NewRow();
					dr["id"] = chatScreen.conversation.userID;
					dr["name"] = chatScreen.txtChatUserName.Text;
					dr["photo"] = chatScreen.MainFrameControl.GetImagePath(chatScreen.conversation.userID, chatScreen.conversation.type);
					// The presence id is fixed at "3" for the one-to-one row; it does not come
					// from live presence.
					dr["presence_option_id"] = "3";
					dt.Rows.Add(dr);
				}
			}

			catch (Exception ex)
			{
				Helper.WriteToLogFile("CreateLocalJson ex::" + ex.Message, LoggingLevel.Error);
			}
			// Returned even after an exception, so the caller always gets a table with whatever
			// columns and rows were added.
			return dt;
		}


		/// <summary>
		/// Has no try block of its own. A message id that is not numeric makes Convert.ToInt64
		/// throw, and the caller's catch logs it.
		/// </summary>
		private void AckReportErrorHandler(string lstrMessagesJson, object ucChatMessage)
		{
			string messageId = string.Empty;
			if (ucChatMessage is UC_ChatReceiveMessageControl)
			{
				messageId = (ucChatMessage as UC_ChatReceiveMessageControl).MsgId;
			}
			else if (ucChatMessage is UC_ChatSendMessageControl)
			{
				messageId = (ucChatMessage as UC_ChatSendMessageControl).MsgId;
			}
			// Parsed up front but only read when the message is at least seven seconds old.
			DataSet ackdataSet = FenroDorJsonConnector.GetDataSetFromJSON(lstrMessagesJson, "ms_response");
			if (!string.IsNullOrEmpty(messageId))
			{
				// The message id is read as a number, divided by 1000 and turned into a local
				// time, so the id works as the message's timestamp.
				DateTime messageTime = Helper.GetDateTime(Convert.ToInt64(messageId) / 1000);
				DateTime currentTime = DateTime.Now; // this time in local so compare with message time in local and will working for all timezone

				// Example: a message 3 seconds old gets the generic error banner. At 10 seconds
				// the server's status decides, and only INVALID_MESSAGE shows anything.
				if ((currentTime - messageTime).TotalSeconds < 7)
				{
					chatScreen.Dispatcher.Invoke(delegate ()
						{
							chatScreen.txtChatMessage.Text = Properties.Resources.AckReportError;
							chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
							chatScreen.ChatMessageGridHideTimer.Start();
						});
				}
				else if (((currentTime - messageTime).TotalSeconds) >= 7)
				{
					String status = String.Empty;
					String message = String.Empty;

					// Only the first error row is read; a missing error table leaves the status
					// empty, so nothing is shown.
					if (ackdataSet.Tables.Contains("error") && ackdataSet.Tables["error"].Columns.Contains("status"))
					{
						status = ackdataSet.Tables["error"].Rows[0]["status"].ToString();
						message = ackdataSet.Tables["error"].Rows[0]["message"].ToString();
					}

					// An invalid message shows the server's own text, and the chat is then
					// reloaded so the stale entry is replaced.
					if (status.ToUpper().Equals("INVALID_MESSAGE"))
					{
						chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
						chatScreen.txtChatMessage.Text = Convert.ToString(message);
						chatScreen.ChatMessageGridHideTimer.Start();
						chatScreen.RefreshChatMessages();// this function will refresh the chat after resting the chat cached in conversation object
					}
				}
			}
			else
			{
				chatScreen.Dispatcher.Invoke(delegate ()
							{
								chatScreen.txtChatMessage.Text = Properties.Resources.AckReportError;
								chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
								chatScreen.ChatMessageGridHideTimer.Start();
							});

			}
		}

		/// <summary>
		/// Handles a tap on a received message that needs an ack; other senders are expected to be
		/// receive controls.
		/// </summary>
		public void ChatMessageControl_MessageTap(object sender, RoutedEventArgs e)
		{
			try
			{
				#region MyRegion
				if (chatScreen != null)
				{
					// The as-cast yields null for other senders. Acked is read on the next line
					// before the null check, so such a sender throws and the catch logs it.
					UC_ChatReceiveMessageControl ucChatReceiveMessage = sender as UC_ChatReceiveMessageControl;
					// The Acked flag is set before the request, so repeated taps send only one
					// request; a fetch that throws clears it again.
					if (ucChatReceiveMessage.Acked == false)
					{
						ucChatReceiveMessage.Acked = true;
						if (ucChatReceiveMessage != null)
						{
							ucChatReceiveMessage.UCRecieveCircularProgressBar.Visibility = Visibility.Visible;
							DoWorkDelegateforAcknowledgedData ackedDelegate = new DoWorkDelegateforAcknowledgedData(chatScreen.GetAcknowledgedData);
							// An empty initials argument selects the plain acknowledged-message
							// request in GetAcknowledgedData. The call runs on a thread-pool
							// thread, so the UI is not blocked.
							ackedDelegate.BeginInvoke(ucChatReceiveMessage.MsgId, string.Empty, ucChatReceiveMessage, null, null);
							GoogleAnalyticsLogger.LogEvent("Ack Message Acknowledged", "Click based", null);
						}
					}
				}
				#endregion
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs GetChatAcknowledgmentReport ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Runs on the UI thread with the JSON fetched by GetAcknowledgedData. It hides the spinner
		/// first, so the spinner is cleared on every path, error or not.
		/// </summary>
		public void SetMessageBodyContentAfterAcknoledged(string lstrMessagesJson, UC_ChatReceiveMessageControl ucChatReceiveMessageControl)
		{
			try
			{
				// Nothing happens when the tab chat screen is not set, and the spinner then stays
				// visible.
				if (chatScreen.MainFrameControl.tabchatscreen != null)
				{
					DataSet messagesdataSet = FenroDorJsonConnector.GetDataSetFromJSON(lstrMessagesJson, "ms_response");
					ucChatReceiveMessageControl.UCRecieveCircularProgressBar.Visibility = Visibility.Collapsed;

					if (messagesdataSet != null)
					{
						string status = string.Empty;
						String message = string.Empty;
						// Only the first error row is read. With no error table the status stays
						// empty and the message body is shown.
						if (messagesdataSet.Tables.Contains("error") && messagesdataSet.Tables["error"].Columns.Contains("status"))
						{
							status = messagesdataSet.Tables["error"].Rows[0]["status"].ToString();
							message = messagesdataSet.Tables["error"].Rows[0]["message"].ToString();
						}

						if (status.ToUpper().Equals("INVALID_MESSAGE"))
						{
							chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
							chatScreen.txtChatMessage.Text = Convert.ToString(message);
							chatScreen.ChatMessageGridHideTimer.Start();
							chatScreen.RefreshChatMessages();// this function will refresh the chat after resting the chat cached in conversation object
						}
						else
						{
							// DataSet's table indexer returns null for a missing name, so a
							// response without attachments passes a null attachment table to
							// ShowMessage.
							DataTable conversationMsg = messagesdataSet.Tables["conversation_msg"];
							DataTable attachmentDt = messagesdataSet.Tables["attachment"];
							ShowMessage(conversationMsg, attachmentDt,ucChatReceiveMessageControl);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("SetMessageBodyContentAfterAcknoledged ex::" + ex.Message, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Replaces the ack placeholder with the fetched text. It then resets the layout, may add
		/// an attachment row, updates the cached message and starts the delete timer or shows the
		/// notified icon.
		/// </summary>
		private void ShowMessage(DataTable conversationMsg, DataTable attachmentDt, UC_ChatReceiveMessageControl ucChatReceiveMessageControl)
		{
			// Nothing is shown when the table is empty or the first column of its first row is
			// "0".
			if (conversationMsg != null && conversationMsg.Rows.Count > 0 && conversationMsg.Rows[0][0].ToString() != "0")
			{
				FlowDocument ackDocument = new FlowDocument();
				ackDocument.Blocks.Add(new Paragraph(new Run(conversationMsg.Rows[0]
																.Field<string>("message"))));
				ucChatReceiveMessageControl.txtReceiveBlock.Document = ackDocument;
				double width = chatScreen.MainFrameControl.tabchatscreen != null ? chatScreen.MainFrameControl.tabchatscreen.ActualWidth : chatScreen.ActualWidth;

				Helper.ChangeRichtextboxWidth(Helper.StringFromRichTextBox(ucChatReceiveMessageControl.txtReceiveBlock),
																					ucChatReceiveMessageControl.txtReceiveBlock,
																					width, ucChatReceiveMessageControl.txtTotalAcknowlegedStatus, "True", chatScreen.ConfiguredFontSize);
				//Set UI Visibility for other components in receive message control with Ack
				SetMessageVisibilityAsDefault(ucChatReceiveMessageControl);

				// Passing null skips the delete stack here; the delete timer below still starts
				// for "D" messages.
				chatScreen.DisplayAckedMessageStatus(ucChatReceiveMessageControl, null);

				// The attachment row is added only when the control is not already showing a
				// share, video, file or huddle item.
				if (attachmentDt != null
					&& ucChatReceiveMessageControl.grdshare.Visibility != Visibility.Visible
					&& ucChatReceiveMessageControl.imgVideoPlay.Visibility != Visibility.Visible
					&& ucChatReceiveMessageControl.FileControl.Visibility != Visibility.Visible
					&& ucChatReceiveMessageControl.HuddleControl.Visibility != Visibility.Visible)
				{
					SetAttachmentOnAcked(ucChatReceiveMessageControl, attachmentDt, conversationMsg);
				}

				// Updates the cached copy so that a redraw from the message list shows the message
				// as acked, with its body and counts.
				SetIsAckedFlagInMessageList(ucChatReceiveMessageControl.MsgId, conversationMsg);
				StartTimerForDeleteMessage(ucChatReceiveMessageControl);
			}
		}

		/// <summary>
		/// A "D" message starts its timer only once; the timerStart flag is set before StartTimer
		/// so a second call does nothing. A "T" message shows the notified icon instead.
		/// </summary>
		private void StartTimerForDeleteMessage(UC_ChatReceiveMessageControl ucChatReceiveMessageControl)
		{
			try
			{
				if (!ucChatReceiveMessageControl.timerStart && ucChatReceiveMessageControl.Receivemessage.ack_type.ToUpper() == "D")
				{
					ucChatReceiveMessageControl.timerStart = true;
					ucChatReceiveMessageControl.StartTimer();
				}
				else if (ucChatReceiveMessageControl.Receivemessage.ack_type.ToUpper() == "T")
				{
					ucChatReceiveMessageControl.NotifiedIcon.Visibility = Visibility.Visible;
					string[] TooltipArray = ucChatReceiveMessageControl.Receivemessage.userName.Split(' ');
					// The tooltip uses the first word of the sender's userName, for example a
					// sender named "Ann Lee" gives "Ann Notified".
					ucChatReceiveMessageControl.NotifiedIcon.ToolTip = TooltipArray[0] + " Notified";
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("SetMessageBodyContentAfterAcknoledged ex::" + ex.Message, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Edits a copy and assigns it back, like SetMessageStatusToSeen. Only the first non-null
		/// message with the given id is updated, and with no match the list is reassigned
		/// unchanged.
		/// </summary>
		private void SetIsAckedFlagInMessageList(string pmessageId, DataTable conversationMsg)
		{
			List<MessageData> cloned_messageList = chatScreen.conversation.messageList.Clone() as List<MessageData>;
			if (cloned_messageList != null)
			{
				foreach (MessageData message in cloned_messageList.Where(message => message != null)
																						.Where(message => message.msgID == pmessageId))
				{
					message.is_acked = "True";
					message.body = conversationMsg.Rows[0].Field<string>("message");
					message.workflow_participants_count = conversationMsg.Rows[0].Field<string>("workflow_participants_count");
					message.conversation_members_count = conversationMsg.Rows[0].Field<string>("conversation_members_count");
					// The break stops after the first match, so duplicate ids keep their old
					// values.
					break;
				}
				chatScreen.conversation.messageList = cloned_messageList;
			}

		}

		/// <summary>
		/// Builds a receive row for the attachment from the first attachment row. It sits directly
		/// below the acked message and gets its own status text, visibility and timer.
		/// </summary>
		private void SetAttachmentOnAcked(UC_ChatReceiveMessageControl ucChatReceiveMessageControl, DataTable attachmentDt, DataTable conversationMsg)
		{
			if (attachmentDt != null)
			{
				// The new MessageData's sender and file fields come from the server row, but its
				// display name is taken from the parent control.
				MessageData attachment = new MessageData();
				attachment.from = attachmentDt.Rows[0].Field<string>("user_id");
				attachment.attachmentId = attachmentDt.Rows[0].Field<string>("id");
				attachment.attachmentName = attachmentDt.Rows[0].Field<string>("filename");
				attachment.size = attachmentDt.Rows[0].Field<string>("size");
				attachment.download_url = attachmentDt.Rows[0].Field<string>("url");
				attachment.contentType = attachmentDt.Rows[0].Field<string>("content_type");
				attachment.videoURL = attachmentDt.Rows[0].Field<string>("video_url");
				attachment.videoURLMobile = attachmentDt.Rows[0].Field<string>("video_url_mobile");
				attachment.preview_small = attachmentDt.Rows[0].Field<string>("preview_url");
				attachment.preview_medium = attachmentDt.Rows[0].Field<string>("preview_url2");
				attachment.userName = ucChatReceiveMessageControl.txtchatUseName.Text;
				attachment.subType = "UFO";

				// IndexOf returns -1 when the parent is not in the list, so the attachment would
				// then be inserted at the top.
				int msgIndex = chatScreen.ChatListBox.Items.IndexOf(ucChatReceiveMessageControl) + 1;

				UC_ChatReceiveMessageControl ucChatReceiveMessageControlAttchment = new UC_ChatReceiveMessageControl(attachment);
				chatScreen.setReceiveChatMessageControl(attachment, ucChatReceiveMessageControlAttchment, false, false);
				ucChatReceiveMessageControlAttchment.MsgId = conversationMsg.Rows[0].Field<string>("id");
				ucChatReceiveMessageControlAttchment.AttachmentId = attachment.attachmentId;
				ucChatReceiveMessageControlAttchment.Receivemessage.ack_type = ucChatReceiveMessageControl.Receivemessage.ack_type;

				// Inserts only when no receive control in the list has either the attachment's
				// msgID or its attachment id.
				if (Enumerable.OfType<UC_ChatReceiveMessageControl>(chatScreen.ChatListBox.Items).All(obj => obj.MsgId != attachment.msgID && obj.AttachmentId != attachment.attachmentId))
				{
					chatScreen.ChatListBox.Items.Insert(msgIndex, ucChatReceiveMessageControlAttchment);

					string ackedStatusMessage = string.Empty;
					// The attachment is counted as acked once, by the current user.
					int totalAckRecorded = 1;

					// Example: a group chat with 5 members expects 4, so the team format gets 1
					// and 4.
					int totalAckexpected = chatScreen.conversation.members.Count - 1;

					if (chatScreen.conversation.type == "groupchat" && totalAckexpected > 1)
					{
						if (totalAckRecorded.Equals(totalAckexpected))
						{
							ackedStatusMessage = Properties.Resources.AckStatusReportForAllAcked;
						}
						else
						{
							ackedStatusMessage = string.Format(Properties.Resources.AckStatusReportForTeam, totalAckRecorded, totalAckexpected);
						}
					}
					else
					{
						ackedStatusMessage = string.Format(Properties.Resources.AckStatusReportForSelf, chatScreen.conversation.userName);
					}

					if (!string.IsNullOrEmpty(ackedStatusMessage))
					{
						chatScreen.Dispatcher.Invoke(new Action(() =>
						{
							ucChatReceiveMessageControlAttchment.txtTotalAcknowlegedStatus.Text = ackedStatusMessage;
						}));
					}
				}
				// These steps run even when the row was not inserted, so they change only the new,
				// unshown control in that case.
				SetMessageVisibilityAsDefault(ucChatReceiveMessageControlAttchment);
				chatScreen.DisplayAckedMessageStatus(ucChatReceiveMessageControlAttchment, attachment);
				if (ucChatReceiveMessageControlAttchment.Receivemessage.ack_type == "D")
					ucChatReceiveMessageControlAttchment.stackStrShareDelete.Visibility = Visibility.Visible;
				StartTimerForDeleteMessage(ucChatReceiveMessageControlAttchment);
			}
		}

		/// <summary>
		/// Runs on a background thread. Non-empty initials select the initials variant of the
		/// request, and the result is always handed to SetMessageBodyContentAfterAcknoledged on the
		/// UI thread.
		/// </summary>
		public void GetAcknowledgedData(string pmsgID, string pinitials, UC_ChatReceiveMessageControl ucReceiveControl)
		{
			try
			{
				if (chatScreen != null)
				{
					FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
					string lstrMessagesJson = string.Empty;
					// The exact empty-string comparison means a null initials value goes to the
					// initials request.
					if (pinitials == string.Empty)
					{
						lstrMessagesJson = jsonConnector.GetAcknowledgedMessage(pmsgID);
					}
					else
					{
						lstrMessagesJson = jsonConnector.GetAcknowledgedMessageForInitials(pmsgID, pinitials);
					}

					// The UI thread gets the JSON even when it is empty, and
					// SetMessageBodyContentAfterAcknoledged then decides what to show.
					chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
					{
						SetMessageBodyContentAfterAcknoledged(lstrMessagesJson, ucReceiveControl);
					}));
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs GetAcknowledgedData ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
				// Clearing Acked allows the user to tap again after a failed fetch, and hiding the
				// spinner stops it showing forever.
				chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
				{
					ucReceiveControl.UCRecieveCircularProgressBar.Visibility = Visibility.Collapsed;
					ucReceiveControl.Acked = false;
				}));
			}
		}

		//Ack Report for Receive Message
		public void SetAckedMsg(DataRow dataRow, UC_ChatReceiveMessageControl ucChatReceiveMessage)
		{
			// Sets a received message's status from a server row that holds a "count" column. The
			// expected count is always the member count minus one, and stored counts are not used.
			try
			{
				if (chatScreen != null && dataRow != null && ucChatReceiveMessage != null)
				{
					string ackedStatusMessage = string.Empty;
					// The row's count is converted to a string and parsed by the screen, so a
					// missing value becomes whatever that parser returns for empty text.
					int totalAckRecorded = chatScreen.TryToParse(dataRow["count"].ToString());

					int totalAckexpected = chatScreen.conversation.members.Count - 1;
					if (chatScreen.conversation.type == "groupchat")
					{
						// The all-acked text needs more than one ack. For example, with 2 members
						// the expected count is 1, so a count of 1 still gives the team text with
						// 1 and 1.
						if (totalAckRecorded > 1 && totalAckRecorded.Equals(totalAckexpected))
						{
							ackedStatusMessage = Properties.Resources.AckStatusReportForAllAcked;
						}
						else
						{
							ackedStatusMessage = string.Format(Properties.Resources.AckStatusReportForTeam, totalAckRecorded, totalAckexpected);
						}
						SetIsAckedFlagInMessageList(ucChatReceiveMessage.MsgId, totalAckRecorded, totalAckexpected);
					}
					else
					{
						// Called with no arguments, so the format string is used as it stands.
						ackedStatusMessage = string.Format(Properties.Resources.AckStatusReportForSelf);
					}

					if (!string.IsNullOrEmpty(ackedStatusMessage))
					{
						chatScreen.Dispatcher.Invoke(new Action(() =>
						{
							ucChatReceiveMessage.txtTotalAcknowlegedStatus.Text = ackedStatusMessage;
						}));
						double width = chatScreen.MainFrameControl.tabchatscreen != null ? chatScreen.MainFrameControl.tabchatscreen.ActualWidth : chatScreen.ActualWidth;
						Helper.ChangeRichtextboxWidth(Helper.StringFromRichTextBox(ucChatReceiveMessage.txtReceiveBlock),ucChatReceiveMessage.txtReceiveBlock,width, ucChatReceiveMessage.txtTotalAcknowlegedStatus, "True", chatScreen.ConfiguredFontSize);

					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs SetAckedMsg ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Overload used with counts from a server row: the counts are stored as strings and the
		/// body is left unchanged. Only the first matching non-null message is updated.
		/// </summary>
		private void SetIsAckedFlagInMessageList(string pmessageId, object workflowParticipantsCount, int conversationMembersCount)
		{
			List<MessageData> cloned_messageList = chatScreen.conversation.messageList.Clone() as List<MessageData>;
			if (cloned_messageList != null)
			{
				foreach (MessageData message in cloned_messageList.Where(message => message != null)
																 .Where(message => message.msgID == pmessageId))
				{
					message.is_acked = "True";
					// The object parameter is turned into text with ToString, so the caller's
					// integer is stored as, for example, "3".
					message.workflow_participants_count = workflowParticipantsCount.ToString();
					message.conversation_members_count = conversationMembersCount.ToString();
					break;
				}
				chatScreen.conversation.messageList = cloned_messageList;
			}
		}

		// Ack report for send message
		public void SetAckedMsgReportStatus(DataRow dataRow, UC_ChatSendMessageControl ucChatSendMessage)
		{
			// Row-based send version: the expected count is always the member count minus one. The
			// all-acked text needs more than one ack, but the icon branch only checks that the
			// counts are equal.
			try
			{
				if (chatScreen != null)
				{
					Console.WriteLine("In ID = " + dataRow["msgID"].ToString());
					if (dataRow != null && ucChatSendMessage != null)
					{
						string ackedStatusMessage = string.Empty;
						// The count comes from the row's "count" column; the message id column
						// read above is only written to the console.
						int totalAckRecorded = chatScreen.TryToParse(dataRow["count"].ToString());
						int totalAckexpected = chatScreen.conversation.members.Count - 1;
						if (chatScreen.conversation.type == "groupchat")
						{
							// Example: 5 members and a count of 4 give the all-acked text and the
							// solid icon; a count of 2 gives the team text with 2 and 4 and the
							// bordered icon.
							ackedStatusMessage = totalAckRecorded > 1 && totalAckRecorded.Equals(totalAckexpected) ? Properties.Resources.AckStatusReportForAllAcked : string.Format(Properties.Resources.AckStatusReportForTeam, totalAckRecorded, totalAckexpected);
							if (totalAckexpected == totalAckRecorded)
							{
								//Read ack icon change on message read by all
								if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "T")
								{
									ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/read_receipt_colored_green.png"));
								}
								else if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "D")
								{
									//Done Ack icon change on message read by all
									ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/timerTheme.png"));
									ucChatSendMessage._txtDeleteMsg.Text = "This message will auto delete on next refresh.";
									ucChatSendMessage.txtDeleteMsg.Text = "This message will auto delete on next refresh.";
									ucChatSendMessage.txtDeleteFileMsg.Text = "This message will auto delete on next refresh.";
									ucChatSendMessage.ImgAcknowledgement.Tag = "Done";
								}
							}
							else if (totalAckRecorded > 0)
							{
								//Read icon with green border
								if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "T")
								{
									ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/read_receipt_green_border.png"));
								}
								else if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "D")
								{
									//Done Icon with green border
									ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/timerThemeBorder.png"));
								}
							}
						}
						else if (totalAckRecorded.Equals(1))
						{
							ackedStatusMessage = string.Format(Properties.Resources.AckStatusReport, chatScreen.conversation.userName.Split(' ').FirstOrDefault());
							if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "T")
							{
								//Read ack icon change on message read by all
								ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/read_receipt_colored_green.png"));
							}
							else if (ucChatSendMessage.Sentmessage.ack_type.ToUpper() == "D")
							{
								// Done Ack icon change on message read by all
								ucChatSendMessage.ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/timerTheme.png"));
								ucChatSendMessage._txtDeleteMsg.Text = "This message will auto delete on next refresh.";
								ucChatSendMessage.txtDeleteFileMsg.Text = "This message will auto delete on next refresh.";
								ucChatSendMessage.txtDeleteMsg.Text = "This message will auto delete on next refresh.";
								ucChatSendMessage.ImgAcknowledgement.Tag = "Done";
							}
						}
						// Only the status text goes through Dispatcher.Invoke; the icon and text
						// changes above are made directly on the control.
						if (!string.IsNullOrEmpty(ackedStatusMessage))
						{
							chatScreen.Dispatcher.Invoke(new Action(() =>
							{
								ucChatSendMessage.txtTotalAcknowlegedStatus.Text = ackedStatusMessage;
							}));
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs SetAckedMsgReportStatus ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		// will be used at thte collapsed state mostly 
		public void DisplayAckedMessageStatus(UC_ChatReceiveMessageControl pucChatMessageControl, MessageData pmessage)
		{
			// Switches a received control to its acked layout. A non-null message with type "D"
			// also shows the delete stack.
			try
			{
				if (chatScreen != null)
				{
					pucChatMessageControl.grdMsgBody.Visibility = Visibility.Visible;
					pucChatMessageControl.grdMsgBodyAckRequired.Visibility = Visibility.Collapsed;
					pucChatMessageControl.GrdReceiveAckIcons.Visibility = Visibility.Visible;
					// With a null message, as passed from ShowMessage, the delete stack keeps its
					// current visibility.
					if (pmessage != null && pmessage.ack_type.ToUpper() == "D")
					{
						pucChatMessageControl.stackStrDelete.Visibility = Visibility.Visible;
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs SetAckedMsgReportStatus ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Resets a received control, then shows either the acked layout or the placeholder for its
		/// ack type. Messages with no ack type keep the default layout.
		/// </summary>
		public void DisplayReceiveMessageAcknowledgementStatus(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl)
		{
			try
			{
				if (chatScreen != null)
				{
					//set control default visibility back to display received message
					SetMessageVisibilityAsDefault(pucChatMessageControl);

					// The acked check comes first, so an acked message shows its body whatever its
					// ack type.
					if (chatScreen.IsAcked(pmessage))
					{
						this.DisplayAckedMessageStatus(pucChatMessageControl, pmessage);
					}
					else if (!string.IsNullOrEmpty(pmessage.ack_type))
					{
						// The body is hidden until the ack is given; the tap handler then fetches
						// and shows it.
						pucChatMessageControl.grdMsgBody.Visibility = Visibility.Collapsed;
						pucChatMessageControl.grdMsgBodyAckRequired.Visibility = Visibility.Visible;
						pucChatMessageControl.GrdReceiveAckIcons.Visibility = Visibility.Visible;
						switch (pmessage.ack_type.ToUpper())
						{
							case "T":
								HandleTCase(pucChatMessageControl);
								break;
							case "S":
								HandleSCase(pucChatMessageControl);
								break;
							case "D":
								HandleDCase(pucChatMessageControl);
								break;
							// Any other ack type is shown like "T".
							default:
								HandleTCase(pucChatMessageControl);
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs DisplayReceiveMessageAcknowledgementStatus ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// "S" shows the initials ack placeholder.
		/// </summary>
		private void HandleSCase(UC_ChatReceiveMessageControl pucChatMessageControl)
		{
			pucChatMessageControl.grdInitAckForMsgBody.Visibility = Visibility.Visible;
			pucChatMessageControl.GrdReceiveAckIcons.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// "T" shows the tap prompt and the read receipt preview.
		/// </summary>
		private void HandleTCase(UC_ChatReceiveMessageControl pucChatMessageControl)
		{
			pucChatMessageControl.txtTapAckForMsgBody.Visibility = Visibility.Visible;
			pucChatMessageControl.GrdReceiveAckIcons.Visibility = Visibility.Visible;
			pucChatMessageControl.stackStrReceiptPreview.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// "D" shows the clock and the delete stacks on top of the tap prompt. Not all of these are
		/// collapsed again by SetMessageVisibilityAsDefault.
		/// </summary>
		private void HandleDCase(UC_ChatReceiveMessageControl pucChatMessageControl)
		{
			pucChatMessageControl.imgClock.Visibility = Visibility.Visible;
			pucChatMessageControl.txtClock.Visibility = Visibility.Visible;
			pucChatMessageControl.txtTapAckForMsgBody.Visibility = Visibility.Visible;
			pucChatMessageControl.GrdReceiveAckIcons.Visibility = Visibility.Visible;
			pucChatMessageControl.stackStrDelete.Visibility = Visibility.Visible;
			pucChatMessageControl.stackStrDeletePreview.Visibility = Visibility.Visible;
			pucChatMessageControl.stackStrShareDelete.Visibility = Visibility.Visible;
			pucChatMessageControl.stackStrFile.Visibility = Visibility.Visible;

		}

		/// <summary>
		/// Collapses the ack placeholders and shows the body. The delete, share-delete, file and
		/// clock elements are not touched, so a reset does not hide them.
		/// </summary>
		public void SetMessageVisibilityAsDefault(UC_ChatReceiveMessageControl pucChatMessageControl)
		{
			pucChatMessageControl.grdMsgBody.Visibility = Visibility.Visible;
			pucChatMessageControl.GrdReceiveAckIcons.Visibility = Visibility.Collapsed;
			pucChatMessageControl.grdMsgBodyAckRequired.Visibility = Visibility.Collapsed;
			pucChatMessageControl.txtTapAckForMsgBody.Visibility = Visibility.Collapsed;
			pucChatMessageControl.grdInitAckForMsgBody.Visibility = Visibility.Collapsed;
			pucChatMessageControl.stackStrReceiptPreview.Visibility = Visibility.Collapsed;
			pucChatMessageControl.stackStrDeletePreview.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Gives a sent message its ack panel and status only when its ack type is "T", "S" or "D";
		/// any other value, or none, leaves the panel collapsed.
		/// </summary>
		public void DisplaySendMessageAcknowledgementStatus(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl)
		{
			try
			{
				if (chatScreen != null && pucChatMessageControl != null)
				{
					// making pnlAcknowledgement visibile to gether with SetAckedMsgReportStatus
					pucChatMessageControl.PnlAcknowledgement.Visibility = Visibility.Collapsed;

					if (pmessage != null && !string.IsNullOrEmpty(pmessage.ack_type))
					{
						// The comparisons ignore case, so "t" is handled the same as "T".
						if (pmessage.ack_type.ToUpper().Equals("T") || pmessage.ack_type.ToUpper().Equals("S") || pmessage.ack_type.ToUpper().Equals("D"))
						{
							pucChatMessageControl.PnlAcknowledgement.Visibility = Visibility.Visible;
							this.SetAckedMsgReportStatus(pmessage, pucChatMessageControl);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs DisplaySendMessageAcknowledgementStatus ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}

		/// <summary>
		/// Starts a report request from a send or receive control: it shows a spinner, then calls
		/// the screen's report fetch on a background thread.
		/// </summary>
		public void pucChatMessageControl_AcknowledgementReportRequest(object sender, RoutedEventArgs e)
		{
			try
			{
				if (chatScreen != null)
				{
					// Marks the routed event as handled so that one click starts only one report
					// request, even if the event reaches this handler more than once.
					if (e.Handled) { return; }
					e.Handled = true;
					if (sender is UC_ChatSendMessageControl)
					{
						UC_ChatSendMessageControl ucChatSendMessageControl = sender as UC_ChatSendMessageControl;
						chatScreen.Dispatcher.Invoke(new Action(() =>
						{
							ucChatSendMessageControl.PnlAcknowledgement.Visibility = Visibility.Collapsed;
							ucChatSendMessageControl.UCSendCircularProgressBar.Visibility = Visibility.Visible;
						}));
					}
					else if (sender is UC_ChatReceiveMessageControl)
					{
						UC_ChatReceiveMessageControl ucChatReceiveMessageControl = sender as UC_ChatReceiveMessageControl;
						chatScreen.Dispatcher.Invoke(new Action(() =>
						{
							ucChatReceiveMessageControl.UCRecieveCircularProgressBar.Visibility = Visibility.Visible;
						}));
					}
					// The sender goes to the background fetch unchanged, so the window later opens
					// against the same control.
					DoWorkOneArgDelegateForAcknowledgementReport ackReportDelegate = new DoWorkOneArgDelegateForAcknowledgementReport(chatScreen.GetChatAcknowledgmentReport);
					ackReportDelegate.BeginInvoke(sender, null, null);
				}
			}
			catch (Exception ex)
			{
				Helper.WriteToLogFile("ChatScreen_AckMessage.cs pucChatMessageControl_AcknowledgementReportRequest ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
			}
		}
		/// <summary>
		/// Matches ShowChatAcknowledgmentReportWindow: the report JSON and the control that asked
		/// for it.
		/// </summary>
		private delegate void DoWorkDelegateForAcknowledgementReport(string result, object ucChatSendMessageControl);

		/// <summary>
		/// Matches GetAcknowledgedData, so the tap handler can run that fetch asynchronously.
		/// </summary>
		private delegate void DoWorkDelegateforAcknowledgedData(string msgID, string initials, UC_ChatReceiveMessageControl ucReceiveControl);

		/// <summary>
		/// Matches GetChatAcknowledgmentReport, so the report request handler can run it
		/// asynchronously.
		/// </summary>
		private delegate void DoWorkOneArgDelegateForAcknowledgementReport(object sender);
		//************Ack stuff ends****************

		public delegate void UpdateNotificationUIDelegate();
		private delegate void UpdaterDelegate();
	}
}
