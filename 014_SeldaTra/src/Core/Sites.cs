/*
 * Models the accounts that the client and the Office add-ins know, and the document stores those
 * accounts reach. RepositoryType names each store, and some names are aliases that share one
 * value. SiteOffice maps a store type to the account's id for it, and an id back to a type.
 * FenroDorSites reads the add-ins' account list once, in its constructor, through the Serializer.
 * After that it answers look-ups by URL or name, removes accounts and renumbers ranks on that
 * in-memory list. URLs are compared only after NormaliseUrl, so case, scheme and trailing slashes
 * do not matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SeldaTra
{
    /// <summary>
    /// Document stores the Office add-ins work with. Some names stand twice in different case
    /// because callers use both; each pair is one store and has one value. None is the
    /// FenroDor workspace itself, as the search and Word's save name it.
    /// </summary>
    public enum RepositoryType
    {
        None = 0,
        /// <summary>
        /// A member declared from another shares its value, so FENRODOR, FenroDor and None are all
        /// 0 and compare equal. A switch can carry a case for only one name of each such group.
        /// </summary>
        FENRODOR = None, FenroDor = FENRODOR,
        SHAREPOINT = 2, SharePoint = SHAREPOINT,
        DROPBOX = 3, Dropbox = DROPBOX,
        GOOGLEDOCS = 4, GoogleDrive = GOOGLEDOCS,
        BOX = 5,
        SKYDRIVE = 6,
        OFFICE365 = 7,
        WINDOWSSERVER = 8,
        LOCAL = 9,
        External = 10,
        MICROSOFT_CLOUD = 11,
        MyTeam = 12,
        Repository = 13,
        SEARCH = 14,
        WFSections = 15,
        WorkFrontDocuments = 16,
        MANGOSITEMSOL365 = 17,
        MANGOSITEMSSKYDRIVE = 18,
        OAUTH_DROPBOX = 19,
        OAUTH_GOOGLEDOCS = 20
    }

    /// <summary>
    /// The account in use as the client holds it while it runs (MainFrame.CurrentSite).
    /// </summary>
    public class Site
    {
        public string Name { get; set; }
        public string URL { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public string AuthenticationKey { get; set; }
        public string Cookies { get; set; }
        public string CurrentSiteNavigationPath { get; set; }
        public int Rank { get; set; }
        public bool Status { get; set; }
        public bool isADDomain { get; set; }
        public bool isInviteSetting { get; set; }
        public bool isblnemployeeInvitationFlag { get; set; }
        public bool isblnemployeeModeratorFlag { get; set; }
        public bool isFenroDorite { get; set; }
        public string UserPhoto { get; set; }
        public string UserName { get; set; }
        public string UserPrimaryID { get; set; }
        public string SessionID { get; set; }
        public string pushURL { get; set; }
        public string secondaryPushUrl { get; set; }
        public int lastSuccessfullPort { get; set; }
        public string EmailID { get; set; }
        public string userType { get; set; }
        public string domain_email_name { get; set; }
        public string domain_plan { get; set; }
        public string domain_setting_delete_chat { get; set; }
        public string domain_setting_delete_team { get; set; }
        public bool domain_enable_messages { get; set; }
        public bool domain_enable_poll { get; set; }
        public bool domain_enable_question { get; set; }
        public bool enable_status_update { get; set; }
        public string profile_label_singular { get; set; }
        public string profile_label_plural { get; set; }
        public bool msg_settings { get; set; }
        public string has_default_photo { get; set; }
        public string userenable_sync { get; set; }
        public string security_level { get; set; }
    }

    /// <summary>
    /// The account as the Office add-ins see it, with the id of each document store.
    /// </summary>
    public class SiteOffice
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string URL { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public string AuthenticationKey { get; set; }
        public string Cookies { get; set; }
        public int Rank { get; set; }
        public bool IsRefreshed { get; set; }
        public string BoxClientId { get; set; }
        public string BoxNetID { get; set; }
        public string BoxsecretKey { get; set; }
        public string DropBoxAppKey { get; set; }
        public string DropBoxAppSecretKey { get; set; }
        public string DropBoxID { get; set; }
        public string GoogleDocsID { get; set; }
        public string GoogleDriveClientID { get; set; }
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
        public bool IsSharePointEnabled { get; set; }
        public bool IsSkyDriveEnabled { get; set; }
        public bool IsWindowsServerEnabled { get; set; }

        /// <summary>
        /// The id this account has for the given store; empty for the FenroDor store itself and
        /// for stores without an id.
        /// </summary>
        public string GetRepositoryID(RepositoryType pobjType)
        {
            // Several types read one field: the OAUTH_ and MANGOSITEMS members return the same id
            // as their plain store, so OAUTH_DROPBOX and DROPBOX give the same value. A null id
            // field comes back as empty, never null.
            switch (pobjType)
            {
                case RepositoryType.BOX: return BoxNetID ?? string.Empty;
                case RepositoryType.DROPBOX:
                case RepositoryType.OAUTH_DROPBOX: return DropBoxID ?? string.Empty;
                case RepositoryType.GOOGLEDOCS:
                case RepositoryType.OAUTH_GOOGLEDOCS: return GoogleDocsID ?? string.Empty;
                case RepositoryType.OFFICE365:
                case RepositoryType.MANGOSITEMSOL365: return Office365ID ?? string.Empty;
                case RepositoryType.SHAREPOINT: return SharePointID ?? string.Empty;
                case RepositoryType.SKYDRIVE:
                case RepositoryType.MANGOSITEMSSKYDRIVE: return SkyDriveID ?? string.Empty;
                case RepositoryType.WINDOWSSERVER: return WindowsServerID ?? string.Empty;
                // FENRODOR, LOCAL, SEARCH and every other type without an id field end here.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The store whose id this is; the FenroDor store for an empty or unknown id.
        /// </summary>
        public RepositoryType GetRepositoryType(string pstrRepositoryID)
        {
            // An empty id is never compared, so it cannot match an id field that is also empty,
            // and it always means the FenroDor store.
            if (!string.IsNullOrEmpty(pstrRepositoryID))
            {
                // The checks run in this order, and the first equal field wins: if two stores hold
                // the same id, the earlier one is reported. Only plain store types come back, so
                // an id read through OAUTH_DROPBOX maps back to DROPBOX.
                if (pstrRepositoryID == BoxNetID) return RepositoryType.BOX;
                if (pstrRepositoryID == DropBoxID) return RepositoryType.DROPBOX;
                if (pstrRepositoryID == GoogleDocsID) return RepositoryType.GOOGLEDOCS;
                if (pstrRepositoryID == Office365ID) return RepositoryType.OFFICE365;
                if (pstrRepositoryID == SharePointID) return RepositoryType.SHAREPOINT;
                if (pstrRepositoryID == SkyDriveID) return RepositoryType.SKYDRIVE;
                if (pstrRepositoryID == WindowsServerID) return RepositoryType.WINDOWSSERVER;
            }
            return RepositoryType.FENRODOR;
        }
    }

    /// <summary>
    /// The stored accounts as the Office add-ins list them (read through the Serializer).
    /// </summary>
    public class FenroDorSites
    {
        public FenroDorSites()
        {
            // The list is read only here, so later changes to the config file are not seen by this
            // object. A null config gives an empty list rather than null.
            Serializer serializer = new Serializer();
            SitesConfigOffice config = serializer.ReadSitesOfficeConfig(Helper.GetSitesConfigFile());
            Sites = config != null ? config.Sites : new List<SiteOffice>();
        }

        public List<SiteOffice> Sites { get; set; }

        /// <summary>
        /// Returns a new list sorted by ascending Rank. OrderBy is stable, so sites with equal
        /// ranks keep their stored order, and Sites itself is not reordered.
        /// </summary>
        public List<SiteOffice> FillSiteCombo()
        {
            return Sites.OrderBy(site => site.Rank).ToList();
        }

        /// <summary>
        /// Hands out the live list, not a copy, so a caller's Add or Remove changes this object's
        /// Sites.
        /// </summary>
        public List<SiteOffice> SiteDetails()
        {
            return Sites;
        }

        public SiteOffice GetSiteFromUrl(string pstrURL)
        {
            string url = NormaliseUrl(pstrURL);
            return Sites.FirstOrDefault(site => NormaliseUrl(site.URL) == url);
        }

        public SiteOffice GetSiteURLdetails(string pstrSiteName)
        {
            // The name comparison is exact and case-sensitive. Returns the first site with that
            // name in list order, or null.
            return Sites.FirstOrDefault(site => site.Name == pstrSiteName);
        }

        /// <summary>
        /// Removes the stored account of this server and user, and saves.
        /// </summary>
        public void RemoveAccount(string pstrURL, string pstrUserId)
        {
            // An account goes only when both its normalised URL and its user id match; the user id
            // comparison is exact.
            string url = NormaliseUrl(pstrURL);
            AccountConfiguration configuration = new AccountConfiguration(false);
            configuration.accountDocuments.RemoveAll(account => NormaliseUrl(account.pstrURL) == url && account.pstrUserID == pstrUserId);
            // Save runs before the in-memory list changes, so if saving throws, Sites still holds
            // the account. This method writes the removal from Sites nowhere.
            configuration.Save();
            Sites.RemoveAll(site => NormaliseUrl(site.URL) == url && site.UserID == pstrUserId);
        }

        /// <summary>
        /// Numbers the sites 1, 2, ... in their present order.
        /// </summary>
        public void ResetRank()
        {
            // Example: ranks 5, 2, 2 in list order become 3, 1, 2, because the two sites tied at 2
            // keep their list order under the stable sort. ToList fixes the sorted order before
            // any rank is rewritten. Only Rank changes: the order of Sites stays, and nothing is
            // saved.
            int rank = 1;
            foreach (SiteOffice site in Sites.OrderBy(s => s.Rank).ToList())
            {
                site.Rank = rank++;
            }
        }

        private static string NormaliseUrl(string pstrURL)
        {
            if (string.IsNullOrEmpty(pstrURL))
            {
                return string.Empty;
            }
            string url = pstrURL.Trim().TrimEnd('/').ToLowerInvariant();
            int index = url.IndexOf("://");
            return index >= 0 ? url.Substring(index + 3) : url;
        }
    }
}
