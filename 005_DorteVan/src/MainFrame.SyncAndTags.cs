/*
 * Part of the main window control that handles server-pushed actions, network-retry UI, sync
 * setup, feed filters, mention tags, notification sounds and rewrites of the stored account
 * record. Server actions arrive off the UI thread and are marshalled onto the Dispatcher; any
 * timers they start hand off to logout or retry logic later. Most sync, push and notification-icon
 * calls are thin forwarders to mainFrameSync, mainFrame_Push_Socket or mainFrame_NotificationIcon,
 * and do nothing while that helper is null. Mention tags are combined from notification data and
 * the colleagues list into MentionTags, then cut down to one row per Id. Account changes are saved
 * by re-adding the whole AccountDocument with one or two fields replaced, then rebuilding
 * CurrentSite from it.
 */
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SeldaTra;
using System.Windows.Interop;
using System.Diagnostics;
using System.Windows.Shell;
using System.Timers;
using System.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Media.Effects;
using CefSharp.Wpf;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Windows.Markup;
using WinForms = System.Windows.Forms;
using System.Data.Common;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;


namespace DorteVan
{
    public partial class MainFrame : UserControl, INotifyPropertyChanged
    {
        #region MainFrame Socket Methods
        /// <summary>
        /// Switches the tray icon to its offline image; does nothing if the notification icon
        /// helper has not been created yet.
        /// </summary>
        public void setOfflineLogo()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setOfflineLogo();
            }
        }

        /// <summary>
        /// Online counterpart of setOfflineLogo, with the same null guard on the notification icon
        /// helper.
        /// </summary>
        public void SetOnlineLogo()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.SetOnlineLogo();
            }
        }

        /// <summary>
        /// Writes the same message to the main view's banner and, when the chat tab exists, to its
        /// copy, so both screens stay in step.
        /// </summary>
        public void setNetworkUnavailablityMessagesToTextBlock(string strMessage)
        {
            txtCantConnect.Text = strMessage;
            if (tabchatscreen != null)
            {
                tabchatscreen.txtCantConnect.Text = strMessage;
            }
        }

        /// <summary>
        /// Handles an action pushed by the server, keyed first by type and then by action; unknown
        /// pairs are ignored. Each handled case runs through Dispatcher.BeginInvoke because it
        /// touches UI elements and the caller may not be on the UI thread. A non-empty message is
        /// shown in a dialog before the action itself runs.
        /// </summary>
        public void processServerAction(string type, string action, string interval, string message)
        {
            if (type == "chat")
            {
                if (action == "reconnectAfter")
                {
                    // The interval is stored in Constants.SERVER_ACTION_SOCKET_INTERVAL, which
                    // startNetworkUnavailabilityTimer later passes to
                    // getNetworkTimerBasedOnLastMessageActivityTime to set the retry countdown.
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        Constants.SERVER_ACTION_SOCKET_INTERVAL = interval;
                        if (!string.IsNullOrEmpty(message))
                        {
                            ConnectorHelper.ShowMessage(message, "FenroDor for Windows", "OK", "GreenCheckMark", mainApplicationWindowObject);
                        }
                        Helper.WriteToLogFile("setting setOfflineLogo---processServerAction(): ", LoggingLevel.Status);
                        setOfflineLogo();
                        Helper.WriteToLogFile("-------server action SERVER_ACTION_RECONNECTAFTER calling showNetworkUnavailableGrid", LoggingLevel.Status);
                        // Shows the network-unavailable grid using the current isNetworkAvailable
                        // value, after the logo has been set to offline.
                        showNetworkUnavailableGrid(isNetworkAvailable);
                    }));
                }
            }
            if (type == "generic")
            {
                if (action == "showMsg")
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        if (!string.IsNullOrEmpty(message))
                        {
                            ConnectorHelper.ShowMessage(message, "FenroDor for Windows", "OK", "GreenCheckMark", mainApplicationWindowObject);
                        }
                    }));
                }
                else if (action == "relogin")
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        if (!string.IsNullOrEmpty(message))
                        {
                            ConnectorHelper.ShowMessage(message, "FenroDor for Windows", "OK", "GreenCheckMark", mainApplicationWindowObject);
                        }
                        // A relogin timer is created only when none is pending, so repeated
                        // relogin actions before it fires do not stack up extra logouts.
                        if (mobjClientReloginTimer == null)
                        {
                            mobjClientReloginTimer = new DispatcherTimer();
                            // The interval is read as whole seconds, so "30" gives a 30-second
                            // delay. A value that is not an integer makes Int32.Parse throw inside
                            // the dispatcher callback, and then no timer is created.
                            mobjClientReloginTimer.Interval = TimeSpan.FromSeconds(Int32.Parse(interval));
                            mobjClientReloginTimer.Tick += new EventHandler(mobjClientReloginTimer_Tick);
                            mobjClientReloginTimer.Start();
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Runs once for each relogin action. It stops and clears the timer before doing anything
        /// else, so a later relogin action can schedule a new one.
        /// </summary>
        private void mobjClientReloginTimer_Tick(object sender, EventArgs e)
        {
            mobjClientReloginTimer.Stop();
            mobjClientReloginTimer = null;
            // This flag is set before the logout is triggered, so the logout path can tell that
            // the server requested it.
            Constants.SERVER_ACTION_RELOGIN_FLAG = true;
            Helper.WriteToLogFile("calling mnuLogout_Click() from mobjClientReloginTimer_Tick----", LoggingLevel.Status);
            // Logs out by calling the footer's logout menu handler directly with null sender and
            // args.
            footerUserControl.mnuLogout_Click(null, null);

        }

        /// <summary>
        /// Acts only when the retry animation timer exists and is not already running, so a
        /// countdown in progress is never restarted.
        /// </summary>
        public void startNetworkUnavailabilityTimer()
        {
            if (showChatRetryTimeAnimationTimer != null && !showChatRetryTimeAnimationTimer.IsEnabled)
            {
                // After three or more retries the countdown ends: the unavailable grid is updated,
                // the retry text is cleared and the Retry link is enabled on both the main view
                // and the chat tab.
                if (retryConnectionTimer >= 3)
                {
                    Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from startNetworkUnavailabilityTimer", LoggingLevel.Status);
                    setGridNetworkUnavailableVisibilityBasedOnRetryTimer();
                    txtRetryTimer.Text = string.Empty;
                    hlinkRetry.IsEnabled = true;
                    if (tabchatscreen != null)
                    {
                        tabchatscreen.txtRetryTimer.Text = string.Empty;
                        tabchatscreen.hlinkRetry.IsEnabled = true;
                    }

                    txtRetryTimer.Text = string.Empty;
                    Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----5", LoggingLevel.Status);
                    showChatRetryTimeAnimationTimer.Stop();
                }
                else
                {
                    // With fewer than three retries, a new countdown length is derived from the
                    // server-supplied socket interval and the animation timer is started again.
                    NetworkRetryTimer = getNetworkTimerBasedOnLastMessageActivityTime(Constants.SERVER_ACTION_SOCKET_INTERVAL);
                    showChatRetryTimeAnimationTimer.Start();
                }
            }
        }
        #endregion

        #region Sync Connector

        /// <summary>
        /// Passes the link-sync API response to the sync helper; the response is dropped if no sync
        /// helper exists.
        /// </summary>
        public void OnCallLinkSyncApiResponse(object sender)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.OnCallLinkSyncApiResponse(sender);
            }
        }
        #endregion
        #region UnlinkAndLink
        /// <summary>
        /// Forwards the unlink-then-relink response to the sync helper under the same null guard.
        /// </summary>
        public void OnCallUnLinkSyncApiReLinkResponse(object sender)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.OnCallUnLinkSyncApiReLinkResponse(sender);
            }
        }
        #endregion
        #region ReLinkSync
        /// <summary>
        /// Asks the sync helper to relink sync; nothing happens while mainFrameSync is null.
        /// </summary>
        internal void ReLinkSync()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ReLinkSync();
            }
        }
        #endregion

        #region DomainMethods
        /// <summary>
        /// Returns only the host part of the current site URL. It returns an empty string when
        /// there is no site or URL, or when parsing throws, in which case the exception message is
        /// logged.
        /// </summary>
        public string Getdomainname()
        {
            try
            {
                if (CurrentSite != null && CurrentSite.URL != null && CurrentSite.URL != string.Empty)
                {
                    string site_url = CurrentSite.URL;
                    Uri myUri = null;
                    if (site_url.StartsWith("http"))
                    {
                        myUri = new Uri(site_url);
                    }
                    else
                    {
                        site_url = "https://" + site_url;
                        myUri = new Uri(site_url);
                    }

                    string hostName = string.Empty;
                    if (myUri.Host != null)
                    {
                        hostName = myUri.Host;
                    }
                    return hostName;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Getdomainname = " + ex.Message, LoggingLevel.Status, null, true);
            }
            return string.Empty;
        }

        public void setPremiumAccountFeaturesOnDomainPlanChange()
        {

        }
        #endregion

        #region FeedFilterOptions
        /// <summary>
        /// Sets the feed filter, ticks the matching header menu item, optionally reloads the feed
        /// and saves the choice. The paging counters are reset first so the next load is not offset
        /// by rows counted under the old filter.
        /// </summary>
        public void setNotificationFilterOption(int pFilterOption, bool prefreshUI)
        {
            NotificationControl.MyFeedsCount = 0;
            NotificationControl.lintFinalRowCount = 0;
            NotificationControl.selectedFilter = pFilterOption;
            // Mapping: 0 All, 1 Primary, 2 Secondary, 3 Mentions, 4 Pinned, 5 Direct Message.
            // Exactly one item is checked. A value outside 0–5 leaves the menu ticks as they were
            // but is still stored and saved.
            switch (NotificationControl.selectedFilter)
            {
                case 0:
                    notificationheaderControl.mnuAllFeeds.IsChecked = true;
                    notificationheaderControl.mnuPrimaryFeed.IsChecked = false;
                    notificationheaderControl.mnuSecondaryFeed.IsChecked = false;
                    notificationheaderControl.mnuMentionsFeed.IsChecked = false;
                    notificationheaderControl.mnuDirectMessage.IsChecked = false;
                    notificationheaderControl.mnuPinnedFeed.IsChecked = false;
                    break;
                case 1:
                    notificationheaderControl.mnuAllFeeds.IsChecked = false;
                    notificationheaderControl.mnuPrimaryFeed.IsChecked = true;
                    notificationheaderControl.mnuSecondaryFeed.IsChecked = false;
                    notificationheaderControl.mnuMentionsFeed.IsChecked = false;
                    notificationheaderControl.mnuDirectMessage.IsChecked = false;
                    notificationheaderControl.mnuPinnedFeed.IsChecked = false;
                    break;
                case 2:
                    notificationheaderControl.mnuAllFeeds.IsChecked = false;
                    notificationheaderControl.mnuPrimaryFeed.IsChecked = false;
                    notificationheaderControl.mnuSecondaryFeed.IsChecked = true;
                    notificationheaderControl.mnuMentionsFeed.IsChecked = false;
                    notificationheaderControl.mnuDirectMessage.IsChecked = false;
                    notificationheaderControl.mnuPinnedFeed.IsChecked = false;
                    break;
                case 3:
                    notificationheaderControl.mnuAllFeeds.IsChecked = false;
                    notificationheaderControl.mnuPrimaryFeed.IsChecked = false;
                    notificationheaderControl.mnuSecondaryFeed.IsChecked = false;
                    notificationheaderControl.mnuMentionsFeed.IsChecked = true;
                    notificationheaderControl.mnuDirectMessage.IsChecked = false;
                    notificationheaderControl.mnuPinnedFeed.IsChecked = false;
                    break;
                case 5:
                    notificationheaderControl.mnuAllFeeds.IsChecked = false;
                    notificationheaderControl.mnuPrimaryFeed.IsChecked = false;
                    notificationheaderControl.mnuSecondaryFeed.IsChecked = false;
                    notificationheaderControl.mnuMentionsFeed.IsChecked = false;
                    notificationheaderControl.mnuDirectMessage.IsChecked = true;
                    notificationheaderControl.mnuPinnedFeed.IsChecked = false;
                    break;
                case 4:
                    notificationheaderControl.mnuAllFeeds.IsChecked = false;
                    notificationheaderControl.mnuPrimaryFeed.IsChecked = false;
                    notificationheaderControl.mnuSecondaryFeed.IsChecked = false;
                    notificationheaderControl.mnuMentionsFeed.IsChecked = false;
                    notificationheaderControl.mnuDirectMessage.IsChecked = false;
                    notificationheaderControl.mnuPinnedFeed.IsChecked = true;
                    break;

            }
            // On refresh the last-updated marker is cleared and the feed is requested again with
            // that empty marker and offset 0.
            if (prefreshUI)
            {
                NotificationControl.lastFeed_updated_at = string.Empty;
                NotificationControl.IsReadUnreadNotification = true;
                NotificationControl.ShowMangoNotificationFeedTab(string.Empty, 0, NotificationControl.lastFeed_updated_at);
            }
            // The filter is persisted in every case, with or without a refresh, so the same filter
            // is chosen again next time.
            DocUserConfig.document.lastFeedFilterSelected = pFilterOption;
        }
        #endregion

        internal void SetDomainPlanAndPremuiumAccount(FenroDorCommons.Model.Inbox.RootObject inboxDataRootObject)
        {

        }

        #region SyncMethods
        /// <summary>
        /// Returns true when there is no sync helper, so callers treat a missing helper as "nothing
        /// to fix"; otherwise it returns the helper's result.
        /// </summary>
        public bool CheckAndSetSyncFolderPathIfNotExist()
        {
            bool result = true;
            if (mainFrameSync != null)
            {
                result = mainFrameSync.CheckAndSetSyncFolderPathIfNotExist();
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Mention data taken from notifications. MergeMentionTagsData reads its rows through the
        /// columns "id", "mention" and "human_mention".
        /// </summary>
        public DataTable MentionTagsFromNotifications { get; set; }
        /// <summary>
        /// Combined mention list with the Id, UserMention and HumanMention columns from
        /// CreateMentionTagsTable, filled from both notifications and colleagues.
        /// </summary>
        public DataTable MentionTags { get; set; }

        #region FeedNotificationSetting
        /// <summary>
        /// Forwards the push-on-desktop feed setting to the push socket helper if one exists.
        /// </summary>
        public void setPushOnDesktopFeedNotificationSetting(bool flag)
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.setPushOnDesktopFeedNotificationSetting(flag);
            }
        }

        /// <summary>
        /// Passes the push-on-desktop API response to the push socket helper under the same null
        /// guard.
        /// </summary>
        public void OnSetPushOnDesktopAPIResponse(object sender)
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.OnSetPushOnDesktopAPIResponse(sender);
            }
        }
        #endregion

        #region Sync
        /// <summary>
        /// Hands the web-selected pending folders to the sync helper; ignored when mainFrameSync is
        /// null.
        /// </summary>
        public void AddFolderToSyncFromWeb(string pSyncParameter, System.Data.DataTable pendingFoldersFromWeb)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.AddFolderToSyncFromWeb(pSyncParameter, pendingFoldersFromWeb);
            }
        }

        /// <summary>
        /// Starts the sync update via the sync helper, passing through the confirmation and
        /// root-folder choices along with the pending folder table.
        /// </summary>
        public void StartUpdate(bool onSuccessConfirmation, bool rooFolderSelected, string pSyncParameter, System.Data.DataTable pendingFoldersFromWeb)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StartUpdate(onSuccessConfirmation, rooFolderSelected, pSyncParameter, pendingFoldersFromWeb);
            }
        }

        /// <summary>
        /// Forwards the "folder marked synched" response to the sync helper.
        /// </summary>
        public void OnMarkFolderSynchedResponse(object sender)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.OnMarkFolderSynchedResponse(sender);
            }
        }

        /// <summary>
        /// Asks the sync helper to open the sync folder; nothing happens while mainFrameSync is
        /// null.
        /// </summary>
        public void doOpenFenroDorSyncfolderActivity()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.doOpenFenroDorSyncfolderActivity();
            }
        }

        /// <summary>
        /// Sends a link-sync request tagged "SyncSetup" for this computer's sync ID. The reply
        /// comes back through OnCallLinkSyncApiSyncSetupResponse, which is subscribed just before
        /// the call. CurrentSite must be set, because its URL is read here.
        /// </summary>
        public void checkedSyncSuccessfullorNot()
        {

            FenroDorJsonConnector mobjConnector = new FenroDorJsonConnector(CurrentSite.URL);
            mobjConnector.CallLinkSyncApiSyncSetupResponseEvent += new FenroDorJsonConnector.NotifyCallLinkSyncApiSyncSetupResponseEvent(OnCallLinkSyncApiSyncSetupResponse);
            mobjConnector.CallLinkSyncApi(Constants.SYNC_COMPUTER_UNIQUE_ID, "SyncSetup");
        }

        /// <summary>
        /// Receives the SyncSetup reply and passes it to the sync helper.
        /// </summary>
        public void OnCallLinkSyncApiSyncSetupResponse(object sender)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.OnCallLinkSyncApiSyncSetupResponse(sender);
            }
        }

        #region UpdateUI

        /// <summary>
        /// Finishes sync setup when the result text is exactly "success"; any other text is shown
        /// to the user as an error dialog. On success it prepares the sync folder, places the
        /// getting-started PDF and the exclude list, opens the folder, and then refreshes the sync
        /// UI and taskbar icon.
        /// </summary>
        public void UpdateUI(string pstrErrorMessage)
        {
            if (pstrErrorMessage == "success")
            {
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Resuming";
                SetNotificationIcon("Sync Resuming");
                isDisableSyncCheckBoxSelected = false;

                if (!isDisableSyncCheckBoxSelected)
                {

                    // If creating the sync folder fails, CheckAndSetSyncFolderPathIfNotExist is
                    // asked to check or set the folder path instead of letting the exception
                    // escape.
                    if (!Directory.Exists(SeldaTra.Constants.FENRODORSYNCFOLDERPATH))
                    {
                        try
                        {
                            Directory.CreateDirectory(SeldaTra.Constants.FENRODORSYNCFOLDERPATH);
                        }
                        catch (Exception)
                        {
                            CheckAndSetSyncFolderPathIfNotExist();
                        }
                    }
                    try
                    {
                        // The getting-started PDF is copied only when the source file exists. An
                        // existing copy is overwritten only when the two file sizes differ, so a
                        // changed file of the same size is not replaced. Copy errors are logged
                        // and setup continues.
                        if (System.IO.File.Exists(Constants.STR_GETTING_STARTED_FILE_PATH))
                        {
                            string destvideoPath = Constants.FENRODORSYNCFOLDERPATH + "\\Getting started with Sync.pdf";
                            if (!File.Exists(destvideoPath))
                            {
                                File.Copy(Constants.STR_GETTING_STARTED_FILE_PATH, destvideoPath);
                            }
                            else
                            {
                                FileInfo srcfileinfo = new FileInfo(Constants.STR_GETTING_STARTED_FILE_PATH);
                                FileInfo destfileinfo = new FileInfo(destvideoPath);
                                if (srcfileinfo.Length != destfileinfo.Length)
                                {
                                    File.Copy(Constants.STR_GETTING_STARTED_FILE_PATH, destvideoPath, true);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("FenroDorSync ex_" + ex.Message, LoggingLevel.Status, null, true);
                    }

                    // The exclude list is written only when missing, creating its config folder
                    // first if needed, so an existing list is never overwritten.
                    string filePath = Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\sync-exclude.lst";
                    if (!File.Exists(filePath))
                    {
                        if (!Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                        {
                            Directory.CreateDirectory(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH);
                        }
                        using (StreamWriter sw = File.CreateText(filePath))
                        {
                            sw.WriteLine("]Sync-Readme.pdf");
                            sw.Flush();
                            sw.Dispose();
                        }
                    }

                    // Opens the sync folder, then marks sync as configured before the refresh,
                    // summary and taskbar-icon calls.
                    Helper.StartProcess(Constants.FENRODORSYNCFOLDERPATH);
                    isFenroDorSyncConfigured = true;
                    refreshAfterSyncOpration(false);
                    OpensyncSummary();
                    SetSyncTaskBarIconVisible(true);
                }
            }
            else
            {
                ConnectorHelper.ShowMessage(pstrErrorMessage, "FenroDor for Windows", "OK", "Error", mainApplicationWindowObject);
            }
        }
        #endregion
        #region PendingSync
        /// <summary>
        /// Asks the sync helper to fetch folders still waiting to sync after login; nothing happens
        /// if there is no helper.
        /// </summary>
        public void FetchPendingSyncFoldersAfterLogin()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.FetchPendingSyncFoldersAfterLogin();
            }
        }

        /// <summary>
        /// Passes the pending-sync-folders response to the sync helper.
        /// </summary>
        public void onGetPendingSyncFoldersList(object sender)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.onGetPendingSyncFoldersList(sender);
            }
        }
        #endregion
        #endregion
        #region ResetValue
        /// <summary>
        /// Stores a new password by re-adding the current account record with every field copied
        /// from it except the password. The cookie and session ID come from the current Constants
        /// values, not from the stored record.
        /// </summary>
        public void saveNewPassword(string password)
        {
            AccountConfiguration mobjAccountConfiguration = new AccountConfiguration();

            AccountDocument currentAccount = mobjAccountConfiguration.GetDocumentDetails();

            if (currentAccount != null)
            {
                mobjAccountConfiguration.Add(currentAccount.pstrName,
                                             currentAccount.pstrURL,
                                             currentAccount.pstrUserID,
                                             password,
                                             currentAccount.pstrDomain,
                                             currentAccount.pstrAuthenticationKey,
                                             currentAccount.pintRank,
                                             currentAccount.pblnStatus,
                                             currentAccount.pblnisAD,
                                             currentAccount.pblnIsInviteSetting,
                                             currentAccount.pblnemployeeInvitFlag,
                                             currentAccount.pblnemployeeModeratorFlag,
                                             Constants.COOKIE,
                                             currentAccount.pblnisFenroDorite,
                                             currentAccount.puserPhoto,
                                             currentAccount.pUserName,
                                             currentAccount.pUserPrimaryID,
                                             Constants.SESSION_ID,
                                             currentAccount.ppushURL,
                                             currentAccount.EmailID,
                                             currentAccount.userType,
                                             currentAccount.domain_email_name,
                                             currentAccount.domain_plan,
                                             currentAccount.domainenable_sync,
                                             currentAccount.has_default_photo,
                                             currentAccount.userenable_sync, currentAccount.psecondaryPushUrl, currentAccount.lastSuccessPushURL, currentAccount.ISPremiumAccount, currentAccount.pstrUsersDomainURLS, currentAccount.domain_setting_delete_chat, currentAccount.domain_setting_delete_team,
                                             currentAccount.domain_enable_messages,
                                             currentAccount.domain_enable_poll, currentAccount.domain_enable_question, currentAccount.enable_status_update, currentAccount.profile_label_singular, currentAccount.profile_label_plural, currentAccount.msg_settings, currentAccount.huddle_enabled, currentAccount.storage_location, currentAccount.user_logged_into_box);
            }
            // CurrentSite is rebuilt from the loaded account document after the save. The new
            // password is then passed to the login control when it exists.
            CurrentSite = GetSite(currentAccount);
            if (loginUserControl.oC_UC_Login != null)
            {
                loginUserControl.oC_UC_Login.SetNewPassword(password);
            }
        }
        #endregion

        #region ServerKillActivity
        /// <summary>
        /// Starts a repeating 10-second timer (1000 × 10 ms) that ends FenroDorSync processes. It
        /// does nothing if such a timer already exists, so repeated calls do not create a second
        /// timer.
        /// </summary>
        public void StartKillFenroDorSyncJob()
        {
            if (mobjKillFenroDorSyncTimer == null)
            {
                mobjKillFenroDorSyncTimer = new System.Timers.Timer();
                mobjKillFenroDorSyncTimer.Elapsed += new ElapsedEventHandler(mobjKillFenroDorSyncTimer_Tick);
                mobjKillFenroDorSyncTimer.Interval = 1000 * 10;
                mobjKillFenroDorSyncTimer.Start();
            }
        }

        /// <summary>
        /// Stops and clears the kill timer, then empties the shared FenroDorSync event queue under
        /// its lock. The lock stops a reader on another thread from seeing a half-cleared list.
        /// Exceptions from the clear are swallowed.
        /// </summary>
        public void StopKillFenroDorSyncsJob()
        {
            if (mobjKillFenroDorSyncTimer != null)
            {
                mobjKillFenroDorSyncTimer.Enabled = false;
                mobjKillFenroDorSyncTimer.Stop();
                
            }
            // Set to null even when already null so the next StartKillFenroDorSyncJob creates a new
            // timer.
            mobjKillFenroDorSyncTimer = null;

            try
            {
                lock (Constants.FenroDorSync_Events)
                {
                    Constants.FenroDorSync_Events.Clear();
                }

            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, because System.Timers.Timer does not use the Dispatcher.
        /// It kills each FenroDorSync process after a 3-second wait. The finally block always stops
        /// the job, so the timer does its work only once. The catch path also stops it, which is
        /// harmless because the stop method guards against null.
        /// </summary>
        private void mobjKillFenroDorSyncTimer_Tick(object sender, ElapsedEventArgs e)
        {
            try
            {
                Process[] objProcess = Process.GetProcessesByName("FenroDorSync");
                foreach (Process p in objProcess)
                {
                    if (p.ProcessName == "FenroDorSync")
                    {
                        Thread.Sleep(3000);
                        p.Kill();
                        Helper.WriteToLogFile("Sent quit to Kill FenroDorSync.exe - mobjKillFenroDorSyncTimer_Tick", LoggingLevel.Debug);
                    }
                }
            }
            catch (Exception)
            {
                this.StopKillFenroDorSyncsJob();
            }
            finally
            {
                this.StopKillFenroDorSyncsJob();
            }
        }
        #endregion

        #region TagListHashTagMethods

        /// <summary>
        /// Requests the hashtag list from the current site, or from Constants.CURRENT_URL when
        /// there is no site. No request is sent if neither gives a URL. The reply goes to
        /// onGetHashTagList.
        /// </summary>
        public void FetchHashTagList()
        {
            try
            {
                string siteURL = string.Empty;

                if (CurrentSite != null)
                {
                    siteURL = this.CurrentSite.URL;
                }
                else if (!string.IsNullOrEmpty(Constants.CURRENT_URL))
                { siteURL = Constants.CURRENT_URL; }

                if (!string.IsNullOrEmpty(siteURL))
                {
                    FenroDorJsonConnector mobjFenroDorJsonConnector = null;
                    mobjFenroDorJsonConnector = new FenroDorJsonConnector(siteURL);
                    mobjFenroDorJsonConnector.HashTagResponseEvent += new FenroDorJsonConnector.NotifyHashTagResponseEvent(onGetHashTagList);


                    mobjFenroDorJsonConnector.GetHashTagList();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FetchPendingSyncFoldersAfterLogin Ex_" + ex.Message.ToString(), LoggingLevel.Status, null, true);
            }
        }

        /// <summary>
        /// Handles the hashtag reply on the UI thread. It reads the response JSON into a DataSet
        /// through the connector and then releases the callback object's data. Errors are logged.
        /// </summary>
        public void onGetHashTagList(object sender)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    SoldaFen objCallBack = (SoldaFen)sender;
                    objCallBack.mobjConnector.PendingSyncFoldersResponseEvent -= new FenroDorJsonConnector.NotifyPendingSyncFoldersResponseEvent(onGetPendingSyncFoldersList);

                    string mstrJSONData = objCallBack.requestData.strResponse;
                    DataSet myDataSet = objCallBack.mobjConnector.GetDataSetFromJSON(mstrJSONData);

                    objCallBack.nullifySoldaFenDataObject(objCallBack);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("onGetPendingSyncFoldersList Ex2_" + ex.Message.ToString(), LoggingLevel.Status, null, true);
                }
            }));
        }
        #endregion

        #region MentionTags

        /// <summary>
        /// Appends every colleague mention row to MentionTags, then keeps one row per Id.
        /// IsColleaguesMentionDataMerged becomes true only when colleague rows were actually added,
        /// so MergeMentionTagsData will try the merge again later if the list was empty.
        /// </summary>
        public void MergeColleaguesTableData()
        {
            this.IsColleaguesMentionDataMerged = false;
            DataTable tblColleagues = chatColleaguesListControl.ColleaguesTableForMentions;
            if (tblColleagues != null && tblColleagues.Rows.Count > 0 && MentionTags != null)
            {
                foreach (DataRow dr in tblColleagues.AsEnumerable())
                {
                    DataRow nr = MentionTags.NewRow();
                    // Colleague rows use the lowercase source columns "id", "user_mention" and
                    // "human_mention", mapped onto the Id, UserMention and HumanMention columns.
                    nr["Id"] = dr["id"];
                    nr["UserMention"] = dr["user_mention"];
                    nr["HumanMention"] = dr["human_mention"];
                    MentionTags.Rows.Add(nr);
                }
                this.IsColleaguesMentionDataMerged = true;
            }

            // Grouping by Id keeps the first row seen, so rows already in the table win over
            // colleague rows added later. For example, Ids 7, 7, 9 reduce to the first 7 and 9.
            // The row count is checked first because CopyToDataTable throws when it has no rows.
            if (MentionTags.Rows.Count > 0)
            {
                MentionTags = MentionTags.AsEnumerable()
                             .GroupBy(r => r.Field<string>("Id"))
                             .Select(g => g.First())
                             .CopyToDataTable();
            }
        }

        /// <summary>
        /// Builds MentionTags from notification mentions, removes duplicate Ids, and then merges
        /// colleagues if that has not succeeded yet. The table is created on first use, so the
        /// method can be called before any mention data exists.
        /// </summary>
        public void MergeMentionTagsData()
        {
            if (MentionTags == null)
            {
                MentionTags = CreateMentionTagsTable();
            }

            if (MentionTagsFromNotifications != null && MentionTagsFromNotifications.Rows.Count > 0)
            {
                foreach (DataRow dr in MentionTagsFromNotifications.AsEnumerable())
                {
                    // The Id is quoted for the DataTable filter, and any single quote is doubled,
                    // so an Id like O'Neil becomes 'O''Neil' and does not break the expression.
                    // Only Ids not already present are added.
                    DataRow[] drlist = MentionTags.Select("Id='" + dr["id"].ToString().Replace("'", "''") + "'");
                    if (drlist.Count() == 0)
                    {
                        DataRow nr = MentionTags.NewRow();
                        nr["Id"] = dr["id"].ToString();
                        nr["UserMention"] = dr["mention"].ToString();
                        nr["HumanMention"] = dr["human_mention"].ToString();
                        MentionTags.Rows.Add(nr);
                    }
                }
            }

            // This second dedupe also covers duplicates that existed in MentionTags before this
            // call. Any failure here is swallowed, and the table keeps its previous contents.
            try
            {
                if (MentionTags.Rows.Count > 0)
                {
                    MentionTags = MentionTags.AsEnumerable()
                                 .GroupBy(r => r.Field<string>("Id"))
                                 .Select(g => g.First())
                                 .CopyToDataTable();
                }
            }
            catch (Exception)
            {

            }

            if (!this.IsColleaguesMentionDataMerged)
            {
                MergeColleaguesTableData();
            }
        }


        /// <summary>
        /// Creates an empty mention table with three string columns, Id, UserMention and
        /// HumanMention, which every merge step writes into.
        /// </summary>
        public DataTable CreateMentionTagsTable()
        {

            DataTable dt = new DataTable
            {
                Columns =
                {
                    { "Id", typeof(string) },
                    { "UserMention", typeof(string)},
                    { "HumanMention", typeof(string)}
                }
            };
            return dt;
        }
        #endregion

        #region StopSync
        /// <summary>
        /// Asks the sync helper to stop syncing; ignored when mainFrameSync is null.
        /// </summary>
        public void StopSyncOnRequest()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StopSyncOnRequest();
            }
        }
        #endregion


        #region UpdateMessageReadCount
        /// <summary>
        /// Adds one to the unread count shown in the inbox header, on the UI thread. Empty text
        /// counts as 0, so "" becomes "1" and "4" becomes "5". Text that is not a number throws;
        /// the exception is caught and logged, and the count is left unchanged.
        /// </summary>
        internal void SetInboxHeaderIncreaseCount()
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    int uCount = 0;
                    if (headertabUserControl.UnreadMessagesCount.Text != string.Empty)
                    {
                        uCount = Convert.ToInt32(headertabUserControl.UnreadMessagesCount.Text);
                    }
                    uCount = uCount + 1;
                    SetInboxHeaderUnreadMessagesCount(uCount + string.Empty);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("onGetPendingSyncFoldersList Ex3_" + ex.Message.ToString(), LoggingLevel.Status, null, true);
                }
            }));
        }
        #endregion

        /// <summary>
        /// Saves the private and team chat settings from the first row of the response into the
        /// stored account. It does this only when both columns are present. An empty table makes
        /// Rows[0] throw, which is caught and logged.
        /// </summary>
        public void SetMessageSettings(System.Data.DataTable ms_response)
        {
            try
            {
                string private_chat_setting = string.Empty;
                string team_chat_setting = string.Empty;
                if (ms_response.Columns.Contains("private_chat_setting") && ms_response.Columns.Contains("team_chat_setting"))
                {
                    private_chat_setting = ms_response.Rows[0]["private_chat_setting"].ToString();
                    team_chat_setting = ms_response.Rows[0]["team_chat_setting"].ToString();

                    AccountConfiguration account = new AccountConfiguration();
                    AccountDocument currentAccount = account.GetDocumentDetails();
                    // The record is re-added with all stored fields except two: the private and
                    // team chat settings go into the argument slots that saveNewPassword fills
                    // with domain_setting_delete_chat and domain_setting_delete_team.
                    account.Add(currentAccount.pstrName,
                                                 currentAccount.pstrURL,
                                                 currentAccount.pstrUserID,
                                                 currentAccount.pstrPassword,
                                                 currentAccount.pstrDomain,
                                                 currentAccount.pstrAuthenticationKey,
                                                 currentAccount.pintRank,
                                                 currentAccount.pblnStatus,
                                                 currentAccount.pblnisAD,
                                                 currentAccount.pblnIsInviteSetting,
                                                 currentAccount.pblnemployeeInvitFlag,
                                                 currentAccount.pblnemployeeModeratorFlag,
                                                 Constants.COOKIE,
                                                 currentAccount.pblnisFenroDorite,
                                                 currentAccount.puserPhoto,
                                                 currentAccount.pUserName,
                                                 currentAccount.pUserPrimaryID,
                                                 Constants.SESSION_ID,
                                                 currentAccount.ppushURL,
                                                 currentAccount.EmailID,
                                                 currentAccount.userType,
                                                 currentAccount.domain_email_name,
                                                 currentAccount.domain_plan,
                                                 currentAccount.domainenable_sync,
                                                 currentAccount.has_default_photo,
                                                 currentAccount.userenable_sync, currentAccount.psecondaryPushUrl, currentAccount.lastSuccessPushURL, currentAccount.ISPremiumAccount, currentAccount.pstrUsersDomainURLS, private_chat_setting, team_chat_setting,

                                                currentAccount.domain_enable_messages,
                                                currentAccount.domain_enable_poll, currentAccount.domain_enable_question, currentAccount.enable_status_update, currentAccount.profile_label_singular, currentAccount.profile_label_plural, currentAccount.msg_settings, currentAccount.huddle_enabled, currentAccount.storage_location, currentAccount.user_logged_into_box);

                    // CurrentSite is refreshed from the account document once the save is done.
                    CurrentSite = GetSite(currentAccount);


                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetMessageSettings Ex_" + ex.Message.ToString(), LoggingLevel.Status, null, true);
            }
        }

        #region TogglePlayback
        /// <summary>
        /// Plays or stops the preview sound for a notification kind: "chat", "groupchat", "Feed",
        /// or anything else, which is treated as presence. A sound setting of 0 selects the shared
        /// default player; any other value selects that kind's own player.
        /// </summary>
        public void TogglePlayback(string type)
        {
            AudioPlayer mAudioPlayer = null;
            if (type == "chat")
            {
                if (DocUserConfig.document.soundPrivateChat == 0)
                {
                    mAudioPlayer = this.mainApplicationWindowObject.m_AudioPlayerDefault;
                }
                else
                {
                    mAudioPlayer = this.mainApplicationWindowObject.m_AudioPlayerPrivateChat;
                }

            }
            else if (type == "groupchat")
            {
                if (DocUserConfig.document.soundTeamChat == 0)
                {
                    mAudioPlayer = this.mainApplicationWindowObject.m_AudioPlayerDefault;
                }
                else
                {
                    mAudioPlayer = this.mainApplicationWindowObject.m_AudioPlayerTeamChat;
                }
            }
            else if (type == "Feed")
            {
                if (DocUserConfig.document.soundFeedNotification == 0)
                {
                    mAudioPlayer = this.mainApplicationWindowObject.m_AudioPlayerDefault;
                }
                else
                {
                    mAudioPlayer = this.mainApplicationWindowObject.m_AudioPlayerFeedNotification;
                }
            }
            else
            {
                if (DocUserConfig.document.soundPresenceNotification == 0)
                {
                    mAudioPlayer = this.mainApplicationWindowObject.m_AudioPlayerDefault;
                }
                else
                {
                    mAudioPlayer = this.mainApplicationWindowObject.m_AudioPlayerPresenceNotification;
                }
            }

            // Acts as a toggle: a player that is already playing is stopped, otherwise it starts.
            // Pressing twice therefore stops the preview.
            if (mAudioPlayer.IsPlaying)
            {
                mAudioPlayer.Stop();
            }
            else
            {
                mAudioPlayer.Play();
            }
        }
        #endregion
        #region NotificationSoundSetting

        /// <summary>
        /// Asks the notification icon helper to reload the private chat sound files; skipped if the
        /// helper is null.
        /// </summary>
        public void setPrivateChatSoundFiles()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setPrivateChatSoundFiles();
            }
        }

        /// <summary>
        /// Reloads the team chat sound files through the notification icon helper under the same
        /// null guard.
        /// </summary>
        public void setTeamChatSoundFiles()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setTeamChatSoundFiles();
            }
        }

        /// <summary>
        /// Reloads the feed notification sound files through the notification icon helper.
        /// </summary>
        public void setFeedNotificationSoundFiles()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setFeedNotificationSoundFiles();
            }
        }

        /// <summary>
        /// Reloads the presence notification sound files through the notification icon helper.
        /// </summary>
        public void setPresenceNotificationSoundFiles()
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.setPresenceNotificationSoundFiles();
            }
        }
        #endregion

        #region presenceChangedNotification

        /// <summary>
        /// Forwards a presence change (user ID, status text, display name) to the notification icon
        /// helper so it can show a tray notice.
        /// </summary>
        public void ShowPresenceNotifyIcon(string puserID, string pstatusText, string pstruserName)
        {
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.ShowPresenceNotifyIcon(puserID, pstatusText, pstruserName);
            }
        }
        #endregion
    }
}
