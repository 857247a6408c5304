/*
 * Connects a running Word instance to the add-in's document model. The constructor subscribes to
 * Word's application events. Each handler looks up the Word document in mobjDocuments to reach its
 * WordDocument wrapper, which AddDocument creates when a document is new, opened, or already open
 * at start-up. The before-save handler lets autosaves pass, handles Save As separately, and for
 * registered server documents either refuses the upload, turns the save into a draft, or asks the
 * wrapper to upload. The before-close handler shows its own save prompt and tears down the
 * wrapper's socket link. Open loads a file hidden, registers it and makes its window visible in
 * the background. While it runs it sets the inherited mblnIsOpenCalled and mblnIsServerDocument
 * flags, which DocumentOpen reads to stay out of the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using SeldaTra;
using Microsoft.Office.Interop.Word;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;

using System.Windows.Controls;
using System.Windows.Shapes;
using Office_App_Word = Microsoft.Office.Interop.Word;
using MSWord = Microsoft.Office.Interop.Word;

namespace OfficeConnectUI.MSOffice
{
    public class WordApplication : OfficeApplication
    {
        #region "Members"

        /// <summary>
        /// The host Word application; every event subscription, document lookup and Documents.Open
        /// call goes through this reference.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application mobjWordApplication;
        /// <summary>
        /// Keyed by the interop Document object Word passes to its events. Entries are added only
        /// by AddDocument, which skips a key already present. They are removed by RemoveDocument
        /// and, for a recent-list reopen, by Open.
        /// </summary>
        public Dictionary<Microsoft.Office.Interop.Word.Document, WordDocument> mobjDocuments;
        /// <summary>
        /// Closed, if set, by MergeButton_PreviewMouseLeftButtonDown before a merge starts.
        /// </summary>
        private ErrorMessageWindow mobjErrorMessageWindow;
        private int resizeCount = 0;
        /// <summary>
        /// The wrapper picked up by the before-save handler for the document being saved. SaveFile,
        /// SaveFileToCloud and the worker handlers act on it, so it must be set before any of them
        /// runs.
        /// </summary>
        private WordDocument loDocument;       
        /// <summary>
        /// Progress window shared by the cloud save and the recent-file reopen in DocumentOpen;
        /// each use creates a new window.
        /// </summary>
        ProgressBarWindow mobjProgressBarWindow;
        /// <summary>
        /// Replaced before each save and passed by ref into WordDocument.Save, so the wrapper can
        /// report progress or check cancellation on the same worker.
        /// </summary>
        BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Save target set by SaveFile and read by the DoWork handler, which takes no arguments of
        /// its own.
        /// </summary>
        string mstrFolderID, mstrFilename; SiteOffice mobjSite;
        /// <summary>
        /// Dispatcher of the thread that constructed this object, kept so worker threads can
        /// marshal progress updates and the reopen step back to it.
        /// </summary>
        private Dispatcher currentDispatcher;
        
        #endregion

        /// <summary>
        /// Wraps the host's Word and listens to the application events the add-in acts on.
        /// </summary>
        public WordApplication(Microsoft.Office.Interop.Word.Application pobjWordApplication)
        {
            mobjApplicationType = ApplicationType.Word;
            mobjWordApplication = pobjWordApplication;
            mobjDocuments = new Dictionary<Microsoft.Office.Interop.Word.Document, WordDocument>();
            currentDispatcher = Dispatcher.CurrentDispatcher;
            ((MSWord.ApplicationEvents)mobjWordApplication).Quit += mobjAppEvents_Quit;
            mobjWordApplication.NewDocument += mobjAppEvents_NewDocument;
            mobjWordApplication.DocumentOpen += mobjWordApplication_DocumentOpen;
            mobjWordApplication.DocumentBeforeClose += mobjWordApplication_DocumentBeforeClose;
            mobjWordApplication.DocumentBeforeSave += mobjWordApplicationObject_DocumentBeforeSave;
            mobjWordApplication.WindowActivate += mobjWordApplication_WindowActivate;
            mobjWordApplication.WindowDeactivate += mobjWordApplication_WindowDeactivate;
        }

        /// <summary>
        /// Registers the document Word had open when the add-in started.
        /// </summary>
        public override void AddFirstDocument()
        {
            // ActiveDocument raises an error when no document is open, so the count is checked
            // first. The start-up document is registered as local, not from the recent list, with
            // no properties.
            if (mobjWordApplication.Documents.Count > 0)
            {
                AddDocument(mobjWordApplication.ActiveDocument, false, false, mobjWordApplication.ActiveDocument.Path, null);
            }
        }

        #region "Events"

        /// <summary>
        /// Clears the add-in's temporary folder when Word shuts down.
        /// </summary>
        private void mobjAppEvents_Quit()
        {
            DeleteTempFolder();
        }
        /// <summary>
        /// Called on a status change. For every registered document, going offline or leaving
        /// online mode closes and drops both co-author popups, while being online and in online
        /// mode refreshes the task pane and restarts the co-author session. One exception anywhere
        /// ends the loop, so later documents are skipped for that call.
        /// </summary>
        public override void UpdateTimerStatus()
        {
            try
            {
                foreach (var item in mobjDocuments)
                {
                    if (!mblnIsNetworkAvailable || !mblnIsOnlineMode)
                    {
                        // Setting IsOpen false hides the popup; dropping the reference means the
                        // next co-author session builds a new one.
                        if (item.Value.mobjOpenedCo_AuthorPopup != null)
                        {
                            item.Value.mobjOpenedCo_AuthorPopup.IsOpen = false;
                            item.Value.mobjOpenedCo_AuthorPopup = null;
                        }
                        if (item.Value.mobjEditStartedCo_AuthorPopup != null)
                        {
                            item.Value.mobjEditStartedCo_AuthorPopup.IsOpen = false;
                            item.Value.mobjEditStartedCo_AuthorPopup = null;
                        }
                    }
                    else
                    {
                        // Task pane data is refreshed before the session restarts so the session
                        // sees current document details.
                        FillTaskPaneData(item.Value);
                        item.Value.StartCoAuthorSession(false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        void ThisDocument_WindowSize(Microsoft.Office.Interop.Word.Document Doc, Microsoft.Office.Interop.Word.Window Wn)
        {
        }

        /// <summary>
        /// Runs each time a Word window gains focus. Invalidating ribbon controls makes Office call
        /// their callbacks again, so the buttons reflect the newly active document. Nothing happens
        /// while no document is registered.
        /// </summary>
        private void mobjWordApplication_WindowActivate(Microsoft.Office.Interop.Word.Document Doc, Microsoft.Office.Interop.Word.Window Wn)
        {
            try
            {
                if (mobjDocuments.Count > 0)
                {
                    if (mobjDocuments.ContainsKey(Doc))
                    {
                        // Either value of mblnIsServerDocument invalidates the same six controls.
                        if (!mobjDocuments[Doc].mblnIsServerDocument )
                        {
                            CurrentRibbon.InvalidateControl("tglbtnSocial");
                            CurrentRibbon.InvalidateControl("menuDashboard");
                            CurrentRibbon.InvalidateControl("menuUpdate");
                            CurrentRibbon.InvalidateControl("btnSaveandPublish");
                            CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                            CurrentRibbon.InvalidateControl("btnSaveAs");
                        }
                        else
                        {
                            CurrentRibbon.InvalidateControl("tglbtnSocial");
                            CurrentRibbon.InvalidateControl("menuDashboard");
                            CurrentRibbon.InvalidateControl("menuUpdate");
                            CurrentRibbon.InvalidateControl("btnSaveandPublish");
                            CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                            CurrentRibbon.InvalidateControl("btnSaveAs");
                        }
                    }
                    
                    // Refreshed for any activation once a document is registered, even one that is
                    // not in the map.
                    CurrentRibbon.InvalidateControl("btnSaveLocal");
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjWordApplication_WindowActivate " + e.Message + " " + e.StackTrace, LoggingLevel.Exception, null, true);
            }
        }

        public void mobjWordApplication_WindowDeactivate(Microsoft.Office.Interop.Word.Document Doc, Microsoft.Office.Interop.Word.Window Wn)
        {          
        }

        /// <summary>
        /// Handles only registered documents. If there are unsaved changes, it shows the add-in's
        /// own save prompt instead of Word's; setting pblnCancel keeps the document open.
        /// Afterwards it refreshes the ribbon, stores the local path for repository files, and
        /// disconnects the socket unless the close was cancelled or turned into a save.
        /// </summary>
        public void mobjWordApplication_DocumentBeforeClose([System.Runtime.InteropServices.In]Microsoft.Office.Interop.Word.Document pobjWordDocumnet, ref bool pblnCancel)
        {
            string path = string.Empty;
            string fileName = string.Empty, newFilePath = string.Empty;

            try
            {
                if (mobjDocuments.ContainsKey(pobjWordDocumnet))
                {
                    OfficeDocument document = mobjDocuments[pobjWordDocumnet];
                    if (document != null)
                    {
                        if (document.lobjMessagedisplayPopUp != null)
                        {
                            document.lobjMessagedisplayPopUp.IsOpen = false;
                        }
                        if (document.lobjCo_AuthorPopUp != null)
                        {
                            document.lobjCo_AuthorPopUp.IsOpen = false;
                        }
                    }
                    // Set whenever the close is cancelled or replaced by a save, so the socket
                    // connection is kept for a document that stays open.
                    bool isOpenDocAfterClosing = false;
                    if (document.mblnIsServerDocument)
                    {
                        // The prompt's mstrStatus is "Save" or "DontSave"; any other value, such
                        // as a dismissed dialog, is treated as cancel.
                        if (!pobjWordDocumnet.Saved)
                        {
                            OnCloseMessageWindow loOnwindow = new OnCloseMessageWindow();
                            bool loBLnCancel = false;
                            bool loBLSaveAsUI = false;
                            
                            loOnwindow.txtErrorMessage.Text = "Do you want to save the changes you made to '" + document.mobjProperties.FileName + "'?";
                            loOnwindow.ShowDialog();

                            if (loOnwindow.mstrStatus == "Save")
                            {
                                // The flags make the before-save event raised by Save() skip its
                                // upload logic. The handler is then called directly, with the flag
                                // cleared and pblnSaveAsUI false, so the upload path runs once on
                                // the saved file, and the close is cancelled.
                                mblnIsSaveClick = true;
                                document.mblnIsSaveRibbonClicked = true;
                                pobjWordDocumnet.Save();
                                document.mblnIsSaveRibbonClicked = false;
                                pblnCancel = true;
                                isOpenDocAfterClosing = true;
                                // Called with fresh locals, so nothing this direct call sets flows
                                // back into pblnCancel.
                                mobjWordApplicationObject_DocumentBeforeSave(pobjWordDocumnet, ref loBLSaveAsUI, ref loBLnCancel);
                            }
                            else if (loOnwindow.mstrStatus == "DontSave")
                            {
                                // Marking the document saved stops Word from showing its own
                                // prompt. Co-authoring ends only if it is enabled and the
                                // overwrite-local-version flag is not set.
                                pobjWordDocumnet.Saved = true;
                                if (!Helper.mblnIsOverwriteLocalVersionRibbonClick)
                                {
                                    if (DocUserConfig.document.enableCoAuthoring)
                                    {
                                        document.EndCoAuthorSession();
                                    }
                                }
                            }
                            else
                            {
                                // Cancel: the dirty flag is restored and the close aborted, so the
                                // document stays open unchanged.
                                isOpenDocAfterClosing = true;
                                pobjWordDocumnet.Saved = false;
                                pblnCancel = true; 
                            }
                        }
                        else
                        {
                            // A saved server document closes directly; the co-author session ends
                            // under the same two conditions as the "DontSave" case.
                            if (!Helper.mblnIsOverwriteLocalVersionRibbonClick)
                            {
                                if (DocUserConfig.document.enableCoAuthoring)
                                {
                                    document.EndCoAuthorSession();
                                }
                            }
                        }
                    }
                    else if (document.mobjProperties != null && !pobjWordDocumnet.Saved)
                    {
                        // For non-server documents with properties and unsaved changes, the active
                        // document is marked saved before the prompt, so Word does not ask a
                        // second time.
                        OnCloseMessageWindow loOnwindow = new OnCloseMessageWindow();
                        mobjWordApplication.ActiveDocument.Saved = true;
                        loOnwindow.txtErrorMessage.Text = "Do you want to save the changes you made to '" + document.mobjProperties.FileName + "'?";
                        loOnwindow.ShowDialog();

                        if (loOnwindow.mstrStatus == "Save")
                        {
                            isOpenDocAfterClosing = true;
                            // The repository type picks the helper. WFSections saves in place to
                            // the existing location; any other type asks for a target through the
                            // SaveAs dialog. Either helper can cancel the close.
                            if (document.mobjProperties.repositoryID == RepositoryType.WFSections)
                            {
                                SaveToWFS(ref pblnCancel);
                            }
                            else
                            {
                                SaveToFenroDor(ref pblnCancel);                                
                            }
                        }
                        else if (loOnwindow.mstrStatus == "DontSave")
                        {
                        }
                        else
                        {
                            // Cancel restores the active document's dirty flag and keeps it open.
                            isOpenDocAfterClosing = true;
                            mobjWordApplication.ActiveDocument.Saved = false;
                            pblnCancel = true;
                        }
                    }

                    // Runs for every registered document whatever the prompt answer, so the save
                    // and collaborator controls update.
                    CurrentRibbon.InvalidateControl("btnSaveLocal");
                    CurrentRibbon.InvalidateControl("glrCollaborators");
                    CurrentRibbon.Invalidate();
                    // Only repository-backed documents record their local file in the inherited
                    // deleteFilePath.
                    if (document.mobjProperties != null && document.mobjProperties.repositoryID != RepositoryType.None)
                    {
                        deleteFilePath = document.mobjProperties.LocalFileURL;
                    }
                    // Event handlers are unhooked before the engine is dropped, so it can no
                    // longer call into the wrapper after disconnecting.
                    if(document.socketEngine!=null && !isOpenDocAfterClosing)
                    {
                        document.socketEngine.Disconnect();
                        document.socketEngine.socketConnectedEvent -= document.socketEngine_socketConnectedEvent;
                        document.socketEngine.socketDisConnectedEvent -= document.socketEngine_socketDisConnectedEvent;
                        document.socketEngine.socketRecieveEvent -= document.socketEngine_socketRecieveEvent;
                        document.socketEngine = null;
                    }
                    isOpenDocAfterClosing = false;

                    GC.Collect();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjWordApplication_DocumentBeforeClose " + e.Message + " " + e.StackTrace, LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Saves the current document back to its own location: empty folder ID, the same file name
        /// and the same site. A false result or an exception sets pblnCancel, so the close is
        /// aborted rather than losing changes.
        /// </summary>
        private void SaveToWFS(ref bool pblnCancel)
        {
            try
            { 
                mobjBackgroundWorker = new BackgroundWorker();

                mblnIsSaveClick = false;
                CurrentDocument.mblnIsSaveingDocument = false;
                // The worker has no handlers attached here, so no progress window is shown for
                // this save.
                bool lblnRetValue = CurrentDocument.Save(String.Empty, CurrentDocument.mobjProperties.FileName, CurrentDocument.mobjProperties.objSite, ref mobjBackgroundWorker);
                if (!lblnRetValue)
                {
                    pblnCancel = true;
                }
            }
            catch (Exception e)
            {
                pblnCancel = true;
                Helper.WriteToLogFile("OfficeApplication.cs-  SaveToWFS " + e.Message + "::" + e.StackTrace, LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Asks for a target through the SaveAs dialog, then saves the current document there.
        /// mblnIsClosed is true only when the dialog confirmed a target. A dismissed dialog or an
        /// exception cancels the close; the Save result itself is not checked.
        /// </summary>
        private void SaveToFenroDor(ref bool pblnCancel)
        {
            try
            {
                CurrentDocument.mblnIsSaveRibbonClicked = true;
                CurrentDocument.CurrentDocumentName = mobjWordApplication.ActiveDocument.Name;
                SaveAs lobjSaveAs = new SaveAs();
                lobjSaveAs.OfficeDoc = CurrentDocument;
                lobjSaveAs.objOfficeApplication = this;

                Helper.CreateModalDialog(lobjSaveAs);
                lobjSaveAs.ShowDialog();
                // The folder ID, file name and site chosen in the dialog become the save target.
                if (lobjSaveAs.mblnIsClosed)
                {
                    mobjBackgroundWorker = new BackgroundWorker();
                    mblnIsSaveClick = false;
                    CurrentDocument.mblnIsSaveingDocument = true;

                    CurrentDocument.Save(lobjSaveAs.mstrFolderID, lobjSaveAs.mstrFileName, lobjSaveAs.mobjSite, ref mobjBackgroundWorker);
                }
                else
                {
                    pblnCancel = true;
                }
            }
            catch (Exception e)
            {
                pblnCancel = true;
                Helper.WriteToLogFile("OfficeApplication.cs-  SaveToFenroDor " + e.Message + "::" + e.StackTrace, LoggingLevel.Info, null, false);
            }
        }

        /// <summary>
        /// Lists the document in drafts before uploading; the DoWork handler removes that entry
        /// only when the save succeeds. The upload then runs on a BackgroundWorker behind a modal
        /// progress window.
        /// </summary>
        private void SaveFileToCloud()
        {
            if (loDocument.mobjProperties != null)
            {
                DraftsList loRecentList = new DraftsList();
                loRecentList.AddDraftsFile(loDocument.mobjProperties.ID, loDocument.mobjProperties.FileName, loDocument.mobjProperties.LocalFileURL, loDocument.mobjProperties.ShortURL, loDocument.mobjProperties.MLink, loDocument.mobjProperties.FeedMLink, loDocument.mobjProperties.VersionNo, loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.objSite.Name, loDocument.mobjProperties.LastFolderPath, loDocument.mobjProperties.LastModifiedBy, loDocument.mobjProperties.LastModifiedOn, loDocument.mobjProperties.Description, loDocument.mobjProperties.FileName, loDocument.mobjProperties.UpdatedAt, loDocument.mobjProperties.objSite.URL, loDocument.mobjProperties.Isonline, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.IsNewVersionAvailable, loDocument.mobjProperties.IsSaveToDrafts);
            }

            // BackgroundWorker raises ProgressChanged and RunWorkerCompleted through the
            // synchronization context current at RunWorkerAsync. Installing a Windows Forms
            // context here brings those events back to this thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            loDocument.mblnIsSaveingDocument = true;
            mobjProgressBarWindow = new ProgressBarWindow();
            mobjProgressBarWindow.BtnCancel.Click += BtnCancel_Click;
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += lobjBackgroundWorker_DoWork;
            mobjBackgroundWorker.RunWorkerCompleted += lobjBackgroundWorker_RunWorkerCompleted;
            mobjBackgroundWorker.ProgressChanged += lobjBackgroundWorker_ProgressChanged;
            // The worker starts before ShowDialog because ShowDialog blocks; RunWorkerCompleted or
            // the Cancel button closes the window, and only then does ShowDialog return.
            mobjBackgroundWorker.RunWorkerAsync();
            Helper.CreateModalDialog(mobjProgressBarWindow);
            mobjProgressBarWindow.Title = "Save Online";
            mobjProgressBarWindow.ProgressBarFileName.Text = Helper.GetSaveOnlineMessage(mstrFilename);
            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
            // mstrFilename is the target name stored by SaveFile.
            mobjProgressBarWindow.ShowDialog();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending on the worker; the upload stops early only if
        /// WordDocument.Save checks it. The window is closed at once either way.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }

        /// <summary>
        /// UserState is read as an array of longs (null if it is some other type). The percentage
        /// is passed with the "Uploaded " prefix to the shared progress setter.
        /// </summary>
        void lobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int lintProgressValue;
            long[] llngarrProgressdata = e.UserState as long[];
            lintProgressValue = Convert.ToInt32(e.ProgressPercentage.ToString());
            OfficeApplication.SetProgressBarStatus("Uploaded ", mobjProgressBarWindow, lintProgressValue, llngarrProgressdata);
        }

        /// <summary>
        /// RunWorkerCompleted fires after success, failure or cancellation, so the saving flag is
        /// always cleared here.
        /// </summary>
        void lobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            mobjProgressBarWindow.Close();
            loDocument.mblnIsSaveingDocument = false;
        }
        /// <summary>
        /// Runs on a worker thread with the target stored by SaveFile. A true result removes the
        /// draft entry added by SaveFileToCloud and refreshes the ribbon.
        /// </summary>
        void lobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool lblnRetValue = loDocument.Save(mstrFolderID, mstrFilename, mobjSite, ref mobjBackgroundWorker);
            if (lblnRetValue)
            {
                DraftsList loDrafts = new DraftsList();
                loDrafts.RemoveExistingFile(loDocument.mobjProperties.ID);
                if (CurrentRibbon != null)
                {
                    CurrentRibbon.Invalidate();
                }
            }

        }

        /// <summary>
        /// Stores the target in fields because the DoWork handler cannot take parameters, then
        /// starts the cloud save. loDocument must already point at the wrapper to save.
        /// </summary>
        private void SaveFile(String pstrFolderID, String pstrFilename, SiteOffice pobjSite, Dispatcher pobjDispacher)
        {
            loDocument.mblnIsSaveingDocument = true;
            mstrFolderID = pstrFolderID;
            mstrFilename = pstrFilename;
            mobjSite = pobjSite;
            SaveFileToCloud();
        }

        /// <summary>
        /// Runs before every save. Autosaves return untouched. Save As may unregister the document.
        /// Registered server documents go through lock, permission and version checks before an
        /// upload request is sent, or they are kept as drafts. pblnCancel is never set here, so
        /// Word always goes on to write the file.
        /// </summary>
        public void mobjWordApplicationObject_DocumentBeforeSave([System.Runtime.InteropServices.In]Microsoft.Office.Interop.Word.Document pobjWordDocument, [System.Runtime.InteropServices.In]ref bool pblnSaveAsUI, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.Out] ref bool pblnCancel)
        {
            try
            {
                bool lblnIsAutoSave = false;
                // Takes the major version before the first dot, for example "15.0" gives 15. Word
                // 15 and later expose IsInAutosave; older versions answer through the late-bound
                // WordBasic object.
                int loIndex = int.Parse(mobjWordApplication.Version.Substring(0, mobjWordApplication.Version.IndexOf(".")));
                if (loIndex >= 15)
                {
                    if (pobjWordDocument.IsInAutosave)
                    {
                        lblnIsAutoSave = true;
                    }
                    else
                    {
                        lblnIsAutoSave = false;
                    }
                }
                else
                {

                    // IsAutosaveEvent is read by reflection because the WordBasic object has no
                    // typed interface; a value of 1 means the save is an autosave.
                    object loWordBasic = mobjWordApplication.WordBasic;
                    object loResult = loWordBasic.GetType().InvokeMember("IsAutosaveEvent", System.Reflection.BindingFlags.GetProperty, null, loWordBasic, null);
                    if (int.Parse(loResult.ToString()) == 1)
                    {
                        lblnIsAutoSave = true;
                    }
                    else
                    {
                        lblnIsAutoSave = false;
                    }
                }

                // Autosaves leave pblnCancel untouched and skip all add-in handling.
                if (lblnIsAutoSave)
                {
                    return;
                }


                // Save As path: always refreshes the ribbon and returns, leaving Word's own Save
                // As to proceed. Any error here, such as an unregistered document missing from the
                // map, is logged at Info level.
                if (pblnSaveAsUI)
                {
                    try
                    {
                        string lstrFullNameDoc = pobjWordDocument.FullName.ToLower();
                        string lstrFullPathlocalUrl = string.Empty;
                        if (CurrentDocument != null && CurrentDocument.mobjProperties != null)
                        {
                            lstrFullPathlocalUrl = CurrentDocument.mobjProperties.LocalFileURL.ToLower();
                        }

                        // Runs only when the current document has a stored local file and the
                        // document's full name differs from it; both are compared in lower case.
                        if (!string.IsNullOrEmpty(lstrFullPathlocalUrl) && lstrFullNameDoc != lstrFullPathlocalUrl)
                        {
                            // Indexing the map throws when pobjWordDocument is not registered; the
                            // inner catch logs that.
                            if (mobjDocuments[pobjWordDocument] is OfficeDocument)
                            {
                                OfficeDocument document = mobjDocuments[pobjWordDocument];
                                if (document != null)
                                {
                                    mobjWordApplication.ActiveDocument.Saved = true;
                                    if (CurrentDocument != null && CurrentDocument.mobjProperties != null)
                                    {
                                        if (CurrentDocument.mobjProperties.isChecked)
                                        {
                                            // The lock holder's id is compared as text with the
                                            // site's ID. The document is unlocked only when they
                                            // match, meaning the lock is the current user's.
                                            if (CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() == CurrentDocument.mobjProperties.objSite.ID)
                                            {
                                                CurrentDocument.UnLockDocument(false);
                                            }
                                        }
                                    }

                                    // Co-authoring ends unless the overwrite-local-version flag is
                                    // set or co-authoring is disabled; in that case only a running
                                    // timer is aborted.
                                    if (!Helper.mblnIsOverwriteLocalVersionRibbonClick && DocUserConfig.document.enableCoAuthoring)
                                    {
                                        document.EndCoAuthorSession();
                                    }
                                    else if (document.mobjTimer != null)
                                    {
                                        document.mobjTimer.Abort();
                                    }

                                    // Documents whose full name starts with the add-in's data path
                                    // stay registered; any other location is unregistered.
                                    string fenroDorDataPath = Helper.GetFenroDorDataPath().ToLower();
                                    if (!lstrFullNameDoc.ToLower().StartsWith(fenroDorDataPath))
                                    {
                                        RemoveDocument(pobjWordDocument);
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception exe)
                    {
                        Helper.WriteToLogFile("OfficeApplication.cs-  mobjWordApplicationObject_DocumentBeforeSave Ex1_" + exe.Message, LoggingLevel.Info, null, false);
                    }
                    CurrentRibbon.Invalidate();
                    return;
                }
                // Ordinary save of a registered document: the wrapper becomes loDocument so later
                // helpers act on it.
                if(mobjDocuments.ContainsKey(pobjWordDocument))
                {
                    loDocument = mobjDocuments[pobjWordDocument];
                    if (loDocument.mblnIsServerDocument)
                    {
                        if(mblnIsNetworkAvailable && mblnIsOnlineMode)
                        { 
                            // mblnIsSaveRibbonClicked is set when the add-in itself starts the
                            // save, from the close prompt or the draft save below. Such saves skip
                            // the upload, and the else branch clears the flag.
                            if (!loDocument.mblnIsSaveRibbonClicked)
                            {
                                if (loDocument.mobjProperties != null && loDocument.mobjProperties.Isonline )
                                {
                                    // A user without edit rights gets an error and the handler
                                    // returns, but Word still writes the local file.
                                    if(!CurrentDocument.mblnCanEdit)
                                    {
                                        CurrentDocument.ShowErrorMessage("You are not authorized to save the file.");
                                        return;
                                    }
                                    // When isChecked is set but the lock holder is null or has id
                                    // 0, none of the branches below runs and only the ribbon is
                                    // refreshed.
                                    if (CurrentDocument.mobjProperties.isChecked)
                                    {
                                        if (CurrentDocument.mobjProperties.CheckedOutUser != null)
                                        {                                            
                                            if (CurrentDocument.mobjProperties.CheckedOutUser.id != 0)
                                            {
                                                // The lock holder differs from the site user, so the
                                                // document is locked by someone else. Task pane and
                                                // ribbon tab are refreshed before deciding.
                                                if (CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != CurrentDocument.mobjProperties.objSite.ID)
                                                {
                                                    CurrentDocument.FillTaskpaneData();
                                                    InitializeRibbonTab("FenroDor", true);
                                                    // A newer server version blocks the upload. The
                                                    // popup names LastModifiedBy when it is known and
                                                    // otherwise uses the generic text.
                                                    if (loDocument.mobjProperties.IsNewVersionAvailable)
                                                    {
                                                        String lstrMessage = "We were unable to save your changes as a newer version of this document is available online.\n\nPlease update to the latest version by selecting \"Review & Merger\" and then try to save the document again.";
                                                        if (!String.IsNullOrEmpty(loDocument.mobjProperties.LastModifiedBy))
                                                        {
                                                            lstrMessage = String.Format("This document has been last updated by {0}. Please click on \"Review & Merge\" to accept the {0}'s changes and then save the document again.", loDocument.mobjProperties.LastModifiedBy);
                                                        }
                                                        loDocument.DisplayPopup(lstrMessage, WindowStartupLocation.CenterOwner, 0, 0, "Updates");               
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        // isChecked is read again after FillTaskpaneData and
                                                        // InitializeRibbonTab; if it is now false, the file
                                                        // is uploaded as an unlocked document.
                                                        if (!CurrentDocument.mobjProperties.isChecked)
                                                        {
                                                            mobjBackgroundWorker = new BackgroundWorker();
                                                            mblnIsSaveClick = false;
                                                            // pblnSaveAsUI is always false by this point because
                                                            // the Save As case returned earlier, so the upload
                                                            // request is always sent.
                                                            if (!pblnSaveAsUI)
                                                            {
                                                                loDocument.SendFileUploadRequest(loDocument.mobjProperties.ID, loDocument.mobjProperties.LocalFileURL, loDocument.mobjProperties.FileName, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.VersionNo);
                                                            }
                                                            loDocument.mobjProperties.isOpenAfterMerge = false;
                                                            loDocument.removeFromDraftsAndRecent();                                                      
                                                            return;
                                                        }
                                                        else
                                                        {
                                                            // Still locked by another user: the message offers
                                                            // to keep the changes as a draft. Only a "YES"
                                                            // result, compared in upper case, saves the draft.
                                                            if (CurrentDocument.mobjProperties.isChecked && CurrentDocument.mobjProperties.CheckedOutUser != null)
                                                            {
                                                                if (CurrentDocument.mobjProperties.CheckedOutUser.id != 0)
                                                                {
                                                                    if (CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != CurrentDocument.mobjProperties.objSite.ID)
                                                                    {
                                                                        String lstrMessage = String.Format("This file is currently locked by {0}. You will not be able to save it now." + "\n\nWe recommend you to Save it as Draft and Merge your changes later.", CurrentDocument.mobjProperties.CheckedOutUser.name);
                                                                        SeldaTra.ConnectorHelper.ShowMessage(lstrMessage, "Unable to Save", "DraftCancel", "Question", null, "", false, false);
                                                                        // The draft save mirrors the ribbon's save-local
                                                                        // button, which is why its log text refers to that
                                                                        // handler.
                                                                        if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES" && mobjApplicationType == ApplicationType.Word)
                                                                        {
                                                                            WordApplication lobjApplication = this;
                                                                            if (lobjApplication != null)
                                                                            {
                                                                                Helper.WriteToLogFile("WordRibbon.cs-  btnSaveLocal_Click start", LoggingLevel.Info, null, false);
                                                                                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                                                                                Office_App_Word.Dialog loDialog = null;
                                                                                try
                                                                                {
                                                                                    // The nested Save raises this handler again. With
                                                                                    // mblnIsSaveRibbonClicked set, that inner call only
                                                                                    // clears the flag, so no upload starts from inside
                                                                                    // the draft save.
                                                                                    if (CurrentDocument.mblnIsServerDocument)
                                                                                    {
                                                                                        CurrentDocument.mblnIsSaveRibbonClicked = true;
                                                                                        mblnIsSaveLocalClicked = true;
                                                                                        WordApplicationObject.ActiveDocument.Save();
                                                                                        CurrentDocument.mblnIsSaveRibbonClicked = false;
                                                                                        mblnIsSaveLocalClicked = false;

                                                                                        // IsSaveToDrafts is set before both lists are
                                                                                        // written so the recent and drafts entries record
                                                                                        // the draft state.
                                                                                        loDocument.mobjProperties.IsSaveToDrafts = true;
                                                                                        RecentFileList loRecentList = new RecentFileList(loDocument.GetDocumentType());
                                                                                        loRecentList.AddRecentFiles(loDocument.mobjProperties.ID, loDocument.mobjProperties.FileName, loDocument.mobjProperties.LocalFileURL, loDocument.mobjProperties.ShortURL, loDocument.mobjProperties.MLink, loDocument.mobjProperties.FeedMLink, loDocument.mobjProperties.VersionNo,
                                                                                            loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.objSite.Name, loDocument.mobjProperties.LastFolderPath, loDocument.mobjProperties.LastModifiedBy, loDocument.mobjProperties.LastModifiedOn, loDocument.mobjProperties.Description, loDocument.mobjProperties.FileName, loDocument.mobjProperties.UpdatedAt,
                                                                                            loDocument.mobjProperties.objSite.URL, loDocument.mobjProperties.Isonline, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.IsNewVersionAvailable, loDocument.mobjProperties.IsSaveToDrafts);

                                                                                        DraftsList loListDraft = new DraftsList();
                                                                                        bool blnisSuccess = loListDraft.AddDraftsFile(loDocument.mobjProperties.ID, loDocument.mobjProperties.FileName, loDocument.mobjProperties.LocalFileURL, loDocument.mobjProperties.ShortURL, loDocument.mobjProperties.MLink, loDocument.mobjProperties.FeedMLink, loDocument.mobjProperties.VersionNo,
                                                                                            loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.objSite.Name, loDocument.mobjProperties.LastFolderPath, loDocument.mobjProperties.LastModifiedBy, loDocument.mobjProperties.LastModifiedOn, loDocument.mobjProperties.Description,
                                                                                            loDocument.mobjProperties.FileName, loDocument.mobjProperties.UpdatedAt, loDocument.mobjProperties.objSite.URL, loDocument.mobjProperties.Isonline, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.IsNewVersionAvailable, loDocument.mobjProperties.IsSaveToDrafts);

                                                                                        if (blnisSuccess)
                                                                                        {
                                                                                            CurrentDocument.DisplayTaskbarPopUp("Draft saved", "", false, false);
                                                                                        }
                                                                                        CurrentRibbon.Invalidate();
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // An empty Path means the document was never saved,
                                                                                        // so Word's Save As dialog is shown; otherwise it is
                                                                                        // saved in place and the full name is shown in a
                                                                                        // confirmation.
                                                                                        if( lobjApplication.WordApplicationObject.ActiveDocument.Path == string.Empty)
                                                                                        { 
                                                                                        loDialog = lobjApplication.WordApplicationObject.Dialogs[Office_App_Word.WdWordDialog.wdDialogFileSaveAs];
                                                                                        object loObj = System.Reflection.Missing.Value;
                                                                                        loDialog.Show(ref loObj);
                                                                                    }
                                                                                        else
                                                                                        {
                                                                                            lobjApplication.WordApplicationObject.ActiveDocument.Save();
                                                                                            SaveLocalMessageScreen pobjLocalMessage = new SaveLocalMessageScreen(lobjApplication.WordApplicationObject.ActiveDocument.FullName);
                                                                                            pobjLocalMessage.ShowDialog();
                                                                                        }
                                                                                    }
                                                                                }
                                                                                catch (Exception e)
                                                                                {
                                                                                    Helper.WriteToLogFile("WordRibbon.cs-  btnSaveLocal_Click " + e.Message + ": :" + e.StackTrace, LoggingLevel.Exception, null, true);
                                                                                }
                                                                                finally
                                                                                {
                                                                                    // Runs in the finally block, so the cursor and
                                                                                    // ribbon are restored even when the draft save
                                                                                    // throws.
                                                                                    CurrentRibbon.InvalidateControl("btnSaveLocal");
                                                                                    CurrentRibbon.Invalidate();
                                                                                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
                                                                                    Helper.WriteToLogFile("WordRibbon.cs-  btnSaveLocal_Click end", LoggingLevel.Info, null, false);
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // The lock belongs to the site user, so the upload
                                                                        // goes ahead.
                                                                        mobjBackgroundWorker = new BackgroundWorker();
                                                                        mblnIsSaveClick = false;
                                                                        if (!pblnSaveAsUI)
                                                                        {
                                                                            loDocument.SendFileUploadRequest(loDocument.mobjProperties.ID, loDocument.mobjProperties.LocalFileURL, loDocument.mobjProperties.FileName, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.VersionNo);
                                                                        }
                                                                        loDocument.mobjProperties.isOpenAfterMerge = false;
                                                                        loDocument.removeFromDraftsAndRecent();
                                                                        return;
                                                                    }
                                                                }
                                                            }
                                                            // Reached after the locked-by-other message whatever
                                                            // the answer; pblnCancel is untouched, so Word still
                                                            // saves locally.
                                                            return;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Checked out by this user: a newer server version
                                                    // still blocks the upload; otherwise the file is
                                                    // uploaded.
                                                    if (loDocument.mobjProperties.IsNewVersionAvailable)
                                                    {
                                                        String lstrMessage = "We were unable to save your changes as a newer version of this document is available online.\n\nPlease update to the latest version by selecting \"Review & Merger\" and then try to save the document again.";
                                                        if (!String.IsNullOrEmpty(loDocument.mobjProperties.LastModifiedBy))
                                                        {
                                                            lstrMessage = String.Format("This document has been last updated by {0}. Please click on \"Review & Merge\" to accept the {0}'s changes and then save the document again.", loDocument.mobjProperties.LastModifiedBy);
                                                        }
                                                        loDocument.DisplayPopup(lstrMessage, WindowStartupLocation.CenterOwner, 0, 0, "Updates");
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        mobjBackgroundWorker = new BackgroundWorker();
                                                        mblnIsSaveClick = false;
                                                        if (!pblnSaveAsUI)
                                                        {
                                                            loDocument.SendFileUploadRequest(loDocument.mobjProperties.ID, loDocument.mobjProperties.LocalFileURL, loDocument.mobjProperties.FileName, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.VersionNo);
                                                        }
                                                        loDocument.mobjProperties.isOpenAfterMerge = false;
                                                        loDocument.removeFromDraftsAndRecent();
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Not checked out: same refresh, version check and upload
                                        // as the locked-by-other case, with no lock test.
                                        CurrentDocument.FillTaskpaneData();
                                        InitializeRibbonTab("FenroDor", true);
                                        if (loDocument.mobjProperties.IsNewVersionAvailable)
                                        {
                                            String lstrMessage = "We were unable to save your changes as a newer version of this document is available online.\n\nPlease update to the latest version by selecting \"Review & Merger\" and then try to save the document again.";
                                            if (!String.IsNullOrEmpty(loDocument.mobjProperties.LastModifiedBy))
                                            {
                                                lstrMessage = String.Format("This document has been last updated by {0}. Please click on \"Review & Merge\" to accept the {0}'s changes and then save the document again.", loDocument.mobjProperties.LastModifiedBy);
                                            }
                                            loDocument.DisplayPopup(lstrMessage, WindowStartupLocation.CenterOwner, 0, 0, "Updates");
                                            return;
                                        }
                                        else
                                        {
                                            mobjBackgroundWorker = new BackgroundWorker();
                                            mblnIsSaveClick = false;
                                            if (!pblnSaveAsUI)
                                            {
                                                loDocument.SendFileUploadRequest(loDocument.mobjProperties.ID, loDocument.mobjProperties.LocalFileURL, loDocument.mobjProperties.FileName, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.VersionNo);
                                            }
                                            loDocument.mobjProperties.isOpenAfterMerge = false;
                                            loDocument.removeFromDraftsAndRecent();
                                        }
                                    }
                                }
                                else
                                {
                                    // A server document that is not online is listed in the recent
                                    // and drafts lists instead of being uploaded. mobjProperties
                                    // is dereferenced here, so a null value ends in the outer
                                    // catch, which logs it and lets Word save.
                                    RecentFileList loRecentList = new RecentFileList(loDocument.GetDocumentType());
                                    loRecentList.AddRecentFiles(loDocument.mobjProperties.ID, loDocument.mobjProperties.FileName, loDocument.mobjProperties.LocalFileURL, loDocument.mobjProperties.ShortURL, loDocument.mobjProperties.MLink, loDocument.mobjProperties.FeedMLink, loDocument.mobjProperties.VersionNo,
                                                                loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.objSite.Name, loDocument.mobjProperties.LastFolderPath, loDocument.mobjProperties.LastModifiedBy, loDocument.mobjProperties.LastModifiedOn, loDocument.mobjProperties.Description, loDocument.mobjProperties.FileName, loDocument.mobjProperties.UpdatedAt,
                                                                loDocument.mobjProperties.objSite.URL, loDocument.mobjProperties.Isonline, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.IsNewVersionAvailable, loDocument.mobjProperties.IsSaveToDrafts);

                                    DraftsList loListDraft = new DraftsList();
                                    bool blnisSuccess = loListDraft.AddDraftsFile(loDocument.mobjProperties.ID, loDocument.mobjProperties.FileName, loDocument.mobjProperties.LocalFileURL, loDocument.mobjProperties.ShortURL, loDocument.mobjProperties.MLink, loDocument.mobjProperties.FeedMLink, loDocument.mobjProperties.VersionNo,
                                                                loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.objSite.Name, loDocument.mobjProperties.LastFolderPath, loDocument.mobjProperties.LastModifiedBy, loDocument.mobjProperties.LastModifiedOn, loDocument.mobjProperties.Description,
                                                                loDocument.mobjProperties.FileName, loDocument.mobjProperties.UpdatedAt, loDocument.mobjProperties.objSite.URL, loDocument.mobjProperties.Isonline, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.IsNewVersionAvailable, loDocument.mobjProperties.IsSaveToDrafts);
                                    if (CurrentRibbon != null)
                                    {
                                        CurrentRibbon.Invalidate();
                                    }
                                }
                            }
                            else
                            {
                                // Clears the flag set by the add-in's own save, so the next user
                                // save goes through the checks again.
                                loDocument.mblnIsSaveRibbonClicked = false;
                            }
                        }
                        else if (loDocument.mobjProperties != null && loDocument.mobjProperties.Isonline && !mblnIsSaveLocalClicked)
                        {
                            // Offline or not in online mode: the warning says the changes stay
                            // local. It is suppressed while mblnIsSaveLocalClicked is set by the
                            // add-in's own local save.
                            SeldaTra.ConnectorHelper.ShowMessage(Helper.GetOfflineMessage(pobjWordDocument.Name, pobjWordDocument.Path), "Offline Mode", "OK", "Exclamation", null, "", false, false);
                            if (CurrentRibbon != null)
                            {
                                CurrentRibbon.Invalidate();
                            }
                        }
                    }
                }
                // Every non-returning path ends with a ribbon refresh.
                if (CurrentRibbon != null)
                {
                    CurrentRibbon.Invalidate();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjWordApplicationObject_DocumentBeforeSave " + e.Message + "::" + e.StackTrace, LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Clears the stored error data and closes the error window if one exists, then starts
        /// DownloadAndMerge(false, true) for the current document.
        /// </summary>
        public void MergeButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if(mobjErrorMessageWindow!=null)
            {
                CurrentDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            CurrentDocument.DownloadAndMerge(false, true);
        }
        #endregion

        #region "Event Handles"

        /// <summary>
        /// A new blank document is registered as local and gets its timer job. Indexing the map
        /// throws if AddDocument failed to add it; the catch logs that, and the finally refreshes
        /// the save buttons regardless.
        /// </summary>
        private void mobjAppEvents_NewDocument(Microsoft.Office.Interop.Word.Document pobjWordDoc)
        {
            
            try
            {
                DeleteTempFolder();
                AddDocument(pobjWordDoc, false, false, pobjWordDoc.Path, null);
                // AddDocument only adds an entry, so the timer is started separately.
                mobjDocuments[pobjWordDoc].StartTimerJob();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjAppEvents_NewDocument " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Exception, null, true);
            }
            finally
            {
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
        }

        /// <summary>
        /// Runs for every document Word opens. While Open is running (mblnIsOpenCalled set), only
        /// the temp folder is cleared and the save buttons refreshed. Otherwise sync-folder files,
        /// recent-list files and web checkouts are rerouted, and anything left is registered as a
        /// local document.
        /// </summary>
        private void mobjWordApplication_DocumentOpen(Microsoft.Office.Interop.Word.Document pobjWordDoc)
        {
            bool blnIsWFSCheckout = false;
            try
            {
                DeleteTempFolder();

                

                string filePath = pobjWordDoc.FullName;
                if(filePath.Contains("https://") && filePath.Contains("open_from_web=true"))
                {
                    blnIsWFSCheckout = true;
                }

                // Open sets this flag before calling Documents.Open and registers the document
                // itself.
                if (!mblnIsOpenCalled)
                {

                    DocumentConfiguration configData = new DocumentConfiguration();
                    SeldaTra.Document docObj = configData.GetDocumentDetails();
                    if (docObj != null)
                    {
                        if (docObj.syncDonwloadFolder != null && docObj.syncDonwloadFolder != string.Empty)
                        {
                            // The sync root is the configured download folder with a trailing
                            // backslash trimmed and "\FenroDorSync\" appended, so "D:\Sync\"
                            // gives "D:\Sync\FenroDorSync\".
                            SeldaTra.Constants.FENRODORSYNCFOLDERPATH = docObj.syncDonwloadFolder.TrimEnd('\\') + @"\FenroDorSync\";
                        }
                    }
                    // With sync enabled and the file under the sync root, the file is opened
                    // through OpenSyncDocument with the first configured site. On success the Word
                    // copy is closed unsaved and the handler returns; on failure the document
                    // falls through to normal registration.
                    if (docObj != null && docObj.isFenroDorSyncEnabled && filePath.StartsWith(SeldaTra.Constants.FENRODORSYNCFOLDERPATH))
                    {
                        FenroDorSites objManagoApps = new FenroDorSites();
                        SiteOffice selectedSite = null;
                        // The loop stops at the first site, so only that site is ever used.
                        foreach (SiteOffice site in objManagoApps.Sites)
                        {
                            selectedSite = site;
                            break;
                        }
                        if (selectedSite != null)
                        {
                            OpenSyncDocument syncDoc = new OpenSyncDocument(filePath, selectedSite);
                            if (syncDoc.StartOpenSyncDocProcess())
                            {
                                pobjWordDoc.Close(false);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // A file found in Word's recent list is matched to a site by URL, trimmed
                        // and compared in upper case; when no site matches, the document falls
                        // through to normal registration.
                        RecentFileList loRecentObject = new RecentFileList("Word");
                        SeldaTra.RecentFile objRecentFile = new SeldaTra.RecentFile();
                        objRecentFile = loRecentObject.GetRecentFile(pobjWordDoc.FullName);
                        if (objRecentFile != null)
                        {
                            FenroDorSites objManagoApps = new FenroDorSites();
                            SiteOffice selectedSite = null;
                            foreach (SiteOffice site in objManagoApps.Sites)
                            {
                                // The site whose URL matches the recent entry is the one handed on
                                // to the reopen below.
                                if (site.URL.Trim().ToUpper() == objRecentFile.SiteURL.Trim().ToUpper())
                                {
                                    selectedSite = site;
                                    break;
                                }
                            }
                            if (selectedSite != null)
                            {
                                ThreadStart childRef = null;
                                DocumentProperties lobjProperties = new DocumentProperties(objRecentFile.ID, objRecentFile.FileName, objRecentFile.LocalFileURL, objRecentFile.ShortURL, objRecentFile.MLink, objRecentFile.FeedMLink, objRecentFile.VersionNo,
                                    objRecentFile.LastFolderID, selectedSite, objRecentFile.LastFolderPath, objRecentFile.LastModifiedBy, objRecentFile.LastModifiedOn, objRecentFile.Description, objRecentFile.UpdatedAt, objRecentFile.Isonlinemode, objRecentFile.FileDestiPath, objRecentFile.IsNewVersionAvailable, objRecentFile.IsSaveToDrafts, string.Empty, false);
                                // An entry carrying one of the three open-origin markers is
                                // rewritten with "LastFolderPath" and saved back to the recent
                                // list. The Word copy is then closed and the file reopened through
                                // Open with the recent properties.
                                if (lobjProperties.LastFolderPath == "OpenFromFenroDor" || lobjProperties.LastFolderPath == "OpenFromSync" || lobjProperties.LastFolderPath == "OpenFromRecent")
                                {
                                    lobjProperties.LastFolderPath = "LastFolderPath";
                                    loRecentObject.AddRecentFiles(lobjProperties.ID, lobjProperties.FileName, lobjProperties.LocalFileURL, lobjProperties.ShortURL, lobjProperties.MLink, lobjProperties.FeedMLink, lobjProperties.VersionNo,
                                    lobjProperties.LastFolderID, lobjProperties.objSite.Name, lobjProperties.LastFolderPath, lobjProperties.LastModifiedBy, lobjProperties.LastModifiedOn, lobjProperties.Description, lobjProperties.FileName,
                                    lobjProperties.UpdatedAt, lobjProperties.objSite.URL, lobjProperties.Isonline, lobjProperties.FileDestiPath, lobjProperties.IsNewVersionAvailable, lobjProperties.IsSaveToDrafts);
                                    BackgroundWorker lobjBackgroundWorker = new BackgroundWorker();
                                    mobjProgressBarWindow = new ProgressBarWindow(false);
                                    mobjProgressBarWindow.ProgressBar.Maximum = 100;
                                    mobjProgressBarWindow.btnCancel.Visibility = System.Windows.Visibility.Hidden;
                                    lobjBackgroundWorker.WorkerSupportsCancellation = true;
                                    lobjBackgroundWorker.WorkerReportsProgress = true;
                                    lobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(lobjBackgroundWorker1_ProgressChanged);
                                    mobjProgressBarWindow.ProgressBarFileName.Text = "Please Wait.. " + '"' + lobjProperties.FileName + '"';
                                    mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
                                    if (childRef == null)
                                    {
                                        // The close and reopen are marshalled to the dispatcher
                                        // captured at construction, because Word and the progress
                                        // window are used from that thread. The one-second pause
                                        // separates closing the copy from reopening the file.
                                        childRef = () =>
                                        {
                                            try
                                            {
                                                currentDispatcher.Invoke(() =>
                                                {
                                                    mobjProgressBarWindow.IsCloseEnable = true;
                                                    mobjProgressBarWindow.Close();
                                                    pobjWordDoc.Close(false);
                                                    Thread.Sleep(1000);
                                                    Open(lobjProperties.LocalFileURL, lobjProperties);
                                                });
                                            }
                                            catch (Exception ex)
                                            {
                                                Helper.WriteToLogFile("OpenFromFenroDor Thread " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Exception, null, true);
                                            }
                                        };
                                    }
                                    Thread childThread = new Thread(childRef);
                                    // The reopen thread runs as a single-threaded apartment.
                                    childThread.SetApartmentState(ApartmentState.STA);
                                    childThread.Start();
                                }
                                else
                                {
                                    // Otherwise the drafts list is checked by ID. A hit closes the
                                    // Word copy, reopens the stored local file through Open and
                                    // updates the recent entry.
                                    bool blnisExists = false;
                                    DraftsList lobjLocalDraft = new DraftsList();
                                    if (lobjLocalDraft != null)
                                    {
                                        int index = -1;
                                        // IsIDExists leaves index at -1 when the ID is absent and
                                        // sets it to the entry's position when found.
                                        lobjLocalDraft.IsIDExists(lobjProperties.ID,ref index);
                                        if(index>-1)
                                        {
                                            blnisExists = true;
                                            pobjWordDoc.Close(false);
                                            Thread.Sleep(1000);
                                            Open(lobjProperties.LocalFileURL, lobjProperties);
                                            lobjProperties.LastFolderPath = "LastFolderPath";
                                            loRecentObject.AddRecentFiles(lobjProperties.ID, lobjProperties.FileName, lobjProperties.LocalFileURL, lobjProperties.ShortURL, lobjProperties.MLink, lobjProperties.FeedMLink, lobjProperties.VersionNo,
                                            lobjProperties.LastFolderID, lobjProperties.objSite.Name, lobjProperties.LastFolderPath, lobjProperties.LastModifiedBy, lobjProperties.LastModifiedOn, lobjProperties.Description, lobjProperties.FileName,
                                            lobjProperties.UpdatedAt, lobjProperties.objSite.URL, lobjProperties.Isonline, lobjProperties.FileDestiPath, lobjProperties.IsNewVersionAvailable, lobjProperties.IsSaveToDrafts);
                                        }
                                        
                                    }
                                    // No draft: the file is reopened through the sync process from
                                    // its server destination, using the first configured site. The
                                    // Word copy is closed first, and the handler returns on
                                    // success.
                                    if (!blnisExists)
                                    {
                                        FenroDorSites objManagoApps1 = new FenroDorSites();
                                        SiteOffice selectedSite1 = null;
                                        foreach (SiteOffice site in objManagoApps1.Sites)
                                        {
                                            selectedSite1 = site;
                                            break;
                                        }
                                        if (selectedSite1 != null)
                                        {
                                            // The " > " separators become slashes, so "Docs >
                                            // Reports" gives "Docs/Reports"; with no extension the
                                            // file name is appended, giving
                                            // "Docs/Reports/Plan.docx".
                                            string lstrDestFilePath = lobjProperties.FileDestiPath;
                                            if (lstrDestFilePath.Contains(" > "))
                                            {
                                                lstrDestFilePath = lstrDestFilePath.Replace(" > ", "/");
                                            }
                                            // The dot is trimmed, so a path ending in ".docx"
                                            // yields "docx"; an empty result means the path names
                                            // a folder.
                                            string ext = System.IO.Path.GetExtension(lstrDestFilePath).TrimStart('.');
                                            if (string.IsNullOrEmpty(ext))
                                            { 
                                                lstrDestFilePath = lstrDestFilePath + "/" + lobjProperties.FileName;
                                            }
                                            OpenSyncDocument syncDoc1 = new OpenSyncDocument(lstrDestFilePath, selectedSite1);
                                            syncDoc1.openFromRecentTab = true;
                                            pobjWordDoc.Close(false);
                                            Thread.Sleep(1000);
                                            if (syncDoc1.StartOpenSyncDocProcess())
                                            {
                                                return;
                                            }
                                        }
                                    }
                                    
                                }                                
                            }
                        }
                    }



                    // The inherited mblnIsServerDocument is normally false here, so the document
                    // is registered as local with a timer job. When it is set, only the ribbon tab
                    // is initialised.
                    if (!mblnIsServerDocument && !blnIsWFSCheckout)
                    {
                        AddDocument(pobjWordDoc, false, false, pobjWordDoc.Path, null);
                        mobjDocuments[pobjWordDoc].StartTimerJob();
                    }
                    else if (!blnIsWFSCheckout)
                    {
                        InitializeRibbonTab("FenroDor", true);
                    }
                    // The local dispatcher is passed along so OpenServerDocument can register the
                    // document back on this thread after its background work.
                    if (blnIsWFSCheckout)
                    {
                        Dispatcher currentDispatcher = Dispatcher.CurrentDispatcher;
                        ThreadStart childref = () =>
                        {
                            OpenServerDocument(pobjWordDoc, currentDispatcher);
                        };
                        Thread childThread = new Thread(childref);
                        childThread.Start();

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjWordApplication_DocumentOpen " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Exception, null, true);
            }
            finally
            {
                if (CurrentRibbon != null)
                {
                    CurrentRibbon.InvalidateControl("btnSaveandPublish");
                    CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    CurrentRibbon.InvalidateControl("btnSaveAs");
                    CurrentRibbon.InvalidateControl("btnSaveLocal");
                }
            }
        }

        /// <summary>
        /// Starts the file through Helper.StartProcess on its own MTA thread so the caller does not
        /// wait; failures are only logged.
        /// </summary>
        private void LaunchFile(string fileURL)
        {
            Thread thread = new Thread(delegate ()
            {
                try
                {

                    Helper.StartProcess(fileURL, "");
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("LaunchFile " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Exception, null, true);
                }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.MTA);
            thread.Start();
        }

        /// <summary>
        /// Progress arrives on the worker's thread, so the window update is marshalled to
        /// currentDispatcher with the "Downloaded " prefix.
        /// </summary>
        void lobjBackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            long[] llngarrProgressdata = e.UserState as long[];
            int lintProgressValue = Convert.ToInt32(e.ProgressPercentage.ToString());
            currentDispatcher.Invoke(() =>
            {
                OfficeApplication.SetProgressBarStatus("Downloaded ", mobjProgressBarWindow, lintProgressValue, llngarrProgressdata);
            });
        }

        /// <summary>
        /// Background step for a web checkout. It finds the first site whose URL appears in the
        /// document's full name, works out a local file path, saves the web document there, and
        /// queues registration back on the caller's dispatcher. Server documents already in the
        /// recent list are instead reopened from their local copy.
        /// </summary>
        void OpenServerDocument(Microsoft.Office.Interop.Word.Document pobjWordDoc, Dispatcher pobjCurrentDispatcher)
        {
            try
            {
                // One-second pause before the site lookup.
                Thread.Sleep(1000);
                FenroDorSites objManagoApps = new FenroDorSites();
                List<SiteOffice> loSites = objManagoApps.SiteDetails();
                if (loSites.Count > 0)
                {
                    foreach (SiteOffice site in loSites)
                    {
                        string url = pobjWordDoc.FullName;
                        if (url.Contains(site.URL))
                        {
                            string lstrLatestLocalName = string.Empty, lstrIsEncryption = string.Empty, lstrId = string.Empty, lstrFolderName = string.Empty, lstrParentURL = string.Empty;
                            // Without "coauthor=office" in the name, the document is a repository
                            // file and gets a new folder named by the current time down to
                            // milliseconds (17 digits). With it, the document is a server document
                            // whose ID, local name and folder come from the name.
                            if (!pobjWordDoc.FullName.Contains("coauthor=office"))
                            {
                                mblnIsServerDocument = false;
                                DateTime loDate = DateTime.Now;
                                // The timestamp folder keeps each checkout in its own directory.
                                lstrFolderName = loDate.ToString("yyyyMMddHHmmssfff");
                                GetRepositoryDetails(site, pobjWordDoc.FullName, out lstrParentURL, out lstrLatestLocalName, out lstrIsEncryption);
                            }
                            else
                            {
                                mblnIsServerDocument = true;
                                GetFenroDorDetails(pobjWordDoc.FullName, out lstrId, out lstrLatestLocalName, out lstrFolderName);
                            }
                            string lstrLocalFile;
                            if (mblnIsServerDocument)
                            {
                                SeldaTra.RecentFile file = GetRecentFile("WORD", lstrId);
                                // A non-empty ID means the document is already in the recent list:
                                // its local copy is opened visible and activated, and the web copy
                                // is closed.
                                if (file.ID != string.Empty)
                                {
                                    if (mobjWordApplication != null)
                                    {
                                        // loFalse sets ReadOnly and AddToRecentFiles to false, the
                                        // same positions as in Open. Visible is set to true.
                                        object loMissing = System.Reflection.Missing.Value; object loFalse = false;
                                        object loVisible = true;
                                        object lobjFile = file.LocalFileURL;
                                        Microsoft.Office.Interop.Word.Document loDoc = mobjWordApplication.Documents.Open(ref lobjFile, ref loMissing, ref loFalse, ref loFalse,
                                               ref loMissing, ref loMissing, ref loMissing, ref loMissing, ref loMissing,
                                               ref loMissing, ref loMissing, ref loVisible, ref loMissing, ref loMissing,
                                               ref loMissing, ref loMissing);
                                            // The local copy is activated before the web copy
                                            // closes, so Word keeps a window in front.
                                            loDoc.Application.Activate();
                                        pobjWordDoc.Close();

                                    }
                                    
                                    return;
                                }
                            }
                            // Local path = site and folder directory + "\" + local name, where the
                            // folder is the timestamp or the server-provided folder.
                            lstrLocalFile = Helper.GetDirectoryPath(site.Name, lstrFolderName) + "\\" + lstrLatestLocalName;
                            // Only ID, names, local path and site are known at this point;
                            // Isonline is set true and the remaining text fields are empty.
                            DocumentProperties lobjProperties = new DocumentProperties(lstrId, lstrLatestLocalName, lstrLocalFile, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, site, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                                true, string.Empty, false,false,string.Empty,false);
                            lobjProperties.ParentURL = lstrParentURL;
                            lobjProperties.repositoryID = site.GetRepositoryType(lstrIsEncryption);

                            if (mblnIsServerDocument)
                            {
                                AddToRecentList("WORD", site.URL, site.Name, lstrLocalFile, lstrId, lstrLatestLocalName, true, string.Empty,false,false);
                            }
                            // Any existing file at the target is deleted first so SaveAs writes a
                            // fresh copy; delete errors are ignored.
                            if (System.IO.File.Exists(lstrLocalFile))
                            {
                                try
                                {
                                    System.IO.File.Delete(lstrLocalFile);
                                }
                                catch (Exception ex) { }
                            }

                            pobjWordDoc.SaveAs(lstrLocalFile);
                            pobjWordDoc.Activate();
                            // Registration runs through BeginInvoke on the caller's dispatcher.
                            // The shared mblnIsServerDocument carries the server/repository choice
                            // into the callback, which resets it to false after AddDocument.
                            pobjCurrentDispatcher.BeginInvoke(new UpdaterDelegate(() =>
                            {
                                AddDocument(pobjWordDoc, mblnIsServerDocument, false, pobjWordDoc.Path, lobjProperties);
                                mblnIsServerDocument = false;
                                mobjDocuments[pobjWordDoc].StartCoAuthorSession(false);
                                try
                                {
                                    InitializeRibbonTab("FenroDor", true);
                                    if (CurrentRibbon != null)
                                    {
                                        CurrentRibbon.Invalidate();
                                    }
                                }
                                catch { }
                            }));

                            // Only the first matching site is processed.
                            break;
                        }
                    }
                }
            }
            catch (Exception exe)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  OpenServerDocument " + exe.Message + "::" + exe.StackTrace, LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Lets Open run ActivateNewDocument through delegate BeginInvoke on a thread-pool thread
        /// instead of waiting for it.
        /// </summary>
        private delegate void ActivateNewDocumentDelegate(Office_App_Word.Document document);

        #endregion

        #region "Properties"

        /// <summary>
        /// The application wrapper is this object itself.
        /// </summary>
        public override OfficeApplication Application
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// Returns the wrapper of Word's active document, or null when that document is not
        /// registered. Word raises an error for ActiveDocument when no document is open; that and
        /// any other exception also end in null.
        /// </summary>
        public override OfficeDocument CurrentDocument
        {
            get
            {
                try
                {
                    if (mobjDocuments.ContainsKey(mobjWordApplication.ActiveDocument))
                    {
                        return mobjDocuments[mobjWordApplication.ActiveDocument];
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception e)
                {
                    // The message text is compared after trimming and upper-casing.
                    if (e.Message.ToString().Trim().ToUpper() == "THIS COMMAND IS NOT AVAILABLE BECAUSE NO DOCUMENT IS OPEN.")
                    {
                        return null;
                    }
                }
                return null;
            }
        }
        public long InitialTimeStamp
        {
            get;
            set;
        }
        /// <summary>
        /// Exposes the host Word application to ribbon and document code.
        /// </summary>
        public Microsoft.Office.Interop.Word.Application WordApplicationObject
        {
            get
            {
                return mobjWordApplication;
            }
        }

        #endregion

        #region "Methods"
        /// <summary>
        /// Opens a file in Word for the given properties. It refuses a second copy of an already
        /// registered path and closes an empty untitled document. The file opens hidden, is
        /// registered, and is made visible by ActivateNewDocument on a background thread. The flags
        /// set before Documents.Open keep DocumentOpen from handling the same document.
        /// </summary>
        public override void Open(String pstrFileURL, DocumentProperties pobjProperties, bool IsReview = false)
        {
            object loMissing = System.Reflection.Missing.Value;
            object loFalse = false;
            object loFileName = pstrFileURL;
            Microsoft.Office.Interop.Word.Document document = null;
            UpdaterDelegate mddChange = null;
            try
            {
                if (mobjDocuments != null)
                {
                    // On a recent-list reopen, a registered entry with the same path is dropped
                    // first, otherwise the duplicate check below would block the reopen. If
                    // several match, only the last one found is removed.
                    if (mblnIsFileFromRecentList)
                    {
                        Microsoft.Office.Interop.Word.Document lobjDocument = null;
                        foreach (Microsoft.Office.Interop.Word.Document word in mobjDocuments.Keys)
                        {
                            try
                            {
                                // Paths are compared trimmed and in upper case; an error while
                                // reading an entry's FullName is logged and that entry skipped.
                                if (pstrFileURL.Trim().ToUpper() == word.FullName.Trim().ToUpper())
                                {
                                    lobjDocument = word;
                                }
                            }
                            catch (Exception e)
                            {
                                Helper.WriteToLogFile("OfficeApplication.cs-  Open " + e.Message + "::" + e.StackTrace, LoggingLevel.Info, null, false);
                            }
                        }

                        if (lobjDocument != null)
                        {
                            mobjDocuments.Remove(lobjDocument);
                        }
                    }

                    // Any registered document still at the same path blocks the open with an error
                    // dialog, and the method returns.
                    foreach (Microsoft.Office.Interop.Word.Document word in mobjDocuments.Keys)
                    {
                        try
                        {
                            if (pstrFileURL.Trim().ToUpper() == word.FullName.Trim().ToUpper())
                            {
                                ErrorMessageWindow loErrorMessageWindow = new ErrorMessageWindow();
                                Helper.CreateModalDialog(loErrorMessageWindow);
                                loErrorMessageWindow.ErrorMessage = "The document with the name '" + word.Name + "' is already open. You cannot open two documents with the same name from the same location. To open the document either close the document that's currently open, or change the location of the document.";
                                loErrorMessageWindow.Title = "Error";
                                loErrorMessageWindow.SetImageProperty("ERROR");
                                loErrorMessageWindow.ShowDialog();
                                return;
                            }
                        }
                        catch (Exception e)
                        {
                            Helper.WriteToLogFile("OfficeApplication.cs-  Open " + e.Message + "::" + e.StackTrace, LoggingLevel.Info, null, false);
                        }
                    }
                }

                Dispatcher currentDispatcher = Dispatcher.CurrentDispatcher;
                if (mddChange == null)
                {
                    // Queued on the dispatcher rather than run inline.
                    mddChange = () => {
                    

                    try
                    {
                        if (CurrentDocument != null)
                        {
                            WordDocument currentDoc = CurrentDocument as WordDocument;
                            if (currentDoc != null)
                            {
                                    // A saved current document whose name has no dot is an
                                    // untouched new document, for example "Document1" rather than
                                    // "Report.docx", so it is closed to make room.
                                    if (currentDoc.mobjDocument.Saved && !currentDoc.mobjDocument.Name.Contains('.'))
                                {
                                    currentDoc.Close();
                                }
                            }
                        }
                        else
                        {
                            // No registered current document: whatever document Word shows is
                            // closed; if none is open the error is logged.
                            if (mobjWordApplication.Application.ActiveDocument != null)
                            {
                                mobjWordApplication.Application.ActiveDocument.Close();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Helper.WriteToLogFile("OfficeApplication.cs- Open() : " + e.Message + "::" + e.StackTrace, LoggingLevel.Exception, null, true);
                    }
                };
                }
                currentDispatcher.BeginInvoke(mddChange);
                // Set before Documents.Open because Word raises DocumentOpen during that call; the
                // handler sees mblnIsOpenCalled and leaves registration to this method.
                mblnIsServerDocument = true;
                mblnIsOpenCalled = true;
                try
                {
                    try
                    {
                        // Arguments follow Documents.Open's order: ReadOnly and AddToRecentFiles
                        // are false, and Visible (the twelfth argument) is false, so the window
                        // stays hidden until ActivateDocument shows it. A failed open returns
                        // silently; the finally still resets the flags.
                        document = WordApplicationObject.Documents.Open(ref loFileName, ref loMissing, ref loFalse, ref loFalse, ref loMissing, ref loMissing, ref loMissing, ref loMissing, ref loMissing, ref loMissing, ref loMissing, ref loFalse, ref loMissing, ref loMissing, ref loMissing, ref loMissing);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // AddToRecentFiles was false, so the file is added to Word's recent files
                    // explicitly, not read-only.
                    MSWord.RecentFiles lobjRecentFile = WordApplicationObject.RecentFiles;

                    object loObject = document;
                    lobjRecentFile.Add(ref loObject, ref loFalse);
                    bool lblnIsServerDocument = false;
                   
                    // RepositoryType.None marks a server document; any repository type clears both
                    // flags. A null pobjProperties throws here and lands in the catch below, and
                    // the document is still activated afterwards.
                    if (pobjProperties.repositoryID == RepositoryType.None) { lblnIsServerDocument = true; }
                    else { lblnIsServerDocument = false; mblnIsServerDocument = false;  }

                    WordDocument loWordDocument = AddDocument(document, lblnIsServerDocument, mblnIsFileFromRecentList, pstrFileURL, pobjProperties);

                    if (lblnIsServerDocument && loWordDocument != null)
                    {
                        RecentFileList loRecentObject = new RecentFileList(loWordDocument.GetDocumentType());
                        loRecentObject.AddRecentFiles(pobjProperties.ID, pobjProperties.FileName, pobjProperties.LocalFileURL, pobjProperties.ShortURL, pobjProperties.MLink, pobjProperties.FeedMLink, pobjProperties.VersionNo,
                            pobjProperties.LastFolderID, pobjProperties.objSite.Name, pobjProperties.LastFolderPath, pobjProperties.LastModifiedBy, pobjProperties.LastModifiedOn, pobjProperties.Description, pobjProperties.FileName,
                            pobjProperties.UpdatedAt, pobjProperties.objSite.URL, pobjProperties.Isonline, pobjProperties.FileDestiPath, pobjProperties.IsNewVersionAvailable, pobjProperties.IsSaveToDrafts);
                        // Normally a co-author session starts. With the overwrite-local-version
                        // flag set, only the timer runs: an existing timer is restarted, otherwise
                        // a new timer job is created.
                        if (!Helper.mblnIsOverwriteLocalVersionRibbonClick)
                        {
                            loWordDocument.StartCoAuthorSession(false);
                        }
                        else if (loWordDocument.mobjTimer != null)
                        {
                            loWordDocument.mobjTimer.Start();
                        }
                        else
                        {
                            loWordDocument.StartTimerJob();
                        }
                    }

                    if (CurrentRibbon != null)
                    {
                        CurrentRibbon.Invalidate();
                        CurrentRibbon.InvalidateControl("tglbtnSocial");
                        CurrentRibbon.InvalidateControl("menuDashboard");
                        CurrentRibbon.InvalidateControl("menuUpdate");
                        CurrentRibbon.InvalidateControl("btnSaveandPublish");
                        CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                        CurrentRibbon.InvalidateControl("btnSaveAs");
                        CurrentRibbon.InvalidateControl("btnSaveLocal");
                    }

                }
                catch (Exception ea)
                {
                    // Two Word open errors are shown to the user in a message box; every error is
                    // logged.
                    if (ea.Message.ToString().Trim().Contains("Word cannot open the file because the file format does not match the file extension."))
                    {
                        System.Windows.MessageBox.Show(ea.Message.ToString(), "Microsoft Word", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        if (ea.Message.ToString().Trim().Contains("Word experienced an error trying to open the file."))
                        {
                            System.Windows.MessageBox.Show(ea.Message.ToString(), "Microsoft Word", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }

                    Helper.WriteToLogFile("OfficeApplication.cs -  Open " + ea.Message + "::" + ea.StackTrace, LoggingLevel.Exception, null, true);
                }

            }
            finally
            {
                // Runs on every exit, including the early returns, so DocumentOpen handles later
                // documents normally.
                mblnIsOpenCalled = false;
                mblnIsServerDocument = false;
            }
                // Reached only when the try finished without returning, so document holds the
                // opened document.
                Helper.WriteToLogFile("OfficeApplication.cs- Open() : calling ActivateNewDocument :: " + document.FullName, LoggingLevel.Info, null, false);
                ActivateNewDocumentDelegate lobjObj = new ActivateNewDocumentDelegate(ActivateNewDocument);
                // BeginInvoke lets Open return while activation retries on a thread-pool thread.
                lobjObj.BeginInvoke(document, null, null);
                Helper.WriteToLogFile("OfficeApplication.cs- Open() : end ", LoggingLevel.Info, null, false);
        }

        /// <summary>
        /// Retries ActivateDocument until the hidden window becomes visible, with half a second
        /// between attempts and no attempt limit. The ribbon tab is initialised afterwards.
        /// </summary>
        public void ActivateNewDocument(Office_App_Word.Document document)
        {
            try
            {
               
                Helper.WriteToLogFile("OfficeApplication.cs -  ActivateNewDocument() : start ", LoggingLevel.Info, null, false);
                // Each failed attempt logs an exception entry before the next try.
                do
                {
                } while (!ActivateDocument(document));
                InitializeRibbonTab("FenroDor", true);
                Helper.WriteToLogFile("OfficeApplication.cs -  ActivateNewDocument() : end ", LoggingLevel.Info, null, false);

            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  ActivateNewDocument Ex_" + e.Message + "::" + e.StackTrace, LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// One attempt to show the document's window. After a 500 ms pause it sets the window
        /// visible and returns true; any exception is logged and yields false, which makes
        /// ActivateNewDocument try again.
        /// </summary>
        private bool ActivateDocument(Office_App_Word.Document document)
        {
            try
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  ActivateDocument() : start ", LoggingLevel.Info, null, false);
                Thread.Sleep(500);
                // Reverses the Visible=false that Open passed to Documents.Open.
                document.ActiveWindow.Visible = true;
                Helper.WriteToLogFile("OfficeApplication.cs -  ActivateDocument() : end ", LoggingLevel.Info, null, false);
                return true;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  ActivateDocument Ex_" + e.Message + "::" + e.StackTrace, LoggingLevel.Exception, null, true);
            }
            return false;
        }

        /// <summary>
        /// Creates and registers a wrapper only for a document not yet in the map; server documents
        /// also get their task pane filled. Returns null for a document already registered or when
        /// construction fails, which is why callers check the result.
        /// </summary>
        public WordDocument AddDocument(Microsoft.Office.Interop.Word.Document pobjDocument, bool pblnIsServerDocument, bool pblnIsFileFromRecentList, String pstrFilePath, DocumentProperties pobjProperties)
        {
            WordDocument mobjDocument = null;
            try
            {
                // A duplicate returns null, not the existing wrapper.
                if (!mobjDocuments.ContainsKey(pobjDocument))
                {
                    mobjDocument = new WordDocument(pobjDocument, pblnIsServerDocument, pblnIsFileFromRecentList, pstrFilePath, pobjProperties,this);
                    mobjDocuments.Add(pobjDocument, mobjDocument);
                    if (pblnIsServerDocument)
                    {
                        FillTaskPaneData(mobjDocument);
                    }                    
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs-  AddDocument" + ex.Message + "::" + ex.StackTrace, LoggingLevel.Exception, null, true);
            }
            return mobjDocument;
        }

        /// <summary>
        /// Drops only the map entry; the wrapper's timer, session and socket are not touched.
        /// Removing an unregistered document does nothing.
        /// </summary>
        public void RemoveDocument(Microsoft.Office.Interop.Word.Document pobjDocument)
        {
            mobjDocuments.Remove(pobjDocument);
        }
        #endregion


    }
}
