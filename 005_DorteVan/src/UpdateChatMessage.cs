/*
 * Turns one live chat message into a list item on a ChatScreen and keeps the screen's menus,
 * member list and banners in step with it. UpdateChatMessageInList drops duplicates and routes the
 * message by subtype to SystemMessage or SendReceiveMessage. It then stamps a "Today" separator
 * and, for the user's own sent messages, scrolls to the bottom. SendReceiveMessage picks a send or
 * receive control by comparing the sender with the current user. SystemMessage builds a system
 * notice and updates membership-dependent menus on the dispatcher, or, for the VCC subtype, puts a
 * video thumbnail into an existing control instead of adding one; controls are appended at the end
 * through the AddMessage overloads, all state lives on the ChatScreen passed to the constructor,
 * and each method logs its own exceptions instead of throwing.
 */
using System;
using System.Windows;
using DorteVan.Data;
using SeldaTra;
using System.Windows.Controls;
using System.Globalization;

namespace DorteVan
{
    public class UpdateChatMessage
    {
        /// <summary>
        /// Every method reads this screen, but only UpdateChatMessageInList checks it for null, and
        /// in that case it does nothing and returns null.
        /// </summary>
        ChatScreen chatScreen = null;
        public UpdateChatMessage(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }
        /// <summary>
        /// Calls when user receives new message on active conversation and update UI 
        /// </summary>
        /// <param name="message"></param>
        public object UpdateChatMessageInList(MessageData message, bool isSent = false)
        {
            // Returns the send or receive control that was created, or null when the message was a
            // duplicate, when it was handled as a system message (SystemMessage hands back the
            // null it was given), or when no control was built.
            object controlsendorreceive = null;
            try
            {
                if (chatScreen != null)
                {
                    // A message already in view is dropped, except the VCC subtype, which must
                    // pass through because it updates an existing control's thumbnail rather than
                    // adding one.
                    if (chatScreen.checkMessageAlreadyInView(message.msgID) && message.subType!="VCC")
                        return null;
                    bool handleSystemMessage = IsSystemMessage(message);
                    if (!handleSystemMessage)
                        controlsendorreceive = SendReceiveMessage(message, isSent, controlsendorreceive);
                    else
                        controlsendorreceive = SystemMessage(message, isSent, controlsendorreceive);
                    string strTodaysDateText = "Today";
                    // Passes the index of the last list item, normally the one just appended, with
                    // "Today" and true; the last argument is today's date as abbreviated month
                    // then day with no leading zero. This also runs when nothing was appended, so
                    // it then receives the index of whatever item was already last.
                    chatScreen.SetDateSeprator(chatScreen.ChatListBox.Items.Count - 1, strTodaysDateText, true, DateTime.Today.Date.ToString("MMM d"));
                    // Only the user's own messages force a scroll; incoming messages leave the
                    // scroll position alone. The Count check avoids scrolling an empty list.
                    if (isSent && chatScreen.ChatListBox.Items.Count > 0)
                    {
                        // The ScrollViewer is looked up by name in the ListBox template; if the
                        // template has no element named ChatScrollViewer, the cast yields null and
                        // no scroll happens.
                        ScrollViewer itemsControlScrollViewer = chatScreen.ChatListBox.Template.FindName("ChatScrollViewer", chatScreen.ChatListBox) as ScrollViewer;
                        if (itemsControlScrollViewer != null)
                        {
                            itemsControlScrollViewer.ScrollToBottom();
                        }
                    }
                }
            }
            catch (Exception ex) { Helper.WriteToLogFile("UpdateChatMessage.cs UpdateChatMessage" + ex.Message, LoggingLevel.ERROR); }
            // After a caught exception the method still returns whatever control had been assigned
            // before the failure.
            return controlsendorreceive;
        }
        /// <summary>
        /// Returns the sendorreceivecontrol argument unchanged on every path. Subtypes other than
        /// VCC get a UC_ChatSystemMessageControl appended to the list. VCC never adds a control and
        /// instead updates a send or receive control found in the screen's dictionaries.
        /// </summary>
        private object SystemMessage(DorteVan.Data.MessageData message, bool isSent, object sendorreceivecontrol)
        {
            try
            {
                string msgText = string.Empty;
                if (message.subType != "VCC")
                {
                    // For UMC the body is replaced by a generated mute notice before the control
                    // is built, so the control shows this text and not the received body.
                    if (message.subType == "UMC")
                    {
                        // A null or empty mute end time gives the open-ended mute text.
                        if(message.muteEndTime != string.Empty && message.muteEndTime != null)
                        {
                            // muteEndTime must match "yyyy-MM-dd HH:mm:ss" exactly, or a
                            // FormatException is thrown. The outer catch logs it, and no control
                            // is added for this message. The output uses a 12-hour clock with the
                            // current culture's designator, so 14:05:00 becomes 2:05 plus the
                            // afternoon designator.
                            DateTime input = DateTime.ParseExact(message.muteEndTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            string dateStr = input.ToString("MMM d, h:mm tt");
                            msgText = string.Format("This conversation is muted until {0}. New message will no longer be automatically received. Use 'Refresh Conversation' from the above menu to get new message or 'Unmute' to start receiving messages again", dateStr);
                        }
                        else
                        {
                            msgText = "This conversation is muted. New message will no longer be automatically received. Use 'Refresh Conversation' from the above menu to get new message or 'Unmute' to start receiving messages again";
                        }
                        message.body = msgText;
                    }
                    // Besides fixing the body, UUC shows the banner text, starts
                    // ChatMessageGridHideTimer and then calls the refresh menu handler directly
                    // with null sender and arguments, so that handler must accept nulls.
                    if (message.subType == "UUC")
                    {
                        message.body = "This conversation is no longer muted";

                        chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
                        chatScreen.txtChatMessage.Text = "This conversation is no longer muted";
                        chatScreen.setTeamMemberBackground(false);
                        chatScreen.ChatMessageGridHideTimer.Start();

                        chatScreen.mnuRefreshChat_Click(null, null);
                    }
                    UC_ChatSystemMessageControl ucSystemMessageControl = new UC_ChatSystemMessageControl(chatScreen, message);
                    // The control is registered with the screen before AddMessage, which may call
                    // CheckForDelete on it.
                    chatScreen.setSystemMessageControl(message, ucSystemMessageControl);
                    AddMessage(ucSystemMessageControl);
                    // These four subtypes trigger member-list and menu updates. The work is queued
                    // with Dispatcher.BeginInvoke, so it runs after this call chain returns, after
                    // UpdateChatMessageInList has set the separator and scrolled.
                    if (message.subType == "LEC" || message.subType == "RRM" || message.subType == "ACM" || message.subType=="UMC")
                    {
                        // An exception inside this deferred callback is not caught by the
                        // surrounding try block, which has already exited by the time it runs;
                        // only the RefreshChatScreen call has its own handler.
                        chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // The member list is cleared for all four subtypes. For RRM it stays
                            // cleared here, while the other three refetch members and reset
                            // teamMembers and the member combo.
                            chatScreen.btnTeamList.lbMemberList.Items.Clear();
                            if (message.subType != "RRM")
                            {
                                chatScreen.FetchMembersData();
                                chatScreen.teamMembers.Clear();
                                chatScreen.SetTeamMemberCombo(null);
                            }
                            // addedOrRemoveIDs is reset first, so LEC and UMC leave it empty and
                            // fall through to the sender check below. ACM takes the added IDs and
                            // RRM the removed IDs.
                            chatScreen.addedOrRemoveIDs = string.Empty;
                            if (message.subType == "ACM")
                            {
                                chatScreen.addedOrRemoveIDs = message.addedUserIds;
                            }
                            else if(message.subType == "RRM")
                            {
                                chatScreen.addedOrRemoveIDs = message.removedUserIds;
                            }
                            if (chatScreen.MainFrameControl.tabchatscreen != null && message.subType == "CRN")
                            {
                                try
                                {
                                    chatScreen.MainFrameControl.tabchatscreen.RefreshChatScreen(chatScreen.conversation.id);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("WhtsnewChat  Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
                                }
                            }
                            
                            // The IDs are split into single entries, so this matches when the
                            // current user is any one of the IDs added or removed.
                            if (!string.IsNullOrEmpty(chatScreen.addedOrRemoveIDs) && Array.IndexOf(chatScreen.addedOrRemoveIDs.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries), chatScreen.MainFrameControl.CurrentSite.UserPrimaryID) >= 0)
                            {
                                // With IDs such as "a1, b2;c3", the split gives a1, b2 and c3, and
                                // the user's ID must equal one of them exactly, case included. ACM
                                // for the current user restores the full menu set and enables the
                                // send box, but only while the box is disabled, so a repeated ACM
                                // changes nothing.
                                if (message.subType == "ACM" && !chatScreen.gridSendBox.IsEnabled)
                                {
                                    chatScreen.mnuLeaveChat.Visibility = System.Windows.Visibility.Visible;
                                    chatScreen.mnuRenameChat.Visibility = System.Windows.Visibility.Visible;
                                    chatScreen.mnuSetGroupPicture.Visibility = Visibility.Visible;
                                    chatScreen.mnuRefreshChat.Visibility = Visibility.Visible;
                                    chatScreen.mnuMuteConvo.Visibility = Visibility.Visible;
                                    chatScreen.btnTeamList.Visibility = Visibility.Visible;
                                    chatScreen.mnuAddMembers.Visibility = System.Windows.Visibility.Visible;
                                    chatScreen.gridSendBox.IsEnabled = true;
                                    // The mute bar reappears only for a conversation already
                                    // marked muted.
                                    if (chatScreen.conversation.mute)
                                    {
                                        chatScreen.gridMuteConvo.Visibility = Visibility.Visible;
                                    }
                                    // The Copy item takes the SimpleMenuItem style here, while the
                                    // RRM and LEC branches give it SimpleSingleMenuItem.
                                    chatScreen.mnuCopyChat.Style = (Style)chatScreen.FindResource("SimpleMenuItem");
                                }
                                else if (message.subType == "RRM" && chatScreen.gridSendBox.IsEnabled)
                                {
                                    // RRM that removes the current user collapses every membership
                                    // action and disables the send box. The IsEnabled guard means
                                    // this runs once per removal.
                                    chatScreen.mnuLeaveChat.Visibility = System.Windows.Visibility.Collapsed;
                                    chatScreen.mnuRenameChat.Visibility = System.Windows.Visibility.Collapsed;
                                    chatScreen.mnuMuteConvo.Visibility = System.Windows.Visibility.Collapsed;
                                    chatScreen.mnuSetGroupPicture.Visibility = System.Windows.Visibility.Collapsed;
                                    chatScreen.btnTeamList.Visibility = System.Windows.Visibility.Collapsed;
                                    chatScreen.gridAddMemberToTeam.Visibility = System.Windows.Visibility.Collapsed;
                                    chatScreen.mnuAddMembers.Visibility = System.Windows.Visibility.Collapsed;
                                    chatScreen.mnuRefreshChat.Visibility = System.Windows.Visibility.Collapsed;
                                    chatScreen.gridSendBox.IsEnabled = false;
                                    if (chatScreen.gridMuteConvo.Visibility == Visibility.Visible)
                                    {
                                        chatScreen.gridMuteConvo.Visibility = System.Windows.Visibility.Collapsed;
                                    }
                                    chatScreen.mnuCopyChat.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");       
                                }
                            }
                            else if (message.from == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                            {
                                // Reached when the current user is not in the ID list and the
                                // message came from the current user. This always applies to LEC
                                // and UMC from the current user, whose ID list is empty. Their
                                // notice text turns red and the control records the message ID.
                                if (message.subType == "LEC" || message.subType == "UMC")
                                {
                                    ucSystemMessageControl.txtblkSystemMessage.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                                    ucSystemMessageControl.MsgId = message.msgID;
                                    if (message.subType == "UMC")
                                    {
                                        ucSystemMessageControl.systemMesseageSeparatorLeft.Background = System.Windows.Media.Brushes.Red;
                                        ucSystemMessageControl.systemMesseageSeparatorRight.Background = System.Windows.Media.Brushes.Red;
                                        chatScreen.setToolTipForMute(message.muteEndTime);
                                    }
                                    if (message.subType == "LEC")
                                    {
                                        // LEC from the current user collapses the same actions as
                                        // RRM and disables sending. It has no IsEnabled guard,
                                        // also clears teamMembers and leaves the mute bar as it
                                        // is.
                                        chatScreen.btnTeamList.lbMemberList.Items.Clear();
                                        chatScreen.teamMembers.Clear();
                                        chatScreen.mnuLeaveChat.Visibility = System.Windows.Visibility.Collapsed;
                                        chatScreen.mnuRenameChat.Visibility = System.Windows.Visibility.Collapsed;
                                        chatScreen.mnuMuteConvo.Visibility = System.Windows.Visibility.Collapsed;
                                        chatScreen.mnuSetGroupPicture.Visibility = System.Windows.Visibility.Collapsed;
                                        chatScreen.mnuRefreshChat.Visibility = System.Windows.Visibility.Collapsed;
                                        chatScreen.btnTeamList.Visibility = System.Windows.Visibility.Collapsed;
                                        chatScreen.gridAddMemberToTeam.Visibility = System.Windows.Visibility.Collapsed;
                                        chatScreen.mnuAddMembers.Visibility = System.Windows.Visibility.Collapsed;
                                        chatScreen.mnuCopyChat.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");
                                        chatScreen.gridSendBox.IsEnabled = false;
                                    }
                                }
                            }
                        }));
                    }
                    else if(message.subType=="CRN")
                    {
                        // CRN only updates the tab's tooltip, synchronously, with no member-list
                        // work.
                        chatScreen.SetToolTipForTabItem(message);
                    }
                }
                else 
                {
                    // attachmentId is looked up in sentAttachmentMessages to find the ID of a
                    // message this screen sent. A hit gives the sender's own control the
                    // thumbnail; a miss falls back to the receive control keyed by msgID.
                    string sendMessageId = string.Empty;
                    if (chatScreen.sentAttachmentMessages.ContainsKey(message.attachmentId))
                    {
                        sendMessageId = chatScreen.sentAttachmentMessages[message.attachmentId];
                    }
                    // An empty stored ID is treated the same as no entry.
                    if (sendMessageId != string.Empty)
                    {
                        if (chatScreen.sentAttachmentMessages.ContainsKey(message.attachmentId))
                        {
                            // The mapping entry is removed before the control is updated, so a
                            // second VCC for the same attachment takes the receive path.
                            chatScreen.sentAttachmentMessages.Remove(message.attachmentId);
                        }
                        if (chatScreen.sentMessages.ContainsKey(sendMessageId))
                        {
                            UC_ChatSendMessageControl ucchatsendmsgcontrol = chatScreen.sentMessages[sendMessageId];
                            // isVideoConverted is set before the control leaves sentMessages and
                            // before setVideoThumbnailForControl, which gets true here and false
                            // on the receive side.
                            ucchatsendmsgcontrol.isVideoConverted = true;
                            chatScreen.removeControlFromSentMessage(ucchatsendmsgcontrol, sendMessageId);
                            chatScreen.setVideoThumbnailForControl(ucchatsendmsgcontrol, message,true);
                        }        
                    }
                    else
                    {
                        if (chatScreen.ReceiveMessages.ContainsKey(message.msgID))
                        {
                            UC_ChatReceiveMessageControl ucchatreceivecomtrol = chatScreen.ReceiveMessages[message.msgID];
                            // The receive control is removed from ReceiveMessages once found, so a
                            // repeated VCC with the same msgID finds nothing and changes nothing.
                            chatScreen.ReceiveMessages.Remove(message.msgID);
                            chatScreen.setVideoThumbnailForControl(ucchatreceivecomtrol, message, false);
                        }
                    }
                }
            }
            catch (Exception ex) 
            { 
                Helper.WriteToLogFile("UpdateChatMessage.cs SystemMessage" + ex.Message, LoggingLevel.ERROR); 
            }
            return sendorreceivecontrol;
        }
        /// <summary>
        /// Builds and appends a send control when the sender is the current user, otherwise a
        /// receive control, and returns it. The argument is returned unchanged when nothing is
        /// built.
        /// </summary>
        private object SendReceiveMessage(DorteVan.Data.MessageData message, bool isSent, object sendorreceivecontrol)
        {
            try
            {
                if (message.from == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                {
                    //check for flock message with file
                    if (message.subType != "UFO" && message.attachmentId != string.Empty && message.download_url != string.Empty)
                    {
                        // An attachment with a download URL that is not already UFO is shown
                        // through a clone. The clone's subType is cleared while the control is
                        // constructed, then set to UFO before setSendChatMessageControl receives
                        // it.
                        UC_ChatSendMessageControl ucChatsendmsgcontrol = new UC_ChatSendMessageControl(message);
                        sendorreceivecontrol = ucChatsendmsgcontrol;
                        DorteVan.Data.MessageData tempMessage = new DorteVan.Data.MessageData();
                        tempMessage = message.Clone();
                        tempMessage.subType = "";
                        if (!message.body.Contains("<a target='_blank' href=\"")) //spcial characters throwing error while parsing xml string
                        {
                            tempMessage.body = message.body;
                        }
                        ucChatsendmsgcontrol = new UC_ChatSendMessageControl(tempMessage);
                        sendorreceivecontrol = ucChatsendmsgcontrol;
                        tempMessage.subType = "UFO";
                        // SetAckedMsgReportStatus reads the original message, while
                        // setSendChatMessageControl gets the UFO clone.
                        chatScreen.SetAckedMsgReportStatus(message, ucChatsendmsgcontrol);
                        chatScreen.setSendChatMessageControl(tempMessage, ucChatsendmsgcontrol, isSent);
                        AddMessage(ucChatsendmsgcontrol);
                    }
                    else
                    {
                        // A plain sent message is added only once: a msgID already in the
                        // conversation's messageListDictionary adds nothing, and the method
                        // returns the argument it received.
                        if (message != null && message.msgID != null && !chatScreen.conversation.messageListDictionary.ContainsKey(message.msgID))
                        {
                            UC_ChatSendMessageControl ucChatsendmsgcontrol = new UC_ChatSendMessageControl(message);
                            sendorreceivecontrol = ucChatsendmsgcontrol;
                            chatScreen.SetAckedMsgReportStatus(message, ucChatsendmsgcontrol);
                            chatScreen.setSendChatMessageControl(message, ucChatsendmsgcontrol, isSent);
                            AddMessage(ucChatsendmsgcontrol);
                        }
                    }
                }
                else
                {
                    // For a received message that needs acknowledgement, the ack status is shown
                    // before setReceiveChatMessageControl runs and before the control is appended.
                    if (chatScreen.IsAckRequired(message))
                    {
                        UC_ChatReceiveMessageControl ucChatReceiveMessageControl = new UC_ChatReceiveMessageControl(message);
                        sendorreceivecontrol = ucChatReceiveMessageControl;
                        chatScreen.DisplayReceiveMessageAcknowledgementStatus(message, ucChatReceiveMessageControl);
                        chatScreen.SetAckedMsgReportStatus(message, ucChatReceiveMessageControl);
                        chatScreen.setReceiveChatMessageControl(message, ucChatReceiveMessageControl, isSent);
                        AddMessage(ucChatReceiveMessageControl);
                        // ack_type is upper-cased, so "t" and "s" also match, and any other value
                        // logs no event. A null ack_type throws after the control is already in
                        // the list, and the catch still returns that control.
                        switch (message.ack_type.ToUpper())
                        {
                            case "T":
                                GoogleAnalyticsLogger.LogEvent("Ack Message Received", "Click based");
                                break;
                            case "S":
                                GoogleAnalyticsLogger.LogEvent("Ack Message Received", "Initials based");
                                break;
                        }
                    }
                    else
                    {
                        // A received attachment follows the same clone-and-UFO scheme as a sent
                        // one. Here the control is built from the original message, and only
                        // setReceiveChatMessageControl sees the clone.
                        if (message.subType != "UFO" && message.attachmentId != string.Empty && message.download_url != string.Empty)
                        {
                            // file exist case
                            DorteVan.Data.MessageData tempMessage = new DorteVan.Data.MessageData();
                            tempMessage = message.Clone();
                            tempMessage.subType = "";
                            if (!message.body.Contains("<a target='_blank' href=\"")) //spcial characters throwing error while parsing xml string
                            {
                                tempMessage.body = message.body;
                            }
                            UC_ChatReceiveMessageControl ucchatreceivecontrol = new UC_ChatReceiveMessageControl(message);
                            sendorreceivecontrol = ucchatreceivecontrol;
                            tempMessage.subType = "UFO";
                            chatScreen.SetAckedMsgReportStatus(message, ucchatreceivecontrol);
                            chatScreen.setReceiveChatMessageControl(tempMessage, ucchatreceivecontrol, isSent);
                            AddMessage(ucchatreceivecontrol);
                        }
                        else
                        {
                            // A received message with no attachment and no acknowledgement
                            // requirement skips SetAckedMsgReportStatus.
                            UC_ChatReceiveMessageControl ucchatreceivecontrol = new UC_ChatReceiveMessageControl(message);
                            sendorreceivecontrol = ucchatreceivecontrol;
                            chatScreen.setReceiveChatMessageControl(message, ucchatreceivecontrol, isSent);
                            AddMessage(ucchatreceivecontrol);
                        }
                    }
                }
            }
            catch (Exception ex) { Helper.WriteToLogFile("UpdateChatMessage.cs SendReceiveMessage" + ex.Message, LoggingLevel.ERROR); }
            return sendorreceivecontrol;
        }

        /// <summary>
        /// Each AddMessage overload runs CheckForDelete when the screen allows deletion, then
        /// appends at the end of ChatListBox. Failures are logged and not passed on, so the caller
        /// still returns the control even if it never reached the list.
        /// </summary>
        private void AddMessage(UC_ChatReceiveMessageControl ucChatReceiveMessageControl)
        {
            try
            {
                if (chatScreen.EnabledeleteMessage)
                {
                    ucChatReceiveMessageControl.CheckForDelete();
                }
                chatScreen.ChatListBox.Items.Add(ucChatReceiveMessageControl);
            }
     
            catch (Exception ex) { Helper.WriteToLogFile("UpdateChatMessage.cs AddMessage Receive " + ex.Message, LoggingLevel.ERROR); }
        }

        /// <summary>
        /// Same steps as the receive overload, applied to send controls.
        /// </summary>
        private void AddMessage(UC_ChatSendMessageControl ucChatsendMessageControl)
        {
            try
            {
                if (chatScreen.EnabledeleteMessage)
                {
                    ucChatsendMessageControl.CheckForDelete();
                }
                chatScreen.ChatListBox.Items.Add(ucChatsendMessageControl);
            }
            catch (Exception ex) { Helper.WriteToLogFile("UpdateChatMessage.cs AddMessage Send" + ex.Message, LoggingLevel.ERROR); }
        }

        /// <summary>
        /// Same steps for system notices. Live messages are appended at the end, whereas
        /// UpdateChatMessages inserts fetched history at index 1.
        /// </summary>
        private void AddMessage(UC_ChatSystemMessageControl ucSystemMessageControl)
        {
            try
            {
                if (chatScreen.EnabledeleteMessage)
                {
                    ucSystemMessageControl.CheckForDelete();
                }
                chatScreen.ChatListBox.Items.Add(ucSystemMessageControl);
            }
            catch (Exception ex) { Helper.WriteToLogFile("UpdateChatMessage.cs AddMessage system" + ex.Message, LoggingLevel.ERROR); }
        }
        //Check whether message is system type or not
        bool IsSystemMessage(DorteVan.Data.MessageData message)
        {
            // Matches the same ten subtype codes as UpdateChatMessages.GetHandleSystemMessage. Any
            // other subtype, including null, counts as a normal message, and any exception also
            // yields false.
            try
            {
                if (message.subType == "ACM" || message.subType == "CAG" ||
                         message.subType == "CRN" || message.subType == "LEC" ||
                         message.subType == "UTP" || message.subType == "RRM" ||
                         message.subType == "VCC" || message.subType == "UMC" ||
                         message.subType == "UUC" || message.subType == "ULH")
                    return true;
            }
            catch (Exception ex) { Helper.WriteToLogFile("UpdateChatMessage.cs IsSystemMessage" + ex.Message, LoggingLevel.ERROR); }
            return false;
        }
    }
}
