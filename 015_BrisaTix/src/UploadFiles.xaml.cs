/*
 * Uploads a queue of local files or folders to a destination folder one at a time, showing a
 * status bar for each item and a combined total bar. The constructor builds a bar for each queued
 * entry, then starts a BackgroundWorker for the entry at index fileordirq. The worker's completion
 * handler marks that item Success or Failed, colours its bar, and moves the index to the next item
 * that is not cancelled; after the last item it sets the done state. Each item's state is a string
 * held on its bar control, and the children of singleuploadfilepanel stay index-aligned with
 * Uploadfileordirpaths. Progress reports update both bars. More files can be appended while
 * uploads run or after they finish, and a network loss starts a timer that stops the remaining
 * uploads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SeldaTra;
using UC_FileuploadStatusbar = DorteVan.UC_FileuploadStatusbar;

namespace BrisaTix
{
    /// <summary>
    /// Interaction logic for UploadFiles.xaml
    /// </summary>
    public partial class UploadFiles : Window
    {
        /// <summary>
        /// Queue of entries, each holding a source path, a destination folder name and a
        /// destination folder id. Entry i matches child i of singleuploadfilepanel, and every
        /// indexed lookup in this class relies on that.
        /// </summary>
        List<UploadFilesorFolderList> Uploadfileordirpaths;
        /// <summary>
        /// Index of the entry currently uploading. Only ProcessNextUploadFile advances it.
        /// CallUploadService reads it from the worker thread, and the progress and completion
        /// handlers read it to find the current bar.
        /// </summary>
        int fileordirq = 0;
        /// <summary>
        /// Worker for the current entry only. Uploadfiles replaces it for each entry, so
        /// CancelAsync reaches just the upload in progress.
        /// </summary>
        BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Totalfilesize is the sum of the byte lengths of every item that is not cancelled.
        /// Totaluploadedfilesize is the byte total of the non-cancelled items before the current
        /// index.
        /// </summary>
        long Totalfilesize, Totaluploadedfilesize;
        /// <summary>
        /// Incremented once per item that completes with an error or a Failed result. It is never
        /// reset, so failures from earlier batches still count after more files are added.
        /// </summary>
        int FaileduploadCount = 0;
        OutlookUploadAttachmentWindow parentClass;
        /// <summary>
        /// Bar in TotalUploadFilePanel that sums all items. Clicking its close image stops every
        /// pending and running upload.
        /// </summary>
        UC_FileuploadStatusbar Totalfilestatusbar;
        /// <summary>
        /// Filled by GetFolderorFileCount, which counts only items that are not cancelled.
        /// </summary>
        int FolderCount, FileCount;
        /// <summary>
        /// Set true only after the last queued item finishes. It switches the Hide/Done button and
        /// changes how closing behaves.
        /// </summary>
        public bool IsUploadDone = false;
        DispatcherTimer mobjTimerClose;
        /// <summary>
        /// Count of items whose state is no longer "waiting"; it is recomputed together with the
        /// uploaded byte total.
        /// </summary>
        int Processeduplodcount = 0;
        /// <summary>
        /// Reset each time an item's upload starts.
        /// </summary>
        DateTime m_operationStart = new DateTime();


        /// <summary>
        /// On loss of the network, hides the add-more link, shows the no-network label and starts
        /// the close timer. On restore it only reverses the visibility; the timer is not stopped
        /// here, because the tick itself rechecks the network.
        /// </summary>
        public void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (!e.IsAvailable)
            {
                // network is not available
                Addmorefiles.Visibility = Visibility.Hidden;
                lblNoNetwork.Visibility = Visibility.Visible;
                StartCloseTimerJob();
            }
            else
            {
                Addmorefiles.Visibility = Visibility.Visible;
                lblNoNetwork.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Creates a new timer on every call; the tick stops it, so each timer fires once.
        /// </summary>
        public void StartCloseTimerJob()
        {
            mobjTimerClose = new DispatcherTimer();
            mobjTimerClose.Tick += mobjTimerClose_Tick;
            mobjTimerClose.Interval = TimeSpan.FromSeconds(60);
            mobjTimerClose.Start();
        }

        /// <summary>
        /// Runs once, 60 seconds after the network loss. If the network is back by then nothing
        /// happens; otherwise every waiting and running upload is cancelled.
        /// </summary>
        private void mobjTimerClose_Tick(Object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside mobjTimerClose_Tick Outlook----", LoggingLevel.Debug, null, false);
            mobjTimerClose.Stop();
            Boolean isNetworkUp = NetworkInterface.GetIsNetworkAvailable();
            if (!isNetworkUp)
            {
                CloseAllUploadFiles();
            }

        }

        /// <summary>
        /// Icons are loaded once per window when the fields are initialised, and are shared by all
        /// bars.
        /// </summary>
        BitmapImage Imageclose = Helper.GetBitmapImage("/BrisaTix;component/Resources/Upload_Close.png", UriKind.Relative);
        BitmapImage imgFile = Helper.GetBitmapImage("/BrisaTix;component/Resources/Upload_files.png", UriKind.Relative);
        BitmapImage imgfolder = Helper.GetBitmapImage("/BrisaTix;component/Resources/folder.png", UriKind.Relative);
        BitmapImage Imagedone = Helper.GetBitmapImage("/BrisaTix;component/Resources/Done.png", UriKind.Relative);
        BitmapImage Uploadimage = Helper.GetBitmapImage("/BrisaTix;component/Resources/upload_menu.png", UriKind.Relative);
        BitmapImage imgCancelled = Helper.GetBitmapImage("/BrisaTix;component/Resources/upload_cancel.png", UriKind.Relative);

        /// <summary>
        /// Start time for the whole-queue time-left estimate. It is set when the window is created
        /// and is not reset when more files are added.
        /// </summary>
        DateTime m_operationStart_toal = DateTime.Now;
        /// <summary>
        /// Index of the first entry added by the latest add-more call.
        /// </summary>
        int LastUploadCount;
        /// <summary>
        /// Uploadedsize is the total of uploaded bytes seen at the last progress report.
        /// TotalTimeleft is the last estimate in seconds, and it is recomputed only when
        /// Uploadedsize changes.
        /// </summary>
        long Uploadedsize, TotalTimeleft;

        /// <summary>
        /// Class Constructor.
        /// </summary>
        /// <param name="parentClassObject">Parent Form</param>
        public UploadFiles(OutlookUploadAttachmentWindow parentClassObject, List<UploadFilesorFolderList> Uploadfileordirpaths)
        {
            // The list must hold at least one entry, because the first entry's destination is read
            // right away and the first upload starts at index 0.
            InitializeComponent();
            Addmorefiles.Visibility = Visibility.Visible;
            lblNoNetwork.Visibility = Visibility.Hidden;
            parentClass = parentClassObject;
            this.Uploadfileordirpaths = Uploadfileordirpaths;
            // Appends the first entry's destination folder name to the status text defined in the
            // XAML.
            txtStatus.Text = txtStatus.Text + Uploadfileordirpaths[0].DestiFoldername;
            txtStatus.ToolTip = txtStatus.Text;
            // With false this only clears the done flag and labels the button "Hide"; it is
            // relabelled to "Stop Upload" a few lines below.
            Setuploadstatusbutton(false);
            // The order matters here. The total bar must exist before AddorResetStatusBar fills
            // it, and the single bars must exist before Uploadfiles indexes Children[fileordirq].
            AddTotalStatusBar();
            AddorResetStatusBar(0);
            Uploadfiles();
            Addmorefiles.Visibility = Visibility.Hidden;
            Hideordone.Content = "Stop Upload";

        }

        /// <summary>
        /// With true, copies the results back to the queue, refreshes the destination folder cache
        /// and, if no item is Failed, closes the window. Cancelled items do not block the
        /// auto-close: with states Success, Cancelled, Success, the window closes and an outgoing
        /// mail gets two short URLs. With false, it only resets the flag and the label.
        /// </summary>
        public void Setuploadstatusbutton(bool Uploadstatus)
        {
            IsUploadDone = Uploadstatus;
            if (IsUploadDone)
            {
                Hideordone.Content = "Done";
                GetShortURLandFileID();

                // siteContentDictionary stays null when the current site name is not in the
                // dictionary, and it is passed on as null.
                Dictionary<string, string> siteContentDictionary = null;
                NewSidePanel.mSiteDictionary.TryGetValue(parentClass.CurrentSite.Name, out siteContentDictionary);

                //Refresh Cache
                if (Uploadfileordirpaths.Count > 0)
                {
                    // The cache refresh uses only the first entry's destination folder id.
                    parentClass.newSidePanelControlforOutlook.RefreshCache(parentClass.newSidePanelControlforOutlook.offsetValue.ToString(), Uploadfileordirpaths[0].DestifolderId, Constants.COOKIE, string.Empty,
                   parentClass.CurrentSite.Name,true, siteContentDictionary);
                }
                Boolean allFilesSuccessful = true;
                for (int i = 0; i < Uploadfileordirpaths.Count; i++)
                {
                    // Relies on child i being the bar for entry i.
                    UC_FileuploadStatusbar uploadfiles = singleuploadfilepanel.Children[i] as UC_FileuploadStatusbar;
                    if (uploadfiles.IsSuccessed == "Failed")
                    {
                        allFilesSuccessful = false;
                        break;
                    }
                }
                if (allFilesSuccessful)
                {
                    // For an outgoing mail item, the successful short URLs are handed to the
                    // parent window before the parent is closed.
                    if (parentClass.isOutGoingMailItem)
                    {

                        List<string> uploadedFiles = new List<string>();
                        for (int i = 0; i < Uploadfileordirpaths.Count; i++)
                        {
                            UC_FileuploadStatusbar uploadfiles = singleuploadfilepanel.Children[i] as UC_FileuploadStatusbar;
                            if (uploadfiles.IsSuccessed == "Success")
                            {
                                uploadedFiles.Add(uploadfiles.uploadShortURL);
                            }

                        }
                        parentClass.filesUploaded = uploadedFiles;
                        parentClass.Close();

                    }
                    // The Closing handler sees IsUploadDone true and lets this close go through
                    // instead of hiding the window.
                    this.Close();
                    
                }


            }
            else
            {
                Hideordone.Content = "Hide";
            }
        }

        /// <summary>
        /// Get Uploaded File Details
        /// </summary>
        public void GetShortURLandFileID()
        {
            // Copies the short URL and file id from each Success bar onto the matching queue
            // entry. The bars receive these values on the UI thread from CallUploadService.
            for (int i = 0; i < Uploadfileordirpaths.Count; i++)
            {
                UC_FileuploadStatusbar uploadfiles = singleuploadfilepanel.Children[i] as UC_FileuploadStatusbar;
                if (uploadfiles.IsSuccessed == "Success")
                {
                    Uploadfileordirpaths[i].uploadShortURL = uploadfiles.uploadShortURL;
                    Uploadfileordirpaths[i].uploadFileID = uploadfiles.uploadFileID;
                }
            }
        }

        #region Add Total Status Bar
        /// <summary>
        /// Added Total status Bar
        /// </summary>
        private void AddTotalStatusBar()
        {
            // The total bar uses the same control as the single bars. Its menu image is hidden,
            // and its close image stops all uploads instead of one.
            Totalfilestatusbar = new UC_FileuploadStatusbar();
            TotalUploadFilePanel.Children.Add(Totalfilestatusbar);
            Totalfilestatusbar.txtStatus.Foreground = Brushes.Blue;
            Totalfilestatusbar.imgUploadMenu.Visibility = Visibility.Hidden;
            Totalfilestatusbar.CustomImageClicked += Totalfilestatusbar_CustomImageClicked;
        }

        /// <summary>
        /// Added and reset All Status bar
        /// </summary>
        private void AddorResetStatusBar(int LastUploadCount)
        {
            // When LastUploadCount equals the queue length, no bars are added, so the call only
            // recomputes the total size and resets the total bar; the cancel handlers use it this
            // way.
            AddSinglestatusbar(LastUploadCount);
            CalculateTotalFileSize();
            SetTotalStatusbar();

        }
        #endregion
        #region Internals Function
        /// <summary>
        /// Add Single Status Bars
        /// </summary>
        private void AddSinglestatusbar(int LastUploadCount)
        {
            // Adds bars only from LastUploadCount onward. Appending in queue order keeps the index
            // alignment between the bars and the queue.
            for (int i = LastUploadCount; i < Uploadfileordirpaths.Count; i++)
            {
                UC_FileuploadStatusbar Singlefilestatusbar = new UC_FileuploadStatusbar();
                Singlefilestatusbar.CustomImageClicked += Singlefilestausbar_CustomImageClicked;
                Singlefilestatusbar.FilePath = Uploadfileordirpaths[i].Uploadsrcfilepath;
                singleuploadfilepanel.Children.Add(Singlefilestatusbar);
                // The bar's progress maximum is the file length in bytes, matching the byte counts
                // later written as its value.
                StatusbarInitialize(Singlefilestatusbar, SetFolderorFilesImage(Singlefilestatusbar.FilePath), new FileInfo(Uploadfileordirpaths[i].Uploadsrcfilepath).Length, Uploadfileordirpaths[i].Uploadsrcfilepath, Helper.GetFileSize((double)new FileInfo(Uploadfileordirpaths[i].Uploadsrcfilepath).Length), Uploadfileordirpaths[i].DestiFoldername);
            }
        }

        /// <summary>
        /// Reset Total Status bar
        /// </summary>
        private void SetTotalStatusbar()
        {
            // The total bar's maximum is Totalfilesize, so it has to be recalculated before this
            // call.
            StatusbarInitialize(Totalfilestatusbar, Uploadimage, Totalfilesize, GetTotalBarText(), " - " + Helper.GetFileSize((double)Totalfilesize), "");
        }

        /// <summary>
        /// Add or Reset Status Bar
        /// </summary>
        private void StatusbarInitialize(UC_FileuploadStatusbar FileStatusBar, BitmapImage Imagefolderorfile, long progrsspermax, string statusText, string Totalsize, string Foldername)
        {
            // Puts a bar back into its in-progress look with the PBInProgress brush resource.
            // Every text value is shortened through GetDottedPath.
            FileStatusBar.imgUploadMenu.Source = Imagefolderorfile;
            FileStatusBar.imgClose.Visibility = Visibility.Visible;
            FileStatusBar.imgClose.Source = Imageclose;
            FileStatusBar.prgBarStatus1.Maximum = progrsspermax;
            FileStatusBar.prgBarStatus1.Foreground = (SolidColorBrush)FindResource("PBInProgress");
            FileStatusBar.txtStatus.Text = FileStatusBar.txtStatus.GetDottedPath(statusText);
            FileStatusBar.txtStatus_FileSize.Text = " - " + Totalsize;
            FileStatusBar.txtStatus_foldername.Text = FileStatusBar.txtStatus_foldername.GetDottedPath(Foldername);
        }

        /// <summary>
        /// Set File and Folder Image
        /// </summary>
        private BitmapImage SetFolderorFilesImage(string Filepath)
        {
            // Directories get the folder icon. Files get an icon chosen by extension without its
            // dot (for "report.pdf", "pdf" is passed), and the generic file icon is used when that
            // image loads as null.
            if (IsFileorDirectory(Filepath))
            {
                return imgfolder;
            }
            else
            {
                string image = Helper.GetFileIconFromExtension_Downloadfiles(Path.GetExtension(Filepath).TrimStart(new char[] { '.' }), false);
                BitmapImage bitmapimage = Helper.GetBitmapImage("/BrisaTix;component/Resources/" + image, UriKind.Relative);
                if (bitmapimage == null)
                {
                    return imgFile;
                }
                return bitmapimage;
            }
        }

        /// <summary>
        /// Calculate Total Files Size
        /// </summary>
        private void CalculateTotalFileSize()
        {
            // Recomputed from zero over all bars. Cancelled items drop out of the total, while
            // failed items still count.
            Totalfilesize = 0;
            foreach (UC_FileuploadStatusbar item in singleuploadfilepanel.Children)
            {
                if (item.IsSuccessed != "Cancelled")
                {
                    Totalfilesize = Totalfilesize + new FileInfo(item.FilePath).Length;
                }
            }
        }

        /// <summary>
        /// Calculate Total upoaded File Size
        /// </summary>
        private long CalculateUploadedTotalFileSize()
        {
            // Sums the non-cancelled items before the current index, which are the ones already
            // finished. Example: sizes 100, 200 and 300 with index 2 and item 1 cancelled give
            // 100. Processeduplodcount counts every item not "waiting", including the one
            // Processing.
            Totaluploadedfilesize = 0;
            Processeduplodcount = 0;
            for (int i = 0; i < Uploadfileordirpaths.Count; i++)
            {
                UC_FileuploadStatusbar uploadfiles = singleuploadfilepanel.Children[i] as UC_FileuploadStatusbar;
                if (uploadfiles.IsSuccessed != "Cancelled")
                {
                    if (i < fileordirq)
                        Totaluploadedfilesize = Totaluploadedfilesize + new FileInfo(uploadfiles.FilePath).Length;
                }
                if (uploadfiles.IsSuccessed != "waiting")
                {
                    Processeduplodcount++;
                }
            }
            return Totaluploadedfilesize;
        }

        /// <summary>
        /// Get Total Bar text
        /// </summary>
        private string GetTotalBarText()
        {
            // Example: three files and one folder give " 3  Files & 1  Folders ". If every item is
            // cancelled, the text is "0 Files".
            GetFolderorFileCount();
            if (FileCount != 0 && FolderCount != 0)
            {
                return " " + FileCount + "  Files & " + FolderCount + "  Folders ";
            }
            else if (FileCount != 0)
            {
                return " " + FileCount + "  Files ";
            }
            else if (FolderCount != 0)
            {
                return " " + FolderCount + "  Folders ";
            }
            return "0 Files";
        }

        /// <summary>
        /// Get Folder or File Count
        /// </summary>
        private void GetFolderorFileCount()
        {
            // A path whose attributes cannot be read counts as a file, because IsFileorDirectory
            // returns false on error.
            FolderCount = 0;
            FileCount = 0;
            foreach (UC_FileuploadStatusbar item in singleuploadfilepanel.Children)
            {
                if (item.IsSuccessed != "Cancelled")
                {
                    if (IsFileorDirectory(item.FilePath))
                    {
                        FolderCount++;
                    }
                    else
                    {
                        FileCount++;
                    }
                }
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Single Status Bar Event
        /// </summary>
        void Singlefilestausbar_CustomImageClicked(object sender, EventArgs e)
        {
            // Only waiting or running items react; Success, Failed and Cancelled bars ignore the
            // click. A cancelled waiting item is later skipped by ProcessNextUploadFile.
            UC_FileuploadStatusbar Image = sender as UC_FileuploadStatusbar;
            if (Image.IsSuccessed != "Cancelled")
            {
                if (Image.IsSuccessed == "waiting")
                {
                    Image.IsSuccessed = "Cancelled";
                    Image.txtStatus_foldername.Text = Image.txtStatus_foldername.GetDottedPath("Cancelled");
                    Image.imgClose.Source = imgCancelled;
                    // Passing the queue length adds no bars, so this only shrinks the total size
                    // and resets the total bar.
                    AddorResetStatusBar(Uploadfileordirpaths.Count);
                }
                else if (Image.IsSuccessed == "Processing")
                {
                    Image.IsSuccessed = "Cancelled";
                    Image.txtStatus_foldername.Text = Image.txtStatus_foldername.GetDottedPath("Cancelled");
                    Image.imgClose.Source = imgCancelled;
                    // CancelAsync only sets CancellationPending; the worker's completion handler
                    // still runs and advances the queue.
                    mobjBackgroundWorker.CancelAsync();
                    AddorResetStatusBar(Uploadfileordirpaths.Count);
                }
            }
        }

        /// <summary>
        /// Total Status Bar event Handler
        /// </summary>
        void Totalfilestatusbar_CustomImageClicked(object sender, EventArgs e)
        {
            // Stops every waiting and running item; the window stays open.
            CloseAllUploadFiles();
        }

        public void filestausbar_CustomImageClicked(object sender, EventArgs e)
        {

            CloseAllUploadFiles();

        }
        /// <summary>
        /// Stop All uploads
        /// </summary>
        private void CloseAllUploadFiles()
        {
            // Once the whole queue is done, nothing is left to cancel.
            if (IsUploadDone)
            {
                return;
            }
            foreach (UC_FileuploadStatusbar item in singleuploadfilepanel.Children)
            {
                if (item.IsSuccessed != "Success" || item.IsSuccessed != "Failed" || item.IsSuccessed != "Cancelled")
                {
                    // Waiting items become Cancelled so the queue skips them, and the item that is
                    // Processing is also asked to stop through its worker.
                    if (item.IsSuccessed == "waiting")
                    {
                        item.IsSuccessed = "Cancelled";
                        item.txtStatus_foldername.Text = item.txtStatus_foldername.GetDottedPath("Cancelled");
                        item.imgClose.Source = imgCancelled;
                    }
                    else if (item.IsSuccessed == "Processing")
                    {
                        item.IsSuccessed = "Cancelled";
                        item.txtStatus_foldername.Text = item.txtStatus_foldername.GetDottedPath("Cancelled");
                        item.imgClose.Source = imgCancelled;
                        mobjBackgroundWorker.CancelAsync();
                    }
                }

            }
            // Shrinks Totalfilesize so later progress reports use the reduced total; the total bar
            // is not reset here.
            CalculateTotalFileSize();
        }

        /// <summary>
        /// Start upload 
        /// </summary>
        private void Uploadfiles()
        {
            // Marks the current bar Processing before the worker starts, so the cancel handlers
            // treat it as running. A new worker is built for each item, with progress and
            // cancellation enabled, and the bar is passed as the argument so DoWork can record its
            // error text.
            m_operationStart = DateTime.Now;
            (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).IsSuccessed = "Processing";
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);
            mobjBackgroundWorker.RunWorkerAsync(singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar);
        }

        /// <summary>
        /// Work for Uplod file
        /// </summary>        

        void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. A null Result with no Error is what RunWorkerCompleted reads
            // as success.
            try
            {
                // A false return gets a default error message when none was recorded, and the
                // Result "Failed" marks the item as failed.
                if (!CallUploadService())
                {
                    if (((e.Argument as UC_FileuploadStatusbar).exc == null) || ((e.Argument as UC_FileuploadStatusbar).exc == ""))
                        (e.Argument as UC_FileuploadStatusbar).exc = "Upload failed, please try again.";
                    e.Result = "Failed";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from an item already marked Cancelled are swallowed and leave Result
                // null, so the completion handler keeps the Cancelled state.
                if ((e.Argument as UC_FileuploadStatusbar).IsSuccessed != "Cancelled")
                {
                    (e.Argument as UC_FileuploadStatusbar).exc = ex.Message;
                    e.Result = ex;
                }
            }
        }
        /// <summary>
        /// Call Upload service
        /// </summary>
        private Boolean CallUploadService()
        {
            // Uploads the entry at the current index. The worker is passed by reference to the
            // upload routine, and ProgressChanged expects its UserState to be a long array whose
            // element 1 holds this file's uploaded bytes.
            try
            {
                FileUtilities objFileUtilities = new FileUtilities(parentClass);
                string uploadShortURL;
                string uploadFileID;
                string errorMessage;

                Boolean IsSuccess = objFileUtilities.UploadFiles(Uploadfileordirpaths[fileordirq].Uploadsrcfilepath, Uploadfileordirpaths[fileordirq].DestifolderId, Uploadfileordirpaths[fileordirq].Uploadsrcfilepath, Constants.COOKIE.ToString(), ref mobjBackgroundWorker,out uploadShortURL,out uploadFileID,out errorMessage);
                  // The error message, short URL and file id are written onto the bar through the
                  // parent window's dispatcher, because the bar is a UI element and this code runs
                  // on the worker thread.
                  parentClass.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).exc = errorMessage;
                                (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).uploadShortURL =  uploadShortURL;
                                (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).uploadFileID = uploadFileID;
                            }));
                return IsSuccess;

            }
            catch (Exception)
            {
                // Rethrows so that DoWork's catch records the message on the bar.
                throw;
            }
        }


        /// <summary>
        /// change Bars 
        /// </summary>        
        void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread and does nothing for a cancelled item.
            UC_FileuploadStatusbar Statusbarwindow = singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar;
            if (Statusbarwindow.IsSuccessed != "Cancelled")
            {
                long Fileuploadsize;
                string Totaltimeleft = "";
                long[] UploadProgressData = e.UserState as long[];
                // Total progress is the finished items plus the current file's bytes. Example:
                // sizes 100, 200 and 300 at index 1 with 50 bytes reported give {600, 150}.
                long[] Totaluploadprogress = { Totalfilesize, CalculateUploadedTotalFileSize() + UploadProgressData[1] };
                // The time estimate is recomputed only when the uploaded total changes. Because
                // Uploadedsize starts at 0, a first report of 0 bytes never reaches the division
                // in CalculateTotalFileUploadTime.
                if (Uploadedsize != Totaluploadprogress[1])
                {
                    TotalTimeleft = CalculateTotalFileUploadTime(Totaluploadprogress);
                    Uploadedsize = Totaluploadprogress[1];
                }
                else
                {
                    Uploadedsize = Totaluploadprogress[1];
                }
                Fileuploadsize = Totaluploadprogress[1];
                // Above 90 percent the close image is hidden and the waiting indicator is shown.
                SetWaitingPogrssBar_single(e.ProgressPercentage);
                Totaltimeleft = GetTotalTimeleftString(TotalTimeleft);
                string uploadpath = Uploadfileordirpaths[fileordirq].Uploadsrcfilepath;
                // The single bar's value is the current file's uploaded bytes, measured against
                // its maximum of the file length.
                SetProgressBarStatus_Upload(uploadpath, Statusbarwindow, UploadProgressData[1], UploadProgressData, Uploadfileordirpaths[fileordirq].DestiFoldername, "");
                
                // The total bar shows the recomputed item counts, the total uploaded bytes and the
                // time-left text.
                SetProgressBarStatus_Upload(GetTotalBarText(), Totalfilestatusbar, Fileuploadsize, Totaluploadprogress, "", Totaltimeleft);
            }
        }

        #region SetProgressBarStatus

        /// <param name="plngarrProgressdata">0th: Total, 1st : Downloaded</param>
        private void SetProgressBarStatus_Upload(string pstrUploadOrDownload, UC_FileuploadStatusbar pobjProgressBarWindow, long pintProgressPercentage, long[] plngarrProgressdata, string Foldername, string TimeLeft)
        {
            // Despite the parameter name, callers pass byte counts, which match the bars'
            // byte-length maximums.
            pobjProgressBarWindow.prgBarStatus1.Value = pintProgressPercentage;

            string _strTotalBarText = "";

            if (plngarrProgressdata != null)
            {
                // The size text shows element 0 of the array, the total size, not the uploaded
                // amount.
                _strTotalBarText = Helper.GetFileSize(plngarrProgressdata[0]);
            }
            pobjProgressBarWindow.txtStatus.Text = pobjProgressBarWindow.txtStatus.GetDottedPath(pstrUploadOrDownload);
            pobjProgressBarWindow.txtStatus_FileSize.Text = " - " + _strTotalBarText;
            pobjProgressBarWindow.txtStatus_foldername.Text = pobjProgressBarWindow.txtStatus_foldername.GetDottedPath(Foldername);
            pobjProgressBarWindow.txtStatus_Timeleft.Text = TimeLeft;
        }

        /// <summary>
        /// Examples: 125 seconds gives 125/60 = 2, plus one, so "3 Minutes Left". 45 seconds gives
        /// "45 Seconds Left". 0 gives an empty string.
        /// </summary>
        private string GetTotalTimeleftString(long TotalTimeleft)
        {
            if (TotalTimeleft != 0)
            {
                if (TotalTimeleft / 60 > 0)
                {

                    long min = TotalTimeleft / 60;
                    min = min + 1;
                    return min.ToString() + " Minutes Left";
                }
                return TotalTimeleft % 60 + " Seconds Left";
            }
            return "";
        }


        #endregion

        /// <summary>
        /// After Action Completed
        /// </summary>        
        void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Success requires both no error and no Result. A clean completion of a cancelled item
            // leaves it Cancelled and does not add to the failure count.
            UC_FileuploadStatusbar Statusbarwindow = singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar;
            if (e.Error == null && e.Result == null)
            {
                if (Statusbarwindow.IsSuccessed != "Cancelled")
                {
                    Statusbarwindow.prgBarStatus1.Value = Statusbarwindow.prgBarStatus1.Maximum;
                    Statusbarwindow.UCFileUploadProgressBar.Visibility = Visibility.Hidden;
                    Statusbarwindow.imgClose.Visibility = Visibility.Visible;
                    Statusbarwindow.IsSuccessed = "Success";
                    // Tells the side panel to drop its cached data for the destination folder that
                    // just received the file.
                    parentClass.newSidePanelControlforOutlook.removeDataFromCache(Uploadfileordirpaths[fileordirq].DestifolderId);

                }
            }
            else
            {
                // Counts toward the total bar's error summary.
                FaileduploadCount++;
                Statusbarwindow.UCFileUploadProgressBar.Visibility = Visibility.Hidden;
                Statusbarwindow.imgClose.Visibility = Visibility.Visible;
                Statusbarwindow.IsSuccessed = "Failed";
            }
            // The bar is coloured before the index moves, because both steps use fileordirq.
            setSuccessorFailedStatusbar();
            ProcessNextUploadFile();
        }

        private void ProcessNextUploadFile()
        {
            // Compares against the current queue length, so entries appended while uploads run are
            // reached naturally. Cancelled entries are skipped by recursion: with four items at
            // index 0 and items 1 and 2 cancelled, the upload starts at index 3.
            if (fileordirq != Uploadfileordirpaths.Count - 1)
            {
                fileordirq++;
                if ((singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).IsSuccessed != "Cancelled")
                    Uploadfiles();
                else
                    ProcessNextUploadFile();
            }
            else
            {
                // The done state is set first; when every item succeeded it can close the windows
                // before the total bar below is coloured.
                Setuploadstatusbutton(true);
                setTotalSuccessorFailedStatusbar();
            }
        }

        /// <summary>
        /// Both branches fill the total bar to its maximum and clear the time-left text.
        /// </summary>
        private void setTotalSuccessorFailedStatusbar()
        {
            if (FaileduploadCount == 0)
            {
                Totalfilestatusbar.prgBarStatus1.Foreground = (SolidColorBrush)FindResource("PBSuccess");
                Totalfilestatusbar.imgClose.Source = Imagedone;
                Totalfilestatusbar.txtStatus_Timeleft.Text = "";
                Totalfilestatusbar.txtStatus_foldername.Text = "";
                Totalfilestatusbar.txtStatus.Text = Totalfilestatusbar.txtStatus.GetDottedPath(GetTotalBarText());
                Totalfilestatusbar.txtStatus_FileSize.Text = " - " + Helper.GetFileSize((double)Totalfilesize);
                Totalfilestatusbar.prgBarStatus1.Value = Totalfilestatusbar.prgBarStatus1.Maximum;
            }
            else
            {
                // The counts come from the last GetTotalBarText call and cover only non-cancelled
                // items. Example: five items with two failed give "Uploaded  3 of 5  Items " and
                // "2 Errors".
                Totalfilestatusbar.txtStatus.Text = Totalfilestatusbar.txtStatus.GetDottedPath("Uploaded  " + (FolderCount + FileCount - FaileduploadCount) + " of " + (FolderCount + FileCount) + "  Items ");
                Totalfilestatusbar.prgBarStatus1.Foreground = (SolidColorBrush)FindResource("PBFail");
                Totalfilestatusbar.txtStatus_Timeleft.Text = "";

                Totalfilestatusbar.txtStatus_foldername.Foreground = Brushes.Red;
                if (FaileduploadCount == 1)
                    Totalfilestatusbar.txtStatus_foldername.Text = Totalfilestatusbar.txtStatus_foldername.GetDottedPath(FaileduploadCount + " Error");
                else
                    Totalfilestatusbar.txtStatus_foldername.Text = Totalfilestatusbar.txtStatus_foldername.GetDottedPath(FaileduploadCount + " Errors");
                Totalfilestatusbar.txtStatus_FileSize.Text = " - " + Helper.GetFileSize((double)Totalfilesize);
                Totalfilestatusbar.prgBarStatus1.Value = Totalfilestatusbar.prgBarStatus1.Maximum;
            }
        }

        private void setSuccessorFailedStatusbar()
        {
            // Colours the bar for the current index from its final state.
            UC_FileuploadStatusbar Uploadfiles = singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar;
            if (Uploadfiles.IsSuccessed == "Success")
            {
                Uploadfiles.prgBarStatus1.Foreground = (SolidColorBrush)FindResource("PBSuccess");
                Uploadfiles.imgClose.Source = Imagedone;
                return;
            }
            else if (Uploadfiles.IsSuccessed == "Failed")
            {
                // A failed item shows a full bar in the PBFail colour, a red "Failed" label and an
                // error icon whose tooltip is the recorded message or a fallback.
                Uploadfiles.prgBarStatus1.Value = Uploadfiles.prgBarStatus1.Maximum;
                Uploadfiles.txtStatus_foldername.Foreground = Brushes.Red;
                Uploadfiles.UCFileUploadProgressBar.Visibility = Visibility.Hidden;
                Uploadfiles.imgClose.Visibility = Visibility.Visible;
                Uploadfiles.txtStatus_foldername.Text = Uploadfiles.txtStatus_foldername.GetDottedPath("Failed");
                Uploadfiles.imgerror.Visibility = Visibility.Visible;
                if (Uploadfiles.exc != null)
                {
                    Uploadfiles.imgerror.ToolTip = Uploadfiles.exc.ToString();
                }
                else
                {
                    Uploadfiles.imgerror.ToolTip = "Unknown Error !! ";
                }
                Uploadfiles.prgBarStatus1.Foreground = (SolidColorBrush)FindResource("PBFail");

            }
            else if (Uploadfiles.IsSuccessed == "Cancelled")
            {
                // A cancelled item's bar is emptied and turned white.
                Uploadfiles.prgBarStatus1.Value = 0;
                Uploadfiles.prgBarStatus1.Foreground = Brushes.White;
            }
        }

        private void SetWaitingPogrssBar_single(int Percentage)
        {
            // Above 90 percent the close image is hidden, so the item can no longer be clicked to
            // cancel, and the UCFileUploadProgressBar control is shown. Lower values restore the
            // close image.
            if (Percentage > 90)
            {
                (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).imgClose.Visibility = Visibility.Hidden;
                (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).UCFileUploadProgressBar.Visibility = Visibility.Visible;
            }
            else
            {
                (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).imgClose.Visibility = Visibility.Visible;
                (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).UCFileUploadProgressBar.Visibility = Visibility.Hidden;
            }
        }

        public long CalculateTotalFileUploadTime(long[] llngarrProgressdata_total)
        {
            // Scales the elapsed time by total/uploaded to estimate the full duration, then
            // subtracts the elapsed time. Example: 20000 ms elapsed with 600 total and 150
            // uploaded bytes gives 80000 ms expected and 60000 ms left, returned as 60 seconds.
            // Element 1 must be nonzero.
            TimeSpan span = DateTime.Now.Subtract(m_operationStart_toal);
            long ExpectedTime = Convert.ToInt64(span.TotalMilliseconds * llngarrProgressdata_total[0]) / llngarrProgressdata_total[1];
            long TimeLeft = Convert.ToInt64(ExpectedTime - span.TotalMilliseconds);
            TimeLeft = Convert.ToInt64(ConvertMillisecondsToSeconds(TimeLeft));
            return TimeLeft;
        }

        public static double ConvertMillisecondsToSeconds(double milliseconds)
        {
            // Example: 60000 gives 60.0.
            return TimeSpan.FromMilliseconds(milliseconds).TotalSeconds;
        }

        private void Addmorefiles_Click(object sender, RoutedEventArgs e)
        {
            // WinForms file dialog with multi-select; the result is checked by its enum name "OK".
            System.Windows.Forms.OpenFileDialog Openfiledialog = new System.Windows.Forms.OpenFileDialog();
            Openfiledialog.Multiselect = true;
            string dialogResult = Openfiledialog.ShowDialog().ToString();
            if (dialogResult.Equals("OK"))
            {
                LastUploadCount = Uploadfileordirpaths.Count;
                // New files go to the same destination as the current last queue entry.
                AddmoreFiles(Openfiledialog.FileNames, Uploadfileordirpaths[LastUploadCount - 1].DestiFoldername, Uploadfileordirpaths[LastUploadCount - 1].DestifolderId);
            }
        }

        public void AddmoreFiles(string[] filenames, string Destifoldername, string destifolderID)
        {
            // Index where the appended entries start; bars are built only from here onward.
            LastUploadCount = Uploadfileordirpaths.Count;
            // Replaces the header text with the destination of the added files.
            txtStatus.Text = "  Upload to " + Destifoldername;
            txtStatus.ToolTip = txtStatus.Text;
            foreach (string item in filenames)
            {
                UploadFilesorFolderList uploadEntry = new UploadFilesorFolderList();
                uploadEntry.Uploadsrcfilepath = item;
                uploadEntry.DestiFoldername = Destifoldername;
                uploadEntry.DestifolderId = destifolderID;
                Uploadfileordirpaths.Add(uploadEntry);
            }

            // Creates bars for the new entries only, then recomputes totals over all bars.
            AddorResetStatusBar(LastUploadCount);
            // If the queue had already finished, this restarts it at the first new entry, since
            // fileordirq still points at the old last item. While uploads are still running, the
            // running chain reaches the new entries by itself.
            if (IsUploadDone)
            {
                ProcessNextUploadFile();
            }
            // Clears the done state so the button reads "Stop Upload" again while the new files upload.
            Setuploadstatusbutton(false);
            Hideordone.Content = "Stop Upload";

        }

        public bool IsFileorDirectory(string Filepath)
        {
            try
            {
                // Returns true only when the Directory attribute is set. A missing path or an
                // access error is logged and treated as a file.
                FileAttributes attr = File.GetAttributes(Filepath);

                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("IsFileorDirectory" + e.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// User can also close from app. so hide when upload in progress
        /// </summary>
        private void UploadFiles_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While uploading, the close is cancelled and the window is hidden, so the workers
            // keep running. After completion it only resets the cursor and lets the close proceed.
            if (IsUploadDone == false)
            {
                Hideordone.Content = "Stop Upload";
                e.Cancel = true;
                this.Hide();
            }
            else
            {
                HideStatusBar();
            }
        }

        /// <summary>
        /// Stop uploads or close when done
        /// </summary>       
        public void Hideordone_Click(object sender, RoutedEventArgs e)
        {
            // Before completion this button stops all uploads; afterwards it closes the window.
            if (IsUploadDone == false)
            {
                Totalfilestatusbar_CustomImageClicked(null, null);
            }
            else
            {
                HideStatusBar();
                this.Close();
            }
        }

        public void CloseorHideWindow()
        {
            // Public counterpart of the Closing logic: hides the window while uploads run and
            // closes it once they are done.
            if (IsUploadDone == false)
            {
                this.Hide();
            }
            else
            {
                HideStatusBar();
                this.Close();
            }
        }

        /// <summary>
        /// Reset Cursor
        /// </summary>
        public void HideStatusBar()
        {
            // Only resets the window's cursor to the arrow.
            this.Cursor = System.Windows.Input.Cursors.Arrow;

        }
        #endregion

        private void Addmorefiles_MouseEnter(object sender, MouseEventArgs e)
        {
            // Parses the hex colour into a new brush on every hover.
            Addmorefiles.Foreground = (System.Windows.Media.SolidColorBrush)new BrushConverter().ConvertFrom("#FF488CB4");
        }

        private void Addmorefiles_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores white when the pointer leaves.
            Addmorefiles.Foreground = (System.Windows.Media.SolidColorBrush)Brushes.White;
        }

    }
}
