/*
 * Opens, downloads and uploads site documents for the upload window, and reports connection errors
 * to it. OpenMangoAppFile decides by file extension. Files other than
 * doc/docx/xls/xlsx/ppt/pptx/csv are downloaded into the temp folder and opened locally; the
 * listed types skip the download and are passed on as a "URL‡name" string.
 * OpenOfficeNonOfficeDocuments then starts WINWORD.EXE, EXCEL.EXE or POWERPNT.EXE with the
 * document URL, or opens the target through the shell. DownloadFile and UploadFiles turn the
 * connector's result strings into true or false and send WebExceptions to the window's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using JSONConnector;
using SeldaTra;
using ShellExecuteInfo = DorteVan.ShellExecuteInfo;

namespace BrisaTix
{
    public class FileUtilities
    {
        /// EXTERNAL METHODS
        ///
        /// <summary>
        ///   retrieves/calls
        ///   http://msdn.microsoft.com/en-us/library/windows/desktop/bb762154(v=vs.85).aspx
        ///   </summary>
        [DllImport("shell32.dll", SetLastError = true)]
        public static extern bool ShellExecuteEx(ref ShellExecuteInfo lpExecInfo);

        /// <summary>
        /// Standard ShowWindow value for a normally shown window, placed in ShellExecuteInfo.Show
        /// by OpenAs.
        /// </summary>
        public const uint SW_NORMAL = 1;

        /// <summary>
        /// Static dictionaries, so every FileUtilities instance in the process shares the same
        /// contents.
        /// </summary>
        public static Dictionary<string, string> FenrodorImages_Cache = new Dictionary<string, string>();
        public static Dictionary<string, string> FenrodorUniqueChatID = new Dictionary<string, string>();

        public delegate void UpdaterDelegate();

        /// <summary>
        /// The window passed here is needed by OpenMangoAppFile, UploadFiles and the error display,
        /// which all dispatch onto its thread.
        /// </summary>
        public FileUtilities(OutlookUploadAttachmentWindow pobjMainfrme)
        {
            this.MainFrameControl = pobjMainfrme;
        }


        public FileUtilities()
        {
        }
        
        /// MEMBER VARIABLES
        /// 
        /// <summary>
        ///   main file window
        ///   </summary>
        public OutlookUploadAttachmentWindow MainFrameControl { get; set; }

        /// <summary>
        /// reference to the directory list view.
        /// </summary>
        private ListView mlvDirectoryView = null;

        /// <summary>
        /// flag if we had requested check out.
        /// </summary>
        public Boolean lblCheckOut = false;



        // open "Open As"-Dialog for the .txt (or any) extension
        private static void OpenAs(String file)
        {
            // Size must hold the structure's marshalled size before the call. The "openas" verb
            // asks the shell for its Open With choice instead of running a default handler.
            ShellExecuteInfo shellInfo = new ShellExecuteInfo();
            shellInfo.Size = Marshal.SizeOf(shellInfo);
            shellInfo.Verb = "openas";
            shellInfo.File = file;
            shellInfo.Show = SW_NORMAL;
            // On failure, the parameterless Win32Exception picks up the last Win32 error code,
            // which SetLastError = true on the import preserves.
            if (!ShellExecuteEx(ref shellInfo))
            {
                //also see:
                //http://msdn.microsoft.com/en-us/library/windows/desktop/ms681382(v=vs.85).aspx
                throw new Win32Exception();
            }
        }

        /// <summary>
        /// Chooses by the last dot anywhere in the string. For example, "C:\a\b.txt" goes to
        /// Helper.StartProcess, while a name with no dot at all goes to the Open As dialog.
        /// </summary>
        private void StartProcess(String pstrFileName)
        {
            //check for the extension name
            int dotPos = pstrFileName.LastIndexOf(".");

            if (dotPos != -1)//if it is a file with extension
            {
                Helper.StartProcess(pstrFileName, string.Empty, true, false);
            }
            else//if it is a folder
            {
                //start "Open As" for the file
                OpenAs(pstrFileName);
            }
        }
        
        /// <summary>
        /// OpenMangoAppFile method opens a file from the site
        /// </summary>
        /// <param name="pstrFileURL">String containing the file URL</param>
        /// <param name="pstrFileName">String containig file name to download</param>
        public void OpenMangoAppFile(string pstrFileURL, string pstrFileName, ref BackgroundWorker pobjBackgroundWorker)
        {
            // Runs with a BackgroundWorker reference, so the download can use it while the UI is
            // updated only through the Dispatcher.
            string lstrTempPath = string.Empty;
            string lstrFile = string.Empty;
            string lstrHeaderFileName = string.Empty;
            string lext = string.Empty;
            bool downloadFile = false;
            lstrTempPath = Helper.GetTempPath();
            try
            {
                lstrFile = pstrFileURL;
                bool synchroniseList = true;
                if (synchroniseList)
                {
                    lstrHeaderFileName = pstrFileName;
                    // The extension is the text after the last dot. For "report.pdf" that is
                    // "pdf"; a name without a dot yields the whole name, because LastIndexOf
                    // returns -1 and Substring(0) is used.
                    lext = lstrHeaderFileName.Substring(lstrHeaderFileName.LastIndexOf(".") + 1);
                    // For "report.pdf" the target becomes the temp path, a backslash, and
                    // "report.pdf".
                    lstrTempPath = lstrTempPath + "\\" + lstrHeaderFileName;
                    // These types are not downloaded; they later open from the URL in their own
                    // executable.
                    if (lext.ToUpper() != "DOC" && lext.ToUpper() != "DOCX" && lext.ToUpper() != "XLS" && lext.ToUpper() != "XLSX" && lext.ToUpper() != "PPT" && lext.ToUpper() != "PPTX" && lext.ToUpper() != "CSV")
                    {
                        string lstrDestination = Uri.UnescapeDataString(lstrTempPath);
                        // Downloads only when the unescaped target resolves strictly inside the
                        // temp folder. A name such as "..\x.pdf" resolves outside it, so
                        // downloadFile stays false.
                        if (IsPathInFolder(Uri.UnescapeDataString(Helper.GetTempPath()), lstrDestination))
                        {
                            downloadFile = DownloadFile(lstrFile, lstrDestination, ref pobjBackgroundWorker);
                        }
                    }

                    if (downloadFile)
                    {
                        lstrHeaderFileName = Uri.UnescapeDataString(lstrTempPath);
                        // The "DOWNLOADED_FILE" tag tells OpenOfficeNonOfficeDocuments that the
                        // string is a plain local path with no "‡" part.
                        OpenOfficeNonOfficeDocuments(lstrHeaderFileName, false, "DOWNLOADED_FILE");
                    }
                    else
                    {
                        lstrHeaderFileName = pstrFileURL;
                        // The connection message is shown only for types that were meant to be
                        // downloaded, because Office types reach this branch on purpose.
                        if (lext.ToUpper() != "DOC" && lext.ToUpper() != "DOCX" && lext.ToUpper() != "XLS" && lext.ToUpper() != "XLSX" && lext.ToUpper() != "PPT" && lext.ToUpper() != "PPTX" && lext.ToUpper() != "CSV")
                        {                                
                                System.Windows.MessageBox.Show("Unable to connect to the site." + "\n" + "a. Site URL/credentials may be wrong." + "\n" + "b. The network connection may be down" + "\n" + "c. The site may be down. " ,"Server Connection Error",System.Windows.MessageBoxButton.OK,MessageBoxImage.Hand) ;
                         }
                        // Joins URL and file name with "‡". OpenOfficeNonOfficeDocuments splits
                        // them again to build "URL/name" for the Office executables.
                        OpenOfficeNonOfficeDocuments(lstrHeaderFileName + "‡" + pstrFileName, false, string.Empty);
                    }
                }
                // Asynchronous, so the calling thread does not wait for the window to hide its
                // status bar. An exception raised earlier jumps to the catch and skips this call.
                this.MainFrameControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdaterDelegate(this.MainFrameControl.HideStatusBar));
            }
            catch (Exception)//invalid header url or network problem
            {
                return;
            }
        }

        /// <summary>
        /// Checks whether a path lies strictly inside a folder. The folder gets exactly one
        /// trailing backslash, so "C:\Temp2\x" does not count as inside "C:\Temp". The folder path
        /// itself fails because the result must be longer. GetFullPath resolves ".." first, and the
        /// case-insensitive comparison follows Windows path rules.
        /// </summary>
        private static bool IsPathInFolder(string pstrFolder, string pstrPath)
        {
            string lstrFolder = Path.GetFullPath((pstrFolder ?? string.Empty).TrimEnd('\\', '/') + "\\");
            string lstrFullPath = Path.GetFullPath(pstrPath);
            return lstrFullPath.Length > lstrFolder.Length && lstrFullPath.StartsWith(lstrFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// DownloadFile method downloads a file from URL and saves to the path
        /// provided
        /// </summary>
        /// <param name="lstrSourceFile">String containig URL</param>
        /// <param name="lstrFullDestinationFilePath">String containing the path where file is to be saved</param>
        public bool DownloadFile(string lstrSourceFile, string lstrFullDestinationFilePath, ref BackgroundWorker pobjBackgroundWorker, bool pisRefreshlist = false)
        {
            // The connector fills the status code, but only the returned string decides success
            // below.
            string result = string.Empty;
            int r_statuscode = new int();
            AccountConfiguration objAccountConfiguration = new AccountConfiguration();
            if (objAccountConfiguration != null)
            {
                // Without stored account details, nothing is requested and the method returns
                // false.
                AccountDocument objAccountDocument = objAccountConfiguration.GetDocumentDetails();
                if (objAccountDocument != null)
                {
                    try
                    {
                        FenroDorJsonConnector objFenroDorJsonConnector = new FenroDorJsonConnector(objAccountDocument.pstrURL);
                        // The checkout flag asks the server to check the file out. It is skipped
                        // for list refreshes, so a refresh never checks out.
                        if (this.lblCheckOut && !pisRefreshlist)
                        {
                            lstrSourceFile = lstrSourceFile + "?checkout=1";
                        }

                        result = objFenroDorJsonConnector.DownloadFile(lstrSourceFile, lstrFullDestinationFilePath, Constants.COOKIE, out r_statuscode, ref pobjBackgroundWorker);
                        // Takes the part after the last backslash for the error text; for
                        // "C:\t\a.pdf" this gives "a.pdf".
                        string lstrFileName = lstrFullDestinationFilePath.Substring(lstrFullDestinationFilePath.LastIndexOf('\\') + 1);
                        // Treats "REQUESTCANCELED" and "ERROR" in any letter case, or any result
                        // containing "404", as failure. It shows a message and returns false
                        // instead of throwing.
                        if (result.ToUpper() == "REQUESTCANCELED" || result.ToUpper() == "ERROR" || result.Contains("404"))
                        {
                            ConnectorHelper.ShowMessage("An unknown error has occurred. The file '" + lstrFileName + "' could not be downloaded. Please try again", "Connection Failed", "OK", "Error", MainFrameControl);
                            return false;
                        }

                        return true;
                    }
                    catch (WebException objWebException)
                    {
                        // The server error is shown to the user and the exception is still
                        // rethrown, so callers must handle it too.
                        DisplayServerError(objWebException, Helper.GetBaseURL(lstrSourceFile));
                        throw;
                    }
                    catch (Exception objException)
                    {
                        Helper.WriteToLogFile("Connector.cs -  DownloadFile()  " + objException.Message, LoggingLevel.Error);
                        throw;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reports through out parameters, which are cleared first. A successful reply fills
        /// uploadShortURL as "localPath‡link" plus uploadFileID; a failure fills
        /// uploadFileErrorString and returns false.
        /// </summary>
        public bool UploadFiles(string pstrLocalFile, string pstrFolderID, string pstrHeaderFileName, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker, out string uploadShortURL, out string uploadFileID, out string uploadFileErrorString)
        {
            string result = string.Empty;
            uploadShortURL = null;
            uploadFileID = null;
            uploadFileErrorString = null;
            AccountConfiguration objAccountConfiguration = new AccountConfiguration();
            if (objAccountConfiguration != null)
            {
                AccountDocument objAccountDocument = objAccountConfiguration.GetDocumentDetails();
                if (objAccountDocument != null)
                {
                    try
                    {
                        FenroDorJsonConnector objFenroDorJsonConnector = new FenroDorJsonConnector(objAccountDocument.pstrURL);
                        if (this.lblCheckOut)
                        {
                            // The checkout flag is appended to the header file name, which is also
                            // the string later used to derive the base URL for error messages.
                            pstrHeaderFileName = pstrHeaderFileName + "?checkout=1";
                        }

                        // With no window set, no upload is made and result stays empty.
                        if (MainFrameControl != null)
                        {
                            result = objFenroDorJsonConnector.UploadFile(pstrLocalFile, pstrFolderID, pstrHeaderFileName, pstrCookie, MainFrameControl.launchFormOutlook, ref pobjBackgroundWorker);
                        }

                        // The reply is parsed with "UploadError" as the second argument. Its
                        // tables are then inspected: "info" carries the link and id, otherwise the
                        // first table carries status and info.
                        DataSet output = FenroDorJsonConnector.GetDataSetFromJSON(result, "UploadError");
                        if (output.Tables["UploadError"] != null)
                        {

                                if (output.Tables["info"] != null)
                                {
                                    uploadShortURL = pstrLocalFile + "‡" + output.Tables["info"].Rows[0]["mlink"];
                                    uploadFileID = output.Tables["info"].Rows[0]["id"].ToString();
                                }
                                else
                                {
                                    string status = output.Tables[0].Rows[0]["status"].ToString();
                                    uploadFileErrorString = output.Tables[0].Rows[0]["info"].ToString();
                                    // Only a status other than "200" fails here. A "200" without
                                    // an info table falls through to the string check and can
                                    // still return true.
                                    if (status != "200")
                                    {
                                        return false;
                                    }
                                }
 
                        }

                        // A cancel or a generic error from the connector overrides the parsed
                        // reply and sets the error string to "ERROR".
                        if (result.ToUpper() == "REQUESTCANCELED" || result.ToUpper() == "ERROR")
                        {
                            uploadFileErrorString = "ERROR";
                            return false;
                        }
                        return true;
                    }
                    catch (WebException objWebException)
                    {
                        DisplayServerError(objWebException, Helper.GetBaseURL(pstrHeaderFileName));
                        throw;
                    }
                    catch (Exception objException)
                    {
                        Helper.WriteToLogFile("Connector.cs -  DownloadFile()  " + objException.Message, LoggingLevel.Error);
                        throw;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the user text from the exception and fills any "{0}" with the server URL. An
        /// exception that yields an empty message shows nothing.
        /// </summary>
        void DisplayServerError(Exception ex, string pstrURL)
        {
            string errorMessage = GetErrorMessage(ex);
            // Only the connection-failure template contains "{0}", so headers and plain messages
            // are shown unchanged.
            if (errorMessage.Contains("{0}"))
            {
                if (pstrURL != string.Empty)
                {
                    errorMessage = string.Format(errorMessage, pstrURL);
                }
                else
                {
                    errorMessage = string.Format(errorMessage, string.Empty);
                }
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {

                try
                {
                   DisplayServerError(errorMessage);
                }
                catch
                {}
            }
        }

        /// <summary>
        /// Shows the message synchronously on the window's Dispatcher thread, because callers run
        /// on background workers. Any failure is swallowed, including a null MainFrameControl, so
        /// showing an error never throws to the caller.
        /// </summary>
        void DisplayServerError(string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                try
                {
                    this.MainFrameControl.Dispatcher.Invoke(new Action(() => SeldaTra.ConnectorHelper.ShowMessage(errorMessage, "Connection Failed", "OK", "Error", this.MainFrameControl)));
                }
                catch {}
            }
        }

        /// <summary>
        /// Order of preference: the server's "Error-Message" response header, then a fixed template
        /// for ConnectFailure, then the exception text. Exceptions that are not WebException give
        /// an empty string.
        /// </summary>
        static string GetErrorMessage(Exception ex)
        {
            string message = string.Empty;

            WebException webException = ex as WebException;
            if (webException != null)
            {
                if (webException.Response != null && webException.Response.Headers.AllKeys.Contains("Error-Message"))
                {
                    message = webException.Response.Headers["Error-Message"].ToString();
                }
                else if (webException.Status == WebExceptionStatus.ConnectFailure)
                {
                    message = "Connection to server '{0}' failed. Please check your account settings and try again.";
                }
                else
                {
                    message = webException.Message;
                }

            }
            // The standard 404 text, compared regardless of letter case, is also turned into the
            // connection-failure template.
            if(message.ToUpper().Equals("The request failed with HTTP status 404: Not Found.".ToUpper()))
			{
				message = "Connection to server '{0}' failed. Please check your account settings and try again.";
			}
            return message;

        }   

        /// <summary>
        /// OpenOfficeNonOfficeDocuments method opens the following file types with its corresponding 
        /// associated program:
        /// 1. Docuemnts with extension .doc, .docx open in Microsoft Word
        /// 2. Docuemnts with extension .xls, .xlsx, .csv open in Microsoft Excel
        /// 3. Docuemnts with extension .ppt, .pptx open in Microsoft PowerPoint
        /// 4. All other file types open with their corresponding associative program.        
        /// </summary>
        /// <param name="pstrFileName">Full filename including path</param>
        /// <param name="pblnIsNewFile">true if the file being opened is a new file</param>
        /// <param name="pstrTab">string value passed from current tab's name</param>
        public bool OpenOfficeNonOfficeDocuments(string pstrFileName, bool pblnIsNewFile, string pstrTab)
        {
            string lstrExtn;
            string lstrTemp = string.Empty;//Used as a temporary storage variable
            string lBackupDocFile = string.Empty;
            string lDocFile = string.Empty;
            string lformsDFile = string.Empty;
            int lstrDotPos = -1;
            object lobjAppType = null;
            object lobjMissingValue = Missing.Value;

            string[] tsplit = new string[1];
            try
            {
                // Two input forms are accepted. With "DOWNLOADED_FILE" the string is a local path.
                // Otherwise it may be "URL‡name", and lobjAppType becomes the part before "‡".
                if (pstrTab != "DOWNLOADED_FILE")
                {
                    if (pstrFileName.Contains('‡'))
                    {
                        lstrTemp = pstrFileName.Split('‡')[0];
                    }
                    else
                    {
                        lstrTemp = pstrFileName;
                    }

                    lobjAppType = lstrTemp;
                }
                else
                {
                    lobjAppType = pstrFileName;
                }
                // The extension is taken from the whole string, so for "site/dir‡plan.docx" it is
                // "docx", from the name after "‡".
                lstrDotPos = pstrFileName.LastIndexOf(".");

                if (lstrDotPos != -1)// if file is other than folder
                {
                    lstrExtn = pstrFileName.Substring((lstrDotPos + 1), (pstrFileName.Length - (lstrDotPos + 1)));
                }
                else// if folder
                {
                    lstrExtn = string.Empty;
                }

                if (pstrFileName.Contains('‡'))
                {
                    var lBackupDocFile1 = Helper.GetTempPath() + "\\" + pstrFileName.Split('‡')[1];
                    tsplit[0] = Helper.GetTempPath() + "\\" + pstrFileName.Split('‡')[1];
                }
                else
                {
                    var lBackupDocFile1 = Helper.GetTempPath() + "\\" + pstrFileName;
                    tsplit[0] = Helper.GetTempPath() + "\\" + pstrFileName;
                }

                switch (lstrExtn.ToUpper())
                {
                    case "DOC":
                    case "DOCX":
                        try
                        {
                            // For "site/dir‡plan.docx" the executable gets "site/dir/plan.docx". A
                            // string without "‡" is passed as it stands.
                            if (pstrFileName.Contains('‡'))
                            {
                                const string executableName = "WINWORD.EXE";
                                string fileURL = lobjAppType + "/" + pstrFileName.Split('‡')[1];
                                LaunchFile(executableName, fileURL, pstrFileName.Split('‡')[1]);
                            }
                            else
                            {
                                LaunchFile("WINWORD.EXE", lobjAppType.ToString(), pstrFileName);
                            }
                        }
                        catch (COMException ex)
                        {
                            Helper.WriteToLogFile(ex.Message, LoggingLevel.Error);
                            return false;
                        }

                        break;

                    case "CSV":
                    case "XLS":
                    case "XLSX":
                        try
                        {
                            if (pstrFileName.Contains('‡'))
                            {
                                const string executableName = "EXCEL.EXE";
                                string fileURL = lobjAppType + "/" + pstrFileName.Split('‡')[1];
                                LaunchFile(executableName, fileURL, pstrFileName.Split('‡')[1]);
                            }
                            else
                            {
                                LaunchFile("EXCEL.EXE", lobjAppType.ToString(), pstrFileName);
                            }
                        }
                        catch (COMException ex)
                        {
                            Helper.WriteToLogFile("OpenOfficeNonOfficeDocuments Ex_1::" + ex.Message, LoggingLevel.Error);
                            return false;
                        }

                        break;

                    case "PPT":
                    case "PPTX":
                        try
                        {
                            if (pstrFileName.Contains('‡'))
                            {
                                const string executableName = "POWERPNT.EXE";
                                string fileURL = lobjAppType + "/" + pstrFileName.Split('‡')[1];
                                LaunchFile(executableName, fileURL, pstrFileName.Split('‡')[1]);
                            }
                            else
                            {
                                LaunchFile("POWERPNT.EXE", lobjAppType.ToString(), pstrFileName);
                            }
                        }
                        catch (COMException ex)
                        {
                            Helper.WriteToLogFile("OpenOfficeNonOfficeDocuments Ex_2::" + ex.Message, LoggingLevel.Error);
                        }

                        break;

                    default:
                        // Other types are opened through StartProcess, which uses the URL or local
                        // path, unless the caller marks the file as new.
                        if (!pblnIsNewFile)
                        {
                            StartProcess(lobjAppType.ToString());
                        }

                        break;
                }
                return true;
            }
            catch (Exception ex)
            {
                //Instantiating the window object
                MessageWindow objMessageWindow;
                //Showing the message
                objMessageWindow = new MessageWindow();
                objMessageWindow.Show("Failed to open document.\nThere is no application associated with the specified file type.", "Unsupported File Type", "OK", "Error", string.Empty);
                objMessageWindow.ShowDialog();
                Helper.WriteToLogFile("OpenOfficeNonOfficeDocuments::" + ex.Message, LoggingLevel.Error);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns: first waits for pending
                // finalizers, then forces a full collection.
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// Escapes only when the URL contains a space; for example, "a b.docx" becomes
        /// "a%20b.docx". Double quotes are stripped and the whole URL is wrapped in quotes, so it
        /// reaches the executable as one argument.
        /// </summary>
        private void LaunchFile(string executableName, string fileURL, string pstrFileName)
        {
            if (fileURL.Contains(' '))
            {
                //Replacing special charactors in url
                fileURL = Uri.EscapeUriString(fileURL);
            }

            Process myProcess = new Process();
            myProcess.StartInfo.FileName = executableName;
            myProcess.StartInfo.Arguments = "\"" + fileURL.Replace("\"", string.Empty) + "\"";
            // Exited is raised only when EnableRaisingEvents is true; the handler then detaches
            // itself from the finished process.
            myProcess.EnableRaisingEvents = true;
           
            myProcess.Exited += new EventHandler(myProcess_Exited);
            myProcess.Start();

            
        }

        void myProcess_Exited(object sender, EventArgs e)
        {
            Process ownerProcess = sender as Process;
            {
                if (ownerProcess != null)
                {
                    ownerProcess.Exited -= new EventHandler(myProcess_Exited);
                }
            }
        }

        #region Format HTML fragment
        /// <summary>
        /// HTML clipboard format template.
        /// </summary>
        private const string html = @"Version:0.9 StartHTML:<<<<<<<1
                                    EndHTML:<<<<<<<2
                                    StartFragment:<<<<<<<3
                                    EndFragment:<<<<<<<4
                                    SourceURL: {0}
                                    <html>
                                    <body>
                                    <!--StartFragment-->
                                    <a href='{0}'>{1}</a>
                                    <!--EndFragment-->
                                    </body>
                                    </html>";


        #endregion
    }
}
