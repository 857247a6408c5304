/*
 * Shows one file from the current folder and, on double-click, downloads it in the background
 * under a modal progress window, then opens it. Grid_MouseLeftButtonDown reads the file ID,
 * creates a new progress window and BackgroundWorker, starts the worker and then blocks in
 * ShowDialog. On the worker thread, GetFileDetails fetches the metadata, fills lobjProperties,
 * downloads the file and leaves the outcome in lstrResponse. RunWorkerCompleted then calls
 * SetFileDetails on the UI thread, which opens the file, hands it to another application, or shows
 * the server's error. These handlers pass state to each other only through instance fields, and
 * each double-click overwrites those fields.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Data;
using System.IO;
using Path = System.IO.Path;
using System.Xml.Serialization;
using System.Security.Cryptography;
using SeldaTra;
using System.ComponentModel;
using OfficeConnectUI.MSOffice;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_OtherFilesInFolder.xaml
    /// </summary>
    public partial class UC_OtherFilesInFolder : UserControl
    {
        /// <summary>
        /// Copied from lblSiteName's DataContext on each double-click and read by GetFileDetails on
        /// the worker thread.
        /// </summary>
        string mstrFileID = string.Empty;
        /// <summary>
        /// Set by GetFileDetails to the server's Size value divided by
        /// Constants.UPLOAD_PACKET_SIZE, with " MB" appended.
        /// </summary>
        string strSelectedFileSize = string.Empty;
        /// <summary>
        /// Parsed error payload; SetFileDetails takes the message from the "info" column of its
        /// "DownloadError" table.
        /// </summary>
        private DataSet mdsDownloadError;
        /// <summary>
        /// Recreated for the current site's URL on every GetFileDetails call; SetFileDetails reuses
        /// it to parse error JSON.
        /// </summary>
        private Connector mobjConnector;
        private DataSet ldtsFileDetails;
        private ProgressBarWindow mobjProgressBarWindow;
        private BackgroundWorker lobjBackgroundWorker;
        /// <summary>
        /// Reset to null at the start of each GetFileDetails and filled from the first "File" row;
        /// SetFileDetails reads it only when lstrResponse is empty.
        /// </summary>
        private DocumentProperties lobjProperties;
        /// <summary>
        /// Hosting document; supplies the site (URL, name, cookies), the last folder and the
        /// application used to open files, and must be set before a double-click.
        /// </summary>
        public OfficeDocument OfficeDocumentFild { get; set; }
        private int lintVersionNo;
        /// <summary>
        /// Download outcome: empty means success, "Operation Cancelled" (case-insensitive)
        /// suppresses any message, and any other text is parsed as an error payload.
        /// </summary>
        private string lstrResponse = string.Empty;
        public UC_OtherFilesInFolder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on the worker thread through DoWork, so it touches no controls. lstrResponse is
        /// preset to the generic error, so a missing "File" row or a rejected name still reads as a
        /// failure; only DownloadFile's return value can clear it.
        /// </summary>
        private void GetFileDetails(string pstrCookies)
        {
            double ldblFileSize = 0;
            DateTime UTC;
            lstrResponse = "Error in downloading file!";
            lobjProperties = null;
            mobjConnector = new Connector(OfficeDocumentFild.mobjProperties.objSite.URL);
            ldtsFileDetails = mobjConnector.GetFileDetails(mstrFileID, pstrCookies);
            if (null != ldtsFileDetails && null != ldtsFileDetails.Tables["File"] &&
                ldtsFileDetails.Tables["File"].Rows.Count > 0)
            {
                lobjProperties = new DocumentProperties();
                ldblFileSize = System.Convert.ToDouble(ldtsFileDetails.Tables["File"].Rows[0]["Size"]) / Constants.UPLOAD_PACKET_SIZE;
                strSelectedFileSize = ldblFileSize.ToString() + " MB";

                lobjProperties.ShortURL = System.Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["Short_url"]);
                lobjProperties.FileName = System.Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["FileName"]);
                lobjProperties.ID = System.Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["ID"]);
                lobjProperties.VersionNo = System.Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["version_no"]);
                // ID and FileName are joined into LocalFileURL, so values with separators or ".."
                // are refused rather than letting the download land outside the site directory.
                if (!IsPlainFileName(lobjProperties.ID) || !IsPlainFileName(lobjProperties.FileName))
                {
                    Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  GetFileDetails invalid file name or ID received");
                    lstrResponse = "Error in downloading file!";
                    return;
                }
                lobjProperties.LocalFileURL = Helper.GetDirectoryPath(OfficeDocumentFild.mobjProperties.objSite.Name, lobjProperties.ID) + @"\" + lobjProperties.FileName;
                lobjProperties.Description = System.Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["description"]);

                lobjProperties.LastFolderID = OfficeDocumentFild.mobjProperties.LastFolderID;
                lobjProperties.LastFolderPath = OfficeDocumentFild.mobjProperties.LastFolderPath;
                lobjProperties.objSite = OfficeDocumentFild.mobjProperties.objSite;

                lobjProperties.LastModifiedBy = System.Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["uploader_name"]);

                // updated_at is milliseconds since 1970-01-01 UTC; for example, 86400000 gives 2
                // Jan 1970 00:00 UTC before conversion to local time. Int64.Parse throws on
                // non-numeric text, and that exception reaches RunWorkerCompleted as e.Error.
                long lUpdatedVal = Int64.Parse(System.Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["updated_at"]));
                DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                UTC = dateTime.AddMilliseconds(lUpdatedVal).ToLocalTime();
                lobjProperties.LastModifiedOn = UTC.ToShortDateString();

                lobjProperties.UpdatedAt = System.Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["updated_at"]);
                // The return value becomes lstrResponse, with empty meaning success; the worker is
                // passed by ref, and ProgressChanged expects a long[] as UserState.
                lstrResponse = mobjConnector.DownloadFile(lobjProperties.ShortURL, lobjProperties.LocalFileURL, lobjProperties.objSite.Cookies, out lintVersionNo, ref lobjBackgroundWorker);

            }
        }
        private delegate void GetFileDetailsDelegate(string pstrFileID, string pstrCookies);

        /// <summary>
        /// Accepts only a single, non-empty path segment. For example, "report.docx" passes,
        /// "a\b.docx" fails the invalid-character test and ".." fails explicitly; the final
        /// comparison rejects anything from which GetFileName would strip a directory part.
        /// </summary>
        private static bool IsPlainFileName(string pstrName)
        {
            if (string.IsNullOrEmpty(pstrName) || pstrName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;
            if (pstrName == "." || pstrName == "..")
                return false;
            return pstrName == Path.GetFileName(pstrName);
        }

        /// <summary>
        /// Runs on the UI thread after the worker ends. On success it opens the file in the hosting
        /// application when the types match, or otherwise launches the matching one. The finally
        /// block closes the progress window and restores the cursor even if opening or error
        /// display throws.
        /// </summary>
        private void SetFileDetails()
        {
            try
            {
                if (lstrResponse == string.Empty)
                {
                    string lstrApplicationType = string.Empty;
                    lstrApplicationType = GetFileType(lobjProperties.FileName);
                    // Case-insensitive match of the hosting application against GetFileType; for
                    // example, Word hosting "letter.rtf" gets "Word" and opens the file in the
                    // current instance.
                    if (OfficeDocumentFild.mobjApplication.mobjApplicationType.ToString().Trim().ToUpper() == lstrApplicationType.Trim().ToUpper())
                    {
                        OfficeDocumentFild.mobjApplication.Open(lobjProperties.LocalFileURL, lobjProperties, false);
                    }
                    else
                    {
                        // The properties XML is written before the process starts, and the file is
                        // named after the type, e.g. "Excel_StartupProps.xml".
                        WriteXMLOfficeDocumentProperties(lobjProperties, lstrApplicationType);

                        if (lstrApplicationType.Trim().ToUpper() == OfficeConnectUI.MSOffice.ApplicationType.Word.ToString().Trim().ToUpper())
                        {
                            Helper.StartProcess("Winword.exe", string.Empty, false, false);
                        }
                        else if (lstrApplicationType.Trim().ToUpper() == OfficeConnectUI.MSOffice.ApplicationType.Excel.ToString().Trim().ToUpper())
                        {
                            Helper.StartProcess("Excel.exe", string.Empty, false, false);
                        }
                        else if (lstrApplicationType.Trim().ToUpper() == OfficeConnectUI.MSOffice.ApplicationType.PowerPoint.ToString().Trim().ToUpper())
                        {
                            Helper.StartProcess("POWERPNT.exe", string.Empty, true, false);
                        }
                        else
                        {
                            // For "Other", the downloaded file itself is passed to StartProcess.
                            Helper.StartProcess(lobjProperties.LocalFileURL, string.Empty, false, false);
                        }
                    }
                }
                else
                {
                    // A user cancel produces no error window; every other failure text is parsed,
                    // and the generic message is used when no "DownloadError" row results.
                    if (lstrResponse.Trim().ToUpper() != "OPERATION CANCELLED")
                    {
                        mdsDownloadError = mobjConnector.GetDataSetFromJSON(lstrResponse, "DownloadError");
                        ErrorMessageWindow lobjErrorMessageWindow = new ErrorMessageWindow();
                        if (mdsDownloadError.Tables.Count > 0 && null != mdsDownloadError.Tables["DownloadError"] && mdsDownloadError.Tables["DownloadError"].Rows.Count > 0)
                        {
                            lobjErrorMessageWindow.ErrorMessage = mdsDownloadError.Tables["DownloadError"].Rows[0]["info"].ToString();
                        }
                        else
                        {
                            lobjErrorMessageWindow.ErrorMessage = "Error in downloading file!";
                        }
                        lobjErrorMessageWindow.SetImageProperty("ERROR");
                        lobjErrorMessageWindow.ShowDialog();
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  SetFileDetails " + exp.Message);

            }
            finally
            {
                mobjProgressBarWindow.Close();
                this.Cursor = Cursors.Arrow;

            }

        }

        /// <summary>
        /// Only a double-click acts. RunWorkerAsync is called before ShowDialog, but
        /// RunWorkerCompleted is posted to this UI thread, so it cannot run until ShowDialog starts
        /// pumping messages. ShowDialog then blocks this handler until SetFileDetails or Cancel
        /// closes the window.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount < 2)
                return;
            this.Cursor = Cursors.Wait;
            try
            {
                mobjProgressBarWindow = new ProgressBarWindow();
                // Each double-click builds a new window and worker, so the Cancel handler always
                // targets the current download.
                mobjProgressBarWindow.BtnCancel.Click += new RoutedEventHandler(BtnCancel_Click);

                mstrFileID = Convert.ToString(lblSiteName.DataContext);
                lobjBackgroundWorker = new BackgroundWorker();
                lobjBackgroundWorker.WorkerReportsProgress = true;
                lobjBackgroundWorker.WorkerSupportsCancellation = true;
                lobjBackgroundWorker.DoWork += new DoWorkEventHandler(lobjBackgroundWorker_DoWork);
                lobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(lobjBackgroundWorker_RunWorkerCompleted);
                lobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(lobjBackgroundWorker_ProgressChanged);
                lobjBackgroundWorker.RunWorkerAsync();

                Helper.CreateModalDialog(mobjProgressBarWindow);
                mobjProgressBarWindow.FileName = @"Downloading " + '"' + lblSiteName.Text.ToString() + '"' + ".";
                mobjProgressBarWindow.Title = "Downloading";
                mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
                mobjProgressBarWindow.ShowDialog();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  Grid_MouseLeftButtonDown " + exp.Message);

            }

        }

        /// <summary>
        /// CancelAsync only sets CancellationPending and the window closes at once;
        /// RunWorkerCompleted still fires afterwards and runs SetFileDetails.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            lobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }

        private void lobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState is null when a report carries no long[]; it is passed on to
            // SetProgressBarStatus as is.
            long[] larrData = e.UserState as long[];
            int lintBitsReadPercent = Convert.ToInt32(e.ProgressPercentage.ToString());
            OfficeApplication.SetProgressBarStatus("Downloaded ", mobjProgressBarWindow, lintBitsReadPercent, larrData);
        }

        /// <summary>
        /// Any exception thrown in GetFileDetails is logged and replaced with the generic error
        /// text before SetFileDetails reports it.
        /// </summary>
        private void lobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  GetFileDetails " + e.Error.Message);
                lstrResponse = "Error in downloading file!";
            }
            SetFileDetails();
        }

        private void lobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            GetFileDetails(OfficeDocumentFild.mobjProperties.objSite.Cookies);
        }

        /// <summary>
        /// Tests the upper-cased extension with substring Contains, and the first matching group
        /// wins. For example, "Budget.xlsx" gives ".XLSX", which contains ".XL" and returns
        /// "Excel"; "deck.ppsx" matches ".PPS" and returns "PowerPoint"; "notes.txt" returns
        /// "Other".
        /// </summary>
        private string GetFileType(string pstrFileName)
        {
            if (Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOC") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOCX") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOCM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOTX") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOTM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOT") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".RTF") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".ODT"))
            {
                return "Word";
            }
            else if (Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLS") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLSX") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XL") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLSM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLSB") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLAM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLTX") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLTM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLA") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLT") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLW") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLL") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLB") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLK") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".ODS"))
            {
                return "Excel";
            }
            else if (Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPT") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPTX") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPTM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPSX") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPS") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPSM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".POTX") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".POT") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".ODP") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPAM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPA") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".POTM"))
            {
                return "PowerPoint";
            }
            else
            {
                return "Other";
            }
        }

        /// <summary>
        /// Serializes the properties to "&lt;type&gt;_StartupProps.xml" in the application data
        /// folder. FileMode.Create replaces any earlier file, and the empty namespaces drop the
        /// default xmlns attributes. Returns true only after serialization finishes; exceptions are
        /// logged and give false.
        /// </summary>
        private bool WriteXMLOfficeDocumentProperties(DocumentProperties pobjDocumentProperties, string lobjAppType)
        {
            TextWriter lobjTextWriter = null;
            bool lblnResult = false;
            try
            {
                XmlSerializer lobjXmlSerializer = new XmlSerializer(typeof(DocumentProperties));
                XmlSerializerNamespaces lobjXmlSerializerNameSpace = new XmlSerializerNamespaces();

                string pstrFilePath = lobjAppType + "_StartupProps.xml";
                lobjTextWriter = new StreamWriter(new FileStream(Helper.GetBelveTecApplicationDataPath() + @"\" + pstrFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                lobjXmlSerializer.Serialize(lobjTextWriter, pobjDocumentProperties, lobjXmlSerializerNameSpace);
                Helper.WriteToLogFile(Helper.GetBelveTecApplicationDataPath() + @"\" + pstrFilePath + " write success appType : " + lobjAppType, LoggingLevel.DEBUG);
                lblnResult = true;
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  WriteXMLOfficeDocumentProperties " + exp.Message);
            }
            finally
            {
                // Flushing before disposal writes out any buffered XML; the writer is null only
                // when creating the stream failed.
                if (lobjTextWriter != null)
                {
                    lobjTextWriter.Flush();
                    lobjTextWriter.Dispose();
                    lobjTextWriter.Close();
                }
            }
            return lblnResult;
        }

        /// <summary>
        /// Hover highlight, cleared again by UserControl_MouseLeave.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Background = Brushes.LightGray;
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Background = Brushes.Transparent;
        }

    }
}
