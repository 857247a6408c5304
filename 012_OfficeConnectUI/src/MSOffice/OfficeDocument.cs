/*
 * Keeps one document open in an Office host in step with its server copy: reading its details,
 * uploading it, checking for and merging newer versions, overwriting the local copy, locking it
 * and following its co-author session. All of these read and write the shared mobjProperties, and
 * most return early until it and its objSite are set. Network calls run on pool threads or a
 * polling thread, while windows and ribbon redraws are routed through RunOnUI to the dispatcher
 * captured when the object was built. Co-author notices reach AddPushNotification from two
 * sources, the polling thread and the push socket. StartCoAuthorSession starts the polling loop
 * and EndCoAuthorSession stops it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;
using SeldaTra;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// One document open in an Office host, as the add-ins see it: its server properties, upload,
    /// update checks with merge and overwrite, locking, the co-author session, links, and the screens
    /// that the desktop client shows for it (asked for over the push socket). The host-specific parts
    /// (saving, merging, closing, previewing) are left to PowerPointDocument, WordDocument and
    /// ExcelDocument.
    /// </summary>
    public abstract class OfficeDocument
    {
        #region Data
        /// <summary>
        /// The document's server-side state. Every server call reads it, OnUploaded may replace it
        /// with a new instance, and OverwriteLocal holds it in a local across Close and then
        /// assigns it back.
        /// </summary>
        public DocumentProperties mobjProperties;
        /// <summary>
        /// The host wrapper. It supplies the document type and the ribbon, and it reopens the file
        /// after an overwrite. InvalidateRibbon does nothing while this or its ribbon is null.
        /// </summary>
        public OfficeApplication mobjApplication;
        /// <summary>The active co-authors ("users" of the co-author session): user_id, coauthor_name, ...</summary>
        public DataTable ldtCoAuthor;
        /// <summary>The last upload's result, table "UploadError" with columns status and info.</summary>
        public DataSet dsError;
        /// <summary>The co-author polling thread.</summary>
        public Thread mobjTimer;
        /// <summary>Co-author notifications about this document, newest first.</summary>
        public List<PushNotificationData> QpushNotification = new List<PushNotificationData>();
        /// <summary>
        /// Created per document in the constructor. It carries requests to the desktop client and
        /// raises the events for pushed notices, so each open document has its own socket.
        /// </summary>
        public SocketEngine socketEngine;
        /// <summary>
        /// The co-author pop-up shown last. AddPushNotification closes it before it opens the next
        /// one, so only one shows at a time.
        /// </summary>
        public Co_AuthorPopUp lobjCo_AuthorPopUp;
        /// <summary>
        /// Remembers the pop-up of an EDIT_PUBLISHED notice so that EndCurrentCoAuthorSession can
        /// close it.
        /// </summary>
        public Co_AuthorPopUp mobjOpenedCo_AuthorPopup;
        /// <summary>
        /// Remembers the pop-up of an EDIT_STARTED notice, for the same reason as the field above.
        /// </summary>
        public Co_AuthorPopUp mobjEditStartedCo_AuthorPopup;
        /// <summary>
        /// The current corner notice. DisplayTaskbarPopUp closes it before it opens a new one.
        /// </summary>
        public TaskbarPopUp lobjMessagedisplayPopUp;
        public XPSDocumentViewer mobjXPSDocumentViewer;
        public OpenFile OpenFileControl;
        public SaveAs SaveAsControl;
        public SavePublishFile SavePublishFileControl;
        /// <summary>
        /// Set to the uploaded file name by OnUploaded.
        /// </summary>
        public string CurrentDocumentName = string.Empty;
        public string mstrNewFileName = string.Empty;
        public string mstrFilePath = string.Empty;
        /// <summary>
        /// The folder that OnUploaded records when a new version is uploaded, which happens with an
        /// empty folder ID.
        /// </summary>
        public string mstrLastFolderID = string.Empty;
        #endregion

        #region Flags
        /// <summary>
        /// Gates almost every server call. OnUploaded sets it to true after a successful upload.
        /// </summary>
        public bool mblnIsServerDocument;
        /// <summary>
        /// Stays true until GetFileInformation finds a "role" table with a can_edit column.
        /// </summary>
        public bool mblnCanEdit = true;
        /// <summary>
        /// Set by StartCoAuthorSession and cleared again by OnUploaded.
        /// </summary>
        public bool mblnNewDocument;
        public bool mblnIsFileFromRecentList;
        /// <summary>
        /// Held true only while OverwriteLocal closes the document, and reset in its finally block.
        /// </summary>
        public bool mblnIsSaveRibbonClicked;
        /// <summary>
        /// While this is true, the merge timer's tick skips its update check.
        /// </summary>
        public bool mblnIsSaveingDocument;
        public bool mblnIsCoAuthorRibbonActive;
        public bool mblnIsCoAuthorRibbonClicked;
        public bool mblnIsSocialRibbonActive;
        public bool mblnIsSocialRibbonClicked;
        public bool mblnIsTaskPaneVisible;
        /// <summary>
        /// True once a newer version is known. It is set by DocumentUpdates or an EDIT_PUBLISHED
        /// notice and cleared after a successful merge. While it is set the merge timer does not
        /// check again, so one newer version is offered only once.
        /// </summary>
        public bool mblnIsMergeAvailable;
        /// <summary>
        /// DownloadAndMerge shows its success notice after a review merge only when this is set.
        /// </summary>
        public bool mblnIsRibbonMergeClick;
        /// <summary>
        /// When this is true, OverwriteLocal skips its yes/no question.
        /// </summary>
        public bool mblnIspopup;
        /// <summary>
        /// The result of the most recent Merge call made by DownloadAndMerge.
        /// </summary>
        public bool mblnIsMerged;
        public bool mblnExcelOpenMerge;
        public bool mblnIsClosedFromDeactivate;
        /// <summary>
        /// Passed to the server on unlock, and cleared only when the unlock succeeds.
        /// </summary>
        public bool isDocumentModified;
        #endregion

        /// <summary>Seconds between two co-author status polls.</summary>
        private const int POLL_INTERVAL_SECONDS = 30;
        /// <summary>Seconds between two update checks of the merge timer.</summary>
        private const int MERGE_CHECK_SECONDS = 60;

        /// <summary>
        /// The dispatcher of the thread that built the document. RunOnUI, both dispatcher timers
        /// and OverwriteLocal's default all use it.
        /// </summary>
        private readonly Dispatcher mobjDispatcher;
        /// <summary>
        /// Created on the first StartMergeTimerJob call and reused after that.
        /// </summary>
        private DispatcherTimer mobjMergeTimer;
        private DispatcherTimer mobjMergeReviewTimer;
        /// <summary>
        /// A token from the server. StartCoAuthor fills it, each poll sends it, and a poll replaces
        /// it only when it returns a non-empty one.
        /// </summary>
        private string mstrNextPollTime = string.Empty;

        protected OfficeDocument()
        {
            // Dispatcher.CurrentDispatcher belongs to the thread that runs the constructor, so a
            // document must be built on the thread whose dispatcher is meant to show its windows.
            mobjDispatcher = Dispatcher.CurrentDispatcher;
            socketEngine = new SocketEngine();
            // The handlers are attached once per instance. The receive handler hands its work to
            // RunOnUI, so it works whichever thread raises the event.
            socketEngine.socketConnectedEvent += new SocketEngine.NotifySocketConnectedEvent(socketEngine_socketConnectedEvent);
            socketEngine.socketDisConnectedEvent += new SocketEngine.NotifySocketConnectedEvent(socketEngine_socketDisConnectedEvent);
            socketEngine.socketRecieveEvent += new SocketEngine.NotifySocketRecieveEvent(socketEngine_socketRecieveEvent);
        }

        #region Host-specific actions
        /// <summary>
        /// Takes the BackgroundWorker by ref, the same way UploadFile does, so progress can be
        /// reported during a save.
        /// </summary>
        public abstract bool Save(string pstrFolderID, string pstrFileName, SiteOffice pobjSite, ref BackgroundWorker pobjBackgroundWorker);
        /// <summary>
        /// Returns whether the merge worked. DownloadAndMerge stores the result in mblnIsMerged and
        /// clears the update flags only on true.
        /// </summary>
        public abstract bool Merge(string pstrFileToMerge, bool pblnIsReview, int pintVersionNo);
        /// <summary>
        /// OverwriteLocal calls this before it copies the downloaded file over the local one.
        /// </summary>
        public abstract void Close();
        public abstract void Reload(int pintVersionNo);
        public abstract bool Preview(object pobjFileToOpen, string pstrTempXPS);
        #endregion

        #region Document information
        /// <summary>"PowerPoint", "Word" or "Excel": the recent list and the file filters go by it.</summary>
        public string GetDocumentType()
        {
            // The enum value's name, for example ApplicationType.Excel gives "Excel".
            // mobjApplication must already be set.
            return mobjApplication.mobjApplicationType.ToString();
        }

        /// <summary>
        /// Reads the server's details of the document into its properties: edit right, version (only
        /// when none is known yet), links, last editor, description and who has it locked.
        /// </summary>
        public void GetFileInformation()
        {
            // Any failure is logged. Properties already set before the failure keep their new
            // values.
            try
            {
                // Without a site or a server ID there is nothing to ask for.
                if (mobjProperties == null || mobjProperties.objSite == null || string.IsNullOrEmpty(mobjProperties.ID))
                {
                    return;
                }
                Connector lobjConnector = new Connector(mobjProperties.objSite.URL);
                DataSet ldsFileDetails = lobjConnector.GetFileDetails(mobjProperties.ID, mobjProperties.objSite.Cookies);
                if (ldsFileDetails == null)
                {
                    return;
                }
                // The edit right changes only when the "role" table, its can_edit column and a row
                // are all present. Otherwise the previous value stays.
                if (ldsFileDetails.Tables.Contains("role") && ldsFileDetails.Tables["role"].Columns.Contains("can_edit") && ldsFileDetails.Tables["role"].Rows.Count > 0)
                {
                    mblnCanEdit = Convert.ToBoolean(ldsFileDetails.Tables["role"].Rows[0]["can_edit"]);
                }
                if (ldsFileDetails.Tables.Contains("file") && ldsFileDetails.Tables["file"].Rows.Count > 0)
                {
                    DataTable ldtFile = ldsFileDetails.Tables["file"];
                    // The version is taken only while none is known. This keeps the opened
                    // version, which UpdatesAvailable compares against the server's version.
                    if (ldtFile.Columns.Contains("version_no") && mobjProperties.VersionNo == string.Empty)
                    {
                        mobjProperties.VersionNo = Convert.ToString(ldtFile.Rows[0]["version_no"]);
                    }
                    // SetFromColumn reads only row 0 and skips columns that are missing, so a
                    // missing column leaves the old value in place.
                    SetFromColumn(ldtFile, "short_url", value => mobjProperties.ShortURL = value);
                    SetFromColumn(ldtFile, "mlink", value => mobjProperties.MLink = value);
                    SetFromColumn(ldtFile, "public_link", value => mobjProperties.PublicLink = value);
                    SetFromColumn(ldtFile, "uploader_name", value => mobjProperties.LastModifiedBy = value);
                    // updated_at fills both UpdatedAt and LastModifiedOn.
                    SetFromColumn(ldtFile, "updated_at", value => { mobjProperties.UpdatedAt = value; mobjProperties.LastModifiedOn = value; });
                    SetFromColumn(ldtFile, "description", value => mobjProperties.Description = value);
                    SetLockState(ldtFile);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - GetFileInformation " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Refreshes the document's details and its co-author list in the background, then redraws
        /// the ribbon controls that show them.
        /// </summary>
        public void FillTaskpaneData()
        {
            if (!mblnIsServerDocument || mobjProperties == null || mobjProperties.objSite == null)
            {
                return;
            }
            // Runs on a pool thread so the server calls do not block the caller. The redraw is
            // sent back to the UI through InvalidateRibbon.
            ThreadPool.QueueUserWorkItem(state =>
            {
                GetFileInformation();
                LoadCoAuthors(new Connector(mobjProperties.objSite.URL, true));
                // Redrawn only after both the details and the co-author list are loaded, so the
                // collaborator and lock controls read consistent data.
                InvalidateRibbon("glrCollaborators", "glrDocumentLocked", "btnLockDocument");
            });
        }

        /// <summary>Turns a breadcrumb path ("A&lt;_~_&gt;1&lt;_/_&gt;B&lt;_~_&gt;2&lt;_/_&gt;") into "A/B".</summary>
        public string FormetFilePath(string pstrFilePath)
        {
            // Traced: the path is split on "<_/_>" into "A<_~_>1", "B<_~_>2" and "". The empty
            // part is dropped, each remaining part keeps the text before "<_~_>", and the result
            // is "A/B".
            return DesktopClientMessage.FormatFolderPath(pstrFilePath);
        }
        #endregion

        #region Links and screens of the desktop client
        /// <summary>Copies the document's private link.</summary>
        public void GetDocumentIntenalLink()
        {
            // An empty ShortURL means the server has given this document no link yet, so nothing
            // is copied.
            if (mobjProperties == null || string.IsNullOrEmpty(mobjProperties.ShortURL))
            {
                ShowErrorMessage("This document has no link yet. Save it to FenroDor first.");
                return;
            }
            // WPF's Clipboard needs an STA thread, so this method is meant to be called on the UI
            // thread.
            Clipboard.SetText(mobjProperties.ShortURL);
            DisplayTaskbarPopUp("Link copied to clipboard");
        }

        /// <summary>Copies the document's public link; without one, the desktop client's share screen makes it.</summary>
        public void GetDocumentPublicShareLink()
        {
            if (mobjProperties == null)
            {
                return;
            }
            // With no public link, the share screen is opened with the public flag set and nothing
            // is copied here.
            if (string.IsNullOrEmpty(mobjProperties.PublicLink))
            {
                ShowShareScreen(true);
                return;
            }
            Clipboard.SetText(mobjProperties.PublicLink);
            DisplayTaskbarPopUp("Link copied to clipboard");
        }

        public void ShareHelpClick()
        {
            // Opens the help page in a new process.
            Helper.StartProcess("http://help.officeconnect.example/office-connect", string.Empty, false, false);
        }

        public void ShowAboutSettingsScreen()
        {
            SendToDesktopClient(DesktopClientMessage.ShowAboutSettingsScreen());
        }

        public void ShowChatScreen(string pstrUserID, string pstrUserName, string pstrChatType, string pstrSubType)
        {
            SendToDesktopClient(DesktopClientMessage.ShowChatScreen(pstrUserID, pstrUserName, pstrChatType, pstrSubType));
        }

        public void ShowCommentScreen()
        {
            // Without properties, no request is sent and the user sees nothing.
            if (mobjProperties != null)
            {
                // The feed link goes out unescaped, unlike the other free-text fields.
                SendToDesktopClient(DesktopClientMessage.ShowCommentScreen(mobjProperties.FeedMLink));
            }
        }

        public void ShowDocumentInfoScreen()
        {
            if (mobjProperties != null)
            {
                SendToDesktopClient(DesktopClientMessage.ShowDocInfoScreen(mobjProperties.ID, mobjProperties.FileName));
            }
        }

        public void ShowShareScreen(bool pblnIsPublic)
        {
            if (mobjProperties != null)
            {
                // The full-sharing flag is always true here. Only the public flag varies with the
                // caller.
                SendToDesktopClient(DesktopClientMessage.ShowDocShareScreen(mobjProperties.ID, mobjProperties.FileName, mobjProperties.ShortURL, pblnIsPublic, true));
            }
        }

        public void ShowSharePermissionScreen()
        {
            if (mobjProperties != null)
            {
                SendToDesktopClient(DesktopClientMessage.ShowDocPermissionShareScreen(mobjProperties.ID, mobjProperties.FileName, mobjProperties.ShortURL));
            }
        }

        /// <summary>Hands a request to the desktop client through the local push service.</summary>
        private void SendToDesktopClient(string pstrMessage)
        {
            try
            {
                // Connects only when no connection is up. The half-second sleep blocks the calling
                // thread and gives the connection time to open before the send.
                if (!socketEngine.ConnectionState())
                {
                    socketEngine.Connect(Constants.PUSH_NOTIFICATION_URL);
                    Thread.Sleep(500);
                }
                // A send that fails is reported as the desktop client not running.
                if (!socketEngine.Send(pstrMessage))
                {
                    ShowErrorMessage("FenroDor for Windows is not running. Please start it and try again.");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - SendToDesktopClient " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }
        #endregion

        #region Pop-ups
        public void ShowErrorMessage(string pstrMessage)
        {
            // From the UI thread this blocks until the dialog closes. From any other thread the
            // dialog is queued and the call returns at once.
            RunOnUI(() =>
            {
                ErrorMessageWindow lobjErrorWindow = new ErrorMessageWindow();
                Helper.CreateModalDialog(lobjErrorWindow);
                lobjErrorWindow.Title = "Error";
                lobjErrorWindow.ErrorMessage = pstrMessage;
                lobjErrorWindow.SetImageProperty("ERROR");
                lobjErrorWindow.ShowDialog();
            });
        }

        /// <summary>The update notice with its merge, preview and overwrite choices.</summary>
        public void DisplayPopup(string pstrMessage, WindowStartupLocation pobjLocation, int pintLeft, int pintTop, string pstrTitle)
        {
            RunOnUI(() =>
            {
                // The window is given the document and the application so that its merge, preview
                // and overwrite choices can call back into them.
                NotificationWindow lobjNotification = new NotificationWindow();
                lobjNotification.OfficeDoc = this;
                lobjNotification.OfficeApplication = mobjApplication;
                lobjNotification.Title = pstrTitle;
                lobjNotification.txtNotificationMessage.Text = pstrMessage;
                lobjNotification.WindowStartupLocation = pobjLocation;
                // Left and Top apply only with Manual placement. Callers that use CenterScreen
                // pass 0, 0, which is ignored.
                if (pobjLocation == WindowStartupLocation.Manual)
                {
                    lobjNotification.Left = pintLeft;
                    lobjNotification.Top = pintTop;
                }
                Helper.CreateModalDialog(lobjNotification);
                lobjNotification.ShowDialog();
            });
        }

        /// <summary>A short notice at the corner of the screen that closes itself.</summary>
        public void DisplayTaskbarPopUp(string pstrMessage, string pstrTitle = "", bool pblnIsImageVisible = false, bool pblnShowKnowMoreLink = false)
        {
            RunOnUI(() =>
            {
                // The previous notice is closed first, so only one corner notice is ever open.
                if (lobjMessagedisplayPopUp != null)
                {
                    lobjMessagedisplayPopUp.IsOpen = false;
                }
                lobjMessagedisplayPopUp = new TaskbarPopUp(pstrMessage, pstrTitle, pblnIsImageVisible, pblnShowKnowMoreLink);
                lobjMessagedisplayPopUp.OfficeApplication = mobjApplication;
                lobjMessagedisplayPopUp.IsOpen = true;
                // The notice runs its own timer to close itself, so callers never close it.
                lobjMessagedisplayPopUp.StartCloseTimerJob();
            });
        }
        #endregion

        #region Updates, merge and overwrite
        /// <summary>
        /// Asks the server whether a newer version than the local one exists. A failure is returned in
        /// pstrErrorResponse as "message‡code" (an empty message when the code says it all).
        /// </summary>
        public bool UpdatesAvailable(ref string pstrErrorResponse)
        {
            // Cleared first, so an empty value after a false result means "no newer version"
            // rather than an error.
            pstrErrorResponse = string.Empty;
            try
            {
                // A document that is not on the server gets false with no error.
                if (!mblnIsServerDocument || mobjProperties == null || mobjProperties.objSite == null)
                {
                    return false;
                }
                // When offline, the error has an empty message part and the NO_NETWORK code.
                if (!OfficeApplication.mblnIsNetworkAvailable || !OfficeApplication.mblnIsOnlineMode)
                {
                    pstrErrorResponse = "‡" + Constants.NO_NETWORK;
                    return false;
                }
                string lstrResponse = string.Empty;
                Connector lobjConnector = new Connector(mobjProperties.objSite.URL);
                DataSet ldsFileDetails = lobjConnector.GetFileDetails(mobjProperties.ID, mobjProperties.objSite.Cookies, ref lstrResponse);
                // A missing answer is reported as a network failure.
                if (ldsFileDetails == null)
                {
                    pstrErrorResponse = "‡" + Constants.NO_NETWORK;
                    return false;
                }
                if (ldsFileDetails.Tables.Contains("error") && ldsFileDetails.Tables["error"].Rows.Count > 0)
                {
                    DataTable ldtError = ldsFileDetails.Tables["error"];
                    string lstrStatus = ldtError.Columns.Contains("status") ? Convert.ToString(ldtError.Rows[0]["status"]) : string.Empty;
                    string lstrMessage = ldtError.Columns.Contains("message") ? Convert.ToString(ldtError.Rows[0]["message"]) : string.Empty;
                    // The status is preferred and the message is the fallback. For example, status
                    // "" with message "Bad request" gives "‡Bad request".
                    pstrErrorResponse = "‡" + (lstrStatus != string.Empty ? lstrStatus : lstrMessage);
                    return false;
                }
                // No file table gives false with no error, which callers show as "latest version".
                if (!ldsFileDetails.Tables.Contains("file") || ldsFileDetails.Tables["file"].Rows.Count == 0)
                {
                    return false;
                }
                DataTable ldtFile = ldsFileDetails.Tables["file"];
                // Every successful check also refreshes who holds the lock.
                SetLockState(ldtFile);
                int lintServerVersion;
                int lintLocalVersion;
                // A missing or non-numeric server version counts as "not newer".
                if (!ldtFile.Columns.Contains("version_no") || !int.TryParse(Convert.ToString(ldtFile.Rows[0]["version_no"]), out lintServerVersion))
                {
                    return false;
                }
                // An empty or non-numeric local version parses to 0. So local "" with server "3"
                // is newer, and local "3" with server "3" is not.
                int.TryParse(mobjProperties.VersionNo, out lintLocalVersion);
                bool lblnIsNewer = lintServerVersion > lintLocalVersion;
                if (lblnIsNewer)
                {
                    // The editor is read only for a newer version, so the DocumentUpdates message
                    // can name who made it.
                    SetFromColumn(ldtFile, "uploader_name", value => mobjProperties.LastModifiedBy = value);
                }
                mobjProperties.IsNewVersionAvailable = lblnIsNewer;
                return lblnIsNewer;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - UpdatesAvailable " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                // Any exception is reported to callers as a network failure.
                pstrErrorResponse = "‡" + Constants.NO_NETWORK;
                return false;
            }
        }

        public bool UpdatesAvailable(bool pblnShowError)
        {
            string lstrErrorResponse = string.Empty;
            bool lblnIsUpdateAvailable = UpdatesAvailable(ref lstrErrorResponse);
            if (pblnShowError && lstrErrorResponse != string.Empty)
            {
                // Drops everything up to and including '‡'. For example "‡X" becomes "X".
                // DocumentUpdates then receives only the code or message text.
                DocumentUpdates(false, lstrErrorResponse.Substring(lstrErrorResponse.IndexOf('‡') + 1));
            }
            return lblnIsUpdateAvailable;
        }

        /// <summary>Tells the user the result of an update check (on the UI thread).</summary>
        public void DocumentUpdates(bool pblnUpdatesAvailable, string pstrErrorNo)
        {
            // An error shows a dialog and ends the method, and mblnIsMergeAvailable keeps its
            // value.
            if (!string.IsNullOrEmpty(pstrErrorNo))
            {
                // Only the NO_NETWORK code gets the network wording. Any other text is shown
                // inside the generic message.
                ShowErrorMessage(pstrErrorNo == Constants.NO_NETWORK
                    ? "Unable to check for updates. Please check your network connection and try again."
                    : "Unable to check for updates (" + pstrErrorNo + "). Please try again later.");
                return;
            }
            // The flag is set before the redraw because the update controls read it.
            mblnIsMergeAvailable = pblnUpdatesAvailable;
            InvalidateRibbon("menuUpdate", "btnFileUpdates", "btnMerge", "btnOverwrite");
            if (pblnUpdatesAvailable)
            {
                string lstrMessage = "A newer version of '" + mobjProperties.FileName + "' is available online.";
                if (!string.IsNullOrEmpty(mobjProperties.LastModifiedBy))
                {
                    lstrMessage = string.Format("'{0}' has been updated by {1}. Get those changes by choosing a merge option.", mobjProperties.FileName, mobjProperties.LastModifiedBy);
                }
                // Centered on screen, so the 0, 0 coordinates are ignored.
                DisplayPopup(lstrMessage, WindowStartupLocation.CenterScreen, 0, 0, "Updates");
            }
            else
            {
                DisplayTaskbarPopUp("You have the latest version of this document.");
            }
        }

        /// <summary>
        /// Downloads the latest version (with a progress window) and merges it into the open document,
        /// keeping the changes as revisions when pblnIsReview. With a dispatcher the work is run on that
        /// dispatcher's thread and this call waits for it.
        /// </summary>
        public void DownloadAndMerge(bool pblnIsReview, bool pblnIsFromUploadConflict, Dispatcher pobjDispatcher = null)
        {
            // Wrapped in a delegate so the same steps can run on the caller's thread or on a given
            // dispatcher.
            Action lobjMerge = () =>
            {
                string lstrLatestFile = string.Empty;
                try
                {
                    ProgressBarWindow lobjProgressBarWindow = new ProgressBarWindow(false);
                    lobjProgressBarWindow.ProgressBar.Maximum = 100;
                    Helper.CreateModalDialog(lobjProgressBarWindow);
                    lobjProgressBarWindow.Title = "Downloading";
                    lobjProgressBarWindow.ProgressBarFileName.Text = "Downloading " + mobjProperties.FileName;
                    lobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
                    DownloadMergeDocument lobjDownload = new DownloadMergeDocument(lobjProgressBarWindow, mobjProperties);
                    // ShowDialog blocks until the progress window closes. Only after that are the
                    // download's file name and version read.
                    lobjProgressBarWindow.ShowDialog();
                    lstrLatestFile = lobjDownload.lstrLatestFileName;
                    // A version of -1 or no file means nothing was downloaded. The method returns
                    // without merging, and the finally block still runs.
                    if (lobjDownload.lintVersionNo == -1 || string.IsNullOrEmpty(lstrLatestFile))
                    {
                        return;
                    }
                    mblnIsMerged = Merge(lstrLatestFile, pblnIsReview, lobjDownload.lintVersionNo);
                    if (mblnIsMerged)
                    {
                        mblnIsMergeAvailable = false;
                        mobjProperties.IsNewVersionAvailable = false;
                        // After an upload conflict the user is told to save again. A review merge
                        // that did not start from the ribbon shows no corner notice.
                        if (pblnIsFromUploadConflict)
                        {
                            DisplayTaskbarPopUp("The latest changes have been merged. Save the document again to upload your changes.");
                        }
                        else if (mblnIsRibbonMergeClick || !pblnIsReview)
                        {
                            DisplayTaskbarPopUp("The latest changes have been merged into your document.");
                        }
                    }
                    else
                    {
                        ShowErrorMessage("The latest changes could not be merged into your document.");
                    }
                    // Redrawn whether or not the merge worked, so the update controls match the
                    // flags.
                    InvalidateRibbon("menuUpdate", "btnFileUpdates", "btnMerge", "btnOverwrite");
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("OfficeDocument.cs - DownloadAndMerge " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                }
                finally
                {
                    // The downloaded temporary file is deleted on every path, including the early
                    // return and exceptions.
                    DeleteFile(lstrLatestFile);
                }
            };
            if (pobjDispatcher != null)
            {
                // Invoke is synchronous, so the caller waits until the whole merge, including its
                // dialogs, has finished.
                pobjDispatcher.Invoke(lobjMerge);
            }
            else
            {
                lobjMerge();
            }
        }

        /// <summary>
        /// Replaces the local copy with the latest server version (asking first unless called from a
        /// co-author pop-up). Runs the check and download off the UI thread when given a dispatcher.
        /// </summary>
        public void OverwriteLocal(bool pblnIsOverwrite, Dispatcher pobjDispatcher = null)
        {
            if (!pblnIsOverwrite)
            {
                return;
            }
            // Falls back to the document's own dispatcher when the caller gives none.
            Dispatcher lobjDispatcher = pobjDispatcher ?? mobjDispatcher;
            string lstrErrorResponse = string.Empty;
            // The check, and the download below, run on the calling thread. Only the dialogs and
            // the replacement of the file go through the dispatcher.
            bool lblnIsUpdateAvailable = UpdatesAvailable(ref lstrErrorResponse);
            if (!lblnIsUpdateAvailable)
            {
                // With no update, the four-argument overload reports either the error or "already
                // latest".
                lobjDispatcher.Invoke(new Action(() => OverwriteLocal(false, lstrErrorResponse, string.Empty, -1)));
                return;
            }
            // A pop-up that has already asked the user sets mblnIspopup, so the question is
            // skipped.
            bool lblnConfirmed = mblnIspopup;
            if (!lblnConfirmed)
            {
                lobjDispatcher.Invoke(new Action(() =>
                {
                    ConnectorHelper.ShowMessage("Are you sure you want to overwrite the local version?", "Overwrite Local Version", "YesNo", "Question", null);
                    // The answer is read from ConnectorHelper's static result, ignoring case.
                    // Invoke is synchronous, so the captured flag is set before the check below.
                    lblnConfirmed = ConnectorHelper.mstrResult.ToUpper() == "YES";
                }));
            }
            if (!lblnConfirmed)
            {
                return;
            }
            Helper.mblnIsOverwriteLocalVersionRibbonClick = true;
            // For example "Plan.docx" downloads as "Plan_Overwrite.docx" in the application data
            // folder.
            string lstrTempLocalPath = Path.Combine(Helper.GetBelveTecApplicationDataPath(), Path.GetFileNameWithoutExtension(mobjProperties.FileName) + "_Overwrite" + Path.GetExtension(mobjProperties.FileName));
            int lintVersionNo;
            // The call's return value is not checked here. The other overload checks instead that
            // the version is not negative and that the file exists.
            new Connector(mobjProperties.objSite.URL).DownloadFile(mobjProperties.ShortURL, lstrTempLocalPath, mobjProperties.objSite.Cookies, out lintVersionNo);
            // The file is replaced on the dispatcher thread, because it closes and reopens the
            // document.
            lobjDispatcher.Invoke(new Action(() => OverwriteLocal(true, lstrErrorResponse, lstrTempLocalPath, lintVersionNo)));
        }

        /// <summary>
        /// With a downloaded latest version: closes the document, puts the download in place of the
        /// local file and opens it again at the new version. Without updates: says so.
        /// </summary>
        public void OverwriteLocal(bool pblnIsUpdatesAvailable, string pstrErrorResponse, string pstrTempLocalPath, int pintVersionNo)
        {
            try
            {
                if (!pblnIsUpdatesAvailable)
                {
                    // The same '‡' split as in UpdatesAvailable(bool). An empty response leaves no
                    // code, which leads to the "latest version" notice.
                    string lstrErrorNo = string.IsNullOrEmpty(pstrErrorResponse) ? string.Empty : pstrErrorResponse.Substring(pstrErrorResponse.IndexOf('‡') + 1);
                    if (lstrErrorNo != string.Empty)
                    {
                        DocumentUpdates(false, lstrErrorNo);
                    }
                    else
                    {
                        DisplayTaskbarPopUp("You already have the latest version of this document.");
                    }
                    return;
                }
                // A negative version or a missing temporary file means the download failed.
                if (pintVersionNo < 0 || !File.Exists(pstrTempLocalPath))
                {
                    ShowErrorMessage("Error in downloading file !!");
                    return;
                }
                Helper.mblnIsOverwriteLocalVersionRibbonClick = true;
                // The properties are held in a local before Close and assigned back afterwards, so
                // the reopen uses the same object whatever Close does to the field.
                DocumentProperties lobjProperties = mobjProperties;
                mblnIsSaveRibbonClicked = true;
                Close();
                // The last argument allows the copy to overwrite the existing local file.
                File.Copy(pstrTempLocalPath, lobjProperties.LocalFileURL, true);
                // Sets the downloaded version, so the next update check compares against it.
                lobjProperties.VersionNo = pintVersionNo.ToString();
                lobjProperties.IsNewVersionAvailable = false;
                mobjProperties = lobjProperties;
                // Records the new version in the recent list, and in the drafts list when the file
                // is already there, with no newer version pending.
                SaveDocumentPropertiesForNewVersion(false);
                mobjApplication.Open(lobjProperties.LocalFileURL, lobjProperties);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - OverwriteLocal " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            finally
            {
                // The flags are reset and the temporary file is deleted even when the download was
                // missing or an exception occurred.
                mblnIsSaveRibbonClicked = false;
                Helper.mblnIsOverwriteLocalVersionRibbonClick = false;
                DeleteFile(pstrTempLocalPath);
            }
        }
        #endregion

        #region Lock
        /// <summary>Checks the document out to the signed-in user.</summary>
        public void LockDocument(bool pblnShowMessage)
        {
            if (!mblnIsServerDocument || mobjProperties == null || mobjProperties.objSite == null)
            {
                return;
            }
            string lstrResponse = new Connector(mobjProperties.objSite.URL).LockDocument(mobjProperties.ID, mobjProperties.objSite.Cookies);
            // A null result from GetErrorMessage means success. Anything else is the text to show.
            string lstrError = GetErrorMessage(lstrResponse);
            if (lstrError != null)
            {
                if (pblnShowMessage)
                {
                    ShowErrorMessage(lstrError);
                }
                return;
            }
            long llngUserID;
            // The site ID is used as the user ID. If it is not numeric, the ID is 0.
            long.TryParse(mobjProperties.objSite.ID, out llngUserID);
            mobjProperties.isChecked = true;
            // The lock holder is set locally to the signed-in user, without asking the server
            // again.
            mobjProperties.CheckedOutUser = new User { id = llngUserID, name = mobjProperties.objSite.UserName, email = mobjProperties.objSite.UserID };
            if (pblnShowMessage)
            {
                DisplayTaskbarPopUp("The document is now locked. Others can't save changes to it until you unlock it.");
            }
            InvalidateRibbon("btnLockDocument", "glrDocumentLocked");
        }

        /// <summary>Checks the document in again (with the changes when it was modified).</summary>
        public void UnLockDocument(bool pblnShowMessage)
        {
            if (!mblnIsServerDocument || mobjProperties == null || mobjProperties.objSite == null)
            {
                return;
            }
            // isDocumentModified tells the server whether the document changed while it was
            // locked.
            string lstrResponse = new Connector(mobjProperties.objSite.URL).UnLockDocument(mobjProperties.ID, mobjProperties.objSite.Cookies, isDocumentModified);
            string lstrError = GetErrorMessage(lstrResponse);
            if (lstrError != null)
            {
                if (pblnShowMessage)
                {
                    ShowErrorMessage(lstrError);
                }
                return;
            }
            mobjProperties.isChecked = false;
            // An empty User means nobody holds the lock.
            mobjProperties.CheckedOutUser = new User();
            isDocumentModified = false;
            if (pblnShowMessage)
            {
                DisplayTaskbarPopUp("The document is now unlocked.");
            }
            InvalidateRibbon("btnLockDocument", "glrDocumentLocked");
        }

        /// <summary>Null for a successful response; else the text to show.</summary>
        private static string GetErrorMessage(string pstrResponse)
        {
            // An empty or null response counts as a failure.
            if (string.IsNullOrEmpty(pstrResponse))
            {
                return Constants.UNEXPECTED_ERROR_MESSAGE;
            }
            try
            {
                DataTable ldtError = Connector.GetDataFromJSON(pstrResponse, "error");
                // Only a non-empty table named "error" counts as a failure. Any other parse result
                // counts as success.
                if (ldtError != null && ldtError.TableName == "error" && ldtError.Rows.Count > 0)
                {
                    return ldtError.Columns.Contains("message") ? Convert.ToString(ldtError.Rows[0]["message"]) : Constants.UNEXPECTED_ERROR_MESSAGE;
                }
            }
            catch (Exception)
            {
                // A response that cannot be parsed is treated as an unexpected error.
                return Constants.UNEXPECTED_ERROR_MESSAGE;
            }
            return null;
        }
        #endregion

        #region Co-author session
        /// <summary>
        /// Joins the document's co-author session on the server, loads the co-author list and starts
        /// polling the session (server documents, online, with co-authoring enabled).
        /// </summary>
        public void StartCoAuthorSession(bool pblnIsNewDocument, bool pblnIsRestart = false)
        {
            // Documents opened for preview never join a session.
            if (!mblnIsServerDocument || mobjProperties == null || mobjProperties.objSite == null || Helper.mblnIsPreviewDocument)
            {
                return;
            }
            if (!OfficeApplication.mblnIsNetworkAvailable || !OfficeApplication.mblnIsOnlineMode)
            {
                return;
            }
            // Without a document configuration, co-authoring is allowed.
            if (DocUserConfig.document != null && !DocUserConfig.document.enableCoAuthoring)
            {
                return;
            }
            mblnNewDocument = pblnIsNewDocument;
            // Joining runs on a pool thread. StartCoAuthor's out value becomes the token that the
            // first poll sends.
            ThreadPool.QueueUserWorkItem(state =>
            {
                Connector lobjConnector = new Connector(mobjProperties.objSite.URL, true);
                lobjConnector.StartCoAuthor(mobjProperties.objSite.URL, mobjProperties.ID, mobjProperties.objSite.Cookies, out mstrNextPollTime);
                LoadCoAuthors(lobjConnector);
                InvalidateRibbon("glrCollaborators");
            });
            // The polling thread starts at once, whether or not the queued join succeeds. Its
            // first poll comes only after a 30-second sleep.
            if (pblnIsRestart || mobjTimer == null || !mobjTimer.IsAlive)
            {
                StartTimerJob();
            }
        }

        /// <summary>Leaves the co-author session and stops the document's timers.</summary>
        public void EndCoAuthorSession()
        {
            // The polling thread is stopped before leaving, so no poll follows the end of the
            // session.
            StopThread(mobjTimer);
            if (mobjMergeTimer != null)
            {
                mobjMergeTimer.Stop();
            }
            EndCurrentCoAuthorSession();
        }

        /// <summary>Leaves the co-author session on the server; the document's timers keep running.</summary>
        public void EndCurrentCoAuthorSession()
        {
            if (!mblnIsServerDocument || mobjProperties == null || mobjProperties.objSite == null)
            {
                return;
            }
            // Captured so the queued call uses the properties as they are now, even if the field
            // is replaced later.
            DocumentProperties lobjProperties = mobjProperties;
            // Queued and not waited for. The local cleanup below happens whatever the server
            // answers.
            ThreadPool.QueueUserWorkItem(state =>
                new Connector(lobjProperties.objSite.URL, true).EndCoAuthor(lobjProperties.ID, lobjProperties.objSite.Cookies));
            // Cleared at once, so the redrawn gallery shows no co-authors.
            ldtCoAuthor = null;
            RunOnUI(() =>
            {
                ClosePopup(mobjOpenedCo_AuthorPopup);
                ClosePopup(mobjEditStartedCo_AuthorPopup);
                mobjOpenedCo_AuthorPopup = null;
                mobjEditStartedCo_AuthorPopup = null;
            });
            InvalidateRibbon("glrCollaborators");
        }

        private void LoadCoAuthors(Connector pobjConnector)
        {
            // Runs on pool threads. The list is replaced only when a "users" table comes back, so
            // a failed call keeps the old list.
            DataSet ldsCoAuthors = pobjConnector.CoAuthorList(mobjProperties.objSite.URL, mobjProperties.ID, mobjProperties.objSite.Cookies);
            if (ldsCoAuthors != null && ldsCoAuthors.Tables.Contains("users"))
            {
                ldtCoAuthor = ForRibbon(ldsCoAuthors.Tables["users"]);
                // Called after the list is replaced, so the lock holder's name and e-mail come
                // from the current list.
                FillCheckedOutUser();
            }
        }
        #endregion

        #region Timers
        /// <summary>
        /// Starts the polling thread: every 30 seconds a server document online asks for its co-author
        /// status; notices in the answer are shown and the co-author list is kept current.
        /// </summary>
        public void StartTimerJob()
        {
            // The old loop is stopped first, so each document runs only one polling thread.
            StopThread(mobjTimer);
            mobjTimer = new Thread(() =>
            {
                try
                {
                    // Ends only through Abort or an exception. An exception is logged and ends
                    // polling until StartTimerJob runs again.
                    while (true)
                    {
                        // Sleeps first, so the first poll comes 30 seconds after the start.
                        Thread.Sleep(POLL_INTERVAL_SECONDS * 1000);
                        // The conditions are checked each round, so going offline pauses polling
                        // without ending the thread.
                        if (mblnIsServerDocument && mobjProperties != null && mobjProperties.objSite != null
                            && OfficeApplication.mblnIsNetworkAvailable && OfficeApplication.mblnIsOnlineMode)
                        {
                            PollCoAuthorStatus();
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("OfficeDocument.cs - StartTimerJob " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                }
            });
            // A background thread, so an open document does not keep the process alive.
            mobjTimer.IsBackground = true;
            mobjTimer.Start();
        }

        /// <summary>
        /// Checks for a newer server version every minute and offers the update once when one appears.
        /// </summary>
        public void StartMergeTimerJob()
        {
            // Created once, with the handler attached only then, so repeated calls add no more
            // handlers. Stop then Start restarts the countdown, so the next tick comes a full 60
            // seconds after the latest call.
            RunOnUI(() =>
            {
                if (mobjMergeTimer == null)
                {
                    mobjMergeTimer = new DispatcherTimer(DispatcherPriority.Background, mobjDispatcher);
                    mobjMergeTimer.Interval = TimeSpan.FromSeconds(MERGE_CHECK_SECONDS);
                    mobjMergeTimer.Tick += new EventHandler(mobjMergeTimer_Tick);
                }
                mobjMergeTimer.Stop();
                mobjMergeTimer.Start();
            });
        }

        /// <summary>
        /// After a review merge the host reopens the document; once it is back, the Review tab is
        /// selected so the merged changes can be accepted or rejected.
        /// </summary>
        public void StartMergeReviewTimerJob()
        {
            // A single-shot delay. The tick stops its own timer, and calling again restarts the
            // three seconds.
            RunOnUI(() =>
            {
                if (mobjMergeReviewTimer == null)
                {
                    mobjMergeReviewTimer = new DispatcherTimer(DispatcherPriority.Background, mobjDispatcher);
                    mobjMergeReviewTimer.Interval = TimeSpan.FromSeconds(3);
                    mobjMergeReviewTimer.Tick += (sender, e) =>
                    {
                        mobjMergeReviewTimer.Stop();
                        mobjApplication.InitializeRibbonTab("Review", true);
                    };
                }
                mobjMergeReviewTimer.Stop();
                mobjMergeReviewTimer.Start();
            });
        }

        private void mobjMergeTimer_Tick(object sender, EventArgs e)
        {
            // Skipped while saving or once an update is known, so no further checks run until
            // mblnIsMergeAvailable is cleared.
            if (!mblnIsServerDocument || mblnIsSaveingDocument || mblnIsMergeAvailable)
            {
                return;
            }
            // The network check runs on a pool thread, and only the notice goes back to the UI.
            // Errors stay silent, because false is passed.
            ThreadPool.QueueUserWorkItem(state =>
            {
                if (UpdatesAvailable(false))
                {
                    RunOnUI(() => DocumentUpdates(true, string.Empty));
                }
            });
        }

        /// <summary>
        /// Runs on the polling thread. The notices it finds go to the UI one by one.
        /// </summary>
        private void PollCoAuthorStatus()
        {
            Connector lobjConnector = new Connector(mobjProperties.objSite.URL, true);
            string lstrNextPollTime;
            // Sends the token from the last answer and the local version.
            DataSet ldsStatus = lobjConnector.CoAuthorCheckStatus(mobjProperties.objSite.URL, mobjProperties.ID, mstrNextPollTime, mobjProperties.objSite.Cookies, out lstrNextPollTime, mobjProperties.VersionNo);
            // An empty token in the answer keeps the previous one for the next poll.
            if (!string.IsNullOrEmpty(lstrNextPollTime))
            {
                mstrNextPollTime = lstrNextPollTime;
            }
            if (ldsStatus == null)
            {
                return;
            }
            // Replaces the co-author list, with its columns renamed for the ribbon, and refreshes
            // the lock holder's name.
            if (ldsStatus.Tables.Contains("users"))
            {
                ldtCoAuthor = ForRibbon(ldsStatus.Tables["users"]);
                FillCheckedOutUser();
                InvalidateRibbon("glrCollaborators");
            }
            // Every other table with a status column, except "users" and "error", holds notices,
            // one per row. Two rows give two pop-ups, and the second replaces the first.
            foreach (DataTable ldtTable in ldsStatus.Tables)
            {
                if (!ldtTable.Columns.Contains("status") || ldtTable.TableName == "users" || ldtTable.TableName == "error")
                {
                    continue;
                }
                foreach (DataRow lobjRow in ldtTable.Rows)
                {
                    PushNotificationData lobjData = new PushNotificationData();
                    // Filled with this document's ID, so polled notices look the same as pushed
                    // ones.
                    lobjData.attachmentID = mobjProperties.ID;
                    lobjData.status = Convert.ToString(lobjRow["status"]);
                    lobjData.userID = ColumnValue(lobjRow, "user_id");
                    lobjData.userName = ColumnValue(lobjRow, "user_name");
                    lobjData.message = ColumnValue(lobjRow, "message");
                    lobjData.photo = ColumnValue(lobjRow, "photo");
                    lobjData.fileVersionNo = ColumnValue(lobjRow, "version_no");
                    // lobjData is declared inside the loop, so each queued call gets its own
                    // notice.
                    RunOnUI(() => AddPushNotification(lobjData));
                }
            }
        }
        #endregion

        #region Push socket
        public void socketEngine_socketConnectedEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            Helper.WriteToLogFile("OfficeDocument.cs - socket connected: " + updateInformation.notificationMessage, LoggingLevel.Debug);
        }

        /// <summary>A dropped link to the push service is tried again after a while.</summary>
        public void socketEngine_socketDisConnectedEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            Helper.WriteToLogFile("OfficeDocument.cs - socket disconnected", LoggingLevel.Debug);
            if (socketEngine != null)
            {
                // Called only while the socket engine still exists.
                socketEngine.StartCloseTimerJob();
            }
        }

        /// <summary>A co-author notice pushed for this document (JSON of PushNotificationData) is shown.</summary>
        public void socketEngine_socketRecieveEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            try
            {
                // Strips NUL padding and whitespace. Anything that does not start as a JSON object
                // is ignored.
                string lstrMessage = updateInformation.notificationMessage.Trim('\0').Trim();
                if (!lstrMessage.StartsWith("{") || mobjProperties == null)
                {
                    return;
                }
                PushNotificationData lobjData = JsonConvert.DeserializeObject<PushNotificationData>(lstrMessage);
                // Only notices for this document's ID are shown. Those for other documents are
                // ignored.
                if (lobjData != null && lobjData.attachmentID == mobjProperties.ID)
                {
                    RunOnUI(() => AddPushNotification(lobjData));
                }
            }
            catch (Exception ex)
            {
                // A notice that cannot be parsed is logged and dropped.
                Helper.WriteToLogFile("OfficeDocument.cs - socketEngine_socketRecieveEvent " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Records a co-author notice, applies what it says to the document (a published edit means a
        /// newer version; lock and unlock change the lock owner) and shows it in a pop-up.
        /// </summary>
        private void AddPushNotification(PushNotificationData pobjData)
        {
            // Inserted at index 0, so the list stays newest first.
            QpushNotification.Insert(0, pobjData);
            long llngUserID;
            // The user ID is 0 when it is not numeric.
            long.TryParse(pobjData.userID, out llngUserID);
            // Statuses not listed here change nothing, but they are still recorded and shown.
            switch (pobjData.status)
            {
                case "EDIT_PUBLISHED":
                    mobjProperties.IsNewVersionAvailable = true;
                    mblnIsMergeAvailable = true;
                    mobjProperties.LastModifiedBy = pobjData.userName;
                    break;
                case "LOCK":
                    mobjProperties.isChecked = true;
                    mobjProperties.CheckedOutUser = new User { id = llngUserID, name = pobjData.userName };
                    break;
                case "UNLOCK":
                    mobjProperties.isChecked = false;
                    mobjProperties.CheckedOutUser = new User();
                    break;
            }
            // All the affected controls are redrawn, whatever the status.
            InvalidateRibbon("menuUpdate", "btnFileUpdates", "btnLockDocument", "glrDocumentLocked", "glrCollaborators");

            // The previous pop-up is closed so that only one co-author pop-up is open.
            ClosePopup(lobjCo_AuthorPopUp);
            lobjCo_AuthorPopUp = new Co_AuthorPopUp(this, mobjApplication);
            // Published and edit-started pop-ups are remembered so that ending the session can
            // close them.
            if (pobjData.status == "EDIT_PUBLISHED")
            {
                mobjOpenedCo_AuthorPopup = lobjCo_AuthorPopUp;
            }
            else if (pobjData.status == "EDIT_STARTED")
            {
                mobjEditStartedCo_AuthorPopup = lobjCo_AuthorPopUp;
            }
            lobjCo_AuthorPopUp.IsOpen = true;
            // The pop-up closes itself when its timer runs out.
            lobjCo_AuthorPopUp.StartCloseTimerJob();
        }
        #endregion

        #region Drafts and recent list
        /// <summary>Records whether the document is kept as a draft, in the recent list.</summary>
        public void SaveDocumentPropertiesForSaveAsDrafts(bool pblnIsSaveToDrafts)
        {
            if (mobjProperties == null)
            {
                return;
            }
            mobjProperties.IsSaveToDrafts = pblnIsSaveToDrafts;
            SaveToRecentList();
        }

        /// <summary>Records the document's version (and whether a newer one exists) in the recent list and drafts.</summary>
        public void SaveDocumentPropertiesForNewVersion(bool pblnIsNewVersionAvailable)
        {
            if (mobjProperties == null)
            {
                return;
            }
            mobjProperties.IsNewVersionAvailable = pblnIsNewVersionAvailable;
            SaveToRecentList();
            DraftsList lobjDraftsList = new DraftsList();
            int lintIndex = -1;
            // The index stays -1 when the ID is not in the drafts list, so this only updates an
            // existing draft and never adds one.
            lobjDraftsList.IsIDExists(mobjProperties.ID, ref lintIndex);
            if (lintIndex > -1)
            {
                AddToDrafts(lobjDraftsList);
            }
        }

        /// <summary>Once uploaded the document is no draft any more: it leaves the drafts and its recent entry says so.</summary>
        public void removeFromDraftsAndRecent()
        {
            if (mobjProperties == null)
            {
                return;
            }
            // Removed by server ID. The recent entry is rewritten with the draft flag cleared.
            new DraftsList().RemoveExistingFile(mobjProperties.ID);
            mobjProperties.IsSaveToDrafts = false;
            SaveToRecentList();
            if (mobjApplication != null && mobjApplication.CurrentRibbon != null)
            {
                // Redraws the whole ribbon, because the draft state affects several controls.
                RunOnUI(() => mobjApplication.CurrentRibbon.Invalidate());
            }
        }

        private void SaveToRecentList()
        {
            DocumentProperties p = mobjProperties;
            // Entries need a site, so without one nothing is recorded. Callers check
            // mobjProperties for null before calling.
            if (p.objSite == null)
            {
                return;
            }
            // GetDocumentType selects the recent list of this host. The file name is passed twice.
            new RecentFileList(GetDocumentType()).AddRecentFiles(p.ID, p.FileName, p.LocalFileURL, p.ShortURL, p.MLink, p.FeedMLink, p.VersionNo, p.LastFolderID,
                p.objSite.Name, p.LastFolderPath, p.LastModifiedBy, p.LastModifiedOn, p.Description, p.FileName, p.UpdatedAt, p.objSite.URL, p.Isonline,
                p.FileDestiPath, p.IsNewVersionAvailable, p.IsSaveToDrafts);
        }

        private void AddToDrafts(DraftsList pobjDraftsList)
        {
            // Assumes objSite is set, because its name and URL are passed.
            DocumentProperties p = mobjProperties;
            pobjDraftsList.AddDraftsFile(p.ID, p.FileName, p.LocalFileURL, p.ShortURL, p.MLink, p.FeedMLink, p.VersionNo, p.LastFolderID,
                p.objSite.Name, p.LastFolderPath, p.LastModifiedBy, p.LastModifiedOn, p.Description, p.FileName, p.UpdatedAt, p.objSite.URL, p.Isonline,
                p.FileDestiPath, p.IsNewVersionAvailable, p.IsSaveToDrafts);
        }
        #endregion

        #region Upload
        /// <summary>
        /// Uploads the saved copy: a server document as its next version, any other document as a new
        /// file in the chosen folder. The result is kept in dsError ("UploadError": status, info); on
        /// status 200 the document becomes (or stays) a server document with the new version.
        /// </summary>
        public string UploadFile(string pstrFolderID, string pstrLocalTempFile, string pstrServerFile, string pstrFileName, SiteOffice pobjSite, ref BackgroundWorker pobjBackgroundWorker)
        {
            // Returned as it is when an exception occurs before the status is read.
            string lstrStatus = "Error";
            try
            {
                Connector lobjConnector = new Connector(pobjSite.URL);
                lobjConnector.objSite = pobjSite;
                string lstrResponse;
                // A new version only for a server document with an ID and no folder chosen. For
                // example, folder "" uploads version n+1, while folder "17" uploads a new file
                // even for a server document.
                bool lblnIsNewVersion = mblnIsServerDocument && mobjProperties != null && !string.IsNullOrEmpty(mobjProperties.ID) && pstrFolderID == string.Empty;
                if (lblnIsNewVersion)
                {
                    lstrResponse = lobjConnector.UploadFileNewVersion(pstrLocalTempFile, mobjProperties.ID, mobjProperties.VersionNo, pstrFileName, pobjSite.Cookies, ref pobjBackgroundWorker);
                }
                else
                {
                    lstrResponse = lobjConnector.UploadFile(pstrLocalTempFile, pstrFolderID, pstrFileName, pobjSite.Cookies, ref pobjBackgroundWorker);
                }

                // An empty response becomes an empty DataSet, which the next step fills with an
                // error row.
                dsError = string.IsNullOrEmpty(lstrResponse) ? new DataSet() : lobjConnector.GetDataSetFromJSON(lstrResponse, "UploadError");
                if (!dsError.Tables.Contains("UploadError") || dsError.Tables["UploadError"].Rows.Count == 0)
                {
                    // Guarantees an "UploadError" row with status and info. The row says "Error"
                    // with either a default text or the raw response, so callers can always read
                    // row 0.
                    DataTable ldtError = dsError.Tables.Contains("UploadError") ? dsError.Tables["UploadError"] : dsError.Tables.Add("UploadError");
                    if (!ldtError.Columns.Contains("status")) ldtError.Columns.Add("status");
                    if (!ldtError.Columns.Contains("info")) ldtError.Columns.Add("info");
                    ldtError.Rows.Add("Error", string.IsNullOrEmpty(lstrResponse) ? "Error in Uploading file!" : lstrResponse);
                }
                DataTable ldtUploadError = dsError.Tables["UploadError"];
                // The info column is ensured even on a parsed table, so readers of dsError can
                // rely on it.
                if (!ldtUploadError.Columns.Contains("info"))
                {
                    ldtUploadError.Columns.Add("info");
                }
                lstrStatus = Convert.ToString(ldtUploadError.Rows[0]["status"]);
                // Only the exact status "200" counts as success.
                if (lstrStatus == "200")
                {
                    OnUploaded(lobjConnector, lstrResponse, pstrFolderID, pstrServerFile, pstrFileName, pobjSite);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - UploadFile " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
            }
            return lstrStatus;
        }

        private void OnUploaded(Connector pobjConnector, string pstrResponse, string pstrFolderID, string pstrServerFile, string pstrFileName, SiteOffice pobjSite)
        {
            // The file row of the response, or null when the response has none.
            DataTable ldtFile = Connector.GetDataFromJSON(pstrResponse, "OfficeConnect");
            DataRow lobjRow = ldtFile != null && ldtFile.Rows.Count > 0 ? ldtFile.Rows[0] : null;
            // A chosen folder wins. A new version keeps the last folder.
            string lstrFolderID = pstrFolderID != string.Empty ? pstrFolderID : mstrLastFolderID;
            // Fresh properties are built for a document that was not on the server or was uploaded
            // as a new file. A new version updates the existing properties in place and keeps
            // their links.
            if (mobjProperties == null || !mblnIsServerDocument || pstrFolderID != string.Empty)
            {
                // The ID comes from "id", or from "fileId" when "id" is empty.
                string lstrID = lobjRow == null ? string.Empty : (ColumnValue(lobjRow, "id") != string.Empty ? ColumnValue(lobjRow, "id") : ColumnValue(lobjRow, "fileId"));
                mobjProperties = new DocumentProperties(lstrID, pstrFileName, pstrServerFile, string.Empty, string.Empty, string.Empty, string.Empty, lstrFolderID,
                    pobjSite, OpenFileHelper.mstrrBreadCrumbLastFolderPath, string.Empty, string.Empty, string.Empty, string.Empty, true,
                    DesktopClientMessage.FormatFolderPath(OpenFileHelper.mstrrBreadCrumbLastFolderPath), false, false, string.Empty, false);
                mobjProperties.repositoryID = RepositoryType.FenroDor;
            }
            mobjProperties.FileName = pstrFileName;
            mobjProperties.LocalFileURL = pstrServerFile;
            mobjProperties.LastFolderID = lstrFolderID;
            mobjProperties.objSite = pobjSite;
            // The file just uploaded is the latest version.
            mobjProperties.IsNewVersionAvailable = false;
            if (lobjRow != null)
            {
                // The version from the response is used when present. Otherwise the current one is
                // kept.
                string lstrVersion = ColumnValue(lobjRow, "fileVersionNo");
                if (lstrVersion != string.Empty)
                {
                    mobjProperties.VersionNo = lstrVersion;
                }
                string lstrEditor = ColumnValue(lobjRow, "editorName");
                if (lstrEditor != string.Empty)
                {
                    mobjProperties.LastModifiedBy = lstrEditor;
                }
            }
            mblnIsServerDocument = true;
            mblnNewDocument = false;
            CurrentDocumentName = pstrFileName;
            // GetFileInformation fills VersionNo only while it is still empty, so a version taken
            // from the response wins.
            GetFileInformation();
            SaveToRecentList();
        }
        #endregion

        #region Helpers
        private void RunOnUI(Action pobjAction)
        {
            // Runs at once on the dispatcher's own thread. Otherwise it is queued with BeginInvoke
            // and the caller does not wait.
            if (mobjDispatcher.CheckAccess())
            {
                pobjAction();
            }
            else
            {
                mobjDispatcher.BeginInvoke(pobjAction);
            }
        }

        private void InvalidateRibbon(params string[] parrControlIDs)
        {
            // With no host or ribbon yet, the redraw is skipped.
            if (mobjApplication == null || mobjApplication.CurrentRibbon == null)
            {
                return;
            }
            RunOnUI(() =>
            {
                foreach (string lstrControlID in parrControlIDs)
                {
                    mobjApplication.CurrentRibbon.InvalidateControl(lstrControlID);
                }
            });
        }

        /// <summary>
        /// Reads who has the document locked from a file row (is_checkedout, checkout_user_id); the
        /// holder's name and e-mail come from the co-author table.
        /// </summary>
        private void SetLockState(DataTable pdtFile)
        {
            // Without the column, the lock state stays as it was.
            if (!pdtFile.Columns.Contains("is_checkedout"))
            {
                return;
            }
            // Compared as lower-case text, so both a boolean true and the string "True" count.
            bool lblnIsChecked = Convert.ToString(pdtFile.Rows[0]["is_checkedout"]).ToLower() == "true";
            long llngUserID = 0;
            // The holder ID is read only when the document is checked out. Otherwise it stays 0.
            if (lblnIsChecked && pdtFile.Columns.Contains("checkout_user_id"))
            {
                long.TryParse(Convert.ToString(pdtFile.Rows[0]["checkout_user_id"]), out llngUserID);
            }
            // The holder is replaced only when the ID changes, so a name and e-mail already filled
            // in are kept for the same holder.
            if (mobjProperties.CheckedOutUser == null || mobjProperties.CheckedOutUser.id != llngUserID)
            {
                mobjProperties.CheckedOutUser = new User { id = llngUserID };
                FillCheckedOutUser();
            }
            mobjProperties.isChecked = lblnIsChecked;
        }

        /// <summary>The server's co-author table ("users": id, name, email) as the ribbons read it: user_id and coauthor_name.</summary>
        private static DataTable ForRibbon(DataTable pdtUsers)
        {
            // Renames the columns of the passed table in place. A column is not renamed when its
            // target name already exists.
            if (pdtUsers.Columns.Contains("id") && !pdtUsers.Columns.Contains("user_id"))
            {
                pdtUsers.Columns["id"].ColumnName = "user_id";
            }
            if (pdtUsers.Columns.Contains("name") && !pdtUsers.Columns.Contains("coauthor_name"))
            {
                pdtUsers.Columns["name"].ColumnName = "coauthor_name";
            }
            return pdtUsers;
        }

        /// <summary>Fills the lock holder's name and e-mail from their row of the co-author table.</summary>
        private void FillCheckedOutUser()
        {
            if (mobjProperties.CheckedOutUser == null || ldtCoAuthor == null || !ldtCoAuthor.Columns.Contains("user_id"))
            {
                return;
            }
            foreach (DataRow lobjRow in ldtCoAuthor.Rows)
            {
                // IDs are compared as text. Every matching row is applied, so the last match wins.
                if (Convert.ToString(lobjRow["user_id"]) == mobjProperties.CheckedOutUser.id.ToString())
                {
                    if (ldtCoAuthor.Columns.Contains("coauthor_name")) mobjProperties.CheckedOutUser.name = ColumnValue(lobjRow, "coauthor_name");
                    if (ldtCoAuthor.Columns.Contains("email")) mobjProperties.CheckedOutUser.email = ColumnValue(lobjRow, "email");
                }
            }
        }

        /// <summary>
        /// Reads row 0, so callers must first make sure the table has a row.
        /// </summary>
        private static void SetFromColumn(DataTable pdtTable, string pstrColumn, Action<string> pobjSetter)
        {
            if (pdtTable.Columns.Contains(pstrColumn))
            {
                pobjSetter(Convert.ToString(pdtTable.Rows[0][pstrColumn]));
            }
        }

        private static string ColumnValue(DataRow pobjRow, string pstrColumn)
        {
            // A missing column gives an empty string, and so does DBNull through Convert.ToString.
            return pobjRow.Table.Columns.Contains(pstrColumn) ? Convert.ToString(pobjRow[pstrColumn]) : string.Empty;
        }

        private static void ClosePopup(Co_AuthorPopUp pobjPopup)
        {
            if (pobjPopup != null)
            {
                pobjPopup.IsOpen = false;
            }
        }

        private static void StopThread(Thread pobjThread)
        {
            // Never aborts the current thread, so a loop cannot abort itself.
            if (pobjThread != null && pobjThread.IsAlive && pobjThread != Thread.CurrentThread)
            {
                // Abort raises ThreadAbortException in the polling loop, which catches it
                // silently.
                pobjThread.Abort();
            }
        }

        private static void DeleteFile(string pstrPath)
        {
            // Failures are only logged, so the finally blocks that call this do not throw.
            try
            {
                if (!string.IsNullOrEmpty(pstrPath) && File.Exists(pstrPath))
                {
                    File.Delete(pstrPath);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - DeleteFile " + ex.Message, LoggingLevel.Error, null, true);
            }
        }
        #endregion
    }
}
