/*
 * Renames the local copy of a synced folder after the server reports a new path, and carries the
 * rename into every stored copy of the old path. StartRenameProcess looks the server key up in
 * FileUtilities.FenrodorSyncedFolderList and asks the server for the folder's details.
 * OnDocumentInfoResponse receives the answer and, on the main frame's dispatcher, stops sync and
 * moves directories level by level. It then rewrites MangoSync.cfg, the sync summary, the database
 * and the folder dictionary, and restarts sync. The two Spilt fields are scratch prefixes shared
 * by these passes; each pass starts with ResetSpiltPath and extends them one segment per loop
 * step.
 */
using DorteVan;
using SeldaTra;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace DorteVan.HelperClasses
{
    class RenameSyncRootFolderHandler
    {
        MainFrame MainFrameControl;
        /// <summary>
        /// Key into FileUtilities.FenrodorSyncedFolderList; its entry holds the folder ID at index
        /// 0 and the local folder path at index 1.
        /// </summary>
        String serverKeyPath = string.Empty;
        string fenroDorConfigPath = string.Empty;
        /// <summary>
        /// Name the folder-list file is moved to while directories are moved. It is moved back
        /// afterwards, or by the failure handler if a step throws.
        /// </summary>
        string fenroDorConfigPath_TempRename = string.Empty;
        /// <summary>
        /// Running prefixes built one segment per loop step in OnDocumentInfoResponse. Whether they
        /// are absolute backslash paths or relative slash paths depends on the pass that last reset
        /// them.
        /// </summary>
        String SpiltNewFolderPath = string.Empty;
        String SpiltOldFolderPath = string.Empty;
        String NewPath = string.Empty;

        public RenameSyncRootFolderHandler(string key, MainFrame MainFrameControl)
        {
            this.MainFrameControl = MainFrameControl;
            this.serverKeyPath = key;
            // Only the escaped apostrophe followed by "s" is unescaped. Other "&apos;" sequences
            // stay in the key.
            serverKeyPath = serverKeyPath.Replace("&apos;s", "'s");
            fenroDorConfigPath = Helper.GetFenroDorSyncFolderListFile(false);
            fenroDorConfigPath_TempRename = System.IO.Path.Combine(Constants.FENRODOR_APPDATA_PATH, @"FenroDor for Windows\FenroDorSyncFolderDictionary_temp.xml"); ;

            // Trimmed so that appending one separator and a name gives a single separator, e.g. a
            // root "C:\Sync\" becomes "C:\Sync" and then "C:\Sync\A".
            ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Only sends the lookup; the rename itself runs later in OnDocumentInfoResponse, so the
        /// returned false says nothing about the outcome. A missing key, a null entry or a folder
        /// no longer on disk sends no request. An entry with fewer than two items throws here and
        /// is logged.
        /// </summary>
        public bool StartRenameProcess()
        {
            try
            {
                String OldFolderPath = string.Empty;
                String FolderID = string.Empty;
                if (FileUtilities.FenrodorSyncedFolderList != null && FileUtilities.FenrodorSyncedFolderList.ContainsKey(serverKeyPath))
                {
                    System.Collections.ArrayList FolderArray = FileUtilities.FenrodorSyncedFolderList[serverKeyPath];
                    if (FolderArray != null)
                    {
                        FolderID = FolderArray[0].ToString();
                        OldFolderPath = FolderArray[1].ToString();
                    }
                    if (OldFolderPath != string.Empty && FolderID != string.Empty && Directory.Exists(OldFolderPath))
                    {
                        GetFolderDetailFromServer(FolderID, OldFolderPath);
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("StartRenameProcess " + e.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }
        /// <summary>
        /// Accepts a path only if it is built on the sync root, has no segment made solely of dots
        /// and spaces, and still lies under the root once fully resolved. Any exception gives
        /// false, for example a path shorter than the root making Substring throw. Example:
        /// "C:\Sync\A\..\B" is refused for its ".." segment even though it would resolve inside.
        /// </summary>
        private static bool IsInsideSyncRoot(string folderPath)
        {
            try
            {
                // Exactly one trailing separator keeps a sibling such as "C:\SyncOther" from
                // passing the StartsWith test against "C:\Sync".
                string root = Path.GetFullPath(Constants.FENRODORSYNCFOLDERPATH).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string relative = folderPath.Substring(Constants.FENRODORSYNCFOLDERPATH.Length);
                // Segments like ".." point elsewhere once resolved, and Windows trims trailing
                // dots and spaces from names, so every such segment is refused before resolution.
                if (relative.Split(new char[] { '\\', '/' }).Any(s => s.Length > 0 && s.Trim('.', ' ').Length == 0))
                {
                    return false;
                }
                return Path.GetFullPath(folderPath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces oldPath only as a whole path: a separator, a character that no name holds (the
        /// end of an XML value or of a config line) or the end of the text must follow it, so "A"
        /// leaves a sibling "AB" or a file "A.txt" alone. lead, when given, must match just before it.
        /// </summary>
        private static string ReplaceWholePath(string text, string oldPath, string newPath, string lead = "")
        {
            // The MatchEvaluator hands back newPath as literal text, so a "$" in a folder name is
            // not read as a substitution. The lookahead checks the next character without
            // consuming it.
            return Regex.Replace(text, lead + Regex.Escape(oldPath) + @"(?=[\\/<>:""|?*\r\n]|$)", m => newPath);
        }

        /// <summary>
        /// Both prefixes start from the same value, so at any level they differ only if a name up
        /// to that level changed.
        /// </summary>
        public void ResetSpiltPath(String resetPath)
        {
            SpiltNewFolderPath = resetPath;
            SpiltOldFolderPath = resetPath;
        }

        /// <summary>
        /// Errors are logged and swallowed, so one failed level does not stop the remaining levels
        /// or the restart of sync.
        /// </summary>
        public void RenameRootFolderHadlerForDBTable(string FolderPath, string OldFilename, string RenameNewFilename)
        {
            try
            {
                DatabaseManager.RenameFolderPathProcessForDB(FolderPath, OldFilename, RenameNewFilename);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("RenameRootFolderHadlerForDBTable " + e.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Subscribes OnDocumentInfoResponse before sending the request, so the answer reaches that
        /// handler. The handler takes the old path from requestData.associateObject. The returned
        /// empty string carries no result, and the folder ID "R" is sent as "MYDRIVE".
        /// </summary>
        public String GetFolderDetailFromServer(String pFolderID, String OldFolderPath)
        {
            try
            {
                string output = string.Empty;
                FenroDorJsonConnector lJsonConnector = new FenroDorJsonConnector(this.MainFrameControl.CurrentSite.URL);
                lJsonConnector.GetDocumentInfoResponseEvent += new FenroDorJsonConnector.NotifyGetDocumentInfoResponseEvent(OnDocumentInfoResponse);
                string FolderID = pFolderID;
                if (pFolderID == "R")
                {
                    FolderID = "MYDRIVE";
                }
                lJsonConnector.getDocumentInfoList(FolderID, OldFolderPath);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("GetFolderDetailFromServer " + e.Message, LoggingLevel.Error, null, true);
            }
            return string.Empty;
        }

        /// <summary>
        /// The summary is saved on the calling thread. Everything else is queued to the main
        /// frame's dispatcher at Background priority, so the moves, file rewrites and table rebuild
        /// run there.
        /// </summary>
        public void OnDocumentInfoResponse(object sender)
        {
            Helper.WriteToLogFile("calling SaveMangoSyncSummary----1", LoggingLevel.Info, null, false);
            this.MainFrameControl.SaveMangoSyncSummary();

            MainFrameControl.Dispatcher.BeginInvoke(
            (Action)delegate ()
            {
                SoldaFen soldaFenObject = (SoldaFen)sender;
                soldaFenObject.mobjConnector.DocumentInfoResponseEvent -= new FenroDorJsonConnector.NotifyDocumentInfoResponseEvent(OnDocumentInfoResponse);
                string lResponse = soldaFenObject.requestData.strResponse;

                System.Data.DataSet lDataSet = null;
                string newfolderpath = string.Empty;
                string OldFolder = (String)(soldaFenObject.requestData.associateObject);

                if (lResponse != string.Empty)
                {
                    lDataSet = soldaFenObject.mobjConnector.GetDataSetFromJSON(lResponse);

                    if (lDataSet != null && lDataSet.Tables["file"] != null)
                    {
                        System.Data.DataTable dtable = lDataSet.Tables["file"];
                        // Each row overwrites newfolderpath, so with several rows the last row's
                        // path wins. An empty response or no "file" rows leave it empty, and
                        // nothing is renamed.
                        for (int i = 0; i < dtable.Rows.Count; i++)
                        {
                            newfolderpath = dtable.Rows[i]["path"].ToString();
                        }
                    }
                }

                if (newfolderpath != string.Empty)
                {
                    try
                    {
                        newfolderpath = (Constants.FENRODORSYNCFOLDERPATH + newfolderpath).Replace('/', '\\');

                        // Nothing happens unless the path changed and still lies under the sync
                        // root. Sync and the broadcast timer are stopped first, so no transfer
                        // touches the folders while they move.
                        if (newfolderpath != OldFolder && IsInsideSyncRoot(newfolderpath))
                        {
                            bool StopSyncStatus = MainFrameControl.StopSync(false, false, false);
                            MainFrame.mBroadcastTimer.Stop();

                            if (StopSyncStatus)
                            {
                                // Stripping the root and splitting gives one name per level, e.g.
                                // old "\A\B" becomes ["A","B"] and new "\X\B" becomes ["X","B"].
                                String ClearnewFolderPath = System.IO.Path.DirectorySeparatorChar + newfolderpath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                                String ClearOldFolderPath = System.IO.Path.DirectorySeparatorChar + OldFolder.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                                String[] newFolderArray = ClearnewFolderPath.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                                String[] OldFolderArray = ClearOldFolderPath.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                                if (Directory.Exists(OldFolder))
                                {
                                    // The folder-list file stays set aside while directories move.
                                    // If anything below throws, the catch at the end moves it
                                    // back.
                                    File.Move(fenroDorConfigPath, fenroDorConfigPath_TempRename);
                                    ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));

                                    // Each old name is looked up under the parent already renamed
                                    // at the previous level. Tracing the example with root
                                    // C:\Sync: level 0 moves C:\Sync\A to C:\Sync\X; level 1
                                    // compares C:\Sync\X\B with itself and skips. Both arrays are
                                    // indexed up to the new path's segment count, so an old path
                                    // with fewer segments throws into the catch.
                                    for (var i = 0; i < newFolderArray.Length; i++)
                                    {
                                        SpiltOldFolderPath = SpiltNewFolderPath + System.IO.Path.DirectorySeparatorChar + OldFolderArray[i];
                                        SpiltNewFolderPath = SpiltNewFolderPath + System.IO.Path.DirectorySeparatorChar + newFolderArray[i];

                                        // A move happens only when the names differ, the target is
                                        // free and the source still exists, so a level already
                                        // moved is skipped.
                                        if (SpiltOldFolderPath != SpiltNewFolderPath && !System.IO.Directory.Exists(SpiltNewFolderPath) && System.IO.Directory.Exists(SpiltOldFolderPath))
                                        {
                                            Directory.Move(SpiltOldFolderPath, SpiltNewFolderPath);
                                        }

                                    }
                                    File.Move(fenroDorConfigPath_TempRename, fenroDorConfigPath);
                                }


                                ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));
                                String lsyncConfigPath = System.IO.Path.Combine(Helper.GetBelveTecApplicationDataPath(), @"MangoSync.cfg");
                                if (File.Exists(lsyncConfigPath))
                                {
                                    // Here the old prefix grows from old names only, so each level
                                    // replaces that depth's complete old path, e.g. C:\Sync\A and
                                    // then C:\Sync\A\B. Because a whole-path match also covers
                                    // what follows a separator, level 0 already rewrites
                                    // "C:\Sync\A\B". The file is re-read and rewritten at each
                                    // level.
                                    for (var i = 0; i < newFolderArray.Length; i++)
                                    {
                                        SpiltNewFolderPath = SpiltNewFolderPath + System.IO.Path.DirectorySeparatorChar + newFolderArray[i];
                                        SpiltOldFolderPath = SpiltOldFolderPath + System.IO.Path.DirectorySeparatorChar + OldFolderArray[i];

                                        if (SpiltOldFolderPath != SpiltNewFolderPath)
                                        {
                                            string text = File.ReadAllText(lsyncConfigPath);
                                            text = ReplaceWholePath(text, SpiltOldFolderPath, SpiltNewFolderPath);
                                            File.WriteAllText(lsyncConfigPath, text);
                                        }
                                    }
                                }

                                ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));
                                if (File.Exists(Helper.GetMangoSyncSummaryPath(false)))
                                {
                                    // The same absolute backslash replacement as for
                                    // MangoSync.cfg, applied to the sync summary file.
                                    for (var i = 0; i < newFolderArray.Length; i++)
                                    {
                                        SpiltNewFolderPath = SpiltNewFolderPath + System.IO.Path.DirectorySeparatorChar + newFolderArray[i];
                                        SpiltOldFolderPath = SpiltOldFolderPath + System.IO.Path.DirectorySeparatorChar + OldFolderArray[i];

                                        if (SpiltOldFolderPath != SpiltNewFolderPath)
                                        {
                                            File.WriteAllText(Helper.GetMangoSyncSummaryPath(false), ReplaceWholePath(File.ReadAllText(Helper.GetMangoSyncSummaryPath(false)), SpiltOldFolderPath, SpiltNewFolderPath));
                                        }
                                    }

                                    ResetSpiltPath(string.Empty);
                                    // Second pass: the same prefixes as relative forward-slash
                                    // paths with no leading slash, e.g. "A/B" to "X/Y", where they
                                    // start an XML value.
                                    for (var i = 0; i < newFolderArray.Length; i++)
                                    {

                                        // Level 0 has no leading slash, so the first name stands
                                        // alone and later levels join with "/".
                                        if (i == 0)
                                        {
                                            SpiltNewFolderPath = newFolderArray[i];
                                            SpiltOldFolderPath = OldFolderArray[i];
                                        }
                                        else
                                        {
                                            SpiltNewFolderPath = SpiltNewFolderPath + "/" + newFolderArray[i];
                                            SpiltOldFolderPath = SpiltOldFolderPath + "/" + OldFolderArray[i];
                                        }

                                        if (SpiltOldFolderPath != SpiltNewFolderPath)
                                        {
                                            File.WriteAllText(Helper.GetMangoSyncSummaryPath(false), ReplaceWholePath(File.ReadAllText(Helper.GetMangoSyncSummaryPath(false)), SpiltOldFolderPath, SpiltNewFolderPath, "(?<=>)"));

                                        }
                                    }

                                    // The in-memory activity table is replaced by a fresh read of
                                    // the rewritten summary file, and the sync grid's table is
                                    // rebuilt from it.
                                    Constants.FENRODORSYNC_ACTIVITY.Clear();
                                    //to get changes from base config file.
                                    Constants.FENRODORSYNC_ACTIVITY = DataTable_ExportImport.GetDataSourceFromFile(Helper.GetMangoSyncSummaryPath(false));
                                    MainFrameControl.fileSyncControl.CreateDataTable();

                                }
                                ResetSpiltPath(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar));

                                // The database gets each level's absolute old and new path in
                                // turn, with the old path passed as both the folder and the old
                                // name.
                                for (var i = 0; i < newFolderArray.Length; i++)
                                {
                                    SpiltNewFolderPath = SpiltNewFolderPath + System.IO.Path.DirectorySeparatorChar + newFolderArray[i];
                                    SpiltOldFolderPath = SpiltOldFolderPath + System.IO.Path.DirectorySeparatorChar + OldFolderArray[i];

                                    if (SpiltOldFolderPath != SpiltNewFolderPath)
                                    {
                                        //Old DataBase Reset
                                        RenameRootFolderHadlerForDBTable(SpiltOldFolderPath, SpiltOldFolderPath, SpiltNewFolderPath);
                                    }
                                }
                                String strFenroDorSyncFolderDictionaryOldPath = string.Empty;
                                String strFenroDorSyncFolderDictionaryNewPath = string.Empty;
                                ResetSpiltPath(string.Empty);
                                // Keys are relative forward-slash paths with a leading slash
                                // ("/A/B"). Element 1 is rewritten with backslash relative paths
                                // ("\A\B") just after the sync root.
                                for (var i = 0; i < newFolderArray.Length; i++)
                                {
                                    SpiltNewFolderPath = SpiltNewFolderPath + "/" + newFolderArray[i];
                                    SpiltOldFolderPath = SpiltOldFolderPath + "/" + OldFolderArray[i];

                                    strFenroDorSyncFolderDictionaryOldPath = strFenroDorSyncFolderDictionaryOldPath + System.IO.Path.DirectorySeparatorChar + OldFolderArray[i];
                                    strFenroDorSyncFolderDictionaryNewPath = strFenroDorSyncFolderDictionaryNewPath + System.IO.Path.DirectorySeparatorChar + newFolderArray[i];

                                    if (SpiltOldFolderPath != SpiltNewFolderPath)
                                    {
                                        // The keys are copied first because entries are removed
                                        // and re-added inside the loop. The "^" lead limits the
                                        // key change to the key's start. The element-1 change
                                        // applies only right after the sync root, matched
                                        // case-insensitively. Example: key "/A/B" becomes "/X/B",
                                        // and "C:\Sync\A\B" becomes "C:\Sync\X\B".
                                        String[] KeysToModifly = FileUtilities.FenrodorSyncedFolderList.Keys.ToArray();
                                        foreach (String items in KeysToModifly)
                                        {
                                            System.Collections.ArrayList subFileObjPath1 = FileUtilities.FenrodorSyncedFolderList[items];
                                            FileUtilities.FenrodorSyncedFolderList.Remove(items);
                                            String modifiedKey = ReplaceWholePath(items, SpiltOldFolderPath, SpiltNewFolderPath, "^");
                                            String modifiedFilePath = subFileObjPath1[1].ToString();
                                            modifiedFilePath = ReplaceWholePath(modifiedFilePath, strFenroDorSyncFolderDictionaryOldPath, strFenroDorSyncFolderDictionaryNewPath, "(?<=^(?i:" + Regex.Escape(Constants.FENRODORSYNCFOLDERPATH.TrimEnd(System.IO.Path.DirectorySeparatorChar)) + "))");
                                            subFileObjPath1[1] = modifiedFilePath;
                                            FileUtilities.FenrodorSyncedFolderList.Add(modifiedKey, subFileObjPath1);
                                        }
                                    }
                                }
                                // The rewritten dictionary is saved and the sync menu refreshed
                                // before sync restarts.
                                FileUtilities.saveFenroDorSyncFolderList();
                                MainFrameControl.ResetSyncMenuProcess();

                                //Please don't place /folders otherwise files delete issue
                                try
                                {
                                    // Failures here are logged in their own try, so the restart
                                    // below still runs.
                                    if (Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders"))
                                    {
                                        Directory.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders", true);
                                    }
                                }
                                catch (Exception e)
                                {
                                    Helper.WriteToLogFile("StartRenameProcess Change in FENRODORSYNC_CONFIG_FOLDER_PATH" + e.Message, LoggingLevel.Error, null, true);
                                }

                                MainFrameControl.StartSync();
                                MainFrame.mBroadcastTimer.Start();
                            }
                            else
                            {
                                // Sync could not be stopped, so nothing was renamed; sync and the
                                // timer are simply restarted.
                                MainFrameControl.StartSync();
                                MainFrame.mBroadcastTimer.Start();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // After any failure above, the folder-list file is restored if it is still
                        // set aside. Sync and the timer are then restarted through a blocking
                        // dispatcher call.
                        if (File.Exists(fenroDorConfigPath_TempRename))
                        {
                            File.Move(fenroDorConfigPath_TempRename, fenroDorConfigPath);
                        }

                        Helper.WriteToLogFile("StartRenameProcess Actual Stopsync/StartSync If loop Failed " + e.Message, LoggingLevel.Error, null, true);

                        MainFrameControl.Dispatcher.Invoke((MainFrame.UpdateDelegate)(() =>
                        {
                            MainFrameControl.StartSync();
                            MainFrame.mBroadcastTimer.Start();
                        }));
                    }
                }
                // Runs after the try, whether the rename completed, was skipped or failed inside
                // it.
                soldaFenObject.nullifySoldaFenDataObject(soldaFenObject);

            }, System.Windows.Threading.DispatcherPriority.Background);

        }
    }
}
