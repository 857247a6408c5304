/*
 * A WPF control that uploads one chosen file or folder path in the background and shows its
 * progress, cancellation and result. The constructor fills the status bar from the source path and
 * starts a BackgroundWorker at once. The worker hands itself to the JSON connector, which reports
 * progress back to the UI thread. The string field IsSuccessed acts as a state machine shared by
 * the worker callbacks and the close-image click, and it decides what the final status bar shows
 * before UploadFileCompleted is raised. A second class, ImageUriToImageConverter, turns a URL into
 * a frozen bitmap, caching the downloaded image in a temp ChatImages folder.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using SeldaTra;
using Hardcodet.Wpf.TaskbarNotification;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using System.Data;


namespace DorteVan
{
    public partial class UploadFilesControl : UserControl
    {
       
        #region Members
        MainFrame mobjMainFrameControl;
        /// <summary>
        /// Upload state read by every handler: "waiting" at creation, "Processing" once the worker
        /// starts, then "Success", "Failed" or "Cancelled".
        /// </summary>
        public string IsSuccessed = "waiting";
        BitmapImage Imageclose = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Attachment_Close.png", UriKind.Absolute);
        BitmapImage imgFile = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Upload_files.png", UriKind.Absolute);
        BitmapImage imgfolder = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/folder.png", UriKind.Absolute);
        BitmapImage Imagedone = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/Done.png", UriKind.Absolute);
        BitmapImage Uploadimage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_menu.png", UriKind.Absolute);
        BitmapImage imgCancelled = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/upload_cancel.png", UriKind.Absolute);
        UploadFilesorFolderList Uploadfileordirpaths;
        DateTime m_operationStart;
        /// <summary>
        /// Set when the control is constructed and used as the elapsed-time origin by
        /// CalculateTotalFileUploadTime, while m_operationStart is reset when the worker starts.
        /// </summary>
        DateTime m_operationStart_toal = DateTime.Now;
        private BackgroundWorker mobjBackgroundWorker;

        /// <summary>
        /// Filled only on success, from the "id" column of the second row of the response's "info"
        /// table.
        /// </summary>
        public string AttachmentId = string.Empty;
       
        /// <summary>
        /// Raised on every click of the close image, after any cancellation state change.
        /// </summary>
        public event CustomImageClickedHandler CustomImageClicked;
        public delegate void CustomImageClickedHandler(object sender, EventArgs e);


        /// <summary>
        /// Raised once the final status bar has been set for the Success, Failed or Cancelled
        /// state, always with null event args.
        /// </summary>
        public event UploadFileCompletedHandler UploadFileCompleted;
        public delegate void UploadFileCompletedHandler(object sender, EventArgs e);

        #endregion
        #region ctor
       
        public UploadFilesControl(MainFrame MainFrameControl, UploadFilesorFolderList Uploadfileordirpaths)
        {
            InitializeComponent();
            this.MainFrameControl = MainFrameControl;
            this.Uploadfileordirpaths = Uploadfileordirpaths;
            
                // The tooltip captures this text, including the destination folder name, before
                // StatusbarInitialize replaces Text with the shortened file name.
                txtStatus.Text += Uploadfileordirpaths.DestiFoldername;
                txtStatus.ToolTip = txtStatus.Text;
                // The progress bar maximum is the source length in bytes, so progress values
                // reported later are read on that same byte scale.
                StatusbarInitialize(SetFolderorFilesImage(Uploadfileordirpaths.Uploadsrcfilepath), new System.IO.FileInfo(Uploadfileordirpaths.Uploadsrcfilepath).Length, System.IO.Path.GetFileName(Uploadfileordirpaths.Uploadsrcfilepath), Helper.GetFileSize(new System.IO.FileInfo(Uploadfileordirpaths.Uploadsrcfilepath).Length), Uploadfileordirpaths.DestiFoldername);
                // Building the control starts the upload right away; no separate start call is
                // needed.
                Uploadfiles();
        
        }
        #endregion
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        private void StatusbarInitialize(BitmapImage Imagefolderorfile, long progrsspermax, string statusText, string Totalsize, string Foldername)
        {
            imgUploadMenu.Source = Imagefolderorfile;
            imgClose.Visibility = Visibility.Visible;
            imgClose.Source = Imageclose;
            // Byte count used as the bar range; see SetProgressBarStatus_Upload, which sets Value
            // from a byte figure.
            prgBarStatus1.Maximum = progrsspermax;
            prgBarStatus1.Foreground = (SolidColorBrush)FindResource("PBInProgress");
            txtStatus.Text = txtStatus.GetDottedPath(statusText);
            txtStatus_FileSize.Text = " - " + Totalsize;
        }

        private BitmapImage SetFolderorFilesImage(String Filepath)
        {
            // IsFileorDirectory returns true for a directory, so directories get the folder icon
            // and files get an icon chosen by extension.
            if (IsFileorDirectory(Filepath))
            {
                return imgfolder;
            }
            else
            {
                // The extension is passed without its leading dot, and the generic upload image is
                // the fallback when no resource image is returned.
                BitmapImage uploadImage = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/" + Helper.GetFileIconFromExtension_Downloadfiles(Path.GetExtension(Filepath).TrimStart('.'), false), UriKind.Absolute);

                if (uploadImage == null)
                {
                    return imgFile;
                }
                return uploadImage;
            }

        }

        public bool IsFileorDirectory(string Filepath)
        {
            try
            {
                // GetAttributes throws for a missing or unreadable path; that case is logged and
                // treated as not a directory.
                FileAttributes attr = System.IO.File.GetAttributes(Filepath);
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("IsFileorDirectory Ex2_::" + ex.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }

        private void Uploadfiles()
        {
            m_operationStart = DateTime.Now;
            IsSuccessed = "Processing";
            mobjBackgroundWorker = new BackgroundWorker();
            // Progress reporting and cancellation must be enabled before RunWorkerAsync, otherwise
            // ReportProgress and CancelAsync throw.
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);
            mobjBackgroundWorker.RunWorkerAsync();
        }
     
        public string exc;
        public string uploadShortURL;
        public string uploadFileID;
        long TotalTimeleft;

        void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A false return is turned into a "Failed" result, so the completed handler sees a
                // non-null Result and shows the failure.
                if (CallUploadService() == false)
                {
                    exc = "Upload failed, please try again.";
                    e.Result = "Failed";
                }
            }
            catch (Exception excep)
            {
                // After a user cancel, the exception is swallowed and Result stays null, so the
                // completed handler keeps the Cancelled state instead of marking a failure.
                if (IsSuccessed != "Cancelled")
                {
                    exc = excep.Message;
                    e.Result = excep;
                }
            }
        }
               
        private bool CallUploadService()
        {
            try
            {
                FenroDorJsonConnector accountConnect = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                // The worker is passed by reference so the connector can report progress and see
                // CancellationPending on this same instance.
                string requestJSON = accountConnect.UploadcomposeFile(Uploadfileordirpaths.Uploadsrcfilepath, MainFrameControl.CurrentSite.UserPrimaryID, ref mobjBackgroundWorker);
                DataSet responsedataset = FenroDorJsonConnector.GetDataSetFromJSON(requestJSON, "info");
                // Success needs an "info" table whose first row has status "200"; the id is then
                // read from the second row, and a missing row throws to the DoWork catch and ends
                // as Failed.
                if (responsedataset != null && responsedataset.Tables.Contains("info") && responsedataset.Tables["info"].Rows[0]["status"].ToString() == "200")
                {
                    AttachmentId = responsedataset.Tables["info"].Rows[1]["id"].ToString();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception )
            {
                // Rethrows so DoWork decides between a failure message and a silent cancel.
                throw ;
            }
        }

        void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {        
            // Late progress reports after a cancel are ignored so the bar does not move again.
            if (IsSuccessed != "Cancelled")
            {
                // UserState is expected to be a long array of at least two values: index 1 becomes
                // the bar value and index 0 is shown as the size text.
                long[] llngarrProgressdata = e.UserState as long[];
                SetWaitingPogrssBar_single(e.ProgressPercentage);
                string progressData = System.IO.Path.GetFileName(Uploadfileordirpaths.Uploadsrcfilepath);
                SetProgressBarStatus_Upload(progressData, llngarrProgressdata[1], llngarrProgressdata, Uploadfileordirpaths.DestiFoldername, TotalTimeleft);
            }
        }

        private void SetProgressBarStatus_Upload(String pstrUploadOrDownload, long pintProgressPercentage, long[] plngarrProgressdata, string Foldername, long TimeLeft)
        {
            prgBarStatus1.Value = pintProgressPercentage;
            string convertbytes = string.Empty;
            string convertedbytes = string.Empty;

            if (plngarrProgressdata != null)
            {
                convertbytes = Helper.GetFileSize(plngarrProgressdata[0]);
                convertedbytes = Helper.GetFileSize(plngarrProgressdata[1]);
            }

            txtStatus.Text = txtStatus.GetDottedPath(pstrUploadOrDownload);
            txtStatus_FileSize.Text = " - " + convertbytes;
        }

        string GetTotalTimeleftString(long TotalTimeleft)
        {
            // Seconds to text, e.g. 125 gives 125/60 = 2, plus one, "3 Minutes Left"; 45 gives "45
            // Seconds Left"; 0 gives an empty string.
            if (TotalTimeleft != 0)
            {
                if ((TotalTimeleft / 60) > 0)
                {
                    long seconds = TotalTimeleft / 60;
                    seconds = seconds + 1;
                    return seconds + " Minutes Left";
                }
                else
                {
                    return (TotalTimeleft % 60) + " Seconds Left";
                }
            }
            else
            {
                return "";
            }
        }

        void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Success only when the worker neither threw nor set a Result; DoWork sets Result for
            // both a false service call and an uncancelled exception.
            if (e.Error == null && e.Result == null)
            {
                if (IsSuccessed != "Cancelled")
                {
                    // The bar is filled to its maximum because the last progress report need not
                    // reach the full byte count.
                    prgBarStatus1.Value = prgBarStatus1.Maximum;
                    PB2.Visibility = Visibility.Hidden;
                    imgClose.Visibility = Visibility.Visible;
                    IsSuccessed = "Success";
                }
            }
            else
            {
                PB2.Visibility = Visibility.Hidden;
                imgClose.Visibility = Visibility.Visible;
                IsSuccessed = "Failed";
            }
            // Runs for every outcome, including Cancelled, which passes through the first branch
            // unchanged.
            setSuccessorFailedStatusbar();
        }

        public long CalculateTotalFileUploadTime(long[] llngarrProgressdata_total)
        {
            TimeSpan ts = DateTime.Now.Subtract(m_operationStart_toal);
            // Scales elapsed time by index 0 over index 1, then subtracts elapsed time, e.g.
            // 10,000 ms elapsed with values 1000 and 250 gives 40,000 - 10,000 = 30,000 ms,
            // returned as 30 seconds.
            long LeftTime = (Convert.ToInt64(ts.TotalMilliseconds * llngarrProgressdata_total[0]) / llngarrProgressdata_total[1]);
            long  total_Timeleft = (Convert.ToInt64(LeftTime - ts.TotalMilliseconds));
            return total_Timeleft = Convert.ToInt64(ConvertMillisecondsToSeconds(total_Timeleft));
        }
        public static double ConvertMillisecondsToSeconds(double milliseconds)
        {
            //To convert milliseconds to seconds, 
            //we first need to construct a new TimeSpan object 
            //and use its FromMilliseconds method.
            TimeSpan result = TimeSpan.FromMilliseconds(milliseconds);

            //Now return the TotalSeconds as a double value type.
            return result.TotalSeconds;
        }

        private void setSuccessorFailedStatusbar()
        {
            // Each branch ends by raising UploadFileCompleted so the owner learns about the
            // outcome whatever it was.
            if (IsSuccessed == "Success")//Success
            {
                prgBarStatus1.Foreground = (SolidColorBrush)FindResource("PBSuccess");
                imgClose.Source = Imageclose;
                if (UploadFileCompleted != null)
                {
                    UploadFileCompleted(this, (EventArgs)null);
                }

            }
            else if (IsSuccessed == "Failed")//Failed
            {
                prgBarStatus1.Value = prgBarStatus1.Maximum;
                PB2.Visibility = Visibility.Hidden;
                imgClose.Visibility = Visibility.Visible;
                imgerror.Visibility = Visibility.Visible;
                // The worker's message, or the generic text set for a false service call, becomes
                // the error icon tooltip.
                if (exc != null)
                {
                    this.imgerror.ToolTip = exc.ToString();
                }
                else
                {
                    this.imgerror.ToolTip = "Unknown Error !! ";
                }
                prgBarStatus1.Foreground = (SolidColorBrush)FindResource("PBFail");
                if (UploadFileCompleted != null)
                {
                    UploadFileCompleted(this, (EventArgs)null);
                }
            }
            else if (IsSuccessed == "Cancelled")
            {
                // A cancelled upload empties the bar and paints it white.
                prgBarStatus1.Value = 0;
                prgBarStatus1.Foreground = (SolidColorBrush)Brushes.White;
                if (UploadFileCompleted != null)
                {
                    UploadFileCompleted(this, (EventArgs)null);
                }
            }
        }

        //Wait while the upload completes

        private void SetWaitingPogrssBar_single(int Percentage)
        {
            // Above 90 percent the close image is hidden, so the upload can no longer be
            // cancelled, and the PB2 element is shown while the server finishes.
            if (Percentage > 90)
            {
                imgClose.Visibility = Visibility.Hidden;
                PB2.Visibility = Visibility.Visible;
            }
            else
            {
                imgClose.Visibility = Visibility.Visible;
                PB2.Visibility = Visibility.Hidden;
            }
        }
                   
    
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A second click after a cancel changes no state but still raises CustomImageClicked.
            if (IsSuccessed != "Cancelled")
            {
                if (IsSuccessed == "waiting")
                {
                    IsSuccessed = "Cancelled";
                    imgClose.Source = imgCancelled;
                }
                else if (IsSuccessed == "Processing")
                {
                    IsSuccessed = "Cancelled";
                    imgClose.Source = imgCancelled;
                    // CancelAsync only sets CancellationPending on the worker; setting the state
                    // first is what makes the progress and DoWork handlers ignore the rest of the
                    // work.
                    mobjBackgroundWorker.CancelAsync();
                }
            }
            if (CustomImageClicked != null)
            {
                CustomImageClicked(this, e);
            }
        }
    }


    /// <summary>
    /// One-way binding converter from an image URL string to a bitmap; ConvertBack is not
    /// supported.
    /// </summary>
    public class ImageUriToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetBitmapImage(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public static BitmapImage GetBitmapImage(object value)
        {
            BitmapImage chatImage = null;
            try
            {
                if (value == null)
                {
                    return null;
                }
                string chatImagePath;
                // Non-string or empty values yield null without any download.
                if ((value as String) != null && !String.IsNullOrEmpty(value as String))
                {
                    chatImagePath = DownloadImage((String)value);
                    if (!String.IsNullOrEmpty(chatImagePath))
                    {
                        chatImage = Helper.GetBitmapImageUsingUri(new Uri(chatImagePath));
                        // Freezing makes the bitmap read-only so it can be used from threads other
                        // than the one that created it.
                        chatImage.Freeze();
                    }
                }
            }
            catch (Exception exception)
            {
                Helper.WriteToLogFile(exception.Message, LoggingLevel.Error, null, true);
            }
            return chatImage;
        }

        private static String DownloadImage(string strUrl)
        {
            try
            {
                // Downloaded images are cached by file name under the application data path in
                // Temp\ChatImages, created on first use.
                string folderPath = string.Format("{0}\\Temp\\ChatImages", Helper.GetFenroDorDataPath());
                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);
                // The cache file name comes from the URL's "filename" query parameter.
                string imageName = System.Web.HttpUtility.ParseQueryString((new Uri(strUrl)).Query).Get("filename");
                string imagePath = string.Format(@"{0}\{1}", folderPath, imageName);
                string fullFolderPath = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // If the combined path resolves outside the cache folder, for example a name
                // holding "..\", an empty string is returned and nothing is downloaded or written.
                if (!Path.GetFullPath(imagePath).StartsWith(fullFolderPath, StringComparison.OrdinalIgnoreCase))
                {
                    return string.Empty;
                }
                // A cached file with the same name is reused without any network request.
                if (File.Exists(imagePath))
                {
                    return imagePath;
                }
                byte[] imageBytes = null;
                WebClient client = new WebClient();
                if (strUrl != string.Empty)
                {
                    // The download goes through the proxy built from the application settings.
                    client.Proxy = Helper.CreateProxyFromSettings();
                    imageBytes = client.DownloadData(strUrl);
                }
                if (imageBytes != null)
                {
                    MemoryStream mStrem = new MemoryStream(imageBytes);
                    // The bytes are decoded as an image before saving, so data that is not an
                    // image throws, is logged, and yields an empty path.
                    System.Drawing.Image image = System.Drawing.Image.FromStream(mStrem);
                    image.Save(imagePath);
                    return imagePath;
                }
            }
            catch (Exception exc)
            {
                Helper.WriteToLogFile(exc.Message, true, LoggingLevel.Error, null, true);
            }
            return string.Empty;
        }
    }
}
