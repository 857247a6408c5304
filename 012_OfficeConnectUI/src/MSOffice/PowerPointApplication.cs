/*
 * Keeps a dictionary that maps each PowerPoint presentation to a PowerPointDocument wrapper, and
 * drives the add-in's open, save and close behaviour from the host's application events. The
 * constructor subscribes the handlers. The new-presentation and open handlers register
 * presentations through AddDocument, and the close and save handlers drop them through
 * RemoveDocument. Open sets shared flags before calling Presentations.Open so the open handlers
 * can tell an add-in open from a user open, and clears them afterwards. Saves go to a server
 * upload, to the drafts list, or to a background-worker upload behind a modal progress window.
 * CurrentDocument maps the active presentation back to its wrapper, and most handlers use it.
 */
using SeldaTra;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace OfficeConnectUI.MSOffice
{
    public class PowerPointApplication : OfficeApplication
    {
        #region Microsoft Variables
        /// <summary>
        /// Host application object. Its events are wired in the constructor, and the handlers read
        /// and set Presentations, ActivePresentation and DisplayAlerts through it.
        /// </summary>
        public Microsoft.Office.Interop.PowerPoint.Application mobjPowerPointApplication;

        #endregion

        #region Global Variables
        /// <summary>
        /// One wrapper per registered presentation, keyed by the presentation object the host
        /// passes to its events. The activate, deactivate, close and after-open handlers ignore
        /// presentations that are not keys. The save handler instead looks its wrapper up with the
        /// indexer, which throws for an unregistered presentation, and its catch logs that.
        /// </summary>
        private Dictionary<Microsoft.Office.Interop.PowerPoint.Presentation, PowerPointDocument> mobjDocuments;

        /// <summary>
        /// The overwrite and merge button handlers close this window when it is set, after clearing
        /// the active wrapper's dsError.
        /// </summary>
        private ErrorMessageWindow mobjErrorMessageWindow;

        /// <summary>
        /// Open sets this just before it calls Presentations.Open. The after-open handler reads it,
        /// applies the pending properties and resets it to false, so those properties are applied
        /// at most once.
        /// </summary>
        public bool mblnOpenedServerDoc = false;

        /// <summary>
        /// Properties handed to Open. They are held until the after-open handler attaches them to a
        /// wrapper that has none, and that handler then resets this field to null.
        /// </summary>
        private DocumentProperties mobjPPTProperties = null;

        private bool lblnIsServerDocSave = false;

        /// <summary>
        /// Wrapper of the presentation from the most recent PresentationSave event. The close
        /// handler's Save branch, SaveFileToCloud and the background worker handlers read it, so
        /// they act on whichever wrapper was saved last.
        /// </summary>
        private PowerPointDocument loDocument;

        /// <summary>
        /// Modal progress window shown by SaveFileToCloud. The Cancel button handler or the
        /// worker's completion handler closes it.
        /// </summary>
        private ProgressBarWindow mobjProgressBarWindow;

        /// <summary>
        /// Worker passed by reference into OfficeDocument.Save. Each save path in this class
        /// replaces it with a fresh instance first, and the Cancel handler signals whichever
        /// instance the field holds at that moment.
        /// </summary>
        private BackgroundWorker mobjBackgroundWorker;

        /// <summary>
        /// Folder ID, file name and site are handed from SaveFile to the DoWork handler through
        /// these three fields, because the worker is started without an argument.
        /// </summary>
        private string mstrFolderID;

        private string mstrFilename;

        private SeldaTra.SiteOffice mobjSite;

        private bool openFromSync;

        #endregion

        /// <summary>
        /// Wraps the host's PowerPoint and listens to the presentation events the add-in acts on.
        /// </summary>
        public PowerPointApplication(Microsoft.Office.Interop.PowerPoint.Application pobjPowerPointApplication)
        {
            // The save handler reads this inherited application type and runs its save-as-draft
            // block only when the type is PowerPoint.
            mobjApplicationType = ApplicationType.PowerPoint;
            mobjPowerPointApplication = pobjPowerPointApplication;
            mobjDocuments = new Dictionary<Microsoft.Office.Interop.PowerPoint.Presentation, PowerPointDocument>();
            // Seven host events are subscribed here, and none of them is unsubscribed in this
            // class.
            mobjPowerPointApplication.AfterNewPresentation += mobjPowerPointApplication_AfterNewPresentation;
            mobjPowerPointApplication.PresentationOpen += mobjPowerPointApplication_PresentationOpen;
            mobjPowerPointApplication.AfterPresentationOpen += mobjPowerPointApplication_AfterPresentationOpen;
            mobjPowerPointApplication.PresentationSave += mobjPowerPointApplication_PresentationSave;
            mobjPowerPointApplication.PresentationClose += mobjPowerPointApplication_PresentationClose;
            mobjPowerPointApplication.WindowActivate += mobjPowerPointApplication_WindowActivate;
            mobjPowerPointApplication.WindowDeactivate += mobjPowerPointApplication_WindowDeactivate;
        }

        /// <summary>
        /// Runs after PowerPoint has finished opening a presentation. For a presentation opened
        /// through Open and not from the recent list, it settles the server flag, refreshes three
        /// ribbon controls and attaches the properties Open stored. For a recent-list server
        /// document that is not a preview, it starts the merge timer and a co-author session. The
        /// finally block also starts the merge timer for such recent-list server documents, even
        /// when the body threw.
        /// </summary>
        private void mobjPowerPointApplication_AfterPresentationOpen(Microsoft.Office.Interop.PowerPoint.Presentation Pres)
        {
            try
            {
                if (mobjDocuments.ContainsKey(Pres))
                {
                    if (mblnIsFileFromRecentList == false)
                    {
                        if (mblnOpenedServerDoc == true)
                        {
                            // Only wrappers registered as non-server are re-evaluated. A wrapper
                            // already marked as a server document keeps its flag and skips the
                            // ribbon refresh.
                            if (mobjDocuments[Pres].mblnIsServerDocument == false)
                            {
                                // A document with properties is promoted to a server document only
                                // when its repository is FenroDor. With null properties the flag is
                                // explicitly kept false.
                                if (mobjDocuments[Pres].mobjProperties != null)
                                {
                                    if (mobjDocuments[Pres].mobjProperties.repositoryID == RepositoryType.FenroDor)
                                    {
                                        mobjDocuments[Pres].mblnIsServerDocument = true;
                                    }
                                }
                                else
                                {
                                    mobjDocuments[Pres].mblnIsServerDocument = false;
                                }
                                CurrentRibbon.InvalidateControl("tglbtnSocial");

                                CurrentRibbon.InvalidateControl("menuDashboard");

                                CurrentRibbon.InvalidateControl("menuUpdate");
                            }

                            // Properties supplied to AddDocument take precedence; the pending ones
                            // fill in only when the wrapper has none. The promotion check above
                            // read the wrapper's own properties, so a wrapper that only gets its
                            // properties here is not promoted during this call.
                            if (mobjDocuments[Pres].mobjProperties == null)
                            {
                                mobjDocuments[Pres].mobjProperties = mobjPPTProperties;
                            }
                            // Both are cleared whether or not the pending properties were used, so
                            // a later user-started open does not inherit them.
                            mblnOpenedServerDoc = false;
                            mobjPPTProperties = null;
                        }
                    }
                    else
                    {
                        if (mobjDocuments[Pres].mblnIsServerDocument == true && Helper.mblnIsPreviewDocument == false)
                        {
                            mobjDocuments[Pres].StartMergeTimerJob();
                            mobjDocuments[Pres].StartCoAuthorSession(false, false);
                        }
                    }
                }

                // This block uses CurrentDocument, the active presentation's wrapper, which need
                // not be Pres. For any repository type other than FenroDor, it stores that
                // wrapper's local file URL in the inherited deleteFilePath. A failure while
                // reading it is logged at production level and the handler continues.
                if (CurrentDocument != null && CurrentDocument.mobjProperties != null && CurrentDocument.mobjProperties.repositoryID != RepositoryType.FenroDor)
                {
                    try
                    {
                        deleteFilePath = CurrentDocument.mobjProperties.LocalFileURL;
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("OfficeApplication.cs- mobjPowerPointApplication_AfterPresentationOpen " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Production);
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mobjPowerPointApplication_AfterPresentationOpen " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                if (mblnIsFileFromRecentList == true && mobjDocuments.ContainsKey(Pres))
                {
                    if (mobjDocuments[Pres].mblnIsServerDocument == true && Helper.mblnIsPreviewDocument == false)
                    {
                        mobjDocuments[Pres].StartMergeTimerJob();
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread that the open handler starts for presentations opened from a web
        /// link. It waits one second and finds the first configured site whose URL occurs in the
        /// presentation's full name. It then either switches to an existing local copy, or saves
        /// the presentation to a new local path and registers it through the dispatcher of the
        /// thread that raised the open event.
        /// </summary>
        private void OpenServerDocument(Microsoft.Office.Interop.PowerPoint.Presentation pobjPPTDoc, System.Windows.Threading.Dispatcher pobjCurrentDispatcher)
        {
            try
            {
                // The pause blocks only this worker thread; the open handler does not wait for it.
                Thread.Sleep(1000);
                FenroDorSites lobjSites = new FenroDorSites();

                List<SiteOffice> lobjListSites = lobjSites.SiteDetails();
                if (lobjListSites.Count > 0)
                {
                    foreach (SiteOffice lobjSite in lobjListSites)
                    {
                        string fileName = pobjPPTDoc.FullName;
                        // This is a plain substring match on the full name. The first matching
                        // site is used, because the loop breaks after handling it or returns
                        // early.
                        if (fileName.Contains(lobjSite.URL))
                        {
                            string LocalFilename = string.Empty, filepath = string.Empty, ID = string.Empty, ParentId = string.Empty,
                                    parentUrl = string.Empty, repositoryID = string.Empty;

                            // A full name without the coauthor=office marker is handled as a
                            // repository file: its folder name is a timestamp, and
                            // GetRepositoryDetails supplies the parent URL, file name and
                            // repository ID. A name with the marker is a server document, and
                            // GetFenroDorDetails supplies its ID, file name and folder.
                            if (pobjPPTDoc.FullName.Contains("coauthor=office") == false)
                            {
                                // This writes the inherited mblnIsServerDocument from the worker
                                // thread. The open and new-presentation handlers also read and
                                // reset this flag, and the dispatcher delegate below reads it
                                // before setting it back to false.
                                mblnIsServerDocument = false;
                                // The format yields 17 digits (year, month, day, hour, minute,
                                // second, milliseconds). Two opens get the same folder value only
                                // within the same millisecond.
                                filepath = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                                GetRepositoryDetails(lobjSite, pobjPPTDoc.FullName, out parentUrl, out LocalFilename, out repositoryID);
                            }
                            else
                            {
                                mblnIsServerDocument = true;
                                GetFenroDorDetails(pobjPPTDoc.FullName, out ID, out LocalFilename, out filepath);
                            }

                            if (mblnIsServerDocument)
                            {
                                // A server document that already has a recent-list entry for its
                                // ID is not copied again. Its recorded local file is opened
                                // read-write with a window and activated, the web presentation is
                                // closed, and the method returns.
                                RecentFile file = GetRecentFile("POWERPOINT", ID);
                                if (file.ID != string.Empty)
                                {
                                    if (mobjPowerPointApplication != null)
                                    {
                                        Microsoft.Office.Interop.PowerPoint.Presentation presentation = mobjPowerPointApplication.Presentations.
                                            Open(file.LocalFileURL, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
                                        presentation.Application.Activate();
                                        pobjPPTDoc.Close();
                                    }
                                    return;
                                }
                            }

                            // The local target is the directory from Helper.GetDirectoryPath for
                            // the site and folder value, a backslash, then the file name. For a
                            // directory D and the name deck.pptx this gives D\deck.pptx.
                            string fileLocalPath = Helper.GetDirectoryPath(lobjSite.Name, filepath) + "\\" + LocalFilename;

                            // Only ID, file name, local path and site are filled in, and the
                            // remaining text fields are empty. ParentURL and the repository type
                            // are set just after construction.
                            DocumentProperties lobjProperties = new DocumentProperties(ID, LocalFilename, fileLocalPath, string.Empty, string.Empty, string.Empty,
                                                                                            string.Empty, string.Empty, lobjSite, string.Empty, string.Empty, string.Empty, string.Empty,
                                                                                            string.Empty, true, string.Empty, false, false, string.Empty, false);

                            lobjProperties.ParentURL = parentUrl;
                            lobjProperties.repositoryID = lobjSite.GetRepositoryType(repositoryID);

                            if (mblnIsServerDocument)
                            {
                                // Only server documents are added to the recent list here, with
                                // the new local path; repository files are not.
                                AddToRecentList("POWERPOINT", lobjSite.URL, lobjSite.Name, fileLocalPath, ID, LocalFilename, true, string.Empty, false, false);
                            }
                            // An older file at the same path is deleted so SaveAs writes to a free
                            // path. If the delete fails, it is logged and SaveAs is still
                            // attempted. An exception from SaveAs ends the method through the
                            // outer catch.
                            if (File.Exists(fileLocalPath))
                            {
                                try
                                {
                                    File.Delete(fileLocalPath);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("OfficeApplication.cs- OpenServerDocument " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Production);
                                }
                            }
                            // SaveAs moves the open presentation to the local path, so the Path
                            // read by the dispatcher delegate below is the local folder rather
                            // than the web location.
                            pobjPPTDoc.SaveAs(fileLocalPath, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);

                            // Registration runs on the dispatcher captured by the open handler.
                            // AddDocument, the co-author start and the ribbon refresh therefore
                            // happen on that thread, not on this worker.
                            UpdaterDelegate lobjUpdaterDelegate = (UpdaterDelegate)delegate ()
                            {
                                AddDocument(pobjPPTDoc, mblnIsServerDocument, false, pobjPPTDoc.Path, lobjProperties);
                                // The shared flag is reset right after AddDocument has read it.
                                // StartCoAuthorSession then finds the wrapper by key: either the
                                // one just added or one already registered, because AddDocument
                                // ignores a presentation it already knows.
                                mblnIsServerDocument = false;
                                mobjDocuments[pobjPPTDoc].StartCoAuthorSession(false, false);
                                try
                                {
                                    InitializeRibbonTab("FenroDor", true);
                                    this.CurrentRibbon.Invalidate();
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("OfficeApplication.cs- OpenServerDocument " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Production);
                                }
                            };
                            // BeginInvoke queues the delegate and returns at once, so this worker
                            // leaves the loop and ends without waiting for the registration.
                            pobjCurrentDispatcher.BeginInvoke(lobjUpdaterDelegate);

                            break;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs- OpenServerDocument " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Production);
            }
        }

        /// <summary>
        /// Walks every registered wrapper. When the network is unavailable or online mode is off,
        /// it closes both co-author popups and clears their references. Otherwise it refills the
        /// task pane and starts a co-author session, for server and non-server wrappers alike.
        /// </summary>
        public override void UpdateTimerStatus()
        {
            try
            {
                foreach (KeyValuePair<Microsoft.Office.Interop.PowerPoint.Presentation, PowerPointDocument> val in mobjDocuments)
                {
                    if (OfficeApplication.mblnIsNetworkAvailable == false || OfficeApplication.mblnIsOnlineMode == false)
                    {
                        if (val.Value.mobjOpenedCo_AuthorPopup != null)
                        {
                            val.Value.mobjOpenedCo_AuthorPopup.IsOpen = false;
                            val.Value.mobjOpenedCo_AuthorPopup = null;
                        }
                        if (val.Value.mobjEditStartedCo_AuthorPopup != null)
                        {
                            val.Value.mobjEditStartedCo_AuthorPopup.IsOpen = false;
                            val.Value.mobjEditStartedCo_AuthorPopup = null;
                        }
                    }
                    else
                    {
                       FillTaskPaneData(val.Value);
                        val.Value.StartCoAuthorSession(false, false);
                    }                    
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  UpdateTimerStatus " + ex.Message + " " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Refreshes the ribbon when a registered non-server presentation loses its window;
        /// invalidating a control makes the ribbon call that control's callbacks again. For server
        /// presentations, only the close-from-deactivate flag is touched.
        /// </summary>
        private void mobjPowerPointApplication_WindowDeactivate(Microsoft.Office.Interop.PowerPoint.Presentation
            pobjPresentation, Microsoft.Office.Interop.PowerPoint.DocumentWindow Wn)
        {
            if (mobjDocuments.Count > 0)
            {
                if (mobjDocuments.Keys.Contains(pobjPresentation) == true)
                {
                    if (mobjDocuments[pobjPresentation].mblnIsServerDocument == false)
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

                        if (Helper.mblnIsPowerpoint2007 == true)
                        {
                            mobjDocuments[pobjPresentation].mblnIsClosedFromDeactivate = true;
                        }

                    }
                    // This runs after either branch, so the flag is false when the handler
                    // returns, whatever the branch assigned.
                    mobjDocuments[pobjPresentation].mblnIsClosedFromDeactivate = false;
                }
            }
        }

        /// <summary>
        /// Counterpart of the deactivate handler. Non-server presentations refresh six controls;
        /// server presentations refresh three, and the ribbon tab is reinitialised first when the
        /// version flag is set.
        /// </summary>
        private void mobjPowerPointApplication_WindowActivate(Microsoft.Office.Interop.PowerPoint.Presentation
            pobjPresentation, Microsoft.Office.Interop.PowerPoint.DocumentWindow Wn)
        {
            if (mobjDocuments.Count > 0)
            {
                if (mobjDocuments.ContainsKey(pobjPresentation))
                {
                    if (mobjDocuments[pobjPresentation].mblnIsServerDocument == false)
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
                        // On PowerPoint 2007 the FenroDor tab is explicitly reinitialised when a
                        // server document is activated. Later versions only invalidate the
                        // controls.
                        if (Helper.mblnIsPowerpoint2007 == true)
                        {
                            InitializeRibbonTab("FenroDor", true);
                            CurrentRibbon.InvalidateControl("tglbtnSocial");

                            CurrentRibbon.InvalidateControl("menuDashboard");

                            CurrentRibbon.InvalidateControl("menuUpdate");
                        }
                        else
                        {
                            CurrentRibbon.InvalidateControl("tglbtnSocial");

                            CurrentRibbon.InvalidateControl("menuDashboard");

                            CurrentRibbon.InvalidateControl("menuUpdate");                           
                        }
                    }
                }
                // Runs whenever any presentation is registered, even when the activated one is
                // not.
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
        }

        /// <summary>
        /// Cleans up a presentation that PowerPoint is closing. It closes popups and prompts Save,
        /// Don't Save or cancel for unsaved server documents. Unsaved repository documents with
        /// properties get the same prompt but save through SaveToWFS or SaveToFenroDor. The wrapper
        /// is removed when the save succeeds or is declined. The event has no cancel argument, so
        /// cancelling only keeps the wrapper registered with its socket handlers attached and marks
        /// the presentation unsaved.
        /// </summary>
        public void mobjPowerPointApplication_PresentationClose([In] Microsoft.Office.Interop.PowerPoint.Presentation pobjPresentation)
        {

            try
            {
                // Only the cancel branches set this flag, and it keeps the socket subscriptions in
                // place further down.
                bool blnStopClosing = false;
                if (mobjDocuments.ContainsKey(pobjPresentation))
                {
                    OfficeDocument lobjDocument = mobjDocuments[pobjPresentation];
                    if (lobjDocument != null)
                    {
                        if (lobjDocument.lobjMessagedisplayPopUp != null)
                        {
                            lobjDocument.lobjMessagedisplayPopUp.IsOpen = false;
                        }
                        if (lobjDocument.lobjCo_AuthorPopUp != null)
                        {
                            lobjDocument.lobjCo_AuthorPopUp.IsOpen = false;
                        }

                        if (lobjDocument.mblnIsServerDocument)
                        {
                            // A server document with unsaved changes gets the add-in's own prompt
                            // instead of going straight to teardown.
                            if (mobjPowerPointApplication.ActivePresentation.Saved == MsoTriState.msoFalse)
                            {
                                OnCloseMessageWindow lobjOnCloseMessage = new OnCloseMessageWindow();
                                lobjOnCloseMessage.txtErrorMessage.Text = "Do you want to save the changes you made to '" + lobjDocument.mobjProperties.FileName + "'?";
                                lobjOnCloseMessage.ShowDialog();
                                // The dialog reports Save or DontSave; any other status is handled
                                // as cancel.
                                if (lobjOnCloseMessage.mstrStatus == "Save")
                                {
                                    mblnIsSaveClick = true;
                                    mobjPowerPointApplication.ActivePresentation.Save();
                                    // The drafts entry is built from loDocument, the wrapper of
                                    // the last saved presentation, not from lobjDocument.
                                    if (loDocument.mobjProperties != null)
                                    {
                                        SeldaTra.DraftsList lobjDraftList = new SeldaTra.DraftsList();
                                        lobjDraftList.AddDraftsFile(loDocument.mobjProperties.ID, loDocument.mobjProperties.FileName, loDocument.mobjProperties.LocalFileURL,
                                            loDocument.mobjProperties.ShortURL, loDocument.mobjProperties.MLink, loDocument.mobjProperties.FeedMLink,
                                            loDocument.mobjProperties.VersionNo, loDocument.mobjProperties.LastFolderID, loDocument.mobjProperties.objSite.Name, loDocument.mobjProperties.LastFolderPath,
                                            loDocument.mobjProperties.LastModifiedBy, loDocument.mobjProperties.LastModifiedOn, loDocument.mobjProperties.Description, loDocument.mobjProperties.FileName,
                                            loDocument.mobjProperties.UpdatedAt, loDocument.mobjProperties.objSite.URL, loDocument.mobjProperties.Isonline, loDocument.mobjProperties.FileDestiPath, loDocument.mobjProperties.IsNewVersionAvailable, loDocument.mobjProperties.IsSaveToDrafts);
                                    }
                                    // Co-authoring is ended only when the overwrite-local flag is
                                    // clear and co-authoring is enabled in the publishing
                                    // configuration. In every other case, the wrapper's timer is
                                    // aborted instead, if it exists.
                                    if (Helper.mblnIsOverwriteLocalVersionRibbonClick == false && DocUserConfig.document.enableCoAuthoring)
                                    {
                                        lobjDocument.EndCoAuthorSession();
                                    }
                                    else
                                    {
                                        if (lobjDocument.mobjTimer != null)
                                        {
                                            lobjDocument.mobjTimer.Abort();
                                        }
                                    }

                                    // The lock is released only when the checked-out user's
                                    // numeric id, as text, equals the site ID. For id 42 and site
                                    // ID "42" the document is unlocked; for any other holder it
                                    // stays locked.
                                    if (loDocument.mobjProperties.CheckedOutUser != null && loDocument.mobjProperties.CheckedOutUser.id.ToString() == loDocument.mobjProperties.objSite.ID)
                                    {
                                        loDocument.UnLockDocument(false);
                                    }
                                    RemoveDocument(pobjPresentation);
                                }
                                else if (lobjOnCloseMessage.mstrStatus == "DontSave")
                                {
                                    // Don't Save marks the presentation as saved and then runs the
                                    // same teardown as Save, so the changes are never written.
                                    mobjPowerPointApplication.ActivePresentation.Saved = Microsoft.Office.Core.MsoTriState.msoTrue;
                                    if (Helper.mblnIsOverwriteLocalVersionRibbonClick == false && DocUserConfig.document.enableCoAuthoring)
                                    {
                                        lobjDocument.EndCoAuthorSession();
                                    }
                                    else
                                    {
                                        if (lobjDocument.mobjTimer != null)
                                        {
                                            lobjDocument.mobjTimer.Abort();
                                        }
                                    }
                                    if (loDocument.mobjProperties.CheckedOutUser != null && loDocument.mobjProperties.CheckedOutUser.id.ToString() == loDocument.mobjProperties.objSite.ID)
                                    {
                                        loDocument.UnLockDocument(false);
                                    }
                                    RemoveDocument(pobjPresentation);
                                }
                                else
                                {
                                    // Cancel keeps the wrapper registered. The presentation stays
                                    // marked unsaved and PowerPoint alerts are switched off.
                                    blnStopClosing = true;
                                    mobjPowerPointApplication.ActivePresentation.Saved = MsoTriState.msoFalse;
                                    mobjPowerPointApplication.DisplayAlerts = PpAlertLevel.ppAlertsNone;
                                }
                            }
                            else
                            {
                                // For a server document that is already saved, co-authoring ends
                                // only when the overwrite flag is clear, there is no preview and
                                // co-authoring is enabled. The timer is aborted only when the
                                // overwrite flag is set. With the flag clear but a preview or
                                // co-authoring disabled, neither happens before removal.
                                if (Helper.mblnIsOverwriteLocalVersionRibbonClick == false)
                                {
                                    if (Helper.mblnIsPreviewDocument == false && DocUserConfig.document.enableCoAuthoring)
                                    {
                                        lobjDocument.EndCoAuthorSession();
                                    }
                                }
                                else
                                {
                                    if (lobjDocument.mobjTimer != null)
                                    {
                                        lobjDocument.mobjTimer.Abort();
                                    }
                                }
                                RemoveDocument(pobjPresentation);
                            }
                        }
                        else
                        {
                            if (lobjDocument.mobjProperties != null)
                            {
                                // Repository documents without properties skip the prompt
                                // entirely. Here the closing presentation's own Saved state is
                                // checked.
                                if (pobjPresentation.Saved == MsoTriState.msoFalse)
                                {
                                    OnCloseMessageWindow lobjOnCloseMessage = new OnCloseMessageWindow();

                                    // The active presentation is marked saved before the prompt.
                                    // The cancel branch sets it back to unsaved, and the save
                                    // helpers set it unsaved when they fail.
                                    mobjPowerPointApplication.ActivePresentation.Saved = MsoTriState.msoTrue;
                                    lobjOnCloseMessage.txtErrorMessage.Text = "Do you want to save the changes you made to '" + lobjDocument.mobjProperties.FileName + "'?";
                                    lobjOnCloseMessage.ShowDialog();

                                    if (lobjOnCloseMessage.mstrStatus == "Save")
                                    {
                                        // Repository documents are saved through SaveToWFS with
                                        // their existing name and site. Others go through the
                                        // FenroDor Save As dialog.
                                        if (lobjDocument.mobjProperties.repositoryID == RepositoryType.WorkFrontDocuments)
                                        {
                                            SaveToWFS(pobjPresentation);
                                        }
                                        else
                                        {
                                            SaveToFenroDor(pobjPresentation);
                                        }
                                        // Both save helpers mark the presentation unsaved on
                                        // failure, cancellation or exception, so a save that does
                                        // not go through leaves the wrapper registered.
                                        if (pobjPresentation.Saved == MsoTriState.msoTrue)
                                        {
                                            RemoveDocument(pobjPresentation);
                                        }
                                    }
                                    else if (lobjOnCloseMessage.mstrStatus == "DontSave")
                                    {
                                        RemoveDocument(pobjPresentation);
                                    }
                                    else
                                    {
                                        blnStopClosing = true;
                                        mobjPowerPointApplication.ActivePresentation.Saved = MsoTriState.msoFalse;
                                    }
                                }
                                else
                                {
                                    // A clean repository document sets alerts back to ppAlertsAll.
                                    // The server-document cancel branch is the only place in this
                                    // class that sets ppAlertsNone.
                                    mobjPowerPointApplication.DisplayAlerts = PpAlertLevel.ppAlertsAll;
                                }
                            }

                        }

                        // Unsubscribing with new delegate instances works because delegate removal
                        // matches on target and method. The engine reference is dropped only when
                        // the close was not cancelled, so a document that stays open remains
                        // connected.
                        if (lobjDocument.socketEngine != null && blnStopClosing == false)
                        {
                            lobjDocument.socketEngine.socketConnectedEvent -= new SocketEngine.NotifySocketConnectedEvent(lobjDocument.socketEngine_socketConnectedEvent);
                            lobjDocument.socketEngine.socketDisConnectedEvent -= new SocketEngine.NotifySocketConnectedEvent(lobjDocument.socketEngine_socketDisConnectedEvent);
                            lobjDocument.socketEngine.socketRecieveEvent -= new SocketEngine.NotifySocketRecieveEvent(lobjDocument.socketEngine_socketRecieveEvent);
                            lobjDocument.socketEngine = null;
                        }
                        blnStopClosing = false;
                    }
                    // The ribbon refresh, temp-folder cleanup and forced garbage collection run
                    // for every registered presentation that closes, cancelled or not.
                    CurrentRibbon.InvalidateControl("btnSaveLocal");
                    CurrentRibbon.InvalidateControl("glrCollaborators");
                    CurrentRibbon.Invalidate();
                    DeleteTempFolder();
                    System.GC.Collect();

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjPowerPointApplication_PresentationClose " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Saves a repository document under its current file name and site, with an empty folder
        /// ID. A false result or an exception marks the presentation unsaved, which tells the close
        /// handler to keep the wrapper.
        /// </summary>
        private void SaveToWFS(Microsoft.Office.Interop.PowerPoint.Presentation pobjPresentation)
        {
            try
            {
                mobjBackgroundWorker = new BackgroundWorker();
                mblnIsSaveClick = false;
                // mblnIsSaveingDocument is false here and true in SaveToFenroDor before Save. Both
                // calls pass the same worker object by reference.
                CurrentDocument.mblnIsSaveingDocument = false;
                // CurrentDocument is the active presentation's wrapper, so it matches the closing
                // presentation only when that presentation is active. The worker field was
                // replaced just before, so Save gets a fresh instance by reference.
                bool blnResult = CurrentDocument.Save(string.Empty, CurrentDocument.mobjProperties.FileName, CurrentDocument.mobjProperties.objSite, ref mobjBackgroundWorker);
                if (blnResult == false)
                {
                    pobjPresentation.Saved = MsoTriState.msoFalse;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs- SaveToWFS " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
                pobjPresentation.Saved = MsoTriState.msoFalse;
            }
        }

        /// <summary>
        /// Shows the add-in's Save As dialog for the active document and saves to the folder, name
        /// and site chosen there. The save runs only when the dialog leaves mblnIsClosed true.
        /// Otherwise, or on a false result or an exception, the presentation is marked unsaved so
        /// the close handler keeps the wrapper.
        /// </summary>
        private void SaveToFenroDor(Microsoft.Office.Interop.PowerPoint.Presentation pobjPresentation)
        {
            try
            {
                // The save-ribbon flag is set and not cleared in this method. While it stays true,
                // the save handler skips its whole online branch for this wrapper.
                CurrentDocument.mblnIsSaveRibbonClicked = true;
                CurrentDocument.CurrentDocumentName = mobjPowerPointApplication.ActivePresentation.Name;
                SaveAs lobjSaveAs = new SaveAs();
                lobjSaveAs.OfficeDoc = CurrentDocument;
                lobjSaveAs.objOfficeApplication = this;
                Helper.CreateModalDialog(lobjSaveAs);
                lobjSaveAs.ShowDialog();
                if (lobjSaveAs.mblnIsClosed == true)
                {
                    mobjBackgroundWorker = new BackgroundWorker();
                    mblnIsSaveClick = false;
                    CurrentDocument.mblnIsSaveingDocument = true;
                    bool blnResult = CurrentDocument.Save(lobjSaveAs.mstrFolderID, lobjSaveAs.mstrFileName, lobjSaveAs.mobjSite, ref mobjBackgroundWorker);
                    if (blnResult == false)
                    {
                        pobjPresentation.Saved = MsoTriState.msoFalse;
                    }
                }
                else
                {
                    pobjPresentation.Saved = MsoTriState.msoFalse;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs- SaveToFenroDor " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
                pobjPresentation.Saved = MsoTriState.msoFalse;
            }
        }

        /// <summary>
        /// Stores the target in fields and then runs the modal upload; the DoWork handler reads
        /// those fields on the worker thread.
        /// </summary>
        private void SaveFile(string pstrFolderID, string pstrFilename, SeldaTra.SiteOffice pobjSite)
        {
            mstrFolderID = pstrFolderID;
            mstrFilename = pstrFilename;
            mobjSite = pobjSite;
            SaveFileToCloud();
        }

        /// <summary>
        /// Runs a blocking upload of loDocument, so PresentationSave must have set that field
        /// first. The document is written to the drafts list beforehand. DoWork removes that entry
        /// only when Save returns true, so a failed or cancelled upload leaves it listed.
        /// </summary>
        private void SaveFileToCloud()
        {
            if (this.loDocument.mobjProperties != null)
            {
                SeldaTra.DraftsList lobjDraftList = new SeldaTra.DraftsList();
                lobjDraftList.AddDraftsFile(this.loDocument.mobjProperties.ID, this.loDocument.mobjProperties.FileName, this.loDocument.mobjProperties.LocalFileURL,
                    this.loDocument.mobjProperties.ShortURL, this.loDocument.mobjProperties.MLink, this.loDocument.mobjProperties.FeedMLink,
                    this.loDocument.mobjProperties.VersionNo, this.loDocument.mobjProperties.LastFolderID, this.loDocument.mobjProperties.objSite.Name, this.loDocument.mobjProperties.LastFolderPath,
                    this.loDocument.mobjProperties.LastModifiedBy, this.loDocument.mobjProperties.LastModifiedOn, this.loDocument.mobjProperties.Description, this.loDocument.mobjProperties.FileName,
                    this.loDocument.mobjProperties.UpdatedAt, this.loDocument.mobjProperties.objSite.URL, this.loDocument.mobjProperties.Isonline, this.loDocument.mobjProperties.FileDestiPath, this.loDocument.mobjProperties.IsNewVersionAvailable, this.loDocument.mobjProperties.IsSaveToDrafts);
            }
            // BackgroundWorker captures the current synchronization context when it starts.
            // Installing a Windows Forms context here makes the progress and completion handlers
            // run on this thread, where the progress window lives.
            SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());

            // The saving flag is set before the worker starts, and the completion handler clears
            // it whatever the outcome.
            this.loDocument.mblnIsSaveingDocument = true;
            mobjProgressBarWindow = new ProgressBarWindow();
            mobjProgressBarWindow.BtnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(lobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(lobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(lobjBackgroundWorker_ProgressChanged);
            // The worker starts before the window is shown. Its completion handler is posted to
            // this thread and runs once ShowDialog pumps messages; it then closes the window,
            // which ends ShowDialog.
            mobjBackgroundWorker.RunWorkerAsync();
            Helper.CreateModalDialog(mobjProgressBarWindow);
            mobjProgressBarWindow.Title = "Save Online";
            mobjProgressBarWindow.ProgressBarFileName.Text = Helper.GetSaveOnlineMessage(mstrFilename);
            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
            mobjProgressBarWindow.ShowDialog();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending on the worker, so the upload stops only if
        /// Save, which holds the worker by reference, checks that flag. The window closes at once,
        /// so ShowDialog returns before the worker finishes.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }

        /// <summary>
        /// UserState is expected to hold a long array of counts, and the as-cast gives null for any
        /// other type. The percentage goes through a string round trip that leaves the int
        /// unchanged; 40 stays 40.
        /// </summary>
        private void lobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int lintPercentage;
            long[] larrCount = e.UserState as long[];
            lintPercentage = Convert.ToInt32(e.ProgressPercentage.ToString());
            SetProgressBarStatus("Uploaded ", mobjProgressBarWindow, lintPercentage, larrCount);
        }

        /// <summary>
        /// Runs on the thread that started the worker. It does not read e.Error or e.Cancelled, so
        /// success, failure and cancellation all end the same way.
        /// </summary>
        private void lobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            mobjProgressBarWindow.Close();
            this.loDocument.mblnIsSaveingDocument = false;
        }

        /// <summary>
        /// Runs on a thread-pool thread. On success, the drafts entry written by SaveFileToCloud is
        /// removed and the ribbon is invalidated; on failure nothing is undone.
        /// </summary>
        private void lobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool lblnResult = this.loDocument.Save(mstrFolderID, mstrFilename, mobjSite, ref mobjBackgroundWorker);
            if (lblnResult)
            {
                SeldaTra.DraftsList lobjDraftList = new SeldaTra.DraftsList();
                lobjDraftList.RemoveExistingFile(loDocument.mobjProperties.ID);
                if (this.CurrentRibbon != null)
                {
                    this.CurrentRibbon.Invalidate();
                }
            }
        }

        /// <summary>
        /// Handles a save of a registered presentation. If the full name no longer matches the
        /// active wrapper's local file URL, the save is treated as going elsewhere: co-authoring
        /// stops, the user's own lock is released, and the wrapper is dropped when the new path is
        /// outside the data folder. Server documents are then uploaded when online, editable and
        /// not blocked by a newer version or another user's lock. Otherwise they go to the drafts
        /// list, with an offline notice when the network or online mode is down.
        /// </summary>
        public void mobjPowerPointApplication_PresentationSave(Microsoft.Office.Interop.PowerPoint.Presentation pobjPresentation)
        {
            try
            {
                // Indexer lookup: an unregistered presentation throws here, the catch logs it, and
                // nothing else runs.
                this.loDocument = mobjDocuments[pobjPresentation];

                bool lblnIsLocalFile = false;
                string strCurrentPresentationFullName = pobjPresentation.FullName.ToLower();
                string currentDocumentFullName = string.Empty;

                if (CurrentDocument != null && CurrentDocument.mobjProperties != null)
                {
                    currentDocumentFullName = CurrentDocument.mobjProperties.LocalFileURL.ToLower();
                }
                // Both sides are lower-cased, so the test ignores letter case. C:\Data\Deck.pptx
                // and c:\data\deck.pptx count as the same file, while c:\other\deck.pptx marks the
                // save as going elsewhere.
                if (string.IsNullOrEmpty(currentDocumentFullName) == false)
                {
                    // For a save to another path, lblnIsLocalFile later skips the upload request,
                    // so only saves of the stored local copy are sent to the server.
                    if (strCurrentPresentationFullName != currentDocumentFullName)
                    {
                        lblnIsLocalFile = true;
                        mobjPowerPointApplication.ActivePresentation.Save();
                        if (Helper.mblnIsOverwriteLocalVersionRibbonClick == false && DocUserConfig.document.enableCoAuthoring)
                        {
                            this.loDocument.EndCoAuthorSession();
                        }
                        else
                        {
                            if (this.loDocument.mobjTimer != null)
                            {
                                this.loDocument.mobjTimer.Abort();
                            }
                        }
                        if (this.loDocument.mobjProperties != null)
                        {
                            if (this.loDocument.mobjProperties.CheckedOutUser != null && this.loDocument.mobjProperties.CheckedOutUser.id.ToString() == this.loDocument.mobjProperties.objSite.ID)
                            {
                                this.loDocument.UnLockDocument(false);
                            }
                        }

                        string localFilesPath = Helper.GetFenroDorDataPath().ToLower();
                        // The wrapper stays registered while the new path starts with
                        // Helper.GetFenroDorDataPath(), compared case-insensitively, and is
                        // removed otherwise. this.loDocument still refers to it either way, so the
                        // server branch below keeps working on it.
                        if (!strCurrentPresentationFullName.ToLower().StartsWith(localFilesPath))
                        {
                            RemoveDocument(pobjPresentation);
                        }
                        CurrentRibbon.Invalidate();
                    }
                }
                // Non-server documents end here, after any handling above.
                if (this.loDocument.mblnIsServerDocument)
                {
                    if (OfficeApplication.mblnIsNetworkAvailable == true && OfficeApplication.mblnIsOnlineMode == true)
                    {
                        // When mblnIsSaveRibbonClicked is set, as SaveToFenroDor and the
                        // save-local block below do, this handler neither uploads nor drafts the
                        // save.
                        if (this.loDocument.mblnIsSaveRibbonClicked == false)
                        {
                            if (this.loDocument.mobjProperties != null && this.loDocument.mobjProperties.Isonline)
                            {
                                // Edit rights are checked on CurrentDocument, the active
                                // presentation's wrapper. Without them an error is shown, and
                                // nothing is uploaded or drafted.
                                if (!CurrentDocument.mblnCanEdit)
                                {
                                    CurrentDocument.ShowErrorMessage("You are not authorized to save the file.");
                                    return;
                                }

                                // Locked by someone else means checked out with a holder whose id
                                // is non-zero and, as text, differs from the site ID. For holder
                                // id 7 and site ID "42" this branch runs; for holder 42 it does
                                // not.
                                if (CurrentDocument.mobjProperties.isChecked == true &&
                                   CurrentDocument.mobjProperties.CheckedOutUser != null &&
                                   CurrentDocument.mobjProperties.CheckedOutUser.id != 0 &&
                                   CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != CurrentDocument.mobjProperties.objSite.ID)
                                {
                                    CurrentDocument.FillTaskpaneData();
                                    InitializeRibbonTab("FenroDor", true);
                                    // A newer server version blocks the save: the popup names the
                                    // last editor when LastModifiedBy is set, uses generic text
                                    // otherwise, and the handler returns. The same check is
                                    // repeated in the other branches.
                                    if (this.loDocument.mobjProperties.IsNewVersionAvailable)
                                    {
                                        string message = "We were unable to save your changes as a newer version of this document is available online.\n\nPlease update to the latest version by selecting \"Review & Merger\" and then try to save the document again.";
                                        if (string.IsNullOrEmpty(this.loDocument.mobjProperties.LastModifiedBy) == false)
                                        {
                                            message = string.Format("This document has been last updated by {0}. Please click on \"Review & Merge\" to accept the {0}'s changes and then save the document again.", this.loDocument.mobjProperties.LastModifiedBy);
                                        }
                                        this.loDocument.DisplayPopup(message, System.Windows.WindowStartupLocation.CenterOwner, 0, 0, "Updates");

                                        return;
                                    }
                                    // Upload path: a fresh worker is created and the inherited
                                    // save-click flag is reset. The upload request is sent unless
                                    // the save went to another path. Afterwards the merge-reopen
                                    // flag is cleared and the document leaves the drafts and
                                    // recent lists.
                                    if (!CurrentDocument.mobjProperties.isChecked)
                                    {
                                        mobjBackgroundWorker = new BackgroundWorker();
                                        mblnIsSaveClick = false;
                                        if (!lblnIsLocalFile)
                                        {
                                            this.loDocument.SendFileUploadRequest(this.loDocument.mobjProperties.ID, this.loDocument.mobjProperties.LocalFileURL, this.loDocument.mobjProperties.FileName,
                                            this.loDocument.mobjProperties.FileDestiPath, this.loDocument.mobjProperties.LastFolderID, this.loDocument.mobjProperties.VersionNo);
                                        }
                                        this.loDocument.mobjProperties.isOpenAfterMerge = false;
                                        this.loDocument.removeFromDraftsAndRecent();
                                    }
                                    else if (CurrentDocument.mobjProperties.isChecked &&
                                         CurrentDocument.mobjProperties.CheckedOutUser != null && CurrentDocument.mobjProperties.CheckedOutUser.id != 0 &&
                                         CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() != CurrentDocument.mobjProperties.objSite.ID)
                                    {
                                        // Another user holds the lock, so the user is offered to
                                        // keep the changes as a draft; only a YES result saves
                                        // locally.
                                        string message = string.Format("This file is currently locked by {0}. You will not be able to save it now.\n\nWe recommend you to Save it as Draft and Merge your changes later.", CurrentDocument.mobjProperties.CheckedOutUser.name);
                                        ConnectorHelper.ShowMessage(message, "Unable to Save", "DraftCancel", "Question");
                                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                                        {
                                            if (mobjApplicationType == ApplicationType.PowerPoint)
                                            {
                                                PowerPointApplication objApplication = this;
                                                Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveLocal_Click start", LoggingLevel.Production);
                                                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                                                Microsoft.Office.Core.FileDialog lobjSaveAsDialog = null;
                                                try
                                                {
                                                    // If the Save below raises PresentationSave again,
                                                    // the two flags set around it make that nested run
                                                    // skip both the online branch and the offline drafts
                                                    // branch. Both flags are cleared straight
                                                    // afterwards.
                                                    if (CurrentDocument.mblnIsServerDocument)
                                                    {
                                                        CurrentDocument.mblnIsSaveRibbonClicked = true;
                                                        mblnIsSaveLocalClicked = true;
                                                        objApplication.mobjPowerPointApplication.ActivePresentation.Save();
                                                        CurrentDocument.mblnIsSaveRibbonClicked = false;
                                                        mblnIsSaveLocalClicked = false;
                                                        // The document is flagged as saved to drafts before
                                                        // it is written to the recent and drafts lists, so
                                                        // both entries carry the flag. The popup appears
                                                        // only when the drafts list accepts the entry.
                                                        this.loDocument.mobjProperties.IsSaveToDrafts = true;
                                                        SeldaTra.RecentFileList lobjRecentList = new SeldaTra.RecentFileList(loDocument.GetDocumentType());
                                                        lobjRecentList.AddRecentFiles(this.loDocument.mobjProperties.ID, this.loDocument.mobjProperties.FileName, this.loDocument.mobjProperties.LocalFileURL,
                                                            this.loDocument.mobjProperties.ShortURL, this.loDocument.mobjProperties.MLink, this.loDocument.mobjProperties.FeedMLink,
                                                            this.loDocument.mobjProperties.VersionNo, this.loDocument.mobjProperties.LastFolderID, this.loDocument.mobjProperties.objSite.Name, this.loDocument.mobjProperties.LastFolderPath,
                                                            this.loDocument.mobjProperties.LastModifiedBy, this.loDocument.mobjProperties.LastModifiedOn, this.loDocument.mobjProperties.Description, this.loDocument.mobjProperties.FileName,
                                                            this.loDocument.mobjProperties.UpdatedAt, this.loDocument.mobjProperties.objSite.URL, this.loDocument.mobjProperties.Isonline, this.loDocument.mobjProperties.FileDestiPath, this.loDocument.mobjProperties.IsNewVersionAvailable, this.loDocument.mobjProperties.IsSaveToDrafts);

                                                        SeldaTra.DraftsList lobjDraftList = new SeldaTra.DraftsList();
                                                        bool lblnResult = lobjDraftList.AddDraftsFile(this.loDocument.mobjProperties.ID, this.loDocument.mobjProperties.FileName, this.loDocument.mobjProperties.LocalFileURL,
                                                            this.loDocument.mobjProperties.ShortURL, this.loDocument.mobjProperties.MLink, this.loDocument.mobjProperties.FeedMLink,
                                                            this.loDocument.mobjProperties.VersionNo, this.loDocument.mobjProperties.LastFolderID, this.loDocument.mobjProperties.objSite.Name, this.loDocument.mobjProperties.LastFolderPath,
                                                            this.loDocument.mobjProperties.LastModifiedBy, this.loDocument.mobjProperties.LastModifiedOn, this.loDocument.mobjProperties.Description, this.loDocument.mobjProperties.FileName,
                                                            this.loDocument.mobjProperties.UpdatedAt, this.loDocument.mobjProperties.objSite.URL, this.loDocument.mobjProperties.Isonline, this.loDocument.mobjProperties.FileDestiPath, this.loDocument.mobjProperties.IsNewVersionAvailable, this.loDocument.mobjProperties.IsSaveToDrafts);
                                                        if (lblnResult == true)
                                                        {
                                                            CurrentDocument.DisplayTaskbarPopUp("Draft saved", "", false, false);
                                                        }
                                                        CurrentRibbon.Invalidate();
                                                    }
                                                    else if (objApplication.mobjPowerPointApplication.ActivePresentation.Path == string.Empty)
                                                    {
                                                        lobjSaveAsDialog = objApplication.mobjPowerPointApplication.get_FileDialog(MsoFileDialogType.msoFileDialogSaveAs);
                                                        lobjSaveAsDialog.InitialFileName = objApplication.mobjPowerPointApplication.ActivePresentation.Name;
                                                        lobjSaveAsDialog.Show();

                                                        ((Microsoft.Office.Interop.PowerPoint._Presentation)objApplication.mobjPowerPointApplication.ActivePresentation).SaveAs(lobjSaveAsDialog.SelectedItems.Item(1), Microsoft.Office.Interop.PowerPoint.PpSaveAsFileType.ppSaveAsDefault, Microsoft.Office.Core.MsoTriState.msoTriStateMixed);
                                                    }
                                                    else
                                                    {
                                                        objApplication.mobjPowerPointApplication.ActivePresentation.Save();
                                                        SaveLocalMessageScreen lobjSaveLocalMessageScreen = new SaveLocalMessageScreen(objApplication.mobjPowerPointApplication.ActivePresentation.FullName);
                                                        lobjSaveLocalMessageScreen.ShowDialog();
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveLocal_Click " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
                                                }
                                                finally
                                                {
                                                    // The ribbon refresh and the cursor reset run
                                                    // whether or not the local save threw.
                                                    this.CurrentRibbon.InvalidateControl("btnSaveLocal");
                                                    this.CurrentRibbon.Invalidate();
                                                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
                                                    Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveLocal_Click end", LoggingLevel.Production);
                                                }
                                            }
                                        }
                                    }
                                    else if (CurrentDocument.mobjProperties.isChecked &&
                                       this.loDocument.mobjProperties.CheckedOutUser != null && this.loDocument.mobjProperties.CheckedOutUser.id != 0 &&
                                       this.loDocument.mobjProperties.CheckedOutUser.id.ToString() == this.loDocument.mobjProperties.objSite.ID)
                                    {
                                        if (this.loDocument.mobjProperties.IsNewVersionAvailable)
                                        {
                                            string message = "We were unable to save your changes as a newer version of this document is available online.\n\nPlease update to the latest version by selecting \"Review & Merger\" and then try to save the document again.";
                                            if (string.IsNullOrEmpty(this.loDocument.mobjProperties.LastModifiedBy) == false)
                                            {
                                                message = string.Format("This document has been last updated by {0}. Please click on \"Review & Merge\" to accept the {0}'s changes and then save the document again.", this.loDocument.mobjProperties.LastModifiedBy);
                                            }
                                            this.loDocument.DisplayPopup(message, System.Windows.WindowStartupLocation.CenterOwner, 0, 0, "Updates");
                                            return;
                                        }
                                        else
                                        {
                                            mobjBackgroundWorker = new BackgroundWorker();
                                            mblnIsSaveClick = false;
                                            if (!lblnIsLocalFile)
                                            {
                                                this.loDocument.SendFileUploadRequest(this.loDocument.mobjProperties.ID, this.loDocument.mobjProperties.LocalFileURL, this.loDocument.mobjProperties.FileName,
                                                this.loDocument.mobjProperties.FileDestiPath, this.loDocument.mobjProperties.LastFolderID, this.loDocument.mobjProperties.VersionNo);
                                            }
                                            this.loDocument.mobjProperties.isOpenAfterMerge = false;
                                            this.loDocument.removeFromDraftsAndRecent();
                                        }
                                    }

                                }
                                else
                                {
                                    // Not locked by another user: the task pane and ribbon tab are
                                    // refreshed, then the same newer-version check and upload path
                                    // run.
                                    CurrentDocument.FillTaskpaneData();
                                    InitializeRibbonTab("FenroDor", true);
                                    if (loDocument.mobjProperties.IsNewVersionAvailable)
                                    {
                                        string message = "We were unable to save your changes as a newer version of this document is available online.\n\nPlease update to the latest version by selecting \"Review & Merger\" and then try to save the document again.";
                                        if (string.IsNullOrEmpty(this.loDocument.mobjProperties.LastModifiedBy) == false)
                                        {
                                            message = string.Format("This document has been last updated by {0}. Please click on \"Review & Merge\" to accept the {0}'s changes and then save the document again.", this.loDocument.mobjProperties.LastModifiedBy);
                                        }
                                        this.loDocument.DisplayPopup(message, System.Windows.WindowStartupLocation.CenterOwner, 0, 0, "Updates");
                                        return;
                                    }
                                    else
                                    {

                                        mobjBackgroundWorker = new BackgroundWorker();
                                        mblnIsSaveClick = false;
                                        if (!lblnIsLocalFile)
                                        {
                                            this.loDocument.SendFileUploadRequest(this.loDocument.mobjProperties.ID, this.loDocument.mobjProperties.LocalFileURL, this.loDocument.mobjProperties.FileName,
                                            this.loDocument.mobjProperties.FileDestiPath, this.loDocument.mobjProperties.LastFolderID, this.loDocument.mobjProperties.VersionNo);
                                        }
                                        this.loDocument.mobjProperties.isOpenAfterMerge = false;
                                        this.loDocument.removeFromDraftsAndRecent();
                                    }
                                }

                            }
                            else
                            {
                                // A server document that is not marked online is kept as a drafts
                                // entry instead of being uploaded.
                                SeldaTra.DraftsList lobjDraftList = new SeldaTra.DraftsList();
                                lobjDraftList.AddDraftsFile(this.loDocument.mobjProperties.ID, this.loDocument.mobjProperties.FileName, this.loDocument.mobjProperties.LocalFileURL,
                                    this.loDocument.mobjProperties.ShortURL, this.loDocument.mobjProperties.MLink, this.loDocument.mobjProperties.FeedMLink,
                                    this.loDocument.mobjProperties.VersionNo, this.loDocument.mobjProperties.LastFolderID, this.loDocument.mobjProperties.objSite.Name, this.loDocument.mobjProperties.LastFolderPath,
                                    this.loDocument.mobjProperties.LastModifiedBy, this.loDocument.mobjProperties.LastModifiedOn, this.loDocument.mobjProperties.Description, this.loDocument.mobjProperties.FileName,
                                    this.loDocument.mobjProperties.UpdatedAt, this.loDocument.mobjProperties.objSite.URL, this.loDocument.mobjProperties.Isonline, this.loDocument.mobjProperties.FileDestiPath, this.loDocument.mobjProperties.IsNewVersionAvailable, this.loDocument.mobjProperties.IsSaveToDrafts);
                                if (this.CurrentRibbon != null)
                                {
                                    this.CurrentRibbon.Invalidate();
                                }
                            }
                        }

                    }
                    else if (this.loDocument.mobjProperties != null && this.loDocument.mobjProperties.Isonline && mblnIsSaveLocalClicked == false)
                    {
                        // Offline or with online mode off, a document marked online gets the
                        // offline notice and a drafts entry. This is skipped when the save came
                        // from the save-local path, which records its own draft.
                        ConnectorHelper.ShowMessage(Helper.GetOfflineMessage(pobjPresentation.Name, pobjPresentation.Path), "Offline Mode", "OK", "Exclamation");
                        SeldaTra.DraftsList lobjDraftList = new SeldaTra.DraftsList();
                        lobjDraftList.AddDraftsFile(this.loDocument.mobjProperties.ID, this.loDocument.mobjProperties.FileName, this.loDocument.mobjProperties.LocalFileURL,
                            this.loDocument.mobjProperties.ShortURL, this.loDocument.mobjProperties.MLink, this.loDocument.mobjProperties.FeedMLink,
                            this.loDocument.mobjProperties.VersionNo, this.loDocument.mobjProperties.LastFolderID, this.loDocument.mobjProperties.objSite.Name, this.loDocument.mobjProperties.LastFolderPath,
                            this.loDocument.mobjProperties.LastModifiedBy, this.loDocument.mobjProperties.LastModifiedOn, this.loDocument.mobjProperties.Description, this.loDocument.mobjProperties.FileName,
                            this.loDocument.mobjProperties.UpdatedAt, this.loDocument.mobjProperties.objSite.URL, this.loDocument.mobjProperties.Isonline, this.loDocument.mobjProperties.FileDestiPath, this.loDocument.mobjProperties.IsNewVersionAvailable, this.loDocument.mobjProperties.IsSaveToDrafts);
                        if (this.CurrentRibbon != null)
                        {
                            this.CurrentRibbon.Invalidate();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjPowerPointApplication_PresentationBeforeSave " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Closes the error window if one is set, clearing the active wrapper's dsError first, then
        /// overwrites the local copy through the active presentation's wrapper.
        /// </summary>
        public void OverwriteButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                CurrentDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            CurrentDocument.OverwriteLocal(true, null);
        }
        /// <summary>
        /// Same teardown as the overwrite handler, then downloads and merges through the active
        /// presentation's wrapper.
        /// </summary>
        public void MergeButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                CurrentDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            CurrentDocument.DownloadAndMerge(false, true, null);
        }

        #region New

        /// <summary>
        /// Registers a new presentation as a non-server document and starts its timer job, unless
        /// an add-in flow has set the shared server flag; in that case the flag is only reset. The
        /// save-related ribbon controls are refreshed, and the FenroDor tab is shown when the
        /// configuration asks for it.
        /// </summary>
        private void mobjPowerPointApplication_AfterNewPresentation(Microsoft.Office.Interop.PowerPoint.Presentation pobjPresentation)
        {
            try
            {
                DeleteTempFolder();
                if (mblnIsServerDocument == false)
                {
                    AddDocument(pobjPresentation, false, false, pobjPresentation.Path, null);
                    mobjDocuments[pobjPresentation].StartTimerJob();
                }
                mblnIsServerDocument = false;
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");

                // The publishing configuration is loaded on first use, because openFenroDorTab is
                // read from it just below.
                if (DocUserConfig.document == null)
                {
                    DocUserConfig xls = new DocUserConfig();
                    xls.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
                }
                if (DocUserConfig.document.openFenroDorTab == true)
                {
                    InitializeRibbonTab("FenroDor", true);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -PowerPointApplication - mobjPowerPointApplication_AfterNewPresentation() -" + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        #endregion

        #region Open

        /// <summary>
        /// Sorts each opened presentation into one of three routes. A web link carrying
        /// open_from_web=true skips registration and is passed to OpenServerDocument on a new
        /// thread. A file under the sync folder is handed to the sync process and closed after two
        /// seconds, when sync is enabled and a site exists. Any other file is registered as a
        /// server document if it matches a recent-list entry for a configured site, and as a plain
        /// document otherwise; Open registers its own presentations.
        /// </summary>
        private void mobjPowerPointApplication_PresentationOpen(Microsoft.Office.Interop.PowerPoint.Presentation pobjPresentation)
        {
            bool isSyncTriggered = false;
            try
            {
                DeleteTempFolder();
                string pptPath = pobjPresentation.FullName;
                // Both markers must be present; a link with only one of them falls through to the
                // other checks.
                if (pptPath.Contains("https://") && pptPath.Contains("open_from_web=true"))
                {
                    isSyncTriggered = true;
                }
                else if (mblnIsOpenCalled == false)
                {
                    DocumentConfiguration lobjDocumentConfiguration = new DocumentConfiguration();
                    Document lobjDocumentSettings = lobjDocumentConfiguration.GetDocumentDetails();

                    if (lobjDocumentSettings != null && lobjDocumentSettings.syncDonwloadFolder != null && lobjDocumentSettings.syncDonwloadFolder != string.Empty)
                    {
                        // The sync root is rebuilt from the configured download folder. For
                        // example, "D:\Sync\" gives "D:\Sync\FenroDorSync\". Trailing backslashes
                        // are trimmed first so the path does not end up with a doubled separator.
                        Constants.FENRODORSYNCFOLDERPATH = lobjDocumentSettings.syncDonwloadFolder.TrimEnd('\\') + @"\FenroDorSync\";
                    }
                    // StartsWith is case-sensitive here, so a path that differs from the sync
                    // folder only in letter case is not treated as a sync file.
                    if (lobjDocumentSettings != null && lobjDocumentSettings.isFenroDorSyncEnabled && pptPath.StartsWith(Constants.FENRODORSYNCFOLDERPATH))
                    {
                        FenroDorSites sites = new FenroDorSites();
                        SiteOffice fenroDorSite = null;
                        // Only the first configured site is used for sync opens.
                        foreach (SiteOffice site in sites.Sites)
                        {
                            fenroDorSite = site;
                            break;
                        }
                        if (fenroDorSite != null)
                        {
                            OpenSyncDocument lobjOpenSyncDoc = new OpenSyncDocument(pptPath, fenroDorSite);
                            // When no site is configured or the sync process does not start,
                            // execution continues past this block and reaches the common
                            // registration code below.
                            if (lobjOpenSyncDoc.StartOpenSyncDocProcess())
                            { 
                            openFromSync = true;
                            // The close runs on a separate MTA thread after a two-second wait, so
                            // this handler can return first. A failure is logged on that thread.
                            ThreadStart threadStartVar = () =>
    {
                                try
                                {
                                    System.Threading.Thread.Sleep(2000);
                                    pobjPresentation.Close();
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("pobjPresentation close for SYNC Exception " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
                                }
                            };
                                 System.Threading.Thread objThread1 = new System.Threading.Thread(threadStartVar);
                            objThread1.SetApartmentState(System.Threading.ApartmentState.MTA);
                            objThread1.Start();
                            return;
                            }
                        }
                    }
                    else
                    {
                        // Preview documents skip the recent-list lookup and reach the common
                        // registration code below.
                        if (Helper.mblnIsPreviewDocument == false)
                        {
                            InitializeRibbonTab("Home", true);
                            RecentFileList lobjRecentList = new SeldaTra.RecentFileList("PowerPoint");
                            RecentFile lobjRecentFile = new RecentFile();
                            lobjRecentFile = lobjRecentList.GetRecentFile(pobjPresentation.FullName);
                            if (lobjRecentFile != null)
                            {
                                FenroDorSites lobjSites = new FenroDorSites();
                                SiteOffice lobjSite = null;
                                foreach (SiteOffice obj in lobjSites.Sites)
                                {
                                    // Site URLs are compared after trimming and upper-casing, so
                                    // values that differ only in letter case or surrounding spaces
                                    // match.
                                    if (obj.URL.Trim().ToUpper() == lobjRecentFile.SiteURL.Trim().ToUpper())
                                    {
                                        lobjSite = obj;
                                        break;
                                    }
                                }
                                if (lobjSite != null)
                                {
                                    // When the from-recent flag is already set, any registered
                                    // wrapper whose presentation has the same full name is dropped
                                    // before the new one is added.
                                    ResetDocumentCollectionForFilesFromRecent(pobjPresentation.FullName.Trim());

                                    DocumentProperties objProperties = new DocumentProperties(
                                                                        lobjRecentFile.ID
                                                                        , lobjRecentFile.FileName
                                                                        , lobjRecentFile.LocalFileURL
                                                                        , lobjRecentFile.ShortURL
                                                                        , lobjRecentFile.MLink
                                                                        , lobjRecentFile.FeedMLink
                                                                        , lobjRecentFile.VersionNo
                                                                        , lobjRecentFile.LastFolderID
                                                                        , lobjSite
                                                                        , lobjRecentFile.LastFolderPath
                                                                        , lobjRecentFile.LastModifiedBy
                                                                        , lobjRecentFile.LastModifiedOn
                                                                        , lobjRecentFile.Description
                                                                        , lobjRecentFile.UpdatedAt
                                                                        , lobjRecentFile.Isonlinemode
                                                                        , lobjRecentFile.FileDestiPath
                                                                        , lobjRecentFile.IsNewVersionAvailable
                                                                        , lobjRecentFile.IsSaveToDrafts
                                                                        , string.Empty
                                                                        , false);

                                    // These flags make the after-open handler start the merge
                                    // timer and co-author session. They also make the code below
                                    // show the FenroDor tab instead of registering a plain
                                    // document.
                                    mblnIsFileFromRecentList = true;
                                    mblnIsServerDocument = true;
                                    AddDocument(pobjPresentation, true, true, pobjPresentation.FullName, objProperties);
                                }
                            }
                        }
                    }
                }

                // mblnIsServerDocument is true here after a recent-list match, while Open is
                // running, or while OpenServerDocument's worker has it set. In those cases no
                // plain wrapper is added, and the FenroDor tab is shown instead.
                if (mblnIsServerDocument == false && isSyncTriggered==false)
                {
                    mblnIsServerDocument = false;


                    AddDocument(pobjPresentation, false, false, pobjPresentation.Path, null);
                    mobjDocuments[pobjPresentation].StartTimerJob();
                }
                else if(isSyncTriggered==false)
                {
                    InitializeRibbonTab("FenroDor", true);
                }
                // The shared flag is reset for the next open; Open resets it again once
                // Presentations.Open returns.
                mblnIsServerDocument = false;
                if (CurrentRibbon != null)
                {
                    this.CurrentRibbon.Invalidate();
                }

                if (isSyncTriggered)
                {
                    // The dispatcher is taken on the event thread so OpenServerDocument can queue
                    // its registration back onto this thread.
                    System.Windows.Threading.Dispatcher lobjCurrentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    ThreadStart threadStartVar = () => { OpenServerDocument(pobjPresentation, lobjCurrentDispatcher); };
                    Thread objThread = new Thread(threadStartVar);
                    objThread.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -PowerPointApplication - mobjPowerPointApplication_PresentationOpen() -" + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion


        /// <summary>
        /// Registers one presentation that is already open as a plain document. Presentations are
        /// numbered from 1: with exactly two open the second is taken, and with one, or three or
        /// more, the first.
        /// </summary>
        public override void AddFirstDocument()
        {
            if (mobjPowerPointApplication.Presentations.Count > 0)
            {
                if (mobjPowerPointApplication.Presentations.Count == 2)
                    AddDocument(mobjPowerPointApplication.Presentations[2], false, false, mobjPowerPointApplication.Presentations[2].Path, null);
                else
                    AddDocument(mobjPowerPointApplication.Presentations[1], false, false, mobjPowerPointApplication.Presentations[1].Path, null);
            }
        }

        /// <summary>
        /// Returns the wrapper of the active presentation, or null when that presentation is not
        /// registered. Any exception while reading ActivePresentation, such as when no presentation
        /// is open, is swallowed and also gives null.
        /// </summary>
        public override OfficeDocument CurrentDocument
        {
            get
            {
                try
                {
                    if (mobjDocuments.ContainsKey(mobjPowerPointApplication.ActivePresentation))
                    {
                        return mobjDocuments[mobjPowerPointApplication.ActivePresentation];
                    }
                    else
                    {
                        return null;
                    }
                }
                catch { }
                return null;
                
            }
        }

        public override OfficeApplication Application
        {
            get
            {
                return this;
            }
        }

        public Microsoft.Office.Interop.PowerPoint.Application PowerPointObject
        {
            get
            {
                return mobjPowerPointApplication;
            }
        }

        /// <summary>
        /// Removes the registered wrapper whose presentation full name equals the given path,
        /// ignoring case and surrounding spaces, but only while the from-recent flag is set. If
        /// several match, the last one enumerated is removed, and presentations whose name cannot
        /// be read are logged and skipped. Removal waits until after the loop, because a dictionary
        /// cannot change while its keys are enumerated.
        /// </summary>
        public void ResetDocumentCollectionForFilesFromRecent(string pstrFileURL)
        {
            if (mblnIsFileFromRecentList == true)
            {
                Microsoft.Office.Interop.PowerPoint.Presentation lobjPresentation = null;
                foreach (Microsoft.Office.Interop.PowerPoint.Presentation pptPresentation in mobjDocuments.Keys)
                {
                    try
                    {
                        if (pstrFileURL.Trim().ToUpper() == pptPresentation.FullName.Trim().ToUpper())
                        {
                            lobjPresentation = pptPresentation;
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("OfficeApplication.cs -PowerPointApplication - ResetDocumentCollectionForFilesFromRecent " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
                    }
                }
                if (lobjPresentation != null)
                {
                    mobjDocuments.Remove(lobjPresentation);
                }
            }
        }

        /// <summary>
        /// Opens a file for the add-in and registers it with the given properties. An already
        /// registered presentation with the same full name blocks the open with an error window.
        /// Otherwise the shared flags are set around Presentations.Open, and the wrapper counts as
        /// online only for the FenroDor repository type. Online documents go to the recent list and
        /// start co-authoring or their timer, and a wrapper whose presentation can no longer be
        /// read is purged.
        /// </summary>
        public override void Open(string pstrFileURL, DocumentProperties pobjProperties, bool IsReview = false)
        {
            try
            {
                if (mobjDocuments != null)
                {
                    foreach (Microsoft.Office.Interop.PowerPoint.Presentation objPresentation in mobjDocuments.Keys)
                    {
                        try
                        {
                            // The match ignores case and surrounding spaces. If reading FullName
                            // throws, the exception is logged and the loop moves on to the next
                            // presentation.
                            if (pstrFileURL.Trim().ToUpper() == objPresentation.FullName.Trim().ToUpper())
                            {
                                ErrorMessageWindow lobjMessageWindow = new ErrorMessageWindow();

                                Helper.CreateModalDialog(lobjMessageWindow);

                                lobjMessageWindow.ErrorMessage = "The document with the name '" + objPresentation.Name + "' is already open. You cannot open two documents with the same name from the same location. To open the document either close the document that's currently open, or change the location of the document.";
                                lobjMessageWindow.Title = "Error";
                                lobjMessageWindow.SetImageProperty("ERROR");
                                lobjMessageWindow.ShowDialog();
                                return;
                            }
                        }
                        catch (Exception esx)
                        {
                            Helper.WriteToLogFile("OfficeApplication.cs -PowerPointApplication - Open() -" + esx.Message + "::" + esx.StackTrace, LoggingLevel.Error);
                        }
                    }
                }

                // Set before the open so the open handlers see an add-in open. PresentationOpen
                // then skips its recent-list and sync routes and registers no plain wrapper, and
                // AfterPresentationOpen picks up mobjPPTProperties.
                mblnIsServerDocument = true;
                mblnIsOpenCalled = true;
                mblnOpenedServerDoc = true;
                mobjPPTProperties = pobjProperties;
                // Opens the file read-write, not as untitled, and with a window.
                Microsoft.Office.Interop.PowerPoint.Presentation objPPTPresenation = mobjPowerPointApplication.Presentations.Open(pstrFileURL, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
                objPPTPresenation.Application.Activate();
                // These two are reset once PowerPoint returns. mblnOpenedServerDoc and
                // mobjPPTProperties stay set until the after-open handler clears them.
                mblnIsOpenCalled = false;
                mblnIsServerDocument = false;
                bool lblnIsOnlineDocument;
                if (pobjProperties.repositoryID == RepositoryType.FenroDor)
                {
                    lblnIsOnlineDocument = true;
                    
                }
                else
                {
                    lblnIsOnlineDocument = false;
                    // Repository documents that are not FenroDor are registered as non-server and
                    // get no co-authoring session or recent-list entry.
                    mblnIsServerDocument = false;
                }
                // AddDocument ignores a presentation that is already registered, so the first
                // registration decides its flags and properties.
                AddDocument(objPPTPresenation, lblnIsOnlineDocument, mblnIsFileFromRecentList, pstrFileURL, pobjProperties);

                if (lblnIsOnlineDocument)
                {
                    // CurrentDocument is read from the active presentation, which was activated
                    // just after opening.
                    if (CurrentDocument != null)
                    {
                        RecentFileList lobjRecentList = new RecentFileList(CurrentDocument.GetDocumentType());
                        lobjRecentList.AddRecentFiles(pobjProperties.ID, pobjProperties.FileName, pobjProperties.LocalFileURL, pobjProperties.ShortURL
                               , pobjProperties.MLink, pobjProperties.FeedMLink, pobjProperties.VersionNo, pobjProperties.LastFolderID,
                               pobjProperties.objSite.Name, pobjProperties.LastFolderPath, pobjProperties.LastModifiedBy, pobjProperties.LastModifiedOn, pobjProperties.Description, 
                               pobjProperties.FileName, pobjProperties.UpdatedAt, pobjProperties.objSite.URL, pobjProperties.Isonline, 
                               pobjProperties.FileDestiPath, pobjProperties.IsNewVersionAvailable, pobjProperties.IsSaveToDrafts);

                        // Without the overwrite-local flag, the properties are reapplied, the task
                        // pane is filled and co-authoring starts. With it, the existing timer is
                        // restarted, or a new timer job is started when there is none.
                        if (Helper.mblnIsOverwriteLocalVersionRibbonClick == false)
                        {
                            CurrentDocument.mobjProperties = pobjProperties;
                            CurrentDocument.FillTaskpaneData();
                            CurrentDocument.StartCoAuthorSession(false, false);
                        }
                        else
                        {
                            if (CurrentDocument.mobjTimer != null)
                            {
                                CurrentDocument.mobjTimer.Start();
                            }
                            else
                            {
                                CurrentDocument.StartTimerJob();
                            }
                        }
                    }
                }

                if (mobjDocuments.Count > 0)
                {
                    // Purges a wrapper whose presentation throws when its name is read. Only the
                    // last such wrapper found is removed per call, and removal waits until
                    // enumeration has finished.
                    Microsoft.Office.Interop.PowerPoint.Presentation presenationTemp = null;
                    foreach (Microsoft.Office.Interop.PowerPoint.Presentation objPresentation in mobjDocuments.Keys)
                    {
                        try
                        {
                            if (objPresentation.Name.Trim() != string.Empty)
                            {
                                Helper.WriteToLogFile(objPresentation.Name.Trim() + " Is Open", LoggingLevel.Debug);
                            }
                        }
                        catch (Exception esx)
                        {
                            presenationTemp = objPresentation;
                            Helper.WriteToLogFile("OfficeApplication.cs -PowerPointApplication - Open() -" + esx.Message + "::" + esx.StackTrace, LoggingLevel.Error);
                        }
                    }
                    if (presenationTemp != null)
                    {
                        mobjDocuments.Remove(presenationTemp);
                    }
                }
                // The major version is the text before the first dot: "12.0" gives 12 and sets the
                // flag, while "16.0" gives 16 and leaves it unchanged. This method only ever sets
                // the flag, never clears it.
                string strOfficeVersion = objPPTPresenation.Application.Version.Split('.')[0];
                int intOfficeVersion = Convert.ToInt32(strOfficeVersion);
                if (intOfficeVersion < 14)
                {
                    Helper.mblnIsPowerpoint2007 = true;
                }
                if (this.CurrentRibbon != null)
                {
                    this.CurrentRibbon.Invalidate();
                    this.CurrentRibbon.InvalidateControl("tglbtnSocial");

                    this.CurrentRibbon.InvalidateControl("menuDashboard");

                    this.CurrentRibbon.InvalidateControl("menuUpdate");
                    this.CurrentRibbon.InvalidateControl("btnSaveandPublish");
                    this.CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    this.CurrentRibbon.InvalidateControl("btnSaveAs");
                    this.CurrentRibbon.InvalidateControl("btnSaveLocal");
                }
                // The merge timer is started for the active document whatever its repository type.
                this.CurrentDocument.StartMergeTimerJob();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -PowerPointApplication - Open() -" + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Creates and stores a wrapper only for a presentation not yet registered; a repeated call
        /// is ignored, so the first registration wins. Server documents get their task pane filled
        /// immediately.
        /// </summary>
        public void AddDocument(Microsoft.Office.Interop.PowerPoint.Presentation pobjDocument, bool pblnIsServerDocument, bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties)
        {
            if (!mobjDocuments.ContainsKey(pobjDocument))
            {
                PowerPointDocument lobjDocument = new PowerPointDocument(pobjDocument, pblnIsServerDocument, pblnIsFileFromRecentList, pstrFilePath, pobjProperties, this);
                mobjDocuments.Add(pobjDocument, lobjDocument);
                if (pblnIsServerDocument)
                {
                    FillTaskPaneData(lobjDocument);
                }
            }
        }

        /// <summary>
        /// Removes the wrapper only when the active presentation is registered; otherwise nothing
        /// is removed. When at most one wrapper remains, for example after going from two to one,
        /// the document-dependent ribbon controls are refreshed.
        /// </summary>
        public void RemoveDocument(Microsoft.Office.Interop.PowerPoint.Presentation pobjDocument)
        {
            if (CurrentDocument != null)
            {
                mobjDocuments.Remove(pobjDocument);
                if (mobjDocuments.Count <= 1)
                {
                    CurrentRibbon.InvalidateControl("tglbtnSocial");

                    CurrentRibbon.InvalidateControl("menuDashboard");

                    CurrentRibbon.InvalidateControl("menuUpdate");
                    CurrentRibbon.InvalidateControl("btnSaveandPublish");
                    CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    CurrentRibbon.InvalidateControl("btnSaveAs");
                    CurrentRibbon.InvalidateControl("btnSaveLocal");
                }
            }

        }
    }
}
