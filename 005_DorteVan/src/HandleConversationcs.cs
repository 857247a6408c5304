/*
 * Sends chat messages from a ChatScreen and starts new conversations or huddles through a JSON
 * connector, keeping the screen, the shared ChatManager.conversationList and the inbox in step.
 * SendChatMessage builds a message and routes it. A conversation with an id gets a direct send
 * plus an inbox update. An "outlookchat" without a server id queues the message and starts an
 * invitation. A "#NEW#" chat starts a background STA thread that calls the screen's
 * handleStartNewConversation. HandleStartNewConversation either reopens a screen for a known
 * conversation id or asks the server to create one, then swaps the placeholder for the real
 * conversation and opens its screen. UI work goes through the screen's Dispatcher, while the
 * server calls run on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;
using WebSocketSharp;

using DorteVan.Data;
using SeldaTra;
using DorteVan.Properties;
using System.Data;
using System.Media;

namespace DorteVan
{
    public class HandleConversationcs
    {
        /// <summary>
        /// The screen this handler acts for; every method reads and changes its conversation,
        /// attachments, text box and queued messages.
        /// </summary>
        private ChatScreen chatScreen;


        public HandleConversationcs(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }


        /// <summary>
        /// Takes one of two routes. With a non-empty pconversationID it reopens that conversation
        /// on the UI thread and sends the body from the new screen. Otherwise, when pMessageObj is
        /// set, it shows the please-wait overlay, asks the server to create a conversation for the
        /// given user and mail IDs, and handles the reply. If pconversationID is empty and
        /// pMessageObj is null, nothing is sent.
        /// </summary>
        public void HandleStartNewConversation(MessageData pMessageObj, string pstrAttachmentID, string pstrUSERIDs, string pstrMailIDs, string pconversationID,string pConversationScreenName)
        {
            // Set once the overlay has been shown, so the outer catch hides the overlay only when
            // this call made it visible.
            bool pleaseWaitShown = false;
            try
            {

                if (chatScreen != null)
                {
                    Helper.WriteToLogFile("handleStartNewConversation----1 ",LoggingLevel.TRACE);
                    FenroDorJsonConnector connector = new FenroDorJsonConnector(this.chatScreen.MainFrameControl.CurrentSite.URL);
                    string conversationID = string.Empty; string requestXml = string.Empty;


                    // Set on the main frame before either route runs.
                    chatScreen.MainFrameControl.removeAddTab = true;

                    if (pconversationID != String.Empty)
                    {
                        // BeginInvoke queues the work on the UI thread and returns at once,
                        // because everything in this branch touches WPF elements.
                        chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                        {
                            try
                            {
                                chatScreen.conversation = new ConversationData(string.Empty);
                                chatScreen.conversation.id = pconversationID;
                                // Strips surrounding double quotes from the user ID string, so
                                // "\"42\"" becomes 42 before it is stored as the conversation's
                                // userID.
                                pstrUSERIDs = pstrUSERIDs.Trim(new Char[] { '"' });
                                chatScreen.conversation.userID = pstrUSERIDs;
                                chatScreen.conversation.userName = pConversationScreenName;

                                chatScreen.conversation.type = "chat";
                                // Opens or shows the chat screen for this conversation; the
                                // message is sent from the returned screen, not from this one.
                                ChatScreen tempChatScreen = chatScreen.MainFrameControl.DisplayChatScreen(chatScreen.conversation);

                                // Copies the body into the new screen's text box so that its send
                                // handler picks it up.
                                tempChatScreen.ChatTextBox.Text = pMessageObj.body;

                                // Pending attachments move to the new screen, and this screen's
                                // attachment panel and list are emptied so the files are not left
                                // queued here as well.
                                if (chatScreen.stkAttach.Children.Count > 0)
                                {
                                    tempChatScreen.listFileToUpload = this.chatScreen.listFileToUpload;
                                    chatScreen.stkAttach.Children.RemoveRange(0, chatScreen.stkAttach.Children.Count);

                                    chatScreen.listFileToUpload = new List<string>();

                                }

                                // Calls the send button handler directly with null sender and
                                // args, which runs the new screen's normal send path.
                                tempChatScreen.btnSendMessage_Click(null, null);


                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("Chat screen handleStartNewConversation 1" + ex.Message, LoggingLevel.ERROR, null, true);
                            }
                        }));
                    }
                    else if (pMessageObj  != null)
                    {

                        // Invoke blocks until the UI thread has shown the overlay and started its
                        // animation timer, so the overlay is up before the server request below is
                        // made.
                        chatScreen.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                chatScreen.gridPleaseWait.Visibility = Visibility.Visible;
                                chatScreen.tempFlagIsNewChat = true;
                                chatScreen.showPleaseWaitAnimationTimer.Start();
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("Chat screen handleStartNewConversation 2" + ex.Message, LoggingLevel.ERROR, null, true);
                            }
                        }));
                        pleaseWaitShown = true;

                        // Double quotes become the HTML entity and CRLF becomes a literal
                        // backslash-n before sending. For example a body of ab"c followed by a
                        // CRLF is sent as ab&#34;c\n.
                        string messagebody = pMessageObj.body;
                        messagebody = messagebody.Replace("\"", "&#34;");
                        messagebody = messagebody.Replace("\r\n", "\\n");
                        // Blocking call to the server that creates the conversation; an empty
                        // string means there is no reply to process, and execution goes straight
                        // to hiding the overlay.
                        string responce = connector.StartNewConversation(pstrUSERIDs, pstrMailIDs, messagebody, pstrAttachmentID);

                        if (responce != string.Empty)
                        {
                            // An "error" table in the parsed JSON marks a failed request.
                            // checkDomainSuspendedOrUserDeActivated decides whether the failure is
                            // account-level.
                            if (responce != string.Empty && connector.GetDataSetFromJSON(responce).Tables["error"] != null)
                            {

                                DataSet tempDataSet = connector.GetDataSetFromJSON(responce);
                                bool flag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                if (flag)
                                {

                                    // For an account-level error, the UI thread starts the logout
                                    // asynchronously through UpdateNotificationUIDelegate and
                                    // shows the server's error text. The method then returns
                                    // without reading a conversation.
                                    chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        UpdateNotificationUIDelegate x = chatScreen.MainFrameControl.footerUserControl.doLogout;
                                        x.BeginInvoke(null, null);

                                        string errormessage = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                        ConnectorHelper.ShowMessage(errormessage, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject, "", false);


                                    }));

                                    return;
                                }
                            }


                            DataSet ldsConversation = connector.GetDataSetFromJSON(responce);

                            // A "conversation" table marks success, and its first row holds the
                            // new conversation's fields.
                            if (ldsConversation.Tables["conversation"] != null)
                            {
                                conversationID = ldsConversation.Tables["conversation"].Rows[0]["id"].ToString();

                                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire handleStartNewConversation conversationList",LoggingLevel.TRACE);
                                // conversationList is static and shared, so it is locked while
                                // both the old placeholder id and the user ID are removed; other
                                // code that locks the same object cannot interleave.
                                lock (ChatManager.conversationList)
                                {
                                    try
                                    {
                                        Helper.WriteToLogFileForLock("Lock  handleStartNewConversation conversationList",LoggingLevel.TRACE);
                                        ChatManager.conversationList.Remove(chatScreen.conversation.id);
                                        ChatManager.conversationList.Remove(chatScreen.conversation.userID);
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("handleStartNewConversation ex=Lock" + ex.Message, LoggingLevel.ERROR, null, true);
                                    }
                                    finally
                                    {
                                        Helper.WriteToLogFileForLock("Released Lock handleStartNewConversation conversationList",LoggingLevel.TRACE);
                                    }
                                }

                                // Replaces the screen's conversation with a fresh ConversationData
                                // carrying the server id. other_user_id is copied only when the
                                // reply has that column.
                                chatScreen.conversation = new ConversationData(string.Empty);
                                chatScreen.conversation.id = conversationID;
                                if(ldsConversation.Tables["conversation"].Columns.Contains("other_user_id"))
                                chatScreen.conversation.userID = ldsConversation.Tables["conversation"].Rows[0]["other_user_id"].ToString();
                                chatScreen.conversation.userName = ldsConversation.Tables["conversation"].Rows[0]["name"].ToString();
                                // is_group is read as text. "false" makes a one-to-one "chat"; any
                                // other value, such as "true", makes a "groupchat" with sub_type
                                // ADHOC.
                                string type = ldsConversation.Tables["conversation"].Rows[0]["is_group"].ToString();
                                if (type == "false")
                                {
                                    chatScreen.conversation.type = "chat";
                                }
                                else
                                {
                                    chatScreen.conversation.type = "groupchat";
                                    chatScreen.conversation.sub_type = "ADHOC";
                                }
                                
                               
                                // The current site user is recorded as creator of the conversation
                                // just created.
                                chatScreen.conversation.creator_id = chatScreen.MainFrameControl.CurrentSite.UserPrimaryID;

                                chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                                   {
                                       try
                                       {
                                          
                                               // The message body already went to the server inside
                                               // the create request, so the input box is cleared
                                               // instead of resending it.
                                               chatScreen.ChatTextBox.Text = "";
                                               Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---13",LoggingLevel.ERROR);
                                               // Runs the colleague list's refresh click handler
                                               // with null arguments so the new conversation shows
                                               // up in the list.
                                               chatScreen.MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);


                                               chatScreen.conversation.creator_id = chatScreen.MainFrameControl.CurrentSite.UserPrimaryID;

                                               // Opens the screen for the new conversation, which
                                               // may differ from the screen this handler belongs
                                               // to.
                                               ChatScreen tempChatScreen = chatScreen.MainFrameControl.DisplayChatScreen(chatScreen.conversation);
                                              


                                               // Only pending attachments still need sending. They
                                               // move to the new screen, are sent from there, and
                                               // this screen's list is reset.
                                               if (chatScreen.stkAttach.Children.Count > 0)
                                               {
                                                   tempChatScreen.listFileToUpload = this.chatScreen.listFileToUpload;
                                                   chatScreen.stkAttach.Children.RemoveRange(0, chatScreen.stkAttach.Children.Count);

                                                   tempChatScreen.btnSendMessage_Click(null, null);

                                                   chatScreen.listFileToUpload = new List<string>();

                                               }

                                               // Group chats hide the "active at" label, which
                                               // applies to a single other user.
                                               if (chatScreen.conversation.type == "groupchat")
                                               {
                                                   tempChatScreen.txtChatUserActiveAt.Visibility = Visibility.Collapsed;


                                               }
                                             
                                       }
                                       catch (Exception ex)
                                       {
                                           Helper.WriteToLogFile("Chat screen handleStartNewConversation 3" + ex.Message, LoggingLevel.ERROR, null, true);
                                       }
                                   }));
                            }
                            else
                            {
                                // No "conversation" table: the failure is reported on the UI
                                // thread.
                                chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                                {
                                    try
                                    {
                                        // Case-insensitive match against the literal reply
                                        // "Error", e.g. "ERROR" or "error". Queued messages are
                                        // dropped, and the last item in the chat list is marked
                                        // failed by hiding its retry image and showing its close
                                        // image.
                                        if (responce.ToUpper() == "Error".ToUpper())
                                        {
                                            chatScreen.yetToBeSentMessages.Clear();
                                            if (chatScreen.ChatListBox.Items.Count > 0)
                                            {
                                                UC_ChatSendMessageControl lInstanceUCSendMsg = chatScreen.ChatListBox.Items[chatScreen.ChatListBox.Items.Count - 1] as UC_ChatSendMessageControl;
                                                lInstanceUCSendMsg.imgRefreshSend.Visibility = Visibility.Collapsed;
                                                lInstanceUCSendMsg.imgChatClose.Visibility = Visibility.Visible;
                                                GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                                            }
                                            ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR, chatScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this.chatScreen.MainFrameControl.tabchatscreen);

                                        }
                                        else
                                        {
                                            chatScreen.yetToBeSentMessages.Clear();

                                            // Any other reply is parsed again, and when it has an
                                            // "error" table its first message is shown to the
                                            // user.
                                            ldsConversation = connector.GetDataSetFromJSON(responce);
                                            if (ldsConversation.Tables["error"] != null)
                                            {
                                                string ThreadingText = ldsConversation.Tables["error"].Rows[0]["message"].ToString();
                                                ConnectorHelper.ShowMessage(ThreadingText, chatScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this.chatScreen.MainFrameControl.tabchatscreen);
                                            }
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("Chat screen handleStartNewConversation 4" + ex.Message, LoggingLevel.ERROR, null, true);
                                    }
                                }));
                            }

                        }

                        // Hides the overlay once the reply has been handled, including when the
                        // reply was empty.
                        this.chatScreen.Dispatcher.Invoke(new Action(() =>
                        {
                            chatScreen.showPleaseWaitAnimationTimer.Stop();
                            chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleConversationcs.cs HandleStartNewConversation" + ex.Message, LoggingLevel.ERROR, null, true);
                if (pleaseWaitShown)
                {
                    try
                    {
                        this.chatScreen.Dispatcher.Invoke(new Action(() =>
                        {
                            chatScreen.showPleaseWaitAnimationTimer.Stop();
                            chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
                        }));
                    }
                    catch (Exception hideEx)
                    {
                        Helper.WriteToLogFile("HandleConversationcs.cs HandleStartNewConversation hide" + hideEx.Message, LoggingLevel.ERROR, null, true);
                    }
                }
            }

        }


        /// <summary>
        /// Asks the server to start a huddle for the conversation id and passes the outcome to
        /// chatScreen.UpdateHuddleUI on the UI thread. The flag is true only when a "huddle" table
        /// is returned, and url then holds its join_meeting_url. On an "error" table url holds the
        /// error text; on an empty reply flag stays false and url stays empty.
        /// </summary>
        public void HandleStartHuddleConversation(string pconversationID)
        {
            try
            {

                if (chatScreen != null)
                {
                    FenroDorJsonConnector connector = new FenroDorJsonConnector(this.chatScreen.MainFrameControl.CurrentSite.URL);
                    string responce = connector.StartHuddleConversationWithID(pconversationID);
                    bool flag = false; string url = string.Empty;
                    if (responce != string.Empty)
                    {
                        DataSet tempDataSet = connector.GetDataSetFromJSON(responce);
                        if (tempDataSet.Tables["huddle"] != null)
                        {

                            url = tempDataSet.Tables["huddle"].Rows[0]["join_meeting_url"].ToString();
                            flag = true;
                        }
                        else if (tempDataSet.Tables.Contains("error"))
                        {
                            string errorMessage = string.Empty;
                            if (tempDataSet.Tables["error"].Columns.Contains("message"))
                            {
                                errorMessage = tempDataSet.Tables["error"].Rows[0]["message"].ToString();
                            }

                            string errorField = string.Empty;
                            if (tempDataSet.Tables["error"].Columns.Contains("field"))
                            {
                                errorField = tempDataSet.Tables["error"].Rows[0]["field"].ToString();
                            }

                            url = errorMessage;
                            // With a field name the text becomes field and message joined by a
                            // space after trimming, e.g. "id " and " not found" give "id not
                            // found".
                            if (errorField != string.Empty)
                            {
                                url = errorField.Trim() + " "+errorMessage.Trim();
                            }

                        }


                    }
                    // The two trailing arguments are passed to UpdateHuddleUI as its bool and
                    // string parameters, in that order.
                    chatScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoWorkTwoArgUpdateDelegate(chatScreen.UpdateHuddleUI), flag, new object[] { url });

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleConversationcs.cs HandleStartHuddleConversation" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Builds the outgoing message from the screen and routes it by conversation state. flag
        /// stays true for every route except "#NEW#", and when it is true the message is echoed
        /// locally, the text box is cleared, and older messages are pruned every eleventh send.
        /// Analytics events are then logged.
        /// </summary>
        public void SendChatMessage()
        {
            try
            {
                if (chatScreen != null)
                {
                    bool flag = true;
                    MessageData message = chatScreen.CreateChatMessage(true);

                    // Acknowledgement messages are counted by ack_type: "T" counts as click based
                    // and "S" as initials based; other types log nothing.
                    if (chatScreen.IsAckRequired(message))
                    {
                        switch (message.ack_type.ToUpper())
                        {
                            case "T":
                                GoogleAnalyticsLogger.LogEvent("Ack Message Sent", "Click based", null);
                                break;
                            case "S":
                                GoogleAnalyticsLogger.LogEvent("Ack Message Sent", "Initials based", null);
                                break;
                        }
                    }
                    string request = PulseRequestEncoder.CreateMessageRequest(message);
                   
                    if (chatScreen.conversation.type == "outlookchat")
                    {
                        // An "outlookchat" whose id still equals its userID has no server
                        // conversation yet. The message is queued and the invitation starts on the
                        // UI thread; the queued message is sent once the conversation exists.
                        if (chatScreen.conversation.id == chatScreen.conversation.userID)
                        {

                            chatScreen.yetToBeSentMessages.Add(message);
                            chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                chatScreen.handleOutlookChatInvitation(message.body, string.Empty);
                            }));



                        }
                        else
                        {
                            ChatEngine.SendChatMessage(request);
                        }
                    }
                    else if (chatScreen.conversation.id != string.Empty && !chatScreen.IsuploadisinProcess)
                    {
                        ChatEngine.SendChatMessage(request);
                       SendToInbox(message);
                      
                    }
                    else if (chatScreen.conversation.userID == "#NEW#")
                    {
                         string strUSERIDs = string.Empty;
                         string strMailIDs = string.Empty;
                        int membersCount = -1;
                        string conversationID = String.Empty;
                        string conversatinScreenName = String.Empty;

                        chatScreen.GetUserIDs(out strUSERIDs, out strMailIDs,out membersCount,out conversationID,out conversatinScreenName);
                        
                        // Nothing is started when both the user ID and mail ID strings are empty.
                        if (strUSERIDs != string.Empty || strMailIDs != string.Empty)
                        {
                            ThreadStart threadHandleNewConversation = delegate { chatScreen.handleStartNewConversation(message, string.Empty, strUSERIDs, strMailIDs,conversationID,conversatinScreenName); };
                            Thread newThread = new Thread(threadHandleNewConversation);
                            // STA is the apartment WPF requires of threads that create UI
                            // elements.
                            newThread.SetApartmentState(ApartmentState.STA);
                            newThread.Start();

                            // More than one member is counted as a team chat; anything else,
                            // including the initial -1, counts as one-to-one.
                            if (membersCount > 1)
                            {
                                GoogleAnalyticsLogger.LogEvent("New Chat Open", "Team Chat", "Members Count : " + membersCount);
                            }
                            else
                            {
                                GoogleAnalyticsLogger.LogEvent("New Chat Open", "1-o-1 Chat");
                            }

                        }
                        
                        // No local echo here; the new conversation's screen sends and shows the
                        // message.
                        flag = false;
                    }
                    else
                    {
                        // Any other state, such as an empty id or an upload in progress, keeps the
                        // message in yetToBeSentMessages for later.
                        chatScreen.yetToBeSentMessages.Add(message);
                    } 
                    if (flag)
                    {
                        bool flagisconvupdate = false;

                        // Counts sends. After the eleventh send the counter exceeds 10, resets to
                        // 0, and removePreviousMessages trims the list; a true result means the
                        // "previous messages" control must be set again after the new message is
                        // added.
                        chatScreen.messageSendRefreshCounter += 1;
                        if (chatScreen.messageSendRefreshCounter > 10)
                        {
                            chatScreen.messageSendRefreshCounter = 0;
                            try
                            {
                                flagisconvupdate = chatScreen.removePreviousMessages(chatScreen);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("ChatScreen SendChatMessage 1 ex_::" + ex.Message, LoggingLevel.ERROR, null, true);
                            }
                        }


                        chatScreen.ChatTextBox.Text = string.Empty;
                        chatScreen.UpdateChatMessage(message, true);
                        if (flagisconvupdate)
                        {
                            chatScreen.SetChatPreviousMessageControl();
                        }
                    }

                    // Attachments are cleared only for a conversation that already has an id; a
                    // "#NEW#" chat keeps them for the new screen to take over.
                    if (chatScreen.listFileToUpload.Count > 0 && chatScreen.conversation.id != string.Empty)
                    {
                        chatScreen.stkAttach.Children.RemoveRange(0, chatScreen.stkAttach.Children.Count);
                        chatScreen.UpdataChatFile("");
                        chatScreen.listFileToUpload = new List<string>();
                    }
                
                    // Custom dimension 1 records the chat kind; an "outlookchat" conversation sets
                    // no dimension.
                    if(chatScreen.conversation.userID == "#NEW#")
                    {
                        GoogleAnalyticsLogger.SetCustomDimension(1, "New Chat");
                    }
                    else if (chatScreen.conversation.type == "groupchat")
                    {
                        GoogleAnalyticsLogger.SetCustomDimension(1, "Team Chat");
                    }
                    else if (chatScreen.conversation.type == "chat")
                    {
                        GoogleAnalyticsLogger.SetCustomDimension(1, "1-1 Chat");
                    }
                    GoogleAnalyticsLogger.LogEvent("Message", "Message Sent", "Success");
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleConversationcs.cs SendChatMessage" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Adds the message to the inbox view under the current conversation; it does nothing when
        /// the screen, main frame or inbox control is missing, and logs any error from the update.
        /// </summary>
        public void SendToInbox(MessageData messageRequest)
        {
            try
            {
                if (chatScreen != null && chatScreen.MainFrameControl != null && chatScreen.MainFrameControl.InboxControl != null)
                {
                    chatScreen.MainFrameControl.InboxControl.UpdateInbox(messageRequest, chatScreen.conversation);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleConversationcs.cs SendToInbox" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Resends a message that failed earlier straight through ChatEngine, with no routing by
        /// conversation state, then runs the same inbox update, local echo, pruning and attachment
        /// cleanup as SendChatMessage. This method has no try block, so exceptions from the send
        /// reach the caller.
        /// </summary>
        public void SendFailedMessage(MessageData failedMessage)
        {
            Helper.WriteToLogFile("****HandleConversationcs.cs SendFailedMessage**** ::"+failedMessage.body, LoggingLevel.ERROR,null,false);

            string request = PulseRequestEncoder.CreateMessageRequest(failedMessage);
            ChatEngine.SendChatMessage(request);
            SendToInbox(failedMessage);

            bool flagisconvupdate = false;

            // Same eleven-send pruning cycle as in SendChatMessage, sharing the screen's counter.
            chatScreen.messageSendRefreshCounter += 1;
            if (chatScreen.messageSendRefreshCounter > 10)
            {
                chatScreen.messageSendRefreshCounter = 0;

                try
                {
                    flagisconvupdate = chatScreen.removePreviousMessages(chatScreen);

                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChatScreen SendChatMessage 1 ex_::" + ex.Message, LoggingLevel.ERROR, null, true);
                }
            }


            chatScreen.ChatTextBox.Text = string.Empty;
            chatScreen.UpdateChatMessage(failedMessage, true);
            if (flagisconvupdate)
            {
                chatScreen.SetChatPreviousMessageControl();
            }
            if (chatScreen.listFileToUpload.Count > 0 && chatScreen.conversation.id != string.Empty)
            {
                chatScreen.stkAttach.Children.RemoveRange(0, chatScreen.stkAttach.Children.Count);
                chatScreen.UpdataChatFile("");
                chatScreen.listFileToUpload = new List<string>();
            }

        }
        /// <summary>
        /// Matches UpdateHuddleUI's (bool, string) signature so the huddle result can be passed
        /// through Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void DoWorkTwoArgUpdateDelegate(bool psuccess,string pstrUSERIDs);
        /// <summary>
        /// Parameterless delegate used to wrap footerUserControl.doLogout so the logout can be
        /// started asynchronously with BeginInvoke.
        /// </summary>
        public delegate void UpdateNotificationUIDelegate();
    }
}
