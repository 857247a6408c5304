/*
 * Runs the application's main window: it loads user and account configuration, prepares the
 * database table, and hosts the MainFrame control that does the chat and sync work. Presence is
 * switched between online and idle by two dispatcher timers that compare the last user input time
 * with a six-minute threshold, and session lock and unlock events adjust that state, all sharing
 * the static IsAlreadyUpdatedIdle flag and the SeldaTra.Constants presence fields. Incoming chat
 * messages arrive on ChatEngine's static event and are handed to the UI thread, where
 * conversations are created or updated, sounds played and chat tabs opened. Tray and context menu
 * commands mostly forward to MainFrame footer and header handlers, and pause/resume drives the
 * sync process through SocketEngine. Closing the window hides it to the tray unless
 * SaveRuntimeData has set exitClicked first.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Windows.Threading;
using SeldaTra;
using DorteVan.WPFWindow;
using DorteVan.HelperClasses;
using WebSocketSharp;
using Hardcodet.Wpf.TaskbarNotification;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Variable Decleration

        public struct COPYDATASTRUCT
        {
            public int cbData;
            public IntPtr dwData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        };

        /// <summary>
        /// Tick period of IdleTimer in seconds; while presence is idle, a return of user input is
        /// noticed within about one second.
        /// </summary>
        private int IdleTimerIntervalsec = 1;
        /// <summary>
        /// Tick period of OnlineTimer in minutes; while presence is online, inactivity is checked
        /// only this often.
        /// </summary>
        private int OnlinetimerIntervalmin = 2;
        /// <summary>
        /// Inactivity threshold in minutes shared by both timer ticks: under 6 minutes since the
        /// last input counts as active, 6 or more counts as idle.
        /// </summary>
        private int IdleTimerRequestToBeSend = 6;

        /// <summary>
        /// Shared string source; refreshResourceBundleUI and Window_Closing read the title, tray
        /// tooltip and balloon title from its CommonResourceBundle section.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Location is the path of the assembly file itself, so the "/../" step climbs from the
        /// file name to its folder before Resources/media is entered; the four players below are
        /// built from the same path.
        /// </summary>
        public AudioPlayer m_AudioPlayerDefault = new AudioPlayer(System.Reflection.Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        public AudioPlayer m_AudioPlayerPrivateChat = new AudioPlayer(System.Reflection.Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        public AudioPlayer m_AudioPlayerTeamChat = new AudioPlayer(System.Reflection.Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        public AudioPlayer m_AudioPlayerFeedNotification = new AudioPlayer(System.Reflection.Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        public AudioPlayer m_AudioPlayerPresenceNotification = new AudioPlayer(System.Reflection.Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows0.wav", false);
        /// <summary>
        /// Runs only while presence is idle; its tick switches presence back to online and hands
        /// over to OnlineTimer.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer IdleTimer;
        /// <summary>
        /// Runs while presence is online; its tick reports idle and hands over to IdleTimer, and
        /// the handlers in this class start one of the pair when they stop the other.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer OnlineTimer;
        /// <summary>
        /// Shared lock for database access; FenroDorSettings takes it around loading the database,
        /// creating the table and closing it.
        /// </summary>
        public static object _DBLock = new object();

        /// <summary>
        /// Makes the SessionLock branch clear IsAlreadyUpdatedIdle only on the first lock;
        /// SessionUnlock sets it back to 0.
        /// </summary>
        private int systemLockedIdleCounter = 0;
        /// <summary>
        /// Set to true by timeronline_Tick once idle has been reported and required by
        /// IdleTimer_Tick before online is sent, so each idle report is paired with at most one
        /// return to online; volatile makes writes visible to readers on other threads.
        /// </summary>
        public static volatile bool IsAlreadyUpdatedIdle = false;
        /// <summary>
        /// While true, IdleTimer_Tick sends nothing, so a locked session cannot be reported online
        /// by stray input.
        /// </summary>
        private bool IsSystemLoked = false;

        /// <summary>
        /// Backing field of MainFrameControl; many handlers dereference MainFrameControl directly,
        /// so they need it assigned before the tray menus are used.
        /// </summary>
        public MainFrame MobjMainFrameControl;
        public MainFrame MainFrameControl
        {
            get
            {
                return MobjMainFrameControl;
            }
            set
            {
                MobjMainFrameControl = value;
            }
        }

        /// <summary>
        /// Three-second timer created in FenroDorSettings and started on resume; its tick hides the
        /// unchecked pause box once and stops itself.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer _syncStatusDispatcherTimer;

        /// <summary>
        /// Window bounds captured when a drag on the left border starts; every mouse move computes
        /// the new size from this snapshot, not from the current bounds.
        /// </summary>
        private Rect OrigRect;
                
        System.Windows.Threading.DispatcherTimer _dispatcherTimer;

        /// <summary>
        /// When true, mnuOpen_Click_1 does not show or restore the window, SaveMainwindowPos stores
        /// nothing and SaveRuntimeData undocks before saving.
        /// </summary>
        public static bool isInDockState { get; set; }
        /// <summary>
        /// Window_Closing cancels the close and hides the window unless this is true;
        /// SaveRuntimeData sets it just before calling Close.
        /// </summary>
        public bool exitClicked = false;
        /// <summary>
        /// Pause state chosen by the last pause/resume command; it is copied into the user config
        /// after each such command.
        /// </summary>
        public bool pause = false;

        InterceptMouse interceptmouse;
        InterceptMouse_Popup interceptmouse_popup;

        /// <summary>
        /// Source of the last input time compared against IdleTimerRequestToBeSend by both timer
        /// ticks.
        /// </summary>
        IdleHandler.AllInputSources lastInput;

        bool mouseDown = false; // Set to 'true' when mouse is held down.
        /// <summary>
        /// Measured relative to the header's imgUser element; only the X difference from later
        /// positions is used.
        /// </summary>
        Point mouseDownPos; // The point where the mouse button was clicked down.
        #endregion

        #region Constructor

        /// <summary>
        /// The order matters: the version migration rewrites the publishing config before
        /// DocUserConfig reads it, InitializeComponent must come before anything that touches named
        /// XAML elements, and both timers must exist before StartonlineTimer. Any exception is
        /// logged, shown in a bug report form and closes the window.
        /// </summary>
        public MainWindow()
        {
            try
            {
                // The executing assembly's version feeds both the proxy migration check and the
                // client version string shown to MainFrame.
                System.Reflection.Assembly c = System.Reflection.Assembly.GetExecutingAssembly();
                System.Reflection.AssemblyName aname = c.GetName();
                Version ver = aname.Version;

                // Runs before DocUserConfig loads the same file, so the config reader sees the
                // renamed proxy element.
                CheckPreViousVersion(ver);

                SeldaTra.DocUserConfig objDocUserConfig = new SeldaTra.DocUserConfig();
                // Fills the static SeldaTra.DocUserConfig.document that the menu handlers in this
                // class read and save.
                objDocUserConfig.InitializeDocUserConfig(SeldaTra.Helper.GetDocumentPublishingConfigFile());

                ((App)Application.Current).mMainWindow = this;
                // Creates ucMainFrame, MyNotifyIcon, FrameLeftBorder and the menu items that the
                // following lines use.
                InitializeComponent();
                refreshResourceBundleUI();                
                DefaultDownloadLocation();
             
                // Fixed starting width of 325; Loaded later replaces it through
                // SetCacheOrDefaultPos with a saved or screen-based size.
                this.Width = 325;
                this.MinWidth = 325;
                
                // Current_Exit does the last saves and disconnects the socket when the application
                // shuts down.
                Application.Current.Exit += new ExitEventHandler(Current_Exit);
                // ChatEngine's event is static; the handler queues its work on MainFrame's
                // dispatcher, so it can be raised from any thread.
                ChatEngine.MessageRecieveEvent += new ChatEngine.NotifyMessageRecieveEvent(ChatEngine_messageRecieveEvent);                
                ucMainFrame.mainApplicationWindowObject = this;
                ucMainFrame.clientVersion = ver.ToString();
                // Publishes the client version string globally for SeldaTra code.
                SeldaTra.Constants.APPLICATION_VERSION = ucMainFrame.clientVersion;                 
                OrigRect = new Rect();

                interceptmouse = new InterceptMouse(ucMainFrame);
                interceptmouse_popup = new InterceptMouse_Popup(ucMainFrame);
                // Both presence ticks read the last input time from this one instance.
                lastInput = new IdleHandler.AllInputSources();

                // Both timers are created stopped; only the online timer is started, so presence
                // monitoring begins by watching for inactivity.
                InitIdelTimer();
                InitOnlineTimer();
                StartonlineTimer();
                // SessionSwitch is a static system event; its handler adjusts presence on lock and
                // unlock.
                SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
                SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
                // Prepares the database table and creates the sync status timer; its own errors
                // are logged and do not reach the catch below.
                FenroDorSettings();

                mnuEmailSyncLogs.Header = "Report a Problem";
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Mainwindow Constructor" + ex.Message, SeldaTra.LoggingLevel.Error);
                new BugReportForm(ex, null).Show();
                Close();
            }
        }
        void CheckAppDataTemp()
        {
            try
            {
                string strPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Office Chat";
                string strPathtemp = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\OfficeChattemp";
                if (System.IO.Directory.Exists(strPathtemp))
                {
                    SeldaTra.Helper.DirectoryCopy(strPathtemp, strPath, true);
                    System.IO.Directory.Delete(strPathtemp, true);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFileForLock("Ex_ MainWindow CheckAppDataTemp ::" + ex.StackTrace, global::SeldaTra.LoggingLevel.LockData);
            }
        }
        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so timeronline_Tick can touch MainFrame members
        /// without marshaling.
        /// </summary>
        void InitOnlineTimer()
        {
            OnlineTimer = new System.Windows.Threading.DispatcherTimer();
            // Two-minute period taken from OnlinetimerIntervalmin.
            OnlineTimer.Interval = TimeSpan.FromMinutes(OnlinetimerIntervalmin);
            OnlineTimer.Tick += timeronline_Tick;
        }

        void InitIdelTimer()
        {
            IdleTimer = new System.Windows.Threading.DispatcherTimer();
            // One-second period taken from IdleTimerIntervalsec.
            IdleTimer.Interval = TimeSpan.FromSeconds(IdleTimerIntervalsec);
            IdleTimer.Tick += IdleTimer_Tick;
        }

        /// <summary>
        /// Takes the shared _DBLock so that loading the database, creating the table and closing it
        /// run as one unit against other users of the lock; a failure inside the lock is logged and
        /// the lock is still released by the lock statement. The sync status timer is created here
        /// but left stopped.
        /// </summary>
        void FenroDorSettings()
        {
            try
            {
                mnuNotificationpopup.Visibility = Visibility.Collapsed;

                // Logged before the lock so a long wait shows up as a gap between this entry and
                // the next.
                SeldaTra.Helper.WriteToLogFileForLock("Waiting For Lock to Acquire MainWindow _DBLock", LoggingLevel.LockData);
                lock (_DBLock)
                {
                    try
                    {
                        SeldaTra.Helper.WriteToLogFileForLock("Lock MainWindow _DBLock", LoggingLevel.LockData);
                        // Open, ensure the table, close, in that order; the inner catch means a
                        // failure at any step still lets the method go on to create the timer.
                        DatabaseManager.LoadDataBase();
                        DatabaseManager.CreateTable();
                        DatabaseManager.CloseDataBase();
                    }
                    catch (Exception exi)
                    {
                        SeldaTra.Helper.WriteToLogFile("MainWindow _DBLock exception Lock" + exi.Message, SeldaTra.LoggingLevel.Error);
                    }
                    finally
                    {
                        SeldaTra.Helper.WriteToLogFileForLock("Released Lock MainWindow _DBLock", LoggingLevel.LockData);
                    }
                }                                
                _syncStatusDispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                // Three seconds, the delay after a resume before dispatcherTimer_Tick hides the
                // unchecked pause box.
                _syncStatusDispatcherTimer.Interval = new TimeSpan(0, 0, 3);                               
                _syncStatusDispatcherTimer.Tick += dispatcherTimer_Tick;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFileForLock("Ex_ MainWindow FenroDorSettings ::" + ex.StackTrace, global::SeldaTra.LoggingLevel.LockData);
            }
        }

        /// <summary>
        /// Initialized the Default download location for Event and file download.
        /// </summary>
        void DefaultDownloadLocation()
        {
            try
            {
                // Assigns a fixed folder path as the default download location; the catch only
                // logs.
                SeldaTra.Constants.STR_DEFAULT_DOWNLOAD_LOCATION = "C:\\FenroDor";
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFileForLock("Ex_ MainWindow DefaultDownloadLocation ::" + ex.StackTrace, global::SeldaTra.LoggingLevel.LockData);
            }
        }

        void OfficeChatSettings()
        {
            try
            {
                this.MinWidth = 330;
                mnuNotificationpopup.Visibility = Visibility.Collapsed;

                SeldaTra.AccountConfiguration objAccountConfiguration = new SeldaTra.AccountConfiguration(false);

                AccountDocument accountDocument = objAccountConfiguration.GetDocumentDetails();

                if (accountDocument != null && accountDocument.pUserName.Length > 1)
                {
                    return;
                }

                if (SeldaTra.DocUserConfig.document.showTour)
                {
                    OC_TakeATour takeATour = OC_TakeATour.Instance;
                    takeATour.MainControl = this;
                    if (takeATour.Visibility != Visibility.Visible)
                        takeATour.Show();
                    else
                        takeATour.Activate();
                    this.WindowState = WindowState.Minimized;
                }
            }
            catch (Exception e)
            {
                SeldaTra.Helper.WriteToLogFileForLock("Ex_ MainWindow OfficeChatSettings ::" + e.StackTrace, global::SeldaTra.LoggingLevel.LockData);
            }
        }

        /// <summary>
        /// added for  version 1.5 proxy
        /// </summary>
        void CheckPreViousVersion(Version ver)
        {
            try
            {
                //added for proxy 
                if (ver.ToString().StartsWith("1.5"))
                {
                    //to check proxySelected value and set isProxyselected parameter
                    checkAndSetTheproxySelectedValueParameter();
                }
            }
            catch (Exception e)
            {
                SeldaTra.Helper.WriteToLogFileForLock("Ex_ MainWindow checkAndSetTheproxySelectedValueParameter ::" + e.StackTrace, global::SeldaTra.LoggingLevel.LockData);
            }
        }

                /// <summary>
        /// To check if proxySelected value is there in publishing.config and update the isproxySelected parameter with "isNoproxySelected" 
        /// </summary>
        private void checkAndSetTheproxySelectedValueParameter()
        {
            try
            {
                string strPath = SeldaTra.Helper.GetDocumentPublishingConfigFile();
                if (File.Exists(strPath))
                {
                    // All lines are read into memory and the whole file is rewritten below, so the
                    // file keeps its line order.
                    List<string> lstRecorddetails = new List<string>(System.IO.File.ReadAllLines(strPath));
                    int indexOfdetail = lstRecorddetails.FindIndex(line => line.Contains(@"<proxySelectedValue>"));

                    if (indexOfdetail != -1)
                    {
                        int isNoProxyIndex = lstRecorddetails.FindIndex(line => line.Contains(@"<isNoProxySelected>"));
                        //for <isNoProxySelected>"true on false"</isNoProxySelected> needs to be removed 
                        if (isNoProxyIndex != -1)
                            lstRecorddetails[isNoProxyIndex] = string.Empty;
                        //Replace prpperty "<proxySelectedValue>" with "<isNoProxySelected>""
                        lstRecorddetails[indexOfdetail] = lstRecorddetails[indexOfdetail].Replace("proxySelectedValue", "isNoProxySelected");
                        //write the string into the file
                        File.WriteAllLines(strPath, lstRecorddetails);
                    }
                }
            }
            catch (Exception e)
            {
                SeldaTra.Helper.WriteToLogFileForLock("Ex_ checkAndSetTheproxySelectedValueParameter ::" + e.StackTrace, SeldaTra.LoggingLevel.LockData);
            }
        }

        #endregion

        #region Generic Functions        

        /// <summary>
        /// Shutdown happens only when SaveRuntimeData reports success; that call has already closed
        /// the window with exitClicked set, so Window_Closing lets the close through.
        /// </summary>
        public void mnuExite_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SaveRuntimeData())
                {
                    SeldaTra.Helper.WriteToLogFile("Inside mnuExite_Click_1", SeldaTra.LoggingLevel.Error);

                    System.Windows.Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("mnuExite_Click_1" + ex.Message, SeldaTra.LoggingLevel.Error);
                this.Close();
            }
        }


        /// <summary>
        /// Tray clicks and double clicks also land here. Showing and restoring is skipped while
        /// docked; the analytics event names the visible tab, where tab 0 is the feed list, 1 the
        /// file list and 2 the colleagues list.
        /// </summary>
        public void mnuOpen_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrameControl != null)
                {
                    if (!isInDockState)
                    {
                        this.Show();

                        if (this.WindowState != WindowState.Normal)
                            this.WindowState = WindowState.Normal;

                        this.ShowInTaskbar = true;
                        this.Activate();
                    }
                    
                    if (MainFrameControl.selectedTab == 0)
                        SeldaTra.GoogleAnalyticsLogger.LogEvent("Context Menu Open", "UC_NotificationFeedsList");
                    else if (MainFrameControl.selectedTab == 2)
                        SeldaTra.GoogleAnalyticsLogger.LogEvent("Context Menu Open", "UC_ChatColleaguesList");
                    else if (MainFrameControl.selectedTab == 1)
                        SeldaTra.GoogleAnalyticsLogger.LogEvent("Context Menu Open", "UC_FileList");
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("mnuOpen_Click_1 Mainwindow" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Flips the stored notification popup flag, pushes it to MainFrame, keeps the footer and
        /// tray menu checkmarks in step with it, then saves the config.
        /// </summary>
        public void mnupopup_Click(object sender, RoutedEventArgs e)
        {
            bool isProp = SeldaTra.DocUserConfig.document.notificationpopup;
            isProp = !isProp;
            SeldaTra.DocUserConfig.document.notificationpopup = isProp;
            ucMainFrame.notificationpopupEnable = SeldaTra.DocUserConfig.document.notificationpopup;

            ucMainFrame.footerUserControl.mnuNotificationPopup.IsChecked = SeldaTra.DocUserConfig.document.notificationpopup;
            mnuNotificationpopup.IsChecked = SeldaTra.DocUserConfig.document.notificationpopup;
            SeldaTra.DocUserConfig.SaveUserDocumentConfig();
        }

        /// <summary>
        /// Forwards to the footer handler with null arguments, so that handler must not rely on
        /// sender or event args.
        /// </summary>
        public void mnuPremiumFeatures_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.footerUserControl.mnuPremiumFeatures_Click(null, null);
        }

        /// <summary>
        /// Only acts while MainFrame reports the socket available; otherwise the click only writes
        /// a log line.
        /// </summary>
        public void mnuRestart_Sync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SeldaTra.Helper.WriteToLogFile("mnuRestart_Sync_Click", SeldaTra.LoggingLevel.Error, null, false);
                if (MainFrameControl.isSocketAvailable)
                {
                    MainFrameControl.ClearSyncData();                    
                    MainFrameControl.fileSyncControl.ClearData();

                    MainFrameControl.StartSync();
                    MainFrameControl.ClearSyncData();

                    SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Restarting...";
                    SeldaTra.GoogleAnalyticsLogger.LogEvent("Sync", "Resume Sync");
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("mnuRestart_Sync_Click " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reuses the header's sync tab click handler to show the sync summary.
        /// </summary>
        public void mnuSyncSummary_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.headertabUserControl.imgTabSync_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// The branch is chosen by the current menu header text, not by the stored pause flag, so
        /// the headers written here (" Pause Sync" and " Resume Sync", each with a leading space)
        /// must keep exactly that text. Invoke runs the block synchronously, so the pause field is
        /// final before it is saved after the block. Any exception sets the tray icon back to
        /// "Normal".
        /// </summary>
        public void mnuSyncSummary_Pause_Resume_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isPause = SeldaTra.DocUserConfig.document.pause;

                MainFrameControl.Dispatcher.Invoke(() =>
                {
                    if (ucMainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header.ToString().Contains(" Pause Sync"))
                    {
                        pause = true;
                        // Tells the sync process over the socket to pause before the local sync
                        // data and UI are cleared.
                        SocketEngine.Send(@"mfwtosync=pause");
                        SeldaTra.Helper.WriteToLogFile("pause", SeldaTra.LoggingLevel.Error, null, false);
                        MainFrameControl.fileSyncControl.ClearData();

                        MainFrameControl.ClearSyncData();
                        ucMainFrame.setForceSyncMenuStatus(false);
                        MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Resume Sync";

                        MainFrameControl.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;

                        SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";
                        // Records the pause moment as a tick count string in MainFrame's static
                        // field.
                        MainFrame.pauseSyncTime = DateTime.Now.Ticks.ToString();
                        MainFrameControl.SetNotificationIcon("Sync Paused");
                        SeldaTra.GoogleAnalyticsLogger.LogEvent("Sync", "Pause Sync");

                        // The pause box is checked and shown; it stays visible because the hide
                        // timer is started only on resume.
                        MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked = pause;
                        MainFrameControl.FileSyncStatusActivity.ChkPauseButton.Visibility = Visibility.Visible;

                        if (MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled)
                        {
                            MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                        }
                    }
                    else if (ucMainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header.ToString().Contains(" Resume Sync"))
                    {
                        // Resume goes ahead when the disk space check is off or the free sync
                        // space is at least the limit; for example with a limit of 500 and 300
                        // available the low-space dialog is shown instead, the header stays on
                        // Resume and pause keeps its previous value.
                        if (!MainFrameControl.ISSyncDiskSpaceLimitCheck || MainFrameControl.GetFenroDorFileLocalDriveSyncSpace() >= MainFrameControl.SyncDiskSpaceLimit)
                        {
                            SocketEngine.Send(@"mfwtosync=resume");
                            
                            SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Resuming";

                            MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Pause Sync";

                            MainFrameControl.SetNotificationIcon("Sync Resuming");
                            // The stored flag is cleared here and pause is cleared next, so the
                            // save after the Invoke writes false.
                            SeldaTra.DocUserConfig.document.pause = false;
                            pause = false;
                            ucMainFrame.setForceSyncMenuStatus(true);
                            SeldaTra.Helper.WriteToLogFile("resume", SeldaTra.LoggingLevel.Error, null, false);
                            ucMainFrame.setPauseResumeSyncMenuStatus(true);

                            MainFrameControl.ClearSyncData();

                            MainFrameControl.fileSyncControl.SyncdispatcherTimer.Start();
                            MainFrameControl.SetFenroDorConfigured();

                            MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked = pause;
                            MainFrameControl.FileSyncStatusActivity.ChkPauseButton.Visibility = Visibility.Visible;

                            // Starts the three-second timer whose tick hides the now unchecked
                            // pause box.
                            _syncStatusDispatcherTimer.Start();
                            // A stopped sync process is started; when it is still running, only
                            // the selective sync grid is re-enabled.
                            if (!Helper.IsFenroDorSyncRunning())
                            {
                                MainFrameControl.StartSync();
                            }
                            else
                            {
                                MainFrameControl.FileSyncHeader.SelectiveSyncGrid.IsEnabled = true;
                            }

                            if(!MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled)
                            {
                                MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = true;
                            }
                            MainFrameControl.FileSyncHeader.SelectiveSyncGrid.IsEnabled = true;
                        }else
                        {
                            MainFrameControl.ShowLowSyncSpaceDialogue();
                        }
                        // Logged for every resume attempt, including one stopped by the low-space
                        // dialog.
                        SeldaTra.GoogleAnalyticsLogger.LogEvent("Sync", "Resume Sync");
                    }
                });

                // Persists the outcome; after the low-space path this writes the unchanged pause
                // value.
                SeldaTra.DocUserConfig.document.pause = pause;
                SeldaTra.DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                MainFrameControl.SetNotificationIcon("Normal");
                SeldaTra.Helper.WriteToLogFile("mnuSyncSummary_Pause_Resume_Click Mainwindow" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// One-shot: hides the pause box only when it is unchecked, then stops the timer so the
        /// check runs once per start.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked == false)
            {
                MainFrameControl.FileSyncStatusActivity.ChkPauseButton.Visibility = Visibility.Hidden;
            }
            _syncStatusDispatcherTimer.Stop();
        }

        public void mnuUpgradeNow_Click(object sender, RoutedEventArgs e)
        {
            // Forwards to the footer's upgrade handler with null arguments.
            MainFrameControl.footerUserControl.mnuUpgradeNow_Click(null, null);
        }

        public void refreshResourceBundleUI()
        {
            // The left border colour comes from a resource string converted by
            // SeldaTra.Helper.returnBrushColor.
            this.FrameLeftBorder.Background = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.Title = resBundle.GetString("CommonResourceBundle", "appTitle");
            MyNotifyIcon.ToolTipText = resBundle.GetString("CommonResourceBundle", "str_dortevan");
        }
    
        /// <summary>
        /// Stores "height,width" unless docked, and skips the store when the size equals the
        /// default of 70% of virtual screen height and 15% of width. On a 1920x1080 virtual screen
        /// the default is 756x288: a window of exactly 756x288 is not stored, while 756x400 is
        /// stored as "756,400". The values are only kept in memory here; SaveRuntimeData saves the
        /// config afterwards.
        /// </summary>
        public void SaveMainwindowPos()
        {
            try
            {
                if (!isInDockState)
                {
                    // The || means the size is stored unless both dimensions match the default
                    // exactly; the doubles are compared without tolerance.
                    if (this.ActualHeight != SystemParameters.VirtualScreenHeight * 70 / 100 || this.ActualWidth != SystemParameters.VirtualScreenWidth * 15 / 100) 
                    {
                        string strpos = this.ActualHeight + "," + this.ActualWidth;
                        SeldaTra.DocUserConfig.document.MainWindowPos = strpos;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SaveMainwindowPos Mainwindow" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Shutdown sequence used before exit: store the window size, close the profile window,
        /// undock, persist login state and last message time, save chat history, stop MainFrame's
        /// worker threads, clear credentials when login is not remembered, reset the saved port,
        /// stop sync, then close. Returns true only when every step finished; any exception is
        /// logged and false is returned.
        /// </summary>
        public bool SaveRuntimeData()
        {
            try
            {
                SaveMainwindowPos();

                if (this.MainFrameControl.LoggedInUserProfileWindow != null)
                    this.MainFrameControl.LoggedInUserProfileWindow.Close();

                if (isInDockState)
                {
                    // Undocks before closing so the window leaves the docked state before the app
                    // exits.
                    ucMainFrame.footerUserControl.imgUnDock_MouseLeftButtonDown(null, null);
                }

                SeldaTra.DocUserConfig.document.LoggedInState = SeldaTra.Constants.loggedInState;
                // Stores the msgID of the last received message, which
                // ChatEngine_messageRecieveEvent writes into LAST_MESSAGE_RECEIVE_TIME.
                SeldaTra.DocUserConfig.document.lastMessageReceiveTime = SeldaTra.Constants.LAST_MESSAGE_RECEIVE_TIME;
                SeldaTra.DocUserConfig.SaveUserDocumentConfig();
                
                MainFrame.SaveChatHistoryConfigfile();
                
                if (MainFrameControl != null)
                {
                    MainFrameControl.fileSyncControl.ClearData();
                    MainFrameControl.chatColleaguesListControl.stopRefreshImageThread();
                    if (MainFrameControl.tabchatscreen != null)
                    {
                        MainFrameControl.tabchatscreen.stopCreateChatListThread();
                    }
                }
                // Without remember-login, the account config is fetched with true, the login
                // fields and current site are cleared and the logged-in state is saved as 0, so
                // the next start shows a logged-out client.
                if (!SeldaTra.DocUserConfig.document.RemenberLoginData)
                {
                    SeldaTra.Helper.GetAccountPublishingConfigFile(true);

                    if (this.MainFrameControl != null && this.MainFrameControl.loginUserControl != null)
                    {
                        this.MainFrameControl.loginUserControl.txtDomainURL.Text = "";
                        this.MainFrameControl.loginUserControl.txtLoginID.Text = "";
                        this.MainFrameControl.loginUserControl.txtPassword.Password = "";
                        this.MainFrameControl.CurrentSite = null;
                    }

                    SeldaTra.DocUserConfig.document.LoggedInState = 0;
                    SeldaTra.DocUserConfig.SaveUserDocumentConfig();
                }

                MainFrameControl.saveLastSuccessFullPort(0);
                
                // Must be set before Close so Window_Closing does not cancel the close and hide
                // the window.
                exitClicked = true;

                this.MainFrameControl.StopSync(false, false, true);

                this.Close();

                return true;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SaveRuntimeData " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Parses the saved "height,width" string. The saved size is used only when it has two
        /// parts, neither is exactly "0", and both are smaller than the virtual screen; otherwise
        /// the default of 70% height and 15% width applies. On 1920x1080, "900,400" gives 900x400,
        /// while "1200,400" fails the height test and gives 756x288. A null or non-numeric value
        /// throws, is logged, and leaves the current size.
        /// </summary>
        public void SetCacheOrDefaultPos()
        {
            try
            {
                string strpos = "0,0";
                strpos = SeldaTra.DocUserConfig.document.MainWindowPos;
                string[] strArr = strpos.Split(',');

                double minHeight = System.Windows.SystemParameters.VirtualScreenHeight;
                double minWidht = System.Windows.SystemParameters.VirtualScreenWidth; 

                double height = strArr.Length >= 2 ? System.Convert.ToDouble(strArr[0]) : 0;
                double width = strArr.Length >= 2 ? System.Convert.ToDouble(strArr[1]) : 0;
                if (strArr.Length >= 2 && strArr[0] != "0" && strArr[1] != "0" && height < minHeight && width < minWidht)
                {
                    this.Height = height;
                    this.Width = width;
                }
                else
                {
                    double Height = SystemParameters.VirtualScreenHeight * 70 / 100; 
                    double Width = SystemParameters.VirtualScreenWidth * 15 / 100; 
                    this.Height = Height;
                    this.Width = Width;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetCacheOrDefaultPos Mainwindow" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Brings the timers in line with the current presence: idle runs only IdleTimer, online
        /// runs only OnlineTimer, and any other presence stops both, so busy or offline states get
        /// no automatic switching.
        /// </summary>
        public void ResetPresenceTimer()
        {
            try
            {
                if (SeldaTra.Constants.AppPresence == SeldaTra.Constants.PRESENCE_IDLE)
                {
                    Stoponlinetimer();
                    startIdlePresenceTimer();
                }
                else if (SeldaTra.Constants.AppPresence == SeldaTra.Constants.PRESENCE_ONLINE)
                {
                    stopIdlePresenceTimer();
                    StartonlineTimer();
                }
                else
                {
                    stopIdlePresenceTimer();
                    Stoponlinetimer();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ResetPresenceTimer ex_:: " + ex.Message, SeldaTra.LoggingLevel.Error);
            }

        }

        /// <summary>
        /// Starting an already running DispatcherTimer restarts its interval.
        /// </summary>
        public void startIdlePresenceTimer()
        {
            IdleTimer.Start();
        }
        public void StartonlineTimer()
        {
            OnlineTimer.Start();
        }
        public void stopIdlePresenceTimer()
        {
            IdleTimer.Stop();
        }
        public void Stoponlinetimer()
        {
            OnlineTimer.Stop();
        }

        #endregion

        #region Events

        /// <summary>
        /// Polls every second while idle and, once input has resumed, sends online presence and
        /// hands control back to OnlineTimer.
        /// </summary>
        void IdleTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (IsSystemLoked == false)
                {
                    // TotalMinutes covers the whole elapsed TimeSpan, so an input gap of 1 hour
                    // 2 minutes reads as 62 and does not count as recent. The switch back to
                    // online needs presence idle, no presence request
                    // in flight, and IsAlreadyUpdatedIdle set by the online timer.
                    if ((DateTime.Now - lastInput.GetLastInputTime()).TotalMinutes < IdleTimerRequestToBeSend && SeldaTra.Constants.AppPresence == SeldaTra.Constants.PRESENCE_IDLE && !SeldaTra.Constants.InProcessPresence && MainWindow.IsAlreadyUpdatedIdle == true)
                    {
                        // Marks a presence request as in flight before sending, so SessionUnlock
                        // and later ticks skip sending a second one; the catch clears the mark
                        // when sending throws.
                        SeldaTra.Constants.InProcessPresence = true;

                        MainFrameControl.pushChannel.SetPresenceStatus(MainFrameControl.CurrentSite.UserPrimaryID, MainFrameControl.CurrentSite.SessionID, MainFrameControl.CurrentSite.UserName, SeldaTra.Constants.PRESENCE_ONLINE_VALUE, SeldaTra.Constants.PRESENCE_ONLINE, SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT);
                        SeldaTra.Helper.WriteToLogFile("IdleTimer_Tick---SetPresenceStatus presence for self  ::" + SeldaTra.Constants.PRESENCE_ONLINE + "::" + SeldaTra.Constants.PRESENCE_ONLINE_VALUE, SeldaTra.LoggingLevel.LockData, null, false);
                        // Clearing the flag and swapping timers keeps the online-idle cycle going:
                        // OnlineTimer can report idle again after the next inactive stretch.
                        MainWindow.IsAlreadyUpdatedIdle = false;
                        IdleTimer.Stop();
                        OnlineTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Constants.InProcessPresence = false;
                SeldaTra.Helper.WriteToLogFile("IdleTimer_Tick ex_:: " + ex.Message, SeldaTra.LoggingLevel.Error);

            }
        }
        /// <summary>
        /// Acts only while logged in (loggedInState 1) and only on lock and unlock; other switch
        /// reasons are ignored. Exceptions clear the in-flight presence mark so later ticks are not
        /// blocked.
        /// </summary>
        void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            try
            {
                if (SeldaTra.Constants.loggedInState == 1)
                {
                    switch (e.Reason)
                    {
                        // On lock with online presence and no request in flight, the first lock
                        // clears IsAlreadyUpdatedIdle and the online timer is made the running
                        // one, so idle is reported once the six-minute inactivity threshold
                        // passes.
                        case SessionSwitchReason.SessionLock:
                            {
                                IsSystemLoked = true;
                                if (SeldaTra.Constants.AppPresence == SeldaTra.Constants.PRESENCE_ONLINE && !SeldaTra.Constants.InProcessPresence)
                                {
                                    SeldaTra.Helper.WriteToLogFile("calling SystemEvents_SessionSwitch  SessionLock ----:: ", SeldaTra.LoggingLevel.LockData, null, false);
                                    if (IsSystemLoked == true && systemLockedIdleCounter == 0)
                                    {
                                        SeldaTra.Helper.WriteToLogFile("Indside ResetPresenceTimer:: setting IsAlreadyUpdatedIdle = false;", SeldaTra.LoggingLevel.Error, null, false);
                                        MainWindow.IsAlreadyUpdatedIdle = false;
                                        systemLockedIdleCounter = systemLockedIdleCounter + 1;
                                    }
                                    stopIdlePresenceTimer();
                                    StartonlineTimer();
                                }
                            }
                            break;
                        // On unlock with idle presence and no request in flight, the presence
                        // saved before idling is restored; an empty saved presence falls back to
                        // online, and MainFrame.GetPresence supplies the value sent with it.
                        case SessionSwitchReason.SessionUnlock:
                            {
                                IsSystemLoked = false;
                                if (!SeldaTra.Constants.InProcessPresence && SeldaTra.Constants.AppPresence == SeldaTra.Constants.PRESENCE_IDLE)
                                {
                                    SeldaTra.Helper.WriteToLogFile("calling SystemEvents_SessionSwitch  SessionUnlock ----:: ", SeldaTra.LoggingLevel.LockData, null, false);
                                    SeldaTra.Constants.InProcessPresence = true;
                                    
                                    if (string.IsNullOrEmpty(SeldaTra.Constants.ApppPreviousPresence))
                                    {
                                        SeldaTra.Constants.ApppPreviousPresence = SeldaTra.Constants.PRESENCE_ONLINE;
                                    }
                                    this.MainFrameControl.pushChannel.SetPresenceStatus(MainFrameControl.CurrentSite.UserPrimaryID, MainFrameControl.CurrentSite.SessionID, MainFrameControl.CurrentSite.UserName, MainFrameControl.GetPresence(SeldaTra.Constants.ApppPreviousPresence), SeldaTra.Constants.ApppPreviousPresence, SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT);
                                }
                                // Cleared on every unlock, and the counter reset, so the next lock
                                // starts a fresh cycle.
                                MainWindow.IsAlreadyUpdatedIdle = false;
                                systemLockedIdleCounter = 0;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Constants.InProcessPresence = false;
                SeldaTra.Helper.WriteToLogFile("SystemEvents_SessionSwitch Presence ex_:: " + ex.Message.ToString(), SeldaTra.LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Polls every two minutes while online and, once the inactivity threshold has passed for a
        /// logged-in user, reports idle and switches to IdleTimer.
        /// </summary>
        void timeronline_Tick(object sender, EventArgs e)
        {
            try
            {
                // TotalMinutes covers the whole gap, so with IdleTimerRequestToBeSend at 6 any gap
                // of 6 minutes or more qualifies. The check runs only every
                // OnlinetimerIntervalmin (2) minutes, so idle is reported up to 2 minutes after
                // the threshold.
                if ((DateTime.Now - lastInput.GetLastInputTime()).TotalMinutes >= IdleTimerRequestToBeSend && SeldaTra.Constants.loggedInState == 1 && SeldaTra.Constants.AppPresence == SeldaTra.Constants.PRESENCE_ONLINE && MainWindow.IsAlreadyUpdatedIdle == false)
                {
                    SeldaTra.Helper.WriteToLogFile("calling SetPresenceStatus IDLE TimerTick----:: ", SeldaTra.LoggingLevel.LockData, null, false);
                    // Remembers the presence held before going idle so SessionUnlock can restore
                    // it.
                    SeldaTra.Constants.ApppPreviousPresence = SeldaTra.Constants.AppPresence;
                    MainFrameControl.pushChannel.SetPresenceStatus(MainFrameControl.CurrentSite.UserPrimaryID, MainFrameControl.CurrentSite.SessionID, MainFrameControl.CurrentSite.UserName, SeldaTra.Constants.PRESENCE_IDLE_VALUE, SeldaTra.Constants.PRESENCE_IDLE, SeldaTra.Constants.STR_CUSTOMSTATUS_TEXT);
                    SeldaTra.Helper.WriteToLogFile("timeronline_Tick---SetPresenceStatus presence for self  ::" + SeldaTra.Constants.PRESENCE_IDLE + "::" + SeldaTra.Constants.PRESENCE_IDLE_VALUE, SeldaTra.LoggingLevel.LockData, null, false);
                    // Marks idle as reported, which IdleTimer_Tick requires before sending online,
                    // then swaps which timer runs.
                    MainWindow.IsAlreadyUpdatedIdle = true;
                    OnlineTimer.Stop();
                    IdleTimer.Start();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("timeronline_Tick ex_:: " + ex.Message.ToString(), SeldaTra.LoggingLevel.Error);
            }
        }



        /// <summary>
        /// Restores the saved size, then hooks WndProc into the window's message loop; the handle
        /// exists once the window has loaded.
        /// </summary>
        private void ApplicationMainWindowObject_Loaded(object sender, RoutedEventArgs e)
        {
                this.SetCacheOrDefaultPos();

                System.Windows.Interop.HwndSource wndSource = System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
                wndSource.AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));
        }

        private void ApplicationMainWindowObject_LocationChanged(object sender, EventArgs e)
        {
        }

        private void ApplicationMainWindowObject_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// A message with an empty body is ignored. Otherwise its msgID is stored as the last
        /// receive time, and the rest runs later on MainFrame's UI thread through BeginInvoke, so
        /// the caller is not held up and errors inside the queued work are logged by the inner
        /// catch. A message with subType "UUN" does nothing after the time is stored.
        /// </summary>
        private void ChatEngine_messageRecieveEvent(object sender, MessageNotificationEventArgs updateInformation)
        {
            try
            {
                if (updateInformation.message.body == string.Empty)
                {
                    return;
                }
                SeldaTra.Constants.LAST_MESSAGE_RECEIVE_TIME = updateInformation.message.msgID;

                MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        ChatScreen chatScreen = null;

                        // Conversations are keyed by the message's to field.
                        Data.ConversationData conv = ConversationRepository.GetConversation(updateInformation.message.to);
                        if (updateInformation.message.subType != "UUN")
                        {
                            if (conv == null)
                            {
                                // New conversation: mute comes from subType ("UMC" mutes, "UUC"
                                // unmutes), the type starts as the message type and the sub type
                                // as "ADHOC", both replaced by the colleague list row when a
                                // groupchat row with this id exists.
                                conv = new Data.ConversationData(updateInformation.message.to);
                                if (updateInformation.message.subType == "UMC")
                                    conv.mute = true;
                                else if (updateInformation.message.subType == "UUC")
                                    conv.mute = false;
                                conv.type = updateInformation.message.type;
                                conv.sub_type = "ADHOC";
                                if (MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                                {
                                    DataRow[] chatColleagueRow = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + updateInformation.message.to + "' and chatconversation_type='groupchat'");
                                    if (chatColleagueRow.Count() > 0)
                                    {
                                        conv.type = chatColleagueRow[0]["chatconversation_type"].ToString();
                                        conv.sub_type = chatColleagueRow[0]["conv_sub_type"].ToString();                                        
                                    }
                                }
                                // A sub type of "A" read from the colleague list is stored as
                                // "ADHOC".
                                if (conv.sub_type == "A")
                                {
                                    conv.sub_type = "ADHOC";
                                }

                                // When the current user sent the message, the conversation is
                                // named after the other user; otherwise after the sender.
                                if (MainFrameControl.CurrentSite != null && MainFrameControl.CurrentSite.UserPrimaryID == updateInformation.message.from)
                                {
                                    conv.userID = updateInformation.message.otherUserId;
                                    conv.userName = updateInformation.message.otherUserName;
                                }
                                else
                                {
                                    conv.userID = updateInformation.message.from;
                                    conv.userName = updateInformation.message.userName;
                                }
                                // The conversation name replaces the user name for subTypes "HIR"
                                // and "UJH" or when no user name is known yet.
                                if (updateInformation.message.convName != string.Empty)
                                {
                                    if (updateInformation.message.subType == "HIR" || updateInformation.message.subType == "UJH" || conv.userName == string.Empty )
                                    {
                                        conv.userName = updateInformation.message.convName;
                                    }
                                }

                                if (MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                                {
                                    // The creator id comes from the colleague row matching both
                                    // the conversation id and the message type.
                                    DataRow[] chatColleagueRow = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + updateInformation.message.to + "' and chatconversation_type='" + updateInformation.message.type + "'");
                                    if (chatColleagueRow.Length > 0)
                                    {
                                        conv.creator_id = chatColleagueRow[0]["creator_id"].ToString();
                                    }
                                }
                                // An "ACM" message is added only to a conversation that already
                                // holds messages; any other subType is always added.
                                if (updateInformation.message.subType != "ACM" || conv.messageListDictionary.Count != 0)
                                {
                                    conv.AddMessage(updateInformation.message);
                                }
                                ConversationRepository.AddConversation(conv);

                                // Group and huddle conversations take the conversation name after
                                // being stored, so a name set earlier from a user name is
                                // replaced.
                                if (updateInformation.message.type == "groupchat" || updateInformation.message.type == "huddle")
                                {
                                    if (updateInformation.message.convName != string.Empty && conv.userName != updateInformation.message.convName)
                                    {
                                        conv.userName = updateInformation.message.convName;
                                    }
                                }
                                // Sounds play only for messages from other users: one-to-one chat
                                // needs ChatSoundEnable and group chat needs ChatTeamSoundEnable.
                                if (updateInformation.message.type == "chat")
                                {
                                    if (MainFrameControl.ChatSoundEnable == true && updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                                        MainFrameControl.TogglePlayback("chat");
                                }
                                else if (updateInformation.message.type == "groupchat" && MainFrameControl.ChatTeamSoundEnable == true && updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    MainFrameControl.TogglePlayback("groupchat");
                                }
                            }
                            else if (!ChatManager.conversationList.Contains(conv.id))
                            {
                                if (updateInformation.message.subType == "UMC")
                                    conv.mute = true;
                                else if (updateInformation.message.subType == "UUC")
                                    conv.mute = false;
                                conv.AddMessage(updateInformation.message);

                                if (updateInformation.message.type == "chat")
                                {
                                    if (MainFrameControl.ChatSoundEnable == true && updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                                        MainFrameControl.TogglePlayback("chat");
                                }
                                else if (updateInformation.message.type == "groupchat" && MainFrameControl.ChatTeamSoundEnable == true && updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    MainFrameControl.TogglePlayback("groupchat");
                                }
                            }

                            // Tray notification only for messages from other users, whichever
                            // branch ran above.
                            if (updateInformation.message.from != MainFrameControl.CurrentSite.UserPrimaryID)
                            {
                                MainFrameControl.ShowNotifyIcon(updateInformation.message);
                            }

                            // With auto-open on, a chat tab is opened for this conversation unless
                            // one is already open for its id; the new ChatScreen gets the
                            // message's removed user ids.
                            if(MainFrameControl.ChatScreenAutoOpenOnMessage)
                            {
                                if (MainFrameControl.tabchatscreen == null || !MainFrameControl.tabchatscreen.IsChatScreenOpenForMessageId(conv.id))
                                {
                                    if (chatScreen == null)
                                    {
                                        chatScreen = new ChatScreen(conv, MainFrameControl);
                                        conv.removeIDs = updateInformation.message.removedUserIds;
                                    }
                                    MainFrameControl.showTabChatScreen(chatScreen, false, false);
                                }
                            }

                            // Only a ChatScreen created in this call can be renamed here, since
                            // chatScreen is local and otherwise null. The title is compared
                            // case-insensitively, so "Team" and "TEAM" count as equal and are left
                            // alone.
                            if (updateInformation.message.convName != string.Empty)
                            {
                                if (chatScreen != null)
                                {
                                    string title = chatScreen.txtChatUserName.Text;
                                    if (title.ToUpper() != updateInformation.message.convName.ToUpper())
                                    {
                                        chatScreen.txtChatUserName.Text = SeldaTra.Helper.GetSpecialCharactersFromString(updateInformation.message.convName);
                                        chatScreen.txtChatUserName.ToolTip = SeldaTra.Helper.GetSpecialCharactersFromString(updateInformation.message.convName);
                                        chatScreen.SetToolTipForTabItem(updateInformation.message);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("ChatEngine_messageRecieveEvent Mainwindow inside EX_- " + ex.Message, SeldaTra.LoggingLevel.Error);
                    }
                }));
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatEngine_messageRecieveEvent Mainwindow" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Copies the tray menu checkmark into the config, mirrors it on the footer menu and
        /// MainFrame's sound flag, then saves.
        /// </summary>
        private void ChatSound_Click(object sender, RoutedEventArgs e)
        {
            SeldaTra.DocUserConfig.document.ChatSound = mnuChatSound.IsChecked;
            ucMainFrame.footerUserControl.mnuChatSound.IsChecked = mnuChatSound.IsChecked;
            ucMainFrame.ChatSoundEnable = SeldaTra.DocUserConfig.document.ChatSound;
            SeldaTra.DocUserConfig.SaveUserDocumentConfig();
        }

        /// <summary>
        /// Runs at application exit: disconnect the socket first, then save chat history config,
        /// logs, sync status, the sync folder list and the image file dictionary, and finally reset
        /// MainFrame's sync menu state.
        /// </summary>
        void Current_Exit(object sender, ExitEventArgs e)
        {
            SeldaTra.Helper.WriteToLogFile("Inside Current_Exit", SeldaTra.LoggingLevel.Error, null, false);
            SocketEngine.Disconnect();            

            SeldaTra.Helper.GetChatHistoryConfigFile(true);
            SeldaTra.Helper.saveWriteToLogFileOnExit();
            ucMainFrame.updateSyncStatus();
            FileUtilities.saveFenroDorSyncFolderList();

            MainFrame.SaveImageFileDictionary();

            if (this.MainFrameControl != null)
            {
                MainFrameControl.ResetSyncMenuProcess();
            }

        }

        /// <summary>
        /// Sets width and height before top and left from one rectangle.
        /// </summary>
        void DoResize(Rect rect)
        {
            this.Width = rect.Width;
            this.Height = rect.Height;
            this.Top = rect.Top;
            this.Left = rect.Left;
        }
        /// <summary>
        /// Starts a left-border drag: captures the mouse so move and up events reach the border
        /// even when the pointer leaves it, and snapshots the window bounds as the baseline.
        /// </summary>
        private void FrameLeftBorder_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            this.mouseDown = true;
            this.mouseDownPos = e.GetPosition(ucMainFrame.headertabUserControl.imgUser);
            FrameLeftBorder.CaptureMouse();

            this.OrigRect.X = this.Left;
            this.OrigRect.Y = this.Top;
            this.OrigRect.Width = this.Width;
            this.OrigRect.Height = this.Height;
        }

        /// <summary>
        /// Dragging left makes deltaX positive and widens the window; the width is clamped to
        /// MinWidth and MaxWidth, and Left is moved by the width change so the right edge stays
        /// put. Example: left 1500 and width 325, drag 75 pixels left, so deltaX is 75, width 400
        /// and left 1425, with the right edge still at 1825.
        /// </summary>
        private void FrameLeftBorder_MouseMove_1(object sender, MouseEventArgs e)
        {
            if (mouseDown)
            {
                Point mousePos = e.GetPosition(ucMainFrame.headertabUserControl.imgUser);
                double deltaX = mouseDownPos.X - mousePos.X;
                double width = OrigRect.Width + deltaX;

                if (width < this.MinWidth)
                {
                    width = this.MinWidth;
                }
                else if (width > this.MaxWidth)
                {
                    width = this.MaxWidth;
                }

                Rect newRect = new Rect(OrigRect.Left + (OrigRect.Width - width), this.Top, width, this.Height);                
                DoResize(newRect);
            }
        }

        /// <summary>
        /// Ends the drag, releases the capture and registers the window again as an app bar on the
        /// right edge with its new width.
        /// </summary>
        private void FrameLeftBorder_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            if (mouseDown)
            {
                mouseDown = false;
                FrameLeftBorder.ReleaseMouseCapture();
                SeldaTra.AppBarFunctions.SetAppBar(this, SeldaTra.ABEdge.RIGHT);
            }
        }

        /// <summary>
        /// Marks the settings as launched from the tray menu before forwarding to the footer
        /// handler.
        /// </summary>
        private void mnuAdvancedSettings_Click(object sender, RoutedEventArgs e)
        {
            ucMainFrame.launchFromSystemTrayMenu = true;
            ucMainFrame.footerUserControl.mnuAdvanceSetting_Click(null, null);
            
        }

        /// <summary>
        /// Toggles docking through the footer's dock and undock handlers, chosen by the static
        /// isInDockState.
        /// </summary>
        private void mnuDockUndock_Click(object sender, RoutedEventArgs e)
        {
            if (isInDockState)
            {
                ucMainFrame.footerUserControl.imgUnDock_MouseLeftButtonDown(null, null);
            }
            else
            {
                ucMainFrame.footerUserControl.imgDock_MouseLeftButtonDown(null, null);
            }
        }

        private void mnuEmailSyncLogs_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.footerUserControl.mnuEmailSyncLogs_Click(null, null);
        }

        /// <summary>
        /// Opens the help page in the default browser; mnuOnlineHelp_Click opens the same page.
        /// </summary>
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            SeldaTra.Helper.LaunchURLInDefaultBrowser("https://www.help.example/windows-client");
        }

        private void mnuNotificationSound_Click(object sender, RoutedEventArgs e)
        {
            SeldaTra.DocUserConfig.document.notificationSound = mnuNotificationSound.IsChecked;
            SeldaTra.DocUserConfig.SaveUserDocumentConfig();
            ucMainFrame.footerUserControl.mnuNotificationSound.IsChecked = mnuNotificationSound.IsChecked;
            ucMainFrame.notificationSoundEnable = SeldaTra.DocUserConfig.document.notificationSound;
        }

        private void mnuOnlineHelp_Click(object sender, RoutedEventArgs e)
        {
            SeldaTra.Helper.LaunchURLInDefaultBrowser("https://www.help.example/windows-client");
        }

        private void mnuOnWindowsStartup_Click(object sender, RoutedEventArgs e)
        {
        }

        private void mnuReportaproblem_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.footerUserControl.mnuReportAProblem_Click(null, null);
        }
        /// <summary>
        /// A logged-in user (stored state 1) is logged out through the footer; any other state
        /// triggers the login button instead.
        /// </summary>
        private void mnuSignOut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SeldaTra.DocUserConfig.document.LoggedInState == 1)
                {
                    SeldaTra.Helper.WriteToLogFile("calling mnuLogout_Click() from mnuSignOut_Click----", SeldaTra.LoggingLevel.Error, null, false);
                    ucMainFrame.footerUserControl.mnuLogout_Click(null, null);
                }
                else
                {
                    ucMainFrame.loginUserControl.btnLogin_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("mnuSignOut_Click" + ex.Message, SeldaTra.LoggingLevel.Error, null, false);
            }
        }

        private void MyNotifyIcon_TrayLeftMouseDown_1(object sender, RoutedEventArgs e)
        {
            mnuOpen_Click_1(sender, e);
        }
        private void MyNotifyIcon_TrayMouseDoubleClick_1(object sender, RoutedEventArgs e)
        {
            mnuOpen_Click_1(sender, e);
        }

        /// <summary>
        /// Sets the sync status text when the pointer moves over the tray icon: logged-out users
        /// are asked to log in, and logged-in users without configured sync are asked to configure
        /// it. A configured, logged-in client keeps its current status; exceptions are swallowed.
        /// </summary>
        private void MyNotifyIcon_TrayMouseMove(object sender, RoutedEventArgs e)
        {
            try
            {                
                if (MainFrame.isFenroDorSyncConfigured == true)
                {
                    if (SeldaTra.Constants.loggedInState == 0)
                    {
                        SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Please login to link this computer to " + "FenroDor" + " Sync.";
                    }
                }
                else
                {
                    if (SeldaTra.Constants.loggedInState == 0)
                        SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Please login to link this computer to " + "FenroDor" + " Sync.";
                    else
                        SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Configure Sync to start syncing";
                }
            }
            catch(Exception)
            {
                
            }
        }

        private void syncSummary_Closing(object sender, CancelEventArgs e)
        {
        }
        /// <summary>
        /// Stops the global mouse interception whenever the window gains focus.
        /// </summary>
        private void Window_Activated_1(object sender, EventArgs e)
        {
            InterceptMouse.StopIntercepting();
        }
        /// <summary>
        /// Cleanup runs only when MainFrame was set: a disconnect request goes out on the push
        /// channel, the chat tabs window is closed, both tray icons are disposed and mouse
        /// interception is stopped.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (MainFrameControl != null)
            {
                if (ucMainFrame.pushChannel != null)
                {
                    SeldaTra.Helper.WriteToLogFile("calling sendDisconnectRequest() from Window_Closed", LoggingLevel.LockData, null, false);
                    ucMainFrame.pushChannel.sendDisconnectRequest(true);
                }
                if(this.MainFrameControl.tabchatscreen!=null)
                {
                    this.MainFrameControl.tabchatscreen.Close();
                }
                if (this.MainFrameControl.SyncTaskBarIconHandle != null)
                {
                    this.MainFrameControl.SyncTaskBarIconHandle.MyNotifyIconSync.Dispose();
                }
                MyNotifyIcon.Dispose();
                InterceptMouse.StopIntercepting();
                UC_NotificationFeedsList.StopIntercepting();
            }
        }

        /// <summary>
        /// Unless exitClicked is set, closing is cancelled and the window is minimised, removed
        /// from the taskbar and hidden, so the app keeps running in the tray. The first time, a
        /// balloon explains this, using the site's plural profile label or "Colleagues" as
        /// fallback, and the flag is cleared so it shows only once.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (exitClicked == false)
                {
                    if (MainFrameControl != null)
                    {
                        if (MainFrameControl.showFirstTimeHelpText == true)
                        {
                            string strText = string.Empty;
                            if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_plural))
                            {
                                strText = "Colleagues";
                            }
                            else
                            {
                                strText = MainFrameControl.CurrentSite.profile_label_plural;
                            }
                            MainFrameControl.showFirstTimeHelpText = false;
                            if (MainFrameControl.mainApplicationWindowObject != null)
                            {
                                MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(resBundle.GetString("CommonResourceBundle", "str_dortevan"), "You will continue to receive notifications from your " + strText + " on FenroDor. To quit, right click the icon and choose Exit.", BalloonIcon.Info);
                            }
                        }
                    }
                    e.Cancel = true;
                    this.WindowState = WindowState.Minimized;
                    this.ShowInTaskbar = false;
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Window_Closing Mainwindow" + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        private void Window_Deactivated_1(object sender, EventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// Handles only WM_COPYDATA: a wParam of 0 opens the settings window through MainFrame, and
        /// any WM_COPYDATA is marked handled so WPF does not process it further. Only wParam is
        /// examined, exceptions are swallowed, and zero is returned for every message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
                ref bool handled)
        {
            if (msg == SeldaTra.Constants.WM_COPYDATA)
            {
                try
                {
                    int result = (int)wParam;
                    if (result == 0)
                    {
                        ucMainFrame.CallSettingswindowfromOfficeplugin();
                    }
                    handled = true;
                }
                catch
                {
                }
            }
            return IntPtr.Zero;
        }

        #region New Implementation
        /// <summary>
        /// Stores the auto-open checkmark, saves the config, then mirrors it on the footer menu;
        /// MainFrame's ChatScreenAutoOpenOnMessage decides auto-open in the message handler.
        /// </summary>
        private void mnuAutoOpenChatWindow_Click(object sender, RoutedEventArgs e)
        {
            SeldaTra.DocUserConfig.document.ChatScreenAutoOpenOnMessage =
            mnuAutoOpenChatWindow.IsChecked;
            SeldaTra.DocUserConfig.SaveUserDocumentConfig();
            ucMainFrame.footerUserControl.mnuAutoOpenChatWindow.IsChecked = SeldaTra.DocUserConfig.document.ChatScreenAutoOpenOnMessage;
        }
        #endregion
    }
}
