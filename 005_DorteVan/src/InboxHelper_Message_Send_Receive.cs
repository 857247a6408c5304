/*
 * Keeps the chat inbox list in step with chat engine events: acknowledgements, messages this
 * client sent, and incoming messages. Each public handler queues its work on the inbox view's
 * dispatcher and picks the inbox controls whose id equals the conversation or recipient id from
 * the event. The full list is searched when it holds any control, and the unread-only list is
 * searched only when the full list is null or empty. Sent and received messages both end in
 * UpdateInboxControler on each matching control. When no control matches, a silent refresh of the
 * inbox runs instead.
 */
namespace DorteVan
{
    using SeldaTra;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class InboxHelper_Message_Send_Receive.
    /// </summary>
    class InboxHelper_Message_Send_Receive
    {
        /// <summary>
        /// The inbox helper
        /// </summary>
        private InboxHelper inboxHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="InboxHelper_Message_Send_Receive"/> class.
        /// </summary>
        /// <param name="inboxHelper">The inbox helper.</param>
        public InboxHelper_Message_Send_Receive(InboxHelper inboxHelper)
        {

            // The shared helper holds both control collections and the inbox view whose dispatcher
            // every handler uses, so it must be set before any event arrives.
            this.inboxHelper = inboxHelper;
        }/// <summary>
         /// Chat engine_ack recieve event.
         /// </summary>
         /// <param name="sender">The sender.</param>
         /// <param name="updateInformation">The update information.</param>
        public void ChatEngine_ackRecieveEvent(Object sender, AckNotificationEventArgs updateInformation)
        {


            // This outer catch only sees failures while scheduling the work; errors inside the
            // queued delegate are caught by the inner try and logged with the same text.
            try
            {
                // BeginInvoke queues the delegate on the UI thread and returns at once, so the
                // controls are touched on the thread that owns them and the event args are read
                // later through the closure.
                this.inboxHelper.uC_Inbox.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {


                        // Because of the else-if, a non-empty full collection wins: the
                        // unread-only collection is searched only when the full one is null or
                        // empty, and the two are never both updated for one event.
                        if (inboxHelper.inboxControlCollection != null && inboxHelper.inboxControlCollection.Count > 0 && updateInformation != null && updateInformation.ack != null)
                        {

                            // Where is lazy, so the conversation id is converted once per control
                            // while the foreach runs; if the conversion throws, the inner catch
                            // logs it and the ack is dropped. Example: a conversation_id of 42
                            // selects every control whose id is 42.
                            IEnumerable<UC_InboxControl> inboxMessage1 = inboxHelper.inboxControlCollection.Where(x => x.id == System.Convert.ToInt32(updateInformation.ack.conversation_id));
                            if (inboxMessage1 != null)
                            {

                                foreach (UC_InboxControl uc in inboxMessage1)
                                {

                                    // Group rows are skipped, so acks only change one-to-one
                                    // conversations.
                                    if (uc != null && !uc.group)
                                    {
                                        // The last message id is checked first, so an ack for an
                                        // older message in the same conversation leaves the row
                                        // unchanged.
                                        if (uc.Last_message_id.Equals(updateInformation.ack.id) || updateInformation.ack.id == "")
                                        {
                                            uc.UpdateAck(updateInformation);
                                        }

                                    }
                                }
                            }
                        }
                        else if (inboxHelper.inboxUnreadOnlyControlCollection != null && inboxHelper.inboxUnreadOnlyControlCollection.Count > 0 && updateInformation != null && updateInformation.ack != null)
                        {

                            // Same matching and filtering as above, against the unread-only list.
                            IEnumerable<UC_InboxControl> inboxMessage1 = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == System.Convert.ToInt32(updateInformation.ack.conversation_id));
                            if (inboxMessage1 != null)
                            {

                                foreach (UC_InboxControl uc in inboxMessage1)
                                {

                                    if (uc != null && !uc.group)
                                    {
                                        if (uc.Last_message_id.Equals(updateInformation.ack.id) || updateInformation.ack.id == "")
                                        {
                                            uc.UpdateAck(updateInformation);
                                        }

                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        SeldaTra.Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngine_ackRecieveEvent = " + ex.Message);
                    }
                }));

            }
            catch (Exception ex)
            {

                // Logged and swallowed so the chat engine's event raise is not interrupted.
                SeldaTra.Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngine_ackRecieveEvent = " + ex.Message);
            }
        }




        /// <summary>
        /// Chat engine message sent event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="updateInformation">The update information.</param>
        public void ChatEngineMessageSentEvent(Object sender, MessageNotificationEventArgs updateInformation)
        {

            try
            {
                this.inboxHelper.uC_Inbox.Dispatcher.BeginInvoke(new Action(delegate
                {
                    try
                    {


                        if (inboxHelper.inboxControlCollection != null && inboxHelper.inboxControlCollection.Count > 0 && updateInformation != null && updateInformation.message != null)
                        {

                            // Only "chat" and "groupchat" are handled and any other type is
                            // ignored; both branches look up the row by the recipient id in
                            // message.to.
                            if (updateInformation.message.type == "chat")
                            {
                                // The query is lazy too, so the recipient id is converted inside
                                // UpdateSendMessage when it counts or enumerates the matches, and
                                // a conversion failure is logged by that method's catch rather
                                // than here.
                                IEnumerable<UC_InboxControl> inboxMessage = inboxHelper.inboxControlCollection.Where(x => x.id == System.Convert.ToInt32(updateInformation.message.to));

                                UpdateSendMessage(inboxMessage, updateInformation);
                            }
                            else if (updateInformation.message.type == "groupchat")
                            {
                                IEnumerable<UC_InboxControl> inboxMessage = inboxHelper.inboxControlCollection.Where(x => x.id == System.Convert.ToInt32(updateInformation.message.to));

                                UpdateSendMessage(inboxMessage, updateInformation);
                            }
                        }
                        else if (inboxHelper.inboxUnreadOnlyControlCollection != null && inboxHelper.inboxUnreadOnlyControlCollection.Count > 0 && updateInformation != null && updateInformation.message != null)
                        {

                            // Mirrors the branch above, using the unread-only list.
                            if (updateInformation.message.type == "chat")
                            {
                                IEnumerable<UC_InboxControl> inboxMessage = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == System.Convert.ToInt32(updateInformation.message.to));

                                UpdateSendMessage(inboxMessage, updateInformation);
                            }
                            else if (updateInformation.message.type == "groupchat")
                            {
                                IEnumerable<UC_InboxControl> inboxMessage = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == System.Convert.ToInt32(updateInformation.message.to));

                                UpdateSendMessage(inboxMessage, updateInformation);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        SeldaTra.Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngineMessageSentEvent = " + ex.Message);
                    }
                }));

            }
            catch (Exception ex)
            {

                SeldaTra.Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngineMessageSentEvent = " + ex.Message);
            }

        }

        /// <summary>
        /// Chat engine_ Message recieve event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="updateInformation">The update information.</param>
        public void ChatEngine_MessageRecieveEvent(Object sender, MessageNotificationEventArgs updateInformation)
        {


            try
            {
                this.inboxHelper.uC_Inbox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (inboxHelper.inboxControlCollection != null && inboxHelper.inboxControlCollection.Count > 0 && updateInformation != null && updateInformation.message != null)
                        {

                            if (updateInformation.message.type == "chat")
                            {
                                // Converting before the query means a bad id throws here, once,
                                // and is logged by the inner catch before any row is touched.
                                int userId = System.Convert.ToInt32(updateInformation.message.to);
                                IEnumerable<UC_InboxControl> inboxMessage = inboxHelper.inboxControlCollection.Where(x => x.id == userId);

                                // A message whose sender is the signed-in user's primary id is
                                // this client's own message, so it takes the send path, which
                                // refreshes whenever no row matches; all other senders take the
                                // receive path. If the view, main frame or current site is null,
                                // neither branch runs and the message is dropped.
                                if (inboxHelper.uC_Inbox != null && inboxHelper.uC_Inbox.mainFrame != null && inboxHelper.uC_Inbox.mainFrame.CurrentSite != null && (updateInformation.message.from == inboxHelper.uC_Inbox.mainFrame.CurrentSite.UserPrimaryID))
                                {
                                    UpdateSendMessage(inboxMessage, updateInformation);
                                }
                                else if (inboxHelper.uC_Inbox != null && inboxHelper.uC_Inbox.mainFrame != null && inboxHelper.uC_Inbox.mainFrame.CurrentSite != null && (updateInformation.message.from != inboxHelper.uC_Inbox.mainFrame.CurrentSite.UserPrimaryID))
                                {
                                    UpdateReceiveMessage(inboxMessage, updateInformation);
                                }
                            }
                            else if (updateInformation.message.type == "groupchat")
                            {
                                // Here message.to holds the group's id, which selects the group's
                                // row.
                                int userId = System.Convert.ToInt32(updateInformation.message.to);
                                IEnumerable<UC_InboxControl> inboxMessage = inboxHelper.inboxControlCollection.Where(x => x.id == userId);
                                // Group messages always take the receive path with IsGroup true,
                                // whoever sent them.
                                UpdateReceiveMessage(inboxMessage, updateInformation, true);
                            }
                        }
                        else if (inboxHelper.inboxUnreadOnlyControlCollection != null && inboxHelper.inboxUnreadOnlyControlCollection.Count > 0 && updateInformation != null && updateInformation.message != null)
                        {
                            // Same sender split and group handling as above, against the
                            // unread-only list.
                            if (updateInformation.message.type == "chat")
                            {
                                int userId = System.Convert.ToInt32(updateInformation.message.to);
                                IEnumerable<UC_InboxControl> inboxMessage = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == userId);

                                if (inboxHelper.uC_Inbox != null && inboxHelper.uC_Inbox.mainFrame != null && inboxHelper.uC_Inbox.mainFrame.CurrentSite != null && (updateInformation.message.from == inboxHelper.uC_Inbox.mainFrame.CurrentSite.UserPrimaryID))
                                {
                                    UpdateSendMessage(inboxMessage, updateInformation);
                                }
                                else if (inboxHelper.uC_Inbox != null && inboxHelper.uC_Inbox.mainFrame != null && inboxHelper.uC_Inbox.mainFrame.CurrentSite != null && (updateInformation.message.from != inboxHelper.uC_Inbox.mainFrame.CurrentSite.UserPrimaryID))
                                {
                                    UpdateReceiveMessage(inboxMessage, updateInformation);
                                }
                            }

                            else if (updateInformation.message.type == "groupchat")
                            {
                                int userId = System.Convert.ToInt32(updateInformation.message.to);
                                IEnumerable<UC_InboxControl> inboxMessage = inboxHelper.inboxUnreadOnlyControlCollection.Where(x => x.id == userId);
                                UpdateReceiveMessage(inboxMessage, updateInformation, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        SeldaTra.Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngine_MessageRecieveEvent = " + ex.Message);
                    }
                }));

            }
            catch (Exception ex)
            {

                SeldaTra.Helper.WriteToLogFile("InboxHelper_Message_Send_Receive ChatEngine_MessageRecieveEvent = " + ex.Message);
            }
        }

        /// <summary>
        /// Updates the send message.
        /// </summary>
        /// <param name="inboxMessage">The inbox message.</param>
        /// <param name="updateInformation">The update information.</param>
        private void UpdateSendMessage(IEnumerable<UC_InboxControl> inboxMessage, MessageNotificationEventArgs updateInformation, bool IsGroup = false)
        {
            try
            {
                // No row for this conversation, so the inbox is refreshed silently instead; the
                // foreach below then finds nothing to update. Count enumerates the lazy query, so
                // an id conversion failure surfaces here.
                if (inboxMessage.Count() == 0)
                {
                    this.inboxHelper.SilentRefreshChatInbox(false);
                }
                // Every row with the id is updated, so duplicate rows get the same message.
                foreach (UC_InboxControl uc in inboxMessage)
                {

                    if (uc != null)
                    {
                        uc.UpdateInboxControler(updateInformation.message, IsGroup);
                    }
                }


            }
            catch (Exception ex)
            {

                // Failures here are logged and swallowed, so the calling handler returns normally.
                SeldaTra.Helper.WriteToLogFile("InboxHelper_Message_Send_Receive UpdateSendMessage = " + ex.Message);
            }
        }

        /// <summary>
        /// Updates the receive message.
        /// </summary>
        /// <param name="inboxMessage">The inbox message.</param>
        /// <param name="updateInformation">The update information.</param>
        /// <param name="IsGroup">if set to <c>true</c> [is group].</param>
        private void UpdateReceiveMessage(IEnumerable<UC_InboxControl> inboxMessage, MessageNotificationEventArgs updateInformation, bool IsGroup = false)
        {
            try
            {
                // A null sequence, null args or null message makes this method do nothing.
                if (inboxMessage != null && updateInformation != null && updateInformation.message != null)
                {
                    // The refresh is skipped while the unread-only menu item is checked, so a
                    // message for an unknown conversation does not reload the list in that view;
                    // the send path has no such check.
                    if (inboxMessage.Count() == 0 && this.inboxHelper.uC_Inbox != null && this.inboxHelper.uC_Inbox.mnuUnreadChat.IsChecked == false)
                    {
                        this.inboxHelper.SilentRefreshChatInbox(false);
                    }
                    // ToList enumerates the lazy query again after Count already did, so the id
                    // comparison runs a second time for each control; the result is then walked by
                    // index.
                    List<UC_InboxControl> messageList = inboxMessage.ToList();
                    for (int i = 0; i < messageList.Count(); i++)
                    {
                        UC_InboxControl uc = messageList[i];
                        if (uc != null)
                        {
                            uc.UpdateInboxControler(updateInformation.message, IsGroup);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                SeldaTra.Helper.WriteToLogFile("InboxHelper_Message_Send_Receive UpdateReceiveMessage = " + ex.Message);
            }
        }

    }
}
