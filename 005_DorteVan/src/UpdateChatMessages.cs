/*
 * Renders a batch of earlier messages fetched for a ChatScreen. Each one is inserted at index 1 of
 * ChatListBox, so history builds upward above the items already shown. UpdateChatMessagesList
 * skips messages already in view, sends normal messages to NormalMessage and non-VCC system
 * messages to a UC_ChatSystemMessageControl, then sets a date separator derived from the numeric
 * msgID. NormalMessage picks a send or receive control by comparing the sender with the current
 * user and sets its acknowledgement icons. Each message has its own try block, so one failure does
 * not stop the rest, and after the loop the previous-messages control is shown or collapsed by
 * batch size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DorteVan.Data;
using SeldaTra;
using System.Windows.Threading;
using System.Windows.Controls;

namespace DorteVan
{
    public class UpdateChatMessages
    {
        /// <summary>
        /// The only state is this screen reference; everything read or changed lives on the screen.
        /// </summary>
        ChatScreen chatScreen = null;
        public UpdateChatMessages(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }
        /// <summary>
        /// Calls when user fetches previous messages for active conversation and update UI 
        /// </summary>
        /// <param name="messages"></param>
        public void UpdateChatMessagesList(List<MessageData> messages)
        {
            // Each message goes to index 1, so a batch processed in list order ends up reversed on
            // screen, with the last message directly after item 0. Inserting at 1 needs at least
            // one item already in the list; otherwise Insert throws, and that message is logged
            // and gets no separator.
            try
            {
                if (chatScreen != null)
                {
                    foreach (MessageData message in messages)
                    {
                        try
                        {
                            bool msg = chatScreen.checkMessageAlreadyInView(message.msgID);
                            if (msg)
                                continue;
                            if (chatScreen.currentMessage != null && chatScreen.currentMessage.msgID == message.msgID)
                                chatScreen.currentMessage = null; //if user is already sent message so no need to check and push same message

                            bool handleSystemMessage = GetHandleSystemMessage(message);

                            // A message with a null or empty msgID gets neither a control nor a
                            // date separator.
                            if (message.msgID != string.Empty && message.msgID != null)
                            {
                                if (!handleSystemMessage)
                                {
                                    NormalMessage(message);
                                }
                                else if (message.subType != "VCC")
                                {
                                    // A VCC system message adds no control in history, but it
                                    // still reaches the date separator step below.
                                    UC_ChatSystemMessageControl ucSystemMessageControl = new UC_ChatSystemMessageControl(chatScreen, message);
                                    chatScreen.setSystemMessageControl(message, ucSystemMessageControl);
                                    chatScreen.ChatListBox.Items.Insert(1, ucSystemMessageControl);
                                }

                                string dateTodayfirstTime = string.Empty;
                                // msgID must parse as a 64-bit integer and is divided by 1000 with
                                // integer division before Helper.GetDateTime, so "1234567" becomes
                                // 1234. A non-numeric ID throws here, after its control was
                                // already inserted, and the catch skips its separator.
                                DateTime nRetVal = Helper.GetDateTime(Convert.ToInt64(message.msgID) / 1000);

                                // The label is "Today" for today's date and the weekday name for
                                // any later date than seven days ago; anything else gets "MMM d".
                                // The comparison is strict, so a message from exactly seven days
                                // back gets "MMM d", while one from six days back gets its
                                // weekday.
                                if (nRetVal.Date.Equals(DateTime.Today.Date))
                                {
                                    dateTodayfirstTime = "Today";
                                }
                                else if (nRetVal.Date.CompareTo(DateTime.Today.AddDays(-7)) > 0)
                                {
                                    dateTodayfirstTime = nRetVal.DayOfWeek.ToString();
                                }
                                else
                                {
                                    dateTodayfirstTime = nRetVal.ToString("MMM d");
                                }
                                // SetDateSeprator is then given index 1, where this message's
                                // control was inserted, with false instead of the live path's
                                // true, plus the message's own "MMM d" date.
                                chatScreen.SetChatPreviousMessageControl();
                               
                                chatScreen.SetDateSeprator(1, dateTodayfirstTime, false, nRetVal.ToString("MMM d"));
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UpdateChatMessages Ex_::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.ERROR);
                        }
                    }
                    // A batch of ten or more messages shows the previous-messages control, so 10
                    // shows it and 9 collapses it. A null list makes the foreach throw first, so
                    // this step never runs for null.
                    if (chatScreen.ucChatPreviousMessageControl != null)
                    {
                        if (messages != null && messages.Count >= 10)
                        {
                            chatScreen.ucChatPreviousMessageControl.SetVisible();
                        }
                        else
                        {
                            chatScreen.ucChatPreviousMessageControl.SetCollapsed();
                        }
                    }
                }
            }
            catch (Exception ex) { Helper.WriteToLogFile("UpdateChatMessages.cs UpdateChatMessagesList ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.ERROR); }
           
        }
       
        /// <summary>
        /// Does nothing unless the screen, its MainFrameControl and CurrentSite are all present.
        /// Unlike the live path, it never checks messageListDictionary, and it passes false for
        /// both trailing arguments of the set-control calls.
        /// </summary>
        private void NormalMessage(MessageData message)
        {
            try
            {
                if (chatScreen != null && chatScreen.MainFrameControl != null && chatScreen.MainFrameControl.CurrentSite != null)
                {
                    if (message.from == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                    {
                        //Pasted file
                        if (message.attachmentId != string.Empty && message.download_url != string.Empty)
                        {
                            // An own attachment is inserted before setSendChatMessageControl
                            // configures it, whereas an own plain message is configured first and
                            // inserted afterwards. The clone gets subType UFO and is what
                            // setSendChatMessageControl receives.
                            MessageData tempMessage = new MessageData();
                            UC_ChatSendMessageControl ucChatsendmsgcontrol = new UC_ChatSendMessageControl(message);
                            tempMessage = message.Clone();
                            tempMessage.subType = "UFO";
                            chatScreen.SetAckedMsgReportStatus(message, ucChatsendmsgcontrol);
                            // File acknowledgement icons depend only on conversation type:
                            // groupchat and huddle show the half icon, and every other type shows
                            // the full icon.
                            if (chatScreen.conversation.type == "groupchat" || chatScreen.conversation.type == "huddle")
                            {
                                ucChatsendmsgcontrol.fileimgHalfAck.Visibility = Visibility.Visible;
                                ucChatsendmsgcontrol.fileimgFullAck.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                ucChatsendmsgcontrol.fileimgHalfAck.Visibility = Visibility.Collapsed;
                                ucChatsendmsgcontrol.fileimgFullAck.Visibility = Visibility.Visible;
                            }
                            chatScreen.ChatListBox.Items.Insert(1, ucChatsendmsgcontrol);
                            // Unlike the live path, the body is also not reassigned when it is
                            // empty.
                            if (message.body != string.Empty && !message.body.Contains("<a target='_blank' href=\"")) //spcial characters throwing error while parsing xml string
                            {
                                tempMessage.body = message.body;
                            }
                            chatScreen.setSendChatMessageControl(tempMessage, ucChatsendmsgcontrol, false, false);
                        }
                        else
                        {
                            UC_ChatSendMessageControl ucChatsendmsgcontrol = new UC_ChatSendMessageControl(message);
                            chatScreen.SetAckedMsgReportStatus(message, ucChatsendmsgcontrol);
                            chatScreen.setSendChatMessageControl(message, ucChatsendmsgcontrol, false, false);
                            // For plain messages the icon follows delivery status instead: "SEEN"
                            // in any letter case shows the full icon, and null or any other status
                            // shows the half icon.
                            if (message.msg_delivery_status != null && message.msg_delivery_status.ToUpper() == "SEEN")
                            {
                                ucChatsendmsgcontrol.imgFullAck.Visibility = Visibility.Visible;
                                ucChatsendmsgcontrol.imgHalfAck.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                ucChatsendmsgcontrol.imgHalfAck.Visibility = Visibility.Visible;
                                ucChatsendmsgcontrol.imgFullAck.Visibility = Visibility.Collapsed;
                            }
                            chatScreen.ChatListBox.Items.Insert(1, ucChatsendmsgcontrol);
                        }
                    }
                    else
                    {
                        //receive message with acknowledgement
                        if (chatScreen.IsAckRequired(message))
                        {
                            // A message that needs acknowledgement skips SetAckedMsgReportStatus
                            // here, unlike the live path.
                            UC_ChatReceiveMessageControl ucChatReceiveMessageControl = new UC_ChatReceiveMessageControl(message);
                            chatScreen.DisplayReceiveMessageAcknowledgementStatus(message, ucChatReceiveMessageControl);
                            chatScreen.setReceiveChatMessageControl(message, ucChatReceiveMessageControl, false, false);
                            chatScreen.ChatListBox.Items.Insert(1, ucChatReceiveMessageControl);
                        }
                        else
                        {
                            //receive message with out acknowledgement
                            UC_ChatReceiveMessageControl ucchatreceivecontrol = new UC_ChatReceiveMessageControl(message);
                            // For a received attachment, the acknowledgement status is shown only
                            // when IsAcked is true, and before the UFO clone reaches
                            // setReceiveChatMessageControl.
                            if (message.attachmentId != string.Empty && message.download_url != string.Empty)
                            {
                                MessageData tempMessage = new MessageData();
                                tempMessage = message.Clone();
                                tempMessage.subType = "UFO";
                                chatScreen.SetAckedMsgReportStatus(message, ucchatreceivecontrol);
                                if (chatScreen.IsAcked(message))
                                {
                                    chatScreen.DisplayReceiveMessageAcknowledgementStatus(message, ucchatreceivecontrol);
                                }
                                if (message.body != string.Empty && !message.body.Contains("<a target='_blank' href=\"")) //spcial characters throwing error while parsing xml string
                                {
                                    tempMessage.body = message.body;
                                }
                                chatScreen.setReceiveChatMessageControl(tempMessage, ucchatreceivecontrol, false, false);
                                chatScreen.ChatListBox.Items.Insert(1, ucchatreceivecontrol);
                            }
                            else
                            {
                                // A plain received message is configured and inserted before
                                // IsAcked is checked.
                                UC_ChatReceiveMessageControl ucchatreceivecontrol1 = new UC_ChatReceiveMessageControl(message);
                                chatScreen.SetAckedMsgReportStatus(message, ucchatreceivecontrol1);
                                chatScreen.setReceiveChatMessageControl(message, ucchatreceivecontrol1, false, false);
                                chatScreen.ChatListBox.Items.Insert(1, ucchatreceivecontrol1);
                                if (chatScreen.IsAcked(message))
                                {
                                    chatScreen.DisplayReceiveMessageAcknowledgementStatus(message, ucchatreceivecontrol1);
                                }
                            }
                           
                        }
                    }
                }
            }
            catch (Exception ex) { Helper.WriteToLogFile("UpdateChatMessages.cs NormalMessage ::" + ex.Message + " :: " + ex.StackTrace , LoggingLevel.ERROR); }
        }

        //Check whether message is system typr or not
        bool GetHandleSystemMessage(MessageData message)
        {
            // Matches the same ten subtype codes as UpdateChatMessage.IsSystemMessage. Any other
            // subtype, null included, counts as a normal message, and an exception is logged and
            // also yields false.
            try
            {
                if (message.subType == "ACM" || message.subType == "CAG" ||
                   message.subType == "CRN" || message.subType == "LEC" ||
                   message.subType == "UTP" || message.subType == "RRM" ||
                   message.subType == "VCC" || message.subType == "UMC" ||
                   message.subType == "UUC" || message.subType == "ULH")
                    return true;
            }
            catch (Exception ex) { Helper.WriteToLogFile("UpdateChatMessages.cs GetHandleSystemMessage ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.ERROR); }
            return false;
        }
    }
}
