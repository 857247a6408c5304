/*
 * Hosts the list of repository folders and files shared by the open, save-as and save-publish
 * views, and is wired to whichever of those controls is set on it. Breadcrumb clicks,
 * double-clicks and the Return key rebuild an OpenFileHelper from the current operation and
 * control objects, then either load a folder's rows or hand off to OpenFileHelper.OpenFile. The
 * shown DataTable is kept in mdtFenroDorDocLib and as the list's DataContext, and handlers read it
 * by the list's SelectedIndex. Header clicks flip a stored sort direction and re-sort that table
 * so that FolderUp rows come first, then folders, then files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Data;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_SidePanel.xaml
    /// </summary>
    public partial class UC_SidePanel : System.Windows.Controls.UserControl
    {
        #region Properties

        /// <summary>
        /// Table currently shown in the list; breadcrumb navigation and header sorting reassign it
        /// together with the list's DataContext, and CreateListView reads it by SelectedIndex.
        /// </summary>
        public System.Data.DataTable mdtFenroDorDocLib;

        /// <summary>
        /// Helper to open the selected file or folder in the repository
        /// </summary>
        OpenFileHelper mobjOpenFileHelper;

        private UC_OpenFile_MultiRepository mobjUCOpenFile;              //objects of other UserControls to access the methids of those UserControls uniquely
        /// <summary>
        /// Both save controls share the UC_SaveAs type; which of these references is non-null
        /// decides whether handlers below behave as publish, save-as or open.
        /// </summary>
        private UC_SaveAs mobjUCSavePublish;
        private UC_SaveAs mobjUCSaveAs;
        /// <summary>
        /// Object of the connected office application instance
        /// </summary>
        private OfficeConnectUI.MSOffice.OfficeApplication mOfficeApplication;
        private OpenFile mobjOpenFile;  //objects of classes operation to handle file operations
        private SavePublishFile mobjSavePublishFile;
        private SaveAs mobjSaveAs;
        private SeldaTra.SiteOffice mobjSite;

        /// <summary>
        /// Property to hold the currently active usercontol
        /// </summary>
        public UC_OpenFile_MultiRepository objUCOpenFileControl
        {
            get { return mobjUCOpenFile; }
            set { mobjUCOpenFile = value; }
        }

        /// <summary>
        /// Property to hold the currently active usercontol
        /// </summary>
        public UC_SaveAs objUCSavePublish
        {
            get { return mobjUCSavePublish; }
            set { mobjUCSavePublish = value; }
        }

        /// <summary>
        /// Property to hold the currently active usercontol
        /// </summary>
        public UC_SaveAs objUCSaveAs
        {
            get { return mobjUCSaveAs; }
            set { mobjUCSaveAs = value; }
        }

        public OfficeConnectUI.MSOffice.OfficeApplication objOfficeApplication
        {
            get { return this.mOfficeApplication; }
            set { this.mOfficeApplication = value; }
        }

        public OpenFile objOpenFile
        {
            get { return this.mobjOpenFile; }
            set { this.mobjOpenFile = value; }
        }

        public SavePublishFile objSavePublishFile
        {
            get { return this.mobjSavePublishFile; }
            set { this.mobjSavePublishFile = value; }
        }

        public SaveAs objSaveAs
        {
            get { return this.mobjSaveAs; }
            set { this.mobjSaveAs = value; }
        }

        public SeldaTra.SiteOffice objSite
        {
            get { return this.mobjSite; }
            set { this.mobjSite = value; }
        }

        /// <summary>
        /// Property to hold the Control listview
        /// </summary>
        public ListView ListViewControl
        {
            get { return lstFenroDorSiteDocLib; }
        }

        /// <summary>
        /// Object of the connected word application instance
        /// </summary>
        private Microsoft.Office.Interop.Word.Application mobjWordApplication;

        //To initialize the headers on comming back from the custom document properties window
        public GridViewColumn mgvlastColumnSorted;
        #endregion

        #region Class Variables

        /// <summary>
        /// Set by each constructor call, so it refers to the most recently created panel;
        /// UpdateSiteObjects writes through it rather than through this.
        /// </summary>
        public static UC_SidePanel currentThis;

        string mstrFilePath = string.Empty;
        string mstrFileName = string.Empty;
        string mstrFileURL = string.Empty;
        /// <summary>
        /// Toggled by GetSortDirection before each header sort, so starting at "Ascending" makes
        /// the first header click sort descending.
        /// </summary>
        public string mSortdirection = "Ascending";
        /// <summary>
        /// Sort suffix ("asc" or "desc") appended to the DataView sort expression; empty until the
        /// first header click, which DataView treats as ascending.
        /// </summary>
        public string mSortDescAbbrev = string.Empty;
        /// <summary>
        /// Header text of the column last sorted by a header click.
        /// </summary>
        public string mstrlastColumnSorted = string.Empty;

        #endregion

        #region Initializer

        public UC_SidePanel()
        {
            InitializeComponent();
            currentThis = this;
        }

        #endregion

        #region CustomMethods

        /// <summary>
        /// Loading Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the base directory of the current AppDomain, that is, the folder the host
        /// process loaded the assembly from.
        /// </summary>
        public string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Resolves the site for a server URL and stores it on the static currentThis panel and,
        /// when the whole chain down to it is non-null, on the current document's properties. If no
        /// panel has been created yet, the resolved site is discarded.
        /// </summary>
        public void UpdateSiteObjects(string serverUrl)
        {
            SeldaTra.FenroDorSites objSites = new SeldaTra.FenroDorSites();
            SeldaTra.SiteOffice site = objSites.GetSiteFromUrl(serverUrl);

            if (currentThis != null)
            {
                currentThis.objSite = site;

                if (currentThis.objOfficeApplication != null
                    && currentThis.objOfficeApplication.CurrentDocument != null
                    && currentThis.objOfficeApplication.CurrentDocument.mobjProperties != null)
                {
                    currentThis.objOfficeApplication.CurrentDocument.mobjProperties.objSite = site;
                }
            }
        }

        #endregion

        #region PropertyBinding OpenFile

        /// <summary>
        /// Event Handler of Double Click event of the list view
        /// Handles opening of files
        ///Checks weather double click is on scroll bar or not !
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lstFenroDorSiteDocLib_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only left double-clicks open items; other buttons fall through untouched.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                try
                {
                    var dependencyObject = e.OriginalSource as DependencyObject;

                    // Walks up the visual tree from the clicked element; a hit inside a column
                    // header marks the event handled so that header double-clicks never open the
                    // selected row.
                    var header = TryFindParent<GridViewColumnHeader>(dependencyObject);

                    if (header != null)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        // A double-click on the list's scrollbar is ignored; only clicks on the
                        // item area open or navigate.
                        if (IsMouseOverScrollbar == false)
                        {
                            CreateListView();
                        }
                    }
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("UC_SidePanel.lstFenroDorSiteDocLib_MouseDoubleClick" + ex.Message, SeldaTra.LoggingLevel.Major, null, true);
                }
            }
        }

        /// <summary>
        /// Method to create active breadcrumb and populate details in the list view control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void BreadcrumbTextBlock_MouseLeftButtonDown(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // The sender must be a UC_BreadcrumbActiveLink; any other type throws, and the
                // exception is logged in the catch block below.
                UC_BreadcrumbActiveLink uclnkBreadCrumb = (UC_BreadcrumbActiveLink)sender;
                string strDataContext = System.Convert.ToString(uclnkBreadCrumb.DataContext);
                // The DataContext string holds two parts joined by the "<_~~_>" separator: part 0
                // is passed as the first CreateBreadCrumb argument and part 1 is the folder ID. A
                // string without the separator makes arrDataContext[1] throw, which is caught and
                // logged.
                string[] arrDataContext = System.Text.RegularExpressions.Regex.Split(strDataContext, "<_~~_>");


                // Each attached control records the clicked folder as its last folder, so that
                // later loads in that control start from it.
                if (mobjUCSaveAs != null)
                {
                    mobjUCSaveAs.mstrLastFolderID = arrDataContext[1].ToString();
                }
                if (mobjUCSavePublish != null)
                {
                    mobjUCSavePublish.mstrLastFolderID = arrDataContext[1].ToString();
                }
                if (mobjUCOpenFile != null)
                {
                    mobjUCOpenFile.mstrLastFolderID = arrDataContext[1].ToString();
                }

                // A new helper is built on every click from the current operation and control
                // objects, so changes to those properties take effect at the next navigation.
                mobjOpenFileHelper = new OpenFileHelper(mobjOpenFile, mobjSavePublishFile, mobjSaveAs, mobjUCOpenFile, mobjUCSaveAs, mobjUCSavePublish);

                mobjOpenFileHelper.SidePanelControl = this;
                mobjOpenFileHelper.objSite = mobjSite;
                mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;


                if (mobjUCOpenFile != null)
                {
                    // MyTeam folders are loaded by folder ID alone; other repositories go through
                    // the five-argument overload with the repository ID looked up on mobjSite.
                    if (mobjUCOpenFile.currentRepository == SeldaTra.RepositoryType.MyTeam)
                    {
                        mdtFenroDorDocLib = mobjOpenFileHelper.GetListViewData(arrDataContext[1].ToString(), "", false);
                    }
                    else
                    {
                        System.Data.DataTable dtNewDocLib = mobjOpenFileHelper.GetListViewData(
                                                        string.Empty,
                                                        string.Empty,
                                                        mobjSite.GetRepositoryID(mobjUCOpenFile.currentRepository),
                                                        false,
                                                        arrDataContext[1].ToString()
                                                    );

                        if (mobjUCOpenFile != null)
                        {
                            // If the new rows fail ValidateDocList, the method returns and the
                            // list keeps its old contents; the finally block still resets the
                            // cursor and column widths.
                            if (!mobjUCOpenFile.ValidateDocList(dtNewDocLib))
                            {
                                return;
                            }
                        }

                        mdtFenroDorDocLib = dtNewDocLib;

                        // With no earlier header sort, or when the stored header's text equals the
                        // GridViewColumnHeader type name, rows are sorted ascending by the Name
                        // column's binding path; otherwise the helper's default sort is used.
                        if (mgvlastColumnSorted == null)
                        {
                            Binding bsortBinding = gvcName.DisplayMemberBinding as Binding;
                            mdtFenroDorDocLib = GetSortedList(bsortBinding.Path.Path, mdtFenroDorDocLib, string.Empty);
                        }
                        else
                        {
                            if (mgvlastColumnSorted.Header.ToString().Trim().ToUpper() == "SYSTEM.WINDOWS.CONTROLS.GRIDVIEWCOLUMNHEADER")
                            {
                                Binding bsortBinding = gvcName.DisplayMemberBinding as Binding;
                                mdtFenroDorDocLib = GetSortedList(bsortBinding.Path.Path, mdtFenroDorDocLib, string.Empty);
                            }
                            else
                            {
                                mdtFenroDorDocLib = mobjOpenFileHelper.SetDefaultSorting(mdtFenroDorDocLib);
                            }
                        }
                    }
                }
                else
                {
                    // Without an open-file control (save-as or publish mode), the folder is loaded
                    // by ID, the same way as the MyTeam case.
                    mdtFenroDorDocLib = mobjOpenFileHelper.GetListViewData(arrDataContext[1].ToString(), "", false);
                }

                // The helper's default sort is applied on every path, after any name sort above,
                // so its order is the one finally shown.
                mdtFenroDorDocLib = mobjOpenFileHelper.SetDefaultSorting(mdtFenroDorDocLib);
                lstFenroDorSiteDocLib.DataContext = mdtFenroDorDocLib;

                // The breadcrumb is rebuilt on only one control, chosen in the order open-file,
                // publish, save-as.
                if (objUCOpenFileControl != null)
                {
                    objUCOpenFileControl.CreateBreadCrumb(
                                                            arrDataContext[0].ToString(),
                                                            arrDataContext[1].ToString(),
                                                            "BREADCRUMB"
                                                         );
                }
                else if (objUCSavePublish != null)
                {
                    objUCSavePublish.CreateBreadCrumb(
                                                            arrDataContext[0].ToString(),
                                                            arrDataContext[1].ToString(),
                                                            "BREADCRUMB"
                                                         );
                }
                else if (objUCSaveAs != null)
                {
                    objUCSaveAs.CreateBreadCrumb(
                                                            arrDataContext[0].ToString(),
                                                            arrDataContext[1].ToString(),
                                                            "BREADCRUMB"
                                                         );
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_SidePanel.BreadcrumbTextBlock_MouseLeftButtonDown() " + ex.Message, SeldaTra.LoggingLevel.Major, null, true);
            }
            finally
            {
                SetColumnWidth();
                // Runs even after an early return or an exception, so the wait cursor never stays
                // on.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// True when the mouse is over any ScrollBar inside the list. It hit-tests at the current
        /// mouse position and climbs parents until a ScrollBar is found or the root is reached.
        /// </summary>
        public bool IsMouseOverScrollbar
        {
            get
            {
                var mousePos = SeldaTra.MouseUtilities.GetMousePosition(lstFenroDorSiteDocLib as Visual);

                var hitResult = VisualTreeHelper.HitTest(lstFenroDorSiteDocLib, mousePos);

                // No visual under the mouse, for example over empty space outside the rendered
                // content, counts as not over a scrollbar.
                if (hitResult == null)
                {
                    return false;
                }

                var depObj = hitResult.VisualHit;
                while (depObj != null)
                {
                    if (depObj is System.Windows.Controls.Primitives.ScrollBar)
                    {
                        return true;
                    }
                    // VisualTreeHelper works with objects of type Visual or Visual3D.
                    // If the current object is not derived from Visual or Visual3D,
                    // then use the LogicalTreeHelper to find the parent element.
                    if (depObj is Visual || depObj is System.Windows.Media.Media3D.Visual3D)
                    {
                        depObj = VisualTreeHelper.GetParent(depObj);
                    }
                    else
                    {
                        depObj = LogicalTreeHelper.GetParent(depObj);
                    }
                }

                return false;
            }
        }
        #endregion

        /// <summary>
        /// Recursively returns the nearest visual ancestor of type T, excluding current itself, or
        /// null when the root is reached without a match.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject current)
                                            where T : class
        {
            var parent = VisualTreeHelper.GetParent(current);

            if (parent == null)
            {
                return null;
            }

            var parentT = parent as T;

            if (parentT != null)
            {
                return parentT as T;
            }
            else
            {
                return TryFindParent<T>(parent);
            }
        }

        /// <summary>
        /// Flips the stored direction and its abbreviation and returns the new value. For example,
        /// "Ascending" becomes "Descending" with "desc", and the next call returns "Ascending" with
        /// "asc".
        /// </summary>
        public string GetSortDirection()
        {
            if (mSortdirection.Trim().ToUpper() == "ASCENDING")
            {
                mSortdirection = "Descending";
                mSortDescAbbrev = "desc";
                return mSortdirection;
            }
            else
            {
                mSortdirection = "Ascending";
                mSortDescAbbrev = "asc";
                return mSortdirection;
            }
        }
        /// <summary>
        /// Sorts the shown table by the clicked column, toggling the direction on every click, even
        /// when a different column is clicked.
        /// </summary>
        public void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Binding bData = new Binding();
                GridViewColumn gvColumnHead = ((GridViewColumnHeader)e.OriginalSource).Column;
                lstFenroDorSiteDocLib.UnselectAll();
                System.Data.DataTable dtSort = lstFenroDorSiteDocLib.DataContext as DataTable;

                #region new code
                // Clears the sort-arrow template from the previously sorted column so that only
                // one header shows a direction.
                if (mgvlastColumnSorted != null)
                {
                    mgvlastColumnSorted.HeaderTemplate = null;
                }

                // Picks the resource "HeaderTemplateAscending" or "HeaderTemplateDescending" to
                // match the newly toggled direction.
                gvColumnHead.HeaderTemplate = (DataTemplate)this.lstFenroDorSiteDocLib.FindResource("HeaderTemplate" + GetSortDirection());
                mgvlastColumnSorted = gvColumnHead;
                this.mstrlastColumnSorted = gvColumnHead.Header.ToString();

                // "MODIFIED BY" must be tested before the plain "MODIFIED" branch, because it also
                // contains "MODIFIED"; these two columns sort by their own binding paths.
                if (gvColumnHead.Header.ToString().Trim().ToUpper().Contains("NAME")
                    || gvColumnHead.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    bData = gvColumnHead.DisplayMemberBinding as Binding;
                    if (bData != null)
                    {
                        lstFenroDorSiteDocLib.DataContext = GetSortedList(bData.Path.Path, dtSort, mSortDescAbbrev);
                    }
                }
                else if (gvColumnHead.Header.ToString().Trim().ToUpper().Contains("MODIFIED"))
                {
                    // The Modified column sorts on the raw "updated_at" field rather than on its
                    // display binding.
                    lstFenroDorSiteDocLib.DataContext = GetSortedList("updated_at", dtSort, mSortDescAbbrev);
                }
                else if (gvColumnHead.Header.ToString().Trim().ToUpper().Contains("FILE SIZE"))
                {
                    lstFenroDorSiteDocLib.DataContext = GetSortedList("size", dtSort, mSortDescAbbrev);
                }
                else if (gvColumnHead.Header.ToString().ToUpper().Contains(" "))
                {
                    // Any remaining header that contains a space sorts by "Type"; headers matching
                    // no branch leave the DataContext unchanged, though the direction has still
                    // been toggled.
                    lstFenroDorSiteDocLib.DataContext = GetSortedList("Type", dtSort, mSortDescAbbrev);
                }
                #endregion

                // Keeps mdtFenroDorDocLib in step with the re-sorted DataContext, which is null if
                // GetSortedList returned null.
                mdtFenroDorDocLib = lstFenroDorSiteDocLib.DataContext as DataTable;

                lstFenroDorSiteDocLib.UnselectAll();

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SidePanel.OnColumnHeaderClick_" + ex.Message.ToString(), SeldaTra.LoggingLevel.Major, null, true);
            }
        }

        /// <summary>
        /// Returns a copy of the table sorted by the column and direction, regrouped as FolderUp
        /// rows, then folders, then files, keeping the sorted order within each group. A null or
        /// empty table yields null, and a missing sort column returns the input table unchanged.
        /// </summary>
        public System.Data.DataTable GetSortedList(string pstrSortColumn, System.Data.DataTable pdtList2Sort, string pstrSortDirection)
        {
            System.Data.DataTable dtRet = null;
            System.Data.DataTable dtDataTable = null;
            try
            {
                if (pdtList2Sort != null && pdtList2Sort.Rows.Count > 0)
                {
                    if (pdtList2Sort.Columns.Contains(pstrSortColumn))
                    {
                        // Setting DefaultView.Sort also changes the sort of the caller's own table
                        // view. An empty direction gives the form "name " and sorts ascending.
                        pdtList2Sort.DefaultView.Sort = pstrSortColumn + " " + pstrSortDirection;

                        DataView dvSorted = pdtList2Sort.DefaultView;
                        dtDataTable = dvSorted.ToTable();
                        if (dtDataTable != null && dtDataTable.Rows.Count > 0)
                        {
                            // Clone copies only the schema, so rows are added back group by group;
                            // rows whose Type is not FolderUp, Folder or File are not copied.
                            dtRet = dtDataTable.Clone();
                            for (int i = 0; i < dtDataTable.Rows.Count; i++)
                            {
                                // Three passes over the same sorted rows make the grouping. For
                                // example, sorted rows File A, Folder B, FolderUp come out as
                                // FolderUp, Folder B, File A.
                                if (dtDataTable.Rows[i]["Type"].ToString().Trim().ToUpper() == "FOLDERUP")
                                {
                                    SetFilteredRow(dtDataTable, i, dtRet, 0, "FolderUp");
                                }
                            }
                            for (int i = 0; i < dtDataTable.Rows.Count; i++)
                            {
                                if (dtDataTable.Rows[i]["Type"].ToString().Trim().ToUpper() == "FOLDER")
                                {
                                    SetFilteredRow(dtDataTable, i, dtRet, 1, "Folder");
                                }
                            }
                            for (int i = 0; i < dtDataTable.Rows.Count; i++)
                            {
                                if (dtDataTable.Rows[i]["Type"].ToString().Trim().ToUpper() == "FILE")
                                {
                                    SetFilteredRow(dtDataTable, i, dtRet, 1, "File");
                                }
                            }
                        }
                    }
                    else
                    {
                        dtRet = pdtList2Sort;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SidePanel.GetSortedList() _" + ex.Message.ToString(), SeldaTra.LoggingLevel.Major, null, true);
            }

            // On an exception the log is written and whatever dtRet holds is returned: null or a
            // partly filled table.
            return dtRet;
        }

        /// <summary>
        /// Copies one row's values into a new row of the target table, placing FolderUp rows at
        /// index 0 and all others at the end.
        /// </summary>
        public void SetFilteredRow(DataTable pdtFilteredDatatable, int pintFilteredDatatableIndex, DataTable pdtSortedDataTable, int pintType, string pstrFileType)
        {
            DataRow dr = pdtFilteredDatatable.Rows[pintFilteredDatatableIndex];
            DataRow drDuplicate = pdtSortedDataTable.NewRow();
            // Assigning ItemArray copies the values, so the new row does not depend on the source
            // row, which may be removed next.
            drDuplicate.ItemArray = dr.ItemArray;
            if (pintType == 0)
            {
                // A type of 0 also removes the source row from the source table.
                pdtFilteredDatatable.Rows.Remove(dr);
            }
            if (pstrFileType.Trim().ToUpper() == "FOLDERUP")
            {
                pdtSortedDataTable.Rows.InsertAt(drDuplicate, 0);
            }
            else
            {
                // DataRowCollection.InsertAt with a position past the row count appends, so Count
                // + 1 adds the row at the end.
                pdtSortedDataTable.Rows.InsertAt(drDuplicate, pdtSortedDataTable.Rows.Count + 1);
            }
        }
        /// <summary>
        /// In save-as or publish mode, clicking a non-folder row copies its "filename" value into
        /// that control's file-name box, so the user can overwrite an existing file.
        /// </summary>
        private void lstFenroDorSiteDocLib_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Data.DataTable dt = null;
            int iIndex = lstFenroDorSiteDocLib.SelectedIndex;

            dt = lstFenroDorSiteDocLib.DataContext as System.Data.DataTable;

            if (this.objUCSaveAs != null
                || this.objUCSavePublish != null)
            {
                // SelectedIndex is used as a row index into the DataContext table, so the list
                // order and the table order must match; -1 means nothing is selected.
                if (iIndex != -1
                && dt != null
                && dt.Rows.Count > 0
                && dt.Rows[iIndex]["Type"].ToString().Trim().ToUpper() != "FOLDER"
                    && dt.Rows[iIndex]["Type"].ToString().Trim().ToUpper() != "FOLDERUP")
                {
                    if (this.objUCSavePublish != null)
                    {
                        this.objUCSavePublish.txtFileName.Text = dt.Rows[iIndex]["filename"].ToString().Trim();
                    }
                    else if (this.objUCSaveAs != null)
                    {
                        this.objUCSaveAs.txtFileName.Text = dt.Rows[iIndex]["filename"].ToString().Trim();
                    }
                }
            }
        }

        private void lstFenroDorSiteDocLib_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Return opens or navigates the selection the same way as a double-click.
                if (e.Key == System.Windows.Input.Key.Return)
                {
                    CreateListView();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SidePanel.lstFenroDorSiteDocLib_KeyDown() _" + ex.Message.ToString(), SeldaTra.LoggingLevel.Major, null, true);
            }
        }

        /// <summary>
        /// Method to create a view of the list with respect to selction in the appication
        /// </summary>
        public void CreateListView()
        {
            // Opens or navigates into the selected row through OpenFileHelper.OpenFile, then
            // re-attaches the background refresh handler and resizes the columns.
            this.Cursor = System.Windows.Input.Cursors.Wait;

            int iIndex = lstFenroDorSiteDocLib.SelectedIndex;
            System.Data.DataTable dtClickedItem = this.mdtFenroDorDocLib;

            if (this.objUCSaveAs != null
                || this.objUCSavePublish != null)
            {
                // In save modes, a selected File row is not opened; the method restores the cursor
                // and returns, leaving the file name chosen by the click handler.
                if (iIndex != -1
                && dtClickedItem != null
                && dtClickedItem.Rows.Count > 0
                && dtClickedItem.Rows[iIndex]["Type"].ToString().Trim().ToUpper() == "FILE")
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    return;
                }
            }

            mobjOpenFileHelper = new OpenFileHelper(mobjOpenFile, mobjSavePublishFile, mobjSaveAs, mobjUCOpenFile, mobjUCSaveAs, mobjUCSavePublish);

            mobjOpenFileHelper.objSite = objSite;
            mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;

            // The panel and its Dispatcher are passed so the helper can update this list, and
            // marshal onto the UI thread, while loading.
            mobjOpenFileHelper.OpenFile(this, this.Dispatcher);

            //Set the cursor to arrow
            this.Cursor = System.Windows.Input.Cursors.Arrow;

            if (Connector.mobjBackgroundManager != null)
            {
                if (objUCOpenFileControl != null)
                {
                    // Removing before adding keeps the handler subscribed exactly once, however
                    // many times this method runs; the publish control's handler is not attached
                    // here.
                    Connector.mobjBackgroundManager.RefreshEvent -= new BackgroundManager.NotifyRefreshEvent(objUCOpenFileControl.mobjBackgroundManager_RefreshEvent);
                    Connector.mobjBackgroundManager.RefreshEvent += new BackgroundManager.NotifyRefreshEvent(objUCOpenFileControl.mobjBackgroundManager_RefreshEvent);
                }
                else if (objUCSaveAs != null)
                {
                    Connector.mobjBackgroundManager.RefreshEvent -= new BackgroundManager.NotifyRefreshEvent(objUCSaveAs.mobjBackgroundManager_RefreshEvent);
                    Connector.mobjBackgroundManager.RefreshEvent += new BackgroundManager.NotifyRefreshEvent(objUCSaveAs.mobjBackgroundManager_RefreshEvent);
                }
            }

            //Set Column width
            SetColumnWidth();
        }

        /// <summary>
        /// Sizes the columns as percentages of the panel width less 10. Columns 2 to 4 keep a width
        /// of 0, so hidden columns stay hidden.
        /// </summary>
        public void SetColumnWidth()
        {
            try
            {
                // For example, ActualWidth 510 gives a base of 500, so the columns become 35, 200,
                // 60, 90 and 110; the five shares add up to 99 percent.
                lstFileview.Columns[0].Width = ((this.ActualWidth - 10) * 7 / 100);     //img
                lstFileview.Columns[1].Width = ((this.ActualWidth - 10) * 40 / 100);     //NAME

                if (lstFileview.Columns[2].Width != 0)
                {
                    lstFileview.Columns[2].Width = ((this.ActualWidth - 10) * 12 / 100);    //File Size
                }

                if (lstFileview.Columns[3].Width != 0)
                {
                    lstFileview.Columns[3].Width = ((this.ActualWidth - 10) * 18 / 100);     //Modified
                }

                if (lstFileview.Columns[4].Width != 0)
                {
                    lstFileview.Columns[4].Width = ((this.ActualWidth - 10) * 22 / 100);     //Modified By
                }
            }
            catch (Exception ex)
            {
                // Fewer than five columns, or a negative width from a very narrow panel, throws
                // and ends up in this log call.
                SeldaTra.Helper.WriteToLogFile("SidePanel.cs -  SetColumnWidth() " + ex.Message, SeldaTra.LoggingLevel.Major, null, true);
            }
        }
    }
}
