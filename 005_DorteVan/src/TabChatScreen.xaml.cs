using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorteVan
{
    /// <summary>
    /// The chat window: one tab per open conversation, keyed (TabItem.DataContext) by the
    /// conversation id of a team and by the other person's id of a one-to-one chat; "#NEW#" is
    /// the tab of a chat that is being started. Also shows the network-unavailable banner.
    /// </summary>
    public partial class TabChatScreen : Window, IDisposable
    {
        public const string NewChatKey = "#NEW#";

        private MainFrame MainFrameControl;
        public bool logoutProcessStarted;
        private Rect undockedBounds;

        public TabChatScreen(MainFrame mainFrame)
        {
            InitializeComponent();
            MainFrameControl = mainFrame;
        }

        public bool IsinDockState { get; private set; }

        #region Tabs

        /// <summary>
        /// Adds the screen as a new tab, or brings the tab of its conversation to the front.
        /// </summary>
        public void AddChatScreen(ChatScreen chatScreen, bool IsFocused)
        {
            // A conversation started from the new-chat tab takes that tab's place.
            if (MainFrameControl.removeAddTab)
            {
                MainFrameControl.removeAddTab = false;
                TabItem draft = FindTab(NewChatKey);
                if (draft != null && draft.Content != chatScreen)
                {
                    ChatTabControl.Items.Remove(draft);
                }
            }
            string key = GetKey(chatScreen.conversation);
            TabItem tab = FindTab(key);
            if (tab == null)
            {
                TabScreenHeader header = new TabScreenHeader(this);
                header.Title = Helper.GetSpecialCharactersFromString(chatScreen.conversation.userName);
                tab = new TabItem();
                tab.Header = header;
                tab.DataContext = key;
                tab.Content = chatScreen;
                ChatTabControl.Items.Add(tab);
                chatScreen.setPlaceHolderGrid(header, chatScreen.conversation);
                chatScreen.ChatScreenProcess();
                // ChatScreenProcess loads the conversation's picture on the dispatcher; the tab
                // shows it once it is there.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    if (chatScreen.ChatImageSource != null && chatScreen.ChatImageSource.UriSource != null)
                    {
                        header.imgThumbnail.Source = chatScreen.ChatImageSource;
                    }
                }));
            }
            if (IsFocused || ChatTabControl.SelectedItem == null)
            {
                ChatTabControl.SelectedItem = tab;
            }
            Title = "Chat - " + (tab.Header as TabScreenHeader).Title;
        }

        /// <summary>
        /// Brings the tab with this key to the front; a conversation given (one-to-one chat)
        /// refreshes what the tab shows of it.
        /// </summary>
        public void SetChatScreenObject(string key, ConversationData conversation)
        {
            TabItem tab = FindTab(key);
            if (tab == null && conversation != null)
            {
                tab = FindTab(conversation.id);
            }
            if (tab == null)
            {
                return;
            }
            ChatTabControl.SelectedItem = tab;
            ChatScreen chatScreen = tab.Content as ChatScreen;
            if (chatScreen != null && conversation != null && chatScreen.conversation != conversation)
            {
                chatScreen.conversation.mute = conversation.mute;
                chatScreen.conversation.mute_end_time = conversation.mute_end_time;
                chatScreen.CheckMenu(chatScreen.conversation, MainFrameControl);
            }
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Show();
            Activate();
        }

        /// <summary>
        /// With no tab left open, a new chat tab is shown.
        /// </summary>
        public void checkAndAddDefaultTabItem()
        {
            if (ChatTabControl.Items.Count == 0)
            {
                ConversationData conversation = new ConversationData(NewChatKey);
                conversation.userID = NewChatKey;
                conversation.userName = "New Chat";
                conversation.type = ChatMode.chat;
                AddChatScreen(new ChatScreen(conversation, MainFrameControl), true);
            }
        }

        public bool IsChatScreenOpenForMessageId(string conversationID)
        {
            return FindScreen(conversationID) != null;
        }

        /// <summary>
        /// A tab of a one-to-one chat is keyed by the other person's id once it is known.
        /// </summary>
        public void updateTabDataContext(string oldKey, string newKey)
        {
            TabItem tab = FindTab(oldKey);
            if (tab != null)
            {
                tab.DataContext = newKey;
            }
        }

        /// <summary>
        /// Reloads the history of an open conversation. False when it is not open.
        /// </summary>
        public bool RefreshChatScreen(string conversationID)
        {
            ChatScreen chatScreen = FindScreen(conversationID);
            if (chatScreen == null)
            {
                return false;
            }
            chatScreen.RefreshChatMessages();
            return true;
        }

        public void CloseTab(TabItem tab)
        {
            ChatScreen chatScreen = tab.Content as ChatScreen;
            ChatTabControl.Items.Remove(tab);
            if (chatScreen != null)
            {
                chatScreen.Window_Closing(this, new CancelEventArgs());
                lock (ChatManager.conversationList)
                {
                    ChatManager.conversationList.Remove(chatScreen.conversation.id);
                }
                chatScreen.Dispose();
            }
            if (ChatTabControl.Items.Count == 0)
            {
                Hide();
            }
        }

        /// <summary>
        /// A team deleted by its owner: its tab closes.
        /// </summary>
        public void DeleteConversationFromPush(string conversationID)
        {
            TabItem tab = ScreensTabs().FirstOrDefault(t => ((ChatScreen)t.Content).conversation.id == conversationID);
            if (tab != null)
            {
                CloseTab(tab);
            }
            ConversationData conversation = ConversationRepository.GetConversation(conversationID);
            if (conversation != null)
            {
                ConversationRepository.RemoveConversation(conversation);
            }
        }

        #endregion

        #region What the push channel and the colleague list update

        public void RefreshPresenceStatus()
        {
            foreach (ChatScreen chatScreen in Screens())
            {
                chatScreen.ChatScreenProcess();
            }
        }

        public void UpdateChatScreenName(string userID, string userName)
        {
            foreach (TabItem tab in ScreensTabs())
            {
                ChatScreen chatScreen = (ChatScreen)tab.Content;
                if (chatScreen.conversation.type == ChatMode.chat && chatScreen.conversation.userID == userID)
                {
                    chatScreen.conversation.userName = userName;
                    chatScreen.txtChatUserName.Text = Helper.GetSpecialCharactersFromString(userName);
                    chatScreen.txtChatUserName.ToolTip = chatScreen.txtChatUserName.Text;
                    ((TabScreenHeader)tab.Header).Title = chatScreen.txtChatUserName.Text;
                }
            }
        }

        /// <summary>
        /// A colleague changed his picture: the open chats with him show it and a system line.
        /// </summary>
        public void UpdateChatImageThumbnailAndAddSytemMessage(string userID, string userImage, string systemMessage, string toUserName)
        {
            foreach (TabItem tab in ScreensTabs())
            {
                ChatScreen chatScreen = (ChatScreen)tab.Content;
                bool isOneToOne = chatScreen.conversation.type == ChatMode.chat && chatScreen.conversation.userID == userID;
                bool isMember = chatScreen.conversation.members != null && chatScreen.conversation.members.Any(m => m.id == userID);
                if (!isOneToOne && !isMember)
                {
                    continue;
                }
                if (isOneToOne && !string.IsNullOrEmpty(userImage))
                {
                    try
                    {
                        ((TabScreenHeader)tab.Header).imgThumbnail.Source = Helper.GetBitmapImage(userImage, UriKind.RelativeOrAbsolute);
                        ((TabScreenHeader)tab.Header).gridProfileImage.Visibility = Visibility.Visible;
                        ((TabScreenHeader)tab.Header).gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("TabChatScreen UpdateChatImageThumbnail Ex_" + ex.Message, LoggingLevel.Error);
                    }
                }
                MessageData message = new MessageData();
                message.to = chatScreen.conversation.id;
                message.from = userID;
                message.userName = toUserName;
                message.subType = "UTP";
                message.body = systemMessage;
                message.msgID = Convert.ToString((long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
                chatScreen.UpdateChatMessage(message, false);
                chatScreen.setProfileImagesAfterRefresh();
            }
        }

        /// <summary>
        /// A message of this user was acknowledged by someone: its count goes up.
        /// </summary>
        public void SetAckedMsgCount(DataRow row)
        {
            string conversationID = Read(row, "conversation_id");
            string messageID = Read(row, "message_id");
            if (messageID == string.Empty)
            {
                messageID = Read(row, "msg_id");
            }
            foreach (ChatScreen chatScreen in Screens())
            {
                if (conversationID != string.Empty && chatScreen.conversation.id != conversationID)
                {
                    continue;
                }
                UC_ChatSendMessageControl control = chatScreen.ChatListBox.Items.OfType<UC_ChatSendMessageControl>()
                    .FirstOrDefault(c => c.MsgId == messageID || (c.Sentmessage != null && c.Sentmessage.msgID == messageID));
                MessageData message = control == null ? null : (control.Sentmessage ?? chatScreen.conversation.messageList.FirstOrDefault(m => m.msgID == messageID));
                if (message == null)
                {
                    continue;
                }
                string count = Read(row, "workflow_participants_count");
                message.workflow_participants_count = count != string.Empty ? count : Convert.ToString(chatScreen.TryToParse(message.workflow_participants_count) + 1);
                string members = Read(row, "conversation_members_count");
                if (members != string.Empty)
                {
                    message.conversation_members_count = members;
                }
                chatScreen.SetAckedMsgReportStatus(message, control);
            }
        }

        /// <summary>
        /// The push connection dropped: messages still waiting for their delivery mark show the
        /// resend icon.
        /// </summary>
        public void setAllOnGoingChatMessageStatusToFail()
        {
            foreach (ChatScreen chatScreen in Screens())
            {
                foreach (UC_ChatSendMessageControl control in chatScreen.sentMessages.Values)
                {
                    if (control.imgHalfAck.Visibility != Visibility.Visible && control.imgFullAck.Visibility != Visibility.Visible && control.imgChatClose.Visibility != Visibility.Visible)
                    {
                        control.imgRefreshSend.Visibility = Visibility.Visible;
                        chatScreen.sendFailMessage = true;
                    }
                }
            }
        }

        public void NetworkChange_NetworkAvailabilityChanged(bool isNetworkAvailable)
        {
            gridNetworkUnavailable.Visibility = isNetworkAvailable ? Visibility.Collapsed : Visibility.Visible;
            foreach (ChatScreen chatScreen in Screens())
            {
                chatScreen.btnSendMessage.IsEnabled = isNetworkAvailable;
            }
        }

        public void stopCreateChatListThread()
        {
            foreach (ChatScreen chatScreen in Screens())
            {
                chatScreen.stopCreateChatListThread();
            }
        }

        #endregion

        #region Window

        private void hlinkRetry_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.Hyperlink_Click(sender, e);
        }

        private void ChatTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != ChatTabControl)
            {
                return;
            }
            TabItem tab = ChatTabControl.SelectedItem as TabItem;
            if (tab != null && tab.Header is TabScreenHeader)
            {
                ((TabScreenHeader)tab.Header).UnreadCount = 0;
                Title = "Chat - " + ((TabScreenHeader)tab.Header).Title;
            }
        }

        /// <summary>
        /// Docks the chat window to the left of the main window, at its height.
        /// </summary>
        private void imgDock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window mainWindow = MainFrameControl.mainApplicationWindowObject as Window;
            if (mainWindow == null)
            {
                return;
            }
            undockedBounds = new Rect(Left, Top, Width, Height);
            WindowState = WindowState.Normal;
            Top = mainWindow.Top;
            Height = mainWindow.ActualHeight;
            Left = Math.Max(0, mainWindow.Left - Width);
            IsinDockState = true;
            imgDock.Visibility = Visibility.Collapsed;
            imgUnDock.Visibility = Visibility.Visible;
        }

        public void imgUnDock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsinDockState && undockedBounds.Width > 0)
            {
                Left = undockedBounds.Left;
                Top = undockedBounds.Top;
                Width = undockedBounds.Width;
                Height = undockedBounds.Height;
            }
            IsinDockState = false;
            imgDock.Visibility = Visibility.Visible;
            imgUnDock.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Closing hides the window and keeps the conversations, except when signing out.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!logoutProcessStarted)
            {
                e.Cancel = true;
                Hide();
            }
        }

        public void Dispose()
        {
            logoutProcessStarted = true;
            foreach (TabItem tab in ChatTabControl.Items.OfType<TabItem>().ToList())
            {
                ChatScreen chatScreen = tab.Content as ChatScreen;
                if (chatScreen != null)
                {
                    chatScreen.Dispose();
                }
            }
            ChatTabControl.Items.Clear();
            Close();
        }

        #endregion

        private static string GetKey(ConversationData conversation)
        {
            if (conversation.userID == NewChatKey || conversation.id == NewChatKey)
            {
                return NewChatKey;
            }
            if (conversation.type == ChatMode.groupchat || conversation.type == ChatMode.huddle)
            {
                return conversation.id;
            }
            return conversation.userID != string.Empty ? conversation.userID : conversation.id;
        }

        private TabItem FindTab(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            return ChatTabControl.Items.OfType<TabItem>().FirstOrDefault(tab => tab.DataContext != null && tab.DataContext.ToString() == key);
        }

        private ChatScreen FindScreen(string conversationID)
        {
            return Screens().FirstOrDefault(screen => screen.conversation != null && screen.conversation.id == conversationID);
        }

        private IEnumerable<TabItem> ScreensTabs()
        {
            return ChatTabControl.Items.OfType<TabItem>().Where(tab => tab.Content is ChatScreen && ((ChatScreen)tab.Content).conversation != null).ToList();
        }

        private IEnumerable<ChatScreen> Screens()
        {
            return ScreensTabs().Select(tab => (ChatScreen)tab.Content);
        }

        private static string Read(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? row[column].ToString() : string.Empty;
        }
    }
}
