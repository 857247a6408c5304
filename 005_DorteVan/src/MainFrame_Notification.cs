/*
 * Turns sync status messages, sync result rows, chat messages and presence changes into updates of
 * the tray icon, tooltip, header status label and slide-in balloons of the main window, and loads
 * sound and popup settings from DocUserConfig into the main frame. SetNotificationIcon matches the
 * prefix of a status message and queues the matching private handler on the main frame's
 * Dispatcher, so the handlers reach WPF controls on the UI thread. Those handlers also write
 * shared status strings and flags in Constants that other code reads. ShowNotification condenses
 * added and deleted rows into one balloon text. ShowNotifyIcon and ShowPresenceNotifyIcon each
 * build a fresh balloon control, fill it, show it through the taskbar icon and wire its Closed
 * event back to the main frame.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.Data;
using DorteVan.Properties;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Carries no state of its own besides the main frame reference; every method acts on controls
    /// and fields owned by that main frame or on static values in Constants and MainFrame.
    /// </summary>
    public class MainFrame_Notification
    {
        /// <summary>
        /// Every method reaches the UI through this reference. Only the constructor assigns it, yet
        /// most methods still check it for null before use.
        /// </summary>
        private MainFrame mainFrame;
        /// <summary>
        /// Only stores the reference. The other methods reach straight into the main frame's
        /// controls, timer and tables, so those must exist before any of them is called.
        /// </summary>
        public MainFrame_Notification(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;

        }
        /// <summary>
        /// Parameterless delegate type used to wrap the anonymous blocks handed to
        /// Dispatcher.BeginInvoke and Invoke, because those overloads take a Delegate rather than a
        /// bare lambda.
        /// </summary>
        public delegate void UpdateDelegate();

        //SYNC NOTIFICATION STATUS - START
        internal void SetNotificationIcon(string message)
        {
            // Checks the prefixes in order and stops at the first match; a message matching none
            // of them does nothing. The 'EndSync' branch also requires
            // Helper.IsFenroDorSyncRunning() to be true; otherwise an 'EndSync' message falls
            // through the later checks, matches none and is ignored. A null message throws inside
            // StartsWith and ends in the log call below.
            try
            {
                // Only the start of the message is compared, so a message such as 'StartSync'
                // followed by extra text still selects this branch.
                if (message.StartsWith("StartSync"))
                {
                    mainFrame.Dispatcher.BeginInvoke(new UpdateDelegate(delegate()
                    {
                        Notification_StartSync();
                    }));
                }
                else if (Helper.IsFenroDorSyncRunning() && message.StartsWith("EndSync"))
                {
                    // The sync timer is stopped on the calling thread before the handler is
                    // queued. ClearRuntimeData runs right after queuing, so it can run before
                    // Notification_StopSync executes on the UI thread.
                    mainFrame.SyncdispatcherTimer.Stop();
                    mainFrame.Dispatcher.BeginInvoke(new UpdateDelegate(delegate()
                    {
                        Notification_StopSync();
                    }));
                    mainFrame.ClearRuntimeData();
                }
                else if (message.StartsWith("Normal"))
                {
                    mainFrame.Dispatcher.BeginInvoke(new UpdateDelegate(delegate()
                    {
                        Notification_NormalSync();
                    }));
                }
                else if (message.StartsWith("Sync Paused"))
                {
                    mainFrame.Dispatcher.BeginInvoke(new UpdateDelegate(delegate()
                    {
                        Notification_PauseSync();
                    }));
                }
                else if (message.StartsWith("Sync Resuming"))
                {
                    mainFrame.Dispatcher.BeginInvoke(new UpdateDelegate(delegate()
                    {
                        Notification_ResumeSync();
                    }));
                }
                else if (message.StartsWith("Pending Sync"))
                {
                    // Unlike the other branches this uses Invoke, so the caller blocks until
                    // Notification_ErrorSync has run on the UI thread. The error strings in
                    // Constants are therefore already set when SetNotificationIcon returns.
                    mainFrame.Dispatcher.Invoke(new UpdateDelegate(delegate()
                    {
                        Notification_ErrorSync();
                    }));
                }
            }
            catch (Exception ex)
            {
                // Only exceptions raised on the calling thread land here. A handler queued with
                // BeginInvoke runs later on the UI thread, so its exceptions are not caught by
                // this block.
                Helper.WriteToLogFileForLock("MainFrame_NotificationIcon.cs SetNotificationIcon= " + ex.Message, LoggingLevel.ERROR);
            }



        }
        /// <summary>
        /// Builds the error state from the folder listing rows whose syncFolderStatus is '4'. It
        /// picks the tray icon from how many folders match, sets the summary and detail strings in
        /// Constants and shows the summary in the header. It does not stop the sync timer.
        /// </summary>
        private void Notification_ErrorSync()
        {
            try
            {
                //Check the Error Status
                DataRow[] row = this.mainFrame.fileSyncControl.mdtSyncDirectoryListing.Select("[syncFolderStatus]='4'");//Check Error Is present in folder-sync or not
                // The icon depends on matched rows against all rows. If every folder row matches,
                // for example 3 of 3, the Error icon is used; with 1 of 3 the Problem icon is
                // used. An empty table gives 0 against 0 and also picks the Error icon.
                if (mainFrame.SyncTaskBarIconHandle != null && mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                {
                    if (row.Count() == mainFrame.fileSyncControl.mdtSyncDirectoryListing.Rows.Count)
                    {
                        mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.FenroDor_tray_Error; //change the try icon to Error status
                    }
                    else
                    {
                        mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.FenroDor_tray_Problem; //change the tray Icon
                    }
                }

                // These Constants values are set outside the icon null check, so readers of
                // Constants see the error state even when no tray icon exists.
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Error in sync - ";
                Constants.FENRODORSYNC_ISUPTODATE = false;
                // Chooses singular or plural wording. One row gives 'Error in Syncing 1 folder',
                // three rows give 'Error in Syncing 3 folders', and zero rows also take the plural
                // branch.
                if (row.Count() == 1)
                {
                    Constants.SUMMARYERRORSYNCSTRING = "Error in Syncing " + row.Length + " folder";
                }
                else
                {
                    Constants.SUMMARYERRORSYNCSTRING = "Error in Syncing " + row.Length + " folders";
                }

                // The header shows only the summary count. The per-folder details go to
                // FENRODORSYNC_CURRENT_SYNCING_ERRORSTATUS below.
                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = Constants.SUMMARYERRORSYNCSTRING;
                // This image is loaded from Resources/UserControl with UriKind.RelativeOrAbsolute,
                // while the other handlers load theirs from Resources/Common as absolute URIs.
                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/sync_done.png", UriKind.RelativeOrAbsolute);
                // Cleared first so that details from an earlier error pass do not carry over into
                // this one.
                mainFrame.strerrorMessage.Clear();
                // i counts rows so the last row is appended without a trailing line break. Rows A
                // and B give 'A : errA', a newline, then 'B : errB' with no newline at the end.
                int i = 0;
                foreach (DataRow r in row)
                {
                    i++;
                    if (row.Count() == i)
                        mainFrame.strerrorMessage.Append(r["filename"] + " : " + r["ErrorString"]); //don't add a \n
                    else
                        mainFrame.strerrorMessage.AppendLine(r["filename"] + " : " + r["ErrorString"]); //add a \n
                }

                // Publishes the joined details. With no matching rows this is an empty string.
                Constants.FENRODORSYNC_CURRENT_SYNCING_ERRORSTATUS = mainFrame.strerrorMessage.ToString();
            }
            catch (Exception ex) { Helper.WriteToLogFile("Notification_ErrorSync ex=" + ex.Message + ex.StackTrace); }
        }
        /// <summary>
        /// Shows a connecting state when either the network flag or the socket flag on the main
        /// frame is false. Otherwise it shows the syncing state with the current folder name. In
        /// both cases it then refreshes the last sync time in the header.
        /// </summary>
        private void Notification_ResumeSync()
        {
            try
            {
                // Resume, Pause and Normal stop the sync timer themselves, and the EndSync path
                // stops it in SetNotificationIcon. StartSync and ErrorSync leave it running.
                mainFrame.SyncdispatcherTimer.Stop();

                if (!mainFrame.isNetworkAvailable || !mainFrame.isSocketAvailable)
                {
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Connecting...";
                    // The tray icon is reached through mainFrame.Mainframe here and in the other
                    // handlers, while Notification_ErrorSync goes through mainFrame directly. Each
                    // access is guarded against a missing handle or icon.
                    if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                    {
                        mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = "Connecting...";
                        mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.FenroDor_SYNC_tray;
                    }

                    // The header label and image sit outside the null check, so they are updated
                    // even when there is no tray icon.
                    mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = "Connecting...";
                    mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/SyncCloudLink.png", UriKind.Absolute);
                }
                else
                {
                    // A folder name 'Docs' gives 'Preparing to sync -  Docs', with two spaces
                    // after the dash, and an empty name gives 'Syncing'. A null name throws on
                    // Length and ends in the log call.
                    if (MainFrame.currentSyncingFolder_Name.Length > 0)
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                    else
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Syncing";

                    if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                    {
                        mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                        mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.sync4;
                    }

                }
                // Runs after both branches, so the header's last sync time is refreshed whether
                // the state is connecting or syncing.
                mainFrame.FileSyncStatusActivity.setLastSyncTimeToHeader();
            }
            catch (Exception ex) { Helper.WriteToLogFile("Notification_ResumeSync ex=" + ex.Message + ex.StackTrace); }
        }
        /// <summary>
        /// Shows the paused state. When the disk space check is on and the free space is at or
        /// below the main frame's limit, a disk space message replaces the plain 'Sync Paused' text
        /// in the tooltip and the header.
        /// </summary>
        private void Notification_PauseSync()
        {
            try
            {
                mainFrame.SyncdispatcherTimer.Stop();
                if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                {
                    mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.FenroDor_tray_Paused;
                }
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";
                // Because && short-circuits, GetFenroDorFileLocalDriveSyncSpace is called only
                // when ISSyncDiskSpaceLimitCheck is true. A value equal to SyncDiskSpaceLimit also
                // counts as too little space.
                if (mainFrame.ISSyncDiskSpaceLimitCheck && (mainFrame.GetFenroDorFileLocalDriveSyncSpace() <= mainFrame.SyncDiskSpaceLimit))
                {
                    Constants.FENRODORSYNC_PAUSED_STATUS = "Insufficent Disk Space (less than 5GB space left) Kindly make space and use 'Resume Sync' to restart syncing.";
                }
                else
                {
                    // Without the disk condition, the paused text is the status text set just
                    // above, 'Sync Paused'.
                    Constants.FENRODORSYNC_PAUSED_STATUS = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                }
                // The tooltip is set in a second guarded block, after the paused text is decided;
                // the icon was already set in the first block.
                if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                {
                    mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = Constants.FENRODORSYNC_PAUSED_STATUS;
                }

                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_PAUSED_STATUS;
                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/sync_paused.png", UriKind.Absolute);
                // Unlike Resume and Stop, the header receives the pause time rather than the last
                // sync time.
                mainFrame.FileSyncStatusActivity.setPauseSyncTimeToHeader();
            }
            catch (Exception ex) { Helper.WriteToLogFile("Notification_PauseSync ex=" + ex.Message + ex.StackTrace); }
        }
        /// <summary>
        /// Resets only the tray icon and tooltip to the idle look. The Constants status strings and
        /// the header label keep whatever the previous handler set.
        /// </summary>
        private void Notification_NormalSync()
        {
            mainFrame.SyncdispatcherTimer.Stop();
            if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
            {
                mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.FenroDor_SYNC_tray;
                mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = "FenroDor for Windows";
            }
        }
        /// <summary>
        /// Marks sync as up to date, sets the done icon and 'Up to date' label, records the current
        /// time as the last sync time and refreshes the header with it.
        /// </summary>
        private void Notification_StopSync()
        {
            try
            {
                Constants.FENRODORSYNC_ISUPTODATE = true;
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Up to date";
                if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                {
                    mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.sync6_done;
                }

                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = "Up to date";

                // Stores DateTime.Now.Ticks as text: a count of 100-nanosecond intervals in local
                // time. It is assigned just before setLastSyncTimeToHeader is called.
                MainFrame.lastSyncFileTime = DateTime.Now.Ticks.ToString();
                mainFrame.FileSyncStatusActivity.setLastSyncTimeToHeader();
                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/sync_done.png", UriKind.Absolute);
            }
            catch (Exception ex) { Helper.WriteToLogFile("Notification_StopSync ex=" + ex.Message + ex.StackTrace); }
        }
        /// <summary>
        /// Shows the syncing state: the active tray icon, status text built from the current folder
        /// name, and the up-to-date flag cleared so readers of Constants see a sync in progress.
        /// </summary>
        private void Notification_StartSync()
        {
            try
            {
                if (mainFrame.Mainframe.SyncTaskBarIconHandle != null && mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync != null)
                {
                    mainFrame.Mainframe.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.sync4;
                }

                // Same folder-name rule as in Notification_ResumeSync: a non-empty name follows
                // 'Preparing to sync -  ', and an empty name gives 'Syncing'.
                if (MainFrame.currentSyncingFolder_Name.Length > 0)
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Preparing to sync -  " + MainFrame.currentSyncingFolder_Name;
                else
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Syncing";

                Constants.FENRODORSYNC_ISUPTODATE = false;
                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
            }
            catch (Exception ex) { Helper.WriteToLogFile("Notification_StartSync ex=" + ex.Message + ex.StackTrace); }
        }
        //SYNC NOTIFICATION STATUS - END

        internal void ShowNotification(DataRow[] GetAddedFile, DataRow[] GetDeleteFile, DataRow[] GetRenameFile)
        {
            // Builds one balloon text from the added rows and the deleted rows. Added rows are
            // classed as files or folders by checking their path on disk; deleted rows are classed
            // by whether their path contains a dot. The text is passed to fileSyncControl.Finish
            // on the UI thread and shown as an info balloon when it is not empty. Nothing happens
            // when the current syncing folder gives no name.
            try
            {
                if (mainFrame != null)
                {
                    // foldername is the text after the last '/', ignoring trailing slashes, so it
                    // is empty only when currentSyncingFolder is empty or only slashes. The balloon
                    // is built only when it is not empty.
                    int lastIndex = MainFrame.currentSyncingFolder.TrimEnd('/').LastIndexOf('/');
                    // For example, 'root/team/docs/' trims to 'root/team/docs', the last '/' is at
                    // index 9, and Substring(10) gives 'docs'. With no '/' at all, LastIndexOf
                    // returns -1 and the whole trimmed string is used.
                    string foldername = MainFrame.currentSyncingFolder.TrimEnd('/').Substring(lastIndex + 1);
                    if (foldername != string.Empty)
                    {
                        // The sync timer is stopped only once a folder name has been found, before
                        // the message is built.
                        this.mainFrame.SyncdispatcherTimer.Stop();
                        string message = string.Empty;

                        #region  // Find the count of folders or files
                        // Added rows are classified by what is on disk now: an existing file
                        // counts as a file, an existing directory as a folder, and a path that no
                        // longer exists counts as neither. If every path is missing, both counts
                        // stay 0, no branch below matches and message stays empty.
                        if (GetAddedFile != null && GetAddedFile.Count() > 0)
                        {
                            int FolderCount = 0;
                            int FileCount = 0;
                            for (int i = 0; i < GetAddedFile.Count(); i++)
                            {
                                string fullpath = GetAddedFile[i]["path"].ToString();
                                if (System.IO.File.Exists(fullpath))
                                {
                                    FileCount = FileCount + 1;
                                }
                                else if (System.IO.Directory.Exists(fullpath))
                                {

                                    FolderCount = FolderCount + 1;
                                }
                            }

                            // The eight branches cover every mix of 0, 1 and more than 1 for the
                            // two counts except both zero, and choose singular or plural words.
                            // For example, 2 folders and 1 file give '2 folders and 1 file
                            // downloaded to docs'.
                            if (FileCount > 1 && FolderCount > 1)
                            {
                                message = string.Format("{0} folders and {1} files downloaded to {2}", FolderCount, FileCount, foldername);
                            }
                            else if (FileCount == 1 && FolderCount > 1)
                            {
                                message = string.Format("{0} folders and {1} file downloaded to {2}", FolderCount, FileCount, foldername);
                            }
                            else if (FileCount > 1 && FolderCount == 1)
                            {
                                message = string.Format("{0} folder and {1} files downloaded to {2}", FolderCount, FileCount, foldername);
                            }
                            else if (FileCount == 1 && FolderCount == 1)
                            {
                                message = string.Format("{0} folder and {1} file downloaded to {2}", FolderCount, FileCount, foldername);
                            }
                            else if (FileCount > 1 && FolderCount == 0)
                            {
                                message = string.Format("{0} files downloaded to {1}", FileCount, foldername);

                            }
                            else if (FileCount == 1 && FolderCount == 0)
                            {
                                message = string.Format("{0} file downloaded to {1}", FileCount, foldername);
                            }
                            else if (FileCount == 0 && FolderCount > 1)
                            {
                                message = string.Format("{0} folders downloaded to {1}", FolderCount, foldername);
                            }
                            else if (FileCount == 0 && FolderCount == 1)
                            {
                                message = string.Format("{0} folder downloaded to {1}", FolderCount, foldername);
                            }

                        }
                        #endregion


                        #region  //Find Count of Deleted folders or files
                        // Deleted rows are classified from the path text alone. LastIndexOf('.') +
                        // 1 is 0 only when the path has no dot. 'a/b/report.pdf' counts as a file
                        // and 'a/b/photos' as a folder, and a dot anywhere, as in 'a/v1.2/x', also
                        // counts as a file.
                        if (GetDeleteFile != null && GetDeleteFile.Count() > 0)
                        {
                            int DeleteFolderCount = 0;
                            int DeleteFileCount = 0;
                            for (int i = 0; i < GetDeleteFile.Count(); i++)
                            {
                                string fullpath = GetDeleteFile[i]["path"].ToString();
                                var index = fullpath.LastIndexOf('.') + 1;
                                if (index != 0)
                                {
                                    DeleteFileCount = DeleteFileCount + 1;
                                }
                                else if (index == 0)
                                {
                                    DeleteFolderCount = DeleteFolderCount + 1;
                                }
                            }
                            string messageTemp = string.Empty;
                            // Same eight-way wording as for downloads, using 'deleted from'. Every
                            // row adds to one of the two counts, so at least one count is non-zero
                            // and messageTemp always receives text here.
                            if (DeleteFileCount > 1 && DeleteFolderCount > 1)
                            {
                                messageTemp = string.Format("{0} folders and {1} files deleted from {2}", DeleteFolderCount, DeleteFileCount, foldername);
                            }
                            else if (DeleteFileCount == 1 && DeleteFolderCount > 1)
                            {
                                messageTemp = string.Format("{0} folders and {1} file deleted from {2}", DeleteFolderCount, DeleteFileCount, foldername);
                            }
                            else if (DeleteFileCount > 1 && DeleteFolderCount == 1)
                            {
                                messageTemp = string.Format("{0} folder and {1} files deleted from {2}", DeleteFolderCount, DeleteFileCount, foldername);
                            }
                            else if (DeleteFileCount == 1 && DeleteFolderCount == 1)
                            {
                                messageTemp = string.Format("{0} folder and {1} file deleted from {2}", DeleteFolderCount, DeleteFileCount, foldername);
                            }
                            else if (DeleteFileCount > 1 && DeleteFolderCount == 0)
                            {
                                messageTemp = string.Format("{0} files deleted from {1}", DeleteFileCount, foldername);

                            }
                            else if (DeleteFileCount == 1 && DeleteFolderCount == 0)
                            {
                                messageTemp = string.Format("{0} file deleted from {1}", DeleteFileCount, foldername);
                            }
                            else if (DeleteFileCount == 0 && DeleteFolderCount > 1)
                            {
                                messageTemp = string.Format("{0} folders deleted from {1}", DeleteFolderCount, foldername);
                            }
                            else if (DeleteFileCount == 0 && DeleteFolderCount == 1)
                            {
                                messageTemp = string.Format("{0} folder deleted from {1}", DeleteFolderCount, foldername);
                            }

                            // When both parts exist they are joined by a newline, for example '3
                            // files downloaded to docs', a newline, then '1 folder deleted from
                            // docs'.
                            if (message != string.Empty)
                            {
                                message = message + "\n" + messageTemp;
                            }
                            else
                            {

                                message = messageTemp;
                            }
                        }
                        #endregion
                        // Finish is queued on the UI thread with the final text, even when that
                        // text is empty. The anonymous block captures message, which is not
                        // changed after this point.
                        mainFrame.Dispatcher.BeginInvoke(new UpdateDelegate(delegate()
                        {
                            this.mainFrame.fileSyncControl.Finish(message);
                        }));


                        // The balloon title is read from the resource bundle entry str_dortevan.
                        // An empty message shows no balloon but has still been passed to Finish.
                        if (message != string.Empty)
                        {
                            mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(this.mainFrame.resBundle.GetString("CommonResourceBundle", "str_dortevan"), message, BalloonIcon.Info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs ShowNotification ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows a custom balloon for an incoming 'chat' or 'groupchat' message when the matching
        /// popup setting is on. It appends the message to the main frame's message list and records
        /// its position on the balloon. When popups are off for the type, the stored list is
        /// cleared instead.
        /// </summary>
        internal void ShowNotifyIcon(MessageData pMsgObject)
        {
            try
            {
                if (mainFrame != null)
                {
                    bool popupflag = false;
                    // Only 'chat' and 'groupchat' can enable the popup. Any other type, including
                    // 'huddle', leaves popupflag false and goes to the clearing branch.
                    if (pMsgObject.type == "chat")
                    {
                        popupflag = this.mainFrame.pvtchatpopupEnable;
                    }
                    if (pMsgObject.type == "groupchat")
                    {
                        popupflag = this.mainFrame.teamchatpopupEnable;
                    }

                    if (popupflag)
                    {
                        // Created lazily with the count reset to 0, so MessageCount starts in step
                        // with a fresh collection.
                        if (mainFrame.MessageControlCollection == null)
                        {
                            mainFrame.MessageCount = 0;
                            mainFrame.MessageControlCollection = new ObservableCollection<MessageData>();
                        }
                        //Populate the NotificationControl
                        string idInMessageData = string.Empty;
                        // The conversation id is the recipient for group chats and the sender
                        // otherwise. That id drives the colleague lookup, the placeholder colour
                        // and the 'from' checks below.
                        string typeInMessageData = string.Empty;
                        if (pMsgObject.type == "groupchat")
                        {
                            idInMessageData = pMsgObject.to;
                        }
                        else
                        {
                            idInMessageData = pMsgObject.from;
                        }
                        typeInMessageData = pMsgObject.type;

                        // A new balloon control is built for every message; the previous reference
                        // is dropped rather than reused.
                        this.mainFrame.messagePopupBalloon = null;
                        mainFrame.messagePopupBalloon = new UC_MessageNotificationBalloon(mainFrame);


                        string hasDefaultPhoto = string.Empty;
                        if (idInMessageData != string.Empty && mainFrame.chatColleaguesListControl.chatColleagueMasterList != null)
                        {
                            // Single quotes in the id and type are doubled so each value stays
                            // inside its quoted literal in the DataTable filter: an id ab'c
                            // becomes 'ab''c'. The ?? guards turn a null into an empty literal.
                            DataRow[] foundRow = this.mainFrame.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + (idInMessageData ?? string.Empty).Replace("'", "''") + "'" + " and chatconversation_type='" + (typeInMessageData ?? string.Empty).Replace("'", "''") + "'");
                            // Only the first matching row is read. With no match, hasDefaultPhoto
                            // stays empty and the else branch shows the image grid.
                            if (foundRow.Length > 0)
                            {
                                hasDefaultPhoto = foundRow[0]["has_default_photo"].ToString();
                            }
                        }


                        Int64 sumOfDigits = 0;
                        // When the colleague row flags a default photo, a coloured placeholder
                        // with a name from Helper.GetUserNameForPlaceHolder replaces the image.
                        // The brush key is 'profilePlaceHolderGridColor' followed by the value
                        // from Helper.getSumOfDigits(id). FindResource throws when no resource has
                        // that key, and Convert.ToInt16 throws above 32767; both end in the log
                        // call.
                        if (hasDefaultPhoto != string.Empty && hasDefaultPhoto.ToUpper() == "TRUE")
                        {
                            mainFrame.messagePopupBalloon.tabProfilePlaceHolderGrid.Visibility = Visibility.Visible;
                            mainFrame.messagePopupBalloon.gridProfileImage.Visibility = Visibility.Hidden;
                            sumOfDigits = Helper.getSumOfDigits(idInMessageData);
                            mainFrame.messagePopupBalloon.tabProfilePlaceHolderGrid.Background = (SolidColorBrush)mainFrame.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sumOfDigits));
                            string name = Helper.GetUserNameForPlaceHolder(pMsgObject.convName, pMsgObject.type);
                            mainFrame.messagePopupBalloon.profilePlaceHolderName.Text = name;
                        }
                        else
                        {
                            mainFrame.messagePopupBalloon.tabProfilePlaceHolderGrid.Visibility = Visibility.Hidden;
                            mainFrame.messagePopupBalloon.gridProfileImage.Visibility = Visibility.Visible;
                        }

                        // Bodies containing an anchor tag are rewritten. The text before the first
                        // link that LinkFinder returns is kept. The link is replaced by 'View
                        // Details' for subType EIM or 'Click' otherwise, followed by the text that
                        // came after the link.
                        string msginfo = pMsgObject.body;
                        if (msginfo.Contains("<a target=") || msginfo.Contains("<a href="))
                        {
                            StringBuilder sb = new StringBuilder();
                            List<LinkItem> l = LinkFinder.Find(msginfo);

                            // The body is split at the first occurrence of l[0].Value. Everything
                            // before it, plus one space, starts the new body text.
                            sb.Append(msginfo.Substring(0, msginfo.IndexOf(l[0].Value))).Append(" ");

                            string linkText = string.Empty;
                            if (pMsgObject.subType == "EIM")
                            {
                                linkText = "View Details";
                            }
                            else
                            {
                                linkText = "Click";
                            }

                            int textTillLink = msginfo.IndexOf(l[0].Value);
                            // The length equals body length minus link length minus link start,
                            // which is all the text after the link. A 30-character body with a
                            // 10-character link at index 5 gives the last 15 characters, appended
                            // to the label.
                            linkText = linkText + msginfo.Substring(textTillLink + l[0].Value.Length, msginfo.Length - l[0].Value.Length - textTillLink);
                            // For every subType other than UJH, the label and tail go into the
                            // body text under a 'says..' header. For UJH they become the join
                            // button caption instead, and the body keeps only the prefix.
                            if (pMsgObject.subType != "UJH") //Uknown Join Huddle
                            {
                                sb.Append(linkText);
                                mainFrame.messagePopupBalloon.txtUsername.Text = string.Format("{0} says..", pMsgObject.userName);
                            }
                            else
                            {
                                mainFrame.messagePopupBalloon.btnJoin.Content = linkText;
                                // The join button is shown only when its caption is longer than
                                // one character. Its Tag holds l[0].Href.
                                if (linkText.Length > 1)
                                {
                                    mainFrame.messagePopupBalloon.btnJoin.Visibility = Visibility.Visible;
                                    mainFrame.messagePopupBalloon.btnJoin.Tag = l[0].Href;
                                    mainFrame.messagePopupBalloon.txtUsername.Text = pMsgObject.userName;
                                }
                                else
                                {
                                    mainFrame.messagePopupBalloon.btnJoin.Visibility = Visibility.Hidden;
                                }
                            }

                            msginfo = sb.ToString();
                        }
                        else
                        {
                            // Plain bodies keep their text, get the 'says..' header and hide the
                            // join button.
                            mainFrame.messagePopupBalloon.txtUsername.Text = string.Format("{0} says..", pMsgObject.userName);
                            mainFrame.messagePopupBalloon.btnJoin.Visibility = Visibility.Hidden;
                        }

                        mainFrame.messagePopupBalloon.SetText(msginfo);
                        string imagePath = string.Empty;
                        // Types are compared case-insensitively by uppercasing both sides. Group
                        // chats and huddles take their image from the recipient id and show the
                        // conversation name; one-to-one chats use the sender id and hide the team
                        // name.
                        if (pMsgObject.type.ToUpper() == "groupchat".ToUpper() || pMsgObject.type.ToUpper() == "huddle".ToUpper())
                        {
                            imagePath = mainFrame.GetImagePath(pMsgObject.to, pMsgObject.type);
                            mainFrame.messagePopupBalloon.txtTeamname.Text = pMsgObject.convName;
                        }
                        else
                        {
                            imagePath = mainFrame.GetImagePath(pMsgObject.from, pMsgObject.type);
                            mainFrame.messagePopupBalloon.txtTeamname.Visibility = Visibility.Hidden;
                        }

                        //only in case of Images have to check , This file used to check is file exist or not 
                        if (imagePath == string.Empty)
                        {
                            // File.Exists returns false for a pack URI, so this default is
                            // replaced again below by the type-specific default.
                            imagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        }
                        //if file does not exist , then show default image
                        //Using the defafult User image when file / Image is deleted
                        if (!File.Exists(imagePath))
                        {
                            // Fallback images by type: the group default for 'groupchat', the
                            // huddle tab default for 'huddle', and the user default otherwise.
                            if (pMsgObject.type.ToUpper() == "groupchat".ToUpper())
                            {
                                imagePath = "pack://application:,,,/Resources/UserControl/chat_defaultgroup.png";
                            }
                            else if (pMsgObject.type.ToUpper() == "huddle".ToUpper())
                            {
                                imagePath = "pack://application:,,,/Resources/UserControl/huddleTabdefault.png";
                            }
                            else
                            {
                                imagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            }
                        }

                        // Messages from the logged-in user outside group chats reuse the header's
                        // current profile image instead of loading one from imagePath.
                        if (pMsgObject.from == mainFrame.CurrentSite.UserPrimaryID && mainFrame.headertabUserControl != null && pMsgObject.type != "groupchat")
                        {
                            mainFrame.messagePopupBalloon.Imguser.Source = mainFrame.headertabUserControl.imgUser.Source;
                        }
                        else
                        {
                            mainFrame.messagePopupBalloon.Imguser.Source = Helper.GetBitmapImage(imagePath, UriKind.RelativeOrAbsolute);
                        }
                        // The balloon slides in, and the 6000 passed to
                        // TaskbarIcon.ShowCustomBalloon is a timeout in milliseconds after which
                        // the balloon closes.
                        mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowCustomBalloon(mainFrame.messagePopupBalloon, PopupAnimation.Slide, 6000);
                        //retrieve popup here
                        var parent = TaskbarIcon.GetParentTaskbarIcon((FrameworkElement)this.mainFrame.messagePopupBalloon);
                        // The Popup hosting the balloon is read back from the parent TaskbarIcon's
                        // CustomBalloon so its Closed event can be wired to
                        // mainFrame.popup_Closed.
                        if (parent != null)
                        {
                            this.mainFrame.messagePopupBalloon.popup = parent.CustomBalloon as Popup;
                        }
                        mainFrame.messagePopupBalloon.popup.Closed += new EventHandler(mainFrame.popup_Closed);

                        // Inserting at MessageCount appends to the end while MessageCount equals
                        // the collection size; Insert throws if MessageCount exceeds Count. For
                        // the first message the count goes from 0 to 1 and the balloon position is
                        // 0.
                        mainFrame.MessageControlCollection.Insert(mainFrame.MessageCount, pMsgObject);
                        mainFrame.MessageCount = mainFrame.MessageCount + 1;
                        mainFrame.messagePopupBalloon.currentMessagePosition = mainFrame.MessageCount - 1;
                        mainFrame.messagePopupBalloon.currentlyViewMessageData = pMsgObject;
                        // Called after the list already contains this message, with the position
                        // just recorded on the balloon.
                        mainFrame.messagePopupBalloon.ChkFeedButtonStatus(mainFrame.messagePopupBalloon.currentMessagePosition);
                    }
                    else
                    {
                        // With popups off for this type, any stored messages are dropped and the
                        // count reset, so the next enabled popup starts a new list at position 0.
                        if (mainFrame.MessageControlCollection != null && mainFrame.MessageControlCollection.Count > 0)
                        {
                            mainFrame.MessageControlCollection.Clear();
                            mainFrame.MessageCount = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs ShowNotifyIcon ex=" + ex.Message + ex.StackTrace);
            }


        }
        /// <summary>
        /// Switches the tray icon and the window icon to the offline images. When
        /// Constants.loggedInState is 1, it also asks the header to refresh presence with the
        /// current custom status text.
        /// </summary>
        internal void setOfflineLogo()
        {

            try
            {
                if (mainFrame != null)
                {
                    mainFrame.mainApplicationWindowObject.MyNotifyIcon.Icon = Properties.Resources.FenroDor_Offline;
                    Uri offlineIconUri = new Uri("pack://application:,,,/Resources/Common/FenroDor_Offline.ico", UriKind.RelativeOrAbsolute);
                    // BitmapFrame.Create decodes the .ico from the application pack URI for the
                    // WPF window icon, while the tray icon takes the System.Drawing icon from
                    // Properties.Resources.
                    mainFrame.mainApplicationWindowObject.Icon = BitmapFrame.Create(offlineIconUri);
                    if (Constants.loggedInState == 1)
                    {
                        // The inner catch discards any error from the presence refresh, so the
                        // icon change above stands and nothing is logged for it; the log line
                        // before the call records only the attempt.
                        try
                        {
                            Helper.WriteToLogFile("setOfflineLogo setting presence to  :: STR_REFRESH ::" + Constants.STR_CUSTOMSTATUS_TEXT, LoggingLevel.INFO, null, false);
                            mainFrame.headertabUserControl.SetPresenceandCustomStatus("REFRESH", Constants.STR_CUSTOMSTATUS_TEXT);
                        }
                        catch (Exception)
                        { }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setOfflineLogo ex=" + ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Restores the normal tray and window icons, then asks the main frame to refresh the
        /// current chat tab.
        /// </summary>
        internal void SetOnlineLogo()
        {
            try
            {
                if (mainFrame != null)
                {
                    mainFrame.mainApplicationWindowObject.MyNotifyIcon.Icon = Properties.Resources.FenroDor;
                    Uri offlineIconUri = new Uri("pack://application:,,,/Resources/Common/FenroDor.ico", UriKind.RelativeOrAbsolute);
                    mainFrame.mainApplicationWindowObject.Icon = BitmapFrame.Create(offlineIconUri);
                    mainFrame.RefreshCurrentTabChatScreen();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs SetOnlineLogo ex=" + ex.Message + ex.StackTrace);
            }
        }



        /// <summary>
        /// Creates the private chat player from DocUserConfig.document.soundPrivateChat: values 1
        /// to 6 pick Windows1.wav to Windows6.wav. Any other value leaves the existing player
        /// unchanged. The same setting is read again only when this method is called again.
        /// </summary>
        internal void setPrivateChatSoundFiles()
        {
            try
            {
                if (mainFrame != null)
                {
                    switch (DocUserConfig.document.soundPrivateChat)
                    {
                        case 1:
                            // The path appends '/../Resources/media/...' to the assembly file
                            // location, so the '..' climbs from the executable's file name to its
                            // folder. For C:\App\app.exe it resolves to
                            // C:\App\Resources\media\Windows1.wav.
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows1.wav", false);
                            break;
                        case 2:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows2.wav", false);
                            break;
                        case 3:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows3.wav", false);
                            break;
                        case 4:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows4.wav", false);
                            break;
                        case 5:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows5.wav", false);
                            break;
                        case 6:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPrivateChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows6.wav", false);
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setPrivateChatSoundFiles ex=" + ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Same mapping as the private chat sounds, driven by DocUserConfig.document.soundTeamChat
        /// and stored in m_AudioPlayerTeamChat. Values outside 1 to 6 keep the current player.
        /// </summary>
        internal void setTeamChatSoundFiles()
        {
            try
            {
                if (mainFrame != null)
                {
                    switch (DocUserConfig.document.soundTeamChat)
                    {
                        case 1:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows1.wav", false);
                            break;
                        case 2:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows2.wav", false);
                            break;
                        case 3:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows3.wav", false);
                            break;
                        case 4:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows4.wav", false);
                            break;
                        case 5:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows5.wav", false);
                            break;
                        case 6:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerTeamChat = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows6.wav", false);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setTeamChatSoundFiles ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Picks the feed notification player from DocUserConfig.document.soundFeedNotification
        /// with the same six wav choices. Values outside 1 to 6 leave m_AudioPlayerFeedNotification
        /// as it was.
        /// </summary>
        internal void setFeedNotificationSoundFiles()
        {
            try
            {
                if (mainFrame != null)
                {
                    switch (DocUserConfig.document.soundFeedNotification)
                    {
                        case 1:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows1.wav", false);
                            break;
                        case 2:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows2.wav", false);
                            break;
                        case 3:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows3.wav", false);
                            break;
                        case 4:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows4.wav", false);
                            break;
                        case 5:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows5.wav", false);
                            break;
                        case 6:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerFeedNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows6.wav", false);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setFeedNotificationSoundFiles ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Picks the presence notification player from
        /// DocUserConfig.document.soundPresenceNotification with the same six wav choices.
        /// Unmatched values keep m_AudioPlayerPresenceNotification as it was.
        /// </summary>
        internal void setPresenceNotificationSoundFiles()
        {
            try
            {
                if (mainFrame != null)
                {
                    switch (DocUserConfig.document.soundPresenceNotification)
                    {
                        case 1:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows1.wav", false);
                            break;
                        case 2:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows2.wav", false);
                            break;
                        case 3:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows3.wav", false);
                            break;
                        case 4:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows4.wav", false);
                            break;
                        case 5:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows5.wav", false);
                            break;
                        case 6:
                            mainFrame.mainApplicationWindowObject.m_AudioPlayerPresenceNotification = new AudioPlayer(Assembly.GetExecutingAssembly().Location + "/../Resources/media/Windows6.wav", false);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs setPresenceNotificationSoundFiles ex=" + ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Shows a presence balloon with the text '&lt;name&gt; is &lt;status&gt;' when presence
        /// popups are on. Unlike the chat balloon, nothing is added to a message list, and nothing
        /// is cleared when popups are off.
        /// </summary>
        internal void ShowPresenceNotifyIcon(string puserID, string pstatusText, string pstruserName)
        {
            try
            {
                if (mainFrame != null)
                {
                    bool popupflag = this.mainFrame.presencepopupEnable;

                    if (popupflag)
                    {
                        //Populate the NotificationControl
                        string puserIDunhandelMessage = puserID;

                        // A new balloon is built each time, with the user id and name passed to
                        // its constructor.
                        this.mainFrame.presencePopupBalloon = null;
                        mainFrame.presencePopupBalloon = new UC_PresenceNotificationBalloon(mainFrame, puserIDunhandelMessage, pstruserName);

                        string hasDefaultPhotoForImage = string.Empty;
                        if (puserIDunhandelMessage != string.Empty && mainFrame.chatColleaguesListControl.chatColleagueMasterList != null)
                        {
                            // The lookup is fixed to chatconversation_type 'chat', so only
                            // one-to-one colleague rows can set the placeholder flag. Quotes in
                            // the id are doubled as in ShowNotifyIcon.
                            DataRow[] foundRow = this.mainFrame.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + (puserIDunhandelMessage ?? string.Empty).Replace("'", "''") + "'" + " and chatconversation_type='chat'");
                            if (foundRow.Length > 0)
                            {
                                hasDefaultPhotoForImage = foundRow[0]["has_default_photo"].ToString();
                            }
                        }

                        Int64 sumOfDigits = 0;
                        if (hasDefaultPhotoForImage != string.Empty && hasDefaultPhotoForImage.ToUpper() == "TRUE")
                        {
                            mainFrame.presencePopupBalloon.tabProfilePlaceHolderGrid.Visibility = Visibility.Visible;
                            mainFrame.presencePopupBalloon.gridProfileImage.Visibility = Visibility.Hidden;
                            sumOfDigits = Helper.getSumOfDigits(puserIDunhandelMessage);
                            mainFrame.presencePopupBalloon.tabProfilePlaceHolderGrid.Background = (SolidColorBrush)mainFrame.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sumOfDigits));
                            string name = Helper.GetUserNameForPlaceHolder(pstruserName, "chat");
                            mainFrame.presencePopupBalloon.profilePlaceHolderName.Text = name;
                        }
                        else
                        {
                            mainFrame.presencePopupBalloon.tabProfilePlaceHolderGrid.Visibility = Visibility.Hidden;
                            mainFrame.presencePopupBalloon.gridProfileImage.Visibility = Visibility.Visible;
                        }

                        // A name 'user1' and status 'Away' give 'user1 is Away'.
                        string msginfo = string.Format("{0} is {1}", pstruserName, pstatusText);
                        mainFrame.presencePopupBalloon.rtbNotificationBody.Text = msginfo;

                        string imagePath = string.Empty;
                        imagePath = mainFrame.GetImagePath(puserID, "chat");

                        //only in case of Images have to check , This file used to check is file exist or not 
                        if (imagePath == string.Empty)
                        {
                            imagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        }
                        //if file does not exist , then show default image
                        //Using the defafult User image when file / Image is deleted
                        if (!File.Exists(imagePath))
                        {
                            // Any path that is not an existing file, including the pack URI set
                            // just above, ends as the default user image. There is no group or
                            // huddle fallback here.
                            imagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        }

                        // The logged-in user's own presence reuses the header image. No type check
                        // is needed because this balloon only handles type 'chat'.
                        if (puserID == mainFrame.CurrentSite.UserPrimaryID && mainFrame.headertabUserControl != null)
                        {
                            mainFrame.presencePopupBalloon.Imguser.Source = mainFrame.headertabUserControl.imgUser.Source;
                        }
                        else
                        {
                            mainFrame.presencePopupBalloon.Imguser.Source = Helper.GetBitmapImage(imagePath, UriKind.RelativeOrAbsolute);
                        }
                        mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowCustomBalloon(mainFrame.presencePopupBalloon, PopupAnimation.Slide, 6000);
                        //retrieve popup here
                        var parent = TaskbarIcon.GetParentTaskbarIcon((FrameworkElement)this.mainFrame.presencePopupBalloon);
                        if (parent != null)
                        {
                            this.mainFrame.presencePopupBalloon.popup = parent.CustomBalloon as Popup;
                        }

                        // Wired to the same popup_Closed handler on the main frame as the chat
                        // balloon.
                        mainFrame.presencePopupBalloon.popup.Closed += new EventHandler(mainFrame.popup_Closed);

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs ShowPresenceNotifyIcon ex=" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies notification and sound settings from DocUserConfig into the main frame's flags
        /// and mirrors them in the footer and main window menus. The notificationSound and
        /// notificationpopup menu items are only ever set to true, and only when launchFormOutlook
        /// is false; a false setting leaves them as they are.
        /// </summary>
        internal void InitFromDocUserConfig_Sound_Notification_Settings()
        {
            try
            {
                if (mainFrame != null)
                {

                    if (DocUserConfig.document.notificationSound)
                    {
                        if (!mainFrame.launchFormOutlook)
                        {
                            mainFrame.footerUserControl.mnuNotificationSound.IsChecked = true;
                            mainFrame.mainApplicationWindowObject.mnuNotificationSound.IsChecked = true;
                        }
                        mainFrame.notificationSoundEnable = true;
                    }
                    else
                    {
                        mainFrame.notificationSoundEnable = false;
                    }
                    // The team, presence and popup flags are copied directly and have no menu
                    // items to update here.
                    mainFrame.ChatTeamSoundEnable = DocUserConfig.document.ChatTeamSound;

                    mainFrame.PresenceSoundEnable = DocUserConfig.document.PresenceSound;

                    mainFrame.pvtchatpopupEnable = DocUserConfig.document.pvtchatpopup;

                    mainFrame.teamchatpopupEnable =DocUserConfig.document.teamchatpopup;

                    mainFrame.presencepopupEnable =DocUserConfig.document.presencepopup;

                    // Unlike the notification sound items, the chat sound menu checks follow the
                    // setting either way and ignore launchFormOutlook.
                    mainFrame.footerUserControl.mnuChatSound.IsChecked = DocUserConfig.document.ChatSound;
                    mainFrame.mainApplicationWindowObject.mnuChatSound.IsChecked = DocUserConfig.document.ChatSound;
                    mainFrame.ChatSoundEnable = DocUserConfig.document.ChatSound;
                    if (DocUserConfig.document.notificationpopup)
                    {
                        if (!mainFrame.launchFormOutlook)
                        {
                            mainFrame.mainApplicationWindowObject.mnuNotificationpopup.IsChecked = true;
                            mainFrame.footerUserControl.mnuNotificationPopup.IsChecked = true;
                        }
                        mainFrame.notificationpopupEnable = true;
                    }
                    else
                    {
                        mainFrame.notificationpopupEnable = false;
                    }
                    // The auto-open menu checks are assigned the setting's value in both menus,
                    // whether it is true or false.
                    mainFrame.footerUserControl.mnuAutoOpenChatWindow.IsChecked = DocUserConfig.document.ChatScreenAutoOpenOnMessage;
                    mainFrame.mainApplicationWindowObject.mnuAutoOpenChatWindow.IsChecked = DocUserConfig.document.ChatScreenAutoOpenOnMessage;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame_NotificationIcon.cs InitFromDocUserConfig_Sound_Notification_Settings ex=" + ex.Message + ex.StackTrace);
            }
        }

    }
}
