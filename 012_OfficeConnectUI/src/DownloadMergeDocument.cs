/*
 * Downloads a document on a BackgroundWorker while a ProgressBarWindow shows progress. Both
 * constructors store their arguments and start the worker immediately. In preview mode, the file
 * at ShortURL is saved next to the local file under a "_NewDownloaded" name, and the response text
 * is kept. Otherwise the latest version is fetched, and its version number and file name are kept.
 * Progress reports are forwarded to OfficeApplication.SetProgressBarStatus. On completion, an
 * error dialog appears if the result shows failure, and then the progress window is closed.
 * Results sit in public fields written on the worker thread, so they are meaningful only after the
 * worker completes.
 */
using SeldaTra;
using OfficeConnectUI.MSOffice;
using System;
using System.ComponentModel;

namespace OfficeConnectUI
{
    class DownloadMergeDocument
    {
        ProgressBarWindow mobjProgressBarWindow_merge;
        DocumentProperties mobjProperties;
        public string lstrLatestFileName;

        bool IsPreview = false;

        /// <summary>
        /// -1 means no latest-version download succeeded, and CloseProgressBarWindow shows an error
        /// when it is still -1.
        /// </summary>
        public int lintVersionNo = -1;
        /// <summary>
        /// In preview mode, the exact text "Operation Cancelled" marks failure, and
        /// CloseProgressBarWindow tests for that string.
        /// </summary>
        public string lstrResponse_Preview = string.Empty;

        public string lstrApplicationPath = string.Empty;

        public DownloadMergeDocument(ProgressBarWindow mobjProgressBarWindow_merge, DocumentProperties mobjProperties)
        {
            try
            {
                this.mobjProgressBarWindow_merge = mobjProgressBarWindow_merge;
                this.mobjProperties = mobjProperties;
                StartDownloadThread();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownloadMergeDocument.cs -  DownloadMergeDocument Constructor " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        public DownloadMergeDocument(ProgressBarWindow mobjProgressBarWindow_merge, DocumentProperties mobjProperties, bool IsPreview)
        {
            try
            {
                this.mobjProgressBarWindow_merge = mobjProgressBarWindow_merge;
                this.mobjProperties = mobjProperties;
                // Must be set before StartDownloadThread, because DoWork reads it on the worker
                // thread.
                this.IsPreview = IsPreview;
                StartDownloadThread();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownloadMergeDocument.cs -  DownloadMergeDocument Constructor " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        public void StartDownloadThread()
        {
            try
            {
                // When started from the UI thread, BackgroundWorker raises ProgressChanged and
                // RunWorkerCompleted on that thread, so those handlers can touch the window.
                BackgroundWorker lobjBackgroundWorker = new BackgroundWorker();
                lobjBackgroundWorker.WorkerReportsProgress = true;
                lobjBackgroundWorker.WorkerSupportsCancellation = true;
                lobjBackgroundWorker.DoWork += new DoWorkEventHandler(lobjBackgroundWorker_DoWork);
                lobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(lobjBackgroundWorker_RunWorkerCompleted);
                lobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(lobjBackgroundWorker_ProgressChanged);

                lobjBackgroundWorker.RunWorkerAsync(mobjProgressBarWindow_merge);

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownloadMergeDocument.cs -  StartDownloadThread " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        void lobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                int percentage;
                // Null when the report carries no long array. It is passed on unchanged.
                long[] reportedSizes = e.UserState as long[];

                percentage = Convert.ToInt32(e.ProgressPercentage.ToString());

                OfficeApplication.SetProgressBarStatus("Downloaded ", mobjProgressBarWindow_merge, percentage, reportedSizes);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownloadMergeDocument.cs -  lobjBackgroundWorker_ProgressChanged " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        void lobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.CloseProgressBarWindow();
        }

        void lobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // This worker is handed by ref to the Connector download calls.
                BackgroundWorker lobjworker = sender as BackgroundWorker;
                if (IsPreview)
                {
                    Connector lobjConnector = new Connector(mobjProperties.objSite.URL);
                    this.lstrApplicationPath = mobjProperties.LocalFileURL.Trim();
                    // Uses the last dot to split the path. For example, C:\d\report.docx yields
                    // ".docx" and "C:\d\report", and the download goes to
                    // C:\d\report_NewDownloaded.docx. A path without a dot makes Substring throw,
                    // which ends in the error dialog.
                    string lstrExtension = lstrApplicationPath.Substring(lstrApplicationPath.LastIndexOf(".", StringComparison.OrdinalIgnoreCase));
                    string lstrFilePath = lstrApplicationPath.Remove(lstrApplicationPath.LastIndexOf('.'));
                    // Its value is replaced by the out argument of DownloadFile, but the parse
                    // still runs first and throws on non-numeric text.
                    int lintLatestVersionNumber = Convert.ToInt32(mobjProperties.VersionNo);
                    this.lstrApplicationPath = lstrFilePath + "_NewDownloaded" + lstrExtension;

                    lstrResponse_Preview = string.Empty;

                    lstrResponse_Preview = lobjConnector.DownloadFile(mobjProperties.ShortURL, lstrApplicationPath, mobjProperties.objSite.Cookies, out lintLatestVersionNumber, ref lobjworker);
                }
                else
                {
                    Connector lobjConnector = new Connector(mobjProperties.objSite.URL);
                    lobjConnector.objSite = mobjProperties.objSite;
                    lobjConnector.strParentFolderID = mobjProperties.LastFolderID;
                    lintVersionNo = lobjConnector.DownloadLatestVersion(mobjProperties.ShortURL, mobjProperties.FileName, mobjProperties.objSite.Cookies, out lstrLatestFileName, ref lobjworker);
                }
            }
            catch (Exception ex)
            {
                // Any exception in preview mode is turned into the failure text. In the other
                // mode, lintVersionNo stays -1 unless the download call returned a value.
                if (IsPreview)
                    lstrResponse_Preview = "Operation Cancelled";
                Helper.WriteToLogFile("DownloadMergeDocument.cs -  lobjBackgroundWorker_ProgressChanged " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
            
        }

        public void CloseProgressBarWindow()
        {
            try
            {
                // Each mode detects failure differently: preview by the exact failure text, the
                // other mode by a version number of -1.
                if (IsPreview)
                {
                    if (lstrResponse_Preview == "Operation Cancelled")
                    {
                        ErrorMessageWindow lobjErrorWindow = new ErrorMessageWindow();
                        Helper.CreateModalDialog(lobjErrorWindow);
                        lobjErrorWindow.Title = "Error";
                        lobjErrorWindow.ErrorMessage = "Error in downloading file !!";
                        lobjErrorWindow.SetImageProperty("ERROR");
                        lobjErrorWindow.ShowDialog();
                    }
                }
                else
                {
                    if (lintVersionNo == -1)
                    {
                        ErrorMessageWindow lobjErrorWindow = new ErrorMessageWindow();
                        Helper.CreateModalDialog(lobjErrorWindow);
                        lobjErrorWindow.Title = "Error";
                        lobjErrorWindow.ErrorMessage = "Error in downloading file !!";
                        lobjErrorWindow.SetImageProperty("ERROR");
                        lobjErrorWindow.ShowDialog();
                    }
                }
                // IsCloseEnable must be true first, or the window's Closing handler cancels the
                // close.
                mobjProgressBarWindow_merge.IsCloseEnable = true;
                mobjProgressBarWindow_merge.Close();
            }
            catch (Exception ex)
            {
                // Also closes the window here, so a failure while showing the dialog does not
                // leave the progress window open.
                mobjProgressBarWindow_merge.IsCloseEnable = true;
                mobjProgressBarWindow_merge.Close();
                Helper.WriteToLogFile("DownloadMergeDocument.cs -  CloseProgressBarWindow " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }
    }
}
