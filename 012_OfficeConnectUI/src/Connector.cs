/*
 * Wraps the calls this add-in makes to a document server. Each public method builds a request URL
 * from the server base given to the constructor, sends it through a SoldaFenWrapper with the
 * caller's cookie, and returns the raw reply, a DataSet or a DataTable. JSON replies become XML
 * through Newtonsoft.Json and are then read into ADO.NET tables by GetXMLFromJSON, GetDataFromJSON
 * and GetDataSetFromJSON. Folder and file listings pass through GetFinalList and
 * GetFinalDataTable, which merge the tables, filter files by type, add icon paths and display
 * columns, and put a ".." back row first. That back row relies on the current folder path and on
 * the static folder stack marrLastFolderID, so a listing method must set them before the table is
 * built. Many methods log failures and return null, an empty string or the last built list instead
 * of throwing.
 */
using System.Diagnostics;

namespace OfficeConnectUI
{
    using System;
    using System.Data;
    using System.IO;
    using System.Xml;

    using System.Collections.Generic;
    using System.Text;
    using System.Linq;

    using System.Diagnostics.Contracts;
    using System.ComponentModel;
    using System.Management;
    using SeldaTra;
    using System.Net;
    using System.Windows;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Windows.Forms;
    using System.Drawing;
    
    using System.Runtime.InteropServices;

    /// <summary>
    /// One instance is bound to one server base URL and one timer flag. Instance fields hold the
    /// folder being listed and the last built list. Static fields hold the navigation history, the
    /// per-site listing cache and a few UI flags, and these are shared by every Connector in the
    /// process, so one instance's navigation changes what another instance sees.
    /// </summary>
    public class Connector
    {
        #region Private Data Members
        /// <summary>
        /// Base server address. Every request URL in this class is this value with an API path
        /// appended, and it is also handed to each SoldaFenWrapper. Several methods check it for
        /// empty and, when it is, leave the request URL empty instead of building one.
        /// </summary>
        string mstrServerURL;
        /// <summary>
        /// Last table built by a listing method. GetRepositoryList, GetList1 and GetList store
        /// their result here, and GetRepositoryList and GetList1 return it unchanged when the
        /// repository login fails or an exception is swallowed, so in those cases the caller
        /// receives the previous folder's list.
        /// </summary>
        DataTable mdtFinalList;
        string mstrCurrentID = string.Empty;
        /// <summary>
        /// Folder id or folder URL currently being listed. The back-row logic compares it with the
        /// navigation stack and tests it with IsValueInDouble, so a listing method must set it
        /// before GetFinalList runs. An empty value marks the root, for which GetFinalDataTable
        /// adds no back row.
        /// </summary>
        string mstrRelativeFolderPath = string.Empty;
        /// <summary>
        /// Static, so shared by all instances. It takes the current folder path each time a back
        /// row is built, whichever method builds it.
        /// </summary>
        static string mstrLastFolderID = string.Empty;
        /// <summary>
        /// Parent of the current folder as worked out by AddFolderID: the second-to-last stack
        /// entry, or the only entry when the stack holds one. It becomes the id of the ".." row
        /// when a listing is not a refresh.
        /// </summary>
        string mstrLastFolderIDFromArray = string.Empty;
        /// <summary>
        /// Static navigation stack of visited folder ids, root first. AddFolderID pushes a new id
        /// or cuts the stack back to an id seen before, so the list follows the path the user
        /// walked. Refresh mode searches it to find the parent of the current folder. Being static,
        /// it is shared by every Connector in the process.
        /// </summary>
        static ArrayList marrLastFolderID = new ArrayList();
        /// <summary>
        /// Holds the last search text handed to GetSearchedFiles.
        /// </summary>
        string mstrSearchText = string.Empty;

        /// <summary>
        /// Passed to every SoldaFenWrapper this instance creates, marking its requests as
        /// timer-driven. Only the constructors set it.
        /// </summary>
        bool mblnIsTimerRequest = false;
        /// <summary>
        /// Site record read by DownloadLatestVersion for the local download folder; it must be
        /// assigned through objSite before that call or the name lookup throws.
        /// </summary>
        SiteOffice mobjSite;

        /// <summary>
        /// Parent folder id, combined with the site name by Helper.GetDirectoryPath to build the
        /// local folder for merge downloads.
        /// </summary>
        string mstrParentForlderID = string.Empty;

        #endregion

        #region Protected Data Members
        #endregion

        #region Public Data Members
        public DateTime mdtEnd = new DateTime();

        public static DateTime mdtStart = new DateTime();
        
        /// <summary>
        /// Static flag shared across instances; GetList clears it every time it runs, whatever the
        /// folder or refresh mode.
        /// </summary>
        public static bool mblnIsOpenClicked = false;
        /// <summary>
        /// Static cache of listing JSON. The outer key is the site name, the inner key the folder
        /// path (empty for the root), the value the raw JSON reply. GetList reads and fills inner
        /// entries only for site names already present as outer keys; it never adds an outer entry
        /// itself.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> mSiteDictionary =

            new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Shared background queue. GetList hands it a list request each time it serves a folder's
        /// JSON from the cache rather than from the server.
        /// </summary>
        public static BackgroundManager mobjBackgroundManager = new BackgroundManager();

        /// <summary>
        /// Static flag. The download and upload methods show a message box for a WebException only
        /// while it is true; with it false no dialog appears and the methods just return their
        /// error text or empty string.
        /// </summary>
        public static bool mblnIsNetWorkConnected = false;

        /// <summary>
        /// Copied into the wrapper's mstrFormName by getMLink and getDocumentInfoList; the other
        /// requests do not carry it.
        /// </summary>
        public string FormName = string.Empty;

        /// <summary>
        /// Win32 wininet call that reports whether a connection to the given URL can be made; the
        /// flag and reserved arguments go straight to the native function.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);
       

        #endregion

        #region Public Properties

        /// <summary>
        /// Unix time in seconds, as text. CoAuthorList sets it when it builds its request, and
        /// StartCoAuthor hands it back as the next poll time when its own request fails.
        /// </summary>
        public string StartTimeStamp
        {
            get;
            set;
        }
      
        /// <summary>
        /// Site whose name, together with strParentFolderID, decides where DownloadLatestVersion
        /// writes the merge copy.
        /// </summary>
        public SiteOffice objSite
        {
            get
            {
                return mobjSite;
            }
            set
            {
                mobjSite = value;
            }
        }

        public string strParentFolderID
        {
            get
            {
                return mstrParentForlderID;
            }
            set
            {
                mstrParentForlderID = value;
            }
        }

        #endregion

        #region Private Constants
        /// <summary>
        /// HTTP verbs handed to SoldaFenWrapper.GetResponse. Lock, unlock, listings and detail
        /// reads use GET; login, co-author add, repository login and comment add use POST;
        /// co-author end, co-author removal and comment deletion use DELETE.
        /// </summary>
        private const string GET_METHOD = "GET";
        private const string POST_METHOD = "POST";
        private const string DELETE = "DELETE";
        /// <summary>
        /// Reply for a folder with no entries, written entirely in upper case. GetXMLFromJSON
        /// upper-cases the trimmed reply and returns null on an exact match, so such a reply
        /// produces no table at all.
        /// </summary>
        private const string EMPTY_FOLDER_JSON = "{\"MS_RESPONSE\":{\"TRANSACTION_ID\":NULL,\"FOLDERS\":[]}}";
        private const string EMPTY_FILES_JSON = "{\"MS_RESPONSE\":{\"FILES\":[],\"TRANSACTION_ID\":NULL,\"TOTAL_COUNT\":0}}";
        #endregion
        #region Protected Constants
        #endregion
        #region Public Constants
        #endregion
        #region Private Delegates
        private delegate void ShowLoginScreenDispatcher();
        #endregion
        #region Constructors

        /// <summary>
        /// Parameter constructor 1
        /// </summary>
        /// <param name="pstrServerURL"></param>
        public Connector(string pstrServerURL)
        {
            // Timer flag off, so every request from this instance is an ordinary one.
            mstrServerURL = pstrServerURL;
            mblnIsTimerRequest = false;
        }

        /// <summary>
        /// Parameter constructor 2
        /// </summary>
        /// <param name="pstrServerURL"></param>
        public Connector(string pstrServerURL, bool pblnIsTimerrequest)
        {
            // Both fields are fixed here for the life of the instance; every wrapper created later
            // reuses them.
            mstrServerURL = pstrServerURL;
            mblnIsTimerRequest = pblnIsTimerrequest;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Queries WMI class Win32_NetworkAdapterConfiguration and keeps the MacAddress of the
        /// first adapter whose IPEnabled is true, in enumeration order. Colons are then removed, so
        /// a value written as colon-separated pairs becomes one run of hex digits. When no adapter
        /// qualifies the result is an empty string.
        /// </summary>
        public static string GetMacAddress()
        {
            string macAddresses = string.Empty;

            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            // Each ManagementObject is disposed as it is visited, including those after the first
            // match, since the loop keeps going to the end.
            foreach (ManagementObject mo in moc)
            {
                // The empty-string test makes the first match win; later IP-enabled adapters are
                // ignored.
                if (macAddresses == string.Empty && (bool)mo["IPEnabled"])
                {
                    macAddresses = mo["MacAddress"].ToString();
                }
                mo.Dispose();
            }

            macAddresses = macAddresses.Replace(":", "");

            return macAddresses;
        }


        /// <summary>
        /// Builds the SOAP CheckForUpgrades envelope as text: application type, application
        /// version, the first site's user id and URL, the MAC id, the OS version and the product
        /// version. Nothing is sent from here; the caller posts the string. If anything throws
        /// before the envelope is assigned, the catch returns an empty string.
        /// </summary>
        public static string CreateRequestString()
        {
            string strRequestString = "Office";
            string strAppVerison = string.Empty;
            string strUserAccount = string.Empty;
            string strDomainUrl = string.Empty;
            string strMacId = string.Empty;
            string strOSVersion = string.Empty;
            string strProductVersion = string.Empty;
            string xmlDoc = string.Empty;
            string strRetValue = string.Empty;
            try
            {
                SiteOffice objSite = new SiteOffice();

                FenroDorSites mobjAllSites = new FenroDorSites();
                List<SiteOffice> lstSiteOfficeList = mobjAllSites.SiteDetails();
                // Sites are ordered by Rank ascending, so the lowest-ranked site supplies the user
                // id and domain URL. With no stored sites both stay empty and the envelope is
                // still built with empty attribute values.
                lstSiteOfficeList = lstSiteOfficeList.OrderBy(site => site.Rank).ToList();

                if (lstSiteOfficeList.Count > 0)
                {
                    // The loop breaks after its first pass; it only reads the first element of the
                    // sorted list.
                    foreach (SiteOffice site in lstSiteOfficeList)
                    {
                        strUserAccount = site.UserID;
                        strDomainUrl = site.URL;
                        break;
                    }
                }

                Version appVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                strAppVerison = appVersion.Major.ToString().Trim() + "." + appVersion.Minor.ToString().Trim() + "." + appVersion.Build.ToString().Trim();

                // Helper fills the MAC id and OS version through ref arguments; if it sets nothing
                // they stay empty in the envelope.
                Helper.GetMACAddress(ref strMacId, ref strOSVersion);

                strProductVersion = Helper.mstrOfficeVersion;

                // The envelope is one concatenated string; each '"' piece supplies a double quote
                // around an attribute value. The two userAccounts elements carry emailID and
                // domainURL as name and value attributes, and the values are inserted as they are,
                // without XML escaping.
                xmlDoc = @"<?xml version=" + '"' + "1.0" + '"' + " encoding=" + '"' + "utf-8" + '"' + "?><soapenv:Envelope xmlns:soapenv=" + '"' + "http://schemas.xmlsoap.org/soap/envelope/" + '"' + " xmlns:soap=" + '"' + "http://schemas.microsoft.com/sharepoint/soap/" + '"' + "><soapenv:Header/><soapenv:Body><soap:CheckForUpgrades><soap:appType>" + strRequestString + "</soap:appType><soap:appVersion>" + strAppVerison + "</soap:appVersion><soap:userAccounts name=" + '"' + "emailID" + '"' + " value=" + '"' + strUserAccount + '"' + "/><soap:userAccounts name=" + '"' + "domainURL" + '"' + " value=" + '"' + strDomainUrl + '"' + "/><soap:macID>" + strMacId + "</soap:macID><soap:osVersion>" + strOSVersion + "</soap:osVersion><soap:productVersion>" + strProductVersion + "</soap:productVersion></soap:CheckForUpgrades></soapenv:Body></soapenv:Envelope>";

                strRetValue = xmlDoc.Trim();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  CreateRequestString " + ex.Message, LoggingLevel.ERROR, null, true);
                // xmlDoc still holds string.Empty when the failure came before its assignment, so
                // the caller gets an empty request string in that case.
                strRetValue = xmlDoc.Trim();
            }
            return strRetValue;
        }

        /// <summary>
        /// Posts an empty body to the post_login endpoint of the given server and returns the raw
        /// reply. Because pstrCookies is itself a by-value parameter, any cookie update the wrapper
        /// writes through ref reaches only this method's copy. On exception it logs and returns an
        /// empty string.
        /// </summary>
        public static string GetServerResponseForAuthenticate(string pstrCookies, string pstrServerURL)
        {
            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;
            try
            {
                // This wrapper form takes no Connector instance and no timer flag, unlike the
                // wrappers the instance methods create.
                SoldaFenWrapper objWrapper = new SoldaFenWrapper(false, pstrServerURL, pstrServerURL.Trim() + "/api/post_login.json");
                strRetValue = objWrapper.GetResponse(POST_METHOD, string.Empty, ref pstrCookies, false);

                return strRetValue;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Helper.cs -  GetServerResponseForAuthenticate " + ex.Message, LoggingLevel.ERROR, null, true);
            }
            return strRetValue;
        }

        /// <summary>
        /// gets the supported repository list from the server
        /// </summary>
        /// <param name="pstrCookies">cookie value</param>
        /// <param name="pstrServerURL">server URL</param>
        /// <returns>returns the repository list in json format</returns>
        public string GetSupportedRepositoryList(string pstrCookies, string pstrServerURL)
        {
            // No try here, so wrapper exceptions reach the caller. The cookie is passed by ref,
            // but pstrCookies is a local copy, so any update stays inside this method.
            SoldaFenWrapper motbjRequestWrapper = new SoldaFenWrapper(false, pstrServerURL, pstrServerURL.Trim() + "/api/domain/repository.json");
            var strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookies , false);
            return strRetValue;
        }

        /// <summary>
        /// Opens the edit-account dialog, modal, prefilled with the stored site whose URL matches
        /// this connector's server. AddNewSite.isOpen acts as a process-wide guard: when it is
        /// already true nothing happens, so a second call does not open a second dialog. This
        /// method sets the flag but does not clear it.
        /// </summary>
        public void ShowLoginScreen()
        {
            try
            {
                if (AddNewSite.isOpen == false)
                {
                    AddNewSite.isOpen = true;
                    FenroDorSites objSites = new FenroDorSites();
                    // Lookup by this instance's server URL; when no stored site matches, no dialog
                    // is shown.
                    SiteOffice objsite = objSites.GetSiteFromUrl(this.mstrServerURL);
                    if (objsite != null)
                    {

                        // Both the dialog's properties and its text boxes receive the stored
                        // values, so the fields appear filled when the window opens.
                        AddNewSite objAddSite = new AddNewSite();
                        objAddSite.AccountOperation = "EDITACCOUNT ";
                        objAddSite.AccountName = objsite.Name;
                        objAddSite.URL = objsite.URL;
                        objAddSite.UserID = objsite.UserID;
                        objAddSite.txtAccount.Text = objsite.Name;
                        objAddSite.txtURL.Text = objsite.URL;
                        objAddSite.txtUserName.Text = objsite.UserID;
                        objAddSite.txtPassword.Password = objsite.Password;
                        // Helper prepares the window before ShowDialog blocks this thread until
                        // the dialog closes.
                        Helper.CreateModalDialog(objAddSite);
                        objAddSite.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  ShowLoginScreen " + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Converts a login reply to one table through GetDataFromJSON, which returns the first
        /// nested table when the reply has more than one. The result is null when the JSON is
        /// empty, matches the empty-folder reply, reports total_count 0, or fails to parse, and
        /// also when conversion throws here.
        /// </summary>
        public DataTable GetLoginDetails(string pstrUserJSON)
        {
            DataTable dtData = new DataTable();
            try
            {
                dtData = GetDataFromJSON(pstrUserJSON);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetLoginDetails " + ex.Message, LoggingLevel.ERROR, null, true);
                dtData = null;
            }
            return dtData;
        }

        /// <summary>
        /// Starts the coauthour session for the document
        /// </summary>
        public DataSet StartCoAuthor(string pstrServerURL, string pstrFileID, string pstrCookie, out string pstrUpdatedTimeStamp)
        {
            // Asks the server to start a co-authoring session for the file and returns the parsed
            // reply. The out timestamp is next_poll_time from the first ms_response row, empty
            // when that table or column is missing, or StartTimeStamp when anything throws, so
            // CoAuthorList should run first for that fallback to hold a value.
            DataSet lobjDataSet = new DataSet();
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;
            pstrUpdatedTimeStamp = string.Empty;
            try
            {
                // With an empty pstrServerURL the request URL stays empty; the wrapper is still
                // built with the instance's own mstrServerURL.
                if (pstrServerURL != string.Empty)
                {
                    strRequestURL = pstrServerURL + "/api/files/" + pstrFileID + "/coauthor_start.json";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);

                Helper.WriteToLogFile("Connector.cs -  StartCoAuthor $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                Helper.WriteToLogFile("Connector.cs -  StartCoAuthor $$$JSON RequestURL : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
                // A null reply leaves the fresh empty DataSet in place; it has no ms_response
                // table, so the out timestamp stays empty.
                if (strRetValue != null)
                {
                    lobjDataSet = this.GetDataSetFromJSON(strRetValue);
                }
                if (lobjDataSet != null && lobjDataSet.Tables.Contains("ms_response"))
                {
                    DataTable objTable = lobjDataSet.Tables["ms_response"];
                    if (objTable.Columns.Contains("next_poll_time"))
                    {
                        // Only the first row is read; an ms_response table that has the column but
                        // no rows throws here and ends in the catch.
                        pstrUpdatedTimeStamp = objTable.Rows[0]["next_poll_time"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  StartCoAuthor " + ex.Message, LoggingLevel.ERROR, null, true);
                lobjDataSet = null;
                pstrUpdatedTimeStamp = this.StartTimeStamp;
            }
            return lobjDataSet;
        }

        /// <summary>
        /// Checks the status of coauthor session for the document
        /// </summary>
        public DataSet CoAuthorCheckStatus(string pstrServerURL, string pstrFileID, string pstrTimestamp, string pstrCookie, out string pstrUpdatedTimeStamp, string fileVersion)
        {
            // Polls the co-authoring status. The URL carries the last poll time and the client's
            // version number. The out timestamp starts as the value passed in, so a reply without
            // an ms_response table leaves the caller polling again from the same point.
            Helper.WriteToLogFile("Connector.cs -  CoAuthorCheckStatus start", SeldaTra.LoggingLevel.LOG, null, false);
            DataSet lobjDataSet = new DataSet();
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;
            try
            {
                if (pstrServerURL != string.Empty)
                {
                    strRequestURL = pstrServerURL + "/api/files/" + pstrFileID + "/check_coauthor_status.json?last_poll_time=" + pstrTimestamp + "&client_version_no=" + fileVersion;
                }
                // Assigned before the request so the out parameter has a value on every path that
                // does not throw.
                pstrUpdatedTimeStamp = Convert.ToString(pstrTimestamp);
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);

                Helper.WriteToLogFile("Connector.cs -  CoAuthorCheckStatus $$$JSON Reponse : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);

                if (strRetValue != null)
                {
                    lobjDataSet = this.GetDataSetFromJSON(strRetValue);

                    // DataTableCollection returns null for a missing name, which this checks. A
                    // present table without the next_poll_time column or without rows throws on
                    // the next line, and the catch then returns null with an empty timestamp.
                    if (lobjDataSet != null && lobjDataSet.Tables["ms_response"] != null)
                    {
                        pstrUpdatedTimeStamp = lobjDataSet.Tables["ms_response"].Rows[0]["next_poll_time"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  CoAuthorCheckStatus " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
                lobjDataSet = null;
                pstrUpdatedTimeStamp = string.Empty;
            }
            Helper.WriteToLogFile("Connector.cs -  CoAuthorCheckStatus end", SeldaTra.LoggingLevel.LOG, null, false);
            return lobjDataSet;
        }

        /// <summary>
        /// List out the coauthor sessions for the document
        /// </summary>
        public DataSet CoAuthorList(string pstrServerURL, string pstrFileID, string pstrCookie)
        {
            // Fetches the file's editor list. Before the request it records the current Unix time
            // into StartTimeStamp, the value StartCoAuthor falls back to when its own request
            // fails.
            DataSet lobjDataSet = new DataSet();
            SoldaFenWrapper motbjRequestWrapper;
            // Seconds since the Unix epoch in UTC; one and a half days after it gives 129600. The
            // int cast keeps values up to 2147483647.
            TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int intTimeStamp = (int)timeSpan.TotalSeconds;

            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;
            try
            {
                if (pstrServerURL != string.Empty)
                {
                    strRequestURL = pstrServerURL + "/api/files/" + pstrFileID + "/file_editors.json";
                    // Set only when a server URL was passed, so an empty URL leaves the previous
                    // StartTimeStamp as it was.
                    StartTimeStamp = Convert.ToString(intTimeStamp);
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie , false);

                Helper.WriteToLogFile("Connector.cs -  CoAuthorList $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                Helper.WriteToLogFile("Connector.cs -  CoAuthorList $$$JSON RequestURL : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);

                if (strRetValue != null)
                {
                    lobjDataSet = this.GetDataSetFromJSON(strRetValue);
                }
            }
            catch (Exception ex)
            {
                // The error log names CoAuthorCheckStatus, so failures of this method appear under
                // that label.
                Helper.WriteToLogFile("Connector.cs -  CoAuthorCheckStatus " + ex.Message, LoggingLevel.ERROR, null, true);
                lobjDataSet = null;
            }
            return lobjDataSet;
        }

        /// <summary>
        /// Ends the coauthor session of the document
        /// </summary>
        public DataTable EndCoAuthor(string pstrFileID, string pstrCookie)
        {
            // Sends DELETE to coauthor_end for the file, using the instance server URL. The reply
            // body is discarded; the result only signals the outcome: an empty DataTable when the
            // call returned, null when it threw.
            DataTable lobjDataTable = new DataTable();

            string strRetValue = string.Empty;
            SoldaFenWrapper motbjRequestWrapper;
            string strRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/coauthor_end.json";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
                motbjRequestWrapper.GetResponse(DELETE, string.Empty, ref pstrCookie, false);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  EndCoAuthor " + ex.Message, LoggingLevel.ERROR, null, true);
                lobjDataTable = null;
            }
            return lobjDataTable;
        }

        /// <summary>
        /// Adds the coauthors for the document 
        /// </summary>
        public string AddCoAuthors(string pstrFileID, CoAuthor[] paobjCoAuthors, string pstrCookie)
        {
            // Posts the co-author list as JSON and returns the raw reply, or an empty string on
            // exception.
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;
            string strSeparator = string.Empty;

            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/file_editors.json";
                }
                // Body shape is {"ms_request":{"coauthors":[...]}}. A co-author with a nonzero
                // UserID is sent by user_id and role; one with UserID 0 is sent by role and
                // email_id. For two entries with ids 7 and 0 the array holds
                // {"user_id":7,"role":...} followed by ,{"role":...,"email_id":...}.
                StringBuilder sbPostString = new StringBuilder();
                sbPostString.Append("{\"ms_request\":{\"coauthors\":[");
                foreach (CoAuthor objCoAuthor in paobjCoAuthors)
                {
                    if (objCoAuthor.UserID != 0)
                    {
                        sbPostString.Append(strSeparator + "{\"user_id\":" + objCoAuthor.UserID.ToString() + ",\"role\":\"" + objCoAuthor.Role + "\"}");
                    }
                    else
                    {
                        sbPostString.Append(strSeparator + "{\"role\":\"" + objCoAuthor.Role + "\",\"email_id\":\"" + objCoAuthor.EmailID + "\"}");
                    }
                    // The separator is empty for the first element and a comma afterwards, so no
                    // leading or trailing comma appears; an empty array gives "coauthors":[].
                    strSeparator = ",";
                }
                sbPostString.Append("]}}");
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - AddCoAuthors $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                Helper.WriteToLogFile("Connector.cs - AddCoAuthors $$$JSON RequestData : " + sbPostString.ToString(), SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(POST_METHOD, sbPostString.ToString(), ref pstrCookie, false);
                Helper.WriteToLogFile("Connector.cs - AddCoAuthors $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs - AddCoAuthors " + ex.Message, LoggingLevel.ERROR, null, true);
            }
            return strRetValue;
        }

        /// <summary>
        /// Removes the coauthors added to the document
        /// </summary>
        public string RemoveCoAuthor(string pstrFileID, string pstrUserID, string pstrCookie)
        {
            // Removes one editor by user id through file_editors/<user id>.json with DELETE;
            // returns the server reply, or an empty string on exception.
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/file_editors/" + pstrUserID + ".json";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - RemoveCoAuthor $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(DELETE, string.Empty, ref pstrCookie, false);
                Helper.WriteToLogFile("Connector.cs - RemoveCoAuthor $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs - RemoveCoAuthor " + ex.Message, LoggingLevel.ERROR, null, true);
            }
            return strRetValue;
        }

        /// <summary>
        /// Searches the users from the system
        /// </summary>
        public DataSet SearchUsers(string pstrSearchKey, string pstrCookie)
        {
            // Queries the autocomplete endpoint with the search key appended to the query string
            // as given.
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/autocomplete?q=" + pstrSearchKey;
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - SearchUser $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie , false);
                Helper.WriteToLogFile("Connector.cs - SearchUser $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
                // The reply is a bare array, so it is wrapped as the users member of an
                // ms_response object. That gives DeserializeXmlNode a single root, and ReadXml
                // then yields an ms_response table with a related users table.
                strRetValue = "{\"ms_response\":{\"users\":" + strRetValue + "}}";
                if (strRetValue != string.Empty)
                {
                    return GetDataSetFromJSON(strRetValue);
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs - SearchUser " + ex.Message, LoggingLevel.ERROR, null, true);
                return null;
            }
        }

        /// <summary>
        /// Downloads the document using mlink
        /// </summary>
        public string DownloadFile(string pstrFileURL, string pstrLocalPath, string pstrCookie, out int pintVersionNo, ref BackgroundWorker lobjBackgroundWorker)
        {
            // Downloads a file to pstrLocalPath on a BackgroundWorker, reporting progress and
            // honouring cancellation. Returns an empty string on success, the server's text body
            // when the status code is nonzero, "Operation Cancelled" on cancel or when no stream
            // came back, or an exception message. pintVersionNo comes from the wrapper and is -1
            // until it sets it.
            Stream streamremote = null;
            FileStream fsLocal = null;
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strResponse = string.Empty;
            int bytesread;
            int intStatusCode;
            // Read chunk size comes from Constants.DOWNLOAD_PACKET_SIZE.
            byte[] buffer = new byte[Constants.DOWNLOAD_PACKET_SIZE];
            pintVersionNo = -1;
            int intDownLoadedfileSize = 0;
            long totalBytes = 0;
            // User state handed to ReportProgress: index 0 holds the total size reported by the
            // wrapper, index 1 the running count of downloaded bytes.
            long[] longArray = new long[2];
            try
            {
                // Marks the request as a co-authoring download, joining with & when a query
                // already exists and ? otherwise; /f/9 becomes /f/9?coauthor=office and /f/9?v=2
                // becomes /f/9?v=2&coauthor=office.
                if (pstrFileURL.Contains("?"))
                {
                    pstrFileURL += "&coauthor=office";
                }
                else
                {
                    pstrFileURL += "?coauthor=office";
                }
                // When the URL carries no _felix_session_id, the cookie text is appended as a
                // query part. After the step above the URL contains a ? in every case, so the &
                // branch is the one taken.
                if (pstrFileURL.Contains("_felix_session_id") == false)
                {
                    if (pstrFileURL.Contains("?"))
                    {
                        pstrFileURL = pstrFileURL + "&" + pstrCookie;
                    }
                    else
                    {
                        pstrFileURL = pstrFileURL + "?" + pstrCookie;
                    }
                }

                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, pstrFileURL);
                // The wrapper reports through out parameters: intStatusCode 0 means the stream is
                // the file body, pintVersionNo is the served version, and totalBytes is the size
                // used for the percentage.
                streamremote = motbjRequestWrapper.GetResponseStream(GET_METHOD, string.Empty, pstrCookie, out intStatusCode, out pintVersionNo, ref strResponse, out totalBytes , false);

                if (streamremote != null)
                {
                    // Reads may block for a very long time; cancellation is checked only between
                    // reads, so a stalled read delays it.
                    streamremote.ReadTimeout = Int32.MaxValue;
                    if (intStatusCode == 0)
                    {
                        longArray[0] = totalBytes;

                        // FileMode.Create overwrites an existing file, and FileShare.None keeps
                        // other handles off it until the finally block closes it.
                        fsLocal = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                        Helper.WriteToLogFile("Connector.cs -  DownloadFile()----1::" + pstrLocalPath + "::Size::" + buffer.Length, LoggingLevel.ERROR, null, true);
                        bytesread = streamremote.Read(buffer, 0, buffer.Length);
                        // Loop order: write the chunk already read, read the next, add its length
                        // to the running count, report progress. Cancellation is tested at the top
                        // of each pass and returns at once, leaving the partly written file, which
                        // finally closes.
                        while (bytesread > 0)
                        {
                            if (!lobjBackgroundWorker.CancellationPending)
                            {
                                if (bytesread > 0)
                                {
                                    fsLocal.Write(buffer, 0, bytesread);
                                    bytesread = streamremote.Read(buffer, 0, buffer.Length);
                                    intDownLoadedfileSize = intDownLoadedfileSize + bytesread;
                                    longArray[1] = intDownLoadedfileSize;   
									// Percent is 100 times downloaded over total in long
									// arithmetic, then converted to int; 250 of 1000 bytes gives
									// 25.
									lobjBackgroundWorker.ReportProgress(Convert.ToInt32((100L * (intDownLoadedfileSize) / (totalBytes))), longArray);
                                }

                            }
                            else
                            {
                                return "Operation Cancelled";
                            }
                        }
                        // strRetValue is still empty here, which callers such as
                        // DownloadLatestVersion read as success.
                        return strRetValue;
                    }
                    else
                    {
                        // A nonzero status means the stream holds a reply to show rather than a
                        // file; it is read to the end as text and returned, and no local file is
                        // created.
                        using (StreamReader strmReader = new StreamReader(streamremote))
                        {
                            strRetValue = strmReader.ReadToEnd();
                            strmReader.Close();
                            return strRetValue;
                        }
                    }
                }
                // Reached only when the wrapper returned no stream at all.
                strRetValue = "Operation Cancelled";
            }
            catch (WebException ex)
            {
                Helper.WriteToLogFile("Office Connector.cs -  DownloadFile()  " + ex.Message, SeldaTra.LoggingLevel.ERROR, null, true);
                // The exception message becomes the return value, so callers see a non-empty
                // string and treat the download as failed.
                strRetValue = ex.Message;

                if (mblnIsNetWorkConnected == true)
                {
                    string filename = pstrLocalPath.Substring(pstrLocalPath.LastIndexOf("\\") + 2);
                    // WebExceptionStatus names are compared as upper-case text: RequestCanceled
                    // and Timeout get their own dialogs, every other status gets the generic
                    // unexpected-error dialog.
                    if ((ex.Status).ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        System.Windows.Forms.MessageBox.Show("An unknown error has occurred. The file " + filename + "' could not be downloaded. Please try again", "Download Canceled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else if ((ex.Status).ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(Constants.UNEXPECTED_ERROR_MESSAGE, "Unable To Connect", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  DownloadFile()  " + ex.Message, SeldaTra.LoggingLevel.ERROR, null, true);
                strRetValue = ex.Message;
            }
            finally
            {
                // Both streams are closed here on every path, including the early returns from
                // inside the loop.
                if (streamremote != null)
                {
                    streamremote.Close();
                }
                if (fsLocal != null)
                {
                    fsLocal.Close();
                }
            }
            return strRetValue;
        }

        /// <summary>
        /// Returns the stored cookie string of the first saved site, or an empty string when there
        /// are none. It sends no request, and any exception is dropped with the empty string
        /// returned.
        /// </summary>
        public string ReAuthenticate()
        {
            string lstrResponse = string.Empty;
            try
            {
                FenroDorSites objSites = new FenroDorSites();
                if (objSites.Sites.Count > 0)
                {
                    lstrResponse = objSites.Sites[0].Cookies;
                }
            }
            catch (Exception Ex)
            {

            }
            return lstrResponse;

        }

        /// <summary>
        /// Same download without a BackgroundWorker: no progress reports and no cancellation.
        /// Results match the other overload, except that a WebException is not logged and a null
        /// stream returns an empty string rather than "Operation Cancelled", which callers will
        /// read as success.
        /// </summary>
        public string DownloadFile(string pstrFileURL, string pstrLocalPath, string pstrCookie, out int pintVersionNo)
        {
            Stream streamremote = null;
            FileStream fsLocal = null;

            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strResponse = string.Empty;


            int bytesread;
            int intStatusCode;
            byte[] buffer = new byte[Constants.DOWNLOAD_PACKET_SIZE];
            pintVersionNo = -1;
            int intDownLoadedfileSize=0;
            long totalBytes=0;
            
            try
            {
                if (pstrFileURL.Contains("?"))
                {
                    pstrFileURL += "&coauthor=office";
                }
                else
                {
                    pstrFileURL += "?coauthor=office";
                }
                if (pstrFileURL.Contains("_felix_session_id") == false)
                {
                    if (pstrFileURL.Contains("?"))
                    {
                        pstrFileURL = pstrFileURL + "&" + pstrCookie;
                    }
                    else
                    {
                        pstrFileURL = pstrFileURL + "?" + pstrCookie;
                    }
                }

                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, pstrFileURL);
                streamremote = motbjRequestWrapper.GetResponseStream(GET_METHOD, string.Empty, pstrCookie, out intStatusCode, out pintVersionNo, ref strResponse, out totalBytes , false);
                if (streamremote != null)
                {
                    streamremote.ReadTimeout = Int32.MaxValue;
                    if (intStatusCode == 0)
                    {
                        fsLocal = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                        Helper.WriteToLogFile("Connector.cs -  DownloadFile()----2::" + pstrLocalPath + "::Size::" + buffer.Length, LoggingLevel.ERROR, null, true);
                        bytesread = streamremote.Read(buffer, 0, buffer.Length);
                        // Same read-ahead loop as the worker overload; the running byte count is
                        // kept but reported to nobody.
                        while (bytesread > 0)
                        {
                            if (bytesread > 0)
                            {
                                fsLocal.Write(buffer, 0, bytesread);
                                bytesread = streamremote.Read(buffer, 0, buffer.Length);
                                intDownLoadedfileSize = intDownLoadedfileSize + bytesread;
                            }
                        }
                        return strRetValue;
                    }
                    else
                    {
                        using (StreamReader strmReader = new StreamReader(streamremote))
                        {
                            strRetValue = strmReader.ReadToEnd();
                            strmReader.Close();
                            return strRetValue;
                        }
                    }
                }
            }
            catch (WebException ex)
            {
                strRetValue = ex.Message;
                // Dialogs follow the same status rules as the worker overload and appear only
                // while the shared network flag is true.
                if (mblnIsNetWorkConnected)
                {
                    string filename = pstrLocalPath.Substring(pstrLocalPath.LastIndexOf("\\") + 2);
                    if ((ex.Status).ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        System.Windows.Forms.MessageBox.Show("An unknown error has occurred. The file " + filename + "' could not be downloaded. Please try again", "Download Canceled", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else if ((ex.Status).ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(Constants.UNEXPECTED_ERROR_MESSAGE, "Unable To Connect", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  DownloadFile()  " + ex.Message, SeldaTra.LoggingLevel.ERROR, null, true);
                strRetValue = ex.Message;
            }
            finally
            {
                if (streamremote != null)
                {
                    streamremote.Close();
                }
                if (fsLocal != null)
                {
                    fsLocal.Close();
                }
            }
            return strRetValue;
        }

        /// <summary>
        /// Downloads thes latest version of the document
        /// </summary>
        public int DownloadLatestVersion(string pstrFileURL, string pstrFileName, string pstrCookie, out string pstrLatesFilePLocalath, ref BackgroundWorker pobjBackgroundWorker)
        {
            // Downloads the server copy next to the local one under a _MergeFile name and returns
            // its version number. On success the out path names that file; on any failure it is
            // empty and the return value is whatever version the download reported, -1 if none.
            string strLatestFileName = string.Empty;
            string strRetValue;
            int intlatestVersionNo = -1;

            try
            {
                // Plan.docx becomes Plan_MergeFile.docx; the original extension is kept so the
                // copy opens in the same application.
                strLatestFileName = (Path.GetFileNameWithoutExtension(pstrFileName) + "_MergeFile" + Path.GetExtension(pstrFileName));
                // The folder comes from the site name and the parent folder id; with mobjSite
                // unset this throws and the catch returns -1 with an empty path.
                strLatestFileName = Path.Combine(Helper.GetDirectoryPath(mobjSite.Name, mstrParentForlderID), strLatestFileName);

                strRetValue = this.DownloadFile(pstrFileURL, strLatestFileName, pstrCookie, out intlatestVersionNo, ref pobjBackgroundWorker);
                // Only an empty download result counts as success; server error text, "Operation
                // Cancelled" and exception messages all fall through to the empty path.
                if (strRetValue == string.Empty)
                {
                    pstrLatesFilePLocalath = strLatestFileName;
                    return intlatestVersionNo;
                }
                pstrLatesFilePLocalath = String.Empty;
                return intlatestVersionNo;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector -  DownloadLatestVersion " + ex.Message, LoggingLevel.ERROR, null, true);
                pstrLatesFilePLocalath = String.Empty;
                return intlatestVersionNo;
            }
        }

        /// <summary>
        /// Uploads the file
        /// </summary>
        public string UploadFile(string pstrLocalFile, string pstrFolderID, string pstrHeaderFileName, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker , string requestURL = "")
        {
            // Uploads a local file through the wrapper's multipart helper under form field file,
            // naming it pstrHeaderFileName and choosing the content type from the local extension.
            // Returns the server reply, or an empty string on any exception; a WebException also
            // shows a dialog while mblnIsNetWorkConnected is true.
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strFileExtension = string.Empty;

            strFileExtension = System.IO.Path.GetExtension(pstrLocalFile);

            try
            {
                // A caller-supplied URL is used as given; otherwise the folder upload endpoint is
                // built with attachment_type=FA and the coauthor=office marker.
                if (requestURL == string.Empty)
                {
                    requestURL = mstrServerURL + "/fu?folder_id=" + pstrFolderID + "&attachment_type=FA&coauthor=office";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, requestURL);
                strRetValue = motbjRequestWrapper.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(strFileExtension), pstrCookie, ref pobjBackgroundWorker, false);
                Helper.WriteToLogFile("Office Plugin Connector.cs -  UploadFile() Response  " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
            }
            catch (WebException ex)
            {
                Helper.WriteToLogFile("Office Plugin Connector.cs -  UploadFile()  " + ex.Message, SeldaTra.LoggingLevel.ERROR, null, true);

                if (mblnIsNetWorkConnected == true)
                {
                    // Only Timeout gets its own message; every other WebException status shows the
                    // generic dialog.
                    if ((ex.Status).ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(Constants.UNEXPECTED_ERROR_MESSAGE, "Unable To Connect", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Office Plugin Connector.cs -  UploadFile()  " + ex.Message, SeldaTra.LoggingLevel.ERROR, null, true);
            }
            return strRetValue;
        }

        /// <summary>
        /// Uploads the new version of the document
        /// </summary>
        public string UploadFileNewVersion(string pstrLocalFile, string pstrFileID, string pstrClientVersionNo, string pstrHeaderFileName, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker)
        {
            // Uploads a replacement for an existing attachment. The URL names the attachment to
            // replace and the client's version number; errors behave as in UploadFile, with an
            // empty string returned.
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strFileExtension = string.Empty;

            strFileExtension = System.IO.Path.GetExtension(pstrLocalFile);

            try
            {
                // The same URL is rebuilt for the log line below, so a change here must be made
                // there too for the log to match.
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, mstrServerURL + "/fu?fileAction=upload_new_version&replace_attachment_id=" + pstrFileID + "&client_version_no=" + pstrClientVersionNo + "&coauthor=office"); ;
                strRetValue = motbjRequestWrapper.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(strFileExtension), pstrCookie, ref pobjBackgroundWorker, false);
                Helper.WriteToLogFile("Connector.UploadFileNewVersion Request : " + mstrServerURL + "/fu?fileAction=upload_new_version&replace_attachment_id=" + pstrFileID + "&client_version_no=" + pstrClientVersionNo + "&coauthor=office", SeldaTra.LoggingLevel.LOG, null, false);
                Helper.WriteToLogFile("Connector.UploadFileNewVersion Response :" + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
            }
            catch (WebException ex)
            {
                Helper.WriteToLogFile("Office Plugin Connector.cs -  UploadFileNewVersion() 1::  " + ex.Message, SeldaTra.LoggingLevel.ERROR, null, true);

                if (mblnIsNetWorkConnected == true)
                {
                    if ((ex.Status).ToString().ToUpper() == "TIMEOUT")
                    {
                        System.Windows.Forms.MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(Constants.UNEXPECTED_ERROR_MESSAGE, "Unable To Connect", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Office Plugin Connector.cs -  UploadFileNewVersion()  " + ex.Message, SeldaTra.LoggingLevel.ERROR, null, true);
            }
            return strRetValue;
        }

        /// <summary>
        /// Gets the related documents from the sytem
        /// </summary>
        public DataSet GetRelatedFiles(string pstrFileID, string pstrCookie, string pstrFileType)
        {
            // Fetches files related to the given one, restricted by the query to the same folder,
            // and parses the reply into a DataSet. Returns null when the reply is empty or an
            // exception occurs.
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue;
            string strRequestURL = string.Empty;
            string strFileType = string.Empty;
            try
            {
                // The type text is compared after trimming and upper-casing, so "word" and " Word
                // " both match.
                if (pstrFileType.Trim().ToUpper() == "WORD")
                {
                    strFileType = "WORD";
                }
                else if (pstrFileType.Trim().ToUpper() == "EXCEL")
                {
                    strFileType = "EXCEL";
                }
                else if (pstrFileType.Trim().ToUpper() == "POWERPOINT")
                {
                    strFileType = "POWERPOINT";
                }

                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/related.json?param=same_folder";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - GetRelatedFiles $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie , false);
                Helper.WriteToLogFile("Connector.cs - GetRelatedFiles $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
                if (strRetValue != string.Empty)
                {
                    return GetDataSetFromJSON(strRetValue);
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetRelatedFiles " + ex.Message, LoggingLevel.ERROR, null, true);
                return null;
            }
        }

        /// <summary>
        /// Unlocks the document in repository
        /// </summary>
        public string UnLockDocument(string pstrFileID, string pstrCookie , bool isDocumentModified = false)
        {
            // Calls the unlock endpoint for the file with GET; when isDocumentModified is true the
            // URL adds checkin=1. Returns the raw reply, or null when an exception was caught; the
            // start and end log lines are written on both paths.
            SeldaTra.Helper.WriteToLogFile("Connector.cs-  UnLockDocument start", LoggingLevel.LOG, null, false);
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue;
            string strRequestURL = string.Empty;

            try
            {
                if (mstrServerURL != string.Empty)
                {

                    if (isDocumentModified == false)
                    {
                        strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/unlock.json";
                    }
                    else
                    {
                        strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/unlock.json?checkin=1";
                    }
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - GetFileDetails $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie , false);
                Helper.WriteToLogFile("Connector.cs - UnLockDocument $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
                return strRetValue;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  UnLockDocument " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
            }
            finally
            {
                SeldaTra.Helper.WriteToLogFile("Connector.cs-  UnLockDocument end", LoggingLevel.LOG, null, false);
            }
            return null;
        }

        /// <summary>
        /// Locks the document in the repository
        /// </summary>
        public string LockDocument(string pstrFileID, string pstrCookie)
        {
            // Calls the lock endpoint for the file with GET and returns the raw reply, or null
            // after a caught exception; the finally block writes the end log line either way.
            SeldaTra.Helper.WriteToLogFile("Connector.cs-  LockDocument start", LoggingLevel.LOG, null, false);
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue;
            string strRequestURL = string.Empty;

            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/lock.json";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - GetFileDetails $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie , false);
                Helper.WriteToLogFile("Connector.cs - LockDocument $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
                return strRetValue;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  LockDocument " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
            }
            finally
            {
                SeldaTra.Helper.WriteToLogFile("Connector.cs-  LockDocument end", LoggingLevel.LOG, null, false);
            }
            return null;
        }

        /// <summary>
        /// Asks the server for the mlink of a file path, tagging the wrapper with this instance's
        /// FormName. The path is appended without escaping, and nothing is caught here, so wrapper
        /// exceptions reach the caller.
        /// </summary>
        public string getMLink(string pstrFilePath, string pstrCookie)
        {
            string lstrresponse = string.Empty;
            string strRequestURL = string.Empty;
            strRequestURL = mstrServerURL + "/api/files/get_mlink.json?path=" + pstrFilePath;
            string lstrPostMessage = string.Empty;          
            lstrresponse = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL) { mstrFormName = FormName }.GetResponse(GET_METHOD, lstrPostMessage, ref pstrCookie, false);
            return lstrresponse;
        }

        /// <summary>
        /// Gets the document details
        /// </summary>
        public DataSet GetFileDetails(string pstrFileID, string pstrCookie)
        {
            // Reads a file's metadata from the files endpoint by id and parses it into a DataSet;
            // returns null on an empty reply or exception. The finally block writes the end log
            // line even after an early return.
            SeldaTra.Helper.WriteToLogFile("Connector.cs-  GetFileDetails start", LoggingLevel.LOG, null, false);
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue;
            string strRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + ".json";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - GetFileDetails $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie , false);
                Helper.WriteToLogFile("Connector.cs - GetFileDetails---2 $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
                if (strRetValue != string.Empty)
                {
                    return GetDataSetFromJSON(strRetValue);
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetFileDetails " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
                return null;
            }
            finally
            {
                SeldaTra.Helper.WriteToLogFile("Connector.cs-  GetFileDetails end", LoggingLevel.LOG, null, false);
            }
        }

        public DataSet GetFileDetails(string pstrFileID, string pstrCookie, ref string pstrResponse)
        {
            // Same request as the other overload, plus a status for the caller: pstrResponse is
            // empty on success and "Network Error" when the reply is empty, carries the
            // unable-to-connect text, or an exception occurs.
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue;
            string strRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + ".json";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - GetFileDetails $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie , false);
                Helper.WriteToLogFile("Connector.cs - GetFileDetails---1 $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
                // A reply containing the text of an unable-to-connect WebException is treated as a
                // network failure rather than parsed as JSON.
                if (strRetValue != string.Empty && strRetValue.Contains("System.Net.WebException: Unable to connect to the remote server") == false)
                {
                    pstrResponse = string.Empty;
                    return GetDataSetFromJSON(strRetValue);
                }
                else
                {
                    pstrResponse = "Network Error";
                    return null;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetFileDetails " + ex.Message, LoggingLevel.ERROR, null, true);
                pstrResponse = "Network Error";
                return null;
            }
        }

        /// <summary>
        /// Gets the document comments
        /// </summary>
        public DataSet GetDocumentComments(string pstrFileID, string pstrCookie)
        {
            // Fetches the comments on a file and parses them into a DataSet; null on an empty
            // reply or exception.
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/comments.json";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - GetDocumentComments $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie , false);
                Helper.WriteToLogFile("Connector.cs - GetDocumentComments $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
                if (strRetValue != string.Empty)
                {
                    return GetDataSetFromJSON(strRetValue);
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs - GetDocumentComments " + ex.Message + " " + ex.StackTrace, LoggingLevel.ERROR, null, true);

                return null;
            }
        }

        /// <summary>
        /// Adds the comment to the document
        /// </summary>
        public DataSet AddDocumentComment(string pstrFileID, string pstrComment, string pstrCookie)
        {
            // Posts a new comment on a file and returns the parsed reply, or null on an empty
            // reply or exception.
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;

            // CRLF pairs become a single LF before escaping, so a line break is sent as %0A rather
            // than %0D%0A. This step and the next run outside the try, so a null comment throws to
            // the caller.
            pstrComment = pstrComment.Replace("\r\n", "\n");

            // EscapeDataString leaves only unreserved characters, so quotes and backslashes become
            // %22 and %5C and the text carries none raw inside the JSON string literal.
            pstrComment = Uri.EscapeDataString(pstrComment);

            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/comments.json";
                }
                // attachments goes out as an array holding one empty string; body carries the
                // escaped text.
                string strPostString = "{\"ms_request\":{\"comment\":{\"attachments\":[\"\"],\"body\":\"" + pstrComment + "\"}}}";

                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
                Helper.WriteToLogFile("Connector.cs - AddDocumentComment $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                Helper.WriteToLogFile("Connector.cs - AddCoAuthors $$$JSON RequestData : " + strPostString, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(POST_METHOD, strPostString, ref pstrCookie , false);
                Helper.WriteToLogFile("Connector.cs - AddDocumentComment $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
                if (strRetValue != string.Empty)
                {
                    return GetDataSetFromJSON(strRetValue);
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs - AddDocumentComment " + ex.Message, LoggingLevel.ERROR, null, true);
                return null;
            }
        }

        /// <summary>
        /// Gets the search files list
        /// </summary>
        public DataTable GetSearchedFiles(string pstrFileType, string pstrSearchText, string pstrCookie, out bool pblnIsSearchResultFound)
        {
            // Searches files by text and type. The reply is parsed once here only to read
            // total_count; when it is above zero the same reply goes through GetFinalList in
            // search mode, otherwise an empty columns-only table is returned.
            // pblnIsSearchResultFound follows that choice, and any exception gives null with the
            // flag false.
            mstrSearchText = pstrSearchText;

            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue;
            string strRequestURL = string.Empty;
            string strFileType = string.Empty;
            DataSet lobj_ds = new DataSet();
            DataTable ldt = null;
            XmlDocument doc = null;
            int intRespCount = -1;

            try
            {
                // Type codes sent to the server: WORD is 1, POWERPOINT is 2, EXCEL is 3; any other
                // type sends an empty filter value.
                if (pstrFileType.Trim().ToUpper() == "WORD")
                {
                    strFileType = "1";
                }
                else if (pstrFileType.Trim().ToUpper() == "EXCEL")
                {
                    strFileType = "3";
                }
                else if (pstrFileType.Trim().ToUpper() == "POWERPOINT")
                {
                    strFileType = "2";
                }
                strRequestURL = mstrServerURL + "/api/files.json?search=" + pstrSearchText + "&file_type=" + strFileType;

                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - GetSearchedFiles $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);
                Helper.WriteToLogFile("Connector.cs - GetSearchedFiles $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);

                // Converted directly rather than through GetXMLFromJSON, so a total_count of 0
                // still produces a table here and is handled by the count test below.
                doc = JsonConvert.DeserializeXmlNode(strRetValue, "");
                lobj_ds.ReadXml(Connector.GetXmlString(doc));

                if (lobj_ds != null && lobj_ds.Tables.Count >= 1)
                {

                    ldt = lobj_ds.Tables["ms_response"];
                    if (ldt != null)
                    {
                        if (ldt.Rows.Count > 0)
                        {
                            if (ldt.Columns.Contains("total_count"))
                            {
                                // A non-numeric total_count throws and lands in the catch,
                                // returning null.
                                intRespCount = Convert.ToInt32(ldt.Rows[0]["total_count"].ToString().Trim());
                            }
                        }
                    }
                }

                // A reply without total_count leaves intRespCount at -1 and is treated as no
                // results.
                if (strRetValue.Trim() != string.Empty && intRespCount > 0)
                {
                    pblnIsSearchResultFound = true;
                    // Search mode in GetFinalList: folder rows in the file reply are skipped and
                    // GetFinalDataTable adds no back row.
                    return GetFinalList(string.Empty, strRetValue, pstrFileType, true, false);
                }
                else
                {
                    pblnIsSearchResultFound = false;
                    // With pblnIsSearch true the empty table has its thirteen display columns but
                    // no back row.
                    return AddColumnsToDtifNull(true, false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetSearchedFiles " + ex.Message, LoggingLevel.ERROR, null, true);
                pblnIsSearchResultFound = false;
                return null;
            }
        }

        /// <summary>
        /// Deletes a comment by id with DELETE and returns the raw reply, or an empty string on
        /// exception.
        /// </summary>
        public string DeleteDocumentComment(string pstrCommentID, string pstrCookie)
        {
            SoldaFenWrapper motbjRequestWrapper;
            string strRetValue = string.Empty;
            string strRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/comments/" + pstrCommentID + ".json";
                }
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

                Helper.WriteToLogFile("Connector.cs - DeleteDocumentComment $$$JSON RequestURL : " + strRequestURL, SeldaTra.LoggingLevel.LOG, null, false);
                strRetValue = motbjRequestWrapper.GetResponse(DELETE, string.Empty, ref pstrCookie, false);
                Helper.WriteToLogFile("Connector.cs - DeleteDocumentComment $$$JSON Response : " + strRetValue, SeldaTra.LoggingLevel.LOG, null, false);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs - DeleteDocumentComment " + ex.Message, LoggingLevel.ERROR, null, true);
            }
            return strRetValue;
        }

        /// <summary>
        /// Returns the raw JSON listing of a folder's files and subfolders, or an empty string on
        /// exception.
        /// </summary>
        public string GetJSONNewFile(string pstrRelativeFolderPath, string pstrCookie, string pstrfileType)
        {
            SoldaFenWrapper motbjRequestWrapper;
            string strRequestURL = string.Empty;
            string strRetValue = string.Empty;
            string strfileType = string.Empty;

            try
            {
                if (pstrRelativeFolderPath == string.Empty)
                {
                    strRequestURL = mstrServerURL + "/api/folders.json";
                }
                else
                {
                    strRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + ".json";
                }

                // The request goes to the folder's files listing with include_folders=1 and
                // list_view=1; pstrfileType is passed through as the filter value without the
                // numeric mapping used elsewhere.
                strRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&filter=" + pstrfileType + "&list_view=1";
                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
               
                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs - GetJSONNewFile " + ex.Message, LoggingLevel.ERROR, null, true);
            }
            return strRetValue;        
        }

        /// <summary>
        /// Logs in to, or only tests, an external repository by posting form-encoded credentials.
        /// Success is read from the reply text: either success phrase makes it true. An empty
        /// username or password returns true at once with no request, which is how GetList1 passes.
        /// Nothing is caught here, so wrapper exceptions reach the caller.
        /// </summary>
        public bool RepositoryLogin(string username, string password, string pstrCookie, string repositoryID, bool isTestConnection)
        {
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                return true;
            }

            bool blnValue = false;
            string repositoryURL = mstrServerURL + "/repo?action=";
            
            // The action parameter chooses between login and test on the same endpoint; the
            // repository id follows as its own parameter.
            if (isTestConnection == false)
            {
                repositoryURL += "login";
            }
            else
            {
                repositoryURL += "test";
            }
            
            repositoryURL = repositoryURL + "&repositoryId=" + repositoryID;
            SoldaFenWrapper motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, repositoryURL);
            // Every repository call in this class sets this flag on its wrapper before sending.
            motbjRequestWrapper.isRepositoryCall = true;

            // EscapeDataString keeps & and = inside credentials from splitting fields; a password
            // a&b is sent as a%26b.
            string strParameter = "userName=" + Uri.EscapeDataString(username) + "&password=" + Uri.EscapeDataString(password);

            string strRetValue = motbjRequestWrapper.GetResponse(POST_METHOD, strParameter, ref pstrCookie , false);

            if (strRetValue.Contains("Successfully") || strRetValue.Contains("Connection successfully established."))
            {
                blnValue = true;
            }
            else if (isTestConnection == false)
            {
                DataTable dtFiles = GetDataFromJSON(strRetValue);
                if (dtFiles != null)
                {
                    if (dtFiles.Columns.Contains("message"))
                    {
                        // The first row's message column carries the error text; an empty message
                        // or a reply without that column shows nothing.
                        string strErrMessage = dtFiles.Rows[0]["message"].ToString();
                        if (strErrMessage != string.Empty)
                        {
                            System.Windows.Forms.MessageBox.Show(strErrMessage, "ERROR - Connector");
                        }
                    }
                }
            }
            return blnValue;
        }

        /// <summary>
        /// To get list of repository searched file based on filetype.
        /// </summary>
        /// <param name="repositoryID">Repository ID</param>
        /// <param name="pstrFileType">Filetype PPT, DOCX or XLSX</param>
        /// <param name="searchText">Text need to search</param>
        /// <param name="pstrCookie">Current session cookies</param>
        /// <param name="parentURL">Parent URL in which current search need to perfom</param>
        /// <param name="lblnIsSearchResultFound">Indicate search has any result or not</param>
        /// <returns>DataTable contains repository search result for guven filetype</returns>
        public DataTable GetSearchList(string repositoryID, string pstrFileType, string searchText, string pstrCookie, string parentURL, out bool lblnIsSearchResultFound)
        {

            // Same type codes as GetSearchedFiles: WORD 1, EXCEL 3, POWERPOINT 2, anything else
            // empty.
            string filetype = string.Empty;
            lblnIsSearchResultFound = false;
            if (pstrFileType.Trim().ToUpper() == "WORD")
            {
                filetype = "1";
            }
            else if (pstrFileType.Trim().ToUpper() == "EXCEL")
            {
                filetype = "3";
            }
            else if (pstrFileType.Trim().ToUpper() == "POWERPOINT")
            {
                filetype = "2";
            }

            // file_type opens the query, so each optional parameter below is joined with & and
            // added only when non-empty; repository 4, text plan and no parent give
            // /search?file_type=1&repositoryId=4&q=plan.
            string repositoryURL = mstrServerURL + "/search?file_type=" + filetype;

            // Adding repository ID
            if (repositoryID != string.Empty)
            {
                repositoryURL = repositoryURL + "&repositoryId=" + repositoryID;
            }

            // Adding search reference
            if (searchText != string.Empty)
            {
                repositoryURL = repositoryURL + "&q=" + searchText;
            }

            // Parent level reference
            if (parentURL != string.Empty)
            {
                repositoryURL = repositoryURL + "&parentUrl=" + parentURL;
            }
            // No try here; wrapper exceptions and conversion errors reach the caller.
            SoldaFenWrapper motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, repositoryURL);
            motbjRequestWrapper.isRepositoryCall = true;

            string strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie , false);

            // The result is stored in mdtFinalList as well as returned, so later fallback returns
            // see this search.
            mdtFinalList = GetFinalList(string.Empty, strRetValue, pstrFileType, true, false);

            if (mdtFinalList != null && mdtFinalList.Rows.Count > 0)
            {
                // The flag is true only when the built table kept the name files from the cloned
                // source table; an error table or a columns-only table leaves it false.
                if (mdtFinalList.TableName == "files")
                {
                    lblnIsSearchResultFound = true;
                }
            }
            return mdtFinalList;
        }

        public DataTable GetRepositoryList(string pstrUserName, string pstrPassword, string repositoryID, string pstrFileType,string pstrCookie, bool pblnIsRefresh, string folderURL)
        {
            // Lists a repository folder. Outside refresh mode the folder is pushed onto the
            // navigation stack and the user logged in first, and a failed login returns the
            // previous mdtFinalList. The search endpoint is then asked for the folder with
            // sort=DESC and the reply built into the list. Any exception is swallowed and the last
            // stored list returned.
            try
            {
                SoldaFenWrapper motbjRequestWrapper;
                string strRetValue;
                string strRequestURL = string.Empty;
                string strfileType = string.Empty;

                if (pblnIsRefresh == false)
                {
                    // Pushing before the path is stored lets AddFolderID work out the parent used
                    // by the back row.
                    AddFolderID(folderURL);
                }
                // Set before GetFinalList so the back row and icons refer to this folder.
                mstrRelativeFolderPath = folderURL;

                if (pblnIsRefresh == false)
                {
                    if (this.RepositoryLogin(pstrUserName, pstrPassword, pstrCookie, repositoryID, false) == false)
                    {
                        return mdtFinalList;
                    }
                }
                // An empty folderURL leaves out the url parameter, listing the repository's top
                // level.
                strRequestURL = mstrServerURL + "/search?repositoryId=" + repositoryID;

                if (folderURL != string.Empty)
                {
                    strRequestURL = strRequestURL + "&url=" + folderURL;
                }

                strRequestURL += "&sort=DESC";

                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
                motbjRequestWrapper.isRepositoryCall = true;

                strRetValue = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);
                // Not a search, so the back row rules for folders apply.
                mdtFinalList = GetFinalList(string.Empty, strRetValue, pstrFileType, false, pblnIsRefresh);
            }
            catch
            {
            }
            return mdtFinalList;
        }

        /// <summary>
        /// Gets the files list
        /// </summary>
        public DataTable GetList1(string pstrRelativeFolderPath, string pstrCookie, string pstrFileType, string pstrSiteName, bool pblnIsRefresh)
        {
            // Lists the root of repository 1. The credentials are empty, so RepositoryLogin
            // returns true without a request. Files are fetched only for the root path; for any
            // other path both JSON strings stay empty and GetFinalList builds a columns-only table
            // with a back row.
            SoldaFenWrapper motbjRequestWrapper;
            string strRequestURL = string.Empty;
            string strFolderJSON = string.Empty;
            string strFilesJSON = string.Empty;
            string strFileType = string.Empty;


            mstrRelativeFolderPath = pstrRelativeFolderPath;

            if (pstrRelativeFolderPath == string.Empty)
            {
                strRequestURL = mstrServerURL + "/api/folders.json";
            }
            else
            {
                strRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + ".json";
            }

            if (this.RepositoryLogin(string.Empty, string.Empty, pstrCookie, "1", false) == false)
            {
                return mdtFinalList;
            }
            strRequestURL = mstrServerURL + "/search?repositoryId=1";
            motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
            if (pstrRelativeFolderPath == string.Empty)
            {
                strFilesJSON = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);
            }

            mdtFinalList = GetFinalList(strFolderJSON, strFilesJSON, pstrFileType, false, pblnIsRefresh);
            return mdtFinalList;
        }

        public DataTable GetList(string pstrRelativeFolderPath, string pstrCookie, string pstrFileType, string pstrSiteName, bool pblnIsRefresh)
        {

            // Outside refresh, records the folder on the shared navigation stack first, which sets
            // mstrLastFolderIDFromArray for the back row.
            if (pblnIsRefresh == false)
            {
                AddFolderID(pstrRelativeFolderPath);
            }

            SoldaFenWrapper motbjRequestWrapper;
            string strRequestURL = string.Empty;
            string strFolderJSON = string.Empty;
            string strFilesJSON = string.Empty;
            string strFileType = string.Empty;


            // Stored before the list is built so the back-row logic reads the folder being opened.
            mstrRelativeFolderPath = pstrRelativeFolderPath;

            if (pstrRelativeFolderPath == string.Empty)
            {
                strRequestURL = mstrServerURL + "/api/folders.json";
            }
            else
            {
                strRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + ".json";
            }
            // Wrapper for the folders endpoint; it is the one used for the root listing below.
            motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);

            // Clears the shared open flag on every listing call.
            if (mblnIsOpenClicked == true)
            {
                mblnIsOpenClicked = false;
            }


            Dictionary<string, string> lobjDictionary;
            // Root listing: folder JSON comes from the per-site cache when present and not
            // refreshing, otherwise from the server and is then stored under the empty path key. A
            // cache hit also queues a list request for the same folder on the background manager.
            // When the site name is not in the cache, no request is made and the folder JSON stays
            // empty.
            if (pstrRelativeFolderPath == string.Empty)
            {
                if (mSiteDictionary.ContainsKey(pstrSiteName))
                {
                    mSiteDictionary.TryGetValue(pstrSiteName, out lobjDictionary);
                    if (pblnIsRefresh == false)
                    {
                        if (lobjDictionary.ContainsKey(pstrRelativeFolderPath))
                        {
                            lobjDictionary.TryGetValue(pstrRelativeFolderPath, out strFolderJSON);
                            mobjBackgroundManager.AddListRequest(pstrRelativeFolderPath, pstrCookie, pstrFileType,
                                pstrSiteName, true);
                        }
                        else
                        {
                            strFolderJSON = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);

                            // Add or overwrite, so the inner dictionary keeps one entry per folder
                            // path.
                            if (!lobjDictionary.ContainsKey(pstrRelativeFolderPath))
                            { lobjDictionary.Add(pstrRelativeFolderPath, strFolderJSON); }
                            else
                            {
                                lobjDictionary[pstrRelativeFolderPath] = strFolderJSON;
                            }
                        }
                    }
                    else
                    {
                        // Refresh always goes to the server and replaces any cached JSON for the
                        // folder.
                        strFolderJSON = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);

                        if (!lobjDictionary.ContainsKey(pstrRelativeFolderPath))
                        { lobjDictionary.Add(pstrRelativeFolderPath, strFolderJSON); }
                        else
                        {
                            lobjDictionary[pstrRelativeFolderPath] = strFolderJSON;
                        }
                    }
                }
                strRequestURL = mstrServerURL + "/api/folders/files.json?limit=1000";
                // The empty files JSON makes GetFinalList treat the files table as null for the
                // root.
                strFilesJSON = string.Empty;
            }
            else
            {
                // Subfolder listing: the type maps to the same numeric filter as the search
                // methods, and the request includes subfolders alongside files.
                if (pstrFileType.Trim().ToUpper() == "WORD")
                {
                    strFileType = "1";
                }
                else if (pstrFileType.Trim().ToUpper() == "EXCEL")
                {
                    strFileType = "3";
                }
                else if (pstrFileType.Trim().ToUpper() == "POWERPOINT")
                {
                    strFileType = "2";
                }
                strRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&filter=" + strFileType + "&list_view=1";

                motbjRequestWrapper = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL);
                // Same cache rule as the root: cached JSON is used and a background request queued
                // when present and not refreshing, otherwise the server reply is stored. When the
                // site name is absent from the cache, no request is made and strFilesJSON stays
                // empty.
                if (mSiteDictionary.ContainsKey(pstrSiteName))
                {
                    mSiteDictionary.TryGetValue(pstrSiteName, out lobjDictionary);
                    if (pblnIsRefresh == false)
                    {
                        if (lobjDictionary.ContainsKey(pstrRelativeFolderPath))
                        {
                            lobjDictionary.TryGetValue(pstrRelativeFolderPath, out strFilesJSON);
                            mobjBackgroundManager.AddListRequest(pstrRelativeFolderPath, pstrCookie, pstrFileType,
                                pstrSiteName, true);
                        }
                        else
                        {
                            strFilesJSON = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);
                            if (!lobjDictionary.ContainsKey(pstrRelativeFolderPath))
                            { lobjDictionary.Add(pstrRelativeFolderPath, strFilesJSON); }
                            else
                            {
                                lobjDictionary[pstrRelativeFolderPath] = strFilesJSON;
                            }
                        }
                    }
                    else
                    {
                        strFilesJSON = motbjRequestWrapper.GetResponse(GET_METHOD, string.Empty, ref pstrCookie, false);
                        if (!lobjDictionary.ContainsKey(pstrRelativeFolderPath))
                        { lobjDictionary.Add(pstrRelativeFolderPath, strFilesJSON); }
                        else
                        {
                            lobjDictionary[pstrRelativeFolderPath] = strFilesJSON;
                        }
                    }
                }
            }
            // Stored in mdtFinalList for later fallback returns, then handed back.
            mdtFinalList = GetFinalList(strFolderJSON, strFilesJSON, pstrFileType, false, pblnIsRefresh);
            return mdtFinalList;
        }

        /// <summary>
        /// Raw metadata reply for one file id, with this instance's FormName set on the wrapper;
        /// nothing is caught here.
        /// </summary>
        public string getDocumentInfoList(string pstrCookie, string FileID)
        {
            string lstrresponse = string.Empty;
            string strRequestURL = string.Empty;
            strRequestURL = mstrServerURL + "/api/files/" + FileID + ".json";
            string lstrPostMessage = string.Empty;
            lstrresponse = new SoldaFenWrapper(this, mblnIsTimerRequest, mstrServerURL, strRequestURL) { mstrFormName = FormName }.GetResponse(GET_METHOD, lstrPostMessage, ref pstrCookie, false);
            return lstrresponse;
        }

        /// <summary>
        /// Parse the JSON data of both folders and files JSON
        /// </summary>
        public DataTable GetFinalList(string pstrFoldersJSON, string pstrFilesJSON, string pstrFileType, bool pblnIsSearch, bool pblnIsRefresh)
        {
            // Parses both JSON texts, then merges them into one display table. An empty files text
            // means no files table. A files table named error is returned unchanged. When neither
            // text parses, a columns-only table is built instead.
            DataTable lsFinaltable = new DataTable();
            DataTable lsFoldertable = new DataTable();
            DataTable lsFilestable = new DataTable();

            // An empty folder text, the empty-folder reply or a zero total_count all give null
            // here.
            lsFoldertable = this.GetDataFromJSON(pstrFoldersJSON);

            if (pstrFilesJSON.Trim() != string.Empty)
            {
                lsFilestable = this.GetDataFromJSON(pstrFilesJSON);
            }
            else
            {
                lsFilestable = null;
            }

            if (lsFilestable != null)
            {
                // A reply whose second table is named error, or whose only table is, is passed
                // straight back without display columns.
                if (lsFilestable.TableName == "error")
                {
                    return lsFilestable;
                }
            }
            if (lsFoldertable != null || lsFilestable != null)
            {
                lsFinaltable = GetFinalDataTable(lsFoldertable, lsFilestable, pstrFileType, pblnIsSearch, pblnIsRefresh);
            }
            else
            {
                lsFinaltable = AddColumnsToDtifNull(pblnIsSearch, pblnIsRefresh);
            }

            if (lsFinaltable != null && lsFinaltable.Rows.Count > 0)
            {
                // Each relativePath value is HTML-decoded in place; a&amp;b becomes a&b.
                if (lsFinaltable.Columns.Contains("relativePath"))
                {
                    for (int i = 0; i < lsFinaltable.Rows.Count; ++i)
                    {
                        string strTemp = WebUtility.HtmlDecode(lsFinaltable.Rows[i]["relativePath"].ToString());
                        lsFinaltable.Rows[i]["relativePath"] = strTemp;
                    }
                }
            }

            return lsFinaltable;
        }

        /// <summary>
        /// Converts the JSON data to datatable
        /// </summary>
        public DataTable GetDataFromJSON(string pstrJSON)
        {
            // Instance shortcut that uses no root element name.
            return GetDataFromJSON(pstrJSON, string.Empty);
        }
        /// <summary>
        /// Picks one table from the converted reply: the second when there are several, else the
        /// first, else null. For {"ms_response":{"files":[...],"total_count":3}} ReadXml makes
        /// ms_response table 0 and files table 1, linked by an ms_response_Id column, so the nested
        /// list is what comes back.
        /// </summary>
        public static DataTable GetDataFromJSON(string pstrJSON, string pstrRootElement)
        {

            DataTable dt_data = null;
            DataSet dt_ds = new DataSet();
            XmlDocument doc = GetXMLFromJSON(pstrJSON, pstrRootElement);
            // Null here covers empty input, the empty-folder reply, total_count 0 and parse
            // errors, all of which GetXMLFromJSON turns into null.
            if (doc == null)
            {
                return dt_data;
            }
            dt_ds.ReadXml(Connector.GetXmlString(doc));
            if (dt_ds.Tables.Count > 1)
            {
                dt_data = dt_ds.Tables[1];
            }
            else if (dt_ds.Tables.Count > 0)
            {
                dt_data = dt_ds.Tables[0];
            }
            return dt_data;

        }


        /// <summary>
        /// Converts the JSON data to dataset
        /// </summary>
        public DataSet GetDataSetFromJSON(string pstrJSON)
        {
            // Instance shortcut that uses no root element name.
            return GetDataSetFromJSON(pstrJSON, string.Empty);
        }
        /// <summary>
        /// Returns every table in the reply. Unlike GetDataFromJSON it returns an empty DataSet
        /// rather than null when no document comes back, so callers test for tables, not for null.
        /// </summary>
        public DataSet GetDataSetFromJSON(string pstrJSON, string pstrRootElement)
        {
            Helper.WriteToLogFile("Connector.cs -  GetDataSetFromJSON start", SeldaTra.LoggingLevel.LOG, null, false);
            DataSet dt_ds = new DataSet();
            XmlDocument doc = GetXMLFromJSON(pstrJSON, pstrRootElement);
            if (doc != null)
            {
                dt_ds.ReadXml(Connector.GetXmlString(doc));
            }
            Helper.WriteToLogFile("Connector.cs -  GetDataSetFromJSON end", SeldaTra.LoggingLevel.LOG, null, false);

            return dt_ds;
        }

        /// <summary>
        /// Converts the JSON data to XML
        /// </summary>
        public XmlDocument GetXMLFromJSON(string pstrJSON)
        {
            return GetXMLFromJSON(pstrJSON, string.Empty);
        }
        /// <summary>
        /// Converts JSON to an XmlDocument with DeserializeXmlNode and returns null for cases
        /// callers treat as no data: empty input, a reply matching EMPTY_FOLDER_JSON, and a reply
        /// whose only table is ms_response with total_count 0. Parse errors are logged and also
        /// give null.
        /// </summary>
        public static XmlDocument GetXMLFromJSON(string pstrJSON, string pstrRootElement)
        {
            Helper.WriteToLogFile("Connector.cs -  GetXMLFromJSON start ", SeldaTra.LoggingLevel.LOG, null, false);

            XmlDocument doc;
            if (string.IsNullOrEmpty(pstrJSON))
            {
                return null;
            }
            doc = new XmlDocument();
            DataSet dt_ds = new DataSet();
            DataTable lobj_datatable = null;
            try
            {
                // The reply is trimmed and upper-cased before comparing, so only letter case may
                // differ; any spacing inside the JSON must match the constant exactly.
                if (pstrJSON.Trim().ToUpper() == EMPTY_FOLDER_JSON.Replace("\\", ""))
                {
                    return null;
                }
                // With an empty root name the JSON needs a single top-level property to become the
                // document element; otherwise it throws and the catch returns null.
                doc = JsonConvert.DeserializeXmlNode(pstrJSON, pstrRootElement);

                dt_ds.ReadXml(Connector.GetXmlString(doc));
                if (dt_ds != null)
                {
                    // Exactly one table means no nested lists; then a total_count of 0 on the
                    // first row marks an empty result. With nested lists present the document is
                    // returned even when total_count is 0.
                    if (dt_ds.Tables.Count == 1)
                    {
                        lobj_datatable = dt_ds.Tables["ms_response"];
                        if (lobj_datatable != null)
                        {
                            if (lobj_datatable.Rows.Count > 0)
                            {
                                if (lobj_datatable.Columns.Contains("total_count"))
                                {
                                    if (lobj_datatable.Rows[0]["total_count"].ToString().Trim() == "0")
                                    {
                                        return null;
                                    }
                                }
                            }
                        }
                    }
                }
                return doc;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetXMLFromJSON " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
                return null;
            }
            finally
            {
                Helper.WriteToLogFile("Connector.cs -  GetXMLFromJSON end", SeldaTra.LoggingLevel.LOG, null, false);
            }
        }

        /// <summary>
        /// Converts folder and files JSON to final DataTable
        /// </summary>
        private DataTable GetFinalDataTable(DataTable pdtFolderDatatable, DataTable pdtFilesDatatable, string pstrFileType, bool pblnIsSearch, bool pblnIsRefresh)
        {

            // Builds the display table. With file rows and folder rows, AddDataToFinalList merges
            // them. With file rows and an empty folder table, folder-type rows and matching files
            // are copied from the file table. With a file table without rows, the folder table is
            // used alone. A null file table, or file rows with a null folder table, leave it
            // empty. Errors are logged and the rows built so far returned.
            DataTable dtFinalDataList = new DataTable();
            try
            {
                // Renames the folder name column to filename and adds display columns before any
                // row is copied.
                UpdateDtColumns(pdtFolderDatatable, pdtFilesDatatable);

                if (pdtFilesDatatable != null)
                {
                    if (pdtFilesDatatable.Rows.Count > 0)
                    {
                        if (pdtFolderDatatable != null)
                        {
                            if (pdtFolderDatatable.Rows.Count > 0)
                            {
                                dtFinalDataList = AddDataToFinalList(pdtFolderDatatable, pdtFilesDatatable, pstrFileType);
                            }
                            else
                            {
                                // Ensures every column read or written below exists, so lookups by
                                // name do not throw; the clone copies that schema without rows.
                                CheckColumns(pdtFilesDatatable);
                                dtFinalDataList = pdtFilesDatatable.Clone();

                                string strFileName = string.Empty, strFileExtension = string.Empty;
                                string privacy_type = string.Empty, count = string.Empty;
                                int followers_count = -1;
                                for (int i = 0; i < pdtFilesDatatable.Rows.Count; i++)
                                {
                                    privacy_type = string.Empty;
                                    // Folder rows in the file reply are kept only outside search
                                    // mode; search results list files only.
                                    if (pdtFilesDatatable.Rows[i]["is_folder"].ToString().Trim().ToUpper() == "TRUE" && pblnIsSearch == false)
                                    {
                                        DataRow row1 = pdtFilesDatatable.Rows[i];
                                        DataRow row2 = dtFinalDataList.NewRow();
                                        row2.ItemArray = row1.ItemArray;
                                        dtFinalDataList.Rows.Add(row2);

                                        // privacy_type and followers_count choose the icon: R with
                                        // more than one follower is private shared, R otherwise
                                        // my-work; P is simple-share inside PUBLIC_DRIVE and the
                                        // plain folder elsewhere; G is group; anything else the
                                        // plain folder.
                                        privacy_type = pdtFilesDatatable.Rows[i]["privacy_type"].ToString().Trim().ToUpper();

                                        count = pdtFilesDatatable.Rows[i]["followers_count"].ToString().Trim().ToUpper();

                                        if (string.IsNullOrEmpty(count))
                                            count = "0";

                                        // An empty count reads as 0. A value outside the Int16
                                        // range throws into the outer catch, which returns the
                                        // rows built so far.
                                        followers_count = Convert.ToInt16(count);

                                        // The inner catch drops decoding errors for these two
                                        // names so one bad value does not stop the row from being
                                        // kept.
                                        try
                                        {
                                            if (dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"] != null)
                                            {
                                                dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"] =
                                                    GetSpecialCharactersFromString(dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"].ToString().Trim());
                                            }
                                            if (dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"] != null)
                                            {
                                                dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"] =
                                                    GetSpecialCharactersFromString(dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"].ToString().Trim());
                                            }
                                        }
                                        catch (Exception eX)
                                        {
                                        }

                                        if (privacy_type == "R")
                                        {
                                            if (followers_count > 1)
                                            {
                                                dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_privateshared.png";
                                            }
                                            else
                                            {
                                                dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_myworkfolder.png";
                                            }
                                        }
                                        else
                                        {
                                            if (privacy_type == "P")
                                            {
                                                if (mstrRelativeFolderPath == "PUBLIC_DRIVE")
                                                {
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_simpleshare.png";
                                                }
                                                else
                                                {
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_small.PNG";
                                                }
                                            }

                                            else
                                            {
                                                if (privacy_type == "G")
                                                {
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_group.png";
                                                }
                                                else
                                                {
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["preview_url"] =
                                                        "/OfficeConnectUI;component/Resources/folder_small.png";
                                                }
                                            }
                                        }

                                        dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["Type"] = "Folder";

                                        // updated_at is a timestamp number turned into relative
                                        // text through Helper.GetDateTime and GetDateFormat; empty
                                        // values leave ModifiedDate blank.
                                        string strTimeStamp = dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["updated_at"].ToString();
                                        if (strTimeStamp != string.Empty)
                                        {
                                            dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(strTimeStamp)));
                                        }
                                    }
                                    else
                                    {
                                        strFileName = pdtFilesDatatable.Rows[i]["filename"].ToString().ToUpper();
                                        strFileExtension = string.Empty;
                                        // Extension is the text after the last dot, upper-cased; a
                                        // name with no dot yields the whole name, which matches no
                                        // list and is skipped.
                                        strFileExtension = strFileName.Substring(strFileName.LastIndexOf(".") + 1);

                                        // Only files whose extension belongs to the requested type
                                        // are copied, each with its type icon; a type string other
                                        // than the three known ones copies no files.
                                        if (pstrFileType.ToUpper().Trim() == "WORD")
                                        {
                                            if (strFileExtension.ToUpper().Trim() == "DOC" || strFileExtension.ToUpper().Trim() == "DOCX" || strFileExtension.ToUpper().Trim() == "DOCM" || strFileExtension.ToUpper().Trim() == "DOTX" || strFileExtension.ToUpper().Trim() == "DOTM" || strFileExtension.ToUpper().Trim() == "DOT" || strFileExtension.ToUpper().Trim() == "RTF" || strFileExtension.ToUpper().Trim() == "ODT")
                                            {
                                                // The icon is written into the source row before
                                                // copying so the copy carries it.
                                                pdtFilesDatatable.Rows[i]["preview_url"] = "/OfficeConnectUI;component/Resources/document.png";
                                                DataRow row1 = pdtFilesDatatable.Rows[i];
                                                DataRow row2 = dtFinalDataList.NewRow();
                                                row2.ItemArray = row1.ItemArray;
                                                dtFinalDataList.Rows.Add(row2);

                                                string strSize = dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["Size"].ToString();

                                                string strTimeStamp = dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["updated_at"].ToString();
                                                if (strSize != string.Empty)
                                                {
                                                    // Byte count shown through GetFileSize; 2048 becomes
                                                    // 2 KB.
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["FileSize"] = GetFileSize(Convert.ToInt64(strSize));
                                                }

                                                if (strTimeStamp != string.Empty)
                                                {
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(strTimeStamp)));
                                                }

                                                try
                                                {
                                                    if (dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"] != null)
                                                    {
                                                        dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"] =
                                                            GetSpecialCharactersFromString(dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"].ToString().Trim());
                                                    }
                                                    if (dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"] != null)
                                                    {
                                                        dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"] =
                                                            GetSpecialCharactersFromString(dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"].ToString().Trim());
                                                    }
                                                }
                                                catch (Exception eX)
                                                {
                                                }

                                                // Type marks the row as a file for the list; folder
                                                // rows get Folder and the back row FolderUp.
                                                dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["Type"] = "File";
                                            }
                                        }
                                        else if (pstrFileType.ToUpper().Trim() == "EXCEL")
                                        {
                                            if (strFileExtension.ToUpper().Trim() == "XLS" || strFileExtension.ToUpper().Trim() == "XLSX" || strFileExtension.ToUpper().Trim() == "XL" || strFileExtension.ToUpper().Trim() == "XLSM" || strFileExtension.ToUpper().Trim() == "XLSB" || strFileExtension.ToUpper().Trim() == "XLAM" || strFileExtension.ToUpper().Trim() == "XLTX" || strFileExtension.ToUpper().Trim() == "XLTM" || strFileExtension.ToUpper().Trim() == "XLA" || strFileExtension.ToUpper().Trim() == "XLT" || strFileExtension.ToUpper().Trim() == "ODS")
                                            {
                                                pdtFilesDatatable.Rows[i]["preview_url"] = "/OfficeConnectUI;component/Resources/exlSheet.png";

                                                DataRow row1 = pdtFilesDatatable.Rows[i];
                                                DataRow row2 = dtFinalDataList.NewRow();
                                                row2.ItemArray = row1.ItemArray;
                                                dtFinalDataList.Rows.Add(row2);

                                                string strSize = dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["Size"].ToString();
                                                string strTimeStamp = dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["updated_at"].ToString();

                                                if (strSize != string.Empty)
                                                {
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["FileSize"] = GetFileSize(Convert.ToInt64(strSize));
                                                }

                                                if (strTimeStamp != string.Empty)
                                                {
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(strTimeStamp)));
                                                }

                                                try
                                                {
                                                    if (dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"] != null)
                                                    {
                                                        dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"] =
                                                            GetSpecialCharactersFromString(dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"].ToString().Trim());
                                                    }
                                                    if (dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"] != null)
                                                    {
                                                        dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"] =
                                                            GetSpecialCharactersFromString(dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"].ToString().Trim());
                                                    }
                                                }
                                                catch (Exception eX)
                                                {
                                                }

                                                dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["Type"] = "File";
                                            }
                                        }
                                        else if (pstrFileType.ToUpper().Trim() == "POWERPOINT")
                                        {
                                            if (strFileExtension.ToUpper().Trim() == "PPT" || strFileExtension.ToUpper().Trim() == "PPTX" || strFileExtension.ToUpper().Trim() == "PPTM" || strFileExtension.ToUpper().Trim() == "PPSX" || strFileExtension.ToUpper().Trim() == "PPS" || strFileExtension.ToUpper().Trim() == "PPSM" || strFileExtension.ToUpper().Trim() == "POTX" || strFileExtension.ToUpper().Trim() == "POT" || strFileExtension.ToUpper().Trim() == "POTM" || strFileExtension.ToUpper().Trim() == "ODP" || strFileExtension.ToUpper().Trim() == "PPAM" || strFileExtension.ToUpper().Trim() == "PPA")
                                            {
                                                pdtFilesDatatable.Rows[i]["preview_url"] = "/OfficeConnectUI;component/Resources/ppt.png";
                                                DataRow row1 = pdtFilesDatatable.Rows[i];
                                                DataRow row2 = dtFinalDataList.NewRow();
                                                row2.ItemArray = row1.ItemArray;
                                                dtFinalDataList.Rows.Add(row2);

                                                string strSize = dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["Size"].ToString();
                                                string strTimeStamp = dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["updated_at"].ToString();

                                                if (strSize != string.Empty)
                                                {
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["FileSize"] = GetFileSize(Convert.ToInt64(strSize));
                                                }

                                                if (strTimeStamp != string.Empty)
                                                {
                                                    dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(strTimeStamp)));
                                                }

                                                try
                                                {
                                                    if (dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"] != null)
                                                    {
                                                        dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"] =
                                                            GetSpecialCharactersFromString(dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["filename"].ToString().Trim());
                                                    }
                                                    if (dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"] != null)
                                                    {
                                                        dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"] =
                                                            GetSpecialCharactersFromString(dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["uploader_name"].ToString().Trim());
                                                    }
                                                }
                                                catch (Exception eX)
                                                {
                                                }

                                                dtFinalDataList.Rows[dtFinalDataList.Rows.Count - 1]["Type"] = "File";
                                            }
                                        }
                                    }
                                }

                                // Back row only outside search and below the root; InsertAt 0 puts
                                // it ahead of every folder and file.
                                if (pblnIsSearch == false)
                                {
                                    if (mstrRelativeFolderPath != string.Empty)
                                    {
                                        DataRow objDataRow = dtFinalDataList.NewRow();
                                        objDataRow["filename"] = "..";//Back Folder .

                                        if (pblnIsRefresh == true)
                                        {
                                            // On refresh the stack is searched from index 1 for
                                            // the current folder, and the entry before it becomes
                                            // the back id; with stack "", 12, 34 and current 34
                                            // the back id is 12. With no match the id stays empty.
                                            for (int intCount = 1; intCount < marrLastFolderID.Count; intCount++)
                                            {
                                                if (marrLastFolderID[intCount].ToString().Trim() == mstrRelativeFolderPath)
                                                {
                                                    objDataRow["id"] = marrLastFolderID[intCount - 1].ToString();
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Outside refresh the parent worked out by AddFolderID
                                            // is used.
                                            objDataRow["id"] = mstrLastFolderIDFromArray;
                                        }
                                        mstrLastFolderID = mstrRelativeFolderPath;
                                        // url keeps the folder the back row was built for.
                                        objDataRow["url"] = mstrRelativeFolderPath;

                                        objDataRow["preview_url"] = "/OfficeConnectUI;component/Resources/Breadcrumb_back.png";
                                        objDataRow["Type"] = "FolderUp";
                                        objDataRow["is_virtual_folder"] = "false";
                                        objDataRow["relativePath"] = "Back";
                                        dtFinalDataList.Rows.InsertAt(objDataRow, 0);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Folder-only branch, taken when the file table exists but holds no rows.
                        CheckColumns(pdtFolderDatatable);
                        if (mstrRelativeFolderPath != string.Empty)
                        {
                            for (int i = 0; i < pdtFolderDatatable.Rows.Count; i++)
                            {

                                // updated_at is read as Unix seconds and shown as a short date; a
                                // missing or non-numeric value throws into the outer catch.
                                int iTimeStamp = int.Parse(pdtFolderDatatable.Rows[i]["updated_at"].ToString());

                                DateTime dtTime = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(iTimeStamp);

                                pdtFolderDatatable.Rows[i]["ModifiedDate"] = dtTime.ToShortDateString();
                                pdtFolderDatatable.Rows[i]["Type"] = "Folder";
                                pdtFolderDatatable.Rows[i]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_small.png";
                            }
                        }
                        // Copy keeps the folder table's schema and rows, including the values just
                        // written.
                        dtFinalDataList = pdtFolderDatatable.Copy();
                        if (mstrRelativeFolderPath != string.Empty)
                        {
                            DataRow objDataRow = dtFinalDataList.NewRow();
                            objDataRow["filename"] = "..";//Back Folder .
                            // Numeric folder ids get the stored parent as back target; non-numeric
                            // paths get an empty id. Either way the current path is remembered.
                            if (IsValueInDouble(mstrRelativeFolderPath) == true)
                            {
                                objDataRow["id"] = mstrLastFolderIDFromArray;
                                mstrLastFolderID = mstrRelativeFolderPath;
                            }
                            else
                            {
                                objDataRow["id"] = string.Empty;
                                mstrLastFolderID = mstrRelativeFolderPath;
                            }
                            objDataRow["preview_url"] = "/OfficeConnectUI;component/Resources/Breadcrumb_back.png";
                            objDataRow["Type"] = "FolderUp";
                            objDataRow["is_virtual_folder"] = "false";
                            objDataRow["relativePath"] = "Back";
                            dtFinalDataList.Rows.InsertAt(objDataRow, 0);
                        }
                        else
                        {
                            // Root icons: the upper-cased id is the key, unless folder_rel is R or
                            // CLOUD, which then replaces it. Ids starting with - get the
                            // shared-with-me icon. The switch maps named ids, and the default uses
                            // the cloud icon for privacy P at the root and the generic folder icon
                            // otherwise.
                            string privacy_type = string.Empty;
                            string folderimage = string.Empty;

                            for (int intFolder = 0; intFolder < dtFinalDataList.Rows.Count; ++intFolder)
                            {
                                dtFinalDataList.Rows[intFolder]["Type"] = "Folder";

                                folderimage = dtFinalDataList.Rows[intFolder]["id"].ToString().Trim().ToUpper();

                                if (dtFinalDataList.Columns.Contains("folder_rel"))
                                {
                                    privacy_type = dtFinalDataList.Rows[intFolder]["folder_rel"].ToString().Trim().ToUpper();
                                }
                                else
                                {
                                    privacy_type = string.Empty;
                                }


                                if (privacy_type != string.Empty)
                                {
                                    if (privacy_type == "R" || privacy_type.ToUpper() == "CLOUD")
                                        folderimage = privacy_type;
                                }

                                if (folderimage.StartsWith("-"))
                                    dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_shared_with_me.png";
                                else
                                {
                                    switch (folderimage)
                                    {
                                        case "CLOUD":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_cloud.png";
                                            break;
                                        case "RECENT":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_recent.png";
                                            break;
                                        case "SHARED":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_shared.png";
                                            break;
                                        case "SHARED_WITH_ME":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_shared_with_me.png";
                                            break;
                                        case "TINYTAKE":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_simpleshare.png";
                                            break;
                                        case "GROUP":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_group.png";
                                            break;
                                        case "PROJECT":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_project.png";
                                            break;
                                        case "UPLOADED":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_uploaded.png";
                                            break;
                                        case "VIEWED":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_viewed.png";
                                            break;
                                        case "OWNED":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_owned.png";
                                            break;
                                        case "OPPORTUNITY":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_opportunity.png";
                                            break;
                                        case "INTRANET":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/fldr_intranet.png";
                                            break;
                                        case "DEPARTMENT":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/fldr_dept.png";
                                            break;
                                        case "R":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_myworkfolder.png";
                                            break;
                                        case "PUBLIC_DRIVE":
                                            dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_simpleshare.png";
                                            break;
                                        default:
                                            if (mstrRelativeFolderPath == string.Empty && privacy_type.ToUpper() == "P")
                                                dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_cloud.png";
                                            else
                                                dtFinalDataList.Rows[intFolder]["preview_url"] = "/OfficeConnectUI;component/Resources/folder.PNG";
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetFinalDataTable()  " + ex.Message, LoggingLevel.ERROR, null, true);
            }
            // Whenever rows exist and a size column is found, it is rebuilt as decimal so it holds
            // numbers rather than text.
            if (dtFinalDataList != null && dtFinalDataList.Rows.Count > 0)
            {
                if (dtFinalDataList.Columns.Contains("size"))
                {
                    UpdateColumnDataType(dtFinalDataList);
                }
            }
            return dtFinalDataList;
        }

        /// <summary>
        /// Turns a few HTML character references back into characters: &amp;#92; backslash,
        /// &amp;#39; apostrophe, &amp;#34; quote, &amp;#47; slash, &amp;gt; and &amp;lt;. Other
        /// references such as &amp;amp; stay as they are. Q&amp;#39;s &amp;lt;A&amp;gt; becomes Q's
        /// &lt;A&gt;. The result is trimmed, and a null input throws.
        /// </summary>
        public string GetSpecialCharactersFromString(string pstrFolderName)
        {
            string strRetValue = string.Empty;
            strRetValue = pstrFolderName.Trim();
            if (pstrFolderName.Trim().Contains("&#92;"))
            {
                strRetValue = strRetValue.Replace("&#92;", "\\");
            }
            if (pstrFolderName.Trim().Contains("&#39;"))
            {
                strRetValue = strRetValue.Replace("&#39;", "\'");
            }
            if (pstrFolderName.Trim().Contains("&#34;"))
            {
                strRetValue = strRetValue.Replace("&#34;", "\"");
            }
            if (pstrFolderName.Trim().Contains("&#47;"))
            {
                strRetValue = strRetValue.Replace("&#47;", "/");
            }
            if (pstrFolderName.Trim().Contains("&gt;"))
            {
                strRetValue = strRetValue.Replace("&gt;", ">");
            }
            if (pstrFolderName.Trim().Contains("&lt;"))
            {
                strRetValue = strRetValue.Replace("&lt;", "<");
            }
            return strRetValue;
        }

        /// <summary>
        /// Relative text for times earlier today, a fixed MMM dd, yyyy date for any other day.
        /// Today: one hour or more gives N hours ago (2 h 40 min gives 2 hours ago), otherwise 1
        /// min ago, N mins ago, or a moment ago under one minute. A time from late yesterday
        /// already uses the date form.
        /// </summary>
        private string GetDateFormat(DateTime pdtFileDate)
        {
            string strDateFormat = string.Empty;
            if (pdtFileDate.Date == System.DateTime.Now.Date)
            {
                TimeSpan ts = System.DateTime.Now.Subtract(pdtFileDate);
                // Only whole hours count; 1 h 59 min still gives 1 hours ago.
                if (ts.Hours > 0)
                {
                    strDateFormat = ts.Hours + " hours ago";
                }
                else if (ts.Minutes == 1)
                {
                    strDateFormat = ts.Minutes + " min ago";
                }
                else if (ts.Minutes > 1)
                {
                    strDateFormat = ts.Minutes + " mins ago";
                }
                else
                {
                    strDateFormat = "a moment ago";
                }
            }
            else
            {
                strDateFormat = pdtFileDate.ToString("MMM dd, yyyy");
            }
            return strDateFormat;
        }

        /// <summary>
        /// Merges folder and file tables into a clone of the file table's schema: a back row first,
        /// then every folder row, then files filtered by extension for the requested type. The
        /// folder table must carry conversation_id, user_id, is_virtual_folder, id, ms_response_Id
        /// and updated_at, or the copy throws to GetFinalDataTable's catch.
        /// </summary>
        private DataTable AddDataToFinalList(DataTable pdtFolderList, DataTable pdtFileList, string pstrFileType)
        {
            DataTable dtFinalList = new DataTable();

            CheckColumns(pdtFileList);

            dtFinalList = pdtFileList.Clone();

            // The back row is added here regardless of search mode or folder depth.
            dtFinalList.Rows.Add();
            dtFinalList.Rows[dtFinalList.Rows.Count - 1]["filename"] = "..";

            // Numeric current folder: back id is the stored parent; otherwise empty. Either way
            // the current path goes into mstrLastFolderID.
            if (IsValueInDouble(mstrRelativeFolderPath) == true)
            {
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["id"] = mstrLastFolderIDFromArray;
                mstrLastFolderID = mstrRelativeFolderPath;
            }
            else
            {
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["id"] = string.Empty;
                mstrLastFolderID = mstrRelativeFolderPath;
            }
            dtFinalList.Rows[dtFinalList.Rows.Count - 1]["preview_url"] = "/OfficeConnectUI;component/Resources/Breadcrumb_back.png";
            dtFinalList.Rows[dtFinalList.Rows.Count - 1]["Type"] = "FolderUp";
            dtFinalList.Rows[dtFinalList.Rows.Count - 1]["is_virtual_folder"] = "false";
            dtFinalList.Rows[dtFinalList.Rows.Count - 1]["relativePath"] = "Back";
            for (int i = 0; i < pdtFolderList.Rows.Count; i++)
            {
                dtFinalList.Rows.Add();
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["filename"] = pdtFolderList.Rows[i]["filename"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["conversation_id"] = pdtFolderList.Rows[i]["conversation_id"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["user_id"] = pdtFolderList.Rows[i]["user_id"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["is_virtual_folder"] = pdtFolderList.Rows[i]["is_virtual_folder"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["mlink"] = pdtFolderList.Rows[i]["mlink"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["id"] = pdtFolderList.Rows[i]["id"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["ms_response_Id"] = pdtFolderList.Rows[i]["ms_response_Id"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["updated_at"] = pdtFolderList.Rows[i]["updated_at"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["uploader_name"] = pdtFolderList.Rows[i]["uploader_name"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["FileSize"] = pdtFolderList.Rows[i]["FileSize"];
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["preview_url"] = "/OfficeConnectUI;component/Resources/folder_small.png";
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["Type"] = "Folder";
                // updated_at must parse as an int of Unix seconds; the date is shown in short
                // form, not as relative text.
                int iTimeStamp = int.Parse(pdtFolderList.Rows[i]["updated_at"].ToString());
                DateTime dtTime = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(iTimeStamp);
                dtFinalList.Rows[dtFinalList.Rows.Count - 1]["ModifiedDate"] = dtTime.ToShortDateString();
            }
            // File rows are filtered against the same per-type extension lists as the folder-empty
            // branch, with a longer list for EXCEL.
            for (int i = 0; i < pdtFileList.Rows.Count; i++)
            {
                string strFileName = pdtFileList.Rows[i]["filename"].ToString().ToUpper();
                string strFileExtension = string.Empty;
                strFileExtension = strFileName.Substring(strFileName.LastIndexOf(".") + 1);
                if (pstrFileType.ToUpper().Trim() == "WORD")
                {
                    if (strFileExtension.ToUpper().Trim() == "DOC" || strFileExtension.ToUpper().Trim() == "DOCX" || strFileExtension.ToUpper().Trim() == "DOCM" || strFileExtension.ToUpper().Trim() == "DOTX" || strFileExtension.ToUpper().Trim() == "DOTM" || strFileExtension.ToUpper().Trim() == "DOT" || strFileExtension.ToUpper().Trim() == "RTF" || strFileExtension.ToUpper().Trim() == "ODT")
                    {
                        AddFileToDataTable(dtFinalList, pdtFileList, i, "/OfficeConnectUI;component/Resources/document.png");
                    }
                }
                else if (pstrFileType.ToUpper().Trim() == "EXCEL")
                {
                    if (strFileExtension.ToUpper().Trim() == "XLS" || strFileExtension.ToUpper().Trim() == "XLSX" || strFileExtension.ToUpper().Trim() == "XL" || strFileExtension.ToUpper().Trim() == "XLSM" || strFileExtension.ToUpper().Trim() == "XLSB" || strFileExtension.ToUpper().Trim() == "XLAM" || strFileExtension.ToUpper().Trim() == "XLTX" || strFileExtension.ToUpper().Trim() == "XLTM" || strFileExtension.ToUpper().Trim() == "XLA" || strFileExtension.ToUpper().Trim() == "XLT" || strFileExtension.ToUpper().Trim() == "XLM" || strFileExtension.ToUpper().Trim() == "XLW" || strFileExtension.ToUpper().Trim() == "XLL" || strFileExtension.ToUpper().Trim() == "XLB" || strFileExtension.ToUpper().Trim() == "XLK" || strFileExtension.ToUpper().Trim() == "ODS")
                    {
                        AddFileToDataTable(dtFinalList, pdtFileList, i, "/OfficeConnectUI;component/Resources/exlSheet.png");

                    }
                }
                else if (pstrFileType.ToUpper().Trim() == "POWERPOINT")
                {
                    if (strFileExtension.ToUpper().Trim() == "PPT" || strFileExtension.ToUpper().Trim() == "PPTX" || strFileExtension.ToUpper().Trim() == "PPTM" || strFileExtension.ToUpper().Trim() == "PPSX" || strFileExtension.ToUpper().Trim() == "PPS" || strFileExtension.ToUpper().Trim() == "PPSM" || strFileExtension.ToUpper().Trim() == "POTX" || strFileExtension.ToUpper().Trim() == "POT" || strFileExtension.ToUpper().Trim() == "POTM" || strFileExtension.ToUpper().Trim() == "ODP" || strFileExtension.ToUpper().Trim() == "PPAM" || strFileExtension.ToUpper().Trim() == "PPA")
                    {
                        AddFileToDataTable(dtFinalList, pdtFileList, i, "/OfficeConnectUI;component/Resources/ppt.png");

                    }

                }
            }
            return dtFinalList;
        }

        private bool IsValueInDouble(string pstrValue)
        {
            try
            {
                double dblValue = Convert.ToDouble(pstrValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds each expected column as a string column only when missing, so columns already typed
        /// by ReadXml are kept. A second call changes nothing.
        /// </summary>
        private void CheckColumns(DataTable pdtFinalList)
        {
            if (pdtFinalList.Columns.Contains("filename") == false)
            {
                AddNewColumn(pdtFinalList, "filename");
            }
            if (pdtFinalList.Columns.Contains("conversation_id") == false)
            {
                AddNewColumn(pdtFinalList, "conversation_id");
            }
            if (pdtFinalList.Columns.Contains("user_id") == false)
            {
                AddNewColumn(pdtFinalList, "user_id");
            }
            if (pdtFinalList.Columns.Contains("mlink") == false)
            {
                AddNewColumn(pdtFinalList, "mlink");
            }
            if (pdtFinalList.Columns.Contains("id") == false)
            {
                AddNewColumn(pdtFinalList, "id");
            }
            if (pdtFinalList.Columns.Contains("ms_response_Id") == false)
            {
                AddNewColumn(pdtFinalList, "ms_response_Id");
            }
            if (pdtFinalList.Columns.Contains("updated_at") == false)
            {
                AddNewColumn(pdtFinalList, "updated_at");
            }
            if (pdtFinalList.Columns.Contains("ModifiedDate") == false)
            {
                AddNewColumn(pdtFinalList, "ModifiedDate");
            }
            if (pdtFinalList.Columns.Contains("uploader_name") == false)
            {
                AddNewColumn(pdtFinalList, "uploader_name");
            }
            if (pdtFinalList.Columns.Contains("FileSize") == false)
            {
                AddNewColumn(pdtFinalList, "FileSize");
            }
            if (pdtFinalList.Columns.Contains("Size") == false)
            {
                AddNewColumn(pdtFinalList, "Size");
            }
            if (pdtFinalList.Columns.Contains("tasks_count") == false)
            {
                AddNewColumn(pdtFinalList, "tasks_count");
            }
            if (pdtFinalList.Columns.Contains("preview_url") == false)
            {
                AddNewColumn(pdtFinalList, "preview_url");
            }
            if (pdtFinalList.Columns.Contains("short_url") == false)
            {
                AddNewColumn(pdtFinalList, "short_url");
            }
            if (pdtFinalList.Columns.Contains("checkout_user_id") == false)
            {
                AddNewColumn(pdtFinalList, "checkout_user_id");
            }
            if (pdtFinalList.Columns.Contains("privacy_type") == false)
            {
                AddNewColumn(pdtFinalList, "privacy_type");
            }
            if (pdtFinalList.Columns.Contains("followers_count") == false)
            {
                AddNewColumn(pdtFinalList, "followers_count");
            }
            if (pdtFinalList.Columns.Contains("description") == false)
            {
                AddNewColumn(pdtFinalList, "description");
            }
            if (pdtFinalList.Columns.Contains("checked_out_at") == false)
            {
                AddNewColumn(pdtFinalList, "checked_out_at");
            }
            if (pdtFinalList.Columns.Contains("version_no") == false)
            {
                AddNewColumn(pdtFinalList, "version_no");
            }
            if (pdtFinalList.Columns.Contains("is_checkedout") == false)
            {
                AddNewColumn(pdtFinalList, "is_checkedout");
            }
            if (pdtFinalList.Columns.Contains("Type") == false)
            {
                AddNewColumn(pdtFinalList, "Type");
            }
            if (pdtFinalList.Columns.Contains("doc_type") == false)
            {
                AddNewColumn(pdtFinalList, "doc_type");
            }
            if (pdtFinalList.Columns.Contains("is_virtual_folder") == false)
            {
                AddNewColumn(pdtFinalList, "is_virtual_folder");
            }
            if (pdtFinalList.Columns.Contains("is_folder") == false)
            {
                AddNewColumn(pdtFinalList, "is_folder");
            }

            if (pdtFinalList.Columns.Contains("relativePath") == false)
            {
                AddNewColumn(pdtFinalList, "relativePath");
            }
            if (pdtFinalList.Columns.Contains("public_link") == false)
            {
                AddNewColumn(pdtFinalList, "public_link");
            }
        }

        /// <summary>
        /// Adds new column to final datatable
        /// </summary>
        public void AddNewColumn(DataTable pdtFinalList, string pstrColumnName)
        {
            // Columns created here are typed string, matching the text values copied from the
            // parsed JSON.
            DataColumn lobjDataColumn = new DataColumn(pstrColumnName);
            lobjDataColumn.DataType = System.Type.GetType("System.String");
            pdtFinalList.Columns.Add(lobjDataColumn);
        }

        /// <summary>
        /// Stores the id of last folder
        /// </summary>
        private void AddFolderID(string pstrFolderID)
        {
            // Maintains the breadcrumb stack. A new id is pushed; an id already present, compared
            // case-insensitively, cuts off everything after it. Then mstrLastFolderIDFromArray
            // takes the entry before the last, or the only entry. Trace: stack "", 12, 34 with id
            // 12 gives "", 12 and parent ""; then id 56 gives "", 12, 56 and parent 12.
            try
            {
                if (marrLastFolderID.Count > 0)
                {
                    bool blnIsExists = false;
                    int nIndex = 0;
                    for (int i = 0; i < marrLastFolderID.Count; i++)
                    {
                        if (marrLastFolderID[i].ToString().ToUpper() == pstrFolderID.ToUpper())
                        {
                            nIndex = i;
                            blnIsExists = true;
                            break;
                        }
                    }
                    if (blnIsExists == false)
                    {
                        marrLastFolderID.Add(pstrFolderID);
                    }
                    else
                    {
                        // Keeps entries 0 through nIndex; when the id is already the last entry
                        // nothing is removed.
                        marrLastFolderID.RemoveRange(nIndex + 1, marrLastFolderID.Count - (nIndex + 1));
                    }

                    if (marrLastFolderID.Count > 0)
                    {
                        // With a single entry, that entry is its own parent value, so the back row
                        // points at it.
                        if (marrLastFolderID.Count == 1)
                        {
                            mstrLastFolderIDFromArray = marrLastFolderID[0].ToString();
                        }
                        else
                        {
                            if (blnIsExists == true)
                            {
                                mstrLastFolderIDFromArray = marrLastFolderID[marrLastFolderID.Count - 2].ToString();
                            }
                            else
                            {
                                mstrLastFolderIDFromArray = marrLastFolderID[marrLastFolderID.Count - 2].ToString();
                            }
                        }
                    }
                    else
                    {
                        marrLastFolderID.Add(pstrFolderID);
                        mstrLastFolderIDFromArray = marrLastFolderID[0].ToString();
                    }

                }
                else
                {
                    // First call: the stack holds only this id, which also becomes the parent
                    // value.
                    marrLastFolderID.Add(pstrFolderID);
                    mstrLastFolderIDFromArray = marrLastFolderID[0].ToString();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs -  AddFolderID()  " + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Adds file to final DataTable
        /// </summary>
        private void AddFileToDataTable(DataTable pdtFinalDataList, DataTable pdtFileList, int pintIndex, string pstrImageURL)
        {
            // Appends one file row by copying named fields, adding ModifiedDate as a short date
            // from Unix seconds, FileSize text, the given icon, and Type File. The source needs
            // numeric updated_at and Size values; the column names are ensured by CheckColumns on
            // the file table.
            pdtFinalDataList.Rows.Add();
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["filename"] = pdtFileList.Rows[pintIndex]["filename"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["conversation_id"] = pdtFileList.Rows[pintIndex]["conversation_id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["user_id"] = pdtFileList.Rows[pintIndex]["user_id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["mlink"] = pdtFileList.Rows[pintIndex]["mlink"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["id"] = pdtFileList.Rows[pintIndex]["id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["ms_response_Id"] = pdtFileList.Rows[pintIndex]["ms_response_Id"];
            DateTime dtTime;
            int iTimeStamp = int.Parse(pdtFileList.Rows[pintIndex]["updated_at"].ToString());
            dtTime = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(iTimeStamp);
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["ModifiedDate"] = dtTime.ToShortDateString();
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["updated_at"] = pdtFileList.Rows[pintIndex]["updated_at"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["uploader_name"] = pdtFileList.Rows[pintIndex]["uploader_name"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["FileSize"] = GetFileSize(Convert.ToInt64(pdtFileList.Rows[pintIndex]["Size"]));
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["Size"] = pdtFileList.Rows[pintIndex]["Size"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["tasks_count"] = pdtFileList.Rows[pintIndex]["tasks_count"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["preview_url"] = pstrImageURL;
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["short_url"] = pdtFileList.Rows[pintIndex]["short_url"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["checkout_user_id"] = pdtFileList.Rows[pintIndex]["checkout_user_id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["privacy_type"] = pdtFileList.Rows[pintIndex]["privacy_type"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["followers_count"] = pdtFileList.Rows[pintIndex]["followers_count"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["description"] = pdtFileList.Rows[pintIndex]["description"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["checked_out_at"] = pdtFileList.Rows[pintIndex]["checked_out_at"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["version_no"] = pdtFileList.Rows[pintIndex]["version_no"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["is_checkedout"] = pdtFileList.Rows[pintIndex]["is_checkedout"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["Type"] = "File";

        }

        /// <summary>
        /// Updates the columns of data table coming from the JSON
        /// </summary>        
        public void UpdateDtColumns(DataTable pdtFolder, DataTable pdtFiles)
        {
            // Folder replies name their label column name; renaming it to filename lets folders
            // and files share one column. Tables with no rows are left untouched.
            if (pdtFolder != null && pdtFolder.Rows.Count > 0)
            {
                if (pdtFolder.Columns.Contains("name"))
                {
                    pdtFolder.Columns["name"].ColumnName = "filename";
                }

                AddColumnsToDT(true, pdtFolder);

            }
            if (pdtFiles != null && pdtFiles.Rows.Count > 0)
            {
                AddColumnsToDT(false, pdtFiles);
            }

        }

        /// <summary>
        /// Adds the extra columns to DataTable
        /// </summary>
        private void AddColumnsToDT(bool pblnIsFolder, DataTable pdtDatatable)
        {
            // Adds columns common to both kinds (FileSize, ModifiedDate, Type, url, public_link),
            // then folder-only ones (uploader_name, preview_url, mlink) or the file-only
            // is_virtual_folder. Existing columns are not replaced.
            DataColumn lobjDataColumn;
            if (!pdtDatatable.Columns.Contains("FileSize"))
            {
                lobjDataColumn = new DataColumn("FileSize");
                lobjDataColumn.DataType = System.Type.GetType("System.String");
                pdtDatatable.Columns.Add(lobjDataColumn);
            }
            if (!pdtDatatable.Columns.Contains("ModifiedDate"))
            {
                lobjDataColumn = new DataColumn("ModifiedDate");
                lobjDataColumn.DataType = System.Type.GetType("System.String");
                pdtDatatable.Columns.Add(lobjDataColumn);
            }
            if (!pdtDatatable.Columns.Contains("Type"))
            {
                lobjDataColumn = new DataColumn("Type");
                lobjDataColumn.DataType = System.Type.GetType("System.String");
                pdtDatatable.Columns.Add(lobjDataColumn);
            }
            if (!pdtDatatable.Columns.Contains("url"))
            {
                lobjDataColumn = new DataColumn("url");
                lobjDataColumn.DataType = System.Type.GetType("System.String");
                pdtDatatable.Columns.Add(lobjDataColumn);
            }
            if (!pdtDatatable.Columns.Contains("public_link"))
            {
                lobjDataColumn = new DataColumn("public_link");
                lobjDataColumn.DataType = System.Type.GetType("System.String");
                pdtDatatable.Columns.Add(lobjDataColumn);
            }
            if (pblnIsFolder == true)
            {
                if (!pdtDatatable.Columns.Contains("uploader_name"))
                {
                    lobjDataColumn = new DataColumn("uploader_name");
                    lobjDataColumn.DataType = System.Type.GetType("System.String");
                    pdtDatatable.Columns.Add(lobjDataColumn);
                }
                if (!pdtDatatable.Columns.Contains("preview_url"))
                {
                    lobjDataColumn = new DataColumn("preview_url");
                    lobjDataColumn.DataType = System.Type.GetType("System.String");
                    pdtDatatable.Columns.Add(lobjDataColumn);
                }
                if (!pdtDatatable.Columns.Contains("mlink"))
                {
                    lobjDataColumn = new DataColumn("mlink");
                    lobjDataColumn.DataType = System.Type.GetType("System.String");
                    pdtDatatable.Columns.Add(lobjDataColumn);
                }
            }
            else
            {
                if (!pdtDatatable.Columns.Contains("is_virtual_folder"))
                {
                    lobjDataColumn = new DataColumn("is_virtual_folder");
                    lobjDataColumn.DataType = System.Type.GetType("System.String");
                    pdtDatatable.Columns.Add(lobjDataColumn);
                }
            }
        }

        /// <summary>
        /// Adds the columns to data table if data is no present
        /// </summary>
        public DataTable AddColumnsToDtifNull(bool pblnIsSearch, bool pblnIsRefresh)
        {
            // Empty-result table with thirteen string columns. Outside search mode one back row is
            // added; its id follows the same rules as GetFinalDataTable, and for a non-numeric
            // current path it is empty.
            DataTable lobjDataTable = new DataTable();

            lobjDataTable.Columns.Add(SetNewColumn("filename"));
            lobjDataTable.Columns.Add(SetNewColumn("conversation_id"));
            lobjDataTable.Columns.Add(SetNewColumn("user_id"));
            lobjDataTable.Columns.Add(SetNewColumn("is_virtual_folder"));
            lobjDataTable.Columns.Add(SetNewColumn("mlink"));
            lobjDataTable.Columns.Add(SetNewColumn("id"));
            lobjDataTable.Columns.Add(SetNewColumn("ms_response_Id"));
            lobjDataTable.Columns.Add(SetNewColumn("updated_at"));
            lobjDataTable.Columns.Add(SetNewColumn("uploader_name"));
            lobjDataTable.Columns.Add(SetNewColumn("preview_url"));
            lobjDataTable.Columns.Add(SetNewColumn("Type"));
            lobjDataTable.Columns.Add(SetNewColumn("ModifiedDate"));
            lobjDataTable.Columns.Add(SetNewColumn("relativePath"));

            if (pblnIsSearch == false)
            {
                lobjDataTable.Rows.Add();
                lobjDataTable.Rows[lobjDataTable.Rows.Count - 1]["filename"] = "..";

                if (IsValueInDouble(mstrRelativeFolderPath) == true)
                {
                    if (pblnIsRefresh == true)
                    {
                        // Refresh search as in GetFinalDataTable: the entry before the current
                        // folder in the stack becomes the back id.
                        for (int intCount = 1; intCount < marrLastFolderID.Count; intCount++)
                        {
                            if (marrLastFolderID[intCount].ToString().Trim() == mstrRelativeFolderPath)
                            {
                                lobjDataTable.Rows[lobjDataTable.Rows.Count - 1]["id"] = marrLastFolderID[intCount - 1].ToString();
                                break;
                            }
                        }
                    }
                    else
                    {
                        lobjDataTable.Rows[lobjDataTable.Rows.Count - 1]["id"] = mstrLastFolderIDFromArray;
                    }
                    mstrLastFolderID = mstrRelativeFolderPath;
                }
                else
                {
                    lobjDataTable.Rows[lobjDataTable.Rows.Count - 1]["id"] = string.Empty;
                    mstrLastFolderID = mstrRelativeFolderPath;
                }
                lobjDataTable.Rows[lobjDataTable.Rows.Count - 1]["preview_url"] = "/OfficeConnectUI;component/Resources/Breadcrumb_back.png";
                lobjDataTable.Rows[lobjDataTable.Rows.Count - 1]["Type"] = "FolderUp";
                lobjDataTable.Rows[lobjDataTable.Rows.Count - 1]["is_virtual_folder"] = "false";
                lobjDataTable.Rows[lobjDataTable.Rows.Count - 1]["relativePath"] = "Back";
            }
            return lobjDataTable;
        }

        /// <summary>
        /// Sets the new column 
        /// </summary>
        public DataColumn SetNewColumn(string pstrColumnName)
        {
            DataColumn lobjDataColumn = new DataColumn(pstrColumnName);
            lobjDataColumn.DataType = System.Type.GetType("System.String");

            return lobjDataColumn;
        }

        /// <summary>
        /// Serialises the document as indented XML into a string and wraps it in a StringReader,
        /// the form DataSet.ReadXml reads in this class. A null document gives a reader over empty
        /// text.
        /// </summary>
        public static StringReader GetXmlString(XmlDocument xmlDoc)
        {
            System.IO.StringWriter strWriter = new System.IO.StringWriter();
            System.Xml.XmlTextWriter tx = new System.Xml.XmlTextWriter(strWriter);
            tx.Formatting = System.Xml.Formatting.Indented;
            if (xmlDoc != null)
            {
                xmlDoc.WriteTo(tx);
            }

            System.IO.StringReader strReader = new System.IO.StringReader(strWriter.ToString());

            return strReader;
        }

        // Method to convert file size in bytes into proper Format.
        // Take file size in bytes as a parameter.	
        public string GetFileSize(Int64 pFileSize)
        {
            Int64 i64FileSize;
            i64FileSize = pFileSize;

            try
            {
                if (i64FileSize >= 1073741824)
                {
                    double dbFileSize = i64FileSize / (Math.Pow(1024, 3));
                    return Math.Round(dbFileSize, 2) + " GB";
                }
                else if (i64FileSize >= 1048576)
                {
                    double dbFileSize = i64FileSize / (Math.Pow(1024, 2));
                    return Math.Round(dbFileSize, 2) + " MB";
                }
                else if (i64FileSize >= 1024)
                {
                    double dbFileSize = i64FileSize / (Math.Pow(1024, 1));
                    return Math.Round(dbFileSize, 2) + " KB";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.GetFileSize_" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
            }

            return i64FileSize + " bytes";
        }

        /// <summary>
        /// To get the image in binary format from the file type
        /// </summary>
        public byte[] GetBinaryDataFromImage(string pstrDocumentType)
        {
            // Maps an upper-cased type name to an embedded bitmap and returns it as PNG bytes.
            // FOLDERUP uses the folder_up resource, the other listed names all use folder_small,
            // and unknown names give null.
            try
            {
                Bitmap bitmapImage = null;
                switch (pstrDocumentType.Trim().ToUpper())
                {
                    case "FOLDERUP":
                        bitmapImage = OfficeConnectUI.Properties.Resources.folder_up;
                        break;
                    case "FOLDER":
                        bitmapImage = OfficeConnectUI.Properties.Resources.folder_small;
                        break;
                    case "CLOUD":
                        bitmapImage = OfficeConnectUI.Properties.Resources.folder_small;
                        break;
                    case "SHARED":
                        bitmapImage = OfficeConnectUI.Properties.Resources.folder_small;
                        break;
                    case "GROUP":
                        bitmapImage = OfficeConnectUI.Properties.Resources.folder_small;
                        break;
                    case "PROJECT":
                        bitmapImage = OfficeConnectUI.Properties.Resources.folder_small;
                        break;
                    case "PUBLIC_DRIVE":
                        bitmapImage = OfficeConnectUI.Properties.Resources.folder_small;
                        break;
                    case "UPLOADED":
                        bitmapImage = OfficeConnectUI.Properties.Resources.folder_small;
                        break;
                    case "VIEWED":
                        bitmapImage = OfficeConnectUI.Properties.Resources.folder_small;
                        break;
                }
                MemoryStream lobjMemoryStream = new MemoryStream();
                if (bitmapImage != null)
                {
                    bitmapImage.Save(lobjMemoryStream, System.Drawing.Imaging.ImageFormat.Png);
                    return lobjMemoryStream.GetBuffer();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ListViewUI.GetBinarydataFromImage_" + ex.Message.ToString(), LoggingLevel.ERROR, null, true);
                return null;
            }
        }

        /// <summary>
        /// Updates the column datatype to decimal
        /// </summary>
        public void UpdateColumnDataType(DataTable pdtFinalList)
        {
            // A column's type cannot change once the table has rows, so the size values are parked
            // in a decimal column of a scratch table, the text column is dropped, a decimal size
            // column added, and the values copied back by row index. Blank sizes become -1 so
            // every row holds a number.
            DataColumn lobjDateColumn;

            DataTable lobjtemp = new DataTable();
            lobjtemp.Columns.Add(new DataColumn("size", typeof(decimal)));
            for (int i = 0; i < pdtFinalList.Rows.Count; ++i)
            {
                lobjtemp.Rows.Add();
                if (pdtFinalList.Rows[i]["size"].ToString().Trim() == "")
                {
                    lobjtemp.Rows[lobjtemp.Rows.Count - 1]["size"] = -1;
                }
                else
                {
                    lobjtemp.Rows[lobjtemp.Rows.Count - 1]["size"] = pdtFinalList.Rows[i]["size"];
                }
            }
            // Removing and re-adding moves size to the last column position.
            pdtFinalList.Columns.Remove("size");
            lobjDateColumn = new DataColumn("size");
            lobjDateColumn.DataType = System.Type.GetType("System.Decimal");
            pdtFinalList.Columns.Add(lobjDateColumn);

            for (int i = 0; i < lobjtemp.Rows.Count; ++i)
            {
                pdtFinalList.Rows[i]["size"] = lobjtemp.Rows[i]["size"];
            }
        }
        #endregion
        #region Private Methods
        #endregion
        #region Protected Methods
        #endregion
        #region Public Virtual Methods
        #endregion
        #region Private Event Declarations
        #endregion
        #region Protected Event Declarations
        #endregion
        #region Public Event Declarations
        #endregion
        #region Event Subscribers
        #endregion
        #region Event Raisers
        #endregion
        #region Nested Types
        #endregion
    }
}
