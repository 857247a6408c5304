/*
 * Renders one inbox conversation row from an InboxConversationData and keeps that object as the
 * row's state, so the row text and the data fields change together. The constructor copies the id,
 * group flag and last message id into public fields and fills the texts. UpdateInboxControler then
 * updates both the data and the row when a message arrives. It also raises the unread count on
 * this row and on MainFrame's inbox header, and moves the row to the top of
 * MainFrame.InboxControl's list. The acknowledgement, presence and picture updates each touch only
 * their own text or image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DorteVan.Data;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// One conversation of the inbox: its name, last message, time, unread count, the presence of the
    /// other user and whether the last message sent was delivered or read.
    /// </summary>
    public partial class UC_InboxControl : UserControl
    {
        public int id;
        public bool group;
        public string Last_message_id = string.Empty;
        public InboxConversationData conversation;
        public MainFrame mainFrame;

        public UC_InboxControl(InboxConversationData conversation, MainFrame mainFrame)
        {
            InitializeComponent();
            this.conversation = conversation;
            this.mainFrame = mainFrame;
            this.id = conversation.Id;
            this.group = conversation.IsGroup;
            this.Last_message_id = conversation.LastMessageId;
            txtName.Text = conversation.Name;
            txtLastMessage.Text = LastMessageText(conversation.LastMessageSenderName, conversation.LastMessage);
            txtTime.Text = conversation.LastMessageCreatedAt;
            SetUnreadCount(conversation.UnreadCount);
            // The initials come from the upper-cased conversation name, using the "groupchat" rule
            // for groups and the "chat" rule otherwise.
            txtProfilePlaceHolder.Text = Helper.GetUserNameForPlaceHolder(conversation.Name.ToUpper(), group ? "groupchat" : "chat");
            try
            {
                // The placeholder colour comes from a resource key built from
                // Helper.getSumOfDigits. The input is the conversation id for a group and the
                // other user's id for a one-to-one chat; a result of 7 gives
                // profilePlaceHolderGridColor7. A missing resource throws here, is logged, and
                // leaves the default background.
                gridProfilePlaceHolder.Background = (System.Windows.Media.Brush)mainFrame.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(Helper.getSumOfDigits(group ? conversation.Id.ToString() : conversation.OtherUserId)));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl placeholder = " + ex.Message, LoggingLevel.Error);
            }
        }

        public bool IsUnread
        {
            get { return conversation.UnreadCount > 0; }
        }

        private string LastMessageText(string senderName, string message)
        {
            // Only group rows name the sender. For example, sender X with message "hi" shows "X:
            // hi", while a one-to-one row shows just "hi".
            if (group && !string.IsNullOrEmpty(senderName))
            {
                return senderName + ": " + message;
            }
            return message;
        }

        public void SetUnreadCount(int count)
        {
            // Negative counts are clamped to zero, so SetUnreadCount(-2) stores 0 and hides the
            // badge.
            conversation.UnreadCount = Math.Max(0, count);
            txtUnreadCount.Text = conversation.UnreadCount.ToString();
            brdUnreadCount.Visibility = conversation.UnreadCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            txtName.FontWeight = conversation.UnreadCount > 0 ? FontWeights.Bold : FontWeights.Normal;
        }

        /// <summary>
        /// A message sent or received in this conversation becomes its last message; one from somebody
        /// else counts as unread. A typing notice (composing, paused, inactive) changes nothing.
        /// </summary>
        public void UpdateInboxControler(MessageData message, bool isGroup)
        {
            // Typing notices leave the last message, the time and the unread count untouched.
            if (message.isCompose || message.isPaused || message.isInactive)
            {
                return;
            }
            Last_message_id = message.id;
            conversation.LastMessageId = message.id;
            conversation.LastMessage = Helper.GetSpecialCharactersFromString(message.body);
            conversation.LastMessageSenderId = message.from;
            conversation.LastMessageSenderName = message.userName;
            // The time is taken from the local clock when the message is handled, not from the
            // message itself.
            conversation.LastMessageCreatedAt = DateTime.Now.ToShortTimeString();
            txtLastMessage.Text = LastMessageText(message.userName, conversation.LastMessage);
            txtTime.Text = conversation.LastMessageCreatedAt;
            // A new last message has not been acknowledged yet, so any earlier Delivered or Seen
            // text is cleared.
            txtAckStatus.Text = string.Empty;
            // If mainFrame or its CurrentSite is missing, the message is treated as coming from
            // somebody else.
            bool isOwnMessage = mainFrame != null && mainFrame.CurrentSite != null && message.from == mainFrame.CurrentSite.UserPrimaryID;
            if (!isOwnMessage)
            {
                // The row count and the inbox header total rise by one for each incoming message.
                SetUnreadCount(conversation.UnreadCount + 1);
                mainFrame.SetInboxHeaderIncreaseCount();
            }
            // The conversation with the newest message goes to the top of its list.
            System.Collections.ObjectModel.ObservableCollection<UC_InboxControl> items = mainFrame != null && mainFrame.InboxControl != null ? mainFrame.InboxControl.InboxList.ItemsSource as System.Collections.ObjectModel.ObservableCollection<UC_InboxControl> : null;
            // A row already at index 0, or not in the list at all, is left where it is.
            if (items != null && items.Contains(this) && items.IndexOf(this) > 0)
            {
                items.Move(items.IndexOf(this), 0);
            }
        }

        /// <summary>
        /// The last message was delivered ("D") or read.
        /// </summary>
        public void UpdateAck(AckNotificationEventArgs updateInformation)
        {
            // Any acknowledgement type other than "D" is shown as Seen.
            txtAckStatus.Text = updateInformation.ack.type == "D" ? "Delivered" : "Seen";
        }

        public void SetPresence(string statusText, string customStatusText)
        {
            // A non-empty custom status replaces the presence text.
            txtStatus.Text = string.IsNullOrEmpty(customStatusText) ? statusText : customStatusText;
        }

        public void SetProfileImage(string imagePath)
        {
            try
            {
                // Unlike the header picture, a relative path is accepted here. A failed load is
                // logged and the placeholder stays.
                imgUser.Source = Helper.GetBitmapImage(imagePath, UriKind.RelativeOrAbsolute);
                imgUser.Visibility = Visibility.Visible;
                gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl SetProfileImage = " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
