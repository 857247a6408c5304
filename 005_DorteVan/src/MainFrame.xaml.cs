/*
 * MainFrame is a WPF user control that serves as the client's central hub. It holds a large set of
 * public fields that helper objects and windows read and write, and it forwards most work to six
 * helper objects built in Init_Subclasses, each of which receives this instance. The wrapper
 * methods check that their helper is not null before delegating, so a call that arrives before
 * Init_Subclasses has run does nothing. The constructor builds the UI, derives install paths from
 * the executing assembly and swaps in a staged upgrade executable, creates timers and detects
 * outlook.exe. It then subscribes to the socket engine's static events, connects to the push URL,
 * and finally sets itself as DataContext so XAML bindings read its properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Remoting.Contexts;
using System.Security.Principal;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CefSharp;
using FenroDor.Engine;
using DorteVan.Data;
using DorteVan.HelperClasses;
using DorteVan.WPFWindow;
using SeldaTra;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Newtonsoft.Json;
using Application = System.Windows.Application;
using Exception = System.Exception;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Controls.Primitives;
using System.Text;
using ResourceBundle = SeldaTra.ResourceBundle;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Application_Constants = SeldaTra.Constants;

 
namespace DorteVan
{
    public partial class MainFrame : UserControl, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        #region Fields

        private const string LOG_FOLDER = "\\LOGS\\";

        public static List<string> smileyMapping;
        public int fiveSecondCount;
        public bool isInLogoutProcess;
        public bool showFirstTimeHelpText;
        public static System.Timers.Timer mBroadcastTimer;
        public static MuteConvo muteConvo;
        public static List<string> syncedDirList;
        public AdhocHuddleWindow adhocHuddleWindow;

        public bool IsColleaguesMentionDataMerged { get; set; }
        public bool IsSyncIdReLinkAlreadyVisited { get; set; }
        public bool IsDisplayDomainURL { get; set; }
        public string TwiloIdentity = String.Empty;
        public string TwiloToken = string.Empty;

        /// <summary>
        /// Holds no reference of its own: each read calls SocketEngine.GetInstance(), so callers
        /// get whatever instance the engine hands out at that moment.
        /// </summary>
        public static FenroDor.Engine.SocketEngine MySocketEngine
        {
            get { return FenroDor.Engine.SocketEngine.GetInstance(); }
        }

        public bool firstTimeLaunch = true;
        public string AddFolders_IDs = string.Empty;
        public static ChangePasswordWindow ChangePasswordWindowObj;

        public DataTable chattEAMMasterList = new DataTable();
        public bool ChatSoundEnable;
        public bool ChatTeamSoundEnable;
        public bool PresenceSoundEnable;
        public bool customStatusFlag = true;
        public bool pvtchatpopupEnable;
        public bool teamchatpopupEnable;
        public bool presencepopupEnable;
        public List<string> disbaleFolderList = new List<string>();
        public bool fetchOutlookContactsFlag;
        public bool hyperRealTimeChat = true;
        public bool isDisableSyncCheckBoxSelected = true;
        public bool isInSearchMode;
        public static bool isFenroDorSyncConfigured;
        public bool isNewWindow;
        public bool isOutgoingMail;
        public bool isSelectiveSyncLaunchFromFolderTab;
        public bool isSelectiveSyncLaunchFromSyncSetupWindow;
        public bool isshowCheckBoxInFileView;
        public bool ISSyncDiskSpaceLimitCheck;
        public bool isUpgradeProcessStarted;
        public bool launchFormOutlook;
        public bool launchFromSystemTrayMenu;
        public int lintPopUpitemcount;
        public ProfileWindow LoggedInUserProfileWindow;
        public DorteVan.HelperClasses.FenroDorSyncHandler fenrodorsyncHandler;
        public DispatcherTimer MessageComposeGridHideTimer;
        public ObservableCollection<MessageData> MessageControlCollection;
        public DispatcherTimer MessageGridHideTimer;
        public DispatcherTimer MessageImportContactscollGridHideTimer;
        public DispatcherTimer SyncSummarySaveTimer;
        public DispatcherTimer MessageInvitecollGridHideTimer;
        public int MessageCount;
        public FenroDorJsonConnector mobjConnector;
        public bool notificationpopupEnable;
        public bool notificationSoundEnable;
        public ProfileWindow OtherUserProfileWindow;
        public bool OutlookEnableFlag;
        public PushNotificationChannel pushChannel;
        public bool refreshFolderMenuClicked;
        public bool removeAddTab;
        public bool replaceAttachmentWithLink;
        public IRibbonUI ribbon;
        public string mstrBreadCrumbFolder = string.Empty;
        public string RemoveFolders_IDs = string.Empty;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        public DispatcherTimer showAnimationTimer;
        public DispatcherTimer showChatRetryTimeAnimationTimer;
        public bool showSystemTrayNotification;
        public InviteColleagues_Email inviteColleagues;
        public double SyncDiskSpaceLimit = 5;
        /// <summary>
        /// Created inline, so it exists before the constructor runs; the constructor wires its Tick
        /// handler and a 500 ms interval but does not start it.
        /// </summary>
        public DispatcherTimer SyncdispatcherTimer = new DispatcherTimer();
        public string syncDownloadBandwidthSelectedOption = "1";
        public string syncDownloadLimitValue = string.Empty;
        public string syncUploadBandwidthSelectedOption = "1";
        public string syncUploadLimitValue = string.Empty;
        public DorteVan.WPFWindow.FenroDorSyncSetupWindow syncSetupWindow;
        public DorteVan.HelperClasses.FenroDorSyncTaskBarIconHandler SyncTaskBarIconHandle;
        public TabChatScreen tabchatscreen;
        public Visibility WebSocketIconVisibility;
        public int retryConnectionTimer;
        public bool ISPremiumAccount;
        public bool restarting;
        public bool showModificationPopupOnChange;
        public bool showConfirmationPopupOnChange;
        public System.Threading.Thread TeamThread;
        public UC_MessageNotificationBalloon messagePopupBalloon;
        public UC_PresenceNotificationBalloon presencePopupBalloon;
        public bool SocketConnectedThreadRunning;


        public string Linkedin_AccessToken = "";
        public string Linkedin_CompanyName = "";

        public string Google_AccessToken = "";
        public string Google_RefreshToken = "";

        private System.Timers.Timer timer;

        public bool onSuccessConfirmation = true;
        public StringBuilder strerrorMessage = new StringBuilder();

        public event ALLChatTeamCompletedHandler ALLTeamCompleted;

        public string previousCookie = string.Empty;

        /// <summary>
        /// Starts as "SOCKET_DISCONNECTED" and is exposed read-only through SocketConnectionStatus,
        /// but the field itself is public, so other code writes it directly; no PropertyChanged is
        /// raised when it changes.
        /// </summary>
        public string _socketConnectionStatus = "SOCKET_DISCONNECTED";

        public Dictionary<string, bool> mstrSpeicalEventDateDictionary = new Dictionary<string, bool>();

        public string SocketConnectionStatus
        {
            get { return _socketConnectionStatus; }
        }

        public bool IsTeamSearchTeamFailed;
        private System.Threading.Thread Officepluginthread;
        private RoundedAppIcon roundedAppIconObj;
        private Site _currentSite;
        private List<UploadFilesorFolderList> filepaths;
        public UploadFiles up;
        public static System.Timers.Timer mobjKillFenroDorSyncTimer;
        public bool isUnlinkButtonPressed;
        private bool processSync = true;

        #endregion Fields

        #region Sub-classes
        /// <summary>
        /// All six helper fields start null and are filled only by Init_Subclasses; the wrapper
        /// methods below rely on those null checks.
        /// </summary>
        public MainFrameSync mainFrameSync = null;
        public UpdateUI_Login_Logout updateUI_Login_Logout = null;
        public MainFrame_Notification mainFrame_NotificationIcon = null;
        public MainFrame_Push_Socket mainFrame_Push_Socket = null;
        public MainFrame_ChangePswd mainFrame_ChangePswd = null;
        public MainFrame_OfficePlugin mainFrame_OfficePlugin = null;

        /// <summary>
        /// Each helper receives this MainFrame so it can use the public fields and controls here.
        /// The constructor calls this right after InitializeComponent, so named controls already
        /// exist when the helpers are built.
        /// </summary>
        private void Init_Subclasses()
        {
            this.mainFrameSync = new MainFrameSync(this);
            this.updateUI_Login_Logout = new UpdateUI_Login_Logout(this);
            this.mainFrame_NotificationIcon = new MainFrame_Notification(this);
            this.mainFrame_Push_Socket = new MainFrame_Push_Socket(this);
            this.mainFrame_ChangePswd = new MainFrame_ChangePswd(this);
            this.mainFrame_OfficePlugin = new MainFrame_OfficePlugin(this);
        }

        /// <summary>
        /// Called on every tick of SyncSummarySaveTimer; does nothing if mainFrameSync has not been
        /// created.
        /// </summary>
        public void SaveMangoSyncSummary()
        {
            if (this.mainFrameSync != null)
            {
                this.mainFrameSync.SaveMangoSyncSummary();
            }
        }

#endregion Sub-classes

        public DataTable AuthenticationConfigurations { get; set; }

        public int chatSortOrder { get; set; }

        public int chatSortType { get; set; }

        public string clientVersion { get; set; }

        public Site CurrentSite
        {
            get { return _currentSite; }
            set { _currentSite = value; }
        }

        public string domainID { get; set; }

        public string downloadDefaultPath { get; set; }

        public bool isNetworkAvailable { get; set; }

        public bool isOnSyncView { get; set; }

        public bool isSelectSaveLocationEnable { get; set; }

        public bool isSocketAvailable { get; set; }

        public bool isZeroFollowers { get; set; }

        public MainWindow mainApplicationWindowObject { get; set; }

        public int NetworkRetryTimer { get; set; }

        public IPremiumFeatures PremiumFeaturesWindow { get; set; }

        public int SearchsortOrder { get; set; }

        public int SearchsortType { get; set; }

        public SecurityLevelInfo SecurityLevelInfoWindow { get; set; }

        public int selectedChatScreen { get; set; }

        public int selectedTab { get; set; }

        public int sortOrder { get; set; }

        public int sortType { get; set; }

        public int syncOpenFolder { get; set; }

        public int syncSortOrder { get; set; }

        public int syncSortType { get; set; }

        public string uploadDefaultPath { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so DocUserConfig.document must
        /// already be loaded when a MainFrame is created, or this read fails.
        /// </summary>
        private int _configuredFontSize = DocUserConfig.document.ConfiguredFontSize;

        public int ConfiguredFontSize
        {
            get { return _configuredFontSize; }
            set
            {
                // Returning early on an equal value keeps bindings from refreshing needlessly,
                // e.g. setting 12 when the size is already 12 raises no event.
                if (_configuredFontSize == value)
                    return;

                _configuredFontSize = value;
                // The literal name must match the property name exactly, or XAML bindings on
                // ConfiguredFontSize will not refresh.
                OnPropertyChanged("ConfiguredFontSize");
            }
        }


        #region Static Methods
        /// <summary>
        /// Set the progress bar status
        /// </summary>
        /// <param name="pstrUploadOrDownload">pstrUploadOrDownload (Upload or Download)</param>
        /// <param name="pobjProgressBarWindow">pobjProgressBarWindow </param>
        /// <param name="pintProgressPercentage">pintProgressPercentage (progress percentage)</param>
        /// <param name="plngarrProgressdata">plngarrProgressdata </param>
        public static void SetProgressBarStatus(string pstrUploadOrDownload, UC_FileStatusBar pobjProgressBarWindow, int pintProgressPercentage, long[] plngarrProgressdata)
        {
            // The bar takes the percentage as given. The text is the label, then element 1
            // formatted, " / ", then element 0 formatted; for "Upload" with {1048576, 524288} the
            // text shows the size of 524288 before the size of 1048576.
            pobjProgressBarWindow.prgBarStatus1.Value = pintProgressPercentage;
            string fileSize1 = string.Empty;
            string fileSize2 = string.Empty;
            // With a null array both sizes stay empty, so the text reduces to the label followed
            // by "  / ". A non-null array needs at least two elements or the index reads throw.
            if (plngarrProgressdata != null)
            {
                fileSize1 = Helper.GetFileSize(plngarrProgressdata[0]);
                fileSize2 = Helper.GetFileSize(plngarrProgressdata[1]);
            }
            // The composed string goes through the text box's GetDottedPath before assignment
            // rather than being set directly.
            pobjProgressBarWindow.txtStatus.Text = pobjProgressBarWindow.txtStatus.GetDottedPath(pstrUploadOrDownload + " " + fileSize2 + " / " + fileSize1);
        }
        #endregion Static Methods

        #region Methods

        /// <summary>
        /// Reset the sync menu process
        /// </summary>
        public void ResetSyncMenuProcess()
        {
            if (this.mainFrameSync != null)
            {
                this.mainFrameSync.ResetSyncMenuProcess();
            }
        }

        /// <summary>
        /// Forwards to the push/socket helper; a no-op until Init_Subclasses has created it.
        /// </summary>
        public void AfterSocketConnect()
        {
            if (this.mainFrame_Push_Socket != null)
            {
                this.mainFrame_Push_Socket.AfterSocketConnect();
            }
        }

        // Calculate list of synced folders
        public void calculateSycedFolderList(string[] psyncedDirList)
        {
            if (this.mainFrameSync != null)
            {
                this.mainFrameSync.calculateSycedFolderList(psyncedDirList);
            }
        }

        /// <summary>
        /// Office plugin entry points forward unchanged to mainFrame_OfficePlugin and are ignored
        /// while it is null.
        /// </summary>
        public void CallChatfromOfficePlugin(string chatColleagueID, string chatScreenname, string chatType, string conv_sub_type)
        {
            if (this.mainFrame_OfficePlugin != null)
            {
                this.mainFrame_OfficePlugin.CallChatfromOfficePlugin(chatColleagueID, chatScreenname, chatType, conv_sub_type);
            }
        }
        public void CallDocumentInfofromOfficePlugin(string FileId, string FileName)
        {
            if (this.mainFrame_OfficePlugin != null)
            {
                this.mainFrame_OfficePlugin.CallDocumentInfofromOfficePlugin(FileId, FileName);
            }
        }

        /// <summary>
        /// relativePath and Isfile pass straight through to the sync helper without any path
        /// conversion here.
        /// </summary>
        public void CallForceSyncFromExplorer(string relativePath, bool Isfile)
        {
            if (this.mainFrameSync != null)
            {
                this.mainFrameSync.CallForceSyncFromExplorer(relativePath, Isfile);
            }
        }

        /// <summary>
        /// Waiting for pending finalizers first means objects whose finalizers just ran can be
        /// reclaimed by the Collect that follows. Any exception is only logged at HIGH level.
        /// </summary>
        public void callGC()
        {
            try
            {
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("callGC()----Exception: " + ex.Message, LoggingLevel.HIGH, null, true);
            }
        }
        public void CallNewShareWindowfromOfficePlugin(string FileId, string FileName, string ShareLink, bool IsSharePublic, bool IsShare)
        {
            if (this.mainFrame_OfficePlugin != null)
            {
                this.mainFrame_OfficePlugin.CallNewShareWindowfromOfficePlugin(FileId, FileName, ShareLink, IsSharePublic, IsShare);
            }
        }
        /// <summary>
        /// Builds the path argument the share window expects. Isfile is tested on the full local
        /// path before trimming, because after trimming File.Exists would no longer find it.
        /// </summary>
        public void CallShareWindowfromFileSearch(string FileId, string FileName, string ShareLink, string relativePath = "")
        {
            try
            {
                bool Isfile = false;
                // An empty path skips the conversion, so Isfile stays false and escaping "" passes
                // "" on.
                if(relativePath != "")
                {
                    Isfile = File.Exists(relativePath);
                    // Replace removes every occurrence of the sync folder text, not only a leading
                    // one. With a sync folder of C:\Sync, "C:\Sync\Docs\a b.txt" becomes "\Docs\a
                    // b.txt", then "/Docs/a b.txt", then "%2FDocs%2Fa%20b.txt" after
                    // EscapeDataString.
                    relativePath = relativePath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                    relativePath = relativePath.Replace(@"\", "/");
                }

                relativePath = Uri.EscapeDataString(relativePath);
                ShareFileWindow sharewindow = new ShareFileWindow(this, FileId, FileName, ShareLink, Isfile, relativePath);
                sharewindow.Topmost = true;
                sharewindow.Show();
            }
            catch (Exception ex)
            {
                // Failures, including any thrown while building or showing the window, are logged
                // with the stack trace and the method returns quietly.
                Helper.WriteToLogFile("CallShareWindowfromFileSearch  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.HIGH, null, true);
            }
        }
        public void CallShareWindowfromOfficePlugin(string FileId, string FileName, string ShareLink, string relativePath="")
        {
            // BeginInvoke queues the work on the UI dispatcher, so a caller on another thread can
            // use this method; it returns before the window is shown. Unlike the file-search path,
            // relativePath is passed through without conversion or escaping.
            this.Dispatcher.BeginInvoke(
            new System.Action(() =>
            {
            ComposeWindowTeamColleagues objComposeWindowTeamColleagues = new ComposeWindowTeamColleagues(this, FileId, FileName, ShareLink, relativePath);//Include relativePath for publish
            objComposeWindowTeamColleagues.Show();
            }));
        }

        /// <summary>
        /// The grid and the text box always change together, either both visible or both collapsed.
        /// The constructor loads IsDisplayDomainURL from DocUserConfig just before calling this.
        /// </summary>
        public void DisplayDomainUrlAsPerPreferanceSetting()
        {
            if (IsDisplayDomainURL == true)
            {
                loginUserControl.GrdDomainURL.Visibility = Visibility.Visible;
                loginUserControl.txtDomainURL.Visibility = Visibility.Visible;
            }
            else
            {
                loginUserControl.GrdDomainURL.Visibility = Visibility.Collapsed;
                loginUserControl.txtDomainURL.Visibility = Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Both unlink methods defer to mainFrameSync and do nothing while it is null.
        /// </summary>
        public void OnCallUnLinkSyncApiResponse(object sender)
        {
            if (this.mainFrameSync != null)
            {
                this.mainFrameSync.OnCallUnLinkSyncApiResponse(sender);
            }
        }

        public void callUnlinkSyncAPIandUpdateUI(object windowObject)
        {
            if (this.mainFrameSync != null)
            {
                this.mainFrameSync.CallUnlinkSyncAPIandUpdateUI(windowObject);
            }
        }

        #endregion Methods

        public MainFrame()
        {
            // Must run first, since the footer, header and login controls used below are assigned
            // by InitializeComponent.
            InitializeComponent();

            Init_Subclasses();

            // Sets the Constants paths that later steps read, such as STR_LAUNCH_APPLICATION_PATH
            // for RegisterTaskForUpgrade; it also attempts the upgrade executable swap.
            InitPaths();
            footerUserControl.MnuSSLInfo.Visibility = Visibility.Collapsed;
            footerUserControl.mnuPremiumFeatures.Visibility = Visibility.Collapsed;
            footerUserControl.mnuAdvanceSetting1.Visibility = Visibility.Collapsed;
            footerUserControl.mnuAdvanceSetting.Visibility = Visibility.Visible;
            footerUserControl.mnuNotificationPopup.Style = FindResource("SimpleMenuItem") as Style;
            gridHeader.Visibility = Visibility.Visible;
            footerUserControl.mnuEmailSyncLogs.Header = " Report a Problem";
            refreshResourceBundleUI();
            // Created after the helpers and after the paths are set, and receives this instance
            // like they do.
            fenrodorsyncHandler = new DorteVan.HelperClasses.FenroDorSyncHandler(this);
             
            selectedTab = -1;
            // This starts in the logged-out state (0) until a login or a resumed session changes it.
            Constants.loggedInState = 0;
            selectedChatScreen = (int)Application_Constants.DefaultChatScreenName.ChatColleaguesListTab;
            // Creates and wires the message, animation and summary timers; none of them is started
            // here.
            Timer();
            IsDisplayDomainURL = DocUserConfig.document.IsDisplayDomainURL;
            DisplayDomainUrlAsPerPreferanceSetting();
            // An empty result means outlook.exe was not found. Otherwise the install is flagged
            // and its major version is stored in Constants.MSOFFICE_VERSION.
            string outlookPath = Helper.GetComponentPath("outlook.exe");
            if (outlookPath != string.Empty)
            {
                isOutlookInstalled = true;
                Constants.MSOFFICE_VERSION = Helper.GetMajorVersion(outlookPath);
            }
            // The handlers are attached before Connect below, so a connected event raised during
            // connection is not missed. These are static events, so the engine's delegates keep
            // this instance referenced.
            SocketEngine.socketConnectedEvent += SocketEngine_socketConnectedEvent;
            SocketEngine.socketRecieveEvent += SocketEngine_socketRecieveEvent;
            // The Windows service is started before the push connection is opened.
            Helper.StartWindowsService();
            SocketEngine.Connect(Constants.PUSH_NOTIFICATION_URL);
            // The tick handler and 500 ms interval are set here, but the timer runs only once
            // other code starts it.
            SyncdispatcherTimer.Tick += dispatcherTimer_Tick;
            SyncdispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            Helper.setwriteToLogFileJobTimer(30);
            Helper.RegisterTaskForUpgrade(Constants.STR_LAUNCH_APPLICATION_PATH);
            // Set last, so bindings on this control read values that are already initialised when
            // they first evaluate.
            DataContext = this;
        }

        public void CheckSilentUpgrade()
        {
            if (this.updateUI_Login_Logout != null)
            {
                this.updateUI_Login_Logout.CheckSilentUpgrade();
            }
        }

        private void InitPaths()
        {
            // Replace acts on the whole path, so a directory named DorteVan is rewritten too:
            // "C:\DorteVan\DorteVan.exe" becomes "C:\Launch Application\Launch Application.exe".
            Constants.STR_LAUNCH_APPLICATION_PATH = Assembly.GetExecutingAssembly().Location;
            // This derives the launcher path from this assembly's location, e.g.
            // "...\DorteVan.exe" becomes "...\Launch Application.exe". The paths below are built
            // by replacing that file name.
            Constants.STR_LAUNCH_APPLICATION_PATH = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("DorteVan", "Launch Application");
            // Sibling files are found by replacing the launcher file name, so they resolve in the
            // launcher's folder, e.g. "...\ignorefilelist.txt".
            Constants.STR_IGNORE_ITEM_FILE = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "ignorefilelist.txt");
            Constants.STR_IGNORE_ITEM_FILE = Constants.STR_IGNORE_ITEM_FILE.Replace("DorteVan.exe", "ignorefilelist.txt");
            Constants.STR_GETTING_STARTED_FILE_PATH = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "Getting started with Sync.pdf");
            Constants.STR_MAINFOLDER_ICON_PATH = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "MainFolder.ico");
            // The icon and application paths keep the unmodified assembly location rather than the
            // launcher path.
            Constants.STR_APPLICATION_ICON_PATH = Assembly.GetExecutingAssembly().Location;
            Constants.STR_FENRODOR_APPLICATION_PATH = Assembly.GetExecutingAssembly().Location;
            Constants.STR_FENRODORSYNC_APPLICATION_PATH = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "FenroDorSync\\FenroDorSync.exe");
            // Copies the launcher and application paths into the user config document, so code
            // reading the config sees the same paths.
            DocUserConfig.document.launchApplicationPath = Constants.STR_LAUNCH_APPLICATION_PATH;
            DocUserConfig.document.fenroDorApplicationPath = Constants.STR_FENRODOR_APPLICATION_PATH;

            //upgrade path
            Constants.UPGARDELOCATION = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "Upgrade.exe");
            Constants.UPGARDELOCATIONZIP = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "Upgrade.zip");
            // Must follow the two assignments above, since it receives them as the zip source and
            // the target executable.
            CheckUpgradeFileReplace(Constants.UPGARDELOCATIONZIP, Constants.UPGARDELOCATION);

        }

        /// <summary>
        /// Extracts the zip into "extractloc" under the base directory. If Upgrade.exe is found
        /// there and the running Upgrade process is handled, it overwrites the target executable,
        /// then deletes the folder and the zip.
        /// </summary>
        private void CheckUpgradeFileReplace(string zip, string exe)
        {
            try
            {
                var ExtractFileLocation = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "extractloc");
                // Throws if the zip is absent or a file with the same name already exists in the
                // destination. The catch below then logs a fixed message and nothing is replaced.
                ZipFile.ExtractToDirectory(zip, ExtractFileLocation);
                if (Directory.Exists(ExtractFileLocation))
                {
                    var exeLoc = Path.Combine(ExtractFileLocation, "Upgrade.exe");
                    if (File.Exists(exeLoc))
                    {
                        var KilledStatus = KillUpgradeExe();
                        // If KillUpgradeExe returns false, the copy is skipped and both the
                        // extracted folder and the zip are left in place.
                        if (KilledStatus)
                        {
                            File.Copy(exeLoc, exe, true);
                            Directory.Delete(ExtractFileLocation, true);
                            File.Delete(zip);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text is not logged, only a fixed marker.
                Helper.WriteToLogFile("calling CheckUpgradeFileReplace----2", LoggingLevel.HIGH, null, false);
            }
        }

        /// <summary>
        /// Returns true whether or not an Upgrade process was running, and false only when an
        /// exception is caught, for example when Kill is refused.
        /// </summary>
        private bool KillUpgradeExe()
        {
            try
            {
                var useless = Process
                          .GetProcessesByName("Upgrade");
                if (useless.Count() > 0)
                {
                    // Only the first process named "Upgrade" is killed, even if several are
                    // running.
                    useless[0].Kill();
                }
                // Kill does not wait for the process to exit, so the short pause gives it time to
                // release Upgrade.exe before the caller overwrites it.
                Thread.Sleep(100);
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("calling KillUpgradeExe----2", LoggingLevel.HIGH, null, false);
            }
            return false;

        }

        /// <summary>
        /// The wait animation ticks every 100 ms and the chat retry animation every 1100 ms. The
        /// message grids hide after 5000 ms, except the import-contacts grid, which waits 8000 ms.
        /// </summary>
        private void Timer()
        {
            showAnimationTimer = new DispatcherTimer();
            showAnimationTimer.Interval = TimeSpan.FromMilliseconds(100);
            showAnimationTimer.Tick += new EventHandler(showAnimationTimerFetchingWait_Tick);
            showChatRetryTimeAnimationTimer = new DispatcherTimer();
            showChatRetryTimeAnimationTimer.Interval = TimeSpan.FromMilliseconds(1100);
            showChatRetryTimeAnimationTimer.Tick += new EventHandler(showChatRetryTimeAnimationTimer_Tick);
            MessageGridHideTimer = new DispatcherTimer();
            MessageGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageGridHideTimer.Tick += MessageGridHideTimer_Tick;
            MessageImportContactscollGridHideTimer = new DispatcherTimer();
            MessageImportContactscollGridHideTimer.Interval = TimeSpan.FromMilliseconds(8000);
            MessageImportContactscollGridHideTimer.Tick += MessageImportContactscollGridHideTimer_Tick;
            MessageComposeGridHideTimer = new DispatcherTimer();
            MessageComposeGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageComposeGridHideTimer.Tick += MessageComposeGridHideTimer_Tick;
            SyncSummarySaveTimer = new DispatcherTimer();
            // The sync summary is saved every three minutes while this timer runs.
            SyncSummarySaveTimer.Interval = TimeSpan.FromMinutes(3); //SavetoLogInterval
            SyncSummarySaveTimer.Tick += SyncSummarySaveTimer_Tick;
            MessageInvitecollGridHideTimer = new DispatcherTimer();
            MessageInvitecollGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageInvitecollGridHideTimer.Tick += MessageInvitecollGridHideTimer_Tick;
        }

 

        /// <summary>
        /// Logs a marker before each save, so the log shows how often the summary is written.
        /// </summary>
        private void SyncSummarySaveTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("calling SaveMangoSyncSummary----2", LoggingLevel.HIGH, null, false);
            SaveMangoSyncSummary();
        }


    }
}
