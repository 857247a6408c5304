/*
 * A WPF control that lets the user pick a site, browse its folders in a side-panel list, and then
 * either save the current Office document under a chosen name and folder or open the selected
 * item. Loading creates an OpenFileHelper, can fill the site combo, prefills the file name and
 * subscribes to background refresh events, which Unloaded removes again. Picking a site runs the
 * list fetch on a thread-pool delegate, then posts SaveAsDialogUI back to the dispatcher to bind
 * the table, sort it and rebuild the breadcrumb. Saving writes folder id, file name and site into
 * the SaveAs dialog and closes the window, with mblnIsClosed telling the dialog whether a target
 * was chosen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using SeldaTra;
using Newtonsoft.Json;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_SaveAs.xaml
    /// </summary>
    public partial class UC_SaveAs : UserControl
    {
        #region Definition

      

        System.Windows.Threading.DispatcherTimer mobjProgressBarTimer;
        System.Windows.Controls.ProgressBar mobjProgressBar;
        /// <summary>
        /// Encoded breadcrumb path built by CreateBreadCrumb: each level is "name&lt;_~_&gt;id"
        /// followed by "&lt;_/_&gt;", so a two-level path looks like
        /// "A&lt;_~_&gt;1&lt;_/_&gt;B&lt;_~_&gt;2&lt;_/_&gt;". Site changes and SaveAsDialogUI
        /// reset it to empty.
        /// </summary>
        public string mstrBreadCrumbFolder = string.Empty;
        OpenFileHelper mobjOpenFileHelper;
        public List<SiteOffice> mstrSites = new List<SiteOffice>();
        /// <summary>
        /// Id of the folder whose contents are listed, empty at the site root. btnSave_Click uses
        /// it as the save target when the selected row is not a folder, SetListViewData reloads it,
        /// and a background refresh is applied only when its folder id equals this value.
        /// </summary>
        public string mstrLastFolderID = string.Empty;
        /// <summary>
        /// Table last bound to the side-panel list; replaced on site change, refresh and background
        /// refresh.
        /// </summary>
        public System.Data.DataTable mdtListViewItems;
        Connector lobjConnector;
        /// <summary>
        /// Site chosen in the combo, resolved by display name in cmbSiteName_SelectionChanged and
        /// copied into objSaveAs on save and into the helper on refresh.
        /// </summary>
        public SeldaTra.SiteOffice mobjSite;
        /// <summary>
        /// One-shot flag consumed by Grid_SizeChanged: when set, the Name column is reset to 40
        /// percent of the width even if the dialog is at its minimum width, and the flag is
        /// cleared.
        /// </summary>
        public bool mblnIsSearchCloseClicked;
        /// <summary>
        /// Document being saved; a non-null mobjProperties means it carries a stored site and last
        /// folder, which SaveAsDialogUI compares with the selected site.
        /// </summary>
        private OfficeConnectUI.MSOffice.OfficeDocument mobjOfficeDoc;
        /// <summary>
        /// Office document being saved.
        /// </summary>
        public OfficeConnectUI.MSOffice.OfficeDocument OfficeDoc
        {
            get
            {
                return mobjOfficeDoc;
            }
            set
            {
                mobjOfficeDoc = value;
            }
        }

        private UC_SidePanel mSidePanelControl;
        /// <summary>
        /// Side panel control.
        /// </summary>
        public UC_SidePanel SidePanelControl
        {
            get
            {
                return mSidePanelControl;
            }

            set
            {
                mSidePanelControl = value;
            }
        }

        /// <summary>
        /// Hosting dialog; btnSave_Click and btnCancel_Click hand their result to it through
        /// mstrFolderID, mstrFileName, mobjSite and mblnIsClosed.
        /// </summary>
        private SaveAs mobjSaveAs;
        /// <summary>
        /// Save As Dialog
        /// </summary>
        public SaveAs objSaveAs
        {
            get
            {
                return mobjSaveAs;
            }

            set
            {
                mobjSaveAs = value;
            }
        }

        /// <summary>
        /// Save and Publish dialog, when this control is hosted there instead of in Save As
        /// </summary>
        public SavePublishFile objSavePublishFile { get; set; }

        /// <summary>
        /// Office application hosting the document; its mobjApplicationType decides which extension
        /// GetExtension returns.
        /// </summary>
        private OfficeConnectUI.MSOffice.OfficeApplication mOfficeApplication;

        public OfficeConnectUI.MSOffice.OfficeApplication objOfficeApplication
        {
            get
            {
                return mOfficeApplication;
            }

            set
            {
                mOfficeApplication = value;
            }
        }
        #endregion

        public UC_SaveAs()
        {
            InitializeComponent();
            // The side panel is the list control declared in the XAML, so SidePanelControl is
            // usable as soon as InitializeComponent has run.
            mSidePanelControl = lstMangoSiteDocLib;
            lstMangoSiteDocLib.objUCSaveAs = this;
            // The constructor runs before any property setter, so the side panel receives the
            // field's default value here.
            lstMangoSiteDocLib.objOfficeApplication = objOfficeApplication;
        }

        #region SAVE/OPEN FILE

        
        [DllImport("wininet.dll", EntryPoint = "InternetCheckConnection")]
        private static extern bool InternetCheckConnection(string url, int flag, int ReservedValue);

        /// <summary>
        /// For saving the file into the selected folder, or opening the selected item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string lstrFileName = string.Empty;
            try
            {
                
                // The same button serves both modes: when its caption reads OPEN, compared trimmed
                // and case-insensitively, the selected list item is opened instead of saved.
                if (btnSave.Content.ToString().Trim().ToUpper() == "OPEN")
                {
                    // With no selection the index is -1 and the Rows lookup below throws; the
                    // catch block at the end of the method logs it.
                    int lintSelectedIndex = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                    DataTable ldtListViewItem = SidePanelControl.mdtFenroDorDocLib;
                    lstrFileName = ldtListViewItem.Rows[lintSelectedIndex]["filename"].ToString();
                    mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                    mobjOpenFileHelper.OpenFile(SidePanelControl, this.Dispatcher);
                    // The window closes only when the row's is_virtual_folder column is empty; any
                    // other value leaves the dialog open after OpenFile has run.
                    if(ldtListViewItem.Rows[lintSelectedIndex]["is_virtual_folder"].ToString() == string.Empty)
                    {
                        CloseParentWindow();
                    }
                }
                else
                {
                    // A blank or whitespace-only name shows a prompt and leaves the dialog open.
                    if (txtFileName.Text.Trim() != string.Empty)
                    {
                        // ValidateString shows its own message on failure, so nothing else is done
                        // here when it returns false.
                        if (ValidateString(txtFileName.Text.Trim()))
                        {
                            // A name with no dot gets the application's extension, for example
                            // "Report" in Word becomes "Report.docx"; GetExtension returns an
                            // empty string for other application types, leaving the name
                            // unchanged.
                            if(!txtFileName.Text.Trim().Contains("."))
                            {
                                txtFileName.Text = txtFileName.Text.Trim() + GetExtension().Trim();
                            }
                            else
                            {
                                string lstrExtension = GetExtension().Trim();
                                // A name that already has a dot keeps it and gets the extension
                                // appended only when HasValidExtension rejects it, for example
                                // "Budget.final" in Excel becomes "Budget.final.xlsx" if that
                                // check fails.
                                bool blnIsvalidExtension = Helper.HasValidExtension(txtFileName.Text, lstrExtension);
                                if(blnIsvalidExtension == false)
                                {
                                    txtFileName.Text = txtFileName.Text.Trim() + lstrExtension;
                                }
                            }
                            int lintSelectedIndex = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                            // The existing-name lookups below run against the table currently
                            // bound to the list, so only names in the folder being shown are
                            // detected.
                            DataTable ldtListViewItem = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                            if (OfficeDoc.mblnIsServerDocument == true)
                            {
                                lstrFileName = txtFileName.Text.Trim();
                                #region Fixed - Office App (Mac): Save the File into sub folder , is not functional
                                if (lstrFileName.Contains("'"))
                                {
                                    // DataTable.Select filters quote string literals with single
                                    // quotes, so each apostrophe is doubled to keep it literal:
                                    // "Bob's.docx" becomes the filter filename='Bob''s.docx'.
                                    lstrFileName = lstrFileName.Replace("'", "''");
                                } 
                                #endregion
                                // The match is on the whole file name and follows the table's
                                // CaseSensitive setting, which is false by default, so
                                // "REPORT.docx" would also match "report.docx".
                                DataRow[] rows = ldtListViewItem.Select("filename='" + lstrFileName.Trim() + "'");
                                if (rows.Length > 0)
                                {
                                    // ShowMessage leaves the user's answer in the static
                                    // ConnectorHelper.mstrResult, which is read right after the
                                    // call.
                                    ConnectorHelper.ShowMessage(txtFileName.Text.Trim() + " already exists. Do you want to overwrite?", "Overwrite",
                                        "YesNo", "Question", GetParentWindow(), "", false, false);
                                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                                    {
                                        // Target folder rule: a selected folder row means save
                                        // into that folder, a selected file row means the folder
                                        // being shown, and no selection falls back to the static
                                        // OpenFileHelper.mstrFolderID.
                                        if (lintSelectedIndex != -1)
                                        {
                                            if (ldtListViewItem.Rows[lintSelectedIndex]["Type"].ToString().Trim().ToUpper() == "FOLDER")
                                            {
                                                objSaveAs.mstrFolderID = ldtListViewItem.Rows[lintSelectedIndex]["id"].ToString().Trim();

                                            }
                                            else
                                            {
                                                objSaveAs.mstrFolderID = mstrLastFolderID;
                                            }
                                        }
                                        else
                                        {
                                            objSaveAs.mstrFolderID = OpenFileHelper.mstrFolderID;
                                        }
                                        objSaveAs.mstrFileName = txtFileName.Text.Trim();
                                        objSaveAs.mobjSite = mobjSite;
                                    }
                                    else if (ConnectorHelper.mstrResult.ToUpper() == "NO")
                                    {
                                        // Declining the overwrite keeps the dialog open so another
                                        // name can be entered, and marks the dialog as not
                                        // completed.
                                        mobjSaveAs.mblnIsClosed = false;
                                        return;
                                    }
                                    
                                }
                                else
                                {
                                    if (lintSelectedIndex != -1)
                                    {
                                        if (ldtListViewItem.Rows[lintSelectedIndex]["Type"].ToString().Trim().ToUpper() == "FOLDER")
                                        {
                                            objSaveAs.mstrFolderID = ldtListViewItem.Rows[lintSelectedIndex]["id"].ToString().Trim();

                                        }
                                        else
                                        {
                                            objSaveAs.mstrFolderID = mstrLastFolderID;
                                        }
                                    }
                                    else
                                    {
                                        objSaveAs.mstrFolderID = OpenFileHelper.mstrFolderID;
                                    }
                                    objSaveAs.mstrFileName = txtFileName.Text.Trim();
                                    objSaveAs.mobjSite = mobjSite;
                                }
                            }
                            else
                            {
                                lstrFileName = txtFileName.Text.Trim();
                                #region Fixed - Office App (Mac): Save the File into sub folder , is not functional
                                if (lstrFileName.Contains("'"))
                                {
                                    lstrFileName = lstrFileName.Replace("'", "''");
                                } 
                                #endregion
                                DataRow[] rows2 = ldtListViewItem.Select("filename='" + lstrFileName + "'");
                                if (rows2.Length > 0)
                                {
                                    // This branch asks with a different caption and returns only
                                    // on NO; on any other answer it goes on to choose the target
                                    // below.
                                    ConnectorHelper.ShowMessage(txtFileName.Text.Trim() + " already exists. Do you want to overwrite?", "OfficeConnect",
                                        "YesNo", "Question", GetParentWindow(), "", false, false);
                                    if (ConnectorHelper.mstrResult.ToUpper() == "NO")
                                    {
                                        mobjSaveAs.mblnIsClosed = false;
                                        return;
                                    }
                                }
                                // The name is escaped and looked up again: when it already exists,
                                // the save goes into the folder being shown whatever row is
                                // selected, so the existing file is the one overwritten.
                                lstrFileName = txtFileName.Text.Trim();
                                #region Fixed - Office App (Mac): Save the File into sub folder , is not functional
                                if (lstrFileName.Contains("'"))
                                {
                                    lstrFileName = lstrFileName.Replace("'", "''");
                                } 
                                #endregion
                                DataRow[] rows = ldtListViewItem.Select("filename='" + lstrFileName + "'");
                                if (rows.Length > 0)
                                {
                                    objSaveAs.mstrFolderID = mstrLastFolderID;
                                    objSaveAs.mstrFileName = txtFileName.Text.Trim();
                                    objSaveAs.mobjSite = mobjSite;
                                }
                                else
                                {
                                    // Same target-folder rule as the server-document branch when
                                    // the name is new.
                                    if (lintSelectedIndex != -1)
                                    {
                                        if (ldtListViewItem.Rows[lintSelectedIndex]["Type"].ToString().Trim().ToUpper() == "FOLDER")
                                        {
                                            objSaveAs.mstrFolderID = ldtListViewItem.Rows[lintSelectedIndex]["id"].ToString().Trim();

                                        }
                                        else
                                        {
                                            objSaveAs.mstrFolderID = mstrLastFolderID;
                                        }
                                    }
                                    else
                                    {
                                        objSaveAs.mstrFolderID = OpenFileHelper.mstrFolderID;
                                    }
                                    objSaveAs.mstrFileName = txtFileName.Text.Trim();
                                    objSaveAs.mobjSite = mobjSite;
                                }
                            }

                            // The parent window is closed first, and mblnIsClosed is then set to
                            // true so the SaveAs dialog knows a target was chosen.
                            CloseParentWindow();
                            objSaveAs.mblnIsClosed = true;
                        }
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Please enter file name.", "Save As", "OK", "Exclamation",
                            GetParentWindow(),"",false,false);
                    }
                }
                
            }
            catch (System.Exception Ex)
            {
                // Failures are only logged; the user sees no message and the dialog stays as it
                // was.
                Helper.WriteToLogFile("UC_SaveAs.btnSave_Click" + Ex.Message, LoggingLevel.Error, null, true);
            }
        }
        #endregion
        
        /// <summary>
        /// Closes the parent window.
        /// </summary>
        public bool CloseParentWindow()
        {
            bool lblnCheckVal = false;
            try
            {
                // The search starts at the parent's parent and climbs the logical tree until it
                // reaches a Window or runs out of parents.
                DependencyObject obj = this.Parent;
                obj = LogicalTreeHelper.GetParent(obj);
                for (; obj != null && !(obj is Window); obj = LogicalTreeHelper.GetParent(obj)) ;
                Window win = (Window)obj;
                if (win != null)
                {
                    win.Close();
                }
                // True is returned even when no Window was found and nothing was closed; false
                // comes only from an exception.
                lblnCheckVal = true;
                return lblnCheckVal;
            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.CloseParentWindow() -" + Ex.Message, LoggingLevel.Error, null, true);
                return lblnCheckVal;
            }
        }

        /// <summary>
        /// Returns parent window.
        /// </summary>
        /// <returns></returns>
        public Window GetParentWindow()
        {
            // Unlike CloseParentWindow this looks exactly two levels up and does not climb
            // further, so it returns null when that element is not a Window; callers pass the
            // result as the owner of message boxes.
            DependencyObject obj = this.Parent;
            obj = LogicalTreeHelper.GetParent(obj);
            Window win = obj as Window;
            return win;
        }

        /// <summary>
        /// For Calcel button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is cleared before closing so the dialog treats the close as cancelled.
                objSaveAs.mblnIsClosed = false;
                CloseParentWindow();
            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.btnCancel_Click" + Ex.Message, LoggingLevel.Error, null, true);
            }
        }

        #region COMBOBOX CODE
        /// <summary>
        /// Signature used to run FetchSaveAsDialougeData asynchronously through the delegate's
        /// BeginInvoke.
        /// </summary>
        private delegate void FetchSaveAsDialogDatDelegate(string pstrSiteName);
        /// <summary>
        /// Fired when combobox selection is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbSiteName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string lstrSelectedSiteFolderName = string.Empty;
            string lstrSiteName = string.Empty;
            try
            {
                // The site is always replaced by the lookup further down; this only guarantees a
                // non-null object before that point.
                if (mobjSite == null)
                {
                    mobjSite = new SiteOffice();
                }
                // The wait cursor set here is restored in the finally block of SaveAsDialogUI,
                // which runs after the background fetch completes.
                this.Cursor = Cursors.Wait;
                FenroDorSites lobjFenroDorSite = new FenroDorSites();
                AddNewContentItem lobjAddNewContentItem = new AddNewContentItem();
                // Each combo entry is a ComboBoxItem whose Content is an AddNewContentItem showing
                // the site name and a tick mark.
                ComboBoxItem cmbitem = (ComboBoxItem)cmbSiteName.SelectedValue;
                mdtListViewItems = new DataTable();
                mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                imgBreadCrumbArrow.objOpenFileHelper = mobjOpenFileHelper;
                AddNewContentItem lobjNewContentItem = (AddNewContentItem)cmbitem.Content;
                lobjNewContentItem.tickSelected.Visibility = Visibility.Visible;
                lstrSiteName = System.Convert.ToString(lobjNewContentItem.lblContentSiteName.Text);
                // Site details are looked up by the displayed name, so two sites with the same
                // display name cannot be told apart here.
                mobjSite = lobjFenroDorSite.GetSiteURLdetails(lstrSiteName);

                mstrBreadCrumbFolder = string.Empty;
                // Hides the tick on the entry that lost the selection so only the current site
                // shows as selected.
                if (e.RemovedItems.Count > 0)
                {
                    foreach (ComboBoxItem comboItem in e.RemovedItems)
                    {
                        AddNewContentItem newItem = comboItem.Content as AddNewContentItem;
                        if (newItem != null)
                        {
                            newItem.tickSelected.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                FetchSaveAsDialogDatDelegate lobjFetchSaveAsDialogData = new FetchSaveAsDialogDatDelegate(FetchSaveAsDialougeData);
                // BeginInvoke on the delegate runs the fetch on a thread-pool thread with no
                // callback, keeping the UI responsive; the fetch handles its own exceptions and
                // posts the UI update back through the Dispatcher.
                lobjFetchSaveAsDialogData.BeginInvoke(lstrSiteName, null, null);
            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.cmbSiteName_SelectionChanged" + Ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Called from Combobox selectionchange event.
        /// </summary>
        /// <param name="pstrSiteName"></param>
        private void FetchSaveAsDialougeData(string pstrSiteName)
        {
            string lstrFolderID = string.Empty;
            string lstrEventName = "COMBOBOX_SELECTIONCHANGED";
            try
            {
                // Pushes the newly chosen site into the side panel and helper before fetching,
                // since GetListViewData reads its site from the helper.
                SidePanelControl.objSite = mobjSite;
                mobjOpenFileHelper.objSite = mobjSite;
                mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                mobjOpenFileHelper.mobjUCSaveAs = this;
                // Both branches fetch the site root with the same arguments; the only difference
                // is that a document with stored properties also clears mstrLastFolderID, so later
                // saves and refreshes start from the root.
                if (OfficeDoc.mobjProperties == null)
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, lstrEventName, false);
                }
                else
                {
                    mstrLastFolderID = string.Empty;
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, lstrEventName, false);

                }
                // The table is built off the UI thread, so binding it has to be posted to the
                // Dispatcher; this is posted on failure too so the cursor and refresh icon are
                // still restored.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SaveAsDialogUIDelegate(SaveAsDialogUI));

            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.cs -  FetchSaveAsDialougeData " + Ex.Message, LoggingLevel.Error, null, true);
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SaveAsDialogUIDelegate(SaveAsDialogUI));
            }

        }

        private delegate void SaveAsDialogUIDelegate();

        /// <summary>
        /// Dispatcher.BeginInvoke takes a Delegate, so lambdas passed to it need a concrete
        /// delegate type such as this one.
        /// </summary>
        public delegate void UpdaterDelegate();

        /// <summary>
        /// Contains all SaveAs UI Logic.
        /// </summary>
        private void SaveAsDialogUI()
        {
            string lstrSelectedSiteFolderName = string.Empty;
            try
            {
                // When the document's stored site has the same trimmed, case-insensitive name as
                // the selected site, the header setup receives its LastFolderID and the table is
                // sorted by the remembered column; otherwise the header is set up for the root
                // without re-sorting.
                if (OfficeDoc.mobjProperties != null)
                {
                    if (OfficeDoc.mobjProperties.objSite.Name.Trim().ToUpper() == mobjSite.Name.Trim().ToUpper())
                    {
                        mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, OfficeDoc.mobjProperties.LastFolderID);
                        mdtListViewItems = SetDefaultSorting(mdtListViewItems);
                    }
                    else
                    {
                        mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, string.Empty);
                    }
                }
                else
                {
                    mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, string.Empty);
                }
                SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                // Keeps the first three children of the breadcrumb panel and removes the entries
                // after them, so the folder trail can be rebuilt from scratch.
                Panel_Breadcrumb.Children.RemoveRange(3, 100);
                SidePanelControl.SetColumnWidth();
                if (OfficeDoc.mobjProperties != null)
                {
                    if (OfficeDoc.mobjProperties.objSite.Name.Trim().ToUpper() == mobjSite.Name.Trim().ToUpper())
                    {
                        if (OfficeDoc.mobjProperties.LastFolderID != string.Empty)
                        {
                            // BREADCRUMB mode replaces the whole breadcrumb string with the stored
                            // encoded path instead of appending to it.
                            CreateBreadCrumb(OfficeDoc.mobjProperties.LastFolderPath, "", "BREADCRUMB");
                        }
                    }
                    else
                    {
                        // For a different site or a document without properties, the breadcrumb
                        // string is emptied and the overflow arrow hidden.
                        mstrBreadCrumbFolder = string.Empty;
                        if (imgBreadCrumbArrow.Visibility == Visibility.Visible)
                        {
                            imgBreadCrumbArrow.Visibility = Visibility.Hidden;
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
            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.cs -  SaveAsDialogUI " + Ex.Message, LoggingLevel.Error, null, true);
            }
            finally
            {
                // Runs on success and failure alike, undoing the wait cursors and the disabled
                // refresh icon set in UserControl_Loaded and cmbSiteName_SelectionChanged.
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                objSaveAs.Cursor = System.Windows.Input.Cursors.Arrow;
                imgRefresh.IsEnabled = true;
                imgRefresh.Cursor = System.Windows.Input.Cursors.Hand;
            }

        }

        /// <summary>
        /// Sorting DataTable on Last Column Selected.
        /// </summary>
        /// <param name="pdtListViewItem"></param>
        /// <returns></returns>
        public DataTable SetDefaultSorting(DataTable pdtListViewItem)
        {
            DataTable ldtDataTable = null;
            Binding lobjColumn = null;
            // Re-applies the column the user last sorted by, matched by header text: a header
            // containing "NAME" sorts by the Name binding path, "MODIFIED" without "MODIFIED BY"
            // by updated_at, "MODIFIED BY" by that column's binding path, and "FILE SIZE" by size,
            // all in the remembered direction.
            if (SidePanelControl.mgvlastColumnSorted != null)
            {
                if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("NAME"))
                {

                    lobjColumn = SidePanelControl.gvcName.DisplayMemberBinding as Binding;
                    // A header matching none of these leaves the result null, and null is what the
                    // caller then binds.
                    ldtDataTable = SidePanelControl.GetSortedList(lobjColumn.Path.Path, pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED") && !SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    ldtDataTable = SidePanelControl.GetSortedList("updated_at", pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    lobjColumn = SidePanelControl.gvcModifiedBy.DisplayMemberBinding as Binding;
                    ldtDataTable = SidePanelControl.GetSortedList(lobjColumn.Path.Path, pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("FILE SIZE"))
                {
                    ldtDataTable = SidePanelControl.GetSortedList("size", pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
            }
            else
            {
                // With no sort chosen yet, the list is sorted by updated_at descending and that
                // choice is stored on the side panel, so later calls take the branch above and
                // keep the same order.
                SidePanelControl.gvcModified.HeaderTemplate = (DataTemplate)SidePanelControl.lstFenroDorSiteDocLib.FindResource("HeaderTemplateDescending");
                ldtDataTable = SidePanelControl.GetSortedList("updated_at", pdtListViewItem, "desc");
                SidePanelControl.mSortDescAbbrev = "desc";
                SidePanelControl.mSortdirection = "Descending";
                SidePanelControl.mgvlastColumnSorted = SidePanelControl.gvcModified;
                SidePanelControl.mstrlastColumnSorted = SidePanelControl.gvcModified.Header.ToString();

            }
            return ldtDataTable;
        }

        /// <summary>
        /// Create the breadcrumb.
        /// </summary>
        /// <param name="pstrFolderName"></param>
        /// <param name="pstrFolderID"></param>
        /// <param name="pstrEventName"></param>
        public void CreateBreadCrumb(string pstrFolderName, string pstrFolderID, string pstrEventName)
        {
            try
            {
                BreadCrumb lobjBreadCrumb = new BreadCrumb(SidePanelControl);
                // Modes: BREADCRUMB replaces the path with pstrFolderName, FOLDERUP drops the last
                // level, WINDOWRESIZED keeps the path, and any other event name appends the folder
                // as a new level.
                if (pstrEventName == "BREADCRUMB")
                {
                    mstrBreadCrumbFolder = "";
                    mstrBreadCrumbFolder = pstrFolderName;
                }
                else if (pstrEventName == "FOLDERUP")
                {
                    string[] lstrListBreadcrumb = Regex.Split(mstrBreadCrumbFolder, "<_/_>");
                    string lstrNewFolderItem = string.Empty;
                    // The path ends with a delimiter, so splitting leaves an empty last element;
                    // stopping at Length - 2 drops that element and the last level. For example,
                    // "A<_~_>1<_/_>B<_~_>2<_/_>" splits into three parts and becomes
                    // "A<_~_>1<_/_>".
                    for (int i = 0; i < lstrListBreadcrumb.Length - 2; i++)
                    {
                        lstrNewFolderItem = lstrNewFolderItem + lstrListBreadcrumb[i].ToString() + "<_/_>";
                    }
                    mstrBreadCrumbFolder = lstrNewFolderItem;
                }
                else if (pstrEventName == "WINDOWRESIZED")
                {
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder;
                }
                else
                {
                    string lstrFoldeField = pstrFolderName + "<_~_>" + pstrFolderID;
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder + lstrFoldeField + "<_/_>";
                }
                string[] lstrDataContext = Regex.Split(mstrBreadCrumbFolder, "<_/_>");
                int cnt = 0;
                double lfloatParentWindowWidth = GetParentWindowWidth();
                UC_BreadcrumbActiveLink lbnlBreadCrumbFolder = null;
                double lflaotBreadcrumbLenght = 0;
                int lintCntr = 0;
                // Walks from the deepest level towards the root, estimating 7 units of width per
                // character. Once the running total passes the window width minus 75, that level
                // and every level nearer the root are counted as overflow, since the total only
                // grows.
                for (int i = lstrDataContext.Length - 2; i >= 0; i--)
                {
                    lbnlBreadCrumbFolder = new UC_BreadcrumbActiveLink();
                   
                    string lstrFolders = lstrDataContext[i].ToString();
                    string[] lstrFolder = Regex.Split(lstrFolders, "<_~_>");
                    lbnlBreadCrumbFolder.txtBreadcrumbactiveLink.Text = lstrFolder[0].ToString();


                    double lflaotValue = Convert.ToDouble(lstrFolder[0].Length) * 7;
                    lflaotBreadcrumbLenght += lflaotValue;

                    // Example: window width 400 gives a limit of 325; three 20-character names add
                    // 140, 280 and 420, so the two deepest stay visible (lintCntr = 2) and the
                    // root-side one overflows (cnt = 1).
                    if (lflaotBreadcrumbLenght > lfloatParentWindowWidth - 75)
                    {
                        cnt = cnt + 1;
                    }
                    else
                    {
                        lintCntr = lintCntr + 1;
                    }
                }
                // The arrow is shown whenever at least one level did not fit.
                if (cnt > 0)
                {
                    imgBreadCrumbArrow.Visibility = Visibility.Visible;
                }
                else
                {
                    imgBreadCrumbArrow.Visibility = Visibility.Collapsed;
                }
                // BreadCrumb builds the panel from the encoded path and the overflow and visible
                // counts worked out above.
                lobjBreadCrumb.CreateBreadCrumb(this, Panel_Breadcrumb, pstrFolderID, mstrBreadCrumbFolder, cnt, lintCntr);
                lflaotBreadcrumbLenght = 0;
                lintCntr = 0;
            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.CreateBreadCrumb_" + Ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Gets parent window width.
        /// </summary>
        /// <returns></returns>
        public double GetParentWindowWidth()
        {
            DependencyObject obj = this.Parent;
            // Assumes the control's grandparent is the Window; otherwise win is null and reading
            // Width throws, which CreateBreadCrumb's catch block logs.
            obj = LogicalTreeHelper.GetParent(obj);
            Window win = null;
            win = obj as Window;
            double lfloatWidth = Convert.ToDouble(win.Width);
            return lfloatWidth;
        }

        #endregion


        /// <summary>
        /// Fills the site combo box and initializes the dialog when loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            FillSiteComboBox lobjFillComboBoxValue = new FillSiteComboBox();
            try
            {
                // Wait cursor and disabled refresh stay in place until SaveAsDialogUI's finally
                // block restores them.
                objSaveAs.Cursor = System.Windows.Input.Cursors.Wait;
                imgRefresh.IsEnabled = false;
                imgRefresh.Cursor = System.Windows.Input.Cursors.Wait;
                if (mobjOfficeDoc != null)
                {
                    if (mobjOfficeDoc.mobjProperties != null)
                    {
                        // The remembered folder is cleared before any site loads, and
                        // SaveAsDialogUI rebuilds a breadcrumb only when LastFolderID is
                        // non-empty.
                        mobjOfficeDoc.mobjProperties.LastFolderPath = string.Empty;
                        mobjOfficeDoc.mobjProperties.LastFolderID = string.Empty;
                    }
                }
                // Static counter shared across dialogs. Traced from zero: a first Loaded raises it
                // to 1 and fills the combo; a second Loaded raises it to 2, skips filling, and the
                // finally block resets it to 0.
                Helper.mintIsOpenDialogCalled++;
                mobjOpenFileHelper = new OpenFileHelper(null, null, objSaveAs, null, this, null);
                mobjOpenFileHelper.SidePanelControl = lstMangoSiteDocLib;
                mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                txtSearch.objOfficeApplication = objOfficeApplication;
                imgBreadCrumbArrow.objUCSaveAs = this;
                txtSearch.objUCSaveAs = this;
                
                if (Helper.mintIsOpenDialogCalled == 1)
                {    lobjFillComboBoxValue.FillCombo(cmbSiteName);
                    if (OfficeDoc.mobjProperties != null)
                    {
                        mobjSite = OfficeDoc.mobjProperties.objSite;
                        cmbSiteName.SelectedIndex = 0;
                    }
                    else
                    {
                       cmbSiteName.SelectedIndex = 0;
                    }
                }
                // The suggested name comes from the current document, with apostrophes removed by
                // Helper.RemoveApostrophe and the extension added when there is no dot.
                txtFileName.Text = objOfficeApplication.Application.CurrentDocument.CurrentDocumentName.Trim();
                txtFileName.Text = Helper.RemoveApostrophe(txtFileName.Text);
                if (!txtFileName.Text.Trim().Contains("."))
                {
                    txtFileName.Text = txtFileName.Text + GetExtension();
                }
                // Subscribes to a static event, which keeps this control reachable until
                // UserControl_Unloaded removes the handler.
                Connector.mobjBackgroundManager.RefreshEvent += new BackgroundManager.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("SaveAs.cs -  UserControl_Loaded " + Ex.Message, LoggingLevel.Error, null, true);
            }
            finally
            {
                if (Helper.mintIsOpenDialogCalled == 2)
                {
                    Helper.mintIsOpenDialogCalled = 0;
                }
            }
        }
        
        public void mobjBackgroundManager_RefreshEvent(object sender, string pstrFolderID, DataTable pdtList)
        {
            // The event can arrive off the UI thread, so all list work is posted to the
            // Dispatcher.
            this.Dispatcher.BeginInvoke(new UpdaterDelegate(() =>
            {
                string lintSelectedItemID = string.Empty;
                int lintSelectedIndex = 0;
                DataTable ldtDataTable = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;

                // The selected row's id is remembered before the table is replaced so the same
                // item can be selected again afterwards.
                lintSelectedIndex = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                if (lintSelectedIndex != -1)
                {
                    lintSelectedItemID = ldtDataTable.Rows[lintSelectedIndex]["id"].ToString();
                }
                
                // Only a refresh for the folder being shown, compared trimmed, updates the list;
                // refreshes for other folders are ignored.
                if (mstrLastFolderID != null && mstrLastFolderID.Trim() == pstrFolderID.Trim())
                {
                    if (pstrFolderID.Trim() == string.Empty)
                    {
                        // At the site root only rows whose id is CLOUD, PROJECT or GROUP, or whose
                        // show_in_upload column reads TRUE, are kept. They are copied through
                        // ItemArray into a clone that shares the source schema.
                        mdtListViewItems = new DataTable();
                        mdtListViewItems = pdtList.Clone();
                        for (int cnt = 0; cnt < pdtList.Rows.Count; cnt++)
                        {
                            if (pdtList.Rows[cnt]["id"].ToString().Trim().ToUpper() == "CLOUD" ||
                                pdtList.Rows[cnt]["id"].ToString().Trim().ToUpper() == "PROJECT" ||
                                pdtList.Rows[cnt]["id"].ToString().Trim().ToUpper() == "GROUP")
                            {
                                DataRow dRow1 = pdtList.Rows[cnt];
                                DataRow dNewRow1 = mdtListViewItems.NewRow();
                                dNewRow1.ItemArray = dRow1.ItemArray;
                                mdtListViewItems.Rows.Add(dNewRow1);
                            }
                            else if (pdtList.Columns.Contains("show_in_upload") && pdtList.Rows[cnt]["show_in_upload"].ToString().Trim().ToUpper() == "TRUE")
                            {
                                DataRow dRow2 = pdtList.Rows[cnt];
                                DataRow dNewRow2 = mdtListViewItems.NewRow();
                                dNewRow2.ItemArray = dRow2.ItemArray;
                                mdtListViewItems.Rows.Add(dNewRow2);
                            }
                        }
                    }
                    else
                    {
                        mdtListViewItems = pdtList;
                        // Inside a folder the incoming table is used as is and sorted with the
                        // helper's SetDefaultSorting.
                        mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(mdtListViewItems);
                    }
                    SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                    ldtDataTable = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                    // Reselects by comparing ids case-insensitively, assuming list items are in
                    // the same order as the table rows; if the old id is gone, the new binding's
                    // selection is left as it is.
                    for (int cnt1 = 0; cnt1 < SidePanelControl.lstFenroDorSiteDocLib.Items.Count; cnt1++)
                    {
                        if (lintSelectedItemID.ToUpper() == ldtDataTable.Rows[cnt1]["id"].ToString().ToUpper())
                        {
                            SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = cnt1;
                            SidePanelControl.SetColumnWidth();

                            return;
                        }
                    }
                }
                return;
            }));
        }

        /// <summary>
        /// Gets rhe extension based upon application type.
        /// </summary>
        /// <returns></returns>
        public string GetExtension()
        {
            string strExtension = string.Empty;
            // Maps PowerPoint, Excel and Word to their default extensions; any other application
            // type yields an empty string.
            if (objOfficeApplication.mobjApplicationType == OfficeConnectUI.MSOffice.ApplicationType.PowerPoint)
            {
                strExtension = ".pptx";
            }
            else if (objOfficeApplication.mobjApplicationType == OfficeConnectUI.MSOffice.ApplicationType.Excel)
            {
                strExtension = ".xlsx";
            }
            else if (objOfficeApplication.mobjApplicationType == OfficeConnectUI.MSOffice.ApplicationType.Word)
            {
                strExtension = ".docx";
            }
            return strExtension;
        }

        /// <summary>
        /// Refresh the listview.
        /// </summary>
        public void SetListViewData()
        {
            try
            {
                string lintSelectedItemID = string.Empty;
                int lintSelectedIndex = 0;
                DataTable ldtDataTable = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;

                lintSelectedIndex = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                if (lintSelectedIndex != -1)
                {
                    lintSelectedItemID = ldtDataTable.Rows[lintSelectedIndex]["id"].ToString();
                }
                // Inside a folder that folder is reloaded and re-sorted by the remembered column;
                // at the root the site root is reloaded without re-sorting.
                if (mstrLastFolderID != string.Empty)
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(mstrLastFolderID.Trim(), string.Empty,true);
                    mdtListViewItems = SetDefaultSorting(mdtListViewItems);
                }
                else
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty,string.Empty,true);
                }

                SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                ldtDataTable = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                // Selection is restored by id in the same way as the background refresh, stopping
                // at the first match.
                for (int cnt = 0; cnt < SidePanelControl.lstFenroDorSiteDocLib.Items.Count; cnt++)
                {
                    if (lintSelectedItemID.ToUpper() == ldtDataTable.Rows[cnt]["id"].ToString().ToUpper())
                    {
                        SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = cnt;
                        SidePanelControl.SetColumnWidth();

                        break;
                    }
                }

            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.cs -  SetListViewData " + Ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Called when refresh icon is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgRefresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Makes sure the helper reloads from the currently selected site.
                mobjOpenFileHelper.objSite = mobjSite;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                SetListViewData();
            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("SaveAs.cs -  imgRefresh_MouseLeftButtonUp() " + Ex.Message, LoggingLevel.Error, null, true);
            }
            finally
            {
                SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }
        /// <summary>
        /// Validate whether string is in proper format or not.
        /// </summary>
        /// <param name="pstrStringValue"></param>
        /// <returns></returns>
        public bool ValidateString(string pstrStringValue)
        {
            string lstrStringValue = pstrStringValue;
            // These characters are rejected anywhere in the name; the reserved device names are
            // checked against the part before the first dot.
            Regex regexItem = new Regex("[\\\\/:*?<>|#\"{}%~]");
            // A blank name passes; btnSave_Click checks for it before calling.
            if (pstrStringValue.Trim() != string.Empty)
            {
                if (pstrStringValue.Trim().Contains("."))
                {
                    // Device names are checked on the part before the first dot, so "con.docx" is
                    // rejected as CON while "console.docx" is allowed.
                    lstrStringValue = pstrStringValue.Trim().Split('.')[0];
                }
                // The forbidden characters are checked on the whole trimmed name, so "a#b.docx" is
                // rejected.
                if (regexItem.IsMatch(pstrStringValue.Trim()))
                {
                    ConnectorHelper.ShowMessage("The file name is invalid or empty. A file name cannot contain any of the following characters: \\ / : * ? < > | # \" { } % ~ ", "Save As",
                     "OK", "Exclamation", GetParentWindow(), "", false, false);
                    return false;
                }
                else if (lstrStringValue.Trim().ToUpper() == "CON" ||
                   lstrStringValue.Trim().ToUpper() == "PRN" ||
                   lstrStringValue.Trim().ToUpper() == "AUX" ||
                   lstrStringValue.Trim().ToUpper() == "NUL" ||
                   lstrStringValue.Trim().ToUpper() == "COM1" ||
                   lstrStringValue.Trim().ToUpper() == "COM2" ||
                   lstrStringValue.Trim().ToUpper() == "COM3" ||
                   lstrStringValue.Trim().ToUpper() == "COM4" ||
                   lstrStringValue.Trim().ToUpper() == "COM5" ||
                   lstrStringValue.Trim().ToUpper() == "COM6" ||
                   lstrStringValue.Trim().ToUpper() == "COM7" ||
                   lstrStringValue.Trim().ToUpper() == "COM8" ||
                   lstrStringValue.Trim().ToUpper() == "COM9" ||
                   lstrStringValue.Trim().ToUpper() == "LPT1" ||
                   lstrStringValue.Trim().ToUpper() == "LPT2" ||
                   lstrStringValue.Trim().ToUpper() == "LPT3" ||
                   lstrStringValue.Trim().ToUpper() == "LPT4" ||
                   lstrStringValue.Trim().ToUpper() == "LPT5" ||
                   lstrStringValue.Trim().ToUpper() == "LPT6" ||
                   lstrStringValue.Trim().ToUpper() == "LPT7" ||
                   lstrStringValue.Trim().ToUpper() == "LPT8" ||
                   lstrStringValue.Trim().ToUpper() == "LPT9")
                {
                    ConnectorHelper.ShowMessage("Cannot use reserved device names for the name of a file", "Save As",
                     "OK", "Exclamation", GetParentWindow(), "", false, false);
                    return false;
                }
            }
            return true;
        }

        #region BREADCRUMB CLICK CODE

        /// <summary>
        /// Fired when selecting Breadcrumblist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbBreadcrumbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                ListBox lobjBreadcrumbList = (ListBox)sender;
                if (lobjBreadcrumbList.SelectedItem != null)
                {
                    ListBoxItem lstrBreadCrumb = (ListBoxItem)lobjBreadcrumbList.SelectedItem;
                    // Each popup entry's DataContext is a string holding two parts separated by
                    // "<_~~_>"; the second part is the folder id, which is loaded here.
                    string lstrBreadCrumbFolders = (string)lstrBreadCrumb.DataContext;
                    string[] lstrBreadCrumbFolder = Regex.Split(lstrBreadCrumbFolders, "<_~~_>");
                    DataTable ldtBreadCrumbItems = new DataTable();
                    ldtBreadCrumbItems = mobjOpenFileHelper.GetListViewData(lstrBreadCrumbFolder[1].ToString(), "",false);
                    mobjOpenFileHelper.SidePanelControl = lstMangoSiteDocLib;
                    ldtBreadCrumbItems = mobjOpenFileHelper.SetDefaultSorting(ldtBreadCrumbItems);
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = ldtBreadCrumbItems;
                    SidePanelControl.mdtFenroDorDocLib = ldtBreadCrumbItems;
                    // The first part becomes the whole breadcrumb string in BREADCRUMB mode, so it
                    // has to hold the encoded path up to that folder.
                    CreateBreadCrumb(lstrBreadCrumbFolder[0].ToString(), lstrBreadCrumbFolder[1].ToString(), "BREADCRUMB");
                    // Closing the popup after navigation stops a second selection from firing on
                    // the same list.
                    breadcrumbPopup.IsOpen = false;
                }
            }
            catch (System.Exception Ex)
            {
                Helper.WriteToLogFile("SaveAs.cs -  lbBreadcrumbList_SelectionChanged() " + Ex.Message, LoggingLevel.Error, null, true);
            }
            finally
            {
                SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }
        #endregion
        /// <summary>
        /// For managing resizing event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Column widths are percentages of the width less a 10-unit margin: at ActualWidth
            // 810, column 0 gets 40, Name 320, and columns 2 to 4 get 80, 144 and 104.
            lstMangoSiteDocLib.lstFileview.Columns[0].Width = ((this.ActualWidth - 10) * 5) / 100;
            if (objSaveAs != null)
            {
                // The Name column is resized only while the dialog is wider than its minimum, or
                // once after the search-close flag is set; with no SaveAs dialog it keeps its
                // width.
                if (objSaveAs.Width > objSaveAs.MinWidth)
                {
                    lstMangoSiteDocLib.lstFileview.Columns[1].Width = ((this.ActualWidth - 10) * 40) / 100;
                }
            }
            if (mblnIsSearchCloseClicked == true)
            {
                mblnIsSearchCloseClicked = false;
                lstMangoSiteDocLib.lstFileview.Columns[1].Width = ((this.ActualWidth - 10) * 40) / 100;
            }
            // A zero width marks a hidden column, and those are left at zero instead of being
            // resized.
            if (lstMangoSiteDocLib.lstFileview.Columns[2].Width != 0)
            {
                lstMangoSiteDocLib.lstFileview.Columns[2].Width = ((this.ActualWidth - 10) * 10) / 100;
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

        /// <summary>
        /// For handling unloaded event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Delegates with the same target and method compare equal, so this newly created
            // delegate removes the handler added in UserControl_Loaded.
            Connector.mobjBackgroundManager.RefreshEvent -= new BackgroundManager.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
        }
        /// <summary>
        /// For Help Link Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the help page through the shell, so the system's default handler for the
            // address is used.
            System.Diagnostics.Process.Start("http://help.vendor.example/office-connect/");
        }

        #region Color Coding In Combo box
        private void cmbSiteName_MouseLeave(object sender, MouseEventArgs e)
        {
            BrushConverter lobjBrushConverter = new BrushConverter();
            this.cmbSiteName.Background = Brushes.Transparent;
        }

        private void cmbSiteName_LostFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter lobjBrushConverter = new BrushConverter();
            this.cmbSiteName.Background = Brushes.Transparent;
        }

        private void cmbSiteName_GotFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter lobjBrushConverter = new BrushConverter();
            // The combo is tinted light gray while focused, and MouseLeave and LostFocus set it
            // back to transparent.
            this.cmbSiteName.Background = (System.Windows.Media.Brush)lobjBrushConverter.ConvertFrom("LightGray");
        }
        #endregion

        private void Folder_Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string lstrSiteName = mobjSite.Name;
            // Reloads the selected site's root synchronously on the UI thread, unlike the combo
            // path, then posts SaveAsDialogUI in the same way.
            FetchSaveAsDialougeData(lstrSiteName);
        }
    }
}
