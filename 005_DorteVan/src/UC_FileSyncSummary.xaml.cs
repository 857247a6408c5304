/*
 * Shows sync progress: a status line with icon, a paged list of recent activity, and the flow that
 * links this computer so syncing can start. startSyncStatusThread fills syncList from the shared
 * activity table. A one-second DispatcherTimer then rewrites the status and starts a worker that
 * prepends rows added since the table's last AcceptChanges; scrolling to the bottom pages in older
 * rows. The activity table and the list's DataTable are each locked on their own reference and
 * edited through MainFrameControl.Dispatcher. mdtSyncDirectoryListing holds one row per synced
 * folder with a status code, which folder start and end messages update to choose the tray icon.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Resources;
using System.Threading;
using System.Windows.Threading;
using System.Diagnostics;
using SeldaTra;
using DorteVan.WPFWindow;
using DorteVan.HelperClasses;

#endregion

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_FileSyncSummary.xaml
    /// </summary>
    public partial class UC_FileSyncSummary : UserControl
    {
        /// <summary>
        /// Owning frame, reached through MainFrameControl. Almost every method dereferences it, so
        /// the property must be set before the control loads or any status, list or link method
        /// runs.
        /// </summary>
        MainFrame mobjMainFrameControl;
        /// <summary>
        /// Hides the alert strip five seconds after SetAlertMessage. Each alert replaces this
        /// reference with a new timer, and MessageInvitecollGridHideTimer_Tick stops whichever
        /// timer the field holds at that moment.
        /// </summary>
        public DispatcherTimer MessageInvitecollGridHideTimer;

        /// <summary>
        /// Page size for the activity list. The first load and each scroll fetch both take this
        /// many rows, walking the filtered activity table from its last row backwards.
        /// </summary>
        private const int Fetchcount = 30;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        private delegate void DoWorkDelegate();
        private delegate void DoWorkOneArgDelegate(ListBox TabListbox);
        private delegate void DoWorkOneArgsyncDelegate(String message);
        private delegate void DoWorkOneArgDelegate1(string errormessage);
        private delegate void UpdateNotificationUIDelegate();
        private delegate void DoDelegate();
        /// <summary>
        /// Created together with the control, so it ticks on the UI thread and its handler may
        /// touch controls directly. IsEnabled also serves as the "already running" guard in
        /// startSyncStatusThread and Start_Sync.
        /// </summary>
        public DispatcherTimer SyncdispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Counts scroll fetches, starting at 1. syncList_ScrollChanged stops paging once this
        /// reaches 5000, which caps scrolling at 4999 fetches of Fetchcount rows (149,970 rows)
        /// past the first page.
        /// </summary>
        public int offsetValue = 1;
        /// <summary>
        /// True from the moment GetScrollNextData starts a page until GetNRowsFromDataTable
        /// finishes it. Scroll events that arrive in between therefore do not queue a second fetch
        /// of the same window.
        /// </summary>
        private bool isInScrollBarFetchingList;

        /// <summary>
        /// One row per synced folder, rebuilt by createSyncFolderList. Its status column drives the
        /// notification icon and identifies the list and activity rows to clear when a folder
        /// finishes. It is null until the first rebuild.
        /// </summary>
        public DataTable mdtSyncDirectoryListing;
        /// <summary>
        /// Gate for createSyncFolderList. A rebuild happens only while this is true, and the
        /// rebuild clears it, so a caller must set it back to true to get the folder table rebuilt
        /// again.
        /// </summary>
        public bool isSyncFolderListUpdated = true;
        /// <summary>
        /// Last folder entry taken from FileUtilities.FenrodorSyncedFolderList. It is the ArrayList
        /// object held by the dictionary, so writing its status slot changes the shared entry
        /// itself.
        /// </summary>
        private ArrayList marrSyncedFolder;
        /// <summary>
        /// Serializes updatecurrentSyncingFolder, so a start message and an end message cannot
        /// interleave their updates to MainFrame.currentSyncingFolder and the folder table.
        /// </summary>
        private object _lock = new object();
        private long speed;

        /// <summary>
        /// File count recorded by the refresh worker after each list merge.
        /// </summary>
        private int previousFileNo = 0;
        /// <summary>
        /// Worker started when the setup window closes; after waiting, it unlinks the computer if
        /// no folder ended up configured.
        /// </summary>
        private Thread lthrSearchThread;
        /// <summary>
        /// Network state as last reported to NetworkChange_NetworkAvailabilityChanged.
        /// </summary>
        public bool isNetworkAvailable = true;
        /// <summary>
        /// Row whose share button is currently visible. Before revealing another button, the
        /// mouse-move handler collapses this row's button, so at most one row shows it at a time.
        /// </summary>
        private DataRowView lastButtonVisibleItem;

        /// <summary>
        /// InitializeComponent has to run before refreshResourceBundleUI, which writes to
        /// btnConfigureSync and tblk1. The Loaded hook calls MenuStatus, which needs
        /// MainFrameControl to be assigned by the time the control first loads.
        /// </summary>
        public UC_FileSyncSummary()
        {
            InitializeComponent();
            refreshResourceBundleUI();
            this.Loaded += UC_FileSyncSummary_Loaded;

        }


        #region Methods
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        /// <summary>
        /// Starts the summary only while the status timer is stopped, so a running summary is not
        /// started twice. startSummaryProcess runs on its own STA thread and marshals its table
        /// build and UI steps back through MainFrameControl.Dispatcher, so the caller returns at
        /// once.
        /// </summary>
        public void startSyncStatusThread()
        {
            if (!SyncdispatcherTimer.IsEnabled)
            {
                Thread lthr = new Thread(() => startSummaryProcess());
                lthr.SetApartmentState(ApartmentState.STA);
                lthr.Start();
            }
        }

        /// <summary>
        /// Brings the pause/resume menu header in line with the saved pause flag once the control
        /// is in the visual tree. Any failure, such as MainFrameControl not yet set, is logged and
        /// not raised.
        /// </summary>
        void UC_FileSyncSummary_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuStatus();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: FenroDorSyncSummary_Loaded()" + ex.Message, LoggingLevel.ERROR);
            }

        }

        /// <summary>
        /// Order matters. The list is bound first, so the timer's first tick, one second later,
        /// finds a list table to prepend to. The retry menu is enabled only when the activity table
        /// has the activity column and the status is not "Sync Paused".
        /// </summary>
        public void startSummaryProcess()
        {
            try
            {
                CreateDataTable();

                MainFrameControl.Dispatcher.Invoke(() =>
                {
                    MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = "Please wait..";
                    StartTimer();
                    syncList.KeyUp += new KeyEventHandler(syncList_KeyUp);
                    if (Constants.FENRODORSYNC_ACTIVITY.Columns.Contains(Constants.ACTIVITY))
                    {
                        if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS != "Sync Paused")
                        {
                            MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = true;
                        }
                        else
                        {
                            MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                        }
                    }
                });

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: startSummaryProcess()" + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Attaches the tick handler and starts a one-second interval. The handler stays attached
        /// after Stop, which is why Start_Sync can resume ticking without calling this again.
        /// </summary>
        void StartTimer()
        {
            SyncdispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            SyncdispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            SyncdispatcherTimer.Start();
        }

        /// <summary>
        /// Runs every second on the UI thread. If sync is configured, the user is logged in and
        /// both network and socket are up, it shows either the paused state or live progress. If
        /// sync is not configured, or the user is logged out, it shows a prompt and disables the
        /// retry and recover menus. Configured and logged in but offline leaves the display
        /// unchanged.
        /// </summary>
        public void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {

                if (MainFrame.isFenroDorSyncConfigured && SeldaTra.Constants.loggedInState == 1 && MainFrameControl.isNetworkAvailable && MainFrameControl.isSocketAvailable)
                {
                    // Paused and resuming states share the paused icon. A pause from the window
                    // flag or a "Sync Paused" status shows a reason and pins the status to "Sync
                    // Paused"; a plain "Sync Resuming" status only changes the label.
                    if (MainFrameControl.mainApplicationWindowObject.pause || SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Paused" || SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Resuming")
                    {

                        MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/sync_paused.png");
                        if (SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Paused" || MainFrameControl.mainApplicationWindowObject.pause)
                        {
                            // With the disk-space check on, free space at or below
                            // SyncDiskSpaceLimit replaces the reason with the low-space message.
                            // Otherwise, or with the check off, the reason is the current status
                            // text.
                            if (MainFrameControl.ISSyncDiskSpaceLimitCheck)
                            {
                                double lvalueFenroDorSync = MainFrameControl.GetFenroDorFileLocalDriveSyncSpace();
                                if (lvalueFenroDorSync <= MainFrameControl.SyncDiskSpaceLimit)
                                {
                                    Constants.FENRODORSYNC_PAUSED_STATUS = "Insufficent Disk Space (less than 5GB space left) Kindly make space and use 'Resume Sync' to restart syncing.";
                                }
                                else
                                {
                                    Constants.FENRODORSYNC_PAUSED_STATUS = SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                                }

                            }
                            else
                            {
                                Constants.FENRODORSYNC_PAUSED_STATUS = SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                            }
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_PAUSED_STATUS;
                            // Pinning the status here keeps later ticks on this branch after the
                            // window's pause flag changes, until other code rewrites the status.
                            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";

                        }
                        else
                        {
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = "Sync Resuming";
                        }
                    }
                    else
                    {
                        // Both sizes are brought to kilobytes so they share one scale. For
                        // example, a 2 MB total and a 512 KB current part become 2048 and 512.
                        decimal syncSizeData = GetDataKB(Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE, SeldaTra.Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE_TYPE);
                        decimal syncProgressData = GetDataKB(Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE, Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE_TYPE);
                        // RefreshSyncUI reads the label before this tick rewrites it below, so its
                        // "Scanning" and "Preparing" checks see the previous second's status.
                        RefreshSyncUI(syncProgressData, syncSizeData);
                        // Known statuses are matched exactly. "Error in sync - " must match with
                        // its trailing space; any other text is shown as-is with the syncing icon.
                        if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Up to date")
                        {
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = "Up to date";
                            MainFrameControl.FileSyncStatusActivity.setLastSyncTimeToHeader();
                            MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/sync_done.png");
                        }
                        else if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Error in sync - ")
                        {
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = SeldaTra.Constants.SUMMARYERRORSYNCSTRING;
                            MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/sync_done.png", UriKind.RelativeOrAbsolute);
                        }
                        else
                        {
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                            MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png");

                        }
                        // Live progress re-enables retry and recover, which the not-configured and
                        // logged-out branches disable.
                        if (MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled == false)
                        {
                            MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = true;
                        }
                        if (MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled == false)
                        {
                            MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = true;
                        }
                    }
                }
                else if (!MainFrame.isFenroDorSyncConfigured)
                {
                    if (SeldaTra.Constants.loggedInState == 0)
                    {
                        MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = string.Format("Please login to link this computer to {0} Sync.", "FenroDor");
                        MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                        MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = false;
                    }
                    else
                    {
                        MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = "Configure Sync to start syncing";
                        MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                        MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = false;
                    }
                }
                else if (SeldaTra.Constants.loggedInState == 0)
                {
                    MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = string.Format("Please login to link this computer to {0} Sync.", "FenroDor");
                    MainFrameControl.FileSyncHeader.mnuRetryFailedFiles.IsEnabled = false;
                    MainFrameControl.FileSyncHeader.mnuRecoverDeletedFiles.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: dispatcherTimer_Tick()" + ex.Message, LoggingLevel.ERROR);
            }

        }

        /// <summary>
        /// Sets the secondary progress line from the label currently shown, then hands the row
        /// merge to a new STA thread. progressValue and progressMaxValue are not displayed; they
        /// only decide, when both are above zero, whether the progress line is made visible.
        /// </summary>
        public void RefreshSyncUI(decimal progressValue, decimal progressMaxValue)
        {

            try
            {

                // While scanning, the progress line carries the current operation text. A status
                // starting with "Preparing to sync - " clears it. Any other status clears it and
                // then shows the remaining-time text when a total file count is known.
                if (MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text.Contains("Scanning"))
                {
                    MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Text = SeldaTra.Constants.FENRODORSYNC_CURRENT_OPERATION;
                }
                else if (!MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text.StartsWith("Preparing to sync - "))
                {
                    MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Text = "";
                    if (progressValue > 0 && progressMaxValue > 0)
                    {
                        MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Visibility = Visibility.Visible;
                    }
                    if (Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT > 0)
                    {

                        MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Text = Constants.FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME;
                    }
                }
                else
                {
                    MainFrameControl.FileSyncStatusActivity.lblSyncProgress.Text = "";
                }

                // Starts one worker per tick. UpdateSyncSummaryRows locks the activity table and
                // waits on Dispatcher.Invoke, so running it off the UI thread keeps the Dispatcher
                // free to serve those calls.
                Thread thr = new Thread(() =>
                {
                    UpdateSyncSummaryRows();
                    previousFileNo = SeldaTra.Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT;
                });
                thr.SetApartmentState(ApartmentState.STA);
                thr.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: RefreshSyncUI()" + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Converts a size to kilobytes by its unit, ignoring case: "KB" is unchanged, "MB" is
        /// multiplied by 1024, and "GB" by 1,048,576, so 1.5 GB gives 1,572,864. Any other unit
        /// returns the number unchanged. A null unit throws, and the tick's catch logs it.
        /// </summary>
        decimal GetDataKB(decimal data, string type)
        {
            switch (type.ToUpper())
            {

                case "KB":
                    return data;
                case "MB":
                    return data * 1024;
                case "GB":
                    return data * 1024 * 1024;

            }
            return data;
        }

        /// <summary>
        /// Return on the list behaves like a double-click. The mouse args are never read there, so
        /// null is passed.
        /// </summary>
        void syncList_KeyUp(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                syncList_MouseDoubleClick(sender, null);
            }

        }
        /// <summary>
        /// Opens the first selected entry in Explorer. The \\?\ prefix lets the shell checks accept
        /// paths longer than MAX_PATH. PathIsDirectory is false for a missing path as well as for a
        /// file, so both go to Explorer with /select, which highlights the item in its folder. An
        /// existing directory is opened directly.
        /// </summary>
        void syncList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListView viewSelectedItem = sender as ListView;

                if (viewSelectedItem.SelectedItems.Count > 0)
                {

                    DataRowView SelectedRowView = (DataRowView)viewSelectedItem.SelectedItems[0];
                    DataRow SelectedRow = SelectedRowView.Row;

                    string localpath = SelectedRow["path"].ToString();

                    // Hides any alert left from an earlier click before this one may show a new
                    // alert.
                    MessageInvitecollGridHideTimer_Tick(null, null);

                    int length = (localpath).Length;
                    if (!PathIsDirectory(@"\\?\" + localpath))
                    {
                        // Under 255 characters, the path is used as-is after doubled backslashes
                        // are collapsed. At 255 or more, GetShortPathName replaces it with its 8.3
                        // short form.
                        if (length < 255)
                        {
                            if (localpath.Contains(@"\\"))
                            {
                                localpath = localpath.Replace(@"\\", @"\");
                            }
                        }
                        else
                        {
                            StringBuilder lsbSearchpath = new StringBuilder(localpath.Length + 1);
                            GetShortPathName(@"\\?\" + localpath, lsbSearchpath, lsbSearchpath.Capacity);
                            localpath = lsbSearchpath.ToString();
                        }
                        // Quoting keeps a path with spaces inside the single /select argument. For
                        // example, C:\Sync\My Drive\a.txt becomes /select, "C:\Sync\My
                        // Drive\a.txt".
                        localpath = "\"" + localpath + "\"";
                        string SelectCommand = "/select, " + localpath;
                        Process.Start("explorer.exe", SelectCommand);


                    }
                    else
                    {
                        if (PathFileExists(@"\\?\" + localpath))
                        {
                            if (length < 255)
                            {
                                if (localpath.Contains(@"\\"))
                                {
                                    localpath = localpath.Replace(@"\\", @"\");
                                }
                            }
                            else
                            {
                                StringBuilder lsbSearchpath = new StringBuilder(localpath.Length + 1);
                                GetShortPathName(@"\\?\" + localpath, lsbSearchpath, lsbSearchpath.Capacity);
                                localpath = lsbSearchpath.ToString();
                            }
                            Process.Start("explorer.exe", localpath);

                        }
                        else
                        {
                            // Reached when the directory check passed but the existence check
                            // fails. Any dot in the path counts as a file: LastIndexOf gives -1
                            // when there is none, making typeIndex 0. So C:\Sync\Docs reports a
                            // folder and C:\Sync\a.txt reports a file.
                            int typeIndex = localpath.LastIndexOf('.') + 1;
                            string alert;
                            if (typeIndex != 0)
                            {
                                alert = "File is no longer available";
                            }
                            else
                            {
                                alert = "Folder is no longer available";
                            }

                            SetAlertMessage(alert);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs syncList_SelectionChanged :: " + ex.Message, LoggingLevel.ERROR);
            }


        }


        /// <summary>
        /// Shell helpers imported with Unicode strings so the \\?\ long-path prefix is passed
        /// through intact. Both return false when the path does not exist.
        /// </summary>
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        static extern bool PathFileExists(string path);


        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        static extern bool PathIsDirectory(string path);

        /// <summary>
        /// Writes the short 8.3 form of the path into the buffer, up to size characters.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode)]
        static extern uint GetShortPathName(string path, StringBuilder shortPath, int size);


        /// <summary>
        /// Rebuilds the bound list from scratch. Under the activity lock, and on the UI thread, it
        /// filters the activity table with GetQuery, copies the last Fetchcount rows newest-first
        /// into a new display table and binds it. AcceptChanges then makes UpdateSyncSummaryRows
        /// treat only rows added after this point as new.
        /// </summary>
        public void CreateDataTable()
        {
            try
            {
                if (Constants.FENRODORSYNC_ACTIVITY != null)
                {

                    DataTable lockobject = null;

                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire CreateDataTable FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);
                    // The activity table's own monitor is held while the Dispatcher runs the copy,
                    // so other threads that lock the same table cannot add or accept rows in
                    // between.
                    lock (lockobject = Constants.FENRODORSYNC_ACTIVITY)
                    {
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock  CreateDataTable FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);
                            MainFrameControl.Dispatcher.Invoke(() =>
                            {

                                DataTable dtOrdered = new DataTable();


                                DataRow[] rowsOrdered = Constants.FENRODORSYNC_ACTIVITY.Select(GetQuery());
                                // CopyToDataTable throws on an empty sequence, so when no rows
                                // match, the empty table created above is used instead.
                                if (rowsOrdered != null && rowsOrdered.Length > 0)
                                {
                                    dtOrdered = rowsOrdered.CopyToDataTable();
                                }


                                // Window of the newest Fetchcount rows. With 100 filtered rows,
                                // StartRow is 69 and EndRow 99, so rows 99 down to 70 are copied.
                                // With 20 rows, StartRow is -11, which GetNRowsFromDataTable
                                // widens to take every row.
                                int StartRow = (dtOrdered.Rows.Count) - 1 - Fetchcount;
                                int EndRow = StartRow + Fetchcount;
                                // Clearing Tag re-enables scroll paging. GetNRowsFromDataTable
                                // sets Tag again when this first window already reaches row 0.
                                syncList.Tag = null;

                                syncList.DataContext = GetNRowsFromDataTable(dtOrdered, null, StartRow, EndRow, syncList);

                                Constants.FENRODORSYNC_ACTIVITY.AcceptChanges();

                            });

                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("CreateDataTable ex=Lock" + ex.Message, LoggingLevel.ERROR);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock CreateDataTable FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);

                        }


                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: CreateDataTable()" + ex.Message, LoggingLevel.ERROR);
            }
        }

        #endregion

        #region menu
        /// <summary>
        /// Sets the menu header to Pause or Resume from the saved pause flag. It then passes the
        /// current enabled state of the pause/resume and force-sync items to MainFrame's matching
        /// setters.
        /// </summary>
        public void MenuStatus()
        {
            try
            {
                if (SeldaTra.DocUserConfig.document.pause == false)
                {
                    MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Pause Sync";
                }
                else if (SeldaTra.DocUserConfig.document.pause == true)
                {
                    MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Resume Sync";
                }


                MainFrameControl.setPauseResumeSyncMenuStatus(MainFrameControl.FileSyncHeader.mnuSyncSummary_Pause_Resume.IsEnabled);
                MainFrameControl.setForceSyncMenuStatus(MainFrameControl.FileSyncHeader.mnuForceSync.IsEnabled);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs  :: MenuStatus()" + ex.Message, LoggingLevel.ERROR);
            }

        }
        #endregion



        #region button
        /// <summary>
        /// Hover colours for the configure button: black text while the pointer is over it, white
        /// when it leaves.
        /// </summary>
        private void btnConfigureSync_MouseEnter(object sender, MouseEventArgs e)
        {
            btnConfigureSync.Foreground = Brushes.Black;
        }

        private void btnConfigureSync_MouseLeave(object sender, MouseEventArgs e)
        {
            btnConfigureSync.Foreground = Brushes.White;
        }

        /// <summary>
        /// Stops early with a prompt when the account's storage location is the external one
        /// compared below and its login flag reads FALSE. Otherwise, a logged-in user who passes
        /// MainFrame's sync checks has earlier sync history cleared and the link request sent on a
        /// thread-pool thread. A logged-out user gets the client application launched instead.
        /// </summary>
        private void btnConfigureSync_Click(object sender, RoutedEventArgs e)
        {
            AccountConfiguration acc = new AccountConfiguration(false);
            if (acc != null)
            {
                AccountDocument doc = acc.GetDocumentDetails();
                if (doc != null)
                {
                    if (doc.storage_location.ToUpper() == "BOX" && doc.user_logged_into_box.ToUpper() == "FALSE")
                    {
                        ConnectorHelper.ShowMessage(SeldaTra.Constants.LOGINBOX, SeldaTra.Constants.STR_APPLICATION_TITLE, "OK", SeldaTra.Constants.QUESTION, mobjMainFrameControl.mainApplicationWindowObject);
                        return;
                    }
                }

            }

            if (SeldaTra.Constants.loggedInState == 1)
            {

                bool lisSync = MainFrameControl.checkAllSyncCondition(MainFrameControl.mainApplicationWindowObject);
                if (lisSync)
                {
                    MainFrameControl.CheckAndClearPreviousSyncHistoryIfAny();
                    DoWorkOneArgsyncDelegate dlgt = CallLinkAPI;
                    // BeginInvoke runs CallLinkAPI off the UI thread. The reply arrives through
                    // OnCallLinkSyncApiSyncSummaryResponse, so nothing here waits for it.
                    dlgt.BeginInvoke(Constants.SYNCSUMMARY, null, null);
                }

            }
            else
            {
                Helper.launchFenroDorClientApplication();
            }

        }

        /// <summary>
        /// Prepares one default synced folder before syncing starts. It makes sure the sync root
        /// exists, letting MainFrame choose another path if creation fails, and writes the root
        /// folder file. It then replaces the whole synced-folder list with one entry keyed "/My
        /// Drive", laid out as [0] drive letter or id, [1] local path, [2] status, which is the
        /// layout createSyncFolderList reads. It must run on the UI thread.
        /// </summary>
        public void StartConfigureSync()
        {


            if (!Directory.Exists(SeldaTra.Constants.FENRODORSYNCFOLDERPATH))
            {
                try
                {
                    Directory.CreateDirectory(SeldaTra.Constants.FENRODORSYNCFOLDERPATH);
                }
                catch (Exception)
                {
                    MainFrameControl.CheckAndSetSyncFolderPathIfNotExist();
                }

            }

            // The root folder file is written with the still-empty drive letter; only the list
            // entry below falls back to R.
            string lFolderKey = "/My Drive";
            String lStrDriveLetter = string.Empty;

            MainFrameControl.CreateFenroDorSyncRootFolderFile(lStrDriveLetter);
            FileUtilities.FenrodorSyncedFolderList.Clear();

            String lFullPathToBePersistedInFenroDorSyncedFolderList = SeldaTra.Constants.USERFOLDERPATH;
            // Trailing backslashes are trimmed first so the appended sub-path gets exactly one
            // separator. C:\Users\me\ and C:\Users\me both lead to C:\Users\me followed by the
            // fixed sub-path.
            lFullPathToBePersistedInFenroDorSyncedFolderList = lFullPathToBePersistedInFenroDorSyncedFolderList.TrimEnd(new char[] { '\\' });
            lFullPathToBePersistedInFenroDorSyncedFolderList += "\\FenroDorSync\\My Drive";

            ArrayList lArrList = new ArrayList();
            if (lStrDriveLetter == string.Empty)
                lStrDriveLetter = "R";

            lArrList.Add(lStrDriveLetter);
            lArrList.Add(lFullPathToBePersistedInFenroDorSyncedFolderList);

            // Status "0" is the code that createSyncFolderList shows with the not-started icon.
            lArrList.Add("0");
            FileUtilities.FenrodorSyncedFolderList.Add(lFolderKey, lArrList);

            btnConfigureSync.Visibility = Visibility.Collapsed;
            circularProgressBarObj.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Creates a connector for the current site and subscribes one response handler, chosen by
        /// SourceCall, before sending the link request with this computer's unique id. A SourceCall
        /// that matches neither constant sends the request with no handler attached here. Each
        /// handler removes itself when it fires.
        /// </summary>
        public void CallLinkAPI(String SourceCall)
        {


            FenroDorJsonConnector connectorObj = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

            if (SourceCall == Constants.SYNCSUMMARY)
            {
                connectorObj.CallLinkSyncApiSyncSummaryResponseEvent += new FenroDorJsonConnector.NotifyCallLinkSyncApiSyncSummaryResponseEvent(OnCallLinkSyncApiSyncSummaryResponse);

            }
            else if (SourceCall == Constants.SYNCSETUP)
            {
                connectorObj.CallLinkSyncApiSyncSetupResponseEvent += new FenroDorJsonConnector.NotifyCallLinkSyncApiSyncSetupResponseEvent(OnCallLinkSyncApiSyncSetupResponse);

            }
            connectorObj.CallLinkSyncApi(Constants.SYNC_COMPUTER_UNIQUE_ID, SourceCall);
        }
        /// <summary>
        /// Handles the sync-summary link reply. It detaches from the connector so a later reply
        /// cannot call it again, then passes the reply on for processing.
        /// </summary>
        public void OnCallLinkSyncApiSyncSummaryResponse(object sender)
        {
            SoldaFen reqObj = (SoldaFen)sender;
            reqObj.mobjConnector.CallLinkSyncApiSyncSummaryResponseEvent -= OnCallLinkSyncApiSyncSummaryResponse;
            LinkApiResponce(reqObj, Constants.SYNCSUMMARY);
        }
        /// <summary>
        /// Setup replies go to the open preferences window when there is one; otherwise the
        /// summary's own handler takes them.
        /// </summary>
        public void OnCallLinkSyncApiSyncSetupResponse(object sender)
        {
            if (UC_FooterControl.preferenceWindow != null)
            {
                UC_FooterControl.preferenceWindow.OnCallLinkSyncApiSyncSetupResponse(sender);
            }
            else
            {
                OnCallLinkSyncApiSyncSetupResponse_summaryCustomize(sender);
            }
        }
        /// <summary>
        /// Handles a setup reply on the UI thread at Background priority. If the error table marks
        /// the domain suspended or the user deactivated, it logs out and shows the server message.
        /// Otherwise, a "sync_user" table means the link succeeded: it archives the old local
        /// folder, stores the unique id and opens the setup dialog modally. Any other reply shows
        /// the first error message or a generic one. Except in the logout case, the button returns
        /// and the spinner hides.
        /// </summary>
        public void OnCallLinkSyncApiSyncSetupResponse_summaryCustomize(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
            {
                SoldaFen reqObj = (SoldaFen)sender;
                // Removes the handler CallLinkAPI attached, whichever route delivered this call.
                reqObj.mobjConnector.CallLinkSyncApiSyncSetupResponseEvent -= OnCallLinkSyncApiSyncSetupResponse;

                string lstrResponse = reqObj.requestData.strResponse;
                // Tables["error"] returns null rather than throwing when the table is absent, so
                // this test only asks whether the reply carried errors.
                if (lstrResponse != string.Empty && reqObj.mobjConnector.GetDataSetFromJSON(lstrResponse).Tables["error"] != null)
                {
                    System.Data.DataSet tempDataSet = reqObj.mobjConnector.GetDataSetFromJSON(lstrResponse);
                    bool isTrue = mobjMainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                    if (isTrue)
                    {
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // Logout runs asynchronously through its delegate, so the error dialog
                            // can appear without waiting for it.
                            UpdateNotificationUIDelegate dlgt = mobjMainFrameControl.footerUserControl.doLogout;
                            dlgt.BeginInvoke(null, null);
                            string errorMessage = mobjMainFrameControl.getErrorMessageString(tempDataSet);
                            ConnectorHelper.ShowMessage(errorMessage, SeldaTra.Constants.STR_APPLICATION_TITLE, Constants.STR_BUTTON_OK,
                                        Constants.STR_ERROR, mobjMainFrameControl.mainApplicationWindowObject);
                        }));
                        return;
                    }
                }

                string LsstrError = "error";
                
                DataSet LobjData = reqObj.mobjConnector.GetDataSetFromJSON(lstrResponse);
                btnConfigureSync.Visibility = Visibility.Visible;
                circularProgressBarObj.Visibility = System.Windows.Visibility.Collapsed;

                txtblkhlFolderSetting.Visibility = Visibility.Visible;

                if (LobjData.Tables.Contains("sync_user"))
                {
                    MainFrameControl.ArchiveFenroDorLocalSyncFolder();
                    LsstrError = Constants.SUCCESS;
                    SeldaTra.DocUserConfig.document.SyncUniqueId = Constants.SYNC_COMPUTER_UNIQUE_ID;

                    FenroDorSyncSetupWindow syncAdvSetupWindow = new FenroDorSyncSetupWindow(MainFrameControl);
                    // The Closed hook starts a delayed check that unlinks the computer if the
                    // dialog was closed without any folder configured.
                    syncAdvSetupWindow.Closed += syncAdvSetupWindow_Closed;
                    syncAdvSetupWindow.Owner = MainFrameControl.mainApplicationWindowObject;
                    syncAdvSetupWindow.ShowDialog();
                }
                else
                {
                    if (LobjData.Tables.Contains("error"))
                    {
                        // Only the message from the first error row is shown.
                        LsstrError = LobjData.Tables["error"].Rows[0]["message"].ToString();
                    }
                    else
                    {
                        LsstrError = "Unable to link your computer at this time. Please try again!.";
                    }

                    ConnectorHelper.ShowMessage(LsstrError, Constants.STR_APPLICATION_TITLE, Constants.STR_BUTTON_OK,
                                                  Constants.STR_ERROR, mobjMainFrameControl.mainApplicationWindowObject);
                }

            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Nine seconds after the setup dialog closes, checks the result. If a unique id was stored
        /// but sync is still not configured, or no folder was added, it calls MainFrame to unlink
        /// and reset the UI. The check runs on its own STA thread, so the wait does not block the
        /// UI.
        /// </summary>
        private void syncAdvSetupWindow_Closed(object sender, EventArgs e)
        {
            lthrSearchThread = new Thread(() =>
            {
                System.Threading.Thread.Sleep(9000);
                if (lthrSearchThread.IsAlive && SeldaTra.DocUserConfig.document.SyncUniqueId != string.Empty)
                {
                    if (!MainFrame.isFenroDorSyncConfigured || FileUtilities.FenrodorSyncedFolderList.Count == 0)
                    {
                        MainFrameControl.callUnlinkSyncAPIandUpdateUI(this);
                    }
                }

            });
            lthrSearchThread.SetApartmentState(ApartmentState.STA);
            lthrSearchThread.Start();
        }

        /// <summary>
        /// Handles a link reply synchronously on the UI thread, so the calling thread waits until
        /// it finishes. It repeats the suspended-domain check. On a "sync_user" table it archives
        /// the old folder and stores the id; when LinkaPIQ is SYNCSUMMARY it also creates the
        /// default folder and queues UpdateUI with SUCCESS. Errors queue UpdateUI with the server's
        /// message or a generic one. For other LinkaPIQ values, state is changed but nothing is
        /// queued.
        /// </summary>
        public void LinkApiResponce(SoldaFen lobjRequest, string LinkaPIQ)
        {
            MainFrameControl.Dispatcher.Invoke((Action)(() =>
            {
                string lstrResponse = lobjRequest.requestData.strResponse;
                if (lstrResponse != string.Empty && lobjRequest.mobjConnector.GetDataSetFromJSON(lstrResponse).Tables["error"] != null)
                {
                    System.Data.DataSet tempDataSet = lobjRequest.mobjConnector.GetDataSetFromJSON(lstrResponse);
                    bool isTrue = mobjMainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                    if (isTrue)
                    {
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            UpdateNotificationUIDelegate dlgt = mobjMainFrameControl.footerUserControl.doLogout;
                            dlgt.BeginInvoke(null, null);
                            string errorMessage = mobjMainFrameControl.getErrorMessageString(tempDataSet);
                            ConnectorHelper.ShowMessage(errorMessage, SeldaTra.Constants.STR_APPLICATION_TITLE, Constants.STR_BUTTON_OK,
                                        Constants.STR_ERROR, mobjMainFrameControl.mainApplicationWindowObject);
                        }));
                        return;
                    }
                }

                string LsstrError = "error";
                DataSet LobjData = lobjRequest.mobjConnector.GetDataSetFromJSON(lstrResponse);
                if (LobjData.Tables.Contains("sync_user"))
                {
                    MainFrameControl.ArchiveFenroDorLocalSyncFolder();
                    LsstrError = Constants.SUCCESS;
                    SeldaTra.DocUserConfig.document.SyncUniqueId = Constants.SYNC_COMPUTER_UNIQUE_ID;
                    if (LinkaPIQ == Constants.SYNCSUMMARY)
                    {
                        StartConfigureSync();
                        // The request object is released only after StartConfigureSync has
                        // finished; the reply is no longer needed after this point.
                        lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DoWorkOneArgDelegate1)UpdateUI, LsstrError);
                    }
                }
                else
                {
                    if (LobjData.Tables.Contains("error"))
                    {
                        LsstrError = LobjData.Tables["error"].Rows[0]["message"].ToString();
                    }
                    else
                    {
                        LsstrError = "Unable to link your computer at this time. Please try again!.";

                    }

                    if (LinkaPIQ == Constants.SYNCSUMMARY)
                    {
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DoWorkOneArgDelegate1)UpdateUI, LsstrError);
                    }
                }

                // The analytics event is logged only on a successful link, whatever LinkaPIQ was.
                if (LsstrError == Constants.SUCCESS)
                {
                    GoogleAnalyticsLogger.LogEvent("Sync", "Start Syncing", "Count");
                }
            }), DispatcherPriority.Background);

            
        }

        /// <summary>
        /// Restores the configure button and hides the spinner for either outcome. On SUCCESS it
        /// continues into UpdateSyncSummaryUI; otherwise it shows the message in an error dialog.
        /// </summary>
        public void UpdateUI(String pstrErrorMessage)
        {
            if (pstrErrorMessage == Constants.SUCCESS)
            {
                circularProgressBarObj.Visibility = Visibility.Collapsed;
                btnConfigureSync.Visibility = Visibility.Visible;
                UpdateSyncSummaryUI();
            }
            else
            {
                circularProgressBarObj.Visibility = Visibility.Collapsed;
                btnConfigureSync.Visibility = Visibility.Visible;
                ConnectorHelper.ShowMessage(pstrErrorMessage, SeldaTra.Constants.STR_APPLICATION_TITLE, Constants.STR_BUTTON_OK,
                                            Constants.STR_ERROR, mobjMainFrameControl.mainApplicationWindowObject);

            }
            circularProgressBarObj.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Completes a successful link on the UI thread. It sets the status to "Sync Resuming",
        /// makes sure the sync root exists and places a copy of the getting-started PDF in it. It
        /// writes a one-line exclude list the first time, passes the sync root to
        /// Helper.StartProcess, and runs updateSyncUIAfterConfigure to save settings and start
        /// syncing. PDF copy failures are logged and do not stop the remaining steps.
        /// </summary>
        public void UpdateSyncSummaryUI()
        {
            SeldaTra.Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Resuming";
            MainFrameControl.SetNotificationIcon("Sync Resuming");

            if (!Directory.Exists(SeldaTra.Constants.FENRODORSYNCFOLDERPATH))
            {
                try
                {
                    Directory.CreateDirectory(SeldaTra.Constants.FENRODORSYNCFOLDERPATH);
                }
                catch (Exception)
                {
                    MainFrameControl.CheckAndSetSyncFolderPathIfNotExist();
                }
            }

            try
            {
                if (File.Exists(Constants.STR_GETTING_STARTED_FILE_PATH))
                {
                    string getStartPath = Constants.FENRODORSYNCFOLDERPATH + "\\Getting started with Sync.pdf";
                    // The PDF is copied when absent and overwritten when its size differs from the
                    // bundled file. A copy edited without a size change is left in place.
                    if (!File.Exists(getStartPath))
                    {
                        File.Copy(Constants.STR_GETTING_STARTED_FILE_PATH, getStartPath);
                    }
                    else
                    {
                        FileInfo pdfFile = new FileInfo(Constants.STR_GETTING_STARTED_FILE_PATH);
                        FileInfo pdfFileInSync = new FileInfo(getStartPath);
                        if (pdfFile.Length != pdfFileInSync.Length)
                        {
                            File.Copy(Constants.STR_GETTING_STARTED_FILE_PATH, getStartPath, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSync ex_" + ex.Message, LoggingLevel.ERROR);
            }

            string excludePath = Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\sync-exclude.lst";
            // The exclude list is written only when missing, so an existing list, edited or not,
            // is left as it is.
            if (!File.Exists(excludePath))
            {
                if (!Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                {
                    Directory.CreateDirectory(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH);
                }
                using (StreamWriter sw = File.CreateText(excludePath))
                {
                    sw.WriteLine("]Sync-Readme.pdf");
                    sw.Flush();
                    sw.Dispose();
                }
            }




            Helper.StartProcess(Constants.FENRODORSYNCFOLDERPATH, string.Empty, false, false);

            updateSyncUIAfterConfigure();
            MainFrameControl.syncSetupWindow = null;
            MainFrameControl.SetSyncTaskBarIconVisible(true);

            Helper.WriteToLogFile("btnConfigureSync_Click", LoggingLevel.ERROR, null, false);
        }

        #endregion

        #region listView
        /// <summary>
        /// A single click also opens the item. For one selected row whose path exists, it runs the
        /// double-click logic, then shows that row's share button unless it is a deleted entry or
        /// has an error icon. A missing path shows an alert instead. The selection is cleared at
        /// the end, so clicking the same row again raises this event again.
        /// </summary>
        void syncList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                ListView viewSelectedItem = sender as ListView;
                if (viewSelectedItem.SelectedItems.Count == 1)
                {
                    DataRowView SelectedRowView = (DataRowView)viewSelectedItem.SelectedItems[0];
                    DataRow SelectedRow = SelectedRowView.Row;

                    string localpath = SelectedRow["path"].ToString();
                    // Doubled backslashes are collapsed only for this existence check; the
                    // double-click logic reads the raw path from the row again.
                    localpath = localpath.Replace(@"\\", @"\");

                    MessageInvitecollGridHideTimer_Tick(null, null);

                    if (PathFileExists(@"\\?\" + localpath))
                    {
                        // Called while the row is still selected, because the double-click logic
                        // reads SelectedItems[0].
                        syncList_MouseDoubleClick(sender, null);
                        if ((SelectedRow["DeleteImageVisible"].ToString() != "Visible") && (SelectedRow["errorStringImage"].ToString() == ""))
                        {
                            SelectedRow["ShareBtnVisible"] = "Visible";
                        }
                        lastButtonVisibleItem = SelectedRowView;
                    }
                    else
                    {
                        int typeIndex = localpath.LastIndexOf('.') + 1;
                        string alert;
                        if (typeIndex != 0)
                        {
                            alert = "File is no longer available";
                        }
                        else
                        {
                            alert = "Folder is no longer available";
                        }

                        SetAlertMessage(alert);
                    }

                    // Clearing the selection raises SelectionChanged again with nothing selected,
                    // which the Count == 1 test ignores.
                    viewSelectedItem.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("syncList_SelectionChanged Ex_::" + ex.Message, true, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Pages in older activity when the list is scrolled to the bottom. Paging is skipped once
        /// offsetValue reaches 5000, while a fetch is running, or once Tag shows every row is
        /// loaded. The fetch itself runs on a thread-pool thread through GetScrollNextData.
        /// </summary>
        void syncList_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                ListBox TabListbox = sender as ListBox;
                if (offsetValue != 5000 && isInScrollBarFetchingList == false && TabListbox.Tag == null)
                {
                    ScrollViewer scrollViewer = null;


                    if (e != null)
                    {
                        // The event's source is the ScrollViewer that moved. Without event args,
                        // the first ScrollViewer inside syncList is used instead.
                        scrollViewer = e.OriginalSource as ScrollViewer;
                    }
                    else
                    {
                        scrollViewer = FindVisualChild<ScrollViewer>(syncList);
                    }

                    // Anything within one unit of the bottom counts as the end: with
                    // ScrollableHeight 800, an offset of 799.2 triggers a fetch. A list whose
                    // vertical bar is collapsed never pages.
                    if ((scrollViewer.ComputedVerticalScrollBarVisibility != System.Windows.Visibility.Collapsed) && (scrollViewer.VerticalOffset >= (scrollViewer.ScrollableHeight - 1)) && TabListbox != null && TabListbox.DataContext != null)
                    {
                        DoWorkOneArgDelegate dlgt = GetScrollNextData;
                        dlgt.BeginInvoke(TabListbox, null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Listbox_ScrollChanged Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Depth-first search that returns the first descendant of type childItem, in child order.
        /// It returns null when there is none or the walk fails.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            try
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
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FindVisualChild Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
            return null;
        }


        #endregion



        /// <summary>
        /// Clicking a row's delete icon shows the file-recovery explanation.
        /// </summary>
        private void SyncDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowDeleteSummaryWindow();
        }




        /// <summary>
        /// Opens preferences at the sync settings tab, but only for a logged-in user who passes
        /// MainFrame's sync checks.
        /// </summary>
        private void hlFolderSetting_Click(object sender, RoutedEventArgs e)
        {
            if (SeldaTra.Constants.loggedInState == 1)
            {
                bool isTrue = MainFrameControl.checkAllSyncCondition(MainFrameControl.mainApplicationWindowObject);
                if (isTrue)
                {
                    MainFrameControl.footerUserControl.OpenPrefrenceWindow("SettingSyncTab");
                }
            }
        }

        private void hlWhatIsSync_Click(object sender, RoutedEventArgs e)
        {
        }

        #region "when getting started is closed , these  things get called"

        /// <summary>
        /// Writes one folder file per synced folder, passing each entry's slot 0 as the drive
        /// letter. It then queues updateSyncUIAfterConfigure on this control's dispatcher, so that
        /// UI work runs on the UI thread whatever thread calls this.
        /// </summary>
        public void createMultipleConfigFiles()
        {

            foreach (string lstrFolderKey in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                ArrayList arrSyncedFolder = FileUtilities.FenrodorSyncedFolderList[lstrFolderKey];
                string lstrDriveLetter = arrSyncedFolder[0].ToString();
                MainFrameControl.CreateSyncFolderFile(lstrFolderKey, lstrDriveLetter);
            }
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DoDelegate)updateSyncUIAfterConfigure);


        }

        /// <summary>
        /// Must run on the UI thread. It re-enables the configure button, hides the frame's message
        /// grid and saves the folder list. Then MainFrame resets the menus, marks sync configured,
        /// starts syncing and shows the summary. The enabled flag is copied from
        /// MainFrame.isFenroDorSyncConfigured after those calls, and the user config is saved.
        /// </summary>
        public void updateSyncUIAfterConfigure()
        {

            btnConfigureSync.IsEnabled = true;
            MainFrameControl.gridMessage.Visibility = Visibility.Collapsed;
            FileUtilities.saveFenroDorSyncFolderList();

            MainFrameControl.ResetSyncMenuProcess();
            MainFrameControl.SetFenroDorConfigured();
            MainFrameControl.StartSync();
            MainFrameControl.setSyncSymmaryScreen();
            MainFrameControl.OpensyncSummary();

            SeldaTra.DocUserConfig.document.isFenroDorSyncEnabled = MainFrame.isFenroDorSyncConfigured;
            SeldaTra.DocUserConfig.SaveUserDocumentConfig();
        }
        #endregion
        /// <summary>
        /// Merges rows added to the activity table since its last AcceptChanges into the list,
        /// newest on top. It runs on a worker thread. First, under the activity lock, it collects
        /// and accepts the new rows. Then, under the list table's lock, it inserts them on the UI
        /// thread. Nothing is inserted unless the list is already bound to a DataTable.
        /// </summary>
        public void UpdateSyncSummaryRows()
        {
            try
            {
                DataTable NewDatarowSummaryTable = null;
                if (Constants.FENRODORSYNC_ACTIVITY != null)
                {
                    DataTable lockobject = null;

                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire UpdateSyncSummaryRows FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);

                    lock (lockobject = Constants.FENRODORSYNC_ACTIVITY)
                    {
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock  UpdateSyncSummaryRows FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);

                            DataTable dtOrdered = new DataTable();
                            DataRow[] rowsOrdered = null;
                            // GetChanges(Added) returns null when nothing was added since the last
                            // AcceptChanges, which leaves an empty table and no inserts.
                            DataTable dt = Constants.FENRODORSYNC_ACTIVITY.GetChanges(DataRowState.Added);
                            if (dt != null)
                            {
                                rowsOrdered = dt.Select(GetQuery());
                            }
                            if (rowsOrdered != null && rowsOrdered.Length > 0)
                            {
                                dtOrdered = rowsOrdered.CopyToDataTable();
                            }

                            NewDatarowSummaryTable = dtOrdered;
                            if (NewDatarowSummaryTable != null)
                            {
                                // Accepting marks the collected rows as seen, so the next tick
                                // does not insert them again. Rows excluded by GetQuery are
                                // accepted too, so they never appear through this route.
                                Constants.FENRODORSYNC_ACTIVITY.AcceptChanges();
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UpdateSyncSummaryRows ex=Lock" + ex.Message, LoggingLevel.ERROR);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock UpdateSyncSummaryRows FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);

                        }

                    }



                    if (NewDatarowSummaryTable != null)
                    {
                        DataTable ListboxUITable = null;
                        ScrollViewer sv = null;
                        double Lastverticaloffset = 0.0;
                        double LastExtentHeight = 0.0;
                        MainFrameControl.Dispatcher.Invoke(new Action(() =>
                        {
                            // The ScrollViewer is found by its template name. If the template has
                            // no part with that name, sv stays null and no scroll correction is
                            // made.
                            sv = syncList.Template.FindName("MyListViewScrollViewer", syncList) as ScrollViewer;
                            ListboxUITable = this.syncList.DataContext as DataTable;
                        }));

                        if (ListboxUITable != null)
                        {
                            DataTable lockobject1 = null;

                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire UpdateSyncSummaryRows ListboxUITable", LoggingLevel.STACK);

                            lock (lockobject1 = ListboxUITable)
                            {
                                try
                                {
                                    Helper.WriteToLogFileForLock("Lock  UpdateSyncSummaryRows ListboxUITable", LoggingLevel.STACK);

                                    MainFrameControl.Dispatcher.Invoke(new Action(() =>
                                    {
                                        try
                                        {
                                            if (sv != null)
                                            {
                                                Lastverticaloffset = sv.ContentVerticalOffset;
                                                LastExtentHeight = sv.ExtentHeight;
                                            }
                                            foreach (DataRow r in NewDatarowSummaryTable.Rows)
                                            {

                                                DataRow NewRow = ListboxUITable.NewRow();
                                                // GetUIDataRow also deletes older list rows for the
                                                // same path. It returns null when a newer activity
                                                // row with the same name exists, so each item is
                                                // shown once.
                                                NewRow = GetUIDataRow(r, NewRow);

                                                if (NewRow != null)
                                                {
                                                    // Each row is inserted at index 0, so the last new
                                                    // row ends up on top.
                                                    ListboxUITable.Rows.InsertAt(NewRow, 0);
                                                }


                                            }

                                            // When the user has scrolled down, the offset grows by
                                            // the added height so the same items stay in view. For
                                            // example, offset 200 with extent 1000 growing to 1120
                                            // scrolls to 320. At the top, the view stays put and
                                            // shows the new rows.
                                            if (sv != null && Lastverticaloffset > 0.0)
                                            {
                                                syncList.UpdateLayout();
                                                sv.ScrollToVerticalOffset(Lastverticaloffset + (sv.ExtentHeight - LastExtentHeight));
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Helper.WriteToLogFile("UpdateSyncSummaryRows.InsertRow cs " + ex.Message, LoggingLevel.ERROR);
                                        }
                                    }));
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("UpdateSyncSummaryRows ex=Lock" + ex.Message, LoggingLevel.ERROR);
                                }
                                finally
                                {
                                    Helper.WriteToLogFileForLock("Released Lock UpdateSyncSummaryRows ListboxUITable", LoggingLevel.STACK);

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateSyncSummaryRows..cs " + ex.Message, LoggingLevel.ERROR);
            }
        }

        #region Alert Grid
        /// <summary>
        /// Shows the message in the alert strip and starts a new five-second timer that hides it.
        /// The click handlers also hide the strip immediately before they may show another alert.
        /// </summary>
        public void SetAlertMessage(string message)
        {
            try
            {
                AlertMessagegrid.Visibility = Visibility.Visible;
                txtalertMessage.Text = message;
                MessageInvitecollGridHideTimer = new DispatcherTimer();
                MessageInvitecollGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000.0);
                MessageInvitecollGridHideTimer.Tick += new EventHandler(MessageInvitecollGridHideTimer_Tick);
                MessageInvitecollGridHideTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetAlertMessage " + ex.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Hides the alert strip and stops the current hide timer. Null sender and args are
        /// accepted, because callers use this to dismiss the strip directly.
        /// </summary>
        void MessageInvitecollGridHideTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Inside MessageInvitecollGridHideTimer_Tick ----", LoggingLevel.STACK, null, false);
                AlertMessagegrid.Visibility = Visibility.Collapsed;
                if (MessageInvitecollGridHideTimer != null)
                {
                    if (MessageInvitecollGridHideTimer.IsEnabled)
                    {
                        MessageInvitecollGridHideTimer.Stop();
                    }

                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MessageInvitecollGridHideTimer_Tick " + ex.Message, LoggingLevel.ERROR);
            }
        }

        #endregion

        /// <summary>
        /// Copies MainDataTable rows from index EndRow down to startRow+1 into display rows, so
        /// later rows come first. Without a ListboxDataTable it builds and returns a new table for
        /// binding; otherwise it appends below the existing rows. A startRow at or below 0 is
        /// widened to -1 so row 0 is included, and Tag is set to mark the list complete. The
        /// fetching flag is always cleared, and a failure returns null.
        /// </summary>
        public DataTable GetNRowsFromDataTable(DataTable MainDataTable, DataTable ListboxDataTable, int startRow, int EndRow, ListBox TabListbox)
        {
            try
            {

                // Example: paging 100 rows with 90 already listed gives startRow -21 and EndRow 9.
                // startRow becomes -1, so rows 9 down to 0 are added, which are the last ten.
                if (startRow <= 0)
                {
                    startRow = -1;
                    TabListbox.Tag = "Succses";
                }
                if (ListboxDataTable == null)
                {
                    DataTable MangoselectedDatatable = CreateUIDatatable();
                    if (MangoselectedDatatable != null)
                    {

                        for (int i = EndRow; i > startRow; i--)
                        {
                            DataRow NewRow = MangoselectedDatatable.NewRow();
                            // The new table is passed along so GetUIDataRow's duplicate sweep can
                            // search it while syncList is not yet bound to a table.
                            NewRow = GetUIDataRow(MainDataTable.Rows[i], NewRow, MangoselectedDatatable);

                            if (NewRow != null)
                            {
                                MangoselectedDatatable.Rows.Add(NewRow);
                            }
                        }
                    }
                    isInScrollBarFetchingList = false;
                    return MangoselectedDatatable;
                }
                else
                {
                    for (int i = EndRow; i > startRow; i--)
                    {
                        DataRow NewRow = ListboxDataTable.NewRow();
                        NewRow = GetUIDataRow(MainDataTable.Rows[i], NewRow);

                        if (NewRow != null)
                        {
                            ListboxDataTable.Rows.Add(NewRow);
                        }
                    }

                    isInScrollBarFetchingList = false;
                    return ListboxDataTable;
                }

            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("GetNRowsFromDataTable Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
            isInScrollBarFetchingList = false;
            return null;
        }
        /// <summary>
        /// Turns one activity row into a display row, or returns null. The row's name, with its
        /// last "/" and everything after it removed, becomes the local path under the sync root.
        /// Unless this is a search row, older list rows for that path are deleted first. A display
        /// row is returned only when this is the newest activity row with that name and the display
        /// name is not empty.
        /// </summary>
        public DataRow GetUIDataRow(DataRow row, DataRow NewRow, DataTable ListboxUIDataTable = null, bool IsSearchrow = false)
        {
            try
            {
                string name = row[SeldaTra.Constants.NAME].ToString();

                // Drops the last "/" and everything after it: "Docs/report.txt/" becomes
                // "Docs/report.txt", and "Docs/report.txt" becomes "Docs". A name without "/" is
                // kept whole.
                int index = name.LastIndexOf('/') + 1;

                if (index > 0)
                {
                    name = name.Substring(0, (index - 1));
                }

                NewRow["DeleteImageVisible"] = "Collapsed";
                NewRow["StatusLabelColour"] = "#FFB3B3B3";

                string filename = name;
                name = name.Replace('/', '\\');
                // The path is the sync root text joined directly to the name, with "/" turned into
                // "\", so "Docs/report.txt" becomes the root followed by Docs\report.txt.
                string path = SeldaTra.Constants.FENRODORSYNCFOLDERPATH + name;
                NewRow["path"] = path;
                if (IsSearchrow == false)
                {
                    // The duplicate sweep edits the bound table, so it runs on the UI thread.
                    MainFrameControl.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            DataTable tempTable = this.syncList.DataContext as DataTable;
                            if (tempTable == null)
                            {
                                tempTable = ListboxUIDataTable;
                            }
                            if (tempTable != null)
                            {
                                string lsqlpath = path.Replace("'", "''");
                                // Single quotes are doubled for the filter syntax, so O'Neil
                                // becomes O''Neil. Times compare as text here, which follows
                                // numeric order for tick strings of equal length.
                                List<DataRow> drList = tempTable.Select(@"path='" + lsqlpath + "' and time <= '" + row["time"] + "'").ToList();
                                foreach (var dr in drList)
                                {
                                    // A row still in the Added state is removed outright by
                                    // Delete; a row in any other state is marked deleted and
                                    // leaves the default view.
                                    dr.Delete();
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("GetUIDataRow - ListboxUITable.delete duplicate rows  Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
                        }

                    }));
                }



                //Adding only latest row with same name
                string sqlfilename = row[SeldaTra.Constants.NAME].ToString().Replace("'", "''");
                // Counts activity rows with this name at the same or a later time. Exactly one
                // means this row is the newest. A file uploaded at t1 and again at t2 gives two
                // for t1, which is skipped, and one for t2. A row missing from the activity table
                // counts zero and is skipped too.
                string QueryString = SeldaTra.Constants.NAME + "='" + sqlfilename + "' and " + SeldaTra.Constants.TIME + " >='" + row["time"] + "'";
                int rowscount = Constants.FENRODORSYNC_ACTIVITY.Select(QueryString).Length;



                if (rowscount == 1)
                {

                    //To Get size

                    if (System.IO.File.Exists(path))
                    {
                        FileInfo fi = new FileInfo(path);
                        // Size is filled only for a file that exists on disk now;
                        // Helper.GetFileSize formats the byte count.
                        NewRow["size"] = SeldaTra.Helper.GetFileSize(fi.Length);
                    }

                    NewRow["time"] = row["time"];

                    index = name.LastIndexOf('\\') + 1;
                    string[] splittedlist = null;
                    // The display name is the text after the last "\" of the path name.
                    name = name.Substring(index, (name.Length - index));

                    //A name ending with '/' leaves nothing after the last separator, so split the original name instead.
                    if (name == string.Empty)
                    {
                        // Only the first two segments are used. An entry named "Team/Docs//"
                        // reaches here as "Team/Docs/", which gives the name "Docs" and puts
                        // "/Team" in the size column. A single segment simply becomes the name.
                        name = filename.TrimEnd(new char[] { '/' });
                        name = name.Replace('\\', '/');
                        splittedlist = Regex.Split(name, @"/");
                        if (splittedlist.Length > 0)
                        {
                            if (splittedlist.Length == 1)
                            {
                                name = splittedlist[0];
                            }
                            else
                            {
                                name = splittedlist[1];
                                NewRow["size"] = "/" + splittedlist[0];


                            }
                        }

                    }
                    if (name.Length > 0)
                    {
                        string activity = row["activity"].ToString();
                        activity = GetActivity(activity);




                        // The cast requires the time column to hold strings. Any other type
                        // throws, and the catch below makes the row come back as null.
                        string timeticks = (string)row[SeldaTra.Constants.TIME];


                        bool isDir = false;
                        //Below Code is there to ignore it in case where row does not has the isDirectory Property.
                        try
                        {
                            isDir = Convert.ToBoolean(row[SeldaTra.Constants.ISDIRECTORY]);
                        }
                        catch (Exception)
                        {
                        }

                        // The text is read as DateTime ticks, so activity times are stored as tick
                        // counts.
                        DateTime dateTime = new DateTime(System.Convert.ToInt64(timeticks));


                        string time = GetFormattedTime(dateTime);

                        NewRow["name"] = name;


                        NewRow["activity"] = activity;

                        NewRow["DeleteImageVisible"] = "Collapsed";

                        // For a rename, the errorCode column holds the old name. Matching parent
                        // folders mean Renamed: "Docs/a.txt/" to "Docs/b.txt/" reads "Renamed from
                        // a.txt to b.txt.". Different parents mean Moved, and the tooltip shows
                        // both full names.
                        if (activity.ToUpper() == "ENDRENAME".ToUpper())
                        {
                            //Get for the Rename- either it was Renamed or Moved
                            string newname = row[SeldaTra.Constants.NAME].ToString();
                            string oldname = row["errorCode"].ToString();

                            string newpath = Path.GetDirectoryName(newname.TrimEnd(new char[] { '/' }));
                            string oldpath = Path.GetDirectoryName(oldname.TrimEnd(new char[] { '/' }));

                            string errorstring = string.Empty;
                            if (newpath == oldpath)
                            {
                                NewRow["activity"] = "Renamed";
                                errorstring = "Renamed from " + Path.GetFileName(oldname.TrimEnd(new char[] { '/' })) + " to " + Path.GetFileName(newname.TrimEnd(new char[] { '/' })) + ".";
                            }
                            else
                            {
                                NewRow["activity"] = "Moved";
                                errorstring = "Moved from " + oldname.TrimEnd(new char[] { '/' }) + " to " + newname.TrimEnd(new char[] { '/' }) + ".";

                            }
                            NewRow["errorStringImage"] = SeldaTra.Constants.STR_PATH_RESORCE_USERCONTROL + @"SyncSummary_Delete.png";
                            NewRow["errorStringToolTip"] = errorstring;
                        }
                        else if (activity.ToUpper() == "DELETED" || activity.ToUpper() == "PENDING SYNC" || activity.ToUpper() == "Item ignored".ToUpper())
                        {
                            // Deleted, pending and ignored entries keep the grey label. Ignored
                            // entries get the skipped icon with a fixed tooltip. Deleted entries
                            // show the delete icon. Pending entries get the conflict icon, with
                            // errorCode as the tooltip.
                            NewRow["StatusLabelColour"] = "#FFB3B3B3";
                            if (activity.ToUpper() == "Item ignored".ToUpper())
                            {
                            NewRow["errorStringImage"] = SeldaTra.Constants.STR_PATH_RESORCE_USERCONTROL + @"SyncSummary_Skipped.png";

                            NewRow["errorStringToolTip"] = @"Sync is unable to process this file. The file has been ignored.";
                            }
                            else if (activity.ToUpper() == "DELETED")
                            {
                                NewRow["DeleteImageVisible"] = "Visible";
                            }
                            else if (activity.ToUpper() != "DELETED")
                            {
                                NewRow["errorStringImage"] = SeldaTra.Constants.STR_PATH_RESORCE_USERCONTROL + @"SyncSummary_Conflict.png";
                                NewRow["errorStringToolTip"] = row["errorCode"].ToString();
                            }
                        }

                        NewRow["formattedtime"] = time;

                        string imagestring = string.Empty;
                        // An existing folder, or a missing path with no extension, gets the folder
                        // icon. An existing file, or a missing path with an extension, gets that
                        // extension's icon. A path ending in "\" has no extension, so a folder
                        // entry keeps the folder icon after the folder is gone.
                        if (!System.IO.Directory.Exists(path))
                        {
                            if (System.IO.File.Exists(path))
                            {
                                imagestring = GetImage(name, path);
                            }
                            else
                            {
                                if (path != null && path.Length > 0)
                                {

                                    string ext1 = Path.GetExtension(path);
                                    if (ext1 != null && ext1.Length > 0)
                                    {
                                        imagestring = GetImage(name, path);
                                    }
                                    else
                                    {
                                        imagestring = SeldaTra.Constants.STR_PATH_RESORCE_COMMAN + "folder.png";

                                    }
                                }
                            }
                        }
                        else
                        {
                            imagestring = SeldaTra.Constants.STR_PATH_RESORCE_COMMAN + "folder.png";
                        }


                        NewRow["imagestring"] = imagestring;




                        return NewRow;
                    }

                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("GetUIDataRow Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }

            return null;
        }

        /// <summary>
        /// Builds the empty display table that the list templates bind to. Every column is a
        /// string, including time, which the text comparisons in GetUIDataRow rely on. It returns
        /// null on failure, and GetNRowsFromDataTable then passes that null on for binding.
        /// </summary>
        public DataTable CreateUIDatatable()
        {
            try
            {

                //creating datatable col names
                DataTable dt = new DataTable();
                dt = AddColumnsToDT(SeldaTra.Constants.NAME, dt, "", "");
                dt = AddColumnsToDT(SeldaTra.Constants.ACTIVITY, dt, "", "");

                dt = AddColumnsToDT("imagestring", dt, "", "");

                dt = AddColumnsToDT("size", dt, "", "");

                dt = AddColumnsToDT("path", dt, "", "");
                dt = AddColumnsToDT("formattedtime", dt, "", "");

                dt = AddColumnsToDT("StatusLabelColour", dt, "", "");
                dt = AddColumnsToDT("errorStringImage", dt, "", "");
                dt = AddColumnsToDT("errorStringToolTip", dt, "", "");

                dt = AddColumnsToDT(SeldaTra.Constants.TIME, dt, "", "");
                dt = AddColumnsToDT("DeleteImageVisible", dt, "", "");
                dt = AddColumnsToDT("ShareBtnVisible", dt, "", "Collapsed");

                return dt;
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("CreateUIDatatable Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
            return null;
        }




        #region Column Props
        /// <summary>
        /// Maps finished-operation codes to display labels, ignoring case. ENDRENAME is kept as it
        /// is so GetUIDataRow can tell a rename from a move. Unknown codes, such as "Pending Sync",
        /// are returned unchanged.
        /// </summary>
        string GetActivity(string activity)
        {
            switch (activity.ToUpper())
            {
                case "ENDUPLOAD": return "Uploaded";
                case "ENDDOWNLOAD": return "Downloaded";
                case "ENDDELETE": return "Deleted";
                case "ENDRENAME": return "ENDRENAME";

            }
            return activity;
        }

        /// <summary>
        /// Formats an activity time by its age. Today's times show the clock time, such as "3:05
        /// PM". If formatting fails, the error is logged and the default DateTime text is returned.
        /// </summary>
        private string GetFormattedTime(DateTime dateTime)
        {
            try
            {
                if (dateTime.Date.Equals(DateTime.Today.Date))
                {
                    return dateTime.ToString("h:mm tt");
                }
                else if (dateTime.Date.CompareTo(DateTime.Today.AddDays(-1)) > 0)
                {
                    return "Yest, " + dateTime.ToString("h:mm tt");
                }
                else if (dateTime.Date.CompareTo(DateTime.Today.AddDays(-7)) > 0)
                {
                    // One to six days ago shows the weekday, such as "Tue". Exactly seven days ago
                    // or older shows month and day, such as "Mar 4".
                    return dateTime.ToString("ddd");
                }
                return dateTime.ToString("MMM d");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs GetTime :: " + ex.Message, LoggingLevel.ERROR);
            }

            return dateTime.ToString();
        }


        /// <summary>
        /// Returns the raw bytes of the file at path, or null when it is missing or the read fails.
        /// </summary>
        byte[] GetImage(string path, string name, string directory)
        {
            try
            {
                if (File.Exists(path))
                {
                    byte[] data = File.ReadAllBytes(path);

                    return data;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs GetImage :: " + ex.Message, LoggingLevel.ERROR);
            }

            return null;
        }

        /// <summary>
        /// Picks an icon for name from the text after its last dot: "report.pdf" gives "pdf", and a
        /// name with no dot is passed whole, such as "README". An existing directory at path gets
        /// the folder icon instead.
        /// </summary>
        string GetImage(string name, string path)
        {
            try
            {
                string ext1 = "";
                int nameIndex1 = name.LastIndexOf('.') + 1;
                ext1 = name.Substring(nameIndex1, name.Length - nameIndex1);
                string imgPath1 = Helper.GetFileIconFromExtension(ext1, false);

                if (Directory.Exists(path))
                {
                    return SeldaTra.Constants.STR_PATH_RESORCE_COMMAN + "folder.png";

                }
                return SeldaTra.Constants.STR_PATH_RESORCE_COMMAN + imgPath1;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs GetImage :: " + ex.Message, LoggingLevel.ERROR);
            }
            return null;
        }

        /// <summary>
        /// Adds the column only if its name is not already taken, so calling this twice with one
        /// name adds one column. A non-empty type makes a byte-array column and an empty one a
        /// string column. The same table is returned for chaining.
        /// </summary>
        DataTable AddColumnsToDT(string clmName, DataTable pdtDatatable, string type, string defaultvalue = "")
        {
            try
            {
                if (!pdtDatatable.Columns.Contains(clmName))
                {

                    DataColumn dc1 = new DataColumn(clmName);
                    if (type != "")
                    {
                        dc1.DataType = System.Type.GetType("System.Byte[]");
                    }

                    else
                    {
                        dc1.DataType = typeof(string);
                    }
                    pdtDatatable.Columns.Add(dc1);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncSummary..cs AddColumnsToDT :: " + ex.Message, LoggingLevel.ERROR);
            }
            return pdtDatatable;

        }
        #endregion

        /// <summary>
        /// Copies the shared status text into the status label. It must be called on the UI thread.
        /// </summary>
        public void StartSyncMessage()
        {
            try
            {

                MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("FenroDorSyncSummary..cs StartSyncMessage :: " + ex.Message, LoggingLevel.ERROR);
            }
        }


        /// <summary>
        /// For each given folder row with status "2", removes list rows whose path is that folder's
        /// local path plus a trailing backslash, the form GetUIDataRow gives folder entries. The
        /// list is read and edited on the UI thread while its table lock is held.
        /// </summary>
        public void RemoveErrorRows(DataRow[] mdtSyncDirectoryListing)
        {
            try
            {
                DataTable ListboxUITable = null;

                MainFrameControl.Dispatcher.Invoke(new Action(() =>
                {

                    ListboxUITable = this.syncList.DataContext as DataTable;
                }));

                if (ListboxUITable != null)
                {
                    DataTable lockobject = null;

                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire RemoveErrorRows ListboxUITable", LoggingLevel.STACK);

                    lock (lockobject = ListboxUITable)
                    {
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock  RemoveErrorRows ListboxUITable", LoggingLevel.STACK);

                            MainFrameControl.Dispatcher.Invoke(new Action(() =>
                            {
                                foreach (DataRow dr in mdtSyncDirectoryListing)
                                {
                                    if (dr[SeldaTra.Constants.SYNCFOLDERSTATUS].ToString() == "2")
                                    {
                                        string localpath = dr["localpath"].ToString();
                                        // For example, C:\Sync\My Drive becomes the filter
                                        // [path]='C:\Sync\My Drive\', and any single quotes are
                                        // doubled for the filter syntax.
                                        string sqllocalpath = localpath.Replace(@"\\", @"\");
                                        sqllocalpath += "\\";
                                        sqllocalpath = sqllocalpath.Replace("'", "''");
                                        DataRow[] dr1 = ListboxUITable.Select("[path]='" + sqllocalpath + "'");

                                        foreach (DataRow r in dr1)
                                        {

                                            ListboxUITable.Rows.Remove(r);
                                        }

                                    }
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("RemoveErrorRows ex=Lock" + ex.Message, LoggingLevel.ERROR);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock RemoveErrorRows ListboxUITable", LoggingLevel.STACK);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RemoveErrorRows " + ex.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// For folder rows with status "4" and the given id, sets Errorstring as the tooltip of the
        /// folder's list entry. An entry that already shows the server-deleted message keeps it.
        /// </summary>
        public void SetErrorToolTipForUITable(DataTable mdtSyncDirectoryListing, string id, string Errorstring)
        {
            try
            {


                DataTable ListboxUITable = null;

                MainFrameControl.Dispatcher.Invoke(new Action(() =>
                {

                    ListboxUITable = this.syncList.DataContext as DataTable;
                }));

                if (ListboxUITable != null)
                {
                    DataTable lockobject = null;

                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire SetErrorToolTipForUITable ListboxUITable", LoggingLevel.STACK);

                    lock (lockobject = ListboxUITable)
                    {
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock  SetErrorToolTipForUITable ListboxUITable", LoggingLevel.STACK);


                            MainFrameControl.Dispatcher.Invoke(new Action(() =>
                            {
                                foreach (DataRow dr in mdtSyncDirectoryListing.Rows)
                                {
                                    if (dr[SeldaTra.Constants.SYNCFOLDERSTATUS].ToString() == "4" && dr["id"].ToString() == id)
                                    {
                                        string localpath = dr["localpath"].ToString();
                                        string sqllocalpath = localpath.Replace(@"\\", @"\");
                                        sqllocalpath = sqllocalpath.Replace("'", "''");
                                        sqllocalpath += "\\";

                                        DataRow[] dr1 = ListboxUITable.Select("[path]='" + sqllocalpath + "'");

                                        foreach (DataRow r in dr1)
                                        {
                                            if (r["errorStringToolTip"] != null)
                                            {
                                                if (r["errorStringToolTip"].ToString() != "The Folder/File has been deleted on Server !!. There was an error in syncing this item.")
                                                {
                                                    r["errorStringToolTip"] = Errorstring;
                                                }
                                            }
                                        }

                                    }
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("SetErrorToolTipForUITable ex=Lock" + ex.Message, LoggingLevel.ERROR);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock SetErrorToolTipForUITable ListboxUITable", LoggingLevel.STACK);

                        }

                    }

                }



            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("SetErrorToolTipForUITable " + ex.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Writes ErrorString into errorCode on activity rows belonging to the folder with the
        /// given id and status "4". Rows that already hold the server-deleted message are left as
        /// they are. It needs mdtSyncDirectoryListing to be built; a null table throws, and the
        /// error is logged.
        /// </summary>
        public void SetActivityErrorTooltip(string id, string ErrorString)
        {
            try
            {
                foreach (DataRow dr in mdtSyncDirectoryListing.Rows)
                {
                    if (dr[SeldaTra.Constants.SYNCFOLDERSTATUS].ToString() == "4" && dr["id"].ToString() == id)
                    {
                        string remotepath = dr["serverpath"].ToString();
                        remotepath += "//";
                        // The server path is turned into the activity name form: "/My Drive"
                        // becomes "My Drive//".
                        string stringsearch = remotepath.TrimStart(new char[] { '/' });
                        string sqlstringsearch = stringsearch;
                        if (Constants.FENRODORSYNC_ACTIVITY != null && Constants.FENRODORSYNC_ACTIVITY.Columns.Contains(SeldaTra.Constants.NAME))
                        {
                            sqlstringsearch = sqlstringsearch.Replace("'", "''");
                            DataRow[] rows = Constants.FENRODORSYNC_ACTIVITY.Select("[name]='" + sqlstringsearch + "'");
                            DataTable dt = Constants.FENRODORSYNC_ACTIVITY;
                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire SetActivityErrorTooltip FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);
                            lock (dt)
                            {
                                try
                                {
                                    Helper.WriteToLogFileForLock("Lock  SetActivityErrorTooltip FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);
                                    foreach (DataRow r in rows)
                                    {
                                        if (r["errorcode"] != null)
                                        {
                                            if (r["errorcode"].ToString() != "The Folder/File has been deleted on Server !!. There was an error in syncing this item.")
                                            {
                                                r["errorCode"] = ErrorString;
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("SetActivityErrorTooltip ex=Lock" + ex.Message, LoggingLevel.ERROR);
                                }
                                finally
                                {
                                    Helper.WriteToLogFileForLock("Released Lock SetActivityErrorTooltip FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);

                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("SetActivityErrorTooltip " + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Rebuilds mdtSyncDirectoryListing from FileUtilities.FenrodorSyncedFolderList when the
        /// update flag is set. Each key is the server path, and its entry holds id, local path and
        /// status. While syncing runs, the status picks the row's icon, and disabled statuses
        /// register the id with MainFrame; while paused, enabled folders get the paused icon. With
        /// no folder in progress, the notification icon is then refreshed, and updateSyncUI is
        /// queued.
        /// </summary>
        public void createSyncFolderList()
        {
            try
            {
                // The saved pause flag counts as paused even when the window's own pause flag is
                // off.
                bool isPreSync = SeldaTra.DocUserConfig.document.pause;
                if (isSyncFolderListUpdated)
                {
                    isSyncFolderListUpdated = false;

                    mdtSyncDirectoryListing = new DataTable();
                    mdtSyncDirectoryListing = InitializeSyncDatatable(mdtSyncDirectoryListing);
                    DataRow drow1 = null;
                    foreach (string lstrFolderKey in FileUtilities.FenrodorSyncedFolderList.Keys)
                    {
                        marrSyncedFolder = new ArrayList();
                        drow1 = mdtSyncDirectoryListing.NewRow();
                        string remotePath = lstrFolderKey;
                        drow1["serverpath"] = remotePath;
                        marrSyncedFolder = FileUtilities.FenrodorSyncedFolderList[lstrFolderKey];
                        string folderID = marrSyncedFolder[0].ToString();
                        drow1["id"] = folderID;
                        drow1["localpath"] = marrSyncedFolder[1].ToString();
                        string status = marrSyncedFolder[2].ToString();

                        if (MainFrameControl.mainApplicationWindowObject != null && !MainFrameControl.mainApplicationWindowObject.pause && !isPreSync)
                        {
                            // Codes 0, 1, 2 and 4 get the not-started, in-process, success and
                            // problem icons. Codes 5, 6 and 7 get disabled variants, and 8 is
                            // stored as 5. Any other code leaves the icon and name columns empty.
                            switch (status)
                            {
                                case "0":
                                    drow1["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_notstarted.png";
                                    drow1["syncIconVisibility"] = "Visible";
                                    drow1[SeldaTra.Constants.SYNCFOLDERSTATUS] = "0";
                                    drow1["filename"] = remotePath.Substring(remotePath.LastIndexOf('/') + 1);
                                    drow1["filenamedisable"] = "";
                                    drow1["preview_url"] = "pack://application:,,,/Resources/Common/folder.PNG";
                                    break;
                                case "1":
                                    drow1["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_inprocess.png";
                                    drow1["syncIconVisibility"] = "Visible";
                                    drow1[SeldaTra.Constants.SYNCFOLDERSTATUS] = "1";
                                    drow1["filename"] = remotePath.Substring(remotePath.LastIndexOf('/') + 1);
                                    drow1["filenamedisable"] = "";
                                    drow1["preview_url"] = "pack://application:,,,/Resources/Common/folder.PNG";
                                    break;
                                case "2":
                                    drow1["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_success.png";
                                    drow1["syncIconVisibility"] = "Visible";
                                    drow1[SeldaTra.Constants.SYNCFOLDERSTATUS] = "2";
                                    drow1["filename"] = remotePath.Substring(remotePath.LastIndexOf('/') + 1);
                                    drow1["filenamedisable"] = "";
                                    drow1["preview_url"] = "pack://application:,,,/Resources/Common/folder.PNG";
                                    break;
                                case "4":
                                    drow1["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_problem.png";
                                    drow1["syncIconVisibility"] = "Visible";
                                    drow1[SeldaTra.Constants.SYNCFOLDERSTATUS] = "4";
                                    drow1["filename"] = remotePath.Substring(remotePath.LastIndexOf('/') + 1);
                                    drow1["filenamedisable"] = "";
                                    drow1["preview_url"] = "pack://application:,,,/Resources/Common/folder.PNG";
                                    break;
                                case "5":
                                    // Disabled folders go through SetFolderIconDisableFolder,
                                    // which puts the folder name in filenamedisable and leaves
                                    // filename empty, the opposite of enabled rows.
                                    drow1 = SetFolderIconDisableFolder(drow1, "pack://application:,,,/Resources/UserControl/sync_status_notstarted.png", "Visible", "5",
                                                                remotePath.Substring(remotePath.LastIndexOf('/') + 1), "", folderID, "pack://application:,,,/Resources/Common/folder_disabled.png");
                                    break;
                                case "8":
                                    drow1 = SetFolderIconDisableFolder(drow1, "pack://application:,,,/Resources/UserControl/sync_status_notstarted.png", "Visible", "5",
                                                               remotePath.Substring(remotePath.LastIndexOf('/') + 1), "", folderID, "pack://application:,,,/Resources/Common/folder_disabled.png");
                                    break;
                                case "6":
                                    drow1 = SetFolderIconDisableFolder(drow1, "pack://application:,,,/Resources/UserControl/sync_status_success.png", "Visible", "6",
                                                                remotePath.Substring(remotePath.LastIndexOf('/') + 1), "", folderID, "pack://application:,,,/Resources/Common/folder_disabled.png");
                                    break;
                                case "7":
                                    drow1 = SetFolderIconDisableFolder(drow1, "pack://application:,,,/Resources/UserControl/sync_status_problem.png", "Visible", "7",
                                                               remotePath.Substring(remotePath.LastIndexOf('/') + 1), "", folderID, "pack://application:,,,/Resources/Common/folder_disabled.png");
                                    break;
                            }
                        }
                        else
                        {
                            // While paused, enabled folders show the paused icon and their status
                            // column is left empty. The shared entry's status is reset to "0"
                            // unless it was "2", so an unfinished folder reads "0" in the list
                            // from then on.
                            if (status != "5" && status != "6" && status != "8" && status != "7")
                            {
                                drow1["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_paused.png";
                                drow1["syncIconVisibility"] = "Visible";
                                drow1["filename"] = remotePath.Substring(remotePath.LastIndexOf('/') + 1);
                                drow1["filenamedisable"] = "";
                                drow1["preview_url"] = "pack://application:,,,/Resources/Common/folder_disabled.png";
                                if (status != "2")
                                {
                                    marrSyncedFolder[2] = "0";
                                }
                            }
                            else if (status == "5" || status == "8")
                            {
                                drow1 = SetFolderIconDisableFolder(drow1, "pack://application:,,,/Resources/UserControl/sync_status_notstarted.png", "Visible", "5",
                                                              remotePath.Substring(remotePath.LastIndexOf('/') + 1), "", folderID, "pack://application:,,,/Resources/Common/folder_disabled.png");

                            }
                            else if (status == "6")
                            {
                                drow1 = SetFolderIconDisableFolder(drow1, "pack://application:,,,/Resources/UserControl/sync_status_success.png", "Visible", "6",
                                                               remotePath.Substring(remotePath.LastIndexOf('/') + 1), "", folderID, "pack://application:,,,/Resources/Common/folder_disabled.png");
                            }
                            else if (status == "7")
                            {
                                drow1 = SetFolderIconDisableFolder(drow1, "pack://application:,,,/Resources/UserControl/sync_status_problem.png", "Visible", "7",
                                                                remotePath.Substring(remotePath.LastIndexOf('/') + 1), "", folderID, "pack://application:,,,/Resources/Common/folder_disabled.png");
                            }
                        }

                        bool hasDriveLetter = false;
                        // For these ids, the relative path is "/". Otherwise it is the parent of
                        // the server path: "/Projects/Alpha" gives "/Projects", and a single-level
                        // "/Alpha" gives "/Network Drive".
                        if (folderID.ToUpper() == "R" || folderID.ToUpper() == "PROJECT" || folderID.ToUpper() == "GROUP" || folderID.ToUpper() == "DEPARTMENT" || folderID.ToUpper() == "INTRANET" ||
                            folderID.ToUpper() == "CLOUD" || folderID.ToUpper() == "PUBLIC_DRIVE" || folderID.ToUpper() == Constants.CLOUD_FOLDER_ID)
                        {
                            hasDriveLetter = true;
                        }

                        drow1["dateVisibility"] = "Collapsed";
                        drow1["folderPathVisibility"] = "Visible";
                        if (MainFrameControl.isshowCheckBoxInFileView == true)
                        {
                            drow1["checkBoxVisibility"] = "Visible";
                        }
                        else
                        {
                            drow1["checkBoxVisibility"] = "Collapsed";
                        }
                        drow1["backHyperLinkVisibility"] = "Collapsed";

                        if (hasDriveLetter)
                        {
                            remotePath = "/";
                        }
                        else
                        {
                            if (remotePath.LastIndexOf('/') == 0)
                            {

                                remotePath = "/Network Drive";
                            }
                            else
                            {
                                remotePath = remotePath.Substring(0, remotePath.LastIndexOf('/'));
                            }
                        }
                        drow1["relativePath"] = remotePath;

                        mdtSyncDirectoryListing.Rows.Add(drow1);
                    }
                    // SetSyncStatus is consulted only when no folder has status "1".
                    DataRow[] dr = mdtSyncDirectoryListing.Select("[syncFolderStatus]='1'");
                    if (dr.Count() == 0 && MainFrame.isFenroDorSyncConfigured)
                    {
                        SetSyncStatus();
                    }

                    // updateSyncUI is queued rather than called, so it runs later on the UI
                    // thread.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DoWorkDelegate)updateSyncUI);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createSyncFolderList" + ex.Message + ex.StackTrace.ToString(), LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Fills a folder row's icon, visibility, status, names and preview image. With disableAdd
        /// true it adds folderID to MainFrame.disbaleFolderList once; with false it removes it.
        /// Every call in this class uses the default. The same row is returned, even after a
        /// failure.
        /// </summary>
        private DataRow SetFolderIconDisableFolder(DataRow drow, string iconPath, string visibility, string status, string filenamedisable, string filename, string folderID, string previewURL, bool disableAdd = true)
        {
            try
            {
                drow["syncIconPath"] = iconPath;
                drow["syncIconVisibility"] = visibility;
                drow[SeldaTra.Constants.SYNCFOLDERSTATUS] = status;
                drow["filenamedisable"] = filenamedisable;
                drow["filename"] = filename;
                drow["preview_url"] = previewURL;

                if (disableAdd)
                {
                    if (!MainFrameControl.disbaleFolderList.Contains(folderID))
                    {
                        MainFrameControl.disbaleFolderList.Add(folderID);
                    }
                }
                else
                {
                    if (MainFrameControl.disbaleFolderList.Contains(folderID))
                    {
                        MainFrameControl.disbaleFolderList.Remove(folderID);
                    }
                }
                return drow;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetFolderIconDisableFolder" + ex.Message, LoggingLevel.ERROR);
            }
            return drow;
        }

        /// <summary>
        /// Picks the tray icon from folder counts: EndSync when the row count equals synced plus
        /// disabled minus problem rows, otherwise StartSync. With four folders, three at "2" and
        /// one at "6", 4 = 3+1-0 gives EndSync. With two at "2", one at "6" and one at "4", 2+1-1 =
        /// 2 gives StartSync. When offline or paused, it only clears the up-to-date flag.
        /// </summary>
        public void SetSyncStatus()
        {
            try
            {
                if (MainFrameControl.isNetworkAvailable && !MainFrameControl.mainApplicationWindowObject.pause)
                {
                    int rowCount = mdtSyncDirectoryListing.Rows.Count;
                    DataRow[] dr3 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='2'");
                    DataRow[] dr4 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='4'");
                    DataRow[] dr = mdtSyncDirectoryListing.Select("[syncFolderStatus]='5' OR [syncFolderStatus]='7' OR [syncFolderStatus]='6'");

                    if (rowCount == dr3.Count() + dr.Count() - dr4.Count())
                    {
                        MainFrameControl.SetNotificationIcon("EndSync");
                    }
                    else
                    {
                        MainFrameControl.SetNotificationIcon("StartSync");
                    }
                }
                else
                {
                    SeldaTra.Constants.FENRODORSYNC_ISUPTODATE = false;
                }



            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetSyncStatus" + ex.Message, LoggingLevel.ERROR);
            }

        }
        /// <summary>
        /// Adds the sixteen string columns the folder view binds to. The Select filters in this
        /// class name the status column syncFolderStatus, so Constants.SYNCFOLDERSTATUS has to
        /// match that name.
        /// </summary>
        private DataTable InitializeSyncDatatable(DataTable mdtSyncDirectoryListing)
        {
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("preview_url"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("filename"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("filenamedisable"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("serverpath"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("localpath"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("id"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("dateVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("folderPathVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("checkBoxVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("backHyperLinkVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("relativePath"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("syncIconPath"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("syncIconVisibility"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn(SeldaTra.Constants.SYNCFOLDERSTATUS));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("ErrorString"));
            mdtSyncDirectoryListing.Columns.Add(SetNewColumn("TooltipEnable"));

            return mdtSyncDirectoryListing;
        }
        /// <summary>
        /// Every folder-table column is a string, so status codes compare as text, such as "2".
        /// </summary>
        public DataColumn SetNewColumn(string pstrColumnName)
        {
            DataColumn newColumn = new DataColumn(pstrColumnName);
            newColumn.DataType = typeof(string);
            return newColumn;
        }

        /// <summary>
        /// Runs on the UI thread after a folder-list rebuild. When no folder is in progress and
        /// sync is configured, online and not paused, it sets EndSync or StartSync by the same
        /// count rule as SetSyncStatus. Otherwise it clears the up-to-date flag. It then refreshes
        /// the shell view of the sync root and carries out one pending restart request.
        /// </summary>
        public void updateSyncUI()
        {
            try
            {
                int rowCount = mdtSyncDirectoryListing.Rows.Count;
                DataRow[] dr3 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='2'");
                DataRow[] dr4 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='4'");
                DataRow[] dr1 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='1'");
                DataRow[] dr = mdtSyncDirectoryListing.Select("[syncFolderStatus]='5' OR [syncFolderStatus]='7' OR [syncFolderStatus]='6'");
                if (dr1.Count() == 0 && MainFrame.isFenroDorSyncConfigured && MainFrameControl.isNetworkAvailable && !MainFrameControl.mainApplicationWindowObject.pause)
                {
                    if (rowCount == dr3.Count() + dr.Count() - dr4.Count())
                    {
                        MainFrameControl.SetNotificationIcon("EndSync");
                    }
                    else
                    {
                        MainFrameControl.SetNotificationIcon("StartSync");
                    }
                }
                else
                {
                    SeldaTra.Constants.FENRODORSYNC_ISUPTODATE = false;
                }

                // The last character is dropped, so "C:\Sync\" becomes "C:\Sync"; the root path is
                // therefore expected to end with a separator.
                MainFrameControl.fenrodorsyncHandler.UpdateShell(Constants.FENRODORSYNCFOLDERPATH.Substring(0, Constants.FENRODORSYNCFOLDERPATH.Length - 1));

               // The flag is cleared before the restart, so the request runs only once.
               if (MainFrame.forceSyncexe)
                {
                    MainFrame.forceSyncexe = false;
                    MainFrameControl.mainApplicationWindowObject.mnuRestart_Sync_Click(null, null);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("updateSyncUI" + ex.Message, LoggingLevel.ERROR);
            }
        }


        /// <summary>
        /// Tracks the syncing folder from "StartSync/..." and "EndSync..." messages, while the
        /// window exists and is not paused. A start sets MainFrame.currentSyncingFolder and its
        /// name and shows the syncing icon, unless free space is too low, in which case the pause
        /// toggle flips and a dialog shows. An end marks the folder synced, updates the icon,
        /// clears its list and activity rows, and then clears the current folder.
        /// </summary>
        public void updatecurrentSyncingFolder(string pmessage)
        {
            lock (_lock)
            {
                try
                {
                    Helper.WriteToLogFileForLock("Lock  updateSyncUIWithSyncIcon _lock", LoggingLevel.STACK);

                    if (MainFrameControl.mainApplicationWindowObject != null && !MainFrameControl.mainApplicationWindowObject.pause)
                    {
                        if (pmessage.StartsWith("StartSync/"))
                        {
                            // With the check on, free space below SyncDiskSpaceLimit blocks the
                            // start; space exactly at the limit is enough to proceed.
                            if ((MainFrameControl.ISSyncDiskSpaceLimitCheck == false) || (MainFrameControl.GetFenroDorFileLocalDriveSyncSpace() >= MainFrameControl.SyncDiskSpaceLimit))
                            {
                                string FileName = pmessage;
                                // The slice keeps the slash after StartSync: "StartSync/My
                                // Drive/Docs" gives "/My Drive/Docs", the form of the folder-list
                                // keys, and the name becomes "Docs". Backslashes become "/", and
                                // the &apos; entity before "s" is turned back into an apostrophe.
                                string Splitted = FileName.Substring(FileName.LastIndexOf("StartSync/") + "StartSync".Length);
                                Splitted = Splitted.Replace('\\', '/');
                                Splitted = Splitted.Replace("&apos;s", "'s");
                                MainFrame.currentSyncingFolder = Splitted;
                                int lastIndex = 0;
                                if (MainFrame.currentSyncingFolder.Contains('/'))
                                {
                                    lastIndex = MainFrame.currentSyncingFolder.LastIndexOf('/');
                                }
                                MainFrame.currentSyncingFolder_Name = MainFrame.currentSyncingFolder.Substring(lastIndex + 1);
                                SeldaTra.Constants.FENRODORSYNC_ISUPTODATE = false;
                                if (!MainFrameControl.mainApplicationWindowObject.pause)
                                {
                                    MainFrameControl.SetNotificationIcon("StartSync");
                                }
                                MainFrameControl.fenrodorsyncHandler.UpdateShell(Constants.FENRODORSYNCFOLDERPATH.Substring(0, Constants.FENRODORSYNCFOLDERPATH.Length - 1));
                            }
                            else
                            {
                                MainFrameControl.Dispatcher.Invoke(new Action(() =>
                                {
                                    // Toggles the pause checkbox on the UI thread, then shows the
                                    // low-space dialog.
                                    this.MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked = !this.MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked;
                                    MainFrameControl.ShowLowSyncSpaceDialogue();
                                }));
                            }
                            
                        }
                        else if (pmessage.StartsWith("EndSync"))
                        {
                            // Without a current folder or a folder table, the status simply
                            // becomes "Up to date".
                            if (MainFrame.currentSyncingFolder != string.Empty && mdtSyncDirectoryListing != null)
                            {
                                // Single quotes in the folder path are doubled for the filter
                                // syntax.
                                DataRow[] dr = mdtSyncDirectoryListing.Select(string.Format("[serverpath] = '{0}'", MainFrame.currentSyncingFolder.Replace("'", "''")));
                                foreach (DataRow r in dr)
                                {
                                    // SetStatus reads MainFrame.currentSyncingFolder, so this has
                                    // to run before the folder is cleared below.
                                    SetStatus(r);
                                }

                                try
                                {

                                    SetSyncNotificationIcon();
                                    RemoveErrorRows(dr);
                                    RemoveActivityErrorRows(dr);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("updateSyncUIWithSyncIcon " + ex.Message, LoggingLevel.ERROR);
                                }
                            }
                            else
                            {
                                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Up to date";
                            }

                            MainFrame.currentSyncingFolder = string.Empty;
                            MainFrame.currentSyncingFolder_Name = string.Empty;
                        }
                    }

                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("updatecurrentSyncingFolder ex=Lock" + ex.Message, LoggingLevel.ERROR);
                }
                finally
                {
                    Helper.WriteToLogFileForLock("Released Lock updatecurrentSyncingFolder _lock", LoggingLevel.STACK);


                }
            }


        }
        /// <summary>
        /// Sets the tray icon after a folder finishes, using the same count rule as SetSyncStatus.
        /// If not all folders are done, any folder at "0" or "1" keeps StartSync; otherwise any at
        /// "4" shows Pending Sync. If there are none of those, the icon is left unchanged. Nothing
        /// changes while paused.
        /// </summary>
        private void SetSyncNotificationIcon()
        {
            try
            {
                int rowCount = mdtSyncDirectoryListing.Rows.Count;
                DataRow[] dr1 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='4'");
                DataRow[] dr3 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='2'");
                DataRow[] dr5 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='0'");
                DataRow[] dr6 = mdtSyncDirectoryListing.Select("[syncFolderStatus]='1'");
                DataRow[] dr = mdtSyncDirectoryListing.Select("[syncFolderStatus]='5' OR [syncFolderStatus]='7' OR [syncFolderStatus]='6'");

                if (rowCount == dr3.Count() + dr.Count() - dr1.Count() && !MainFrameControl.mainApplicationWindowObject.pause)
                {
                    MainFrameControl.fenrodorsyncHandler.UpdateShell(Constants.FENRODORSYNCFOLDERPATH.Substring(0, Constants.FENRODORSYNCFOLDERPATH.Length - 1));
                    MainFrameControl.SetNotificationIcon("EndSync");

                }
                else if (!MainFrameControl.mainApplicationWindowObject.pause)
                {
                    if (dr5.Count() > 0 || dr6.Count() > 0)
                    {
                        MainFrameControl.SetNotificationIcon("StartSync");
                    }
                    else if (dr1.Count() > 0)
                    {
                        MainFrameControl.SetNotificationIcon("Pending Sync");
                    }

                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetSyncNotificationIcon " + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// For each folder row now at "2", removes activity rows named exactly like the folder
        /// itself, so "/My Drive" is looked up as "My Drive//". Rows for items inside the folder
        /// have longer names and are kept.
        /// </summary>
        public void RemoveActivityErrorRows(DataRow[] mdtSyncDirectoryListing)
        {


            try
            {
                foreach (DataRow dr in mdtSyncDirectoryListing)
                {
                    if (dr[SeldaTra.Constants.SYNCFOLDERSTATUS].ToString() == "2" && Constants.FENRODORSYNC_ACTIVITY != null)
                    {
                        string remotepath = dr["serverpath"].ToString();
                        remotepath += "//";
                        string stringsearch = remotepath.TrimStart(new char[] { '/' });
                        string sqlstringsearch = stringsearch;
                        if (Constants.FENRODORSYNC_ACTIVITY.Columns.Contains(SeldaTra.Constants.NAME))
                        {
                            sqlstringsearch = sqlstringsearch.Replace("'", "''");
                            DataRow[] rows = Constants.FENRODORSYNC_ACTIVITY.Select("[name]='" + sqlstringsearch + "'");

                            DataTable dt = Constants.FENRODORSYNC_ACTIVITY;

                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire RemoveActivityErrorRows FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);


                            lock (dt)
                            {
                                try
                                {
                                    Helper.WriteToLogFileForLock("Lock RemoveActivityErrorRows FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);
                                    foreach (DataRow r in rows)
                                    {
                                        Constants.FENRODORSYNC_ACTIVITY.Rows.Remove(r);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("RemoveActivityErrorRows ex=Lock" + ex.Message, LoggingLevel.ERROR);
                                }
                                finally
                                {
                                    Helper.WriteToLogFileForLock("Released Lock RemoveActivityErrorRows FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);

                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RemoveActivityErrorRows " + ex.Message, LoggingLevel.ERROR);
            }

        }
        /// <summary>
        /// Marks the finished folder's row as synced: "2" normally, or "6" when its id is in
        /// MainFrame's disabled list. The same code is written into the shared folder-list entry
        /// for MainFrame.currentSyncingFolder when that key exists.
        /// </summary>
        private DataRow SetStatus(DataRow r)
        {

            if (!MainFrameControl.disbaleFolderList.Contains(r["id"].ToString()))
            {
                r["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_success.png";
                r["syncIconVisibility"] = "Visible";
                r[SeldaTra.Constants.SYNCFOLDERSTATUS] = "2";
                r["TooltipEnable"] = "False";
                if (FileUtilities.FenrodorSyncedFolderList.ContainsKey(MainFrame.currentSyncingFolder))
                {
                    marrSyncedFolder = FileUtilities.FenrodorSyncedFolderList[MainFrame.currentSyncingFolder];
                    marrSyncedFolder[2] = "2";
                }
            }
            else
            {
                r["syncIconPath"] = "pack://application:,,,/Resources/UserControl/sync_status_success.png";
                r["syncIconVisibility"] = "Visible";
                r[SeldaTra.Constants.SYNCFOLDERSTATUS] = "6";
                r["TooltipEnable"] = "False";
                if (FileUtilities.FenrodorSyncedFolderList.ContainsKey(MainFrame.currentSyncingFolder))
                {
                    marrSyncedFolder = FileUtilities.FenrodorSyncedFolderList[MainFrame.currentSyncingFolder];
                    marrSyncedFolder[2] = "6";
                }
            }
            return r;
        }

        /// <summary>
        /// Removes the first list row whose time text equals Row's. The break means at most one row
        /// is removed, even when several share that time.
        /// </summary>
        public void RemoveSyncSummaryRows(DataRow Row)
        {
            try
            {
                DataTable ListboxUITable = null;

                MainFrameControl.Dispatcher.Invoke(new Action(() =>
                {

                    ListboxUITable = this.syncList.DataContext as DataTable;
                }));

                if (ListboxUITable != null)
                {
                    DataTable lockobject = null;

                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire RemoveSyncSummaryRows ListboxUITable", LoggingLevel.STACK);

                    lock (lockobject = ListboxUITable)
                    {
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock RemoveSyncSummaryRows ListboxUITable", LoggingLevel.STACK);
                            MainFrameControl.Dispatcher.Invoke(new Action(() =>
                            {
                                foreach (DataRow r in ListboxUITable.Rows)
                                {
                                    if (r["time"].ToString() == Row["time"].ToString())
                                    {
                                        ListboxUITable.Rows.Remove(r);
                                        break;

                                    }
                                }
                            }));
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("RemoveSyncSummaryRows ex=Lock" + ex.Message, LoggingLevel.ERROR);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock RemoveSyncSummaryRows ListboxUITable", LoggingLevel.STACK);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RemoveSyncSummaryRows " + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Stops the status timer and resets the icon and the share-button row. The tick handler
        /// stays attached, so Start_Sync can resume ticking.
        /// </summary>
        public void ClearData()
        {
            try
            {
                SyncdispatcherTimer.Stop();
                MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png");
                lastButtonVisibleItem = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ClearData " + ex.Message, LoggingLevel.ERROR);
            }


        }

        /// <summary>
        /// Updates the status text after a network change. Going offline shows "Connecting...".
        /// Coming back shows a configure or login prompt when either is needed; otherwise it shows
        /// "Preparing to sync -  " plus the current folder name, or "Syncing" when no folder name
        /// is set.
        /// </summary>
        public void NetworkChange_NetworkAvailabilityChanged(bool pisNetworkAvailable)
        {
            try
            {
                if (pisNetworkAvailable == false)
                {

                    isNetworkAvailable = false;
                    try
                    {

                        MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png");

                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Connecting...";
                        MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                    }
                    catch (Exception ex)
                    {

                        Helper.WriteToLogFile("FenroDorSyncSummary..cs StartSyncMessage :: " + ex.Message, LoggingLevel.ERROR);
                    }

                }
                else
                {
                    isNetworkAvailable = true;

                    try
                    {

                        MainFrameControl.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png");
                        if (!MainFrame.isFenroDorSyncConfigured)
                        {
                            if (SeldaTra.Constants.loggedInState == 1)
                            {

                                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Configure Sync to start syncing";
                                MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                            }
                            else
                            {
                                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Not Syncing. Please login to start syncing.";
                                MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                            }
                        }
                        else if (SeldaTra.Constants.loggedInState == 0)
                        {
                            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Not Syncing. Please login to start syncing.";
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                        }
                        else
                        {

                            if (MainFrame.currentSyncingFolder_Name.Length > 0)
                            {
                                // This text starts with "Preparing to sync - ", which
                                // RefreshSyncUI checks to keep the progress line empty.
                                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                            }
                            else
                            {
                                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Syncing";
                            }
                            MainFrameControl.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("FenroDorSyncSummary..cs StartSyncMessage :: " + ex.Message, LoggingLevel.ERROR);
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDor Sync Summary -  NetworkChange_NetworkAvailabilityChanged()  " + ex.Message, LoggingLevel.ERROR);
            }

        }

        public void Finish(string message)
        {

        }
        /// <summary>
        /// Restarts the status timer if it is stopped. Ticks reach dispatcherTimer_Tick only after
        /// startSummaryProcess has attached the handler.
        /// </summary>
        public void Start_Sync()
        {
            if (!SyncdispatcherTimer.IsEnabled)
            {
                SyncdispatcherTimer.Start();
            }
        }



        /// <summary>
        /// Shows the file-recovery explanation, using the application title from the resource
        /// bundle. A YES result opens the online help page in the default browser.
        /// </summary>
        public void ShowDeleteSummaryWindow()
        {

            try
            {
                string caption = string.Format("File recovery");

                string logMessage = string.Format("Deleting a file from your FenroDorSync folder does not permanently delete it from the {0} Cloud. Deleted files and folders are moved from their original location in the cloud to the domain Trash Can.\n\n" +
                                                    "The domain admin can configure a set number of days items remain in the Trash Can before they are removed permanently. Within the configured period of time, an admin user of your domain can restore deleted files/folders. If restored, the files/folders are moved back to their original location in the cloud and are then synced back to your desktop.\n\n" +
                                                    "If you accidently delete files from your FenroDorSync folder, you can potentially restore them from your machine’s Recycle Bin.", resBundle.GetString("CommonResourceBundle", "appTitle"));

                ConnectorHelper.ShowMessage(logMessage, caption, "OnlineHelp", "DeleteSummary", mobjMainFrameControl.mainApplicationWindowObject, "Recovering Deleted Files", false, true);
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    Helper.LaunchURLInDefaultBrowser("https://help.example/desktop-client");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowDeleteSummaryWindow Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }


        /// <summary>
        /// Called from the constructor after InitializeComponent. It colours the configure button
        /// from the resource bundle's foreground colour and sets the heading text.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            btnConfigureSync.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            tblk1.Text = "Sync FenroDor cloud";
        }
        /// <summary>
        /// Builds the DataTable.Select filter for the user's folder and status choices. A folder
        /// other than "All Synced Folders" adds a prefix match on PATH, with single quotes doubled.
        /// A status other than "All" adds an exact ACTIVITY match, joined with "and". When both are
        /// "All" the filter is empty, and Select with an empty filter returns every row.
        /// </summary>
        public string GetQuery()
        {
            string query = string.Empty;
            try
            {
                if (SeldaTra.DocUserConfig.document.SyncFilterOnFolder != "All Synced Folders" && Constants.FENRODORSYNC_ACTIVITY != null && Constants.FENRODORSYNC_ACTIVITY.Columns != null && Constants.FENRODORSYNC_ACTIVITY.Columns.Contains(Constants.PATH))
                {
                    string path = SeldaTra.DocUserConfig.document.SyncFilterOnFolder;
                    path = path.Replace("'", "''");
                    // For example, folder C:\Sync\Docs gives a filter PATH like 'C:\Sync\Docs%',
                    // which matches any path starting with that text.
                    query = Constants.PATH + " like '" + path + "%'";
                }

                if (SeldaTra.DocUserConfig.document.SyncFilterOnStatus != "All" && Constants.FENRODORSYNC_ACTIVITY != null && Constants.FENRODORSYNC_ACTIVITY.Columns != null && Constants.FENRODORSYNC_ACTIVITY.Columns.Contains(Constants.ACTIVITY))
                {
                    if (query != string.Empty)
                    {
                        query = query + " and " + Constants.ACTIVITY + "='" + SeldaTra.DocUserConfig.document.SyncFilterOnStatus + "'";
                    }
                    else
                    {
                        query = Constants.ACTIVITY + "='" + SeldaTra.DocUserConfig.document.SyncFilterOnStatus + "'";
                    }
                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("GetQuery Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }

            return query;
        }


        /// <summary>
        /// Drops activity rows whose path lies under none of the synced folders' local paths, then
        /// saves the summary. The filter chains one "path Not like" per folder: folders C:\S\A and
        /// C:\S\B give path Not like 'C:\S\A%' and path Not like 'C:\S\B%'. It saves only when a
        /// row was removed. With no synced folders, it clears every row and saves.
        /// </summary>
        public void RemoveSyncSummryPath()
        {
            string query = string.Empty;
            DataRow[] rows;
            try
            {
                lock (Constants.FENRODORSYNC_ACTIVITY)
                {
                    if (Constants.FENRODORSYNC_ACTIVITY != null && Constants.FENRODORSYNC_ACTIVITY.Columns != null && Constants.FENRODORSYNC_ACTIVITY.Columns.Contains(Constants.PATH))
                    {

                        if (FileUtilities.FenrodorSyncedFolderList.Count > 0)
                        {
                            foreach (ArrayList FolderDetails in FileUtilities.FenrodorSyncedFolderList.Values)
                            {
                                string path = FolderDetails[1].ToString();
                                string srchpath = path.Replace(@"\\", @"\");
                                srchpath = srchpath.Replace("'", "''");
                                if (query == string.Empty)
                                {
                                    query = @"path Not like '" + srchpath + "%'";
                                }
                                else
                                {
                                    query = query + " and path Not like '" + srchpath + "%'";

                                }

                            }

                            rows = Constants.FENRODORSYNC_ACTIVITY.Select(query);

                            if (rows.Length > 0)
                            {
                                foreach (DataRow r in rows)
                                {
                                    Constants.FENRODORSYNC_ACTIVITY.Rows.Remove(r);
                                }
                                Helper.WriteToLogFile("calling SaveMangoSyncSummary----5", LoggingLevel.STACK, null, false);
                                MainFrameControl.SaveMangoSyncSummary();
                            }

                        }
                        else
                        {
                            Helper.WriteToLogFile("calling SaveMangoSyncSummary----6", LoggingLevel.STACK, null, false);
                            Constants.FENRODORSYNC_ACTIVITY.Rows.Clear();
                            MainFrameControl.SaveMangoSyncSummary();
                        }

                    }
                }


            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("RemoveSyncSummryPath Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }


        }

        /// <summary>
        /// Loads the next page of older rows below the list, on a thread-pool thread. Under the
        /// activity lock, it copies the filtered table on the UI thread. Under the list table's
        /// lock, it works out the window from the number of rows already listed. If the window lies
        /// inside the table, it flags a fetch, increments offsetValue and appends the rows through
        /// GetNRowsFromDataTable.
        /// </summary>
        public void GetScrollNextData(ListBox TabListbox)
        {
            try
            {
                int StartRow = 0;
                int EndRow = 0;
                DataTable ListboxDataTable = null;
                MainFrameControl.Dispatcher.Invoke(new Action(() =>
                {
                    ListboxDataTable = TabListbox.DataContext as DataTable;
                }));

                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire GetScrollNextData  (ListboxDataTable and FENRODORSYNC_ACTIVITY)", LoggingLevel.STACK);
                lock (Constants.FENRODORSYNC_ACTIVITY)
                {
                    DataTable TabSelectedMainDataTable = null;

                    MainFrameControl.Dispatcher.Invoke(new Action(() =>
                    {
                        DataTable dtOrdered = new DataTable();
                        DataRow[] rowsOrdered = Constants.FENRODORSYNC_ACTIVITY.Select(GetQuery());
                        if (rowsOrdered != null && rowsOrdered.Length > 0)
                        {
                            dtOrdered = rowsOrdered.CopyToDataTable();
                        }

                        TabSelectedMainDataTable = dtOrdered;
                    }));

                    if (TabSelectedMainDataTable != null)
                    {

                        lock (ListboxDataTable)
                        {
                            try
                            {
                                Helper.WriteToLogFileForLock("Lock GetScrollNextData  (ListboxDataTable and FENRODORSYNC_ACTIVITY)", LoggingLevel.STACK);
                                MainFrameControl.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (ListboxDataTable != null && ListboxDataTable.Rows != null)
                                    {
                                        // With 100 filtered rows and 30 listed, StartRow = 99 - 60
                                        // = 39 and EndRow is 69, so rows 69 down to 40 are
                                        // appended.
                                        StartRow = (TabSelectedMainDataTable.Rows.Count) - 1 - (ListboxDataTable.Rows.Count + Fetchcount);
                                        EndRow = StartRow + Fetchcount;
                                    }
                                    if (EndRow < TabSelectedMainDataTable.Rows.Count)
                                    {
                                        isInScrollBarFetchingList = true;
                                        offsetValue++;
                                        GetNRowsFromDataTable(TabSelectedMainDataTable, ListboxDataTable, StartRow, EndRow, TabListbox);                                    }
                                }));
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("GetScrollNextData ex=Lock" + ex.Message, LoggingLevel.ERROR);
                            }
                            finally
                            {
                                Helper.WriteToLogFileForLock("Released Lock GetScrollNextData  (ListboxDataTable and FENRODORSYNC_ACTIVITY)", LoggingLevel.STACK);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("Listbox_ScrollChanged Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Sends the retry command to the sync engine over the socket and logs an analytics event.
        /// Failures are only logged.
        /// </summary>
        public void RetrySync()
        {
            try
            {
                SocketEngine.Send("mfwtosync=retry");
                GoogleAnalyticsLogger.LogEvent("Sync", "Retry Failed Files", null);
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("RetrySync " + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// The share button sits inside a row template, so the row is found by hit-testing the
        /// mouse position rather than by selection. The button is hidden again, and the share
        /// window opens only if the path still exists.
        /// </summary>
        private void  btnShare_Click(object sender, RoutedEventArgs e)
        {
            int i =  IndexUnderMouseCursor;
            DataRowView SelectedRowView = (DataRowView)syncList.Items[i];
            DataRow SelectedRow = SelectedRowView.Row;

            string localpath = SelectedRow["path"].ToString();
            SelectedRow["ShareBtnVisible"] = "Collapsed";
            if (System.IO.File.Exists(localpath) || System.IO.Directory.Exists(localpath))
            {
                MainFrameControl.CallShareWindowfromOfficePlugin(string.Empty, string.Empty, string.Empty, localpath);
            }
            
        }

        /// <summary>
        /// Mouse interception starts when the pointer enters the list and stops when it leaves, in
        /// both cases only while the main window is inactive.
        /// </summary>
        private void syncList_MouseEnter(object sender, MouseEventArgs e)
        {
            if (mobjMainFrameControl.mainApplicationWindowObject.IsActive == false)
            {
                InterceptMouse.StartIntercepting();
            }
        }

        /// <summary>
        /// Returns the index of the first realized row whose bounds contain the mouse, or -1 when
        /// no row does or containers are not generated yet.
        /// </summary>
        private int IndexUnderMouseCursor
        {
            get
            {
                int i = -1;

                for (int j = 0; j < this.syncList.Items.Count; j++)
                {
                    ListViewItem lvi = GetListViewItem(j);
                    if (IsMouseOver(lvi))
                    {
                        i = j;
                        break;
                    }
                }

                return i;
            }
        }

        /// <summary>
        /// Returns null until the generator has produced containers, and for any row without a
        /// realized container.
        /// </summary>
        private ListViewItem GetListViewItem(int pintIndex)
        {
            if (this.syncList.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                return null;

            return this.syncList.ItemContainerGenerator.ContainerFromIndex(pintIndex) as ListViewItem;
        }

        private bool IsMouseOver(Visual potarget)
        {
            if (potarget != null)
            {
                // Get the bounds of the Visual
                Rect bounds = VisualTreeHelper.GetDescendantBounds(potarget);
                // Determine if the cursor's current position is inside the bounds
                return (bounds.Contains(SeldaTra.MouseUtilities.GetMousePosition(potarget)));
            }
            return false;
        }

        /// <summary>
        /// Collapses the share button shown earlier, then shows one on the hovered row unless it is
        /// a deleted entry or has an error icon, and remembers that row.
        /// </summary>
        private void syncList_MouseMove(object sender, MouseEventArgs e)
        {
            MainFrameControl.Dispatcher.Invoke(new Action(() => {
            int i = IndexUnderMouseCursor;
            if (lastButtonVisibleItem != null)
            {
                DataRowView SelectedRowView = (DataRowView)lastButtonVisibleItem;
                DataRow SelectedRow = SelectedRowView.Row;

                SelectedRow["ShareBtnVisible"] = "Collapsed";
            }
            
            if (i > -1)
            {
                DataRowView SelectedRowView = (DataRowView)syncList.Items[i];
                DataRow SelectedRow = SelectedRowView.Row;

                string localpath = SelectedRow["path"].ToString();
                if ((SelectedRow["DeleteImageVisible"].ToString() != "Visible") && (SelectedRow["errorStringImage"].ToString() == ""))
                {
                    SelectedRow["ShareBtnVisible"] = "Visible";
                }
                lastButtonVisibleItem = SelectedRowView;
            }
            }));
        }

        private void syncList_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mobjMainFrameControl.mainApplicationWindowObject.IsActive == false)
            {
                InterceptMouse.StopIntercepting();
            }
        }

        /// <summary>
        /// Search state: IsFilterOn says the filtered grid is showing, and SearchText holds the
        /// last search so that repeating it does nothing.
        /// </summary>
        public bool IsFilterOn { get; set; }
        public string SearchText { get; set; }

        /// <summary>
        /// Filters under the activity lock. An empty search while filtered returns to the normal
        /// list. A new non-empty search, compared with the last one ignoring case, rebuilds the
        /// filtered grid from rows that pass GetQuery. GetUIDataRow runs in search mode, so the
        /// main list is not touched. An empty search while unfiltered, or a repeat of the last
        /// search, does nothing.
        /// </summary>
        internal void Search(string searchText)
        {
            if (Constants.FENRODORSYNC_ACTIVITY != null)
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire Search Syncsummary  (FENRODORSYNC_ACTIVITY)", LoggingLevel.STACK);

                lock (Constants.FENRODORSYNC_ACTIVITY)
                {
                    try
                    {
                        Helper.WriteToLogFileForLock("Lock  Search Syncsummary FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);

                        if (string.IsNullOrEmpty(searchText) && IsFilterOn)
                        {
                            SearchText = searchText;
                            IsFilterOn = false;
                            gridFilteredList.Visibility = Visibility.Collapsed;
                            gridSyncedList.Visibility = Visibility.Visible;

                            DataTable listboxDatatable = this.syncList.DataContext as DataTable;
                        }
                        else if (!string.IsNullOrEmpty(searchText) && !searchText.Equals(SearchText, StringComparison.OrdinalIgnoreCase))
                        {
                            DataTable MangoselectedDatatable = CreateUIDatatable();
                            DataTable dtOrdered = new DataTable();
                            DataRow[] rowsOrdered;
                            rowsOrdered = Constants.FENRODORSYNC_ACTIVITY.Select(GetQuery());
                            if (rowsOrdered != null && rowsOrdered.Length > 0)
                            {
                                dtOrdered = rowsOrdered.CopyToDataTable();
                            }
                            for (int i = 0; i < dtOrdered.Rows.Count; i++)
                            {
                                // Matches against the first column of the copied activity rows,
                                // ignoring case, so "rep" matches "Report".
                                if (dtOrdered.Rows[i][0].ToString().ToUpper().Contains(searchText.ToUpper()))
                                {
                                    DataRow NewRow = MangoselectedDatatable.NewRow();
                                    NewRow = GetUIDataRow(dtOrdered.Rows[i], NewRow, null, true);
                                    if (NewRow != null)
                                    {
                                        MangoselectedDatatable.Rows.Add(NewRow);
                                    }
                                }
                            }

                            SearchText = searchText;
                            IsFilterOn = true;

                            FilteredList.DataContext = MangoselectedDatatable;
                            gridFilteredList.Visibility = Visibility.Visible;
                            gridSyncedList.Visibility = Visibility.Collapsed;

                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile(" Search Syncsummary ex=Lock" + ex.Message, LoggingLevel.ERROR);
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock  Search Syncsummary FENRODORSYNC_ACTIVITY", LoggingLevel.STACK);

                    }
                }

            }

        }
    }
}
