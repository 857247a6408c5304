/*
 * Downloads pictures and shared chat files into folders under the app data path, and records in
 * the shared FileUtilities maps which local file belongs to which remote URL so later requests can
 * reuse it. The static methods download synchronously and return the saved path.
 * DownlodChatShareImage reuses a mapped file or calls BeginDownload, whose BackgroundWorker
 * completion updates the share map and the bound controls, and may open the file.
 * CallBacgroundThredtoSetThumbnail sends each entry of ImageParamList through
 * DownLoadFilesandCreateThumbnail, and mapped or freshly downloaded files end in SetImageSource on
 * the UI thread. MakeUnique keeps new files from overwriting existing ones.
 */
#region "NameSpaces"

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Media;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SeldaTra;

#endregion

namespace DorteVan
{
    public class ImageThumbnail
    {

        #region "Instance Variable"

        /// <summary>
        /// Entries handed to the thumbnail worker. SetImageSource also searches this list for every
        /// entry sharing a URL, so it must be set through the two-argument constructor before
        /// thumbnails are applied.
        /// </summary>
        private List<ImageThumbnailList> ImageParamList;
        private MainFrame mobjMainFrameControl;
        /// <summary>
        /// The thumbnail worker. DownLoadFilesandCreateThumbnail and DownloadImage check that it is
        /// non-null and not pending cancellation before doing any work. Without
        /// CallBacgroundThredtoSetThumbnail, the first returns its argument untouched and the
        /// second only shows the default user picture.
        /// </summary>
        public BackgroundWorker Imagedownloadthred;
        private MenuItem menuVideoFileDownload;
        private MenuItem manuOpenFileloc;
        /// <summary>
        /// The fields down to DownloadURL are captured by DownlodChatShareImage so that the
        /// BackgroundWorker handlers, which get no arguments of their own, know what to download,
        /// where to save it and how to present it.
        /// </summary>
        private string ChtsharephotoId;
        private string chatsharephoto;
        private Image Imagecontrol;
        private string ChatShareType;
        /// <summary>
        /// Destination file chosen by MakeUnique when the share download starts. After a successful
        /// download it becomes the share map's value for chatsharephoto.
        /// </summary>
        private string DestiPath;
        /// <summary>
        /// Starts as the normalized share URL. BeginDownload appends the cookie query part to it
        /// before the worker reads it.
        /// </summary>
        private string DownloadURL;
        private ProgressBar Progresslabel;
        private Grid FileControl;
        private Image imgfileupdown;
        private Grid FilegridMoreMenu;
        /// <summary>
        /// When true, the share map is neither read nor written, the downloaded file is not opened,
        /// and the message control gets Defaultmenu instead of DownloadedDone.
        /// </summary>
        private bool Nocache;
        /// <summary>
        /// Cast in the completion handler to either the receive or the send message control. Any
        /// other type gets no callback.
        /// </summary>
        public object chatmessagecontrol;
        /// <summary>
        /// Replaced by a new worker on every BeginDownload call.
        /// </summary>
        public BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Written by the DoWork handler from FileUtilities.DownloadFile's result, and false when
        /// that handler catches an exception. It is read only in RunWorkerCompleted.
        /// </summary>
        private bool Isdownloadsuccess;
        /// <summary>
        /// When true, RunWorkerCompleted only hides the progress UI. It skips both the success
        /// branch and the fallback that opens or shows the remote URL. Nothing in this class sets
        /// it.
        /// </summary>
        public bool IsdownloadCancelled;
        #endregion "Instance Variable"
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }
        #region "Delegate"

        /// <summary>
        /// Parameterless callback used to queue UI updates on MainFrameControl's dispatcher.
        /// </summary>
        private delegate void UpdateImageUIDelegate();

        #endregion "Delegate"

        #region "Constructor"

        /// <summary>
        /// Sets only the main frame. That is enough for the Google and LinkedIn downloads, but not
        /// for share downloads or thumbnails, which need the controls or the list from the other
        /// constructors.
        /// </summary>
        public ImageThumbnail(MainFrame MainFrameControl)
        {
            try
            {
                this.MainFrameControl = MainFrameControl;
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Thumbnail mode: the list is later passed to the worker and searched by SetImageSource.
        /// </summary>
        public ImageThumbnail(List<ImageThumbnailList> ImageParamList, MainFrame MainFrameControl)
        {
            try
            {
                this.ImageParamList = ImageParamList;
                this.MainFrameControl = MainFrameControl;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Share-download mode: keeps the controls that the worker handlers show, hide and enable.
        /// The handlers cast the progress bar's Parent to Border and use it without a null check,
        /// so the bar must sit directly inside a Border.
        /// </summary>
        public ImageThumbnail(MainFrame MainFrameControl, ProgressBar PogressPercent,
            Image ImageControl, Grid FileControl
            , Image imgfileupdown, Grid FilegridMoreMenu,
            MenuItem menuVideoFileDownload, MenuItem manuOpenFileloc, object chatmessagecontrol)
        {
            try
            {

                this.MainFrameControl = MainFrameControl;
                this.menuVideoFileDownload = menuVideoFileDownload;
                this.manuOpenFileloc = manuOpenFileloc;
                Imagecontrol = ImageControl;
                this.Progresslabel = PogressPercent;
                // Each share download starts from an empty progress bar.
                this.Progresslabel.Value = 0;
                this.FileControl = FileControl;
                this.imgfileupdown = imgfileupdown;
                this.FilegridMoreMenu = FilegridMoreMenu;
                this.chatmessagecontrol = chatmessagecontrol;

            }
            catch (Exception)
            {
                throw;
            }

        }

        #endregion

        #region "Downlod Image For Chat Controls By photoId & Chat Photo"
        /// <summary>
        /// Returns a local file for a chat picture URL, reusing the mapped file when it still
        /// exists, otherwise downloading it into Temp and mapping it. Any failure, including an
        /// empty or null photo, ends in string.Empty, and exceptions are logged rather than thrown.
        /// </summary>
        public static string DownlodChatImage(string photoId, string photo)
        {
            string LocalChatImgPath = string.Empty;
            try
            {
                byte[] buffer = null;
                WebClient webClient = new WebClient();
                string lstrBaseUrl = string.Empty;
                // The normalized URL is the map key. The raw URL, with the cookie added, is what
                // gets downloaded.
                LocalChatImgPath = Helper.RemoveUnUsedImagePath(photo);
                string mstrFenroDorCachePath = Helper.GetFenroDorDataPath() + "\\Temp";
                // The Temp folder is created before any save, because bitmap.Save below does not
                // create folders.
                if (!Directory.Exists(mstrFenroDorCachePath))
                {
                    Directory.CreateDirectory(mstrFenroDorCachePath);
                }

                string photoValue = photo;
                string lstrFileName = photoValue.Substring(photoValue.LastIndexOf("/") + 1);
                var lstrFullSourceFilePath = photo;
                var lstrFullDestinationFilePath = string.Empty;
                /* Caching Each User Profile Image */
                if (photo.Contains("/images/users/default/1.gif") || photo.Contains("/images/default_images"))
                {
                    // Default pictures get a "Default" prefix, so photoId "42" with a URL
                    // containing "/images/default_images" is saved as Temp\Default42.png. The
                    // "\\Default" check on cache hits below relies on this prefix.
                    photoId = "Default" + photoId;
                }

                // Cache hit: there is a mapped entry and its file is still on disk.
                if (FileUtilities.FenrodorImages_Cache != null && FileUtilities.FenrodorImages_Cache.ContainsKey(LocalChatImgPath)
                 && FileUtilities.FenrodorImages_Cache[LocalChatImgPath] != null && File.Exists(FileUtilities.FenrodorImages_Cache[LocalChatImgPath]))
                {
                    var ImagePath = FileUtilities.FenrodorImages_Cache[LocalChatImgPath];
                    // A hit on a default picture also records its path in
                    // Constants.STR_DEFAULT_IMAGE_PATH. The comparison ignores case, so the
                    // constant changes only when the path really differs.
                    if( ImagePath.Contains("\\Default") || photo.Contains("/images/users/default/1.gif") || photo.Contains("/images/default_images"))
                    {
                        if (Constants.STR_DEFAULT_IMAGE_PATH.ToUpper() != ImagePath.ToUpper())
                        {
                            Constants.STR_DEFAULT_IMAGE_PATH = ImagePath;
                        }
                    }
                    return ImagePath;
                }
                else
                {
                    // A mapped entry whose file has been deleted is dropped first, so that the Add
                    // after the download can map the new file.
                    if (FileUtilities.FenrodorImages_Cache != null && FileUtilities.FenrodorImages_Cache.ContainsKey(LocalChatImgPath)
                    && FileUtilities.FenrodorImages_Cache[LocalChatImgPath] != null && !File.Exists(FileUtilities.FenrodorImages_Cache[LocalChatImgPath]))
                    {

                        FileUtilities.FenrodorImages_Cache.Remove(LocalChatImgPath);
                    }
                    if (lstrFullSourceFilePath != string.Empty)
                    {
                        // The cookie is joined with "&" when the URL already has a query and with
                        // "?" otherwise; for example "h/p.png" becomes "h/p.png?" plus the cookie.
                        // URLs that already carry "_felix_session_id=" are left unchanged.
                        if (lstrFullSourceFilePath.Contains("?"))
                        {
                            if (!lstrFullSourceFilePath.Contains("_felix_session_id="))
                                lstrFullSourceFilePath += "&" + Constants.COOKIE;
                        }
                        else
                        {
                            if (!lstrFullSourceFilePath.Contains("_felix_session_id="))
                                lstrFullSourceFilePath += "?" + Constants.COOKIE;
                        }
                     
                        webClient.Proxy = Helper.CreateProxyFromSettings();
                        // Synchronous download on the calling thread. Network errors go to the
                        // catch and yield string.Empty.
                        buffer = webClient.DownloadData(lstrFullSourceFilePath);
                    }

                    if (buffer != null)
                    {
                        MemoryStream stream = new MemoryStream(buffer);
                        // Decodes the bytes with System.Drawing, so data that is not an image
                        // throws here and also ends in string.Empty.
                        System.Drawing.Image bitmap = System.Drawing.Image.FromStream(stream);
                        // MakeUnique never reuses an existing name, so downloading id 42 again
                        // gives "42 (1).png" rather than overwriting the older file.
                        var filepath = MakeUnique(Helper.GetFenroDorDataPath() + "\\Temp\\" + photoId + ".png");                    
                        bitmap.Save(filepath);
                        if (FileUtilities.FenrodorImages_Cache != null && LocalChatImgPath != null)
                        {
                            // An existing key is kept as it is, so the first mapping of a URL
                            // wins.
                            if (!FileUtilities.FenrodorImages_Cache.Keys.Contains(LocalChatImgPath))
                                FileUtilities.FenrodorImages_Cache.Add(LocalChatImgPath, filepath);
                        }
                        Helper.WriteToLogFile("Thubnail issue imagethumbnail DownlodChatImage ProfilePIC  UserID :: " + photoId + "Local Path :: " + filepath + "Default PhotoUrl- >  Server Path :: " + LocalChatImgPath , LoggingLevel.Info);
                        return filepath;
                    }
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("DownlodChatImage ex::" + ex.Message + "::" + photoId + "::" + photo + "::" + LocalChatImgPath, LoggingLevel.Error, null, true);
            }
            return string.Empty;
        }

        #endregion

        #region "Downlod Chat Share Controls By photoId & chatsharephoto"
        /// <summary>
        /// Opens or previews a shared chat file. A mapped file that still exists is used at once.
        /// Otherwise, or when Nocache is true, BeginDownload fetches it on a worker. The arguments
        /// are kept in fields for the worker handlers, and URLExtension becomes the saved file's
        /// extension.
        /// </summary>
        public void DownlodChatShareImage(string ChtsharephotoId, string chatsharephoto, string ChatShareType, string URLExtension, string DownloaddefaultPath, bool Nocache = false)
        {
            this.ChtsharephotoId = ChtsharephotoId;
            // The normalized URL serves both as the share-map key and as the download URL.
            this.chatsharephoto = Helper.RemoveUnUsedImagePath(chatsharephoto);
            this.ChatShareType = ChatShareType;
            this.Nocache = Nocache;
            WebClient webClient = new WebClient();
            string lstrBaseUrl = string.Empty;

            try
            {
                // DownloaddefaultPath is the target folder and is created if it does not exist.
                string mstrFenroDorCachePath = DownloaddefaultPath;
                if (!Directory.Exists(mstrFenroDorCachePath))
                {
                    Directory.CreateDirectory(mstrFenroDorCachePath);
                }
                this.DownloadURL = this.chatsharephoto;
                // A fresh name is chosen even when a mapped file will be reused. It is used only
                // if the code reaches BeginDownload. For example, id "9" with extension "pdf"
                // gives <folder>\9.pdf, or "9 (1).pdf" if that exists.
                this.DestiPath = MakeUnique(mstrFenroDorCachePath + "\\" + ChtsharephotoId + "." + URLExtension);
                if (FileUtilities.FenrodorShareChatImages_Cache != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(this.chatsharephoto) && FileUtilities.FenrodorShareChatImages_Cache[this.chatsharephoto] != null && Nocache == false)
                {
                    if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[this.chatsharephoto]))
                    {
                        // A "Preview" hit shows the file in the image control on the UI thread and
                        // falls back to the packaged chat media picture if it cannot be loaded.
                        if (ChatShareType == "Preview")
                        {
                            MainFrameControl.Dispatcher.BeginInvoke(
                                new Action(
                                      () =>
                                      {
                                          Imagecontrol.IsEnabled = true;
                                          FileControl.IsEnabled = true;
                                          try
                                          {
                                              this.Imagecontrol.Source = Helper.GetBitmapImage(FileUtilities.FenrodorShareChatImages_Cache[this.chatsharephoto], UriKind.RelativeOrAbsolute);
                                          }
                                          catch (Exception)
                                          {
                                              this.Imagecontrol.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chatmedia_image.png", UriKind.RelativeOrAbsolute);
                                          }

                                      }));
                        }
                        else
                        {
                            // Any other type re-enables the controls and opens the file:
                            // "DownloadVideo" starts wmplayer.exe with the quoted path, and
                            // everything else goes to Helper.StartProcess.
                            MainFrameControl.Dispatcher.BeginInvoke(
                                           new Action(
                                                 () =>
                                                 {
                                                     Imagecontrol.IsEnabled = true;
                                                     FileControl.IsEnabled = true;
                                                 }));

                            if (ChatShareType == "DownloadVideo")
                            {
                                ProcessStartInfo startInfo = new ProcessStartInfo("wmplayer.exe", "\"" + FileUtilities.FenrodorShareChatImages_Cache[this.chatsharephoto] + "\"");

                                Process.Start(startInfo);
                            }
                            else
                            {
                                Helper.StartProcess(FileUtilities.FenrodorShareChatImages_Cache[this.chatsharephoto], string.Empty);
                            }

                        }
                    }
                    else
                    {
                        // A mapped file that no longer exists is fetched again. The stale entry
                        // stays until the completion handler overwrites it.
                        this.BeginDownload();
                    }
                }
                else
                {
                    this.BeginDownload();
                }
            }
            catch (Exception ex)
            {
                // On failure the progress UI is hidden and the controls re-enabled, so the message
                // is not left disabled.
                MainFrameControl.Dispatcher.BeginInvoke(
                              new Action(
                                          () =>
                                          {
                                              var border = this.Progresslabel.Parent as Border;
                                              border.Visibility = Visibility.Hidden;
                                              this.Progresslabel.Visibility = Visibility.Hidden;
                                              FileControl.IsEnabled = true;
                                              Imagecontrol.IsEnabled = true;
                                          }));


                Helper.WriteToLogFile("DownlodChatShareImage ex::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Starts the share download prepared by DownlodChatShareImage. It does nothing when
        /// DownloadURL is empty. Unlike DownlodChatImage, it appends the cookie even if the URL
        /// already has a session id.
        /// </summary>
        public void BeginDownload()
        {
            if (this.DownloadURL != string.Empty)
            {
                if (this.DownloadURL.Contains("?"))
                {
                    this.DownloadURL = this.DownloadURL + "&" + Constants.COOKIE;
                }
                else
                {
                    this.DownloadURL = this.DownloadURL + "?" + Constants.COOKIE;
                }
                // Only non-Preview downloads show the progress bar and the transfer icon and hide
                // the more-menu grid. A preview downloads silently.
                MainFrameControl.Dispatcher.BeginInvoke(
                    new Action(
                          () =>
                          {
                              if (ChatShareType != "Preview")
                              {
                                  var border = this.Progresslabel.Parent as Border;
                                  border.Visibility = Visibility.Visible;
                                  this.Progresslabel.Visibility = Visibility.Visible;
                                  FilegridMoreMenu.Visibility = Visibility.Hidden;
                                  imgfileupdown.Visibility = Visibility.Visible;
                              }
                          }));


                // A new worker is created on every call, supporting cancellation and progress,
                // with handlers bound to this instance's fields.
                this.mobjBackgroundWorker = new BackgroundWorker();
                this.mobjBackgroundWorker.WorkerSupportsCancellation = true;
                this.mobjBackgroundWorker.WorkerReportsProgress = true;
                this.mobjBackgroundWorker.DoWork += new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
                this.mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
                this.mobjBackgroundWorker.RunWorkerAsync();
                this.mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);
            }
        }
        /// <summary>
        /// Runs on the worker thread. It passes the worker itself to FileUtilities.DownloadFile and
        /// stores the bool result for RunWorkerCompleted.
        /// </summary>
        private void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            BackgroundWorker worker = sender as BackgroundWorker;
            try
            {
                var Filehelper = new FileUtilities(this.MainFrameControl);
                this.Isdownloadsuccess = Filehelper.DownloadFile(this.DownloadURL, this.DestiPath
                    , ref worker, false);
                // Progress is hidden as soon as the download returns. RunWorkerCompleted hides it
                // again.
                MainFrameControl.Dispatcher.BeginInvoke(
                    new Action(
                          () =>
                          {
                              var border = this.Progresslabel.Parent as Border;
                              border.Visibility = Visibility.Hidden;
                              this.Progresslabel.Visibility = Visibility.Hidden;
                              Imagecontrol.IsEnabled = true;
                              FileControl.IsEnabled = true;
                          }));


            }
            catch (Exception ex)
            {
                // The exception is caught here, so the worker completes with e.Error null. Only
                // this false flag sends RunWorkerCompleted to its fallback branch.
                this.Isdownloadsuccess = false;
                Helper.WriteToLogFile("DownlodChatShareImage DowORK ex::" + ex.Message, LoggingLevel.Error, null, true);

            }
        }
        /// <summary>
        /// Forwards the worker's percentage to the bar on the UI thread. Previews never show a bar,
        /// so their value is left alone.
        /// </summary>
        private void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                this.MainFrameControl.Dispatcher.BeginInvoke(
                  new Action(
                        () =>
                        {
                            if (ChatShareType != "Preview")
                                this.Progresslabel.Value = e.ProgressPercentage;
                        }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownlodChatShareImage ProgressChanged ex::" + ex.Message, LoggingLevel.Error, null, true);

            }
        }
        /// <summary>
        /// Runs after the worker finishes. It always hides the progress UI first. It then maps,
        /// shows or opens the downloaded file on success, or uses the remote URL directly on
        /// failure. A cancelled download takes neither path.
        /// </summary>
        private void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {

                MainFrameControl.Dispatcher.BeginInvoke(
                  new Action(
                        () =>
                        {
                            var border = this.Progresslabel.Parent as Border;
                            border.Visibility = Visibility.Hidden;
                            this.Progresslabel.Visibility = Visibility.Hidden;
                            FileControl.IsEnabled = true;
                            Imagecontrol.IsEnabled = true;
                        }));
                // Success needs no worker error, a true result from DownloadFile and no
                // cancellation.
                if (e.Error == null && this.Isdownloadsuccess == true && this.IsdownloadCancelled == false)
                {
                    string photo;
                    // A URL without an entry is mapped to the new file, unless Nocache is true.
                    if (FileUtilities.FenrodorShareChatImages_Cache != null && this.chatsharephoto != null && !FileUtilities.FenrodorShareChatImages_Cache.TryGetValue(this.chatsharephoto, out photo))
                    {
                        if (Nocache == false)
                            FileUtilities.FenrodorShareChatImages_Cache.Add(this.chatsharephoto, DestiPath);
                    }
                    else if (FileUtilities.FenrodorShareChatImages_Cache.TryGetValue(this.chatsharephoto, out photo) && File.Exists(this.DestiPath) && (Nocache == false))
                    {
                        FileUtilities.FenrodorShareChatImages_Cache[this.chatsharephoto] = this.DestiPath;
                    }
                    // A preview shows the mapped file. With Nocache and no earlier entry nothing
                    // is mapped, so the control is left as it was.
                    if (ChatShareType == "Preview")
                    {
                        MainFrameControl.Dispatcher.BeginInvoke(
                                  new Action(
                                        () =>
                                        {
                                            if (FileUtilities.FenrodorShareChatImages_Cache.TryGetValue(this.chatsharephoto, out photo))
                                            {
                                                if (FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(this.chatsharephoto) && System.IO.File.Exists(FileUtilities.FenrodorShareChatImages_Cache[this.chatsharephoto]))
                                                {
                                                    try
                                                    {
                                                        this.Imagecontrol.Source = Helper.GetBitmapImage(FileUtilities.FenrodorShareChatImages_Cache[this.chatsharephoto], UriKind.Absolute);

                                                    }
                                                    catch
                                                    {
                                                        this.Imagecontrol.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chatmedia_image.png", UriKind.RelativeOrAbsolute);

                                                    }
                                                }
                                            }

                                        }));
                    }
                    else
                    {
                        // The menus are switched and the file opened only when the URL is mapped.
                        // With Nocache true that happens only if an earlier entry already existed.
                        if (FileUtilities.FenrodorShareChatImages_Cache.TryGetValue(this.chatsharephoto, out photo))
                        {

                            MainFrameControl.Dispatcher.BeginInvoke(
                                      new Action(
                                            () =>
                                            {
                                                FilegridMoreMenu.Visibility = Visibility.Visible;
                                                imgfileupdown.Visibility = Visibility.Hidden;
                                                menuVideoFileDownload.Visibility = Visibility.Hidden;
                                                manuOpenFileloc.Visibility = Visibility.Visible;
                                                // The receive control is tried first and then the
                                                // send control. Both get DownloadedDone for a normal
                                                // download and Defaultmenu for a Nocache one.
                                                var senderUserControl = this.chatmessagecontrol as DorteVan.UC_ChatReceiveMessageControl;
                                                if (senderUserControl == null)
                                                {
                                                    var userControl = this.chatmessagecontrol as DorteVan.UC_ChatSendMessageControl;

                                                    if (userControl != null && Nocache == false)
                                                        userControl.DownloadedDone();
                                                    else if (userControl != null && Nocache == true)
                                                        userControl.Defaultmenu();
                                                }

                                                else
                                                {
                                                    var senderuserControl = this.chatmessagecontrol as DorteVan.UC_ChatReceiveMessageControl;

                                                    if (senderuserControl != null && Nocache == false)
                                                        senderuserControl.DownloadedDone();
                                                    else if (senderuserControl != null && Nocache == true)
                                                        senderuserControl.Defaultmenu();
                                                }
                                            }));

                            // Opens the new file the same way as a cache hit: videos in
                            // wmplayer.exe with the quoted path, other files through
                            // Helper.StartProcess.
                            if (Nocache == false)
                            {
                                if (ChatShareType == "DownloadVideo")
                                {
                                    Helper.StartProcess("wmplayer.exe", "\"" + DestiPath + "\"");
                                }
                                else
                                {
                                    Helper.StartProcess(DestiPath, string.Empty);
                                }
                            }
                        }
                        else
                        {
                            // With Nocache and no mapping, only the menu state is restored.
                            MainFrameControl.Dispatcher.BeginInvoke(
                                    new Action(
                                          () =>
                                          {
                                              if (Nocache == true)
                                              {
                                                  imgfileupdown.Visibility = Visibility.Hidden;
                                                  FilegridMoreMenu.Visibility = Visibility.Visible;
                                              }
                                          }));
                        }
                    }
                }
                else if (this.IsdownloadCancelled == false)
                {
                    if (ChatShareType == "Preview")
                    {
                        MainFrameControl.Dispatcher.BeginInvoke(
                                  new Action(
                                        () =>
                                        {
                                            try
                                            {


                                                this.Imagecontrol.Source = Helper.GetBitmapImage(this.chatsharephoto, UriKind.RelativeOrAbsolute);
                                            }
                                            catch
                                            {
                                                this.Imagecontrol.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chatmedia_image.png", UriKind.RelativeOrAbsolute);
                                            }
                                        }));
                    }
                    else
                    {
                        Helper.StartProcess(this.chatsharephoto, string.Empty);
                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure in the completion logic still leaves the controls re-enabled and the
                // progress hidden.
                MainFrameControl.Dispatcher.BeginInvoke(
                               new Action(
                                           () =>
                                           {
                                               var border = this.Progresslabel.Parent as Border;
                                               border.Visibility = Visibility.Hidden;
                                               this.Progresslabel.Visibility = Visibility.Hidden;
                                               FileControl.IsEnabled = true;
                                               Imagecontrol.IsEnabled = true;
                                           }));


                Helper.WriteToLogFile("DownlodChatShareImage RunWorkerCompleted ex::" + ex.Message, LoggingLevel.Error, null, true);

            }
        }
        #endregion


        /// <summary>
        /// Returns FileImage\&lt;photoId&gt;_&lt;version&gt;.png for a picture URL, or null on
        /// failure, including an empty photo. For example, id "7" with version "3" gives 7_3.png,
        /// and the default version "" gives 7_.png. The name is fixed, so a new download overwrites
        /// the old file.
        /// </summary>
        public static string DownlodeImage(string photoId, string photo, DataTable cacheTable, string version = "")
        {
            byte[] buffer = null;
            WebClient webClient = new WebClient();
            string lstrBaseUrl = string.Empty;

            try
            {
                string mstrFenroDorCachePath = Helper.GetFenroDorDataPath() + "\\FileImage";
                if (!Directory.Exists(mstrFenroDorCachePath))
                {
                    Directory.CreateDirectory(mstrFenroDorCachePath);
                }

                string photoValue = photo;
                string lstrFileName = photoValue.Substring(photoValue.LastIndexOf("/") + 1);
                var lstrFullSourceFilePath = photo;
                var lstrFullDestinationFilePath = Helper.GetFenroDorDataPath() + "\\FileImage\\" + photoId + "_" + version + ".png";
                var preview_url = string.Empty;
                // The saved file is reused only if it exists and cacheTable has a row with this id
                // whose preview_url equals photo exactly. A changed URL, or no table at all,
                // always triggers a new download.
                if (File.Exists(lstrFullDestinationFilePath) && cacheTable != null)
                {
                    var myTables = cacheTable.AsEnumerable();

                    var favoriteTables = from table in myTables
                                         where ((string)table["id"]).Equals(photoId)
                                         select table;

                    // Single quotes are doubled for the DataTable filter, so id "o'b" becomes "id
                    // = 'o''b'". Only the first matching row is compared.
                    var preViewUrls = cacheTable.Select("id = '" + (photoId ?? string.Empty).Replace("'", "''") + "'");
                    if (preViewUrls.Count() > 0)
                    {
                        preview_url = preViewUrls[0]["preview_url"].ToString();
                        if (preview_url.Equals(photo))
                            return lstrFullDestinationFilePath;
                    }
                }
                if (lstrFullSourceFilePath != string.Empty)
                {
                    // The cookie is always appended, with "&" or "?" depending on whether a query
                    // exists.
                    lstrFullSourceFilePath += (lstrFullSourceFilePath.Contains("?") ? "&" : "?") + Constants.COOKIE;
                    webClient.Proxy = Helper.CreateProxyFromSettings();
                    buffer = webClient.DownloadData(lstrFullSourceFilePath);
                }

                if (buffer != null)
                {
                    MemoryStream stream = new MemoryStream(buffer);
                    System.Drawing.Image bitmap = System.Drawing.Image.FromStream(stream);
                    bitmap.Save(Helper.GetFenroDorDataPath() + "\\FileImage\\" + photoId + "_" + version + ".png");
                    lstrFullDestinationFilePath = Helper.GetFenroDorDataPath() + "\\FileImage\\" + photoId + "_" + version + ".png";
                    return lstrFullDestinationFilePath;
                }
            }
            catch (Exception)
            { }

            return null;
        }

        #region "Preparing Data Background worker thread to fetch user profile Image"

        /// <summary>
        /// Starts the thumbnail worker, passing ImageParamList as its argument. Cancelling
        /// Imagedownloadthred also stops downloads that have already been queued.
        /// </summary>
        public void CallBacgroundThredtoSetThumbnail()
        {
            Imagedownloadthred = new BackgroundWorker();
            Imagedownloadthred.WorkerReportsProgress = true;
            Imagedownloadthred.WorkerSupportsCancellation = true;
            Imagedownloadthred.DoWork += new DoWorkEventHandler(Imagedownloadthred_DoWork);
            Imagedownloadthred.RunWorkerAsync(ImageParamList);
        }
        private delegate ImageThumbnailList DoWorkDownLoadImage(ImageThumbnailList Imageparam);

        /// <summary>
        /// Runs on the worker thread and queues each entry to DownLoadFilesandCreateThumbnail
        /// through the delegate's asynchronous BeginInvoke without waiting. The worker therefore
        /// ends as soon as all entries are queued, and the downloads run concurrently.
        /// </summary>
        private void Imagedownloadthred_DoWork(object sender, DoWorkEventArgs e)
        {
            List<ImageThumbnailList> ImageParamList = e.Argument as List<ImageThumbnailList>;
            try
            {
                DoWorkDownLoadImage dowork = null;
                foreach (var Imageparam in ImageParamList)
                {
                    // Cancellation is checked before each entry. Once it is pending, the remaining
                    // entries are skipped.
                    if (Imagedownloadthred != null && !Imagedownloadthred.CancellationPending)
                    {
                        try
                        {
                            dowork = null;
                            dowork = new DoWorkDownLoadImage(this.DownLoadFilesandCreateThumbnail);
                            dowork.BeginInvoke(Imageparam, null, null);
                        }
                        catch (Exception ex)
                        {
                            // Only a failure to queue is recorded here. Errors inside the download
                            // are stored on the entry by DownLoadFilesandCreateThumbnail.
                            Imageparam.imageException = ex;
                            e.Result = Imageparam;
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                // A null list fails in the foreach and is only logged.
                Helper.WriteToLogFile(" In Function CallBacgroundThredtoSetThumbnail() ex::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        #endregion "Preparing Data Background worker thread to fetch user profile Image"

        #region "For Downloading the User profile Image and creating Thumbnail"
        /// <summary>
        /// For Downloading Image and Creating Thambnail with Helper Method Reference
        /// </summary>
        public ImageThumbnailList DownLoadFilesandCreateThumbnail(ImageThumbnailList Imageparam)
        {
            var CacheImagePath = string.Empty;
            try
            {
                // Same normalization as DownlodChatImage, so both methods share map keys for the
                // same URL.
                CacheImagePath = Helper.RemoveUnUsedImagePath(Imageparam.SenderUserProfileImageURL);

                if (Imagedownloadthred != null && !Imagedownloadthred.CancellationPending)
                {
                    // A mapped entry is used without a File.Exists check. If the file is gone,
                    // SetImageSource's read fails and its catch leaves the control unchanged.
                    if (FileUtilities.FenrodorImages_Cache != null && FileUtilities.FenrodorImages_Cache.ContainsKey(CacheImagePath))
                    {
                        Imageparam.ImageFilePath = FileUtilities.FenrodorImages_Cache[CacheImagePath];
                        SetImageSource(Imageparam);
                    }
                    else
                    {
                        // Not mapped: starts an async download named after the sender's user id.
                        // DownloadImage returns at once, and the image is applied later from its
                        // completion handler.
                        this.DownloadImage(Imageparam.SenderUserProfileImageURL, Imageparam, Imageparam.SenderUserId);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the key is removed on the UI thread, so a later pass downloads the
                // URL again. The exception is stored on the entry, which blocks SetImageSource for
                // it.
                MainFrameControl.Dispatcher.BeginInvoke(DispatcherPriority.Render, new UpdateImageUIDelegate(delegate ()
                {
                    if (FileUtilities.FenrodorImages_Cache != null)
                    {
                        FileUtilities.FenrodorImages_Cache.Remove(CacheImagePath);
                    }
                }));

                Imageparam.imageException = ex;
            }
            return Imageparam;
        }
        #endregion


        /// <summary>
        /// Decodes the entry's file once and assigns the same bitmap to every ImageParamList entry
        /// with the same URL, then adjusts the header picture and the placeholders. It does nothing
        /// when there is no path or an exception was recorded. Every error is swallowed.
        /// </summary>
        public void SetImageSource(ImageThumbnailList Imageparam)
        {
            try
            {
                if (Imageparam.ImageFilePath != null && Imageparam.imageException == null)
                {
                    var image = new BitmapImage();
                    // Reading all bytes and using OnLoad fully decodes the image before the stream
                    // is disposed, so the file on disk is not kept open.
                    var imageBytes = File.ReadAllBytes(Imageparam.ImageFilePath);
                    using (var stream = new MemoryStream(imageBytes))
                    {

                        stream.Position = 0;
                        image.BeginInit();
                        image.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;

                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.UriSource = null;
                        image.StreamSource = stream;
                        image.EndInit();
                    }

                    // Freezing is needed because the bitmap is built on a worker thread but used
                    // on the dispatcher thread.
                    image.Freeze();

                    // Invoke is synchronous, so the calling download thread waits until all
                    // controls are updated.
                    MainFrameControl.Dispatcher.Invoke(
                    DispatcherPriority.Render,
                    new UpdateImageUIDelegate(() =>
                    {
                        var ImageParams = from List in ImageParamList
                                          where List.SenderUserProfileImageURL == Imageparam.SenderUserProfileImageURL
                                          select List;
                        foreach (var List in ImageParams)
                        {
                            // The category from feed and popup controls decides whether the header
                            // picture may change. "Z" entries never update it.
                            var featureTitle = string.Empty;
                            if (List.userControl != null)
                            {
                                if (List.userControl is UcNotificationFeedControl)
                                {
                                    var userControl = (UcNotificationFeedControl)List.userControl;
                                    featureTitle = userControl.StrFeedCategory;
                                }
                                if (List.userControl is UC_PopupNotification)
                                {
                                    var userControl = (UC_PopupNotification)List.userControl;
                                    featureTitle = userControl.strFeedCategory;
                                }
                            }

                            List.ImageControl.Source = image;
                            // Only the logged-in user's own non-default picture updates the
                            // header. It is set only when the header's current source does not
                            // already contain this file path, which avoids reloading the same
                            // file.
                            if (List.SenderUserId == SeldaTra.Constants.LOGGED_IN_USER_ID && List.SenderUserProfileImageURL != null
                                && !List.SenderUserProfileImageURL.Contains("/images/default_images") && featureTitle.ToUpper() != "Z")
                            {

                                var currentuserImgUrl = string.Empty;
                                if (MainFrameControl.headertabUserControl.imgUser.Source != null)
                                {
                                    currentuserImgUrl = MainFrameControl.headertabUserControl.imgUser.Source.ToString();
                                }
                                if (List.ImageFilePath != null && !currentuserImgUrl.Contains(List.ImageFilePath))
                                {
                                    Helper.WriteToLogFile("Thubnail issue imagethumbnail SetImageSource ProfilePIC  UserID :: " + List.SenderUserId + "Local Path :: " + List.ImageFilePath + "Default PhotoUrl- > " + MainFrameControl.headertabUserControl.has_default_photo + " Server Path :: " + List.SenderUserProfileImageURL , LoggingLevel.Info);
                                    MainFrameControl.headertabUserControl.setHearderProfileImage(List.ImageFilePath);
                                }
                            }
                            if (List.userControl != null)
                            {
                                if (List.userControl is UcNotificationFeedControl)
                                {
                                    var userControl = (UcNotificationFeedControl)List.userControl;
                                    var tempuserId = userControl.SenderUserId;
                                    // On feed controls the picture replaces the placeholder for
                                    // real pictures and for the external and system default
                                    // images. Other default images leave visibility as it is and
                                    // mark IsProfileImageSet false.
                                    if (List.SenderUserProfileImageURL.Contains("/images/default_images"))
                                    {
                                        if (List.SenderUserProfileImageURL.EndsWith("external_user50-50.png") || List.SenderUserProfileImageURL.EndsWith("system_user.png"))
                                        {
                                            userControl.TabProfilePlaceHolderGrid.Visibility = Visibility.Hidden;
                                            userControl.gridProfileImage.Visibility = Visibility.Visible;
                                            userControl.IsProfileImageSet = true;
                                        }
                                        else
                                        {
                                            userControl.IsProfileImageSet = false;
                                        }

                                    }
                                    else
                                    {
                                        userControl.TabProfilePlaceHolderGrid.Visibility = Visibility.Hidden;
                                        userControl.gridProfileImage.Visibility = Visibility.Visible;
                                        userControl.IsProfileImageSet = true;
                                    }

                                }
                                if (List.userControl is UC_PopupNotification)
                                {
                                    var userControl = (UC_PopupNotification)List.userControl;
                                    // Popups follow the same rule, but for other default images
                                    // they actively show the placeholder and hide the picture.
                                    if (List.SenderUserProfileImageURL.Contains("/images/default_images"))
                                    {
                                        if (List.SenderUserProfileImageURL.EndsWith("external_user50-50.png") || List.SenderUserProfileImageURL.EndsWith("system_user.png"))
                                        {
                                            userControl.tabProfilePlaceHolderGrid.Visibility = Visibility.Hidden;
                                            userControl.gridProfileImage.Visibility = Visibility.Visible;
                                        }
                                        else
                                        {
                                            userControl.tabProfilePlaceHolderGrid.Visibility = Visibility.Visible;
                                            userControl.gridProfileImage.Visibility = Visibility.Hidden;
                                        }
                                    }
                                    else
                                    {
                                        userControl.tabProfilePlaceHolderGrid.Visibility = Visibility.Hidden;
                                        userControl.gridProfileImage.Visibility = Visibility.Visible;
                                    }
                                }

                            }

                        }
                    }));
                }
            }
            catch (Exception)
            {

            }

        }
        #region "Download Image by using webclient bin files"
        /// <summary>
        /// Starts an async download of a profile picture into the temp folder and returns null at
        /// once. The result arrives through Imageparam in the completion handler. When the source
        /// is empty or the thumbnail worker is missing or cancelled, it shows the default user
        /// picture instead.
        /// </summary>
        public string DownloadImage(string lstrSourceFile, ImageThumbnailList Imageparam, string pstrFileName = null)
        {
            try
            {
                // A null source passes this test and fails on Contains below. That exception is
                // rethrown to DownLoadFilesandCreateThumbnail, which records it.
                if (lstrSourceFile != string.Empty && Imagedownloadthred != null && !Imagedownloadthred.CancellationPending)
                {
                    // For example, pstrFileName "15" gives <temp>\15.png, or "15 (1).png" if that
                    // file exists.
                    string lstrFullDestinationFilePath = MakeUnique(Helper.GetTempPath() + "\\" + pstrFileName + ".png");


                    string lstrBaseUrl = "";
                    if (lstrSourceFile.Contains("?"))
                    {
                        lstrBaseUrl = "&" + Constants.COOKIE;
                    }
                    else
                    {
                        lstrBaseUrl = "?" + Constants.COOKIE;
                    }

                    Uri u = null;

                    WebClient webClient = new WebClient();
                    string lstrFullSourceFilePath = Helper.GetBaseURL(lstrSourceFile);
                    // The URL downloaded is the original source plus the cookie part, joined with
                    // "&" or "?".
                    u = new Uri(lstrSourceFile + lstrBaseUrl, UriKind.RelativeOrAbsolute);

                    // The handler is attached before DownloadFileAsync starts, so the completion
                    // cannot be missed. It runs when the transfer ends and does nothing if the
                    // worker has been cancelled in the meantime.
                    webClient.DownloadFileCompleted += (object sender,
                    AsyncCompletedEventArgs args) => 
                    {
                        try {
                            if (Imagedownloadthred != null && !Imagedownloadthred.CancellationPending) {
                                // A failed transfer deletes the partial file and stops, so nothing
                                // is mapped or shown for it.
                                if (args.Error != null) {
                                    try {
                                        File.Delete(lstrFullDestinationFilePath);
                                    }
                                    catch (Exception ex) {
                                        Helper.WriteToLogFile("DownloadImage ex1::" + ex.Message + "::" + lstrFullDestinationFilePath, LoggingLevel.Error, null, true);
                                    }
                                    return;
                                }
                                Helper.WriteToLogFile("Thubnail issue imagethumbnail DownloadImage ProfilePIC  UserID :: " + Imageparam.SenderUserId + "Local Path :: " + lstrFullDestinationFilePath + "Default PhotoUrl- > " + MainFrameControl.headertabUserControl.has_default_photo + " Server Path :: " + lstrSourceFile , LoggingLevel.Info);
                                if (File.Exists(lstrFullDestinationFilePath))
                                {
                                    Imageparam.ImageFilePath = lstrFullDestinationFilePath;
                                    // For an entry tied to a profile, the file is passed to
                                    // AfterUpload, and the current account record is saved again
                                    // with lstrSourceFile, the current Constants.COOKIE and
                                    // Constants.SESSION_ID in place of the stored values. All
                                    // other fields are copied from GetDocumentDetails.
                                    if (Imageparam.profile != null) {
                                        Imageparam.profile.AfterUpload(lstrFullDestinationFilePath);                                                      
                                        var config = new AccountConfiguration(false);
                                        if (config != null) {

                                            var obj = config.GetDocumentDetails();
                                            if (obj != null) {
                                                config.Add(obj.pstrName, obj.pstrURL, obj.pstrUserID, obj.pstrPassword, obj.pstrDomain, obj.pstrAuthenticationKey,
                                                    obj.pintRank, obj.pblnStatus, obj.pblnisAD, obj.pblnIsInviteSetting, obj.pblnemployeeInvitFlag, obj.pblnemployeeModeratorFlag,
                                                    Constants.COOKIE, obj.pblnisFenroDorite, lstrSourceFile, obj.pUserName, obj.pUserPrimaryID, Constants.SESSION_ID, obj.ppushURL, obj.EmailID,
                                                    obj.userType, obj.domain_email_name, obj.domain_plan, obj.domainenable_sync, obj.has_default_photo, obj.userenable_sync,
                                                    obj.psecondaryPushUrl, obj.lastSuccessPushURL, obj.ISPremiumAccount, obj.pstrUsersDomainURLS, obj.domain_setting_delete_chat, obj.domain_setting_delete_team,
                                                    obj.domain_enable_messages, obj.domain_enable_poll, obj.domain_enable_question, obj.enable_status_update, obj.profile_label_singular, obj.profile_label_plural,
                                                    obj.msg_settings, obj.huddle_enabled, obj.storage_location, obj.user_logged_into_box);
                                            }
                                        }
                                    }
                                    var CacheImagePath = Helper.RemoveUnUsedImagePath(Imageparam.SenderUserProfileImageURL);
                                    if (FileUtilities.FenrodorImages_Cache != null && Imageparam.ImageFilePath != null)
                                    {
                                        // As elsewhere, an existing key is not overwritten.
                                        if (!FileUtilities.FenrodorImages_Cache.Keys.Contains(CacheImagePath))
                                            FileUtilities.FenrodorImages_Cache.Add(CacheImagePath, Imageparam.ImageFilePath);
                                    }

                                    // UserState is the Imageparam passed as the token to
                                    // DownloadFileAsync, so this applies the file just stored on
                                    // it.
                                    this.SetImageSource(args.UserState as ImageThumbnailList);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("webClient.DownloadFileCompleted ex::" + ex.Message, LoggingLevel.Error, null, true);
                        }
                    };
                    webClient.Proxy = Helper.CreateProxyFromSettings();
                    webClient.DownloadFileAsync(u, lstrFullDestinationFilePath, Imageparam);
                } 
                else {
                    // The default picture is set on the UI thread because this branch can run on a
                    // download thread.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Imageparam.ImageControl.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.Absolute);
                    }));
                }
            }
            catch (Exception)
            {
                throw;
            }

            return null;
        }
        #endregion

        #region "CheckIsImageLocallyAvailable"

        /// <summary>
        /// Only looks up the image map: it returns the mapped file if it still exists and ""
        /// otherwise. It never downloads and does not remove stale entries.
        /// </summary>
        internal static string CheckIsImageLocallyAvailable(string photoId, string photo)
        {
            string LocalChatImgPath = "";
            string photoValue = photo;
            photo = Helper.RemoveUnUsedImagePath(photo);
            if (FileUtilities.FenrodorImages_Cache != null && FileUtilities.FenrodorImages_Cache.ContainsKey(photo)
              && FileUtilities.FenrodorImages_Cache[photo] != null && File.Exists(FileUtilities.FenrodorImages_Cache[photo]))
            {
                LocalChatImgPath = FileUtilities.FenrodorImages_Cache[photo];
            }


            return LocalChatImgPath;
        }

        #endregion

        #region "Setting File Rename format while Downloading"

        /// <summary>
        /// Returns path unchanged if no file exists there. Otherwise it appends " (n)" with n
        /// counting up from 1. For example, with a.png and "a (1).png" present, C:\T\a.png becomes
        /// C:\T\a (2).png. The suffix is always built from the original name, never stacked. The
        /// file is not created here, so callers write it themselves.
        /// </summary>
        public static string MakeUnique(string path)
        {
            string dir = Path.GetDirectoryName(path);
            string filename = Path.GetFileNameWithoutExtension(path);
            string extn = Path.GetExtension(path);

            int count = 1;

            while (true)
            {
                if (!File.Exists(path))
                    return path;

                string currentFilename = filename + " (" + count + ")" + extn;
                path = Path.Combine(dir, currentFilename);
                count++;
            }
        }
        #endregion


        #region "Download Google Contact Image"
        /// <summary>
        /// Fetches a Google contact's photo with MainFrameControl.Google_AccessToken as the bearer
        /// token and saves it as Temp\Google_&lt;id&gt;.png under a unique name. It does not create
        /// Temp; DownlodChatImage_Google does that before calling it.
        /// </summary>
        public string GetGoogleContactImage(string ContatctID)
        {
            string ImagePath = string.Empty;
            try
            {
                var AuthenicateAccept = new DorteVan.HelperClasses.AuthenticationAccesstoken(MainFrameControl);
                var ImageResponse = AuthenicateAccept.GoogleWebRequest_image("GET", "https://www.google.com/m8/feeds/photos/media/default/" + ContatctID, string.Empty, "Bearer " + MainFrameControl.Google_AccessToken);
                if (ImageResponse != null)
                {
                    var filepath = Helper.GetFenroDorDataPath() + "\\Temp\\Google_" + ContatctID + ".png";
                    filepath = MakeUnique(filepath);
                    using (FileStream fileStream = File.Create(filepath))
                    {
                        // The response stream is copied to the file and closed inside the using
                        // block, so the file is complete when its path is returned.
                        ImageResponse.CopyTo(fileStream);
                        ImageResponse.Close();
                    }
                    ImagePath = filepath;
                }
            }
            catch (Exception ex)
            {
                // A "Not Found" error returns the packaged default user picture's URI instead of a
                // file path. Any other error is logged and "" is returned.
                if (ex.Message != null && ex.Message.ToString().Contains("Not Found"))
                {
                    ImagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                }
                else
                {
                    Helper.WriteToLogFile("GetGoogleContactImage Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                }
            }

            return ImagePath;
        }
        #endregion


        #region "Downlod Linkedin Profile Image "
        /// <summary>
        /// Like DownlodChatImage, but the map key is the raw URL without normalization, no cookie
        /// is added and there is no "Default" prefix. It returns null rather than "" on failure.
        /// </summary>
        public string DownlodChatImage_Linkedin(string photoId, string PictureURL)
        {
            byte[] buffer = null;
            WebClient webClient = new WebClient();
            string lstrBaseUrl = string.Empty;

            string photo = PictureURL;
            try
            {

                string mstrFenroDorCachePath = Helper.GetFenroDorDataPath() + "\\Temp";
                if (!Directory.Exists(mstrFenroDorCachePath))
                {
                    Directory.CreateDirectory(mstrFenroDorCachePath);
                }

                var lstrFullSourceFilePath = photo;
                var lstrFullDestinationFilePath = string.Empty;
                // A mapped entry with an existing file is returned without downloading.
                if (FileUtilities.FenrodorImages_Cache != null && FileUtilities.FenrodorImages_Cache.ContainsKey(photo)
                  && FileUtilities.FenrodorImages_Cache[photo] != null && File.Exists(FileUtilities.FenrodorImages_Cache[photo]))
                {
                    var ImagePath = FileUtilities.FenrodorImages_Cache[photo];
                    return ImagePath;
                }
                else
                {
                    // A stale entry is removed so the new file can be mapped below.
                    if (FileUtilities.FenrodorImages_Cache != null && FileUtilities.FenrodorImages_Cache.ContainsKey(photo)
                   && FileUtilities.FenrodorImages_Cache[photo] != null && !File.Exists(FileUtilities.FenrodorImages_Cache[photo]))
                    {
                        FileUtilities.FenrodorImages_Cache.Remove(photo);
                    }
                    if (lstrFullSourceFilePath != null && lstrFullSourceFilePath != string.Empty)
                    {
                        webClient.Proxy = Helper.CreateProxyFromSettings();
                        buffer = webClient.DownloadData(lstrFullSourceFilePath);
                    }

                    if (buffer != null)
                    {
                        MemoryStream stream = new MemoryStream(buffer);
                        System.Drawing.Image bitmap = System.Drawing.Image.FromStream(stream);
                        // Saved under a unique Temp\<photoId>.png name, so earlier files are never
                        // overwritten.
                        var filepath = MakeUnique(Helper.GetFenroDorDataPath() + "\\Temp\\" + photoId + ".png");
                        bitmap.Save(filepath);
                        if (FileUtilities.FenrodorImages_Cache != null && photo != null)
                        {
                            if (!FileUtilities.FenrodorImages_Cache.Keys.Contains(photo))
                                FileUtilities.FenrodorImages_Cache.Add(photo, filepath);
                        }
                        return filepath;
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownloadChatImage ex::" + ex.Message + "::" + photoId + "::" + photo + "::", LoggingLevel.Error, null, true);
            }
            return null;
        }
        #endregion

        #region "Downlod Google Profile Image "
        /// <summary>
        /// Resolves a Google contact picture through the image map keyed by photoURL, with photoId
        /// as the contact id for GetGoogleContactImage. A mapped file is returned directly, and a
        /// stale mapping is dropped and fetched again.
        /// </summary>
        public string DownlodChatImage_Google(string photoId, string photoURL)
        {
            string googleImage = string.Empty;

            try
            {
                string mstrFenroDorCachePath = Helper.GetFenroDorDataPath() + "\\Temp";
                if (!Directory.Exists(mstrFenroDorCachePath))
                {
                    Directory.CreateDirectory(mstrFenroDorCachePath);
                }

                // The default-picture URI is mapped when a fetch hit "Not Found". The first call
                // returns that URI, and every later call returns "" without contacting Google
                // again.
                if (FileUtilities.FenrodorImages_Cache != null && FileUtilities.FenrodorImages_Cache.ContainsKey(photoURL) && FileUtilities.FenrodorImages_Cache[photoURL] != null && FileUtilities.FenrodorImages_Cache[photoURL].ToString() == "pack://application:,,,/Resources/UserControl/chat_defaultuser.png")
                {
                    return string.Empty;

                }
                else if (FileUtilities.FenrodorImages_Cache != null && FileUtilities.FenrodorImages_Cache.ContainsKey(photoURL) && FileUtilities.FenrodorImages_Cache[photoURL] != null && File.Exists(FileUtilities.FenrodorImages_Cache[photoURL]))
                {
                    var ImagePath = FileUtilities.FenrodorImages_Cache[photoURL];
                    return ImagePath;
                }
                else
                {
                    if (FileUtilities.FenrodorImages_Cache != null && FileUtilities.FenrodorImages_Cache.ContainsKey(photoURL) && FileUtilities.FenrodorImages_Cache[photoURL] != null && !File.Exists(FileUtilities.FenrodorImages_Cache[photoURL]))
                    {
                        FileUtilities.FenrodorImages_Cache.Remove(photoURL);
                    }
                    // GetGoogleContactImage creates no folders, which is why Temp was created
                    // above.
                    googleImage = GetGoogleContactImage(photoId);
                    if (googleImage != string.Empty)
                    {
                        // The result is mapped whether it is a saved file or the default-picture
                        // URI, which is what the first check relies on.
                        if (FileUtilities.FenrodorImages_Cache != null && photoURL != null)
                        {
                            if (!FileUtilities.FenrodorImages_Cache.Keys.Contains(photoURL))
                                FileUtilities.FenrodorImages_Cache.Add(photoURL, googleImage);
                        }
                        return googleImage;
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DownlodChatImage_Google ex::" + ex.Message + "::" + photoId + "::" + photoURL + "::", LoggingLevel.Error, null, true);
            }
            // Returns "" when the fetch failed and the value obtained so far when an exception was
            // logged.
            return googleImage;
        }
        #endregion


    }
}
