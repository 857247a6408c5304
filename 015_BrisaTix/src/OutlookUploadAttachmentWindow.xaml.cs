/*
 * Shows a dialog that lists an Outlook message's attachments with checkboxes, plus the message
 * itself as a .msg row for incoming mail, and lets the user choose a destination folder and upload
 * the checked items. The constructor stores the message and any preselection. Window_Loaded checks
 * the account and login state, builds the rows and restores the last location from the Outlook
 * document configuration. btnUpload_Click has ReteriveFilesToUpload write the checked items to the
 * temp folder, saves the location, and passes the paths to setFileUploadQueue, which opens or
 * extends one UploadFiles window whose Closed event deletes those temp copies. The static
 * lstSentMailToUpload maps outgoing message subjects to their chosen folder ID across instances.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using SeldaTra;
using UC_UploadOutlookAttachmenControl = DorteVan.UC_UploadOutlookAttachmenControl;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
#endregion
using System.Windows.Interop;

namespace BrisaTix
{
    /// <summary>
    /// Interaction logic for OutlookUploadAttachmentWindow.xaml
    /// </summary>
    /// 
    #region Public Class
    /// <summary>
    /// Class for OutlookUploadAttachmentWindow.
    /// </summary>
    /// 
    public partial class OutlookUploadAttachmentWindow : Window
    {
        /// <summary>
        /// Set to true by the constructor; nothing else in this class reads it.
        /// </summary>
        public bool launchFormOutlook;
        /// <summary>
        /// When true, Window_Loaded adds a row for the message itself, but only for incoming mail.
        /// </summary>
        public bool showMailObjectInList = true;
        /// <summary>
        /// Set from the stored "path‡!name‡!ID" value in Window_Loaded; segments are separated by
        /// '&gt;', which btnUpload_Click turns into '/' for the upload queue.
        /// </summary>
        public string selectedPath { get; set; }
        public string selectedFolderName { get; set; }
        public string selectedFolderID { get; set; }

        public MailItem mailItem;
        public List<string> filesUploaded = new List<string>();

        public bool isOutGoingMailItem;
        /// <summary>
        /// Static, so entries outlive any one window: AddmsgUpload adds a subject with an empty
        /// value, and btnUpload_Click sets it to the chosen folder ID for outgoing mail.
        /// </summary>
        public static Dictionary<string, string> lstSentMailToUpload = new Dictionary<string, string>();
        /// <summary>
        /// The preselection from the caller; a row is checked only when its file name is in this
        /// list and its attachment index is in selectedfilesIndex.
        /// </summary>
        private List<string> selectedFileNameList;
        private List<int> selectedfilesIndex;
        public NewSidePanel newSidePanelControlforOutlook;

        /// <summary>
        /// 1 after the upload button and 0 after cancel, so a caller can tell how the dialog ended.
        /// </summary>
        public int buttonPressed;

        /// <summary>
        /// Chooses how setFileUploadQueue shows the upload window: true passes "1" (Show, modeless)
        /// and false passes "2" (ShowDialog, modal).
        /// </summary>
        private bool IsuploadInBackground;

        /// <summary>
        /// Rebuilt empty at each upload click and filled by ReteriveFilesToUpload with full temp
        /// paths.
        /// </summary>
        private List<string> selectedfilesPath;

        /// <summary>
        /// Only stores its arguments; building the rows waits for Window_Loaded, so the mail item
        /// must still be usable when the window loads.
        /// </summary>
        public OutlookUploadAttachmentWindow(MailItem pMailItem, List<string> pselectedfileNameList, List<int> pselectedfilesIndex, bool poutGoingMailItem, bool IsuploadInBackground = false)
        {
            this.InitializeComponent();
            Title = string.Format("Save to {0}", "FenroDor");
            this.IsuploadInBackground = IsuploadInBackground;
            this.mailItem = pMailItem;
            this.selectedFileNameList = pselectedfileNameList;
            this.selectedfilesIndex = pselectedfilesIndex;
            this.isOutGoingMailItem = poutGoingMailItem;
            launchFormOutlook = true;
            newSidePanelControlforOutlook = new NewSidePanel(true, this);
        }
        /// <summary>
        /// Holds the stored upload location, either "path‡!folderName‡!folderID" or the prompt text
        /// "Select location to upload:".
        /// </summary>
        public string uploadDefaultPath { get; set; }

        /// <summary>
        /// Runs validation, collection, configuration save and queueing in that order; either check
        /// failing shows an error and leaves the window open with nothing saved.
        /// </summary>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            buttonPressed = 1;
            selectedfilesPath = new List<string>();
            FenroDorLinksText = string.Empty;
            // The label still shows the prompt, compared ignoring case, or is empty when no folder
            // was ever chosen.
            if (tblkDownloadLocation.Text.ToString().ToUpper() == "Select location to upload:".ToUpper() || tblkDownloadLocation.Text.ToString() == string.Empty)
            {
                ConnectorHelper.ShowMessage("Please select correct folder path.", "FenroDor for Windows", "OK", "Error", this);
                return;
            }

            // Saves each checked attachment into the temp folder as a side effect, so the files
            // exist before they are queued.
            ReteriveFilesToUpload(selectedfilesPath);

            if (selectedfilesPath.Count == 0)
            {
                ConnectorHelper.ShowMessage("Select file to upload.", "FenroDor for Windows", "OK", "Error", this);
                return;
            }

            // Rebuilds the three-part value that Window_Loaded splits on "‡!" next time the window
            // opens.
            uploadDefaultPath = selectedPath + "‡!" + selectedFolderName + "‡!" + selectedFolderID;
            saveReplaceAttachmentAsLinkFlagAndUploadLocation(chkReplaceAttachmentWithLink.IsChecked, uploadDefaultPath);

            if (this.isOutGoingMailItem)
            {
                // Static and keyed by subject, so two outgoing messages with the same subject
                // share one entry and the later folder ID wins. A missing subject uses the
                // "Untitled - Message" key, as in AddmsgUpload.
                OutlookUploadAttachmentWindow.lstSentMailToUpload[string.IsNullOrEmpty(mailItem.Subject) ? "Untitled - Message" : mailItem.Subject] = selectedFolderID;
            }

            // For example "Site>Docs>Reports" becomes "Site/Docs/Reports".
            string pstrUploadLocationName = selectedPath.Replace('>', '/');
            if (IsuploadInBackground)
            {
                setFileUploadQueue(selectedfilesPath.ToArray(), false, pstrUploadLocationName, selectedFolderID, "1");
            }
            else
            {
                setFileUploadQueue(selectedfilesPath.ToArray(), false, pstrUploadLocationName, selectedFolderID, "2");
            }
            // Outgoing messages keep the window open; incoming ones close it once the upload
            // window has been shown, and in the modal case only after it closes.
            if (!isOutGoingMailItem)
                this.Close();
        }

        /// <summary>
        /// Writes the replace-with-link flag and the location into the Outlook document
        /// configuration; a missing configuration skips the write, and a null flag makes Value
        /// throw, which the catch logs without saving.
        /// </summary>
        public void saveReplaceAttachmentAsLinkFlagAndUploadLocation(bool? flag, string uploadLocation)
        {
            try
            {
                OutlookDocumentConfiguration mobjOutlookDocumentConfiguration = new OutlookDocumentConfiguration();
                OutlookDocument mobjOutlookDocument = mobjOutlookDocumentConfiguration.ReadOutlookDocumentConfiguration();
                if (mobjOutlookDocument != null)
                {
                    mobjOutlookDocument.DocumentLinkToOutlook = flag.Value;
                    mobjOutlookDocument.uploadLocation = uploadLocation;
                    mobjOutlookDocumentConfiguration.SaveOutlookDocConfig(Helper.GetOutlookDocumentConfigFile(false));
                }
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("Mainframe.saveReplaceAttachmentAsLinkFlagAndUploadLocation() " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Walks the panel rows in order and, for each checked one, either saves its attachment to
        /// temp or hands it to AddmsgUpload, adding paths to filesPath without repeats.
        /// </summary>
        private void ReteriveFilesToUpload(List<string> filesPath)
        {
            for (int i = 0; i < this.uploadfilePanel.Children.Count; i++)
            {
                UC_UploadOutlookAttachmenControl uploadAttachmentControl = this.uploadfilePanel.Children[i] as UC_UploadOutlookAttachmenControl;
                if (uploadAttachmentControl != null)
                {
                    if (uploadAttachmentControl.chkFileItem.IsChecked == true)
                    {
                        string filename = uploadAttachmentControl.txtfileName.Text;
                        // With no attachments, any checked row can only be the message row, so it
                        // goes straight to AddmsgUpload.
                        if (mailItem.Attachments.Count != 0)
                        {
                            // Attachments are matched by file name, case-insensitively, and by the
                            // row's position, which follows attachment order, so each row matches
                            // its own attachment.
                            foreach (Microsoft.Office.Interop.Outlook.Attachment attach in mailItem.Attachments)
                            {
                                if (filename.ToUpper().Equals(attach.FileName.ToUpper()) && attach.Index == this.uploadfilePanel.Children.OfType<UC_UploadOutlookAttachmenControl>().ToList().IndexOf(uploadAttachmentControl) + 1)
                                {
                                    string folderPath = string.Empty;
                                    // A file of the same name already in temp is not overwritten:
                                    // the copy goes into a new "Outlookatt" plus random number
                                    // subfolder, which DeleteFiles later removes whole.
                                    if (System.IO.File.Exists(Helper.GetTempPath() + @"\" + attach.FileName))
                                    {
                                        Random n = new Random();
                                        long featuretogglecount = n.Next();
                                        string id = "Outlookatt" + featuretogglecount;
                                        if (!System.IO.Directory.Exists(Helper.GetTempPath() + @"\" + id))
                                        {
                                            System.IO.Directory.CreateDirectory(Helper.GetTempPath() + @"\" + id);
                                            folderPath = Helper.GetTempPath() + @"\" + id + @"\";
                                        }

                                    }
                                    else
                                    {
                                        // With no clash the attachment is written directly into
                                        // the temp folder.
                                        folderPath = Helper.GetTempPath() + @"\";

                                    }
                                    // Two attachments with the same name would land on the same
                                    // path, so the second is saved with its index before the
                                    // extension, e.g. "report.pdf" at index 2 becomes
                                    // "report(2).pdf".
                                    if (filesPath.Contains(folderPath + attach.FileName))
                                    {
                                        string extensionFile = string.Empty;
                                        string fileName = string.Empty;
                                        extensionFile = attach.FileName.Substring(attach.FileName.LastIndexOf("."));
                                        fileName = attach.FileName.Substring(0, attach.FileName.LastIndexOf("."));
                                        string newFileName = fileName + "(" + attach.Index + ")" + extensionFile;
                                        if (filesPath.Contains(folderPath + newFileName))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            attach.SaveAsFile(folderPath + newFileName);
                                            filesPath.Add(folderPath + newFileName);
                                            break;
                                        }

                                    }
                                    else
                                    {
                                        // The file is written even when its path is already
                                        // listed; the list check after it only prevents a repeated
                                        // entry.
                                        attach.SaveAsFile(folderPath + attach.FileName);
                                        if (filesPath.Contains(folderPath + attach.FileName))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            filesPath.Add(folderPath + attach.FileName);
                                            break;
                                        }
                                    }

                                }
                                else
                                {
                                    // Runs for each attachment that does not match this row, so
                                    // the message row, whose position lies past the last
                                    // attachment index, reaches AddmsgUpload once per attachment;
                                    // the Contains check keeps its .msg path in the list only
                                    // once.
                                    AddmsgUpload(uploadAttachmentControl, filesPath);
                                }
                            }
                        }
                        else
                        {
                            AddmsgUpload(uploadAttachmentControl, filesPath);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Adds the message as a .msg file for an incoming message's own row; for any other call it
        /// only records the subject in lstSentMailToUpload.
        /// </summary>
        public void AddmsgUpload(UC_UploadOutlookAttachmenControl uploadAttachmentControl, List<string> filesPath)
        {
            // Outgoing messages never get a message row, so only incoming mail is saved as .msg
            // here.
            if (uploadAttachmentControl.isMailItem && !this.isOutGoingMailItem)
            {
                string path = SaveMailItem(this.mailItem);
                if (!filesPath.Contains(path))
                {
                    filesPath.Add(path);
                }

            }
            else
            {
                // An empty or missing subject uses the same key that btnUpload_Click uses, so both
                // refer to one entry.
                string subjectfile = "Untitled - Message";
                if (mailItem.Subject != null && mailItem.Subject != string.Empty)
                {
                    subjectfile = mailItem.Subject;

                }
                // An existing entry keeps its folder ID; only a new subject gets an empty one.
                if (!lstSentMailToUpload.ContainsKey(subjectfile))
                    lstSentMailToUpload.Add(subjectfile, string.Empty);

            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Marks the dialog as cancelled for the caller; nothing is saved or queued.
            buttonPressed = 0;
            this.Close();
        }

        /// <summary>
        /// Copies every field of the account document into a new Site kept in CurrentSite and
        /// returns it; a null document returns null and leaves CurrentSite as it was.
        /// </summary>
        public SeldaTra.Site GetSite(AccountDocument mobjAccDocument)
        {
            if (mobjAccDocument != null)
            {
                CurrentSite = new SeldaTra.Site();
                CurrentSite.URL = mobjAccDocument.pstrURL;
                CurrentSite.AuthenticationKey = mobjAccDocument.pstrAuthenticationKey;
                CurrentSite.Cookies = mobjAccDocument.pstrCookies;
                // Also stores the cookie in a static constant, so this call changes shared state
                // beyond the returned object.
                Constants.COOKIE = mobjAccDocument.pstrCookies;
                CurrentSite.CurrentSiteNavigationPath = mobjAccDocument.pstrURL;
                CurrentSite.Domain = mobjAccDocument.pstrDomain;
                CurrentSite.isADDomain = mobjAccDocument.pblnisAD;
                CurrentSite.isblnemployeeInvitationFlag = mobjAccDocument.pblnemployeeInvitFlag;
                CurrentSite.isblnemployeeModeratorFlag = mobjAccDocument.pblnemployeeModeratorFlag;
                CurrentSite.isInviteSetting = mobjAccDocument.pblnIsInviteSetting;
                CurrentSite.isFenroDorite = mobjAccDocument.pblnisFenroDorite;
                CurrentSite.Name = mobjAccDocument.pstrName;
                CurrentSite.Password = mobjAccDocument.pstrPassword;
                CurrentSite.pushURL = mobjAccDocument.ppushURL;
                // A null secondary push URL becomes an empty string, so readers of the Site never
                // get null for it.
                if (mobjAccDocument.psecondaryPushUrl != null)
                {
                    CurrentSite.secondaryPushUrl = mobjAccDocument.psecondaryPushUrl;
                }
                else
                {
                    CurrentSite.secondaryPushUrl = string.Empty;
                }
                CurrentSite.Rank = mobjAccDocument.pintRank;
                CurrentSite.SessionID = mobjAccDocument.pSessionID;
                CurrentSite.Status = mobjAccDocument.pblnStatus;
                CurrentSite.UserID = mobjAccDocument.pstrUserID;
                CurrentSite.UserName = mobjAccDocument.pUserName;
                CurrentSite.UserPhoto = mobjAccDocument.puserPhoto;
                CurrentSite.UserPrimaryID = mobjAccDocument.pUserPrimaryID;
                return CurrentSite;
            }
            return null;
        }


        /// <summary>
        /// Set by GetSite during Window_Loaded when an account document exists.
        /// </summary>
        public SeldaTra.Site CurrentSite;

        /// <summary>
        /// Checks that an account exists and that the user is logged in; if either check fails it
        /// shows a message, launches the client application and closes before building any rows.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            bool isCheck = false;


            AccountConfiguration Account = new AccountConfiguration(false);
            AccountDocument accDocument = null;
            if (Account != null)
            {
                accDocument = Account.GetDocumentDetails();


                if (accDocument != null)
                {
                    CurrentSite = GetSite(accDocument);
                }
            }


            // Covers both a missing account document and a configuration that returned none.
            if (accDocument == null)
            {
                ConnectorHelper.ShowMessage("No account configured. Add account to save documents.", "FenroDor for Windows", "OK", "Error", this);
                isCheck = true;
            }


            DocumentConfiguration _objDocumentConfiguration = new DocumentConfiguration();

            Document _doc = _objDocumentConfiguration.GetDocumentDetails();

            // The login check runs only when the account check passed, so at most one message is
            // shown.
            if (!isCheck && _doc != null)
            {
                if (_doc.LoggedInState == 0)
                {

                    ConnectorHelper.ShowMessage("Please login to save documents.", "FenroDor for Windows", "OK", "Error", this);
                    isCheck = true;
                }
            }

            if (isCheck)
            {
                SeldaTra.Helper.launchFenroDorClientApplication();
                this.Close();

                return;
            }

            // One row per attachment in Outlook's order, so row position plus one equals the
            // attachment's Index, which ReteriveFilesToUpload relies on.
            if (mailItem.Attachments.Count > 0)
            {
                int fileCount = 0;
                foreach (Microsoft.Office.Interop.Outlook.Attachment attach in mailItem.Attachments)
                {
                    string fileExtension = attach.FileName.Substring(attach.FileName.LastIndexOf(".") + 1);
                    UC_UploadOutlookAttachmenControl uploadAttachmentControl = new UC_UploadOutlookAttachmenControl();
                    uploadAttachmentControl.imgFile.Source = Helper.GetBitmapImage(@"/BrisaTix;component/Resources/" + Helper.GetFileIconFromExtensionForOutlook(fileExtension, false), UriKind.RelativeOrAbsolute);
                    uploadAttachmentControl.txtfileName.Text = attach.FileName;
                    // With no preselection every attachment row starts checked; with one, a row
                    // needs both its name and its index listed, so of two same-named attachments
                    // only the listed one is checked.
                    if (this.selectedFileNameList != null && this.selectedFileNameList.Count > 0)
                    {
                        if (this.selectedFileNameList.Contains(attach.FileName) && this.selectedfilesIndex.Contains(attach.Index))
                            uploadAttachmentControl.chkFileItem.IsChecked = true;
                        else
                            uploadAttachmentControl.chkFileItem.IsChecked = false;
                    }
                    else
                    {
                        uploadAttachmentControl.chkFileItem.IsChecked = true;
                    }
                    this.uploadfilePanel.Children.Add(uploadAttachmentControl);
                    fileCount++;
                }
            }
            // The message row goes after all attachment rows, so its position never matches an
            // attachment index.
            if (this.showMailObjectInList == true && !isOutGoingMailItem)
            {
                string fileMailItemExtension = "msg";
                UC_UploadOutlookAttachmenControl uploadMailItemAttachmentControl = new UC_UploadOutlookAttachmenControl();
                uploadMailItemAttachmentControl.isMailItem = true;
                uploadMailItemAttachmentControl.imgFile.Source = Helper.GetBitmapImage(@"/BrisaTix;component/Resources/" + Helper.GetFileIconFromExtensionForOutlook(fileMailItemExtension, false), UriKind.RelativeOrAbsolute);

                if (mailItem.Subject != null && mailItem.Subject != string.Empty)
                {
                    // Characters that are not allowed in file names become '-', e.g. "Q1: plan?"
                    // shows as "Q1- plan-.msg", matching the name SaveMailItem writes.
                    uploadMailItemAttachmentControl.txtfileName.Text = Regex.Replace(mailItem.Subject, @"[~""#/\%&*:<>?{|}]", "-") + ".msg";
                }
                else
                {
                    uploadMailItemAttachmentControl.txtfileName.Text = "Untitled - Message.msg";
                }

                this.uploadfilePanel.Children.Add(uploadMailItemAttachmentControl);
            }

            OutlookDocumentConfiguration mobjOutlookDocumentConfiguration = new OutlookDocumentConfiguration();
            OutlookDocument mobjOutlookDocument = mobjOutlookDocumentConfiguration.ReadOutlookDocumentConfiguration();
            // Only outgoing messages show the after-upload panel, and the replace-with-link box
            // starts checked when the saved flag is true.
            if (isOutGoingMailItem)
            {
                this.panelAfterUpload.Visibility = Visibility.Visible;
                if (mobjOutlookDocument != null && mobjOutlookDocument.DocumentLinkToOutlook == true)
                {
                    this.chkReplaceAttachmentWithLink.IsChecked = true;
                }
            }

            // An empty stored location shows the prompt; a missing configuration leaves
            // uploadDefaultPath unchanged.
            if (mobjOutlookDocument != null && mobjOutlookDocument.uploadLocation == String.Empty)
            {
                uploadDefaultPath = "Select location to upload:";
            }
            else if (mobjOutlookDocument != null)
            {
                uploadDefaultPath = mobjOutlookDocument.uploadLocation;
            }

            //Setting Uploadpath
            if (uploadDefaultPath != null && uploadDefaultPath != "Select location to upload:" && Regex.Split(uploadDefaultPath, "‡!").Length >= 3)
            {
                // The stored location is "path‡!folderName‡!folderID", written in btnUpload_Click;
                // a missing value or one with fewer than two separators shows the location
                // prompt instead.
                string[] arrUploadPath = Regex.Split(uploadDefaultPath, "‡!");
                selectedPath = arrUploadPath[0];
                selectedFolderName = arrUploadPath[1];
                selectedFolderID = arrUploadPath[2];
                CreateUploadLocationRTB(selectedPath, selectedFolderName);
                tblkDownloadLocation.Visibility = Visibility.Collapsed;
                tblkDownloadLocation.Text = selectedPath;
                tblkDownloadLocation.ToolTip = selectedPath;
                rtbDownloadLocation.Visibility = Visibility.Visible;
                btnChangeFolder.Content = "Change Folder";
            }
            else
            {
                rtbDownloadLocation.Visibility = Visibility.Collapsed;
                btnChangeFolder.Content = "Select Location";
            }

            if (isOutGoingMailItem)
            {
                btnUpload.Content = "Upload & Send Email";
            }


        }

        /// <summary>
        /// Opens the folder picker modally, owned by this window, and passes this window to it.
        /// </summary>
        private void btnChangeFolder_Click(object sender, RoutedEventArgs e)
        {
            FenroDorFolderLibrary objElredexFolderLibrary = new FenroDorFolderLibrary(this);
            objElredexFolderLibrary.Owner = this;
            objElredexFolderLibrary.ShowDialog();

        }

        /// <summary>
        /// Saves the mail item as a .msg file in the temp folder and returns its path.
        /// </summary>
        /// <param name="pMailItem"></param>
        public static string SaveMailItem(MailItem pMailItem)
        {
            // Static, so callers need no window; the file is named after the subject, with
            // characters not allowed in file names replaced by '-', in the temp folder.
            string savedPath = string.Empty;
            string subject = null;
            if (pMailItem.Subject != null && pMailItem.Subject != string.Empty)
            {
                subject = pMailItem.Subject;
            }
            else
            {
                subject = "Untitled - Message";
            }

            // For example subject "Plan: Q1" is saved as "<temp>\Plan- Q1.msg".
            subject = Helper.GetTempPath() + @"\" + Regex.Replace(subject, @"[~""#/\%&*:<>?{|}]", "-");

            try
            {
                pMailItem.SaveAs(subject + ".msg", OlSaveAsType.olMSG);
                savedPath = subject + ".msg";

            }
            catch (System.Exception e)
            {
                // On failure the caller gets an empty string instead of an exception, and the
                // error is logged.
                savedPath = string.Empty;
                Helper.WriteToLogFile("Mainframe.cmbSiteName_Loaded() " + e.Message, LoggingLevel.Error, null, true);
            }

            return savedPath;
        }

        private string FenroDorLinksText;

        /// <summary>
        /// Builds an HTML block with one table row holding an icon cell and a link cell for each
        /// entry that matches an attachment; entries with no matching attachment add nothing.
        /// </summary>
        public string CreateFenroDorLinks(List<string> filesPath, MailItem mailItem)
        {
            string links = string.Empty;

            links = string.Format("<font size=\"4\" color=\"blue\">{0} document links:</font><br/><hr width=\"100%\" color=\"blue\" size=\"1\" /><table ><tr>", "FenroDor");
            for (int i = 0; i < filesPath.Count; i++)
            {
                // Each entry must be "localPath‡link"; an entry without '‡' has no second part and
                // the indexing throws.
                string[] splitfilePath = Regex.Split(filesPath.ElementAt(i).ToString().Trim(), "‡");
                string filepath = splitfilePath[0];
                string filelink = splitfilePath[1];
                foreach (Microsoft.Office.Interop.Outlook.Attachment attach in mailItem.Attachments)
                {
                    // Only a path of exactly temp folder plus attachment name matches, compared
                    // ignoring case, so copies saved in an "Outlookatt" subfolder or under an
                    // "(index)" name get no link.
                    string Path = Helper.GetTempPath() + @"\" + attach.FileName;
                    if (filepath.ToUpper().Equals(Path.ToUpper()))
                    {
                        string fileExtension = attach.FileName.Substring(attach.FileName.LastIndexOf(".") + 1);
                        string filepath1 = Helper.GetTempPath() + "\\" + Helper.GetFileIconFromExtensionForOutlook(fileExtension, false);
                        // The icon is copied from the application resources into temp once, so the
                        // HTML can point to a file on disk.
                        if (!Helper.IsFileExists(filepath1))
                        {
                            System.Windows.Resources.StreamResourceInfo info = System.Windows.Application.GetResourceStream(new Uri(@"/BrisaTix;component/Resources/" + Helper.GetFileIconFromExtensionForOutlook(fileExtension, false), UriKind.RelativeOrAbsolute));

                            using (System.IO.FileStream file = new System.IO.FileStream(filepath1, System.IO.FileMode.Create))
                            {
                                info.Stream.CopyTo(file);
                                file.Flush();
                                file.Close();
                            }

                        }
                        // For example "report.pdf (" followed by the size in words and ")" becomes
                        // the link text.
                        string fileInfo = attach.FileName + " (" + Helper.FileSizeToWords(attach.Size) + ")";
                        links = links + "<td style=\"vertical-align:top\"><img width=\"18\" height=\"18\" style=\"vertical-align:top\" src=\"" + filepath1 + "\" /></td>";
                        links = links + "<td ><a href=\"" + filelink + "\">" + fileInfo + "</a>&nbsp;&nbsp;</td>";
                        break;
                    }


                }

            }

            // Closes the table and adds a bottom rule to match the top one.
            links += "</tr></table><hr width=\"100%\" color=\"blue\" size=\"1\" /><br>";
            return links;
        }

        /// <summary>
        /// Shows the location with its leading segments in normal weight and the folder name in
        /// bold, and the full path as a tooltip.
        /// </summary>
        public void CreateUploadLocationRTB(string pselectedPath, string pselectedFolderName)
        {
            Paragraph para = new Paragraph();
            Run boldItalicRun = new Run();
            Run docrunselectedPath = new Run();
            // Keeps everything up to and including the last '>', e.g. "Site>Docs>Reports" gives
            // "Site>Docs> "; with no '>' the prefix is just a space.
            docrunselectedPath.Text = pselectedPath.Substring(0, pselectedPath.LastIndexOf('>') + 1) + " ";
            docrunselectedPath.FontWeight = FontWeights.Normal;
            para.Inlines.Add(docrunselectedPath);
            boldItalicRun.Text = pselectedFolderName;
            boldItalicRun.FontWeight = FontWeights.Bold;
            para.Inlines.Add(boldItalicRun);


            FlowDocument flowDoc = new FlowDocument();
            flowDoc.Blocks.Add(para);
            this.rtbDownloadLocation.Document = flowDoc;
            this.rtbDownloadLocation.ToolTip = pselectedPath;
        }


        /// <summary>
        /// The list handed to the current UploadFiles window; up_Closed deletes its files and
        /// resets it to null.
        /// </summary>
        List<UploadFilesorFolderList> filepaths = null;
        public UploadFiles up;
        /// <summary>
        /// Creates one UploadFiles window on the first call and adds files to that same window on
        /// later calls until it closes; pstrScreenIndex "1" shows it modeless, "2" modal, and any
        /// other value leaves it unshown.
        /// </summary>
        public void setFileUploadQueue(string[] pFilePaths, bool pFromUploadMenu, string pstrUploadLocationName = null, string pstrUploadLocationID = null, string pstrScreenIndex = null)
        {
            string Locationname = string.Empty;
            string locationID = string.Empty;
            // A new list is made only when no upload window is open, so entries from an earlier
            // window are never carried over.
            if (up == null)
            {
                filepaths = new List<UploadFilesorFolderList>();
            }
            Locationname = pstrUploadLocationName;
            locationID = pstrUploadLocationID;
            bool isobjectfolders = false;
            if (up == null)
            {
                foreach (string Filepath in pFilePaths)
                {
                    // Each non-directory path becomes an entry with the destination name and ID; a
                    // missing path also counts as a file.
                    if (!IsFileorDirectory(Filepath))
                    {
                        UploadFilesorFolderList Uploadinitializer = new UploadFilesorFolderList();
                        Uploadinitializer.Uploadsrcfilepath = Filepath;
                        Uploadinitializer.DestiFoldername = Locationname;
                        Uploadinitializer.DestifolderId = locationID;
                        filepaths.Add(Uploadinitializer);
                    }
                    else
                    {
                        isobjectfolders = true;
                    }

                }

                // Directories are dropped, and one message covers all of them.
                if (isobjectfolders)
                {
                    MessageBox.Show("Folder Drag and Drop for Upload not Supported");
                }

                // Hooking Closed here lets up_Closed clean up temp files and reset state when the
                // user closes the upload window.
                up = new UploadFiles(this, filepaths);
                up.Closed += up_Closed;
            }
            else
            {
                // While the window is open, new files go to it directly and the list is not
                // rebuilt.
                up.AddmoreFiles(pFilePaths, Locationname, locationID);
            }

            if (pstrScreenIndex != null && pstrScreenIndex == "1")
            {
                up.Show();
            }
            else if (pstrScreenIndex != null && pstrScreenIndex == "2")
            {
                up.ShowDialog();
            }
        }

        /// <summary>
        /// Deletes the queued temp files, then clears up and filepaths so the next
        /// setFileUploadQueue call opens a new window.
        /// </summary>
        private void up_Closed(object sender, EventArgs e)
        {
            DeleteFiles(filepaths);
            up = null;
            filepaths = null;
        }

        /// <summary>
        /// Deletes each queued local file, and for a file inside an "Outlookatt" folder the whole
        /// folder; one exception is logged and ends the loop, so later entries are not deleted.
        /// </summary>
        private void DeleteFiles(List<UploadFilesorFolderList> filesPaths)
        {
            try
            {
                string[] arrUploadPath = null;
                foreach (UploadFilesorFolderList source in filesPaths)
                {
                    // An entry of "localPath‡link" keeps only the part before '‡' as the file to
                    // delete.
                    if (source.Uploadsrcfilepath.Contains("‡"))
                    {
                        arrUploadPath = Regex.Split(source.Uploadsrcfilepath.Trim(), "‡");
                        System.IO.File.Delete(arrUploadPath[0]);
                    }
                    else
                    {
                        System.IO.File.Delete(source.Uploadsrcfilepath);
                    }
                    //delete embeded temp folders
                    System.IO.FileInfo file = new System.IO.FileInfo(source.Uploadsrcfilepath);
                    string Foldername = file.Directory.Name;

                    // Only folders created by ReteriveFilesToUpload for name clashes have this
                    // prefix, so the shared temp folder itself is never removed.
                    if (Foldername.StartsWith("Outlookatt"))
                    {
                        file.Directory.Delete(true);

                    }
                }

            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("DeleteFiles Outloook uploadfiles" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Returns true only for an existing directory; a missing path or any error is logged and
        /// counts as a file.
        /// </summary>
        public bool IsFileorDirectory(string Filepath)
        {
            try
            {
                System.IO.FileAttributes attr = System.IO.File.GetAttributes(Filepath);

                //detect whether its a directory or file
                if ((attr & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                    return true;
                else
                    return false;
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("IsFileorDirectory" + ex.Message, LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// Has no body; calling it has no effect.
        /// </summary>
        public void HideStatusBar()
        {

        }
    }

    /// <summary>
    /// One queued upload: the local source path, which may be "localPath‡link", and the destination
    /// folder name and ID.
    /// </summary>
    public class UploadFilesorFolderList
    {
        public string Uploadsrcfilepath { get; set; }
        public string DestiFoldername { get; set; }
        public string DestifolderId { get; set; }
        /// <summary>
        /// Not set anywhere in this class.
        /// </summary>
        public string uploadShortURL { get; set; }
        public string uploadFileID { get; set; }
    }
    #endregion
}
