/*
 * Shows co-authoring push notifications for one Office document in a popup anchored to the
 * bottom-right corner of the desktop work area. The notifications come from
 * OfficeDoc.QpushNotification, and FeedCount is the index of the one on screen; the arrow images
 * step through them, and ShowFeed picks the icon, the text and whether the preview and merge
 * options are visible. Preview, Merge, Review & Merge and Overwrite do their work on a background
 * thread through delegate BeginInvoke and return to the UI thread with Dispatcher calls. An
 * eight-second DispatcherTimer closes the popup and is paused while the pointer is over it.
 * CloseWindow does nothing while IsDownloadandMergeinProcess is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Resources;
using System.IO;
using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using System.Windows.Threading;
using SeldaTra;
namespace OfficeConnectUI
{
    public partial class Co_AuthorPopUp : Popup
    {
        DispatcherTimer mobjTimerClose;
        /// <summary>
        /// Set by the preview, merge and review handlers to ignore further clicks. Only ResetFeed
        /// clears it, so after one action those buttons stay inert until the feed changes.
        /// </summary>
        private bool isInProcess = false;

        XPSDocumentViewer lobjXPSDocumentViewer;
        /// <summary>
        /// Index into OfficeDoc.QpushNotification of the notification on screen; 0 is the first
        /// item, and the right arrow moves toward it.
        /// </summary>
        public int FeedCount = 0;  
        private MSOffice.OfficeDocument mobjOfficeDoc;
        /// <summary>
        /// Gets or sets office doctype.
        /// </summary>
        public MSOffice.OfficeDocument OfficeDoc
        {
            get
            {
                return mobjOfficeDoc;
            }
            set
            {
                mobjOfficeDoc = value;
            }
        }

        #region Variables
        private MSOffice.OfficeApplication mobjOfficeApplication;
        Rect desktopWorkingArea;
        private string mstrLocalNewDownloaded = string.Empty;
        private string mstrXPSFile = string.Empty;
        /// <summary>
        /// While true, CloseWindow leaves the popup open, so neither the close timer nor a click
        /// can hide it during a download, preview or merge.
        /// </summary>
        bool IsDownloadandMergeinProcess = false;
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets Office application.
        /// </summary>
        public MSOffice.OfficeApplication OfficeApplication
        {
            get
            {
                return mobjOfficeApplication;
            }
            set
            {
                mobjOfficeApplication = value;
            }
        }
        #endregion
        # region Constructor/Destructors

        /// <summary>
        /// Initializes a new instance of the Co_AuthorPopUp class
        /// </summary>
        public Co_AuthorPopUp()
        {
            InitializeComponent();
            txtMergeReview.Text = "Review & Merge";

            this.mobjOfficeDoc = null;
        }

        /// <summary>
        /// Initializes a new instance of the Co_AuthorPopUp class
        /// </summary>
        public Co_AuthorPopUp(MSOffice.OfficeDocument mobjOfficeDoc, MSOffice.OfficeApplication mobjOfficeApplication)
        {
            InitializeComponent();
            txtMergeReview.Text = "Review & Merge";

            this.mobjOfficeDoc = mobjOfficeDoc;
            this.mobjOfficeApplication = mobjOfficeApplication;
            txtwordname.Text = mobjOfficeDoc.mobjProperties.FileName;
            imgRight.IsEnabled = false;
            // The right arrow starts hidden because FeedCount starts at 0; ChkFeedButtonStatus
            // then sets both arrows from the notification count.
            imgRight.Visibility = Visibility.Hidden;

            desktopWorkingArea = SystemParameters.WorkArea;
            popCoAuthor.PlacementRectangle = desktopWorkingArea;
            popCoAuthor.Placement = PlacementMode.Absolute;
            ShowFeed();
            ChkFeedButtonStatus();
            
        }
        #endregion
        #region Events
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseWindow();
        }

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // The layout pass makes ActualWidth and ActualHeight current before they are used.
            // Example: a 1920 by 1040 work area and a 300 by 150 layout give offsets 1610 and 880,
            // a 10 pixel margin from the corner.
            this.UpdateLayout();
            HorizontalOffset = desktopWorkingArea.Width - LayoutRoot.ActualWidth - 10;
            VerticalOffset = desktopWorkingArea.Height - LayoutRoot.ActualHeight - 10;
            this.UpdateLayout();

        }

        /// <summary>
        /// Event Timer Close
        /// </summary>
        public void StartCloseTimerJob()
        {
            Helper.WriteToLogFile("Co-AuthorPopUp.cs -  StartCloseTimerJob start", LoggingLevel.Debug, null, false);
            // A new timer is created on every call, and the close handler stops it after its first
            // tick, so it closes the popup at most once.
            mobjTimerClose = new DispatcherTimer();
            mobjTimerClose.Tick += new EventHandler(mobjTimerClose_Tick);
            mobjTimerClose.Interval = TimeSpan.FromSeconds(8);
            mobjTimerClose.Start();
            Helper.WriteToLogFile("Co-AuthorPopUp.cs -  StartCloseTimerJob end", LoggingLevel.Debug, null, false);
        }

        /// <summary>
        /// Event Timer Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mobjTimerClose_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Co-AuthorPopUp.cs -  mobjTimerClose_Tick start", LoggingLevel.Debug, null, false);
            mobjTimerClose.Stop();
            CloseWindow();
            Helper.WriteToLogFile("Co-AuthorPopUp.cs -  mobjTimerClose_Tick end", LoggingLevel.Debug, null, false);
        }

        private void CloseWindow()
        {
            // The close is skipped, not postponed, while a download or merge runs; the code that
            // clears the flag calls CloseWindow again itself.
            if (!IsDownloadandMergeinProcess)
            {

                Helper.WriteToLogFile("Co-AuthorPopUp.cs -  CloseWindow start", LoggingLevel.Debug, null, false);
                popCoAuthor.IsOpen = false;
                Helper.WriteToLogFile("Co-AuthorPopUp.cs -  CloseWindow end", LoggingLevel.Debug, null, false);
            }
        }

        public void txtPreview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!isInProcess)
                {
                    isInProcess = true;
                    LayoutRoot.Cursor = Cursors.Wait;

                    DownloadLatestVersion();
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("CoAuthorPopUp.cs -  txtPreview_MouseLeftButtonUp EXCEPTION STACK : " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void DownloadLatestVersion()
        {
            try
            {
                // Invoking the delegate with BeginInvoke runs the body on a thread-pool thread, so
                // the click handler returns while the download waits for the server.
                new FetchPreviewDataDelegate(() =>
                {
                    IsDownloadandMergeinProcess = true;
                    // Blocks this background thread until the modal progress dialog closes on the
                    // UI thread, then returns the local path of the downloaded file, or an empty
                    // string on failure.
                    mstrLocalNewDownloaded = DownLoadLatestFile();
                    this.Dispatcher.Invoke(new FetchPreviewDataDelegate(() =>
                    {
                        LayoutRoot.Cursor = Cursors.Wait;
                        // Any earlier preview window for this document is closed first, so a
                        // document has at most one preview open at a time.
                        if (OfficeDoc != null && OfficeDoc.mobjXPSDocumentViewer != null)
                        {
                            OfficeDoc.mobjXPSDocumentViewer.Close();
                            OfficeDoc.mobjXPSDocumentViewer = null;
                        }

                        // The XPS path is the downloaded path with the short time appended, colons
                        // replaced because they are not allowed in Windows file names. Example:
                        // "C:\t\Doc_1.docx" at 10:45 gives "C:\t\Doc_1.docx10_45.XPS".
                        mstrXPSFile = mstrLocalNewDownloaded + System.DateTime.Now.ToShortTimeString().Replace(':', '_') + ".XPS";

                        lobjXPSDocumentViewer = new XPSDocumentViewer(mstrLocalNewDownloaded,mstrXPSFile);
                        lobjXPSDocumentViewer.OfficeDocument = mobjOfficeDoc;
                        CreatePreviewGUI();

                        LayoutRoot.Cursor = Cursors.Arrow;
                        // The flag is cleared before CloseWindow, because otherwise the call would
                        // be ignored.
                        IsDownloadandMergeinProcess = false;
                        CloseWindow();

                    }), null);
                }).BeginInvoke(null, null);
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("CoAuthorPopUp.cs -  DownloadLatestVersion EXCEPTION STACK : " + ex.Message, LoggingLevel.Error, null, true);

            }
        }

        private void FetchPreviewDialougeData()
        {
            try
            {
                
                // Needs lobjXPSDocumentViewer to be set already. CreatePreviewGUI is queued at
                // normal priority instead of being called here, so it also runs when this method
                // is called from another thread.
                lobjXPSDocumentViewer.OfficeDocument = mobjOfficeDoc;
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OpenPreviewUIDelegate(CreatePreviewGUI));

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CoAuthorPopUp.cs -  FetchPreviewDialougeData  : " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

       

        private void CreatePreviewGUI()
        {
            try
            {
                try
                {
                    LayoutRoot.Cursor = Cursors.Wait;
                    string strFileName = string.Empty;
                    string strFileTemp = string.Empty;
                    // The title is the file name with everything from its last underscore up to
                    // the extension removed. Example: "C:\tmp\Report_123.docx" becomes
                    // "Report_123.docx", then ".docx" is kept, "Report" remains and the title is
                    // "Report.docx - Preview". A name with no underscore or no dot throws, and
                    // that exception is caught and logged, so no viewer is shown.
                    strFileName = mstrLocalNewDownloaded.ToString().Trim().Substring(mstrLocalNewDownloaded.ToString().Trim().LastIndexOf(@"\") + 1);
                    strFileTemp = strFileName.Substring(strFileName.LastIndexOf(".", StringComparison.OrdinalIgnoreCase));
                    strFileName = strFileName.Remove(strFileName.LastIndexOf('_'));
                    strFileName = strFileName + strFileTemp;

                    lobjXPSDocumentViewer.Title = strFileName + " - Preview";
                    // The XPS file is opened for reading right after this call, so Preview has to
                    // have written it by the time it returns.
                    lobjXPSDocumentViewer.OfficeDocument.Preview(mstrLocalNewDownloaded, mstrXPSFile);
                    lobjXPSDocumentViewer.mobjXPSDoc = new XpsDocument(mstrXPSFile, FileAccess.Read);
                    lobjXPSDocumentViewer.documentViewerPreview.Document = lobjXPSDocumentViewer.mobjXPSDoc.GetFixedDocumentSequence();

                    lobjXPSDocumentViewer.lblPageOf.Content = "of " + lobjXPSDocumentViewer.documentViewerPreview.PageCount;
                    // The viewer is stored on the document so the merge, review and preview
                    // handlers can close it later.
                    mobjOfficeDoc.mobjXPSDocumentViewer = lobjXPSDocumentViewer;
                    lobjXPSDocumentViewer.Show();
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("CoAuthorPopUp.cs -  CreatePreviewGUI  : " + ex.Message, LoggingLevel.Error, null, true);
                }


            }
            finally
            {
                LayoutRoot.Cursor = Cursors.Arrow;
            }
        }
        
        private string DownLoadLatestFile()
        {
            string lstrResponse = string.Empty;
            string lstrApplicationPath = string.Empty;
            try
            {
                // Dispatcher.Invoke is synchronous: the progress window must be created and shown
                // on the UI thread, and this thread waits for ShowDialog to return before reading
                // the paths.
                this.Dispatcher.Invoke(new DownloadAndMergeDelegate(() =>
                {
                    try
                    {
                        ProgressBarWindow lobjProgressBarWindow = new ProgressBarWindow(false);

                        lobjProgressBarWindow.ProgressBar.Maximum = 100;
                        Helper.CreateModalDialog(lobjProgressBarWindow);
                        lobjProgressBarWindow.Title = "Downloading";
                        lobjProgressBarWindow.ProgressBarFileName.Text = "Downloading ";
                        lobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
                        // The Cancel button is hidden, so the dialog can only close when the
                        // download finishes.
                        lobjProgressBarWindow.btnCancel.Visibility = System.Windows.Visibility.Hidden;

                        DownloadMergeDocument DownloadandMerge = new DownloadMergeDocument(lobjProgressBarWindow, mobjOfficeDoc.mobjProperties, true);
                        lobjProgressBarWindow.ShowDialog();
                        lstrResponse = DownloadandMerge.lstrResponse_Preview;
                        lstrApplicationPath = DownloadandMerge.lstrApplicationPath;
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("CoAuthorPopUp.cs -  DownLoadLatestFile this.Dispatcher =  " + lstrResponse + " EXCEPTION STACK : " + ex.Message, LoggingLevel.Error, null, true);
                    }
                }), null);
                // If the inner block failed, this still returns its initial empty string, because
                // exceptions inside the invoked lambda are caught there and never reach the outer
                // catch.
                return lstrApplicationPath;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CoAuthorPopUp.cs -  DownLoadLatestFile Response =  " + lstrResponse + " EXCEPTION STACK : " + ex.Message, LoggingLevel.Error, null, true);
                return string.Empty;
            }
        }

        public void txtMerge_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isInProcess)
            {
                isInProcess = true;
                LayoutRoot.Cursor = Cursors.Wait;
                // The preview is closed before merging, likely so the merge does not work against
                // an open preview.
                if (OfficeDoc != null && OfficeDoc.mobjXPSDocumentViewer != null)
                {
                    OfficeDoc.mobjXPSDocumentViewer.Close();
                    OfficeDoc.mobjXPSDocumentViewer = null;
                }
                new DownloadAndMergeDelegate(() =>
                {
                    // Runs on a thread-pool thread. This handler does not set
                    // IsDownloadandMergeinProcess, so the close timer can still hide the popup
                    // while the merge is running.
                    OfficeDoc.DownloadAndMerge(false, false, this.Dispatcher);
                    this.Dispatcher.BeginInvoke(new DownloadAndMergeDelegate(() =>
                    {
                        // The merge timer is started on the UI thread only after DownloadAndMerge
                        // returns.
                        OfficeDoc.StartMergeTimerJob();
                        LayoutRoot.Cursor = Cursors.Arrow;
                        CloseWindow();
                    }), null);
                }
                   ).BeginInvoke(null, null);
               
            }
            
           
        }
        
        public void txtMergeReview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                
                if (!isInProcess)
                {
                    isInProcess = true;
                    LayoutRoot.Cursor = Cursors.Wait;
                    if (OfficeDoc != null && OfficeDoc.mobjXPSDocumentViewer != null)
                    {
                        OfficeDoc.mobjXPSDocumentViewer.Close();
                        OfficeDoc.mobjXPSDocumentViewer = null;
                    }
                    new DownloadAndMergeDelegate(() =>
                    {
                        // Set on the background thread before the merge, so the popup stays open
                        // for the whole review merge.
                        IsDownloadandMergeinProcess = true;
                        try
                        {
                            OfficeDoc.DownloadAndMerge(true, false, this.Dispatcher);
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("CoAuthorPopUp.cs -  txtMergeReview_MouseLeftButtonUp DownloadAndMerge =   EXCEPTION STACK : " + ex.Message, LoggingLevel.Error, null, true);
                            // On failure the flag is cleared and the UI-thread step is skipped, so
                            // the popup can close again but the wait cursor stays.
                            IsDownloadandMergeinProcess = false;
                            return;
                        }
                        this.Dispatcher.BeginInvoke(new DownloadAndMergeDelegate(() =>
                        {

                            try
                            {


                                LayoutRoot.Cursor = Cursors.Arrow;

                                // Excel documents get a review timer; other applications get the
                                // Review ribbon tab, and only when an application object was
                                // supplied.
                                if (OfficeDoc.mobjApplication.mobjApplicationType == MSOffice.ApplicationType.Excel)
                                {
                                    OfficeDoc.StartMergeReviewTimerJob();
                                }
                                else if (mobjOfficeApplication != null)
                                {
                                    mobjOfficeApplication.InitializeRibbonTab("Review", true);
                                }

                                // Cleared here on success and again in finally, so the popup can
                                // still close if this block throws.
                                IsDownloadandMergeinProcess = false;
                                CloseWindow();
                            }
                            catch (Exception ex)
                            {
                                SeldaTra.Helper.WriteToLogFile("CoAuthorPopUp.cs -  txtMergeReview_MouseLeftButtonUp this.Dispatcher=   EXCEPTION STACK : " + ex.Message, LoggingLevel.Error, null, true);
                            }
                            finally
                            {
                                IsDownloadandMergeinProcess = false;
                            }
                        }), null);
                    }
                    ).BeginInvoke(null, null);                     
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CoAuthorPopUp.cs -  txtMergeReview_MouseLeftButtonUp =   EXCEPTION STACK : " + ex.Message, LoggingLevel.Error, null, true);
            }
            
        }
        
        private void txtIgnore_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseWindow();
        }

        public void txtOverwriteLocalVersion_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LayoutRoot.Cursor = Cursors.Wait;
            new OverwriteDelegate(() =>
                {
                // mblnIspopup is true only for the duration of OverwriteLocal, so that call can
                // tell it was started from this popup. Unlike the other actions, this handler has
                // no isInProcess guard.
                OfficeDoc.mblnIspopup = true;
                OfficeDoc.OverwriteLocal(true, this.Dispatcher);
                OfficeDoc.mblnIspopup = false;
                this.Dispatcher.BeginInvoke(new OverwriteDelegate(() =>
                {
                    LayoutRoot.Cursor = Cursors.Arrow;
                    mobjOfficeApplication.InitializeRibbonTab("FenroDor", true);
                    CloseWindow(); }), null);
            }
                ).BeginInvoke(null, null);
        }
        private void imgRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Moves toward the first notification; nothing happens at index 0.
            if (FeedCount != 0)
            {

                FeedCount -= 1;
                ChkFeedButtonStatus();
                ResetFeed();
                ShowFeed();
                // The notification text may change the popup size, so it is re-anchored to the
                // corner.
                LayoutRoot_Loaded(null, null);
            }



        }
        private void imgLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // Moves toward the last notification, stopping at Count - 1. The arrow state is
            // refreshed even when the index does not move.
            if (FeedCount != mobjOfficeDoc.QpushNotification.Count - 1)
            {
                FeedCount += 1;
                ResetFeed();
                ShowFeed();

            }

            ChkFeedButtonStatus();
            LayoutRoot_Loaded(null, null);
        }




        public void SetActiveNotifyIconProp()
        {

            imgRight.IsEnabled = true;
            imgRight.Visibility = Visibility.Visible;

            // The index is bumped while the pointer is over the panel, so FeedCount still points
            // at the same notification without the display changing.
            FeedCount += 1;

            // Otherwise it jumps to index 0 by way of imgRight_MouseDown. Example: FeedCount 3
            // becomes 4, is forced to 1, and the handler decrements it to 0 and shows that item.
            if (!MessagePanelinvite.IsMouseOver && FeedCount > 0)
            {
                 FeedCount = 1;
                 imgRight_MouseDown(null, null);

                if (mobjTimerClose != null)
                {
                    // DispatcherTimer.Start after Stop begins a full interval again, so the new
                    // notification gets eight seconds on screen.
                    mobjTimerClose.Stop();
                    mobjTimerClose.Start();                
                }
            }
        }

        #endregion 

        public void ResetFeed()
        {
            // Clearing isInProcess makes the action buttons respond again for the newly shown
            // notification.
            isInProcess = false;
            mstrLocalNewDownloaded = string.Empty;
            mstrXPSFile = string.Empty;
            lobjXPSDocumentViewer = null;
        }

        public void ShowFeed()
        {
            // FeedCount must be a valid index here; only the arrow handlers and
            // SetActiveNotifyIconProp keep it within 0 to Count - 1.
            MSOffice.PushNotificationData data = mobjOfficeDoc.QpushNotification[FeedCount];

            if (data != null)
            {
                if (data.status == "EDIT_PUBLISHED")
                {
                    imgname.Source = Helper.GetBitmapImage("/OfficeConnectUI;component/Resources/update.png", UriKind.Relative); 
                    txtMessage.Text = data.message + " Get those changes by clicking a merge option :";

                    // Only EDIT_PUBLISHED shows the preview and merge options, and its message
                    // gets a prompt appended; every other status shows the message alone.
                    grvPreviewReview.Visibility = Visibility.Visible;

                }
                else if (data.status == "EDIT_STARTED" || data.status == "EDIT_END")
                {
                    imgname.Source = Helper.GetBitmapImage("/OfficeConnectUI;component/Resources/Active-collaborators.png", UriKind.Relative); 
                    txtMessage.Text = data.message ;
                    grvPreviewReview.Visibility = Visibility.Collapsed;
                   
                }
                else if (data.status == "LOCK")
                {
                    imgname.Source = Helper.GetBitmapImage("/OfficeConnectUI;component/Resources/lock_noti.png", UriKind.Relative);
                    txtMessage.Text = data.message;

                    grvPreviewReview.Visibility = Visibility.Collapsed;
                
                }
                else if (data.status == "UNLOCK")
                {
                    imgname.Source = Helper.GetBitmapImage("/OfficeConnectUI;component/Resources/unlock.png", UriKind.Relative);

                    txtMessage.Text = data.message;

                    grvPreviewReview.Visibility = Visibility.Collapsed;
                
                }
                else
                {
                    imgname.Source = Helper.GetBitmapImage("/OfficeConnectUI;component/Resources/logo_popup.png", UriKind.Relative);
                    txtMessage.Text = data.message;

                    grvPreviewReview.Visibility = Visibility.Collapsed;
                }

                LayoutRoot_Loaded(null, null);
            }
        }

        public void ChkFeedButtonStatus()
        {
            // With a single notification both arrows are hidden. Otherwise the right arrow is
            // hidden at index 0 and the left arrow at the last index.
            if (mobjOfficeDoc.QpushNotification.Count == 1)
            {
                imgRight.Visibility = Visibility.Hidden;
                imgLeft.Visibility = Visibility.Hidden;
            }
            else
            {
                if (FeedCount == 0)
                {

                    imgRight.Visibility = Visibility.Hidden;

                    imgLeft.Visibility = Visibility.Visible;

                }
                else if (FeedCount == mobjOfficeDoc.QpushNotification.Count - 1)
                {
                    imgRight.Visibility = Visibility.Visible;

                    imgLeft.Visibility = Visibility.Hidden;
                }
                else
                {
                    imgRight.Visibility = Visibility.Visible;

                    imgLeft.Visibility = Visibility.Visible;
                }
            }
           
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering stops the countdown; leaving starts a fresh eight-second interval.
            if (mobjTimerClose != null)
            {
                mobjTimerClose.Stop();
            }
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (mobjTimerClose != null)
            {
                mobjTimerClose.Start();
            }
        }
        #region Delegates Handler
        private delegate void FetchPreviewDataDelegate();
        private delegate void OpenPreviewUIDelegate();
        private delegate void DownloadAndMergeDelegate();        
        private delegate void OverwriteDelegate();
        
        #endregion
    }
}
