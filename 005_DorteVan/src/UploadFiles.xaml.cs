/*
 * Uploads a queue of local files to remote folders one at a time and shows the progress in this
 * window, in a total bar, and (unless MainFrameControl.launchFormOutlook is set) on the main
 * frame's status bar. Uploadfileordirpaths and singleuploadfilepanel.Children are kept parallel by
 * index, and fileordirq is the cursor into both. The constructor builds the bars and starts a
 * BackgroundWorker for the first item. Each worker's completion handler styles that item's bar and
 * calls ProcessNextUploadFile, which moves the cursor past cancelled items until the last one is
 * done and the window closes. Per-item state is the string IsSuccessed on each bar ("waiting",
 * "Processing", "Success", "Failed", "Cancelled"), and the cancel, progress and completion paths
 * all branch on it. Items with a version number go through UploadNewFileVersion and may show a
 * tray balloon, which is gated by an exclusive lock on a shared queue file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DorteVan;
using SeldaTra;
using System.Threading;
using System.Windows.Threading;
using System.Data.SqlTypes;
using System.Timers;
using System.Drawing;
using Hardcodet.Wpf.TaskbarNotification;
using System.Net.NetworkInformation;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UploadFiles.xaml
    /// </summary>
    public partial class UploadFiles : Window
    {
        #region Images
        /// <summary>
        /// Icons are loaded once per window from pack URIs and reused for every bar's close, done
        /// and cancelled states.
        /// </summary>
        BitmapImage Imageclose = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Upload_Close.png", UriKind.Absolute);
        BitmapImage imgFile = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Upload_files.png", UriKind.Absolute);
        BitmapImage imgfolder = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/folder.png", UriKind.Absolute);
        BitmapImage Imagedone = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Done.png", UriKind.Absolute);
        BitmapImage Uploadimage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_menu.png", UriKind.Absolute);
        BitmapImage imgCancelled = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_cancel.png", UriKind.Absolute);
        /// <summary>
        /// Items to upload. Entry i is described by singleuploadfilepanel.Children[i], so the list
        /// and the panel must grow together; AddmoreFiles appends to both.
        /// </summary>
        List<UploadFilesorFolderList> Uploadfileordirpaths { get; set; }

        /// <summary>
        /// Index of the item the current worker is uploading. It only moves forward, in
        /// ProcessNextUploadFile, and it is read again when dispatched lambdas run, not when they
        /// are queued.
        /// </summary>
        int fileordirq = 0;
        /// <summary>
        /// A new worker is created for each item in Uploadfiles. It is passed by ref to
        /// FileUtilities so uploads can report progress and check for cancellation, and CancelAsync
        /// from the cancel handlers always targets the item that is currently running.
        /// </summary>
        BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Sum, over non-cancelled bars whose path is an existing file, of file length plus the
        /// multipart header estimate from GetheaderSize. CalculateTotalFileSize recomputes it, and
        /// the total bars use it as their progress maximum.
        /// </summary>
        long Totalfilesize = 0;
        /// <summary>
        /// Raw byte length of the files before the cursor, rebuilt on every progress event by
        /// CalculateUploadedTotalFileSize.
        /// </summary>
        long Totaluploadedfilesize = 0;
        /// <summary>
        /// Counts every worker completion that had an error or a result. It is never reset, so the
        /// summary text includes failures from earlier batches when files are added later.
        /// </summary>
        int FaileduploadCount = 0;
        MainFrame MainFrameControl;
        UC_FileuploadStatusbar Totalfilestatusbar;
        /// <summary>
        /// FolderCount and FileCount are recomputed from the panel by GetFolderorFileCount each
        /// time GetTotalBarText runs.
        /// </summary>
        int FolderCount = 0;
        int FileCount = 0;
        /// <summary>
        /// Becomes true once the last item has been processed. Closing uses it to choose between
        /// hiding and really closing, and AddmoreFiles uses it to restart the queue.
        /// </summary>
        public bool IsUploadDone = false;
        /// <summary>
        /// One-shot timer started when the network drops, giving the connection 60 seconds to come
        /// back before pending uploads are cancelled.
        /// </summary>
        DispatcherTimer mobjTimerClose;
        /// <summary>
        /// Number of bars not in the "waiting" state, counted in CalculateUploadedTotalFileSize.
        /// </summary>
        int Processeduplodcount = 0;
        /// <summary>
        /// Reset each time a new item starts in Uploadfiles.
        /// </summary>
        DateTime m_operationStart = DateTime.Now;
        /// <summary>
        /// Last total of uploaded bytes seen by the progress handler. The time-left estimate is
        /// recomputed only when this total changes.
        /// </summary>
        long Uploadedsize = 0;
        /// <summary>
        /// Estimated seconds remaining for the whole batch, as returned by
        /// CalculateTotalFileUploadTime.
        /// </summary>
        long TotalTimeleft = 0;
        /// <summary>
        /// When true, ShowNotification does nothing and the balloon is not updated;
        /// closenotificatioPopup sets it back to false after each item.
        /// </summary>
        public bool IsnotificationClosed = false;
        /// <summary>
        /// Number of items that existed before new ones were appended, so that bars are created
        /// only for the new entries.
        /// </summary>
        int LastUploadCount = 0;
        /// <summary>
        /// Tray balloon for the current versioned upload; null while none is shown, which also lets
        /// ShowNotification create a new one.
        /// </summary>
        private UC_PopupUploadPogress Notificationpopup;
        /// <summary>
        /// Open handle on the shared notification queue file. Holding it, opened with
        /// FileShare.None, means this window owns the single balloon slot until ResetNotificationQ
        /// closes it.
        /// </summary>
        FileStream stream;
        /// <summary>
        /// Set once when the window is created; all time-left estimates are measured from this
        /// point and not from the start of each item.
        /// </summary>
        DateTime m_operationStart_toal = DateTime.Now;
        /// <summary>
        /// Polls every 5 seconds on a thread-pool thread while the queue file is held elsewhere;
        /// each tick is marshalled back to the dispatcher.
        /// </summary>
        System.Timers.Timer NotificationQtimer;
        #endregion

        #region Constructor
        /// <summary>
        /// Handles network loss by hiding the add-files link, showing the no-network label and
        /// starting the close timer, and undoes the visibility change when the network returns.
        /// Uploads already running are not touched here.
        /// </summary>
        public void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            try
            {
                if (!e.IsAvailable)
                {
                    Addmorefiles.Visibility = Visibility.Hidden;
                    lblNoNetwork.Visibility = Visibility.Visible;
                    // Every loss starts a new timer, and the tick checks the network again, so a
                    // connection that returns within 60 seconds leaves the queue intact.
                    StartCloseTimerJob();
                }
                else
                {
                    Addmorefiles.Visibility = Visibility.Visible;
                    lblNoNetwork.Visibility = Visibility.Hidden;
                }

            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  NetworkChange_NetworkAvailabilityChanged()  " + exc.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Creates a new 60-second DispatcherTimer each call; its tick runs on the UI thread.
        /// </summary>
        public void StartCloseTimerJob()
        {
            try
            {
                mobjTimerClose = new DispatcherTimer();
                mobjTimerClose.Tick += new EventHandler(mobjTimerClose_Tick);
                mobjTimerClose.Interval = TimeSpan.FromSeconds(60);
                mobjTimerClose.Start();
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  StartCloseTimerJob()  " + exc.Message, LoggingLevel.Error, null, true);
            }
        }

        private void mobjTimerClose_Tick(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Inside uploadfiles mobjTimerClose_Tick----", LoggingLevel.Trace, null, false);
                ((DispatcherTimer)sender).Stop();
                bool isnetworkavailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                // Still offline after the delay: cancel every waiting or running item the same way
                // the total bar's close icon does.
                if (!isnetworkavailable)
                {
                    CloseAllUploadFiles();
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  mobjTimerClose_Tick()  " + exc.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// List consisting of single file or directory
        /// </summary>
        public UploadFiles(MainFrame MainFrameControl, List<UploadFilesorFolderList> Uploadfileordirpaths)
        {
            try
            {
                InitializeComponent();

                Addmorefiles.Visibility = Visibility.Visible;
                lblNoNetwork.Visibility = Visibility.Hidden;

                if (NotificationQtimer != null)
                {
                    NotificationQtimer.Elapsed -= NotificationQtimer_Tick;
                    NotificationQtimer.Enabled = false;
                    NotificationQtimer.Stop();
                    NotificationQtimer = null;
                }

                // Created but not started. ISNotificationQReady starts it only when the queue file
                // is busy and stops it once the lock is taken.
                NotificationQtimer = new System.Timers.Timer();
                NotificationQtimer.Interval = 5000;
                NotificationQtimer.Elapsed += new ElapsedEventHandler(NotificationQtimer_Tick);
                NotificationQtimer.AutoReset = true;

                this.MainFrameControl = MainFrameControl;
                this.Uploadfileordirpaths = Uploadfileordirpaths;

                // In the normal mode, the main frame's status bar close icon cancels the whole
                // batch. In launchFormOutlook mode that bar is not used, so no handler is
                // attached.
                if (!MainFrameControl.launchFormOutlook)
                {
                    MainFrameControl.uploadfileStatusBar.CustomImageClicked +=
                    new UC_FileStatusBar.CustomImageClickedHandler(filestausbar_CustomImageClicked);
                }

                // Reads the first item's destination, so the list must hold at least one entry;
                // otherwise the exception lands in the catch below and no upload starts.
                txtStatus.Text = txtStatus.Text + Uploadfileordirpaths[0].DestiFoldername;
                txtStatus.ToolTip = txtStatus.Text;
                if (!MainFrameControl.launchFormOutlook)
                {
                    MainFrameControl.uploadfileStatusBar.imgClose.Visibility = Visibility.Hidden;
                }

                // Sets IsUploadDone to false and labels the button "Hide" before any work begins.
                Setuploadstatusbutton(false);
                // Order matters: the total bar must exist before AddorResetStatusBar refreshes it,
                // and the per-item bars must exist before Uploadfiles indexes
                // Children[fileordirq].
                AddTotalStatusBar();
                AddorResetStatusBar(0);

                Uploadfiles();

                // In launchFormOutlook mode, files can't be added and the button becomes a stop
                // control; Hideordone_Click sends it to the cancel-all path.
                if (MainFrameControl.launchFormOutlook)
                {
                    Addmorefiles.Visibility = Visibility.Hidden;
                    Hideordone.Content = "Stop Upload";
                }

            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  InitializeComponent()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// With true, copies the upload results back into the list and closes the window; Closing
        /// then sees IsUploadDone and lets the close proceed. With false, it only relabels the
        /// button.
        /// </summary>
        public void Setuploadstatusbutton(bool Uploadstatus)
        {
            try
            {
                IsUploadDone = Uploadstatus;

                if (IsUploadDone)
                {
                    Hideordone.Content = "Done";
                    // Must run before Close so that callers holding the list can read the short
                    // URL and file ID of each successful item.
                    GetShortURLandFileID();
                    Close();
                }
                else
                    Hideordone.Content = "Hide";
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  Setuploadstatusbutton()  " + exc.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Walks the list and the panel by the same index. For bars marked "Success" that have a
        /// non-null file ID, it copies the URL and ID the worker stored on the bar into the
        /// matching list entry.
        /// </summary>
        public void GetShortURLandFileID()
        {
            try
            {
                for (int i = 0; i < Uploadfileordirpaths.Count; i++)
                {
                    UC_FileuploadStatusbar SingleFileStatusBar = singleuploadfilepanel.Children[i] as UC_FileuploadStatusbar;
                    if (SingleFileStatusBar.IsSuccessed == "Success")
                    {
                        if (SingleFileStatusBar.uploadFileID != null)
                        {
                            Uploadfileordirpaths[i].uploadShortURL = SingleFileStatusBar.uploadShortURL;
                            Uploadfileordirpaths[i].uploadFileID = SingleFileStatusBar.uploadFileID;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  GetShortURLandFileID()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        #region Status bar methods
        /// <summary>
        /// Creates the single summary bar above the per-item bars. Its menu icon is hidden, and its
        /// close icon cancels the whole batch.
        /// </summary>
        private void AddTotalStatusBar()
        {
            try
            {
                Totalfilestatusbar = new UC_FileuploadStatusbar();
                TotalUploadFilePanel.Children.Add(Totalfilestatusbar);
                Totalfilestatusbar.txtStatus.Foreground = System.Windows.Media.Brushes.Blue;
                Totalfilestatusbar.imgUploadMenu.Visibility = Visibility.Hidden;
                Totalfilestatusbar.CustomImageClicked +=
                  new UC_FileuploadStatusbar.CustomImageClickedHandler(Totalfilestatusbar_CustomImageClicked);
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  AddTotalStatusBar()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }


        /// <summary>
        /// Adds bars for items from the given index onward, then recomputes the total size and
        /// refreshes the total bars. Passing Uploadfileordirpaths.Count adds nothing and only
        /// refreshes the totals, which is how the cancel and completion paths use it.
        /// </summary>
        private void AddorResetStatusBar(int LastUploadCount)
        {
            try
            {
                AddSinglestatusbar(LastUploadCount);
                CalculateTotalFileSize();
                SetTotalStatusbar();
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  AddorResetStatusBar()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Each iteration has its own try, so a failure on one path is logged and the loop goes on
        /// to the next item.
        /// </summary>
        private void AddSinglestatusbar(int LastUploadCount)
        {
            for (int i = LastUploadCount; i < Uploadfileordirpaths.Count; i++)
            {
                try
                {
                    #region Add Single status bar for each file

                    UC_FileuploadStatusbar SinglefilestatusBar = new UC_FileuploadStatusbar();
                    SinglefilestatusBar.CustomImageClicked +=
                        new UC_FileuploadStatusbar.CustomImageClickedHandler(Singlefilestausbar_CustomImageClicked);
                    // FilePath on the bar is what the size, count and progress code later checks
                    // with File.Exists.
                    SinglefilestatusBar.FilePath = Uploadfileordirpaths[i].Uploadsrcfilepath;
                    singleuploadfilepanel.Children.Add(SinglefilestatusBar);
                    string FilenameorDirName = string.Empty;
                    // Versioned items are temporary copies made by AddmoreFiles, so only the file
                    // name is shown; other items show the full source path.
                    if (!string.IsNullOrEmpty(Uploadfileordirpaths[i].versionNumber))
                    {
                        FilenameorDirName = System.IO.Path.GetFileName(Uploadfileordirpaths[i].Uploadsrcfilepath);
                    }
                    else
                    {
                        FilenameorDirName = Uploadfileordirpaths[i].Uploadsrcfilepath;
                    }
                    // Stays 0 for directories and missing paths. The bar maximum is the raw
                    // length, but the size text adds the header estimate: a 1,000-byte file with a
                    // 300-byte estimate is labelled as 1,300 bytes through Helper.GetFileSize.
                    long filesize = 0;
                    if (File.Exists(Uploadfileordirpaths[i].Uploadsrcfilepath))
                    {
                        FileInfo FileInfo = new FileInfo(Uploadfileordirpaths[i].Uploadsrcfilepath);
                        filesize = FileInfo.Length;
                    }
                    StatusbarInitialize(SinglefilestatusBar, SetFolderorFilesImage(SinglefilestatusBar.FilePath), filesize, FilenameorDirName, Helper.GetFileSize((filesize + GetheaderSize(Uploadfileordirpaths[i].Uploadsrcfilepath.ToString()))), Uploadfileordirpaths[i].DestiFoldername);
                    #endregion

                }
                catch (Exception exc)
                {
                    Helper.WriteToLogFile("UploadFiles.cs -  AddSinglestatusbar()  " + exc.Message, LoggingLevel.Error, null, true);
                }


            }

        }

        /// <summary>
        /// The main frame bar gets one combined text of counts and size; the in-window total bar
        /// gets the counts and the size in separate fields and an empty folder field.
        /// </summary>
        private void SetTotalStatusbar()
        {
            try
            {
                if (!MainFrameControl.launchFormOutlook)
                {
                    MainFrameControl.griduploadStatusBar.Visibility = Visibility.Visible;
                    StatusbarInitialize(MainFrameControl.uploadfileStatusBar, Uploadimage, Totalfilesize, GetTotalBarText() + " - " + Helper.GetFileSize(Totalfilesize));
                }
                StatusbarInitialize(Totalfilestatusbar, Uploadimage, Totalfilesize, GetTotalBarText(), " - " + Helper.GetFileSize(Totalfilesize), "");


            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  SetTotalStatusbar()  " + exc.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// Overload for the main frame's UC_FileStatusBar: 32-pixel menu icon, 16-pixel close icon,
        /// progress maximum and a shortened status text.
        /// </summary>
        private void StatusbarInitialize(UC_FileStatusBar FileStatusBar, BitmapImage Imagefolderorfile, long progrsspermax, string statusText)
        {
            try
            {
                FileStatusBar.imgUploadMenu.Source = Imagefolderorfile;
                FileStatusBar.imgUploadMenu.Width = 32;
                FileStatusBar.imgUploadMenu.Height = 32;
                FileStatusBar.imgClose.Source = Imageclose;
                FileStatusBar.imgClose.Width = 16;
                FileStatusBar.imgClose.Height = 16;
                FileStatusBar.prgBarStatus1.Maximum = progrsspermax;
                FileStatusBar.prgBarStatus1.Foreground = FindResource("PBInProgress") as SolidColorBrush;
                FileStatusBar.txtStatus.Text = FileStatusBar.txtStatus.GetDottedPath(statusText);
                return;
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  StatusbarInitialize()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Overload for the per-item and total UC_FileuploadStatusbar controls, which also have
        /// size and folder fields; the icon sizes differ from the main frame overload.
        /// </summary>
        private void StatusbarInitialize(UC_FileuploadStatusbar FileStatusBar, BitmapImage Imagefolderorfile, long progrsspermax, string statusText, string Totalsize, string Foldername)
        {
            try
            {
                FileStatusBar.imgUploadMenu.Source = Imagefolderorfile;
                FileStatusBar.imgUploadMenu.Width = 16;
                FileStatusBar.imgUploadMenu.Height = 16;
                FileStatusBar.imgClose.Visibility = Visibility.Visible;
                FileStatusBar.imgClose.Source = Imageclose;
                FileStatusBar.imgClose.Width = 24;
                FileStatusBar.imgClose.Height = 24;
                FileStatusBar.prgBarStatus1.Maximum = progrsspermax;
                FileStatusBar.prgBarStatus1.Foreground = FindResource("PBInProgress") as SolidColorBrush;
                FileStatusBar.txtStatus.Text = FileStatusBar.txtStatus.GetDottedPath(statusText);
                FileStatusBar.txtStatus_FileSize.Text = " - " + Totalsize;
                FileStatusBar.txtStatus_foldername.Text = FileStatusBar.txtStatus_foldername.GetDottedPath(Foldername);
                return;
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  StatusbarInitialize()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }



        /// <summary>
        /// Picks the bar icon. Otherwise the extension without its dot (e.g. "report.pdf" gives
        /// "pdf") is mapped by Helper to an image under Resources/Common; a null image or an
        /// exception falls back to the generic file icon.
        /// </summary>
        private BitmapImage SetFolderorFilesImage(string Filepath)
        {
            try
            {
                if (IsFileorDirectory(Filepath) && File.Exists(Filepath))
                {
                    return imgfolder;
                }
                else
                {
                    BitmapImage img = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/" + Helper.GetFileIconFromExtension_Downloadfiles(System.IO.Path.GetExtension(Filepath).TrimStart(new char[] { '.' }), false), UriKind.Absolute);
                    if (img != null)
                    {
                        return img;
                    }
                    else
                    {
                        return imgFile;
                    }

                }
            }
            catch (Exception exc)
            {

                Helper.WriteToLogFile("UploadFiles.cs -  SetFolderorFilesImage()  " + exc.Message, LoggingLevel.Error, null, true);
            }
            return imgFile;

        }


        /// <summary>
        /// Recomputes from the panel instead of the list, so a bar marked "Cancelled" drops out and
        /// the total shrinks after a cancel.
        /// </summary>
        private void CalculateTotalFileSize()
        {
            try
            {
                Totalfilesize = 0;
                foreach (var child in singleuploadfilepanel.Children)
                {
                    UC_FileuploadStatusbar Singlefilestatusbar = child as UC_FileuploadStatusbar;
                    if (Singlefilestatusbar.IsSuccessed != "Cancelled")
                    {
                        if (File.Exists(Singlefilestatusbar.FilePath))
                        {
                            FileInfo FileInfo = new FileInfo(Singlefilestatusbar.FilePath);
                            Totalfilesize = Totalfilesize + FileInfo.Length;
                            Totalfilesize = Totalfilesize + GetheaderSize(Singlefilestatusbar.FilePath.ToString());
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  CalculateTotalFileSize()  " + exc.Message, LoggingLevel.Error, null, true);
            }




        }

        /// <summary>
        /// Estimates the multipart/form-data overhead that wraps one file: boundary line, the "abc"
        /// form field, boundary line again, the file part header and the closing trailer. It
        /// returns 0 for a null or empty name and on any error.
        /// </summary>
        public long GetheaderSize(string filename)
        {
            Int64 bytesWritten = 0;
            try
            {
                if (filename != null && filename != string.Empty)
                {
                    // The boundary is 27 dashes plus the current tick count in hex, so its length
                    // follows the number of hex digits; with 15 digits it is 42 characters and
                    // each boundary line is 48 bytes.
                    string formDataBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
                    byte[] boundarybytes =
                        System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "\r\n");

                    string formitem = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                    string formitemabc = string.Format(formitem, "abc", "abc-val");
                    byte[] formitembytesabc = System.Text.Encoding.UTF8.GetBytes(formitemabc);

                    const string headerTemplate =
                        "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" +
                        "Content-Type: {2}\r\n\r\n";
                    // The header embeds the name exactly as passed (here the full path) and is
                    // encoded as UTF-8, so longer paths and non-ASCII characters give a larger
                    // estimate.
                    string header = string.Format(headerTemplate, "file", filename, Helper.GetContentType(System.IO.Path.GetExtension(filename)));
                    byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);

                    byte[] trailer =
                           System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "--\r\n");

                    // The boundary line is counted twice because it appears before the form field
                    // and again before the file header. The file bytes are not included; callers
                    // add the length themselves.
                    bytesWritten = boundarybytes.Length;
                    bytesWritten = bytesWritten + formitembytesabc.Length;
                    bytesWritten = bytesWritten + boundarybytes.Length;
                    bytesWritten = bytesWritten + headerbytes.Length;
                    bytesWritten = bytesWritten + trailer.Length;
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  GetheaderSize()  " + exc.Message, LoggingLevel.Error, null, true);
            }


            return bytesWritten;

        }



        /// <summary>
        /// Sums the raw lengths, without header estimates, of non-cancelled existing files whose
        /// index is below the cursor. Finished items count as uploaded whether they succeeded or
        /// failed, so the total bar advances past failures.
        /// </summary>
        private long CalculateUploadedTotalFileSize()
        {
            try
            {
                Totaluploadedfilesize = 0;
                Processeduplodcount = 0;
                for (int i = 0; i < Uploadfileordirpaths.Count; i++)
                {
                    UC_FileuploadStatusbar statusbar = singleuploadfilepanel.Children[i] as UC_FileuploadStatusbar;
                    if (statusbar != null && File.Exists(statusbar.FilePath) && statusbar.IsSuccessed != "Cancelled")
                    {
                        if (i < fileordirq)
                        {
                            FileInfo FileInfo = new FileInfo(statusbar.FilePath);
                            Totaluploadedfilesize = Totaluploadedfilesize + FileInfo.Length;
                        }
                    }
                    // Counts each bar that has left the "waiting" state, including finished,
                    // failed and cancelled ones.
                    if (statusbar.IsSuccessed != "waiting")
                    {
                        Processeduplodcount++;
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  CalculateUploadedTotalFileSize()  " + exc.Message, LoggingLevel.Error, null, true);
            }
            return Totaluploadedfilesize;
        }

        /// <summary>
        /// Builds the count label from fresh counts, e.g. 3 files and 1 folder give " 3  Files
        /// &amp; 1  Folders ", 2 files alone give " 2  Files ", and no items give "0 Files".
        /// </summary>
        private string GetTotalBarText()
        {
            try
            {
                GetFolderorFileCount();
                if (FileCount != 0 & FolderCount != 0)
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
                else
                {
                    return "0 Files";
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  GetTotalBarText()  " + exc.Message, LoggingLevel.Error, null, true);
            }
            return "0 Files";

        }

        /// <summary>
        /// Counts only bars not marked "Cancelled". A path that is not an existing file is counted
        /// as a file, and so is an existing file whose attributes lack the directory flag.
        /// </summary>
        private void GetFolderorFileCount()
        {
            try
            {
                FolderCount = 0;
                FileCount = 0;
                foreach (var child in singleuploadfilepanel.Children)
                {
                    if ((child as UC_FileuploadStatusbar).IsSuccessed != "Cancelled")
                    {
                        if (File.Exists((child as UC_FileuploadStatusbar).FilePath))
                        {
                            if (IsFileorDirectory((child as UC_FileuploadStatusbar).FilePath))
                            {
                                FolderCount++;
                            }
                            else
                                FileCount++;
                        }
                        else
                            FileCount++;
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  GetFolderorFileCount()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }
        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Cancel icon on one item. A waiting item becomes "Cancelled" and is later skipped by
        /// ProcessNextUploadFile. A running item is also marked, and its worker is asked to stop.
        /// Items already finished are left alone.
        /// </summary>
        private void Singlefilestausbar_CustomImageClicked(object sender, EventArgs e)
        {
            try
            {

                UC_FileuploadStatusbar statusbar = (sender as UC_FileuploadStatusbar);
                if (statusbar.IsSuccessed != "Cancelled")
                {
                    if (statusbar.IsSuccessed == "waiting")
                    {
                        statusbar.IsSuccessed = "Cancelled";
                        statusbar.txtStatus_foldername.Text = statusbar.txtStatus_foldername.GetDottedPath("Cancelled");
                        statusbar.imgClose.Source = imgCancelled;
                        statusbar.imgClose.Height = 16;
                        statusbar.imgClose.Width = 16;
                        // Passing Count adds no bars; it only recomputes the totals so the
                        // cancelled file's bytes leave the maximum.
                        AddorResetStatusBar(Uploadfileordirpaths.Count);

                    }
                    else if (statusbar.IsSuccessed == "Processing")
                    {
                        statusbar.IsSuccessed = "Cancelled";
                        statusbar.txtStatus_foldername.Text = statusbar.txtStatus_foldername.GetDottedPath("Cancelled");
                        statusbar.imgClose.Source = imgCancelled;
                        statusbar.imgClose.Height = 16;
                        statusbar.imgClose.Width = 16;
                        // The completion handler keeps "Cancelled" only if the worker ends with no
                        // error and no result; an upload that returns failure after the cancel is
                        // restyled as "Failed".
                        mobjBackgroundWorker.CancelAsync();
                        AddorResetStatusBar(Uploadfileordirpaths.Count);
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  Singlefilestausbar_CustomImageClicked()  " + exc.Message, LoggingLevel.Error, null, true);
            }



        }

        /// <summary>
        /// Close icon on the in-window total bar cancels every unfinished item.
        /// </summary>
        private void Totalfilestatusbar_CustomImageClicked(object sender, EventArgs e)
        {
            try
            {
                CloseAllUploadFiles();
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  Totalfilestatusbar_CustomImageClicked()  " + exc.Message, LoggingLevel.Error, null, true);
            }



        }


        /// <summary>
        /// Public so the main frame's status bar close icon can be wired to it in the constructor.
        /// </summary>
        public void filestausbar_CustomImageClicked(object sender, EventArgs e)
        {
            try
            {
                CloseAllUploadFiles();
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  filestausbar_CustomImageClicked()  " + exc.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Does nothing once the batch is done. Otherwise it marks every waiting and running bar as
        /// cancelled and signals the current worker. When that worker completes,
        /// ProcessNextUploadFile skips all the cancelled items and ends the batch. Only the size
        /// total is recomputed here, not the bar texts.
        /// </summary>
        private void CloseAllUploadFiles()
        {
            try
            {
                if (!IsUploadDone)
                {
                    foreach (var child in singleuploadfilepanel.Children)
                    {
                        UC_FileuploadStatusbar statusbar = (child as UC_FileuploadStatusbar);
                        if (statusbar.IsSuccessed != "Success" || statusbar.IsSuccessed != "Failed" || statusbar.IsSuccessed != "Cancelled")
                        {
                            if (statusbar.IsSuccessed == "waiting")
                            {
                                statusbar.IsSuccessed = "Cancelled";
                                statusbar.txtStatus_foldername.Text = statusbar.txtStatus_foldername.GetDottedPath("Cancelled");
                                statusbar.imgClose.Source = imgCancelled;
                                statusbar.imgClose.Width = 16;
                                statusbar.imgClose.Height = 16;
                            }
                            else if (statusbar.IsSuccessed == "Processing")
                            {
                                statusbar.IsSuccessed = "Cancelled";
                                statusbar.txtStatus_foldername.Text = statusbar.txtStatus_foldername.GetDottedPath("Cancelled");
                                statusbar.imgClose.Source = imgCancelled;
                                statusbar.imgClose.Height = 16;
                                statusbar.imgClose.Width = 16;
                                mobjBackgroundWorker.CancelAsync();
                            }
                        }
                    }
                    CalculateTotalFileSize();
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  CloseAllUploadFiles()  " + exc.Message, LoggingLevel.Error, null, true);
            }
        }
        #endregion

        #region Upload Methods
        /// <summary>
        /// Starts the upload of the item at the cursor: marks its bar "Processing", resets the
        /// per-item start time and runs a fresh worker. The bar is passed as the argument so DoWork
        /// can record an error message on it.
        /// </summary>
        private void Uploadfiles()
        {
            try
            {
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
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  Uploadfiles()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }
        /// <summary>
        /// Runs on a thread-pool thread, so UI work is queued to the dispatcher. A null Result
        /// means success; the string "Failed" or an exception object in Result means failure to the
        /// completion handler.
        /// </summary>
        private void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ShowNotification();
                }));
                // A false return without its own message gets a generic one so the failed bar's
                // error tooltip is never blank.
                if (!CallUploadService())
                {
                    if ((e.Argument as UC_FileuploadStatusbar).exc == null || (e.Argument as UC_FileuploadStatusbar).exc == "")
                        (e.Argument as UC_FileuploadStatusbar).exc = "Upload failed, please try again.";
                    e.Result = "Failed";
                }
            }
            catch (Exception exc)
            {
                // If the item was already cancelled, the exception is swallowed with Result left
                // null, so the completion handler keeps the "Cancelled" state.
                if ((e.Argument as UC_FileuploadStatusbar).IsSuccessed != "Cancelled")
                {
                    (e.Argument as UC_FileuploadStatusbar).exc = exc.Message;
                    e.Result = exc;
                }
            }




        }

        /// <summary>
        /// Copies a recent-file entry into the drafts list, keyed by file ID and document type. It
        /// does nothing when the ID is not among the recent files or is already in drafts. The
        /// failure branches of UploadNewFileVersion call it.
        /// </summary>
        private void AddToDrafts(string fileID,string lstrDocType)
        {
            try
            {
                int index = -1;
                RecentFileList lobjRecentFilesList = new RecentFileList(lstrDocType);
                lobjRecentFilesList.IsIDExists(fileID, ref index);
                if (index > -1)
                {
                    RecentFile lobjRecentFiles = lobjRecentFilesList.RecentFiles[index];

                    DraftsList lobjDraftsList = new DraftsList();
                    if (!lobjDraftsList.IsIDExists(fileID, ref index))
                    {
                        lobjDraftsList.AddDraftsFile(lobjRecentFiles.ID, lobjRecentFiles.FileName, lobjRecentFiles.LocalFileURL, lobjRecentFiles.ShortURL,
                                                            lobjRecentFiles.MLink, lobjRecentFiles.FeedMLink, lobjRecentFiles.VersionNo, lobjRecentFiles.LastFolderID,
                                                            lobjRecentFiles.SiteName, lobjRecentFiles.LastFolderPath, lobjRecentFiles.LastModifiedBy, lobjRecentFiles.LastModifiedOn,
                                                            lobjRecentFiles.Description, lobjRecentFiles.FileName, lobjRecentFiles.UpdatedAt,
                                                            lobjRecentFiles.SiteURL, lobjRecentFiles.Isonlinemode, lobjRecentFiles.FileDestiPath,
                                                            lobjRecentFiles.IsNewVersionAvailable, lobjRecentFiles.IsSaveToDrafts);
                    }
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  AddToDrafts()  " + exc.Message, LoggingLevel.Error, null, true);
            }
        }



        /// <summary>
        /// Uploads a new version of an existing remote file. An empty response returns false.
        /// "OPERATION CANCELLED" (any case) returns true. A parsed status of "200" updates the
        /// recent and drafts lists, notifies the socket and returns true. Other responses record
        /// the error on the bar, save a draft and return false. Exceptions are logged and rethrown
        /// so DoWork records them.
        /// </summary>
        private bool UploadNewFileVersion(bool isOfficeDocument = false)
        {
            try
            {
                string Uploaderrorcode = string.Empty;
                string lstrFileid = Uploadfileordirpaths[fileordirq].uploadFileID;
                string lstrDocType = Helper.GetFileType(Uploadfileordirpaths[fileordirq].Uploadsrcfilepath);
                FileUtilities ObjFileUtilities = new FileUtilities(MainFrameControl);
                String lstrreturn = "";
                string actionType = string.Empty;

                // Office documents are tagged with action type "office" for FileUtilities; others
                // send an empty action type.
                if (isOfficeDocument)
                {
                    actionType = "office";
                }
                lstrreturn = ObjFileUtilities.UploadFileNewVersion(Uploadfileordirpaths[fileordirq].Uploadsrcfilepath, Uploadfileordirpaths[fileordirq].uploadFileID, Uploadfileordirpaths[fileordirq].versionNumber, Uploadfileordirpaths[fileordirq].Uploadsrcfilepath, ref mobjBackgroundWorker, actionType);
                if (!string.IsNullOrEmpty(lstrreturn))
                {
                    if (lstrreturn.ToUpper() == "OPERATION CANCELLED")
                    {
                        return true;
                    }
                    // The response is JSON. With no "UploadError" table the code becomes "Error",
                    // which never matches "200".
                    DataSet ldstrreturn = FenroDorJsonConnector.GetDataSetFromJSON(lstrreturn, "UploadError");
                    if (ldstrreturn != null)
                    {
                        if (ldstrreturn.Tables["UploadError"] != null)
                        {
                            // Only the first row's status is read; an empty table throws and ends
                            // in the rethrow below.
                            Uploaderrorcode = ldstrreturn.Tables["UploadError"].Rows[0]["status"].ToString();
                        }
                        else
                        {
                            Uploaderrorcode = "Error";
                        }
                        if (Uploaderrorcode == "200")
                        {
                            // The "OfficeConnect" table carries the new version's metadata; it is
                            // used only if it has rows and a "filename" column.
                            DataTable mdt = FenroDorJsonConnector.GetDataFromJSON(lstrreturn, "OfficeConnect");
                            if (mdt != null && mdt.Rows.Count > 0)
                            {
                                if (mdt.Columns.Contains("filename"))
                                {
                                    // "updatedAt" holds milliseconds since the Unix epoch in UTC;
                                    // it is converted to local time and stored as a short date
                                    // string.
                                    long lsnglmilliseconds = long.Parse(mdt.Rows[0]["updatedAt"].ToString());
                                    DateTime lmybastarttime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                    DateTime PastDate = lmybastarttime.AddMilliseconds(lsnglmilliseconds);
                                    DateTime LocalDate = PastDate.ToLocalTime();
                                    int index = -1;
                                    RecentFileList lobjRecentFilesList = new RecentFileList(lstrDocType);
                                    // Both lists are updated, and the socket message is sent, only
                                    // when this file ID is already among the recent files of this
                                    // document type.
                                    lobjRecentFilesList.IsIDExists(Uploadfileordirpaths[fileordirq].uploadFileID, ref index);
                                    if (index > -1)
                                    {
                                        RecentFile lobjRecentFiles = lobjRecentFilesList.RecentFiles[index];
                                        string lstrEditorName = string.Empty;
                                        if (mdt.Columns.Contains("editorName"))
                                        {
                                            lstrEditorName = mdt.Rows[0]["editorName"].ToString();
                                        }
                                        string lstrDescription = string.Empty;
                                        if (mdt.Columns.Contains("description"))
                                        {
                                            lstrDescription = mdt.Rows[0]["description"].ToString();
                                        }
                                        // Re-adds the entry with the server's version number,
                                        // editor, date, description and timestamp, and keeps every
                                        // other field from the existing entry. Editor and
                                        // description default to empty when their columns are
                                        // absent.
                                        lobjRecentFilesList.AddRecentFiles(lobjRecentFiles.ID, lobjRecentFiles.FileName, lobjRecentFiles.LocalFileURL, lobjRecentFiles.ShortURL,
                                           lobjRecentFiles.MLink, lobjRecentFiles.FeedMLink, mdt.Rows[0]["fileVersionNo"].ToString(), lobjRecentFiles.LastFolderID,
                                           lobjRecentFiles.SiteName, lobjRecentFiles.LastFolderPath, lstrEditorName, LocalDate.ToShortDateString(), lstrDescription,
                                           lobjRecentFiles.FileName, mdt.Rows[0]["updatedAt"].ToString(), lobjRecentFiles.SiteURL, lobjRecentFiles.Isonlinemode, lobjRecentFiles.FileDestiPath,
                                           lobjRecentFiles.IsNewVersionAvailable, lobjRecentFiles.IsSaveToDrafts);

                                        //updating drafts list
                                        DraftsList lobjDraftsList = new DraftsList();
                                        // Drafts are refreshed only for files already saved as
                                        // drafts; new drafts are not created on success.
                                        if (lobjDraftsList.IsIDExists(Uploadfileordirpaths[fileordirq].uploadFileID, ref index))
                                        {
                                            lobjDraftsList.AddDraftsFile(lobjRecentFiles.ID, lobjRecentFiles.FileName, lobjRecentFiles.LocalFileURL, lobjRecentFiles.ShortURL,
                                           lobjRecentFiles.MLink, lobjRecentFiles.FeedMLink, mdt.Rows[0]["fileVersionNo"].ToString(), lobjRecentFiles.LastFolderID,
                                           lobjRecentFiles.SiteName, lobjRecentFiles.LastFolderPath, mdt.Rows[0]["editorName"].ToString(), LocalDate.ToShortDateString(), mdt.Rows[0]["description"].ToString(),
                                           lobjRecentFiles.FileName, mdt.Rows[0]["updatedAt"].ToString(), lobjRecentFiles.SiteURL, lobjRecentFiles.Isonlinemode, lobjRecentFiles.FileDestiPath,
                                           lobjRecentFiles.IsNewVersionAvailable, lobjRecentFiles.IsSaveToDrafts);
                                        }


                                        SocketEngine.Send("UploadFileInfo=" + lobjRecentFiles.ID);
                                    }
                                }
                            }
                            try
                            {
                                // Looks up the destination in the static synced-folder map. Errors
                                // here are logged and do not change the successful result.
                                string lstrSyncfolderpath = string.Empty;
                                ArrayList lobjSyncinfo = null;
                                // Turns the display path into the key used by the synced-folder
                                // map. Example: "Team > Docs" becomes "/Team/Docs", and "&apos;s"
                                // is restored to "'s".
                                if (Uploadfileordirpaths[fileordirq].DestiFoldername != null)
                                {
                                    lstrSyncfolderpath = Uploadfileordirpaths[fileordirq].DestiFoldername;
                                    lstrSyncfolderpath = lstrSyncfolderpath.Replace(" > ", "/");
                                    lstrSyncfolderpath = lstrSyncfolderpath.Replace(">", "/");
                                    lstrSyncfolderpath = lstrSyncfolderpath.Replace("&apos;s", "'s");
                                    lstrSyncfolderpath = "/" + lstrSyncfolderpath;
                                }

                                // Map values are ArrayLists, and items 0 and 2 of the matching
                                // entry are read.
                                if (DorteVan.FileUtilities.FenrodorSyncedFolderList != null)
                                {
                                    if (DorteVan.FileUtilities.FenrodorSyncedFolderList.ContainsKey(lstrSyncfolderpath))
                                    {
                                        lobjSyncinfo = DorteVan.FileUtilities.FenrodorSyncedFolderList[lstrSyncfolderpath];
                                        if (lobjSyncinfo != null)
                                        {
                                            string pstrNotifyApplication = lobjSyncinfo[0].ToString();
                                            string pstrLocalFolderpath = lobjSyncinfo[2].ToString();
                                        }
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                Helper.WriteToLogFile("UploadFiles.cs -  UploadFileNewVersion()- SYNCNOW " + exc.Message, LoggingLevel.Error, null, true);
                            }
                            return true;
                        }
                        else
                        {
                            // Uses the server's "info" text when there is an error table,
                            // otherwise the raw response. The bar update is queued to the UI
                            // thread and reads fileordirq when it runs.
                            string error = ldstrreturn.Tables["UploadError"] != null ? ldstrreturn.Tables["UploadError"].Rows[0]["info"].ToString() : lstrreturn;
                            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                            (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).exc = error));
                            AddToDrafts(lstrFileid, lstrDocType);
                            // Sends the file ID, error text and status code over the socket so
                            // other parts of the program can react to the failed version upload.
                            SocketEngine.Send("UploadFileInfo=" + lstrFileid + "&error=" + error + "&errorcode=" + Uploaderrorcode);
                        }
                    }
                    else
                    {
                        // The response could not be parsed as a data set, so the raw text is shown
                        // to the user in an error dialog as well as on the bar.
                        string error = lstrreturn;
                        MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                        (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).exc = error));
                        AddToDrafts(lstrFileid, lstrDocType);
                        ConnectorHelper.ShowMessage(error, "ERROR", "OK",
                            "Error", MainFrameControl.mainApplicationWindowObject, "", false, false);
                    }

                    return false;
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  UploadFileNewVersion()  " + exc.Message, LoggingLevel.Error, null, true);
                throw;
            }
            return false;
        }

        /// <summary>
        /// Chooses the upload path for the item at the cursor: a version number means a new version
        /// of an existing file; otherwise a plain upload into the destination folder ID. Exceptions
        /// are rethrown to DoWork.
        /// </summary>
        private bool CallUploadService()
        {
            try
            {
                bool returnvalue = false;

                if (!string.IsNullOrEmpty(Uploadfileordirpaths[fileordirq].versionNumber))
                {
                    return UploadNewFileVersion(Uploadfileordirpaths[fileordirq].isOfficeDocument);
                }
                FileUtilities ObjFileUtilities = new FileUtilities(MainFrameControl);
                returnvalue = ObjFileUtilities.UploadFiles(Uploadfileordirpaths[fileordirq].Uploadsrcfilepath, Uploadfileordirpaths[fileordirq].DestifolderId, Uploadfileordirpaths[fileordirq].Uploadsrcfilepath, ref mobjBackgroundWorker, out string uploadShortURL, out string uploadFileID, out string uploadFileErrorString);
                // The out values from the worker thread are copied onto the bar through the
                // dispatcher; GetShortURLandFileID later reads them back into the list.
                MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).exc = uploadFileErrorString;
                    (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).uploadShortURL = uploadShortURL;
                    (singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).uploadFileID = uploadFileID;
                }));
                return returnvalue;
            }
            catch (Exception)
            {
                throw;
            }

        }



        /// <summary>
        /// Runs on the UI thread. UserState is a long array: index 1 is bytes sent for the current
        /// item, and index 0 is the size shown next to it. The total bars get bytes from earlier
        /// items plus the current count; e.g. 4,000 earlier bytes plus 500 sent gives 4,500 against
        /// Totalfilesize.
        /// </summary>
        private void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                UC_FileuploadStatusbar statusbar = singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar;


                // Progress for a cancelled item, or for a path that is not an existing file, is
                // ignored.
                if (statusbar.IsSuccessed != "Cancelled" && File.Exists(statusbar.FilePath))
                {

                    string TimeLeft = "";
                    long[] progressdata_total = new long[2];
                    long[] progressdata = e.UserState as long[];
                    progressdata_total[0] = Totalfilesize;
                    progressdata_total[1] = CalculateUploadedTotalFileSize() + progressdata[1];
                    // The estimate is refreshed only when the byte total has moved, so repeated
                    // reports at the same count keep the previous figure.
                    if (Uploadedsize != progressdata_total[1])
                    {
                        TotalTimeleft = CalculateTotalFileUploadTime(progressdata_total);
                        Uploadedsize = progressdata_total[1];
                    }
                    else
                        Uploadedsize = progressdata_total[1];
                    long totalpercentage = progressdata_total[1];
                    // Above 90 percent, the item's close icon is swapped for the busy indicator.
                    SetWaitingPogrssBar_single(e.ProgressPercentage);
                    TimeLeft = GetTotalTimeleftString(TotalTimeleft);
                    string filepath = Uploadfileordirpaths[fileordirq].Uploadsrcfilepath;
                    if (!string.IsNullOrEmpty(Uploadfileordirpaths[fileordirq].versionNumber))
                    {
                        SetProgressBarStatus_Upload(Path.GetFileName(filepath), statusbar, progressdata[1], progressdata, Uploadfileordirpaths[fileordirq].DestiFoldername, "");
                    }
                    else
                        SetProgressBarStatus_Upload(filepath, statusbar, progressdata[1], progressdata, Uploadfileordirpaths[fileordirq].DestiFoldername, "");

                    // Retries the balloon on each report; ShowNotification returns early once a
                    // balloon exists.
                    MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        ShowNotification();
                    }));

                    if (!IsnotificationClosed)
                    {
                        if (Notificationpopup != null)
                        {
                            // The balloon's progress is updated only for versioned uploads, which
                            // are the only ones that open a balloon.
                            if (!string.IsNullOrEmpty(Uploadfileordirpaths[fileordirq].versionNumber))
                            {
                                if (Notificationpopup != null)
                                    Notificationpopup.SetProgressBarStatus_Upload(progressdata[1]);
                            }
                        }
                    }

                    // Labels the main bar "1 Item Left" when the cursor is on the second-to-last
                    // item, e.g. index 3 of 5 items.
                    if (fileordirq == Uploadfileordirpaths.Count - 2)
                    {
                        filepath = "1 Item Left";
                    }

                    // The main frame bar shows the current path and the time left together; the
                    // total bar shows the counts with the time left in its own field.
                    SetProgressBarStatus_Upload(filepath, MainFrameControl.uploadfileStatusBar, totalpercentage, progressdata_total, TimeLeft);
                    SetProgressBarStatus_Upload(GetTotalBarText(), Totalfilestatusbar, totalpercentage, progressdata_total, "", TimeLeft);
                }

            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  mobjBackgroundWorker_ProgressChanged()  " + exc.Message, LoggingLevel.Error, null, true);
            }


        }

        /// <summary>
        /// Main frame overload. In launchFormOutlook mode that bar is not shown, so neither its
        /// value nor its text is changed.
        /// </summary>
        private void SetProgressBarStatus_Upload(string pstrUploadOrDownload, UC_FileStatusBar pobjProgressBarWindow, Int64 pintProgressPercentage, Int64[] plngarrProgressdata, string TimeLeft)
        {
            try
            {
                if (!MainFrameControl.launchFormOutlook)
                {
                    pobjProgressBarWindow.prgBarStatus1.Value = pintProgressPercentage;
                }

                string TotalData = string.Empty;

                if (plngarrProgressdata != null)
                {
                    TotalData = Helper.GetFileSize(plngarrProgressdata[0]);
                }
                if (!MainFrameControl.launchFormOutlook)
                {
                    pobjProgressBarWindow.txtStatus.Text = pobjProgressBarWindow.txtStatus.GetDottedPath(pstrUploadOrDownload + " - " + TotalData + "      " + TimeLeft);
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  SetProgressBarStatus_Upload()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Overload for the per-item and total bars; it sets the value, the shortened label, the
        /// size, the folder and the time-left fields.
        /// </summary>
        private void SetProgressBarStatus_Upload(string pstrUploadOrDownload, UC_FileuploadStatusbar pobjProgressBarWindow, Int64 pintProgressPercentage, Int64[] plngarrProgressdata, string Foldername, string TimeLeft)
        {
            try
            {

                pobjProgressBarWindow.prgBarStatus1.Value = pintProgressPercentage;

                string TotalData = string.Empty;

                if (plngarrProgressdata != null)
                {
                    TotalData = Helper.GetFileSize(plngarrProgressdata[0]);
                }

                pobjProgressBarWindow.txtStatus.Text = pobjProgressBarWindow.txtStatus.GetDottedPath(pstrUploadOrDownload);
                pobjProgressBarWindow.txtStatus_FileSize.Text = " - " + TotalData;
                pobjProgressBarWindow.txtStatus_foldername.Text = pobjProgressBarWindow.txtStatus_foldername.GetDottedPath(Foldername);
                pobjProgressBarWindow.txtStatus_Timeleft.Text = TimeLeft;
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  SetProgressBarStatus_Upload()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Turns seconds into a label. At 60 seconds or more it shows whole minutes plus one: 130
        /// seconds gives 2 + 1 = "3 Minutes Left", and 120 gives the same. Under a minute it shows
        /// seconds, e.g. "45 Seconds Left". 0 gives an empty string.
        /// </summary>
        private string GetTotalTimeleftString(long TotalTimeleft)
        {
            try
            {
                if (TotalTimeleft != 0)
                {
                    if ((TotalTimeleft / 60) > 0)
                    {
                        long Temptimeleft = (TotalTimeleft / 60);
                        Temptimeleft++;
                        return Temptimeleft + " Minutes Left";
                    }
                    else
                        return TotalTimeleft % 60 + " Seconds Left";
                }
                else
                    return "";
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  GetTotalTimeleftString()  " + exc.Message, LoggingLevel.Error, null, true);
            }
            return "";

        }

        /// <summary>
        /// Runs on the UI thread after each item. Success means no error and no result; an item the
        /// user cancelled keeps its "Cancelled" state. Any error or result marks the item "Failed"
        /// and adds to the failure count. Totals are then refreshed, the bar is styled and the
        /// queue moves on.
        /// </summary>
        private void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                UC_FileuploadStatusbar statusbar = singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar;
                if (e.Error == null && e.Result == null)//success
                {
                    if(statusbar.IsSuccessed !="Cancelled")
                    {
                        statusbar.prgBarStatus1.Value = statusbar.prgBarStatus1.Maximum;
                        statusbar.UCFileUploadProgressBar.Visibility = Visibility.Hidden;
                        statusbar.imgClose.Visibility = Visibility.Visible;
                        statusbar.IsSuccessed = "Success";
                    }
                    
                }
                else
                {
                    FaileduploadCount = FaileduploadCount + 1;
                    statusbar.UCFileUploadProgressBar.Visibility = Visibility.Hidden;
                    statusbar.imgClose.Visibility = Visibility.Visible;
                    statusbar.IsSuccessed = "Failed";

                }

                // Count is passed so no bars are added; only the totals and count texts are
                // refreshed.
                AddorResetStatusBar(Uploadfileordirpaths.Count);
                setSuccessorFailedStatusbar();
                ProcessNextUploadFile();

            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  mobjBackgroundWorker_RunWorkerCompleted()  " + exc.Message, LoggingLevel.Error, null, true);
            }


        }


        /// <summary>
        /// Closes the balloon for the finished item, then moves to the next item that is not
        /// cancelled. Consecutive cancelled items are skipped by recursion, one call per item.
        /// After the last index, the batch is marked done, which closes the window, and the summary
        /// bars are filled.
        /// </summary>
        private void ProcessNextUploadFile()
        {
            try
            {
                closenotificatioPopup();
                // Compared against the current Count, so items appended while the queue runs are
                // picked up when the running item completes.
                if (fileordirq != Uploadfileordirpaths.Count - 1)
                {
                    fileordirq = fileordirq + 1;
                    if ((singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar).IsSuccessed != "Cancelled")
                    {
                        Uploadfiles();
                    }
                    else
                    {
                        ProcessNextUploadFile();
                    }
                }
                else
                {
                    Setuploadstatusbutton(true);
                    setTotalSuccessorFailedStatusbar();
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  ProcessNextUploadFile()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Fills the summary bars. With no failures: success colour, done icon and "Uploaded N
        /// Items". Otherwise, e.g. 5 counted items and 2 failures give "Uploaded  3 of 5  Items "
        /// with "2 Errors" in red; exactly one failure gives "1 Error". N comes from the last
        /// count, which leaves out cancelled items.
        /// </summary>
        private void setTotalSuccessorFailedStatusbar()
        {
            try
            {
                if (FaileduploadCount == 0)
                {
                    // Only the main frame bar depends on the mode; the in-window total bar is
                    // always updated.
                    if (!MainFrameControl.launchFormOutlook)
                    {
                        MainFrameControl.uploadfileStatusBar.prgBarStatus1.Value = MainFrameControl.uploadfileStatusBar.prgBarStatus1.Maximum;
                        MainFrameControl.uploadfileStatusBar.prgBarStatus1.Foreground = FindResource("PBSuccess") as SolidColorBrush;
                        MainFrameControl.uploadfileStatusBar.imgClose.Source = Imagedone;
                        MainFrameControl.uploadfileStatusBar.imgClose.Width = 16;
                        MainFrameControl.uploadfileStatusBar.imgClose.Height = 16;
                        MainFrameControl.uploadfileStatusBar.txtStatus.Text = MainFrameControl.uploadfileStatusBar.txtStatus.GetDottedPath("Uploaded  " + (this.FolderCount + this.FileCount) + "  Items");
                        MainFrameControl.uploadfileStatusBar.imgClose.Visibility = Visibility.Visible;
                    }

                    Totalfilestatusbar.prgBarStatus1.Foreground = FindResource("PBSuccess") as SolidColorBrush;
                    Totalfilestatusbar.imgClose.Source = Imagedone;
                    Totalfilestatusbar.imgClose.Width = 16;
                    Totalfilestatusbar.imgClose.Height = 16;
                    Totalfilestatusbar.txtStatus_Timeleft.Text = "";
                    Totalfilestatusbar.txtStatus_foldername.Text = "";
                    Totalfilestatusbar.txtStatus.Text = Totalfilestatusbar.txtStatus.GetDottedPath(GetTotalBarText());
                    Totalfilestatusbar.txtStatus_FileSize.Text = " - " + Helper.GetFileSize(Totalfilesize);
                    Totalfilestatusbar.prgBarStatus1.Value = Totalfilestatusbar.prgBarStatus1.Maximum;
                }
                else
                {
                    if (!MainFrameControl.launchFormOutlook)
                    {
                        MainFrameControl.uploadfileStatusBar.txtStatus.Text = MainFrameControl.uploadfileStatusBar.txtStatus.GetDottedPath("Uploaded  " + (this.FolderCount + this.FileCount - FaileduploadCount) + " of " + (this.FolderCount + this.FileCount) + "  Items ");
                        MainFrameControl.uploadfileStatusBar.prgBarStatus1.Value = MainFrameControl.uploadfileStatusBar.prgBarStatus1.Maximum;
                        MainFrameControl.uploadfileStatusBar.prgBarStatus1.Foreground = FindResource("PBFail") as SolidColorBrush;
                        MainFrameControl.uploadfileStatusBar.imgClose.Visibility = Visibility.Visible;
                    }

                    Totalfilestatusbar.txtStatus.Text = Totalfilestatusbar.txtStatus.GetDottedPath("Uploaded  " + (this.FolderCount + this.FileCount - FaileduploadCount) + " of " + (this.FolderCount + this.FileCount) + "  Items ");
                    Totalfilestatusbar.prgBarStatus1.Foreground = FindResource("PBFail") as SolidColorBrush;
                    Totalfilestatusbar.txtStatus_Timeleft.Text = "";
                    Totalfilestatusbar.txtStatus_foldername.Foreground = System.Windows.Media.Brushes.Red;
                    if (FaileduploadCount == 1)
                    {
                        Totalfilestatusbar.txtStatus_foldername.Text = Totalfilestatusbar.txtStatus_foldername.GetDottedPath(FaileduploadCount + " Error");
                    }
                    else
                    {
                        Totalfilestatusbar.txtStatus_foldername.Text = Totalfilestatusbar.txtStatus_foldername.GetDottedPath(FaileduploadCount + " Errors");
                    }

                    Totalfilestatusbar.txtStatus_FileSize.Text = " - " + Helper.GetFileSize(Totalfilesize);

                    Totalfilestatusbar.prgBarStatus1.Value = Totalfilestatusbar.prgBarStatus1.Maximum;
                }



            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  setTotalSuccessorFailedStatusbar()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Styles the bar at the cursor after its worker ends. Success shows the done icon; failure
        /// fills the bar in the failure colour and shows the error icon with the recorded message
        /// as its tooltip; cancelled empties the bar.
        /// </summary>
        private void setSuccessorFailedStatusbar()
        {
            try
            {
                UC_FileuploadStatusbar statusbar = singleuploadfilepanel.Children[fileordirq] as UC_FileuploadStatusbar;
                if (statusbar.IsSuccessed == "Success")
                {
                    statusbar.prgBarStatus1.Foreground = FindResource("PBSuccess") as SolidColorBrush; ;
                    statusbar.imgClose.Source = Imagedone;
                    statusbar.imgClose.Width = 16;
                    statusbar.imgClose.Height = 16;
                }
                else if (statusbar.IsSuccessed == "Failed")
                {
                    statusbar.prgBarStatus1.Value = statusbar.prgBarStatus1.Maximum;
                    statusbar.txtStatus_foldername.Foreground = System.Windows.Media.Brushes.Red;
                    statusbar.UCFileUploadProgressBar.Visibility = Visibility.Hidden;
                    statusbar.imgClose.Visibility = Visibility.Visible;
                    statusbar.txtStatus_foldername.Text = statusbar.txtStatus_foldername.GetDottedPath("Failed");

                    statusbar.imgerror.Visibility = Visibility.Visible;
                    // exc holds the message written by DoWork, CallUploadService or
                    // UploadNewFileVersion.
                    if (statusbar.exc != null)
                    {
                        statusbar.imgerror.ToolTip = statusbar.exc.ToString();
                    }
                    else
                        statusbar.imgerror.ToolTip = "Unknown Error !! ";

                    statusbar.prgBarStatus1.Foreground = FindResource("PBFail") as SolidColorBrush;
                }
                else if (statusbar.IsSuccessed == "Cancelled")
                {
                    statusbar.prgBarStatus1.Value = 0;
                    statusbar.prgBarStatus1.Foreground = System.Windows.Media.Brushes.White;
                }

            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  setSuccessorFailedStatusbar()  " + exc.Message, LoggingLevel.Error, null, true);
            }



        }

        /// <summary>
        /// Above 90 percent, shows the busy indicator in place of the close icon, so an item near
        /// completion can no longer be cancelled from its bar.
        /// </summary>
        private void SetWaitingPogrssBar_single(int Percentage)
        {
            try
            {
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
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  SetWaitingPogrssBar_single()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }


        /// <summary>
        /// Projects the remaining time from the rate so far: elapsed × total ÷ uploaded gives the
        /// projected duration, and subtracting the elapsed time gives what is left. E.g. 10,000 ms
        /// elapsed with 1,000 of 4,000 bytes projects 40,000 ms and returns 30 seconds. Zero bytes
        /// uploaded makes the division throw, so the method returns 0 and the label is blank.
        /// </summary>
        public long CalculateTotalFileUploadTime(long[] llngarrProgressdata_total)
        {
            try
            {
                TimeSpan ts = System.DateTime.Now.Subtract(m_operationStart_toal);
                long temp_e = System.Convert.ToInt64(ts.TotalMilliseconds * llngarrProgressdata_total[0]) / llngarrProgressdata_total[1];
                long temp_a = System.Convert.ToInt64(temp_e - ts.TotalMilliseconds);
                // Convert.ToInt64 rounds the fractional seconds to the nearest whole number.
                long convertedRemain = temp_a = System.Convert.ToInt64(ConvertMillisecondsToSeconds(temp_a));
                return convertedRemain;
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  CalculateTotalFileUploadTime()  " + exc.Message, LoggingLevel.Error, null, true);
            }

            return 0;
        }

        /// <summary>
        /// Converts milliseconds to seconds through TimeSpan; an exception, e.g. for a value out of
        /// TimeSpan's range, is logged and gives 0.
        /// </summary>
        public static double ConvertMillisecondsToSeconds(double milliseconds)
        {
            try
            {
                return TimeSpan.FromMilliseconds(milliseconds).TotalSeconds;
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  ConvertMillisecondsToSeconds()  " + exc.Message, LoggingLevel.Error, null, true);
            }
            return 0;
        }


        /// <summary>
        /// Opens a multi-select WinForms file dialog. Chosen files go to the same destination
        /// folder as the last item in the list, with no version or file ID.
        /// </summary>
        private void Addmorefiles_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Multiselect = true;
                // The dialog result is compared by name, so only "OK" adds files.
                string resultValue = dialog.ShowDialog().ToString();

                if (resultValue.Equals("OK"))
                {
                    LastUploadCount = Uploadfileordirpaths.Count;
                    AddmoreFiles(dialog.FileNames, Uploadfileordirpaths[LastUploadCount - 1].DestiFoldername, Uploadfileordirpaths[LastUploadCount - 1].DestifolderId, string.Empty, string.Empty, string.Empty);
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  Addmorefiles_Click()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }



        /// <summary>
        /// Appends files to the running batch. With a version number, the call is a new version of
        /// fileID: waiting or running bars for earlier copies under the temp folder for that ID are
        /// cancelled and hidden. The first file is then copied into a new subfolder there and
        /// uploaded from the copy.
        /// </summary>
        public void AddmoreFiles(string[] filenames, string Destifoldername, string destifolderID, string version, string fileID, string fileName)
        {
            try
            {
                if (!String.IsNullOrEmpty(version))
                {
                    string lstrprntPath = Helper.GetTempPath() + "\\" + fileID;

                    for (int i = 0; i < Uploadfileordirpaths.Count; i++)
                    {
                        // The trailing separator keeps a different ID that merely starts with the
                        // same characters from matching.
                        if (Uploadfileordirpaths[i].Uploadsrcfilepath.StartsWith(lstrprntPath + "\\"))
                        {
                            if (singleuploadfilepanel.Children.Count > i)
                            {
                                UC_FileuploadStatusbar obj_UC_FileuploadStatusbar = singleuploadfilepanel.Children[i] as UC_FileuploadStatusbar;
                                if (obj_UC_FileuploadStatusbar != null)
                                {
                                    if (obj_UC_FileuploadStatusbar.IsSuccessed == "Processing" || obj_UC_FileuploadStatusbar.IsSuccessed == "waiting")
                                    {
                                        // Reuses the single-item cancel handler so the bar state,
                                        // totals and worker cancellation stay consistent.
                                        Singlefilestausbar_CustomImageClicked(obj_UC_FileuploadStatusbar, null);
                                        obj_UC_FileuploadStatusbar.Visibility = Visibility.Hidden;
                                    }
                                }
                            }
                        }

                    }

                    if (!Directory.Exists(lstrprntPath))
                    {
                        Directory.CreateDirectory(lstrprntPath);
                    }
                    // The subfolder is named from the current time to the millisecond, so each
                    // version upload gets its own copy.
                    string lstrnewfolderPath = lstrprntPath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    if (!Directory.Exists(lstrnewfolderPath))
                    {
                        Directory.CreateDirectory(lstrnewfolderPath);
                    }

                    // Overwrites any existing file with that name, and replaces the first entry in
                    // the caller's array with the copy's path; other entries are used as given.
                    File.Copy(filenames[0], lstrnewfolderPath + "\\" + fileName, true);
                    filenames[0] = lstrnewfolderPath + "\\" + fileName;
                }


                // Recorded before appending, so AddorResetStatusBar creates bars only for the new
                // entries.
                LastUploadCount = Uploadfileordirpaths.Count;
                txtStatus.Text = "  Upload to " + Destifoldername;
                txtStatus.ToolTip = txtStatus.Text;


                foreach (string singlename in filenames)
                {
                    UploadFilesorFolderList lobjUploadFilesorFolderList = new UploadFilesorFolderList();
                    lobjUploadFilesorFolderList.Uploadsrcfilepath = singlename;
                    lobjUploadFilesorFolderList.DestiFoldername = Destifoldername;
                    lobjUploadFilesorFolderList.DestifolderId = destifolderID;
                    lobjUploadFilesorFolderList.versionNumber = version;
                    lobjUploadFilesorFolderList.uploadFileID = fileID;
                    Uploadfileordirpaths.Add(lobjUploadFilesorFolderList);
                }
                MainFrameControl.uploadfileStatusBar.imgClose.Visibility = Visibility.Hidden;
                AddorResetStatusBar(LastUploadCount);
                // After the batch has finished, the cursor still points at the last old item, so
                // ProcessNextUploadFile starts with the first new one. While an upload is still
                // running, the completion handler picks up the new items instead.
                if (IsUploadDone)
                {
                    ProcessNextUploadFile();
                }

                // Runs after the restart, so IsUploadDone is false again and the button reads
                // "Hide".
                Setuploadstatusbutton(false);

            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  AddmoreFiles()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Returns true when the path has the directory attribute. A missing path makes
        /// GetAttributes throw, which is logged and returns false.
        /// </summary>
        public bool IsFileorDirectory(string Filepath)
        {
            try
            {
                FileAttributes attr = File.GetAttributes(Filepath);
                //detect whether its a directory or file
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                    return true;
                else
                    return false;
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("IsFileorDirectory" + exc.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }
        #endregion

        #region Window Events
        /// <summary>
        /// While uploads are pending, a close request is cancelled and the window is only hidden,
        /// so the workers and bars keep running. After completion, the close goes ahead and the
        /// main frame's status bar is hidden.
        /// </summary>
        private void UploadFiles_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {

                if (!IsUploadDone)
                {
                    Hideordone.Content = "Done";

                    e.Cancel = true;
                    this.Hide();
                }
                else
                {
                    HideStatusBar();
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  UploadFiles_Closing()  " + exc.Message, LoggingLevel.Error, null, true);
            }


        }


        /// <summary>
        /// In launchFormOutlook mode the button stops all uploads while busy and closes the window
        /// once done. Otherwise it hides the window while busy or closes it when done.
        /// </summary>
        public void Hideordone_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrameControl.launchFormOutlook)
                {
                    if (!IsUploadDone)
                    {
                        Totalfilestatusbar_CustomImageClicked(null, null);
                    }
                    else
                    {
                        HideStatusBar();
                        Close();
                    }
                }
                else
                {
                    CloseorHideWindow();
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  Hideordone_Click()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Hiding keeps the upload going in the background; closing happens only after IsUploadDone
        /// is set.
        /// </summary>
        public void CloseorHideWindow()
        {
            try
            {
                if (!IsUploadDone)
                {
                    Hide();
                }
                else
                {
                    HideStatusBar();
                    Close();
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  CloseorHideWindow()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Hides and resets the main frame's status bar, except in launchFormOutlook mode, where
        /// that bar is not used.
        /// </summary>
        public void HideStatusBar()
        {
            try
            {
                if (!MainFrameControl.launchFormOutlook)
                {
                    MainFrameControl.griduploadStatusBar.Visibility = Visibility.Hidden;
                    MainFrameControl.uploadfileStatusBar.prgBarStatus1.Value = 0;
                }
                
                this.Cursor = Cursors.Arrow;
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile("UploadFiles.cs -  HideStatusBar()  " + exc.Message, LoggingLevel.Error, null, true);
            }

        }

        #endregion


        /// <summary>
        /// Shows a tray balloon for the current item, only when it has a version number, no balloon
        /// of ours is open, a notify icon exists and no other custom balloon is showing. The shared
        /// queue file must be claimed first; if that fails the lock is released and the timer keeps
        /// retrying. Progress events, DoWork and timer ticks all call this, and the null check
        /// stops duplicates.
        /// </summary>
        public void ShowNotification()
        {
            try
            {
                if (IsnotificationClosed == false)
                {
                    if (Notificationpopup == null)
                    {
                        if (!string.IsNullOrEmpty(Uploadfileordirpaths[fileordirq].versionNumber))
                        {
                            if (MainFrameControl.mainApplicationWindowObject != null)
                            {
                                if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon != null)
                                {
                                    if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.CustomBalloon == null)
                                    {
                                        if (ISNotificationQReady())
                                        {
                                            Notificationpopup = new UC_PopupUploadPogress(MainFrameControl, Uploadfileordirpaths[fileordirq].Uploadsrcfilepath);
                                            MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowCustomBalloon(Notificationpopup, System.Windows.Controls.Primitives.PopupAnimation.Slide, null);

                                            // Takes the Popup from the parent taskbar icon so that
                                            // its Closed event can clear the reference and release
                                            // the queue file.
                                            TaskbarIcon popup = TaskbarIcon.GetParentTaskbarIcon(Notificationpopup);
                                            if (popup != null)
                                                Notificationpopup.popup = popup.CustomBalloon;
                                            Notificationpopup.popup.Closed += new System.EventHandler(popup_Closed);
                                        }
                                        else
                                        {
                                            ResetNotificationQ();
                                        }
                                    }
                                    else
                                    {
                                        // Another balloon is showing: this call still tries to
                                        // take the lock, which starts the retry timer if the file
                                        // is busy.
                                        if (Notificationpopup == null)
                                            ISNotificationQReady();
                                    }
                                }
                            }
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure releases the queue file so other windows can show their balloons.
                ResetNotificationQ();
                Helper.WriteToLogFile("Uploadfiles StartNotification " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Called before moving to the next item. It closes the balloon only when the finished item
        /// had a version number, then clears the flag and the reference in every case. The queue
        /// file is not closed here; popup_Closed or ResetNotificationQ releases it.
        /// </summary>
        public void closenotificatioPopup()
        {
            try
            {
                if (!string.IsNullOrEmpty(Uploadfileordirpaths[fileordirq].versionNumber))
                {
                    if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon != null)
                    {
                        if (Notificationpopup != null)
                        {
                            MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.CloseBalloon();

                        }
                    }
                }
                IsnotificationClosed = false;
                Notificationpopup = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Uploadfiles closenotificatioPopup " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Clears the balloon reference and releases the queue file so the next versioned upload,
        /// here or in another window, can show its balloon.
        /// </summary>
        private void popup_Closed(object sender, EventArgs e)
        {
            try
            {
                Notificationpopup = null;
                ResetNotificationQ();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Uploadfiles popup_Closed " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Tries to take the shared queue file with FileShare.None, which fails while any other
        /// handle has it open. On success the stream is kept open as the lock and the retry timer
        /// is stopped; on failure the timer starts polling every 5 seconds.
        /// </summary>
        public bool ISNotificationQReady()
        {
            try
            {
                string filename = Helper.GetSharedNotificationQFile(false);
                stream = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                if (NotificationQtimer.Enabled)
                {
                    NotificationQtimer.Stop();
                }
                return true;

            }
            catch (Exception) //not ready for use
            {

                if (!NotificationQtimer.Enabled)
                {
                    NotificationQtimer.Start();
                }
                return false;
            }
        }

        /// <summary>
        /// Timer ticks run on a thread-pool thread, so the call is queued to the main frame's
        /// dispatcher.
        /// </summary>
        private void NotificationQtimer_Tick(object sender, ElapsedEventArgs e)
        {
            try
            {
                MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
                {
                    ShowNotification();
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("uploadfiles NotificationQtimer_Tick " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Closing the stream releases the lock on the queue file; it is safe to call when nothing
        /// is held.
        /// </summary>
        public void ResetNotificationQ()
        {
            try
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("uploadfiles ResetNotificationQ " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Hover colour for the add-files link; the leave handler below restores white.
        /// </summary>
        private void Addmorefiles_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                this.Addmorefiles.Foreground = new SolidColorBrush((System.Windows.Media.Color)new System.Windows.Media.
ColorConverter().ConvertFrom("#FF488CB4"));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("uploadfiles.cs - Addmorefiles_MouseEnter " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Restores the link's resting colour when the pointer leaves.
        /// </summary>
        private void Addmorefiles_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                this.Addmorefiles.Foreground = System.Windows.Media.Brushes.White;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("uploadfiles.cs - Addmorefiles_MouseLeave " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }
    }
}
