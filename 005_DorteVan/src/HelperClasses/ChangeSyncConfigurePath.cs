/*
 * Moves the FenroDorSync data folder to a location the user picks, rewrites the stored references
 * to the old path and restarts the application. StartChangeSyncConfigurePath drives the sequence:
 * it stops syncing, parks the folder-list file under a temporary name and calls FileCopyOrMove to
 * relocate the data. On success it rewrites the database, the folder-list file, the in-memory
 * folder list and the summary file, then saves settings and relaunches. A failed move or an
 * exception ends in ResetIfMoveFailed, which restores the parked file and restarts sync. UI work
 * goes through the main frame's Dispatcher, so the sequence can run on a worker thread.
 */
namespace DorteVan.HelperClasses
{
    using DorteVan.WPFWindow;
    using SeldaTra;
    using System;
    using System.Collections;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    internal class ChangeSyncConfigurePath
    {
        /// <summary>
        /// Supplies the Dispatcher for UI calls and the sync stop/start operations used before and
        /// after the move.
        /// </summary>
        private MainFrame MainFrameControl;

        /// <summary>
        /// NewconfigurePath starts as the folder the user chose and gets "\FenroDorSync\" appended
        /// once sync has stopped; OLDconfigurePath is the current sync folder, read from Constants
        /// at construction.
        /// </summary>
        private string NewconfigurePath = string.Empty;
        private string OLDconfigurePath = string.Empty;

        /// <summary>
        /// Real location of the sync folder-list file and the temporary name it is moved to during
        /// relocation; both stay empty until the move starts, so ResetIfMoveFailed finds nothing to
        /// restore before then.
        /// </summary>
        private string fenroDorConfigPath = string.Empty;
        private string fenroDorConfigPath_TempRename = string.Empty;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// The old path is captured here, so a change to Constants.FENRODORSYNCFOLDERPATH between
        /// construction and StartChangeSyncConfigurePath is not seen.
        /// </summary>
        public ChangeSyncConfigurePath(string NewconfigurePath, MainFrame MainFrameControl)
        {
            this.NewconfigurePath = NewconfigurePath;
            this.OLDconfigurePath = Constants.FENRODORSYNCFOLDERPATH;
            this.MainFrameControl = MainFrameControl;
        }

        public void StartChangeSyncConfigurePath()
        {
            bool isFolderMoved = false;
            string tmpPath = NewconfigurePath;
            try
            {
                // The move proceeds only if sync stopped; otherwise the else branch shows the
                // failure message and restarts sync and the broadcast timer.
                bool isSyncStoped = MainFrameControl.StopSync(false, false, false);
                Constants.IsInSyncMoveFolderProcess = true;
                // The broadcast timer is stopped on the UI thread before the StopSync result is
                // checked, so both branches must restart it.
                MainFrameControl.Dispatcher.Invoke(delegate()
                {
                    MainFrame.mBroadcastTimer.Stop();
                });
                if (isSyncStoped)
                {
                    // tmpPath keeps the chosen parent folder for USERFOLDERPATH; choosing D:\Data
                    // makes NewconfigurePath D:\Data\FenroDorSync\.
                    tmpPath = NewconfigurePath;
                    this.NewconfigurePath = NewconfigurePath + @"\FenroDorSync\";
                    this.fenroDorConfigPath = Helper.GetFenroDorSyncFolderListFile(false);
                    this.fenroDorConfigPath_TempRename = Path.Combine(Constants.FENRODOR_APPDATA_PATH, "FenroDor for Windows\\FenroDorSyncFolderDictionary_temp.xml");
                    // The folder-list file stays under its temporary name for the whole move and
                    // is moved back only after FileCopyOrMove succeeds, or by ResetIfMoveFailed.
                    File.Move(fenroDorConfigPath, fenroDorConfigPath_TempRename);

                    // FileCopyOrMove shows its own messages and calls ResetIfMoveFailed before
                    // returning false, so nothing more is done here on failure.
                    if (FileCopyOrMove())
                    {
                        // Set before the rewrites so the catch block knows the data already sits
                        // at the new path even if a later step throws.
                        isFolderMoved = true;
                        File.Move(fenroDorConfigPath_TempRename, fenroDorConfigPath);
                        char[] charsToTrim = { '\\' };
                        // Each path store is rewritten with both the trimmed and untrimmed forms,
                        // so references written with or without a trailing backslash are updated.
                        DatabaseManager.ChangeConfigPathProcessForDB(OLDconfigurePath.TrimEnd(charsToTrim), OLDconfigurePath.TrimEnd(charsToTrim), NewconfigurePath.TrimEnd(charsToTrim));
                        DatabaseManager.ChangeConfigPathProcessForDB(OLDconfigurePath, OLDconfigurePath, NewconfigurePath);
                        if (File.Exists(fenroDorConfigPath))
                        {
                            File.WriteAllText(fenroDorConfigPath, File.ReadAllText(fenroDorConfigPath).Replace(OLDconfigurePath.TrimEnd(charsToTrim), NewconfigurePath.TrimEnd(charsToTrim)));
                            File.WriteAllText(fenroDorConfigPath, File.ReadAllText(fenroDorConfigPath).Replace(OLDconfigurePath, NewconfigurePath));
                        }

                        // Index 1 of each folder entry holds its local path; the keys are copied
                        // to an array so entries can be written back while looping. An entry with
                        // fewer than two items throws into the outer catch.
                        if (FileUtilities.FenrodorSyncedFolderList != null && FileUtilities.FenrodorSyncedFolderList.Count > 0)
                        {
                            string[] keyList = FileUtilities.FenrodorSyncedFolderList.Keys.ToArray();
                            foreach (string key in keyList)
                            {
                                ArrayList lstItems = FileUtilities.FenrodorSyncedFolderList[key];
                                string strPath = lstItems[1].ToString();
                                strPath = strPath.Replace(OLDconfigurePath, NewconfigurePath);
                                strPath = strPath.Replace(OLDconfigurePath.TrimEnd(charsToTrim), NewconfigurePath.TrimEnd(charsToTrim));
                                lstItems[1] = strPath;
                                FileUtilities.FenrodorSyncedFolderList[key] = lstItems;
                            }

                            // Persists the rewritten list and refreshes the sync menu; this runs
                            // only when the list has entries.
                            FileUtilities.saveFenroDorSyncFolderList();
                            MainFrameControl.ResetSyncMenuProcess();
                        }

                        string strFilePath = Helper.GetMangoSyncSummaryPath(false);
                        if (File.Exists(strFilePath))
                        {
                            File.WriteAllText(strFilePath, File.ReadAllText(strFilePath).Replace(this.OLDconfigurePath.TrimEnd(charsToTrim), this.NewconfigurePath.TrimEnd(charsToTrim)));

                            File.WriteAllText(strFilePath, File.ReadAllText(strFilePath).Replace(this.OLDconfigurePath, this.NewconfigurePath));
                        }

                        if (File.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + @"\owncloud.cfg"))
                        {
                            File.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + @"\owncloud.cfg");
                        }

                        if (Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + @"\folders"))
                        {
                            Directory.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + @"\folders", true);
                        }

                        // The globals and the saved user config switch to the new paths only after
                        // all stored files have been rewritten.
                        Constants.FENRODORSYNCFOLDERPATH = NewconfigurePath;
                        Constants.USERFOLDERPATH = tmpPath;

                        DocUserConfig.document.syncDonwloadFolder = Constants.USERFOLDERPATH;
                        DocUserConfig.SaveUserDocumentConfig();

                        // SaveRuntimeData runs on the UI thread; the restart happens only when it
                        // returns true, otherwise the app keeps running with the new paths.
                        bool IsExitDone = false;
                        MainFrameControl.Dispatcher.Invoke(delegate()
                        {
                            IsExitDone = MainFrameControl.mainApplicationWindowObject.SaveRuntimeData();
                        });

                        if (IsExitDone)
                        {
                            // The restart runs on its own STA thread: it has the UI thread shut
                            // the application down, waits 3000 ms, then starts DorteVan.exe, whose
                            // path is made by swapping the file name in
                            // STR_LAUNCH_APPLICATION_PATH.
                            ThreadStart method = delegate()
                            {
                                MainFrameControl.Dispatcher.Invoke(delegate()
                                {
                                    Application.Current.Shutdown();
                                });

                                Thread.Sleep(3000);

                                string strDorteVanExe = Constants.STR_LAUNCH_APPLICATION_PATH.Replace("Launch Application.exe", "DorteVan.exe");
                                Helper.WriteToLogFile("Inside StartChangeSyncConfigurePath ::  " + strDorteVanExe, LoggingLevel.Error, null, false);
                                Helper.StartProcess(strDorteVanExe, string.Empty, false, false);
                            };

                            Thread RestartThread = new Thread(method);
                            RestartThread.SetApartmentState(ApartmentState.STA);
                            RestartThread.Start();
                        }
                    }
                }
                else
                {
                    ShowMoveFailedMessage();
                    MainFrameControl.Dispatcher.Invoke(delegate()
                    {
                        MainFrameControl.StartSync();
                        MainFrame.mBroadcastTimer.Start();
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception after the start lands here; ResetIfMoveFailed then restores the
                // parked file if it is still under its temporary name and restarts sync.
                ShowMoveFailedMessage();
                Helper.WriteToLogFile("StartChangeSyncConfigurePath " + ex.Message, LoggingLevel.Error);
                if (isFolderMoved)
                {
                    // The data already lives at the new location, so the globals follow it.
                    Constants.FENRODORSYNCFOLDERPATH = NewconfigurePath;
                    Constants.USERFOLDERPATH = tmpPath;
                    DocUserConfig.document.syncDonwloadFolder = Constants.USERFOLDERPATH;
                    DocUserConfig.SaveUserDocumentConfig();
                }

                this.ResetIfMoveFailed();
            }
        }

        /// <summary>
        /// Moves the folder-list file back from its temporary name when it is still there, then
        /// restarts sync and the broadcast timer on the UI thread.
        /// </summary>
        public void ResetIfMoveFailed()
        {
            if (File.Exists(fenroDorConfigPath_TempRename))
            {
                File.Move(fenroDorConfigPath_TempRename, fenroDorConfigPath);
            }

            MainFrameControl.Dispatcher.Invoke(delegate()
            {
                MainFrameControl.StartSync();
                MainFrame.mBroadcastTimer.Start();
            });
        }

        /// <summary>
        /// The message is shown only while the preferences window is open, because that window is
        /// its owner; otherwise nothing is shown.
        /// </summary>
        public void ShowMoveFailedMessage()
        {
            MainFrameControl.Dispatcher.Invoke(delegate()
            {
                if (UC_FooterControl.preferenceWindow != null)
                {
                    ConnectorHelper.ShowMessage("Some files can't be moved at this moment. Please select a new location or close some open files/folders and try again later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Exclamation", UC_FooterControl.preferenceWindow, string.Empty, false, false);
                }
            });
        }

        public bool FileCopyOrMove()
        {
            SyncMovePogress syncpogress = null;
            try
            {
                if (Path.GetPathRoot(OLDconfigurePath) == Path.GetPathRoot(NewconfigurePath))
                {
                    try
                    {
                        // Directory.Move fails if the target already exists or a file is in use;
                        // the catch shows its own message and falls through to ResetIfMoveFailed
                        // and false.
                        Directory.Move(OLDconfigurePath, NewconfigurePath);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile(" Directory.Move -  StartChangeSyncConfigurePath" + OLDconfigurePath + "--" + ex.Message, LoggingLevel.Error);
                        MainFrameControl.Dispatcher.Invoke(delegate()
                        {
                            if (UC_FooterControl.preferenceWindow != null)
                            {
                                ConnectorHelper.ShowMessage("Some files can't be moved at this moment. Please select a new location or close some open files/folders and try again later.", "Error moving FenroDorSync folder", "OK", "Exclamation", UC_FooterControl.preferenceWindow, string.Empty, false, false);
                            }
                        });
                    }
                }
                else
                {
                    // Destination folders are created first by swapping the old prefix for the new
                    // one in each path, so every File.Copy below finds its target folder.
                    foreach (string dirPath in Directory.GetDirectories(OLDconfigurePath, "*", SearchOption.AllDirectories))
                    {
                        Directory.CreateDirectory(dirPath.Replace(OLDconfigurePath, NewconfigurePath));
                    }

                    int count = 0;
                    // The progress window is created on the UI thread with the file count as its
                    // total and owned by the preferences window.
                    MainFrameControl.Dispatcher.Invoke(delegate()
                    {
                        string[] files = Directory.GetFiles(OLDconfigurePath, "*.*", SearchOption.AllDirectories);
                        int total = 0;
                        if (files != null)
                        {
                            total = files.Length;
                        }

                        syncpogress = new SyncMovePogress(total);
                        syncpogress.Topmost = true;
                        syncpogress.Activate();
                        syncpogress.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        syncpogress.Owner = UC_FooterControl.preferenceWindow;
                        syncpogress.Show();
                    });

                    foreach (string filename in Directory.GetFiles(OLDconfigurePath, "*.*", SearchOption.AllDirectories))
                    {
                        // The shown count is taken before the increment, so for 3 files the bar
                        // reads 0, 1 and 2 during the copies and the final SetText shows 3.
                        MainFrameControl.Dispatcher.Invoke(delegate()
                        {
                            if (syncpogress != null)
                            {
                                syncpogress.SetText((count).ToString(), false);
                                syncpogress.prgBarStatus1.Value = count++;
                            }
                        });

                        // Files already present at the target are overwritten.
                        File.Copy(filename, filename.Replace(OLDconfigurePath, NewconfigurePath), true);
                    }

                    try
                    {
                        MainFrameControl.Dispatcher.Invoke(delegate()
                        {
                            if (syncpogress != null)
                            {
                                syncpogress.SetText((count).ToString(), true);
                            }
                        });
                        // A failed source deletion still counts as success: the files are already
                        // copied, so the user is only told to remove the old folder by hand.
                        Directory.Delete(OLDconfigurePath, true);
                    }
                    catch (Exception dirDelEx)
                    {
                        Helper.WriteToLogFile(" Directory.Delete -  StartChangeSyncConfigurePath" + OLDconfigurePath + "--" + dirDelEx.Message, LoggingLevel.Error);

                        MainFrameControl.Dispatcher.Invoke(delegate()
                        {
                            if (UC_FooterControl.preferenceWindow != null)
                            {
                                string message = string.Format("All files were moved to your destination folder. However, we were unable to cleanup a few folders from your source folder ( {0} ). You would have to close all open files and folders and delete them using the file explorer.", OLDconfigurePath);
                                ConnectorHelper.ShowMessage(message, "Move Successful. Cleanup error!", "OK", "Exclamation", UC_FooterControl.preferenceWindow, string.Empty, false, false);
                            }
                        });
                    }

                    MainFrameControl.Dispatcher.Invoke(delegate()
                    {
                        if (syncpogress != null)
                        {
                            syncpogress.Close();
                        }
                    });

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Closes the progress window if it was opened before the failure.
                MainFrameControl.Dispatcher.Invoke(delegate()
                {
                    if (syncpogress != null)
                    {
                        syncpogress.Close();
                    }
                });

                ShowMoveFailedMessage();
                Helper.WriteToLogFile("StartChangeSyncConfigurePath FileCopyOrMove " + ex.Message, LoggingLevel.Error);
            }

            ResetIfMoveFailed();
            return false;
        }
    }
}
