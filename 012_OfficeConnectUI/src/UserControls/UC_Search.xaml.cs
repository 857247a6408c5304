/*
 * Implements a search box that sits inside one of three host file panels (an open-file panel, a
 * save-as panel and a save/publish panel) and temporarily replaces the host's document list with
 * server search results. A search stops the current document's timer, takes the site and Office
 * application from the host, and queries the server through Connector. On the first search it
 * stores the list the host was showing in mdtFileList, then binds the results and hides the
 * breadcrumb. HideSearchMode puts the stored list back, restores the breadcrumb and header
 * columns, resets the box and restarts the timer. The mblnIsSearch flag links these steps so the
 * stored list is captured once per search session.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using OfficeConnectUI;
using OfficeConnectUI.UserControls;

using SeldaTra;

using Newtonsoft.Json;

namespace OfficeConnectUI.UserControls
{
    public partial class UC_Search : UserControl
    {

        #region Variables

        /// <summary>
        /// List the host panel showed before search mode began. It is captured only while
        /// mblnIsSearch is false, so a second search in a row does not overwrite it with the first
        /// search's results. HideSearchMode binds it back to the host list.
        /// </summary>
        private DataTable mdtFileList;
        /// <summary>
        /// Result table of the latest server search. It is also read when a search reports no
        /// match, to decide whether the stored list is rebound.
        /// </summary>
        private DataTable mdtSearchList;
        /// <summary>
        /// True while the host list is in search mode. Every search that reaches a host branch sets
        /// it, and HideSearchMode clears it so the next search captures the list again.
        /// </summary>
        private bool mblnIsSearch;
        /// <summary>
        /// Site of the host panel, copied from the host at each search. It supplies the server URL,
        /// the cookies and the repository IDs used for the query.
        /// </summary>
        SiteOffice mobjSite;
        OfficeConnectUI.MSOffice.OfficeApplication mobjOfficeApplication;
        /// <summary>
        /// At most one of these three host references is acted on. The search and close code check
        /// them in the order open file, save as, save/publish, and only the first non-null one is
        /// used.
        /// </summary>
        UC_OpenFile_MultiRepository mobjUCOpenFile;
        UC_SaveAs mobjUCSaveAs;
        UC_SaveAs mobjUCSavePublish;
        #endregion Variables

        #region Properties

        /// <summary>
        /// Set by the host. btnSearch replaces it with the host panel's application, and
        /// HideSearchMode reads its CurrentDocument to restart the timer.
        /// </summary>
        public OfficeConnectUI.MSOffice.OfficeApplication objOfficeApplication
        {
            get { return mobjOfficeApplication; }
            set { mobjOfficeApplication = value; }
        }

        public UC_OpenFile_MultiRepository objUCOpenFile
        {
            get { return mobjUCOpenFile; }
            set { mobjUCOpenFile = value; }
        }

        public UC_SaveAs objUCSaveAs
        {
            get { return mobjUCSaveAs; }
            set { mobjUCSaveAs = value; }
        }

        public UC_SaveAs objUCSavePublish
        {
            get { return mobjUCSavePublish; }
            set { mobjUCSavePublish = value; }
        }

        #endregion

        #region Constructor
        public UC_Search()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Event Procedures

        /// <summary>
        /// Particular serach text search operation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The finally block puts the arrow cursor back on every path out of the handler,
            // including a swallowed exception.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            ErrorMessageWindow objErrorMsg = null;
            // The out parameter of whichever search call runs overwrites this value. If an
            // exception is thrown before that call, the handler ends in the empty catch and the
            // host list is left unchanged.
            bool blnIsSearch = true;
            string strRepositoryId = string.Empty;
            try
            {
                //this action is allowed only when a file is open
                if (mobjOfficeApplication.CurrentDocument != null)
                {
                    //abort the timer if it is still alive
                    if (mobjOfficeApplication.CurrentDocument.mobjTimer != null)
                    {
                        // The timer is aborted for as long as the search UI is active.
                        // HideSearchMode restarts it when the timer thread is no longer alive.
                        mobjOfficeApplication.CurrentDocument.mobjTimer.Abort();
                    }
                }

                #region Repository Implementation

                //Check if the action is rendered by the UC_OpenFile_MultiRepository
                if (mobjUCOpenFile != null)
                {
                    // The host panel's site and application take precedence over any value set
                    // earlier through the properties. If no host is set, mobjSite keeps its
                    // previous value.
                    mobjSite = mobjUCOpenFile.mobjSite;
                    mobjOfficeApplication = mobjUCOpenFile.objOfficeApplication;
                }
                else if (mobjUCSaveAs != null)
                {
                    mobjSite = mobjUCSaveAs.mobjSite;
                    mobjOfficeApplication = mobjUCSaveAs.objOfficeApplication;
                }
                else if (mobjUCSavePublish != null)
                {
                    mobjSite = mobjUCSavePublish.mobjSite;
                    mobjOfficeApplication = mobjUCSavePublish.objOfficeApplication;
                }

                //Create the Connector object with the site url
                Connector clsServerCom = new Connector(mobjSite.URL.Trim());

                //Obtain the documents matching the search term
                if (mobjUCOpenFile != null)
                {
                    // Only an open-file host browsing a repository other than None uses the
                    // repository search. Every other case uses the general GetSearchedFiles call.
                    if (mobjUCOpenFile.currentRepository != RepositoryType.None)
                    {
                        string strParentUrl = string.Empty;
                        strRepositoryId = mobjSite.GetRepositoryID(mobjUCOpenFile.currentRepository);

                        if (mobjUCOpenFile.currentRepository == RepositoryType.GoogleDrive
                            || mobjUCOpenFile.currentRepository == RepositoryType.Dropbox)
                        {
                            // Rows the side panel currently lists. Only Google Drive and Dropbox
                            // send a parentUrl; for other repositories strParentUrl stays empty.
                            DataTable dt = mobjUCOpenFile.SidePanelControl.mdtFenroDorDocLib;
                            //chk for first node, get second node, use that parentUrl parameter. 
                            if (dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("parentUrl"))
                            {
                                // When row 0 is the "FolderUp" entry, it is skipped and the
                                // parentUrl of row 1 is used. Otherwise row 1 is read, or row 0
                                // when the table holds a single row.
                                if (dt.Rows[0]["Type"] as string == "FolderUp")
                                {
                                    // Example: with 3 rows and row 0 of Type "FolderUp", row 1's
                                    // parentUrl is sent. A table holding only the FolderUp row
                                    // leaves strParentUrl empty.
                                    if (dt.Rows.Count > 1 && dt.Columns.Contains("parentUrl"))
                                        strParentUrl = dt.Rows[1]["parentUrl"] as string;
                                }
                                else
                                    strParentUrl = dt.Rows[dt.Rows.Count > 1 ? 1 : 0]["parentUrl"] as string;
                            }
                        }

                        // The application type name is upper-cased and the search text trimmed
                        // before sending, together with the site cookies. The out flag chooses
                        // between the result branch and the no-match branch below.
                        mdtSearchList = clsServerCom.GetSearchList(strRepositoryId, mobjOfficeApplication.mobjApplicationType.ToString().ToUpper(), txtSearch.Text.Trim(), mobjSite.Cookies, strParentUrl, out blnIsSearch);

                    }
                    else
                        mdtSearchList = clsServerCom.GetSearchedFiles(mobjOfficeApplication.mobjApplicationType.ToString().ToUpper(), txtSearch.Text.Trim(), mobjSite.Cookies, out blnIsSearch);
                }
                else
                {
                    mdtSearchList = clsServerCom.GetSearchedFiles(mobjOfficeApplication.mobjApplicationType.ToString().ToUpper(), txtSearch.Text.Trim(), mobjSite.Cookies, out blnIsSearch);
                }

                #endregion

                //If Records are successfully got then bind them to a Listbox object
                if (blnIsSearch)
                {
                    // A true flag with a null table changes nothing on the host and leaves the
                    // close button as it was.
                    if (mdtSearchList != null)
                    {
                        #region IF PANELS ARE UC_OpenFile_MultiRepository

                        if (mobjUCOpenFile != null)
                        {
                            // Only the first search of a session captures the host list, so a
                            // later search does not save the previous results in its place.
                            if (!mblnIsSearch)
                                mdtFileList = mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext as DataTable;

                            mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext = mdtSearchList;

                            if (blnIsSearch)
                            {
                                mobjUCOpenFile.lstMangoSiteDocLib.gvcName.Width = 150;
                                mobjUCOpenFile.btnOpen.IsEnabled = true;
                                mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.IsEnabled = true;
                                // The file size and modified columns are shown only for the
                                // non-repository listing. Repository listings keep them hidden at
                                // zero width.
                                if (mobjUCOpenFile.currentRepository == RepositoryType.None)
                                    EnableHeader(mobjUCOpenFile.lstMangoSiteDocLib);
                                else
                                    DisableHeader(mobjUCOpenFile.lstMangoSiteDocLib);

                                mobjUCOpenFile.lstMangoSiteDocLib.SetColumnWidth();
                            }
                            else
                            {
                                mobjUCOpenFile.lstMangoSiteDocLib.gvcName.Width = 400;
                                mobjUCOpenFile.btnOpen.IsEnabled = false;
                                mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.IsEnabled = false;

                                DisableHeader(mobjUCOpenFile.lstMangoSiteDocLib);
                            }
                            // The breadcrumb is hidden while results are shown. HideSearchMode
                            // makes it visible again.
                            mobjUCOpenFile.grid_Breadcrumb.Visibility = Visibility.Collapsed;
                            mblnIsSearch = true;

                        }
                        #endregion UC_OpenFile_MultiRepository

                        #region IF PANELS ARE UC_SaveAs

                        else if (mobjUCSaveAs != null)
                        {
                            if (!mblnIsSearch)
                                mdtFileList = mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext as DataTable;

                            mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext = mdtSearchList;

                            if (blnIsSearch)
                            {
                                mobjUCSaveAs.lstMangoSiteDocLib.gvcName.Width = 150;
                                mobjUCSaveAs.btnSave.IsEnabled = true;
                                mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.IsEnabled = true;
                                EnableHeader(mobjUCSaveAs.lstMangoSiteDocLib);
                                mobjUCSaveAs.lstMangoSiteDocLib.SetColumnWidth();
                            }
                            else
                            {
                                mobjUCSaveAs.lstMangoSiteDocLib.gvcName.Width = 400;
                                mobjUCSaveAs.btnSave.IsEnabled = false;
                                mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.IsEnabled = false;

                                DisableHeader(mobjUCSaveAs.lstMangoSiteDocLib);
                            }
                            mobjUCSaveAs.grid_Breadcrumb.Visibility = Visibility.Collapsed;
                            // In addition, the row that holds the breadcrumb is collapsed by
                            // forcing both height limits to 0. HideSearchMode restores the
                            // maximum height.
                            mobjUCSaveAs.R_Breadcrumb.MaxHeight = 0;
                            mobjUCSaveAs.R_Breadcrumb.MinHeight = 0;
                            mblnIsSearch = true;
                        }
                        #endregion UC_SaveAs

                        #region IF PANELS ARE UC_SavePublish

                        else if (mobjUCSavePublish != null)
                        {
                            if (!mblnIsSearch)
                                mdtFileList = mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext as DataTable;

                            mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext = mdtSearchList;

                            if (blnIsSearch)
                            {
                                mobjUCSavePublish.lstMangoSiteDocLib.gvcName.Width = 150;
                                mobjUCSavePublish.btnSave.IsEnabled = true;
                                mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.IsEnabled = true;
                                EnableHeader(mobjUCSavePublish.lstMangoSiteDocLib);
                                mobjUCSavePublish.lstMangoSiteDocLib.SetColumnWidth();
                            }
                            else
                            {
                                mobjUCSavePublish.lstMangoSiteDocLib.gvcName.Width = 400;
                                mobjUCSavePublish.btnSave.IsEnabled = false;
                                mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.IsEnabled = false;

                                DisableHeader(mobjUCSavePublish.lstMangoSiteDocLib);
                            }
                            mobjUCSavePublish.grid_Breadcrumb.Visibility = Visibility.Collapsed;
                            mobjUCSavePublish.R_Breadcrumb.MaxHeight = 0;
                            mobjUCSavePublish.R_Breadcrumb.MinHeight = 0;
                            mblnIsSearch = true;
                        }
                        #endregion UC_SavePublish

                        // The close button is the way back out of search mode through
                        // HideSearchMode.
                        btnClose.Visibility = Visibility.Visible;
                    }
                }
                //If no records are got display appropriate error message.
                else
                {
                    #region IF PANELS ARE UC_OpenFile_MultiRepository

                    // No-match branch. It still enters search mode, so the close button can later
                    // restore the stored list.
                    if (mobjUCOpenFile != null)
                    {
                        if (!mblnIsSearch)
                            mdtFileList = mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext as DataTable;

                        mobjUCOpenFile.grid_Breadcrumb.Visibility = Visibility.Collapsed;
                        mblnIsSearch = true;

                        // The stored list is rebound only when the result table has more than one
                        // row. With a null table or 0 or 1 rows the current DataContext stays, for
                        // example the results of an earlier search.
                        if (mdtSearchList != null && mdtSearchList.Rows.Count > 1)
                            mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext = mdtFileList;

                        objErrorMsg = new ErrorMessageWindow();
                        // ShowDialog below is modal, so the handler waits here until the user
                        // closes the message. Focus then returns to the host list.
                        Helper.CreateModalDialog(objErrorMsg);
                        objErrorMsg.Title = "Search Result";
                        objErrorMsg.ErrorMessage = "Your search - '" + txtSearch.Text.Trim().ToString() + "' - did not match any documents." +
                            "\nSuggestions:\n- Make sure all words are spelled correctly.\n- Try different keywords.\n- Try fewer keywords.";
                        objErrorMsg.SetImageProperty("INFO");
                        objErrorMsg.imgInfo.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        objErrorMsg.ShowDialog();
                        mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.Focus();

                    }
                    #endregion UC_OpenFile_MultiRepository

                    #region IF PANELS ARE UC_SaveAs

                    else if (mobjUCSaveAs != null)
                    {
                        if (!mblnIsSearch)
                            mdtFileList = mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext as DataTable;

                        mobjUCSaveAs.grid_Breadcrumb.Visibility = Visibility.Collapsed;
                        mobjUCSaveAs.R_Breadcrumb.MaxHeight = 0;
                        mobjUCSaveAs.R_Breadcrumb.MinHeight = 0;
                        mblnIsSearch = true;

                        // Same rule as for the open-file host: only a result table with more than
                        // one row brings the stored list back.
                        if (mdtSearchList != null && mdtSearchList.Rows.Count > 1)
                            mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext = mdtFileList;

                        objErrorMsg = new ErrorMessageWindow();
                        Helper.CreateModalDialog(objErrorMsg);
                        objErrorMsg.Title = "Search Result";
                        objErrorMsg.ErrorMessage = "Your search - '" + txtSearch.Text.Trim().ToString() + "' - did not match any documents." +
                            "\nSuggestions:\n- Make sure all words are spelled correctly.\n- Try different keywords.\n- Try fewer keywords.";
                        objErrorMsg.SetImageProperty("INFO");
                        objErrorMsg.ShowDialog();
                        mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.Focus();
                    }
                    #endregion UC_SaveAs

                    #region IF PANELS ARE UC_SavePublish

                    else if (mobjUCSavePublish != null)
                    {
                        if (!mblnIsSearch)
                            mdtFileList = mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext as DataTable;

                        mobjUCSavePublish.grid_Breadcrumb.Visibility = Visibility.Collapsed;
                        mobjUCSavePublish.R_Breadcrumb.MaxHeight = 0;
                        mobjUCSavePublish.R_Breadcrumb.MinHeight = 0;
                        mblnIsSearch = true;

                        // Same row-count rule as the other hosts: more than one row rebinds the
                        // stored list, otherwise the current binding stays.
                        if (mdtSearchList != null && mdtSearchList.Rows.Count > 1)
                            mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext = mdtFileList;

                        objErrorMsg = new ErrorMessageWindow();
                        Helper.CreateModalDialog(objErrorMsg);
                        objErrorMsg.Title = "Search Result";
                        objErrorMsg.ErrorMessage = "Your search - '" + txtSearch.Text.Trim().ToString() + "' - did not match any documents." +
                            "\nSuggestions:\n- Make sure all words are spelled correctly.\n- Try different keywords.\n- Try fewer keywords.";
                        objErrorMsg.SetImageProperty("INFO");
                        objErrorMsg.ShowDialog();
                        mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.Focus();
                    }
                    #endregion UC_SavePublish

                    // Shown even when nothing matched, so the user can return to the stored list.
                    btnClose.Visibility = Visibility.Visible;

                }
            }

            catch (Exception)
            {
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Button click event to close the search filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HideSearchMode();
        }


        /// <summary>
        /// Hide Search Mode
        /// </summary>
        public void HideSearchMode()
        {
            // Reverses what btnSearch did, for the first non-null host. Any exception ends the
            // method in the empty catch, and the steps already done stay in effect.
            try
            {
                if (mobjUCOpenFile != null)
                {
                    Keyboard.ClearFocus();

                    // If no search has run yet, mdtFileList is still null and the list is bound to
                    // null.
                    mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext = mdtFileList;
                    mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.IsEnabled = true;
                    mobjUCOpenFile.lstMangoSiteDocLib.gvcName.Width = 150;
                    mobjUCOpenFile.lstMangoSiteDocLib.Focus();
                    mobjUCOpenFile.lstMangoSiteDocLib.lstFenroDorSiteDocLib.Focus();
                    mobjUCOpenFile.btnOpen.IsEnabled = true;
                    mobjUCOpenFile.grid_Breadcrumb.Visibility = Visibility.Visible;

                    // A stored table named "FOLDERS" (compared after trim and upper-casing) gets
                    // the hidden-column layout. Any other table restores the columns only for the
                    // non-repository listing, sets the host's mblnIsSearchCloseClicked and
                    // recomputes the column widths.
                    if (mdtFileList != null && mdtFileList.TableName.Trim().ToUpper() == "FOLDERS")
                    {
                        DisableHeader(mobjUCOpenFile.lstMangoSiteDocLib);
                    }
                    else
                    {
                        if (mobjUCOpenFile.currentRepository == RepositoryType.None)
                            EnableHeader(mobjUCOpenFile.lstMangoSiteDocLib);

                        mobjUCOpenFile.mblnIsSearchCloseClicked = true;
                        mobjUCOpenFile.lstMangoSiteDocLib.SetColumnWidth();
                    }
                    // Cleared so the next search captures the host list again.
                    mblnIsSearch = false;
                }
                else if (mobjUCSaveAs != null)
                {
                    mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext = mdtFileList;
                    mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.IsEnabled = true;
                    mobjUCSaveAs.lstMangoSiteDocLib.gvcName.Width = 150;
                    mobjUCSaveAs.lstMangoSiteDocLib.lstFenroDorSiteDocLib.Focus();
                    mobjUCSaveAs.btnSave.IsEnabled = true;
                    mobjUCSaveAs.grid_Breadcrumb.Visibility = Visibility.Visible;
                    // Undoes the zero MaxHeight set during search. MinHeight is left at 0.
                    mobjUCSaveAs.R_Breadcrumb.MaxHeight = double.PositiveInfinity;

                    // Unlike the open-file host, the save-as and save/publish hosts always restore
                    // the columns for non-folder tables, since they have no repository check.
                    if (mdtFileList.TableName.Trim().ToUpper() == "FOLDERS")
                    {
                        DisableHeader(mobjUCSaveAs.lstMangoSiteDocLib);
                    }
                    else
                    {
                        EnableHeader(mobjUCSaveAs.lstMangoSiteDocLib);
                        mobjUCSaveAs.mblnIsSearchCloseClicked = true;
                        mobjUCSaveAs.lstMangoSiteDocLib.SetColumnWidth();
                    }
                    mblnIsSearch = false;
                }
                else if (mobjUCSavePublish != null)
                {
                    mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.DataContext = mdtFileList;
                    mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.IsEnabled = true;
                    mobjUCSavePublish.lstMangoSiteDocLib.gvcName.Width = 150;
                    mobjUCSavePublish.lstMangoSiteDocLib.lstFenroDorSiteDocLib.Focus();
                    mobjUCSavePublish.btnSave.IsEnabled = true;
                    mobjUCSavePublish.grid_Breadcrumb.Visibility = Visibility.Visible;
                    mobjUCSavePublish.R_Breadcrumb.MaxHeight = double.PositiveInfinity;

                    if (mdtFileList.TableName.Trim().ToUpper() == "FOLDERS")
                    {
                        DisableHeader(mobjUCSavePublish.lstMangoSiteDocLib);
                    }
                    else
                    {
                        EnableHeader(mobjUCSavePublish.lstMangoSiteDocLib);
                        mobjUCSavePublish.mblnIsSearchCloseClicked = true;
                        mobjUCSavePublish.lstMangoSiteDocLib.SetColumnWidth();
                    }
                    mblnIsSearch = false;
                }

                // The box returns to its idle look: close button hidden, text cleared, background
                // transparent and placeholder shown.
                btnClose.Visibility = Visibility.Hidden;
                // Clearing the text raises TextChanged, which disables btnSearch until new text is
                // typed.
                txtSearch.Text = string.Empty;
                txtSearch.Background = System.Windows.Media.Brushes.Transparent;
                lblSearchText.Visibility = Visibility.Visible;

                // If txtSearch held keyboard focus, moving it raises LostFocus. With the text now
                // empty, that handler calls ShowSearchText.
                txtSearch.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                // The document timer is restarted on a fresh thread only if it exists and is not
                // running. This balances the Abort done when the search started.
                if (mobjOfficeApplication.CurrentDocument != null &&
                    mobjOfficeApplication.CurrentDocument.mobjTimer != null && !mobjOfficeApplication.CurrentDocument.mobjTimer.IsAlive)
                    mobjOfficeApplication.CurrentDocument.StartTimerJob();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// setting visibility of close and search image icons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The search button starts disabled. txtSearch_TextChanged enables it once usable text
            // is entered.
            btnClose.Visibility = Visibility.Hidden;
            btnSearch.Visibility = Visibility.Visible;
            btnSearch.IsEnabled = false;
        }

        /// <summary>
        /// Enables header in side panel
        /// </summary>
        /// <param name="pobjUcSidepanel"></param>
        private void EnableHeader(UC_SidePanel pobjUcSidepanel)
        {
            // Switches the icon cell to the "ChildImageTemplate" resource and restores the three
            // header captions with widths of 70, 90 and 100. FindResource throws if the key is
            // missing, and "as" yields null if the resource is not a DataTemplate.
            pobjUcSidepanel.gcImageIcons.CellTemplate = pobjUcSidepanel.FindResource("ChildImageTemplate") as DataTemplate;
            pobjUcSidepanel.gvheadFileSize.Content = "File Size";
            pobjUcSidepanel.gvheadFileSize.IsEnabled = true;
            pobjUcSidepanel.gvcFileSize.Width = 70;
            pobjUcSidepanel.gvheadModified.Content = "Modified";
            pobjUcSidepanel.gvheadModified.IsEnabled = true;
            pobjUcSidepanel.gvcModified.Width = 90;
            pobjUcSidepanel.gvheadModifiedby.Content = "Modified By";
            pobjUcSidepanel.gvheadModifiedby.IsEnabled = true;
            pobjUcSidepanel.gvcModifiedBy.Width = 100;
        }

        /// <summary>
        /// Disables header in side panel
        /// </summary>
        /// <param name="pobjUcSidepanel"></param>
        private void DisableHeader(UC_SidePanel pobjUcSidepanel)
        {
            // Switches to the "RootImageTemplate" icon cell and blanks the three headers. Setting
            // their widths to 0 hides those columns; EnableHeader brings them back.
            pobjUcSidepanel.gcImageIcons.CellTemplate = pobjUcSidepanel.FindResource("RootImageTemplate") as DataTemplate;
            pobjUcSidepanel.gvheadFileSize.Content = "";
            pobjUcSidepanel.gvheadFileSize.IsEnabled = false;
            pobjUcSidepanel.gvcFileSize.Width = 0;
            pobjUcSidepanel.gvheadModified.Content = "";
            pobjUcSidepanel.gvheadModified.IsEnabled = false;
            pobjUcSidepanel.gvcModified.Width = 0;
            pobjUcSidepanel.gvheadModifiedby.Content = "";
            pobjUcSidepanel.gvheadModifiedby.IsEnabled = false;
            pobjUcSidepanel.gvcModifiedBy.Width = 0;
        }

        /// <summary>
        /// text changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Example: " report " enables the button, while "   " or the literal text
                // "Search..." disables it.
                if (txtSearch.Text.Trim() != string.Empty && txtSearch.Text.Trim() != "Search...")
                {
                    btnSearch.IsEnabled = true;
                }
                else
                {
                    btnSearch.IsEnabled = false;

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// keyup event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter starts the same search as the button, passing null sender and args, which the
            // handler does not use. Unlike TextChanged, this check tests only that the text is not
            // empty.
            if (e.Key == Key.Enter && txtSearch.Text.Trim() != string.Empty)
            {
                btnSearch_MouseLeftButtonUp(null, null);
            }
        }

        /// <summary>
        /// Shows search text
        /// </summary>
        public void ShowSearchText()
        {
            // Both placeholders are collapsed first, so only one ends up visible. An open-file
            // host browsing Google Drive or Dropbox gets lblSearchText1, and every other case gets
            // lblSearchText.
            if (mobjUCOpenFile != null)
            {
                lblSearchText.Visibility = Visibility.Collapsed;
                lblSearchText1.Visibility = Visibility.Collapsed;
                if (mobjUCOpenFile.currentRepository == RepositoryType.GoogleDrive
                    || mobjUCOpenFile.currentRepository == RepositoryType.Dropbox)
                {
                    lblSearchText1.Visibility = Visibility.Visible;
                }
                else
                {
                    lblSearchText.Visibility = Visibility.Visible;
                }
            }
            else
                lblSearchText.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// Gaining focus turns the box white and hides both placeholders, whichever was showing.
        /// </summary>
        private void txtSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            txtSearch.Background = System.Windows.Media.Brushes.White;
            lblSearchText.Visibility = Visibility.Hidden;
            lblSearchText1.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Only an empty box reverts to the transparent placeholder look. Typed text keeps the
        /// white background.
        /// </summary>
        private void txtSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtSearch.Text.Trim() == string.Empty)
            {
                txtSearch.Background = System.Windows.Media.Brushes.Transparent;
                ShowSearchText();
            }
        }

        /// <summary>
        /// A click on a visible placeholder hides it and whitens the box. This handler does not
        /// move keyboard focus to txtSearch.
        /// </summary>
        private void lblSearchText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (lblSearchText.Visibility == Visibility.Visible)
            {
                txtSearch.Background = System.Windows.Media.Brushes.White;
                lblSearchText.Visibility = Visibility.Hidden;
            }
            if (lblSearchText1.Visibility == Visibility.Visible)
            {
                txtSearch.Background = System.Windows.Media.Brushes.White;
                lblSearchText1.Visibility = Visibility.Hidden;
            }
        } 
        #endregion Event Procedures
    }
}
