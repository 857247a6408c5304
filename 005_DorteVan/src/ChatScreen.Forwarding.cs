/*
 * Routes calls from ChatScreen's XAML events, its message controls and its helper objects onto
 * those helpers. Each forwarding method does nothing when its helper field is null, so a call made
 * while a helper is unset is dropped without error. A few members do their own work: the typing
 * flag with its two timers, repeated upload-progress filtering, the attachment and emoji pickers,
 * the acknowledgement header and the colleague-search worker. Members fetch and initials
 * acknowledgement run on new threads. Timer and progress callbacks return to the UI thread through
 * Dispatcher.BeginInvoke. ChatMode at the end holds the conversation type strings.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorteVan
{
    /// <summary>
    /// The members of ChatScreen that its helpers, its message controls and its XAML call: most
    /// hand on to the helper classes set up in InitSubClasses.
    /// </summary>
    public partial class ChatScreen
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The sender of the last progress report that was shown. It is paired with prevPercentage
        /// to skip repeats and is only touched inside the lambda dispatched to the UI thread.
        /// </summary>
        private object progressWorker;

        public delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// "D" or "T" (or "S") when the next message asks for an acknowledgement, else empty.
        /// </summary>
        public string AcknowledgementType { get; set; }

        /// <summary>
        /// "TRUE" or "FALSE" as the acknowledgement window sets it; empty when never set.
        /// </summary>
        public string IsAcknowledgementRequired
        {
            get { return _isAcknowledgementRequired; }
            set { _isAcknowledgementRequired = value; }
        }

        #region Chat events

        /// <summary>
        /// Pairs with UnSubscribeForChatEvents. Calling this twice without unsubscribing adds each
        /// handler twice, so every message, presence and ack would then be handled twice.
        /// </summary>
        public void SubscribeForChatEvents()
        {
            ChatEngine.MessageRecieveEvent += ChatEngine_messageRecieveEvent;
            ChatEngine.PresenceRecieveEvent += ChatEngine_presenceRecieveEvent;
            ChatEngine.AckRecieveEvent += ChatEngine_ackRecieveEvent;
        }

        /// <summary>
        /// For field-like events, removing a handler that was never added has no effect, so calling
        /// this before subscribing changes nothing.
        /// </summary>
        public void UnSubscribeForChatEvents()
        {
            ChatEngine.MessageRecieveEvent -= ChatEngine_messageRecieveEvent;
            ChatEngine.PresenceRecieveEvent -= ChatEngine_presenceRecieveEvent;
            ChatEngine.AckRecieveEvent -= ChatEngine_ackRecieveEvent;
        }

        /// <summary>
        /// Presence updates are dropped until the chat-engine helper exists.
        /// </summary>
        public void UpdatePresenceStatus(PresenceData presence)
        {
            if (chatScreen_ChatEngine != null)
            {
                chatScreen_ChatEngine.UpdatePresenceStatus(presence);
            }
        }

        #endregion

        #region Fetching

        /// <summary>
        /// The finally block clears isViewHistoryClick even when the helper is null or the fetch
        /// throws, so the flag never stays set after a fetch attempt; an exception still goes on to
        /// the caller.
        /// </summary>
        public void FetchChatMessages(string lastMessageID, Grid previousMessageGrid, bool isFirstFetch, bool scrollToBottom)
        {
            try
            {
                if (chatScreen_FetchChatMessages != null)
                {
                    chatScreen_FetchChatMessages.FetchChatMessages(lastMessageID, previousMessageGrid, isFirstFetch, scrollToBottom);
                }
            }
            finally
            {
                isViewHistoryClick = false;
            }
        }

        /// <summary>
        /// Runs on the caller's thread, unlike FetchMembersData.
        /// </summary>
        public void FetchConversationData()
        {
            if (chatScreen_FetchChatMessages != null)
            {
                chatScreen_FetchChatMessages.FetchConversationData();
            }
        }

        /// <summary>
        /// The members fetch runs on a new thread. A Thread is a foreground thread unless
        /// IsBackground is set, so this one keeps the process alive until the fetch ends, and any
        /// UI work inside the fetch has to go through the dispatcher.
        /// </summary>
        public void FetchMembersData()
        {
            if (chatScreen_FetchChatMessages != null)
            {
                Thread membersThread = new Thread(() => chatScreen_FetchChatMessages.FetchMembersData());
                membersThread.Start();
            }
        }

        #endregion

        #region Message controls

        /// <summary>
        /// isSent is passed on unchanged; the helper picks the sent or received handling.
        /// </summary>
        public void UpdateChatMessage(MessageData message, bool isSent)
        {
            if (updateChatMessage != null)
            {
                updateChatMessage.UpdateChatMessageInList(message, isSent);
            }
        }

        /// <summary>
        /// This setter and the ones that follow fill a message control the caller has already
        /// created. They pass their arguments on unchanged, and isTypedMessage is false unless the
        /// caller says otherwise.
        /// </summary>
        public void setReceiveChatMessageControl(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage = false)
        {
            if (receiveChatMessageControl != null)
            {
                receiveChatMessageControl.SetReceiveChatMessageControl(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
            }
        }

        public void setSendChatMessageControl(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage = false)
        {
            if (sendChatMessageControl != null)
            {
                sendChatMessageControl.SetSendChatMessageControl(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
            }
        }

        /// <summary>
        /// System messages are handled by sub_ChatScreen, not by a helper of their own.
        /// </summary>
        public void setSystemMessageControl(MessageData message, UC_ChatSystemMessageControl ucSystemMessageControl)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetSystemMessageControl(message, ucSystemMessageControl);
            }
        }

        /// <summary>
        /// The control is typed as object, so the helper can be given either a send control or a
        /// receive control.
        /// </summary>
        public void setVideoThumbnailForControl(object pucChatMessageControl, MessageData pmessage, bool isSent)
        {
            if (setVideoThumbnailControl != null)
            {
                setVideoThumbnailControl.SetVideoThumbnailForcontrol(pucChatMessageControl, pmessage, isSent);
            }
        }

        /// <summary>
        /// Puts the previous-messages row back at the top of the list.
        /// </summary>
        public void SetChatPreviousMessageControl()
        {
            // Created once and then reused, so later calls move the same row instead of adding a
            // second one.
            if (ucChatPreviousMessageControl == null)
            {
                ucChatPreviousMessageControl = new UC_ChatPreviousMessageControl(this);
            }
            // Example: if items were inserted above the row and it now sits at index 3, it is
            // removed and inserted again at 0; if it is already at 0, nothing changes; if it is
            // not in the list, it is only inserted.
            if (ChatListBox.Items.Contains(ucChatPreviousMessageControl))
            {
                if (ChatListBox.Items.IndexOf(ucChatPreviousMessageControl) == 0)
                    return;
                ChatListBox.Items.Remove(ucChatPreviousMessageControl);
            }
            ChatListBox.Items.Insert(0, ucChatPreviousMessageControl);
        }

        /// <summary>
        /// The link handlers take the clicked element and the event arguments from the control's
        /// event as they are.
        /// </summary>
        public void hyperLink_Click(object sender, RoutedEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.HyperLink_Click(sender, e);
            }
        }

        public void hyperLinkHuddle_Click(object sender, RoutedEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.HyperLinkHuddle_Click(sender, e);
            }
        }

        /// <summary>
        /// The message control is passed along with the message, so the helper can remove the
        /// control from the list.
        /// </summary>
        public void DeleteMessage(string msgID, object messageControl, MessageData message)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.DeleteMessage(msgID, messageControl, message);
            }
        }

        #endregion

        #region Sending

        /// <summary>
        /// Returns null when sub_ChatScreen is not set, so callers have to check the result before
        /// using it.
        /// </summary>
        public MessageData CreateChatMessage(bool isTypedMessage)
        {
            return sub_ChatScreen != null ? sub_ChatScreen.CreateChatMessage(isTypedMessage) : null;
        }

        /// <summary>
        /// Sending goes through handleConversationcs, while the message itself is built by
        /// sub_ChatScreen in CreateChatMessage.
        /// </summary>
        public void SendChatMessage()
        {
            if (handleConversationcs != null)
            {
                handleConversationcs.SendChatMessage();
            }
        }

        /// <summary>
        /// "Composing" goes out once when typing starts; the inactive timer ends it.
        /// </summary>
        public void SendComposeMessage()
        {
            // The flag is set even when sub_ChatScreen is null, so a compose state that could not
            // be sent is not tried again on the next keystroke.
            if (!isTyping && sub_ChatScreen != null)
            {
                // The request builder is passed as a method group, not as a request that has
                // already been built.
                sub_ChatScreen.SendChatState(PulseRequestEncoder.CreateComposeMessageRequest);
            }
            isTyping = true;
        }

        /// <summary>
        /// Sends the inactive state whether or not isTyping was set; only the timer path checks the
        /// flag first.
        /// </summary>
        public void SendInactiveMessage()
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SendChatState(PulseRequestEncoder.CreateInactiveMessageRequest);
            }
            // Cleared even without a helper, so the next keystroke sends the compose state again.
            isTyping = false;
        }

        /// <summary>
        /// Five seconds without typing: the other side is told that this user stopped.
        /// </summary>
        private void InActive_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A System.Timers.Timer raises Elapsed on a thread-pool thread, so the check and the
            // send are queued to the UI thread. isTyping is read when the queued work runs, so if
            // SendInactiveMessage has already run, nothing is sent again.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isTyping)
                {
                    SendInactiveMessage();
                }
            }));
        }

        /// <summary>
        /// A typing notice from the other side is shown at most a minute.
        /// </summary>
        private void inactiveDisplayTypingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Queued to the UI thread for the same reason, because hiding the indicator touches
            // controls.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (chatScreen_ChatEngine != null)
                {
                    chatScreen_ChatEngine.HideTypingIndicator();
                }
            }));
        }

        /// <summary>
        /// The body string is passed to sub_ChatScreen without any checks.
        /// </summary>
        public void UpdataChatFile(string body)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.UpdataChatFile(body);
            }
        }

        /// <summary>
        /// Nothing is resent while sub_ChatScreen is null.
        /// </summary>
        public void SendYetToBeSentMessages()
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SendYetToBeSentMessages();
            }
        }

        /// <summary>
        /// The p-prefixed ids and names go to handleConversationcs unchanged.
        /// </summary>
        public void handleStartNewConversation(MessageData pMessageObj, string pstrAttachmentID, string pstrUSERIDs, string pstrMailIDs, string pconversationID, string pConversationScreenName)
        {
            if (handleConversationcs != null)
            {
                handleConversationcs.HandleStartNewConversation(pMessageObj, pstrAttachmentID, pstrUSERIDs, pstrMailIDs, pconversationID, pConversationScreenName);
            }
        }

        private void handleStartHuddleConversation(string convId)
        {
            if (handleConversationcs != null)
            {
                handleConversationcs.HandleStartHuddleConversation(convId);
            }
        }

        /// <summary>
        /// Progress of the file being uploaded; raised on the upload's thread.
        /// </summary>
        public void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int percentage = e.ProgressPercentage;
            // BeginInvoke queues the work and does not wait, so the upload thread is not held up
            // by the UI. Reports of the same priority run in the order they were queued.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The last chunk and the end of a file both report 100; each upload has its own
                // worker, so a repeat is told by worker and value.
                if (sub_ChatScreen != null && (sender != progressWorker || percentage != prevPercentage))
                {
                    // Example: worker A reports 40, 100, 100, and the second 100 matches both
                    // sender and value, so it is skipped. If worker B then reports 100, the sender
                    // differs and it is shown.
                    progressWorker = sender;
                    prevPercentage = percentage;
                    sub_ChatScreen.UploadProgressChanged(percentage);
                }
            }));
        }

        /// <summary>
        /// Uses the Windows Forms file dialog, with several files allowed per pick.
        /// </summary>
        private void gridChatAttachment_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Multiselect = true;
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (string file in openFileDialog.FileNames)
                {
                    // List<string>.Contains compares with ordinal, case-sensitive string equality,
                    // so the same path picked again is skipped, but a path that differs only in
                    // case counts as new.
                    if (!listFileToUpload.Contains(file))
                    {
                        listFileToUpload.Add(file);
                        CreteUploadControl(file);
                    }
                }
            }
        }

        /// <summary>
        /// The close element sits somewhere inside an upload control's visual tree, so the control
        /// has to be found by walking up.
        /// </summary>
        private void grdclose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement close = sender as FrameworkElement;
            UC_UploadFileTabControl uploadControl = null;
            // Starts at the clicked element itself and climbs parents until an upload control
            // turns up; if none does, nothing is removed.
            for (DependencyObject parent = close; parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                uploadControl = parent as UC_UploadFileTabControl;
                if (uploadControl != null)
                    break;
            }
            if (uploadControl != null)
            {
                // The index is read before the control is removed. The path at the same index is
                // dropped, which matches only while listFileToUpload and stkAttach.Children hold
                // the files in the same order. Example: with three files, closing the second
                // control gives index 1, and the second path goes.
                int index = stkAttach.Children.IndexOf(uploadControl);
                stkAttach.Children.Remove(uploadControl);
                // The range check stops a control that has no list entry from throwing.
                if (index >= 0 && index < listFileToUpload.Count)
                {
                    listFileToUpload.RemoveAt(index);
                }
                // The strip is collapsed once its last file is removed.
                if (stkAttach.Children.Count == 0)
                {
                    stkAttach.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void btnInsertEmojis_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A new board opens on each click. Its handlers come off in EmojiBoard_Closed, so
            // closed boards do not keep holding this screen through them.
            emojiBoard = new EmojiBoard { PlacementTarget = ChatTextBox };
            emojiBoard.EmojiSelectedEvent += EmojiBoard_EmojiSelectedEvent;
            emojiBoard.Closed += EmojiBoard_Closed;
            emojiBoard.IsOpen = true;
        }

        /// <summary>
        /// Both handlers are removed from the board that closed, which may not be the one stored in
        /// emojiBoard.
        /// </summary>
        private void EmojiBoard_Closed(object sender, EventArgs e)
        {
            EmojiBoard board = sender as EmojiBoard;
            if (board != null)
            {
                board.EmojiSelectedEvent -= EmojiBoard_EmojiSelectedEvent;
                board.Closed -= EmojiBoard_Closed;
            }
        }

        private void EmojiBoard_EmojiSelectedEvent(object sender, EmojiSelectedEventArgs updateInformation)
        {
            // An empty selection leaves the text and the caret as they were.
            if (!string.IsNullOrEmpty(updateInformation.EmojiSelectedMessage))
            {
                // Replacing Text moves the caret, so the old position is read first and set again
                // after the insert. Example: in "hello" with caret 2, inserting "ab" gives
                // "heabllo" and puts the caret at 4.
                int caret = ChatTextBox.CaretIndex;
                ChatTextBox.Text = ChatTextBox.Text.Insert(caret, updateInformation.EmojiSelectedMessage);
                ChatTextBox.CaretIndex = caret + updateInformation.EmojiSelectedMessage.Length;
                ChatTextBox.Focus();
            }
        }

        #endregion

        #region Acknowledgements

        /// <summary>
        /// The acknowledgement request window for the next message.
        /// </summary>
        private void gridChatAcknowledgement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens as a modal dialog owned by the window that holds this screen; if there is no
            // such window, Owner is null.
            Acknowledgement.ChatAcknowledgement window = new Acknowledgement.ChatAcknowledgement(this);
            window.Owner = Window.GetWindow(this);
            window.ShowDialog();
        }

        /// <summary>
        /// The header shows whether the next message asks for an acknowledgement.
        /// </summary>
        public void SetActType()
        {
            // ToUpper makes the check case-insensitive. Example: "true" and "True" count as
            // required, while "yes", empty or null do not.
            bool required = !string.IsNullOrEmpty(IsAcknowledgementRequired) && IsAcknowledgementRequired.ToUpper() == "TRUE";
            ImgAcknowledgementRequired.Visibility = required ? Visibility.Visible : Visibility.Collapsed;
            // Any type other than "D", including "T", "S" or empty, gets the tap tooltip.
            gridChatAcknowledgement.ToolTip = required ? (AcknowledgementType == "D" ? "Acknowledgement by initials requested" : "Acknowledgement by tap requested") : "Request acknowledgement";
        }

        /// <summary>
        /// A null message or a null flag reads as not required.
        /// </summary>
        public bool IsAckRequired(MessageData message)
        {
            return message != null && message.is_ack_required != null && message.is_ack_required.ToUpper() == "TRUE";
        }

        /// <summary>
        /// Uses the same case-insensitive "TRUE" test as IsAckRequired, on is_acked.
        /// </summary>
        public bool IsAcked(MessageData message)
        {
            return message != null && message.is_acked != null && message.is_acked.ToUpper() == "TRUE";
        }

        /// <summary>
        /// A count from the server; anything that is not a number counts as 0.
        /// </summary>
        public int TryToParse(string value)
        {
            int result;
            // Example: "12" gives 12; "abc", "" and null give 0. A number outside the int range
            // also gives 0, because TryParse fails.
            return int.TryParse(value, out result) ? result : 0;
        }

        /// <summary>
        /// The acknowledgement members below all forward to chatScreen_AckMessage and are dropped
        /// while it is null.
        /// </summary>
        public void setMessageStatusToSeen(string messageID)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.SetMessageStatusToSeen(messageID);
            }
        }

        public void UpdateAckStatus(AckData ack)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.UpdateAckStatus(ack);
            }
        }

        public void SetAckedMsgReportStatus(MessageData message, UC_ChatSendMessageControl ucChatSendMessage)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.SetAckedMsgReportStatus(message, ucChatSendMessage);
            }
        }

        /// <summary>
        /// The compiler picks between the two overloads by the static type of the control passed.
        /// </summary>
        public void SetAckedMsgReportStatus(MessageData message, UC_ChatReceiveMessageControl ucChatReceiveMessage)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.SetAckedMsgReportStatus(message, ucChatReceiveMessage);
            }
        }

        public void DisplayAckedMessageStatus(UC_ChatReceiveMessageControl pucChatMessageControl, MessageData pmessage)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.DisplayAckedMessageStatus(pucChatMessageControl, pmessage);
            }
        }

        public void DisplayReceiveMessageAcknowledgementStatus(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.DisplayReceiveMessageAcknowledgementStatus(pmessage, pucChatMessageControl);
            }
        }

        public void DisplaySendMessageAcknowledgementStatus(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.DisplaySendMessageAcknowledgementStatus(pmessage, pucChatMessageControl);
            }
        }

        /// <summary>
        /// Called from the new thread started in ChatMessageControlOnMessageInitialsEntered, so the
        /// helper method runs off the UI thread.
        /// </summary>
        public void GetAcknowledgedData(string pmsgID, string pinitials, UC_ChatReceiveMessageControl ucReceiveControl)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.GetAcknowledgedData(pmsgID, pinitials, ucReceiveControl);
            }
        }

        public void GetChatAcknowledgmentReport(object sender)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.GetChatAcknowledgmentReport(sender);
            }
        }

        /// <summary>
        /// The report arrives as a JSON string together with the element that asked for it.
        /// </summary>
        public void ShowChatAcknowledgmentReportWindow(string lstrMessagesJson, object sender)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.ShowChatAcknowledgmentReportWindow(lstrMessagesJson, sender);
            }
        }

        public void ChatMessageControl_MessageTap(object sender, RoutedEventArgs e)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.ChatMessageControl_MessageTap(sender, e);
            }
        }

        public void pucChatMessageControl_AcknowledgementReportRequest(object sender, RoutedEventArgs e)
        {
            if (chatScreen_AckMessage != null)
            {
                chatScreen_AckMessage.pucChatMessageControl_AcknowledgementReportRequest(sender, e);
            }
        }

        /// <summary>
        /// The initials typed into an initials-type acknowledgement go to the server.
        /// </summary>
        public void ChatMessageControlOnMessageInitialsEntered(object sender, RoutedEventArgs e)
        {
            // Acked is set before the request starts, so a second entry on the same control while
            // the request runs is ignored.
            UC_ChatReceiveMessageControl control = sender as UC_ChatReceiveMessageControl;
            if (control != null && control.Acked == false)
            {
                control.Acked = true;
                control.UCRecieveCircularProgressBar.Visibility = Visibility.Visible;
                // The text box is read here on the UI thread, because WPF controls cannot be read
                // from another thread; the new thread gets only the values taken out here and the
                // control.
                string msgID = control.MsgId;
                string initials = control.txtInitAckForMsgBody.Text.Trim();
                // The thread goes through this class's GetAcknowledgedData, so a null helper is
                // checked on that thread.
                new Thread(() => GetAcknowledgedData(msgID, initials, control)).Start();
                // Logged as soon as the thread starts, before it is known whether the
                // acknowledgement succeeded.
                GoogleAnalyticsLogger.LogEvent("Ack Message Acknowledged", "Initials based", null);
            }
        }

        #endregion

        #region Menus

        public void SetTopMenuItem(MenuItem menuItem)
        {
            // FindResource searches from this control up to the application resources and throws
            // if the key is missing; the cast expects a Style.
            menuItem.Style = (Style)FindResource("SimpleTopMenuItem");
        }

        public void SetBottomMenuItem(MenuItem menuItem)
        {
            menuItem.Style = (Style)FindResource("SimpleBottomMenuItem");
        }

        public void SetSimpleMenuItem(MenuItem menuItem)
        {
            menuItem.Style = (Style)FindResource("SimpleMenuItem");
        }

        /// <summary>
        /// The image path is passed to menuActions unchanged.
        /// </summary>
        public void setMuteMenuIcon(string pimagePath)
        {
            if (menuActions != null)
            {
                menuActions.setMuteMenuIcon(pimagePath);
            }
        }

        public void setToolTipForMute(string muteEndTime)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetToolTipForMute(muteEndTime);
            }
        }

        /// <summary>
        /// The image control is filled by sub_ChatScreen from the option id and the presence
        /// string.
        /// </summary>
        public void setPresenceImagetoControl(Image image, string presenceOptionID, string presenceString)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetPresenceImageToControl(image, presenceOptionID, presenceString);
            }
        }

        /// <summary>
        /// The guest view: no adding members, no huddles, no following.
        /// </summary>
        public void DisableMenu()
        {
            // Collapsed rather than Hidden, so the hidden items take no layout space.
            gridAddMemberToTeam.Visibility = Visibility.Collapsed;
            mnuAddMembers.Visibility = Visibility.Collapsed;
            _mnuCreateGroupConversation.Visibility = Visibility.Collapsed;
            mnuFollow.Visibility = Visibility.Collapsed;
            mnuSettingInvite.Visibility = Visibility.Collapsed;
            mnuHuddle.Visibility = Visibility.Collapsed;
            _mnuHuddle.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Removes this handler from the stored profile window and clears the reference, so the
        /// next profile window starts with no handler attached.
        /// </summary>
        public void profile_Closed(object sender, EventArgs e)
        {
            if (MainFrameControl != null && MainFrameControl.OtherUserProfileWindow != null)
            {
                MainFrameControl.OtherUserProfileWindow.Closed -= profile_Closed;
                MainFrameControl.OtherUserProfileWindow = null;
            }
        }

        /// <summary>
        /// The colleague list gives the suggestions (loaded the first time something is typed);
        /// typed text also searches the server for colleagues not in the list.
        /// </summary>
        private void ColleagueSearch_Populating(object sender, PopulatingEventArgs e)
        {
            // An empty teamMembers list triggers a full load, with null search text, on the first
            // keystroke; once the list is filled, it is not loaded again here.
            if (teamMembers.Count == 0)
            {
                SetTeamMemberCombo(null);
            }
            // The worker is created once and reused, and DoWork is subscribed only at that point,
            // so the handler is never added twice.
            if (mobjBackgroundWorker == null)
            {
                mobjBackgroundWorker = new BackgroundWorker();
                mobjBackgroundWorker.DoWork += mobjBackgroundWorker_DoWork;
            }
            // RunWorkerAsync throws while the worker is busy, which is why IsBusy is checked.
            // Example: "ab" or " ab " starts a search, but "a" does not; text typed while a search
            // runs is not searched until a keystroke after that search ends.
            if (!mobjBackgroundWorker.IsBusy && e.Parameter != null && e.Parameter.Trim().Length >= 2)
            {
                mobjBackgroundWorker.RunWorkerAsync(e.Parameter.Trim());
            }
        }

        /// <summary>
        /// DoWork runs on a thread-pool thread, so SearchColleagues is called off the UI thread.
        /// </summary>
        private void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string searchText = e.Argument as string;
            if (chatScreen_Search != null && searchText != null)
            {
                chatScreen_Search.SearchColleagues(searchText);
            }
        }

        /// <summary>
        /// Copying the chat is handled entirely by menuActions.
        /// </summary>
        private void imgCopyChat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.ImgCopyChat_MouseLeftButtonDown();
            }
        }

        public void mnuRefreshChat_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            {
                menuActions.RefreshChat(sender, e);
            }
        }

        /// <summary>
        /// Each of these click handlers drops the event arguments or passes them on as they are,
        /// and does nothing while menuActions is null.
        /// </summary>
        private void mnuMuteConvo_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.MuteConvo(sender, e); }
        private void mnuFollow_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.FollowClick(); }
        private void mnuLeaveChat_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.LeaveClick(sender, e); }
        private void mnuRenameChat_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.RenameChat(sender, e); }
        private void mnuSetGroupPicture_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.SetGroupPictureChat(sender, e); }
        private void mnuSettingInvite_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.SettingInvite(sender, e); }
        private void mnuDeleteConv_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.DeleteConv(); }
        private void mnuAddMembers_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.mnuAddMembers_Click(); }
        private void mnuViewMembers_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.mnuViewMembers_Click(); }
        private void mnuViewFiles_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions.mnuViewFiles_Click(); }
        private void _mnuViewFiles_Click(object sender, RoutedEventArgs e) { if (menuActions != null) menuActions._mnuViewFiles_Click(); }
        private void imgrenameConvTick_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { if (menuActions != null) menuActions.RenameConv(sender, e); }
        private void gridMuteConvo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) { if (menuActions != null) menuActions.GridUnMuteConvo(); }

        /// <summary>
        /// Closing the edit panel shows the read-only info panel again.
        /// </summary>
        private void closeGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridUserEditInfo.Visibility = Visibility.Collapsed;
            gridUserInfo.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The hover handlers come in enter and leave pairs, each forwarded to the menuActions
        /// method of the same name, with the event arguments dropped.
        /// </summary>
        private void mnuMuteConvo_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuMuteConvo_MouseEnter(); }
        private void mnuMuteConvo_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuMuteConvo_MouseLeave(); }
        private void mnuFollow_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuFollow_MouseEnter(); }
        private void mnuFollow_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuFollow_MouseLeave(); }
        private void mnuLeaveChat_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuLeaveChat_MouseEnter(); }
        private void mnuLeaveChat_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuLeaveChat_MouseLeave(); }
        private void mnuRenameChat_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuRenameChat_MouseEnter(); }
        private void mnuRenameChat_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuRenameChat_MouseLeave(); }
        private void mnuSetGroupPicture_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuSetGroupPicture_MouseEnter(); }
        private void mnuSetGroupPicture_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuSetGroupPicture_MouseLeave(); }
        private void mnuSettingInvite_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuSettingInvite_MouseEnter(); }
        private void mnuSettingInvite_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuSettingInvite_MouseLeave(); }
        private void mnuDeleteConv_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuDeleteConv_MouseEnter(); }
        private void mnuDeleteConv_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuDeleteConv_MouseLeave(); }
        private void mnuAddMembers_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuAddMembers_MouseEnter(); }
        private void mnuAddMembers_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuAddMembers_MouseLeave(); }
        private void mnuViewMembers_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuViewMembers_MouseEnter(); }
        private void mnuViewMembers_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuViewMembers_MouseLeave(); }
        private void mnuViewFiles_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuViewFiles_MouseEnter(); }
        private void mnuViewFiles_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuViewFiles_MouseLeave(); }
        private void _mnuViewFiles_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuViewFiles_MouseEnter(); }
        private void _mnuViewFiles_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuViewFiles_MouseLeave(); }
        private void mnuHuddle_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuHuddle_MouseEnter(); }
        private void mnuHuddle_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuHuddle_MouseLeave(); }
        private void _mnuHuddle_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuHuddle_MouseEnter(); }
        private void _mnuHuddle_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuHuddle_MouseLeave(); }
        private void mnuRefreshChat_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuRefreshChat_MouseEnter(); }
        private void mnuRefreshChat_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuRefreshChat_MouseLeave(); }
        private void _mnuRefreshChat_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuRefreshChat_MouseEnter(); }
        private void _mnuRefreshChat_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuRefreshChat_MouseLeave(); }
        private void mnuCopyChat_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuCopyChat_MouseEnter(); }
        private void mnuCopyChat_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuCopyChat_MouseLeave(); }
        private void _mnuCopyChat_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuCopyChat_MouseEnter(); }
        private void _mnuCopyChat_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuCopyChat_MouseLeave(); }
        private void mnuDeleteMessage_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuDeleteMessage_MouseEnter(); }
        private void mnuDeleteMessage_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuDeleteMessage_MouseLeave(); }
        private void _mnuDeleteMessage_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuDeleteMessage_MouseEnter(); }
        private void _mnuDeleteMessage_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuDeleteMessage_MouseLeave(); }
        private void mnuConfigureIntegrations_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuConfigureIntegrations_MouseEnter(); }
        private void mnuConfigureIntegrations_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions.mnuConfigureIntegrations_MouseLeave(); }
        private void _mnuinfo_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuinfo_MouseEnter(); }
        private void _mnuinfo_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuinfo_MouseLeave(); }
        private void _mnuCreateGroupConversation_MouseEnter(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuCreateGroupConversation_MouseEnter(); }
        private void _mnuCreateGroupConversation_MouseLeave(object sender, MouseEventArgs e) { if (menuActions != null) menuActions._mnuCreateGroupConversation_MouseLeave(); }

        #endregion

        #region Delete messages

        /// <summary>
        /// The delete-mode members forward to sub_ChatScreen, which holds the selection.
        /// </summary>
        private void mnuDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.MnuDeleteMessage();
            }
        }

        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // DeleteSelectAll gates both handlers, so ticking or unticking the box while it is
            // false changes no selection.
            if (DeleteSelectAll && sub_ChatScreen != null)
            {
                sub_ChatScreen.SelectAllForDelete(true);
            }
        }

        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DeleteSelectAll && sub_ChatScreen != null)
            {
                sub_ChatScreen.SelectAllForDelete(false);
            }
        }

        /// <summary>
        /// Deletes whatever sub_ChatScreen has marked as selected.
        /// </summary>
        private void btnDeleteSelction_Click(object sender, RoutedEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.DeleteSelectedMessages();
            }
        }

        /// <summary>
        /// Cancelling ends delete mode without deleting anything here.
        /// </summary>
        private void btnCancelDelete_Click(object sender, RoutedEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.EndDeleteMode();
            }
        }

        #endregion

        #region New conversation header

        /// <summary>
        /// "Add members" on a chat: the header turns into the colleague picker.
        /// </summary>
        private void gridAddMemberMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.ShowAddMemberHeader();
            }
        }

        /// <summary>
        /// Leaves the colleague picker: the chosen colleagues are dropped.
        /// </summary>
        private void newHeadercloseGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.ClearColleaguePicker();
            }
        }

        /// <summary>
        /// A null searchText is what ColleagueSearch_Populating passes for the first full load.
        /// </summary>
        public void SetTeamMemberCombo(string searchText)
        {
            if (chatScreen_Search != null)
            {
                chatScreen_Search.SetTeamMemberCombo(searchText);
            }
        }

        public void ShowTeamChatTooltipPopup(object sender)
        {
            // Counts only the chosen-colleague chips in the list and ignores any other items.
            int chosen = colleagueListBox.Items.OfType<ComposeTeamControl>().Count();
            // Example: two chips open the popup and show "Create Team"; one chip or none closes it
            // and shows "Add Members".
            TeamChatTooltipPopupIsOpen = chosen > 1;
            imgaddColleagueTick.ToolTip = TeamChatTooltipPopupIsOpen ? "Create Team" : "Add Members";
        }

        /// <summary>
        /// A chip's close image (AddTeamControl subscribes it, Dispose takes it off).
        /// </summary>
        internal void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs the mouse-down handler's logic when the mouse button is released.
            imgClose_MouseLeftButtonDown(sender, e);
        }

        #endregion
    }

    /// <summary>
    /// Values of ConversationData.type.
    /// </summary>
    public static class ChatMode
    {
        /// <summary>
        /// Lower-case strings, so an ordinal comparison with a value in other casing will not
        /// match.
        /// </summary>
        public const string chat = "chat";
        public const string groupchat = "groupchat";
        public const string huddle = "huddle";
        public const string outlookchat = "outlookchat";
    }
}
