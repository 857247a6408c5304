/*
 * A WPF item control for one member in a member list, whose DataContext is either a Data.UserData
 * conversation member or a WPFWindow.TeamOrFollowerMember. Hovering shows a close grid only to the
 * conversation creator, and only for removable members. Clicking that grid asks for confirmation,
 * asks the chat screen to remove the member and hides the item. Clicking the item itself does one
 * of three things: it switches the chat screen into add-colleague mode for the "#NEWUSER#"
 * placeholder, opens a one-to-one chat, or raises a bubbling TeamMemberItemClicked event. The host
 * assigns chatScreenObj and MainFrameControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_TeamMemberControl.xaml
    /// </summary>
    public partial class UC_TeamMemberControl : UserControl, IDisposable
    {
        /// <summary>
        /// Chat screen that owns this item. While it is null, the close grid never appears and
        /// clicks on UserData items do nothing.
        /// </summary>
        public ChatScreen chatScreenObj { get; set; }

        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Bubble routing lets a parent list handle clicks from every member item with a single
        /// handler.
        /// </summary>
        public static readonly RoutedEvent TeamMemberItemClickedEvent = EventManager.RegisterRoutedEvent("TeamMemberItemClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UC_TeamMemberControl));
        public event RoutedEventHandler TeamMemberItemClicked
        {
            add
            {
                AddHandler(TeamMemberItemClickedEvent, value);
            }

            remove
            {
                RemoveHandler(TeamMemberItemClickedEvent, value);
            }
        }


        private MainFrame mobjMainFrameControl;
        public MainFrame MainFrameControl
        {
            get
            {
                return mobjMainFrameControl;
            }
            set
            {
                mobjMainFrameControl = value;
            }
        }

        public UC_TeamMemberControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The finalizer does no work itself beyond calling Dispose, which posts the cleanup to the
        /// dispatcher.
        /// </summary>
        ~UC_TeamMemberControl()
        {
            Dispose();
        }

        public void Dispose()
        {
            // BeginInvoke queues the work, so Dispose returns before the image fields are cleared
            // on the control's dispatcher thread.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                imgTeamMember = null;
                imgPresence = null;
                imgClose = null;
            }));
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            Data.UserData objUserData = this.DataContext as Data.UserData;
            // isTrue becomes false for members who cannot be removed: the signed-in user, the
            // placeholder, and every member when the conversation type is "huddle".
            bool isTrue = true;
            if (objUserData != null && MainFrameControl != null)
            {
                if (objUserData.id == MainFrameControl.CurrentSite.UserPrimaryID || objUserData.id == "#NEWUSER#" || (chatScreenObj != null && chatScreenObj.conversation.type == "huddle"))
                {
                    isTrue = false;
                }

                // Only the conversation creator sees the close grid. For example, a creator
                // hovering over another member of a "chat" conversation gets Visible.
                if (chatScreenObj != null && chatScreenObj.conversation.creator_id == MainFrameControl.CurrentSite.UserPrimaryID)
                {
                    if (isTrue)
                    {
                        imgCloseGrid.Visibility = Visibility.Visible;
                    }
                }
            }            
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Collapsing on every leave keeps the grid visible only while the pointer is over the
            // item.
            imgCloseGrid.Visibility = Visibility.Collapsed;
        }

        private void imgCloseGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Data.UserData objUserData = this.DataContext as Data.UserData;
            chatScreenObj.setTeamMemberBackground(false);
            bool res = false;

            string message = string.Format("Are you sure you want to remove {0}({1}) from this conversation?", Helper.GetSpecialCharactersFromString(objUserData.name), objUserData.email);
            // The dialog's answer is read afterwards from the static ConnectorHelper.mstrResult,
            // and ToUpper makes the "YES" comparison case-insensitive.
            ConnectorHelper.ShowMessage(message, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "YesNo", "Question", MainFrameControl.tabchatscreen);
            if (ConnectorHelper.mstrResult.ToUpper() == "YES") { res = true; }

            if (res)
            {
                chatScreenObj.RemoveMembersFromConversation(objUserData.id);
                // The item is hidden as soon as the removal request is made.
                this.Visibility = Visibility.Collapsed;
            }
            // Marking the event handled stops the bubbling MouseLeftButtonDown from reaching
            // ancestor handlers.
            e.Handled = true;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The event is marked handled before any branch runs, so no ancestor receives the
            // click whichever path is taken.
            e.Handled = true;
            if (this.DataContext is Data.UserData && chatScreenObj != null)
            {
                Data.UserData objUserData = this.DataContext as Data.UserData;
                if (objUserData != null)
                {
                    // The placeholder item swaps the normal header for the add-colleague header
                    // and shows its close and tick grids.
                    if (objUserData.id == "#NEWUSER#")
                    {
                        chatScreenObj.gridHeader.Visibility = Visibility.Collapsed;
                        chatScreenObj.gridNewHeader.Visibility = Visibility.Visible;
                        chatScreenObj.addColleaguecloseGrid.Visibility = Visibility.Visible;
                        chatScreenObj.addColleagueTickGrid.Visibility = Visibility.Visible;
                        chatScreenObj.setTeamMemberBackground(false);
                    }
                    else
                    {
                        // For a real member, a ConversationData of type "chat" is built with the
                        // member's id and name, and the colleagues list opens a chat screen for
                        // it.
                        Data.ConversationData conResult = new Data.ConversationData(string.Empty);
                        conResult.userID = objUserData.id;
                        conResult.userName = objUserData.name;
                        conResult.type = "chat";
                        MainFrameControl.chatColleaguesListControl.InitiliazeChatScreen(conResult);
                    }
                }
                chatScreenObj.setTeamMemberBackground(false);
                // Clears any selection in the chat screen's team list after the click.
                chatScreenObj.btnTeamList.lbMemberList.SelectedIndex = -1;
            }

            else if (this.DataContext is WPFWindow.TeamOrFollowerMember)
            {
                // The TeamOrFollowerMember is passed as the event source, so handlers read the
                // member from RoutedEventArgs.Source.
                if (TeamMemberItemClickedEvent != null)
                    RaiseEvent(new RoutedEventArgs(TeamMemberItemClickedEvent, (this.DataContext as WPFWindow.TeamOrFollowerMember)));
            }
        }

        /// <summary>
        /// Returns the text shown in txtTeamMember rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return txtTeamMember.Text;
        }
    }
}
