/*
 * Drives the header of the file sync panel. Its menu commands hand off to the main frame, the main
 * window, the footer and the sync list control, all reached through MainFrameControl, so that
 * property must be set before any handler runs. The filter menu mnuSyncfilterMenuname holds two
 * groups: status items, whose names start with DefaultMenuSyncStatus, and folder items. A click in
 * either group unchecks the other items of that group, saves the choice to DocUserConfig.document,
 * updates a header label, cancels any active search and reloads the shared activity table into the
 * grid. SetSyncMenuDetail rebuilds the folder items and re-applies the saved choices, falling back
 * to defaults when a saved value matches no item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using System.Web;
using DorteVan.WPFWindow;
using SeldaTra;
using Constants = SeldaTra.Constants;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_FileSyncheader.xaml
    /// </summary>
    public partial class UC_FileSyncHeader : UserControl
    {
        /// <summary>
        /// Backing field for MainFrameControl; it stays null until a caller assigns it.
        /// </summary>
        private MainFrame mobjMainFrameControl;

        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        public UC_FileSyncHeader()
        {
            InitializeComponent();
        }

        private void mnuAdvanced_SubmenuOpened(object sender, RoutedEventArgs e)
        {
        }
        private void mnuForceSync_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The restart handler is called with null sender and arguments, so it must not
                // depend on them; a failure is only logged.
                this.MainFrameControl.mainApplicationWindowObject.mnuRestart_Sync_Click(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mnuRestart_Sync_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        private void mnuRetryFailedFiles_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the force-sync handler, this has no try block, so an exception here reaches
            // the WPF event pipeline.
            this.MainFrameControl.fileSyncControl.RetrySync();
        }

        private void mnuRecoverDeletedFiles_Click(object sender, RoutedEventArgs e)
        {
            this.MainFrameControl.fileSyncControl.ShowDeleteSummaryWindow();
        }

        private void mnuSyncPreferences_Click(object sender, RoutedEventArgs e)
        {
            this.MainFrameControl.footerUserControl.OpenPrefrenceWindow("SettingSyncTab");
        }

        private void mnuSyncSummary_Pause_Resume_Click(object sender, RoutedEventArgs e)
        {
            try {
                // IsChecked is a nullable bool, so negating a null state leaves it null instead of
                // choosing a side.
                MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked= !MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked;
              }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mnuSyncSummary_Pause_Resume_Click " + ex.Message, LoggingLevel.Error);
            }

        }
        private void mnuSyncUpload_Click(object sender, RoutedEventArgs e)
        {
            // Non-modal, so each click opens another independent window.
            UploadFileInfoWindow wnd = new UploadFileInfoWindow();
            wnd.Show();
        }

        private void SelectiveSyncGrid_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The cached list is cleared before the dialog opens; ShowDialog then blocks until the
            // window closes, and the window stays owned by the main application window.
            MainFrame.syncedDirList = null;
            new FenroDorSyncSetupWindow(MainFrameControl) { Owner = MainFrameControl.mainApplicationWindowObject }.ShowDialog();
        }
        /// <summary>
        /// Removes the folder items added before, adds one checkable menu item per synced folder,
        /// then restores the saved filter checks. It adds nothing unless sync is configured.
        /// </summary>
        public void SetSyncMenuDetail()
        {
            try
            {
                // The matches are copied into a list first because removing items from the Items
                // collection while enumerating it would throw. OfType skips non-MenuItem entries
                // such as separators.
                List<MenuItem> itemsToRemove = mnuSyncfilterMenuname.Items.OfType<MenuItem>().Cast<MenuItem>().Where(item => item.Name.StartsWith("SyncFolders")).ToList();
                foreach (MenuItem i in itemsToRemove)
                {
                    mnuSyncfilterMenuname.Items.Remove(i);
                  
                }
                // When sync is not configured, the saved filter checks are not restored either,
                // because the SetMenuFromDocumentConfig call sits inside this block.
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    if (FileUtilities.FenrodorSyncedFolderList.Count > 0)
                    {

                        foreach (ArrayList pstrItemSource in FileUtilities.FenrodorSyncedFolderList.Values)
                        {
                            // Each entry is an ArrayList holding the folder ID at index 0 and its
                            // path at index 1.
                            string path = pstrItemSource[1].ToString();
                            // Doubled backslashes collapse to one, so C:\\Data\\Work becomes
                            // C:\Data\Work; the result becomes the item's Tag and the saved folder
                            // filter value.
                            string newPath = path.Replace("\\\\", "\\");

                            string ID = pstrItemSource[0].ToString();

                            // For C:\Data\Work this yields Work; a path ending in a separator
                            // yields an empty header.
                            path = System.IO.Path.GetFileName(path);
                            // The "SyncFolders" name prefix is how the start of this method finds
                            // these items to remove. The header shows only the last path segment.
                            MenuItem moreMenuItem = this.GetMenuItem(path, "SyncFolders" + ID, "SimpleMenuItem", newPath);
                            moreMenuItem.Padding = new Thickness(10, 0, 0, 0);
                            if (moreMenuItem != null)
                            {
                                // Each item goes in at index 2, which pushes the ones added before
                                // it down, so the folders end up in reverse enumeration order
                                // below the first two items.
                                mnuSyncfilterMenuname.Items.Insert(2, moreMenuItem);
                            }
                        }

                    }
                    SetMenuFromDocumentConfig();
                }
                }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.SetSyncMenuDetail" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        public void ResetSyncMenu()
        {

            try
            {
                // The search is cancelled and the menu rebuilt before the background refresh
                // starts, so the reload runs against the restored filter choices.
                CancelSyncSearch();
                SetSyncMenuDetail();
                // The summary path is removed on a separate STA thread to keep the UI thread free.
                // The reload touches the shared activity table and the grid, so it runs on the UI thread.
                ThreadStart syncsummaryRfrshThread = delegate
                {
                    MainFrameControl.fileSyncControl.RemoveSyncSummryPath();
                    this.Dispatcher.Invoke((System.Action)(() => RefreshSyncSummarywithFilter()));
                };
                Thread FileSummaryThread = new Thread(syncsummaryRfrshThread);
                FileSummaryThread.SetApartmentState(ApartmentState.STA);
                FileSummaryThread.Start();
                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.ResetSyncMenu" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        public void CancelSyncSearch()
        {
            try
            {
                // Invoke runs the check on the UI thread and waits for it, so this method can be
                // called from any thread.
                this.Dispatcher.Invoke((System.Action)(() =>
                {
                    if (MainFrameControl.isInSearchMode)
                    {
                        MainFrameControl.footerUserControl.imgCancelSearch_MouseLeftButtonDown(null, null);
                        // The flag is cleared here as well as by the footer's handler, so a stale
                        // true cannot survive.
                        MainFrameControl.isInSearchMode = false;
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.CancelSyncSearch" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void SetMenuFromDocumentConfig()
        {
            try
            {
                bool isValidStatus = false;
                bool isValidSync = false;
                // A single pass marks the item whose Tag matches the saved status filter and the
                // item whose Tag matches the saved folder filter. When one Tag matches both, the
                // status branch wins.
                foreach (var itemStatus in mnuSyncfilterMenuname.Items)
                {
                    MenuItem item = itemStatus as MenuItem;
                    if (item!=null && item.Tag != null && item.Tag.ToString() != string.Empty)
                    {

                        if (DocUserConfig.document.SyncFilterOnStatus == item.Tag.ToString())
                        {
                            item.IsChecked = true;
                            isValidStatus = true;
                        }
                        else if (DocUserConfig.document.SyncFilterOnFolder == item.Tag.ToString())
                        {
                            item.IsChecked = true;
                            isValidSync = true;
                            // The all-folders entry shows a fixed caption; any other folder shows
                            // its own header text.
                            if (item.Tag.ToString() == "All Synced Folders")
                            {
                                lblHeader.Text = "Recently Synced";
                            }
                            else
                            {
                                lblHeader.Text = item.Header.ToString();
                            }
                        }
                    }
                }
                // No item matched the saved status (for example an empty or unknown value), so the
                // All item is checked and that choice is written back to the config file.
                if (!isValidStatus)
                {
                    DefaultMenuSyncStatusAll.IsChecked = true;
                    DocUserConfig.document.SyncFilterOnStatus = DefaultMenuSyncStatusAll.Tag.ToString();
                    setSyncStatuFilterMenuHeader();
                    DocUserConfig.SaveUserDocumentConfig();
                }
                // A saved folder that no longer appears in the menu, such as one removed from
                // sync, falls back to DefaultMenu and is persisted.
                if (!isValidSync)
                {
                    DefaultMenu.IsChecked = true;
                    DocUserConfig.document.SyncFilterOnFolder = DefaultMenu.Tag.ToString();
                    DocUserConfig.SaveUserDocumentConfig();
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.SetMenuFromDocumentConfig" + exp.Message.ToString(), LoggingLevel.Error);
            }

        }

        private MenuItem GetMenuItem(string pstrHeader, string pstrName, string pstrResourceName, string ID)
        {
            // If FindResource throws for a missing style, the method still returns the MenuItem
            // built so far, without style, click handler, Tag or Name. It returns null only if
            // construction itself fails.
            MenuItem menuItem1 = null;
            try
            {
                menuItem1 = new MenuItem();
                menuItem1.Header = pstrHeader;
                menuItem1.Style = (Style)this.FindResource(pstrResourceName);
                menuItem1.Click += new RoutedEventHandler(this.lmiMenuItem_Click);
                menuItem1.IsCheckable = true;
                // The normalized full path stored here is what SetMenuFromDocumentConfig and
                // lmiMenuItem_Click compare against the saved folder filter.
                menuItem1.Tag = ID;
                if (pstrName != null)
                {
                    menuItem1.Name = pstrName;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.GetMenuItem_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return menuItem1;
        }

        public void RefreshSyncSummarywithFilter()
        {
            try
            {
                // The current summary is saved to file before the table is cleared, so the reload
                // below reads the latest activity instead of losing it.
                Helper.WriteToLogFile("calling SaveMangoSyncSummary----4", LoggingLevel.Debug, null, false); MainFrameControl.SaveMangoSyncSummary();
                // The old table is emptied before the field is reassigned, so any holder of the
                // old reference sees it empty rather than stale.
                Constants.FENRODORSYNC_ACTIVITY.Clear();
                Constants.FENRODORSYNC_ACTIVITY = DataTable_ExportImport.GetDataSourceFromFile(Helper.GetMangoSyncSummaryPath(false));
                // The grid is rebuilt from the newly loaded table, which is where the saved
                // filters take effect.
                MainFrameControl.fileSyncControl.CreateDataTable();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.RefreshSyncSummarywithFilter" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void lmiMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If the click did not originate on a MenuItem, item1 is null, the Tag access
                // throws, and the exception is logged by the catch.
                MenuItem item1 = e.OriginalSource as MenuItem;
                foreach (var Item in mnuSyncfilterMenuname.Items)
                {
                    MenuItem item = Item as MenuItem;

                    if (item != null && item != item1)
                    {
                        // Status items are skipped, so choosing a folder keeps the current status
                        // check and makes the folder items act as one single-choice group.
                        if (!item.Name.StartsWith("DefaultMenuSyncStatus"))
                        {
                            item.IsChecked = false;
                        }
                    }
                }
                // An empty Tag leaves the header and config unchanged, but the search is still
                // cancelled and the table reloaded.
                if (item1.Tag != null && item1.Tag.ToString() != string.Empty)
                {
                    if (item1.Tag.ToString() == "All Synced Folders")
                    {
                        lblHeader.Text = "Recently Synced";
                    }
                    else
                    {
                        lblHeader.Text = item1.Header.ToString();
                    }
                    DocUserConfig.document.SyncFilterOnFolder = item1.Tag.ToString();
                    DocUserConfig.SaveUserDocumentConfig();
                }
                CancelSyncSearch();
                RefreshSyncSummarywithFilter();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.lmiMenuItem_Click" + exp.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void DefaultMenuSyncStatusAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem item1 = e.OriginalSource as MenuItem;
                foreach (var Item in mnuSyncfilterMenuname.Items)
                {
                    MenuItem item = Item as MenuItem;

                    if (item != null && item != item1)
                    {
                        // Only status items are unchecked, the reverse of lmiMenuItem_Click, so
                        // the folder choice survives a status change.
                        if (item.Name.StartsWith("DefaultMenuSyncStatus"))
                        {
                            item.IsChecked = false;
                        }
                    }
                }
                if (item1.Tag != null && item1.Tag.ToString() != string.Empty)
                {
                    DocUserConfig.document.SyncFilterOnStatus = item1.Tag.ToString();
                    DocUserConfig.SaveUserDocumentConfig();
                    setSyncStatuFilterMenuHeader();
                }
                CancelSyncSearch();
                RefreshSyncSummarywithFilter();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("UC_FileSyncHeader.lmiMenuItem_Click" + exp.Message.ToString(), LoggingLevel.Error);
            }
        }

        public void setSyncStatuFilterMenuHeader()
        {
            // Maps the saved status code to its display text; a null or unrecognized code falls to
            // default and shows All.
            switch (DocUserConfig.document.SyncFilterOnStatus)
            {
                case "All":
                    lblStatusFilterHeader.Text = "All";
                    break;
                case "ENDDOWNLOAD":
                    lblStatusFilterHeader.Text = "Downloaded";
                    break;
                case "ENDUPLOAD":
                    lblStatusFilterHeader.Text = "Uploaded";
                    break;
                case "PENDING SYNC":
                    lblStatusFilterHeader.Text = "Pending";
                    break;
                case "ENDDELETE":
                    lblStatusFilterHeader.Text = "Deleted";
                    break;
                case "ENDRENAME":
                    lblStatusFilterHeader.Text = "Renamed";
                    break;
                default:
                    lblStatusFilterHeader.Text = "All";
                    break;
            }
        }

        private void imgCancelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainFrameControl.footerUserControl.CancelSearch();
        }


    }
}
