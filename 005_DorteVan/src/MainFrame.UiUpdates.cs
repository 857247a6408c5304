/*
 * Public operations of the main control, grouped as a partial class: many are null-guarded
 * forwards to helper objects (mainFrameSync, mainFrame_Push_Socket, mainFrame_NotificationIcon,
 * updateUI_Login_Logout), and the rest drive chat tabs, header menus, loading labels, upgrade
 * prompts, account persistence and the profile-response callback. Work that starts off the UI
 * thread reaches WPF controls through Dispatcher calls, either queued (BeginInvoke) or synchronous
 * (Invoke). Some state is shared across calls. ReportAProblem sets errorInAttachingLogFile for
 * UpdateReportAProblemUI to read and reset. TeamThread, mBroadcastTimer and tabchatscreen are each
 * replaced or created on demand, so at most one of each is held.
 */
using System;
using System.IO;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.Generic;
using SeldaTra;
using System.Security.Principal;
using System.Net.NetworkInformation;
using System.Threading;
using System.ComponentModel;
using DorteVan.HelperClasses;
using DorteVan.Data;
using Microsoft.Win32;
namespace DorteVan
{
    public partial class MainFrame : UserControl, INotifyPropertyChanged
    {
        #region "Public Functions"

        /// <summary>
        /// procedure to report a problem
        /// </summary>
        /// <param name="pstrDomain"></param>
        /// <param name="pstrUserID"></param>
        public void ReportAProblem(string pstrDomain, string pstrUserID)
        {
            // Any failure while building the mail, including Outlook not being available through
            // COM interop, lands in the catch below instead of propagating to the caller.
            try
            {
                // Creating the interop Application object attaches to or starts Outlook; the mail
                // item is then created from it and cast to MailItem.
                var outlookApp = new Microsoft.Office.Interop.Outlook.Application();
                Microsoft.Office.Interop.Outlook.MailItem oMsg = outlookApp.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) as Microsoft.Office.Interop.Outlook.MailItem;
                oMsg.To = Constants.REPORTMANGOSUPPORT;
                // The subject embeds the localized application title from the resource bundle, so
                // it follows whatever the bundle returns for appTitle.
                oMsg.Subject = string.Format("Report a {0} For Windows Problem", resBundle.GetString("CommonResourceBundle", "appTitle"));

                // The body is the text built by getEnvironmentVariableValue from the given domain
                // and user id; nothing else is written into the mail.
                string strEnvValue = getEnvironmentVariableValue(pstrDomain, pstrUserID);
                oMsg.Body = strEnvValue;

                // Display is called with Missing.Value for its modal argument, so the compose
                // window opens for the user to review and send; nothing is sent from here.
                oMsg.Display(System.Reflection.Missing.Value);

                GoogleAnalyticsLogger.LogEvent("Global Actions", "Report a Problem", "Outlook send mail displayed");
                // On success the flag is left as it was, normally 0, so the queued
                // UpdateReportAProblemUI only hides the message grid.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoLogWork(UpdateReportAProblemUI));
            }
            catch (Exception oe)
            {
                // The flag is set before the UI update is queued, so UpdateReportAProblemUI sees
                // 1, shows the error dialog and then puts the flag back to 0.
                errorInAttachingLogFile = 1;
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoLogWork(UpdateReportAProblemUI));
            }
        }

        /// <summary>
        /// <para>Restart Push notification channel</para>
        /// </summary>
        public void ReStartePushNotificationChannel()
        {
            // When the push socket helper has not been created, restart requests are dropped
            // without error.
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.ReStartePushNotificationChannel();
            }
        }


        /// <summary>
        /// <para>Retry connection to push socket after few seconds</para>
        /// </summary>
        public void RetryConnectingTimer()
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.RetryConnectingTimer();
            }
        }

        public void SaveImageDataToAccount()
        {
            // The in-memory site is marked as having a real photo first; the stored account record
            // is then rewritten to match.
            CurrentSite.has_default_photo = "False";
            AccountConfiguration objAccountConfiguration = new AccountConfiguration(false);
            AccountDocument account = objAccountConfiguration.GetDocumentDetails();
            if (objAccountConfiguration != null)
            {
                // Re-saves the account with every stored field passed back as read, except for
                // three. has_default_photo is forced to "False", and the cookie and session id
                // come from Constants, not from the stored record.
                objAccountConfiguration.Add(account.pstrName, account.pstrURL, account.pstrUserID, account.pstrPassword, account.pstrDomain, account.pstrAuthenticationKey, account.pintRank, account.pblnStatus, account.pblnisAD
                                   , account.pblnIsInviteSetting, account.pblnemployeeInvitFlag, account.pblnemployeeModeratorFlag, Constants.COOKIE, account.pblnisFenroDorite, account.puserPhoto, account.pUserName, account.pUserPrimaryID, Constants.SESSION_ID, account.ppushURL
                                   , account.EmailID, account.userType, account.domain_email_name, account.domain_plan, account.domainenable_sync, "False", account.userenable_sync, account.psecondaryPushUrl, account.lastSuccessPushURL
                                   , account.ISPremiumAccount, account.pstrUsersDomainURLS, account.domain_setting_delete_chat, account.domain_setting_delete_team, account.domain_enable_messages, account.domain_enable_poll, account.domain_enable_question, account.enable_status_update
                                   , account.profile_label_singular, account.profile_label_plural, account.msg_settings, account.huddle_enabled, account.storage_location, account.user_logged_into_box);
            }
        }

        /// <summary>
        /// Function is to set send message button
        /// </summary>
        /// <param name="pflag">pflag is boolean true or false</param>
        public void setbtnSendMessageState(bool pflag)
        {
            if (tabchatscreen != null)
            {
                // Every tab in the tabbed chat window is visited, so the send button state is
                // applied to all open conversations together.
                for (int i = 0; i < tabchatscreen.ChatTabControl.Items.Count; i++)
                {
                    TabItem tabitem = tabchatscreen.ChatTabControl.Items[i] as TabItem;
                    ChatScreen chatScreen = (tabitem.Content as ChatScreen);
                    if (chatScreen != null)
                    {
                        // Disabling also replaces each screen's pending upload list with an empty
                        // one, so files queued before the disable are not sent later.
                        if (!pflag)
                            chatScreen.listFileToUpload = new List<String>();
                        chatScreen.btnSendMessage.IsEnabled = pflag;
                    }
                }
            }
        }

        /// <summary>
        /// This routine set custom status of any user.
        ///  Raise event of Push Channel to set custome status 
        /// </summary>
        public Boolean SetCustomStatus(string strNewStatus)
        {
            bool flag = false;
            try
            {
                // Sends three things to the push channel: the presence code computed from
                // Constants.AppPresence, the raw AppPresence value, and the trimmed status. For
                // example, "  In a meeting " is sent as "In a meeting". A null status throws on
                // Trim and is logged below.
                pushChannel.SetPresenceStatus(CurrentSite.UserPrimaryID, CurrentSite.SessionID, CurrentSite.UserName, GetPresence(Constants.AppPresence), Constants.AppPresence, strNewStatus.Trim());
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetCustomStatusfromHeaderTab" + ex.Message, LoggingLevel.Exception);
            }
            // The value returned is the initial false on both the success path and the exception
            // path.
            return flag;
        }

        /// <summary>
        /// Enable/Disable Force Sync menu
        /// </summary>
        /// <param name="pisEnable">Status to Enable/Disable menu</param>
        public void setForceSyncMenuStatus(bool pisEnable)
        {
            // The Force Sync menu item sits in the file sync header control; this only toggles its
            // enabled state.
            FileSyncHeader.mnuForceSync.IsEnabled = pisEnable;
        }

        /// <summary>
        /// This routine is used to show the profile image.
        /// </summary>
        public void setHasDefaultPhotoFlagToFalse()
        {
            // Hides the placeholder grid and shows the image grid, so the header switches to the
            // user's actual profile picture.
            headertabUserControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
            headertabUserControl.gridProfileImage.Visibility = Visibility.Visible;
            headertabUserControl.has_default_photo = "False";

            //Modify DB
            AccountConfiguration objAccountConfiguration = new AccountConfiguration(false);
            // Reads the stored account record, which supplies every value written back by Add
            // below.
            AccountDocument account = objAccountConfiguration.GetDocumentDetails();
            // The case-insensitive comparison accepts "True" or "TRUE". When the stored flag is
            // already false, the database write and the CurrentSite refresh are both skipped.
            if (account.has_default_photo.ToUpper() == "TRUE")
            {
                if (account != null)
                {
                    // Same full rewrite as in SaveImageDataToAccount: stored values pass through,
                    // has_default_photo becomes "False", and cookie and session id come from
                    // Constants.
                    objAccountConfiguration.Add(account.pstrName, account.pstrURL, account.pstrUserID, account.pstrPassword, account.pstrDomain, account.pstrAuthenticationKey, account.pintRank, account.pblnStatus
                        , account.pblnisAD, account.pblnIsInviteSetting, account.pblnemployeeInvitFlag, account.pblnemployeeModeratorFlag, Constants.COOKIE, account.pblnisFenroDorite, account.puserPhoto, account.pUserName
                        , account.pUserPrimaryID, Constants.SESSION_ID, account.ppushURL, account.EmailID, account.userType, account.domain_email_name, account.domain_plan, account.domainenable_sync
                        , "False", account.userenable_sync, account.psecondaryPushUrl, account.lastSuccessPushURL, account.ISPremiumAccount
                        , account.pstrUsersDomainURLS, account.domain_setting_delete_chat, account.domain_setting_delete_team,
                        account.domain_enable_messages, account.domain_enable_poll, account.domain_enable_question, account.enable_status_update
                        , account.profile_label_singular, account.profile_label_plural, account.msg_settings, account.huddle_enabled, account.storage_location, account.user_logged_into_box);
                }
                //Modify Header Tab Current Site ID
                CurrentSite = GetSite(account);
            }
        }

        /// <summary>
        /// <para>Modify all FenroDor Sync Settings to FenroDor Sync EXE</para>
        /// </summary>
        public void SetFenroDorSetting()
        {
            // Passes eleven proxy, bandwidth and log-level values from the user configuration
            // document to the sync handler. The proxy-password flag is converted to text with
            // ToString, giving "True" or "False".
            fenrodorsyncHandler.SendFenroDorSync_CFG_File(
                                        DocUserConfig.document.isNoProxySelected,
                                        DocUserConfig.document.proxyServerURL,
                                        DocUserConfig.document.proxyServerPort,
                                        DocUserConfig.document.isProxyRequiresPassword.ToString(),
                                        DocUserConfig.document.proxyUserName,
                                        DocUserConfig.document.proxyUserPassword,
                                        DocUserConfig.document.syncdownloadbandwidthoption,
                                        DocUserConfig.document.syncuploadbandwidthoption,
                                        DocUserConfig.document.syncdonwloadlimitvalue,
                                        DocUserConfig.document.syncuploadlimitvalue,
                                        DocUserConfig.document.LogLevel);

        }

        /// <summary>
        /// <para>Set Empty Sync Folder, if next sync attempt is after 30 days.</para>
        /// </summary>
        public void setFenroDorSyncFolderEmptyFlag()
        {
            // Forwards only when the sync helper exists; otherwise the empty-folder flag is left
            // untouched.
            if (mainFrameSync != null)
            {
                mainFrameSync.setFenroDorSyncFolderEmptyFlag();
            }
        }

        /// <summary>
        /// <para>This set the notification icon of application in System tray.</para>
        /// </summary>
        /// <param name="message">Message containing application name and its status</param>
        public void SetNotificationIcon(string message)
        {
            // The tray icon text is changed only when the notification icon helper has been
            // created.
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.SetNotificationIcon(message);
            }
        }

        /// <summary>
        /// Enable/Disable Pause/Resume menu
        /// </summary>
        /// <param name="pisEnable">Status to Enable/Disable menu</param>
        public void setPauseResumeSyncMenuStatus(bool pisEnable)
        {
            // Only the Pause/Resume item is toggled; other sync menu items keep their state.
            FileSyncHeader.mnuSyncSummary_Pause_Resume.IsEnabled = pisEnable;
        }

        /// <summary>
        /// Enable/Disable Sync summary menu
        /// </summary>
        /// <param name="pisEnable">Status to Enable/Disable menu</param>
        public void setSyncSummaryMenuStatus(bool pisEnable)
        {
        }

        /// <summary>
        /// <para>Show sync summary screen for successfull populated files</para>
        /// </summary>
        public void setSyncSymmaryScreen()
        {
            // The summary screen is shown by the sync helper; without it the request does nothing.
            if (mainFrameSync != null)
            {
                mainFrameSync.setSyncSymmaryScreen();
            }

        }

        /// <summary>
        /// Progressbar animation when received profile and newchat data from login
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void showAnimationTimerFetchingWait_Tick(object sender, EventArgs e)
        {
            // Only tabs 0 and 2 have a loading label; for any other selected tab a tick changes
            // nothing.
            if (selectedTab == 0)
            {
                // Counts the dots after "Loading.". For example, "Loading..." leaves ".." with
                // length 2, which becomes 3. Once the count reaches 6 it wraps to 0, so the label
                // cycles through seven states.
                int lenStarRating = lblWaitProgressBar.Content.ToString().Replace("Loading.", string.Empty).Length;
                if (lenStarRating < 6)
                    lenStarRating = lenStarRating + 1;
                else
                    lenStarRating = 0;
                // PadRight appends dots up to the base length plus the count; with count 3 the
                // result is "Loading." followed by three more dots.
                lblWaitProgressBar.Content = "Loading.".PadRight("Loading.".Length + lenStarRating, '.');
            }
            else if (selectedTab == 2)
            {
                // Same cycle as above, applied to the chat tab's own loading label so the two
                // animations run independently.
                int lenStarRating = lblChatWaitProgressBar.Content.ToString().Replace("Loading.", string.Empty).Length;
                if (lenStarRating < 6)
                    lenStarRating = lenStarRating + 1;
                else
                    lenStarRating = 0;
                lblChatWaitProgressBar.Content = "Loading.".PadRight("Loading.".Length + lenStarRating, '.');
            }
        }

        /// <summary>
        ///  function is to show comment screen for feed
        ///  called from ShowCommentCommand and ShowMentionedEmployeeCommand
        /// </summary>
        /// <param name="feedURL">Feed URL to bind the data</param>
        public void ShowCommentScreen(string feedURL)
        {
            // The original URL is kept in temp and the parameter is reused for the full address.
            string temp = feedURL;

            // Appends the session token, the current user's primary id and an api_key parameter as
            // a query string. The comment screen therefore receives a URL that already carries the
            // user's session.
            feedURL = temp + "?authToken=" + Constants.SESSION_ID + "&user_id=" + CurrentSite.UserPrimaryID + "&api_key=YOUR_API_KEY";
            // The comment screen gets this control as its owner-side reference along with the
            // built URL.
            CommentScreen comment = new CommentScreen(feedURL, this);
            // Topmost keeps the comment window above others, and Show opens it without blocking
            // the caller.
            comment.Topmost = true;
            comment.Show();
        }

        /// <summary>
        /// procedure to show low sync space dialogue
        /// </summary>
        public void ShowLowSyncSpaceDialogue()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ShowLowSyncSpaceDialogue();
            }
        }

        /// <summary>
        /// This function is used to show Error Grid
        /// </summary>
        /// <param name="isNetworkAvilable"></param>
        public void showNetworkUnavailableGrid(bool isNetworkAvilable)
        {
            // The flag is passed as received; the push socket helper decides what the error grid
            // shows.
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.ShowNetworkUnavailableGrid(isNetworkAvilable);
            }
        }

        /// <summary>
        /// <para>Show toaster message of added/deleted/renamed file by server gesture</para>
        /// </summary>
        /// <param name="GetAddedFile">Added File DataRow</param>
        /// <param name="GetDeleteFile">Deleted File DataRow</param>
        /// <param name="GetRenameFile">Renamed File DataRow</param>
        public void ShowNotification(DataRow[] GetAddedFile, DataRow[] GetDeleteFile, DataRow[] GetRenameFile)
        {
            // All three row arrays are forwarded together; the icon helper builds the toaster text
            // from them.
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.ShowNotification(GetAddedFile, GetDeleteFile, GetRenameFile);
            }
        }

        /// <summary>
        /// <para>Show notification on client side</para> 
        /// </summary>
        /// <param name="pMsgObject">This is C# Message Object</param>
        public void ShowNotifyIcon(MessageData pMsgObject)
        {
            // A client-side notification is raised only when the notification icon helper exists.
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.ShowNotifyIcon(pMsgObject);
            }
        }

        /// <summary>
        /// <para>This routine is used to start chat screen in separate tab.</para>
        /// </summary>
        /// <param name="pchatScreen">chat screen object</param>
        /// <param name="IsFocused">flag to check if the avtive window is focused or in tray</param>
        /// <param name="psetFocusToNewTab">flag to set tab as focused</param>
        public void showTabChatScreen(ChatScreen pchatScreen, Boolean IsFocused, bool psetFocusToNewTab = false)
        {
            // Two modes. With a chat screen, it is added to the tabbed window, which is opened if
            // needed. With null, only a default tab is ensured on the existing window.
            if (pchatScreen != null)
            {
                //First create instance of TabchatScreen
                if (tabchatscreen == null)
                {
                    // The tabbed window is created once and reused for every later chat screen.
                    tabchatscreen = new TabChatScreen(this);
                }

                //Check if window dont have focus and set IsFocus to 'true'
                if (!tabchatscreen.IsActive || tabchatscreen.WindowState == WindowState.Minimized)
                {
                    // If the window is inactive or minimized, the new tab is always treated as
                    // focused, whatever the caller passed.
                    IsFocused = true;
                }

                //Check if window is open or not and open window.
                if (!tabchatscreen.IsActive)
                {
                    // Show, Activate and then WindowState Normal bring the window up and restore
                    // it if it was minimized.
                    tabchatscreen.Show();
                    tabchatscreen.Activate();
                    tabchatscreen.WindowState = WindowState.Normal;
                }

                //send object to tabchatscreen class to set chatscreen
                tabchatscreen.AddChatScreen(pchatScreen, IsFocused);
            }
            else
            {
                // With no chat screen, a default tab is added unless the caller asked to focus a
                // new tab.
                if (!psetFocusToNewTab)
                    tabchatscreen.checkAndAddDefaultTabItem();
            }
            // Menus are adjusted after the screen is placed in its tab, and only when it carries a
            // non-empty removeIDs list.
            if (pchatScreen != null && pchatScreen.removeIDs != string.Empty)
                pchatScreen.setMenuBaseOnRemoveIDs(pchatScreen.removeIDs);
        }

        /// <summary>
        ///  public routine to show upgrade subscription message
        /// </summary>
        /// <param name="windowObject">window object</param>
        /// <param name="option">upgrde option type</param>
        public void showUpgradeToEnterpriserVersionMessage(object windowObject, int option)
        {
            try
            {
                string upgradeMessage = string.Empty;
                // Options 1 and 4 are upgrade prompts, 2 and 3 are plain notices; any other value
                // shows nothing.
                switch (option)
                {
                    case 1:
                        // Option 1 builds an Enterprise-plan message in three paragraphs, each
                        // inserting the localized application title.
                        upgradeMessage = string.Format("This feature is only available on the '{0}' subscription plan. Please upgrade your {1} subscription plan to access it."
                                , "Enterprise", resBundle.GetString("CommonResourceBundle", "appTitle"))
                            + "\n\n" + string.Format("The {0} Enterprise plan lets you use features like Sync, Multiple Organization support, Advanced Security, Additional Storage per user and more.", resBundle.GetString("CommonResourceBundle", "appTitle"))
                            + "\n\n" + "For a complete list visit www.chatvendor.example/pricing";
                        // The user's choice is read from the static ConnectorHelper.mstrResult
                        // right after this call, so the branch below depends on that field holding
                        // this dialog's answer.
                        ConnectorHelper.ShowMessage(upgradeMessage,
                                                        string.Format("Upgrade your {0} subscription", resBundle.GetString("CommonResourceBundle", "appTitle")),
                                                        "UpgradeClose", "FenroDor", (Window)windowObject, string.Format("Upgrade your {0} subscription", resBundle.GetString("CommonResourceBundle", "appTitle")));
                        // An answer of "YES" in any letter case triggers the upgrade API call for
                        // the given window.
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            callUpgradeToEnterpriseAPI(windowObject);
                        }
                        else if (ConnectorHelper.mstrResult.ToUpper() != "WindowClosed".ToUpper())
                        {
                            // Any answer other than YES or WindowClosed (compared
                            // case-insensitively) opens the pricing page; closing the dialog
                            // window does nothing more.
                            launchFenroDorPricingPage();
                        }
                        break;
                    case 2:
                        // Option 2 tells a guest user that Sync needs a valid network user; it has
                        // no follow-up action.
                        ConnectorHelper.ShowMessage("You are logged in as a Guest User on this domain. The Sync feature can only be used by valid network users."
                                                    , resBundle.GetString("CommonResourceBundle", "str_dortevan")
                                                    , "OK", "Exclamation", (Window)windowObject);
                        break;
                    case 3:
                        // Option 3 reports that Sync is not enabled for the account and points to
                        // the network administrator.
                        ConnectorHelper.ShowMessage( string.Format("Sync is presently not enabled for your account. Please contact your {0} network administrator to enable Sync."
                                         , resBundle.GetString("CommonResourceBundle", "appTitle")),
                                         resBundle.GetString("CommonResourceBundle", "str_dortevan")
                                    , "OK", "Exclamation", (Window)windowObject);
                        break;
                    case 4:
                        // Option 4 is the Business-plan variant; the pricing line is appended as a
                        // second paragraph by the next Format call.
                        upgradeMessage = string.Format("This feature is only available on the '{0}' subscription plan. Please upgrade your {1} subscription plan to access it."
                                , "Business", resBundle.GetString("CommonResourceBundle", "appTitle"));
                        upgradeMessage = String.Format("{0}\n\nFor a complete list visit www.chatvendor.example/pricing"
                                , upgradeMessage);
                        ConnectorHelper.ShowMessage(upgradeMessage,
                                                        String.Format("Upgrade your {0} subscription", resBundle.GetString("CommonResourceBundle", "appTitle")),
                                                        "UpgradeClose", "", (Window)windowObject,String.Format("Upgrade your {0} subscription", resBundle.GetString("CommonResourceBundle", "appTitle")));
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            callUpgradeToEnterpriseAPI(windowObject);
                        }
                        else if (ConnectorHelper.mstrResult.ToUpper() != "WindowClosed".ToUpper())
                        {
                            // For option 4, a non-YES answer that is not a window close opens the
                            // premium feature window instead of the pricing page.
                            OpenPremiumFeatureWindow("");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown. This includes an InvalidCastException when
                // windowObject is not a Window.
                Helper.WriteToLogFile("showUpgradeToEnterpriserVersionMessage" + ex.Message, LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// This routine is to start timer so that if notification is not clicked in specified seconds, it will go to either MainFrame or Chat Session
        /// </summary>
        /// <param name="pTimeInSeconds">Time in seconds</param>
        public void startBroadCastTimerJob(int pTimeInSeconds)
        {
            // Any running broadcast timer is stopped and dropped first, so only the newest
            // countdown can fire.
            if (mBroadcastTimer != null)
            {
                mBroadcastTimer.Stop();
                mBroadcastTimer.Enabled = false;
                mBroadcastTimer = null;
            }
            // A fresh System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI
            // thread.
            mBroadcastTimer = new System.Timers.Timer();
            mBroadcastTimer.Elapsed += new System.Timers.ElapsedEventHandler(mBroadcastTimer_Elapsed);
            // Seconds are converted to milliseconds; 5 gives 5000. System.Timers.Timer rejects a
            // zero or negative interval with an ArgumentException.
            mBroadcastTimer.Interval = 1000 * pTimeInSeconds;
            // With the default AutoReset of true, Elapsed keeps firing at this interval until the
            // handler or a later call stops the timer.
            mBroadcastTimer.Start();
        }

        /// <summary>
        ///  procedure to start mango app sync
        /// </summary>
        public void StartFenroDorSync()
        {
            // Starting sync is delegated entirely; nothing happens when the sync helper is absent.
            if (mainFrameSync != null)
            {
                mainFrameSync.StartFenroDorSync();
            }
        }

        /// <summary>
        /// <para>this routine is to set user profile and face config document after getting response from profile/config data API.</para>
        /// </summary>
        /// <param name="sender">Calling object</param>
        public void OnGetProfileDateResponse(object sender)
        {
            // The sender must be the request object that raised the event; any other type throws
            // here.
            SoldaFen req = (SoldaFen)sender;
            // The handler unsubscribes itself first, so each subscription handles exactly one
            // profile response.
            req.mobjConnector.GetProfileDateResponseEvent -= new FenroDorJsonConnector.NotifyGetProfileDateResponseEvent(OnGetProfileDateResponse);

            string strResponse = req.requestData.strResponse;
            // An empty response skips the error check and goes straight to the config check and
            // sync start.
            if (strResponse != string.Empty)
            {
                // The JSON is parsed into a DataSet; an "error" table marks a failed response. It
                // is parsed a second time below to inspect the error.
                if (req.mobjConnector.GetDataSetFromJSON(strResponse).Tables["error"] != null)
                {
                    DataSet dataset = req.mobjConnector.GetDataSetFromJSON(strResponse);
                    // Only a suspended domain or a deactivated user ends the flow; other error
                    // responses continue as if successful.
                    var domainSuspendOrUserDeActivatedFlag = checkDomainSuspendedOrUserDeActivated(dataset);
                    if (domainSuspendOrUserDeActivatedFlag)
                    {
                        //Update UI from different thread
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // doLogout is started asynchronously through the delegate's
                            // BeginInvoke, so the error message below is shown without waiting for
                            // logout to finish.
                            UpdateNotificationUIDelegate updateNotificationDelegate = new UpdateNotificationUIDelegate(footerUserControl.doLogout);
                            updateNotificationDelegate.BeginInvoke(null, null);

                            // The dialog text is taken from the same error DataSet that triggered
                            // the logout.
                            string strErrorMessage = getErrorMessageString(dataset);
                            ConnectorHelper.ShowMessage(strErrorMessage, "FenroDor for Windows", "OK", "Error", (Window)mainApplicationWindowObject);
                        }));
                        // Returning here skips the summary timer, the sync start and nulling of
                        // the request object.
                        return;
                    }
                }                

                // The config check runs for any non-empty response that did not end in logout.
                CheckConfigFileProp();
            }
            else
            {
                CheckConfigFileProp();
            }

            // The summary save timer and the sync process are started only after the config check,
            // and restarting is then cleared.
            SyncSummarySaveTimer.Start();
            // The sync is launched with the current site URL, session id and configured log level.
            Helper.StartFenroDorSync(CurrentSite.URL, CurrentSite.SessionID, DocUserConfig.document.LogLevel);
            restarting = false;
            // The selective sync grid is re-enabled through its own dispatcher, since this
            // callback may run off the UI thread.
            FileSyncHeader.SelectiveSyncGrid.Dispatcher.BeginInvoke(new Action(() => FileSyncHeader.SelectiveSyncGrid.IsEnabled = true));
            // The request object is cleared last, after all reads from its response data are done.
            req.nullifySoldaFenDataObject(req);
        }

        /// <summary>
        /// <para>Call Refresh Image Thumbnail in Thread</para>
        /// </summary>
        /// <param name="prefresh_previewURL_dataTable">DataTable</param>
        /// <param name="ISSearchCall">Search Flag</param>
        public void StartRefreshImageThumbnail_TeamsThread(DataTable prefresh_previewURL_dataTable, bool ISSearchCall)
        {
            try
            {
                // A still-running refresh thread is aborted, so only one thumbnail refresh for
                // teams runs at a time.
                if (TeamThread != null && TeamThread.IsAlive)
                    TeamThread.Abort();

                // The lambda captures the table and search flag; a null table makes the thread
                // finish without work.
                TeamThread = new System.Threading.Thread(() =>
                {
                    if (prefresh_previewURL_dataTable != null)
                        RefreshImageThumbnail_Teams(prefresh_previewURL_dataTable, ISSearchCall);
                });
                // STA apartment state lets the thread create WPF objects such as images during the
                // refresh.
                TeamThread.SetApartmentState(System.Threading.ApartmentState.STA);

                // The thread is started only while loggedInState is 1; otherwise it is created but
                // never run.
                if (Constants.loggedInState == 1)
                    TeamThread.Start();

            }
            catch (Exception ex)
            {
                // Creation or start failures are logged and the previous TeamThread reference is
                // not restored.
                Helper.WriteToLogFile("StartRefreshImageThumbnailThread" + ex.Message.ToString(), LoggingLevel.Exception);
            }
        }

        /// <summary>
        /// <para>procedure to start synchronization of files</para>
        /// </summary>
        public void StartSync()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StartSync();
            }
        }

        /// <summary>
        /// <para>Start Sync Animation</para>
        /// </summary>
        public void StartSyncAnimation()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StartSyncAnimation();
            }
        }

        /// <summary>
        /// <para>procedure to stop synchronization of files</para>
        /// </summary>
        /// <returns></returns>
        public Boolean StopSync(Boolean pause = false, Boolean updateSelectiveSync = false, Boolean IsSyncSummaryCheckClose = true)
        {
            Boolean isSuccess = false;
            if (mainFrameSync != null)
            {
                // The three flags pass straight through to the sync helper.
                isSuccess = mainFrameSync.StopSync(pause, updateSelectiveSync, IsSyncSummaryCheckClose);
            }
            // Returns false when there is no sync helper, the same value as an unsuccessful stop.
            return isSuccess;
        }

        /// <summary>
        /// This procedure is used to Unlink Sync
        /// </summary>
        /// <param name="windowObject">Main Application Window</param>
        public void unlinkSync(object windowObject)
        {
            if (mainFrameSync != null)
            {
                // The window object is handed to the sync helper, which uses it for any dialogs
                // during unlinking.
                mainFrameSync.UnlinkSync(windowObject);
            }
        }

        /// <summary>
        /// <para>Save user name and sync flag to document configuration</para>
        /// </summary>
        public void saveUserNameAndSyncFlagToDocumentConfig()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.saveUserNameAndSyncFlagToDocumentConfig();
            }
        }

        /// <summary>
        /// <para>Clear Sync folder</para>
        /// </summary>
        public void ClearSyncFolderListCompletely()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ClearSyncFolderListCompletely();
            }
        }

        /// <summary>
        /// <para>This proc is to check and clear any previous sync history (If any)</para>
        /// </summary>
        public void CheckAndClearPreviousSyncHistoryIfAny()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.CheckAndClearPreviousSyncHistoryIfAny();
            }
        }

        /// <summary>
        /// <para>Set Sync folder configured flag</para>
        /// </summary>
        public void setFenroDorSyncConfiguredFlag()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.setFenroDorSyncConfiguredFlag();
            }
        }

        /// <summary>
        /// <para>Market FenroDor as configured in global variable</para>
        /// </summary>
        public void SetFenroDorConfigured()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.SetFenroDorConfigured();
            }
        }

        /// <summary>
        /// <para>procedure to unlink sync</para>
        /// </summary>
        public void unlinkSyncFolder()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.unlinkSyncFolder();
            }
        }

        /// <summary>
        /// <para>Update Chat window mnu</para>
        /// </summary>
        /// <param name="strUserID"></param>
        /// <param name="isFollow"></param>
        public void updateChatWindowMenu(string strUserID, Boolean isFollow)
        {
            if (tabchatscreen != null)
            {
                ChatScreen chatScreen = null;
                for (int i = 0; i < tabchatscreen.ChatTabControl.Items.Count; i++)
                {
                    // The loop stops at the first matching one-to-one chat, so at most one tab's
                    // menu is changed.
                    TabItem tabitem = tabchatscreen.ChatTabControl.Items[i] as TabItem;
                    //This skips the #NEW# Tab Item
                    if (tabitem.DataContext != null && tabitem.DataContext.ToString() != "#NEW#")
                    {
                        // The "#NEW#" tab and tabs without a DataContext are skipped before the
                        // content is treated as a chat screen.
                        chatScreen = tabitem.Content as ChatScreen;
                        // Only conversations of type "chat" with the given user id match; group
                        // conversations with that user are left alone.
                        if (chatScreen.conversation != null && chatScreen.conversation.type == "chat" && chatScreen.conversation.userID == strUserID)
                        {
                            // When following, Follow is hidden and Create Group Conversation
                            // becomes the bottom menu item.
                            if (isFollow)
                            {
                                chatScreen.mnuFollow.Visibility = System.Windows.Visibility.Collapsed;
                                chatScreen.SetBottomMenuItem(chatScreen._mnuCreateGroupConversation);
                            }
                            else
                            {
                                // When not following, Create Group Conversation returns to a
                                // normal item and Follow is shown as the bottom item.
                                chatScreen.SetSimpleMenuItem(chatScreen._mnuCreateGroupConversation);
                                chatScreen.SetBottomMenuItem(chatScreen.mnuFollow);
                                chatScreen.mnuFollow.Visibility = System.Windows.Visibility.Visible;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// <para>Update Image Path in Master list</para>
        /// </summary>
        /// <param name="datarowparam"></param>
        /// <param name="URL"></param>
        /// <param name="IsSearchCall"></param>
        public void UpdateImageToMasterList_Teams(DataRow[] datarowparam, string URL, Boolean IsSearchCall)
        {

            // An empty row array does nothing; a null array throws before the try.
            if (datarowparam.Length > 0)
            {
                try
                {
                    foreach (DataRow datarow in datarowparam)
                    {
                        // Null rows are skipped. Each remaining row is updated by its own
                        // synchronous dispatcher call, so rows finish one after another on the UI
                        // thread.
                        if (datarow != null)
                        {
                            UpdateDelegate del = null;
                            // Dispatcher.Invoke blocks the calling thread until the UI thread has
                            // run this row's update.
                            this.Dispatcher.Invoke(del =
                            new UpdateDelegate(() =>
                            {
                                // The photo URL is stored in the row before the visibility check,
                                // so it is saved even when a default photo is kept.
                                datarow["chatPhoto"] = URL;
                                string chatColleagueID = datarow["chatColleagueID"].ToString();
                                try
                                {
                                    // Only a "FALSE" default-photo flag (any letter case) switches
                                    // the row to show the image grid instead of the placeholder.
                                    if (datarow["has_default_photo"].ToString().ToUpper() == "FALSE")
                                    {
                                        datarow["gridProfileImageVisibility"] = "Visible";
                                        datarow["gridProfilePlaceHolderVisibility"] = "Collapsed";

                                        // For search results, the compose window's team-member
                                        // autocomplete also gets the image, when that window
                                        // exists.
                                        if (IsSearchCall)
                                        {
                                            try
                                            {
                                                if (headertabUserControl != null && headertabUserControl.composewindow != null)
                                                    headertabUserControl.composewindow.SetImageSourcetoTeamMemberAutocomple(URL, chatColleagueID);
                                            }
                                            catch (Exception ex)
                                            {
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                }

                                //Code to update Teams In the Main window Section Start
                                foreach (var item in headertabUserControl.mnuUpdateTeam.Items)
                                {
                                    // Each menu's Tag holds two ids joined by '#'. For example,
                                    // "abc#123" gives group id "abc" and second id "123". A tag
                                    // without '#' makes index 1 throw, and the empty catch then
                                    // skips that item.
                                    try
                                    {
                                        MenuItem menuitem = item as MenuItem;
                                        string tag = menuitem.Tag.ToString();
                                        string[] arrMangoGroupID = tag.Split('#');
                                        string mangogroupid = arrMangoGroupID[1];
                                        string fenroDorGroupID = arrMangoGroupID[0].ToLower();

                                        // Only the first part of the tag is lowercased;
                                        // chatColleagueID is compared as stored.
                                        if (fenroDorGroupID == chatColleagueID)
                                        {
                                            System.Windows.Media.Imaging.BitmapImage bitimage = null;
                                            try
                                            {
                                                // If the photo URL cannot be loaded, the packaged
                                                // default group image is used instead.
                                                bitimage = Helper.GetBitmapImage(URL, UriKind.RelativeOrAbsolute);
                                            }
                                            catch (Exception oe)
                                            {
                                                bitimage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png", UriKind.RelativeOrAbsolute);
                                            }

                                            // The icon is a fixed 30 by 30 image scaled with
                                            // UniformToFill; the loop stops at the first matching
                                            // team.
                                            menuitem.Icon = new Image { Source = bitimage, Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }

                                //Code to update AskTeams In the Main window Section Start
                                foreach (var item in headertabUserControl.mnuAskQuestionToTeam.Items)
                                {
                                    // Same tag parsing and icon replacement for the Ask Question
                                    // menu; a failing item is skipped silently.
                                    try
                                    {
                                        MenuItem menuitem = item as MenuItem;
                                        string tag = menuitem.Tag.ToString();
                                        string[] arrMangoGroupID = tag.Split('#');
                                        string mangogroupid = arrMangoGroupID[1];
                                        string fenroDorGroupID = arrMangoGroupID[0].ToLower();

                                        if (fenroDorGroupID == chatColleagueID)
                                        {
                                            System.Windows.Media.Imaging.BitmapImage bitimage = null;
                                            try
                                            {
                                                bitimage = Helper.GetBitmapImage(URL, UriKind.RelativeOrAbsolute);
                                            }
                                            catch (Exception oe)
                                            {
                                                bitimage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png", UriKind.RelativeOrAbsolute);
                                            }

                                            menuitem.Icon = new Image { Source = bitimage, Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }

                                //Code to update Poll In the Main window Section Start
                                foreach (var item in headertabUserControl.mnuCreatePollInTeam.Items)
                                {
                                    // Same tag parsing and icon replacement for the Create Poll
                                    // menu, so all three team menus show the same image.
                                    try
                                    {
                                        MenuItem menuitem = item as MenuItem;
                                        string tag = menuitem.Tag.ToString();
                                        string[] arrMangoGroupID = tag.Split('#');
                                        string mangogroupid = arrMangoGroupID[1];
                                        string fenroDorGroupID = arrMangoGroupID[0].ToLower();

                                        if (fenroDorGroupID == chatColleagueID)
                                        {
                                            System.Windows.Media.Imaging.BitmapImage bitimage = null;
                                            try
                                            {
                                                bitimage = Helper.GetBitmapImage(URL, UriKind.RelativeOrAbsolute);
                                            }
                                            catch (Exception oe)
                                            {
                                                bitimage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png", UriKind.RelativeOrAbsolute);
                                            }

                                            menuitem.Icon = new Image { Source = bitimage, Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };
                                            break;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }));

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only exceptions that escape the per-row handlers reach this log, tagged with
                    // the URL being applied.
                    Helper.WriteToLogFile("UpdateImageToMasterList_Teams" + URL + "::" + ex.Message, LoggingLevel.Exception);
                }
            }
        }

        /// <summary>
        /// This method is to show success and error message on login window
        /// </summary>
        /// <param name="errorMessage">Message to check Login success or failed</param>
        public void UpdateLoginUI(string errorMessage)
        {
            // The login message is shown only when the login/logout helper exists.
            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.UpdateLoginUI(errorMessage);
            }
        }

        /// <summary>
        /// <para>Update Logout UI when network is not available</para>
        /// </summary>
        /// <param name="pstrErrorMessage">Error Message</param>
        public void UpdateLogoutUI(string pstrErrorMessage)
        {
            // Forwards to the helper's network-unavailable logout view.
            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.UpdateLogoutUI(pstrErrorMessage);
            }
        }

        /// <summary>
        /// This method update logout screan
        /// </summary>
        /// <param name="pstrErrorMessage"></param>
        public void LogoutUI(string pstrErrorMessage)
        {
            // Uses the helper's UpdateLogout, a different method from the one UpdateLogoutUI
            // calls.
            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.UpdateLogout(pstrErrorMessage);
            }
        }

        /// <summary>
        /// <para>Update Profile window mnu</para>
        /// </summary>
        /// <param name="strUserID"></param>
        /// <param name="isFollow"></param>
        public void updateProfileWindowMenu(string strUserID, Boolean isFollow)
        {
            // Only an open profile window for the same user id is updated; other profiles keep
            // their menu text.
            if (OtherUserProfileWindow != null && OtherUserProfileWindow._userid == strUserID)
            {
                string profile_label_singular = string.Empty;
                if (this.CurrentSite != null)
                {
                    if (!string.IsNullOrEmpty(this.CurrentSite.profile_label_singular))
                        profile_label_singular = this.CurrentSite.profile_label_singular;
                }
                // The header shows the action still available: "Unfollow" when already following,
                // "Follow" otherwise.
                if (isFollow)
                {
                    OtherUserProfileWindow.mnuFollow.Header = "Unfollow";
                }
                else
                {
                    OtherUserProfileWindow.mnuFollow.Header = "Follow";
                }
            }
        }

        /// <summary>
        /// This method is to update UI for Report A Problem
        /// </summary>
        public void UpdateReportAProblemUI()
        {
            // The message grid is hidden on every call, whether or not an error occurred.
            gridMessage.Visibility = Visibility.Collapsed;
            // A value of 1 comes from the catch path in ReportAProblem.
            if (errorInAttachingLogFile == 1)
            {
                string strLogFilePath = Helper.GetMangoSpringApplicationDataPath() + LOG_FOLDER;
                // The dialog uses the main application window as its owner.
                ConnectorHelper.ShowMessage("Unable to mail at this time. Please check if any Outlook dialog box is open or not. If open, please close it and try again.."
                              , resBundle.GetString("CommonResourceBundle", "str_dortevan")
                              , "OK", "Error", (Window)mainApplicationWindowObject);
                GoogleAnalyticsLogger.LogEvent("Global Actions", "Report a Problem", "Error in attaching log file");
            }
            // Resetting to 0 keeps a previous failure from being reported again on the next
            // successful attempt.
            errorInAttachingLogFile = 0;
        }

        /// <summary>
        /// <para>procedure to update successfull login UI</para>
        /// </summary>
        public void UpdateSuccessfullLoginUI()
        {
            try
            {
                if (updateUI_Login_Logout != null)
                {
                    // Exceptions thrown by the helper are logged here and not passed back to the
                    // caller.
                    updateUI_Login_Logout.UpdateSuccessfullLoginUI();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateSuccessfullLoginUI MainFram.cs ex::" + ex.Message, LoggingLevel.Exception);
            }
        }

        #endregion
    }
}
