/*
 * Part of the chat screen control: it opens attachment links, starts a video call, loads older
 * messages when the list is scrolled near its top, opens the group-edit or private-message compose
 * window, and resends failed messages. Server requests go through FenroDorJsonConnector: the
 * connector builds a request URI, its JSON reply is turned into a DataSet, and the code branches
 * on an "ms_response" table for success or an "ms_errors" table for an error shown in a dialog.
 * Most methods catch every exception and write it to the log at Level2 rather than rethrowing. The
 * scroll handler shares the flags isViewHistoryClick, firstTimeFetch and scrollToBottom with the
 * rest of the class.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace DorteVan
{
    public partial class ChatScreen : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Asks the server for the URL of attachment id and opens it with the system's default
        /// handler. The raw url text is returned, or an empty string if no request URI was built,
        /// there is no "ms_response" table, the url is empty, or an exception occurred.
        /// </summary>
        internal string GetAttachmentURL(string id)
        {
            string text = string.Empty;
            try
            {
                FenroDorJsonConnector mJC = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string URI = mJC.GetAttachmentURL(id);
                // An empty request URI means no server call is made and the empty text is
                // returned.
                if (URI != string.Empty)
                {
                    DataSet ds = mJC.GetDataSetFromJSON(URI);

                    if (ds.Tables["ms_response"] != null)
                    {
                        DataTable dt = ds.Tables["ms_response"];
                        // Only the first row is read. A response with no rows throws here, and the
                        // catch logs it so the method returns the empty string.
                        text = dt.Rows[0]["url"].ToString();

                        // An empty url with status "500" shows the server's status_message. An
                        // empty url with any other status is silent.
                        if (text == string.Empty)
                        {
                            string status = dt.Rows[0]["status"].ToString();
                            if (status.Equals("500"))
                            {
                                string status_message = dt.Rows[0]["status_message"].ToString();
                                ConnectorHelper.ShowMessage(status_message, "FenroDor for Windows",
                                    "OK", "Question", MainFrameControl.tabchatscreen, "", false, false);
                            }
                        }
                        else
                        {
                            Uri attachmentUri;
                            // Process.Start gets only absolute http or https URLs. Anything else,
                            // such as a relative path or another scheme, is logged and not opened,
                            // but its text is still returned.
                            if (Uri.TryCreate(text, UriKind.Absolute, out attachmentUri)
                                && (attachmentUri.Scheme == Uri.UriSchemeHttp || attachmentUri.Scheme == Uri.UriSchemeHttps))
                            {
                                Process.Start(attachmentUri.AbsoluteUri);
                            }
                            else
                            {
                                Helper.WriteToLogFile("ChatScreen.GetAttachmentURL():- unsupported attachment URL", LoggingLevel.Level2);
                            }
                        }
                    } // if ms_response
                    else if (ds.Tables["ms_errors"] != null) //if ms_errors
                    {
                        // Once an "ms_errors" table is present, the message is read from the first
                        // row of the "error" table.
                        DataTable dtErrors = ds.Tables["error"];
                        string errorMessage = dtErrors.Rows[0]["message"].ToString();
                        ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows",
                                "OK", "Question", MainFrameControl.tabchatscreen, "", false, false);

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.GetAttachmentURL():- " + ex.Message, LoggingLevel.Level2);
            }
            return text;
        }

        #region Delete Chat

        /// <summary>
        /// Hover styling: the text turns black on enter and back to white on leave.
        /// </summary>
        private void btnDeleteSelction_MouseEnter(object sender, MouseEventArgs e)
        {
            btnDeleteSelction.Foreground = System.Windows.Media.Brushes.Black;
        }
        private void btnDeleteSelction_MouseLeave(object sender, MouseEventArgs e)
        {
            btnDeleteSelction.Foreground = System.Windows.Media.Brushes.White;
        }
        #endregion



        #region Video call
        /// <summary>
        /// Fetches a call token, stores the token and identity on MainFrameControl, then announces
        /// the call to this conversation by sending an integration element through ChatEngine. The
        /// token is stored before the announcement is sent.
        /// </summary>
        private void mnuVideoCall_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FenroDorJsonConnector mJC = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string URI = mJC.GetToken();

                if (URI != string.Empty)
                {
                    DataSet ds = mJC.GetDataSetFromJSON(URI);

                    if (ds.Tables["ms_response"] != null)
                    {

                        DataTable dt = ds.Tables["ms_response"];
                        MainFrameControl.TwiloToken = dt.Rows[0]["twilio_token"].ToString();
                        MainFrameControl.TwiloIdentity = dt.Rows[0]["twilio_identity"].ToString();
                        string convType = string.Empty;
                        // Group chats and huddles are announced as group calls; any other
                        // conversation type is announced as a private call.
                        if (conversation.type == "groupchat" || conversation.type == "huddle")
                        {
                            convType = "groupchat";
                        }
                        else
                        {
                            convType = "private";
                        }

                        // For a private conversation with id 42 this gives <integration
                        // msgType="twilio" msgSubType="IVC" isRealUser="Y" type="private" jid="…"
                        // fromUserId="…" convId="42" />, with the session id and user id filled
                        // in.
                        string msg = "<integration msgType=\"" + "twilio" + "\"" + " msgSubType=\"" + "IVC" + "\" "
                           + "isRealUser=\"" + "Y" + "\" "
                             + "type=\"" + convType + "\" "
                             + "jid=\"" + Constants.SESSION_ID + "\" "
                           + "fromUserId=\"" + MainFrameControl.CurrentSite.UserPrimaryID + "\" "
                           + "convId=\"" + this.conversation.id + "\" " + "/>";

                        ChatEngine.SendChatMessage(msg);

                    } // if ms_response
                    else if (ds.Tables["ms_errors"] != null) //if ms_errors
                    {
                        DataTable dtErrors = ds.Tables["error"];
                        string errorMessage = dtErrors.Rows[0]["message"].ToString();
                        ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows",
                                "OK", "Question", MainFrameControl.tabchatscreen, "", false, false);

                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.mnuVideoCall_Click():- " + ex.Message, LoggingLevel.Level2);
            }

        }
        #endregion


        #region Load More Messages
        /// <summary>
        /// Triggers a fetch of older messages only when the viewport is taller than 30, the list
        /// holds more than 10 items, and view-history mode is off.
        /// </summary>
        private void listBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if (e.ViewportHeight > 30 && ChatListBox.Items.Count > 10 && !isViewHistoryClick)
                {
                    // A user scroll that ends within 10 units of the top fetches. For example,
                    // offset 4 after a change of -20 fetches, and each later scroll near the top
                    // can fetch again.
                    if (e.VerticalOffset < 10 && e.VerticalChange != 0)
                    {
                        ucChatPreviousMessageControl.StartFetching();
                    }
                    // This branch catches the first layout event at the very top with no movement,
                    // which happens only once while firstTimeFetch is true. It sets scrollToBottom
                    // for the rest of the class to act on. It cannot fire in the same event as the
                    // branch above, because that one needs a non-zero change.
                    if (e.VerticalOffset == 0 && e.VerticalChange == 0 && firstTimeFetch)
                    {
                        ucChatPreviousMessageControl.StartFetching();
                        firstTimeFetch = false;
                        scrollToBottom = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.listBox_ScrollChanged():- " + ex.Message, LoggingLevel.Level2);
            }
        }

        /// <summary>
        /// Selects the last item and scrolls it into view, so the selection moves as a side effect.
        /// With an empty list the index becomes -1, which clears the selection.
        /// </summary>
        public void ScrollIntoBottom()
        {
            try
            {
                ChatListBox.SelectedIndex = ChatListBox.Items.Count - 1;
                ChatListBox.ScrollIntoView(ChatListBox.SelectedItem);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.listBox_ScrollChanged() ScrollIntoBottom:- " + ex.Message, LoggingLevel.Level2);
            }
        }
        #endregion


        #region Update Group
        /// <summary>
        /// For a group chat or huddle, opens the compose window in team-update mode for the
        /// conversation id. Otherwise it opens a private-message compose window for the other user,
        /// but only when the site allows messages. When messages are disabled, clicking does
        /// nothing.
        /// </summary>
        private void gridUpdate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (conversation.type == "groupchat" || conversation.type == "huddle")
                {
                    WPFWindow.ComposeWindow composeWindow = new WPFWindow.ComposeWindow(MainFrameControl,
                        "MNUUPDATETEAM", conversation.id, string.Empty, string.Empty, string.Empty);
                    // ShowDialog blocks here until the compose window closes.
                    composeWindow.ShowDialog();
                }
                else
                {
                    if (MainFrameControl.CurrentSite.domain_enable_messages == true)
                    {
                        WPFWindow.ComposeWindow composeWindow = new WPFWindow.ComposeWindow(MainFrameControl,
                            "PRIVATEMESSAGE", conversation.userID, conversation.userName, conversation.has_default_photo.ToString(),
                            "False");

                        composeWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.gridUpdate_MouseLeftButtonUp():- " + ex.Message, LoggingLevel.Level2);
            }
        }
        #endregion



        /// <summary>
        /// Scrolls the list so the given item is visible. Errors are logged, not thrown.
        /// </summary>
        internal void ScrollToItem(object item)
        {
            try
            {
                this.ChatListBox.ScrollIntoView(item);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.ScrollToItme():- " + ex.Message, LoggingLevel.Level2);
            }

        }

        #region update
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        /// <summary>
        /// Resends held messages in sorted key order through handleConversationcs. Keys are sorted
        /// as strings, so "10" comes before "9".
        /// </summary>
        public void sendFailedChatMessagesFirst()
        {

            try
            {

                if (sentMessages != null)
                {
                    if (sentMessages.Count > 0)
                    {
                        MessageData messageData = null;
                        // The keys are copied into a list, so the loop walks a fixed snapshot
                        // rather than the live collection.
                        List<string> sortedList = sentMessages.Keys.ToList();
                        sortedList.Sort();

                        foreach (string sortedKey in sortedList)
                        {
                            try
                            {

                                if (!string.IsNullOrEmpty(sortedKey))
                                {
                                    messageData = sentMessages[sortedKey].Sentmessage;
                                    if (messageData != null)
                                    {
                                        // If handleConversationcs is null, the message is skipped
                                        // silently.
                                        if (handleConversationcs != null)
                                        {
                                            handleConversationcs.SendFailedMessage(messageData);

                                        }
                                    }

                                    // The message is cleared so a null Sentmessage in a later
                                    // entry is not confused with the previous message.
                                    messageData = null;
                                }
                            }
                            catch (Exception ex1)
                            {
                                Helper.WriteToLogFile("ChatScreen.sendFailedChatMessagesFirst()---Ex1:- " + ex1.Message, LoggingLevel.Level2);

                                // The first failure ends the loop, so messages with later keys are
                                // not resent in this call.
                                break;
                            }

                        }

                    }
                }


            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.sendFailedChatMessagesFirst()_Ex_:- " + ex.Message, LoggingLevel.Level2);
            }
        }


    }
}
