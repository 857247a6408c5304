using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DorteVan
{
    /// <summary>
    /// The chat screen's own work that is not fetching, searching or acknowledging: the colleague
    /// chips of the "add members" header, outgoing messages and attachments, deleting messages,
    /// links in messages, and the pictures and place holders of the screen and its tab.
    /// </summary>
    public class Sub_ChatScreen
    {
        private ChatScreen chatScreen;
        private long lastMsgID;

        public Sub_ChatScreen(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        #region Colleague chips

        /// <summary>
        /// Adds a chip for the colleague before the search box, the last item of the list, and
        /// takes the colleague out of the suggestions.
        /// </summary>
        public void AddTeamControl(ChatScreen.TeamOrFollowersList teamSelectedItem, ConversationData pconversation)
        {
            try
            {
                // With no item given, the conversation's other person is taken from the
                // suggestions or built from the conversation.
                if (teamSelectedItem == null && pconversation != null)
                {
                    teamSelectedItem = getTeamControlFromTeamMemberList(pconversation);
                }
                // A colleague who already has a chip gets no second one.
                if (teamSelectedItem == null || chatScreen.checkMemberObjectPresentInTextBox(teamSelectedItem.ID))
                {
                    return;
                }
                ComposeTeamControl ucTeamControl = new ComposeTeamControl();
                if (teamSelectedItem.hasDefaultPhoto != null && teamSelectedItem.hasDefaultPhoto.ToUpper() == "TRUE")
                {
                    ucTeamControl.gridProfileImage.Visibility = Visibility.Collapsed;
                    ucTeamControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                    // The number Helper.getSumOfDigits gives for the ID picks the brush: 7 reads
                    // "profilePlaceHolderGridColor7". A missing key, or a number past Int16,
                    // throws, and the catch below leaves the colleague without a chip.
                    long total = Helper.getSumOfDigits(teamSelectedItem.ID);
                    ucTeamControl.gridProfilePlaceHolder.Background = (SolidColorBrush)chatScreen.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(total));
                    ucTeamControl.profilePlaceHolderName.Text = teamSelectedItem.profileName;
                }
                ucTeamControl.HorizontalAlignment = HorizontalAlignment.Left;
                ucTeamControl.VerticalAlignment = VerticalAlignment.Center;
                ucTeamControl.DataContext = teamSelectedItem;
                ucTeamControl.imgCloseGrid.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgClose_MouseLeftButtonUp);

                // The chip goes in at Count - 1, so the search box stays the last item. The list
                // must already hold that box; an empty list makes the index -1 and throws.
                chatScreen.colleagueListBox.Items.Insert(chatScreen.colleagueListBox.Items.Count - 1, ucTeamControl);
                chatScreen.teamMembers.Remove(chatScreen.teamMembers.FirstOrDefault(member => member.ID == teamSelectedItem.ID));

                chatScreen.ColleagueSearch.Text = string.Empty;
                // Set to null first, because assigning the same collection again would not make
                // the box read it anew.
                chatScreen.ColleagueSearch.ItemsSource = null;
                chatScreen.ColleagueSearch.ItemsSource = chatScreen.teamMembers;
                chatScreen.ColleagueSearch.SelectedItem = null;
                // Once there is a chip, there is someone to write to, so sending and attaching are
                // turned on.
                chatScreen.btnSendMessage.IsEnabled = true;
                chatScreen.gridChatAttachment.IsEnabled = true;
                chatScreen.gridChatAttachment.Opacity = 1;
                chatScreen.ShowTeamChatTooltipPopup(null);
            }
            catch (Exception ex)
            {
                // Any failure leaves the picker as it was, apart from what was already changed; it
                // is only logged.
                Helper.WriteToLogFile("Sub_ChatScreen AddTeamControl Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Chips for e-mail addresses typed into the search box, separated by ';' or ','.
        /// </summary>
        public void CreateControl(string pemailIDs)
        {
            // Null means the text of the search box. Either way only the whole string is trimmed.
            string emailid = pemailIDs != null ? pemailIDs.Trim() : chatScreen.ColleagueSearch.Text.Trim();
            // Each part goes to the check as it is, leading spaces included. Empty parts from ";;"
            // or a trailing ',' reach the check too.
            foreach (string emailAddress in emailid.Split(new char[] { ';', ',' }))
            {
                if (chatScreen.IsEmailaddressValid(emailAddress))
                {
                    ChatScreen.TeamOrFollowersList teamSelectedItem = new ChatScreen.TeamOrFollowersList();
                    // The address itself is the ID, so the duplicate test in AddTeamControl
                    // compares addresses.
                    teamSelectedItem.ID = emailAddress;
                    teamSelectedItem.Name = emailAddress;
                    teamSelectedItem.Conversation_ID = string.Empty;
                    teamSelectedItem.ImageFilePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                    try
                    {
                        teamSelectedItem.Imagebitmap = Helper.GetBitmapImage(teamSelectedItem.ImageFilePath, UriKind.Absolute);
                    }
                    catch (Exception)
                    {
                        // A picture that will not load leaves the chip without one; the chip is
                        // still added.
                        teamSelectedItem.Imagebitmap = null;
                    }
                    AddTeamControl(teamSelectedItem, null);
                }
            }
        }

        /// <summary>
        /// The chip's close image: the colleague goes back to the suggestions.
        /// </summary>
        public void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to the chip that holds it. If none is found,
            // nothing is removed, but focus still returns to the box.
            for (DependencyObject parent = sender as DependencyObject; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                ComposeTeamControl teamControl = parent as ComposeTeamControl;
                if (teamControl != null)
                {
                    chatScreen.RemoveTeamControl(teamControl);
                    break;
                }
            }
            chatScreen.FocusAutocompletebox();
        }

        /// <summary>
        /// A suggestion entry for the other person of a one-to-one conversation.
        /// </summary>
        public ChatScreen.TeamOrFollowersList getTeamControlFromTeamMemberList(ConversationData pconversation)
        {
            if (pconversation == null)
            {
                return null;
            }
            // A colleague already in the suggestions is reused. Otherwise an entry is built from
            // the conversation.
            ChatScreen.TeamOrFollowersList item = chatScreen.teamMembers.FirstOrDefault(member => member.ID == pconversation.userID);
            if (item == null)
            {
                item = new ChatScreen.TeamOrFollowersList();
                item.ID = pconversation.userID;
                item.Name = Helper.GetSpecialCharactersFromString(pconversation.userName);
                item.Conversation_ID = pconversation.id;
                // The bool becomes "True" or "False", which AddTeamControl matches after ToUpper.
                item.hasDefaultPhoto = pconversation.has_default_photo.ToString();
                item.profileName = Helper.GetUserNameForPlaceHolder(item.Name, "chat");
            }
            return item;
        }

        /// <summary>
        /// "Add members" on an existing conversation: the header becomes the colleague picker. A
        /// one-to-one conversation starts with its other person already chosen.
        /// </summary>
        public void ShowAddMemberHeader()
        {
            chatScreen.gridHeader.Visibility = Visibility.Collapsed;
            chatScreen.gridNewHeader.Visibility = Visibility.Visible;
            chatScreen.addColleagueTickGrid.Visibility = Visibility.Visible;
            chatScreen.addColleaguecloseGrid.Visibility = Visibility.Visible;
            chatScreen.EnableTeamWrapPanel();
            chatScreen.SetTeamMemberCombo(null);
            // Only a one-to-one conversation starts with a chip; teams and huddles start with
            // none.
            if (chatScreen.conversation != null && chatScreen.conversation.type == ChatMode.chat)
            {
                AddTeamControl(null, chatScreen.conversation);
            }
            chatScreen.SetDefaultTextAutoComplete();
            chatScreen.FocusAutocompletebox();
        }

        /// <summary>
        /// Drops every chip; the search box stays as the only item.
        /// </summary>
        public void ClearColleaguePicker()
        {
            // Copied to a list first, because removing from Items while enumerating it would
            // throw.
            List<ComposeTeamControl> chips = chatScreen.colleagueListBox.Items.OfType<ComposeTeamControl>().ToList();
            foreach (ComposeTeamControl chip in chips)
            {
                chatScreen.colleagueListBox.Items.Remove(chip);
                ChatScreen.TeamOrFollowersList member = chip.DataContext as ChatScreen.TeamOrFollowersList;
                // The colleague goes back to the suggestions unless an entry with the same ID is
                // there already.
                if (member != null && !chatScreen.teamMembers.Any(m => m.ID == member.ID))
                {
                    chatScreen.teamMembers.Add(member);
                }
            }
            chatScreen.ColleagueSearch.SelectedItem = null;
            chatScreen.ShowTeamChatTooltipPopup(null);
        }

        /// <summary>
        /// Whether members other than the creator may add members to this team.
        /// </summary>
        public void GetAddMemberSetting()
        {
            // The request runs on the calling thread. Only the menu update below goes through the
            // dispatcher.
            FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
            string result = connector.GetMemberInviteSetting(chatScreen.conversation.id);
            if (string.IsNullOrEmpty(result))
            {
                return;
            }
            DataSet settings = connector.GetDataSetFromJSON(result);
            string value = null;
            // If several tables carry the column, the last one wins.
            foreach (DataTable table in settings.Tables)
            {
                if (table.Columns.Contains("other_member_invite") && table.Rows.Count > 0)
                {
                    value = table.Rows[0]["other_member_invite"].ToString();
                }
            }
            if (value != null)
            {
                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Anything but "Y", in any case, counts as "N".
                    chatScreen.AddMemeberToGroup = value.ToUpper() == "Y" ? "Y" : "N";
                    chatScreen.mnuSettingInvite.IsChecked = chatScreen.AddMemeberToGroup == "Y";
                }));
            }
        }

        #endregion

        #region Colleague list rows

        /// <summary>
        /// The rows of the chat tab's colleague list that stand for this conversation: the other
        /// person of a one-to-one chat, else the team.
        /// </summary>
        public List<DataRow> GetDataRowfromMasterorColleaguesList()
        {
            List<DataRow> rows = new List<DataRow>();
            if (chatScreen.MainFrameControl == null || chatScreen.MainFrameControl.chatColleaguesListControl == null)
            {
                return rows;
            }
            DataTable master = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList;
            if (master == null)
            {
                return rows;
            }
            ConversationData conversation = chatScreen.conversation;
            string filter;
            if (conversation.type == ChatMode.groupchat || conversation.type == ChatMode.huddle)
            {
                // Teams and huddles are listed under the conversation id with type groupchat. A
                // one-to-one chat is listed under the other person's id with type chat. Single
                // quotes are doubled for the filter syntax: O'Neil becomes 'O''Neil'.
                filter = "chatColleagueID='" + conversation.id.Replace("'", "''") + "' and chatconversation_type='groupchat'";
            }
            else
            {
                filter = "chatColleagueID='" + conversation.userID.Replace("'", "''") + "' and chatconversation_type='chat'";
            }
            // Select runs under a lock on the table, so it cannot overlap other code that locks
            // the same table.
            lock (master)
            {
                rows.AddRange(master.Select(filter));
            }
            return rows;
        }

        /// <summary>
        /// Fills the conversation from the colleague list row of the given colleague.
        /// </summary>
        public void SetDataToConversation(string chatUserID)
        {
            DataTable master = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList;
            if (master == null || string.IsNullOrEmpty(chatUserID))
            {
                return;
            }
            // Matches on the ID alone, of any type; the first row wins.
            DataRow[] rows = master.Select("chatColleagueID='" + chatUserID.Replace("'", "''") + "'");
            if (rows.Length > 0)
            {
                DataRow row = rows[0];
                chatScreen.conversation.userID = chatUserID;
                chatScreen.conversation.userName = row["chatScreenname"].ToString();
                chatScreen.conversation.type = row["chatconversation_type"].ToString();
                string conversationID = row["chatconversation_id"].ToString();
                // A row with no conversation id leaves the conversation's own id in place.
                if (!string.IsNullOrEmpty(conversationID))
                {
                    chatScreen.conversation.id = conversationID;
                }
                // Only "true", in any case, counts as a default photo.
                chatScreen.conversation.has_default_photo = row["has_default_photo"].ToString().ToUpper() == "TRUE";
            }
        }

        #endregion

        #region Pictures and place holders

        /// <summary>
        /// The sender's picture on a received message, or the coloured place holder with the
        /// sender's initials when there is none.
        /// </summary>
        public void SetChatReceiveControlProfileImage(UC_ChatReceiveMessageControl pucChatMessageControl)
        {
            MessageData message = pucChatMessageControl.DataContext as MessageData;
            // Without MessageData the sender is empty, and the place holder is shown.
            string from = message != null ? message.from : string.Empty;
            string imagePath = Helper.GetImagePath_FromTemp(from);
            if (string.IsNullOrEmpty(imagePath))
            {
                chatScreen.setChatReceiveControlPlaceHolder(pucChatMessageControl, from);
                return;
            }
            try
            {
                pucChatMessageControl.imgchatUserPhoto.Source = Helper.GetBitmapImage(imagePath, UriKind.RelativeOrAbsolute);
                pucChatMessageControl.gridProfileImage.Visibility = Visibility.Visible;
                pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
            }
            catch (Exception)
            {
                // A picture that is found but will not load also gets the place holder.
                chatScreen.setChatReceiveControlPlaceHolder(pucChatMessageControl, from);
            }
        }

        /// <summary>
        /// The tab header's place holder: the conversation's initials on its colour when it has no
        /// picture.
        /// </summary>
        public void SetPlaceHolderGrid(TabScreenHeader tabHeader, ConversationData conversation)
        {
            if (tabHeader == null || conversation == null)
            {
                return;
            }
            // The same key as the colleague list rows use: the other person for a one-to-one chat,
            // else the conversation. A person's tab and chip therefore get the same colour.
            string key = conversation.type == ChatMode.chat ? conversation.userID : conversation.id;
            if (conversation.has_default_photo)
            {
                long sum = Helper.getSumOfDigits(key);
                tabHeader.gridProfileImage.Visibility = Visibility.Collapsed;
                tabHeader.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                tabHeader.gridProfilePlaceHolder.Background = (SolidColorBrush)chatScreen.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum));
                tabHeader.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(Helper.GetSpecialCharactersFromString(conversation.userName), conversation.type == ChatMode.chat ? "chat" : "groupchat");
            }
            else
            {
                tabHeader.gridProfileImage.Visibility = Visibility.Visible;
                tabHeader.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The picture shown beside "is typing": the typist's picture, else the default one.
        /// </summary>
        public void SetProfileImageForTypingIndicator(string strPreview_URL)
        {
            // The given URL comes first, then the other person's cached picture, then the default
            // picture.
            string path = string.IsNullOrEmpty(strPreview_URL) ? Helper.GetImagePath_FromTemp(chatScreen.conversation.userID) : strPreview_URL;
            if (string.IsNullOrEmpty(path))
            {
                path = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            }
            try
            {
                chatScreen.imgstausgridMessage.Source = Helper.GetBitmapImage(path, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                // On failure the previous picture stays; the error is only logged.
                Helper.WriteToLogFile("Sub_ChatScreen SetProfileImageForTypingIndicator Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The presence dot of a member, by the presence ids the acknowledgement report also reads
        /// (3 online, 4 busy, 6 idle, 7 mobile, else offline).
        /// </summary>
        public void SetPresenceImageToControl(Image image, string presenceOptionID, string presenceString)
        {
            string state = (presenceString ?? string.Empty).ToLower();
            string file;
            if (presenceOptionID == "3" || state == "online")
                file = "chat_online.png";
            else if (presenceOptionID == "4" || state == "busy")
                file = "chat_busy.png";
            else if (presenceOptionID == "6" || state == "idle")
                file = "chat_idle.png";
            else if (presenceOptionID == "7" || state == "online on mobile")
                file = "chat_mobile.png";
            else
                file = "chat_offline.png";
            image.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/" + file));
        }

        public void SetToolTipForMute(string muteEndTime)
        {
            chatScreen.imageMute.ToolTip = string.IsNullOrEmpty(muteEndTime) ? "Muted" : "Muted until " + muteEndTime;
        }

        #endregion

        #region Messages

        /// <summary>
        /// A message typed in this screen, in the form PulseRequestEncoder sends and the message
        /// controls show: "to" is the conversation, "id" the message's own id that the server's
        /// acknowledgement names, msgID the time in milliseconds until the server gives its own
        /// (one past this screen's last msgID when the time is not later, so each one differs).
        /// </summary>
        public MessageData CreateChatMessage(bool isTypedMessage)
        {
            ConversationData conversation = chatScreen.conversation;
            MessageData message = new MessageData();
            message.from = chatScreen.MainFrameControl.CurrentSite.UserPrimaryID;
            message.userName = chatScreen.MainFrameControl.CurrentSite.UserName;
            message.to = conversation.id;
            // "N" gives 32 hex digits with no hyphens.
            message.id = Guid.NewGuid().ToString("N");
            message.otherUserId = conversation.userID;
            // Huddles go out as groupchat and outlook chats as chat; other types are sent as they
            // are.
            message.type = conversation.type == ChatMode.huddle ? ChatMode.groupchat : (conversation.type == ChatMode.outlookchat ? ChatMode.chat : conversation.type);
            // The clock decides unless it has not moved past the last id. With last 5000, a clock
            // of 4990 gives 5001 and a clock of 6000 gives 6000. lastMsgID starts at 0 for each
            // screen.
            lastMsgID = Math.Max(lastMsgID + 1, (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
            message.msgID = Convert.ToString(lastMsgID);
            message.jid = Constants.SESSION_ID;
            message.platform = "13";
            message.body = isTypedMessage ? chatScreen.ChatTextBox.Text.Trim() : string.Empty;
            // The flag is matched case-insensitively and sent as the strings "true" and "false". A
            // null type becomes empty.
            if (!string.IsNullOrEmpty(chatScreen.IsAcknowledgementRequired) && chatScreen.IsAcknowledgementRequired.ToUpper() == "TRUE")
            {
                message.is_ack_required = "true";
                message.ack_type = chatScreen.AcknowledgementType ?? string.Empty;
            }
            else
            {
                message.is_ack_required = "false";
                message.ack_type = string.Empty;
            }
            return message;
        }

        /// <summary>
        /// A chat state (composing, inactive) for the other side of the conversation.
        /// </summary>
        public void SendChatState(Func<MessageData, string> encoder)
        {
            // A conversation whose id is empty or "#NEW#" gets no chat state.
            if (chatScreen.conversation == null || chatScreen.conversation.id == string.Empty || chatScreen.conversation.id == "#NEW#")
            {
                return;
            }
            MessageData message = CreateChatMessage(false);
            // Each state takes a fresh msgID, which advances lastMsgID like any message.
            ChatEngine.SendChatMessage(encoder(message));
        }

        /// <summary>
        /// The files in listFileToUpload go out one by one: a message control each, then the
        /// upload queue. The text goes with the first file.
        /// </summary>
        public void UpdataChatFile(string body)
        {
            // Works on a copy, so changes to listFileToUpload do not reach the loop.
            List<string> files = new List<string>(chatScreen.listFileToUpload);
            foreach (string file in files)
            {
                MessageData message = CreateChatMessage(false);
                message.body = body;
                message.attachmentName = System.IO.Path.GetFileName(file);
                message.subType = "UFO";
                // Decided by the content type's prefix: "image/png" gives "Sendimage", anything
                // else "Sendpsd".
                message.contentType = Helper.GetContentType(file).StartsWith("image") ? "Sendimage" : "Sendpsd";
                message.preview_small = file;
                UC_ChatSendMessageControl sendControl = chatScreen.updateChatMessage.UpdateChatMessageInList(message, true) as UC_ChatSendMessageControl;
                FileUploadInfo info = new FileUploadInfo(file, chatScreen.conversation.id, chatScreen.MainFrameControl.CurrentSite.UserPrimaryID, chatScreen.MainFrameControl.CurrentSite.UserName, sendControl, message.is_ack_required, message.ack_type);
                // Without the upload helper the control is still shown, but no upload is queued.
                if (chatScreen.uploadChatFile_Media != null)
                {
                    chatScreen.uploadChatFile_Media.UploadChatFile(info, body);
                }
                // Only the first file carries the text.
                body = string.Empty;
            }
        }

        /// <summary>
        /// Messages held back while an upload ran or the conversation was being created.
        /// </summary>
        public void SendYetToBeSentMessages()
        {
            // Copied and cleared before sending, so a message held back meanwhile waits for the
            // next call.
            List<MessageData> pending = new List<MessageData>(chatScreen.yetToBeSentMessages);
            chatScreen.yetToBeSentMessages.Clear();
            foreach (MessageData message in pending)
            {
                // Addressed to the conversation's current id, not the one it had when held back.
                message.to = chatScreen.conversation.id;
                ChatEngine.SendChatMessage(PulseRequestEncoder.CreateMessageRequest(message));
            }
        }

        /// <summary>
        /// The progress of the chat uploads: the bar holds 100 per file queued (UploadChatFile
        /// adds them), so it shows the files done plus the part of the current one, with the time
        /// left at the rate so far. When a file is through, the next queued one starts; after the
        /// last one the bar resets to idle (Maximum 0) and the messages held back meanwhile go out.
        /// </summary>
        public void UploadProgressChanged(int percentage)
        {
            double maximum = chatScreen.totalFilesProgressBar.Maximum;
            // Maximum 0 is idle, so progress reported after the reset is ignored.
            if (maximum <= 0)
            {
                return;
            }
            // The queue plus the file in progress.
            int filesLeft = chatScreen.uploadQueue.Count + 1;
            double value = maximum - filesLeft * 100 + percentage;
            chatScreen.IsuploadisinProcess = true;
            chatScreen.ProgressBarGrid.Visibility = Visibility.Visible;
            chatScreen.totalFilesProgressBar.Value = value;
            // Measured from fileDownloadStartTime, which is not reset between files, so the rate
            // covers the whole batch. With three files (Maximum 300) and the second at 40%,
            // filesLeft is 2 and value is 300 - 200 + 40 = 140.
            double seconds = (DateTime.Now - chatScreen.fileDownloadStartTime).TotalSeconds;
            if (value > 0 && seconds > 0)
            {
                TimeSpan left = TimeSpan.FromSeconds(seconds * (maximum - value) / value);
                // After 20 s at value 40 of 300, the time left is 20 * 260 / 40 = 130 s, shown as
                // "02:10 left". mm holds only the minutes within the hour.
                chatScreen.UploadTimeBlock.Text = string.Format("{0:mm\\:ss} left", left);
            }
            // Only 100 ends a file.
            if (percentage < 100)
            {
                return;
            }
            if (chatScreen.uploadQueue.Count > 0)
            {
                chatScreen.currentqinfo = chatScreen.uploadQueue.Dequeue();
                chatScreen.uploadChatFile_Media.UploadFile(chatScreen.currentqinfo, string.Empty);
            }
            else
            {
                chatScreen.currentqinfo = null;
                chatScreen.ProgressBarGrid.Visibility = Visibility.Hidden;
                chatScreen.totalFilesProgressBar.Value = 0;
                chatScreen.totalFilesProgressBar.Maximum = 0;
                chatScreen.UploadTimeBlock.Text = string.Empty;
                chatScreen.IsuploadisinProcess = false;
                // Held-back messages go out only after the last file.
                SendYetToBeSentMessages();
            }
        }

        /// <summary>
        /// A system line (rename, members added or left, mute...): its text and the day it
        /// happened, which "copy chat" reads.
        /// </summary>
        public void SetSystemMessageControl(MessageData message, UC_ChatSystemMessageControl ucSystemMessageControl)
        {
            ucSystemMessageControl.MsgId = message.msgID;
            ucSystemMessageControl.DataContext = message;
            ucSystemMessageControl.txtblkSystemMessage.Text = Helper.GetSpecialCharactersFromString(message.body);
            long msgTime;
            if (long.TryParse(message.msgID, out msgTime))
            {
                // msgID is in milliseconds; Helper.GetDateTime is given seconds, so 1500 becomes
                // 1. A msgID that is not a number leaves the date empty.
                ucSystemMessageControl.tblkActualDate.Text = Helper.GetDateTime(msgTime / 1000).ToString("MMM d");
            }
            // In delete mode a new line gets its tick box as well.
            if (chatScreen.EnabledeleteMessage)
            {
                ucSystemMessageControl.CheckForDelete();
            }
        }

        /// <summary>
        /// Keeps the newest 50 rows: older rows leave the list and the conversation's message
        /// list keeps its last ten. True when rows were removed.
        /// </summary>
        public bool removePreviousMessages(ChatScreen pchatScreenObj)
        {
            const int keep = 50;
            bool removed = false;
            // The "previous messages" control stays at index 0 and is not counted. With it present
            // and 53 messages, the three oldest at index 1 are removed.
            int first = pchatScreenObj.ucChatPreviousMessageControl != null && pchatScreenObj.ChatListBox.Items.Contains(pchatScreenObj.ucChatPreviousMessageControl) ? 1 : 0;
            while (pchatScreenObj.ChatListBox.Items.Count - first > keep)
            {
                pchatScreenObj.ChatListBox.Items.RemoveAt(first);
                removed = true;
            }
            if (removed)
            {
                pchatScreenObj.ResetmessageListCount();
                if (pchatScreenObj.ucChatPreviousMessageControl != null)
                {
                    // Shown again, so older messages can be fetched once more.
                    pchatScreenObj.ucChatPreviousMessageControl.SetVisible();
                }
            }
            return removed;
        }

        /// <summary>
        /// Stops the screen's fetch and search threads.
        /// </summary>
        public void ResetThread()
        {
            foreach (Thread thread in new Thread[] { chatScreen.lthrFetchThread, chatScreen.lthrThread, chatScreen.lthrThread_search })
            {
                // Threads that are null or already finished are skipped.
                if (thread != null && thread.IsAlive)
                {
                    thread.Abort();
                }
            }
        }

        /// <summary>
        /// The message controls give a link its message as DataContext: it opens the first link
        /// of the message's body, its HTML entities decoded.
        /// </summary>
        public void HyperLink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            List<LinkItem> items = LinkFinder.Find(link != null && link.DataContext is MessageData ? ((MessageData)link.DataContext).body : null);
            if (items.Count > 0)
            {
                // Only the first link opens, its entities decoded: "&amp;" becomes "&".
                Process.Start(new ProcessStartInfo(System.Net.WebUtility.HtmlDecode(items[0].Href)));
                e.Handled = true;
            }
        }

        /// <summary>
        /// A huddle link: its site address as the join buttons make it, through the browser with
        /// the join flag.
        /// </summary>
        public void HyperLinkHuddle_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink link = sender as Hyperlink;
            List<LinkItem> items = LinkFinder.Find(link != null && link.DataContext is MessageData ? ((MessageData)link.DataContext).body : null);
            if (items.Count > 0)
            {
                string url = chatScreen.MainFrameControl.CurrentSite.URL + items[0].Href;
                if (!url.StartsWith("http"))
                {
                    url = "https://" + url;
                }
                // "&" when the link already has a query, else "?".
                url += (url.Contains("?") ? "&" : "?") + "send_join_url=Y";
                Process.Start(new ProcessStartInfo(url));
                e.Handled = true;
            }
        }

        #endregion

        #region Deleting messages

        /// <summary>
        /// Delete mode: every message gets its tick box and the delete bar shows.
        /// </summary>
        public void MnuDeleteMessage()
        {
            chatScreen.EnabledeleteMessage = true;
            chatScreen.stkDeleteMessages.Visibility = Visibility.Visible;
            // Items other than the three message controls, such as the previous-messages control,
            // get no tick box.
            foreach (object item in chatScreen.ChatListBox.Items)
            {
                if (item is UC_ChatSendMessageControl)
                    ((UC_ChatSendMessageControl)item).CheckForDelete();
                else if (item is UC_ChatReceiveMessageControl)
                    ((UC_ChatReceiveMessageControl)item).CheckForDelete();
                else if (item is UC_ChatSystemMessageControl)
                    ((UC_ChatSystemMessageControl)item).CheckForDelete();
            }
        }

        public void SelectAllForDelete(bool select)
        {
            foreach (object item in chatScreen.ChatListBox.Items)
            {
                if (item is UC_ChatSendMessageControl)
                {
                    if (select) ((UC_ChatSendMessageControl)item).CheckForDeleteCheck(); else ((UC_ChatSendMessageControl)item).CheckForDeleteUncheck();
                }
                else if (item is UC_ChatReceiveMessageControl)
                {
                    if (select) ((UC_ChatReceiveMessageControl)item).CheckForDeleteCheck(); else ((UC_ChatReceiveMessageControl)item).CheckForDeleteUncheck();
                }
                else if (item is UC_ChatSystemMessageControl)
                {
                    if (select) ((UC_ChatSystemMessageControl)item).CheckForDeleteCheck(); else ((UC_ChatSystemMessageControl)item).CheckForDeleteUncheck();
                }
            }
        }

        /// <summary>
        /// Deletes the ticked messages on the server in one request and takes them out of the
        /// list.
        /// </summary>
        public void DeleteSelectedMessages()
        {
            List<object> controls = new List<object>();
            List<string> ids = new List<string>();
            foreach (object item in chatScreen.ChatListBox.Items)
            {
                // A ticked row with no MsgId cannot be named to the server and is skipped.
                string msgID = null;
                if (item is UC_ChatSendMessageControl && ((UC_ChatSendMessageControl)item).chkDelete.IsChecked == true)
                    msgID = ((UC_ChatSendMessageControl)item).MsgId;
                else if (item is UC_ChatReceiveMessageControl && ((UC_ChatReceiveMessageControl)item).chkDelete.IsChecked == true)
                    msgID = ((UC_ChatReceiveMessageControl)item).MsgId;
                else if (item is UC_ChatSystemMessageControl && ((UC_ChatSystemMessageControl)item).chkboxDelete.IsChecked == true)
                    msgID = ((UC_ChatSystemMessageControl)item).MsgId;
                if (!string.IsNullOrEmpty(msgID))
                {
                    controls.Add(item);
                    ids.Add(msgID);
                }
            }
            // Nothing ticked means no request and no progress bar.
            if (ids.Count == 0)
            {
                return;
            }
            // Read on the UI thread, because the worker below touches no controls until it
            // dispatches back.
            string conversationID = chatScreen.conversation.id;
            string url = chatScreen.MainFrameControl.CurrentSite.URL;
            UC_DeleteProgressBar progress = new UC_DeleteProgressBar();
            chatScreen.stkAttach.Children.Add(progress);
            chatScreen.stkAttach.Visibility = Visibility.Visible;
            new Thread(() =>
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(url);
                // All ids go in one request, joined by commas.
                string response = connector.DeleteChatMessages(string.Join(",", ids), conversationID);
                // Success is a non-empty reply with no "error" table.
                bool deleted = !string.IsNullOrEmpty(response) && connector.GetDataSetFromJSON(response).Tables["error"] == null;
                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                {
                    chatScreen.stkAttach.Children.Remove(progress);
                    // Other progress items share this panel, so it hides only when the last one is
                    // gone.
                    if (chatScreen.stkAttach.Children.Count == 0)
                        chatScreen.stkAttach.Visibility = Visibility.Collapsed;
                    if (deleted)
                    {
                        // Rows are removed only on success. On failure delete mode stays on and
                        // the ticks are kept.
                        foreach (object control in controls)
                            chatScreen.ChatListBox.Items.Remove(control);
                        chatScreen.conversation.messageList.RemoveAll(m => ids.Contains(m.msgID));
                        EndDeleteMode();
                    }
                    else
                    {
                        chatScreen.txtChatMessage.Text = "The messages could not be deleted.";
                        chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                        chatScreen.ChatMessageGridHideTimer.Start();
                    }
                }));
            }).Start();
        }

        /// <summary>
        /// One message deleted from its own context menu; the reply is handled by the send
        /// control's queue event.
        /// </summary>
        public void DeleteMessage(string msgID, object messageControl, MessageData message)
        {
            FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
            // A new connector for each call, so the handler is added to that connector alone.
            connector.DeleteChatMessageResponseEvent += OnDeleteChatMessageResponse;
            connector.DeleteChatMessage(msgID, chatScreen.conversation.id, messageControl, message);
        }

        private void OnDeleteChatMessageResponse(object sender)
        {
            SoldaFen request = sender as SoldaFen;
            if (request == null)
            {
                return;
            }
            // Removed in the reply, so the connector no longer refers to this object.
            request.mobjConnector.DeleteChatMessageResponseEvent -= OnDeleteChatMessageResponse;
            object control = request.requestData.associateObject;
            MessageData message = request.requestData.associateObject1 as MessageData;
            // The same success test as for the bulk delete.
            bool deleted = !string.IsNullOrEmpty(request.requestData.strResponse) && request.mobjConnector.GetDataSetFromJSON(request.requestData.strResponse).Tables["error"] == null;
            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (deleted)
                {
                    chatScreen.ChatListBox.Items.Remove(control);
                    if (message != null)
                        chatScreen.conversation.messageList.RemoveAll(m => m.msgID == message.msgID);
                }
            }));
        }

        public void EndDeleteMode()
        {
            chatScreen.EnabledeleteMessage = false;
            // DeleteSelectAll is false while the box is unchecked and true again afterwards; code
            // reading it during the change sees false.
            chatScreen.DeleteSelectAll = false;
            chatScreen.chkSelectAll.IsChecked = false;
            chatScreen.DeleteSelectAll = true;
            chatScreen.stkDeleteMessages.Visibility = Visibility.Collapsed;
            foreach (object item in chatScreen.ChatListBox.Items)
            {
                // System lines keep the tick state in chkboxDelete and the visibility in
                // chkDelete; the other controls use chkDelete for both.
                CheckBox box = null;
                if (item is UC_ChatSendMessageControl) box = ((UC_ChatSendMessageControl)item).chkDelete;
                else if (item is UC_ChatReceiveMessageControl) box = ((UC_ChatReceiveMessageControl)item).chkDelete;
                else if (item is UC_ChatSystemMessageControl)
                {
                    ((UC_ChatSystemMessageControl)item).chkboxDelete.IsChecked = false;
                    ((UC_ChatSystemMessageControl)item).chkDelete.Visibility = Visibility.Collapsed;
                }
                if (box != null)
                {
                    box.IsChecked = false;
                    box.Visibility = Visibility.Collapsed;
                }
            }
            // With every box unticked, the count of ticked messages returns to 0.
            chatScreen.DeleteMessgaeCount = 0;
        }

        #endregion
    }
}
