/*
 * Drives an open-file dialog that lists documents from the FENRODOR repository or from third-party
 * repositories chosen in an accounts panel. On load it reads the ranked site list, picks the first
 * site and calls FetchOpenDialogData. That method runs FetchOpenDialougeData on a worker thread,
 * which queries OpenFileHelper, stores the table in mdtListViewItems and posts OpenDialogUI to the
 * dispatcher to bind the side panel and rebuild the breadcrumb. currentRepository, mobjSite,
 * mstrLastFolderID and mstrBreadCrumbFolder are the shared state the handlers read. Show*Account
 * methods run CollapseAll and then either show a login grid or start a fetch.
 */
#region NameSpaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

using SeldaTra;

using Newtonsoft.Json.Linq;

using OfficeConnectUI;
using OfficeConnectUI.MSOffice;

#endregion NameSpaces

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_OpenFile_MultiRepository.xaml
    /// </summary>
    public partial class UC_OpenFile_MultiRepository : System.Windows.Controls.UserControl
    {
        [DllImport("wininet.dll")]
        extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);

        #region Private Members

        private System.Windows.Controls.ProgressBar mobjProgressBar;

        /// <summary>
        /// Table currently bound to the side panel list. FetchOpenDialougeData fills it on a worker
        /// thread, while OpenDialogUI, the refresh handlers and the background refresh event
        /// replace it on the UI thread. Each replacement is followed by copying it into
        /// SidePanelControl.mdtFenroDorDocLib and the list's DataContext.
        /// </summary>
        public System.Data.DataTable mdtListViewItems;

        /// <summary>
        /// Signature of FetchOpenDialougeData, so it can be started asynchronously through
        /// BeginInvoke. For BOX, DROPBOX, SKYDRIVE and GOOGLEDOCS the userName and password slots
        /// carry token pairs joined with "|" instead of typed credentials.
        /// </summary>
        private delegate void FetchOpenDialogDatDelegate(string pstrSiteName, string userName = "", string password = "");

        /// <summary>
        /// Used to post OpenDialogUI back to the dispatcher once the worker has loaded
        /// mdtListViewItems.
        /// </summary>
        private delegate void OpenDialogUIDelegate();

        public delegate void UpdaterDelegate();

        /// <summary>
        /// Created in UserControl_Loaded, and every list load goes through it. Handlers copy
        /// mobjSite into its objSite before use because a fetch can replace mobjSite with a new
        /// instance.
        /// </summary>
        private OpenFileHelper mobjOpenFileHelper;

        public SeldaTra.SiteOffice mobjSite;

        private int mintSelectedIndex;

        /// <summary>
        /// Repository the list shows. Fetch* methods set it before starting the worker, and the
        /// worker compares it again after its slow call so it can drop results for a repository the
        /// user has since left.
        /// </summary>
        private RepositoryType _currentRepository;

        /// <summary>
        /// Becomes true after the first repository-info refresh for the current site, so reloading
        /// the same site does not query the supported repository list again; switching to another
        /// site always queries.
        /// </summary>
        private bool isLaunched;
        #endregion

        #region Public Members

        public RepositoryType currentRepository
        {
            get { return _currentRepository; }
            set { _currentRepository = value; }
        }

        public UC_OpenFile_MultiRepository OpenFileControl;
        /// <summary>
        /// Breadcrumb chain made of entries name + "&lt;_~_&gt;" + id, each followed by
        /// "&lt;_/_&gt;", for example "Docs&lt;_~_&gt;12&lt;_/_&gt;Q1&lt;_~_&gt;34&lt;_/_&gt;".
        /// CollapseAll and OpenDialogUI reset it to empty.
        /// </summary>
        public string mstrBreadCrumbFolder = string.Empty;
        /// <summary>
        /// Id of the folder currently listed; empty means the repository root. Refresh paths reload
        /// this folder, and the background refresh event applies an update only when its folder id
        /// equals this one after trimming.
        /// </summary>
        public string mstrLastFolderID = string.Empty;
        /// <summary>
        /// Sites read in UserControl_Loaded, sorted by ascending Rank; the element at index 0 is
        /// the one loaded first.
        /// </summary>
        public List<SeldaTra.SiteOffice> mstrSites = new List<SeldaTra.SiteOffice>();
        public static ArrayList mArrBreadCrumbFolderName = new ArrayList();

        /// <summary>
        /// Starts on the FENRODOR repository and makes the lstMangoSiteDocLib panel from the XAML
        /// the SidePanelControl. The panel gets a back reference to this control so it can call
        /// into it.
        /// </summary>
        public UC_OpenFile_MultiRepository()
        {
            InitializeComponent();
            currentRepository = RepositoryType.FENRODOR;
            mSidePanelControl = lstMangoSiteDocLib;
            lstMangoSiteDocLib.objUCOpenFileControl = this;
            lstMangoSiteDocLib.objOfficeApplication = objOfficeApplication;
        }

        #endregion

        #region Properties

        public string Cookies { get; set; }

        private OpenFile mobjOpenFile;

        public OpenFile objOpenFile
        {
            get { return mobjOpenFile; }
            set { mobjOpenFile = value; }
        }

        private OfficeDocument mobjOfficeDoc;

        public OfficeDocument OfficeDoc
        {
            get { return mobjOfficeDoc; }
            set { mobjOfficeDoc = value; }
        }

        private UC_SidePanel mSidePanelControl;

        public UC_SidePanel SidePanelControl
        {
            get { return mSidePanelControl; }
            set { mSidePanelControl = value; }
        }

        private OfficeApplication mOfficeApplication;

        public OfficeApplication objOfficeApplication
        {
            get { return mOfficeApplication; }
            set { mOfficeApplication = value; }
        }

        #endregion Properties

        #region Public Methods

        #endregion

        #region Events

        /// <summary>
        /// When true, the next UserControl_SizeChanged resizes the name column even if the dialog
        /// is at its minimum width, then clears the flag.
        /// </summary>
        public bool mblnIsSearchCloseClicked = false;

        #endregion Events

        #region EventsHandler

        /// <summary>
        /// this event is for open button in progress bar
        /// or depending upon the first item click here we will launch the
        /// file or open the folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // Gives the side panel's selection to OpenFileHelper.OpenFile together with the
            // dispatcher. The hosting window is then closed only if the selected row's
            // is_virtual_folder value is empty; a virtual folder keeps the dialog open so its
            // contents can be browsed.
            try
            {
                // The index and table are captured before OpenFile runs. With no selection the
                // index is -1, the row lookup at the is_virtual_folder check throws, the catch
                // logs it, and the window stays open.
                int selectedIndex = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;

                DataTable dt = SidePanelControl.mdtFenroDorDocLib;

                // The helper gets the current application and site again because mobjSite can be
                // replaced by a site switch after Loaded.
                mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;

                mobjOpenFileHelper.objSite = mobjSite;

                mobjOpenFileHelper.OpenFile(SidePanelControl, Dispatcher);

                if (dt.Rows[selectedIndex]["is_virtual_folder"].ToString() == "")
                {
                    CloseParentWindow();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.btnOpen_Click" + ex.Message, LoggingLevel.Critical, null, true);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CloseParentWindow();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.btnCancel_Click" + ex.Message, LoggingLevel.Critical, null, true);
            }
        }

        /// <summary>
        /// Walks up the logical tree until it meets a Window and closes it. Returns true when the
        /// walk finishes, even if no Window was found, and returns false only when an exception was
        /// logged.
        /// </summary>
        public bool CloseParentWindow()
        {
            bool result = false;

            try
            {
                DependencyObject parent = Parent;
                // The walk starts one level above Parent, so the direct parent is never tested as
                // the Window itself.
                parent = LogicalTreeHelper.GetParent(parent);

                while (parent != null && !(parent is System.Windows.Window))
                {
                    parent = LogicalTreeHelper.GetParent(parent);
                }

                Window window = parent as Window;
                if (window != null)
                {
                    window.Close();
                }
                result = true;
                return result;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.CloseParentWindow()" + ex.Message, LoggingLevel.Critical, null, true);
                return result;
            }
        }

        /// <summary>
        /// Updates mstrBreadCrumbFolder according to pstrEventName, then measures how many entries
        /// fit the window and asks BreadCrumb to draw them into Panel_Breadcrumb. BREADCRUMB
        /// replaces the chain with pstrFolderName, so callers pass an already formatted chain.
        /// FOLDERUP drops the last entry, and WINDOWRESIZED keeps the chain and only redraws it.
        /// Any other event appends pstrFolderName and pstrFolderID as a new entry.
        /// </summary>
        public void CreateBreadCrumb(string pstrFolderName, string pstrFolderID, string pstrEventName)
        {
            try
            {
                BreadCrumb lobjBreadcrumb = new BreadCrumb(SidePanelControl);
                if (pstrEventName == "BREADCRUMB")
                {
                    mstrBreadCrumbFolder = "";
                    mstrBreadCrumbFolder = pstrFolderName;
                }
                else if (pstrEventName == "FOLDERUP")
                {
                    // Splitting a chain that ends in a separator gives an empty last element, so
                    // Length - 2 stops before the last real entry. Example:
                    // "A<_~_>1<_/_>B<_~_>2<_/_>" splits into three parts, j runs only for 0, and
                    // the result is "A<_~_>1<_/_>". An empty chain splits into one part and stays
                    // empty.
                    string[] FolderChain = System.Text.RegularExpressions.Regex.Split(mstrBreadCrumbFolder, "<_/_>");
                    string lstrNewBreadCrumb = string.Empty;
                    for (int j = 0; j < FolderChain.Length - 2; j++)
                    {
                        lstrNewBreadCrumb = lstrNewBreadCrumb + FolderChain[j].ToString() + "<_/_>";
                    }
                    mstrBreadCrumbFolder = lstrNewBreadCrumb;
                }
                else if (pstrEventName == "WINDOWRESIZED")
                {
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder;
                }
                else
                {
                    // Example: folder "Q1" with id "34" appends "Q1<_~_>34<_/_>" to the chain.
                    string lstrNewFolder = pstrFolderName + "<_~_>" + pstrFolderID;
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder + lstrNewFolder + "<_/_>";
                }

                string[] lstrTempFolderName = System.Text.RegularExpressions.Regex.Split(mstrBreadCrumbFolder, "<_/_>");
                int childWindow = 0;
                // Throws if the grandparent in the logical tree is not a Window; the catch below
                // then logs the error and nothing is drawn.
                double parentWindow = GetParentWindowWidth();
                UC_BreadcrumbActiveLink lobjHomeBreadcrumb = null;
                int i = 0;
                double itemWidth = 0;

                // Walks from the innermost entry (Length - 2 skips the empty tail) back to the
                // root and estimates 7 units per character. Entries are counted in i while the
                // running width stays within parentWindow - 75. Once the sum passes that limit,
                // every remaining outer entry counts in childWindow, because the sum only grows.
                // Example: width 400 gives a limit of 325; names of 30, 10 and 8 characters add up
                // to 210, 280 and 336, so i = 2 and childWindow = 1.
                for (int mi = lstrTempFolderName.Length - 2; mi >= 0; mi--)
                {
                    string breadcrumb1;
                    lobjHomeBreadcrumb = new UC_BreadcrumbActiveLink();
                    breadcrumb1 = lstrTempFolderName[mi].ToString();
                    string[] breadcrumbTextArray;
                    breadcrumbTextArray = System.Text.RegularExpressions.Regex.Split(breadcrumb1, "<_~_>");
                    lobjHomeBreadcrumb.txtBreadcrumbactiveLink.Text = breadcrumbTextArray[0].ToString();
                    var itemsCountInString = (Convert.ToDouble(breadcrumbTextArray[0].Length) * 7);
                    itemWidth = itemWidth + itemsCountInString;
                    if (itemWidth > parentWindow - 75)
                    {
                        childWindow++;
                    }
                    else
                    {
                        i++;
                    }
                }

                // The overflow arrow is shown only when at least one outer entry did not fit.
                if (childWindow > 0)
                {
                    imgBreadCrumbArrow.Visibility = Visibility.Visible;
                }
                else
                {
                    imgBreadCrumbArrow.Visibility = Visibility.Collapsed;
                }
                // BreadCrumb receives the full chain plus both counts: i entries that fit and
                // childWindow entries that overflow.
                lobjBreadcrumb.CreateBreadCrumb(this, Panel_Breadcrumb, pstrFolderID, mstrBreadCrumbFolder, childWindow, i);
                itemWidth = 0;
                i = 0;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.CreateBreadCrumb_" + ex.Message, LoggingLevel.Critical, null, true);
            }
        }

        /// <summary>
        /// Returns the declared Width of the Window two levels up the logical tree (Parent, then
        /// its logical parent). That Window must exist; otherwise window is null and reading Width
        /// throws.
        /// </summary>
        public double GetParentWindowWidth()
        {
            System.Windows.DependencyObject parent = this.Parent;
            parent = LogicalTreeHelper.GetParent(parent);
            Window window = parent as Window;
            double parentsWidth = Convert.ToDouble(window.Width);
            return parentsWidth;
        }

        /// <summary>
        /// On the loaded event of the User control, we create the required instance of helper class
        /// for managing the UI and back end.
        /// After that we update the controls.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The wait cursors and the disabled refresh image stay until OpenDialogUI's finally
            // block restores them after the fetch.
            objOpenFile.Cursor = Cursors.Wait;
            imgRefresh.IsEnabled = false;
            imgRefresh.Cursor = System.Windows.Input.Cursors.Wait;
            // Static counter shared by all instances. When this increment brings it to 2, the
            // check below resets it to 0 and returns at once. That early return also skips the
            // RefreshEvent subscription and focusing Open.
            Helper.mintIsOpenDialogCalled++;
            // The helper is created here, before any fetch, so later handlers can assume
            // mobjOpenFileHelper is set.
            mobjOpenFileHelper = new OpenFileHelper(objOpenFile, null, null, this, null, null);
            mobjOpenFileHelper.SidePanelControl = lstMangoSiteDocLib;
            mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
            txtSearch.objOfficeApplication = objOfficeApplication;

            // AccountsControl binds to this control, and the search box and overflow arrow get
            // back references so they can drive it.
            AccountsControl.DataContext = this;
            imgBreadCrumbArrow.objUCOpenFileControl = this;
            txtSearch.objUCOpenFile = this;
            imgBreadCrumbArrow.objSidePanel = lstMangoSiteDocLib;

            try
            {
                if (Helper.mintIsOpenDialogCalled == 2)
                {
                    Helper.mintIsOpenDialogCalled = 0;
                    return;
                }

                // The remembered last folder is cleared on every full load, so OpenDialogUI starts
                // at the root and does not rebuild a breadcrumb from it.
                if (mobjOfficeDoc != null && mobjOfficeDoc.mobjProperties != null)
                {
                    mobjOfficeDoc.mobjProperties.LastFolderPath = string.Empty;
                    mobjOfficeDoc.mobjProperties.LastFolderID = string.Empty;
                }

                FenroDorSites objMMSites = new FenroDorSites();
                mstrSites = objMMSites.FillSiteCombo();
                // Lowest Rank first; the first element becomes the default site.
                mstrSites = mstrSites.OrderBy((site) => site.Rank).ToList();

                if (mstrSites.Count > 0)
                {
                    // Each site name gets an empty entry in Connector.mSiteDictionary if it has
                    // none; existing entries are kept.
                    for (int icount = 0; icount < mstrSites.Count; icount++)
                    {
                        if (!Connector.mSiteDictionary.ContainsKey(mstrSites[icount].Name))
                        {
                            Connector.mSiteDictionary.Add(Convert.ToString(mstrSites[icount].Name), new Dictionary<string, string>());
                        }
                    }

                    // Set before FetchOpenDialogData, so FetchOpenDialougeData sees a matching
                    // site name and refreshes repository info only once, through isLaunched.
                    mobjSite = mstrSites[0];

                    UpdateAccounts(mstrSites[0]);

                    FetchOpenDialogData(mstrSites[0].Name, "", "");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  UserControl_Loaded " + ex.Message, LoggingLevel.Critical, null, true);
            }
            finally
            {
                if (Helper.mintIsOpenDialogCalled == 2)
                {
                    Helper.mintIsOpenDialogCalled = 0;
                }
            }
            // Subscribed on each completed load and removed in UserControl_Unloaded; the handler
            // moves its own work to the UI thread.
            Connector.mobjBackgroundManager.RefreshEvent += mobjBackgroundManager_RefreshEvent;

            btnOpen.Focus();
        }

        /// <summary>
        /// Shows an account entry for each repository type whose ID on the site is non-empty and
        /// hides the others. The checks use ==, so a null ID counts as present.
        /// UpdateRepositoryInfo calls this again on the UI thread after reloading the IDs.
        /// </summary>
        private void UpdateAccounts(SiteOffice site)
        {
            if (site.BoxNetID == String.Empty)
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.BOX, false);
            }
            else
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.BOX, true);
            }

            if (site.DropBoxID == String.Empty)
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.DROPBOX, false);
            }
            else
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.DROPBOX, true);
            }

            if (site.GoogleDocsID == String.Empty)
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.GOOGLEDOCS, false);
            }
            else
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.GOOGLEDOCS, true);
            }

            if (site.Office365ID == String.Empty)
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.OFFICE365, false);
            }
            else
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.OFFICE365, true);
            }

            if (site.SkyDriveID == String.Empty)
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.SKYDRIVE, false);
            }
            else
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.SKYDRIVE, true);
            }

            if (site.SharePointID == String.Empty)
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.SHAREPOINT, false);
            }
            else
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.SHAREPOINT, true);
            }

            if (site.WindowsServerID == String.Empty)
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.WINDOWSSERVER, false);
            }
            else
            {
                AccountsControl.ChangeAccountVisibility(RepositoryType.WINDOWSSERVER, true);
            }
        }

        /// <summary>
        /// On refresh of the background manager, we must update the datatable of the
        /// the user control.
        /// For that we check if its for the current folder we load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pstrFolderID"></param>
        /// <param name="pdtList"></param>
        public void mobjBackgroundManager_RefreshEvent(object sender, string pstrFolderID, DataTable pdtList)
        {
            // Raised by the shared background manager, so all work is posted to the dispatcher.
            // The update applies only while FENRODOR is shown and pstrFolderID matches
            // mstrLastFolderID after trimming; other updates are dropped. A root table is bound as
            // delivered, any other folder is first sorted by SetDefaultSorting, and the previously
            // selected row is selected again by id, ignoring case.
            this.Dispatcher.BeginInvoke(new UpdaterDelegate(() =>
                {
                    if (currentRepository == RepositoryType.FENRODOR)
                    {
                        string lstrSelectedItemID = string.Empty;
                        int selectedIndex = 0;
                        DataTable dtTemp = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                        selectedIndex = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                        // The id is captured before rebinding because SelectedIndex refers to rows
                        // of the old table.
                        if (selectedIndex != -1)
                        {
                            lstrSelectedItemID = dtTemp.Rows[selectedIndex]["id"].ToString();
                        }

                        if (mstrLastFolderID != null && mstrLastFolderID.Trim() == pstrFolderID.Trim())
                        {
                            if (pstrFolderID.Trim() == string.Empty)
                            {
                                mdtListViewItems = pdtList;
                            }
                            else
                            {
                                mdtListViewItems = pdtList;
                                mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(mdtListViewItems);
                            }
                            SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                            SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                            dtTemp = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                            // Items are matched to table rows by position, so the list must show
                            // the rows in table order. If no row has the old id, nothing is
                            // reselected. With no prior selection the search id is empty, so only
                            // a row with an empty id could match.
                            for (int i = 0; i < SidePanelControl.lstFenroDorSiteDocLib.Items.Count; i++)
                            {
                                if (lstrSelectedItemID.ToUpper() == dtTemp.Rows[i]["id"].ToString().ToUpper())
                                {
                                    SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = i;
                                    SidePanelControl.SetColumnWidth();
                                    break;
                                }
                            }
                        }
                    }
                }), null);
        }

        /// <summary>
        /// Public entry for loading a site. It sets wait cursors on the calling UI thread, starts
        /// FetchOpenDialougeData on a thread-pool thread through the delegate's BeginInvoke, and
        /// returns at once. OpenDialogUI or the worker's error action resets the cursors later.
        /// </summary>
        public void FetchOpenDialogData(string lstrSiteName, string userName = "", string password = "")
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            objOpenFile.Cursor = System.Windows.Input.Cursors.Wait;
            FetchOpenDialogDatDelegate worker = new FetchOpenDialogDatDelegate(FetchOpenDialougeData);
            worker.BeginInvoke(lstrSiteName, userName, password, null, null);
        }

        /// <summary>
        /// Runs on a new STA thread so the network call does not block the UI. It asks the site for
        /// its supported repository list with the site's cookies and parses the JSON. When that
        /// gives rows, every repository ID is cleared first, so types missing from the response end
        /// up hidden. Each row's type then fills its ID and credentials; unknown types are ignored,
        /// and a later row of the same type overwrites an earlier one. Finally the site is marked
        /// refreshed and saved, and UpdateAccounts is posted to the dispatcher.
        /// </summary>
        private void UpdateRepositoryInfo(SiteOffice site)
        {
            Thread thread = new Thread(delegate()
            {
                try
                {
                Connector objConnector = new Connector(site.URL.Trim());
                string result = objConnector.GetSupportedRepositoryList(site.Cookies, site.URL.Trim());
                if (!string.IsNullOrEmpty(result))
                {
                    DataTable dt = objConnector.GetDataFromJSON(result);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        site.BoxNetID = string.Empty;
                        site.DropBoxID = string.Empty;
                        site.GoogleDocsID = string.Empty;
                        site.Office365ID = string.Empty;
                        site.SharePointID = string.Empty;
                        site.SkyDriveClientID = string.Empty;
                        site.SkyDriveID = string.Empty;
                        site.WindowsServerID = string.Empty;
                        // If either column is missing, the cleared IDs stay only on this in-memory
                        // site: nothing is saved and the accounts panel is not updated.
                        if (dt.Columns.Contains("id") && dt.Columns.Contains("type"))
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string type = dt.Rows[i]["type"].ToString();
                                string id = dt.Rows[i]["id"].ToString();
                                if (type == "Box")
                                {
                                    site.BoxNetID = id;
                                    // Type-specific columns such as client_id are read without a
                                    // check. A missing column throws, the catch below logs it, and
                                    // the site is left unsaved.
                                    site.BoxClientId = dt.Rows[i]["client_id"].ToString();
                                    site.BoxsecretKey = dt.Rows[i]["client_secret_key"].ToString();
                                }
                                else if (type == "DropBox")
                                {
                                    site.DropBoxID = id;
                                    site.DropBoxAppKey = dt.Rows[i]["app_key"].ToString();
                                    site.DropBoxAppSecretKey = dt.Rows[i]["app_secret"].ToString();
                                }
                                else if (type == "Office365")
                                {
                                    site.Office365ID = id;
                                }
                                else if (type == "GoogleDocs")
                                {
                                    site.GoogleDocsID = id;
                                    site.GoogleDriveClientID = dt.Rows[i]["client_id"].ToString();
                                    site.GoogleDriveClientSecretKey = dt.Rows[i]["client_secret_key"].ToString();
                                    site.GoogleDriveRedirectURL = dt.Rows[i]["redirect_urls"].ToString();
                                }
                                else if (type == "SkyDrive")
                                {
                                    site.SkyDriveID = id;
                                    site.SkyDriveClientID = dt.Rows[i]["client_id"].ToString();
                                    site.SkyDriveClientSecretKey = dt.Rows[i]["client_secret_key"].ToString();
                                }
                                else if (type == "SharePoint")
                                {
                                    site.SharePointID = id;
                                }
                                else if (type == "WindowsFileServer")
                                {
                                    site.WindowsServerID = id;
                                }
                            }
                            site.IsRefreshed = true;
                            SaveSite(site);
                            Action action = (() =>
                                    { UpdateAccounts(site); }
                                );
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, action);
                        }
                    }
                }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_OpenFile.cs -  UpdateRepositoryInfo " + ex.Message, LoggingLevel.Critical, null, true);
                }
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// This method will fetch the filled instance of open file dialog.
        /// It will take the site name as parameter.
        /// Using the helper class we will fetch all the data from the backend.
        /// </summary>
        /// <param name="pstrSiteName"></param>
        private void FetchOpenDialougeData(string pstrSiteName, string userName = "", string password = "")
        {
            // Worker body started by FetchOpenDialogData; it runs off the UI thread. It resolves
            // the site by name, refreshes its repository info when needed, and gives the site to
            // the side panel and the helper. It then loads the root list: FENRODOR through the
            // event-style helper call, other types through the repository-ID call with the given
            // credentials or tokens. The result goes to mdtListViewItems, and the UI is changed
            // only through Dispatcher.BeginInvoke.
            SiteOffice site = new SiteOffice();
            FenroDorSites objFenroDorSite = new FenroDorSites();
            mdtListViewItems = new DataTable();
            imgBreadCrumbArrow.objOpenFileHelper = mobjOpenFileHelper;
            try
            {
                site = objFenroDorSite.GetSiteURLdetails(pstrSiteName);

                // Repository info is reloaded when there was no site yet, when the name differs,
                // or the first time the same site is loaded; after that, isLaunched blocks reloads
                // of the same site.
                if (mobjSite != null)
                {
                    if (mobjSite.Name != site.Name)
                    {
                        UpdateRepositoryInfo(site);
                    }
                    else
                    {
                        if (!isLaunched)
                        {
                            UpdateRepositoryInfo(site);
                            isLaunched = true;
                        }
                    }
                }
                else
                {
                    UpdateRepositoryInfo(site);
                }
                mobjSite = site;

                string lstrEvent = "COMBOBOX_SELECTIONCHANGED";
                // The side panel and the helper receive the same site instance, so later OpenFile
                // and list calls use this site.
                SidePanelControl.objSite = mobjSite;
                mobjOpenFileHelper.objSite = mobjSite;
                mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                mobjOpenFileHelper.mobjUCOpenFile = this;

                // All three FENRODOR branches load the root (empty folder id) with the
                // COMBOBOX_SELECTIONCHANGED event. They differ only in whether mstrLastFolderID is
                // reset, which is skipped when an OfficeDoc is present without properties.
                if (currentRepository == RepositoryType.FENRODOR)
                {
                    if (OfficeDoc != null)
                    {
                        if (OfficeDoc.mobjProperties != null)
                        {
                            mstrLastFolderID = string.Empty;
                            mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, lstrEvent, false);
                        }
                        else
                        {
                            mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, lstrEvent, false);
                        }
                    }
                    else
                    {
                        mstrLastFolderID = string.Empty;
                        mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, lstrEvent, false);
                    }
                }
                else //3rd party account type
                {
                    // currentRepository is captured before the slow call. If the user switches
                    // repository while it runs, the result is dropped and nothing is posted, so
                    // only the newer fetch updates the list.
                    RepositoryType tmpType = currentRepository;
                    DataTable tmpTable = mobjOpenFileHelper.GetListViewData(userName, password, mobjSite.GetRepositoryID(tmpType), false, string.Empty);
                    if (tmpType == currentRepository)
                    {
                        mdtListViewItems = tmpTable;
                    }
                    else
                    {
                        return;
                    }

                    // An error result is a null table, a table with an empty name, or a table
                    // named "error". Its status and message are read only when it has rows and
                    // both columns.
                    if (mdtListViewItems == null || mdtListViewItems.TableName == "" || mdtListViewItems.TableName == "error")
                    {
                        string errorcode = string.Empty;
                        string message = string.Empty;
                        if (mdtListViewItems != null && mdtListViewItems.TableName == "error" && mdtListViewItems.Rows.Count > 0 && mdtListViewItems.Columns.Contains("status") && mdtListViewItems.Columns.Contains("message"))
                        {
                            errorcode = mdtListViewItems.Rows[0]["status"].ToString();
                            message = mdtListViewItems.Rows[0]["message"].ToString();
                        }

                        Action action = (() =>
                                {
                                    // A message box appears unless the status is "401" or the
                                    // message is empty. In every case the cursors are reset and
                                    // ShowAccount with isError true shows that repository's login
                                    // grid. Example: status "401" goes straight to the login grid
                                    // without a message.
                                    if (errorcode != "401" && message != string.Empty)
                                    {
                                        System.Windows.MessageBox.Show(message, "ERROR");
                                    }
                                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
                                    objOpenFile.Cursor = System.Windows.Input.Cursors.Arrow;
                                    ShowAccount(currentRepository, true);
                                }
                            );

                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, action);

                        return;
                    }
                    else
                    {
                        // A successful load marks the repository enabled on the site and saves the
                        // site once. After that, its Show*Account method fetches directly instead
                        // of showing the login grid.
                        if (currentRepository == RepositoryType.BOX)
                        {
                            if (!mobjSite.IsBoxEnabled)
                            {
                                mobjSite.IsBoxEnabled = true;
                                SaveSite(mobjSite);
                            }
                        }
                        else if (currentRepository == RepositoryType.DROPBOX)
                        {
                            if (!mobjSite.IsDropBoxEnabled)
                            {
                                mobjSite.IsDropBoxEnabled = true;
                                SaveSite(mobjSite);
                            }
                        }
                        else if (currentRepository == RepositoryType.OFFICE365)
                        {
                            if (!mobjSite.IsOffice365Enabled)
                            {
                                mobjSite.IsOffice365Enabled = true;
                                SaveSite(mobjSite);
                            }
                        }
                        else if (currentRepository == RepositoryType.GOOGLEDOCS)
                        {
                            if (!mobjSite.IsGoogleDocsEnabled)
                            {
                                mobjSite.IsGoogleDocsEnabled = true;
                                SaveSite(mobjSite);
                            }
                        }
                        else if (currentRepository == RepositoryType.SHAREPOINT)
                        {
                            if (!mobjSite.IsSharePointEnabled)
                            {
                                mobjSite.IsSharePointEnabled = true;
                                SaveSite(mobjSite);
                            }
                        }
                        else if (currentRepository == RepositoryType.WINDOWSSERVER)
                        {
                            if (!mobjSite.IsWindowsServerEnabled)
                            {
                                mobjSite.IsWindowsServerEnabled = true;
                                SaveSite(mobjSite);
                            }
                        }
                        else if (currentRepository == RepositoryType.SKYDRIVE)
                        {
                            if (!mobjSite.IsSkyDriveEnabled)
                            {
                                mobjSite.IsSkyDriveEnabled = true;
                                SaveSite(mobjSite);
                            }
                        }
                    }
                }

                // Reached after a FENRODOR load or a successful third-party load; OpenDialogUI
                // then binds mdtListViewItems on the UI thread.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new OpenDialogUIDelegate(this.OpenDialogUI));
                return;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  FetchOpenDialougeData " + ex.Message, LoggingLevel.Critical, null, true);
            }
        }

        /// <summary>
        /// Runs on the UI thread after a fetch. It prepares mdtListViewItems with
        /// SetListViewHeaderProperty, passing the document's LastFolderID only when the document
        /// belongs to the current site, then sorts the table and binds it to the side panel. It
        /// also clears old breadcrumb links, rebuilds or resets the breadcrumb, and shows the file
        /// grid. The finally block restores the cursors and re-enables the refresh image that was
        /// disabled during load.
        /// </summary>
        private void OpenDialogUI()
        {
            try
            {
                if (OfficeDoc != null)
                {
                    if (OfficeDoc.mobjProperties != null)
                    {
                        // Site names are compared trimmed and upper-cased, so "Main " and "main"
                        // match.
                        if (OfficeDoc.mobjProperties.objSite.Name.Trim().ToUpper() == mobjSite.Name.Trim().ToUpper())
                        {
                            mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, OfficeDoc.mobjProperties.LastFolderID);
                            mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(mdtListViewItems);
                        }
                        else
                        {
                            mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, String.Empty);
                        }
                    }
                    else
                    {
                        mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, String.Empty);
                    }
                }
                else
                {
                    mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, String.Empty);
                }

                // Third-party lists are sorted by the name column's binding path while
                // mgvlastColumnSorted is null. A last-sorted header whose text is only its type
                // name (GRIDVIEWCOLUMNHEADER) is treated the same way. Otherwise SetDefaultSorting
                // is applied.
                if (currentRepository != RepositoryType.FENRODOR)
                {
                    if (SidePanelControl.mgvlastColumnSorted == null)
                    {
                        Binding bind = (Binding)SidePanelControl.gvcName.DisplayMemberBinding;
                        mdtListViewItems = SidePanelControl.GetSortedList((bind).Path.Path, mdtListViewItems, string.Empty);
                    }
                    else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().ToUpper() == "SYSTEM.WINDOWS.CONTROLS.GRIDVIEWCOLUMNHEADER")
                    {
                        Binding bind = (Binding)SidePanelControl.gvcName.DisplayMemberBinding;
                        mdtListViewItems = SidePanelControl.GetSortedList((bind).Path.Path, mdtListViewItems, string.Empty);
                    }
                    else
                    {
                        mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(mdtListViewItems);
                    }
                }

                // Both the panel's table field and the list's DataContext are set, because other
                // handlers read row data from either one.
                SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;

                // The first three children of Panel_Breadcrumb are the fixed arrow, folder and
                // arrow images from the XAML; everything after them is a breadcrumb link.
                // RemoveRange removes up to 100 of them.
                Panel_Breadcrumb.Children.RemoveRange(3, 100);
                SidePanelControl.SetColumnWidth();
                // The breadcrumb is rebuilt from LastFolderPath only when the document's site
                // matches and LastFolderID is set. Every other case empties the chain and hides
                // the overflow arrow.
                if (OfficeDoc != null)
                {
                    if (OfficeDoc.mobjProperties == null)
                    {
                        mstrBreadCrumbFolder = string.Empty;
                        if (imgBreadCrumbArrow.Visibility == Visibility.Visible)
                        {
                            imgBreadCrumbArrow.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        if (OfficeDoc.mobjProperties.objSite.Name.Trim().ToUpper() == mobjSite.Name.Trim().ToUpper())
                        {
                            if (OfficeDoc.mobjProperties.LastFolderID != string.Empty)
                                CreateBreadCrumb(OfficeDoc.mobjProperties.LastFolderPath, "", "BREADCRUMB");
                        }
                        else
                        {
                            mstrBreadCrumbFolder = string.Empty;
                            if (imgBreadCrumbArrow.Visibility == Visibility.Visible)
                            {
                                imgBreadCrumbArrow.Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }
                else
                {
                    mstrBreadCrumbFolder = string.Empty;
                    if (imgBreadCrumbArrow.Visibility == Visibility.Visible)
                    {
                        imgBreadCrumbArrow.Visibility = Visibility.Hidden;
                    }
                }

                // ShowAccount() runs CollapseAll, which resets mstrLastFolderID and
                // mstrBreadCrumbFolder, and then shows the file grid and enables Open.
                ShowAccount();

                btnOpen.Focus();
                return;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  OpenDialogUI " + ex.Message, LoggingLevel.Critical, null, true);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
                objOpenFile.Cursor = Cursors.Arrow;

                imgRefresh.IsEnabled = true;
                imgRefresh.Cursor = System.Windows.Input.Cursors.Hand;

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Reloads the current FENRODOR folder, or the root when mstrLastFolderID is empty, with
        /// the helper's third argument true. It then rebinds the side panel and selects the
        /// previously selected item again by id, ignoring case. Only non-root folders get
        /// SetDefaultSorting. It touches the list directly, so it must run on the UI thread.
        /// </summary>
        public void SetListViewData()
        {
            try
            {
                string lstrSelectedItemID = string.Empty;
                int selectedIndex = 0;

                mobjOpenFileHelper.objSite = mobjSite;

                DataTable dt = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                selectedIndex = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                if (selectedIndex != -1)
                {
                    lstrSelectedItemID = dt.Rows[selectedIndex]["id"].ToString();
                }
                if (mstrLastFolderID != string.Empty)
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(mstrLastFolderID.Trim(), string.Empty, true);
                    mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(mdtListViewItems);
                }
                else
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, string.Empty, true);
                }

                SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                dt = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                for (int i = 0; i < SidePanelControl.lstFenroDorSiteDocLib.Items.Count; i++)
                {
                    if (lstrSelectedItemID.ToUpper() == dt.Rows[i]["id"].ToString().ToUpper())
                    {
                        SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = i;
                        SidePanelControl.SetColumnWidth();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Open.cs -  SetListViewData " + ex.Message, LoggingLevel.Critical, null, true);
            }
        }

        private void cmbSiteName_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reloads the current folder synchronously on the UI thread. FENRODOR uses the same calls
        /// as SetListViewData but does not restore the selection. Third-party repositories reload
        /// mstrLastFolderID through the repository-ID call without credentials, stop early when
        /// ValidateDocList reports a 401, and otherwise sort as OpenDialogUI does. The finally
        /// block resizes columns and resets the cursor, even after the early return.
        /// </summary>
        private void imgRefresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                mobjOpenFileHelper.objSite = mobjSite;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                if (currentRepository == RepositoryType.FENRODOR)
                {
                    if (mstrLastFolderID != string.Empty)
                    {
                        mdtListViewItems = mobjOpenFileHelper.GetListViewData(mstrLastFolderID.Trim(), string.Empty, true);
                        mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(mdtListViewItems);
                        SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                        SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                    }
                    else
                    {
                        mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, string.Empty, true);
                        SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                        SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                    }
                }
                else
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(String.Empty, String.Empty, mobjSite.GetRepositoryID(currentRepository), false, mstrLastFolderID.Trim());
                    if (!ValidateDocList(mdtListViewItems))
                    {
                        return;
                    }
                    if (SidePanelControl.mgvlastColumnSorted == null)
                    {
                        Binding bind = (Binding)SidePanelControl.gvcName.DisplayMemberBinding;
                        mdtListViewItems = SidePanelControl.GetSortedList((bind).Path.Path, mdtListViewItems, string.Empty);
                    }
                    else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper() == "SYSTEM.WINDOWS.CONTROLS.GRIDVIEWCOLUMNHEADER")
                    {
                        Binding bind = (Binding)SidePanelControl.gvcName.DisplayMemberBinding;
                        mdtListViewItems = SidePanelControl.GetSortedList((bind).Path.Path, mdtListViewItems, string.Empty);
                    }
                    else
                    {
                        mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(mdtListViewItems);
                    }

                    SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  imgRefresh_MouseLeftButtonUp() - " + ex.Message, LoggingLevel.Critical, null, true);
            }
            finally
            {
                SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Handles a pick from the breadcrumb overflow list. Each item's DataContext holds a name
        /// part and an id joined by "&lt;_~~_&gt;". The id part loads and sorts that folder. The
        /// name part goes to CreateBreadCrumb as a BREADCRUMB event, which makes it the whole new
        /// chain, so it must already be in chain format.
        /// </summary>
        private void lbBreadcrumbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                ListBox lstBreadcrumbList = (ListBox)sender;
                if (lstBreadcrumbList.SelectedItem != null)
                {
                    ListBoxItem item = (ListBoxItem)lstBreadcrumbList.SelectedItem;

                    string FolderID = (string)item.DataContext;
                    string[] aryFolderID;
                    // A DataContext without the separator yields one element, so reading index 1
                    // throws and the catch logs it.
                    aryFolderID = System.Text.RegularExpressions.Regex.Split(FolderID, "<_~~_>");
                    DataTable dt = new DataTable();
                    dt = mobjOpenFileHelper.GetListViewData(aryFolderID[1].ToString(), "", false);
                    mobjOpenFileHelper.SidePanelControl = lstMangoSiteDocLib;
                    dt = mobjOpenFileHelper.SetDefaultSorting(dt);
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = dt;
                    SidePanelControl.mdtFenroDorDocLib = dt;
                    CreateBreadCrumb(aryFolderID[0].ToString(), aryFolderID[1].ToString(), "BREADCRUMB");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  lbBreadcrumbList_SelectionChanged() " + ex.Message, LoggingLevel.Critical, null, true);
            }
            finally
            {
                SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Sizes the list columns as fixed shares of ActualWidth minus 10: 5%, 40%, 12%, 18% and
        /// 13%. Example: ActualWidth 810 gives 40, 320, 96, 144 and 104. Columns 2 to 4 are resized
        /// only while their width is non-zero, so a column set to 0 stays hidden. Column 1 is
        /// resized only when the dialog is wider than its minimum width, or once after
        /// mblnIsSearchCloseClicked was set. The list must have at least five columns.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            lstMangoSiteDocLib.lstFileview.Columns[0].Width = ((this.ActualWidth - 10) * 5) / 100;

            if (lstMangoSiteDocLib.objOpenFile != null && lstMangoSiteDocLib.objOpenFile.Width > lstMangoSiteDocLib.objOpenFile.MinWidth)
            {
                lstMangoSiteDocLib.lstFileview.Columns[1].Width = ((this.ActualWidth - 10) * 40) / 100;
            }

            if (mblnIsSearchCloseClicked)
            {
                mblnIsSearchCloseClicked = false;
                lstMangoSiteDocLib.lstFileview.Columns[1].Width = ((this.ActualWidth - 10) * 40) / 100;
            }

            if (lstMangoSiteDocLib.lstFileview.Columns[2].Width != 0)
            {
                lstMangoSiteDocLib.lstFileview.Columns[2].Width = ((this.ActualWidth - 10) * 12) / 100;
            }

            if (lstMangoSiteDocLib.lstFileview.Columns[3].Width != 0)
            {
                lstMangoSiteDocLib.lstFileview.Columns[3].Width = ((this.ActualWidth - 10) * 18) / 100;
            }

            if (lstMangoSiteDocLib.lstFileview.Columns[4].Width != 0)
            {
                lstMangoSiteDocLib.lstFileview.Columns[4].Width = ((this.ActualWidth - 10) * 13) / 100;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the handler added in UserControl_Loaded, so the shared background manager
            // stops posting refreshes to this control.
            Connector.mobjBackgroundManager.RefreshEvent -= mobjBackgroundManager_RefreshEvent;
        }

        /// <summary>
        /// This event is for Help Image.
        /// we have hyperlink the image which will open the URL
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the fixed help address with the system's default handler.
            System.Diagnostics.Process.Start("http://help.example/office-connect/");
        }

        /// <summary>
        /// Pattern shared by the Show*Account methods below. CollapseAll runs first; then the login
        /// grid is shown when isError is set or the repository is not yet enabled on mobjSite, and
        /// otherwise the repository's data is loaded. currentRepository is set here only on the
        /// login path, because the Fetch* methods set it themselves.
        /// </summary>
        public void ShowSharePointAccount(bool isError = false)
        {
            CollapseAll(RepositoryType.SHAREPOINT);

            if (isError || !mobjSite.IsSharePointEnabled)
            {
                currentRepository = RepositoryType.SHAREPOINT;
                grid_SharePoint.Visibility = Visibility.Visible;
            }
            else
            {
                FetchSharePointData();
            }
        }

        /// <summary>
        /// Same pattern for WINDOWSSERVER; the fetch sends the user name and password typed into
        /// this grid.
        /// </summary>
        public void ShowWindowsServerAccount(bool isError = false)
        {
            CollapseAll(RepositoryType.WINDOWSSERVER);

            if (isError || !mobjSite.IsWindowsServerEnabled)
            {
                currentRepository = RepositoryType.WINDOWSSERVER;
                grid_WindowsServer.Visibility = Visibility.Visible;
            }
            else
            {
                FetchWindowsServerData();
            }
        }

        /// <summary>
        /// Same pattern for GOOGLEDOCS; its fetch sends no credentials, so a site that is not yet
        /// enabled shows grid_GoogleDocs first.
        /// </summary>
        public void ShowGoogleDocsAccount(bool isError = false)
        {
            CollapseAll(RepositoryType.GOOGLEDOCS);

            if (isError || !mobjSite.IsGoogleDocsEnabled)
            {
                currentRepository = RepositoryType.GOOGLEDOCS;
                grid_GoogleDocs.Visibility = Visibility.Visible;
            }
            else
            {
                FetchGoogleDocsData();
            }
        }

        public void ShowOffice365Account(bool isError = false)
        {
            CollapseAll(RepositoryType.OFFICE365);

            if (isError || !mobjSite.IsOffice365Enabled)
            {
                currentRepository = RepositoryType.OFFICE365;
                grid_Office365.Visibility = Visibility.Visible;
            }
            else
            {
                FetchOffice365Data();
            }
        }

        /// <summary>
        /// Search has no login grid: isError is ignored and the search list is always fetched.
        /// </summary>
        public void ShowSearchAccount(bool isError = false)
        {
            CollapseAll(RepositoryType.SEARCH);
            FetchSearchData();
        }

        public void ShowSkyDriveAccount(bool isError = false)
        {
            CollapseAll(RepositoryType.SKYDRIVE);

            if (isError || !mobjSite.IsSkyDriveEnabled)
            {
                currentRepository = RepositoryType.SKYDRIVE;
                grid_SkyDrive.Visibility = Visibility.Visible;
            }
            else
            {
                FetchSkyDriveData();
            }
        }

        public void ShowBoxAccount(bool isError = false)
        {
            CollapseAll(RepositoryType.BOX);

            if (isError || !mobjSite.IsBoxEnabled)
            {
                currentRepository = RepositoryType.BOX;
                grid_Box.Visibility = Visibility.Visible;
            }
            else
            {
                FetchBoxData();
            }
        }

        public void ShowDropBoxAccount(bool isError = false)
        {
            CollapseAll(RepositoryType.DROPBOX);

            if (isError || !mobjSite.IsDropBoxEnabled)
            {
                currentRepository = RepositoryType.DROPBOX;
                grid_DropBox.Visibility = Visibility.Visible;
            }
            else
            {
                FetchDropBoxData();
            }
        }

        /// <summary>
        /// Shows the file list for the current repository and enables Open; OpenDialogUI calls this
        /// after a successful load.
        /// </summary>
        public void ShowAccount()
        {
            CollapseAll(currentRepository);
            grid_OpenFile.Visibility = Visibility.Visible;

            btnOpen.IsEnabled = true;
        }

        /// <summary>
        /// Switches back to FENRODOR without fetching, so the list keeps whatever table is bound
        /// until a fetch runs.
        /// </summary>
        public void ShowFenroDorAccount()
        {
            CollapseAll(RepositoryType.FENRODOR);
            currentRepository = RepositoryType.FENRODOR;
            grid_OpenFile.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Routes to the matching Show*Account method. SEARCH and any other value have no branch
        /// and leave the panels unchanged.
        /// </summary>
        public void ShowAccount(RepositoryType type, bool isError = false)
        {
            if (type == RepositoryType.SKYDRIVE)
            {
                ShowSkyDriveAccount(isError);
            }
            else if (type == RepositoryType.FENRODOR)
            {
                ShowFenroDorAccount();
            }
            else if (type == RepositoryType.BOX)
            {
                ShowBoxAccount(isError);
            }
            else if (type == RepositoryType.DROPBOX)
            {
                ShowDropBoxAccount(isError);
            }
            else if (type == RepositoryType.OFFICE365)
            {
                ShowOffice365Account(isError);
            }
            else if (type == RepositoryType.GOOGLEDOCS)
            {
                ShowGoogleDocsAccount(isError);
            }
            else if (type == RepositoryType.SHAREPOINT)
            {
                ShowSharePointAccount(isError);
            }
            else if (type == RepositoryType.WINDOWSSERVER)
            {
                ShowWindowsServerAccount(isError);
            }
        }

        /// <summary>
        /// Resets the dialog before a repository switch. It disables Open, collapses the file grid
        /// and every login grid, and clears mstrLastFolderID and mstrBreadCrumbFolder. It also
        /// re-enables the login buttons that Fetch* disabled, leaves search mode and resets the
        /// cursors.
        /// </summary>
        private void CollapseAll(RepositoryType type)
        {
            btnOpen.IsEnabled = false;
            grid_OpenFile.Visibility = Visibility.Collapsed;
            grid_Box.Visibility = Visibility.Collapsed;
            grid_DropBox.Visibility = Visibility.Collapsed;
            grid_Office365.Visibility = Visibility.Collapsed;
            grid_GoogleDocs.Visibility = Visibility.Collapsed;
            grid_SkyDrive.Visibility = Visibility.Collapsed;
            grid_SharePoint.Visibility = Visibility.Collapsed;
            grid_WindowsServer.Visibility = Visibility.Collapsed;
            mstrLastFolderID = string.Empty;
            mstrBreadCrumbFolder = string.Empty;

            //clear login controls
            BtnOffice365.IsEnabled = true;
            BtnSharePoint.IsEnabled = true;
            BtnWindowsServer.IsEnabled = true;

            // Search mode is left when the close button is showing, text has been entered or the
            // box has focus; ShowSearchText runs in every case.
            if (txtSearch.btnClose.Visibility == Visibility.Visible || txtSearch.txtSearch.Text != string.Empty || txtSearch.txtSearch.IsFocused)
            {
                txtSearch.HideSearchMode();
            }
            txtSearch.ShowSearchText();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            objOpenFile.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Writes one site into the sites configuration file. It reads the file, finds the first
        /// entry with the same Name, removes it, appends the given site and writes the file, so the
        /// updated site moves to the end of the list. If the file yields null or has no entry with
        /// that name, nothing is written. Any exception is ignored without logging.
        /// </summary>
        private void SaveSite(SiteOffice site)
        {
            try
            {
                SiteOffice tSite = null;
                Serializer objCommon = new Serializer();
                SitesConfigOffice objSitesConfigOffice;
                objSitesConfigOffice = objCommon.ReadSitesOfficeConfig(Helper.GetSitesConfigFile());

                if (objSitesConfigOffice != null)
                {
                    if (objSitesConfigOffice.Sites.Count > 0)
                    {
                        foreach (SiteOffice s in objSitesConfigOffice.Sites)
                        {
                            if (s.Name == site.Name)
                            {
                                tSite = s;
                                break;
                            }
                        }
                    }

                    if (tSite != null)
                    {
                        objSitesConfigOffice.Sites.Remove(tSite);
                        objSitesConfigOffice.Sites.Add(site);
                        objCommon.SaveSitesConfigOfficePlugin(objSitesConfigOffice, Helper.GetSitesConfigFile());
                    }
                }
            }
            catch
            {
            }
        }

        private SiteOffice GetSite()
        {
            return mobjSite;
        }

        /// <summary>
        /// Starts BOX sign-in; currentRepository is set first so the worker's repository check
        /// accepts the result. SettingsMouseDown also calls this with null arguments. When the
        /// browser dialog yields a response token, FetchOpenDialogData gets "access|secret" in the
        /// user-name slot and "response|refresh" in the password slot. With no token nothing is
        /// fetched, and exceptions are ignored.
        /// </summary>
        public void BoxMouseDown(object sender, MouseButtonEventArgs e)
        {
            currentRepository = RepositoryType.BOX;
            try
            {
                SeldaTra.SiteOffice Site = GetSite();
                if (Site != null)
                {
                    BoxAuthentication objBox = new BoxAuthentication(Site.BoxClientId, Site.BoxsecretKey, Site.URL);
                    BrowserAuthentication browser = new BrowserAuthentication(objBox);
                    // ShowDialog blocks until the sign-in window closes, so the tokens are read
                    // only after authentication has finished.
                    browser.ShowDialog();
                    if (objBox.responseToken != string.Empty)
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        FetchOpenDialogData(mobjSite.Name, (objBox.accessToken + "|" + objBox.secretToken), objBox.responseToken + "|" + objBox.refreshToken);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reloads the BOX root with empty credentials; the worker shows the login grid if the
        /// result is an error.
        /// </summary>
        private void FetchBoxData()
        {
            currentRepository = RepositoryType.BOX;
            FetchOpenDialogData(mobjSite.Name, string.Empty, string.Empty);
        }

        /// <summary>
        /// Same flow as BoxMouseDown, using the site's app key and secret. The password slot
        /// carries the response token and the secret response token.
        /// </summary>
        public void DropBoxMouseDown(object sender, MouseButtonEventArgs e)
        {
            currentRepository = RepositoryType.DROPBOX;
            try
            {
                SiteOffice Site = GetSite();
                if (Site != null)
                {
                    DropBoxAuthentication objDropBox = new DropBoxAuthentication(Site.DropBoxAppKey, Site.DropBoxAppSecretKey);
                    BrowserAuthentication browser = new BrowserAuthentication(objDropBox);
                    browser.ShowDialog();
                    if (objDropBox.responseToken != string.Empty)
                    {
                        Serializer objCommon = new Serializer();

                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        FetchOpenDialogData(mobjSite.Name, (objDropBox.accessToken + "|" + objDropBox.secretToken), (objDropBox.responseToken + "|" + objDropBox.secretResponseToken));
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reloads the DROPBOX root with empty credentials; the isError argument is not consulted.
        /// </summary>
        private void FetchDropBoxData(bool isError = false)
        {
            currentRepository = RepositoryType.DROPBOX;
            FetchOpenDialogData(mobjSite.Name, string.Empty, string.Empty);
        }

        /// <summary>
        /// Same flow as BoxMouseDown, using the site's SkyDrive client ID and secret.
        /// </summary>
        public void SkyDriveMouseDown(object sender, MouseButtonEventArgs e)
        {
            currentRepository = RepositoryType.SKYDRIVE;
            try
            {
                SiteOffice Site = GetSite();
                if (Site != null)
                {
                    SkyDriveAuthentication objSkyDrive = new SkyDriveAuthentication(Site.SkyDriveClientID, Site.SkyDriveClientSecretKey);
                    BrowserAuthentication browser = new BrowserAuthentication(objSkyDrive);
                    browser.ShowDialog();
                    if (objSkyDrive.responseToken != string.Empty)
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        FetchOpenDialogData(mobjSite.Name, (objSkyDrive.accessToken + "|" + objSkyDrive.secretToken), objSkyDrive.responseToken + "|" + objSkyDrive.refreshToken);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets SEARCH as current and starts the worker, which handles it in its non-FENRODOR
        /// branch with the id from mobjSite.GetRepositoryID.
        /// </summary>
        private void FetchSearchData()
        {
            currentRepository = RepositoryType.SEARCH;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            objOpenFile.Cursor = System.Windows.Input.Cursors.Wait;
            FetchOpenDialogData(mobjSite.Name, string.Empty, string.Empty);
        }

        /// <summary>
        /// Reloads the SKYDRIVE root with empty credentials through the worker.
        /// </summary>
        private void FetchSkyDriveData()
        {
            currentRepository = RepositoryType.SKYDRIVE;
            FetchOpenDialogData(mobjSite.Name, string.Empty, string.Empty);
        }

        private void Office365MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Same flow as BoxMouseDown, with client ID, secret and redirect address from the site.
        /// There is no null check on the site here: a null site throws, and the empty catch ignores
        /// it.
        /// </summary>
        private void GoogleDocsMouseDown(object sender, MouseButtonEventArgs e)
        {
            currentRepository = RepositoryType.GOOGLEDOCS;
            try
            {
                SiteOffice Site = GetSite();
                GoogleDocsAuthentication objGoogleDocs = new GoogleDocsAuthentication(Site.GoogleDriveClientID, Site.GoogleDriveClientSecretKey, Site.GoogleDriveRedirectURL);
                BrowserAuthentication browser = new BrowserAuthentication(objGoogleDocs);
                browser.ShowDialog();
                if (objGoogleDocs.responseToken != string.Empty)
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                    FetchOpenDialogData(mobjSite.Name, (objGoogleDocs.accessToken + "|" + objGoogleDocs.secretToken), objGoogleDocs.responseToken + "|" + objGoogleDocs.refreshToken);
                }

            }
            catch (Exception)
            {
            }
        }

        private void GoogleDocsLoginClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Fetches only when both fields are filled; otherwise it reports which fields are empty.
        /// </summary>
        private void SharePointLoginClick(object sender, RoutedEventArgs e)
        {
            if (SharePointUserNameBlock.Text != string.Empty && SharePointPasswordBlock.Password != string.Empty)
            {
                FetchSharePointData();
            }
            else
            {
                ShowUserNamenPasswordError(SharePointUserNameBlock.Text, SharePointPasswordBlock.Password);
            }
        }

        /// <summary>
        /// Same check as SharePointLoginClick, using the WINDOWSSERVER login fields.
        /// </summary>
        private void WindowsServerLoginClick(object sender, RoutedEventArgs e)
        {
            if (WindowsServerUserNameBlock.Text != string.Empty && WindowsServerPasswordBlock.Password != string.Empty)
            {
                FetchWindowsServerData();
            }
            else
            {
                ShowUserNamenPasswordError(WindowsServerUserNameBlock.Text, WindowsServerPasswordBlock.Password);
            }
        }

        /// <summary>
        /// Reloads the GOOGLEDOCS root with empty credentials through the worker.
        /// </summary>
        private void FetchGoogleDocsData()
        {
            currentRepository = RepositoryType.GOOGLEDOCS;
            FetchOpenDialogData(mobjSite.Name, string.Empty, string.Empty);
        }

        /// <summary>
        /// The login button stays disabled until CollapseAll re-enables it, so the user cannot
        /// submit again while this load is in progress.
        /// </summary>
        private void FetchSharePointData()
        {
            currentRepository = RepositoryType.SHAREPOINT;
            BtnSharePoint.IsEnabled = false;
            FetchOpenDialogData(mobjSite.Name, SharePointUserNameBlock.Text, SharePointPasswordBlock.Password);
        }

        private void FetchWindowsServerData()
        {
            currentRepository = RepositoryType.WINDOWSSERVER;
            BtnWindowsServer.IsEnabled = false;
            FetchOpenDialogData(mobjSite.Name, WindowsServerUserNameBlock.Text, WindowsServerPasswordBlock.Password);
        }

        /// <summary>
        /// Same check as SharePointLoginClick, using the OFFICE365 login fields.
        /// </summary>
        private void Office365LoginClick(object sender, RoutedEventArgs e)
        {
            if (Office365UserNameBlock.Text != string.Empty && Office365PasswordBlock.Password != string.Empty)
            {
                FetchOffice365Data();
            }
            else
            {
                ShowUserNamenPasswordError(Office365UserNameBlock.Text, Office365PasswordBlock.Password);
            }
        }

        /// <summary>
        /// Builds the message from the empty fields. Example: both empty gives "UserName and
        /// Password cannot be empty.", and only the password empty gives "Password cannot be
        /// empty." The callers reach this only when at least one field is empty.
        /// </summary>
        private void ShowUserNamenPasswordError(string userName, string password)
        {
            string errorMsg = string.Empty;

            if (userName == string.Empty)
            {
                errorMsg = "UserName";
            }

            if (password == string.Empty)
            {
                if (errorMsg != string.Empty)
                {
                    errorMsg += " and ";
                }
                errorMsg += "Password";
            }

            errorMsg += " cannot be empty.";

            ErrorMessageWindow errMsg = new ErrorMessageWindow();
            Helper.CreateModalDialog(errMsg);
            errMsg.ErrorMessage = errorMsg;
            errMsg.Title = "Error";
            errMsg.SetImageProperty("ERROR");
            errMsg.ShowDialog();
        }

        private void FetchOffice365Data()
        {
            currentRepository = RepositoryType.OFFICE365;
            BtnOffice365.IsEnabled = false;
            FetchOpenDialogData(mobjSite.Name, Office365UserNameBlock.Text, Office365PasswordBlock.Password);
        }

        /// <summary>
        /// Only OFFICE365 supplies a user name here, read from its login box; every other
        /// repository returns an empty string.
        /// </summary>
        public string GetCurrentUserName()
        {
            string username = string.Empty;
            if (currentRepository == RepositoryType.GOOGLEDOCS)
            {
            }
            else if (currentRepository == RepositoryType.OFFICE365)
            {
                username = Office365UserNameBlock.Text;
            }
            else if (currentRepository == RepositoryType.BOX)
            {
            }
            else if (currentRepository == RepositoryType.SKYDRIVE)
            {
            }
            return username;
        }

        /// <summary>
        /// Only OFFICE365 supplies a password here, read from its password box; every other
        /// repository returns an empty string.
        /// </summary>
        public string GetCurrentPassword()
        {
            string password = string.Empty;
            if (currentRepository == RepositoryType.GOOGLEDOCS)
            {
            }
            else if (currentRepository == RepositoryType.OFFICE365)
            {
                password = Office365PasswordBlock.Password;
            }
            else if (currentRepository == RepositoryType.BOX)
            {
            }
            else if (currentRepository == RepositoryType.SKYDRIVE)
            {
            }
            return password;
        }

        /// <summary>
        /// Returns false only for an error table whose status is "401": it then resets the cursor,
        /// shows the message and opens the login grid for currentRepository. Every other result,
        /// including null tables and non-401 errors, returns true and is bound by the caller.
        /// Example: a table named "error" with status "500" returns true without any message.
        /// </summary>
        public Boolean ValidateDocList(DataTable dtFenroDorDocLib)
        {
            if (dtFenroDorDocLib == null || dtFenroDorDocLib.TableName == "" || dtFenroDorDocLib.TableName == "error")
            {
                string errorcode = string.Empty;
                string message = string.Empty;
                if (dtFenroDorDocLib != null && dtFenroDorDocLib.TableName == "error" && dtFenroDorDocLib.Rows.Count > 0 && dtFenroDorDocLib.Columns.Contains("status") && dtFenroDorDocLib.Columns.Contains("message"))
                {
                    errorcode = dtFenroDorDocLib.Rows[0]["status"].ToString();
                    message = dtFenroDorDocLib.Rows[0]["message"].ToString();
                }

                if (errorcode == "401")
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
                    System.Windows.MessageBox.Show(message, "ERROR");
                    ShowAccount(this.currentRepository, true);

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Re-authenticates the current repository. Browser-based types run their sign-in handler
        /// again, and credential-based types reopen their login grid with isError true. FENRODOR
        /// and SEARCH do nothing.
        /// </summary>
        private void SettingsMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (currentRepository == RepositoryType.BOX)
            {
                BoxMouseDown(null, null);
            }
            else if (currentRepository == RepositoryType.DROPBOX)
            {
                DropBoxMouseDown(null, null);
            }
            else if (currentRepository == RepositoryType.SKYDRIVE)
            {
                SkyDriveMouseDown(null, null);
            }
            else if (currentRepository == RepositoryType.GOOGLEDOCS)
            {
                ShowAccount(currentRepository, true);
            }
            else if (currentRepository == RepositoryType.OFFICE365)
            {
                ShowAccount(currentRepository, true);
            }
            else if (currentRepository == RepositoryType.SHAREPOINT)
            {
                ShowAccount(currentRepository, true);
            }
            else if (currentRepository == RepositoryType.WINDOWSSERVER)
            {
                ShowAccount(currentRepository, true);
            }
        }

        private void SettingsImage_MouseEnter(object sender, MouseEventArgs e)
        {
            if (currentRepository != RepositoryType.FENRODOR)
            {
                if (currentRepository == RepositoryType.BOX)
                {
                }
                else if (currentRepository == RepositoryType.DROPBOX)
                {
                }
                else if (currentRepository == RepositoryType.GOOGLEDOCS)
                {
                }
                else if (currentRepository == RepositoryType.OFFICE365)
                {
                }
                else if (currentRepository == RepositoryType.SHAREPOINT)
                {
                }
                else if (currentRepository == RepositoryType.SKYDRIVE)
                {
                }
                else if (currentRepository == RepositoryType.WINDOWSSERVER)
                {
                }
            }
        }

        /// <summary>
        /// Reloads the current repository from its root. Each third-party type calls its Fetch*
        /// method, FENRODOR reloads the site list, and SEARCH runs the search again through the
        /// search box's handler.
        /// </summary>
        private void Folder_Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (currentRepository == RepositoryType.BOX)
            {
                FetchBoxData();
            }
            else if (currentRepository == RepositoryType.DROPBOX)
            {
                FetchDropBoxData();
            }
            else if (currentRepository == RepositoryType.GOOGLEDOCS)
            {
                FetchGoogleDocsData();
            }
            else if (currentRepository == RepositoryType.FENRODOR)
            {
                FetchOpenDialogData(mobjSite.Name, string.Empty, string.Empty);
            }
            else if (currentRepository == RepositoryType.OFFICE365)
            {
                FetchOffice365Data();
            }
            else if (currentRepository == RepositoryType.SEARCH)
            {
                txtSearch.btnSearch_MouseLeftButtonUp(null, null);
            }
            else if (currentRepository == RepositoryType.SHAREPOINT)
            {
                FetchSharePointData();
            }
            else if (currentRepository == RepositoryType.SKYDRIVE)
            {
                FetchSkyDriveData();
            }
            else if (currentRepository == RepositoryType.WINDOWSSERVER)
            {
                FetchWindowsServerData();
            }
        }
        #endregion EventsHandler
    }
}
