/*
 * Gathers the values the add-ins and the client share: data folders and program paths, the local
 * service's port and address, the running session's login state and transfer buffer sizes,
 * presence and chat texts, sync progress figures, message texts and enumerations. The static
 * fields are plain mutable globals with no locking, so any part reads whatever was last assigned.
 * A start-up routine such as the Word add-in's overwrites some defaults, for example the packet
 * sizes and the client program path. Path defaults built from Environment and AppDomain are
 * computed once, when Constants is first used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace SeldaTra
{
    /// <summary>
    /// Values shared by every part. Most members are the running session's state: the client
    /// assigns them while it runs, so they are static fields; only the fixed texts and the names
    /// used in case labels are constants. Other parts may add members in files of their own.
    /// </summary>
    public static partial class Constants
    {
        #region Folders and files
        /// <summary>
        /// Root of the program's data. Empty until the client sets it at start-up (ProgramData on a
        /// server, the user's roaming AppData otherwise); Helper falls back to the user's roaming
        /// AppData while it is empty, as the client does.
        /// </summary>
        public static string FENRODOR_APPDATA_PATH = String.Empty;

        /// <summary>
        /// Sync settings folder; the client's per-user default (LocalAppData\FenroDorSync), which it
        /// replaces on a server.
        /// </summary>
        public static string FENRODORSYNC_CONFIG_FOLDER_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FenroDorSync");

        public static string FENRODORSYNCFOLDERPATH = String.Empty;
        /// <summary>
        /// Like the sync config folder, this is computed from the current user's profile folder the
        /// first time Constants is touched, and it stays fixed for the process unless assigned.
        /// </summary>
        public static string USERFOLDERPATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "FenroDor");
        public static string STR_DEFAULT_DOWNLOAD_LOCATION = "C:\\FenroDor";
        /// <summary>
        /// Both executable paths are resolved against AppDomain.CurrentDomain.BaseDirectory of
        /// whichever process loads this class. The Word add-in overwrites
        /// STR_FENRODOR_APPLICATION_PATH at start-up with the path from its user configuration.
        /// </summary>
        public static string STR_LAUNCH_APPLICATION_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Launch Application.exe");
        public static string STR_FENRODOR_APPLICATION_PATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DorteVan.exe");
        public static string STR_FENRODORSYNC_APPLICATION_PATH = String.Empty;
        public static string STR_APPLICATION_ICON_PATH = String.Empty;
        public static string STR_MAINFOLDER_ICON_PATH = String.Empty;
        public static string STR_GETTING_STARTED_FILE_PATH = String.Empty;
        public static string STR_IGNORE_ITEM_FILE = String.Empty;
        public static string STR_IGNORE_ITEM_LIST = String.Empty;
        public static string STR_DEFAULT_IMAGE_PATH = String.Empty;
        public static string UPGARDELOCATION = String.Empty;
        public static string UPGARDELOCATIONZIP = String.Empty;
        public static string FAVOURATIE_PATH = String.Empty;
        public const string STR_PATH_RESORCE_COMMAN = "pack://application:,,,/Resources/Common/";
        public const string STR_PATH_RESORCE_USERCONTROL = "pack://application:,,,/Resources/UserControl/";
        #endregion

        #region Local service
        /// <summary>
        /// TCP port of the local service (NorroVo) on this machine; its clients connect to
        /// PUSH_NOTIFICATION_URL, which names the same port on the loopback address.
        /// </summary>
        public const int ServicePort = 8990;
        public static readonly string PUSH_NOTIFICATION_URL = "127.0.0.1:" + ServicePort;
        /// <summary>
        /// The Windows message id for WM_COPYDATA, which passes a block of data from one window to
        /// another.
        /// </summary>
        public const int WM_COPYDATA = 0x004A;
        #endregion

        #region Session
        public static string APPLICATION_VERSION = String.Empty;
        public static string COOKIE = String.Empty;
        public static string SESSION_ID = String.Empty;
        public static string LastUserSession = String.Empty;
        public static string CURRENT_URL = String.Empty;
        public static string CURRENT_USERID = String.Empty;
        public static string CURRENT_PASSWORD = String.Empty;
        public static string CURRENT_USER_PRIMARY_ID = String.Empty;
        public static string CURRENT_DOMAIN_PLAN = String.Empty;
        public static bool CURRENT_ISPREMIUMACCOUNT = false;
        public static string LOGGED_IN_USER_ID = String.Empty;
        public static string LOGGED_IN_USER_NAME = String.Empty;
        /// <summary>
        /// Holds a LoginStatus value; 0 is LoginStatus.LOGGED_OUT, so the process starts logged
        /// out.
        /// </summary>
        public static int loggedInState = 0;
        /// <summary>
        /// Holds a LoginMethodType value as an int; the start value 0 is UserPass.
        /// </summary>
        public static int LOGIN_METHOD = 0;
        public static string LOGIN_ACCESS_ERROR = String.Empty;
        /// <summary>
        /// Starts at DateTime.MinValue, so any elapsed time measured from it before an assignment
        /// is larger than any real interval.
        /// </summary>
        public static DateTime LAST_LOGIN_REQUEST_TIME = DateTime.MinValue;
        public static string LAST_MESSAGE_RECEIVE_TIME = String.Empty;
        public static bool isInReauthenticationProcess = false;
        public static string OC_DEFAULT_DOMAINURL = String.Empty;
        public static string SIGNUP_URL_Selected = "https://prod.signup.example"; // the sign-up wizard starts on production
        public static string COMPUTER_NAME = String.Empty;
        public static string COMPUTER_PROCESSOR_ID = String.Empty;
        public static string COMPUTER_HARD_DISK_ID = String.Empty;
        public static int MSOFFICE_VERSION = 0;
        /// <summary>CRC of the upgrade package the server announced.</summary>
        public static string CRC = String.Empty;
        public static bool SERVER_ACTION_RELOGIN_FLAG = false;
        public static string SERVER_ACTION_SOCKET_INTERVAL = String.Empty;
        public static bool refreshCurrentTab = false;
        /// <summary>
        /// Bytes per transfer packet, 10 240 by default. The Word add-in replaces both sizes with
        /// the settings BufferSize when that is non-zero, and otherwise sets them back to 10 240.
        /// </summary>
        public static int DOWNLOAD_PACKET_SIZE = 1024 * 10;
        public static int UPLOAD_PACKET_SIZE = 1024 * 10;
        #endregion

        #region Presence and chat
        /// <summary>
        /// Each presence name has a string code beside it; AppPresence holds the name, not the
        /// code, and starts as "Online".
        /// </summary>
        public const string PRESENCE_ONLINE = "Online";
        public const string PRESENCE_ONLINE_VALUE = "3";
        public const string PRESENCE_IDLE = "Idle";
        public const string PRESENCE_IDLE_VALUE = "6";
        public static string AppPresence = PRESENCE_ONLINE;
        public static string ApppPreviousPresence = String.Empty;
        public static bool InProcessPresence = false;
        public static string STR_CUSTOMSTATUS_TEXT = String.Empty;
        public static string SEARCH_TEXTBOX_STRING = String.Empty;
        public static string STR_CHAT_INVITETEXT_STARTTYPING = "Start typing a name";
        public static string STR_ENTER_COLLEAGUENAME = "Enter colleague name";
        /// <summary>
        /// Templates for string.Format: with the argument "colleague", STR_ENTER_COLLEAGUE_NAME
        /// gives "Enter colleague name", which is also the fixed text of STR_ENTER_COLLEAGUENAME.
        /// </summary>
        public static string STR_ENTER_COLLEAGUE_NAME = "Enter {0} name";
        public static string STR_ENTER_COLLEAGUE_NAME_TEAM_NAME = "Enter {0} or team name";
        /// <summary>
        /// Both tables start null, so reading rows before anything assigns them throws
        /// NullReferenceException.
        /// </summary>
        public static DataTable EMOJITABLE = null;
        public static DataTable ColleaguesPermissionTable = null;
        #endregion

        #region Sync
        public static DataTable FENRODORSYNC_ACTIVITY = null;
        public static string FENRODORSYNC_CURRENT_OPERATION = String.Empty;
        public static string FENRODORSYNC_CURRENT_SYNCING_STATUS = String.Empty;
        public static string FENRODORSYNC_CURRENT_SYNCING_ERRORSTATUS = String.Empty;
        public static string FENRODORSYNC_PAUSED_STATUS = String.Empty;
        /// <summary>
        /// Progress counters for the file being synced and for the whole run. Sizes are decimals
        /// whose unit text is held separately in the matching _TYPE field.
        /// </summary>
        public static int FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT = 0;
        public static int FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT = 0;
        public static decimal FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE = 0;
        public static decimal FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE = 0;
        public static string FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE_TYPE = String.Empty;
        public static string FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE_TYPE = String.Empty;
        public static string FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME = String.Empty;
        public static List<string> FENRODORSYNC_CURRENTFILESYNCED_PATH = new List<string>();
        public static bool FENRODORSYNC_ISUPTODATE = false;
        public static DateTime FENRODOR_STARTSYNC_TIME = DateTime.MinValue;
        public static Queue<string> FenroDorSync_Events = new Queue<string>();
        public static bool FenroDorSync_Socket_Connected = false;
        public static bool IsInSyncMoveFolderProcess = false;
        public static string SYNC_COMPUTER_UNIQUE_ID = String.Empty;
        public static string SUMMARYERRORSYNCSTRING = String.Empty;
        public const string NAME = "name";
        public const string ACTIVITY = "activity";
        public const string PATH = "path";
        public const string TIME = "time";
        public const string ISDIRECTORY = "isDirectory";
        public const string SYNCFOLDERSTATUS = "syncFolderStatus";
        public const string CLOUD_FOLDER_ID = "CLOUD";
        public const string SYNCSUMMARY = "SyncSummary";
        public const string SYNCSETUP = "SyncSetup";
        public const string SUCCESS = "SUCCESS";
        public const string NotificationIcon_ToolTip_Status = "Syncing {0}";
        /// <summary>
        /// Tooltip format: the arguments "Uploading", 3 and "2 minutes" give "Uploading 3 files, 2
        /// minutes left". The rename form takes four arguments, so "Renamed", 1, 5, "Docs" gives
        /// "Renamed 1 of 5 files in Docs".
        /// </summary>
        public const string NotificationIcon_ToolTip_Progress = "{0} {1} files, {2} left";
        public const string NotificationIcon_ToolTip_Status_rename = "{0} {1} of {2} files in {3}";
        #endregion

        #region Texts
        public const string STR_APPLICATION_TITLE = "FenroDor for Windows";
        public const string STR_BUTTON_OK = "OK";
        public const string STR_ERROR = "Error";
        public const string QUESTION = "Question";
        public const string LOGINBOX = "Please log in to continue.";
        public const string NO_NETWORK = "No network connection is available.";
        /// <summary>
        /// Three names carry the same text, so a change to the wording has to be made in each one
        /// for every caller to show it.
        /// </summary>
        public const string STR_UNEXPECTED_ERROR = "An unexpected error occurred. Please try again.";
        public const string STR_DEFAULT_UNEXPECTED_ERROR = "An unexpected error occurred. Please try again.";
        public const string UNEXPECTED_ERROR_MESSAGE = "An unexpected error occurred. Please try again.";
        public const string STR_UNABLE_TO_ESTABLISH_SOCKET_CONNECTION_MSG = "Unable to connect to the FenroDor service on this computer.";
        public const string STR_REPORT_TO_SUPPORT_MSG = "Your report has been sent to support.";
        public const string STR_EMAILLOG_FAIL_MESSAGE = "The log files could not be attached. Please send {0} to support.";
        public const string REPORTMANGOSUPPORT = "support@fenrodor.example";
        public const string SupportEmail = "support@fenrodor.example";
        /// <summary>Passed as a logging level by some callers.</summary>
        public const LoggingLevel FATAL = LoggingLevel.Fatal;
        #endregion

        #region Enumerations
        /// <summary>
        /// Members without explicit values count from 0, so HeaderType is 0 and OtherHeaderType is
        /// 1, alongside OutlookUser 3 and googleUser 18.
        /// </summary>
        public enum eChatType { HeaderType, OtherHeaderType, googleUser = 18, OutlookUser = 3 }
        public enum ePresence { Online, Offline }
        public enum eSortingType { Fenrodor = 8, Otherdomain = 9, google = 10, connectbutton = 15, Offline = 7 }
        /// <summary>
        /// GroupChat and Connect share 2, and Google and Outlook share 3. A stored number cannot
        /// tell the members of a pair apart, and ToString on such a value returns only one of the
        /// two names.
        /// </summary>
        public enum eNetworkContactsType { OneToOne = 1, GroupChat = 2, Connect = 2, Google = 3, Outlook = 3, SameDomainContactsGoogleConnect = 5, SameDomainContactsLinkedinConnect = 6 }
        public enum ChatSortType { Name = 0, Level = 2, Presence = 1 }
        public enum ChatSortOrder { Ascending = 1, Descending = 2 }
        public enum ControlStatus { NormalLogin = 1 }
        public enum LoginMethodType { UserPass = 0, Google = 1, SSO = 2 }
        public enum LoginState { Disconnected, Connected }
        /// <summary>Values of loggedInState.</summary>
        public static class LoginStatus
        {
            public const int LOGGED_OUT = 0;
            public const int LOGGED_IN = 1;
        }
        public enum DefaultChatScreenName { None = 0, ChatColleaguesListTab = 1 }
        #endregion
    }
}
