using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security;

namespace SeldaTra
{
    /// <summary>
    /// Per-user preferences persisted as XML. The constructor's values are what a new user gets
    /// when no config file can be read. Values for the fields listed in Encrypt are held in memory
    /// as plain text and only transformed around a save.
    /// </summary>
    public class Document
    {
        /// <summary>
        /// The XML serializer needs a public parameterless constructor. It assigns these defaults
        /// first, then overwrites them with whatever elements the file contains, so a setting
        /// missing from an older file keeps the value set here.
        /// </summary>
        public Document()
        {
            showTour = true;

            LibraryValidationRules = false;

            DocumentLinkToOutlook = false;

            PromptSaveAttachment = false;

            LogLevel = 2;

            LoggedInState = 0;

            LoggedInUser = 0;

            notificationSound = false;

            ChatSound = true;

            ChatTeamSound = true;

            PresenceSound = false;

            pvtchatpopup = true;

            teamchatpopup = true;

            presencepopup = false;

            notificationpopup = true;

            startApplicationOnWindowStart = true;

            showCheckBoxInFileView = true;

            // A string rather than a bool. Any new value must match whatever the proxy settings
            // screen compares against.
            isNoProxySelected = "InternetProxy";

            proxyType = "HTTP";

            proxyServerURL = string.Empty;

            proxyServerPort = string.Empty;

            isProxyRequiresPassword = false;

            proxyUserName = string.Empty;

            proxyUserPassword = string.Empty;

            isInDockState = false;

            isEnableOutlook = true;

            isSelectSaveLocationEnable = false;

            sortType = 2;

            sortOrder = 2;

            // Both locations are encrypted on save, so they must stay non-null strings here.
            downloadLocation = Constants.STR_DEFAULT_DOWNLOAD_LOCATION;

            uploadLocation = "Select location to upload:";

            firstTime = true;

            showColleaguesList = true;

            showTeamList = true;

            showOfflineList = true;

            // sortChatListType and chatSortOrder default to 1, while sortType and sortOrder above
            // default to 2. They are independent settings.
            sortChatListType = 1;

            domainID = string.Empty;

            chatSortOrder = 1;

            lastMessageReceiveTime = string.Empty;

            launchApplicationPath = Constants.STR_LAUNCH_APPLICATION_PATH;

            fenroDorApplicationPath = Constants.STR_FENRODOR_APPLICATION_PATH;

            RemenberLoginData = true;

            fetchOutlookContacts = false;

            firstTimefetchOutlookContacts = true;

            isEnableOfficeplugin = true;

            IsonlineSavemode = true;

            hyperRealTimeChat = false;

            buildPath_AlreadyDownloaded = string.Empty;

            buildVersion_AlreadyDownloaded = string.Empty;

            forceUpdate = false;

            timeLastOutlookFetch = string.Empty; //for Outlook sync

            showAdhocList = true; //for user contact list operations

            // Sync bandwidth options and limits are kept as strings, so they are stored in the XML
            // exactly as entered, without being parsed here.
            syncdownloadbandwidthoption = "1";

            syncuploadbandwidthoption = "1";

            syncdonwloadlimitvalue = "50";

            syncuploadlimitvalue = "10";

            isFenroDorSyncEnabled = false;

            syncDonwloadFolder = Constants.USERFOLDERPATH;

            pause = false;

            SyncOpenedFiles = 1; //for FenroDor Sync options

            MainWindowPos = "0,0";

            ChatWindowPos = "0,0";

            RemainDiskSpaceEnable = true;

            RemainDiskSpaceLimit = "5";

            customStatusFlag = true;

            DeleteConfirmationMessagePreference = false;

            appTimeStarted = string.Empty;

            MinPasswordLength = string.Empty;

            PasswordComplexity = string.Empty;

            ConfiguredFontSize = 12;

            lastUserIDOfSync = string.Empty;

            ChatScreenAutoOpenOnMessage = true;

            SyncUniqueId = string.Empty;

            SyncFilterOnFolder = "All Synced Folders";

            SyncFilterOnStatus = "All";

            Linkedin_AccessToken = String.Empty; //for Linkedin contact import  

            Linkedin_CompanyName = String.Empty; //for Linkedin contact import  

            Google_AccessToken = String.Empty; //for Google contact import  

            Google_RefreshToken = String.Empty; //for Google contact import  

            bshowGoogleContact = false; //for Google contact show preference

            bshowLinkedinContact = true; //for Linkedin contact show preference

            IsDisplayDomainURL = true;

            isAESEncrypted = false;

            push_on_desktop = true;

            push_secondary_feed = true;

            autoLockOfficeDocument = true;

            enableCoAuthoring = false;

            FirstTimeAllOfUs = true;

            openFenroDorTab = true;
 #region 
            lastFeedFilterSelected = 1;
            // Produces "1,2,3,4": the tab order as a comma-separated list of tab numbers.
            feeds_tab_orders = 1 + "," + 2+ "," + 3+ "," + 4;
            
            soundFeedNotification = 0;
            soundPrivateChat = 0;
            soundTeamChat = 0;
            soundPresenceNotification = 0;

            useAdvanceSocketToConnect = false;

            SilentUpgrade = false;
            AutoUpgradeClient = true;
            CRC = string.Empty;

            SpecialLogin = false;
            // A version string used as the upgrade baseline when none has been recorded.
            UpgratedFrom = "2.0.0";

            Inbox_Filter_Unread = false;
            #endregion
            // ARGB hex strings, eight digits with alpha first. For example, "#FF000000" is opaque
            // black.
            ConfiguredChatSendBubbleColor = "#FF0499CD";
            ConfiguredChatReceiveBubbleColor = "#FFE8E8E8";
            ConfiguredChatSendBubbleForegroundColor = "#FFFFFFFF";
            ConfiguredChatReceiveForegroundBubbleColor = "#FF000000";
        }

        #region 
        /// <summary>
        /// filters in inbox
        /// </summary>
        public bool Inbox_Filter_Unread
        {
            get;
            set;
        }



        #endregion

        #region 
        /// <summary>
        /// upgrade fields
        /// </summary>
        public string UpgratedFrom
        {
            get;
            set;
        }

        /// <summary>
        /// upgrade fields
        /// </summary>
        public bool SpecialLogin
        {
            get;
            set;
        }

        /// <summary>
        /// upgrade fields
        /// </summary>
        public bool AutoUpgradeClient
        {
            get;
            set;
        }  
        
        /// <summary>
        /// special installer to perform a silent app upgrade
        /// </summary>
        public bool SilentUpgrade
        {
            get;
            set;
        }

        /// <summary>
        /// corrupted download recovery 
        /// </summary>
        public string CRC
        {
            get;
            set;
        }
        # endregion

        public string ConfiguredChatSendBubbleColor { get; set; }

        public string ConfiguredChatReceiveBubbleColor { get; set; }

        public string ConfiguredChatSendBubbleForegroundColor { get; set; }

        public string ConfiguredChatReceiveForegroundBubbleColor { get; set; }

        public bool showTour { get; set; }


        //sync treeview tab
        public string SyncFilterOnFolder { get; set; }

        public string SyncFilterOnStatus { get; set; }

        public int SyncOpenedFiles { get; set; }

        public bool ReplaceAttachmentAsLink { get; set; } //Upload document options.

        public bool AddAsNewVersion { get; set; } //Upload document options       

        public bool IsonlineSavemode { get; set; }  //to save doclib files in online mode.

        public bool LibraryValidationRules { get; set; } //shows the library validation rules if it is true.

        public bool DocumentLinkToOutlook { get; set; }

        public bool PromptSaveAttachment { get; set; }

        public string appTimeStarted { get; set; }

        public int LogLevel { get; set; }

        public int LoggedInState { get; set; }

        public int LoggedInUser { get; set; }

        public bool notificationSound { get; set; }

        public bool ChatSound { get; set; }

        public bool FirstTimeAllOfUs { get; set; } //setting to reopen AllOfUs tab on every restart

        public bool ChatTeamSound { get; set; }

        public bool PresenceSound { get; set; }

        public bool notificationpopup { get; set; }

        public bool pvtchatpopup { get; set; }

        public bool teamchatpopup { get; set; }

        public bool presencepopup { get; set; }

        public bool startApplicationOnWindowStart { get; set; }

        public bool showCheckBoxInFileView { get; set; }

        public string isNoProxySelected { get; set; }

        public string proxyType { get; set; }

        public string proxyServerURL { get; set; }

        public string proxyServerPort { get; set; }

        public string downloadLocation { get; set; }

        public string uploadLocation { get; set; }

        /// <summary>
        /// Nullable and never set in the constructor, so it stays null until the user chooses a
        /// value or the file supplies one.
        /// </summary>
        public bool? IsSpellCheckEnabled { get; set; }

        public int ConfiguredFontSize { get; set; }

        public bool isProxyRequiresPassword { get; set; }

        public string proxyUserName { get; set; }

        public string proxyUserPassword { get; set; }

        public bool isInDockState { get; set; }

        public bool isEnableOutlook { get; set; }

        public bool isSelectSaveLocationEnable { get; set; }

        public int sortType { get; set; }

        public int sortOrder { get; set; }

        public bool firstTime { get; set; }

        public bool showColleaguesList { get; set; }

        public bool showTeamList { get; set; }

        public bool showOfflineList { get; set; }

        public int sortChatListType { get; set; }

        public string domainID { get; set; }

        public int chatSortOrder { get; set; }

        public string lastMessageReceiveTime { get; set; }

        public string launchApplicationPath { get; set; }

        public string fenroDorApplicationPath { get; set; }

        public bool RemenberLoginData { get; set; }

        public bool fetchOutlookContacts { get; set; }

        public bool firstTimefetchOutlookContacts { get; set; }//to identify first case

        public bool isEnableOfficeplugin { get; set; }

        //Hyperrealtime Chat
        public bool hyperRealTimeChat { get; set; }

        public string buildVersion_AlreadyDownloaded { get; set; }

        public string buildPath_AlreadyDownloaded { get; set; }

        public bool forceUpdate { get; set; }

        public string timeLastOutlookFetch { get; set; }  //for Outlook sync

        public bool showAdhocList { get; set; }  //to remember the state of the user list after application restart.

        public bool bshowOutlookContact { get; set; }  //to remember the state of the Outlook contacts in adhoc users list.

        public bool bshowGoogleContact { get; set; }  //to remember the state of the Google contacts in adhoc users list.

        public bool bshowLinkedinContact { get; set; }  //to remember the state of the Linkedin contacts in adhoc users list.

        public string syncdownloadbandwidthoption {   get;   set; }  //to remember the state of sync preferences

        public string syncuploadbandwidthoption { get; set; }//to remember the state of sync preferences
       
        public string syncdonwloadlimitvalue { get; set; }//to remember the state of sync preferences
       
        public string syncuploadlimitvalue { get; set; }//to remember the state of sync preferences

        public bool isFenroDorSyncEnabled { get; set; }//to remember the state of sync preferences

        //added for documents module to disable/enable this feature
        public bool? IsDocumentModuleEnabled { get; set; }

        public string syncDonwloadFolder { get; set; }//to remember the state of sync preferences

        public bool pause { get; set; }//to remember the state of sync notifications preferences

        public string ChatWindowPos { get; set; }  //to remember the position of chat windows.

        public string MainWindowPos { get; set; }  //to remember the position of the main window.

        public bool RemainDiskSpaceEnable { get; set; }  //to remember the state of remain disk space

        public string RemainDiskSpaceLimit { get; set; }  //to remember the state of remain disk space


        public string JSessionID { get; set; } //for VDI implementation.

        public bool customStatusFlag { get; set; }  //to show/hide time of activity/custom activity on online status

        public bool DeleteConfirmationMessagePreference { get; set; }  //to show confirmation message while deleting the message from an one-to-one chat

        public string MinPasswordLength { get; set; }

        public string PasswordComplexity { get; set; }

        public string lastUserIDOfSync { get; set; } //to store last synced userID

        public bool SyncTrayIconVisibility { get; set; } //Needed to save tray icon timer status

        public bool ChatScreenAutoOpenOnMessage { get; set; }  //to show chat screen on message received.

        public string SyncUniqueId { get; set; }

        public string Linkedin_AccessToken  { get; set; } //for Linkedin contact import  

        public string Linkedin_CompanyName  { get; set; } //for Linkedin contact import  

        public string Google_AccessToken { get; set; } //for Google contact import  

        public string Google_RefreshToken { get; set; } //for Google contact import  

        public bool IsDisplayDomainURL { get; set; }  //to remember the state of IsDisplayDomainURL.

        /// <summary>
        /// Only Decrypt reads this flag. It is set to true after either kind of decryption, so the
        /// next save always writes AES values.
        /// </summary>
        public bool isAESEncrypted { get; set; }  //This flag is used to distinguish whether the stored values are encrypted in TripleDES or AES.

        public bool push_on_desktop { get; set; } //Set desktop notification on / off setting. Since this setting is configured per tenant

        public bool push_secondary_feed { get; set; }  //Set secondary feed for push notification on / off

        public bool autoLockOfficeDocument { get; set; } //Auto Lock the document use checkout when user editing

        public bool enableCoAuthoring { get; set; } //allow more collaborators to work together on both URL documents and file document edit 

        public int lastFeedFilterSelected { get; set; } //persists the filter until the app restarts

        public string feeds_tab_orders { get; set; } //persists the tabs states 

        public bool openFenroDorTab { get; set; }  //persists the tabs states in feed

        public int soundPrivateChat { get; set; }

        public int soundTeamChat { get; set; }

        public int soundFeedNotification { get; set; }

        public int soundPresenceNotification { get; set; }

        public bool useAdvanceSocketToConnect { get; set; } //use new socket library

        /// <summary>
        /// Replaces the listed fields in place with AES ciphertext, using a key derived by
        /// GetPasswordBytes. It must be followed by Decrypt before the object is used again, or
        /// callers will see ciphertext. Calling it twice without Decrypt encrypts already-encrypted
        /// text.
        /// </summary>
        public void Encrypt()
        {
            byte[] entropy = GetPasswordBytes();
            proxyType = AESCrypto.Encrypt(proxyType, entropy);
            proxyServerURL = AESCrypto.Encrypt(proxyServerURL, entropy);
            proxyServerPort = AESCrypto.Encrypt(proxyServerPort, entropy);
            proxyUserName = AESCrypto.Encrypt(proxyUserName, entropy);
            proxyUserPassword = AESCrypto.Encrypt(proxyUserPassword, entropy);
            uploadLocation = AESCrypto.Encrypt(uploadLocation, entropy);
            downloadLocation = AESCrypto.Encrypt(downloadLocation, entropy);
            appTimeStarted = AESCrypto.Encrypt(appTimeStarted, entropy);
            MinPasswordLength = AESCrypto.Encrypt(MinPasswordLength, entropy);
            PasswordComplexity = AESCrypto.Encrypt(PasswordComplexity, entropy);
            lastUserIDOfSync = AESCrypto.Encrypt(lastUserIDOfSync, entropy);
            // Marks the stored form as AES so that a later Decrypt takes the AES branch rather
            // than the legacy one.
            isAESEncrypted = true;
        }

        /// <summary>
        /// Decrypts the protected values of this Document instance
        /// </summary>
        public void Decrypt()
        {
            //Checks the encryption type
            if (!isAESEncrypted)
            {
                // Legacy path for files written with TripleDES. The first eight fields are
                // decrypted unconditionally, so they must hold ciphertext. The last three are
                // guarded because they may be absent or empty in older files.
                proxyType = Crypto.TripleDESDecrypt(proxyType, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                proxyServerURL = Crypto.TripleDESDecrypt(proxyServerURL, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                proxyServerPort = Crypto.TripleDESDecrypt(proxyServerPort, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                proxyUserName = Crypto.TripleDESDecrypt(proxyUserName, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                proxyUserPassword = Crypto.TripleDESDecrypt(proxyUserPassword, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                uploadLocation = Crypto.TripleDESDecrypt(uploadLocation, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                downloadLocation = Crypto.TripleDESDecrypt(downloadLocation, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                appTimeStarted = Crypto.TripleDESDecrypt(appTimeStarted, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                MinPasswordLength = !string.IsNullOrEmpty(MinPasswordLength) ? Crypto.TripleDESDecrypt(MinPasswordLength, Helper.GetCryptoKey(), Helper.GetCryptoIV()) : string.Empty;
                PasswordComplexity = !string.IsNullOrEmpty(PasswordComplexity) ? Crypto.TripleDESDecrypt(PasswordComplexity, Helper.GetCryptoKey(), Helper.GetCryptoIV()) : string.Empty;
                lastUserIDOfSync = !string.IsNullOrEmpty(lastUserIDOfSync) ? Crypto.TripleDESDecrypt(lastUserIDOfSync, Helper.GetCryptoKey(), Helper.GetCryptoIV()) : string.Empty;
                // After this, the values are plain text and the flag says AES. The next
                // Encrypt/save therefore migrates the file to AES.
                isAESEncrypted = true;
            }
            else
            {
                byte[] entropy = GetPasswordBytes();
                proxyType = AESCrypto.Decrypt(proxyType, entropy);
                proxyServerURL = AESCrypto.Decrypt(proxyServerURL, entropy);
                proxyServerPort = AESCrypto.Decrypt(proxyServerPort, entropy);
                proxyUserName = AESCrypto.Decrypt(proxyUserName, entropy);
                proxyUserPassword = AESCrypto.Decrypt(proxyUserPassword, entropy);
                uploadLocation = AESCrypto.Decrypt(uploadLocation, entropy);
                downloadLocation = AESCrypto.Decrypt(downloadLocation, entropy);
                appTimeStarted = AESCrypto.Decrypt(appTimeStarted, entropy);
                // Empty or null values are left empty rather than passed to Decrypt. Fields added
                // later may be missing from older files.
                MinPasswordLength = !string.IsNullOrEmpty(MinPasswordLength) ? AESCrypto.Decrypt(MinPasswordLength, entropy) : string.Empty;
                PasswordComplexity = !string.IsNullOrEmpty(PasswordComplexity) ? AESCrypto.Decrypt(PasswordComplexity, entropy) : string.Empty;
                lastUserIDOfSync = !string.IsNullOrEmpty(lastUserIDOfSync) ? AESCrypto.Decrypt(lastUserIDOfSync, entropy) : string.Empty;
            }
        }

        const string Entropy = "ENTROPY_PLACEHOLDER";

        /// <summary>
        /// Builds the AES key material by copying the secret's ANSI bytes out of unmanaged memory
        /// and hashing them. SHA-256 always yields 32 bytes, whatever the secret's length.
        /// </summary>
        private byte[] GetPasswordBytes()
        {
            byte[] entropy = null;

            if (Entropy.Length == 0)
            {
                entropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            }
            else
            {
                System.Security.SecureString secureSalt = new SecureString();

                secureSalt = Helper.convertToSecureString(Entropy);
                IntPtr valuePtr = IntPtr.Zero;

                try
                {
                    // Copies the SecureString into unmanaged ANSI memory with a NUL terminator.
                    // That memory must be released with ZeroFreeGlobalAllocAnsi, which the finally
                    // block does.
                    valuePtr = Marshal.SecureStringToGlobalAllocAnsi(secureSalt);
                    byte[] stringBytes;

                    unsafe
                    {

                        byte* pAsciiArray = (byte*)valuePtr.ToPointer();
                        byte* asciiArrayPtr = pAsciiArray;
                        // Finds the length by scanning to the terminating NUL. An embedded NUL in
                        // the secret would therefore truncate it.
                        while (*asciiArrayPtr != 0)
                        {
                            asciiArrayPtr++;
                        }
                        int arraySize = (int)(asciiArrayPtr - pAsciiArray);

                        stringBytes = new byte[arraySize];
                        for (int i = 0; i < arraySize; i++)
                        {
                            stringBytes[i] = pAsciiArray[i];
                        }
                    }
                    entropy = stringBytes;
                }
                finally
                {

                    // Zeroes and frees the unmanaged copy even if the byte copy throws.
                    Marshal.ZeroFreeGlobalAllocAnsi(valuePtr);

                }
            }
            return SHA256.Create().ComputeHash(entropy);
        }
    }
}
