/*
 * Holds the stored accounts as objects that an XML serializer can read and write, and keeps the
 * account in use at the front of a list. AccountDocument is one record whose constructor gives its
 * session and domain strings empty values. Its Encrypt and Decrypt rewrite four fields in place
 * with Triple DES, using the key and IV from Helper. AccountConfiguration loads an AccountConfig
 * through the Serializer when it is built and exposes that config's live list. Its Add updates or
 * inserts an entry, moves it to index 0 and calls Save, which writes the whole list back to the
 * account config file.
 */
using System;
using System.Collections.Generic;

namespace SeldaTra
{
    /// <summary>
    /// One stored account: the login, the session and the domain settings the server sent, and
    /// the Office add-ins' repository settings. Password, authentication key, cookies and session
    /// id are stored encrypted.
    /// </summary>
    public class AccountDocument
    {
        /// <summary>
        /// Gives each session and domain string an empty value so readers and string comparisons
        /// meet no null. The repository strings (BoxClientId to WindowsServerID) are not set here
        /// and stay null, and every int and bool starts at 0 or false.
        /// </summary>
        public AccountDocument()
        {
            pstrName = pstrURL = pstrUserID = pstrPassword = pstrDomain = pstrAuthenticationKey = string.Empty;
            pstrCookies = puserPhoto = pUserName = pUserPrimaryID = pSessionID = ppushURL = string.Empty;
            EmailID = userType = domain_email_name = domain_plan = domainenable_sync = string.Empty;
            has_default_photo = userenable_sync = psecondaryPushUrl = pstrUsersDomainURLS = string.Empty;
            domain_setting_delete_chat = domain_setting_delete_team = string.Empty;
            profile_label_singular = profile_label_plural = storage_location = user_logged_into_box = string.Empty;
        }

        public string pstrName { get; set; }
        public string pstrURL { get; set; }
        public string pstrUserID { get; set; }
        public string pstrPassword { get; set; }
        public string pstrDomain { get; set; }
        public string pstrAuthenticationKey { get; set; }
        public int pintRank { get; set; }
        public bool pblnStatus { get; set; }
        public bool pblnisAD { get; set; }
        public bool pblnIsInviteSetting { get; set; }
        public bool pblnemployeeInvitFlag { get; set; }
        public bool pblnemployeeModeratorFlag { get; set; }
        public string pstrCookies { get; set; }
        public bool pblnisFenroDorite { get; set; }
        public string puserPhoto { get; set; }
        public string pUserName { get; set; }
        public string pUserPrimaryID { get; set; }
        public string pSessionID { get; set; }
        public string ppushURL { get; set; }
        public string EmailID { get; set; }
        public string userType { get; set; }
        public string domain_email_name { get; set; }
        public string domain_plan { get; set; }
        public string domainenable_sync { get; set; }
        public string has_default_photo { get; set; }
        public string userenable_sync { get; set; }
        public string psecondaryPushUrl { get; set; }
        public int lastSuccessPushURL { get; set; }
        public bool ISPremiumAccount { get; set; }
        public string pstrUsersDomainURLS { get; set; }
        public string domain_setting_delete_chat { get; set; }
        public string domain_setting_delete_team { get; set; }
        public bool domain_enable_messages { get; set; }
        public bool domain_enable_poll { get; set; }
        public bool domain_enable_question { get; set; }
        public bool enable_status_update { get; set; }
        public string profile_label_singular { get; set; }
        public string profile_label_plural { get; set; }
        public bool msg_settings { get; set; }
        public bool huddle_enabled { get; set; }
        public string storage_location { get; set; }
        public string user_logged_into_box { get; set; }

        // Repository settings of the Office add-ins (Serializer.SaveSitesConfigOfficePlugin).
        public string BoxClientId { get; set; }
        public string BoxNetID { get; set; }
        public string DropBoxAppKey { get; set; }
        public string DropBoxAppSecretKey { get; set; }
        public string DropBoxID { get; set; }
        public string GoogleDocsID { get; set; }
        public string GoogleDriveClientId { get; set; }
        public string GoogleDriveClientSecretKey { get; set; }
        public string GoogleDriveRedirectURL { get; set; }
        public string Office365ID { get; set; }
        public string SharePointID { get; set; }
        public string SkyDriveClientID { get; set; }
        public string SkyDriveClientSecretKey { get; set; }
        public string SkyDriveID { get; set; }
        public string WindowsServerID { get; set; }
        public bool IsBoxEnabled { get; set; }
        public bool IsDropBoxEnabled { get; set; }
        public bool IsGoogleDocsEnabled { get; set; }
        public bool IsOffice365Enabled { get; set; }
        public bool IsRefreshed { get; set; }
        public bool IsSharePointEnabled { get; set; }
        public bool IsSkyDriveEnabled { get; set; }
        public bool IsWindowsServerEnabled { get; set; }

        /// <summary>
        /// Replaces password, authentication key, cookies and session id with their Triple DES
        /// encryptions; no other property changes. Each call works on the current values, so two
        /// Encrypt calls in a row need two Decrypt calls to get the plain text back.
        /// </summary>
        public void Encrypt()
        {
            pstrPassword = Crypto.TripleDESEncrypt(pstrPassword, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            pstrAuthenticationKey = Crypto.TripleDESEncrypt(pstrAuthenticationKey, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            pstrCookies = Crypto.TripleDESEncrypt(pstrCookies, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            pSessionID = Crypto.TripleDESEncrypt(pSessionID, Helper.GetCryptoKey(), Helper.GetCryptoIV());
        }

        /// <summary>
        /// Reverses Encrypt on the same four fields. It gives back the original text only when
        /// Helper returns the key and IV that were used to encrypt, and when the fields currently
        /// hold encrypted values.
        /// </summary>
        public void Decrypt()
        {
            pstrPassword = Crypto.TripleDESDecrypt(pstrPassword, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            pstrAuthenticationKey = Crypto.TripleDESDecrypt(pstrAuthenticationKey, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            pstrCookies = Crypto.TripleDESDecrypt(pstrCookies, Helper.GetCryptoKey(), Helper.GetCryptoIV());
            pSessionID = Crypto.TripleDESDecrypt(pSessionID, Helper.GetCryptoKey(), Helper.GetCryptoIV());
        }
    }

    /// <summary>
    /// The stored accounts, read from and saved to the account config file through the
    /// Serializer. The first account is the one in use; Add puts the given account first and saves.
    /// </summary>
    public class AccountConfiguration
    {
        /// <summary>
        /// Set by the constructor and never null afterwards; accountDocuments, GetDocumentDetails,
        /// Add and Save all work on this one object.
        /// </summary>
        private AccountConfig mobjAccountConfig;

        /// <summary>
        /// Reads the stored accounts.
        /// </summary>
        public AccountConfiguration() : this(false)
        {
        }

        /// <summary>
        /// A temporary configuration (isTemp true) starts empty instead of reading the stored one;
        /// a following Save replaces the file.
        /// </summary>
        public AccountConfiguration(bool isTemp)
        {
            // With isTemp true nothing is read, so the config starts empty and a Save writes only
            // what is added to it.
            if (!isTemp)
            {
                Serializer serializer = new Serializer();
                mobjAccountConfig = serializer.ReadAccountConfig(Helper.GetAccountPublishingConfigFile());
            }
            // Covers both the temporary case and a read that returns null. Save then writes only
            // the accounts held in memory, so a later Add replaces whatever the file held before.
            if (mobjAccountConfig == null)
            {
                mobjAccountConfig = new AccountConfig();
            }
        }

        /// <summary>
        /// Returns the config's own list, not a copy: adding, removing or reordering through it
        /// changes what Save writes and which account GetDocumentDetails returns.
        /// </summary>
        public List<AccountDocument> accountDocuments
        {
            get { return mobjAccountConfig.Accounts; }
        }

        /// <summary>
        /// The account in use, or null when none is stored.
        /// </summary>
        public AccountDocument GetDocumentDetails()
        {
            // Index 0 is the account in use because Add always inserts there; an empty list gives
            // null rather than throwing.
            return accountDocuments.Count > 0 ? accountDocuments[0] : null;
        }

        /// <summary>
        /// Serializes the in-memory config to the account config file and passes on the
        /// Serializer's result; the file is not re-read first.
        /// </summary>
        public bool Save()
        {
            Serializer serializer = new Serializer();
            return serializer.SaveAccountConfig(mobjAccountConfig, Helper.GetAccountPublishingConfigFile());
        }

        /// <summary>
        /// Stores the account (replacing the entry with the same server URL, whose repository
        /// settings are kept) as the account in use, and saves the file.
        /// </summary>
        public bool Add(string pstrName, string pstrURL, string pstrUserID, string pstrPassword, string pstrDomain,
            string pstrAuthenticationKey, int pintRank, bool pblnStatus, bool pblnisAD, bool pblnIsInviteSetting,
            bool pblnemployeeInvitFlag, bool pblnemployeeModeratorFlag, string pstrCookies, bool pblnisFenroDorite,
            string puserPhoto, string pUserName, string pUserPrimaryID, string pSessionID, string ppushURL,
            string EmailID, string userType, string domain_email_name, string domain_plan, string domainenable_sync,
            string has_default_photo, string userenable_sync, string psecondaryPushUrl, int lastSuccessPushURL,
            bool ISPremiumAccount, string pstrUsersDomainURLS, string domain_setting_delete_chat,
            string domain_setting_delete_team, bool domain_enable_messages, bool domain_enable_poll,
            bool domain_enable_question, bool enable_status_update, string profile_label_singular,
            string profile_label_plural, bool msg_settings, bool huddle_enabled, string storage_location,
            string user_logged_into_box)
        {
            // Matches stored entries by server URL with an ordinal, case-insensitive comparison.
            // URLs that differ only in letter case count as the same account, while any other
            // difference, such as a trailing slash, makes a new entry.
            AccountDocument account = accountDocuments.Find(a => string.Equals(a.pstrURL, pstrURL, StringComparison.OrdinalIgnoreCase));
            if (account == null)
            {
                account = new AccountDocument();
            }
            else
            {
                // The match is taken out of the list so the Insert below does not leave it there
                // twice. The same object is reused, so its repository settings, which Add does not
                // set, survive the update.
                accountDocuments.Remove(account);
            }
            // Every remaining field is overwritten with the caller's value, including pstrURL, so
            // the stored URL takes the casing of the latest call.
            account.pstrName = pstrName;
            account.pstrURL = pstrURL;
            account.pstrUserID = pstrUserID;
            account.pstrPassword = pstrPassword;
            account.pstrDomain = pstrDomain;
            account.pstrAuthenticationKey = pstrAuthenticationKey;
            account.pintRank = pintRank;
            account.pblnStatus = pblnStatus;
            account.pblnisAD = pblnisAD;
            account.pblnIsInviteSetting = pblnIsInviteSetting;
            account.pblnemployeeInvitFlag = pblnemployeeInvitFlag;
            account.pblnemployeeModeratorFlag = pblnemployeeModeratorFlag;
            account.pstrCookies = pstrCookies;
            account.pblnisFenroDorite = pblnisFenroDorite;
            account.puserPhoto = puserPhoto;
            account.pUserName = pUserName;
            account.pUserPrimaryID = pUserPrimaryID;
            account.pSessionID = pSessionID;
            account.ppushURL = ppushURL;
            account.EmailID = EmailID;
            account.userType = userType;
            account.domain_email_name = domain_email_name;
            account.domain_plan = domain_plan;
            account.domainenable_sync = domainenable_sync;
            account.has_default_photo = has_default_photo;
            account.userenable_sync = userenable_sync;
            account.psecondaryPushUrl = psecondaryPushUrl;
            account.lastSuccessPushURL = lastSuccessPushURL;
            account.ISPremiumAccount = ISPremiumAccount;
            account.pstrUsersDomainURLS = pstrUsersDomainURLS;
            account.domain_setting_delete_chat = domain_setting_delete_chat;
            account.domain_setting_delete_team = domain_setting_delete_team;
            account.domain_enable_messages = domain_enable_messages;
            account.domain_enable_poll = domain_enable_poll;
            account.domain_enable_question = domain_enable_question;
            account.enable_status_update = enable_status_update;
            account.profile_label_singular = profile_label_singular;
            account.profile_label_plural = profile_label_plural;
            account.msg_settings = msg_settings;
            account.huddle_enabled = huddle_enabled;
            account.storage_location = storage_location;
            account.user_logged_into_box = user_logged_into_box;
            // Placing the entry at index 0 makes it the account in use and shifts the others down.
            // With stored accounts A, B, C and an Add for B's URL, the list becomes B, A, C.
            accountDocuments.Insert(0, account);
            // The list has already changed in memory when Save runs, so a false result means only
            // that the file was not written.
            return Save();
        }
    }
}
