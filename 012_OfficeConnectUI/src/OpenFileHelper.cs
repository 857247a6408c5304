/*
 * Fetches folder lists for the Open, Save As and Save and Publish dialogs, orders them for
 * browsing, and reacts to the row the user picks. OpenFile reads the side panel's selected row and
 * either browses into it through OpenFolder or downloads it through OpenDocument. OpenFolder lists
 * the folder with the site or repository overload of GetListViewData, sorts it, binds it and
 * updates the breadcrumbs. OpenDocument downloads the file and hands it to
 * objOfficeApplication.Open. The static mstrFolderID is shared state: each successful listing
 * overwrites it, and OpenDocument falls back to it. objSite must be set before listing, and
 * objOfficeApplication before opening.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using OfficeConnectUI.MSOffice;
using OfficeConnectUI.UserControls;
using SeldaTra;

namespace OfficeConnectUI
{
    /// <summary>
    /// List logic shared by the Open, Save As and Save and Publish dialogs: fetching a folder's list
    /// through the Connector, sorting it, browsing into folders and opening a chosen file in the host.
    /// </summary>
    public class OpenFileHelper
    {
        /// <summary>The folder whose list was fetched last; the save target when nothing is selected.</summary>
        public static string mstrFolderID = string.Empty;
        /// <summary>The breadcrumb path of the folder shown last.</summary>
        public static string mstrrBreadCrumbLastFolderPath = string.Empty;

        /// <summary>
        /// Of these dialog references, OpenFile reads only mobjOpenFile, closing it once a document
        /// has been opened.
        /// </summary>
        private OpenFile mobjOpenFile;
        private SavePublishFile mobjSavePublishFile;
        private SaveAs mobjSaveAs;
        /// <summary>
        /// OpenFolder updates this control only when no Save As control was given.
        /// </summary>
        private UC_SaveAs mobjUCSavePublish;

        /// <summary>
        /// When set, its currentRepository decides between site and repository listing, and its
        /// mstrLastFolderID names the folder a downloaded file is filed under.
        /// </summary>
        public UC_OpenFile_MultiRepository mobjUCOpenFile;
        public UC_SaveAs mobjUCSaveAs;

        /// <summary>
        /// Any argument may be null; every dialog or control the helper uses is null-checked before
        /// use.
        /// </summary>
        public OpenFileHelper(OpenFile pobjOpenFile, SavePublishFile pobjSavePublishFile, SaveAs pobjSaveAs,
            UC_OpenFile_MultiRepository pobjUCOpenFile, UC_SaveAs pobjUCSaveAs, UC_SaveAs pobjUCSavePublish)
        {
            mobjOpenFile = pobjOpenFile;
            mobjSavePublishFile = pobjSavePublishFile;
            mobjSaveAs = pobjSaveAs;
            mobjUCOpenFile = pobjUCOpenFile;
            mobjUCSaveAs = pobjUCSaveAs;
            mobjUCSavePublish = pobjUCSavePublish;
        }

        public UC_SidePanel SidePanelControl { get; set; }
        public SiteOffice objSite { get; set; }
        public OfficeApplication objOfficeApplication { get; set; }

        /// <summary>"Word", "PowerPoint" or "Excel": the Connector lists only that application's files.</summary>
        private string FileType
        {
            // Empty when no host application is set, and that empty type is what the Connector
            // then receives.
            get { return objOfficeApplication != null ? objOfficeApplication.mobjApplicationType.ToString() : string.Empty; }
        }

        /// <summary>Lists a folder of the current site (the root for an empty ID).</summary>
        public DataTable GetListViewData(string pstrFolderID, string pstrEventName, bool pblnIsRefresh)
        {
            try
            {
                // A new Connector is built from the site's URL on every call, and it is also given
                // the site object itself.
                Connector lobjConnector = new Connector(objSite.URL);
                lobjConnector.objSite = objSite;
                DataTable ldtList = lobjConnector.GetList(pstrFolderID, objSite.Cookies, FileType, objSite.Name, pblnIsRefresh);
                // Set only after GetList returns without throwing, so a failed listing leaves the
                // previous folder in place.
                mstrFolderID = pstrFolderID;
                return ldtList;
            }
            catch (Exception ex)
            {
                // Any failure is logged with the event name and returned as null;
                // SetDefaultSorting passes null through unchanged.
                Helper.WriteToLogFile("OpenFileHelper.cs - GetListViewData " + pstrEventName + " " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                return null;
            }
        }

        /// <summary>Lists a folder of a connected repository (Box, Dropbox, ...) through the site.</summary>
        public DataTable GetListViewData(string pstrUserName, string pstrPassword, string pstrRepositoryID, bool pblnIsRefresh, string pstrFolderURL)
        {
            try
            {
                Connector lobjConnector = new Connector(objSite.URL);
                lobjConnector.objSite = objSite;
                DataTable ldtList = lobjConnector.GetRepositoryList(pstrUserName, pstrPassword, pstrRepositoryID, FileType, objSite.Cookies, pblnIsRefresh, pstrFolderURL);
                // For repositories the folder URL, not an ID, becomes the shared current folder,
                // and OpenDocument may later pass it to Helper.GetDirectoryPath.
                mstrFolderID = pstrFolderURL;
                return ldtList;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OpenFileHelper.cs - GetListViewData " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                return null;
            }
        }

        /// <summary>
        /// The list in browsing order: the "Back" row first, then folders, then files, each by name.
        /// </summary>
        public DataTable SetDefaultSorting(DataTable pdtList)
        {
            // A list lacking either column is returned as it is, in the order the server sent it.
            if (pdtList == null || !pdtList.Columns.Contains("Type") || !pdtList.Columns.Contains("filename"))
            {
                return pdtList;
            }
            // Clone copies only the schema, so the rows are imported in sorted order into a new
            // table and the input table is left unchanged.
            DataTable ldtSorted = pdtList.Clone();
            // For example, rows FILE "b.docx", FOLDER "Zeta", FOLDERUP "..", FILE "A.docx" come
            // out as "..", "Zeta", "A.docx", "b.docx": TypeOrder gives 0, 1 and 2, and names
            // compare case-insensitively in the current culture.
            foreach (DataRow lobjRow in pdtList.Rows.Cast<DataRow>()
                .OrderBy(row => TypeOrder(Convert.ToString(row["Type"])))
                .ThenBy(row => Convert.ToString(row["filename"]), StringComparer.CurrentCultureIgnoreCase))
            {
                ldtSorted.ImportRow(lobjRow);
            }
            return ldtSorted;
        }

        /// <summary>
        /// Records the folder the list shows (the document's last folder when it has one) and keeps
        /// the "Back" row at the head of the list.
        /// </summary>
        public DataTable SetListViewHeaderProperty(DataTable pdtList, string pstrLastFolderID)
        {
            // An empty ID keeps whatever folder the last GetListViewData call stored.
            if (!string.IsNullOrEmpty(pstrLastFolderID))
            {
                mstrFolderID = pstrLastFolderID;
            }
            if (pdtList == null || !pdtList.Columns.Contains("Type"))
            {
                return pdtList;
            }
            // Type is upper-cased but not trimmed here, and only the first FOLDERUP row found is
            // moved.
            DataRow lobjBackRow = pdtList.Rows.Cast<DataRow>().FirstOrDefault(row => Convert.ToString(row["Type"]).ToUpper() == "FOLDERUP");
            // When the Back row is absent or already at index 0, the table is left as it is.
            if (lobjBackRow != null && pdtList.Rows.IndexOf(lobjBackRow) > 0)
            {
                // After Remove the row no longer holds any data, so its values are copied first
                // and then placed in a fresh row inserted at position 0.
                object[] larrValues = lobjBackRow.ItemArray;
                pdtList.Rows.Remove(lobjBackRow);
                DataRow lobjNewRow = pdtList.NewRow();
                lobjNewRow.ItemArray = larrValues;
                pdtList.Rows.InsertAt(lobjNewRow, 0);
            }
            return pdtList;
        }

        /// <summary>
        /// Acts on the row selected in the list: a folder (or the "Back" row) is browsed into; a file
        /// is downloaded beside the site's other files and opened in the host as a server document,
        /// and the Open window closes.
        /// </summary>
        public void OpenFile(UC_SidePanel pobjSidePanel, Dispatcher pobjDispatcher)
        {
            try
            {
                // The selected index is used directly as a row index, so the bound table must be
                // in displayed order, which OpenFolder ensures by binding the same table it
                // stores.
                int lintIndex = pobjSidePanel.lstFenroDorSiteDocLib.SelectedIndex;
                DataTable ldtList = pobjSidePanel.mdtFenroDorDocLib;
                // With no selection (-1), no table or an index past the end, nothing happens.
                if (lintIndex < 0 || ldtList == null || lintIndex >= ldtList.Rows.Count)
                {
                    return;
                }
                DataRow lobjRow = ldtList.Rows[lintIndex];
                // Type is trimmed and upper-cased, so " file" counts as FILE.
                string lstrType = Convert.ToString(lobjRow["Type"]).Trim().ToUpper();
                // Any row that is not FILE is browsed, and so is a FILE row whose
                // is_virtual_folder holds any non-empty text, whatever that text says.
                if (lstrType != "FILE" || (ldtList.Columns.Contains("is_virtual_folder") && Convert.ToString(lobjRow["is_virtual_folder"]) != string.Empty))
                {
                    // Passes true only for the Back row, which labels the breadcrumb event
                    // FOLDERUP.
                    OpenFolder(pobjSidePanel, lobjRow, lstrType == "FOLDERUP");
                }
                else
                {
                    // The window closes once OpenDocument returns, including when it returned
                    // early after showing the download error.
                    OpenDocument(lobjRow);
                    if (mobjOpenFile != null)
                    {
                        mobjOpenFile.CloseWindow();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from listing, downloading or opening in the host end here and are
                // only logged; the Open window then stays open.
                Helper.WriteToLogFile("OpenFileHelper.cs - OpenFile " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>Fills the account list with one entry per configured site and an "add account" entry.</summary>
        public static void GetAccounts(RepositoryType pobjRepositoryType, ListBox pobjAccountList)
        {
            // Cleared first, so repeated calls rebuild the list rather than append to it.
            pobjAccountList.Items.Clear();
            FenroDorSites lobjSites = new FenroDorSites();
            // Adds one entry per site that FillSiteCombo returns: an icon slot, the site name with
            // its URL as tooltip, and a hidden check mark.
            foreach (SiteOffice lobjSite in lobjSites.FillSiteCombo())
            {
                StackPanel lobjPanel = new StackPanel { Orientation = Orientation.Horizontal, ToolTip = lobjSite.URL };
                lobjPanel.Children.Add(new Image { Width = 16, Height = 16 });
                lobjPanel.Children.Add(new TextBlock { Text = lobjSite.Name, Margin = new System.Windows.Thickness(4, 0, 4, 0) });
                lobjPanel.Children.Add(new TextBlock { Text = "\u2713", Visibility = System.Windows.Visibility.Collapsed });
                pobjAccountList.Items.Add(lobjPanel);
            }
            // The "add account" entry always comes last, and its TextBlock named AddNewAccount
            // sets it apart from the site entries.
            StackPanel lobjAddPanel = new StackPanel { Orientation = Orientation.Horizontal };
            lobjAddPanel.Children.Add(new Image { Width = 16, Height = 16 });
            lobjAddPanel.Children.Add(new TextBlock { Name = "AddNewAccount", Text = "Add account...", Margin = new System.Windows.Thickness(4, 0, 4, 0) });
            pobjAccountList.Items.Add(lobjAddPanel);
        }

        /// <summary>
        /// Trims and upper-cases the type, then ranks the Back row 0 and folders 1; FILE and any
        /// other text rank 2.
        /// </summary>
        private static int TypeOrder(string pstrType)
        {
            switch (pstrType.Trim().ToUpper())
            {
                case "FOLDERUP":
                    return 0;
                case "FOLDER":
                    return 1;
                default:
                    return 2;
            }
        }

        /// <summary>
        /// True only while the Open control shows a repository other than FENRODOR or MyTeam; with
        /// no Open control it is false, so Save As browsing always uses the site listing.
        /// </summary>
        private bool IsOtherRepository
        {
            get
            {
                return mobjUCOpenFile != null && mobjUCOpenFile.currentRepository != RepositoryType.FENRODOR && mobjUCOpenFile.currentRepository != RepositoryType.MyTeam;
            }
        }

        private void OpenFolder(UC_SidePanel pobjSidePanel, DataRow pobjRow, bool pblnIsFolderUp)
        {
            string lstrFolderID = Convert.ToString(pobjRow["id"]);
            string lstrFolderName = Convert.ToString(pobjRow["filename"]);
            DataTable ldtList;
            if (IsOtherRepository)
            {
                // Repository folders are listed by their url column when there is one, otherwise
                // by id, with an empty user name and password.
                string lstrFolderURL = pobjRow.Table.Columns.Contains("url") ? Convert.ToString(pobjRow["url"]) : lstrFolderID;
                ldtList = GetListViewData(string.Empty, string.Empty, objSite.GetRepositoryID(mobjUCOpenFile.currentRepository), false, lstrFolderURL);
            }
            else
            {
                // The event name only labels the log line if listing fails.
                ldtList = GetListViewData(lstrFolderID, pblnIsFolderUp ? "FOLDERUP" : "FOLDER", false);
            }
            // The sorted table is both stored on the panel for index lookup and bound as
            // DataContext, so both refer to the same row order.
            ldtList = SetDefaultSorting(ldtList);
            pobjSidePanel.mdtFenroDorDocLib = ldtList;
            pobjSidePanel.lstFenroDorSiteDocLib.DataContext = ldtList;

            string lstrEvent = pblnIsFolderUp ? "FOLDERUP" : "FOLDER";
            if (mobjUCOpenFile != null)
            {
                // The breadcrumb uses the row's own id and filename; for the Back row these are
                // whatever the server put on that row.
                mobjUCOpenFile.mstrLastFolderID = lstrFolderID;
                mobjUCOpenFile.CreateBreadCrumb(lstrFolderName, lstrFolderID, lstrEvent);
            }
            // The Save As control takes precedence over the Save and Publish control.
            UC_SaveAs lobjUCSaveAs = mobjUCSaveAs ?? mobjUCSavePublish;
            if (lobjUCSaveAs != null)
            {
                lobjUCSaveAs.mstrLastFolderID = lstrFolderID;
                lobjUCSaveAs.CreateBreadCrumb(lstrFolderName, lstrFolderID, lstrEvent);
            }
        }

        private void OpenDocument(DataRow pobjRow)
        {
            DataTable ldtList = pobjRow.Table;
            // Missing columns read as empty strings instead of throwing, so every optional field
            // below becomes "" when absent.
            Func<string, string> lobjValue = column => ldtList.Columns.Contains(column) ? Convert.ToString(pobjRow[column]) : string.Empty;

            string lstrFileName = lobjValue("filename");
            // Uses the Open control's last folder when it is not empty, otherwise the static
            // folder from the last listing.
            string lstrFolderID = mobjUCOpenFile != null && mobjUCOpenFile.mstrLastFolderID != string.Empty ? mobjUCOpenFile.mstrLastFolderID : mstrFolderID;
            string lstrDirectory = Helper.GetDirectoryPath(objSite.Name, lstrFolderID);
            string lstrLocalPath = Path.Combine(lstrDirectory, lstrFileName);

            Connector lobjConnector = new Connector(objSite.URL);
            lobjConnector.objSite = objSite;
            int lintVersionNo;
            // The file is fetched by its short_url into the local path; a non-empty result string
            // signals an error.
            string lstrResult = lobjConnector.DownloadFile(lobjValue("short_url"), lstrLocalPath, objSite.Cookies, out lintVersionNo);
            // A returned message and a missing local file both count as failure: the user sees a
            // modal error and nothing is opened.
            if (!string.IsNullOrEmpty(lstrResult) || !File.Exists(lstrLocalPath))
            {
                ErrorMessageWindow lobjErrorWindow = new ErrorMessageWindow();
                Helper.CreateModalDialog(lobjErrorWindow);
                lobjErrorWindow.Title = "Error";
                lobjErrorWindow.ErrorMessage = "Error in downloading file !!";
                lobjErrorWindow.SetImageProperty("ERROR");
                lobjErrorWindow.ShowDialog();
                return;
            }

            // A positive version from the download wins; for example, if the download reports 0
            // and the row holds "3", the version is "3".
            string lstrVersion = lintVersionNo > 0 ? lintVersionNo.ToString() : lobjValue("version_no");
            DocumentProperties lobjProperties = new DocumentProperties(lobjValue("id"), lstrFileName, lstrLocalPath, lobjValue("short_url"), lobjValue("mlink"),
                string.Empty, lstrVersion, lstrFolderID, objSite, mstrrBreadCrumbLastFolderPath, lobjValue("uploader_name"), lobjValue("ModifiedDate"),
                lobjValue("description"), lobjValue("updated_at"), true, mstrrBreadCrumbLastFolderPath, false, false, lobjValue("public_link"), false);
            // Documents from other repositories carry that repository type; all others are tagged
            // FenroDor.
            lobjProperties.repositoryID = IsOtherRepository ? mobjUCOpenFile.currentRepository : RepositoryType.FenroDor;
            long llngCheckedOutUser;
            // Marked as checked out only when is_checkedout reads "true" in any case and
            // checkout_user_id parses as a long.
            if (lobjValue("is_checkedout").ToLower() == "true" && long.TryParse(lobjValue("checkout_user_id"), out llngCheckedOutUser))
            {
                lobjProperties.isChecked = true;
                lobjProperties.CheckedOutUser.id = llngCheckedOutUser;
            }
            // Any exception raised by the host while opening reaches the catch in OpenFile.
            objOfficeApplication.Open(lstrLocalPath, lobjProperties);
        }
    }
}
