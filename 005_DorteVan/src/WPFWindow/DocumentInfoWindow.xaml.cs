/*
 * Loads one synced item's server details into a list. The constructor shows the name and a loading
 * status. With a known ID it requests the details at once; otherwise it first asks for the path's
 * permissions and takes the ID from that reply. Each reply arrives through a connector event. Its
 * handler detaches itself, reads and parses the response and frees the request object, then posts
 * all UI changes to the window's dispatcher. ShareLink starts with the caller's value, and a
 * non-empty mlink in the reply replaces it. Copy Link is enabled when ShareLink is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using SeldaTra;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Shows the server's details of one synced file or folder (from the sync list's "Info" and the Office
    /// add-ins' ShowDocInfoScreen command). With a file ID the details are asked for at once
    /// (/api/files/{id}.json); with only a path relative to the sync folder the file ID is first read from
    /// the permissions answer for that path.
    /// </summary>
    public partial class DocumentInfoWindow : Window
    {
        MainFrame MainFrameControl;
        string FileId;
        string FileName;
        /// <summary>
        /// An empty value keeps Copy Link disabled until a reply brings an mlink.
        /// </summary>
        string ShareLink;
        bool Isfolder;

        public bool IsLoadedFromPlugin { get; set; }

        public DocumentInfoWindow(MainFrame MainFrameControl, string FileId, string FileName, bool Isfolder, string ShareLink)
        {
            InitializeComponent();
            this.MainFrameControl = MainFrameControl;
            this.FileId = FileId;
            this.FileName = FileName;
            this.Isfolder = Isfolder;
            this.ShareLink = ShareLink;
            // "Team%20Docs\\Plan.docx" becomes "Team Docs/Plan.docx", shown as "Plan.docx". With
            // no slash, LastIndexOf gives -1 and the whole name is kept.
            string displayName = Uri.UnescapeDataString(FileName).Replace('\\', '/');
            txtFileName.Text = displayName.Substring(displayName.LastIndexOf("/") + 1);
            this.Title = "Document Info - " + txtFileName.Text;
            txtStatus.Text = "Loading...";
            btnCopyLink.IsEnabled = ShareLink != string.Empty;
            try
            {
                // An empty ID means only the path relative to the sync folder is known.
                if (FileId != string.Empty)
                {
                    RequestDocumentInfo(FileId);
                }
                else
                {
                    FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    // The handler is attached before the request is sent so the reply is not
                    // missed.
                    lobjConnector.SharePermissionRelativePathResponseEvent += OnSharePermissionRelativePathResponse;
                    lobjConnector.getSharePermissionListWithRelativePath(FileName);
                }
                GoogleAnalyticsLogger.LogScreen(GetType().Name);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DocumentInfoWindow Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Each request gets its own connector, with the handler attached before the call.
        /// </summary>
        private void RequestDocumentInfo(string fileId)
        {
            FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            lobjConnector.GetDocumentInfoResponseEvent += OnDocumentInfoResponse;
            lobjConnector.getDocumentInfoList(fileId, null);
        }

        /// <summary>
        /// The permissions answer for a path carries the file's ID in ms_response.file_id.
        /// </summary>
        public void OnSharePermissionRelativePathResponse(object sender)
        {
            SoldaFen requestData = (SoldaFen)sender;
            // Detached once the reply has arrived, since this connector is not used again.
            requestData.mobjConnector.SharePermissionRelativePathResponseEvent -= OnSharePermissionRelativePathResponse;
            string lstrFileJSON = requestData.requestData.strResponse;
            string fileId = string.Empty;
            // An empty response leaves fileId empty and ends in the "not available" status.
            if (lstrFileJSON != string.Empty)
            {
                DataSet ldaResult = requestData.mobjConnector.GetDataSetFromJSON(lstrFileJSON);
                if (ldaResult != null && ldaResult.Tables["ms_response"] != null && ldaResult.Tables["ms_response"].Columns.Contains("file_id") && ldaResult.Tables["ms_response"].Rows.Count > 0)
                {
                    fileId = ldaResult.Tables["ms_response"].Rows[0]["file_id"].ToString();
                }
            }
            // The request object is freed only after the response has been read and parsed.
            requestData.nullifySoldaFenDataObject(requestData);
            // The reply may come on another thread, so the window's controls are changed through
            // its dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (fileId != string.Empty)
                {
                    // Stored so FileId holds the ID resolved from the path.
                    this.FileId = fileId;
                    RequestDocumentInfo(fileId);
                }
                else
                {
                    txtStatus.Text = "Document information is not available.";
                }
            }));
        }

        /// <summary>
        /// Lists every field of the answer's "file" row and keeps its mlink for Copy Link.
        /// </summary>
        public void OnDocumentInfoResponse(object sender)
        {
            SoldaFen requestData = (SoldaFen)sender;
            requestData.mobjConnector.GetDocumentInfoResponseEvent -= OnDocumentInfoResponse;
            string lstrFileJSON = requestData.requestData.strResponse;
            DataSet ldaResult = lstrFileJSON != string.Empty ? requestData.mobjConnector.GetDataSetFromJSON(lstrFileJSON) : null;
            requestData.nullifySoldaFenDataObject(requestData);
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // An error answer for a suspended domain or deactivated user shows the server's
                // message and closes the window.
                if (ldaResult != null && ldaResult.Tables["error"] != null && MainFrameControl.checkDomainSuspendedOrUserDeActivated(ldaResult))
                {
                    ConnectorHelper.ShowMessage(MainFrameControl.getErrorMessageString(ldaResult), "FenroDor for Windows", "OK", "Error", this);
                    this.Close();
                    return;
                }
                if (ldaResult == null || ldaResult.Tables["file"] == null || ldaResult.Tables["file"].Rows.Count == 0)
                {
                    txtStatus.Text = "Document information is not available.";
                    return;
                }
                DataTable ldtFile = ldaResult.Tables["file"];
                List<KeyValuePair<string, string>> details = new List<KeyValuePair<string, string>>();
                foreach (DataColumn column in ldtFile.Columns)
                {
                    string value = ldtFile.Rows[0][column].ToString();
                    // Skips empty values and columns ending in "_Id". The check is case-sensitive,
                    // so "file_id" is still listed.
                    if (value != string.Empty && !column.ColumnName.EndsWith("_Id"))
                    {
                        // Values are URL-unescaped first, then passed through
                        // GetSpecialCharactersFromString.
                        details.Add(new KeyValuePair<string, string>(column.ColumnName, Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(value))));
                    }
                }
                lstDocumentInfo.ItemsSource = details;
                // A link from the server replaces any link passed in and turns Copy Link on.
                if (ldtFile.Columns.Contains("mlink") && ldtFile.Rows[0]["mlink"].ToString() != string.Empty)
                {
                    ShareLink = ldtFile.Rows[0]["mlink"].ToString();
                    btnCopyLink.IsEnabled = true;
                }
                txtStatus.Text = string.Empty;
            }));
        }

        private void btnCopyLink_Click(object sender, RoutedEventArgs e)
        {
            if (ShareLink != string.Empty)
            {
                Clipboard.SetDataObject(ShareLink);
                txtStatus.Text = "Link copied.";
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
