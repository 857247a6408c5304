/*
 * Wraps one open Word document for the add-in and implements the save, merge, preview, reload and
 * close operations of OfficeDocument through Word interop. The constructor stores its arguments in
 * inherited fields, hooks Word's Close event and then runs InitializeDocument, which may auto-lock
 * the application's CurrentDocument. Save writes a dated copy and the target file and passes both
 * to UploadFile. Most operations that save through Word set mblnIsSaveRibbonClicked around the
 * save and clear it in a finally block. A socket engine sends upload requests and plugin settings
 * to the push-notification endpoint, and upload requests go out only once Word is idle and the
 * document saves.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Word = Microsoft.Office.Interop.Word;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;
using SeldaTra;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;

namespace OfficeConnectUI.MSOffice
{
    public class WordDocument : OfficeDocument , IDisposable
    {
        /// <summary>
        /// The live Word COM document. The close handler passes it to RemoveDocument, and the
        /// mobjDocuments lookup elsewhere in this class is keyed by a Word document.
        /// </summary>
        public Word.Document mobjDocument;
        /// <summary>
        /// Passed by ref for every optional interop argument that Word should treat as omitted.
        /// </summary>
        private Object mobjMissing = Missing.Value;

        /// <summary>
        /// Leaves every field unset and does not hook the Close event, so the close handler never
        /// runs for an instance built this way.
        /// </summary>
        public WordDocument() { }

        /// <summary>
        /// isDocumentModified starts false and is set to true only when an upload request is queued
        /// in SendFileUploadRequest.
        /// </summary>
        public WordDocument(Word.Document pobjDocument, bool pblnIsServerDocument, bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties, OfficeApplication pobjApplication)
        {
            isDocumentModified = false;
            Helper.WriteToLogFile("WordDocument.cs -  WordDocument start", LoggingLevel.Info, null, false);
            mobjApplication = pobjApplication;
            mobjDocument = pobjDocument;
            mblnIsServerDocument = pblnIsServerDocument;
            mstrFilePath = pstrFilePath;
            mobjProperties = pobjProperties;
            CurrentDocumentName = pobjDocument.Name;
            mblnIsFileFromRecentList = pblnIsFileFromRecentList;
            ((Word.DocumentEvents)mobjDocument).Close += new Word.CloseEventHandler(mobjDocEvents_Close);
            // Runs last, after the fields are filled and the Close handler is attached. It
            // inspects the application's CurrentDocument, which need not be this instance.
            InitializeDocument();
            Helper.WriteToLogFile("WordDocument.cs -  WordDocument end", LoggingLevel.Info, null, false);
        }

        #region Dispose Methods

        /// <summary>
        /// Finalizer that runs the same socket teardown as Dispose when the object is collected.
        /// </summary>
        ~WordDocument()
        {
            Dispose();
        }

        /// <summary>
        /// Releases only socket state: it disconnects and detaches the three socket handlers. The
        /// Word document and its Close handler are left untouched. A null socketEngine makes this a
        /// no-op.
        /// </summary>
        public void Dispose()
        {
            Helper.WriteToLogFile("WordDocument.cs -  Dispose start", LoggingLevel.Info, null, false);
            if (socketEngine != null)
            {
                socketEngine.Disconnect();
                socketEngine.socketConnectedEvent -= socketEngine_socketConnectedEvent;
                socketEngine.socketDisConnectedEvent -= socketEngine_socketDisConnectedEvent;
                socketEngine.socketRecieveEvent -= socketEngine_socketRecieveEvent;
            }
        }

        #endregion Dispose Methods

        #region Private Methods

        /// <summary>
        /// Removing the word document variable in OfficeApplication, when word document is saved as in local folder
        /// </summary>
        public void RemoveDocumentAfterSaveAsEvent(Word.Document pobjWordDocument)
        {
            try
            {
                // Paths are lower-cased on both sides, so a Save As that only changes letter case
                // is not treated as a new location.
                string lstrCurrentDocumentPath = pobjWordDocument.FullName.ToLower();
                string lstrDocumentPath = string.Empty;
                if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties != null)
                {
                    if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties != null)
                    {
                        lstrDocumentPath = ((WordApplication)mobjApplication).CurrentDocument.mobjProperties.LocalFileURL.ToLower();
                    }
                }

                // If CurrentDocument has no properties or an empty LocalFileURL, nothing is
                // unregistered, but the ribbon is still invalidated below.
                if (!string.IsNullOrEmpty (lstrDocumentPath))
                {
                    // A differing path means the document was saved somewhere other than its
                    // tracked local file. For example, tracked c:\w\a.docx and saved d:\b.docx
                    // leads to cleanup of the registered entry.
                    if (lstrCurrentDocumentPath != lstrDocumentPath)
                    {
                        // Looks up the wrapper registered for this Word document; a null result
                        // skips all cleanup.
                        OfficeDocument lobjOfficeDoc = ((WordApplication)mobjApplication).mobjDocuments[pobjWordDocument];
                        if (lobjOfficeDoc != null)
                        {
                            if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties != null)
                            {
                                if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties.isChecked)
                                {
                                    // Unlocks only when the check-out user's id, as a string,
                                    // equals the site's ID. The unlock acts on CurrentDocument,
                                    // not necessarily on lobjOfficeDoc.
                                    if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() == ((WordApplication)mobjApplication).CurrentDocument.mobjProperties.objSite.ID)
                                    {
                                        ((WordApplication)mobjApplication).CurrentDocument.UnLockDocument(false);
                                    }
                                }
                            }


                            // When co-authoring is on and the overwrite-local ribbon flag is not
                            // set, the co-author session is ended. Otherwise only a running timer
                            // is aborted.
                            if (!SeldaTra.Helper.mblnIsOverwriteLocalVersionRibbonClick && DocUserConfig.document.enableCoAuthoring)
                            {
                                lobjOfficeDoc.EndCoAuthorSession();
                            }
                            else if (lobjOfficeDoc.mobjTimer != null)
                            {
                                lobjOfficeDoc.mobjTimer.Abort();
                            }

                            // A file saved under the data folder stays registered and any other
                            // location is unregistered. For example, with data path c:\data,
                            // saving to c:\data\site\a.docx keeps the entry.
                            string lstrFenroDorOfficeFolderLocation = SeldaTra.Helper.GetFenroDorDataPath().ToLower();
                            if (!lstrCurrentDocumentPath.ToLower().StartsWith(lstrFenroDorOfficeFolderLocation))
                            {
                                ((WordApplication)mobjApplication).RemoveDocument(pobjWordDocument);
                            }
                        }
                    }
                }
            }
            catch (Exception anyEx)
            {
                // Failures are logged and swallowed, so the ribbon invalidation that follows
                // always runs.
                Helper.WriteToLogFile("OfficeApplication.cs-  mobjWordApplicationObject_DocumentBeforeSave Ex1_" + anyEx.Message, LoggingLevel.Info);
            }
            mobjApplication.CurrentRibbon.Invalidate();
        }

        /// <summary>
        /// Auto-locks CurrentDocument on open when configuration asks for it. The target must be a
        /// server document that is not checked out and was not opened by Merge, which sets
        /// isOpenAfterMerge.
        /// </summary>
        public void InitializeDocument()
        {
            // The configuration lives in a static field and is loaded on first use.
            // sendOfficePluginSettingsToFenroDor repeats the same lazy load.
            if (DocUserConfig.document == null)
            {
                DocUserConfig pobjDocUserConfig = new DocUserConfig();
                pobjDocUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }
            if (DocUserConfig.document.autoLockOfficeDocument)
            {
                if (((WordApplication)mobjApplication).CurrentDocument != null)
                {
                    if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties != null)
                    {
                        if (!((WordApplication)mobjApplication).CurrentDocument.mobjProperties.isChecked && ((WordApplication)mobjApplication).CurrentDocument.mblnIsServerDocument && (!((WordApplication)mobjApplication).CurrentDocument.mobjProperties.isOpenAfterMerge))
                        { 
                            ((WordApplication)mobjApplication).CurrentDocument.LockDocument(true);
                            ((WordApplication)mobjApplication).CurrentRibbon.Invalidate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This event is called when the document is closed by the user
        /// </summary>
        private void mobjDocEvents_Close()
        {
            // Handler for Word's Close event. It aborts this instance's timer, unlocks
            // CurrentDocument when the check-out user id matches the site ID, unregisters this
            // document and refreshes the ribbon.
            Helper.WriteToLogFile("WordDocument.cs -  mobjDocEvents_Close start", LoggingLevel.Info, null, false);
            try
            {
                if (mobjTimer != null)
                {
                    mobjTimer.Abort();
                }

                if (((WordApplication)mobjApplication).CurrentDocument != null)
                {
                    if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties != null)
                    {
                        if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties.isChecked)
                        {
                            if (((WordApplication)mobjApplication).CurrentDocument.mobjProperties.CheckedOutUser.id.ToString() == ((WordApplication)mobjApplication).CurrentDocument.mobjProperties.objSite.ID)
                            {
                                ((WordApplication)mobjApplication).CurrentDocument.UnLockDocument(false);
                            }
                        }
                    }
                }
                 ((WordApplication)mobjApplication).RemoveDocument(mobjDocument);
                // Count is read after RemoveDocument, so the refresh runs when one or no documents
                // remain. For example, closing the second of two documents leaves one and triggers
                // it.
                if (((WordApplication)mobjApplication).mobjDocuments.Count <= 1)
                {
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("tglbtnSocial");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("menuDashboard");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("menuUpdate");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("btnSaveandPublish");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("btnSaveandPublish1");
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("btnSaveAs"); 
                    ((WordApplication)mobjApplication).CurrentRibbon.InvalidateControl("btnSaveLocal"); 
                    ((WordApplication)mobjApplication).CurrentRibbon.Invalidate();
                }
            }
            catch (Exception anyEx)
            {
                // Errors are logged and swallowed so Word's own close continues.
                Helper.WriteToLogFile("WordDocument.cs -  mobjDocEvents_Close " + anyEx.Message + ": :" + anyEx.StackTrace, LoggingLevel.Error, null, true);
            }

            Helper.WriteToLogFile("WordDocument.cs -  mobjDocEvents_Close end", LoggingLevel.Info, null, false);
        }

        /// <summary>
        /// Builds a comparison preview as XPS without touching the open document. It saves the
        /// document and copies its local file under a new name. It then opens that copy and
        /// pobjFileToOpen read-only in a separate hidden Word instance, merges them into a new
        /// document and saves the result to pstrTempXPS. Returns false on any failure.
        /// </summary>
        public override Boolean Preview(Object pobjFileToOpen, string pstrTempXPS)
        {
            Helper.WriteToLogFile("WordDocument.cs -  Preview start", LoggingLevel.Info, null, false);

            object lobjMissing = Missing.Value;
            object readOnly = true;
            object confirmConversion = false;
            // The first side of the comparison is the current document's LocalFileURL, not the
            // pobjFileToOpen argument.
            object pobjFileToOpen1 = mobjProperties.LocalFileURL;
            Microsoft.Office.Interop.Word.Application newApplication = null;
            try
            {
                mblnIsSaveRibbonClicked = true;
                mobjDocument.Save();
                mblnIsSaveRibbonClicked = true;
                newApplication = new Microsoft.Office.Interop.Word.Application();
                // The insert position is one before the last dot. For example, "C:\d\report.docx"
                // has its dot at 11, the insert goes at 10, and the copy becomes
                // "C:\d\repor_OnlyPreviewFilet.docx". A path with no dot gives index -2, Insert
                // throws, and the method returns false.
                int periodPos = mobjProperties.LocalFileURL.LastIndexOf('.');
                Object pstrfilepath = pobjFileToOpen1.ToString().Insert(periodPos - 1, "_OnlyPreviewFile");
                // Overwrite is true, so a copy left from an earlier preview is replaced.
                File.Copy(pobjFileToOpen1.ToString(), pstrfilepath.ToString(), true);
                // By position, true goes to ReadOnly and false goes to AddToRecentFiles and
                // Visible, so the copy opens read-only, hidden and off the recent list. The second
                // Open below uses the same arguments.
                Microsoft.Office.Interop.Word.Document firstDocument = newApplication.Documents.Open(ref pstrfilepath, ref lobjMissing,
       ref readOnly, ref confirmConversion, ref lobjMissing, ref lobjMissing,
       ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing,
       ref lobjMissing, ref confirmConversion, ref lobjMissing, ref lobjMissing,
       ref lobjMissing, ref lobjMissing);
                newApplication.Visible = false;
                Microsoft.Office.Interop.Word.Document secondDocument = newApplication.Documents.Open(ref pobjFileToOpen, ref lobjMissing,
                  ref readOnly, ref confirmConversion, ref lobjMissing, ref lobjMissing,
                  ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing,
                  ref lobjMissing, ref confirmConversion, ref lobjMissing, ref lobjMissing,
                  ref lobjMissing, ref lobjMissing);
                // wdCompareDestinationNew puts the merged result in a new document, so neither
                // source file is changed. Comparison runs at word level and formatting is taken
                // from the revised side.
                Microsoft.Office.Interop.Word.Document resultDocument =
                newApplication.MergeDocuments(firstDocument, secondDocument,
                Microsoft.Office.Interop.Word.WdCompareDestination.wdCompareDestinationNew,
                Microsoft.Office.Interop.Word.WdGranularity.wdGranularityWordLevel,
                true, true, true, true, true, true, true, true, true, true,
                string.Empty, string.Empty,
                Microsoft.Office.Interop.Word.WdMergeFormatFrom.wdMergeFormatFromRevised);
                object lobjTempXPS = pstrTempXPS;
                object lobjSaveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXPS;
                // wdFormatXPS makes Word write the merged result as an XPS file at pstrTempXPS.
                resultDocument.SaveAs(ref lobjTempXPS, ref lobjSaveFormat, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref confirmConversion, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing);


                ((Microsoft.Office.Interop.Word._Document)secondDocument).Close(ref lobjMissing, ref lobjMissing, ref lobjMissing);
                ((Microsoft.Office.Interop.Word._Document)firstDocument).Close(ref lobjMissing, ref lobjMissing, ref lobjMissing);
                ((Microsoft.Office.Interop.Word._Document)resultDocument).Close(ref confirmConversion, ref lobjMissing, ref lobjMissing);
                // On success this deletes the caller's file pobjFileToOpen as well as the copy; on
                // an exception neither file is deleted and the hidden Word instance is quit.
                File.Delete(pobjFileToOpen.ToString());
                File.Delete(pstrfilepath.ToString());
                ((Microsoft.Office.Interop.Word._Application)newApplication).Quit(ref lobjMissing, ref lobjMissing, ref lobjMissing);
                return true;
            }
            catch (Exception anyEx)
            {
                // The hidden instance is quit without saving, and any failure while quitting is
                // ignored so the method can still return false.
                Helper.WriteToLogFile("XPSDocumentViewer.cs -  Window_Loaded " + anyEx.Message + ": :" + anyEx.StackTrace, LoggingLevel.Error, null, true);
                try
                {
                    if (newApplication != null)
                    {
                        object lobjDoNotSave = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                        ((Microsoft.Office.Interop.Word._Application)newApplication).Quit(ref lobjDoNotSave, ref lobjMissing, ref lobjMissing);
                    }
                }
                catch (Exception) { }
                return false;
            }
            finally
            {
                // The finally block clears the save flag on success, failure and early return
                // alike.
                mblnIsSaveRibbonClicked = false;
                Helper.WriteToLogFile("WordDocument.cs -  Preview end", LoggingLevel.Info, null, false);
            }
        }
        #endregion

        #region Abstract Methods

        /// <summary>
        /// Save the current document to the specified Folder
        /// </summary>
        public override Boolean Save(string pstrFolderID, string pstrFileName, SiteOffice pobjSite, ref BackgroundWorker pobjBackgroundWorker)
        {
                 // Saves in two steps: first to a dated copy, then to the final file name, and it
                 // uploads both. It returns true only when UploadFile answers "200". Any exception
                 // yields false, and the dated copy is always deleted at the end.
                 Helper.WriteToLogFile("WordDocument.cs-  Save start", LoggingLevel.Error, null, false);
            mblnIsSaveRibbonClicked = true;
            object filename = null;
            Object lstrServerFileURL = null;

            string lstrFolderID = string.Empty;
            string lstrResponse = string.Empty;

            try
            {
                // Only an exactly empty name falls back to the stored FileName; a whitespace-only
                // name is used as given.
                if (pstrFileName == string.Empty)
                {
                    pstrFileName = mobjProperties.FileName;
                }

                // A null pstrFolderID throws here and the method returns false. A whitespace-only
                // ID falls back to LastFolderID.
                if(pstrFolderID.Trim() != string.Empty)
                    lstrFolderID = pstrFolderID;
                else
                    lstrFolderID = mobjProperties.LastFolderID;

                // The branch below checks pstrFolderID without trimming. A whitespace-only ID
                // therefore takes the else branch, with LastFolderID as the folder.
                mstrLastFolderID = lstrFolderID;
                //Get the Filename
                if (mobjProperties != null && pstrFolderID == string.Empty)
                {
                    lstrServerFileURL = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf(@"\")) + @"\" + pstrFileName;
                    // With LocalFileURL "C:\w\a.docx" and name "a.docx", the target is
                    // "C:\w\a.docx" and the copy is "C:\w\<dd-MMM-yyyy>_a.docx".
                    filename = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf(@"\")) + @"\" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;
                }
                else
                {
                    //Create a Temporary filename
                    lstrServerFileURL = Helper.GetDirectoryPath(pobjSite.Name, lstrFolderID) + @"\" + pstrFileName;
                    // This branch adds an extra leading underscore, giving
                    // "<dir>\_<dd-MMM-yyyy>_<name>".
                    filename = Helper.GetDirectoryPath(pobjSite.Name, lstrFolderID) + @"\" + "_" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;
                }

                object lobjMissing = Missing.Value;
                object lblnPrompt = false;

                // A copy left from an earlier save on the same day is removed first, so SaveAs
                // does not meet an existing file.
                if (System.IO.File.Exists(filename.ToString()))
                {
                    System.IO.File.Delete(filename.ToString());
                }

                    object lobjAllowSubstitutions = false;
                    // The dated copy is written first; the second SaveAs to the target then leaves
                    // Word working on the target file.
                    mobjDocument.SaveAs(ref filename, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjAllowSubstitutions, ref lobjMissing, ref lblnPrompt, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing);

                /** Change done to overcome issue in a Word Temp file not accessable **/
                try
                {
                    // A failed delete is only logged, and the SaveAs below then tries to write
                    // over the existing file.
                    if (System.IO.File.Exists(lstrServerFileURL.ToString()))
                    {
                        System.IO.File.Delete(lstrServerFileURL.ToString());
                    }
                }
                catch (Exception anyEx)
                {
                    Helper.WriteToLogFile("WordDocument.cs -  Save " + anyEx.Message + "::" + anyEx.StackTrace, LoggingLevel.Error, null, true);
                }

                mobjDocument.SaveAs(ref lstrServerFileURL, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lblnPrompt, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing);

                // UploadFile gets the original pstrFolderID, not the resolved lstrFolderID, along
                // with both file paths.
                lstrResponse = UploadFile(pstrFolderID, filename.ToString(), lstrServerFileURL.ToString(), pstrFileName, pobjSite, ref pobjBackgroundWorker);

                Helper.WriteToLogFile("WordDocument.cs-  Save end", LoggingLevel.Error, null, false);
                if (lstrResponse == "200")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception lex)
            {
                // Errors are logged at Info level and reported as false rather than thrown.
                Helper.WriteToLogFile("WordDocument.cs -  Save " + lex.Message + "::" + lex.StackTrace, LoggingLevel.Info, null, false);
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                try
                {
                    // Runs on every exit path. If filename was never assigned, ToString throws and
                    // the failure is only logged.
                    File.Delete(filename.ToString().Trim());
                }
                catch (Exception lex)
                {
                    Helper.WriteToLogFile("WordDocument.cs -  Save " + lex.Message + "::" + lex.StackTrace, LoggingLevel.Info, null, false);
                }
                Helper.WriteToLogFile("WordDocument.cs -  Save end", LoggingLevel.Info, null, false);
            }
        }

        /// <summary>
        /// Merge the opened doucment with the document specified
        /// </summary>
        public override Boolean Merge(string pstrFileToMerge, Boolean pblnIsReview, Int32 pintVersionNo)
        {
            // Saves the document, then opens pstrFileToMerge in the same Word instance and merges
            // it into this document. Outside review mode it accepts and hides all revisions. It
            // then records the new version number, saves the document properties and reloads them.
            Helper.WriteToLogFile("WordDocument.cs -  Merge start", LoggingLevel.Info, null, false);
            object lobjMissing = Missing.Value;
            object Confirmconversion = true;
            object readOnly = false;
            object pobjFileToOpen = pstrFileToMerge;
            try
            {
                mblnIsSaveRibbonClicked = true;
                mobjDocument.Save();
                mblnIsSaveRibbonClicked = true;
                Microsoft.Office.Interop.Word.Application newApplication = mobjDocument.Application;
                // Setting this before the merge keeps InitializeDocument from auto-locking the
                // document when it is opened after the merge.
                mobjProperties.isOpenAfterMerge = true;

                // By position, true goes to ReadOnly and false goes to AddToRecentFiles and
                // Visible, so the incoming file opens read-only, hidden and off the recent list.
                Microsoft.Office.Interop.Word.Document secondDocument =
                newApplication.Documents.Open(ref pobjFileToOpen, ref lobjMissing, ref Confirmconversion, ref readOnly, ref lobjMissing,
                ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing,
                ref readOnly, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing);

                // In review mode, revision tracking is on before the merge, so the merged changes
                // stay visible as tracked revisions.
                if (pblnIsReview)
                {
                    mobjDocument.TrackRevisions = true;
                }
                // wdCompareDestinationOriginal writes the merge into mobjDocument itself, which is
                // why the following steps act on mobjDocument.
                Microsoft.Office.Interop.Word.Document resultDocument =
                newApplication.MergeDocuments(mobjDocument, secondDocument,
                Microsoft.Office.Interop.Word.WdCompareDestination.wdCompareDestinationOriginal,
                Microsoft.Office.Interop.Word.WdGranularity.wdGranularityWordLevel,
                true, true, true, true, true, true, true, true, true, true,
                string.Empty, string.Empty,
                Microsoft.Office.Interop.Word.WdMergeFormatFrom.wdMergeFormatFromRevised);

                // Outside review mode, the merged changes are accepted and revision marks are
                // hidden, leaving a clean updated document.
                if (!pblnIsReview)
                {
                    mobjDocument.AcceptAllRevisions();
                    mobjDocument.ShowRevisions = false;
                }
                ((Microsoft.Office.Interop.Word._Document)secondDocument).Close(ref lobjMissing, ref lobjMissing, ref lobjMissing);
                
               
                //Save the document properties to reflect the new Version
                mobjProperties.VersionNo = pintVersionNo.ToString();
                // The version number has to be set before the properties are saved so that the
                // saved properties carry it.
                SaveDocumentPropertiesForNewVersion(false);


                //Get the updated mobjProperties
                GetFileInformation();

                return true;
            }
            catch (Exception anyEx)
            {
                Helper.WriteToLogFile("WordDocument.cs-  Merge() -  " + anyEx.Message + "::" + anyEx.StackTrace, LoggingLevel.Error, null, true);
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                Helper.WriteToLogFile("WordDocument.cs -  Merge end", LoggingLevel.Info, null, false);
            }
        }

        /// <summary>
        /// Closes the Word document without saving. Errors are logged and not rethrown, and Word's
        /// Close event still reaches the close handler.
        /// </summary>
        public override void Close()
        {
            Helper.WriteToLogFile("WordDocument.cs -  Close start", LoggingLevel.Info, null, false);
            try
            {
                object lobjSaveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                object lobjOriginalFormat = mobjMissing;
                object lobjRouteDocument = mobjMissing;
                ((Microsoft.Office.Interop.Word._Document)mobjDocument).Close(ref lobjSaveChanges, ref lobjOriginalFormat, ref lobjRouteDocument);
            }
            catch (Exception anyEx)
            {
                Helper.WriteToLogFile("WordDocument.cs- Close() - " + anyEx.Message + "::" + anyEx.StackTrace, LoggingLevel.Error, null, true);
            }
            Helper.WriteToLogFile("WordDocument.cs -  Close End", LoggingLevel.Info, null, false);
        }

        /// <summary>
        /// Reloads the current opened document
        /// </summary>
        public override void Reload(Int32 pintVersionNo)
        {
            Helper.WriteToLogFile("WordDocument.cs -  Reload start", LoggingLevel.Info, null, false);
            try
            {
                // Reload and the version update share one try block. If Reload throws, VersionNo
                // keeps its old value.
                mobjDocument.Reload();
                mobjProperties.VersionNo = pintVersionNo.ToString();
            }
            catch (Exception anyEx)
            {
                Helper.WriteToLogFile("WordDocument.cs- Reload() - " + anyEx.Message + "::" + anyEx.StackTrace, LoggingLevel.Error, null, true);
            }
            Helper.WriteToLogFile("WordDocument.cs -  Reload end", LoggingLevel.Info, null, false);
        }

        /// <summary>
        /// Queues an upload request for the push-notification service and returns at once; the
        /// message is sent later from a background thread.
        /// </summary>
        public void SendFileUploadRequest(string fileID, string filePath, string fileName, string destinationFolderName, string destinationFolderID, string versionNumber)
        {
            // After Connect the code waits a fixed 500 ms and does not check the connection again
            // before the request is queued.
            if (!socketEngine.ConnectionState())
            {
                socketEngine.Connect(Constants.PUSH_NOTIFICATION_URL);
                try
                {
                    System.Threading.Thread.Sleep(500);
                }
                catch (Exception)
                {
                }
            }

            destinationFolderName = FormetFilePath(destinationFolderName);
            // A null folder name becomes empty, so the message still has its fourth field.
            if (destinationFolderName == null)
            {
                destinationFolderName = string.Empty;
            }

            isDocumentModified = true;

            // The thread polls once per second. It waits first until Word reports no background
            // saves, then until a Save call succeeds, and only then sends the request.
            Thread file_save_uploader = new Thread(() =>
            {
                try
                {
                    // isBusy reports busy when the interop call fails, so an unreachable Word
                    // keeps this loop waiting.
                    while (isBusy(mobjDocument))
                    {
                        Thread.Sleep(1000);
                    }

                    while (!isSaved(mobjDocument))
                    {
                        Thread.Sleep(1000);
                    }

                    Helper.WriteToLogFile("WordDocument.cs- SendFileUploadRequest() - " + fileID + "::" + filePath + "::" + fileName, LoggingLevel.Error);
                    // The path, name and folder are escaped and the IDs and version are not. For
                    // example, path "C:\a b.docx" is sent as "C%3A%5Ca%20b.docx".
                    socketEngine.Send("UploadFile=" + fileID + "&" + Uri.EscapeDataString(filePath) + "&" + Uri.EscapeDataString(fileName) + "&" + Uri.EscapeDataString(destinationFolderName) + "&" + destinationFolderID + "&" + versionNumber);

                }
                catch (Exception anyEx)
                {
                    Helper.WriteToLogFile("WordDocument.cs- SendFileUploadRequest() - " + anyEx.Message + "::" + anyEx.StackTrace, LoggingLevel.Error, null, true);
                }
            });
            // As a background thread it does not keep the process alive if Word shuts down while
            // it is still waiting.
            file_save_uploader.IsBackground = true;
            file_save_uploader.Start();
        }

        /// <summary>
        /// True while Word's BackgroundSavingStatus is above zero, meaning background saves are
        /// still pending. Any interop exception also counts as busy.
        /// </summary>
        private bool isBusy(Word.Document oDoc)
        {
            try
            {
                Word.Application oWord = oDoc.Application;

                if (oWord.BackgroundSavingStatus > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Treats a Save call that returns without an exception as success. It sets
        /// mblnIsSaveRibbonClicked from the uploader thread, the same field that the UI-side
        /// operations set and clear.
        /// </summary>
        private bool isSaved(Word.Document oDoc)
        {
            try
            {
                mblnIsSaveRibbonClicked = true;
                oDoc.Save();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {

                mblnIsSaveRibbonClicked = false;
            }
        }

        /// <summary>
        /// Sends the four configuration flags as their bool ToString values joined by "&amp;", for
        /// example "OfficePluginSettings=True&amp;False&amp;True&amp;True". It loads the
        /// configuration lazily and connects first if needed.
        /// </summary>
        public void sendOfficePluginSettingsToFenroDor() {


            if (DocUserConfig.document == null)
            {
                DocUserConfig pobjDocUserConfig = new DocUserConfig();
                pobjDocUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }
            if (!socketEngine.ConnectionState())
            {
                socketEngine.Connect(Constants.PUSH_NOTIFICATION_URL);
                try {
                    System.Threading.Thread.Sleep(500);
                }
                catch (Exception)
                {
                }
            }
            socketEngine.Send("OfficePluginSettings=" + DocUserConfig.document.isEnableOfficeplugin.ToString() + "&" + DocUserConfig.document.autoLockOfficeDocument.ToString() + "&" + DocUserConfig.document.enableCoAuthoring.ToString() + "&" + DocUserConfig.document.openFenroDorTab.ToString());
        }
        #endregion
    }
}
