/*
 * Runs this computer's sync for MainFrame, sharing state through statics: Constants paths and
 * counters, DocUserConfig.document, MainFrame.isFenroDorSyncConfigured and the FileUtilities
 * folder lists. ConfigureSync sets the sync root, loads the folder list, derives the configured
 * flag and rewrites each folder's configuration file, in that order, since each step reads what
 * the one before set. Server calls share one pattern: a new connector with a MainFrame handler
 * attached, then a handler here that detaches it, reads the answer through ReadResponse and does
 * UI work on MainFrame's dispatcher; the link and unlink handlers first sign out on a suspended
 * account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DorteVan.HelperClasses;
using DorteVan.WPFWindow;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// The sync side of MainFrame, which forwards to it: the link between this computer and the
    /// server (link, unlink, re-link), the local sync folder and the sync client's folder
    /// configuration (one file a synced folder under Constants.FENRODORSYNC_CONFIG_FOLDER_PATH
    /// \folders), starting and stopping the sync client (FenroDorSync.exe, reached through the static
    /// SocketEngine with "mfwtosync=" commands), the sync summary and the sync tray icon.
    /// FileUtilities.FenrodorSyncedFolderList holds the synced folders: remote path ("/My Drive", ...)
    /// to [folder id, local path, status].
    /// </summary>
    public class MainFrameSync
    {
        /// <summary>
        /// Subfolder of the client's configuration folder holding one file a synced folder, named
        /// by the folder id; delete_fenrodorsync_config_folder_data removes it whole.
        /// </summary>
        private const string FOLDERS_CONFIG = "folders";
        /// <summary>
        /// 1024 cubed is 1073741824 bytes; 5368709120 free bytes come out as 5.0 GB for the disk
        /// limit checks.
        /// </summary>
        private const double BYTES_IN_GB = 1024d * 1024d * 1024d;

        /// <summary>
        /// Owner of the windows, timers, menus and dispatcher used here; response handlers are
        /// attached and detached as MainFrame's methods.
        /// </summary>
        private readonly MainFrame mainFrame;

        public MainFrameSync(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
        }

        /// <summary>
        /// Built on each use from Constants.FENRODORSYNC_CONFIG_FOLDER_PATH, so it follows that
        /// static if it changes.
        /// </summary>
        private string FoldersConfigPath
        {
            get { return Path.Combine(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH, FOLDERS_CONFIG); }
        }

        #region Sync folder and configuration files

        /// <summary>
        /// Makes sure the local sync folder exists. When it can't be made where the settings say,
        /// the default download location is used. False when the folder did not exist before.
        /// </summary>
        public bool CheckAndSetSyncFolderPathIfNotExist()
        {
            // The outer try only logs; any failure, including a failing fallback, returns false
            // just as a newly made folder does.
            try
            {
                if (string.IsNullOrEmpty(DocUserConfig.document.syncDonwloadFolder))
                {
                    DocUserConfig.document.syncDonwloadFolder = Constants.STR_DEFAULT_DOWNLOAD_LOCATION;
                }
                // Both statics are set before the existence check, so LocalPathOf and the disk
                // check use this root even on the early return; "D:\Files\" and "D:\Files" both
                // give "D:\Files\FenroDorSync\".
                Constants.USERFOLDERPATH = DocUserConfig.document.syncDonwloadFolder;
                Constants.FENRODORSYNCFOLDERPATH = DocUserConfig.document.syncDonwloadFolder.TrimEnd('\\') + @"\FenroDorSync\";
                if (Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                {
                    return true;
                }
                // The first creation is tried on its own so that its failure switches to the
                // default location instead of ending the method.
                try
                {
                    Directory.CreateDirectory(Constants.FENRODORSYNCFOLDERPATH);
                }
                catch (Exception)
                {
                    // The fallback is written to the saved settings so later starts use it; a
                    // failure of this second creation reaches the outer catch.
                    DocUserConfig.document.syncDonwloadFolder = Constants.STR_DEFAULT_DOWNLOAD_LOCATION;
                    Constants.USERFOLDERPATH = DocUserConfig.document.syncDonwloadFolder;
                    Constants.FENRODORSYNCFOLDERPATH = DocUserConfig.document.syncDonwloadFolder.TrimEnd('\\') + @"\FenroDorSync\";
                    Directory.CreateDirectory(Constants.FENRODORSYNCFOLDERPATH);
                    DocUserConfig.SaveUserDocumentConfig();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync CheckAndSetSyncFolderPathIfNotExist " + ex.Message, LoggingLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Writes one folder entry of the sync client's configuration.
        /// </summary>
        public void CreateFolderConfigFile(StreamWriter sw, string createFolder, string folderName, string folderID, bool disable = false)
        {
            // Writes an INI-style section keyed by the folder id: for id "42" and "/Reports" the
            // lines are "[42]", "localPath=" with the local folder, "targetPath=/Reports", the
            // fixed backend and connection lines and "paused=false". The caller owns the writer;
            // it is flushed, not closed.
            sw.WriteLine("[" + folderID + "]");
            sw.WriteLine("localPath=" + createFolder);
            sw.WriteLine("targetPath=" + folderName);
            sw.WriteLine("backend=owncloud");
            sw.WriteLine("connection=FenroDor");
            sw.WriteLine("paused=" + (disable ? "true" : "false"));
            sw.Flush();
        }

        /// <summary>
        /// Adds a synced folder to the sync client: its local folder under the sync root, its
        /// configuration file, named by the folder id, and its entry in the folder list.
        /// </summary>
        public void CreateSyncFolderFile(string folderName, string folderID)
        {
            try
            {
                // The local folder and the configuration folder are made first; CreateDirectory
                // does nothing for a folder that already exists.
                string localFolder = LocalPathOf(folderName);
                Directory.CreateDirectory(localFolder);
                Directory.CreateDirectory(FoldersConfigPath);
                // File.CreateText replaces an existing file, so a second call for the same id
                // rewrites the entry with the current pause state.
                using (StreamWriter sw = File.CreateText(Path.Combine(FoldersConfigPath, folderID)))
                {
                    // The entry is written paused when MainFrame's disbaleFolderList holds the
                    // folder id.
                    CreateFolderConfigFile(sw, localFolder, folderName, folderID, mainFrame.disbaleFolderList != null && mainFrame.disbaleFolderList.Contains(folderID));
                }
                // An existing key keeps its stored id, local path and status; only a new folder is
                // added, with status "0".
                if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey(folderName))
                {
                    FileUtilities.FenrodorSyncedFolderList.Add(folderName, new ArrayList { folderID, localFolder, "0" });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync CreateSyncFolderFile " + folderName + " " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The whole "My Drive" tree as one synced folder.
        /// </summary>
        public void CreateFenroDorSyncRootFolderFile(string folderID)
        {
            // All earlier entries are removed first, so choosing the root replaces any
            // folder-by-folder selection; an empty id becomes "R".
            ClearSyncFolderListCompletely();
            CreateSyncFolderFile("/My Drive", string.IsNullOrEmpty(folderID) ? "R" : folderID);
        }

        /// <summary>
        /// The argument is a file name under the folders configuration folder, which callers give
        /// as the folder id; a missing file is passed over and an error only logged.
        /// </summary>
        public void RemoveFromConfigFolder(string folderName)
        {
            try
            {
                string file = Path.Combine(FoldersConfigPath, folderName);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync RemoveFromConfigFolder " + folderName + " " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Removes every folder entry of the sync client and forgets the synced folders.
        /// </summary>
        public void ClearSyncFolderListCompletely()
        {
            try
            {
                // Only the files go; the folder itself and the synced files under the sync root
                // stay.
                if (Directory.Exists(FoldersConfigPath))
                {
                    foreach (string file in Directory.GetFiles(FoldersConfigPath))
                    {
                        File.Delete(file);
                    }
                }
                // Both the synced and the to-delete lists are emptied, and the empty list is saved
                // at once.
                FileUtilities.FenrodorSyncedFolderList.Clear();
                FileUtilities.FenrodorSyncedDeleteFolderList.Clear();
                FileUtilities.saveFenroDorSyncFolderList();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync ClearSyncFolderListCompletely " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Rewrites the configuration file of every synced folder from the folder list, after the
        /// list was loaded or the sync root moved.
        /// </summary>
        public void CheckConfigFileProp()
        {
            try
            {
                // Loops over a copy because CreateSyncFolderFile can add to the same dictionary;
                // as each key is already listed, this only remakes local folders and rewrites the
                // files with the current root and pause state.
                foreach (KeyValuePair<string, ArrayList> folder in FileUtilities.FenrodorSyncedFolderList.ToList())
                {
                    CreateSyncFolderFile(folder.Key, folder.Value[0].ToString());
                }
                // The client settings are applied after the files are written.
                mainFrame.SetFenroDorSetting();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync CheckConfigFileProp " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Drops folder entries whose local folder is gone.
        /// </summary>
        public void CheckandsetSyncedFoldersAreValid()
        {
            // Loops over a copy so entries can be removed inside the loop; the configuration file
            // is found by the entry's first item, the folder id.
            foreach (KeyValuePair<string, ArrayList> folder in FileUtilities.FenrodorSyncedFolderList.ToList())
            {
                if (!Directory.Exists(LocalPathOf(folder.Key)))
                {
                    FileUtilities.FenrodorSyncedFolderList.Remove(folder.Key);
                    RemoveFromConfigFolder(folder.Value[0].ToString());
                }
            }
            // Saved even when nothing was removed.
            FileUtilities.saveFenroDorSyncFolderList();
        }

        public bool CheckFolderPresentInFenroDorSync(string folderName)
        {
            // True when the local folder of a remote path such as "/Reports" exists under the sync
            // root.
            return Directory.Exists(LocalPathOf(folderName));
        }

        public bool IsRootSyncFolder(string relativePathstring)
        {
            // Slashes are unified and trimmed, so "", "\", "/My Drive/" and "My Drive" count as
            // the root while "/My Drive/Docs" does not; the compare is case-sensitive.
            string relative = relativePathstring.Replace('\\', '/').Trim('/');
            return relative == string.Empty || relative == "My Drive";
        }

        private static string LocalPathOf(string remotePath)
        {
            // The leading '/' is dropped before combining because "\My Drive" would be a rooted
            // path, which Path.Combine returns without the sync root. With root
            // "C:\S\FenroDorSync\", "/My Drive/Docs" becomes "C:\S\FenroDorSync\My Drive\Docs".
            return Path.Combine(Constants.FENRODORSYNCFOLDERPATH, remotePath.TrimStart('/').Replace('/', '\\'));
        }

        /// <summary>
        /// The folders already under the sync root that the server does not sync yet, offered for
        /// a clean or a merge by the setup window.
        /// </summary>
        public void calculateSycedFolderList(string[] psyncedDirList)
        {
            // Replaces the static MainFrame.syncedDirList on each call.
            MainFrame.syncedDirList = new List<string>();
            foreach (string directory in psyncedDirList)
            {
                // Each entry must lie under the sync root, since the root's length is cut off its
                // front: "C:\S\FenroDorSync\Reports\Q1" becomes "/Reports/Q1".
                string remote = "/" + directory.Substring(Constants.FENRODORSYNCFOLDERPATH.Length).Trim('\\').Replace('\\', '/');
                if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey(remote))
                {
                    MainFrame.syncedDirList.Add(remote);
                }
            }
        }

        /// <summary>
        /// A folder message from the sync client: "mangosyncfolders=" followed by the remote paths
        /// of the folders it syncs, one after the other with '|' between them.
        /// </summary>
        public void FenroDorSync_Folder_Parsing(string token)
        {
            // Any other token is ignored.
            if (!token.StartsWith("mangosyncfolders="))
            {
                return;
            }
            // Empty pieces are dropped, so "mangosyncfolders=/My Drive|/Reports|" gives "/My
            // Drive" and "/Reports".
            string[] folders = token.Substring("mangosyncfolders=".Length).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (KeyValuePair<string, ArrayList> folder in FileUtilities.FenrodorSyncedFolderList)
            {
                // Third entry: "1" synced by the client, "0" not yet.
                if (folder.Value.Count > 2)
                {
                    // Set for every listed folder with a status item, so one the client no longer
                    // reports goes back to "0"; keys are trimmed before the compare, the reported
                    // names are not.
                    folder.Value[2] = folders.Contains(folder.Key.Trim()) ? "1" : "0";
                }
            }
            FileUtilities.saveFenroDorSyncFolderList();
        }

        public void DeleteDatabase(string folderPath)
        {
            mainFrame.fenrodorsyncHandler.DeleteDatabase_LocalFolder(folderPath);
        }

        /// <summary>
        /// Removes the local copies of folders that are no longer synced.
        /// </summary>
        public void deleteFoldersWhichAreNotSynced()
        {
            // Loops over a copy so each entry can be removed after its call.
            foreach (KeyValuePair<string, ArrayList> folder in FileUtilities.FenrodorSyncedDeleteFolderList.ToList())
            {
                // The handler gets the local path and the remote key joined by '‡', e.g.
                // "C:\S\FenroDorSync\Reports‡/Reports".
                DeleteDatabase(LocalPathOf(folder.Key) + '‡' + folder.Key);
                FileUtilities.FenrodorSyncedDeleteFolderList.Remove(folder.Key);
            }
        }

        #endregion Sync folder and configuration files

        #region Sync client data

        public void ClearMangoSyncCFGFile()
        {
            // A missing file is passed over by DeleteFile.
            DeleteFile(Path.Combine(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH, "owncloud.cfg"));
        }

        public void ClearMangoSyncDBFile()
        {
            try
            {
                // The database is cleared before the journal files; the pattern also catches files
                // whose names go on after ".db", in any folder under the sync root.
                DatabaseManager.ClearDataBase();
                if (Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                {
                    foreach (string journal in Directory.GetFiles(Constants.FENRODORSYNCFOLDERPATH, ".csync_journal.db*", SearchOption.AllDirectories))
                    {
                        DeleteFile(journal);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync ClearMangoSyncDBFile " + ex.Message, LoggingLevel.Error);
            }
        }

        public void ClearMangoSyncSummary()
        {
            if (Constants.FENRODORSYNC_ACTIVITY != null)
            {
                Constants.FENRODORSYNC_ACTIVITY.Clear();
            }
            Helper.GetMangoSyncSummaryPath(true);
        }

        public void delete_fenrodorsync_config_folder_data()
        {
            try
            {
                if (Directory.Exists(FoldersConfigPath))
                {
                    // Removes the folder with every per-folder file in it.
                    Directory.Delete(FoldersConfigPath, true);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync delete_fenrodorsync_config_folder_data " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Everything the sync client of this account left behind, when the account or the link
        /// changes.
        /// </summary>
        public void deleteFenroDorSyncRelatedFiles()
        {
            // The client configuration, journals and database, summary, folder files and folder
            // list go, in that order; the synced files on disk stay.
            ClearMangoSyncCFGFile();
            ClearMangoSyncDBFile();
            ClearMangoSyncSummary();
            delete_fenrodorsync_config_folder_data();
            ClearSyncFolderListCompletely();
        }

        public void CheckAndClearPreviousSyncHistoryIfAny()
        {
            // The sync history belongs to the user who synced last on this computer.
            if (!string.IsNullOrEmpty(DocUserConfig.document.lastUserIDOfSync)
                && DocUserConfig.document.lastUserIDOfSync != Constants.LOGGED_IN_USER_ID)
            {
                // An empty last user, as on a first sync, wipes nothing; user "17" followed by
                // user "23" wipes what "17" left.
                deleteFenroDorSyncRelatedFiles();
            }
            // The current user is recorded and saved on every call, whether or not anything was
            // wiped.
            DocUserConfig.document.lastUserIDOfSync = Constants.LOGGED_IN_USER_ID;
            DocUserConfig.SaveUserDocumentConfig();
        }

        public void saveUserNameAndSyncFlagToDocumentConfig()
        {
            // Saves who synced last and whether sync is on, taken from the static flag.
            DocUserConfig.document.lastUserIDOfSync = Constants.LOGGED_IN_USER_ID;
            DocUserConfig.document.isFenroDorSyncEnabled = MainFrame.isFenroDorSyncConfigured;
            DocUserConfig.SaveUserDocumentConfig();
        }

        /// <summary>
        /// The counters of the file being synced now.
        /// </summary>
        public void ClearSyncData()
        {
            // Resets the counters, size units, remaining time and current paths of the file in
            // progress; the summary and the folder list stay.
            Constants.FENRODORSYNC_CURRENT_OPERATION = string.Empty;
            Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILECOUNT = 0;
            Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILECOUNT = 0;
            Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE = 0;
            Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE = 0;
            Constants.FENRODORSYNC_CURRENTFILESYNCED_CURRENTFILESIZE_TYPE = string.Empty;
            Constants.FENRODORSYNC_CURRENTFILESYNCED_TOTALFILESIZE_TYPE = string.Empty;
            Constants.FENRODORSYNC_CURRENTFILESYNCED_REMAININGTIME = string.Empty;
            Constants.FENRODORSYNC_CURRENTFILESYNCED_PATH.Clear();
        }

        /// <summary>
        /// What a finished sync run leaves: the counters and the saved summary.
        /// </summary>
        public void ClearRuntimeData()
        {
            ClearSyncData();
            // After a run the state counts as up to date, and the summary is written with the
            // counters already cleared.
            Constants.FENRODORSYNC_ISUPTODATE = true;
            SaveMangoSyncSummary();
        }

        public void SaveMangoSyncSummary()
        {
            try
            {
                // Read once into a local, so the null check, the lock and the write use the same
                // table even if the static is replaced meanwhile.
                DataTable activity = Constants.FENRODORSYNC_ACTIVITY;
                if (activity == null)
                {
                    return;
                }
                // The lock is the table itself; it only excludes other code that locks the same
                // table, as TraverseFiles does.
                lock (activity)
                {
                    // DataTable.WriteXml needs a table name, so an unnamed table is given
                    // "SyncSummary".
                    if (string.IsNullOrEmpty(activity.TableName))
                    {
                        activity.TableName = "SyncSummary";
                    }
                    // The schema is written with the rows so the file can be read back with its
                    // columns.
                    activity.WriteXml(Helper.GetMangoSyncSummaryPath(false), XmlWriteMode.WriteSchema);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync SaveMangoSyncSummary " + ex.Message, LoggingLevel.Error);
            }
        }

        public void UpdateSyncSummary(List<string> errorPaths)
        {
            // Three paths give "3 item(s) could not be synced"; null or none clear the text.
            Constants.SUMMARYERRORSYNCSTRING = errorPaths == null || errorPaths.Count == 0
                ? string.Empty
                : string.Format("{0} item(s) could not be synced", errorPaths.Count);
        }

        /// <summary>
        /// The paths in error under the sync root, for the Explorer icons. Only paths not already
        /// marked are returned (DatabaseManager.AddToIgnoreDB).
        /// </summary>
        public List<string> StartTraversing(string rootPath)
        {
            List<string> errorPaths = new List<string>();
            try
            {
                // A missing root gives an empty list and leaves the summary text as it was.
                if (!Directory.Exists(rootPath))
                {
                    return errorPaths;
                }
                // When the root itself is a synced folder, one pass covers everything under it;
                // otherwise each direct subfolder is tried, and those that are not synced folders
                // add nothing.
                if (!TraverseFiles(rootPath, errorPaths))
                {
                    foreach (string directory in Directory.GetDirectories(rootPath))
                    {
                        TraverseFiles(directory, errorPaths);
                    }
                }
                // The summary counts every error path found, before the filter below drops those
                // already marked.
                UpdateSyncSummary(errorPaths);
                errorPaths = DatabaseManager.AddToIgnoreDB(errorPaths);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync StartTraversing " + ex.Message, LoggingLevel.Error);
            }
            // After an exception, whatever was gathered so far is returned.
            return errorPaths;
        }

        /// <summary>
        /// For a synced folder, adds the paths under it whose last sync failed (the sync activity's
        /// error code) and returns true.
        /// </summary>
        public bool TraverseFiles(string folderPath, List<string> errorPaths)
        {
            // False tells StartTraversing to look at the subfolders instead.
            if (!isSyncedFolder(folderPath))
            {
                return false;
            }
            DataTable activity = Constants.FENRODORSYNC_ACTIVITY;
            // Without an activity table or its path and errorCode columns nothing is added, but
            // the folder still counts as synced.
            if (activity != null && activity.Columns.Contains("path") && activity.Columns.Contains("errorCode"))
            {
                lock (activity)
                {
                    foreach (DataRow row in activity.Rows)
                    {
                        // An errorCode of "" or "0" marks success; a failed row also needs an
                        // activity column. Matching is by case-insensitive path prefix, and a path
                        // already in the list is not added twice.
                        string path = row["path"].ToString();
                        string errorCode = row["errorCode"].ToString();
                        // A rename row carries the old name in errorCode.
                        if (errorCode != string.Empty && errorCode != "0" && row["activity"].ToString() != FenroDorSyncHandler.Kind.EndRename.ToString()
                            && path.StartsWith(folderPath, StringComparison.OrdinalIgnoreCase) && !errorPaths.Contains(path))
                        {
                            errorPaths.Add(path);
                        }
                    }
                }
            }
            return true;
        }

        public bool isSyncedFolder(string folderPath)
        {
            // Compares local paths without trailing backslashes and ignoring case, so
            // "c:\s\fenrodorsync\reports\" matches the key "/Reports".
            string trimmed = folderPath.TrimEnd('\\');
            return FileUtilities.FenrodorSyncedFolderList.Keys.Any(key => string.Equals(LocalPathOf(key).TrimEnd('\\'), trimmed, StringComparison.OrdinalIgnoreCase));
        }

        #endregion Sync client data

        #region Start and stop

        public bool CheckSyncConfiguredOrNot()
        {
            // Needs both the flag and at least one synced folder.
            return MainFrame.isFenroDorSyncConfigured && FileUtilities.FenrodorSyncedFolderList.Count > 0;
        }

        /// <summary>
        /// Sync can start: signed in, a network user (not a guest), sync enabled for the user, and
        /// enough room on the disk; otherwise the reason is shown over the given window
        /// (showUpgradeToEnterpriserVersionMessage options 2 and 3).
        /// </summary>
        public bool CheckAllSyncCondition(Window windowObject)
        {
            // The checks run in this order and the first failing one decides; a signed-out state
            // or a missing site just returns false with nothing shown.
            if (Constants.loggedInState != 1 || mainFrame.CurrentSite == null)
            {
                return false;
            }
            if (mainFrame.CurrentSite.userType == "G")
            {
                mainFrame.showUpgradeToEnterpriserVersionMessage(windowObject, 2);
                return false;
            }
            // Only the text "false", in any case, blocks; null or any other value lets sync go on.
            if (string.Equals(mainFrame.CurrentSite.userenable_sync, "false", StringComparison.OrdinalIgnoreCase))
            {
                mainFrame.showUpgradeToEnterpriserVersionMessage(windowObject, 3);
                return false;
            }
            // The limit is in GB: 1.5 GB free against a limit of 2 blocks with the dialog. A drive
            // that can't be read reports double.MaxValue, so it does not block.
            if (mainFrame.ISSyncDiskSpaceLimitCheck && GetFenroDorFileLocalDriveSyncSpace() < mainFrame.SyncDiskSpaceLimit)
            {
                ShowLowSyncSpaceDialogue();
                return false;
            }
            return true;
        }

        public void setFenroDorSyncConfiguredFlag()
        {
            // All three must hold: sync enabled in the settings, a saved computer id and at least
            // one synced folder; the folder count is why this runs after the list is loaded.
            MainFrame.isFenroDorSyncConfigured = DocUserConfig.document.isFenroDorSyncEnabled
                && !string.IsNullOrEmpty(DocUserConfig.document.SyncUniqueId)
                && FileUtilities.FenrodorSyncedFolderList.Count > 0;
        }

        public void SetFenroDorConfigured()
        {
            // Sets the flag and records this computer's id; the save happens in
            // saveUserNameAndSyncFlagToDocumentConfig.
            MainFrame.isFenroDorSyncConfigured = true;
            DocUserConfig.document.isFenroDorSyncEnabled = true;
            DocUserConfig.document.SyncUniqueId = Constants.SYNC_COMPUTER_UNIQUE_ID;
            saveUserNameAndSyncFlagToDocumentConfig();
        }

        /// <summary>
        /// At start: the folder list, the sync folder and the menus as the saved settings say.
        /// </summary>
        public void ConfigureSync()
        {
            try
            {
                // First, so FENRODORSYNCFOLDERPATH is set before CheckConfigFileProp builds local
                // paths from it.
                CheckAndSetSyncFolderPathIfNotExist();
                // Missing bandwidth options default to "1"; missing limits become empty strings.
                mainFrame.syncDownloadBandwidthSelectedOption = string.IsNullOrEmpty(DocUserConfig.document.syncdownloadbandwidthoption) ? "1" : DocUserConfig.document.syncdownloadbandwidthoption;
                mainFrame.syncUploadBandwidthSelectedOption = string.IsNullOrEmpty(DocUserConfig.document.syncuploadbandwidthoption) ? "1" : DocUserConfig.document.syncuploadbandwidthoption;
                mainFrame.syncDownloadLimitValue = DocUserConfig.document.syncdonwloadlimitvalue ?? string.Empty;
                mainFrame.syncUploadLimitValue = DocUserConfig.document.syncuploadlimitvalue ?? string.Empty;
                // The list is loaded before the flag, which counts its entries.
                FileUtilities.loadFenroDorSyncFolderList();
                setFenroDorSyncConfiguredFlag();
                CheckConfigFileProp();
                mainFrame.setPauseResumeSyncMenuStatus(MainFrame.isFenroDorSyncConfigured);
                // Force sync is offered only when sync is set up and not paused.
                mainFrame.setForceSyncMenuStatus(MainFrame.isFenroDorSyncConfigured && !DocUserConfig.document.pause);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync ConfigureSync " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Starts the sync client when sync is set up, signed in and not paused. A running client
        /// gets the settings again and a "resume", which has it sync now (Force Sync).
        /// </summary>
        public void StartSync()
        {
            try
            {
                // Returns quietly when sync isn't set up, the user isn't signed in, sync is paused
                // or no site is known.
                if (!MainFrame.isFenroDorSyncConfigured || Constants.loggedInState != 1 || DocUserConfig.document.pause || mainFrame.CurrentSite == null)
                {
                    return;
                }
                // A running client is not started again; it gets the settings and a "resume"
                // command instead.
                if (Helper.IsFenroDorSyncRunning())
                {
                    mainFrame.SetFenroDorSetting();
                    SocketEngine.Send("mfwtosync=resume");
                    return;
                }
                // The start time and status are set before the profile request; the client itself
                // starts later, from the response handler.
                Constants.FENRODOR_STARTSYNC_TIME = DateTime.Now;
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Starting...";
                StartFenroDorSync();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync StartSync " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Asks for the signed-in user's profile; MainFrame.OnGetProfileDateResponse then checks the
        /// account and starts FenroDorSync.exe.
        /// </summary>
        public void StartFenroDorSync()
        {
            // Marks a restart and disables the selective sync grid, which ResetSyncMenuProcess
            // enables again.
            mainFrame.restarting = true;
            mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;
            // Needs CurrentSite, which StartSync checks before calling.
            FenroDorJsonConnector connector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
            connector.GetProfileDateResponseEvent += new FenroDorJsonConnector.NotifyGetProfileDateResponseEvent(mainFrame.OnGetProfileDateResponse);
            connector.GetProfileDate(mainFrame.CurrentSite.UserPrimaryID, false, "MainFrame");
        }

        public void StartSyncAnimation()
        {
            mainFrame.SetNotificationIcon("StartSync");
            // The timer is started only when it is not already running.
            if (!mainFrame.SyncdispatcherTimer.IsEnabled)
            {
                mainFrame.SyncdispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Tells the sync client to stop: "quit" ends it, "pause" keeps it waiting.
        /// </summary>
        public void StopFenroDorSync(string task = "quit")
        {
            // The command is only sent; nothing here waits for the client to act on it.
            SocketEngine.Send("mfwtosync=" + task);
            mainFrame.SyncdispatcherTimer.Stop();
        }

        /// <summary>
        /// Stops syncing, as pause (the client waits) or fully (the client quits). True when the
        /// client is no longer running.
        /// </summary>
        public Boolean StopSync(Boolean pause = false, Boolean updateSelectiveSync = false, Boolean IsSyncSummaryCheckClose = true)
        {
            try
            {
                // The summary timer is stopped and the summary saved before ClearSyncData empties
                // the counters.
                StopFenroDorSync(pause ? "pause" : "quit");
                mainFrame.SyncSummarySaveTimer.Stop();
                SaveMangoSyncSummary();
                ClearSyncData();
                if (updateSelectiveSync)
                {
                    mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;
                }
                // A pause returns at once; only a quit waits for the process.
                if (!pause)
                {
                    // The client gets a moment to quit; one still running after that is ended.
                    for (int i = 0; i < 10 && Helper.IsFenroDorSyncRunning(); i++)
                    {
                        // Up to 10 checks 300 ms apart, about three seconds, blocking the calling
                        // thread; from StopSyncOnRequest that is the UI thread.
                        System.Threading.Thread.Sleep(300);
                    }
                    // Still running after the wait: the kill job is started and false returned,
                    // with the status text unchanged.
                    if (Helper.IsFenroDorSyncRunning())
                    {
                        mainFrame.StartKillFenroDorSyncJob();
                        return false;
                    }
                }
                // With IsSyncSummaryCheckClose false the status text is left as it was.
                if (IsSyncSummaryCheckClose)
                {
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = pause ? "Sync Paused" : "Not Syncing";
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception counts as not stopped.
                Helper.WriteToLogFile("MainFrameSync StopSync " + ex.Message, LoggingLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// The server asked to stop (sync link no longer valid): the client stops and the sync
        /// menus go off until the computer is linked again.
        /// </summary>
        public void StopSyncOnRequest()
        {
            // Everything runs on MainFrame's dispatcher, whatever thread calls this; the stop is
            // full, with the selective sync grid disabled.
            mainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                StopSync(false, true, true);
                mainFrame.setForceSyncMenuStatus(false);
                mainFrame.setPauseResumeSyncMenuStatus(false);
                mainFrame.SetNotificationIcon("Normal");
            }));
        }

        public void ResetSyncMenuProcess()
        {
            // The pause flag is cleared in the settings and on the main window, but not saved
            // here.
            DocUserConfig.document.pause = false;
            if (mainFrame.mainApplicationWindowObject != null)
            {
                mainFrame.mainApplicationWindowObject.pause = false;
            }
            // Dispatcher.Invoke waits until the menu changes are done; the header keeps the
            // leading space the other pause and resume texts use.
            mainFrame.Dispatcher.Invoke(new Action(() =>
            {
                mainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Pause Sync";
                mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = true;
                mainFrame.setForceSyncMenuStatus(true);
                mainFrame.setPauseResumeSyncMenuStatus(true);
                mainFrame.setSyncSummaryMenuStatus(true);
            }));
        }

        /// <summary>
        /// The sync status text of the sync tab and tray from the current state.
        /// </summary>
        public void updateSyncStatus()
        {
            // Checked in order: not signed in, not set up, paused; when none applies, the current
            // status text stays.
            if (Constants.loggedInState != 1)
            {
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Not Syncing. Please login to start syncing.";
            }
            else if (!MainFrame.isFenroDorSyncConfigured)
            {
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Configure Sync to start syncing";
            }
            else if (DocUserConfig.document.pause)
            {
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";
            }
            // The menu detail is refreshed in every case.
            mainFrame.FileSyncHeader.SetSyncMenuDetail();
        }

        /// <summary>
        /// Force sync of one item from Explorer: the client syncs the folder that holds it.
        /// </summary>
        public void CallForceSyncFromExplorer(string relativePath, bool Isfile)
        {
            // For a file, its folder is synced: "C:\S\FenroDorSync\Reports\a.docx" gives
            // "C:\S\FenroDorSync\Reports", and dropping the root, which ends in '\', leaves
            // "Reports".
            string folder = Isfile ? Path.GetDirectoryName(relativePath) : relativePath;
            if (folder != null && folder.StartsWith(Constants.FENRODORSYNCFOLDERPATH, StringComparison.OrdinalIgnoreCase))
            {
                folder = folder.Substring(Constants.FENRODORSYNCFOLDERPATH.Length);
            }
            // Backslashes become slashes; a path outside the root is sent whole, and a null
            // folder, as GetDirectoryName gives for a drive root, is sent as an empty string.
            mainFrame.fenrodorsyncHandler.SentToSocket("retry/", (folder ?? string.Empty).Replace('\\', '/'));
        }

        public void setFenroDorSyncFolderEmptyFlag()
        {
            // Checked again by the broadcast job every 30 days of no sync (MainFrame.setFenroDorSyncFolderEmptyFlag).
            Constants.FENRODORSYNC_ISUPTODATE = false;
        }

        #endregion Start and stop

        #region Disk space

        /// <summary>
        /// Free space in GB on the drive of the sync folder.
        /// </summary>
        public double GetFenroDorFileLocalDriveSyncSpace()
        {
            try
            {
                // With no sync root yet the default download location decides the drive;
                // "D:\Sync\FenroDorSync\" is measured on "D:\".
                string root = Path.GetPathRoot(string.IsNullOrEmpty(Constants.FENRODORSYNCFOLDERPATH) ? Constants.STR_DEFAULT_DOWNLOAD_LOCATION : Constants.FENRODORSYNCFOLDERPATH);
                return new DriveInfo(root).AvailableFreeSpace / BYTES_IN_GB;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync GetFenroDorFileLocalDriveSyncSpace " + ex.Message, LoggingLevel.Error);
                // On any error the space counts as unlimited, so the limit checks pass.
                return double.MaxValue;
            }
        }

        /// <summary>
        /// At start: when the disk is below the limit, sync pauses and says why.
        /// </summary>
        public void CheckDiskSpace()
        {
            // Only when sync is set up and the limit check is on. Pause is set in the settings but
            // not saved here, the client is told to pause and the menu offers Resume; unlike
            // CheckAllSyncCondition, no dialog is shown.
            if (MainFrame.isFenroDorSyncConfigured && mainFrame.ISSyncDiskSpaceLimitCheck && GetFenroDorFileLocalDriveSyncSpace() < mainFrame.SyncDiskSpaceLimit)
            {
                DocUserConfig.document.pause = true;
                StopFenroDorSync("pause");
                mainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Resume Sync";
                mainFrame.SetNotificationIcon("Sync Paused");
            }
        }

        public void ShowLowSyncSpaceDialogue()
        {
            // The limit is shown as it is: a limit of 2 reads "Less than 2 GB".
            ConnectorHelper.ShowMessage(string.Format("Less than {0} GB is free on the drive of your sync folder. Please make space and use 'Resume Sync' to restart syncing.", mainFrame.SyncDiskSpaceLimit),
                Constants.STR_APPLICATION_TITLE, Constants.STR_BUTTON_OK, Constants.STR_ERROR, mainFrame.mainApplicationWindowObject);
        }

        #endregion Disk space

        #region Sync summary and tray icon

        public void setSyncSymmaryScreen()
        {
            // The sync grid is made visible either way; the flag picks between the synced list
            // with its activity and the not-synced panel.
            mainFrame.gridFileSync.Visibility = Visibility.Visible;
            mainFrame.FileSyncHeader.SetSyncMenuDetail();
            if (MainFrame.isFenroDorSyncConfigured)
            {
                mainFrame.fileSyncControl.gridNotSync.Visibility = Visibility.Collapsed;
                mainFrame.fileSyncControl.gridSyncedList.Visibility = Visibility.Visible;
                mainFrame.FileSyncStatusActivity.Visibility = Visibility.Visible;
                // The activity table is built only for a set-up sync.
                mainFrame.fileSyncControl.CreateDataTable();
            }
            else
            {
                mainFrame.fileSyncControl.gridNotSync.Visibility = Visibility.Visible;
                mainFrame.fileSyncControl.gridSyncedList.Visibility = Visibility.Collapsed;
                mainFrame.FileSyncStatusActivity.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the sync tab of the main window.
        /// </summary>
        public void OpensyncSummary()
        {
            // The main window's Open handler and the sync tab handler are called directly with
            // null sender and arguments.
            if (mainFrame.mainApplicationWindowObject != null)
            {
                mainFrame.mainApplicationWindowObject.mnuOpen_Click_1(null, null);
            }
            mainFrame.headertabUserControl.imgTabSync_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// After setting up, changing or unlinking sync: the sync tab, its list and the menus.
        /// </summary>
        public void refreshAfterSyncOpration(bool isUnlinkSync = false)
        {
            if (isUnlinkSync)
            {
                // The flag is cleared before the screen is set, so the not-synced panel shows.
                MainFrame.isFenroDorSyncConfigured = false;
                mainFrame.fileSyncControl.ClearData();
            }
            setSyncSymmaryScreen();
            // The folder list and both menus then follow the flag.
            mainFrame.fileSyncControl.createSyncFolderList();
            mainFrame.setForceSyncMenuStatus(MainFrame.isFenroDorSyncConfigured);
            mainFrame.setPauseResumeSyncMenuStatus(MainFrame.isFenroDorSyncConfigured);
        }

        /// <summary>
        /// The sync tray icon: made when sync is set up, gone when it is not.
        /// </summary>
        public void SetSyncTaskBarIconVisible(bool isSyncConfigured)
        {
            // Dispatcher.Invoke waits for the change. The handler is made once and reused; hiding
            // disposes it and clears the field, so the next show makes a new one with the current
            // status as tooltip.
            mainFrame.Dispatcher.Invoke(new Action(() =>
            {
                if (isSyncConfigured)
                {
                    if (mainFrame.SyncTaskBarIconHandle == null)
                    {
                        mainFrame.SyncTaskBarIconHandle = new FenroDorSyncTaskBarIconHandler(mainFrame);
                        mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.FenroDor_SYNC_tray;
                        mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                    }
                    mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Visibility = Visibility.Visible;
                }
                else if (mainFrame.SyncTaskBarIconHandle != null)
                {
                    mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Dispose();
                    mainFrame.SyncTaskBarIconHandle = null;
                }
                // The choice goes into the settings but is not saved here.
                DocUserConfig.document.SyncTrayIconVisibility = isSyncConfigured;
            }));
        }

        /// <summary>
        /// At start: the sync tray icon when sync is set up and its folder is there.
        /// </summary>
        public void SetSyncTaskbarConfigure(bool blnpathExists)
        {
            if (!blnpathExists && MainFrame.isFenroDorSyncConfigured)
            {
                // The sync folder was gone: the client will sync it again from the server.
                CheckConfigFileProp();
            }
            // The icon shows only when sync is set up and the saved choice is visible.
            SetSyncTaskBarIconVisible(MainFrame.isFenroDorSyncConfigured && DocUserConfig.document.SyncTrayIconVisibility);
        }

        /// <summary>
        /// The sync icons follow the connection: offline while it is down.
        /// </summary>
        public void RefreshFenroDorSyncIcons(bool socketConnection)
        {
            // Nothing to do without a set-up sync or a tray icon.
            if (!MainFrame.isFenroDorSyncConfigured || mainFrame.SyncTaskBarIconHandle == null)
            {
                return;
            }
            mainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Checked again because the icon may be removed between this call and the
                // dispatcher running the action.
                if (mainFrame.SyncTaskBarIconHandle == null)
                {
                    return;
                }
                if (socketConnection)
                {
                    // Connected: the normal or the paused icon, as the pause setting says.
                    mainFrame.SetNotificationIcon(DocUserConfig.document.pause ? "Sync Paused" : "Normal");
                }
                else
                {
                    mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.Icon = Properties.Resources.FenroDor_tray_Problem;
                    mainFrame.SyncTaskBarIconHandle.MyNotifyIconSync.ToolTipText = "Not connected";
                }
            }));
        }

        #endregion Sync summary and tray icon

        #region Link and unlink

        /// <summary>
        /// Opens the folder choice of the sync setup window once sync is linked and set up.
        /// </summary>
        public void doOpenFenroDorSyncfolderActivity()
        {
            // One setup window at a time: closing clears the field so the next call makes a new
            // one, and an open one is only activated.
            if (mainFrame.syncSetupWindow == null)
            {
                mainFrame.syncSetupWindow = new FenroDorSyncSetupWindow(mainFrame);
                mainFrame.syncSetupWindow.Closed += (s, e) => mainFrame.syncSetupWindow = null;
                mainFrame.syncSetupWindow.Owner = mainFrame.mainApplicationWindowObject;
                mainFrame.syncSetupWindow.Show();
            }
            else
            {
                mainFrame.syncSetupWindow.Activate();
            }
        }

        /// <summary>
        /// Links this computer again after the server dropped the link; the answer comes to
        /// OnCallLinkSyncApiResponse.
        /// </summary>
        public void ReLinkSync()
        {
            // Set before the request; OnCallLinkSyncApiResponse clears it only when the link
            // succeeds.
            mainFrame.IsSyncIdReLinkAlreadyVisited = true;
            FenroDorJsonConnector connector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
            connector.CallLinkSyncApiResponseEvent += new FenroDorJsonConnector.NotifyCallLinkSyncApiResponseEvent(mainFrame.OnCallLinkSyncApiResponse);
            connector.CallLinkSyncApi(Constants.SYNC_COMPUTER_UNIQUE_ID, "ReLink");
        }

        private DataSet ReadResponse(object sender, out SoldaFen request)
        {
            // Empty text gives an empty DataSet, so callers can look up tables such as "error"
            // without a null check.
            request = (SoldaFen)sender;
            string response = request.requestData.strResponse;
            return string.IsNullOrEmpty(response) ? new DataSet() : request.mobjConnector.GetDataSetFromJSON(response);
        }

        /// <summary>
        /// Ends the flow with a sign-out when the answer says the domain is suspended or the user
        /// deactivated.
        /// </summary>
        private bool LogoutOnSuspended(DataSet response)
        {
            // An error table is required; MainFrame then decides whether the error means a
            // suspended domain or a deactivated user.
            if (response.Tables["error"] == null || !mainFrame.checkDomainSuspendedOrUserDeActivated(response))
            {
                return false;
            }
            mainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                // doLogout starts asynchronously through the delegate's BeginInvoke while the
                // message box shows the server's text.
                MainFrame.UpdateNotificationUIDelegate logout = mainFrame.footerUserControl.doLogout;
                logout.BeginInvoke(null, null);
                ConnectorHelper.ShowMessage(mainFrame.getErrorMessageString(response), Constants.STR_APPLICATION_TITLE, Constants.STR_BUTTON_OK, Constants.STR_ERROR, mainFrame.mainApplicationWindowObject);
            }));
            // True tells the caller to stop.
            return true;
        }

        private string ErrorText(DataSet response, string fallback)
        {
            // The first row's message of the error table, e.g. "Invalid request"; an error table
            // without rows or a message column gives the fallback too.
            if (response.Tables["error"] != null && response.Tables["error"].Columns.Contains("message") && response.Tables["error"].Rows.Count > 0)
            {
                return response.Tables["error"].Rows[0]["message"].ToString();
            }
            return fallback;
        }

        public void OnCallLinkSyncApiResponse(object sender)
        {
            SoldaFen request;
            DataSet response = ReadResponse(sender, out request);
            // The handler removed must be the same method attached in ReLinkSync,
            // mainFrame.OnCallLinkSyncApiResponse, or it stays on the connector.
            request.mobjConnector.CallLinkSyncApiResponseEvent -= mainFrame.OnCallLinkSyncApiResponse;
            if (LogoutOnSuspended(response))
            {
                return;
            }
            mainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A "sync_user" table marks success: sync is set up, saved and started.
                if (response.Tables.Contains("sync_user"))
                {
                    mainFrame.IsSyncIdReLinkAlreadyVisited = false;
                    SetFenroDorConfigured();
                    StartSync();
                }
                else
                {
                    // Otherwise the server's error text, or the fixed one, goes to
                    // MainFrame.UpdateUI.
                    mainFrame.UpdateUI(ErrorText(response, "Unable to link your computer at this time. Please try again!."));
                }
            }));
        }

        /// <summary>
        /// Linked from the sync setup: the folder choice opens.
        /// </summary>
        public void OnCallLinkSyncApiSyncSetupResponse(object sender)
        {
            SoldaFen request;
            DataSet response = ReadResponse(sender, out request);
            request.mobjConnector.CallLinkSyncApiSyncSetupResponseEvent -= mainFrame.OnCallLinkSyncApiSyncSetupResponse;
            if (LogoutOnSuspended(response))
            {
                return;
            }
            mainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (response.Tables.Contains("sync_user"))
                {
                    // On success only the computer id is recorded, without saving, and the folder
                    // choice opens; the configured flag is not set in this handler.
                    DocUserConfig.document.SyncUniqueId = Constants.SYNC_COMPUTER_UNIQUE_ID;
                    doOpenFenroDorSyncfolderActivity();
                }
                else
                {
                    ConnectorHelper.ShowMessage(ErrorText(response, "Unable to link your computer at this time. Please try again!."), Constants.STR_APPLICATION_TITLE, Constants.STR_BUTTON_OK, Constants.STR_ERROR, mainFrame.mainApplicationWindowObject);
                }
            }));
        }

        /// <summary>
        /// Unlinks this computer; the answer comes to OnCallUnLinkSyncApiResponse with the window
        /// that asked.
        /// </summary>
        public void CallUnlinkSyncAPIandUpdateUI(object windowObject)
        {
            // Stays set until unlinkSyncFolder finishes.
            mainFrame.isUnlinkButtonPressed = true;
            FenroDorJsonConnector connector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
            connector.CallUnLinkSyncApiResponseEvent += new FenroDorJsonConnector.NotifyCallUnLinkSyncApiResponseEvent(mainFrame.OnCallUnLinkSyncApiResponse);
            // OnCallUnLinkSyncApiResponse takes the owner of its error message from the request's
            // associateObject.
            connector.CallUnLinkSyncApi(Constants.SYNC_COMPUTER_UNIQUE_ID, "Unlink", windowObject);
        }

        public void UnlinkSync(object windowObject)
        {
            // Same as CallUnlinkSyncAPIandUpdateUI.
            CallUnlinkSyncAPIandUpdateUI(windowObject);
        }

        public void OnCallUnLinkSyncApiResponse(object sender)
        {
            SoldaFen request;
            DataSet response = ReadResponse(sender, out request);
            request.mobjConnector.CallUnLinkSyncApiResponseEvent -= mainFrame.OnCallUnLinkSyncApiResponse;
            if (LogoutOnSuspended(response))
            {
                return;
            }
            mainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Any error table leaves sync as it was and shows the message over the asking
                // window, or over the main window when associateObject is not a Window.
                if (response.Tables["error"] != null)
                {
                    Window owner = request.requestData.associateObject as Window ?? mainFrame.mainApplicationWindowObject;
                    ConnectorHelper.ShowMessage(ErrorText(response, "Unable to unlink your computer at this time."), Constants.STR_APPLICATION_TITLE, Constants.STR_BUTTON_OK, Constants.STR_ERROR, owner);
                    return;
                }
                unlinkSyncFolder();
            }));
        }

        public void OnCallUnLinkSyncApiReLinkResponse(object sender)
        {
            SoldaFen request;
            DataSet response = ReadResponse(sender, out request);
            request.mobjConnector.CallUnLinkSyncApiReLinkResponseEvent -= mainFrame.OnCallUnLinkSyncApiReLinkResponse;
            // Relinks unless the answer ended the session; ReLinkSync is called on the thread that
            // delivered the answer.
            if (!LogoutOnSuspended(response))
            {
                ReLinkSync();
            }
        }

        /// <summary>
        /// This computer no longer syncs: the client stops and forgets the account's sync data; the
        /// local files stay.
        /// </summary>
        public void unlinkSyncFolder()
        {
            try
            {
                // The client is stopped first; if it has to be killed, StopSync returns false and
                // the unlink goes on regardless.
                StopSync(false, true, true);
                DatabaseManager.UnLinkDB();
                // The client data and folder list go; the synced files on disk stay.
                deleteFenroDorSyncRelatedFiles();
                MainFrame.isFenroDorSyncConfigured = false;
                DocUserConfig.document.isFenroDorSyncEnabled = false;
                DocUserConfig.document.SyncUniqueId = string.Empty;
                DocUserConfig.SaveUserDocumentConfig();
                mainFrame.isUnlinkButtonPressed = false;
                // The status, tray icon and screen follow; refreshAfterSyncOpration(true) also
                // clears the flag and the sync list data.
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Configure Sync to start syncing";
                SetSyncTaskBarIconVisible(false);
                refreshAfterSyncOpration(true);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync unlinkSyncFolder " + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion Link and unlink

        #region Folders shared from the web

        /// <summary>
        /// After sign-in: folders chosen on the web for this computer and not synced yet.
        /// </summary>
        public void FetchPendingSyncFoldersAfterLogin()
        {
            // Only for a set-up sync with a known site.
            if (!MainFrame.isFenroDorSyncConfigured || mainFrame.CurrentSite == null)
            {
                return;
            }
            FenroDorJsonConnector connector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
            connector.PendingSyncFoldersResponseEvent += new FenroDorJsonConnector.NotifyPendingSyncFoldersResponseEvent(mainFrame.onGetPendingSyncFoldersList);
            connector.GetPendingSyncFoldersList();
        }

        public void onGetPendingSyncFoldersList(object sender)
        {
            SoldaFen request;
            DataSet response = ReadResponse(sender, out request);
            request.mobjConnector.PendingSyncFoldersResponseEvent -= mainFrame.onGetPendingSyncFoldersList;
            // The folders come from a "pending_sync" table, or from "folders" when there is none.
            DataTable folders = response.Tables["pending_sync"] ?? response.Tables["folders"];
            if (folders != null && folders.Rows.Count > 0)
            {
                AddFolderToSyncFromWeb("pending", folders);
            }
        }

        /// <summary>
        /// Adds folders chosen on the web to what this computer syncs.
        /// </summary>
        public void AddFolderToSyncFromWeb(string pSyncParameter, DataTable pendingFoldersFromWeb)
        {
            // Passes the confirmation as given and no root selection.
            StartUpdate(true, false, pSyncParameter, pendingFoldersFromWeb);
        }

        public void StartUpdate(bool onSuccessConfirmation, bool rooFolderSelected, string pSyncParameter, DataTable pendingFoldersFromWeb)
        {
            // Nothing happens without confirmation or without a table.
            if (!onSuccessConfirmation || pendingFoldersFromWeb == null)
            {
                return;
            }
            foreach (DataRow row in pendingFoldersFromWeb.Rows)
            {
                // Rows without a path or an id, or from a table lacking either column, are
                // skipped.
                string path = pendingFoldersFromWeb.Columns.Contains("path") ? row["path"].ToString() : string.Empty;
                string id = pendingFoldersFromWeb.Columns.Contains("id") ? row["id"].ToString() : string.Empty;
                if (path == string.Empty || id == string.Empty)
                {
                    continue;
                }
                // Paths are brought to one leading slash: "My Drive/Reports/" becomes "/My
                // Drive/Reports".
                string key = "/" + path.Trim('/');
                if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey(key))
                {
                    // The entry is added first, so CreateSyncFolderFile only makes the folder and
                    // writes its file.
                    FileUtilities.FenrodorSyncedFolderList.Add(key, new ArrayList { id, LocalPathOf(key), "0" });
                    CreateSyncFolderFile(key, id);
                }
                // Every usable row, new or already listed, is marked synced on the server, with
                // one connector a row.
                FenroDorJsonConnector connector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                connector.MarkFolderSynchedResponseEvent += new FenroDorJsonConnector.NotifyMarkFolderSynchedResponseEvent(mainFrame.OnMarkFolderSynchedResponse);
                connector.MarkFolderSynched(id);
            }
            // Saved once after the loop; starting sync and the screen refresh follow on the
            // dispatcher.
            FileUtilities.saveFenroDorSyncFolderList();
            mainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                StartSync();
                refreshAfterSyncOpration(false);
            }));
        }

        public void OnMarkFolderSynchedResponse(object sender)
        {
            SoldaFen request;
            DataSet response = ReadResponse(sender, out request);
            request.mobjConnector.MarkFolderSynchedResponseEvent -= mainFrame.OnMarkFolderSynchedResponse;
            // A failure is only logged; nothing is shown.
            if (response.Tables["error"] != null)
            {
                Helper.WriteToLogFile("MainFrameSync OnMarkFolderSynchedResponse " + ErrorText(response, string.Empty), LoggingLevel.Error);
            }
        }

        #endregion Folders shared from the web

        /// <summary>
        /// The link of a synced item asked for from Explorer: opened in the browser, or copied.
        /// </summary>
        public void OnGetMLinkResponse(object sender)
        {
            SoldaFen request;
            DataSet response = ReadResponse(sender, out request);
            request.mobjConnector.getMLinkResponseEvent -= mainFrame.OnGetMLinkResponse;
            // The request's updateUI flag picks the action, true opening the link and false
            // copying it; it is read before dispatching.
            bool openLink = request.requestData.updateUI;
            mainFrame.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataTable file = response.Tables["file"];
                // The answer needs a "file" table with an "mlink" column and a row; otherwise the
                // server's error text or a fixed one shows.
                if (file == null || !file.Columns.Contains("mlink") || file.Rows.Count == 0)
                {
                    ConnectorHelper.ShowMessage(ErrorText(response, "The link is not available for this item."), Constants.STR_APPLICATION_TITLE, Constants.STR_BUTTON_OK, Constants.STR_ERROR, mainFrame.mainApplicationWindowObject);
                    return;
                }
                string link = file.Rows[0]["mlink"].ToString();
                if (openLink)
                {
                    Helper.LaunchURLInDefaultBrowser(link);
                }
                else
                {
                    // Runs on the dispatcher thread, where the WPF clipboard can be used; the note
                    // is then shown and MessageGridHideTimer started.
                    Clipboard.SetText(link);
                    mainFrame.txtMessage.Text = "Link copied to the clipboard.";
                    mainFrame.gridMessage.Visibility = Visibility.Visible;
                    mainFrame.MessageGridHideTimer.Start();
                }
            }));
        }

        private static void DeleteFile(string path)
        {
            // A missing file is passed over and a failure only logged, so the cleanup that calls
            // this goes on with the next file.
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrameSync DeleteFile " + path + " " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
