/*
 * Runs the startup sequence for MainFrame once its Loaded event fires. It registers a power-mode
 * handler and then calls a fixed chain of init steps, which copy settings from
 * DocUserConfig.document into fields and into the static Constants class, point child controls
 * back at this frame, resolve CurrentSite, configure sync, start timers and load sync history,
 * emojis and sounds. Order matters: InitFromDocUserConfig can fill CurrentSite, and
 * InitFfromCurrentSite, the premium-menu check and later steps read it. Most steps catch and log
 * their own exceptions so later steps still run. The remaining members mostly forward to helper
 * objects and do nothing when that helper is null, and two of them empty the colleague tables
 * under a lock on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Media;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using SeldaTra;
using Binding = System.Windows.Data.Binding;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for MainFrame.xaml
    /// </summary>
    public partial class MainFrame : UserControl, INotifyPropertyChanged
    {
        #region Mainframe_Loaded
        /// <summary>
        /// Handler for the control's Loaded event. The power-mode subscription sits outside the try
        /// block, so it stays registered even when a later init step throws into the outer catch.
        /// </summary>
        public void Mainframe_Loaded(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            try
            {

                // Fills smileyMapping from the emoji map file, but only when that file exists;
                // loadEmojis near the end reads the same file again to build EMOJITABLE.
                loadSmileyList();

                // Forwards to mainFrame_OfficePlugin and is skipped when that helper is null.
                Check_Outlook_OS_Settings();

                #region Init Constants

                // Sets the machine identifiers, the sync folder paths and the ignore list in
                // Constants from the stored sync folder setting.
                InitConstants();

                #endregion


                #region FirstTimeCheck

                // The one-time first-run block runs here, before CurrentSite is resolved, so the
                // cookie it logs reflects whatever Constants.COOKIE held at this point.
                CheckFirstTimeValue();

                #endregion

                #region load Special Event DateDictionary
                loadSpeicalEventDateDictionary();
                #endregion

                #region Setting Office Plugin Values On First Startup


                // Failures in the Office plugin setup are logged through the lock logger at Level4
                // and do not stop the chain.
                SetOfficePluginValueAtStartup();

                #endregion

                #region InitLocalvariables

                // Gives each child control its MainFrameControl back-reference, so that later
                // steps which call into those controls find it already set.
                InitLocalVariables();
                #endregion


                // The result is held until after ConfigureSync and is then passed to
                // SetSyncTaskbarConfigure.
                bool pathExists = CheckAndSetSyncFolderPathIfNotExist();

                

                #region Init From DocUserConfig

                // May rebuild CurrentSite from the saved account document, so it has to come
                // before InitFfromCurrentSite, which only acts when CurrentSite is not null.
                InitFromDocUserConfig();

                #endregion



                #region InitFfromCurrentSite

                // Copies the cookie, session id and user identity of CurrentSite into Constants,
                // together with the saved feed filter and tab order.
                InitFfromCurrentSite();

                #endregion

                #region  InitFromDocUserConfig Sound Notification Settings

                InitFromDocUserConfig_Sound_Notification_Settings();

                 #endregion


                #region DefaultDownloadPath

                // Resolves the download and upload paths, with fallbacks when they are empty, and
                // the file-view sort settings.
                InitFromDocUserConfig_DefaultPath_ChatSortOrder();

                #endregion

                

                #region init Menu Settings

                InitMenuSettings();

                #endregion

                    

                #region init sortType

                // Maps the stored chat sort type onto chatSortType and onto the chat menu
                // checkmarks.
                InitSortChatType();

                #endregion


                #region Configure Sync

                // The sync helper is configured only after all config-derived fields are set; both
                // calls skip when mainFrameSync is null.
                ConfigureSync();

                #endregion


                SetSyncTaskbarConfigure(pathExists);




                // Starts the broadcast job and the repeating 30-second timer.
                InitTimer();
                
                #region set Premium Feature Menu

                 SetPremiumFeatureMenu();

                #endregion


                // The static NotificationControl flags mirror the saved push settings, so every
                // NotificationControl instance sees the same values.
                NotificationControl.bln_push_secondary_feed = DocUserConfig.document.push_secondary_feed;
                NotificationControl.bln_push_on_desktop = DocUserConfig.document.push_on_desktop;

                #region setProgressStatus Text
                FileSyncHeader.SetSyncMenuDetail();


                #endregion


                // Forwards to updateUI_Login_Logout, and only when it is not null.
                CheckLogInState();

                CheckDiskSpace();
                




                // Restores the last message time before
                // getNetworkTimerBasedOnLastMessageActivityTime runs further down.
                Constants.LAST_MESSAGE_RECEIVE_TIME = DocUserConfig.document.lastMessageReceiveTime;

                
                Helper.CheckAllRegisteryHandlers(clientVersion);
                
                #region get sync recent activity  details
               
                // Loads the recent sync activity table from its summary file. AcceptChanges marks
                // the loaded rows as unchanged, so later edits stand apart from the data read
                // here.
                Constants.FENRODORSYNC_ACTIVITY = DataTable_ExportImport.GetDataSourceFromFile(Helper.GetMangoSyncSummaryPath(false));
                    Constants.FENRODORSYNC_ACTIVITY.AcceptChanges();
                    // With three rows, firstSyncFileTime comes from row 0 and lastSyncFileTime
                    // from row 2. When the table is empty or has no "time" column, both fields
                    // keep their previous values.
                    if (Constants.FENRODORSYNC_ACTIVITY.Rows.Count > 0)
                    {
                        if (Constants.FENRODORSYNC_ACTIVITY.Columns.Contains("time"))
                        {
                            firstSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[0]["time"].ToString();
                            lastSyncFileTime = Constants.FENRODORSYNC_ACTIVITY.Rows[Constants.FENRODORSYNC_ACTIVITY.Rows.Count - 1]["time"].ToString();
                        }
                    }
                #endregion



                NetworkRetryTimer = getNetworkTimerBasedOnLastMessageActivityTime(null);

                #region Setting for premium features if big celebrity

                // Lowercases both sides, so a plan such as "Business Pro" or "SMALLBUSINESS"
                // matches. The premium menu and separators are only ever made visible here, never
                // hidden.
                if (CurrentSite != null && CurrentSite.domain_plan.ToLower().Contains("Business".ToLower()))
                {
                    this.mainApplicationWindowObject.mnuSeparator1.Visibility = Visibility.Visible;
                    this.mainApplicationWindowObject.mnuSeparator2.Visibility = Visibility.Visible;
                    this.mainApplicationWindowObject.mnuPremiumFeatures.Visibility = Visibility.Visible;
                    footerUserControl.mnuPremiumFeatures.Visibility = Visibility.Visible;
                    footerUserControl.mnuSeparator1.Visibility = Visibility.Visible; ;
                    footerUserControl.mnuSeparator2.Visibility = Visibility.Visible; ;
                }

                #endregion


                #region Loading Sound
               
                // Only sound categories whose setting is nonzero are loaded.
                loadSoundFiles();
                #endregion

                loadEmojis();
                ShowUpdateMessgae();

                   
                // Written only when every step before it finished without reaching the outer
                // catch.
                Helper.WriteToLogFile("---------------Mainframe_Loaded Completed----------------", LoggingLevel.Level4, null, false);

            }
            catch (Exception ex)
            {
                // Any exception that a step did not catch itself lands here, and every step after
                // the failing one is skipped.
                Helper.WriteToLogFile("Mainframe_Loaded.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// Builds Constants.EMOJITABLE from the emoji map file. The path is the assembly location
        /// with "/../Resources" appended, so ".." steps from the assembly file into its folder.
        /// Each line is split on '=', where part 0 is the black image, part 1 the name and part 2
        /// the color image.
        /// </summary>
        private void loadEmojis()
        {
            try
            {
                //init smiley 
                smileyMapping = new List<string>(File.ReadAllLines(Assembly.GetExecutingAssembly().Location + "/../Resources/emoji_symbols_map.txt"));

                
                // A fresh table replaces any earlier EMOJITABLE, so reloading does not add
                // duplicate rows.
                Constants.EMOJITABLE = new DataTable();
                Constants.EMOJITABLE = AddColumnsToDT("blackimage", Constants.EMOJITABLE, "");
                Constants.EMOJITABLE = AddColumnsToDT("emojiname", Constants.EMOJITABLE, "");
				Constants.EMOJITABLE = AddColumnsToDT("colorimage", Constants.EMOJITABLE, "");
                foreach (string sym in smileyMapping)
                {
                    // For example, "a.png=smile=b.png" gives black "a.png", name "smile" and color
                    // "b.png". A line with fewer than three parts throws, the catch below logs it,
                    // and only the rows already added are kept.
                    string[] arrsmiley = sym.Split('=');
                    string emojiname = arrsmiley[1];
                    string black = arrsmiley[0];
					string colorname = arrsmiley[2];

                    DataRow dr = Constants.EMOJITABLE.NewRow();
                    dr["blackimage"] = black.ToString();
                    dr["emojiname"] = emojiname.ToString();
					dr["colorimage"] = colorname.ToString();

                    Constants.EMOJITABLE.Rows.Add(dr);

                }

            }
            catch(Exception ex)
            {

                Helper.WriteToLogFile("Mainframe.cs loadEmojis :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// Adds a string column with the given default value, but only when no column of that name
        /// exists. An existing column keeps its own type and default. The same table instance is
        /// returned, so callers can chain assignments onto it.
        /// </summary>
        public DataTable AddColumnsToDT(string clmName, DataTable pdtDatatable,string defaultvalue="")
        {
            if (!pdtDatatable.Columns.Contains(clmName))
            {
                DataColumn DataColumn_File_Tag = new DataColumn(clmName);
                DataColumn_File_Tag.DataType = typeof(string);
                DataColumn_File_Tag.DefaultValue = defaultvalue;
                pdtDatatable.Columns.Add(DataColumn_File_Tag);
            }

            return pdtDatatable;
        }

        /// <summary>
        /// Reads the emoji map into smileyMapping when the file exists and otherwise leaves the
        /// field unchanged. The path and line count are written to the console rather than to the
        /// log.
        /// </summary>
        private void loadSmileyList()
        {
            try
            {
                string DocLocation = Assembly.GetExecutingAssembly().Location + "/../Resources/emoji_symbols_map.txt";
                Console.WriteLine("Document Path = " + DocLocation);

                if (File.Exists(DocLocation))
                {
                    
                      Console.WriteLine("Document Path Exists");
                 smileyMapping = new List<string>(File.ReadAllLines(DocLocation));

                        Console.WriteLine("smileyMapping.lenght::" + smileyMapping.Count);
                }
              
            }
            catch(Exception ex)
            {
               
                Helper.WriteToLogFile("Mainframe_Loaded.cs  :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// A zero setting skips that category, so its sound files are not loaded at startup.
        /// </summary>
        private void loadSoundFiles()
        {

            if (DocUserConfig.document.soundPrivateChat != 0)
            {
                setPrivateChatSoundFiles();
            }

            if (DocUserConfig.document.soundTeamChat != 0)
            {
                setTeamChatSoundFiles();
            }

            if (DocUserConfig.document.soundFeedNotification != 0)
            {
                setFeedNotificationSoundFiles();
            }

          
            if (DocUserConfig.document.soundPresenceNotification != 0)
            {
                setPresenceNotificationSoundFiles();
            }
            

        
        }

        /// <summary>
        /// Forwards to mainFrameSync. Exceptions are logged here so that startup goes on.
        /// </summary>
        private void CheckDiskSpace()
        {
            try
            {
                if (mainFrameSync != null)
                {
                    mainFrameSync.CheckDiskSpace();
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("Mainframe CheckDiskSpace  :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// Passes on whether the sync folder path existed at startup. Skipped when mainFrameSync is
        /// null.
        /// </summary>
        private void SetSyncTaskbarConfigure(bool blnpathExists)
        {
            try
            {
                if (mainFrameSync != null)
                {
                    mainFrameSync.SetSyncTaskbarConfigure(blnpathExists);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Mainframe SetSyncTaskbarConfigure  :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// Has no try block, so an exception here reaches the outer catch of Mainframe_Loaded.
        /// </summary>
        void CheckLogInState()
        {

            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.CheckLogInState();
            }

        }

        /// <summary>
        /// Starts the broadcast job with 30 and a System.Timers.Timer of 30 * 1000 = 30000 ms.
        /// Setting Enabled to true starts it, and it repeats because AutoReset defaults to true.
        /// Its Elapsed handler runs on a thread-pool thread, not the UI thread.
        /// </summary>
        private void InitTimer()
        {
            try
            {
                startBroadCastTimerJob(30);

                timer = new System.Timers.Timer(30 * 1000);
                timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
                timer.Enabled = true;
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("Mainframe InitTimer  :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        private void InitSortChatType()
        {
            try
            {
                // 0 selects sorting by name and 2 by level badge. Case 1 shares its block with
                // default, so any other stored value, for example 5, ends up as chatSortType 1
                // with the presence item checked.
                switch (DocUserConfig.document.sortChatListType)
                {
                    case 0:
                        {
                            // In launchFormOutlook mode the menu checkmarks are left alone, but
                            // chatSortType is still set.
                            if (!launchFormOutlook)
                            {
                                chatMenuBar.mnuName.IsChecked = true;
                                chatMenuBar.mnuOnlinePresence.IsChecked = false;
                                chatMenuBar.mnuLevelBadge.IsChecked = false;
                            }
                            chatSortType = 0;
                            break;
                        }
                    case 1:
                    default:
                        {

                            if (!launchFormOutlook)
                            {
                                chatMenuBar.mnuName.IsChecked = false;
                                chatMenuBar.mnuOnlinePresence.IsChecked = true;
                                chatMenuBar.mnuLevelBadge.IsChecked = false;
                            }
                            chatSortType = 1;
                            break;
                        }
                    case 2:
                        {

                            if (!launchFormOutlook)
                            {
                                chatMenuBar.mnuName.IsChecked = false;
                                chatMenuBar.mnuOnlinePresence.IsChecked = false;
                                chatMenuBar.mnuLevelBadge.IsChecked = true;
                            }
                            chatSortType = 2;
                            break;
                        }
                }

                // Copied in every case, independently of which sort type was chosen.
                chatSortOrder = DocUserConfig.document.chatSortOrder;
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("Mainframe InitSortType  :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        private void InitMenuSettings()
        {
            try
            {
                // Startup registration and the offline list setting are applied only when the app
                // was not launched from launchFormOutlook mode.
                if (!launchFormOutlook)
                {
                    Helper.Startup(DocUserConfig.document.startApplicationOnWindowStart);
                    chatMenuBar.mnuOffline.IsChecked = DocUserConfig.document.showOfflineList;
                    chatColleaguesListControl.blnshowOffline = DocUserConfig.document.showOfflineList;
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("Mainframe InitMenuSettings  :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        private void InitFromDocUserConfig_DefaultPath_ChatSortOrder()
        {
            try
            {
                // An empty download location falls back to
                // Constants.STR_DEFAULT_DOWNLOAD_LOCATION, and an empty upload location shows the
                // prompt text instead. A null value is not equal to string.Empty, so it passes
                // through unchanged.
                downloadDefaultPath = DocUserConfig.document.downloadLocation == string.Empty ? Constants.STR_DEFAULT_DOWNLOAD_LOCATION : DocUserConfig.document.downloadLocation;
                uploadDefaultPath = DocUserConfig.document.uploadLocation == string.Empty ? "Select location to upload:" : DocUserConfig.document.uploadLocation;

                #region Init view Setting

                Helper.createDefaultDownloadFolder();
                isSelectSaveLocationEnable = DocUserConfig.document.isSelectSaveLocationEnable;
                isshowCheckBoxInFileView = DocUserConfig.document.showCheckBoxInFileView;
                sortOrder = DocUserConfig.document.sortOrder;
                sortType = DocUserConfig.document.sortType;
                // The search sort settings are reset to 1 on every load rather than read from
                // config.
                SearchsortType = 1;
                SearchsortOrder = 1;

                #endregion
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("Mainframe InitFromDocUserConfig_DefaultPath_ChatSortOrder  :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        private void InitFromDocUserConfig_Sound_Notification_Settings()
        {
            // Has no try block. The null check makes it a no-op when there is no notification icon
            // helper.
            if (mainFrame_NotificationIcon != null)
            {
                mainFrame_NotificationIcon.InitFromDocUserConfig_Sound_Notification_Settings();
            }

        }

        private void InitFfromCurrentSite()
        {
            try
            {
                // Everything here depends on CurrentSite, which InitFromDocUserConfig may just
                // have restored.
                if (CurrentSite != null)
                {
                    Constants.COOKIE = CurrentSite.Cookies;
                    // The session id is the text between the first and second '='. For example,
                    // "sid=abc123" gives "abc123" and "a=b=c" gives "b". A cookie without '='
                    // throws, and the catch skips the user id, user name and feed settings below.
                    Constants.SESSION_ID = Constants.COOKIE.Split('=')[1];

                    Constants.LOGGED_IN_USER_ID = CurrentSite.UserPrimaryID;
                    Constants.LOGGED_IN_USER_NAME = CurrentSite.UserName;

                    NotificationControl.selectedFilter = DocUserConfig.document.lastFeedFilterSelected;

                    NotificationControl.FEEDS_TAB_ORDER = DocUserConfig.document.feeds_tab_orders;
                    // The tab order is stored on the static field first and then pushed to the
                    // header control.
                    notificationheaderControl.setFeedsTabOrder(NotificationControl.FEEDS_TAB_ORDER);

                    setProfileLableAsPerDomainSettings();

                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("Mainframe InitFfromCurrentSite  :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// Loads bandwidth limits, access tokens, feature flags and Outlook options from
        /// DocUserConfig.document. When there is no CurrentSite, it also tries to restore one from
        /// the saved account document.
        /// </summary>
        private void InitFromDocUserConfig()
        {

            try
            {
                // The download option decides for both directions. When it is null, both options
                // default to "1" and both limits to empty, even if an upload option is stored.
                if (DocUserConfig.document.syncdownloadbandwidthoption != null)
                {

                    syncDownloadBandwidthSelectedOption = DocUserConfig.document.syncdownloadbandwidthoption;
                    syncUploadBandwidthSelectedOption = DocUserConfig.document.syncuploadbandwidthoption;
                    syncDownloadLimitValue = DocUserConfig.document.syncdonwloadlimitvalue;
                    syncUploadLimitValue = DocUserConfig.document.syncuploadlimitvalue;
                }
                else
                {
                    syncDownloadBandwidthSelectedOption = "1";
                    syncUploadBandwidthSelectedOption = "1";
                    syncDownloadLimitValue = string.Empty;
                    syncUploadLimitValue = string.Empty;
                }

                Google_AccessToken = DocUserConfig.document.Google_AccessToken;
                Google_RefreshToken = DocUserConfig.document.Google_RefreshToken;

                Linkedin_AccessToken = DocUserConfig.document.Linkedin_AccessToken;
                Linkedin_CompanyName = DocUserConfig.document.Linkedin_CompanyName;


                // setting others

                int LoggedInUser = DocUserConfig.document.LoggedInUser;
                bool RemenberLoginData = DocUserConfig.document.RemenberLoginData;

                hyperRealTimeChat = DocUserConfig.document.hyperRealTimeChat;
                customStatusFlag = DocUserConfig.document.customStatusFlag;


                syncOpenFolder = DocUserConfig.document.SyncOpenedFiles;
                SyncTrayIconVisibility = DocUserConfig.document.SyncTrayIconVisibility;

                replaceAttachmentWithLink = DocUserConfig.document.DocumentLinkToOutlook;
                OutlookEnableFlag = DocUserConfig.document.isEnableOutlook;
                fetchOutlookContactsFlag = DocUserConfig.document.fetchOutlookContacts;
                // fetchOutlookContactsFlag is forced off whenever Constants.MSOFFICE_VERSION is
                // below 14, whatever the stored setting says.
                if (Constants.MSOFFICE_VERSION < 14)
                {
                    fetchOutlookContactsFlag = false;
                }


                #region Account Configuration Document

                // Runs only while no site is resolved, so a CurrentSite that is already set is
                // never replaced here.
                if (CurrentSite == null)
                {
                    // When the login is not remembered, the account config file is fetched with
                    // true, and the login form fields are cleared if that control exists.
                    if (!RemenberLoginData)
                    {
                        Helper.GetAccountPublishingConfigFile(true);
                        if (loginUserControl != null)
                        {
                            loginUserControl.txtDomainURL.Text = "";
                            loginUserControl.txtLoginID.Text = "";
                            loginUserControl.txtPassword.Password = "";
                            CurrentSite = null;
                            DocUserConfig.document.LoggedInState = 0;
                        }
                    }
                    // Whether or not the login is remembered, the saved account document is read
                    // next. If it exists, it supplies CurrentSite and ISPremiumAccount, otherwise
                    // LoggedInState is reset to 0.
                    AccountConfiguration acccountConifg = new AccountConfiguration(false);
                    if (acccountConifg != null)
                    {
                        AccountDocument accountConfigDoc = acccountConifg.GetDocumentDetails();

                        if (accountConfigDoc != null)
                        {
                            CurrentSite = GetSite(accountConfigDoc);
                            ISPremiumAccount = accountConfigDoc.ISPremiumAccount;
                        }
                        else
                        {
                            DocUserConfig.document.LoggedInState = 0;
                        }
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Mainframe InitFromDocUserConfig :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        private void ConfigureSync()
        {
            // Skipped when mainFrameSync is null. Has no try block, so an exception reaches the
            // outer catch.
            if (mainFrameSync != null)
            {
                mainFrameSync.ConfigureSync();
            }
        }

        /// <summary>
        /// Sets domainID and loads the chat history config in every mode. The MainFrameControl
        /// back-references, the sync sort defaults and the ColleaguesFetched hookup happen only
        /// outside launchFormOutlook mode.
        /// </summary>
        private void InitLocalVariables()
        {
            try
            {
                domainID = DocUserConfig.document.domainID;
                Helper.GetChatHistoryConfigFile(true);

                if (!launchFormOutlook)
                {
                    loginUserControl.MainFrameControl = this;
                    headertabUserControl.MainFrameControl = this;
                    footerUserControl.MainFrameControl = this;
                    mainApplicationWindowObject.MainFrameControl = this;
                    notificationheaderControl.MainFrameControl = this;
                    chatAddMenuBar.MainFrameControl = this;
                    syncSortType = 1;
                    syncSortOrder = 1;
                    fileStatusBar.MainFrameControl = this;
                    uploadfileStatusBar.MainFrameControl = this;
                    deletefileStatusBar.MainFrameControl = this;

                    NotificationControl.MainFrameControl = this;

                    downloadfileStatusBar.MainFrameControl = this;
                    deletefileStatusBar.MainFrameControl = this;
                    uploadNewVersionfileStatusBar.MainFrameControl = this;

                    chatColleaguesListControl.MainFrameControl = this;
                    chatMenuBar.MainFrameControl = this;

                    inviteColleaguesListControl.MainFrameControl = this;
                    fileSyncControl.MainFrameControl = this;
                    FileSyncHeader.MainFrameControl = this;
                    FileSyncStatusActivity.MainFrameControl = this;
                    fileSyncFooterControl.MainFrameControl = this;
                    // Connects the colleague list to NotificationControl, so that its
                    // ChatColleaguesListControlColleaguesFetched handler runs whenever
                    // ColleaguesFetched is raised.
                    chatColleaguesListControl.ColleaguesFetched += new UC_ChatColleaguesList.ColleaguesListFetched(NotificationControl.ChatColleaguesListControlColleaguesFetched);
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("Mainframe  InitLocalVariables :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }
        }

        private void SetOfficePluginValueAtStartup()
        {
            try
            {
                // Delegates to the lowercase setOfficePluginValueAtStartup. Only the stack trace
                // is logged on failure.
                setOfficePluginValueAtStartup();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_loaded SetOfficePluginValueAtStartup ::" + ex.StackTrace, LoggingLevel.Level4);
            }
        }

        /// <summary>
        /// Runs the first-run setup once. firstTime is cleared and saved before the tray icon and
        /// the Office plugin default are applied, so if either of those throws, the setup is not
        /// retried on the next start.
        /// </summary>
        private void CheckFirstTimeValue()
        {
            try
            {
                if (DocUserConfig.document.firstTime == true)
                {
                    showFirstTimeHelpText = true;
                    DocUserConfig.document.firstTime = false;
                    DocUserConfig.SaveUserDocumentConfig();
                    Helper.WriteToLogFile("Mainframe_Loaded COOKIE----:: " + (string.IsNullOrEmpty(Constants.COOKIE) ? "not set" : "set"), LoggingLevel.Level2, null, false);

                    //publish to the notification icon , the ability to launch the application.
                    TrayManager.SetAppIconToSystemTray();

                    #region set Default Option For the Office Plugin
                    
                    // Applies the stored plugin setting as the default, with the second argument
                    // set to true.
                    SetEnableDisableOfflicePlugin(DocUserConfig.document.isEnableOfficeplugin,true);


                    #endregion
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("Mainframe_Loaded.cs  CheckFirstTimeValue:: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }


        }

        /// <summary>
        /// Fills Constants with the hardware identifiers, the sync folder paths and the ignore
        /// list. Any failure is logged and the remaining assignments are skipped.
        /// </summary>
        private void InitConstants()
        {
            try
            {
                Constants.COMPUTER_HARD_DISK_ID = Helper.getComputerHardDiskID();
                Constants.COMPUTER_PROCESSOR_ID = Helper.getComputerProcessorID();
                Constants.COMPUTER_NAME = Helper.getComputerName();

                // The id takes the form "processorId::diskId", with the processor part first.
                Constants.SYNC_COMPUTER_UNIQUE_ID = Constants.COMPUTER_PROCESSOR_ID + "::" + Constants.COMPUTER_HARD_DISK_ID;

                // Trailing backslashes are removed before the subfolder is appended, so both
                // "C:\Data" and "C:\Data\\" become "C:\Data\FenroDorSync\".
                Constants.FENRODORSYNCFOLDERPATH = DocUserConfig.document.syncDonwloadFolder.TrimEnd('\\');
                Constants.FENRODORSYNCFOLDERPATH += @"\FenroDorSync\";

                // Unlike FENRODORSYNCFOLDERPATH, this keeps the configured folder exactly as
                // stored, trailing backslashes included.
                Constants.USERFOLDERPATH = DocUserConfig.document.syncDonwloadFolder;

                // Each line of the ignore file is appended followed by ';', so the lines "a.tmp"
                // and "b.log" add "a.tmp;b.log;" to whatever STR_IGNORE_ITEM_LIST already holds.
                if (Constants.STR_IGNORE_ITEM_FILE != string.Empty && System.IO.File.Exists(Constants.STR_IGNORE_ITEM_FILE))
                {
                    string[] ignoreSyncFileArr = System.IO.File.ReadAllLines(Constants.STR_IGNORE_ITEM_FILE);
                    foreach (string itmToignorefor in ignoreSyncFileArr)
                    {
                        Constants.STR_IGNORE_ITEM_LIST = Constants.STR_IGNORE_ITEM_LIST + itmToignorefor + ";";
                    }
                }
            }
            catch(Exception ex)
            {
                

                Helper.WriteToLogFile("Mainframe_Loaded.cs InitConstants :: " + ex.Message + ex.StackTrace, LoggingLevel.Level2, null, true);
            }

        }

        /// <summary>
        /// Skipped when mainFrame_OfficePlugin is null.
        /// </summary>
        private void Check_Outlook_OS_Settings()
        {
            if (mainFrame_OfficePlugin != null)
            {
                mainFrame_OfficePlugin.Check_Outlook_OS_Settings();
            }
        }

        /// <summary>
        /// Renames the SecondaryPushUrl tag in the account config file by plain text replacement on
        /// the first line that contains "&lt;SecondaryPushUrl&gt;".
        /// </summary>
        public void checkAndSetTheSecondaryPushURLParameter()
        {
            try
            {
                string accountConfigPath = Helper.GetAccountPublishingConfigFile();
                if (File.Exists(accountConfigPath))
                {
                    List<string> myFileData = new List<string>(File.ReadAllLines(accountConfigPath));
                    int indexUrl = myFileData.FindIndex(line => line.Contains("<SecondaryPushUrl>"));
                    if (indexUrl != -1)
                    {
                        // Replace changes every occurrence in that line, so
                        // "<SecondaryPushUrl>x</SecondaryPushUrl>" becomes
                        // "<psecondaryPushUrl>x</psecondaryPushUrl>". The check is case-sensitive,
                        // so a renamed line no longer matches and later calls leave the file
                        // alone.
                        myFileData[indexUrl] = myFileData[indexUrl].Replace("SecondaryPushUrl", "psecondaryPushUrl");
                        File.WriteAllLines(accountConfigPath, myFileData);
                    }
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFileForLock("Ex_ checkAndSetTheSecondaryPushURLParameter ::" + ex.StackTrace, LoggingLevel.Level4);
            }
        }

        /// <summary>
        /// Forwards socket state changes to mainFrame_Push_Socket when it exists.
        /// </summary>
        public void FenroDorSocketConnected()
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.FenroDorSocketConnected();
            }
        }

        public void FenroDorSocketDisconnected()
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.FenroDorSocketDisconnected();
            }
        }

        /// <summary>
        /// Passes the token through to mainFrameSync. Nothing happens when mainFrameSync is null.
        /// </summary>
        public void FenroDorSync_Folder_Parsing(string token)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.FenroDorSync_Folder_Parsing(token);
            }
        }

        /// <summary>
        /// Stopping the timer first makes this handler act only once per start. A logged-in user is
        /// logged out through the footer menu handler before the downloaded build is launched.
        /// </summary>
        public void mobjClientUpgradeLogoutTimer_Tick(object sender, System.EventArgs e)
        {
            Helper.WriteToLogFile("Inside mobjClientUpgradeLogoutTimer_Tick----", LoggingLevel.Level4, null, false);

            mobjClientUpgradeLogoutTimer.Stop();

            if (Constants.loggedInState == 1)
            {
                Helper.WriteToLogFile("calling mnuLogout_Click() from mobjClientUpgradeLogoutTimer_Tick----", LoggingLevel.Level2, null, false);

                footerUserControl.mnuLogout_Click(null, null);
            }

            try
            {
                // Starts the stored build only when its path is non-empty. Any exception from this
                // part is swallowed without logging.
                if (DocUserConfig.document.buildPath_AlreadyDownloaded != string.Empty)
                {
                    StartUpgrade(DocUserConfig.document.buildPath_AlreadyDownloaded);
                }
            }
            catch
            {
            }
        }

        public void StartUpgrade(string file)
        {
            // Launches the given file through Helper.StartProcess with no arguments.
            Helper.StartProcess(file, string.Empty);
        }

        /// <summary>
        /// isUnlinkSync defaults to false and is passed unchanged to mainFrameSync.
        /// </summary>
        public void refreshAfterSyncOpration(bool isUnlinkSync=false)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.refreshAfterSyncOpration(isUnlinkSync);
            }
        }

        public void refreshResourceBundleUI()
        {
            // All three labels get the same color, taken from the DefaultMSForegroundColor entry
            // of CommonResourceBundle.
            lblWaitProgressBar.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            lblChatWaitProgressBar.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            lblProgress.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        /// <summary>
        /// Forwards the folder name to mainFrameSync when it exists.
        /// </summary>
        public void RemoveFromConfigFolder(string folderName)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.RemoveFromConfigFolder(folderName);
            }
        }

        /// <summary>
        /// Empties chatColleagueList while holding a lock on it. The removal itself runs
        /// synchronously on the UI thread through Dispatcher.Invoke, so the calling thread keeps
        /// the lock until the UI thread has finished.
        /// </summary>
        public void RemoverowsfromChatCollList()
        {
            #region remove Rows from ChatColleaguelist
            if (chatColleaguesListControl != null)
            {
               if (chatColleaguesListControl.chatColleagueList != null)
               {
                   Helper.WriteToLogFileForLock("Waiting For Lock to Acquire RemoverowsfromChatCollList chatColleagueList", LoggingLevel.Level4);
                   lock (chatColleaguesListControl.chatColleagueList)
                   {
                       try
                       {
                           Helper.WriteToLogFileForLock("Lock RemoverowsfromChatCollList chatColleagueList", LoggingLevel.Level4);

                               this.Dispatcher.Invoke(new UpdateDelegate(() => {
                                   // Select() returns a separate array of the rows, so removing
                                   // rows from the table does not alter the collection being
                                   // looped over.
                                   DataRow[] rowsToRemove = chatColleaguesListControl.chatColleagueList.Select();
                                   foreach (DataRow rowData in rowsToRemove)
                                   {
                                       chatColleaguesListControl.chatColleagueList.Rows.Remove(rowData);
                                   }

                               }), new object[] { });
                       }
                       catch (Exception ex)
                       {
                           // The try surrounds the Invoke call, so an exception thrown inside the
                           // lambda comes back through Invoke and is logged here on the calling
                           // thread.
                           Helper.WriteToLogFile("showNetworkUnavailableGrid chatColleagueList.Rows.Remove Lock::" + ex.Message, LoggingLevel.Level2, null, true);
                       }
                       finally
                       {
                           Helper.WriteToLogFileForLock("Released Lock RemoverowsfromChatCollList chatColleagueList", LoggingLevel.Level4);
                       }
                   }
               }
            }

            #endregion
        }
        
        /// <summary>
        /// Same clearing pattern for chatColleagueMasterList. Here the try and finally sit inside
        /// the lambda, so errors are caught and the release message is logged on the UI thread
        /// while the caller still holds the lock.
        /// </summary>
        public void RemoverowsfromChatCollMasterList()
        {
            #region remove Rows from ChatColleagueMasterlist

            if (chatColleaguesListControl != null)
            {
                if (chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire RemoverowsfromChatCollMasterList chatColleagueMasterList", LoggingLevel.Level4);
                    lock (chatColleaguesListControl.chatColleagueMasterList)
                    {
                        Helper.WriteToLogFileForLock("Lock RemoverowsfromChatCollMasterList chatColleagueMasterList", LoggingLevel.Level4);
                                this.Dispatcher.Invoke(new UpdateDelegate(() =>
                                            {
                                                try
                                                {
                                                    DataRow[] rowsToRemove = chatColleaguesListControl.chatColleagueMasterList.Select();
                                                    foreach (DataRow rowData in rowsToRemove)
                                                    {
                                                        chatColleaguesListControl.chatColleagueMasterList.Rows.Remove(rowData);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    Helper.WriteToLogFile("RemoverowsfromChatCollMasterList chatColleagueMasterList.Rows.Remove Lock::" + ex.Message, LoggingLevel.Level2, null, true);
                                                }
                                                finally {
                                                    Helper.WriteToLogFileForLock("Released Lock RemoverowsfromChatCollMasterList chatColleagueMasterList", LoggingLevel.Level4); 
                                                }

                                            }), new object[] { });
                        
                    }
                }

            }
            #endregion
        }

        #endregion
    }
}
