namespace DorteVan
{
    using SeldaTra;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Documents;
    using System.Windows.Threading;
    using DorteVan.Data;
    using DorteVan.ViewModel;
    using System.Linq.Expressions;
    using System.Collections.Specialized;
    using System.Windows.Resources;
    using Hardcodet.Wpf.TaskbarNotification;
    using System.Windows.Input.StylusPlugIns;
    using System.Data;
    using Newtonsoft.Json;

    /// <summary>
    /// Interaction logic for ChatScreen.xaml
    /// </summary>
    public partial class ChatScreen : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Signature used to run handleStartHuddleConversation through delegate BeginInvoke.
        /// </summary>
        private delegate void DoWorkTwoArgDelegate(string convId);

        /// <summary>
        /// Called when set presence image.
        /// </summary>
        /// <param name="pstatusText">
        /// The pstatus text.
        /// </param>
        /// <param name="puserName">
        /// The puser name.
        /// </param>
        /// <param name="showPresencePopup">
        /// if set to <c>true</c> [show presence popup].
        /// </param>
        /// <param name="strActiveAt">
        /// The string active at.
        /// </param>
        /// <param name="strPresenceString">
        /// The string presence string.
        /// </param>
        public void setPresenceImage(string pstatusText, string puserName, bool showPresencePopup, string strActiveAt, string strPresenceString)
        {
            // Does nothing until setPresenceData exists.
            if (this.setPresenceData != null)
            {
                this.setPresenceData.SetPresenceImage(pstatusText, puserName, showPresencePopup, strActiveAt, strPresenceString);
            }
        }

        /// <summary>
        /// Sets the profile image for typing indicator.
        /// </summary>
        /// <param name="strPreview_URL">The string previe w_ URL.</param>
        public void setProfileImageForTypingIndicator(string strPreview_URL = null)
        {
            try
            {
                if (this.sub_ChatScreen != null)
                {
                    this.sub_ChatScreen.SetProfileImageForTypingIndicator(strPreview_URL);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.setProfileImageForTypingIndicator():- " + ex.Message, LoggingLevel.Blocker);
            }
        }

        /// <summary>
        /// Sets the profile images after refresh.
        /// </summary>
        public void setProfileImagesAfterRefresh()
        {
            for (int i = 0; i < ChatListBox.Items.Count; i++)
            {
                // Each item has its own try, so one failing control does not stop images being set
                // on the rest. "EIM" messages are skipped.
                try
                {
                    UC_ChatReceiveMessageControl msgRecControl = ChatListBox.Items[i] as UC_ChatReceiveMessageControl;
                    if (msgRecControl != null)
                    {
                        if (msgRecControl.Receivemessage.subType != "EIM")
                        {
                            this.setChatReceiveControlProfileImage(msgRecControl);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ChatScreen.setProfileImagesAfterRefresh():- " + ex.Message, LoggingLevel.Blocker);
                }
            }
        }

        /// <summary>
        /// Sets the team member background.
        /// </summary>
        /// <param name="flag">if set to <c>true</c> [flag].</param>
        public void setTeamMemberBackground(bool flag)
        {
            this.btnTeamList.MemberListPopup.IsOpen = flag;

            // Closing the list puts back the resource style. Opening it sets a light gray
            // background on top.
            if (!flag)
            {
                this.btnTeamList.LayoutRoot.Style = (Style)this.FindResource("GridWithBackground");
            }
            else
            {
                this.btnTeamList.LayoutRoot.Background = Brushes.LightGray;
            }

        }

        /// <summary>
        /// Sets the tool tip of the tab item.
        /// </summary>
        /// <param name="message">
        /// The message.
        /// </param>
        public void SetToolTipForTabItem(DorteVan.Data.MessageData message)
        {
            try
            {
                if (message == null)
                {
                    // This is thrown inside the try, so a null message is only logged and the
                    // caller never sees it.
                    throw new ArgumentNullException("message");
                }
                Action u = delegate
                {
                    if (MainFrameControl == null)
                    {
                        return;
                    }
                    TabItem tb = this.Parent as TabItem;
                    if (tb != null && conversation != null)
                    {
                        TabScreenHeader p = tb.Header as TabScreenHeader;
                        if (p != null)
                        {
                            p.ToolTip = message.convName;
                            // Group and huddle conversations take their display name from the
                            // message, so the header placeholder uses the new name.
                            if (conversation.type == "groupchat" || conversation.type == "huddle")
                            {
                                conversation.userName = message.convName;
                            }
                            if (conversation.has_default_photo)
                            {
                                p.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(conversation.userName, conversation.type);
                            }
                        }
                    }
                    // The colleague list update runs on a separate thread. It is STA because WPF
                    // objects created on a thread need an STA apartment.
                    Thread m_Thread = new Thread(delegate()
                    {
                        if (MainFrameControl != null)
                        {
                            this.MainFrameControl.chatColleaguesListControl.setGroupName(message.to, message.convName);
                        }
                    });
                    m_Thread.SetApartmentState(System.Threading.ApartmentState.STA);
                    m_Thread.Start();
                };
                // Header and tooltip are tab controls, so all of this runs on the UI thread.
                this.Dispatcher.BeginInvoke(u);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, LoggingLevel.Blocker);
            }
        }

        /// <summary>
        /// Shows the please wait animation timer_ tick.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public void showPleaseWaitAnimationTimer_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(
               new Action(() =>
               {
                   Helper.WriteToLogFile("Inside showPleaseWaitAnimationTimer_Tick ----ChatScreen", LoggingLevel.Debug);
                   string messageQueing = "Loading.";
                   // The enterprise check ignores case. It never applies while tempFlagIsNewChat
                   // is set, so a brand-new chat always shows "Loading.".
                   if (this.MainFrameControl.CurrentSite != null && this.MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()) && !tempFlagIsNewChat)
                   {
                       messageQueing = "Decrypting messages.";
                   }

                   // The dot count is whatever text is left after removing the prefix. With
                   // "Loading...", removing "Loading." leaves 2 dots, so the next tick writes
                   // "Loading." plus 3 dots. If the prefix has switched between "Loading." and
                   // "Decrypting messages.", the old text does not match, so its whole length
                   // counts as dots. Both prefixes are at least 8 characters long, so the count
                   // restarts at 0.
                   int dotCount = txtPleaseWaitMessage.Text.ToString().Replace(messageQueing, string.Empty).Length;
                   // Extra dots cycle 1, 2, … 6 and then back to 0 on the following tick, so the
                   // text never grows past the prefix plus six dots.
                   if (dotCount < 6)
                   {
                       dotCount++;
                   }
                   else
                   {
                       dotCount = 0;
                   }

                   txtPleaseWaitMessage.Text = (messageQueing.PadRight(messageQueing.Length + dotCount, '.'));
               }));

        }

        /// <summary>
        /// Stops the create chat list thread.
        /// </summary>
        public void stopCreateChatListThread()
        {
            if (lthrThread != null && lthrThread.IsAlive)
            {
                // Abort raises ThreadAbortException inside the chat list thread wherever that
                // thread is running.
                lthrThread.Abort();
            }
        }

        /// <summary>
        /// Stops the please wait timer.
        /// </summary>
        /// <param name="conversationID">The conversation ID.</param>
        public void stopPleaseWaitTimer(ConversationData conversationID)
        {
            for (int i = 0; i < this.MainFrameControl.tabchatscreen.ChatTabControl.Items.Count; i++)
            {
                TabItem tb = this.MainFrameControl.tabchatscreen.ChatTabControl.Items[i] as TabItem;
                if (tb.DataContext != null)
                {
                    // If Group , chat context iS Conv id other wise, userid
                    if (tb.DataContext.ToString() == conversationID.id || tb.DataContext.ToString() == conversationID.userID)
                    {
                        ChatScreen currentChatScreen = tb.Content as ChatScreen;
                        currentChatScreen.showPleaseWaitAnimationTimer.Stop();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the huddle UI.
        /// </summary>
        /// <param name="phuddleSuccess">if set to <c>true</c> [phuddle success].</param>
        /// <param name="pstrHuddleJoiningURL">The string huddle joining URL.</param>
        public void UpdateHuddleUI(bool phuddleSuccess, string pstrHuddleJoiningURL)
        {
            ProgressBarHuddle.Visibility = Visibility.Hidden;
            // On success the argument is the join URL. The flag is appended to it as a query
            // string before the browser opens it.
            if (phuddleSuccess)
            {
                Helper.LaunchURLInDefaultBrowser(pstrHuddleJoiningURL + "?send_join_url=Y");
                return;
            }
            else
            {
                // On failure the same argument holds the server's error text. An empty one falls
                // back to the generic message.
                if (pstrHuddleJoiningURL != string.Empty)
                {
                    ConnectorHelper.ShowMessage(pstrHuddleJoiningURL, "FenroDor for Windows", "OK", "Error", MainFrameControl.tabchatscreen);
                }
                else
                {
                    ConnectorHelper.ShowMessage(SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE, "FenroDor for Windows", "OK", "Error", MainFrameControl.tabchatscreen);
                }
            }
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        /// <param name="result">The result.</param>
        public void UpdateUI(string result)
        {
            try
            {
                // Only "OK" (in any letter case) marks the conversation as muted. Any other result
                // shows the unmuted state.
                if (result != string.Empty && result.ToUpper() == "OK")
                {
                    this.gridMuteConvo.Visibility = Visibility.Visible;

                    mnuMuteConvo.Header = "Unmute Conversation";
                    setMuteMenuIcon("pack://application:,,,/Resources/UserControl/unmute.png");
                    SetAfterMuteMenuItem();
                }
                else
                {
                    this.gridMuteConvo.Visibility = Visibility.Hidden;

                    mnuMuteConvo.Header = "Mute Conversation";
                    setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute.png");
                }

                // Close all the panels
                ProgressBarUpload.Visibility = Visibility.Hidden;
                setTeamMemberBackground(false);

                this.gridUserEditInfo.Visibility = Visibility.Hidden;
                this.gridUserInfo.Visibility = Visibility.Visible;

                this.gridMemberMenu.IsEnabled = true;
                this.mnuViewMembers.IsEnabled = true;

                this.gridMoreMenu.Visibility = Visibility.Visible;
                this.closeGrid.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("ChatScreen UpdateUI Mute/UnMute Ex_: " + ex.ToString(), LoggingLevel.Blocker);
            }
        }

        /// <summary>
        /// Views the chat history_ button_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public void ViewChatHistory_Button_Click(object sender, RoutedEventArgs e)
        {
            // isViewHistoryClick blocks a second fetch thread while one is pending. The analytics
            // event is logged only when a fetch thread is started.
            if (isViewHistoryClick == false)
            {
                isViewHistoryClick = true;
                this.lthrFetchThread = new Thread(() =>
                {
                    // A conversation with an empty id has no server history yet, so nothing is
                    // fetched.
                    if (conversation.id != string.Empty)
                    {
                        // The oldest loaded message (index 0) is the anchor for fetching older
                        // history. With no messages loaded, an empty id is passed and the view
                        // does not scroll.
                        if (conversation.messageList.Count > 0)
                        {
                            FetchChatMessages(conversation.messageList[0].msgID, sender as Grid, false, this.scrollToBottom);
                            // scrollToBottom is passed once and then cleared, so only the first
                            // history fetch scrolls to the bottom.
                            scrollToBottom = false;
                        }
                        else
                        {
                            FetchChatMessages(string.Empty, sender as Grid, false, false);
                        }
                    }
                });
                lthrFetchThread.Start();
                GoogleAnalyticsLogger.LogEvent("Message", "History Fetched", null, null, false);
            }
        }

        /// <summary>
        /// Windows the closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public void Window_Closing(object sender, CancelEventArgs e)
        {
            // Pending text means the other side may still show this user as typing, so an inactive
            // notice is sent before closing.
            if (!string.IsNullOrEmpty(ChatTextBox.Text.Trim()))
            {
                SendInactiveMessage();
            }
            // Setting this flag before the threads are stopped lets any running upload see the
            // cancel request.
            this.isUploadCancel = true;
            Unreadchatcount = 0;
            this.ResetmessageListCount();
            // Remove conversationInformation from List
            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire Window_Closing conversationList", LoggingLevel.Debug);
            lock (ChatManager.conversationList)
            {
                try
                {
                    Helper.WriteToLogFileForLock("Lock  Window_Closing conversationList", LoggingLevel.Debug);

                    // Conversations are keyed by conversation id or by user id, so both keys are
                    // removed. Removing a missing key does nothing.
                    ChatManager.conversationList.Remove(conversation.id);
                    ChatManager.conversationList.Remove(conversation.userID);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("Window_Closing ex=Lock" + ex.Message, LoggingLevel.Blocker);
                }
                finally
                {
                    Helper.WriteToLogFileForLock("Released Lock Window_Closing conversationList", LoggingLevel.Debug);
                }
            }
            // Kill All Threads.
            ResetThread();
            // Unsubscribe from session Index changed event
            UnSubscribeForChatEvents();
        }

        #region Private Methods

        private void _mnuCopyChat_Click(object sender, RoutedEventArgs e)
        {
            this.imgCopyChat_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// Handles the 1 Click event of the _mnuCreateGroupConversation control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _mnuCreateGroupConversation_Click(object sender, RoutedEventArgs e)
        {
            this.gridAddMemberMenu_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// _mnus the huddle_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void _mnuHuddle_Click(object sender, RoutedEventArgs e)
        {
            // The progress bar is shown before the request starts. UpdateHuddleUI hides it on both
            // success and failure.
            ProgressBarHuddle.Visibility = Visibility.Visible;
            DoWorkTwoArgDelegate del = new DoWorkTwoArgDelegate(this.handleStartHuddleConversation);
            // The delegate's BeginInvoke runs handleStartHuddleConversation on a thread-pool
            // thread, keeping the request off the UI thread.
            del.BeginInvoke(conversation.id, null, null);
        }

        /// <summary>
        /// Handles the Click event of the _mnuinfo control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void _mnuinfo_Click(object sender, RoutedEventArgs e)
        {
            if (menuActions != null)
            { menuActions.Mnuinfo_Click(); }
        }

        /// <summary>
        /// Handles the Click event of the _mnuRefreshChat control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void _mnuRefreshChat_Click(object sender, RoutedEventArgs e)
        {
            if (this.ucChatPreviousMessageControl!=null)
                this.ucChatPreviousMessageControl.Visibility = Visibility.Collapsed;
            gridPleaseWait.Visibility = Visibility.Visible;
            this.tempFlagIsNewChat = false;
            this.showPleaseWaitAnimationTimer.Start();
            RefreshChatMessages();
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the addColleaguecloseGrid control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void addColleaguecloseGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.gridNewHeader.Visibility = Visibility.Hidden;
            this.addColleaguecloseGrid.Visibility = Visibility.Hidden;
            this.addColleagueTickGrid.Visibility = Visibility.Hidden;
            this.gridHeader.Visibility = Visibility.Visible;
            this.newHeadercloseGrid_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the addColleagueTickGrid control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void addColleagueTickGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string strUSERIDs = string.Empty;
            string strMailIDs = string.Empty;

            int membercount = -1;
            string HuddleAccept = string.Empty;
            string huddleCommand = string.Empty;

            this.GetUserIDs(out strUSERIDs, out strMailIDs, out membercount, out HuddleAccept, out huddleCommand);
            // GetUserIDs fills user ids and mail ids. When both are empty, no request is made.
            if (strUSERIDs != string.Empty || strMailIDs != string.Empty)
            {
                // This runs on the UI thread at Background priority, so waiting input and
                // rendering are handled first. The network request itself still holds the UI
                // thread while it runs.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

                    string xmlResult = connector.AddRemoveMembersToConversation(conversation.id, strUSERIDs, strMailIDs, string.Empty);

                    // An "error" table is first checked for a suspended domain or a deactivated
                    // user. In that case the user is logged out, the server message is shown, and
                    // none of the member handling below runs.
                    if (xmlResult != string.Empty && connector.GetDataSetFromJSON(xmlResult).Tables["error"] != null)
                    {
                        bool isdomainsuspendedOrUserDeActivated = false;
                        DataSet tempDataSet = connector.GetDataSetFromJSON(xmlResult);
                        {
                            isdomainsuspendedOrUserDeActivated = this.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            if (isdomainsuspendedOrUserDeActivated)
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    UpdateNotificationUIDelegate updateNotificationUI = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                    // doLogout is started through the delegate's BeginInvoke, so
                                    // it runs off the UI thread while the message box is shown.
                                    updateNotificationUI.BeginInvoke(null, null);

                                    string errormessage = this.MainFrameControl.getErrorMessageString(tempDataSet);

                                    ConnectorHelper.ShowMessage(errormessage, "FenroDor for Windows", "OK", "Error", this.MainFrameControl.mainApplicationWindowObject);
                                }));
                                return;
                            }
                        }
                    }
                    if (xmlResult != string.Empty)
                    {
                        // The invite count is logged whenever the server gives any reply, before
                        // success or failure is known.
                        GoogleAnalyticsLogger.LogEvent("Invitations", "Invite to Team",
                        membercount.ToString(), null, false);

                        DataSet responseDataset = connector.GetDataSetFromJSON(xmlResult);
                        // A "conversation" table in the reply means the members were added.
                        if (responseDataset.Tables["conversation"] != null)
                        {
                            this.addColleaguecloseGrid_MouseLeftButtonDown(null, null);

                            // An unmuted ADHOC conversation only clears the member list. Every
                            // other conversation reloads its members and rebuilds the team combo.
                            if (!this.conversation.mute && this.conversation.sub_type == "ADHOC")
                            {
                                this.btnTeamList.lbMemberList.Items.Clear();
                            }
                            else
                            {
                                this.btnTeamList.lbMemberList.Items.Clear();
                                this.FetchMembersData();
                                this.SetTeamMemberCombo(null);
                            }

                            this.newHeadercloseGrid_MouseLeftButtonDown(null, null);
                        }
                        else if (responseDataset.Tables["error"] != null)
                        {
                            // Only the first error row's message is shown. AddMemeberToGroup goes
                            // back to "N" and the member menu is enabled again.
                            string errormessage = responseDataset.Tables["error"].Rows[0]["message"].ToString();

                            this.addColleaguecloseGrid_MouseLeftButtonDown(null, null);
                            ConnectorHelper.ShowMessage(errormessage, "FenroDor for Windows", "OK", "Error", this.MainFrameControl.tabchatscreen);
                            this.AddMemeberToGroup = "N";
                            this.SetMemberMenuItem(true);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Handles the Click event of the btnSendMessage control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void btnSendMessage_Click(object sender, RoutedEventArgs e)
        {

            // Text takes precedence. Attached files are sent by this button only when the box is
            // empty. e is null when this is called from code, so Handled is set only for a real
            // click.
            if (ChatTextBox.Text.Trim().Length > 0)
            {
                isTyping = false;
                SendChatMessage();
                this.inactiveTypingTimer.Stop();
                if (e != null)
                {
                    e.Handled = true;
                }
            }
            else if (this.listFileToUpload.Count > 0)
            {
                isTyping = false;
                sendFileChatMessage();
                if (e != null)
                {
                    e.Handled = true;
                }
            }
            this.revisionCount = 0;
            this.setTeamMemberBackground(false);
            ChatTextBox.Focus();
        }

        /// <summary>
        /// Handles the MouseEnter event of the btnSendMessage control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void btnSendMessage_MouseEnter(object sender, MouseEventArgs e)
        {
            btnSendMessage.Foreground = (Brush)bc.ConvertFrom("#FF15ADE2");
        }

        /// <summary>
        /// Handles the MouseLeave event of the btnSendMessage control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void btnSendMessage_MouseLeave(object sender, MouseEventArgs e)
        {
            btnSendMessage.Foreground = Brushes.White;
        }

        /// <summary>
        /// Handles the DoWork event of the bwHyperRealtime control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void bwHyperRealtime_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Exceptions are logged here, so the worker completes normally instead of
                // reporting an error.
                if (this.hyperRealTime != null)
                {
                    hyperRealTime.DoWork(sender, e);
                }
            }
            catch (Exception ae)
            {
                Helper.WriteToLogFile("ChatScreen.bwHyperRealtime_DoWork():- " + ae.Message, LoggingLevel.Blocker);
            }
        }

        /// <summary>
        /// Handles the ackRecieveEvent event of the ChatEngine control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="updateInformation">The update information.</param>
        private void ChatEngine_ackRecieveEvent(object sender, AckNotificationEventArgs updateInformation)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Acks for other conversations are ignored. The check runs on the UI thread
                    // together with the update.
                    if (conversation != null &&
                      updateInformation.ack.conversation_id == conversation.id)
                    {
                        UpdateAckStatus(updateInformation.ack);
                    }
                }), null);
        }

        /// <summary>
        /// Handles the messageRecieveEvent event of the ChatEngine control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="updateInformation">The update information.</param>
        private void ChatEngine_messageRecieveEvent(Object sender, MessageNotificationEventArgs updateInformation)
        {

            if (this.chatScreen_ChatEngine != null)
            {
                this.chatScreen_ChatEngine.ChatEngine_messageRecieveEvent(sender, updateInformation);
            }
        }

        /// <summary>
        /// Handles the presenceRecieveEvent event of the ChatEngine control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="updateInformation">The update information.</param>
        private void ChatEngine_presenceRecieveEvent(object sender, PresenceNotificationEventArgs updateInformation)
        {
            // Presence events come from the chat engine thread, so the update is moved to the UI
            // thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdatePresenceStatus(updateInformation.presence);
            }), null);
        }

        /// <summary>
        /// Handles the SelectionChanged event of the ChatListBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void ChatListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the Tick event of the ChatMessageGridHideTimer control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ChatMessageGridHideTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside ChatScreen ChatMessageGridHideTimer_Tick ----", LoggingLevel.Debug);
            gridChatMessage.Visibility = Visibility.Hidden;
            // Stopping the timer makes each hide a single shot, and the timer has to be started
            // again before the next one.
            ChatMessageGridHideTimer.Stop();
        }

        /// <summary>
        /// Handles the CollectionChanged event of the ChatScreen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void ChatScreen_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Handles the Tick event of the ChatStatusMessageGridHideTimer control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ChatStatusMessageGridHideTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside ChatScreen 2 ChatStatusMessageGridHideTimer_Tick ----", LoggingLevel.Debug);
            gridStatusMessage.Visibility = Visibility.Hidden;
            ChatStatusMessageGridHideTimer.Stop();
        }

        /// <summary>
        /// Handles the GotFocus event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            lblEnterText.Content = string.Empty;
        }

        /// <summary>
        /// Handles the LostFocus event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ChatTextBox.Text == string.Empty)
            {
                lblEnterText.Content = "Type message here...";
            }
        }

        /// <summary>
        /// Handles the PreviewDragEnter event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_PreviewDragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.All;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the PreviewDrop event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_PreviewDrop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the ChatTextBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {

                // While the send button is disabled, Enter sends nothing and other keys send no
                // compose notices.
                if (!this.btnSendMessage.IsEnabled)
                {
                    return;
                }

                if (e.Key == Key.Return)
                {
                    // Text is sent on its own only when no files are attached. With files
                    // attached, the trimmed text travels with the upload instead.
                    if (ChatTextBox.Text.Trim().Length > 0 && this.listFileToUpload.Count == 0)
                    {
                        isTyping = false;
                        this.isKeyEnterUsed = true;
                        this.SendChatMessage();
                        this.inactiveTypingTimer.Stop();
                        e.Handled = true;
                    }
                    else if (this.listFileToUpload.Count > 0)
                    {
                        // In a "#NEW#" conversation, attached files need some text before Enter
                        // will send them.
                        if (this.conversation.userID == "#NEW#" && ChatTextBox.Text.Trim().Length == 0)
                        {
                            return;
                        }
                        this.isKeyEnterUsed = true;
                        isTyping = false;
                        this.UpdataChatFile(ChatTextBox.Text.Trim());

                        // The pending file list and its attachment chips are both cleared, so the
                        // same files are not uploaded twice.
                        this.listFileToUpload = new List<string>();
                        if (this.stkAttach.Children.Count > 0)
                        {
                            this.stkAttach.Children.RemoveRange(0, this.stkAttach.Children.Count);
                        }
                    }

                    this.revisionCount = 0;
                }
                else
                {
                    // Every other key sends a compose notice and restarts the idle timer. Stopping
                    // and then starting a DispatcherTimer begins its full interval again.
                    this.SendComposeMessage();
                    this.inactiveTypingTimer.Stop();
                    this.inactiveTypingTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatTextBox_PreviewKeyDown Ex: ---" + ex.Message, LoggingLevel.Blocker);
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the ChatTextBox control.
        /// </summary>
        /// <param name="pSender">The sender.</param>
        /// <param name="pe">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void ChatTextBox_TextChanged(object pSender, System.Windows.Controls.TextChangedEventArgs pe)
        {

            try
            {
                // isKeyEnterUsed is cleared by the first text change after Enter, which is usually
                // the box being emptied after a send. That change therefore sends neither a typing
                // update nor an inactive message.
                if (isKeyEnterUsed || conversation == null)
                {
                    isKeyEnterUsed = false;
                    return;
                }
                this.chatTextbox_Text = ChatTextBox.Text;
                // A conversation marked "#NEW#" only toggles the send button from the trimmed
                // text. It sends no typing traffic.
                if (conversation.userID == "#NEW#")
                {
                    if (ChatTextBox.Text.Trim().Length > 0)
                    {
                        btnSendMessage.IsEnabled = true;
                    }
                    else
                    {
                        btnSendMessage.IsEnabled = false;
                    }
                }
                else
                {

                    // The text is read when this queued action runs, not when the change happened.
                    // Each queued entry holds the event args, that text and the conversation, in
                    // this order.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // Live text streaming is used only when the main frame enables it, and
                            // only for one-to-one "chat" conversations.
                            if (MainFrameControl.hyperRealTimeChat && conversation.type == "chat")
                            {

                                List<object> tempChatTextBox = new List<object>(3);
                                tempChatTextBox.Add(pe);
                                string strChatTextBoxText = ChatTextBox.Text;
                                tempChatTextBox.Add(strChatTextBoxText);
                                tempChatTextBox.Add(conversation);
                                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire ChatTextBox_TextChanged hyperRealtimeQueue", LoggingLevel.Debug);
                                // hyperRealtimeQueue is shared with the worker that drains it, so
                                // every enqueue must happen under this lock.
                                lock (this.hyperRealtimeQueue)
                                {
                                    try
                                    {
                                        Helper.WriteToLogFileForLock("Lock ChatTextBox_TextChanged hyperRealtimeQueue", LoggingLevel.Debug);

                                        hyperRealtimeQueue.Enqueue(tempChatTextBox);
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("ChatTextBox_TextChanged ex=Lock" + ex.Message, LoggingLevel.Blocker);
                                    }
                                    finally
                                    {
                                        Helper.WriteToLogFileForLock("Released Lock ChatTextBox_TextChanged hyperRealtimeQueue", LoggingLevel.Debug);
                                    }
                                }

                                // Run the worker
                                if (!this.BWHyperRealtime.IsBusy)
                                {
                                    this.BWHyperRealtime.RunWorkerAsync();
                                }
                            }
                        }
                        catch (Exception excp)
                        {
                            Helper.WriteToLogFile("ChatTextBox_TextChanged2 ex=Lock" + excp.Message, LoggingLevel.Blocker);
                        }

                    }));
                }


                // if textBox length is 0 then  send inactive message
                if (ChatTextBox.Text.Length == 0 && !isKeyEnterUsed)
                {
                    SendInactiveMessage();
                    this.inactiveTypingTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatTextBox_TextChanged1 ex=Lock" + ex.Message, LoggingLevel.Blocker);
            }
        }

        /// <summary>
        /// Checks the message already in view.
        /// </summary>
        /// <param name="pmsgID">The pmsg ID.</param>
        /// <returns></returns>
        public bool checkMessageAlreadyInView(string pmsgID)
        {
            // Returns false for a null or empty id. Send, receive and system message controls are
            // all compared by MsgId.
            bool boolMessageAlreadyInView = false;
            if (!string.IsNullOrEmpty(pmsgID))
            {
                for (int i = 0; i < ChatListBox.Items.Count; i++)
                {
                    UC_ChatSendMessageControl msgSendControl = ChatListBox.Items[i] as UC_ChatSendMessageControl;
                    if (msgSendControl != null && msgSendControl.MsgId == pmsgID)
                    {

                        boolMessageAlreadyInView = true;
                        break;
                    }
                    else
                    {
                        UC_ChatReceiveMessageControl msgRecControl = ChatListBox.Items[i] as UC_ChatReceiveMessageControl;
                        if (msgRecControl != null && msgRecControl.MsgId == pmsgID)
                        {
                            boolMessageAlreadyInView = true;
                            break;
                        }
                        else
                        {
                            UC_ChatSystemMessageControl msgSysMessage = ChatListBox.Items[i] as UC_ChatSystemMessageControl;
                            if (msgSysMessage != null && msgSysMessage.MsgId == pmsgID)
                            {
                                boolMessageAlreadyInView = true;
                                break;
                            }
                        }
                    }
                }
            }
            return boolMessageAlreadyInView;
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the colleagueListBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void colleagueListBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FocusAutocompletebox();
        }

        /// <summary>
        /// Handles the PreviewGotKeyboardFocus event of the colleagueListBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyboardFocusChangedEventArgs"/> instance containing the event data.</param>
        private void colleagueListBox_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            IInputElement element = e.NewFocus;
            if (element != null)
            {
                ListBoxItem listBoxItem = element as ListBoxItem;
                if (listBoxItem != null)
                {
                    AutoCompleteBox autoBox = listBoxItem.Content as AutoCompleteBox;
                    if (autoBox != null)
                    {
                        // Handling the preview event cancels the focus change. The ListBoxItem
                        // wrapping the AutoCompleteBox never takes focus itself, so keyboard input
                        // reaches the box.
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the colleagueListBox control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void colleagueListBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The colleague list holds ComposeTeamControl chips, with the search box item always
            // last.
            if (e.Key == Key.Delete)
            {
                ComposeTeamControl item = this.colleagueListBox.SelectedItem as ComposeTeamControl;
                if (item != null)
                {
                    // After a removal, the item now at the old index is the next chip. If that is
                    // the search box item, focus goes to the search box instead.
                    int currentindex = this.colleagueListBox.SelectedIndex;
                    this.RemoveTeamControl(item);
                    ComposeTeamControl currentobject = this.colleagueListBox.Items[currentindex] as ComposeTeamControl;
                    if (currentobject != null)
                    {
                        this.colleagueListBox.SelectedIndex = currentindex;
                    }
                    else
                    {
                        this.FocusAutocompletebox();
                    }
                }
            }
            else if (e.Key == Key.Back)
            {
                ComposeTeamControl item = this.colleagueListBox.SelectedItem as ComposeTeamControl;
                if (item != null)
                {
                    int currentIndex = this.colleagueListBox.SelectedIndex;
                    this.RemoveTeamControl(item);
                    // Backspace selects the chip before the removed one. Removing the first chip
                    // sends focus to the search box.
                    if (currentIndex != 0)
                    {
                        this.colleagueListBox.SelectedIndex = currentIndex - 1;
                        ComposeTeamControl currentItem = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem lbItem = this.colleagueListBox.ItemContainerGenerator.ContainerFromItem(currentItem) as ListBoxItem;
                        Keyboard.Focus(lbItem);
                    }
                    else
                    {
                        this.FocusAutocompletebox();
                    }
                }
                else
                {
                    // With no chip selected and an empty search, Backspace removes the item just
                    // before the selected one. With the search box item selected, that is the last
                    // chip.
                    if (string.IsNullOrEmpty(this.ColleagueSearch.Text))
                    {
                        int currentIndex = this.colleagueListBox.SelectedIndex - 1;
                        if (currentIndex > -1)
                        {
                            ComposeTeamControl currentItem = this.colleagueListBox.Items[currentIndex] as ComposeTeamControl;
                            this.RemoveTeamControl(currentItem);
                        }
                    }
                }
            }
            else if (e.Key == Key.Left)
            {
                if (this.colleagueListBox.SelectedIndex == this.colleagueListBox.Items.Count - 1)
                {
                    // From the search box, Left moves to the last chip only when the search text
                    // is empty. Otherwise the key is left to move the caret.
                    if (string.IsNullOrEmpty(ColleagueSearch.SearchText) && this.colleagueListBox.Items.Count > 1 && this.colleagueListBox.SelectedIndex != -1)
                    {
                        ComposeTeamControl item = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex - 1] as ComposeTeamControl;
                        if (item != null)
                        {
                            this.colleagueListBox.SelectedIndex = this.colleagueListBox.SelectedIndex - 1;
                            ListBoxItem lbItem = this.colleagueListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                            Keyboard.Focus(lbItem);
                            e.Handled = true;
                        }
                    }
                }
                else if (this.colleagueListBox.Items.Count > 1 && this.colleagueListBox.SelectedIndex > 0)
                {
                    ComposeTeamControl item = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex - 1] as ComposeTeamControl;
                    if (item != null)
                    {
                        this.colleagueListBox.SelectedIndex = this.colleagueListBox.SelectedIndex - 1;
                        ComposeTeamControl currentItem = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem lbItem = this.colleagueListBox.ItemContainerGenerator.ContainerFromItem(currentItem) as ListBoxItem;
                        Keyboard.Focus(lbItem);
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == Key.Right)
            {
                // Right from the last chip (index Count - 2) returns focus to the search box item.
                if (this.colleagueListBox.Items.Count > 1 && this.colleagueListBox.SelectedIndex == this.colleagueListBox.Items.Count - 2)
                {
                    this.FocusAutocompletebox();
                    e.Handled = true;
                }
                else if (this.colleagueListBox.Items.Count > 1 && this.colleagueListBox.SelectedIndex > -1 && this.colleagueListBox.SelectedIndex != this.colleagueListBox.Items.Count - 1)
                {
                    ComposeTeamControl item = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex + 1] as ComposeTeamControl;
                    if (item != null)
                    {
                        this.colleagueListBox.SelectedIndex = this.colleagueListBox.SelectedIndex + 1;
                        ComposeTeamControl currentItem = this.colleagueListBox.Items[this.colleagueListBox.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem lbItem = this.colleagueListBox.ItemContainerGenerator.ContainerFromItem(currentItem) as ListBoxItem;
                        Keyboard.Focus(lbItem);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the DropDownClosing event of the ColleagueSearch control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangingEventArgs{Boolean}"/> instance containing the event data.</param>
        private void ColleagueSearch_DropDownClosing(object sender, RoutedPropertyChangingEventArgs<bool> e)
        {
            // Closing the drop-down with a selection turns that selection into a chip.
            if (this.ColleagueSearch.SelectedItem != null)
            {
                this.AddTeamControl(this.ColleagueSearch.SelectedItem as ChatScreen.TeamOrFollowersList, null);
            }
        }

        /// <summary>
        /// Handles the GotFocus event of the ColleagueSearch control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ColleagueSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            // The prompt text is cleared only when it is still showing, so typed text is kept.
            if (ColleagueSearch.Text == SeldaTra.Constants.STR_CHAT_INVITETEXT_STARTTYPING)
            {
                ColleagueSearch.Text = "";
                ColleagueSearch.Foreground = Brushes.Black;
            }
            // Focusing the search box selects the last list item, which is the search box item.
            // The key handlers use that index as their starting point.
            this.colleagueListBox.SelectedIndex = this.colleagueListBox.Items.Count - 1;
        }

        /// <summary>
        /// Handles the KeyDown event of the ColleagueSearch control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void ColleagueSearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.ShowTeamChatTooltipPopup(null);
        }

        #endregion
    }
}
