/*
 * Wraps an open PowerPoint presentation for the add-in. It saves the presentation to local folder
 * paths and passes them to the inherited upload, merges or previews server versions through the
 * PPT helpers, and sends requests over an inherited push-notification socket. Every save this
 * class starts runs with mblnIsSaveRibbonClicked set to true, and a finally block clears it, so an
 * exception cannot leave it set. Dispose disconnects the socket and unhooks its three handlers;
 * the finalizer calls Dispose as well. PushNotificationData is a plain holder of string fields.
 */
using System;
using Office = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using System.ComponentModel;
using SeldaTra;
using System.Threading;
using Microsoft.Office.Interop.PowerPoint;
using OfficeUtility;
using Microsoft.Office.Core;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// Holds the fields of one push notification as strings.
    /// </summary>
    public class PushNotificationData
    {
        public string attachmentID;
        public string status;
        public string userID;
        public string userName;
        public string message;
        public string photo;
        public string fileVersionNo;

        /// <summary>
        /// Sets every field to an empty string so that a new instance has no null fields.
        /// </summary>
        public PushNotificationData()
        {
            attachmentID = string.Empty;
            message = string.Empty;
            photo = string.Empty;
            status = string.Empty;
            userID = string.Empty;
            userName = string.Empty;
            fileVersionNo = string.Empty;
        }
    }

    /// <summary>
    /// Binds one PowerPoint presentation to the document state inherited from OfficeDocument:
    /// properties, paths, flags and the socket engine.
    /// </summary>
    public class PowerPointDocument : OfficeDocument, IDisposable
    {
        #region Private Variables
        /// <summary>
        /// The presentation that Save, Merge, Preview and the upload thread act on; the constructor
        /// sets it.
        /// </summary>
        private PowerPoint.Presentation mobjDocument;
        #endregion

        #region Constructor
        public PowerPointDocument() { }

        /// <summary>
        /// Copies the arguments into the inherited fields and takes the document name from the
        /// presentation itself. pobjDocument must not be null, because its Name is read here.
        /// InitializeDocument is called last and has an empty body.
        /// </summary>
        public PowerPointDocument(PowerPoint.Presentation pobjDocument, bool pblnIsServerDocument,
                                    bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties, OfficeApplication pobjApplication)
        {
            isDocumentModified = false;
            Helper.WriteToLogFile("PowerPointDocument.cs -  PowerPointDocument start", LoggingLevel.DEBUG);
            mobjApplication = pobjApplication;
            mobjDocument = pobjDocument;
            mblnIsServerDocument = pblnIsServerDocument;
            mstrFilePath = pstrFilePath;
            mobjProperties = pobjProperties;
            CurrentDocumentName = pobjDocument.Name;
            mblnIsFileFromRecentList = pblnIsFileFromRecentList;
            InitializeDocument();
            Helper.WriteToLogFile("PowerPointDocument.cs -  PowerPointDocument end", LoggingLevel.DEBUG);
        }

        /// <summary>
        /// Finalizer that runs the same socket cleanup as Dispose if the object is collected
        /// without being disposed.
        /// </summary>
        ~PowerPointDocument()
        {
            Dispose();
        }

        #endregion

        #region Document Related Functions
        /// <summary>
        /// Disconnects the socket and removes the three handlers this document hooked up. Nothing
        /// is done when socketEngine is null. It can run twice, once from a caller and again from
        /// the finalizer.
        /// </summary>
        public void Dispose()
        {
            Helper.WriteToLogFile("WordDocument.cs -  Dispose start", LoggingLevel.DEBUG);
            if (socketEngine != null)
            {
                socketEngine.Disconnect();
                socketEngine.socketConnectedEvent -= new SocketEngine.NotifySocketConnectedEvent(socketEngine_socketConnectedEvent);
                socketEngine.socketDisConnectedEvent -= new SocketEngine.NotifySocketConnectedEvent(socketEngine_socketDisConnectedEvent);
                socketEngine.socketRecieveEvent -= new SocketEngine.NotifySocketRecieveEvent(socketEngine_socketRecieveEvent);
            }
        }

        public void InitializeDocument()
        {

        }
        #endregion

        #region "Document Actions"
        /// <summary>
        /// Writes two copies and uploads them. The dated copy is saved first and the server-named
        /// copy last, so the open presentation ends up bound to the server path. Errors are
        /// logged and make this return false.
        /// </summary>
        public override bool Save(string pstrFolderID, string pstrFileName, SiteOffice pobjSite, ref BackgroundWorker pobjBackgroundWorker)
        {
            Helper.WriteToLogFile("PowerPointDocument.cs -  Save start", LoggingLevel.DEBUG);
            mblnIsSaveRibbonClicked = true;
            string rstrLocalFilePath = string.Empty;
            string rstrServerFilePath = string.Empty;
            string mstrContainerID = string.Empty;
            try
            {
                // An empty file name falls back to the name stored in the document properties.
                if (pstrFileName == string.Empty)
                    pstrFileName = mobjProperties.FileName;

                // A folder ID that is blank after trimming means the last folder recorded in the
                // properties is used.
                if (pstrFolderID.Trim() != string.Empty)
                    mstrContainerID = pstrFolderID;
                else
                    mstrContainerID = mobjProperties.LastFolderID;

                mstrLastFolderID = mstrContainerID;

                // The condition compares the untrimmed ID, so a folder ID of only spaces takes the
                // site-folder branch below, using LastFolderID as the container.
                if (mobjProperties != null && pstrFolderID == string.Empty)
                {
                    // Both paths share the folder of the local file. For a LocalFileURL of
                    // C:\a\deck.pptx and the name deck.pptx, the server path is C:\a\deck.pptx and
                    // the local path is C:\a\<day-month-year>_deck.pptx.
                    rstrServerFilePath = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf("\\")) + "\\" + pstrFileName;
                    rstrLocalFilePath = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf("\\")) + "\\" + System.DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;
                }
                else
                {
                    // In the site folder the dated copy also gets a leading underscore:
                    // <folder>\_<day-month-year>_deck.pptx.
                    rstrServerFilePath = Helper.GetDirectoryPath(pobjSite.Name, mstrContainerID) + "\\" + pstrFileName;
                    rstrLocalFilePath = Helper.GetDirectoryPath(pobjSite.Name, mstrContainerID) + "\\_" + System.DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;
                }

                // Any leftover file is deleted first, so SaveAs writes to a clean path.
                if (System.IO.File.Exists(rstrLocalFilePath))
                {
                    System.IO.File.Delete(rstrLocalFilePath);
                }

                mobjDocument.SaveAs(rstrLocalFilePath, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);

                if (System.IO.File.Exists(rstrServerFilePath))
                {
                    System.IO.File.Delete(rstrServerFilePath);
                }
                mobjDocument.SaveAs(rstrServerFilePath, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                // Both paths are passed on, and the dated copy is deleted in the finally block
                // once the upload call returns.
                UploadFile(pstrFolderID, rstrLocalFilePath, rstrServerFilePath, pstrFileName, pobjSite, ref pobjBackgroundWorker);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PowerPointDocument -  Save() - " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR, null, true);
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                try
                {
                    // If an error happens before the local path is built, it is still empty here;
                    // File.Delete then throws, and the catch below only logs it.
                    System.IO.File.Delete(rstrLocalFilePath.Trim());
                }
                catch (Exception e)
                {
                    Helper.WriteToLogFile("PowerPointDocument -  Save() - " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR, null, true);
                }
                Helper.WriteToLogFile("PowerPointDocument.cs -  Save end", LoggingLevel.DEBUG);
            }
            return true;
        }

        /// <summary>
        /// Closes the presentation in the host. Failures are logged and not passed on.
        /// </summary>
        public override void Close()
        {
            Helper.WriteToLogFile("PowerPointDocument.cs -  Close start", LoggingLevel.DEBUG, null, false);
            try
            {
                mobjDocument.Close();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PowerPointDocument.cs- Close() - " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR, null, true);
            }
            Helper.WriteToLogFile("PowerPointDocument.cs -  Close end", LoggingLevel.DEBUG, null, false);
        }

        /// <summary>
        /// Does nothing, whatever the version number.
        /// </summary>
        public override void Reload(int pintVersionNo)
        {
        }

        /// <summary>
        /// Merges a server version into the open presentation: in review the changes stay marked for
        /// review, otherwise they are accepted. On success the presentation is at the new version.
        /// </summary>
        public override bool Merge(string pstrFileToMerge, bool pblnIsReview, int pintVersionNo)
        {
            Helper.WriteToLogFile("PowerPointDocument.cs -  Merge start", LoggingLevel.DEBUG);
            mblnIsSaveRibbonClicked = true;
            try
            {
                // The open presentation is saved before merging, so the file on disk matches what
                // is in the host.
                mobjDocument.Save();
                if (!PPT.Merge(mobjDocument, pstrFileToMerge, pblnIsReview))
                {
                    // A failed merge returns early, and the version number stays unchanged.
                    return false;
                }
                // Only an accepted merge is saved again. In review the changes stay unsaved for
                // the user to act on.
                if (!pblnIsReview)
                {
                    mobjDocument.Save();
                }
                // The new version number is recorded only after the merge succeeds, and then the
                // properties for the new version are saved.
                mobjProperties.VersionNo = pintVersionNo.ToString();
                SaveDocumentPropertiesForNewVersion(false);
                return true;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PowerPointDocument.cs -  Merge() - " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR, null, true);
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                Helper.WriteToLogFile("PowerPointDocument.cs -  Merge end", LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Writes an XPS preview of the local presentation merged with pobjFileToOpen. A copy of the
        /// local file is merged in the host (as a preview document, so the open handlers leave it
        /// alone), exported and closed; the open presentation is not changed.
        /// </summary>
        public override bool Preview(object pobjFileToOpen, string pstrTempXPS)
        {
            Helper.WriteToLogFile("PowerPointDocument.cs -  Preview start", LoggingLevel.DEBUG);
            // Inserts a suffix before the last dot, for example C:\x\deck.pptx becomes
            // C:\x\deck_OnlyPreviewFile.pptx. This runs outside the try, so a path with no dot
            // makes Insert throw to the caller.
            string lstrPreviewCopy = mobjProperties.LocalFileURL.Insert(mobjProperties.LocalFileURL.LastIndexOf('.'), "_OnlyPreviewFile");
            Presentation lobjPreview = null;
            try
            {
                // The preview flag and the save flag are set before the copy is opened. The
                // finally block clears both.
                Helper.mblnIsPreviewDocument = true;
                mblnIsSaveRibbonClicked = true;
                // Saving first means the copy on disk holds the latest edits.
                mobjDocument.Save();
                System.IO.File.Copy(mobjProperties.LocalFileURL, lstrPreviewCopy, true);
                // Opens the copy read-write, as a titled file and without a window, so the user
                // never sees it.
                lobjPreview = mobjDocument.Application.Presentations.Open(lstrPreviewCopy, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                lobjPreview = PPT.PreviewMerge(lobjPreview, pobjFileToOpen.ToString());
                lobjPreview.SaveAs(pstrTempXPS, PpSaveAsFileType.ppSaveAsXPS, MsoTriState.msoFalse);
                // Marks the copy as saved so that Close does not ask to save changes.
                lobjPreview.Saved = MsoTriState.msoTrue;
                lobjPreview.Close();
                lobjPreview = null;
                System.IO.File.Delete(lstrPreviewCopy);
                return true;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("PowerPointDocument.cs -  Preview() - " + e.Message + "::" + e.StackTrace, LoggingLevel.ERROR, null, true);
                if (lobjPreview != null)
                {
                    lobjPreview.Close();
                }
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                Helper.mblnIsPreviewDocument = false;
                Helper.WriteToLogFile("PowerPointDocument.cs -  Preview end", LoggingLevel.DEBUG);
            }
        }
        #endregion


        #region Web Socket Related Functions

        /// <summary>
        /// Function will send the request to server to make the decision if the file is opened in the same machine or different machine
        /// </summary>
        /// <param name="fileID"></param>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="destinationFolderName"></param>
        /// <param name="destinationFolderID"></param>
        /// <param name="versionNumber"></param>
        public void SendFileUploadRequest(string fileID, string filePath, string fileName, string destinationFolderName, string destinationFolderID, string versionNumber)
        {
            // Reconnects if the socket is down, then pauses half a second before anything is sent.
            if (!(socketEngine.ConnectionState()))
            {
                socketEngine.Connect(Constants.PUSH_NOTIFICATION_URL);
                try
                {
                    System.Threading.Thread.Sleep(500);
                }
                catch (Exception ex) { }
            }

            // FormetFilePath may return null; the folder name is then an empty string, so the
            // message still has six fields.
            destinationFolderName = FormetFilePath(destinationFolderName);

            if (destinationFolderName == null)
                destinationFolderName = string.Empty;

            // The document is marked as modified before the background work begins.
            isDocumentModified = true;
            // The waiting and sending run on a separate thread, so the caller returns at once. Any
            // error on that thread is only logged.
            Thread getFilesThread = new Thread(() =>
           {
               try
               {
                   //If document is busy wait till it will free
                   while (isBusy(mobjDocument))
                   {
                       System.Threading.Thread.Sleep(1000);
                   }

                   //Save the changes before uploading if it is not saved already
                   while (!isSaved(mobjDocument))
                   {
                       System.Threading.Thread.Sleep(1000);
                   }                 
                   //Send the request to the server
                   socketEngine.Send("UploadFile=" + fileID + "&" + Uri.EscapeDataString(filePath) + "&" + Uri.EscapeDataString(fileName) + "&" + Uri.EscapeDataString(destinationFolderName) + "&" + destinationFolderID + "&" + versionNumber);
               }
               catch (Exception ex)
               {
                   Helper.WriteToLogFile("PowerPointDocument.cs- SendFileUploadRequest() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
               }
           }
                );
            // A background thread does not keep the process alive if the host exits while it is
            // still waiting.
            getFilesThread.IsBackground = true;
            getFilesThread.Start();
        }

        /// <summary>
        /// Function will check if the file available to save or not
        /// </summary>
        /// <param name="oDoc"></param>
        /// <returns></returns>
        private bool isBusy(Presentation oDoc)
        {
            try
            {
                Application oApp = oDoc.Application;
                // Both outcomes of the Saved check return false, so only the COM rejection handled
                // below makes this return true.
                if (oDoc.Saved == Microsoft.Office.Core.MsoTriState.msoTrue)
                {
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Office rejects calls while it is busy; any other error means the presentation is unavailable.
                if (e.ErrorCode == unchecked((int)0x80010001) || e.ErrorCode == unchecked((int)0x8001010A))
                    return true;
                // Other COM errors are rethrown, and the upload thread logs them and sends
                // nothing.
                throw;
            }
        }

        /// <summary>
        /// Function will save the file if it's not saved already
        /// </summary>
        /// <param name="oDoc"></param>
        /// <returns></returns>
        private bool isSaved(Presentation oDoc)
        {
            try
            {
                // The save is done with the save flag set, and the flag is cleared whether or not
                // the save succeeds.
                mblnIsSaveRibbonClicked = true;
                oDoc.Save();
                return true;
            }
            catch
            {
                // Any exception counts as not saved, so the caller keeps retrying.
                return false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
            }
        }

        /// <summary>
        /// Sends four settings from the document configuration over the socket, on the caller's
        /// thread.
        /// </summary>
        public void sendOfficePluginSettingsToFenroDor()
        {

            // When no configuration is loaded, one is built from the publishing configuration file
            // before it is read.
            if (DocUserConfig.document == null)
            {
                DocUserConfig docUserConfig = new DocUserConfig();
                docUserConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }

            if (!(socketEngine.ConnectionState()))
            {
                socketEngine.Connect(Constants.PUSH_NOTIFICATION_URL);
                try
                {
                    System.Threading.Thread.Sleep(500);
                }
                catch (Exception ex) { }
            }
            // Sends the four values as text, in a fixed order, joined by '&' and not escaped.
            socketEngine.Send("OfficePluginSettings=" + DocUserConfig.document.isEnableOfficeplugin.ToString() + "&" +
                DocUserConfig.document.autoLockOfficeDocument.ToString() + "&" +
                DocUserConfig.document.enableCoAuthoring.ToString() + "&" +
                DocUserConfig.document.openFenroDorTab.ToString());
        }
        #endregion
    }
}
