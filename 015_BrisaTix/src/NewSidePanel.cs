using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SeldaTra;
using Polenter.Serialization;

namespace BrisaTix
{
    /// <summary>
    /// Holds the listing state for one panel instance, while the cache dictionary and the folder
    /// trails are static and shared by every instance.
    /// </summary>
    public class NewSidePanel
    {
        /// <summary>
        /// Static start time, reset at the start of each fetch and again just before parsing, so
        /// the logged difference with mdtEnd covers only the GetFinalList step.
        /// </summary>
        public static DateTime mdtStart = new System.DateTime();
        private System.Data.DataSet _ds = new System.Data.DataSet();
        public ContextMenu moContextMenu;

        public static Dictionary<string, string> mSiteDocumetFeedDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Outer key is the site name. Inner key is folderPath#offset#sortType#sortOrder, and each
        /// value is the raw listing JSON followed by "#" and DateTime.Now as text. Every instance
        /// shares it, each GetFenroDorList call reloads it from disk, and savemSiteDictionary
        /// writes it back whole.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> mSiteDictionary = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Per site name, the ordered trail of folder IDs visited, from the root side to the
        /// current folder. AddFolderID keeps it, and the back row reads the parent from it.
        /// </summary>
        public static Dictionary<string, ArrayList> marrLastFolderIDPerSite = new Dictionary<string, ArrayList>();
        public static Dictionary<string, string> mstrLastFolderPathForBreadCrumbPerSite = new Dictionary<string, string>();

        public bool isFetchingListInProcess = false;
        public bool isSortOrderChanged = false;
        public string[] mstrNavigateURL;

        /// <summary>
        /// Filled by setDefaultDestinationPathToCurrent from field 0 of mstrPath; the name below
        /// comes from field 3.
        /// </summary>
        public string mstrDestinationFolderID = String.Empty;
        public string mstrDestinationFolderName = String.Empty;

        public System.Data.DataTable mdtDirectoryListing;
        public System.Data.DataTable mdtSortDirectoryListing;
        /// <summary>
        /// Static; every list builder sets it to the folder path just listed, so it holds the last
        /// folder shown by any instance.
        /// </summary>
        private static string mstrLastFolderID = string.Empty;
        public System.Data.DataTable before_DirectoryListing;
        public System.Data.DataTable mdtDirectoryListing_CacheRefresh;

        /// <summary>
        /// Quoted, trimmed, in the first message row of the empty search result built by
        /// AddColumnsToDtifNull.
        /// </summary>
        public string mstrSearchText = String.Empty;
        /// <summary>
        /// Current page number, starting at 1. GetFinalDataTable adds the back row only when it is
        /// 1, and removeDataFromCache starts deleting pages from it. It is not set from the offset
        /// string passed to GetFenroDorList.
        /// </summary>
        public int offsetValue = 1;

        public static string lstrBreadCrumbEvent = string.Empty;
        /// <summary>
        /// Folder path of the latest GetFenroDorList call, where empty means the root. The builders
        /// read it to decide on the back row and on folder icons, and IsValueInDouble on it tells
        /// numeric folder IDs from named roots.
        /// </summary>
        private string mstrRelativeFolderPath = string.Empty;
        /// <summary>
        /// Receives a merged copy of the files table as parsed, before UpdateDtColumns adds or
        /// renames columns on it.
        /// </summary>
        private System.Data.DataTable Refresh_previewURL;
        /// <summary>
        /// Points at the same ArrayList that marrLastFolderIDPerSite holds for the current site, so
        /// changes made through it change the shared trail. It stays null until AddFolderID runs on
        /// this instance.
        /// </summary>
        private ArrayList marrLastFolderID;
        
        /// <summary>
        /// False after a root listing and true after a folder listing.
        /// </summary>
        public bool mblnIsDirectory = false;
        public DateTime mdtEnd = new System.DateTime();
        /// <summary>
        /// Parent folder ID chosen by AddFolderID (the entry before the newest one in the trail).
        /// Non-refresh back rows use it as their id.
        /// </summary>
        private string mstrLastFolderIDFromArray =  string.Empty;

        /// <summary>
        /// Not written by the code here; it starts empty.
        /// </summary>
        public string mstrCurrentFolderID = string.Empty;

        /// <summary>
        /// Result of the latest GetFenroDorList. It is set to null at the start of each call, so
        /// every early return and an empty listing give null.
        /// </summary>
        private System.Data.DataTable mdtFinalList;

        public static bool blnRefreshList = false;
        public static bool isDownloadCompleted = false;
        public int lastSelectedIndex = -1;
        private int lintIndex;
        private IList mobjSelectedItems;
        private ArrayList mobjSelectedIndexes;
        public string mstrSelectedItem = string.Empty;
        /// <summary>
        /// Text of fields joined by '‡', which setDefaultDestinationPathToCurrent splits.
        /// </summary>
        public string mstrPath = string.Empty;
        public int fileSelectedCount;
        public int folderSelectedCount;
        public string mstrSearchBreadCrumbURL = string.Empty;
        private bool isInScrollBarFetchingList = false;

        /// <summary>
        /// Set to the requested folder path on each GetFenroDorList call.
        /// </summary>
        public string mstrFolderURL;
        private string mstrSearchMessage = string.Empty;
        private NewSidePanel uC_SidePanel;

        private int intRowIndex;
        /// <summary>
        /// Check-out flag for the file row being built. It is reset for every row and passed to the
        /// icon lookup.
        /// </summary>
        private bool mblnCheckOut;
        private string mstrSearchValue;
        private DataTable mdtSearch;
        public bool mbshowNOSEARCHRESULT = false;
        public bool fromCache = false;

        private System.Windows.Point mptStartPoint;
        private System.Windows.Input.Cursor DragDropCursor;

        List<object> removedItems = new List<object>();
        /// <summary>
        /// Supplies CurrentSite.Name for the trail and cache keys and CurrentSite.URL for each
        /// FenroDorJsonConnector; it is null when the parameterless constructor is used.
        /// </summary>
        public OutlookUploadAttachmentWindow parentClass;

        private BackgroundWorker mobjBackgroundWorker;
        private string strNavigationService = string.Empty;
        string strMangoDocsCloud = "MangoDocs Cloud";
        private DragEventArgs dragArgument;

        private delegate void DoWorkDelegate();

        private delegate void DoWorkDelegateTwoArg(string[] lstrArrSelectedFile, string[] lstrArrSelectedFileName, ref BackgroundWorker pobjBackgroundWorker);

        private delegate void DoWorkDragNDropUpdateDelegate(string pbutton, DependencyObject pdragSource, VirtualFileDataObject pvirtualFileDataObject, System.Windows.DragDropEffects pallowedEffects, VirtualFileDataObject.FileDescriptor[] plist);

        private delegate void DoWorkDragNDropDelegate(string[] pstrShortURLs, string[] pstrFileName, VirtualFileDataObject pFileDataObject);

        private delegate void DoWorkOneArgDelegate(string pstrURL);

        private delegate void DoWorkTwoArgDelegate(object sender, MouseButtonEventArgs e);

        private delegate void UpdateUIDelegate();

        public delegate void UpdaterDelegate();

        /// <summary>
        /// Background fetch thread started by RefreshCache. Nothing here joins it, so its result
        /// reaches callers only through the cache.
        /// </summary>
        private Thread lthrThread;

        public void cancelDownloadProgress()
        {
        }

        /// <summary>
        /// Leaves parentClass null, so any method here that reads parentClass.CurrentSite needs the
        /// other constructor.
        /// </summary>
        public NewSidePanel()
        {
        }

        /// <summary>
        /// Stores the parent window and loads the shared cache dictionary from its config file if
        /// the file exists, replacing the static dictionary for every instance.
        /// </summary>
        public NewSidePanel(bool isLaunchFromOutlook, OutlookUploadAttachmentWindow parentClassobj)
        {
            this.parentClass = parentClassobj;
            try
            {
                // The flag selects SharpSerializer's binary mode. savemSiteDictionary and
                // GetFenroDorList create the serializer the same way, and the file only reads back
                // with matching settings.
                SharpSerializer ss = new SharpSerializer(true);
                string mSiteDictionaryPath = Helper.GetSitesDictionaryConfigFile(false);
                if (File.Exists(mSiteDictionaryPath))
                {
                    // The cast expects the exact nested Dictionary type that savemSiteDictionary
                    // writes.
                    NewSidePanel.mSiteDictionary = (Dictionary<string, Dictionary<string, string>>)ss.Deserialize(mSiteDictionaryPath);
                }
            }
            catch (Exception ex)
            {
                // On any load failure the helper is called with true and the error is logged; the
                // existing in-memory dictionary is kept.
                Helper.GetSitesDictionaryConfigFile(true);
                Helper.WriteToLogFile("GetSitesDictionaryConfigFile  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Info, null, true);
            }
        }

        private bool IsValueInDouble(string pstrValue)
        {
            try
            {
                double lstrVal;
                lstrVal = Convert.ToDouble(pstrValue);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Updates the current site's trail of visited folder IDs and sets
        /// mstrLastFolderIDFromArray to the parent of pstrFolderID. A new ID is appended, and
        /// revisiting an ID already in the trail cuts off everything after it. GetFenroDorList
        /// calls it only for non-refresh loads.
        /// </summary>
        private void AddFolderID(string pstrFolderID)
        {
            try
            {
                // Creates and registers an empty trail the first time a site is seen, so the
                // branches below always have a list to work on.
                if (!NewSidePanel.marrLastFolderIDPerSite.Keys.Contains(this.parentClass.CurrentSite.Name))
                {
                    marrLastFolderID = new ArrayList();
                    NewSidePanel.marrLastFolderIDPerSite.Add(this.parentClass.CurrentSite.Name, marrLastFolderID);
                }
                else
                {
                    marrLastFolderID = NewSidePanel.marrLastFolderIDPerSite[this.parentClass.CurrentSite.Name];
                }

                if (marrLastFolderID.Count > 0)
                {
                    bool blnMatch = false;
                    int lintIndex = 0;
                    // Matching ignores case, so "ab12" and "AB12" are the same folder; only the
                    // first match is used.
                    for (int lintIndex1 = 0; lintIndex1 < marrLastFolderID.Count; lintIndex1++)
                    {
                        if (marrLastFolderID[lintIndex1].ToString().ToUpper() == pstrFolderID.ToUpper())
                        {
                            lintIndex = lintIndex1;
                            blnMatch = true;
                            break;
                        }
                    }

                    if (!blnMatch)
                    {
                        // Going deeper: trail [A,B] plus C becomes [A,B,C].
                        marrLastFolderID.Add(pstrFolderID);
                    }
                    else
                    {
                        // Going back: with trail [A,B,C,D], revisiting B (index 1) removes range
                        // (2, 2) and leaves [A,B]. Revisiting the newest entry removes nothing.
                        marrLastFolderID.RemoveRange(lintIndex + 1, marrLastFolderID.Count - lintIndex - 1);
                    }

                    if (marrLastFolderID.Count > 0)
                    {
                        // A single entry is its own parent, so at the top of the trail the back
                        // row points at the current folder.
                        if (marrLastFolderID.Count == 1)
                        {
                            mstrLastFolderIDFromArray = marrLastFolderID[0].ToString();
                        }
                        else
                        {
                            // Both branches take the entry before the newest: [A,B,C] gives B, and
                            // after a cut to [A,B] it gives A.
                            if (blnMatch == true)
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
                    // First visit for the site: the trail is [pstrFolderID] and the parent is that
                    // same ID.
                    marrLastFolderID.Add(pstrFolderID);
                    mstrLastFolderIDFromArray = marrLastFolderID[0].ToString();
                }

                // Stores the same list reference back; marrLastFolderID already points at this
                // dictionary entry.
                NewSidePanel.marrLastFolderIDPerSite[this.parentClass.CurrentSite.Name] = marrLastFolderID;
            }
            catch (Exception ex)
            {
                // Failures are only logged. A null parentClass, for example, leaves the trail and
                // mstrLastFolderIDFromArray unchanged.
                Helper.WriteToLogFile("JSONConnector.cs -  AddFolderID()  " + ex.Message, LoggingLevel.Info, null, true);
            }
        }

        /// <summary>
        /// Returns the built list for one page of a folder (or of the root when
        /// pstrRelativeFolderPath is empty), or null when nothing could be loaded. response
        /// receives the JSON fetched or returned by RefreshCache on this call and stays empty on a
        /// plain cache hit. pstrOffset is the page number as text and must parse as a 16-bit
        /// integer on the refresh path.
        /// </summary>
        public DataTable GetFenroDorList(string pstrRelativeFolderPath, string pstrCookie, string pstrFileType, string pstrSiteName, bool pblnIsRefresh, string pstrOffset, out string response)
        {
            response = string.Empty;
            bool blnFromCache = false;
            DocumentConfiguration objDoc = new DocumentConfiguration();
            // Sort type and order default to 2 and 2 when there is no document configuration. They
            // are part of every cache key, so each sort setting has its own cache entries.
            Document objDocument = objDoc.GetDocumentDetails();
            string mSiteDictionaryPath = Helper.GetSitesDictionaryConfigFile(false);
            SharpSerializer ss = new SharpSerializer(true);
            if (File.Exists(mSiteDictionaryPath))
            {
                try
                {
                    // Reloads the cache from disk on each call, replacing the in-memory dictionary
                    // shared by all instances; changes that were never saved are dropped here.
                    NewSidePanel.mSiteDictionary = (Dictionary<string, Dictionary<string, string>>)ss.Deserialize(mSiteDictionaryPath);
                }
                catch (Exception ex)
                {
                    Helper.GetSitesDictionaryConfigFile(true);
                    Helper.WriteToLogFile("GetSitesDictionaryConfigFile  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Info, null, true);
                }
            }

            // Logs only whether a cookie was given, not its value.
            Helper.WriteToLogFile("GetFenroDorList---1: pstrCookie=" + (string.IsNullOrEmpty(pstrCookie) ? "<empty>" : "<hidden>"), LoggingLevel.Debug, null, false);
            mdtFinalList = null;

            // Checked once; on a cache miss or a refresh without a network, a message box is shown
            // and null is returned.
            bool isConnected = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();

            /*storing previous folder id and clear when reached to root directory*/
            if (!pblnIsRefresh)
            {
                // A refresh keeps the trail as it is, so reloading the same folder does not append
                // it a second time.
                AddFolderID(pstrRelativeFolderPath);
            }

            int intSortType = 2;
            int intSortOrder = 2;
            if (objDocument != null)
            {
                intSortType = objDocument.sortType;
                intSortOrder = objDocument.sortOrder;
            }

            string lstrFolderJSON = string.Empty;
            string lstrFilesJSON = string.Empty;

            // The list builders called below read this field instead of the parameter, so it must
            // be set before GetFinalList.
            mstrRelativeFolderPath = pstrRelativeFolderPath;

            this.mstrFolderURL = pstrRelativeFolderPath;

            // Only the "FenroDor" site entry is created here. For any other site name without an
            // entry, nothing is fetched, both JSON strings stay empty and null is returned.
            if (!NewSidePanel.mSiteDictionary.ContainsKey("FenroDor"))
            {
                NewSidePanel.mSiteDictionary.Add("FenroDor", new Dictionary<string, string>());
            }

            // The root and folder branches run the same cache logic. The root branch puts its JSON
            // into lstrFolderJSON and the folder branch into lstrFilesJSON, and that choice
            // decides which table the builders treat as folders or files.
            if (pstrRelativeFolderPath == string.Empty)
            {
                this.mblnIsDirectory = false;
                NewSidePanel.mdtStart = new System.DateTime();
                NewSidePanel.mdtStart = System.DateTime.Now;

                if (mSiteDictionary.ContainsKey(pstrSiteName))
                {
                    mSiteDictionary.TryGetValue(pstrSiteName, out Dictionary<string, string> lFilefolderDictionary);
                    if (!pblnIsRefresh)
                    {
                        // Cache hit on a normal load: the stored value is read and marked as
                        // cached, so its timestamp suffix is stripped later.
                        if (lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder))
                        {
                            lFilefolderDictionary.TryGetValue(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder, out lstrFolderJSON);
                            blnFromCache = true;
                            // The last '#' token is the time stored with the entry. Only a value
                            // with at least one '#' is checked for age.
                            string[] tokens = lstrFolderJSON.Split('#');
                            if (tokens.Count() > 1)
                            {
                                DateTime lonTimeStamp = FromReverseTimestamp(tokens[tokens.Length - 1]);
                                TimeSpan ltsTimeDiff = DateTime.Now - lonTimeStamp;

                                // TimeSpan.Days counts whole days: an entry 23 hours old gives 0
                                // and is used as is, while one 25 hours old gives 1 and is
                                // refetched at once.
                                if (ltsTimeDiff.Days > 0)
                                {
                                    JSONConnector.FenroDorJsonConnector lobjMangoJson = new JSONConnector.FenroDorJsonConnector(parentClass.CurrentSite.URL);
                                    lstrFolderJSON = lobjMangoJson.GetList(pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, pblnIsRefresh, pstrOffset, intSortType, intSortOrder);
                                    response = lstrFolderJSON;

                                    if (!lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder))
                                    {
                                        lFilefolderDictionary.Add(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder, lstrFolderJSON + "#" + DateTime.Now);
                                    }
                                    else
                                    {
                                        lFilefolderDictionary[pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder] = lstrFolderJSON + "#" + DateTime.Now;
                                    }
                                    NewSidePanel.savemSiteDictionary();
                                    // The fresh JSON carries no timestamp suffix, so it must not
                                    // be stripped below.
                                    blnFromCache = false;
                                }
                            }
                            else
                            {
                                // A cached value with no '#' is used whole for this call, while
                                // RefreshCache refetches it in the background. response gets what
                                // RefreshCache returns, which does not wait for that fetch.
                                response = RefreshCache(pstrOffset, pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, pblnIsRefresh, lFilefolderDictionary);
                            }
                        }
                        else if (isConnected == true)
                        {
                            string lstrWebURL = parentClass.CurrentSite.URL;
                            JSONConnector.FenroDorJsonConnector lobjMangoJson = new JSONConnector.FenroDorJsonConnector(lstrWebURL);
                            lstrFolderJSON = lobjMangoJson.GetList(pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, pblnIsRefresh, pstrOffset, intSortType, intSortOrder);
                            response = lstrFolderJSON;
                            if (!lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder))
                            {
                                lFilefolderDictionary.Add(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder, lstrFolderJSON + "#" + DateTime.Now);
                            }
                            else
                            {
                                lFilefolderDictionary[pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder] = lstrFolderJSON + "#" + DateTime.Now;
                            }
                            NewSidePanel.savemSiteDictionary();
                            blnFromCache = false;
                        }
                        else
                        {
                            // Cache miss while offline: the user gets the no-network message and
                            // the caller gets null.
                            MessageBox.Show(Constants.NO_NETWORK, "FenroDor");
                            return mdtFinalList;
                        }
                    }
                    else
                    {
                        if (isConnected == true)
                        {
                            if (lFilefolderDictionary != null && lFilefolderDictionary.Count > 0)
                            {
                                // Convert.ToInt16 throws on a non-numeric offset or one above
                                // 32767, and nothing in this method catches it.
                                int intOffSetValue = Convert.ToInt16(pstrOffset);
                                // Drops this page and each later consecutive page: with offset "1"
                                // and pages 1, 2 and 3 cached, keys 1, 2 and 3 are removed and the
                                // loop stops at the missing 4. Pages after a gap stay.
                                while (lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + intOffSetValue + "#" + intSortType + "#" + intSortOrder))
                                {
                                    lFilefolderDictionary.Remove(pstrRelativeFolderPath + "#" + intOffSetValue + "#" + intSortType + "#" + intSortOrder);
                                    intOffSetValue++;
                                }
                            }
                            string lstrWebURL = parentClass.CurrentSite.URL;
                            JSONConnector.FenroDorJsonConnector lobjMangoJson = new JSONConnector.FenroDorJsonConnector(lstrWebURL);
                            // The refreshed page is fetched synchronously and becomes the only
                            // cached page from this offset on.
                            lstrFolderJSON = lobjMangoJson.GetList(pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, pblnIsRefresh, pstrOffset, intSortType, intSortOrder);
                            response = lstrFolderJSON;
                            if (!lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder))
                            {
                                lFilefolderDictionary.Add(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder, lstrFolderJSON + "#" + DateTime.Now);
                            }
                            else
                            {
                                lFilefolderDictionary[pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder] = lstrFolderJSON + "#" + DateTime.Now;
                            }
                            NewSidePanel.savemSiteDictionary();
                        }
                        else
                        {
                            // A refresh while offline returns null before anything is removed, so
                            // the cached pages stay.
                            MessageBox.Show(Constants.NO_NETWORK, "FenroDor");
                            return mdtFinalList;
                        }
                    }
                }
                this.mdtEnd = DateTime.Now;
                // At the root only folder JSON is used, so the files string is cleared to keep the
                // branch below on the folder path.
                lstrFilesJSON = string.Empty;

            }
            else
            {
                // Folder listing: the same steps as the root branch, but the JSON goes into
                // lstrFilesJSON.
                this.mblnIsDirectory = true;

                NewSidePanel.mdtStart = System.DateTime.Now;

                if (mSiteDictionary.ContainsKey(pstrSiteName))
                {
                    mSiteDictionary.TryGetValue(pstrSiteName, out Dictionary<string, string> lFilefolderDictionary);
                    if (!pblnIsRefresh)
                    {
                        // The key starts with the folder ID, so each folder, page and sort setting
                        // is cached on its own.
                        if (lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder))
                        {
                            lFilefolderDictionary.TryGetValue(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder, out lstrFilesJSON);
                            blnFromCache = true;
                            string[] tokens = lstrFilesJSON.Split('#');
                            if (tokens.Count() > 1)
                            {
                                DateTime lonTimeStamp = FromReverseTimestamp(tokens[tokens.Length - 1]);
                                TimeSpan ltsTimeDiff = DateTime.Now - lonTimeStamp;

                                // At least a whole day old, so the page is refetched in place of
                                // the cached copy.
                                if (ltsTimeDiff.Days > 0)
                                {
                                    JSONConnector.FenroDorJsonConnector lobjMangoJson = new JSONConnector.FenroDorJsonConnector(parentClass.CurrentSite.URL);
                                    lstrFilesJSON = lobjMangoJson.GetList(pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, pblnIsRefresh, pstrOffset, intSortType, intSortOrder);
                                    response = lstrFilesJSON;
                                    if (!lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder))
                                    {
                                        lFilefolderDictionary.Add(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder, lstrFilesJSON + "#" + DateTime.Now);
                                    }
                                    else
                                    {
                                        lFilefolderDictionary[pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder] = lstrFilesJSON + "#" + DateTime.Now;
                                    }
                                    NewSidePanel.savemSiteDictionary();
                                    blnFromCache = false;
                                }
                            }
                            else
                            {
                                // A cached value without a timestamp suffix is used whole here as
                                // well, with a background refetch.
                                response = RefreshCache(pstrOffset, pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, pblnIsRefresh, lFilefolderDictionary);
                            }
                        }
                        else if (isConnected == true)
                        {
                            string lstrWebURL = parentClass.CurrentSite.URL;
                            JSONConnector.FenroDorJsonConnector lobjMangoJson = new JSONConnector.FenroDorJsonConnector(lstrWebURL);
                            lstrFilesJSON = lobjMangoJson.GetList(pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, pblnIsRefresh, pstrOffset, intSortType, intSortOrder);
                            response = lstrFilesJSON;
                            if (!lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder))
                            {
                                lFilefolderDictionary.Add(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder, lstrFilesJSON + "#" + DateTime.Now);
                            }
                            else
                            {
                                lFilefolderDictionary[pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder] = lstrFilesJSON + "#" + DateTime.Now;
                            }
                            NewSidePanel.savemSiteDictionary();
                            blnFromCache = false;
                        }
                        else
                        {
                            MessageBox.Show(Constants.NO_NETWORK, "FenroDor");
                            return mdtFinalList;
                        }
                    }
                    else
                    {
                        if (isConnected == true)
                        {
                            if (lFilefolderDictionary != null && lFilefolderDictionary.Count > 0)
                            {
                                // Same consecutive-page removal as at the root; an offset outside
                                // the 16-bit range throws.
                                int intOffSetValue = Convert.ToInt16(pstrOffset);
                                while (lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + intOffSetValue + "#" + intSortType + "#" + intSortOrder))
                                {
                                    lFilefolderDictionary.Remove(pstrRelativeFolderPath + "#" + intOffSetValue + "#" + intSortType + "#" + intSortOrder);
                                    intOffSetValue++;
                                }
                            }
                            string lstrWebURL = parentClass.CurrentSite.URL;
                            JSONConnector.FenroDorJsonConnector lobjMangoJson = new JSONConnector.FenroDorJsonConnector(lstrWebURL);
                            lstrFilesJSON = lobjMangoJson.GetList(pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, pblnIsRefresh, pstrOffset, intSortType, intSortOrder);
                            response = lstrFilesJSON;
                            if (!lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder))
                            {
                                lFilefolderDictionary.Add(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder, lstrFilesJSON + "#" + DateTime.Now);
                            }
                            else
                            {
                                lFilefolderDictionary[pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder] = lstrFilesJSON + "#" + DateTime.Now;
                            }
                            NewSidePanel.savemSiteDictionary();
                        }
                        else
                        {
                            MessageBox.Show(Constants.NO_NETWORK, "FenroDor");
                            return mdtFinalList;
                        }
                    }
                }
                this.mdtEnd = DateTime.Now;
            }

            // Restarted so the timing logged below measures only parsing and list building.
            NewSidePanel.mdtStart = System.DateTime.Now;
            Helper.WriteToLogFile("GetFinalList Start Time : " + NewSidePanel.mdtStart.ToString(), LoggingLevel.Debug, null, false);
            // When both strings are empty (offline paths return earlier, so this is an empty fetch
            // or a site with no entry) no list is built and null is returned.
            if (lstrFolderJSON != string.Empty || lstrFilesJSON != string.Empty)
            {

                if (lstrFolderJSON != string.Empty)
                {
                    // Rejoins every token except the last, so '#' inside the JSON survives:
                    // "a#b#T" becomes "a#b". A value with no '#' is left as it is.
                    var lstrStoreJSON = lstrFolderJSON.Split('#');
                    if (lstrStoreJSON.Length > 1)
                    {
                        if (blnFromCache == true)
                        {
                            lstrFolderJSON = string.Empty;
                            for (int cnt = 0; cnt < lstrStoreJSON.Length - 1; cnt++)
                            {
                                lstrFolderJSON += (cnt > 0 ? "#" : "") + lstrStoreJSON[cnt];
                            }
                        }
                    }
                }
                else if (blnFromCache == true)
                {
                    var lstrStoreJSON = lstrFilesJSON.Split('#');
                    if (lstrStoreJSON.Length > 1)
                    {
                        lstrFilesJSON = string.Empty;
                        for (int cnt = 0; cnt < lstrStoreJSON.Length - 1; cnt++)
                        {
                            lstrFilesJSON += (cnt > 0 ? "#" : "") + lstrStoreJSON[cnt];
                        }
                    }
                }

                // Turns any "&39;" into the "&#39;" reference. Cached and freshly fetched JSON
                // get the same replacement.
                lstrFolderJSON = lstrFolderJSON.Replace("&39;", "&#39;");
                lstrFilesJSON = lstrFilesJSON.Replace("&39;", "&#39;");
                // Built as a normal listing (not a search); refresh decides how the back row finds
                // its parent ID.
                mdtFinalList = GetFinalList(lstrFolderJSON, lstrFilesJSON, pstrFileType, false, pblnIsRefresh);

            }

            this.mdtEnd = DateTime.Now;
            Helper.WriteToLogFile("GetFinalList End Time Time : " + this.mdtEnd.ToString(), LoggingLevel.Debug, null, false);
            Helper.WriteToLogFile("GetFinalList ListView  Time-Difference : " + (this.mdtEnd - NewSidePanel.mdtStart).ToString(), LoggingLevel.Debug, null, false);
            return mdtFinalList;

        }


        /// <summary>
        /// Writes the whole shared dictionary over the config file in SharpSerializer's binary
        /// mode. Both GetFenroDorList and the RefreshCache thread call it, and errors are only
        /// logged, leaving the file as the serializer left it.
        /// </summary>
        public static void savemSiteDictionary()
        {
            try
            {
                SharpSerializer ss = new SharpSerializer(true);
                string mSiteDictionaryPath = Helper.GetSitesDictionaryConfigFile(false);
                ss.Serialize(NewSidePanel.mSiteDictionary, mSiteDictionaryPath);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("savemSiteDictionary = " + ex.Message + ex.Message, LoggingLevel.Info, null, true);
            }
        }

        /// <summary>
        /// Starts a background fetch that rewrites the cache entry for one page and saves the
        /// dictionary. It returns at once without joining the thread, so the new JSON is picked up
        /// by a later GetFenroDorList call through the cache. A null dictionary returns an empty
        /// string and starts nothing.
        /// </summary>
        public string RefreshCache(string pstrOffset, string pstrRelativeFolderPath, string pstrCookie, string pstrFileType, string pstrSiteName, bool pblnIsRefresh, Dictionary<string, string> lFilefolderDictionary)
        {
            string lstrFilesJSON = string.Empty;

            if (lFilefolderDictionary != null)
            {
                Helper.WriteToLogFile("RefreshCache---2: pstrCookie=" + (string.IsNullOrEmpty(pstrCookie) ? "<empty>" : "<hidden>"), LoggingLevel.Debug, null, false);
                DocumentConfiguration objDoc = new DocumentConfiguration();
                Document objDocument = objDoc.GetDocumentDetails();
                // Sort settings are read again here so the key the thread writes uses the same
                // sortType and sortOrder defaults as GetFenroDorList.
                int intSortType = 2;
                int intSortOrder = 2;
                if (objDocument != null)
                {
                    intSortType = objDocument.sortType;
                    intSortOrder = objDocument.sortOrder;
                }
                // The thread writes to lFilefolderDictionary, which is the inner dictionary object
                // of mSiteDictionary passed in by the caller.
                lthrThread = new Thread(delegate ()
                {
                    string lstrWebURL = parentClass.CurrentSite.URL;
                    JSONConnector.FenroDorJsonConnector lobjMangoJson = new JSONConnector.FenroDorJsonConnector(lstrWebURL);
                    lstrFilesJSON = lobjMangoJson.GetList(pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, pblnIsRefresh, pstrOffset, intSortType, intSortOrder);
                    if (!lFilefolderDictionary.ContainsKey(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder))
                    {
                        lFilefolderDictionary.Add(pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder, lstrFilesJSON + "#" + DateTime.Now);
                    }
                    else
                    {
                        lFilefolderDictionary[pstrRelativeFolderPath + "#" + pstrOffset + "#" + intSortType + "#" + intSortOrder] = lstrFilesJSON + "#" + DateTime.Now;
                    }
                    NewSidePanel.savemSiteDictionary();
                });

                // Apartment state can only be set before Start, so this line must stay ahead of
                // it.
                lthrThread.SetApartmentState(ApartmentState.STA);
                lthrThread.Start();
            }

            return lstrFilesJSON;

        }

        public string currentNavigationPath { get; set; }

        /// <summary>
        /// Gives an 18-digit text of year, month, day, hour, minute, second and four
        /// fractional-second digits. Cache entries are not written in this form.
        /// </summary>
        public string GetTimestamp(DateTime value)
        {
            return value.ToString("yyyyMMddHHmmssffff");
        }

        /// <summary>
        /// Parses the text that GetFenroDorList stored by concatenating DateTime.Now, using the
        /// current culture. Text it cannot read throws, and GetFenroDorList does not catch it.
        /// </summary>
        public DateTime FromReverseTimestamp(string timestamp)
        {
            DateTime reverse = DateTime.Parse(timestamp);
            return reverse;
        }

        /// <summary>
        /// Gives a string-typed column, so every value put through it is stored as text.
        /// </summary>
        public DataColumn SetNewColumn(string pstrColumnName)
        {
            DataColumn Column1 = new DataColumn();
            Column1.ColumnName = pstrColumnName;
            Column1.DataType = System.Type.GetType("System.String");
            return Column1;
        }

        /* Adding Columns if no rows*/
        public DataTable AddColumnsToDtifNull(bool pblnIsSearch, bool pblnIsRefresh)
        {
            // Builds the table shown when parsing gave no folder or file table. It has 12 string
            // columns. A normal listing gets one FolderUp back row, and a search gets five message
            // rows that quote mstrSearchText. The back row gets the parent ID only for numeric
            // folder paths; named roots and the root itself get an empty id.
            DataTable mdtFinalList = new DataTable();
            mdtFinalList.Columns.Add(SetNewColumn("filename"));
            mdtFinalList.Columns.Add(SetNewColumn("conversation_id"));
            mdtFinalList.Columns.Add(SetNewColumn("user_id"));
            mdtFinalList.Columns.Add(SetNewColumn("is_virtual_folder"));
            mdtFinalList.Columns.Add(SetNewColumn("mlink"));
            mdtFinalList.Columns.Add(SetNewColumn("id"));
            mdtFinalList.Columns.Add(SetNewColumn("ms_response_Id"));
            mdtFinalList.Columns.Add(SetNewColumn("updated_at"));
            mdtFinalList.Columns.Add(SetNewColumn("uploader_name"));
            mdtFinalList.Columns.Add(SetNewColumn("preview_url"));
            mdtFinalList.Columns.Add(SetNewColumn("Type"));
            mdtFinalList.Columns.Add(SetNewColumn("ModifiedDate"));
            if (!pblnIsSearch)
            {
                mdtFinalList.Rows.Add();
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"] = "";
                if (this.IsValueInDouble(mstrRelativeFolderPath))
                {
                    if (pblnIsRefresh)
                    {
                        // On refresh the parent is the trail entry just before the current folder,
                        // so in trail [A,B,C] with C current the id becomes B. When the folder is
                        // not in the trail, the id stays unset.
                        for (int i = 0; i < marrLastFolderID.Count; i++)
                        {
                            if (marrLastFolderID[i].ToString().Trim() == mstrRelativeFolderPath)
                            {
                                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["id"] = marrLastFolderID[i - 1].ToString();
                                break;
                            }
                        }
                    }
                    else
                    {
                        // On a normal load, AddFolderID has already put the parent in
                        // mstrLastFolderIDFromArray.
                        mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["id"] = mstrLastFolderIDFromArray;
                    }
                    mstrLastFolderID = mstrRelativeFolderPath;
                }
                else
                {
                    mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["id"] = "";
                    mstrLastFolderID = mstrRelativeFolderPath;
                }
                // The back row's icon is a pack URI to a resource image, and its Type "FolderUp"
                // marks it for the list.
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["preview_url"] = "pack://application:,,,/Resources/UserControl/Breadcrumb_back.PNG";
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["Type"] = "FolderUp";
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["is_virtual_folder"] = "false";
            }
            else
            {
                mdtFinalList.Rows.Add();
                // Search with no results: each line of the message is its own row, held in the
                // filename column.
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"] = "Your search - '" + mstrSearchText.Trim() + "' - did not match any documents.";
                mdtFinalList.Rows.Add();
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"] = "Suggestions:";
                mdtFinalList.Rows.Add();
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"] = "- Make sure all words are spelled correctly.";
                mdtFinalList.Rows.Add();
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"] = "- Try different keywords.";
                mdtFinalList.Rows.Add();
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"] = "- Try fewer keywords";

            }
            return mdtFinalList;
        }

        /// <summary>
        /// Parses both JSON strings with FenroDorJsonConnector for the current site. The folder
        /// string is always parsed, while a blank files string gives a null files table. Only when
        /// both tables are null does it fall back to AddColumnsToDtifNull.
        /// </summary>
        public DataTable GetFinalList(string pstrFoldersJSON, string pstrFilesJSON, string pstrFileType, bool pblnIsSearch, bool pblnIsRefresh)
        {
            DataTable mdtFinalList = new DataTable();
            DataTable mdtFolderList = new DataTable();
            DataTable mdtFileList = new DataTable();
            JSONConnector.FenroDorJsonConnector objMangoJson = new JSONConnector.FenroDorJsonConnector(this.parentClass.CurrentSite.URL);
            mdtFolderList = objMangoJson.GetDataFromJSON(pstrFoldersJSON);
            if (pstrFilesJSON.Trim() != string.Empty)
            {
                mdtFileList = objMangoJson.GetDataFromJSON(pstrFilesJSON);
            }
            else
            {
                mdtFileList = null;
            }

            if (mdtFolderList != null || mdtFileList != null)
            {
                mdtFinalList = GetFinalDataTable(mdtFolderList, mdtFileList, pstrFileType, pblnIsSearch, pblnIsRefresh);
            }
            else
            {
                mdtFinalList = AddColumnsToDtifNull(pblnIsSearch, pblnIsRefresh);
            }

            return mdtFinalList;

        }

        /// <summary>
        /// Turns the size column from text into decimal, with a blank value becoming -1 (so "1024"
        /// and "" become 1024 and -1). A column's type cannot change once it holds data, so the
        /// values go to a temporary table, the column is dropped and recreated, and the values are
        /// copied back by row index. The recreated column moves to the end of the table, and a
        /// value that cannot be read as a decimal throws out of this method.
        /// </summary>
        public void UpdateColumnDataType(DataTable pdtFinalList)
        {
            DataTable tempDt = new DataTable();
            DataColumn dc = new DataColumn("size");
            dc.DataType = System.Type.GetType("System.Decimal");
            tempDt.Columns.Add(dc);
            for (int i = 0; i < pdtFinalList.Rows.Count; i++)
            {
                tempDt.Rows.Add();
                if (pdtFinalList.Rows[i]["size"].ToString().Trim() == "")
                {
                    tempDt.Rows[tempDt.Rows.Count - 1]["size"] = -1;
                }
                else
                {
                    tempDt.Rows[tempDt.Rows.Count - 1]["size"] = pdtFinalList.Rows[i]["size"];
                }
            }
            pdtFinalList.Columns.Remove("size");

            DataColumn dataColumn = new DataColumn("size");
            dataColumn.DataType = System.Type.GetType("System.Decimal");
            pdtFinalList.Columns.Add(dataColumn);

            for (int i = 0; i < tempDt.Rows.Count; i++)
            {
                pdtFinalList.Rows[i]["size"] = tempDt.Rows[i]["size"];
            }
        }

        /// <summary>
        /// Prepares both tables for merging; empty or null tables are left alone.
        /// </summary>
        public void UpdateDtColumns(DataTable pdtFolder, DataTable pdtFiles)
        {
            if (pdtFolder != null && pdtFolder.Rows.Count > 0)
            {
                if (pdtFolder.Columns.Contains("name"))
                {
                    // Folder JSON names its title column "name", and the builders read "filename",
                    // so it is renamed before the folder rows are copied.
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
        /// Adds any of the string columns FileSize, ModifiedDate, Type and url that are missing.
        /// Folder tables also get uploader_name, preview_url and mlink, and file tables get
        /// is_virtual_folder, so the copying that follows finds every column it names. Existing
        /// columns keep their type and values.
        /// </summary>
        private void AddColumnsToDT(bool pblnIsFolder, DataTable pdtDatatable)
        {
            DataColumn dataColumn;
            if (!pdtDatatable.Columns.Contains("FileSize"))
            {
                dataColumn = new DataColumn("FileSize");
                dataColumn.DataType = System.Type.GetType("System.String");
                pdtDatatable.Columns.Add(dataColumn);
            }

            if (!pdtDatatable.Columns.Contains("ModifiedDate"))
            {
                dataColumn = new DataColumn("ModifiedDate");
                dataColumn.DataType = System.Type.GetType("System.String");
                pdtDatatable.Columns.Add(dataColumn);
            }

            if (!pdtDatatable.Columns.Contains("Type"))
            {
                dataColumn = new DataColumn("Type");
                dataColumn.DataType = System.Type.GetType("System.String");
                pdtDatatable.Columns.Add(dataColumn);
            }

            if (!pdtDatatable.Columns.Contains("url"))
            {
                dataColumn = new DataColumn("url");
                dataColumn.DataType = System.Type.GetType("System.String");
                pdtDatatable.Columns.Add(dataColumn);
            }

            if (pblnIsFolder == true)
            {
                if (!pdtDatatable.Columns.Contains("uploader_name"))
                {
                    dataColumn = new DataColumn("uploader_name");
                    dataColumn.DataType = System.Type.GetType("System.String");
                    pdtDatatable.Columns.Add(dataColumn);
                }
                if (!pdtDatatable.Columns.Contains("preview_url"))
                {
                    dataColumn = new DataColumn("preview_url");
                    dataColumn.DataType = System.Type.GetType("System.String");
                    pdtDatatable.Columns.Add(dataColumn);
                }
                if (!pdtDatatable.Columns.Contains("mlink"))
                {
                    dataColumn = new DataColumn("mlink");
                    dataColumn.DataType = System.Type.GetType("System.String");
                    pdtDatatable.Columns.Add(dataColumn);
                }

            }
            else
            {
                if (!pdtDatatable.Columns.Contains("is_virtual_folder"))
                {
                    dataColumn = new DataColumn("is_virtual_folder");
                    dataColumn.DataType = System.Type.GetType("System.String");
                    pdtDatatable.Columns.Add(dataColumn);
                }
            }

        }

        /// <summary>
        /// Appends one file row to the merged table, copying fields by column name, so both tables
        /// must already have each named column; AddDataToFinalList ensures this by running
        /// CheckColumns on the file table and then cloning it. pstrImageURL becomes the row's icon.
        /// </summary>
        private void AddFileToDataTable(DataTable pdtFinalDataList, DataTable pdtFileList, int pintIndex, string pstrImageURL)
        {
            pdtFinalDataList.Rows.Add();
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["filename"] = pdtFileList.Rows[pintIndex]["filename"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["conversation_id"] = pdtFileList.Rows[pintIndex]["conversation_id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["user_id"] = pdtFileList.Rows[pintIndex]["user_id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["mlink"] = pdtFileList.Rows[pintIndex]["mlink"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["id"] = pdtFileList.Rows[pintIndex]["id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["ms_response_Id"] = pdtFileList.Rows[pintIndex]["ms_response_Id"];

            /* Coversion to date time from timestamp*/
            DateTime dtFileDate;
            // updated_at holds seconds since the Unix epoch: 86400 gives one day after it, shown
            // as a short date in the current culture. int.Parse throws on a blank value or one
            // above 2147483647.
            int timestamp = int.Parse(pdtFileList.Rows[pintIndex]["updated_at"].ToString());
            dtFileDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(timestamp);
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["ModifiedDate"] = dtFileDate.ToShortDateString();
            /* Coversion End*/
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["updated_at"] = pdtFileList.Rows[pintIndex]["updated_at"];

            /* Setting column values */
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["uploader_name"] = pdtFileList.Rows[pintIndex]["uploader_name"];
            // Size is read as a 64-bit integer and formatted by Helper.GetFileSize into FileSize,
            // while the raw value stays in Size for the later conversion to decimal.
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["FileSize"] = Helper.GetFileSize(Convert.ToInt64(pdtFileList.Rows[pintIndex]["Size"]));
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
            /*Setting column values End*/
        }

        /// <summary>
        /// Builds the merged list when both folders and files have rows. The back row comes first,
        /// on every page and at the root too, then every folder with the small folder icon, then
        /// only the files whose extension belongs to pstrFileType. pstrFileType is matched without
        /// regard to case as WORD, EXCEL or POWERPOINT; any other value adds no files.
        /// </summary>
        private DataTable AddDataToFinalList(DataTable pdtFolderList, DataTable pdtFileList, string pstrFileType)
        {

            DataTable mdtFinalList = new DataTable();
            // Columns are added to the file table first so the clone below has every column that
            // AddFileToDataTable and the folder rows write.
            CheckColumns(pdtFileList);
            mdtFinalList = pdtFileList.Clone();
            mdtFinalList.Rows.Add();
            mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"] = "";
            // Only a numeric folder ID gets a parent ID on the back row; named roots get an empty
            // one.
            if (this.IsValueInDouble(mstrRelativeFolderPath))
            {
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["id"] = mstrLastFolderIDFromArray;
                mstrLastFolderID = mstrRelativeFolderPath;
            }
            else
            {
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["id"] = "";
                mstrLastFolderID = mstrRelativeFolderPath;
            }
            mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["preview_url"] = "pack://application:,,,/Resources/UserControl/Breadcrumb_back.PNG";
            mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["Type"] = "FolderUp";
            mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["is_virtual_folder"] = "false";
            DateTime dtFileDate;
            int timestamp;

            // The folder table must already have conversation_id, user_id, is_virtual_folder, id,
            // ms_response_Id and updated_at, since UpdateDtColumns does not add them. A missing
            // column throws, and GetFinalDataTable catches it.
            for (int i = 0; i < pdtFolderList.Rows.Count; i++)
            {
                mdtFinalList.Rows.Add();

                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"] = pdtFolderList.Rows[i]["filename"];

                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["conversation_id"] = pdtFolderList.Rows[i]["conversation_id"];
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["user_id"] = pdtFolderList.Rows[i]["user_id"];
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["is_virtual_folder"] = pdtFolderList.Rows[i]["is_virtual_folder"];
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["mlink"] = pdtFolderList.Rows[i]["mlink"];
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["id"] = pdtFolderList.Rows[i]["id"];
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["ms_response_Id"] = pdtFolderList.Rows[i]["ms_response_Id"];
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["updated_at"] = pdtFolderList.Rows[i]["updated_at"];

                /* Setting column values */
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["uploader_name"] = pdtFolderList.Rows[i]["uploader_name"];
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["FileSize"] = pdtFolderList.Rows[i]["FileSize"];
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["preview_url"] = "pack://application:,,,/Resources/ms/folder_small.png";
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["Type"] = "Folder";

                /* Coversion to date time from timestamp*/
                timestamp = int.Parse(pdtFolderList.Rows[i]["updated_at"].ToString());
                // Epoch seconds to a short date, as for files. A blank or oversized updated_at
                // makes int.Parse throw.
                dtFileDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(timestamp);
                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["ModifiedDate"] = dtFileDate.ToShortDateString();
                /* Coversion End*/
            }

            for (int i = 0; i < pdtFileList.Rows.Count; i++)
            {
                string strFileName = pdtFileList.Rows[i]["filename"].ToString().ToUpper();
                string strFileExtn = string.Empty;
                // The extension is the text after the last dot: "REPORT.FINAL.DOCX" gives "DOCX".
                // A name with no dot yields the whole name, because LastIndexOf gives -1. The name
                // is upper-cased first, so matching ignores case.
                strFileExtn = strFileName.Substring(strFileName.LastIndexOf('.') + 1);

                if (pstrFileType.ToUpper().Trim() == "WORD")
                {
                    if (strFileExtn.ToUpper().Trim() == "DOC" || strFileExtn.ToUpper().Trim() == "DOCX" ||
                    strFileExtn.ToUpper().Trim() == "DOCM" || strFileExtn.ToUpper().Trim() == "DOTX" ||
                    strFileExtn.ToUpper().Trim() == "DOTM" || strFileExtn.ToUpper().Trim() == "DOT" ||
                    strFileExtn.ToUpper().Trim() == "RTF" || strFileExtn.ToUpper().Trim() == "ODT")
                    {
                        AddFileToDataTable(mdtFinalList, pdtFileList, i, "pack://application:,,,/Resources/ms/document.png");
                    }
                }
                else if (pstrFileType.ToUpper().Trim() == "EXCEL")
                {
                    if (strFileExtn.ToUpper().Trim() == "XLS" || strFileExtn.ToUpper().Trim() == "XLSX" ||
                        strFileExtn.ToUpper().Trim() == "XL" || strFileExtn.ToUpper().Trim() == "XLSM" ||
                        strFileExtn.ToUpper().Trim() == "XLSB" || strFileExtn.ToUpper().Trim() == "XLAM" ||
                        strFileExtn.ToUpper().Trim() == "XLTX" || strFileExtn.ToUpper().Trim() == "XLTM" ||
                        strFileExtn.ToUpper().Trim() == "XLA" || strFileExtn.ToUpper().Trim() == "XLT" ||
                        strFileExtn.ToUpper().Trim() == "XLM" || strFileExtn.ToUpper().Trim() == "XLW" ||
                        strFileExtn.ToUpper().Trim() == "XLL" || strFileExtn.ToUpper().Trim() == "XLB" ||
                        strFileExtn.ToUpper().Trim() == "XLK" || strFileExtn.ToUpper().Trim() == "ODS")
                    {
                        AddFileToDataTable(mdtFinalList, pdtFileList, i, "pack://application:,,,/Resources/ms/exlSheet.png");
                    }
                }
                else if (pstrFileType.ToUpper().Trim() == "POWERPOINT")
                {
                    if (strFileExtn.ToUpper().Trim() == "PPT" || strFileExtn.ToUpper().Trim() == "PPTX" ||
                        strFileExtn.ToUpper().Trim() == "PPTM" || strFileExtn.ToUpper().Trim() == "PPSX" ||
                        strFileExtn.ToUpper().Trim() == "PPS" || strFileExtn.ToUpper().Trim() == "PPSM" ||
                        strFileExtn.ToUpper().Trim() == "POTX" || strFileExtn.ToUpper().Trim() == "POT" ||
                        strFileExtn.ToUpper().Trim() == "POTM" || strFileExtn.ToUpper().Trim() == "ODP" ||
                        strFileExtn.ToUpper().Trim() == "PPAM" || strFileExtn.ToUpper().Trim() == "PPA")
                    {
                        AddFileToDataTable(mdtFinalList, pdtFileList, i, "pack://application:,,,/Resources/ms/ppt.png");
                    }
                }
            }
            return mdtFinalList;
        }


        /// <summary>
        /// Appends a string column. It throws if the name already exists, so callers check with
        /// Contains first.
        /// </summary>
        public void AddNewColumn(DataTable pdtFinalList, string pstrColumnName)
        {
            DataColumn dataColumn = new DataColumn(pstrColumnName);
            dataColumn.DataType = System.Type.GetType("System.String");
            pdtFinalList.Columns.Add(dataColumn);
        }

        /// <summary>
        /// Makes sure every column the builders read or write is present as a string column.
        /// Columns that already exist keep their type and values. Contains matches names without
        /// regard to case, so an existing "size" counts as "Size".
        /// </summary>
        private void CheckColumns(DataTable pdtFinalList)
        {
            if (!pdtFinalList.Columns.Contains("filename"))
            {
                AddNewColumn(pdtFinalList, "filename");
            }
            if (!pdtFinalList.Columns.Contains("conversation_id"))
            {
                AddNewColumn(pdtFinalList, "conversation_id");
            }
            if (!pdtFinalList.Columns.Contains("user_id"))
            {
                AddNewColumn(pdtFinalList, "user_id");
            }
            if (!pdtFinalList.Columns.Contains("mlink"))
            {
                AddNewColumn(pdtFinalList, "mlink");
            }
            if (!pdtFinalList.Columns.Contains("id"))
            {
                AddNewColumn(pdtFinalList, "id");
            }
            if (!pdtFinalList.Columns.Contains("ms_response_Id"))
            {
                AddNewColumn(pdtFinalList, "ms_response_Id");
            }
            if (!pdtFinalList.Columns.Contains("updated_at"))
            {
                AddNewColumn(pdtFinalList, "updated_at");
            }
            if (!pdtFinalList.Columns.Contains("ModifiedDate"))
            {
                AddNewColumn(pdtFinalList, "ModifiedDate");
            }
            if (!pdtFinalList.Columns.Contains("uploader_name"))
            {
                AddNewColumn(pdtFinalList, "uploader_name");
            }
            /* Setting column values */
            if (!pdtFinalList.Columns.Contains("FileSize"))
            {
                AddNewColumn(pdtFinalList, "FileSize");
            }
            if (!pdtFinalList.Columns.Contains("Size"))
            {
                AddNewColumn(pdtFinalList, "Size");
            }
            if (!pdtFinalList.Columns.Contains("tasks_count"))
            {
                AddNewColumn(pdtFinalList, "tasks_count");
            }
            if (!pdtFinalList.Columns.Contains("preview_url"))
            {
                AddNewColumn(pdtFinalList, "preview_url");
            }
            if (!pdtFinalList.Columns.Contains("short_url"))
            {
                AddNewColumn(pdtFinalList, "short_url");
            }
            if (!pdtFinalList.Columns.Contains("privacy_type"))
            {
                AddNewColumn(pdtFinalList, "privacy_type");
            }
            if (!pdtFinalList.Columns.Contains("followers_count"))
            {
                AddNewColumn(pdtFinalList, "followers_count");
            }
            if (!pdtFinalList.Columns.Contains("description"))
            {
                AddNewColumn(pdtFinalList, "description");
            }
            if (!pdtFinalList.Columns.Contains("checked_out_at"))
            {
                AddNewColumn(pdtFinalList, "checked_out_at");
            }
            if (!pdtFinalList.Columns.Contains("version_no"))
            {
                AddNewColumn(pdtFinalList, "version_no");
            }
            if (!pdtFinalList.Columns.Contains("is_checkedout"))
            {
                AddNewColumn(pdtFinalList, "is_checkedout");
            }
            if (!pdtFinalList.Columns.Contains("Type"))
            {
                AddNewColumn(pdtFinalList, "Type");
            }
            if (!pdtFinalList.Columns.Contains("doc_type"))
            {
                AddNewColumn(pdtFinalList, "doc_type");
            }
            if (!pdtFinalList.Columns.Contains("is_virtual_folder"))
            {
                AddNewColumn(pdtFinalList, "is_virtual_folder");
            }
            if (!pdtFinalList.Columns.Contains("is_folder"))
            {
                AddNewColumn(pdtFinalList, "is_folder");
            }
            /*Setting column values End*/
        }

        /// <summary>
        /// Today's times are shown relative to now: 3 hours 10 minutes ago gives "3 hours ago", 1
        /// minute gives "1 min ago", 5 minutes gives "5 mins ago", and under a minute gives "a
        /// moment ago". Other days use a fixed pattern, short or long. A time later today than now
        /// gives negative parts and falls through to "a moment ago".
        /// </summary>
        public string GetDateFormat(DateTime pdtFileDate, bool shortFormat = false)
        {
            string lstrFileDate = string.Empty;
            if (pdtFileDate.Date == DateTime.Now.Date)
            {
                TimeSpan ts = DateTime.Now.Subtract(pdtFileDate);
                if (ts.Hours > 0)
                {
                    lstrFileDate = (ts.Hours) + " hours ago";
                }
                else
                {
                    if (ts.Minutes == 1)
                    {
                        lstrFileDate = (ts.Minutes) + " min ago";
                    }
                    else if (ts.Minutes > 1)
                    {
                        lstrFileDate = (ts.Minutes) + " mins ago";
                    }
                    else
                    {
                        lstrFileDate = "a moment ago";
                    }

                }

            }
            else
            {
                if (!shortFormat)
                    lstrFileDate = pdtFileDate.ToString("M/d/yy h:mm tt");
                else
                    lstrFileDate = pdtFileDate.ToString("ddd, MMM dd yyyy h':'mm tt");
            }


            return lstrFileDate;
        }
        /* Get Final Datatable for the List*/
        private DataTable GetFinalDataTable(DataTable pdtFolderDatatable, DataTable pdtFilesDatatable, string pstrFileType, bool pblnIsSearch, bool pblnIsRefresh)
        {

            // Merges the parsed tables into the final list along three paths: folders and files
            // together, files only (where rows flagged is_folder count as folders), or folders
            // only, which covers the root and named roots. Errors in any path are logged, and the
            // rows built so far are returned. The size conversion then runs outside the try.
            DataTable mdtFinalList = new DataTable();
            /*Code for Refresh files when searched on JS*/
            if (pdtFilesDatatable != null)
            {
                // Keeps a copy of the file rows as parsed, before columns are added or renamed
                // below.
                Refresh_previewURL = new DataTable();
                Refresh_previewURL.Merge(pdtFilesDatatable);
            }

            try
            {
                UpdateDtColumns(pdtFolderDatatable, pdtFilesDatatable);
                if (pdtFilesDatatable != null && pdtFilesDatatable.Rows.Count > 0)
                {
                    if (pdtFolderDatatable != null && pdtFolderDatatable.Rows.Count > 0)
                    {
                        mdtFinalList = AddDataToFinalList(pdtFolderDatatable, pdtFilesDatatable, pstrFileType);
                    }
                    else
                    {
                        // Files-only path: each row of the file table is copied in order into a
                        // clone of its schema, and folder rows and file rows get their own icon
                        // and date handling.
                        CheckColumns(pdtFilesDatatable);
                        mdtFinalList = pdtFilesDatatable.Clone();
                        string lstrFolderRelations = string.Empty;
                        int intCheckedOutUserId = -1;
                        for (int i = 0; i < pdtFilesDatatable.Rows.Count; i++)
                        {
                            mblnCheckOut = false;
                            lstrFolderRelations = string.Empty;
                            intCheckedOutUserId = -1;

                            // CheckColumns guarantees is_folder exists. A blank value counts as a
                            // file.
                            if (pdtFilesDatatable.Rows[i]["is_folder"].ToString().Trim().ToUpper() == "TRUE")
                            {

                                DataRow existingRow = pdtFilesDatatable.Rows[i];
                                DataRow copiedRow = mdtFinalList.NewRow();
                                copiedRow.ItemArray = existingRow.ItemArray;
                                mdtFinalList.Rows.Add(copiedRow);
                                // Folder icon choice: privacy_type R with followers_count above 1
                                // (two or more) gives the private shared icon, R otherwise gives
                                // the work folder icon, P gives the simple share icon only when
                                // listing PUBLIC_DRIVE, G gives the group icon, and anything else
                                // gives the plain folder icon.
                                lstrFolderRelations = pdtFilesDatatable.Rows[i]["privacy_type"].ToString().Trim().ToUpper();
                                string lstrUserId = pdtFilesDatatable.Rows[i]["followers_count"].ToString().Trim().ToUpper();
                                if (string.IsNullOrEmpty(lstrUserId))
                                {
                                    lstrUserId = "0";
                                }
                                // Blank becomes 0. A non-numeric value or one above 32767 throws,
                                // and the outer catch logs it and returns only the rows copied so
                                // far.
                                intCheckedOutUserId = Convert.ToInt16(lstrUserId);
                                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"] = Helper.GetSpecialCharactersFromString(mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["filename"].ToString().Trim());
                                if (lstrFolderRelations == "R")
                                {
                                    if (intCheckedOutUserId > 1)
                                    {
                                        mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["preview_url"] = "pack://application:,,,/Resources/folder_privateshared.png";
                                    }
                                    else
                                    {
                                        mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["preview_url"] = "pack://application:,,,/Resources/folder_myworkfolder.png";
                                    }
                                }
                                else if (lstrFolderRelations == "P")
                                {
                                    if (mstrRelativeFolderPath == "PUBLIC_DRIVE")
                                    {
                                        mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["preview_url"] = "pack://application:,,,/Resources/folder_simpleshare.png";
                                    }
                                    else
                                    {
                                        mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["preview_url"] = "pack://application:,,,/Resources/folder.PNG";

                                    }
                                }
                                else if (lstrFolderRelations == "G")
                                {
                                    mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["preview_url"] = "pack://application:,,,/Resources/folder_group.png";
                                }
                                else
                                {
                                    mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["preview_url"] = "pack://application:,,,/Resources/folder.PNG";
                                }

                                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["Type"] = "Folder";
                                string lstrUpdatedAt = mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["updated_at"].ToString();
                                if (lstrUpdatedAt != string.Empty)
                                {
                                    // updated_at goes through Helper.GetDateTime and then the
                                    // relative or dated format of GetDateFormat.
                                    mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(lstrUpdatedAt)));
                                }
                            }
                            else
                            {
                                string lstrFileName = pdtFilesDatatable.Rows[i]["filename"].ToString().ToUpper();
                                string lstrFileExtn = string.Empty;
                                lstrFileExtn = lstrFileName.Substring(lstrFileName.LastIndexOf('.') + 1);

                                if (pdtFilesDatatable.Columns.Contains("is_checkedout"))
                                {
                                    if (pdtFilesDatatable.Rows[i]["is_checkedout"].ToString().Trim().ToUpper() == "TRUE")
                                    {
                                        mblnCheckOut = true;
                                    }
                                }

                                // The icon is written into the source row before the copy so the
                                // copied row carries it. Checked-out files get the icon the helper
                                // picks for that state.
                                pdtFilesDatatable.Rows[i]["preview_url"] = "/BrisaTix;component/Resources/" + Helper.GetFileIconFromExtensionForOutlook(lstrFileExtn, mblnCheckOut);

                                DataRow existingRow = pdtFilesDatatable.Rows[i];
                                DataRow copiedRow = mdtFinalList.NewRow();
                                copiedRow.ItemArray = existingRow.ItemArray;
                                mdtFinalList.Rows.Add(copiedRow);

                                // Size and updated_at are read from the copied row; blank values
                                // leave FileSize and ModifiedDate empty.
                                string lstrFileSize = mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["Size"].ToString();
                                string lstrUpdatedAt = mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["updated_at"].ToString();
                                if (lstrFileSize != string.Empty)
                                {
                                    mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["FileSize"] = Helper.GetFileSize(Convert.ToInt64(lstrFileSize));
                                }
                                if (lstrUpdatedAt != string.Empty)
                                {
                                    mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(lstrUpdatedAt)));
                                }
                                mdtFinalList.Rows[mdtFinalList.Rows.Count - 1]["Type"] = "File";
                            }
                        }
                        // The back row goes first only on the first page, and never at the root or
                        // in search results. The page is read from the field offsetValue, not the
                        // offset passed to GetFenroDorList, so the two must be kept in step.
                        if (!pblnIsSearch)
                        {
                            if (this.offsetValue == 1 && mstrRelativeFolderPath != string.Empty)
                            {
                                DataRow dr = mdtFinalList.NewRow();
                                dr["filename"] = "";
                                if (pblnIsRefresh)
                                {
                                    // On refresh the parent is the trail entry before the current
                                    // folder, as in AddColumnsToDtifNull.
                                    for (int i = 0; i < marrLastFolderID.Count; i++)
                                    {
                                        if (marrLastFolderID[i].ToString().Trim() == mstrRelativeFolderPath)
                                        {
                                            dr["id"] = marrLastFolderID[i - 1].ToString();
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    dr["id"] = mstrLastFolderIDFromArray;
                                }
                                mstrLastFolderID = mstrRelativeFolderPath;
                                // Only this back row records the current folder path in url.
                                dr["url"] = mstrRelativeFolderPath;
                                dr["preview_url"] = "pack://application:,,,/Resources/UserControl/Breadcrumb_back.PNG";
                                dr["Type"] = "FolderUp";
                                dr["is_virtual_folder"] = "false";
                                // Inserted at index 0 so the back row is the first row of the
                                // list.
                                mdtFinalList.Rows.InsertAt(dr, 0);
                            }
                        }
                    }
                }
                else
                {
                    // Folder-only path: a null folder table throws here, and the catch below logs
                    // it and returns the empty table.
                    CheckColumns(pdtFolderDatatable);
                    if (mstrRelativeFolderPath != string.Empty)
                    {
                        // Inside a folder, every row is marked Folder with the plain folder icon
                        // and a short date; at the root these columns are set by the icon switch
                        // below instead.
                        for (int k = 0; k < pdtFolderDatatable.Rows.Count; k++)
                        {
                            // Epoch seconds again; a blank updated_at throws and stops the list at
                            // the catch.
                            int timestamp = int.Parse(pdtFolderDatatable.Rows[k]["updated_at"].ToString());
                            DateTime dtFileDate = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(timestamp);
                            pdtFolderDatatable.Rows[k]["ModifiedDate"] = dtFileDate.ToShortDateString();
                            pdtFolderDatatable.Rows[k]["Type"] = "Folder";
							pdtFolderDatatable.Rows[k]["preview_url"] = "/BrisaTix;component/Resources/folder.PNG";
                        }
                    }
                    // Copy takes schema and data, so the edits made above are carried into the
                    // result.
                    mdtFinalList = pdtFolderDatatable.Copy();
                    // First page inside a folder: the back row goes on top and the icons set above
                    // stay.
                    if (mstrRelativeFolderPath != string.Empty && this.offsetValue == 1)
                    {
                        DataRow dr = mdtFinalList.NewRow();
                        dr["filename"] = "";
                        if (IsValueInDouble(mstrRelativeFolderPath))
                        {
                            dr["id"] = mstrLastFolderIDFromArray;
                            mstrLastFolderID = mstrRelativeFolderPath;
                        }
                        else
                        {
                            dr["id"] = "";
                            mstrLastFolderID = mstrRelativeFolderPath;
                        }
                        dr["preview_url"] = "pack://application:,,,/Resources/UserControl/Breadcrumb_back.PNG";
                        dr["Type"] = "FolderUp";
                        dr["is_virtual_folder"] = "false";
                        mdtFinalList.Rows.InsertAt(dr, 0);
                    }
                    else
                    {
                        // Root listings and later pages inside a folder take this path, and each
                        // row's icon is chosen from its id or folder relation, overwriting any
                        // icon set above.
                        mstrLastFolderID = mstrRelativeFolderPath;
                        string lstrID = string.Empty, lstrFolderRelation = string.Empty;
                        for (int k = 0; k < mdtFinalList.Rows.Count; k++)
                        {
                            mdtFinalList.Rows[k]["Type"] = "Folder";
                            lstrID = mdtFinalList.Rows[k]["id"].ToString().Trim().ToUpper();

                            // folder_rel is optional; without it only the row's id picks the icon.
                            if (mdtFinalList.Columns.Contains("folder_rel"))
                            {
                                lstrFolderRelation = mdtFinalList.Rows[k]["folder_rel"].ToString().Trim().ToUpper();
                            }
                            else
                            {
                                lstrFolderRelation = String.Empty;
                            }

                            if (lstrFolderRelation != string.Empty)
                            {
                                // A relation of R or CLOUD takes the place of the id in the
                                // switch, so a folder with id "123" and folder_rel "cloud" gets
                                // the cloud icon.
                                if (lstrFolderRelation == "R" || lstrFolderRelation.ToUpper() == "CLOUD")
                                {
                                    lstrID = lstrFolderRelation;
                                }
                            }

                            // Matched on the upper-cased, trimmed value. Named roots such as
                            // RECENT or SHARED get their own icons, and any other id gets the
                            // plain folder icon.
                            switch (lstrID)
                            {
                                case "CLOUD":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_cloud.png";
                                    break;
                                case "RECENT":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_recent.png";
                                    break;
                                case "SHARED":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_shared.png";
                                    break;
                                case "SHARED_WITH_ME":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_shared_with_me.png";
                                    break;
                                case "TINYTAKE":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_simpleshare.png";
                                    break;
                                case "GROUP":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_group.png";
                                    break;
                                case "PROJECT":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_project.png";
                                    break;
                                case "UPLOADED":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_uploaded.png";
                                    break;
                                case "VIEWED":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_viewed.png";
                                    break;
                                case "OWNED":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_owned.png";
                                    break;
                                case "OPPORTUNITY":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_opportunity.png";
                                    break;
                                case "INTRANET":

                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/fldr_intranet.png";
                                    break;
                                case "DEPARTMENT":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/fldr_dept.png";
                                    break;
                                case "R":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_myworkfolder.png";
                                    break;
                                case "PUBLIC_DRIVE":
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_simpleshare.png";
                                    break;
                                default:
                                    mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder.PNG";
                                    break;
                            }
                            // Checked after the switch, so any id starting with "-" (for example
                            // "-42") ends with the shared-with-me icon whatever the switch picked.
                            if (lstrID.StartsWith("-"))
                            {
                                mdtFinalList.Rows[k]["preview_url"] = "pack://application:,,,/Resources/folder_shared_with_me.png";
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("JSONConnector.cs -  GetFinalDataTable()  " + ex.Message, LoggingLevel.Info, null, true);
            }
            // Runs even after a caught error. Contains ignores case, so the "Size" column that
            // CheckColumns adds also triggers the conversion to decimal.
            if (mdtFinalList != null && mdtFinalList.Rows.Count > 0)
            {
                if (mdtFinalList.Columns.Contains("size"))
                {
                    UpdateColumnDataType(mdtFinalList);
                }
            }
            return mdtFinalList;
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of the requested
        /// type: the whole subtree under each child is searched before the next child. It returns
        /// null when none is found.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }

            return null;
        }

        /// <summary>
        /// MemoryStream.WriteTo writes the stream's whole contents, whatever its Position.
        /// </summary>
        private void SaveMemoryStream(MemoryStream ms, string FileName)
        {
            FileStream outStream = File.OpenWrite(FileName);
            ms.WriteTo(outStream);
            outStream.Flush();
            outStream.Close();
        }

        #region Setting the path

        /// <summary>
        /// mstrPath holds fields separated by '‡', with "%20" first turned into spaces. Field 0
        /// becomes the destination folder ID and field 3 its name, so "12‡a‡b‡My Docs" gives ID
        /// "12" and name "My Docs". A path with no '‡' throws in Substring, and one with fewer than
        /// four fields throws on the index.
        /// </summary>
        public void setDefaultDestinationPathToCurrent()
        {
            mstrPath = mstrPath.Replace("%20", " ");
            string lstrFolderPath = mstrPath.Substring(0, mstrPath.LastIndexOf('‡'));
            string[] lstrArrFolderDetails = Regex.Split(mstrPath, "‡");
            mstrDestinationFolderName = lstrArrFolderDetails[3];
            mstrDestinationFolderID = lstrArrFolderDetails[0];
        }

        /// <summary>
        /// Removes from memory the cached pages of folderID for the current site and sort settings,
        /// starting at this.offsetValue and going on through each later consecutive page. It does
        /// nothing when there is no document configuration, and savemSiteDictionary is not called
        /// here.
        /// </summary>
        public void removeDataFromCache(string folderID)
        {
            DocumentConfiguration objDoc = new DocumentConfiguration();
            Document objDocument = objDoc.GetDocumentDetails();
            string siteName = parentClass.CurrentSite.Name;
            if (objDocument != null)
            {
                if (NewSidePanel.mSiteDictionary.ContainsKey(siteName))
                {
                    mSiteDictionary.TryGetValue(siteName, out Dictionary<string, string> lFilefolderDictionary);

                    if (lFilefolderDictionary != null && lFilefolderDictionary.Count > 0)
                    {

                        // offsetValue must fit a 16-bit integer, or Convert.ToInt16 throws.
                        int intOffSetValue = Convert.ToInt16(this.offsetValue);
                        // The key is built the same way as in GetFenroDorList, so only entries
                        // cached under the current sort type and order are removed.
                        while (lFilefolderDictionary.ContainsKey(folderID + "#" + intOffSetValue + "#" + objDocument.sortType + "#" + objDocument.sortOrder))
                        {
                            lFilefolderDictionary.Remove(folderID + "#" + intOffSetValue + "#" + objDocument.sortType + "#" + objDocument.sortOrder);
                            intOffSetValue++;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
