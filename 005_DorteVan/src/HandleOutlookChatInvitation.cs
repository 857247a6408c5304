/*
 * Turns an "outlookchat" conversation that has no server id into a server conversation. The
 * screen's userID is sent as the only mail recipient, together with the message body. On success
 * the conversation's id and user ID are replaced with the server's values and the tab and
 * colleague list are updated. The conversation is then stored and listed under its new id, and the
 * screen's queued messages are sent. A literal "Error" reply instead marks the last message in the
 * chat list as failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class HandleOutlookChatInvitation
    {
        private ChatScreen chatScreen;


        public HandleOutlookChatInvitation(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// Works on the screen's existing conversation object in place rather than creating a new
        /// one, so the tab and other holders of that object see the new id.
        /// </summary>
        public void handleOutlookInvitation(string pstrMessagebody, string pstrAttachmentID)
        {
            try
            {

                if (chatScreen != null)
                {
                    Helper.WriteToLogFile("handleOutlookChatInvitation----1 ",LoggingLevel.TRACE);
                    FenroDorJsonConnector connector = new FenroDorJsonConnector(this.chatScreen.MainFrameControl.CurrentSite.URL);
                    string[] strUSERIDs = new string[1];
                    // The user ID array has one unset element; the recipient is the conversation's
                    // current userID, passed as a mail ID.
                    string[] strMailIDs = new string[1] { chatScreen.conversation.userID };
                    string conversationID = string.Empty;

                    string oldcuserid = string.Empty;
                     
                
                    string responce = connector.StartNewConversation(strUSERIDs, strMailIDs, pstrMessagebody, pstrAttachmentID);
                    if (responce != string.Empty)
                    {
                        // An "error" table is checked for an account-level failure; in that case
                        // logout and an error message are scheduled on the UI thread and the
                        // method returns.
                        if (responce != string.Empty && connector.GetDataSetFromJSON(responce).Tables["error"] != null)
                        {

                            DataSet tempDataSet = connector.GetDataSetFromJSON(responce);
                            bool flag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            if (flag)
                            {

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

                        if (ldsConversation.Tables["conversation"] != null)
                        {
                            conversationID = ldsConversation.Tables["conversation"].Rows[0]["id"].ToString();
                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire handleOutlookChatInvitation conversationList",LoggingLevel.TRACE);
                            // The old placeholder id is removed from the shared list under its
                            // lock before the id is replaced.
                            lock (ChatManager.conversationList)
                            {
                                try
                                {
                                    Helper.WriteToLogFileForLock("Lock handleOutlookChatInvitation conversationList",LoggingLevel.TRACE);
                                    ChatManager.conversationList.Remove(chatScreen.conversation.id);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("handleOutlookChatInvitation ex=Lock" + ex.Message, LoggingLevel.ERROR, null, true);
                                }
                                finally
                                {
                                    Helper.WriteToLogFileForLock("Released Lock handleOutlookChatInvitation conversationList",LoggingLevel.TRACE);
                                }
                            }


                            chatScreen.conversation.id = conversationID;
                            // The old userID is kept so the chat tab can be renamed from it to the
                            // server's other_user_id, when the reply has that column.
                            oldcuserid = chatScreen.conversation.userID;
                            if(ldsConversation.Tables["conversation"].Columns.Contains("other_user_id"))
                            chatScreen.conversation.userID = ldsConversation.Tables["conversation"].Rows[0]["other_user_id"].ToString();

                            // Only when the resolved user is not the current user: the
                            // userID-to-conversation mapping is recorded if absent, the tab is
                            // re-keyed, and the colleague list is refreshed.
                            if (chatScreen.MainFrameControl.CurrentSite.UserPrimaryID != chatScreen.conversation.userID)
                            {
                                if (FileUtilities.FenrodorUniqueChatID != null && !FileUtilities.FenrodorUniqueChatID.Keys.Contains(chatScreen.conversation.userID))
                                {
                                    FileUtilities.FenrodorUniqueChatID.Add(chatScreen.conversation.userID, chatScreen.conversation.id);
                                }



                                chatScreen.MainFrameControl.tabchatscreen.updateTabDataContext(oldcuserid, chatScreen.conversation.userID);
                                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---14",LoggingLevel.ERROR);
                                chatScreen.MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                            }

                            chatScreen.uniqueChatId = chatScreen.conversation.id;


                            // The conversation is stored only after its id and userID hold the
                            // server's values.
                            ConversationRepository.AddConversation(chatScreen.conversation);

                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire handleOutlookChatInvitation conversationList",LoggingLevel.TRACE);
                            lock (ChatManager.conversationList)
                            {
                                try
                                {
                                   
                                    Helper.WriteToLogFileForLock("Lock handleOutlookChatInvitation conversationList",LoggingLevel.TRACE);
                                    // The id was set to conversationID above, so this check stops
                                    // the same id from being added twice.
                                    if (!ChatManager.conversationList.Contains(chatScreen.conversation.id))
                                        ChatManager.conversationList.Add(conversationID);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("handleOutlookChatInvitation ex=Lock" + ex.Message, LoggingLevel.ERROR, null, true);
                                }
                                finally
                                {
                                    Helper.WriteToLogFileForLock("Released Lock handleOutlookChatInvitation conversationList",LoggingLevel.TRACE);
                                }
                            }
                          
                            // Runs last so that queued messages go out under the new conversation
                            // id.
                            chatScreen.SendYetToBeSentMessages();
                        }
                        else if (responce.ToUpper() == "Error".ToUpper())
                        {
                            chatScreen.yetToBeSentMessages.Clear();
                            UC_ChatSendMessageControl lInstanceUCSendMsg = chatScreen.ChatListBox.Items[chatScreen.ChatListBox.Items.Count - 1] as UC_ChatSendMessageControl;
                            lInstanceUCSendMsg.imgRefreshSend.Visibility = Visibility.Collapsed;

                            lInstanceUCSendMsg.imgChatClose.Visibility = Visibility.Visible;
                            GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                        }
                    }



                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("HandleOutlookChatInvitation.cs handleOutlookChatInvitation" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

            /// <summary>
            /// Parameterless delegate that wraps doLogout so it can be started with BeginInvoke.
            /// </summary>
            public delegate void UpdateNotificationUIDelegate();
    }


    
}
