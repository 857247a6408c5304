/*
 * Opens a file from the local sync folder in its Office application, first downloading the
 * server's latest copy when the local ETag does not match. The constructor turns the local path
 * into an escaped, slash-separated path relative to the sync root. StartOpenSyncDocProcess fetches
 * that file's metadata on a separate STA thread and waits for it. LaunchDocument then picks the
 * Word, Excel or PowerPoint recent-file list by extension. A file known to both the drafts list
 * and the recent list, whose local copy still exists, is launched directly. Otherwise the file is
 * placed in a per-site, per-ID directory, recorded as a recent file and launched. Download
 * progress and window closing are marshalled back through the Dispatcher captured when the object
 * is built.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using SeldaTra;
using OfficeConnectUI.MSOffice;
using System.Windows.Threading;
namespace OfficeConnectUI
{
    public class OpenSyncDocument
    {
        private SiteOffice mobjSite;
        private SiteOffice objSite
        {
            get { return mobjSite; }
            set { mobjSite = value; }
        }
        /// <summary>
        /// This is the absolute local path as passed in. It is used for the extension, the copy and
        /// the journal search.
        /// </summary>
        private String Relativefullfilepath = string.Empty;
        /// <summary>
        /// This is the path relative to the sync root, with '/' separators and percent-escaping,
        /// sent to the server for the metadata lookup.
        /// </summary>
        private String relativepath = string.Empty;
        /// <summary>
        /// The caller sets this. When true, the local file is not copied into the cache and the
        /// recent entry is tagged OpenFromRecent.
        /// </summary>
        public Boolean openFromRecentTab;
        private ProgressBarWindow mobjProgressBarWindow;
        /// <summary>
        /// The Dispatcher is captured at construction, so the object must be built on the thread
        /// that should own the progress window.
        /// </summary>
        private Dispatcher currentDispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// This is scratch space for the journal search and ends up holding the last folder
        /// examined.
        /// </summary>
        string temppath = string.Empty;
        public OpenSyncDocument(String Relativefullfilepath, SiteOffice objSite)
        {
            try
            {
                this.Relativefullfilepath = Relativefullfilepath;
                this.objSite = objSite;

                // For example, with a sync root of C:\Sync, the path C:\Sync\Docs\a b.docx becomes
                // \Docs\a b.docx, then /Docs/a b.docx, then %2FDocs%2Fa%20b.docx, because
                // EscapeDataString escapes '/' too. Replace removes every occurrence of the root,
                // not only a leading one. An empty path leaves relativepath empty.
                if (Relativefullfilepath != "")
                {
                    // remove the root path (Sync folder path) from absolute path
                    relativepath = Relativefullfilepath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");

                    //replace '\' in string with '/'
                    relativepath = relativepath.Replace('\\', '/');

                    // Escape all unsafe characters into strings
                    relativepath = Uri.EscapeDataString(relativepath);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the fields set before the failure stay in place.
                Helper.WriteToLogFile("OpenSyncDocument constructor " + ex.Message + "::" + ex.StackTrace);
            }
        }
        /// <summary>
        /// Returns true only when metadata was found and LaunchDocument succeeded. Every failure is
        /// logged and gives false.
        /// </summary>
        public Boolean StartOpenSyncDocProcess()
        {
            try
            {
                DataTable dt = null;
                // The lookup runs on a new STA thread, and Join blocks until it ends, so this call
                // is synchronous. dt is written by that thread and read only after Join. An
                // exception inside the thread leaves dt null.
                Thread td = new Thread(() =>
                   {
                       try
                       {
                           dt = GetFileInfoDatatable();
                       }
                       catch (Exception ex)
                       {
                           Helper.WriteToLogFile("GetFileInfoDatatable from SYNC Thread officeplugin" + ex.Message + "::" + ex.StackTrace);
                       }
                   });
                td.SetApartmentState(ApartmentState.STA);
                td.Start();
                td.Join();
                if (dt != null && LaunchDocument(dt))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartOpenSyncDocProcess " + ex.Message + "::" + ex.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// Uses only row 0 of the metadata table. Returns true once a launch has started, and false
        /// for an unrecognised extension, a rejected file name or any exception.
        /// </summary>
        private bool LaunchDocument(DataTable dtFileinfo)
        {
            try
            {

                RecentFileList recentWordFileList = null;
                int iRecentIndex = -1;
                DraftsList newDrafts = new DraftsList();

                // The server ID is the key into both the drafts list and the recent-file list.
                string strRecentID = dtFileinfo.Rows[0]["ID"].ToString();

                // isFileExist comes from the drafts list. iRecentIndex is passed on by ref to the
                // recent-list check below, and the fast path indexes the recent list with it.
                bool isFileExist = newDrafts.IsIDExists(strRecentID, ref iRecentIndex);

                // The extension is taken without its dot and compared through ToUpper, so
                // Report.XLSX selects the Excel list. Any other extension leaves the list null,
                // and the method returns false.
                string strfileextension = Path.GetExtension(Relativefullfilepath).TrimStart('.');
                if (strfileextension.ToUpper() == "DOC" ||
                          strfileextension.ToUpper() == "DOCX")
                {
                    recentWordFileList = new RecentFileList("Word");
                }
                else if (strfileextension.ToUpper() == "CSV" ||
                        strfileextension.ToUpper() == "XLS" ||
                        strfileextension.ToUpper() == "XLSX")
                {
                    recentWordFileList = new RecentFileList("Excel");
                }
                else if (strfileextension.ToUpper() == "PPT" ||
                     strfileextension.ToUpper() == "PPTX")
                {
                    recentWordFileList = new RecentFileList("PowerPoint");
                }

                if (recentWordFileList != null)
                {
                    //check whether the Recent file is already exists or not
                    recentWordFileList.IsIDExists(strRecentID, ref iRecentIndex);

                    // In the fast path, both lists know the ID and the recent entry's local file
                    // still exists. The file is opened without copying, downloading or updating
                    // the list.
                    if (isFileExist && iRecentIndex > -1 && File.Exists(recentWordFileList.RecentFiles[iRecentIndex].LocalFileURL))
                    {
                        RecentFile objFile = recentWordFileList.RecentFiles[iRecentIndex];
                        LaunchFile(objFile.LocalFileURL);
                        return true;

                    }
                    else
                    {
                        // The server-supplied name is checked before it is joined to a local
                        // directory, so it cannot add path segments.
                        string lstrdestiFileName = dtFileinfo.Rows[0]["filename"].ToString();
                        if (!IsPlainFileName(lstrdestiFileName))
                        {
                            Helper.WriteToLogFile("GetDocumentInfo invalid file name: " + lstrdestiFileName);
                            return false;
                        }
                        // The destination is the directory from Helper.GetDirectoryPath for this
                        // site and ID, plus the server's file name.
                        string lstrdestiFilepath = SeldaTra.Helper.GetDirectoryPath(objSite.Name, strRecentID) + "\\" + lstrdestiFileName;

                        // The copy overwrites any existing file. When the file was opened from the
                        // recent tab, nothing is copied, so the destination holds whatever is
                        // already there or what the download below writes.
                        if (!openFromRecentTab)
                        {
                            File.Copy(Relativefullfilepath, lstrdestiFilepath, true);
                        }
                        // This stays "0" if the download thread fails before setting it.
                        string VersionNumber = "0";
                        string UpdatedDate = dtFileinfo.Rows[0]["updated_at"].ToString();
                        string updatedETag = string.Empty;
                        if (dtFileinfo.Rows[0]["etag"] != null)
                            updatedETag = dtFileinfo.Rows[0]["etag"].ToString();
                        DateTime origin;
                        if (dtFileinfo.Rows[0]["updated_at"] != null)
                        {
                            // updated_at is read as Unix seconds; for example, 86400 adds one day
                            // to the epoch, and the result is shown as a short date in the current
                            // culture. A non-numeric value throws, which is caught below and makes
                            // the method return false.
                            int timeStamp = Int32.Parse(dtFileinfo.Rows[0]["updated_at"].ToString());
                            origin = new DateTime(1970, 01, 01, 00, 00, 00, 0);
                            origin = origin.AddSeconds(timeStamp);
                            UpdatedDate = origin.ToShortDateString();
                        }
                        string csyncFilePath = string.Empty;
                        string etagAvailable = string.Empty;
                        // The journal folder is found by walking up from the file. The file's path
                        // relative to that folder is looked up in the journal database to get the
                        // ETag stored locally.
                        if ((csyncFilePath = GetCSyncJournalFilePath()) != string.Empty)
                        {
                            string relativeSyncFilepath = Relativefullfilepath.Replace(csyncFilePath + "\\", "");
                            if (relativeSyncFilepath != string.Empty)
                                etagAvailable = DatabaseManager.GetETag(csyncFilePath + "\\.csync_journal.db", relativeSyncFilepath);
                        }
                        // Matching, non-empty ETags mean the local copy is current, so the
                        // server's version_no is used and nothing is downloaded.
                        if (etagAvailable != string.Empty && updatedETag != string.Empty && etagAvailable == updatedETag)
                        {
                            VersionNumber = dtFileinfo.Rows[0]["version_no"].ToString();
                        }
                        else
                        {
                            // The BackgroundWorker is not started here. It is passed to
                            // DownloadFile, which can raise ProgressChanged through it to reach
                            // the handler below.
                            BackgroundWorker lobjBackgroundWorker1 = new BackgroundWorker();
                            mobjProgressBarWindow = new ProgressBarWindow(false);
                            mobjProgressBarWindow.ProgressBar.Maximum = 100;
                            mobjProgressBarWindow.btnCancel.Visibility = Visibility.Hidden;
                            lobjBackgroundWorker1.WorkerSupportsCancellation = true;
                            lobjBackgroundWorker1.WorkerReportsProgress = true;
                            lobjBackgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(lobjBackgroundWorker1_ProgressChanged);

                            mobjProgressBarWindow.ProgressBarFileName.Text = "Downloading Latest Version" + @"""" + dtFileinfo.Rows[0]["filename"].ToString() + @"""";
                            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";

                            // The download thread sets VersionNumber. On success or failure, it
                            // closes the progress window through the captured Dispatcher.
                            Thread td = new Thread(() =>
                            {
                                try
                                {
                                    Connector objConnector = new Connector(objSite.URL);
                                    int mintVersionNumber = 0;
                                    objConnector.DownloadFile(dtFileinfo.Rows[0]["short_url"].ToString(), lstrdestiFilepath, objSite.Cookies, out mintVersionNumber, ref lobjBackgroundWorker1);
                                    VersionNumber = Convert.ToString(mintVersionNumber);
                                    currentDispatcher.Invoke(new UpdaterDelegate(delegate
                                    {
                                        mobjProgressBarWindow.IsCloseEnable = true;

                                        mobjProgressBarWindow.Close();
                                    }), null);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("DownloadFile from SYNC Thread officeplugin" + ex.Message + "::" + ex.StackTrace);
                                    currentDispatcher.Invoke(new UpdaterDelegate(delegate
                                    {
                                        mobjProgressBarWindow.IsCloseEnable = true;
                                        mobjProgressBarWindow.Close();
                                    }), null);
                                }
                            });
                            td.SetApartmentState(ApartmentState.MTA);
                            td.Start();
                            // ShowDialog blocks this thread until the download thread closes the
                            // window, so VersionNumber is read below only after the download ends.
                            mobjProgressBarWindow.ShowDialog();
                        }

                        // This builds breadcrumb text for the recent list. The folder path
                        // relative to the sync root has '\' shown as ' > ', so C:\Sync\Docs\Q1
                        // becomes " > Docs > Q1".
                        string strLocalPath = Path.GetDirectoryName(Relativefullfilepath);
                        strLocalPath = strLocalPath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                        strLocalPath = strLocalPath.Replace("\\", " > ");

                        // The initial value is always replaced by one of the two branches.
                        string strValidLocation = "LastFolderPath";
                        if (!openFromRecentTab)
                        {
                            strValidLocation = "OpenFromSync";
                        }
                        else
                        {
                            strValidLocation = "OpenFromRecent";
                        }
                        // Records the file in the application's recent list. mlink is passed
                        // twice, and the folder ID is the fixed text LastFolderID.
                        recentWordFileList.AddRecentFiles(strRecentID,
                             dtFileinfo.Rows[0]["filename"].ToString(),
                            lstrdestiFilepath,
                            dtFileinfo.Rows[0]["short_url"].ToString(),
                            dtFileinfo.Rows[0]["mlink"].ToString(),
                            dtFileinfo.Rows[0]["mlink"].ToString(),
                            VersionNumber,
                            "LastFolderID",
                            objSite.Name,
                            strValidLocation,
                            dtFileinfo.Rows[0]["uploader_name"].ToString(),
                            UpdatedDate,
                            dtFileinfo.Rows[0]["description"].ToString(),
                            dtFileinfo.Rows[0]["filename"].ToString(),
                            dtFileinfo.Rows[0]["updated_at"].ToString(),
                            objSite.URL,
                            true,
                            strLocalPath, false, false);
                        LaunchFile(lstrdestiFilepath);
                    }

                    // Reaching this point means a launch was started, on either the fast path or
                    // after placing the file.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetDocumentInfo " + ex.Message + "::" + ex.StackTrace);
            }
            return false;
        }
        /// <summary>
        /// Accepts only a bare file name. It rejects null or empty names, "." and "..", any invalid
        /// file-name character (on Windows this includes both slash kinds), and anything
        /// Path.GetFileName would shorten. So "a.docx" passes and "..\a.docx" fails.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                return false;
            return fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && Path.GetFileName(fileName) == fileName;
        }
        private void lobjBackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // This handler can run on any thread, so the update is marshalled to the captured
            // Dispatcher. The as cast leaves the array null when UserState is not a long array.
            long[] llngarrProgressdata = e.UserState as long[];
            int lintProgressValue = Convert.ToInt32(e.ProgressPercentage.ToString());

            currentDispatcher.Invoke(new UpdaterDelegate(delegate
            {
                OfficeApplication.SetProgressBarStatus("Downloaded ", mobjProgressBarWindow, lintProgressValue, llngarrProgressdata);
            }), null);
        }
        /// <summary>
        /// Walks up the parent folders until one holds .csync_journal.db and returns that folder.
        /// It returns empty on reaching the sync root, a drive root (where GetDirectoryName gives
        /// null) or an error, and the sync root itself is never checked. For example,
        /// C:\Sync\A\B\f.docx checks C:\Sync\A\B, then C:\Sync\A, then stops at C:\Sync.
        /// </summary>
        private string GetCSyncJournalFilePath()
        {
            try
            {
                temppath = Relativefullfilepath;
                do
                {

                    temppath = Path.GetDirectoryName(temppath);

                    if (temppath == null || temppath == string.Empty || temppath == Constants.FENRODORSYNCFOLDERPATH)
                        return string.Empty;
                } while (!File.Exists(temppath + "\\.csync_journal.db"));

                return temppath;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetCSyncJournalFilePath " + ex.Message + "::" + ex.StackTrace);
            }
            return string.Empty;
        }
        /// <summary>
        /// The file is started on a background thread without waiting, so this returns before the
        /// application opens. Failures are only logged.
        /// </summary>
        private void LaunchFile(string fileURL)
        {
            Thread td = new Thread(() =>
            {
                try
                {
                    Helper.StartProcess(fileURL, string.Empty, false, false);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("LaunchFile " + ex.Message + "::" + ex.StackTrace);
                }
            });
            td.SetApartmentState(ApartmentState.MTA);
            td.Start();
        }

        protected delegate void UpdaterDelegate();
        /// <summary>
        /// Asks the server for the file's metadata by relative path. Returns the "file" table when
        /// it has an ID column, and null otherwise.
        /// </summary>
        private DataTable GetFileInfoDatatable()
        {
            try
            {
                string requestResult = string.Empty;
                Connector objConnector = new Connector(objSite.URL);
                //get metadata details
                requestResult = objConnector.getMLink(relativepath, objSite.Cookies);
                // convert result as dataset
                DataSet dsFileContent = objConnector.GetDataSetFromJSON(requestResult);
                // A non-empty reply is searched for the file table. An empty reply is searched for
                // an error table, whose messages are shown to the user.
                if (requestResult != String.Empty)
                {
                    if (dsFileContent.Tables["file"] != null)
                    {
                        DataTable dtFileinfo = dsFileContent.Tables["file"];

                        if (dtFileinfo.Columns.Contains("ID"))
                            return dtFileinfo;
                    }
                }
                else
                {
                    if (dsFileContent.Tables["error"] != null)
                    {
                        DataTable dt = dsFileContent.Tables["error"];
                        for (int iarr = 0; iarr < dt.Rows.Count; iarr++)
                        {
                            if (dt.Columns.Contains("message"))
                            {
                                String strValue = dt.Rows[iarr]["message"].ToString();
                                // One message box is shown per error row, from the lookup thread.
                                MessageBox.Show(strValue, "ERROR");
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetFileID " + ex.Message + "::" + ex.StackTrace);
            }

            return null;
        }
    }
}
