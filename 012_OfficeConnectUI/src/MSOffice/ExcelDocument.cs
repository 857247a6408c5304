/*
 * Wraps one open Excel workbook for the add-in. It saves the workbook to a dated path and a plain
 * path before handing both to the upload routine. It builds an XPS preview of another workbook
 * merged into a copy of the current file. It also merges an incoming workbook into the current one
 * through a hidden second Excel instance. Merge relies on a fixed order: save the live workbook,
 * let SaveLocalCopy write a dated copy and record its path in mstrTempPathSaveLocalCopy, let
 * MergeLocalFile read that path and replace the local file, then reopen it with OpenLocalCopy.
 * Many steps set mblnIsSaveRibbonClicked around their own Save calls and clear it afterwards, and
 * socket messages go through socketEngine, which is connected first when needed.
 */
using SeldaTra;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using static SeldaTra.DocUserConfig;
using Excel = Microsoft.Office.Interop.Excel;
namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// Works on the workbook in mobjDocument together with state that is used here but not declared
    /// in this class, such as mobjProperties, mobjApplication, socketEngine and several flags.
    /// </summary>
    public class ExcelDocument : OfficeDocument, IDisposable
    {
        /// <summary>
        /// The live workbook every operation acts on; MergeLocalFile repoints it at the merged
        /// workbook object.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Workbook mobjDocument;
        public static Microsoft.Office.Interop.Excel.Workbook mobjWorkBook;
        /// <summary>
        /// Passed for the optional COM arguments that Close leaves at Excel's defaults.
        /// </summary>
        private object mobjMissing = Missing.Value;
        /// <summary>
        /// Path of the dated copy written by SaveLocalCopy and read by MergeLocalFile, so
        /// SaveLocalCopy must run first; it is empty until then.
        /// </summary>
        private string mstrTempPathSaveLocalCopy = string.Empty;

        #region "--------------------------- Constructor -------------------------"
        /// <summary>
        /// Constructor
        /// </summary>
        public ExcelDocument()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pobjDocument"></param>
        /// <param name="pobjProperties"></param>
        public ExcelDocument(Microsoft.Office.Interop.Excel.Workbook pobjDocument, bool pblnIsServerDocument, bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties, OfficeApplication pobjApplication)
        {
            // A new wrapper starts unmodified; SendFileUploadRequest is the step in this class
            // that sets the flag to true.
            isDocumentModified = false;
            Helper.WriteToLogFile("ExcelDocument.cs -  ExcelDocument start", LoggingLevel.DEBUG);
            mobjApplication = pobjApplication;
            mobjDocument = pobjDocument;
            mblnIsServerDocument = pblnIsServerDocument;
            mstrFilePath = pstrFilePath;
            mobjProperties = pobjProperties;
            // Reads the workbook name straight away, so pobjDocument must not be null.
            CurrentDocumentName = pobjDocument.Name;
            mblnIsFileFromRecentList = pblnIsFileFromRecentList;
            // InitializeDocument has no body, so construction only stores the given values.
            InitializeDocument();
            Helper.WriteToLogFile("ExcelDocument.cs -  ExcelDocument end", LoggingLevel.DEBUG);
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ExcelDocument()
        {
            // Runs the same socket teardown as Dispose when the object is collected.
            Dispose();
        }
        #endregion
        /// <summary>
        /// Free un managed resources used in this class.
        /// </summary>
        public void Dispose()
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  Dispose start", LoggingLevel.DEBUG);
            // Only when a socket engine exists, it is disconnected and the three handlers built
            // from this instance's methods are removed, so events stop reaching this object.
            if (socketEngine != null)
            {
                socketEngine.Disconnect();
                socketEngine.socketConnectedEvent -= new SocketEngine.NotifySocketConnectedEvent(socketEngine_socketConnectedEvent);
                socketEngine.socketDisConnectedEvent -= new SocketEngine.NotifySocketConnectedEvent(socketEngine_socketDisConnectedEvent);
                socketEngine.socketRecieveEvent -= new SocketEngine.NotifySocketRecieveEvent(socketEngine_socketRecieveEvent);
            }
        }

        /// <summary>
        /// Has no body; calling it has no effect.
        /// </summary>
        public void InitializeDocument()
        {
        }

        /// <summary>
        /// Merges pobjFileToOpen into a copy of the current local file inside a hidden Excel
        /// instance and exports the result as XPS to pstrTempXPS; returns true on success and false
        /// after logging any error.
        /// </summary>
        public override bool Preview(object pobjFileToOpen, string pstrTempXPS)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  Preview start", LoggingLevel.DEBUG);
            object pobjReadOnly = false;
            Microsoft.Office.Interop.Excel.Application objXlApp = null;
            Microsoft.Office.Interop.Excel.Workbook objcomparereview = null;
            object objMissing = Missing.Value;
            try
            {
                // Creates an Excel application object from its COM class id and casts it to the
                // Excel Application interface, so the preview work stays out of the user's visible
                // instance.
                objXlApp = (Microsoft.Office.Interop.Excel.Application)System.Activator.CreateInstance(
                System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));

                objXlApp.Visible = false;
                // Saves the live workbook first so the copy made below holds its latest edits; the
                // flag is raised only for the duration of this save.
                mblnIsSaveRibbonClicked = true;
                mobjDocument.Save();
                mblnIsSaveRibbonClicked = false;
                objXlApp.DisplayAlerts = false;
                string strLastVersionFilePath = string.Empty;
                // Keeps the folder part including the last backslash, e.g. "C:\Docs\Budget.xlsx"
                // gives "C:\Docs\".
                strLastVersionFilePath = mobjProperties.LocalFileURL.ToString().Trim().Remove(mobjProperties.LocalFileURL.ToString().Trim().LastIndexOf('\\') + 1);
                // Builds the copy name from FileName, e.g. "Budget.xlsx" gives
                // "C:\Docs\Budget_OnlyPreviewFile.xlsx".
                strLastVersionFilePath = strLastVersionFilePath + Path.GetFileNameWithoutExtension(mobjProperties.FileName) + "_OnlyPreviewFile" + Path.GetExtension(mobjProperties.FileName);
                // Overwrites any copy left from an earlier preview.
                File.Copy(mobjProperties.LocalFileURL, strLastVersionFilePath, true);



                // Opens the copy read-write, with IgnoreReadOnlyRecommended and Editable both set
                // to true.
                objcomparereview = objXlApp.Workbooks.Open(strLastVersionFilePath.ToString(), objMissing, pobjReadOnly, objMissing, objMissing, objMissing, true, objMissing, objMissing, true, objMissing, objMissing, objMissing, objMissing, objMissing);
                // Merges the changes in pobjFileToOpen into the copy, and the export below
                // captures that merged state.
                objcomparereview.MergeWorkbook(pobjFileToOpen);
                objcomparereview.ExportAsFixedFormat(XlFixedFormatType.xlTypeXPS, pstrTempXPS, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                objcomparereview.Close(Missing.Value, Missing.Value, Missing.Value);
                objcomparereview = null;
                // The input file is consumed: it is deleted once the XPS exists, so callers must
                // not rely on it afterwards.
                File.Delete(pobjFileToOpen.ToString());

                if (File.Exists(strLastVersionFilePath.Trim()))
                {
                    File.Delete(strLastVersionFilePath.Trim());
                }
               
                objXlApp.DisplayAlerts = true;
                objXlApp.Quit();
                return true;
            }
            catch (Exception ex)
            {
                // Each cleanup call sits in its own try so a failed Close still lets Quit run and
                // the method still returns false; on this path the input file and the copy are
                // left on disk.
                Helper.WriteToLogFile("ExcelDocument.cs -  Preview " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.ERROR, null, true);
                try
                {
                    if (objcomparereview != null)
                    {
                        objcomparereview.Close(false, Missing.Value, Missing.Value);
                    }
                }
                catch (Exception) { }
                try
                {
                    if (objXlApp != null)
                    {
                        objXlApp.Quit();
                    }
                }
                catch (Exception) { }
                return false;
            }
            finally
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  Preview end", LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Save to server
        /// </summary>
        /// <param name="pstrFileName">File name to save file with</param>
        public override bool Save(string pstrFolderID, string pstrFileName, SiteOffice pobjSite, ref BackgroundWorker pobjBackgroundWorker)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  Save start", LoggingLevel.DEBUG);
            // Raised for the whole save and cleared in both the catch and the finally block.
            mblnIsSaveRibbonClicked = true;
            object objMissing = Missing.Value;
            object objReadOnly = false;
            string pobjTempFilepath = String.Empty;
            string pobjLocalTempFilepath = String.Empty;
            string strLastFolderID = string.Empty;
            try
            {
                // An empty name falls back to the stored file name.
                if (pstrFileName == string.Empty)
                {
                    pstrFileName = mobjProperties.FileName;
                }

                // A non-blank folder id wins; otherwise the last folder id from the properties is
                // used, and the chosen value is kept in mstrLastFolderID.
                if (pstrFolderID.Trim() != string.Empty)
                {
                    strLastFolderID = pstrFolderID;
                }
                else
                {
                    strLastFolderID = mobjProperties.LastFolderID;
                }

                mstrLastFolderID = strLastFolderID;

                // Turns off the compatibility checker for this workbook so the SaveAs calls below
                // do not run it.
                mobjDocument.CheckCompatibility = false;
                // An exactly empty folder id puts both files next to the current local file, e.g.
                // "C:\Docs\<dd-MMM-yyyy>_Budget.xlsx" and "C:\Docs\Budget.xlsx"; otherwise the
                // site folder is used and the dated name gets an extra leading underscore
                // ("\_<dd-MMM-yyyy>_Budget.xlsx").
                if (mobjProperties != null && pstrFolderID == string.Empty)
                {
                    pobjLocalTempFilepath = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf("\\")) + "\\" + pstrFileName;
                    pobjTempFilepath = mobjProperties.LocalFileURL.Substring(0, mobjProperties.LocalFileURL.LastIndexOf("\\")) + "\\" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;
                }
                else
                {
                    pobjLocalTempFilepath = Helper.GetDirectoryPath(pobjSite.Name, strLastFolderID) + "\\" + pstrFileName;
                    pobjTempFilepath = Helper.GetDirectoryPath(pobjSite.Name, strLastFolderID) + "\\_" + DateTime.Now.ToString("dd-MMM-yyyy")  + "_" + pstrFileName;
                }

                // Both branches run the same steps: any existing file is removed, then the
                // workbook is saved in xlShared access mode at the dated path and then at the
                // plain path.
                if (mblnIsServerDocument)
                {
                    if (System.IO.File.Exists(pobjTempFilepath))
                    {
                        System.IO.File.Delete(pobjTempFilepath);
                    }
                    mobjDocument.SaveAs(pobjTempFilepath, objMissing, objMissing, objMissing, objReadOnly, objMissing, Excel.XlSaveAsAccessMode.xlShared, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);

                    if (System.IO.File.Exists(pobjLocalTempFilepath))
                    {
                        System.IO.File.Delete(pobjLocalTempFilepath);
                    }
                    // Because this SaveAs comes last, the live workbook ends up bound to the plain
                    // path rather than the dated one.
                    mobjDocument.SaveAs(pobjLocalTempFilepath, objMissing, objMissing, objMissing, objReadOnly, objMissing, Excel.XlSaveAsAccessMode.xlShared, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                }
                else
                {
                    if (System.IO.File.Exists(pobjTempFilepath))
                    {
                        System.IO.File.Delete(pobjTempFilepath);
                    }
                    mobjDocument.SaveAs(pobjTempFilepath, objMissing, objMissing, objMissing, objReadOnly, objMissing, Excel.XlSaveAsAccessMode.xlShared, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);

                    if (System.IO.File.Exists(pobjLocalTempFilepath))
                    {
                        System.IO.File.Delete(pobjLocalTempFilepath);
                    }
                    mobjDocument.SaveAs(pobjLocalTempFilepath, objMissing, objMissing, objMissing, objReadOnly, objMissing, Excel.XlSaveAsAccessMode.xlShared, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);

                }

                // Passes both the dated and the plain path; the dated file is deleted in the
                // finally block once this returns or fails.
                UploadFile(pstrFolderID, pobjTempFilepath, pobjLocalTempFilepath, pstrFileName, pobjSite, ref pobjBackgroundWorker);
                // Adds the plain path to Excel's recent files list.
                mobjDocument.Application.RecentFiles.Add(pobjLocalTempFilepath);
            }
            catch (Exception ex)
            {
                try
                {
                    // This exception text gets a dialog explaining that tables or XML maps block
                    // saving in shared mode; any other error shows its raw message.
                    if (ex.Message == "Exception from HRESULT: 0x800A03EC")
                    {
                        MessageBoxButton buttons1 = MessageBoxButton.OK;
                        MessageBoxImage icon1 = MessageBoxImage.Asterisk;
                        MessageBox.Show("This workbook cannot be saved in a shared (co-author ready) mode because it contains Excel tables or XML maps. " +
                               "Please convert the tables to ranges and remove the XML maps to be able to collaboratively work on it with your colleagues and " +
                               "try to save the workbook again.", "Save Error", buttons1, icon1);
                    }
                    else
                    {
                        MessageBox.Show(ex.Message, "ERROR - ExcelDocument");
                    }
                    mblnIsSaveingDocument = false;
                    mblnIsSaveRibbonClicked = false;
                    return false;
                }
                catch (Exception ex1)
                {
                    // If showing the dialog throws, the error is only logged and execution leaves
                    // the catch and reaches the final return.
                    Helper.WriteToLogFile("ExcelDocument.cs -  Save " + ex1.Message + "::" + ex1.StackTrace, LoggingLevel.ERROR, null, true);
                }
            }
            finally
            {
                // Runs on every path, so only the plain file remains afterwards; a failed delete
                // is logged rather than thrown.
                mblnIsSaveRibbonClicked = false;
                try
                {
                    if (System.IO.File.Exists(pobjTempFilepath.Trim()))
                    {
                        System.IO.File.Delete(pobjTempFilepath.Trim());
                    }
                }
                catch (Exception exx1)
                {
                    Helper.WriteToLogFile("ExcelDocument.cs -  Save " + exx1.Message + "::" + exx1.StackTrace, LoggingLevel.ERROR, null, true);
                }
                Helper.WriteToLogFile("ExcelDocument.cs -  Save end", LoggingLevel.DEBUG);
            }
            return true;
        }

        /// <summary>
        /// Save to Local without upload to Fenrodor
        /// </summary>
        /// <param name="pstrFileName"></param>
        /// <returns></returns>
        public bool SaveLocalCopy(string pstrFolderID, string pstrFileName, SiteOffice pobjSite)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  SaveLocalCopy start", LoggingLevel.DEBUG);
            mblnIsSaveRibbonClicked = true;
            bool blnSaveToTempPath;
            string pobjTempFilepath;
            string strLastFolderID = string.Empty;
            try
            {

                pobjTempFilepath = String.Empty;

                if (pstrFileName == string.Empty)
                {
                    pstrFileName = mobjProperties.FileName;
                }

                if (pstrFolderID.Trim() != string.Empty)
                {
                    strLastFolderID = pstrFolderID;
                }
                else
                {
                    strLastFolderID = mobjProperties.LastFolderID;
                }

                mstrLastFolderID = strLastFolderID;

                // Keeps the folder part, e.g. "C:\Docs\Budget.xlsx" gives "C:\Docs\".
                String locFile = pstrFolderID.Trim().Remove(pstrFolderID.Trim().LastIndexOf('\\') + 1);
                // Inserts the date before the extension, e.g. "C:\Docs\Budget_<dd-MMM-yyyy>.xlsx".
                pobjTempFilepath = locFile + System.IO.Path.GetFileNameWithoutExtension(pstrFileName) + "_" + DateTime.Now.ToString("dd-MMM-yyyy") + System.IO.Path.GetExtension(pstrFileName);

                // Recorded even when no copy is written below.
                mstrTempPathSaveLocalCopy = pobjTempFilepath;
                // Only server documents get the copy; for any other document the method still
                // returns true without writing a file.
                if (mblnIsServerDocument)
                {
                    if (System.IO.File.Exists(pobjTempFilepath))
                    {
                        System.IO.File.Delete(pobjTempFilepath);
                    }

                    // Copies from pstrFolderID itself, which must therefore be an existing file
                    // path.
                    File.Copy(pstrFolderID, pobjTempFilepath, true);
                }

                blnSaveToTempPath = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument - SaveLocalCopy - " + ex.Message, LoggingLevel.ERROR, null, true);
                // Any failure, including path parsing, leaves the result false and is only logged.
                blnSaveToTempPath = false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                Helper.WriteToLogFile("ExcelDocument.cs -  SaveLocalCopy end", LoggingLevel.DEBUG);
            }
            return blnSaveToTempPath;
        }

        /// <summary>
        /// Searches for "*" backwards from the default start, so the first match in row order gives
        /// the last used row and the first in column order gives the last used column.
        /// </summary>
        private void FindLastRowColumn(Worksheet myExcelWorksheet)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  FindLastRowColumn start", LoggingLevel.DEBUG);
            int lastRow = myExcelWorksheet.Cells.Find("*", System.Reflection.Missing.Value,
                          System.Reflection.Missing.Value, System.Reflection.Missing.Value, Microsoft.Office.Interop.Excel.XlSearchOrder.xlByRows,
                          Microsoft.Office.Interop.Excel.XlSearchDirection.xlPrevious, false, System.Reflection.Missing.Value,
                          System.Reflection.Missing.Value).Row;
            int lastCol = myExcelWorksheet.Cells.Find("*", System.Reflection.Missing.Value,
                          System.Reflection.Missing.Value, System.Reflection.Missing.Value, Microsoft.Office.Interop.Excel.XlSearchOrder.xlByColumns,
                          Microsoft.Office.Interop.Excel.XlSearchDirection.xlPrevious, false, System.Reflection.Missing.Value,
                          System.Reflection.Missing.Value).Column;
            Helper.WriteToLogFile("ExcelDocument.cs -  FindLastRowColumn end", LoggingLevel.DEBUG);
        }





        /// <summary>
        /// Opens the incoming file in a hidden Excel instance, merges the dated copy from
        /// SaveLocalCopy into it, closes the live workbook, and replaces the local file with a copy
        /// of the incoming file; returns true on success.
        /// </summary>
        private bool MergeLocalFile(string pobjFileToOpen)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  MergeLocalFile start", LoggingLevel.DEBUG);
            string strTempFile = string.Empty;
            bool success = false;
            object objMissing = Missing.Value;
            object objReadOnly = false;
            Microsoft.Office.Interop.Excel.Application objXlApp = null;
            Microsoft.Office.Interop.Excel.Workbook objcomparereview = null;
            try
            {
                objXlApp = (Microsoft.Office.Interop.Excel.Application)System.Activator.CreateInstance(
                      System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
                objXlApp.DisplayAlerts = false;
                objXlApp.Visible = false;
                // Must already be set by SaveLocalCopy.
                strTempFile = mstrTempPathSaveLocalCopy;




                // Opens the incoming file read-write, with IgnoreReadOnlyRecommended and Editable
                // both set to true.
                objcomparereview = objXlApp.Workbooks.Open(pobjFileToOpen, objMissing, objReadOnly, objMissing, objMissing, objMissing, true, objMissing, objMissing, true, objMissing, objMissing, objMissing, objMissing, objMissing);
                objcomparereview.MergeWorkbook(strTempFile);
                // Marks the properties so the reopen that follows is handled as an open after
                // merge.
                mobjProperties.isOpenAfterMerge = true;
                // The live workbook is closed before its file is deleted and replaced on the next
                // lines.
                mobjDocument.Close(Missing.Value, Missing.Value, Missing.Value);
                if (File.Exists(mobjProperties.LocalFileURL))
                {
                    File.Delete(mobjProperties.LocalFileURL);
                }
                // Copies the incoming file from disk to the local path; the dated copy is still on
                // disk if something fails from here on.
                File.Copy(pobjFileToOpen, mobjProperties.LocalFileURL);
                // mobjDocument now refers to the merged workbook, which is closed right after;
                // OpenLocalCopy opens the file again.
                mobjDocument = objcomparereview;
                objcomparereview.Close(Missing.Value, Missing.Value, Missing.Value);
                objXlApp.DisplayAlerts = true;
                objXlApp.Quit();

                success = true;
            }
            catch (Exception ex)
            {
                success = false;
                // user cancel's document merge...
                if (objcomparereview != null)
                {
                    objcomparereview.Close(Missing.Value, Missing.Value, Missing.Value);
                }
                if (objXlApp != null)
                {
                    objXlApp.DisplayAlerts = true;
                    objXlApp.Quit();
                }
                // If the local file was already deleted, it is restored from the dated copy so the
                // user keeps the pre-merge version.
                if (!File.Exists(mobjProperties.LocalFileURL) && File.Exists(strTempFile))
                {
                    File.Copy(strTempFile, mobjProperties.LocalFileURL);
                }

                Helper.WriteToLogFile("Excel_Merge_Local" + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
            }
            finally
            {
                // The dated copy made by SaveLocalCopy is removed once the local file is in
                // place.
                if (File.Exists(strTempFile) && File.Exists(mobjProperties.LocalFileURL))
                {
                    File.Delete(strTempFile);
                }
                Helper.WriteToLogFile("ExcelDocument.cs -  MergeLocalFile end", LoggingLevel.DEBUG);
            }
            return success;
        }

        /// <summary>
        /// Reopens pstrPath through the application wrapper with merge flags set; any error is
        /// logged and not rethrown.
        /// </summary>
        private void OpenLocalCopy(string pstrPath, DocumentProperties pobjOfficeDocument, bool IsExcelReview = false)
        {
            try
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  OpenLocalCopy start", LoggingLevel.DEBUG);
                // Marks the document as a server document and flags both the wrapper and the
                // properties as reopening after a merge.
                mblnIsServerDocument = true;
                mblnExcelOpenMerge = true;
                pobjOfficeDocument.isOpenAfterMerge = true;


                mobjApplication.Open(pstrPath, pobjOfficeDocument, IsExcelReview);

                // Cleared only when Open returns normally; if Open throws, the flag stays true.
                mblnExcelOpenMerge = false;
                Helper.WriteToLogFile("ExcelDocument.cs -  OpenLocalCopy end", LoggingLevel.DEBUG);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  OpenLocalCopy() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Merge Excel document
        /// </summary>
        /// <param name="pstrFileToMerge">Full path of file to merge</param>
        public override bool Merge(string pstrFileToMerge, bool pblnIsReview, int pintVersionNo)
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  Merge start", LoggingLevel.DEBUG);
            // Stops mobjTimer, if one exists, before the merge starts.
            if (mobjTimer != null)
            {
                mobjTimer.Abort();
            }
            object objMissing = Missing.Value;
            // Set before SaveLocalCopy because that method writes the dated copy only for server
            // documents.
            mblnIsServerDocument = true;
            try
            {
                mblnIsSaveRibbonClicked = true;
                // Saves the live workbook so the dated copy holds its current edits.
                mobjDocument.Save();
                mblnIsSaveRibbonClicked = false;
                // The local file path fills the folder-id argument, which SaveLocalCopy uses as
                // the source file to copy.
                if (SaveLocalCopy(mobjProperties.LocalFileURL, mobjProperties.FileName, mobjProperties.objSite) == true)
                {
                    mblnIsMerged = true;
                    if (MergeLocalFile(pstrFileToMerge) == true)
                    {
                        // Stores the new version number before the properties are saved and the
                        // file is reopened.
                        mobjProperties.VersionNo = pintVersionNo.ToString();
                        SaveDocumentPropertiesForNewVersion(false);
                        OpenLocalCopy(mobjProperties.LocalFileURL, mobjProperties, pblnIsReview);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {


                Helper.WriteToLogFile("ExcelDocument.cs -  Merge() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);

                return false;
            }
            finally
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  Merge end", LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Close the document, saving changes
        /// </summary>
        public override void Close()
        {
            Helper.WriteToLogFile("ExcelDocument.cs -  Close start", LoggingLevel.DEBUG);
            object objSaveChanges = true;

            try
            {
                mobjDocument.Close(objSaveChanges, mobjMissing, mobjMissing);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument.cs- Close() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
            }
            Helper.WriteToLogFile("ExcelDocument.cs -  Close end", LoggingLevel.DEBUG);
        }

        /// <summary>
        /// Has no body, so a reload has no effect for Excel documents.
        /// </summary>
        public override void Reload(int pintVersionNo)
        {
        }

        /// <summary>
        /// Queues an upload request over the socket once the workbook has been saved; it returns at
        /// once and the waiting is done on a background thread.
        /// </summary>
        public void SendFileUploadRequest(string fileID, string filePath, string fileName, string destinationFolderName, string destinationFolderID, string versionNumber)
        {
            // After starting a connection it waits a fixed 500 ms and goes on without checking
            // that the connection is up.
            if (!socketEngine.ConnectionState())
            {
                socketEngine.Connect(SeldaTra.Constants.PUSH_NOTIFICATION_URL);
                try
                {
                    System.Threading.Thread.Sleep(500);
                }
                catch (Exception) { }
            }
            // A null result from FormetFilePath becomes an empty string so the message below
            // always has five separators.
            destinationFolderName = FormetFilePath(destinationFolderName);
            if (destinationFolderName == null)
            {
                destinationFolderName = string.Empty;
            }
            isDocumentModified = true;
            System.Threading.Thread uploadThread = new System.Threading.Thread(() =>
            {
                try
                {
                    // isBusy returns true while COM calls fail or while Excel cannot yet take a
                    // save of the unsaved changes, and the loop waits until neither holds.
                    while (isBusy(mobjDocument))
                    {
                        System.Threading.Thread.Sleep(1000);
                    }

                    // Retries Save once a second until it succeeds, so the request is only sent
                    // after a successful save.
                    while (!isSaved(mobjDocument))
                    {
                        System.Threading.Thread.Sleep(1000);
                    }

                    // Fields are joined with "&"; the path, file name and folder name are
                    // URI-escaped so an "&" inside them (e.g. "A&B.xlsx" becomes "A%26B.xlsx")
                    // cannot split the message, while the two ids and the version are sent as they
                    // are.
                    socketEngine.Send("UploadFile=" + fileID + "&" + Uri.EscapeDataString(filePath) + "&" + Uri.EscapeDataString(fileName) + "&" + Uri.EscapeDataString(destinationFolderName) + "&" + destinationFolderID + "&" + versionNumber);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("ExcelDocument.cs- SendFileUploadRequest() - " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR, null, true);
                }
            });
            // As a background thread it does not keep the process alive if the add-in shuts down
            // while the thread is waiting.
            uploadThread.IsBackground = true;
            uploadThread.Start();
        }


        private delegate void OpenMergedFilekDelegate(string pstrFileLocPath, DocumentProperties pobjOfficeDocument, System.Windows.Threading.Dispatcher pobjDispatcher);

        private delegate void OpenNewFileDelegate(string pstrPath, DocumentProperties pobjOfficeDocument);
        public delegate void UpdaterDelegate();
        /// <summary>
        /// Checks if there are pending changes
        /// </summary>
        /// <param name="oDoc"></param>
        /// <returns>True if busy, otherwise return false</returns>
        private bool isBusy(Excel.Workbook oDoc)
        {
            try
            {
                // Reading Application first means a workbook whose COM call fails throws here, and
                // the catch counts that as busy.
                var oTmp = oDoc.Application;

                // A saved workbook is never busy; an unsaved one is busy until Excel reports
                // Ready.
                if (oDoc.Saved)
                    return false;

                return !oTmp.Ready;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Tries to save the workbook
        /// </summary>
        /// <param name="oDoc"></param>
        /// <returns>True if the save succeeded, otherwise false</returns>
        private bool isSaved(Excel.Workbook oDoc)
        {
            try
            {
                // The flag is raised only for this save and is reset in finally even when Save
                // throws.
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


        public void sendOfficePluginSettingsToFenroDor()
        {

            // Loads the user configuration on demand if it has not been loaded yet, so the reads
            // below have data.
            if (DocUserConfig.document == null)
            {
                DocUserConfig oConfigHandler = new DocUserConfig();
                oConfigHandler.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }
            // Same connect-then-wait-500-ms step as in SendFileUploadRequest, without checking the
            // result.
            if (!socketEngine.ConnectionState())
            {
                socketEngine.Connect(SeldaTra.Constants.PUSH_NOTIFICATION_URL);
                try
                {
                    System.Threading.Thread.Sleep(500);
                }
                catch (Exception ex) { }
            }
            string isEnableOfficeplugin = DocUserConfig.document.isEnableOfficeplugin.ToString();
            string autoLockOfficeDocument = DocUserConfig.document.autoLockOfficeDocument.ToString();
            string enableCoAuthoring = DocUserConfig.document.enableCoAuthoring.ToString();
            string openFenroDorTab = DocUserConfig.document.openFenroDorTab.ToString();

            // Sends the four settings as text in a fixed order after "OfficePluginSettings=",
            // separated by "&", with no escaping.
            socketEngine.Send("OfficePluginSettings=" + isEnableOfficeplugin + "&" + autoLockOfficeDocument + "&" + enableCoAuthoring + "&" + openFenroDorTab);

        }
    }


}
