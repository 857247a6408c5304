/*
 * Uploads chat file attachments for a ChatScreen and updates the sending message control once each
 * upload ends. UploadChatFile is the entry point: it starts an upload at once when the screen's
 * total progress bar maximum is zero, otherwise it queues the info, and it adds 100 to that
 * maximum per file so the file count shown is maximum / 100. UploadFile runs the HTTP upload on a
 * new thread, decodes the JSON reply into a MessageData, optionally sends the text body as a chat
 * message, and then queues the icon and menu changes on the screen's dispatcher. If that thread
 * throws, UploadAfterError resets the screen's shared upload state on the UI thread and marks the
 * control as failed. All shared state lives in fields of the ChatScreen given to the constructor.
 */
using System;
using SeldaTra;
using System.Windows;
using DorteVan.Data;

namespace DorteVan
{
    public class UploadChatFile_Media
    {
        #region "Variable"
        /// <summary>
        /// Screen whose fields hold the upload queue, progress bar, flags, worker and thread; both
        /// public methods do nothing when it is null.
        /// </summary>
        ChatScreen chatScreen = null;
        #endregion

        #region "Constructor"
        public UploadChatFile_Media(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }
        #endregion

        #region "UploadFile"
        /// <summary>
        /// This Function is used to UploadFile
        /// </summary>
        public void UploadFile(FileUploadInfo info, string body)
        {
            // Errors thrown before the thread starts, such as a failed cast or a null Tag, are
            // logged by the outer catch and no upload is started.
            try
            {
                if (chatScreen != null)
                {
                    // The cast uses as, so a control of another type gives null and the next line
                    // throws into the outer catch.
                    UC_ChatSendMessageControl SendMessageControl = info.SendMessageControl as UC_ChatSendMessageControl;
                    // Read before the thread starts because WPF elements may only be accessed from
                    // the thread that owns them; the decoder below gets this older message data.
                    MessageData msgdataold = SendMessageControl.imgshare.Tag as MessageData;
                    // The new thread replaces any thread reference already stored on the screen.
                    chatScreen.lthrFetchThread = new System.Threading.Thread(delegate()
                    {

                        try
                        {
                            string errorinfo;
                            FenroDorJsonConnector httpWC = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                            // A fresh BackgroundWorker is made for each upload and stored on the
                            // screen, wired to the screen's progress handler;
                            // WorkerReportsProgress must be true or ReportProgress throws
                            // InvalidOperationException.
                            chatScreen.uploadworker = new System.ComponentModel.BackgroundWorker();
                            chatScreen.uploadworker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(chatScreen.worker_ProgressChanged);
                            chatScreen.uploadworker.WorkerReportsProgress = true;
                            chatScreen.uploadworker.WorkerSupportsCancellation = true;
                            string username = info.UserName;
                            // The worker is passed by reference together with the file path,
                            // conversation, user and acknowledgement settings; the raw response is
                            // logged next.
                            string response = httpWC.UploadFile(info.FilePath, info.ConversationID, info.UserID, username, ref chatScreen.uploadworker, info.IsAckRequired, info.IsAckType, body);
                            Helper.WriteToLogFile("ChatScreen UploadFile Response - " + response, LoggingLevel.Info);
                            // A null result is treated as a failed upload further down, and
                            // errorinfo then becomes the tooltip of the close icon.
                            MessageData msgdata = PulseMessageDecoder.DecodeIQJsonMessage(response, chatScreen.MainFrameControl, msgdataold, out errorinfo);
                            // The text body is sent as a separate chat message only when it is
                            // non-empty and the upload decoded into a message.
                            if (body != string.Empty && msgdata != null)
                            {
                                msgdata.body = body;
                                string messagepacket = PulseRequestEncoder.CreateMessageRequest(msgdata);
                                ChatEngine.SendChatMessage(messagepacket);
                            }
                            // BeginInvoke only queues this work on the UI thread, so this thread
                            // goes on to the network check without waiting for it.
                            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        // Success path: the progress bar and border are hidden and
                                        // the file menu shows save, save as and delete while
                                        // hiding the open entries.
                                        if (msgdata != null)
                                        {
                                            // Only for an outlookchat conversation whose id equals
                                            // its userID is the invitation handler given the new
                                            // attachment id.
                                            if (chatScreen.conversation != null && chatScreen.conversation.id == chatScreen.conversation.userID && chatScreen.conversation.type == "outlookchat")
                                            {
                                                chatScreen.handleOutlookChatInvitation(string.Empty, msgdata.attachmentId);
                                            }
                                            SendMessageControl.SendProgressBar.Visibility = Visibility.Collapsed;
                                            SendMessageControl.brderfilepogress.Visibility = Visibility.Hidden;
                                            SendMessageControl.FilegridMoreMenu.Visibility = System.Windows.Visibility.Visible;
                                            SendMessageControl.manuOpen.Visibility = System.Windows.Visibility.Collapsed;
                                            SendMessageControl.manuOpenFileloc.Visibility = System.Windows.Visibility.Collapsed;
                                            SendMessageControl.menuVideoFileDownload.Visibility = System.Windows.Visibility.Collapsed;
                                            SendMessageControl.mnuSave.Visibility = System.Windows.Visibility.Visible;
                                            SendMessageControl.mnuSaveAs.Visibility = System.Windows.Visibility.Visible;
                                            SendMessageControl.mnuDelete.Visibility = System.Windows.Visibility.Visible;

                                            // Fills the control from the decoded message before
                                            // the acknowledgement icons are chosen.
                                            chatScreen.setSendChatMessageControl(msgdata, SendMessageControl, true, false);
                                            // A null FileControl.Tag selects the imgupload icon
                                            // set, any other value the fileimg set; both branches
                                            // follow the same rules.
                                            if (SendMessageControl.FileControl.Tag == null)
                                            {
                                                SendMessageControl.imguploadRefreshSend.Visibility = System.Windows.Visibility.Collapsed;
                                                // Group chats and huddles show the half
                                                // acknowledgement icon, every other type the full
                                                // one; in both cases the message is sent to the
                                                // inbox.
                                                if (chatScreen.@conversation.type == "groupchat" || chatScreen.@conversation.type == "huddle")
                                                {
                                                    SendMessageControl.imguploadFullAck.Visibility = System.Windows.Visibility.Collapsed;
                                                    SendMessageControl.imguploadHalfAck.Visibility = System.Windows.Visibility.Visible;

                                                    chatScreen.handleConversationcs.SendToInbox(msgdata);
                                                }
                                                else
                                                {
                                                    SendMessageControl.imguploadHalfAck.Visibility = System.Windows.Visibility.Collapsed;
                                                    SendMessageControl.imguploadFullAck.Visibility = System.Windows.Visibility.Visible;
                                                    chatScreen.handleConversationcs.SendToInbox(msgdata);
                                                }
                                            }
                                            else
                                            {
                                                // Same acknowledgement rule as above, applied to the
                                                // fileimg icon set.
                                                SendMessageControl.fileimgRefreshSend.Visibility = System.Windows.Visibility.Collapsed;
                                                if (chatScreen.@conversation.type == "groupchat" || chatScreen.@conversation.type == "huddle")
                                                {
                                                    SendMessageControl.fileimgFullAck.Visibility = System.Windows.Visibility.Collapsed;
                                                    SendMessageControl.fileimgHalfAck.Visibility = System.Windows.Visibility.Visible;
                                                    chatScreen.handleConversationcs.SendToInbox(msgdata);
                                                }
                                                else
                                                {
                                                    SendMessageControl.fileimgFullAck.Visibility = System.Windows.Visibility.Visible;
                                                    SendMessageControl.fileimgHalfAck.Visibility = System.Windows.Visibility.Collapsed;
                                                    chatScreen.handleConversationcs.SendToInbox(msgdata);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Failure path: the close icon replaces the refresh
                                            // icon and a failed attachment event is logged to
                                            // analytics.
                                            if (SendMessageControl.FileControl.Tag == null)
                                            {
                                                SendMessageControl.imguploadRefreshSend.Visibility = System.Windows.Visibility.Collapsed;
                                                SendMessageControl.imguploadChatClose.Visibility = System.Windows.Visibility.Visible;
                                                GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                                                // An empty errorinfo leaves the existing tooltip
                                                // unchanged.
                                                if (errorinfo != string.Empty)
                                                {
                                                    SendMessageControl.imguploadChatClose.ToolTip = errorinfo;
                                                }
                                            }
                                            else
                                            {
                                                SendMessageControl.fileimgRefreshSend.Visibility = System.Windows.Visibility.Collapsed;
                                                SendMessageControl.fileimgChatClose.Visibility = System.Windows.Visibility.Visible;
                                                GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                                                if (errorinfo != string.Empty)
                                                {
                                                    SendMessageControl.fileimgChatClose.ToolTip = errorinfo;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Exceptions here run on the UI thread, so they are logged
                                        // and never reach UploadAfterError.
                                        Helper.WriteToLogFile("UploadChatFile_Media.cs UploadFile Ex1_" + ex.Message, LoggingLevel.Error, null, true);
                                    }
                                }));
                            // Runs after the UI work is queued, possibly before that work has
                            // executed.
                            chatScreen.MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                        }
                        catch (Exception ex)
                        {
                            // Any exception from the connector, decoder or chat send lands here
                            // and triggers the reset of the screen's upload state.
                            Helper.WriteToLogFile("UploadChatFile_Media.cs - UploadFile - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Info);
                            UploadAfterError(SendMessageControl);
                        }
                    });
                    // UploadFile returns as soon as the thread is started; results arrive later
                    // through the dispatcher.
                    chatScreen.lthrFetchThread.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownloadChat_Files_Media.cs DownloadChatFiles" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// This Function is used to UploadAfterError
        /// </summary>
        private void UploadAfterError(UC_ChatSendMessageControl SendMessageControl)
        {
            // The reset runs on the UI thread since it touches the screen's controls and the queue
            // also used by UploadChatFile.
            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Clearing the queue drops every file still waiting, not just the one that
                    // failed.
                    chatScreen.uploadQueue.Clear();
                    chatScreen.ProgressBarGrid.Visibility = System.Windows.Visibility.Hidden;
                    chatScreen.totalFilesProgressBar.Value = 0;
                    // A maximum of 0 is what UploadChatFile reads as idle, so the next file after
                    // an error starts at once.
                    chatScreen.totalFilesProgressBar.Maximum = 0;
                    chatScreen.UploadTimeBlock.Text = string.Empty;
                    chatScreen.isUploadCancel = false;
                    chatScreen.IsuploadisinProcess = false;

                    // Called only after the flags above are cleared, so pending messages are sent
                    // with no upload marked in progress.
                    chatScreen.SendYetToBeSentMessages();

                    SendMessageControl.SendProgressBar.Visibility = Visibility.Collapsed;
                    SendMessageControl.brderfilepogress.Visibility = Visibility.Collapsed;
                    // Same icon set choice as in UploadFile; the failure is logged to analytics in
                    // both branches.
                    if (SendMessageControl.FileControl.Tag == null)
                    {
                        SendMessageControl.imguploadRefreshSend.Visibility = System.Windows.Visibility.Collapsed;
                        SendMessageControl.imguploadChatClose.Visibility = System.Windows.Visibility.Visible;
                        GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                    }
                    else
                    {
                        SendMessageControl.fileimgRefreshSend.Visibility = System.Windows.Visibility.Collapsed;
                        SendMessageControl.fileimgChatClose.Visibility = System.Windows.Visibility.Visible;
                        GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UploadChatFile_Media.cs UploadAfterError Ex2_" + ex.Message, LoggingLevel.Error, null, true);
                }

            }));
        }
        /// <summary>
        /// This Function is used to UploadChatFile
        /// </summary>
        public void UploadChatFile(FileUploadInfo info, string body)
        {
            // A null conversation on the screen throws here and is only logged, with nothing
            // queued.
            try
            {
                if (chatScreen != null)
                {
                    // With an empty conversation id the file is neither uploaded, queued nor
                    // counted.
                    if (chatScreen.conversation.id == string.Empty)
                    {
                        return;
                    }
                    chatScreen.isUploadCancel = false;
                    // Example: the first file finds maximum 0, starts uploading and raises it to
                    // 100, so count is 1 and the text reads "1 file"; a second file meanwhile
                    // finds 100, is queued and raises it to 200, giving "2 files".
                    if (chatScreen.totalFilesProgressBar.Maximum == 0)
                    {
                        // Stored before UploadFile is called, so the screen holds the info of the
                        // upload that is running.
                        chatScreen.currentqinfo = info;
                        UploadFile(info, body);
                    }
                    else
                    {
                        chatScreen.uploadQueue.Enqueue(info);

                    }

                    // Raised after the start-or-queue decision, so that check sees the total from
                    // before this file.
                    chatScreen.totalFilesProgressBar.Maximum = chatScreen.totalFilesProgressBar.Maximum + 100;
                    double count = chatScreen.totalFilesProgressBar.Maximum / 100;
                    if (count == 1)
                    {
                        // The start time is set only when the count is 1, which is the first file
                        // after the bar was idle.
                        chatScreen.fileDownloadStartTime = System.DateTime.Now;
                        chatScreen.UploadFileCountBlock.Text = count + " file";
                    }
                    else
                    {
                        chatScreen.UploadFileCountBlock.Text = count + " files";
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownloadChat_Files_Media.cs UploadChatFile" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        #endregion

    }
}
