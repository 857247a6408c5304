/*
 * Implements the behaviour of the chat screen: it sets up labels and menus from the current site,
 * keeps the invite list of member chips in colleagueListBox, builds quoted ID lists from it,
 * places date separators in ChatListBox, opens attachments and videos, and tears everything down
 * in Dispose. Many public methods only forward to helper objects such as sub_ChatScreen,
 * menuActions, chatScreenProcessData or sendChatMessageControl, and each one does nothing when its
 * helper is null. The shared state is the conversation, MainFrameControl, the timers, and several
 * message and upload collections. Dispose first unhooks handlers and then queues the UI cleanup on
 * the dispatcher, while it clears the data collections, timers and queues right away.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using DorteVan;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ChatScreen.xaml
    /// </summary>
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Methods

        /// <summary>
        /// Shows the acknowledgement grid only when the site has msg_settings on and the user type
        /// is not "G". It always collapses the second separator and the search button, and selects
        /// _mnuinfo as the top menu item. Any exception is logged and not rethrown, including the
        /// one raised when CurrentSite is null.
        /// </summary>
        void Settings()
        {
            try
            {
                if (MainFrameControl.CurrentSite.msg_settings && MainFrameControl.CurrentSite.userType != "G")
                {
                    gridChatAcknowledgement.Visibility = Visibility.Visible;
                }
                mnuSecondSeparator.Visibility = Visibility.Collapsed;
                gridSearchButton.Visibility = Visibility.Collapsed;
                SetTopMenuItem(_mnuinfo);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("ChatScreen Settings" + e.Message);
            }
        } // End of method.

        /// <summary>
        /// Fills menu headers and tooltips with fixed team wording. The add-member tooltip uses the
        /// site's plural profile label, and falls back to "Colleagues" when there is no current
        /// site or the label is empty.
        /// </summary>
        void InitStrings()
        {
            string profileLabel = string.Empty;
            if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_plural))
            {
                profileLabel = "Colleagues";
            }
            else
            {
                profileLabel = MainFrameControl.CurrentSite.profile_label_plural;
            }
            string profileLabelSingular = string.Empty;
            if (MainFrameControl.CurrentSite != null && !string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_singular))
            {
                profileLabelSingular = MainFrameControl.CurrentSite.profile_label_singular;
            }


            mnuFollow.Header = "Follow";
            // If the plural label is "Members", the tooltip reads "Add Members".
            imgAddMemberToTeamMenu.ToolTip = string.Format("Add {0}", profileLabel);
            imgrenameConvTick.ToolTip = "Save Team Name";
            mnuRenameChat.Header = "Edit Team Name";
            mnuSetGroupPicture.Header = "Set Team Picture";
            mnuDeleteConv.Header = "Delete Team";
            mnuLeaveChat.Header = "Leave Team";
            // The search box starts out showing the same hint text as its tooltip.
            // SetDefaultTextAutoComplete later puts this text back.
            ColleagueSearch.Text = Constants.STR_CHAT_INVITETEXT_STARTTYPING;
            ColleagueSearch.ToolTip = Constants.STR_CHAT_INVITETEXT_STARTTYPING;
            imgaddColleagueTick.ToolTip = "Add Members";
        
        } // End of method.

        /// <summary>
        /// The finalizer does no work, so the handlers, timers and conversation data are released
        /// only when Dispose is called.
        /// </summary>
        ~ChatScreen()
        {
        } // End of destructor.

        /// <summary>
        /// Forwards to sub_ChatScreen and does nothing when that helper is not set.
        /// </summary>
        public void AddTeamControl(TeamOrFollowersList Teamselecteditem, DorteVan.Data.ConversationData pconversation = null)
        {
               if (sub_ChatScreen != null)
                {
                    sub_ChatScreen.AddTeamControl(Teamselecteditem,pconversation);
                }
        }
        public void ChatScreenProcess()
        {
            if (chatScreenProcessData != null)
            {
                chatScreenProcessData.ChatScreenProcess();
            }
        }
        /// <summary>
        /// Scans the invite chips in colleagueListBox and stops at the first one whose
        /// TeamOrFollowersList ID equals pUserID. Items that are not ComposeTeamControl are
        /// skipped. An empty list returns false.
        /// </summary>
        public bool checkMemberObjectPresentInTextBox(string pUserID)
        {
            bool lblnTeamControlPresent = false;

            for (int i = 0; i < colleagueListBox.Items.Count; i++)
            {
                ComposeTeamControl ComposeTeamControlObject = colleagueListBox.Items[i] as ComposeTeamControl;
                if (ComposeTeamControlObject != null)
                {
                    TeamOrFollowersList pTeamOrFollowersListObject = ComposeTeamControlObject.DataContext as TeamOrFollowersList;
                    if (pTeamOrFollowersListObject.ID == pUserID)
                    {
                        lblnTeamControlPresent = true;
                        break;
                    }
                }
            }
            return lblnTeamControlPresent;
        }
        public void CreateControl(string pemailIDs = null)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.CreateControl(pemailIDs);
            }
        }
        /// <summary>
        /// Builds an upload control for one local file path and adds it to the attachment stack,
        /// which is made visible. The close grid is wired to grdclose_MouseLeftButtonUp. The
        /// in-progress background comes from the "PBInProgress" resource, and FindResource throws
        /// if that key is missing.
        /// </summary>
        public void CreteUploadControl(string Filename)
        {
            UC_UploadFileTabControl userControl = null;
            UploadFilesorFolderList details = new UploadFilesorFolderList();
            details.Uploadsrcfilepath = Filename;
            userControl = new UC_UploadFileTabControl(MainFrameControl, details);
            if (userControl != null)
            {
                stkAttach.Visibility = System.Windows.Visibility.Visible;
                userControl.MinWidth = 225;
                userControl.Margin = new Thickness(5);
                userControl.grdclose.MouseLeftButtonUp += new MouseButtonEventHandler(grdclose_MouseLeftButtonUp);
                userControl.grid.Background = (SolidColorBrush)this.FindResource("PBInProgress");
                stkAttach.Children.Add(userControl);
            }
        }
        /// <summary>
        /// Tears down in a fixed order. It first unhooks the timer, worker and window handlers so
        /// nothing calls back into a half-cleared screen, then stops the helper threads, then
        /// queues the UI-item cleanup, and then clears the conversation, collections and timers
        /// synchronously. Any exception is logged, and the remaining steps after the failing one
        /// are skipped.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (MainFrameControl.OtherUserProfileWindow != null)
                {
                    MainFrameControl.OtherUserProfileWindow.Closed -= new EventHandler(profile_Closed);
                }
                if (mobjBackgroundWorker != null)
                {
                    mobjBackgroundWorker.DoWork -= new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
                }
                if (ChatMessageGridHideTimer != null)
                {
                    ChatMessageGridHideTimer.Tick -= new EventHandler(ChatMessageGridHideTimer_Tick);
                }
                if (ChatStatusMessageGridHideTimer != null)
                {
                    ChatStatusMessageGridHideTimer.Tick -= new EventHandler(ChatStatusMessageGridHideTimer_Tick);
                }
                if (showPleaseWaitAnimationTimer != null)
                {
                    showPleaseWaitAnimationTimer.Tick -= new EventHandler(showPleaseWaitAnimationTimer_Tick);
                }
                if (inactiveTypingTimer != null)
                {
                    inactiveTypingTimer.Elapsed -= new ElapsedEventHandler(InActive_Timer_Elapsed);
                }
                if (inactiveDisplayTypingTimer != null)
                {
                    inactiveDisplayTypingTimer.Elapsed -= new ElapsedEventHandler(inactiveDisplayTypingTimer_Elapsed);
                }
              if (BWHyperRealtime != null)
                {
                 BWHyperRealtime.DoWork -= new DoWorkEventHandler(bwHyperRealtime_DoWork);
                }
                // Chat events are unsubscribed before the conversation data is cleared below, so
                // incoming messages are not applied to lists that are being emptied.
                UnSubscribeForChatEvents();

                if (uploadworker != null)
                {
                    uploadworker.ProgressChanged -= new ProgressChangedEventHandler(worker_ProgressChanged);
                }

                // The sub-screen threads are reset before the lists they may fill are cleared
                // further down.
                ResetThread();

                // Item controls belong to the UI thread, so this cleanup is queued with
                // BeginInvoke. It runs later than the synchronous steps below, and its own
                // exceptions are logged separately with a "--1" tag.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // For each message control, detaches exactly the handlers this screen
                        // attached to it. Receive controls carry three more handlers than send
                        // controls: tap and initials as well as the acknowledgement handler.
                        foreach (object ControlObject in ChatListBox.Items)
                        {
                            if (ControlObject is UC_ChatReceiveMessageControl)
                            {
                                UC_ChatReceiveMessageControl objUc_ChatReceiveMessageControl = ControlObject as UC_ChatReceiveMessageControl;
                                objUc_ChatReceiveMessageControl.AcknowledgementReportRequest -= new RoutedEventHandler(pucChatMessageControl_AcknowledgementReportRequest);
                                objUc_ChatReceiveMessageControl.MessageTap -= new RoutedEventHandler(ChatMessageControl_MessageTap);
                                objUc_ChatReceiveMessageControl.MessageInitialsEntered -= new RoutedEventHandler(ChatMessageControlOnMessageInitialsEntered);
                                objUc_ChatReceiveMessageControl.imgshare.MouseLeftButtonUp -= new MouseButtonEventHandler(imgshare_MouseLeftButtonUp);
                                objUc_ChatReceiveMessageControl.imgVideoPlay.MouseLeftButtonUp -= new MouseButtonEventHandler(imgshare_MouseLeftButtonUp);
                                objUc_ChatReceiveMessageControl.FileControl.MouseLeftButtonUp -= new MouseButtonEventHandler(FileControl_MouseLeftButtonUp);
                            }
                            else if (ControlObject is UC_ChatSendMessageControl)
                            {
                                UC_ChatSendMessageControl objUc_ChatSendMessageControl = ControlObject as UC_ChatSendMessageControl;
                                objUc_ChatSendMessageControl.AcknowledgementReportRequest -= new RoutedEventHandler(pucChatMessageControl_AcknowledgementReportRequest);
                                objUc_ChatSendMessageControl.imgshare.MouseLeftButtonUp -= new MouseButtonEventHandler(imgshare_MouseLeftButtonUp);
                                objUc_ChatSendMessageControl.imgVideoPlay.MouseLeftButtonUp -= new MouseButtonEventHandler(imgshare_MouseLeftButtonUp);
                                objUc_ChatSendMessageControl.FileControl.MouseLeftButtonUp -= new MouseButtonEventHandler(FileControl_MouseLeftButtonUp);
                            }
                            // Any list item that implements IDisposable is disposed, whatever its
                            // control type.
                            if (ControlObject is IDisposable)
                            {
                                IDisposable ObjIDisposable = ControlObject as IDisposable;
                                ObjIDisposable.Dispose();
                            }
                        }
                        // Clear out the chat window.
                        if (ChatListBox.Items.Count > 0)
                        {
                            ChatListBox.Items.Clear();
                        }

                        if (btnTeamList != null)
                        {

                            btnTeamList.Dispose();
                            btnTeamList = null;
                        }
                        // Detaches the close handler from each invite chip before the chip list is
                        // cleared.
                        foreach (object ControlObject in colleagueListBox.Items)
                        {
                            if (ControlObject is ComposeTeamControl)
                            {
                                ComposeTeamControl ObjComposeTeamControl = ControlObject as ComposeTeamControl;
                                ObjComposeTeamControl.imgCloseGrid.MouseLeftButtonUp -= new MouseButtonEventHandler(imgClose_MouseLeftButtonUp);
                            }
                        }
                        if (colleagueListBox.Items != null && colleagueListBox.Items.Count > 0)
                        {
                            colleagueListBox.Items.Clear();
                        }
                        if (ColleagueSearch != null)
                        {
                            // Clearing ItemsSource detaches the autocomplete box from teamMembers,
                            // which the synchronous code below disposes and sets to null.
                            ColleagueSearch.ItemsSource = null;
                        }
                    }
                    catch (Exception e)
                    {
                        Helper.WriteToLogFile("ChatScreen---Dispose()--1::" + e, LoggingLevel.Error);
                    }

                   
                }));

                // Clear the conversation.
                if (conversation != null)
                {

                    // The shared conversationList is locked while this conversation is removed
                    // under both its id and its userID keys.
                    lock (ChatManager.conversationList)
                    {
                        ChatManager.conversationList.Remove(conversation.id);
                        ChatManager.conversationList.Remove(conversation.userID);
                    }

                    conversation.messageList.Clear();
                    conversation.messageListDictionary.Clear();

                    if (conversation.members !=null)
                    {
                        conversation.members.Clear();
                    }
                    // The repository copy is fetched by id before the field is set to null,
                    // because the id is needed for the lookup. Both the field's instance and the
                    // repository's instance have their messages, dictionary and members cleared.
                    ConversationData tempConversation = ConversationRepository.GetConversation(conversation.id);
                    conversation = null;

                    if (tempConversation != null)
                    {
                        tempConversation.messageList.Clear();
                        tempConversation.messageListDictionary.Clear();

                        if (tempConversation.members != null)
                        {
                            tempConversation.members.Clear();
                        }
                        ConversationRepository.RemoveConversation(tempConversation);
                    }
                }
                // MainFrameControl is set to null here, so every later step and the queued UI
                // cleanup must not use it.
                MainFrameControl = null;

                if (sentMessages != null)
                {
                    sentMessages.Clear();
                }
                if (yetToBeSentMessages != null)
                {
                    yetToBeSentMessages.Clear();
                }
                currentMessage = null;
                // The System.Timers typing timers are disposed. The dispatcher timers below are
                // only disabled and set to null, since DispatcherTimer has no Dispose.
                if (inactiveTypingTimer != null)
                {
                    inactiveTypingTimer.Dispose();
                }

                if (inactiveDisplayTypingTimer != null)
                {
                    inactiveDisplayTypingTimer.Dispose();
                }

                if (ChatMessageGridHideTimer != null)
                {
                    ChatMessageGridHideTimer.IsEnabled = false;
                    ChatMessageGridHideTimer = null;
                }

                if (ChatStatusMessageGridHideTimer != null)
                {
                    ChatStatusMessageGridHideTimer.IsEnabled = false;
                    ChatStatusMessageGridHideTimer = null;
                }
                stopCreateChatListThread();
                if (showPleaseWaitAnimationTimer != null)
                {
                    showPleaseWaitAnimationTimer.IsEnabled = false;
                }
                if (listFileToUpload != null)
                {
                    listFileToUpload.Clear();
                }
                // Each team member is disposed before the list is emptied and set to null.
                if (teamMembers != null)
                {
                    foreach (TeamOrFollowersList teamMemberObj in teamMembers)
                    {
                        teamMemberObj.Dispose();
                    }
                    teamMembers.Clear();
                    teamMembers = null;
                }

                if (uploadQueue != null)
                {
                    uploadQueue.Clear();
                }
                if (hyperRealtimeQueue != null)
                {
                    hyperRealtimeQueue.Clear();
                }
                if (sentAttachmentMessages != null)
                {
                    sentAttachmentMessages.Clear();
                }
                if (ReceiveMessages != null)
                {
                    ReceiveMessages.Clear();
                }
                ucChatPreviousMessageControl = null;
                ChatImageSource = null;
                currentqinfo = null;
                if (BWHyperRealtime != null)
                {
                    BWHyperRealtime.Dispose();
                }
                // The search thread is aborted only while it is still alive.
                if (lthrThread_search != null && lthrThread_search.IsAlive)
                {
                    lthrThread_search.Abort();
                }
                showPleaseWaitAnimationTimer.Stop();
                // ClearList empties the download queues, and empties again some queues already
                // cleared above. Clearing an already empty collection has no effect.
                ClearList();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("ChatScreen---Dispose()::" + e, LoggingLevel.Error);
            }
        } // End of method.

        /// <summary>
        /// Empties the background and foreground download collections and the upload, realtime and
        /// pending-send queues, skipping any that are null. An exception is logged rather than
        /// thrown, so Dispose still finishes.
        /// </summary>
        private void ClearList()
        {
            try
            {
                if (backdownloadthred != null)
                {
                    backdownloadthred.Clear();
                }
                if (downloadthread != null)
                {
                    downloadthread.Clear();
                }
                if (uploadQueue != null)
                {
                    uploadQueue.Clear();
                }
                if (hyperRealtimeQueue != null)
                {
                    hyperRealtimeQueue.Clear();
                }
                if (yetToBeSentMessages != null)
                {
                    yetToBeSentMessages.Clear();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("ChatScreen---ClearList()::" + e, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Forwards to the download helper. With the defaults there is no video preview and
        /// selectLocation is an empty string. Only the exception message is logged.
        /// </summary>
        public void DownloadChatFiles(object chatmessagecontrol, MessageData Messagedata, Boolean IsVideoPreview = false,string selectLocation = "")
        {
            try
            {
                if (downloadChat_Files_Media != null)
                {
                    downloadChat_Files_Media.DownloadChatFiles(chatmessagecontrol, Messagedata, IsVideoPreview, selectLocation);
                }
            }
            catch (Exception except)
            {
                Helper.WriteToLogFile("DownloadChatFiles ex::" + except.Message);
            }
        }
        public void EnableTeamWrapPanel()
        {
            colleagueListBox.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Handles a click on an attachment grid whose Tag is the MessageData and whose DataContext
        /// is the message control. A content type starting with "video" is played. Any other file
        /// is downloaded directly when CheckBox_Client is false, and requested through
        /// GetAttachmentURL when it is true. A sender that is not a Grid ends up in the catch and
        /// is only logged.
        /// </summary>
        public void FileControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Grid fileControl = sender as Grid;
            try
            {
                if (fileControl.Tag != null && fileControl.DataContext != null)
                {
                    // To play the video file.
                    if ((fileControl.Tag as MessageData).contentType.StartsWith("video"))
                    {

                        PlayVideo((fileControl.Tag as MessageData).download_url);
                    }
                    else
                    {
                        if (!CheckBox_Client())
                        {
                            DownloadChatFiles(fileControl.DataContext, fileControl.Tag as MessageData);
                        }
                        else
                        {
                            GetAttachmentURL((fileControl.Tag as MessageData).attachmentId);
                        }
                    }
                }
            }
            catch (Exception except)
            {
                Helper.WriteToLogFile("FileControl_MouseLeftButtonUp ex::" + except.Message);
            }
        }
        /// <summary>
        /// Shows the notice in the chat message grid and starts ChatMessageGridHideTimer, whose
        /// Tick handler is the one unhooked in Dispose.
        /// </summary>
        public void FileNotExistsMessage()
        {
            gridChatMessage.Visibility = Visibility.Visible;
            txtChatMessage.Text = "File Not Exist !!";
            ChatMessageGridHideTimer.Start();
        }
        /// <summary>
        /// Looks up the TextBox named "Text" inside the autocomplete box's template. Before the
        /// template is applied the lookup returns null, and the method does nothing.
        /// </summary>
        public void FocusAutocompletebox()
        {
            TextBox outputTextBox = ColleagueSearch.Template.FindName("Text", ColleagueSearch) as TextBox;
            if (outputTextBox != null)
            {
                outputTextBox.Focus();
            }
        }
        public void GetAddMemberSetting()
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.GetAddMemberSetting();
            }
        }
        /// <summary>
        /// Returns null when there is no sub-screen, so callers must check the result before using
        /// it.
        /// </summary>
        public List<DataRow> GetDataRowfromMasterorColleaguesList()
        {
            List<DataRow> returnRows;
            if (sub_ChatScreen != null)
            {
                returnRows = sub_ChatScreen.GetDataRowfromMasterorColleaguesList();
                return returnRows;
            }
            return null;
        }
        
        /// <summary>
        /// Formats as abbreviated month, two-digit day, and hour without a leading zero, then
        /// minutes and the AM/PM marker. The month name and marker follow the current culture.
        /// </summary>
        public string GetDateFormat(DateTime pdtFileDate,bool shortFormat=false)
        {
            string formatDate = string.Empty;
            formatDate = pdtFileDate.ToString("MMM dd h:mm tt");
            return formatDate;

        }
        public TeamOrFollowersList getTeamControlFromTeamMemberList(DorteVan.Data.ConversationData pconversation)
        {
            TeamOrFollowersList ComposeTeamControlObject = null;
            if (sub_ChatScreen != null)
            {
                ComposeTeamControlObject = sub_ChatScreen.getTeamControlFromTeamMemberList(pconversation);
                return ComposeTeamControlObject;
            }
            return ComposeTeamControlObject;
        }
        /// <summary>
        /// Splits the invite chips into two quoted, comma-separated ID lists and counts them all. A
        /// chip whose ID equals its Name goes to pstrMailIDs, and any other chip goes to
        /// pstrUserIDs. Example: user chips u1 and u2 give "u1" after the first step, then "u1","u2
        /// after the second, and the closing quote makes it "u1","u2". The return value is always
        /// an empty string.
        /// </summary>
        public string GetUserIDs(out string pstrUserIDs, out string pstrMailIDs, out int pMemberCount, out string pConversationID, out string pconversatinScreenName)
        {
            string plstrMessage = string.Empty;
            pstrUserIDs = string.Empty;
            pstrMailIDs = string.Empty;
            pMemberCount = 0;
            pConversationID = string.Empty;
            pconversatinScreenName = string.Empty;

            for (int i = 0; i < colleagueListBox.Items.Count; i++)
            {
                ComposeTeamControl ComposeTeamControlObject = colleagueListBox.Items[i] as ComposeTeamControl;
                if (ComposeTeamControlObject != null)
                {
                    TeamOrFollowersList pTeamOrFollowersListObject = ComposeTeamControlObject.DataContext as TeamOrFollowersList;

                    // This ID-equals-Name test is the only thing that decides which of the two
                    // lists a chip goes to.
                    if (pTeamOrFollowersListObject.ID == pTeamOrFollowersListObject.Name)
                    {
                        pMemberCount += 1;
                        if (pstrMailIDs == string.Empty)
                        {
                            pstrMailIDs = string.Concat('"' + pTeamOrFollowersListObject.ID);
                        }
                        else
                        {
                            pstrMailIDs = pstrMailIDs + '"' + ',' + '"' + pTeamOrFollowersListObject.ID;
                        }
                    }
                    else
                    {
                        pMemberCount += 1;

                        if (pstrUserIDs == string.Empty)
                        {
                            pstrUserIDs = string.Concat('"' + pTeamOrFollowersListObject.ID);
                        }
                        else
                        {
                            pstrUserIDs = pstrUserIDs + '"' + ',' + '"' + pTeamOrFollowersListObject.ID;
                        }
                    }
                    // The conversation ID and screen name are kept only while exactly one chip has
                    // been counted. A second chip of either kind blanks them, so they are filled
                    // only for a one-member invite.
                    if (pMemberCount == 1)
                    {
                        pConversationID = pTeamOrFollowersListObject.Conversation_ID;
                        pconversatinScreenName = pTeamOrFollowersListObject.Name;
                    }
                    else
                    {
                        pConversationID = string.Empty;
                        pconversatinScreenName = string.Empty;
                    }
                }
            }
            // Each list is left without its closing quote while it is built, and the quote is
            // added once here. An empty list stays empty.
            if (pstrMailIDs != string.Empty)
            {
                pstrMailIDs = string.Concat(pstrMailIDs + '"');
            }
            if (pstrUserIDs != string.Empty)
            {
                pstrUserIDs = string.Concat(pstrUserIDs + '"');
            }
            
            return plstrMessage;
        }
        /// <summary>
        /// Forwards the message body and attachment ID to the invitation handler when it exists.
        /// </summary>
        public void handleOutlookChatInvitation(string pstrMessagebody, string pstrAttachmentID)
        {
            if (OutlookChatInvitation != null)
            {
                OutlookChatInvitation.handleOutlookInvitation(pstrMessagebody, pstrAttachmentID);
            }
        }
        /// <summary>
        /// Forwards the close click to sub_ChatScreen.
        /// </summary>
        public void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.imgClose_MouseLeftButtonDown(sender, e);
            }
        }
        /// <summary>
        /// Works like FileControl_MouseLeftButtonUp but for image senders. Videos are played and
        /// other files are downloaded only when CheckBox_Client is false. When it is true, nothing
        /// happens.
        /// </summary>
        public void imgshare_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image fileControl = sender as Image;
            try
            {
                if (fileControl.Tag != null && fileControl.DataContext != null)
                {
                    if ((fileControl.Tag as MessageData).contentType.StartsWith("video"))
                    {
                        PlayVideo((fileControl.Tag as MessageData).download_url);
                    }
                    else
                    {
                        if (!CheckBox_Client())
                        {
                            DownloadChatFiles(fileControl.DataContext, fileControl.Tag as MessageData);
                        }
                    }
                }
            }
            catch (Exception except)
            {
                Helper.WriteToLogFile("imgshare_MouseLeftButtonUp ex::" + except.Message);
            }
        }
        /// <summary>
        /// Reads the account document each time it is called. It returns true whenever
        /// storage_location is "BOX" in any letter case and user_logged_into_box is "TRUE" or
        /// "FALSE". Any other combination, a missing document, or an exception such as a null field
        /// gives false.
        /// </summary>
        public Boolean CheckBox_Client()
        {
            try
            {
                // Check to determine if the user has opted for the client.
                AccountConfiguration accObject = new AccountConfiguration(false);
                if (accObject != null)
                {
                    AccountDocument accDocument = accObject.GetDocumentDetails();
                    if (accDocument != null)
                    {
                        if (accDocument.storage_location.ToUpper() == "BOX" && accDocument.user_logged_into_box.ToUpper() == "FALSE")
                        {
                            return true;
                        }
                        else if (accDocument.storage_location.ToUpper() == "BOX" && accDocument.user_logged_into_box.ToUpper() == "TRUE")
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("SendChatMessageControl CheckBox_Client" + e.Message);
            }
            return false;
        } // End of method.
        /// <summary>
        /// Returns true when the caller should insert a separator for Date. If no separator with
        /// that text exists, the result is true. If one exists and IsSendorReceive is true, it is
        /// kept and the result is false. If one exists and IsSendorReceive is false, it is removed
        /// and the result is true, so SetDateSeprator reinserts it at the new position. Only the
        /// first match is handled.
        /// </summary>
        public Boolean IsDateSepratorPresent(string Date, bool IsSendorReceive)
        {
            for (int i = 0; i < ChatListBox.Items.Count; i++)
            {
                if (ChatListBox.Items[i] is UC_ChatDateSepratorControl)
                {
                    UC_ChatDateSepratorControl control = ChatListBox.Items[i] as UC_ChatDateSepratorControl;
                    if (control.DatesepratorTextblk.Text == Date)
                    {
                        if (IsSendorReceive)
                            return false;
                        else
                        {
                            ChatListBox.Items.Remove(control);
                            return true;
                        }
                    }

                }
            }
            return true;
        }
        public Boolean IsEmailaddressValid(string EmailId)
        {
            string email = EmailId;
            Regex RegexObj = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,4})+)$");


            Match MatchResults = RegexObj.Match(email);
            if (MatchResults.Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Raises PropertyChanged for the given property name. The null check covers the case with
        /// no subscribers.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
             if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// When the share-image cache maps the URL to a file that exists, that local path is opened
        /// in wmplayer.exe. Otherwise the remote URL is opened with "?" and Constants.COOKIE
        /// appended. Start failures are logged and not rethrown.
        /// </summary>
        public void PlayVideo(string download_url)
        {
            try
            {
                if(FileUtilities.FenrodorShareChatImages_Cache != null && download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(download_url) && FileUtilities.FenrodorShareChatImages_Cache[download_url] != null && File.Exists(FileUtilities.FenrodorShareChatImages_Cache[download_url]))
                {
                    ProcessStartInfo startVideo = new ProcessStartInfo("wmplayer.exe", '"'+FileUtilities.FenrodorShareChatImages_Cache[download_url] + '"');
                     Process.Start(startVideo);
                
                }
                else
                {
                    download_url = download_url + "?" + Constants.COOKIE;
                    // Any double quote inside the URL becomes %22, so the surrounding quotes keep
                    // the whole URL as one command-line argument.
                    ProcessStartInfo startVideo = new ProcessStartInfo("wmplayer.exe", '"'+download_url.Replace("\"", "%22") + '"');
                    Process.Start(startVideo);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PlayVideo ex::" + ex.Message);
            }
        }
        /// <summary>
        /// The delete counter is reset only when the fetch helper exists and has refreshed.
        /// </summary>
        public void RefreshChatMessages()
        {
            if (chatScreen_FetchChatMessages != null)
            {
                chatScreen_FetchChatMessages.RefreshChatMessages();
                DeleteMessgaeCount = 0;
            }
        }
        /// <summary>
        /// Recolours the progress border, the wait text and the send button from colour strings in
        /// the resource bundle.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            brdProgressBar.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            txtPleaseWaitMessage.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            btnSendMessage.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultOfficeChatSendControl")));
        }
        /// <summary>
        /// If no control is passed, it is looked up in sentMessages by the message ID. The entry is
        /// removed only when that control reports isVideoConverted. Otherwise sentMessages is left
        /// unchanged.
        /// </summary>
        public void removeControlFromSentMessage(UC_ChatSendMessageControl pControl, string messagedID)
        {
            if (pControl == null && sentMessages.ContainsKey(messagedID))
            {
                pControl = sentMessages[messagedID];
            }
            if (pControl != null && pControl.isVideoConverted)
            {
                if (sentMessages.ContainsKey(messagedID))
                {
                    sentMessages.Remove(messagedID);
                }
            }
        }
        /// <summary>
        /// Queues the removal on the dispatcher at Background priority, so the server call and the
        /// UI updates run on the UI thread after higher-priority work. The user ID is passed as the
        /// last argument of AddRemoveMembersToConversation, with empty strings before it.
        /// </summary>
        public void RemoveMembersFromConversation(string strUserID)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {

                FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string jsonString = jsonConnector.AddRemoveMembersToConversation(conversation.id, string.Empty, string.Empty, strUserID);
                
                // An "error" table in the reply is checked first. When MainFrameControl reports a
                // suspended domain or a deactivated user, the app logs out, shows the server's
                // message, and skips the member refresh below.
                if (jsonString != string.Empty && jsonConnector.GetDataSetFromJSON(jsonString).Tables["error"] != null)
                {
                    DataSet tempDataSet = jsonConnector.GetDataSetFromJSON(jsonString);
                    Boolean userDeactivated = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                    if (userDeactivated)
                    {
                        // Error of invalid token in this case.
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            // Logout is started through the delegate's BeginInvoke, so the error
                            // dialog opens without waiting for it to finish.
                            ChatScreen.UpdateNotificationUIDelegate UpdateNotificationUI = new ChatScreen.UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                            UpdateNotificationUI.BeginInvoke(null,null);
                            string headerMessage  =   MainFrameControl.getErrorMessageString(tempDataSet);
                            ConnectorHelper.ShowMessage(headerMessage,"FenroDor for Windows","OK","Error",MainFrameControl.mainApplicationWindowObject);
                           
                        }));
                        return;
                    }
                }
                // The reply is parsed again here, and the member UI is refreshed only when it
                // contains a "conversation" table.
                if (jsonString != string.Empty)
                {
                    DataSet conversationDataSet = jsonConnector.GetDataSetFromJSON(jsonString);
                    if (conversationDataSet.Tables["conversation"] != null)
                    {
                        // Closing the add member gid if that is already open.
                        addColleaguecloseGrid_MouseLeftButtonDown(null, null);

                        // Updating the members list only if the conversation is not muted,
                        //  otherwise the user can show members window that will allow user to see the latest members list.
                        if (!conversation.mute)
                        {
                            btnTeamList.lbMemberList.Items.Clear();
                        }

                        // FetchMembersData runs whether or not the conversation is muted. Only the
                        // clearing of the visible list depends on mute.
                        FetchMembersData();

                        newHeadercloseGrid_MouseLeftButtonDown(null, null);
                        SetTeamMemberCombo(null);
                        // Reports the removal to analytics with a count of "1" once the UI has
                        // been updated.
                        GoogleAnalyticsLogger.LogEvent("Invitations", "Remove from Team", "1");
                    }
                }
            }), DispatcherPriority.Background);
        } // End of method.
        /// <summary>
        /// Returns false when there is no sub-screen. Otherwise it returns whatever the sub-screen
        /// reports.
        /// </summary>
        public bool removePreviousMessages(ChatScreen pchatScreenObj)
        {
            bool lblnMessagesRemoved = false;
            if (sub_ChatScreen != null)
            {
                lblnMessagesRemoved = sub_ChatScreen.removePreviousMessages(pchatScreenObj);
            }
            return lblnMessagesRemoved;
        }
        /// <summary>
        /// Moves a member from the invite chips back into teamMembers, so the member can be found
        /// again in the search box. A null chip is ignored.
        /// </summary>
        public void RemoveTeamControl(ComposeTeamControl Teamcontrol)
        {
            if (Teamcontrol != null)
            {
                colleagueListBox.Items.Remove(Teamcontrol);
                // Needed to refresh the items in the search box.
                teamMembers.Add(Teamcontrol.DataContext as TeamOrFollowersList);
                // Assigning the same list object again would not count as a change, so ItemsSource
                // is first cleared and then set back to teamMembers.
                ColleagueSearch.ItemsSource = null;
                ColleagueSearch.ItemsSource = teamMembers;
                ColleagueSearch.SelectedItem = null;

                ShowTeamChatTooltipPopup(null);
            }
        }
        /// <summary>
        /// Keeps only the last 10 messages. For example, 25 messages means RemoveRange(0, 15),
        /// which leaves 10. The lookup dictionary is then cleared completely, not trimmed. With 10
        /// or fewer messages nothing changes.
        /// </summary>
        public void ResetmessageListCount()
        {
            try
            {
                if (conversation.messageList.Count > 10)
                {
                    conversation.messageList.RemoveRange(0, conversation.messageList.Count - 10);
                    conversation.messageListDictionary.Clear();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("ResetmessageListCount Ex: ---" + e.Message);
            }
        }
        /// <summary>
        /// A failure here is logged at Verbose level with its stack trace and is not rethrown, so
        /// Dispose goes on.
        /// </summary>
        public void ResetThread()
        {
            try
            {
                if (sub_ChatScreen != null)
                {
                    sub_ChatScreen.ResetThread();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("ChatScreen.cs - ResetThread - " + e.Message + " :: " + e.StackTrace, LoggingLevel.Verbose, null, false);
            }


        }
        /// <summary>
        /// Forwards to the send control, which sends the file message.
        /// </summary>
        public void sendFileChatMessage()
        {
            if (sendChatMessageControl != null)
            {
                sendChatMessageControl.SendFileChatMessage();
            }
        }
        /// <summary>
        /// Each of the menu methods that follow only forwards to menuActions when it exists.
        /// </summary>
        public void SetAfterMuteMenuItem()
        {
            if (menuActions != null)
            {
                menuActions.SetAfterMuteMenuItem();
            }
        }
        public void SetAfterUnMuteMenuItem()
        {
            if (menuActions != null)
            {
                menuActions.SetAfterUnMuteMenuItem();
            }
        }
        /// <summary>
        /// Switches a received message to its placeholder look: the profile image is hidden and a
        /// coloured box with a name taken from the displayed user name is shown.
        /// </summary>
        public void setChatReceiveControlPlaceHolder(UC_ChatReceiveMessageControl pucChatMessageControl, string from)
        {

            pucChatMessageControl.gridProfileImage.Visibility = System.Windows.Visibility.Collapsed;
            pucChatMessageControl.gridProfilePlaceHolder.Visibility = System.Windows.Visibility.Visible;
            long lngfromSum = Helper.getSumOfDigits(from);

            // The colour key is "profilePlaceHolderGridColor" followed by the value
            // Helper.getSumOfDigits returns for the sender. For example, a result of 7 selects
            // "profilePlaceHolderGridColor7". A key that does not exist makes FindResource throw.
            pucChatMessageControl.BorderPlaceHolder.Background = (SolidColorBrush)this.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(lngfromSum));
            string chatUserName = Helper.GetUserNameForPlaceHolder(pucChatMessageControl.txtchatUseName.Text, "chat");
            pucChatMessageControl.profilePlaceHolderName.Text = chatUserName;
        }
        public void setChatReceiveControlProfileImage(UC_ChatReceiveMessageControl pucChatMessageControl)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetChatReceiveControlProfileImage(pucChatMessageControl);
            }

        }
        public void setDataToConversation(string chatUserID)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetDataToConversation(chatUserID);
            }
        }
        /// <summary>
        /// Ignores a null or empty date. Otherwise it inserts a separator at Position when
        /// IsDateSepratorPresent says so. That check may already have removed an older separator
        /// with the same text.
        /// </summary>
        public void SetDateSeprator(int Position, string Date, bool IsSendorReceive, string strActualDate)
        {
            if (Date != null && Date != string.Empty && Date != "")
            {
                if (IsDateSepratorPresent(Date, IsSendorReceive))
                {
                    UC_ChatDateSepratorControl objControl = new UC_ChatDateSepratorControl();
                    objControl.DateSapratorGrid.Visibility = System.Windows.Visibility.Visible;
                    objControl.DatesepratorTextblk.Text = Date;
                    objControl.tblkActualDate.Text = strActualDate;
                    
                    ChatListBox.Items.Insert(Position, objControl);
                }
            }
        }
        /// <summary>
        /// Puts back the grey hint text when the dropdown is closed or an item is selected, and
        /// exactly one item is in colleagueListBox.
        /// </summary>
        public void SetDefaultTextAutoComplete()
        {
            if (!ColleagueSearch.IsDropDownOpen || ColleagueSearch.SelectedItem != null)
            {
                if (colleagueListBox.Items.Count == 1)
                {
                    ColleagueSearch.Text = Constants.STR_CHAT_INVITETEXT_STARTTYPING;
                    ColleagueSearch.Foreground = System.Windows.Media.Brushes.Gray;
                }
            }
        }
        /// <summary>
        /// By default this asks menuActions to start the download thread as well.
        /// </summary>
        public void SetMemberMenuItem(bool startDownloadThread = true)
        {
            if (menuActions != null)
            {
                menuActions.SetMemberMenuItem(startDownloadThread);
            }
        }
        public void setMenuBaseOnRemoveIDs(string addedOrRemoveIDs)
        {
            if (menuActions != null)
            {
                menuActions.setMenuBaseOnRemoveIDs(addedOrRemoveIDs);
            }
        } 
        public void setMoreMenuVisibility(bool flag)
        {
            if (menuActions != null)
            {
                menuActions.setMoreMenuVisibility(flag);
            }
        }
        /// <summary>
        /// Forwards the tab header and conversation to sub_ChatScreen, which sets up the
        /// placeholder grid.
        /// </summary>
        public void setPlaceHolderGrid(TabScreenHeader Tabheader, ConversationData conversation)
        {
            if (sub_ChatScreen != null)
            {
                sub_ChatScreen.SetPlaceHolderGrid(Tabheader, conversation);
               
            }
        }
        #endregion
    } // End of class.
} // End of namespace.
