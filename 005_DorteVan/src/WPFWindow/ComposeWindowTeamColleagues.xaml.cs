/*
 * Runs a WPF share dialog that sends files and folders either to chosen colleagues and teams or
 * out as public links. Attachments come in three ways: as a ready DataTable, from a server lookup
 * of local paths started on a pool thread, or from files dropped on the window. Each one becomes a
 * ShareFileControl in stkAttach, with duplicates dropped by id. Recipients are picked from a
 * candidate list built from the main frame's colleague master list plus live search results, and
 * appear as ComposeTeamControl chips in TeamWrapPanel ahead of its trailing search-box entry.
 * Server calls go through a FenroDorJsonConnector off the UI thread, and their response events are
 * marshalled back to the dispatcher before any control changes. Before the public tab offers to
 * create or copy links, it asks for each file's permissions and waits on a CountdownEvent.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.Views;
using System.Data.Common;
using System.Net.NetworkInformation;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for ComposeWindowTeamColleagues.xaml
    /// </summary>
    public partial class ComposeWindowTeamColleagues : Window, IDisposable
    {
        /// <summary>
        /// A missing (null) setting in the user config document counts as enabled, so spell
        /// checking is on unless it is explicitly switched off.
        /// </summary>
        public bool IsSpellCheckEnabled
        {
            get
            {
                return SeldaTra.DocUserConfig.document.IsSpellCheckEnabled ?? true;
            }
        }

        /// <summary>
        /// Number of individual users (TeamType "FOLLOWERSUSER") currently shown as chips.
        /// AddTeamControl increments it and RemoveTeamControl decrements it, and CheckPremission
        /// enables the permission combo only while it is above zero.
        /// </summary>
        int totalColleagues = 0;
        bool IsChatCalliuguelistPresent = false;
        /// <summary>
        /// Set after a successful share, a successful public-link creation or a link copy.
        /// Window_Closing skips its "discard?" confirmation when this is true, so the window can
        /// close itself without a prompt.
        /// </summary>
        bool Issharesuccesfull = false;
        /// <summary>
        /// Pool of candidates not yet chosen as recipients. It is the ItemsSource of TeamSearch;
        /// AddTeamControl removes a member when it becomes a chip and RemoveTeamControl puts it
        /// back. Dispose sets it to null, which later callbacks check for.
        /// </summary>
        private List<TeamOrFollowerMember> teamMembers = new List<TeamOrFollowerMember>();
        private MainFrame MainFrameControl;
        /// <summary>
        /// Permission roles read from Constants.ColleaguesPermissionTable. It is the ItemsSource of
        /// cmbPermission, and the selected entry's ID is sent as the role id when sharing.
        /// </summary>
        private List<Invitecolleagueslist> roleslist = new List<Invitecolleagueslist>();
        /// <summary>
        /// Input rows with "id", "is_folder" and "filename" columns that Initi turns into
        /// attachment controls; its row count is also reported to the analytics logger after a
        /// successful share.
        /// </summary>
        DataTable table;
        /// <summary>
        /// One-shot timer that hides the "could not be made public" notice five seconds after
        /// GetPublicLinkSharablepermission shows it.
        /// </summary>
        public DispatcherTimer MessageFailedPublicGridHideTimer;
        /// <summary>
        /// Chooses the opening tab: true selects index 1 ("as Public"), false selects index 0
        /// ("with Colleagues &amp; Teams").
        /// </summary>
        private bool ISPublicShare;
        /// <summary>
        /// Download flag sent to the make-public service. cmbpermission_public index 0 ("View
        /// only") sets it false; any other index sets it true.
        /// </summary>
        private bool Is_downloadPublicLink;
        /// <summary>
        /// Regeneration flag passed to CallMakePublicService. No code here assigns it, so it is
        /// sent as false.
        /// </summary>
        private bool RegenPublicLink;
        /// <summary>
        /// Connector created by GetPermissionList. Every call replaces it, and
        /// GetNotPublicSharableList and OnMakePublicResponse use whichever instance was created
        /// last to parse JSON.
        /// </summary>
        private FenroDorJsonConnector lobjConnector;
        /// <summary>
        /// The most recent search worker. TeamSearch_Populating cancels the previous one before
        /// starting a new one, so only the latest search should reach the UI.
        /// </summary>
        private BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Connector used by the latest search; SetSearchColleaguesList parses the search response
        /// with it.
        /// </summary>
        private FenroDorJsonConnector lobjConnector_Search;
        /// <summary>
        /// STA thread that downloads avatar thumbnails for search results. It is aborted if still
        /// running when a new search finishes or when the window is disposed.
        /// </summary>
        private Thread lthrThread_search;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        private BrushConverter bc = new BrushConverter();
        /// <summary>
        /// Only the first switch to the public tab fetches per-file permissions; later switches
        /// reuse the public links already stored on the attachment controls.
        /// </summary>
        private bool IsFirstTime = true;

        #region For AttachmentControl

        /// <summary>
        /// Path-based entry point: the window opens with the progress bar showing, and the
        /// attachment list, combos and tabs are built later by InitializeProcess once the server
        /// answers in OnGetMLinkResponse.
        /// </summary>
        public ComposeWindowTeamColleagues(MainFrame MainFrameControl, string FileId, string FileName, string ShareLink, string relativePath = "")
        {
            InitializeComponent();
            this.MainFrameControl = MainFrameControl;
            // The alert timer is created here because SetAlertMessage starts it, and the "get
            // link" panel can appear before InitializeProcess ever runs.
            MessageInvitecollGridHideTimer = new DispatcherTimer();
            MessageInvitecollGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageInvitecollGridHideTimer.Tick += MessageInvitecollGridHideTimer_Tick;
            progressBar.Visibility = Visibility.Visible;
            GetIDProcess(FileId, FileName, ShareLink, relativePath);
        }

        /// <summary>
        /// Resolves the local path or paths into server file ids off the UI thread. Several paths
        /// arrive joined by '|'. openLink is true only for a single path that is an existing
        /// directory: an existing folder gives true, while "a.txt|b.txt" gives false without
        /// touching the disk. The path is made relative before lookup.
        /// </summary>
        public void GetIDProcess(string FileId, string FileName, string ShareLink, string relativePath = "")
        {
            try
            {
                bool openLink = false;
                if (relativePath != "" && !relativePath.Contains("|"))
                {
                    openLink = System.IO.Directory.Exists(relativePath);
                }

                string strclickPath = string.Empty;

                if (relativePath != "")
                {
                    strclickPath = Helper.GetRelativePath(relativePath);
                }
                // Delegate BeginInvoke runs GetFileId on a thread-pool thread, and openLink is
                // passed on as its isFolder argument. Exceptions thrown there are caught inside
                // GetFileId, not by this try block.
                new DoWorkOneArgDelegate_args(GetFileId).BeginInvoke(strclickPath, openLink, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetIDProcess Ex_1::" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Handles the id-lookup response raised by the connector. All work is posted to the
        /// window's dispatcher at Background priority, because the event can arrive on a non-UI
        /// thread and the handler touches controls. The role table's can_share decides between the
        /// normal share view and the restricted "get link" panel.
        /// </summary>
        public void OnGetMLinkResponse(object sender)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    SoldaFen thisRequest = (SoldaFen)sender;
                    // The handler is removed first so that this connector instance does not call
                    // back into the window again.
                    thisRequest.mobjConnector.getMLinkResponseEvent -= new FenroDorJsonConnector.NotifygetMLinkResponseEvent(OnGetMLinkResponse);

                    FenroDorJsonConnector lobjConnector_1 = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    string lstrFilesJSON = thisRequest.requestData.strResponse;

                    if (lstrFilesJSON != string.Empty)
                    {
                        // An error table is first checked for a suspended domain or deactivated
                        // user. In that case the window closes, the user is logged out in the
                        // background, and the server's message is shown on the main window.
                        if (thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                        {
                            DataSet tempDataSet = thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                            bool isDomainSuspended = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            if (isDomainSuspended)
                            {
                                // The close, logout and message are queued as a separate
                                // dispatcher item, and the return stops the rest of this response
                                // from being processed.
                                Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    Close();
                                    new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout).BeginInvoke(null, null);
                                    string error = MainFrameControl.getErrorMessageString(tempDataSet);
                                    ConnectorHelper.ShowMessage(error, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                                }), new object[] { });
                                return;
                            }
                        }
                    }
                    // The request's ISSearchCall flag is what gets passed on as the isFolder
                    // argument to OpenComposeWindow.
                    bool issService = thisRequest.requestData.ISSearchCall;

                    DataSet dataTables = lobjConnector_1.GetDataSetFromJSON(lstrFilesJSON);

                    string strheading = string.Empty;
                    string Message = string.Empty;

                    if (dataTables.Tables["role"] != null)
                    {

                        // Defaults to true, so a role table with no rows takes the normal share
                        // path.
                        bool can_share = true;

                        // Only the first role row is read; the break ends the loop after one pass.
                        for (int i = 0; i < dataTables.Tables["role"].Rows.Count; i++)
                        {
                            // Convert.ToBoolean on the text accepts "True"/"False" in any case;
                            // any other text throws, and the outer catch logs it.
                            can_share = Convert.ToBoolean(dataTables.Tables["role"].Rows[i]["can_share"].ToString());
                            break;
                        }

                        // Without share rights the user can still copy the internal link: the
                        // first file row's mlink is kept in InternalLink for btnGetLink_Click.
                        if (!can_share)
                        {
                            if (dataTables.Tables["file"] != null)
                            {
                                for (int i = 0; i < dataTables.Tables["file"].Rows.Count; i++)
                                {
                                    InternalLink = dataTables.Tables["file"].Rows[i]["mlink"].ToString();
                                    break;
                                }
                            }
                            // Swaps the whole share layout for the restricted panel. The progress
                            // bar is not hidden on this path.
                            Maingrid.Visibility = Visibility.Collapsed;
                            Secreatgrupgrid.Visibility = Visibility.Visible;

                        }
                        else
                        {
                            // A "file" table means a single item (singleFile_Folder true), and a
                            // "files" table means several (false). The error table is only looked
                            // at when neither is present.
                            if (dataTables.Tables["file"] != null)
                                OpenComposeWindow(dataTables, issService, true);
                            else if (dataTables.Tables["files"] != null)
                                OpenComposeWindow(dataTables, issService, false);
                            else if (dataTables.Tables["error"] != null)
                            {

                                DataTable errorTable = dataTables.Tables["error"];

                                // If several error rows carry a message, the last one wins.
                                for (int i = 0; i < errorTable.Rows.Count; i++)
                                {
                                    if (errorTable.Columns.Contains("message"))
                                    {
                                        Message = errorTable.Rows[i]["message"].ToString();
                                    }
                                }
                            }
                        }


                    }
                    else
                    {
                        // A response with no role table is treated as a failure with a fixed
                        // message, which the block below shows before closing the window.
                        Message = "Role table is missing. Not able to share file(s) at this moment. Please try again later.";
                        progressBar.Visibility = Visibility.Collapsed;
                    }
                    // Any collected message is shown twice, as a tray balloon and as a dialog, and
                    // then the window closes, because there is nothing left to share.
                    if (Message != string.Empty)
                    {
                        MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(resBundle.GetString("CommonResourceBundle", "str_dortevan"), Message, BalloonIcon.Info);
                        ConnectorHelper.ShowMessage(Message, "Error", "OK", "Exclamation", this);
                        Close();
                    }
                    // Frees the request's data once it has been handled; the early
                    // suspended-domain return skips this.
                    thisRequest.nullifySoldaFenDataObject(thisRequest);
                }

                catch (Exception ex)
                {
                    Helper.WriteToLogFile("OnGetMLinkResponse ComposeWindow Ex::" + ex.Message, LoggingLevel.Error, null, true);
                }

            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Runs on the pool thread started by GetIDProcess. The response comes back only through
        /// getMLinkResponseEvent, so the handler is attached before the request starts.
        /// </summary>
        public void GetFileId(string relativePath, bool isFolder)
        {
            try
            {
                FenroDorJsonConnector lobjConnector_files1 = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

                lobjConnector_files1.getMLinkResponseEvent += new FenroDorJsonConnector.NotifygetMLinkResponseEvent(OnGetMLinkResponse);

                lobjConnector_files1.getMLinkMultipleORSingle(relativePath, false, isFolder);
            }

            catch { Helper.WriteToLogFile("GetFileId", LoggingLevel.Error, null, true); }

        }

        /// <summary>
        /// Converts the lookup DataSet into the attachment table through MainFrame. When the table
        /// has rows, InitializeProcess runs on the dispatcher with the colleagues tab preselected.
        /// An empty table leaves the window on its progress bar.
        /// </summary>
        private void OpenComposeWindow(DataSet dataTables, bool isFolder, bool singleFile_Folder)
        {
            try
            {
                // This local table is separate from the field of the same name; InitializeProcess
                // stores it into the field.
                DataTable table = MainFrameControl.CreateTableForAttachementControl(dataTables, isFolder, singleFile_Folder);
                if (table.Rows.Count > 0)
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        InitializeProcess(MainFrameControl, table, false);
                        progressBar.Visibility = Visibility.Collapsed;
                    }), new object[] { });
                }
            }
            catch (Exception)
            {
                Helper.WriteToLogFile("OpenComposeWindow", LoggingLevel.Error, null, true);
            }
        }
        #endregion

        #region To Share File from explorer or recents files or search files.
        /// <summary>
        /// Used when the caller already has the attachment table, so the window is fully built at
        /// once instead of waiting for a server lookup.
        /// </summary>
        public ComposeWindowTeamColleagues(MainFrame MainFrameControl, DataTable table, bool ISPublicShare)
        {
            InitializeComponent();
            MessageInvitecollGridHideTimer = new DispatcherTimer();
            MessageInvitecollGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageInvitecollGridHideTimer.Tick += MessageInvitecollGridHideTimer_Tick;
            InitializeProcess(MainFrameControl, table, ISPublicShare);
        }

        /// <summary>
        /// Builds the share UI from a ready attachment table. Initi runs before a tab is selected,
        /// because selecting the public tab for the first time scans stkAttach for permissions and
        /// so needs the attachment controls to exist. DataContext is set to the window itself so
        /// its properties can be bound.
        /// </summary>
        public void InitializeProcess(MainFrame MainFrameControl, DataTable table, bool ISPublicShare)
        {
            txtMakepublic.Text = "Do you want to create public links to these files & folders? Doing so will give anyone on the internet access to them via the links created.";
            cmbPublicOrColliuge.Items.Add("with Colleagues & Teams");
            cmbPublicOrColliuge.Items.Add("as Public");

            cmbpermission_public.Items.Add("View only");
            cmbpermission_public.Items.Add("View & Download");
            // Created here rather than in the first constructor, so the failure notice timer
            // exists only once attachments are known.
            MessageFailedPublicGridHideTimer = new DispatcherTimer();
            MessageFailedPublicGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageFailedPublicGridHideTimer.Tick += MessageFailedPublicGridHideTimer_Tick;

            // Resets the individual-user count before any chips can be added.
            totalColleagues = 0;
            this.MainFrameControl = MainFrameControl;
            this.table = table;
            this.ISPublicShare = ISPublicShare;
            Initi();

            // Setting SelectedIndex raises cmbPublicOrColliuge_SelectionChanged. That handler lays
            // out the tab, and on the first visit to the public tab it also starts the permission
            // check.
            if (ISPublicShare)
            {
                cmbPublicOrColliuge.SelectedIndex = 1;
            }
            else
            {
                cmbPublicOrColliuge.SelectedIndex = 0;
            }

            // Index 1 ("View & Download") raises cmbpermission_public_SelectionChanged, which sets
            // Is_downloadPublicLink to true.
            cmbpermission_public.SelectedIndex = 1;

            this.DataContext = this;
        }

        /// <summary>
        /// One-shot: the timer stops itself after hiding the notice, so the notice disappears five
        /// seconds after the last Start.
        /// </summary>
        private void MessageFailedPublicGridHideTimer_Tick(object sender, EventArgs e)
        {
            gridPublicsharefailedMessage.Visibility = Visibility.Collapsed;
            MessageFailedPublicGridHideTimer.Stop();
        }

        #endregion

        #region to Share Search Result Colleagues
        /// <summary>
        /// Entry point from search results. When Isshare is true, the window is built on a pool
        /// thread through StartProcessSharefromSearch. Otherwise it opens straight on the
        /// restricted panel, with sharelink as the link to copy.
        /// </summary>
        public ComposeWindowTeamColleagues(MainFrame MainFrameControl, DataTable table, bool ISPublicShare, bool IsFromSearch, bool Isshare, string sharelink)
        {
            InitializeComponent();
            txtMakepublic.Text = "Do you want to create public links to these files & folders? Doing so will give anyone on the internet access to them via the links created.";
            cmbPublicOrColliuge.Items.Add("with Colleagues & Teams");
            cmbPublicOrColliuge.Items.Add("as Public");

            cmbpermission_public.Items.Add("View only");
            cmbpermission_public.Items.Add("View & Download");
            MessageFailedPublicGridHideTimer = new DispatcherTimer();
            MessageFailedPublicGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageFailedPublicGridHideTimer.Tick += MessageFailedPublicGridHideTimer_Tick;
            MessageInvitecollGridHideTimer = new DispatcherTimer();
            MessageInvitecollGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageInvitecollGridHideTimer.Tick += MessageInvitecollGridHideTimer_Tick;

            totalColleagues = 0;
            this.MainFrameControl = MainFrameControl;
            this.table = table;
            this.ISPublicShare = ISPublicShare;

            if (Isshare)
            {
                // StartProcessSharefromSearch marshals its UI work back with Dispatcher.Invoke, so
                // the constructor returns first and the controls are filled in afterwards.
                new DoWorkDelegate(StartProcessSharefromSearch).BeginInvoke(null, null);
                this.DataContext = this;
            }
            else
            {
                // Becomes the link that btnGetLink_Click copies.
                InternalLink = sharelink;
                // The constructor already runs on the UI thread, so Invoke runs this delegate
                // immediately.
                this.Dispatcher.Invoke(() =>
                {
                    Maingrid.Visibility = Visibility.Collapsed;
                    Secreatgrupgrid.Visibility = Visibility.Visible;
                });

            }
        }

        /// <summary>
        /// Pool-thread body for the search entry point: everything it does happens inside a
        /// synchronous Dispatcher.Invoke, so the attachments, progress bar and tab are ready when
        /// it returns.
        /// </summary>
        public void StartProcessSharefromSearch()
        {
            try
            {
                List<string> mLinks = new List<string>();

                this.Dispatcher.Invoke(new DoWorkDelegate(() =>
                {
                    Initi();

                    progressBar.Visibility = Visibility.Collapsed;
                    if (ISPublicShare)
                    {
                        cmbPublicOrColliuge.SelectedIndex = 1;
                    }
                    else
                    {
                        cmbPublicOrColliuge.SelectedIndex = 0;
                    }

                    // Unlike InitializeProcess, this path starts the public permission combo on
                    // "View only", so Is_downloadPublicLink starts false.
                    cmbpermission_public.SelectedIndex = 0;
                }));

            }
            catch (Exception ex)
            {
                // The progress bar is hidden on failure too, so the window does not stay in a
                // loading state.
                this.Dispatcher.Invoke(new DoWorkDelegate(() => {
                    progressBar.Visibility = Visibility.Collapsed;
                }));
                Helper.WriteToLogFile("StartProcessSharefromSearch Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        #endregion

        #region Common code
        /// <summary>
        /// Shared setup for every entry point. It adds one attachment control per input row
        /// (duplicates skipped by id), fills the permission combo when a permission table exists,
        /// otherwise hides it, and then recomputes both action buttons. A null table does nothing,
        /// not even the button refresh.
        /// </summary>
        private void Initi()
        {
            try
            {
                if (table != null)
                {
                    foreach (DataRow dr in table.Rows)
                    {
                        CreateControl(dr["id"].ToString(), dr["is_folder"].ToString(), dr["filename"].ToString());
                    }

                    // A null permission table hides the permission combo, its label and the info
                    // icon.
                    if (Constants.ColleaguesPermissionTable != null)
                    {
                        for (int i = 0; i < Constants.ColleaguesPermissionTable.Rows.Count; i++)
                        {
                            Invitecolleagueslist Perlist = new Invitecolleagueslist();
                            Perlist.ID = Constants.ColleaguesPermissionTable.Rows[i]["id"].ToString();
                            Perlist.Name = Constants.ColleaguesPermissionTable.Rows[i]["name"].ToString();
                            roleslist.Add(Perlist);
                        }

                        // Clearing ItemsSource before reassigning the same list forces the combo
                        // to re-read it, because a List<T> raises no change notifications.
                        cmbPermission.ItemsSource = null;

                        cmbPermission.ItemsSource = roleslist;
                        cmbPermission.Visibility = Visibility.Visible;

                        imgInfo.Visibility = Visibility.Visible;
                        string label = string.Empty;
                        // The info tooltip names people with the site's plural label in lower
                        // case; for example "Members" gives "individual members". It falls back to
                        // "Colleagues" when no site or label is set.
                        if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_plural))
                        {
                            label = "Colleagues";
                        }
                        else
                        {
                            label = MainFrameControl.CurrentSite.profile_label_plural;
                        }
                        imgInfo.ToolTip = string.Format("Share permission can be applied only to\nindividual {0}.\nWhile sharing with a Team, default share \npermissions for the members of the team are \napplicable.", label.ToLower());
                        txtPermission.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cmbPermission.Visibility = Visibility.Collapsed;
                        imgInfo.Visibility = Visibility.Collapsed;
                        txtPermission.Visibility = Visibility.Collapsed;
                    }

                    // Both buttons are recomputed now that the attachment count is known.
                    IsSharePostEnable();
                    IsPublicShareEnable();
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("Initi Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }

        }

        /// <summary>
        /// Adds one attachment chip unless a control with the same id is already listed. Each
        /// chip's remove icon is wired to fileControl_CustomImageClicked, which keeps the button
        /// states in step with the panel.
        /// </summary>
        private void CreateControl(string id, string folder, string fileName)
        {
            if (!AlreadyInList(id, folder))
            {
                ShareFileControl myFileControl = new ShareFileControl();
                myFileControl.Margin = new Thickness(3);

                myFileControl.imgFiletype.Source = Helper.GetBitmapImage(GetImage(fileName, folder), UriKind.Absolute);
                myFileControl.txtFilename.Text = fileName; ;
                myFileControl.id = id;
                myFileControl.IsFolder = folder;
                myFileControl.CustomImageClicked += fileControl_CustomImageClicked;

                stkAttach.Children.Add(myFileControl);

                CheckPanelSize();
            }
        }

        /// <summary>
        /// A duplicate is matched on id alone. A control with an empty id never counts as a match,
        /// so rows with empty ids are all added.
        /// </summary>
        private bool AlreadyInList(string id, string folder)
        {
            bool rValue = false;

            // The foreach casts every child to ShareFileControl, so stkAttach must hold only
            // attachment controls.
            foreach (ShareFileControl thisControl in stkAttach.Children)
            {
                if ((thisControl.id != string.Empty &&
                    thisControl.id == id))
                {
                    return true;
                }
            }

            return rValue;
        }

        /// <summary>
        /// Removing an attachment can leave the panel empty, so both the share and the public
        /// buttons are rechecked.
        /// </summary>
        private void fileControl_CustomImageClicked(object sender, EventArgs e)
        {
            ShareFileControl myControl = sender as ShareFileControl;
            stkAttach.Children.Remove(myControl);
            IsSharePostEnable();
            IsPublicShareEnable();
        }

        /// <summary>
        /// Both zero and one attachment give a borderless panel; for other counts the border is
        /// left as it was.
        /// </summary>
        private void CheckPanelSize()
        {
            if (stkAttach.Children.Count == 1)
            {
                attachmentBorder.BorderThickness = new Thickness(0, 0, 0, 0);
            }
            else if (stkAttach.Children.Count == 0)
            {
                attachmentBorder.BorderThickness = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Picks the icon path. Only the exact string "true" means a folder. The extension is the
        /// text after the last dot: "report.final.docx" has its last dot at index 12, so the
        /// extension is "docx". A name with no dot gives LastIndexOf -1, start 0, and the whole
        /// name is used as the extension.
        /// </summary>
        private string GetImage(string fileName, string folder)
        {
            if (folder == "true")
            {
                // folder
                return Constants.STR_PATH_RESORCE_COMMAN + "folder.png";
            }
            else
            {
                int dot = fileName.LastIndexOf('.') + 1;
                string fileExtension = fileName.Substring(dot, fileName.Length - dot);
                return Constants.STR_PATH_RESORCE_COMMAN + Helper.GetFileIconFromExtension(fileExtension, false);
            }
        }

        private void btnSendMessage_MouseEnter(object sender, MouseEventArgs e)
        {
            btnShareMessage.Foreground = (SolidColorBrush)bc.ConvertFrom("#FF15ADE2");
        }

        private void btnSendMessage_MouseLeave(object sender, MouseEventArgs e)
        {
            btnShareMessage.Foreground = Brushes.White;
        }

        /// <summary>
        /// Reads every input on the UI thread, locks the window and runs the share call on a pool
        /// thread. The window is unlocked again by OnShareFileResponse or by the catch in
        /// CallShareFileService.
        /// </summary>
        private void btnShareMessage_Click(object sender, RoutedEventArgs e)
        {
            progressBar.Visibility = Visibility.Visible;
            btnShareMessage.Visibility = Visibility.Collapsed;
            // Individuals and teams are sent as two separate comma lists, split by TeamType in
            // GetSenders.
            string UserIds = GetSenders("Users");
            string TeamIds = GetSenders("Teams");
            string AttachementsIds = GetAttachmentIDs();

            // Disabling the whole window stops edits and double submits while the request is in
            // flight.
            this.IsEnabled = false;

            Invitecolleagueslist selectedRolesList = null;
            if (cmbPermission.SelectedItem != null)
            {
                selectedRolesList = cmbPermission.SelectedItem as Invitecolleagueslist;
            }
            // The selected role's ID is sent when a role is chosen; otherwise the literal role id
            // "3" is sent.
            new DoWorkFourArgDelegate(CallShareFileService).BeginInvoke(UserIds, TeamIds, AttachementsIds, (selectedRolesList != null) ? selectedRolesList.ID.ToString() : "3", ChatTextBox.Text, null, null);
        }

        /// <summary>
        /// Joins the ids of all attachment controls with commas, in panel order, skipping empty
        /// ids. Two files with ids 12 and 34 give "12,34"; an empty panel gives an empty string.
        /// </summary>
        private string GetAttachmentIDs()
        {
            string attachmentIds = string.Empty;
            if (stkAttach.Children != null)
            {
                foreach (UserControl uc in stkAttach.Children)
                {
                    ShareFileControl fileControl = uc as ShareFileControl;
                    if (fileControl != null && fileControl.id != string.Empty)
                    {
                        if (attachmentIds == string.Empty)
                        {
                            attachmentIds = fileControl.id;
                        }
                        else
                        {
                            attachmentIds = attachmentIds + "," + fileControl.id;
                        }
                    }
                }
            }
            return attachmentIds;
        }

        /// <summary>
        /// Handles the share response on the main frame's dispatcher, which is the same UI thread.
        /// An error table's first message is tagged with "#error", so all failures go through one
        /// text check. The response succeeds only when its whole text is "OK" in any case; then the
        /// window closes, and every other outcome shows an error and unlocks the window.
        /// </summary>
        public void OnShareFileResponse(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
            {
                SoldaFen thisRequest = (SoldaFen)sender;
                // Unsubscribes from this connector so the window gets no further callbacks from
                // it.
                thisRequest.mobjConnector.ShareFileResponseEvent -= new FenroDorJsonConnector.NotifyShareFileResponseEvent(OnShareFileResponse);

                string lstrFilesJSON = thisRequest.requestData.strResponse;

                if (lstrFilesJSON != string.Empty)
                {
                    // Same suspended-domain check as the other responses: the window closes and
                    // logs out, and the rest is skipped.
                    if (thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                    {
                        DataSet tempDataSet = thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                        bool isDomainSuspended = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (isDomainSuspended)
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                Close();
                                new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout).BeginInvoke(null, null);
                                string error = MainFrameControl.getErrorMessageString(tempDataSet);
                                ConnectorHelper.ShowMessage(error, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                            }), new object[] { });
                            return;
                        }
                    }
                }
                try
                {
                    DataSet lobjDataSet = thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                    if (lobjDataSet != null)
                    {
                        if (lobjDataSet.Tables.Contains("error"))
                        {
                            DataTable dtError = lobjDataSet.Tables["error"];
                            // Only the first error row is used. For example, a message "No access"
                            // becomes "No access#error", and the text before the marker is what
                            // the user sees.
                            string errormessage = dtError.Rows[0]["message"].ToString();
                            if (errormessage != string.Empty)
                            {
                                lstrFilesJSON = errormessage + "#error";
                            }
                        }
                    }

                    progressBar.Visibility = Visibility.Collapsed;
                    // The "Error" test is case-sensitive and looks anywhere in the text, so any
                    // response containing that word is reported as a failure.
                    if (lstrFilesJSON == string.Empty || lstrFilesJSON.Contains("UNAUTHORIZED") || lstrFilesJSON.Contains("#error") || lstrFilesJSON.Contains("Error"))
                    {
                        if (lstrFilesJSON.Contains("#error"))
                        {
                            ConnectorHelper.ShowMessage(lstrFilesJSON.Substring(0, lstrFilesJSON.IndexOf("#error")), "Error", "OK", "Error", this);
                        }
                        else
                        {
                            ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Error", this);
                        }
                    }
                    else if (lstrFilesJSON.ToUpper() == "OK")
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Shared Successfully!", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", this);
                        // Must be set before Close so Window_Closing does not ask for
                        // confirmation.
                        Issharesuccesfull = true;

                        // Logs the selected tab's text and the number of rows in the original
                        // input table.
                        GoogleAnalyticsLogger.LogEvent("Sync Explorer", "Share with " + cmbPublicOrColliuge.SelectedItem, "Count", table.Rows.Count);

                        this.Close();
                    }
                    else
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Exclamation", this);
                    }

                    // Restores the share button and unlocks the window for another try after a
                    // failure.
                    btnShareMessage.Visibility = Visibility.Visible;
                    this.IsEnabled = true;
                }
                catch (Exception ex)
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Exclamation", this);
                    btnShareMessage.Visibility = Visibility.Visible;
                    this.IsEnabled = true;
                    Helper.WriteToLogFile("CallShareFileService Ex_1::" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                }
                // Frees the request data; the early suspended-domain return skips this.
                thisRequest.nullifySoldaFenDataObject(thisRequest);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Runs on a pool thread. It posts the recipients, attachments, role and message to the
        /// permissions endpoint under the current site URL, and the reply arrives through
        /// ShareFileResponseEvent in OnShareFileResponse.
        /// </summary>
        public void CallShareFileService(string UserIds, string TeamIds, string AttachementsIds, string roleId, string message)
        {
            try
            {
                FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                fenroDorJsonConnector.ShareFileResponseEvent += new FenroDorJsonConnector.NotifyShareFileResponseEvent(OnShareFileResponse);
                fenroDorJsonConnector.sendShareFile(MainFrameControl.CurrentSite.URL + "/api/files/permissions.json", UserIds, AttachementsIds, roleId, TeamIds, message);
            }
            catch (Exception ex)
            {
                // A failure to start the request never reaches OnShareFileResponse, so the button
                // and window are restored here on the dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Exclamation", this);
                    btnShareMessage.Visibility = Visibility.Visible;
                    this.IsEnabled = true;
                }), System.Windows.Threading.DispatcherPriority.Background);
                Helper.WriteToLogFile("CallShareFileService Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Collects recipient ids of one kind from the chips. "Users" takes TeamType
        /// "FOLLOWERSUSER" and "Teams" takes any other type. For example, chips A(user, 5), T(team,
        /// 9) and B(user, 7) give "5,7" for Users and "9" for Teams. Items that are not
        /// ComposeTeamControl, such as the search entry, are skipped.
        /// </summary>
        private string GetSenders(string UsersOrTeam)
        {
            string sender = string.Empty;
            for (int i = 0; i < TeamWrapPanel.Items.Count; i++)
            {
                try
                {
                    if (TeamWrapPanel.Items[i] != null)
                    {
                        TeamOrFollowerMember SenderBase = null;
                        ComposeTeamControl SenderControl = TeamWrapPanel.Items[i] as ComposeTeamControl;

                        if (SenderControl != null)
                        {
                            SenderBase = SenderControl.DataContext as TeamOrFollowerMember;



                            // A chip without a TeamOrFollowerMember DataContext throws here; the
                            // empty catch skips that item and moves on.
                            if (SenderBase.ID != string.Empty)
                            {
                                if (sender == string.Empty)
                                {
                                    if (UsersOrTeam == "Users" && SenderBase.TeamType == "FOLLOWERSUSER")
                                    {
                                        sender = SenderBase.ID;
                                    }


                                    if (UsersOrTeam == "Teams" && SenderBase.TeamType != "FOLLOWERSUSER")
                                    {
                                        sender = SenderBase.ID;
                                    }


                                }
                                else
                                {
                                    if (UsersOrTeam == "Users" && SenderBase.TeamType == "FOLLOWERSUSER")
                                    {
                                        sender = sender + "," + SenderBase.ID;
                                    }


                                    if (UsersOrTeam == "Teams" && SenderBase.TeamType != "FOLLOWERSUSER")
                                    {
                                        sender = sender + "," + SenderBase.ID;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return sender;
        }

        /// <summary>
        /// Selecting the placeholder text lets the first keystroke replace it.
        /// </summary>
        private void ChatTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (ChatTextBox.Text == "I would like to share these files with you.")
            {
                ChatTextBox.SelectAll();
                ChatTextBox.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Blank or whitespace-only text is put back to the placeholder, and Window_Closing treats
        /// that text as "nothing typed".
        /// </summary>
        private void ChatTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (ChatTextBox.Text.Trim() == "")
            {
                ChatTextBox.Text = "I would like to share these files with you.";
            }
        }

        /// <summary>
        /// Sharing needs at least one attachment and more than one TeamWrapPanel item, meaning at
        /// least one chip besides the trailing search entry. The null checks let this run before
        /// the named controls are assigned; in that case it returns false without changing
        /// anything.
        /// </summary>
        public bool IsSharePostEnable()
        {
            if (stkAttach != null && stkAttach.Children.Count > 0 && TeamWrapPanel != null && TeamWrapPanel.Items.Count > 1)
            {
                btnShareMessage.IsEnabled = true;
                btnShareMessage.Opacity = 1;
                return true;
            }
            else
            {
                if (btnShareMessage != null)
                {
                    btnShareMessage.Opacity = 0.4;
                    btnShareMessage.IsEnabled = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Re-evaluated on every keystroke, although the message text itself is not part of the
        /// rule.
        /// </summary>
        private void ChatTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsSharePostEnable();
        }

        #region Team Drop Down control

        /// <summary>
        /// Shows the placeholder and builds the candidate list only if it is still empty, so a
        /// repeated Loaded does not rebuild it.
        /// </summary>
        private void TeamSearch_Loaded(object sender, RoutedEventArgs e)
        {
            TeamSearch.Text = SeldaTra.Constants.STR_ENTER_COLLEAGUE_NAME_TEAM_NAME;
            if (teamMembers.Count == 0)
            {
                SetMemberCombo();
            }
        }

        /// <summary>
        /// Cached master-list rows, filled by GetMasterListcontacts; a null value means they have
        /// not been read yet.
        /// </summary>
        DataRow[] ldrDataRow_Masterlist = null;
        /// <summary>
        /// Rebuilds the candidate list and the MembersList menu from the cached master rows, with
        /// optional search rows dt merged in. Each candidate gets one MenuItem kept on the member,
        /// so Add/RemoveTeamControl can move that item between the menu and the chips. Existing
        /// candidates and menu items are cleared first.
        /// </summary>
        private void SetMemberCombo(DataTable dt = null)
        {
            try
            {
                DataRow[] dr = null;
                if (ldrDataRow_Masterlist == null || ldrDataRow_Masterlist.Length < 0)
                {
                    GetMasterListcontacts();
                }
                DataTable dtSearch = null;
                if (ldrDataRow_Masterlist != null && ldrDataRow_Masterlist.Length > 0)
                {
                    // CopyToDataTable throws on an empty row array, so the length guard falls back
                    // to an empty clone of the master list's schema.
                    dtSearch = ldrDataRow_Masterlist.CopyToDataTable();
                }
                else
                {
                    dtSearch = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clone();
                }
                if (dt != null && dtSearch != null)
                {
                    // Search results have the same schema, because SetSearchColleaguesList builds
                    // them from a clone of the master list.
                    dtSearch.Merge(dt);
                }
                dr = dtSearch.Select();

                if (dr != null && dr.Length > 0)
                {
                    teamMembers.Clear();
                    MembersList.Items.Clear();
                    int count = 0;
                    for (int i = 0; i < dr.Length; i++)
                    {
                        try
                        {
                            IsChatCalliuguelistPresent = true;
                            EnableTeamWrapPanel();
                            TeamOrFollowerMember colleague = new TeamOrFollowerMember();
                            colleague.ID = dr[i]["chatColleagueID"].ToString();
                            colleague.Name = dr[i]["chatScreenname"].ToString();
                            colleague.NameandEmail = dr[i]["chatScreenname"].ToString() + " " + dr[i]["chatEmailID"].ToString();
                            colleague.Conversation_ID = dr[i]["chatconversation_id"].ToString();
                            colleague.ImageFilePath = dr[i]["chatPhoto"].ToString();
                            colleague.HasDefaultPhoto = dr[i]["has_default_photo"].ToString();

                            // "TRUE" in any case switches the member to a placeholder made from
                            // the row's color and initials columns; otherwise the photo is shown.
                            if (colleague.HasDefaultPhoto.ToUpper() == "TRUE")
                            {
                                setTeamMemberGridPlaceHolder(colleague, dr[i]);
                            }
                            else
                            {
                                hideTeamMemberGridPlaceHolder(colleague);
                            }

                            // If the photo path cannot be loaded, the bundled default user image
                            // is used instead.
                            try
                            {
                                colleague.Imagebitmap = Helper.GetBitmapImage(colleague.ImageFilePath, UriKind.RelativeOrAbsolute);
                            }
                            catch (Exception)
                            {
                                colleague.Imagebitmap = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                            }

                            // conv_sub_type becomes TeamType, which later decides whether the
                            // member is sent as a user or as a team.
                            colleague.TeamType = dr[i]["conv_sub_type"].ToString();
                            teamMembers.Add(colleague);

                            MenuItem item = new MenuItem();
                            item.DataContext = colleague;
                            item.Header = colleague.Name;
                            item.Icon = new Image()
                            {
                                Source = colleague.Imagebitmap,
                                Width = 30,
                                Height = 30,
                                Stretch = Stretch.UniformToFill
                            };

                            // Rounded end styles by position: with three or more rows the first is
                            // top, the last is bottom and the rest are plain; two rows give top
                            // and bottom; one row gives the single style.
                            if (dr.Length > 2)
                            {
                                if (count == 0)
                                {
                                    item.Style = (Style)FindResource("SimpleTopMenuItem");
                                }
                                else if (count == (dr.Length - 1))
                                {
                                    item.Style = (Style)FindResource("SimpleBottomMenuItem");
                                }
                                else
                                {
                                    item.Style = (Style)FindResource("SimpleMenuItem");
                                }
                            }
                            else if (dr.Length == 2)
                            {
                                if (count == 0)
                                {
                                    item.Style = (Style)FindResource("SimpleTopMenuItem");
                                }
                                else
                                {
                                    item.Style = (Style)FindResource("SimpleBottomMenuItem");
                                }
                            }
                            else if (dr.Length == 1)
                            {
                                item.Style = (Style)FindResource("SimpleSingleMenuItem");
                            }
                            MembersList.Items.Add(item);
                            // The MenuItem is stored on the member so the same item can be removed
                            // and re-added later.
                            colleague.MenuItem = item;
                            count++;
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("SetTeamMemberCombo Ex5::" + ex.Message, LoggingLevel.Severe, null, true);
                        }
                    }
                    if (teamMembers.Count > 0)
                    {
                        // Resetting to null first makes the AutoCompleteBox re-read the rebuilt
                        // list.
                        TeamSearch.ItemsSource = null;
                        TeamSearch.ItemsSource = teamMembers;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetTeamMemberCombo composewindowchatcollgues Ex::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Replaces the "fetching" label with the recipient panel once at least one candidate
        /// exists.
        /// </summary>
        public void EnableTeamWrapPanel()
        {
            lbltemfetching.Visibility = Visibility.Collapsed;
            TeamWrapPanel.Visibility = Visibility.Visible;
            imgTeamMembers.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The text box is looked up by the template part name "Text". Before the template is
        /// applied the lookup returns null and nothing is focused.
        /// </summary>
        public void FocusAutocompletebox()
        {
            TextBox textBox = TeamSearch.Template.FindName("Text", TeamSearch) as TextBox;
            if (textBox != null)
                textBox.Focus();
        }

        private void TeamWrapPanel_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            FocusAutocompletebox();
        }

        /// <summary>
        /// When keyboard focus would land on the ListBoxItem that hosts the AutoCompleteBox, it is
        /// sent into the box's text field instead, and the event is marked handled so the item
        /// itself never keeps focus.
        /// </summary>
        private void TeamWrapPanel_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            IInputElement focusedControl = e.NewFocus;
            if (focusedControl != null && focusedControl is ListBoxItem)
            {
                ListBoxItem lbi = focusedControl as ListBoxItem;
                if (lbi != null)
                {
                    AutoCompleteBox nextControl = lbi.Content as AutoCompleteBox;
                    if (nextControl != null)
                    {
                        FocusAutocompletebox();
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Keyboard editing of the chip row. Delete and Backspace remove the selected chip, and
        /// Backspace in an empty search box removes the chip just before it. Left and Right move
        /// selection and keyboard focus between chips, and Right from the last chip enters the
        /// search box.
        /// </summary>
        private void TeamWrapPanel_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ComposeTeamControl teamControl = TeamWrapPanel.SelectedItem as ComposeTeamControl;

                if (teamControl != null)
                {
                    int currIndex = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(teamControl);

                    // After the removal, the item that shifted into the same index is checked. For
                    // example, deleting B from [A, B, search] leaves the search entry at index 1;
                    // it is not a chip, so focus moves to the box.
                    ComposeTeamControl nextControl = TeamWrapPanel.Items[currIndex] as ComposeTeamControl;
                    if (nextControl != null)
                    {
                        TeamWrapPanel.SelectedIndex = currIndex;
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                }
            }
            else if (e.Key == Key.Back)
            {
                ComposeTeamControl teamControl = TeamWrapPanel.SelectedItem as ComposeTeamControl;

                if (teamControl != null)
                {
                    int currIndex = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(teamControl);

                    // Backspace on the first chip has nothing to its left, so focus returns to the
                    // search box.
                    if (currIndex != 0)
                    {

                        TeamWrapPanel.SelectedIndex = (currIndex - 1);
                        ComposeTeamControl nextControl = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem lbi = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(nextControl) as ListBoxItem;
                        Keyboard.Focus(lbi);
                    }
                    else
                    {
                        FocusAutocompletebox();
                    }
                }
                else
                {
                    // TeamSearch_GotFocus selects the last item, the search entry, so
                    // SelectedIndex - 1 is the last chip. With [A, B, search] selected at 2, B is
                    // removed.
                    if (string.IsNullOrEmpty(TeamSearch.Text))
                    {
                        int currIndex = TeamWrapPanel.SelectedIndex - 1;

                        if (currIndex > -1)
                        {
                            ComposeTeamControl nextControl = TeamWrapPanel.Items[currIndex] as ComposeTeamControl;
                            RemoveTeamControl(nextControl);
                        }
                    }
                }
            }
            else if (e.Key == Key.Left)
            {
                // Left from the search entry (the last item) moves to the last chip only while no
                // search text is typed, so the arrow still moves the caret when text is present.
                if (TeamWrapPanel.SelectedIndex == (TeamWrapPanel.Items.Count - 1))
                {
                    if (string.IsNullOrEmpty(TeamSearch.SearchText) &&
                        TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex != -1)
                    {
                        ComposeTeamControl nextControl = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;

                        if (nextControl != null)
                        {
                            TeamWrapPanel.SelectedIndex = (TeamWrapPanel.SelectedIndex - 1);
                            ListBoxItem lbi = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(nextControl) as ListBoxItem;
                            Keyboard.Focus(lbi);
                            e.Handled = true;
                        }
                    }
                }
                else
                {
                    // Left from any chip past the first moves selection and keyboard focus one
                    // chip back.
                    if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex > 0)
                    {
                        ComposeTeamControl nextControl = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;

                        if (nextControl != null)
                        {
                            TeamWrapPanel.SelectedIndex = (TeamWrapPanel.SelectedIndex - 1);
                            ComposeTeamControl nextControl1 = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                            ListBoxItem lbi = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(nextControl1) as ListBoxItem;
                            Keyboard.Focus(lbi);
                            e.Handled = true;
                        }
                    }
                }
            }
            else if (e.Key == Key.Right)
            {
                // Right from the last chip (index Count - 2) moves into the search box instead of
                // selecting the search entry.
                if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex == (TeamWrapPanel.Items.Count - 2))
                {
                    FocusAutocompletebox();
                    e.Handled = true;
                }
                else
                {
                    if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex > -1 && TeamWrapPanel.SelectedIndex != (TeamWrapPanel.Items.Count - 1))
                    {
                        ComposeTeamControl nextControl = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex + 1] as ComposeTeamControl;

                        if (nextControl != null)
                        {
                            TeamWrapPanel.SelectedIndex = (TeamWrapPanel.SelectedIndex + 1);
                            ComposeTeamControl nextControl1 = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                            ListBoxItem lbi = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(nextControl1) as ListBoxItem;
                            Keyboard.Focus(lbi);
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies the rounded end styles after the menu changes: two or more items get top and
        /// bottom, and a single item gets the single style.
        /// </summary>
        public void ResetMenuTopBottom()
        {
            if (MembersList.Items.Count >= 2)
            {

                MenuItem item = MembersList.Items[0] as MenuItem;
                item.Style = (Style)FindResource("SimpleTopMenuItem");
                MenuItem itemLast = MembersList.Items[MembersList.Items.Count - 1] as MenuItem;
                itemLast.Style = (Style)FindResource("SimpleBottomMenuItem");

            }
            else if (MembersList.Items.Count > 0)
            {
                MenuItem item = MembersList.Items[0] as MenuItem;
                item.Style = (Style)FindResource("SimpleSingleMenuItem");
            }
        }

        /// <summary>
        /// Flattens the current first and last items to the plain style. It is called before an
        /// item is added or removed, so the old ends do not keep their end styles;
        /// ResetMenuTopBottom then styles the new ends.
        /// </summary>
        public void ResetMenuSimple()
        {
            if (MembersList.Items.Count >= 2)
            {
                MenuItem item = MembersList.Items[0] as MenuItem;
                item.Style = (Style)FindResource("SimpleMenuItem");
                MenuItem itemLast = MembersList.Items[MembersList.Items.Count - 1] as MenuItem;
                itemLast.Style = (Style)FindResource("SimpleMenuItem");

            }
            else if (MembersList.Items.Count > 0)
            {
                MenuItem item = MembersList.Items[0] as MenuItem;
                item.Style = (Style)FindResource("SimpleMenuItem");
            }
        }

        /// <summary>
        /// Turns a chip back into a candidate. The member returns to teamMembers, and its MenuItem
        /// is appended at the end of the menu, not at its old position. The user count, permission
        /// combo and share button are updated. The share button is rechecked even when a null
        /// control is passed.
        /// </summary>
        public void RemoveTeamControl(ComposeTeamControl Teamcontrol)
        {
            if (Teamcontrol != null)
            {
                TeamWrapPanel.Items.Remove(Teamcontrol);

                TeamOrFollowerMember memberToAdd = Teamcontrol.DataContext as TeamOrFollowerMember;
                teamMembers.Add(memberToAdd);

                ResetMenuSimple();
                MembersList.Items.Add((Teamcontrol.DataContext as TeamOrFollowerMember).MenuItem);
                ResetMenuTopBottom();

                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = teamMembers;
                TeamSearch.SelectedItem = null;

                // Only individual users are counted, so removing a team chip leaves the permission
                // combo unchanged.
                if (memberToAdd.TeamType == "FOLLOWERSUSER")
                {
                    totalColleagues--;
                }

                CheckPremission();
            }
            IsSharePostEnable();
        }

        /// <summary>
        /// The permission role applies only to individual users, so the combo and its label stay
        /// enabled only while at least one user chip exists, and are dimmed to 0.4 otherwise.
        /// </summary>
        private void CheckPremission()
        {
            if (totalColleagues > 0)
            {
                cmbPermission.IsEnabled = true;
                cmbPermission.Opacity = 1.0;
                txtPermission.Opacity = 1.0;
            }
            else
            {
                cmbPermission.IsEnabled = false;
                cmbPermission.Opacity = 0.4;
                txtPermission.Opacity = 0.4;
            }
        }

        private void TeamSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            SetDefaultTextAutoComplete();
        }

        /// <summary>
        /// Restores the gray placeholder when the drop-down is closed or an item was picked, but
        /// only while no chips exist (the panel holds just the search entry).
        /// </summary>
        public void SetDefaultTextAutoComplete()
        {
            if (!TeamSearch.IsDropDownOpen || TeamSearch.SelectedItem != null)
            {
                if (TeamWrapPanel.Items.Count == 1)
                {
                    TeamSearch.Text = SeldaTra.Constants.STR_ENTER_COLLEAGUE_NAME_TEAM_NAME;
                    TeamSearch.Foreground = Brushes.Gray;
                }
            }

        }

        /// <summary>
        /// Expects the clicked Grid's Tag to hold its ComposeTeamControl; focus then returns to the
        /// search box so typing can continue.
        /// </summary>
        private void imgClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Grid obj = sender as Grid;
            ComposeTeamControl teamControl = obj.Tag as ComposeTeamControl;
            RemoveTeamControl(teamControl);
            FocusAutocompletebox();
        }

        /// <summary>
        /// Turns a candidate into a chip. The chip goes in just before the search entry, the member
        /// leaves the candidate pool and menu so it cannot be picked twice, and the user count and
        /// permission combo are updated.
        /// </summary>
        public void AddTeamControl(TeamOrFollowerMember Teamselecteditem)
        {
            ComposeTeamControl teamControl = new ComposeTeamControl();

            if (Teamselecteditem.HasDefaultPhoto.ToUpper() == "TRUE")
            {
                teamControl.gridProfileImage.Visibility = Visibility.Collapsed;
                teamControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                long sumOfDigits = SeldaTra.Helper.getSumOfDigits(Teamselecteditem.ID);
                // The placeholder color comes from a resource key ending in the number returned by
                // getSumOfDigits; for example a result of 6 gives "profilePlaceHolderGridColor6".
                teamControl.gridProfilePlaceHolder.Background = (SolidColorBrush)FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sumOfDigits));
                teamControl.profilePlaceHolderName.Text = Teamselecteditem.profileName;
            }

            teamControl.HorizontalAlignment = HorizontalAlignment.Left;
            teamControl.VerticalAlignment = VerticalAlignment.Center;
            teamControl.DataContext = Teamselecteditem;
            teamControl.imgCloseGrid.MouseLeftButtonUp += new MouseButtonEventHandler(imgClose_MouseLeftButtonUp);
            // Inserting at Count - 1 keeps the search entry as the last item, which the keyboard
            // handlers and IsSharePostEnable rely on.
            TeamWrapPanel.Items.Insert(TeamWrapPanel.Items.Count - 1, teamControl);

            teamMembers.Remove(Teamselecteditem);
            TeamSearch.Text = "";
            TeamSearch.ItemsSource = null;
            TeamSearch.ItemsSource = teamMembers;

            ResetMenuSimple();

            // The item is given the plain style before it leaves the menu, so it is not still an
            // end item when RemoveTeamControl puts it back.
            Teamselecteditem.MenuItem.Style = (Style)FindResource("SimpleMenuItem");
            MembersList.Items.Remove(Teamselecteditem.MenuItem);
            ResetMenuTopBottom();

            if (Teamselecteditem.TeamType == "FOLLOWERSUSER")
            {
                totalColleagues++;
            }

            CheckPremission();
        }

        /// <summary>
        /// A selection made in the drop-down becomes a chip as the list closes.
        /// </summary>
        private void TeamSearch_DropDownClosing(object sender, RoutedPropertyChangingEventArgs<bool> e)
        {
            if (TeamSearch.SelectedItem != null)
            {
                AddTeamControl(TeamSearch.SelectedItem as TeamOrFollowerMember);
            }
            IsSharePostEnable();
        }

        /// <summary>
        /// On the colleagues tab, closing asks for confirmation if attachments exist or the message
        /// differs from the placeholder, unless a share already succeeded. Any answer other than
        /// "YES" cancels the close. The public tab closes without asking.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!Issharesuccesfull)
            {
                if (stkAttach.Children.Count > 0 || (ChatTextBox.Text != "I would like to share these files with you." && ChatTextBox.Text != ""))
                {
                    if (cmbPublicOrColliuge.SelectedIndex == 0)
                    {
                        string closemsg = "Are you sure? Closing the 'Share' window will erase any unshared text and attachments.";
                        SeldaTra.ConnectorHelper.ShowMessage(closemsg, "Close Share", "CloseCancel", "Exclamation", this);

                        if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            return;
                        }
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// OriginalSource is the MenuItem that was clicked; its DataContext is the candidate, which
        /// becomes a chip.
        /// </summary>
        private void MembersList_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = e.OriginalSource as MenuItem;
            if (item != null)
            {
                TeamOrFollowerMember mem = item.DataContext as TeamOrFollowerMember;
                if (mem != null)
                {
                    AddTeamControl(mem);
                }
            }
            IsSharePostEnable();
        }

        /// <summary>
        /// Clears the placeholder and selects the search entry, which is the starting point for the
        /// Backspace and Left-arrow handling.
        /// </summary>
        private void TeamSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            if (TeamSearch.Text == SeldaTra.Constants.STR_ENTER_COLLEAGUE_NAME_TEAM_NAME)
            {
                TeamSearch.Text = "";
                TeamSearch.Foreground = Brushes.Black;
            }
            TeamWrapPanel.SelectedIndex = TeamWrapPanel.Items.Count - 1;
        }

        /// <summary>
        /// Shows help text worded with the site's singular and plural labels, falling back to
        /// "Colleague"/"Colleagues". A "YES" answer opens the online help page in the default
        /// browser.
        /// </summary>
        private void btnHelpMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string heading = string.Format("Help");

                string label = string.Empty;
                if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_singular))
                {
                    label = "Colleague";
                }
                else
                {
                    label = MainFrameControl.CurrentSite.profile_label_singular;
                }
                string message = string.Format("You can share one or more files or folders at a time. When sharing with a {0}, the following file/folder permissions can be applied, depending on your file/folder privileges: \n\n   1. Owner \n   2. Editor \n   3. Viewer \n   4. Viewer(No download) \n   5. No Access \n\nSharing with a team is allowed if you have Editor or Owner privileges on a file/folder. Once shared, the team members are assigned default permissions based on their role in the team. Please visit our online help section for more details.", label);

                string link = string.Empty;
                if (MainFrameControl.CurrentSite == null || string.IsNullOrEmpty(MainFrameControl.CurrentSite.profile_label_plural))
                {
                    link = "Colleagues";
                }
                else
                {
                    link = MainFrameControl.CurrentSite.profile_label_plural;
                }
                ConnectorHelper.ShowMessage(message, heading, "OnlineHelp", "Share", this, string.Format("Sharing With {0} & Teams", link));

                if ((ConnectorHelper.mstrResult.ToUpper() == "YES"))
                {
                    SeldaTra.Helper.LaunchURLInDefaultBrowser("https://help.vendor.example/desktop-client");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ShowDeleteSummaryWindow Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Link copied by btnGetLink_Click; it is set from the first file's mlink in
        /// OnGetMLinkResponse or from the search constructor's sharelink.
        /// </summary>
        string InternalLink = string.Empty;
        #endregion Team DropDown control

        #region Drag and Drop
        /// <summary>
        /// Adds dropped files or folders to the attachment list. A drop is refused with a message
        /// when the account's storage location and login flag match the blocked case. Otherwise the
        /// window is locked and the paths are resolved on a pool thread; EnableUI unlocks it when
        /// that work ends.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            try
            {
                AccountConfiguration uploadDocConfig = new AccountConfiguration(false);
                if (uploadDocConfig != null)
                {
                    AccountDocument accountDocument = uploadDocConfig.GetDocumentDetails();
                    // Both sides are upper-cased, so the storage location and the "false" login
                    // flag match in any case.
                    if ((accountDocument != null) && (accountDocument.storage_location.ToUpper() == "BOX") && (accountDocument.user_logged_into_box.ToUpper() == "false".ToUpper()))
                    {
                        ConnectorHelper.ShowMessage(Constants.LOGINBOX, "FenroDor for Windows", "OK", "Question", MainFrameControl.tabchatscreen);
                        return;
                    }
                }

                string[] list = (string[])(e.Data.GetData(DataFormats.FileDrop, false));
                if (list.Length > 0)
                {
                    this.IsEnabled = false;
                    progressBarDrop.Visibility = Visibility.Visible;

                    // The lookup runs off the UI thread, and the response comes back through
                    // OnGetMLinkResponse1.
                    new DoWorkOneArgDelegate(DropAttachments).BeginInvoke(list, null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Window_Drop Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Joins the dropped paths with '|' in drop order, for example "C:\a.txt|C:\b.txt". The
        /// folder flag is true only for a single path that is an existing directory. The joined
        /// text is made relative and sent for id lookup.
        /// </summary>
        public void DropAttachments(string[] List)
        {
            try
            {
                string strclickPath = string.Empty;
                foreach (string clickPath in List)
                {
                    if (strclickPath == string.Empty)
                    {
                        strclickPath = clickPath;
                    }
                    else
                    {
                        strclickPath = strclickPath + "|" + clickPath;
                    }
                }

                if (strclickPath != string.Empty)
                {
                    bool openLink = false;
                    if (strclickPath != "" && !strclickPath.Contains("|"))
                    {
                        openLink = System.IO.Directory.Exists(strclickPath);
                    }
                    string ActualRelativepath = Helper.GetRelativePath(strclickPath);
                    GetFile_Foldes_Ids(ActualRelativepath, openLink);
                }
            }
            catch (Exception ex)
            {
                EnableUI();
                Helper.WriteToLogFile("DropAttachments Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Handles the id lookup for dropped items. Unlike OnGetMLinkResponse, it has no role check
        /// and leaves the window open: it appends controls ("file" for a single item, "files" for
        /// several) and always unlocks the UI.
        /// </summary>
        public void OnGetMLinkResponse1(object sender)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                SoldaFen thisRequest = (SoldaFen)sender;
                thisRequest.mobjConnector.getMLinkResponseEvent -= new FenroDorJsonConnector.NotifygetMLinkResponseEvent(OnGetMLinkResponse1);

                FenroDorJsonConnector lobjConnector_1 = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string lstrFilesJSON = thisRequest.requestData.strResponse;
                if (lstrFilesJSON != string.Empty)
                {
                    // Same suspended-domain handling as the other responses: close, log out, then
                    // stop.
                    if (thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                    {
                        DataSet tempDataSet = thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                        bool isDomainSuspended = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (isDomainSuspended)
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                Close();
                                new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout).BeginInvoke(null, null);
                                string error = MainFrameControl.getErrorMessageString(tempDataSet);
                                ConnectorHelper.ShowMessage(error, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                            }), new object[] { });
                            return;
                        }
                    }
                }

                bool issService = thisRequest.requestData.ISSearchCall;

                DataSet dataTables = lobjConnector_1.GetDataSetFromJSON(lstrFilesJSON);

                string strheading = string.Empty;
                string Message = string.Empty;
                if (dataTables.Tables["file"] != null)
                {
                    CreateControlFromTable(dataTables, issService, true);
                }
                else if (dataTables.Tables["files"] != null)
                {
                    CreateControlFromTable(dataTables, issService, false);
                }
                else if (dataTables.Tables["error"] != null)
                {
                    DataTable errorTable = dataTables.Tables["error"];

                    for (int i = 0; i < errorTable.Rows.Count; i++)
                    {
                        if (errorTable.Columns.Contains("message"))
                        {
                            Message = errorTable.Rows[i]["message"].ToString();
                        }
                    }
                }
                try
                {
                    // EnableUI only queues its work, so the window is unlocked after the controls
                    // queued by CreateControlFromTable are added.
                    EnableUI();
                }
                catch (Exception ex)
                {
                    EnableUI();
                    Helper.WriteToLogFile("DropAttachments1 Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                }
                thisRequest.nullifySoldaFenDataObject(thisRequest);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Pool-thread request for dropped paths. A failure to start it unlocks the window here,
        /// because no response will arrive.
        /// </summary>
        private void GetFile_Foldes_Ids(string ActualRelativepath, bool isFolder)
        {
            try
            {
                FenroDorJsonConnector lobjConnector_files1 = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

                lobjConnector_files1.getMLinkResponseEvent += new FenroDorJsonConnector.NotifygetMLinkResponseEvent(OnGetMLinkResponse1);

                lobjConnector_files1.getMLinkMultipleORSingle(ActualRelativepath, false, isFolder);
            }
            catch { EnableUI(); Helper.WriteToLogFile("GetFileId", LoggingLevel.Error, null, false); }
        }

        /// <summary>
        /// Builds the attachment table on the calling thread and adds the controls on the
        /// dispatcher. CreateControl skips ids already shown, so dropping an already-listed file
        /// adds nothing.
        /// </summary>
        private void CreateControlFromTable(DataSet dataTables, bool isFolder, bool singleFile_Folder)
        {
            try
            {
                DataTable table = MainFrameControl.CreateTableForAttachementControl(dataTables, isFolder, singleFile_Folder);

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (DataRow dr in table.Rows)
                    {
                        CreateControl(dr["id"].ToString(), dr["is_folder"].ToString(), dr["filename"].ToString());
                    }
                }));
            }

            catch (Exception ex)
            {
                EnableUI();
                Helper.WriteToLogFile("CreateTable Ex_" + ex.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Safe to call from any thread, because the unlock is queued on the dispatcher.
        /// </summary>
        private void EnableUI()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.IsEnabled = true;
                progressBarDrop.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// Only file-list drags show the copy cursor; everything else shows the no-drop cursor.
        /// </summary>
        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        #endregion



        #region Team Drop Down Refactor
        /// <summary>
        /// Shows the real photo: the placeholder is hidden, its color is set to entry 0 of the
        /// helper's color table, and its initials are cleared.
        /// </summary>
        private void hideTeamMemberGridPlaceHolder(TeamOrFollowerMember Teamemberitem)
        {
            Teamemberitem.gridProfileImageVisibility = "Visible";
            Teamemberitem.gridProfilePlaceHolderVisibility = "Collapsed";
            Teamemberitem.borderPlaceHolderColor = Helper.ProfilePlaceHolderGridColor[0];
            Teamemberitem.profileName = string.Empty;
        }

        /// <summary>
        /// Shows the initials placeholder with the color and name taken from the row's placeholder
        /// columns.
        /// </summary>
        private void setTeamMemberGridPlaceHolder(TeamOrFollowerMember Teamemberitem, DataRow dataRow)
        {
            Teamemberitem.gridProfileImageVisibility = "Collapsed";
            Teamemberitem.gridProfilePlaceHolderVisibility = "Visible";
            Teamemberitem.borderPlaceHolderColor = dataRow["gridProfilePlaceHolderColor"].ToString();
            Teamemberitem.profileName = dataRow["ProfileNameForPlaceholder"].ToString();
        }

        #endregion

        /// <summary>
        /// Turning Topmost on and then off brings the window in front of others without keeping it
        /// pinned above them.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Activate();
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Releases references when the window closes. Members and roles are disposed and dropped
        /// first; later callbacks check teamMembers for null. Control cleanup is queued on the
        /// dispatcher and runs after the Closed handler returns. A running thumbnail thread is
        /// aborted.
        /// </summary>
        public void Dispose()
        {
            MainFrameControl = null;

            if (teamMembers != null)
            {
                foreach (var item in teamMembers)
                {
                    item.Dispose();
                }
                teamMembers.Clear(); teamMembers = null;
            }

            if (roleslist != null)
            {
                foreach (var item in roleslist)
                {
                    item.Dispose();
                }
                roleslist.Clear(); roleslist = null;
            }
            table = null;


            // Unbinding the lists and unhooking the chip close handlers drops the references
            // between the chips and this window.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (TeamSearch != null)
                {
                    TeamSearch.ItemsSource = null;
                }
                cmbPermission.ItemsSource = null;

                // Only chips carry the close handler; the search entry is skipped.
                foreach (var item in TeamWrapPanel.Items)
                {
                    if (item is ComposeTeamControl)
                    {
                        var item1 = item as ComposeTeamControl;
                        item1.imgCloseGrid.MouseLeftButtonUp -= new MouseButtonEventHandler(imgClose_MouseLeftButtonUp);
                    }
                }
                if (TeamWrapPanel.Items != null && TeamWrapPanel.Items.Count > 0)
                {
                    TeamWrapPanel.Items.Clear();
                }
                TeamWrapPanel.ItemsSource = null;

                // The failure-notice timer is unhooked and stopped so it cannot tick after close.
                // It is null when the window was built by the path-based constructor and never
                // reached InitializeProcess.
                if (MessageFailedPublicGridHideTimer != null)
                {
                    MessageFailedPublicGridHideTimer.Tick -= MessageFailedPublicGridHideTimer_Tick;
                    MessageFailedPublicGridHideTimer.Stop();
                    MessageFailedPublicGridHideTimer.IsEnabled = false;

                    MessageFailedPublicGridHideTimer = null;
                }
            }));
            if (lthrThread_search != null && lthrThread_search.IsAlive)
                lthrThread_search.Abort();
        }
        #region Code define tabs colleagues and teams.

        /// <summary>
        /// Switches between the two share modes by toggling visibility. Index 0 shows recipients,
        /// the message and the role combo. Index 1 shows the public-link controls on a gray
        /// background and decides between "Make Public" and "Copy link": the first visit fetches
        /// permissions, and later visits show Copy only when every attachment already has a public
        /// link.
        /// </summary>
        private void cmbPublicOrColliuge_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmbPublicOrColliuge.SelectedIndex == 0)
                {
                    this.Title = "Share with Colleagues & Teams";
                    btnShareMessage.Visibility = Visibility.Visible;
                    btnMakePublic.Visibility = Visibility.Collapsed;
                    ChatTextBox.Visibility = Visibility.Visible;
                    txtMakepublic.Visibility = Visibility.Collapsed;

                    cmbPermission.Visibility = Visibility.Visible;
                    cmbpermission_public.Visibility = Visibility.Collapsed;

                    btnCopyPublicLink.Visibility = Visibility.Collapsed;

                    brderTeam.Visibility = Visibility.Visible;

                    btnHelpMessage.Visibility = Visibility.Visible;

                    imgInfo.Visibility = Visibility.Visible;
                    txtPermission.Visibility = Visibility.Visible;
                    txtPermission_public.Visibility = Visibility.Collapsed;
                    maincontentbrder.Background = Brushes.White;

                    GoogleAnalyticsLogger.LogScreen(this.GetType().Name);


                }
                else if (cmbPublicOrColliuge.SelectedIndex == 1)
                {
                    this.Title = "Share as Public";

                    btnMakePublic.Visibility = Visibility.Visible;
                    btnShareMessage.Visibility = Visibility.Collapsed;
                    ChatTextBox.Visibility = Visibility.Collapsed;
                    txtMakepublic.Visibility = Visibility.Visible;
                    cmbPermission.Visibility = Visibility.Collapsed;
                    cmbpermission_public.Visibility = Visibility.Visible;

                    brderTeam.Visibility = Visibility.Collapsed;

                    btnHelpMessage.Visibility = Visibility.Collapsed;
                    imgInfo.Visibility = Visibility.Collapsed;
                    txtPermission.Visibility = Visibility.Collapsed;
                    txtPermission_public.Visibility = Visibility.Visible;

                    maincontentbrder.Background = new BrushConverter().ConvertFrom("#FFF3F3F3") as Brush;


                    // The permission fetch runs only once per window; later visits reuse the links
                    // stored on the attachment controls by that fetch.
                    if (IsFirstTime)
                    {
                        IsFirstTime = false;
                        CallPermissionListService();
                    }
                    else
                    {
                        // An empty id list means no attachment is still missing a link, so only
                        // copying is offered.
                        if (GetMakePublicAttachmentIDs() == string.Empty)
                        {
                            btnCopyPublicLink.Visibility = Visibility.Visible;
                            btnMakePublic.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            btnMakePublic.Visibility = Visibility.Visible;
                            btnCopyPublicLink.Visibility = Visibility.Collapsed;
                        }
                    }

                    GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("cmbPublicOrColliuge_SelectionChanged Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Sends only the attachments that have no public link yet, along with the download and
        /// regeneration flags, on a pool thread. The response arrives in OnMakePublicResponse.
        /// </summary>
        private void btnMakePublic_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                progressBar.Visibility = Visibility.Visible;
                btnMakePublic.Visibility = Visibility.Collapsed;

                string AttachementsIds = GetMakePublicAttachmentIDs();

                new DoWorkThreeArgDelegate(CallMakePublicService).BeginInvoke(AttachementsIds, Is_downloadPublicLink, RegenPublicLink, null, null);
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("btnMakePublic_Click Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Comma list of the ids of attachment controls that have no SharePublicLink, for example
        /// "12,34". An empty result means every attachment already has a link.
        /// </summary>
        private string GetMakePublicAttachmentIDs()
        {
            string attachmentIds = string.Empty;
            try
            {
                foreach (ShareFileControl fileControl in stkAttach.Children)
                {
                    if (fileControl.id != string.Empty && fileControl.SharePublicLink == string.Empty)
                    {
                        if (attachmentIds == string.Empty)
                        {
                            attachmentIds = fileControl.id;
                        }
                        else
                        {
                            attachmentIds = attachmentIds + "," + fileControl.id;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetMakePublicAttachmentIDs Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return attachmentIds;
        }

        /// <summary>
        /// The public buttons need only at least one attachment; recipients play no part. Returns
        /// whether they were enabled.
        /// </summary>
        public bool IsPublicShareEnable()
        {
            if (stkAttach != null && stkAttach.Children.Count > 0)
            {
                btnMakePublic.IsEnabled = true;
                btnCopyPublicLink.IsEnabled = true;
                btnMakePublic.Opacity = 1;
                btnCopyPublicLink.Opacity = 1;
                return true;
            }
            else
            {
                if (btnMakePublic != null)
                {

                    btnMakePublic.Opacity = 0.4;
                    btnMakePublic.IsEnabled = false;

                    btnCopyPublicLink.Opacity = 0.4;
                    btnCopyPublicLink.IsEnabled = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Newline-joined links already stored on the attachment controls, in panel order; these
        /// are copied along with any newly created links.
        /// </summary>
        private string GetMakePublicLinksIfAny()
        {
            string publicLink = string.Empty;
            try
            {
                foreach (ShareFileControl fileControl in stkAttach.Children)
                {
                    if (fileControl.id != string.Empty && fileControl.SharePublicLink != string.Empty)
                    {
                        if (publicLink == string.Empty)
                        {
                            publicLink = fileControl.SharePublicLink;
                        }
                        else
                        {
                            publicLink = publicLink + Environment.NewLine + fileControl.SharePublicLink;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetMakePublicLinksIfAny Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
            return publicLink;
        }

        /// <summary>
        /// Index 0 ("View only") turns the download flag off, and any other selection turns it on.
        /// </summary>
        private void cmbpermission_public_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmbpermission_public.SelectedIndex == 0)
                {
                    Is_downloadPublicLink = false;

                }
                else
                {
                    Is_downloadPublicLink = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("cmbpermission_public_SelectionChanged Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Handles the make-public response on the main frame's dispatcher. Errors are mapped the
        /// same way as for sharing. On success, the stored links and the new "links" rows'
        /// public_link values are joined by newlines: a stored L1 plus new L2 and L3 gives
        /// "L1\nL2\nL3". The result is copied to the clipboard and the window closes.
        /// </summary>
        public void OnMakePublicResponse(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
            {
                SoldaFen thisRequest = (SoldaFen)sender;
                thisRequest.mobjConnector.MakePublicResponseEvent -= new FenroDorJsonConnector.NotifyMakePublicResponseEvent(OnMakePublicResponse);

                string lstrFilesJSON = thisRequest.requestData.strResponse;

                if (lstrFilesJSON != string.Empty)
                {
                    // Suspended domain or deactivated user closes the window and logs out,
                    // skipping the rest.
                    if (thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                    {
                        DataSet tempDataSet = thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                        bool isDomainSuspended = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                        if (isDomainSuspended)
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
                                Close();
                                new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout).BeginInvoke(null, null);
                                string error = MainFrameControl.getErrorMessageString(tempDataSet);
                                ConnectorHelper.ShowMessage(error, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                            }), new object[] { });
                            return;
                        }
                    }
                }

                DataSet lobjDataSet = thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                if (lobjDataSet != null)
                {
                    if (lobjDataSet.Tables.Contains("error"))
                    {
                        DataTable dtError = lobjDataSet.Tables["error"];
                        // As in the share response, the first error message is tagged with
                        // "#error" so the checks below show it.
                        string errormessage = dtError.Rows[0]["message"].ToString();
                        if (errormessage != string.Empty)
                        {
                            lstrFilesJSON = errormessage + "#error";
                        }
                    }
                }

                progressBar.Visibility = Visibility.Collapsed;

                // Same failure test as for sharing: empty text, "UNAUTHORIZED", the "#error" tag
                // or the case-sensitive word "Error" anywhere in the text.
                if (lstrFilesJSON == string.Empty || lstrFilesJSON.Contains("UNAUTHORIZED") || lstrFilesJSON.Contains("#error") || lstrFilesJSON.Contains("Error"))
                {
                    if (lstrFilesJSON.Contains("#error"))
                    {
                        ConnectorHelper.ShowMessage(lstrFilesJSON.Substring(0, lstrFilesJSON.IndexOf("#error")), "Error", "OK", "Error", this);
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Make Public got Failed. Please wait a minute and try again.", "Error", "OK", "Error", this);
                    }
                }
                else if (lstrFilesJSON != string.Empty)
                {

                    string PublicLink = string.Empty;
                    PublicLink = GetMakePublicLinksIfAny();
                    DataSet dataTables = new DataSet();

                    // Parsed with lobjConnector, the connector last created by GetPermissionList
                    // during the permission pass.
                    dataTables = lobjConnector.GetDataSetFromJSON(lstrFilesJSON);

                    if (dataTables.Tables["links"] != null)
                    {
                        DataTable Filelinks = dataTables.Tables["links"];
                        // Success requires at least one row and a public_link column; rows with
                        // empty links are skipped.
                        if (Filelinks != null && Filelinks.Rows.Count > 0 && Filelinks.Columns.Contains("public_link"))
                        {
                            for (int i = 0; i < Filelinks.Rows.Count; i++)
                            {
                                string link = Filelinks.Rows[i]["public_link"].ToString();

                                if (link != string.Empty)
                                {
                                    if (PublicLink == string.Empty)
                                    {
                                        PublicLink = link;
                                    }
                                    else
                                    {
                                        PublicLink = PublicLink + Environment.NewLine + link;
                                    }
                                }
                            }

                            Clipboard.SetDataObject(PublicLink);

                            SeldaTra.ConnectorHelper.ShowMessage("Shared Successful. Public links copied to your clipboard.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", this);
                            // Set before Close so no confirmation appears.
                            Issharesuccesfull = true;

                            Close();
                        }
                        else
                        {
                            SeldaTra.ConnectorHelper.ShowMessage("Make Public got Failed. Please wait a minute and try again.", "Error", "OK", "Exclamation", this);
                        }

                    }
                    else
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Make Public got Failed. Please wait a minute and try again.", "Error", "OK", "Exclamation", this);
                    }
                }
                else
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Make Public got Failed. Please wait a minute and try again.", "Error", "OK", "Exclamation", this);
                }

                // Restores the button and unlocks the window after any outcome; on success the
                // window is already closing.
                btnMakePublic.Visibility = Visibility.Visible;
                this.IsEnabled = true;
                thisRequest.nullifySoldaFenDataObject(thisRequest);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Pool-thread request to the create_public_link endpoint under the site URL; the reply
        /// arrives through MakePublicResponseEvent.
        /// </summary>
        public void CallMakePublicService(string AttachementsIds, bool Is_download, bool RegenPublicLink)
        {
            try
            {
                FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                fenroDorJsonConnector.MakePublicResponseEvent += new FenroDorJsonConnector.NotifyMakePublicResponseEvent(OnMakePublicResponse);
                fenroDorJsonConnector.MakePublicService(MainFrameControl.CurrentSite.URL + ("/api/files/create_public_link.json"), AttachementsIds, Is_download, RegenPublicLink);
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnMakePublic.Visibility = Visibility.Visible;
                    this.IsEnabled = true;
                }), System.Windows.Threading.DispatcherPriority.Background);
                Helper.WriteToLogFile("CallMakePublicService Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Copies only links already stored on the attachments; nothing is sent to the server. The
        /// flag is set before Close so no confirmation appears.
        /// </summary>
        private void btnCopyPublicLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string PublicLink = GetMakePublicLinksIfAny();

                Clipboard.SetDataObject(PublicLink);

                Issharesuccesfull = true;

                ConnectorHelper.ShowMessage("Public links copied to your clipboard.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", this);

                Close();
            }
            catch (Exception ex)
            {
                ConnectorHelper.ShowMessage("Make Public got Failed. Please wait a minute and try again.", "Error", "OK", "Exclamation", this);
                Helper.WriteToLogFile("btnCopyPublicLink_Click Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Shows progress and hides "Make Public" while GetPublicLinkSharablepermission checks
        /// every attachment on a pool thread.
        /// </summary>
        public void CallPermissionListService()
        {
            try
            {
                progressBar.Visibility = Visibility.Visible;
                btnMakePublic.Visibility = Visibility.Collapsed;
                new DoWorkDelegate(GetPublicLinkSharablepermission).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CallPermissionListService Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);

            }
        }

        /// <summary>
        /// AttachIdlist holds the file ids to query. lstcontrol collects the controls to take out
        /// of the panel: every folder, plus files the server reports as not shareable publicly.
        /// </summary>
        List<string> AttachIdlist = new List<string>();
        List<ShareFileControl> lstcontrol = new List<ShareFileControl>();
        /// <summary>
        /// Counts permission responses still outstanding; it is created anew for each permission
        /// pass.
        /// </summary>
        private CountdownEvent permissionResponsesPending;

        /// <summary>
        /// Reads the field once into a local variable. The IsSet check avoids calling Signal on a
        /// count that has already reached zero, which would throw.
        /// </summary>
        private void SignalPermissionResponse()
        {
            CountdownEvent pending = permissionResponsesPending;
            if (pending != null && !pending.IsSet)
            {
                pending.Signal();
            }
        }
        /// <summary>
        /// Checks each attachment before offering public links, in three steps. On the UI thread,
        /// folders are set aside for removal and file ids are collected. One permission request is
        /// then sent per file and this worker blocks until every response has been handled. Back on
        /// the UI thread, the right button is chosen and the set-aside controls are removed, with a
        /// five-second notice.
        /// </summary>
        public void GetPublicLinkSharablepermission()
        {
            try
            {
                // Both lists are cleared because the handlers for this pass add to them.
                AttachIdlist.Clear();
                lstcontrol.Clear();

                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        foreach (ShareFileControl fileControl in stkAttach.Children)
                        {
                            if (fileControl.IsFolder == "true")
                            {
                                lstcontrol.Add(fileControl);
                            }
                            else
                            {
                                if (fileControl.id != string.Empty)
                                {
                                    AttachIdlist.Add(fileControl.id);
                                }
                            }
                        }
                    }

                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("CallPermissionListService BEFORE call service in UI thread Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                    }
                }));

                // The count starts at 1 so Wait cannot return while requests are still being
                // issued. For example, with two files the count rises to 3; the Signal after the
                // loop brings it to 2, and the two responses bring it to 0.
                permissionResponsesPending = new CountdownEvent(1);
                foreach (string attachmentID in AttachIdlist)
                {
                    if (attachmentID != string.Empty)
                    {
                        // Responses update lstcontrol and the link fields through Invoke; the
                        // check below waits until every response has been handled.
                        permissionResponsesPending.AddCount();
                        // Each request answers through OnSharePermissionResponse, which signals
                        // once; a request that fails to start signals in GetPermissionList's
                        // catch.
                        GetPermissionList(attachmentID);
                    }
                }
                // Releases the starting count now that every request has been issued; with no
                // files this reaches zero at once.
                permissionResponsesPending.Signal();
                // Blocks only this pool thread. The UI thread stays free, so the response
                // handlers' Dispatcher.Invoke calls can run while it waits.
                permissionResponsesPending.Wait();

                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        progressBar.Visibility = Visibility.Collapsed;

                        if (GetMakePublicAttachmentIDs() == string.Empty)
                        {
                            btnCopyPublicLink.Visibility = Visibility.Visible;
                            btnMakePublic.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            btnMakePublic.Visibility = Visibility.Visible;
                            btnCopyPublicLink.Visibility = Visibility.Collapsed;
                        }

                        AttachIdlist.Clear();
                        // The notice appears when anything is being removed, including folders,
                        // which are never sent for checking.
                        if (lstcontrol.Count > 0)
                        {
                            gridPublicsharefailedMessage.Visibility = Visibility.Visible;
                            MessageFailedPublicGridHideTimer.Start();
                        }
                        // Each collected control is removed if it is still in the panel.
                        foreach (ShareFileControl fileControl in lstcontrol)
                        {
                            foreach (ShareFileControl finalFileControl in stkAttach.Children)
                            {
                                if (fileControl == finalFileControl)
                                {
                                    stkAttach.Children.Remove(fileControl);
                                    break;
                                }
                            }
                        }

                        // Removal may empty the panel, so the public buttons are rechecked.
                        IsPublicShareEnable();
                        lstcontrol.Clear();
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("CallPermissionListService after call service in UI thread Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetPublicLinkSharablepermission Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Handles one file's permission response on the connector's thread, without marshalling;
        /// the helpers it calls switch to the UI thread themselves. It must signal the countdown on
        /// every path, including the suspended-domain path, or GetPublicLinkSharablepermission
        /// would wait forever.
        /// </summary>
        public void OnSharePermissionResponse(object sender)
        {
            SoldaFen thisRequest = (SoldaFen)sender;
            thisRequest.mobjConnector.SharePermissionResponseEvent -= new FenroDorJsonConnector.NotifySharePermissionResponseEvent(OnSharePermissionResponse);

            FenroDorJsonConnector lobjConnector_1 = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            string lstrFilesJSON = thisRequest.requestData.strResponse;

            if (lstrFilesJSON != string.Empty)
            {
                if (thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                {
                    DataSet tempDataSet = thisRequest.mobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                    bool isDomainSuspended = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                    if (isDomainSuspended)
                    {
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout).BeginInvoke(null, null);
                            string error = MainFrameControl.getErrorMessageString(tempDataSet);
                            ConnectorHelper.ShowMessage(error, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                        }), new object[] { });
                        SignalPermissionResponse();
                        return;
                    }
                }
            }

            // The id of the file this response belongs to comes from the request data. Processing
            // finishes before the signal, so the control changes are in place before the waiting
            // thread continues.
            GetNotPublicSharableList(lstrFilesJSON, thisRequest.requestData.strattachmentIDForPermission);
            SignalPermissionResponse();
            thisRequest.nullifySoldaFenDataObject(thisRequest);

        }
        /// <summary>
        /// Starts one permission request. Each call replaces lobjConnector with a new connector.
        /// </summary>
        public void GetPermissionList(string attachmentID)
        {
            try
            {
                if (MainFrameControl != null)
                {
                    lobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

                    string lstrFilesJSON = string.Empty;


                    lobjConnector.SharePermissionResponseEvent += new FenroDorJsonConnector.NotifySharePermissionResponseEvent(OnSharePermissionResponse);

                    lobjConnector.getSharePermissionList(attachmentID);
                }
            }

            catch (Exception ex)
            {
                // A request that fails to start still releases its count, so the wait does not
                // hang.
                SignalPermissionResponse();
                Helper.WriteToLogFile("GetPermissionList Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Reads one file's "ms_response" rows. A stored public_link is attached to the control.
        /// Otherwise a show_create_public_link of false marks the control for removal. A response
        /// without that table also marks it for removal. Empty JSON leaves the control unchanged,
        /// so it still counts as needing a link.
        /// </summary>
        public void GetNotPublicSharableList(string lstrFilesJSON, string attachmentID)
        {
            try
            {
                if (lstrFilesJSON != string.Empty)
                {
                    DataSet dataTables = new DataSet();
                    dataTables = lobjConnector.GetDataSetFromJSON(lstrFilesJSON);

                    if (dataTables.Tables["ms_response"] != null)
                    {
                        DataTable Filelinks = dataTables.Tables["ms_response"];


                        for (int i = 0; i < Filelinks.Rows.Count; i++)
                        {
                            // The link test rejects a missing column, a DBNull value and empty
                            // text before storing it.
                            if (Filelinks.Columns.Contains("public_link") && Filelinks.Rows[i]["public_link"] != null && !DBNull.Value.Equals(Filelinks.Rows[i]["public_link"]) && Filelinks.Rows[i]["public_link"].ToString() != string.Empty)
                            {
                                AddPublicLinkToControl(attachmentID, Filelinks.Rows[i]["public_link"].ToString());
                            }
                            else if (Filelinks.Columns.Contains("show_create_public_link") && Filelinks.Rows[i]["show_create_public_link"] != null)
                            {
                                // Convert.ToBoolean accepts a boolean value or its text; anything
                                // else throws and is logged, leaving the control in place.
                                bool sharable = Convert.ToBoolean(Filelinks.Rows[i]["show_create_public_link"]);

                                if (sharable == false)
                                {
                                    RemoveControl(attachmentID);
                                }
                            }
                        }
                    }
                    else
                    {
                        RemoveControl(attachmentID);
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetNotPublicSharableList Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Only records the first control with this id for later removal;
        /// GetPublicLinkSharablepermission removes it after all responses are in. Invoke is
        /// synchronous, so the record exists before the caller signals.
        /// </summary>
        public void RemoveControl(string attachmentID)
        {
            this.Dispatcher.Invoke(new Action(() =>
           {
               try
               {
                   foreach (ShareFileControl fileControl in stkAttach.Children)
                   {
                       if (fileControl.id == attachmentID)
                       {
                           lstcontrol.Add(fileControl);

                           break;
                       }
                   }
               }
               catch (Exception ex)
               {
                   Helper.WriteToLogFile("RemoveControl Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
               }
           }));
        }

        /// <summary>
        /// Stores the link on the first control with this id. GetMakePublicAttachmentIDs then skips
        /// that control and GetMakePublicLinksIfAny includes it.
        /// </summary>
        public void AddPublicLinkToControl(string attachmentID, string PublicLink)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    foreach (ShareFileControl fileControl in stkAttach.Children)
                    {
                        if (fileControl.id == attachmentID)
                        {
                            fileControl.SharePublicLink = PublicLink;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("AddPublicLinkToControl Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
                }
            }));
        }

        private void btnMakePublic_MouseEnter(object sender, MouseEventArgs e)
        {
            btnMakePublic.Foreground = (SolidColorBrush)bc.ConvertFrom("#FF15ADE2");
        }

        private void btnMakePublic_MouseLeave(object sender, MouseEventArgs e)
        {
            btnMakePublic.Foreground = Brushes.White;
        }

        #endregion

        #region Search Autocomplete colleagues

        /// <summary>
        /// Starts a server search for the typed text. PopulateComplete is called at once so the box
        /// keeps showing its current list. Any previous worker is cancelled, which only sets its
        /// cancellation flag, and a fresh worker is started. The placeholder text and empty text
        /// are not searched.
        /// </summary>
        private void TeamSearch_Populating(object sender, PopulatingEventArgs e)
        {

            try
            {
                TeamSearch.PopulateComplete();

                if (TeamSearch.Text != null && TeamSearch.Text != string.Empty && TeamSearch.Text != Constants.STR_ENTER_COLLEAGUE_NAME)
                {
                    if (mobjBackgroundWorker != null)
                    {
                        mobjBackgroundWorker.CancelAsync();
                    }
                    mobjBackgroundWorker = new BackgroundWorker();
                    mobjBackgroundWorker.WorkerSupportsCancellation = true;
                    mobjBackgroundWorker.DoWork += new DoWorkEventHandler(mobjBackgroundWorker_DoWork);

                    mobjBackgroundWorker.RunWorkerAsync(TeamSearch.Text);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TeamSearch_Populating ComposeWindowTeamColleagues" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }

        }


        /// <summary>
        /// Runs on the worker's thread and passes the worker along so the search can check for
        /// cancellation.
        /// </summary>
        void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!e.Cancel)
                {
                    string lstrSearchText = e.Argument as string;
                    BackgroundWorker worker = sender as BackgroundWorker;
                    SearchServiceCall(lstrSearchText, worker);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TeamSearch_Populating mobjBackgroundWorker_DoWork" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Calls the search service synchronously on the worker thread. Cancellation is checked
        /// before the call, after it, and again on the UI thread, so only a search that has not
        /// been superseded updates the candidate list.
        /// </summary>
        public void SearchServiceCall(string SearchText, BackgroundWorker mobjBackgroundWorker)
        {
            try
            {
                if (MainFrameControl != null && mobjBackgroundWorker != null && !mobjBackgroundWorker.CancellationPending)
                {
                    lobjConnector_Search = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    string lstrFilesJSON = lobjConnector_Search.getSearchColleaguesList(SearchText);

                    if (lstrFilesJSON != string.Empty)
                    {
                        if (lobjConnector_Search.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                        {
                            DataSet tempDataSet = lobjConnector_Search.GetDataSetFromJSON(lstrFilesJSON);
                            bool isDomainSuspended = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            // A suspended domain or deactivated user logs out and shows the error,
                            // and the search results are dropped.
                            if (isDomainSuspended)
                            {
                                Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout).BeginInvoke(null, null);
                                    string error = MainFrameControl.getErrorMessageString(tempDataSet);
                                    ConnectorHelper.ShowMessage(error, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                                }), new object[] { });
                                return;
                            }
                        }
                    }

                    if (MainFrameControl != null && mobjBackgroundWorker != null && !mobjBackgroundWorker.CancellationPending)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                      {
                          if (mobjBackgroundWorker != null && !mobjBackgroundWorker.CancellationPending)
                              SetSearchColleaguesList(lstrFilesJSON);
                      }), System.Windows.Threading.DispatcherPriority.Normal);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SearchServiceCall ComposeWindowTeamColleagues Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// In this filter expression AND binds tighter than OR. It therefore keeps rows whose
        /// conversation type is 'chat', plus rows with chatType '2' whose sub-type is not 'ADHOC',
        /// sorted by screen name.
        /// </summary>
        public void GetMasterListcontacts()
        {
            try
            {
                ldrDataRow_Masterlist = null;
                ldrDataRow_Masterlist = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatconversation_type='chat' OR chatType='2' and conv_sub_type <>'ADHOC'", "chatScreenname ASC");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetMasterListcontacts composewindowchatcollgues Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }
        /// <summary>
        /// Adds search hits that are not already chat contacts. Each new user gets a row shaped
        /// like the master list, with presence mapped and conv_sub_type set to "FOLLOWERSUSER" so
        /// it is shared as an individual. The rows are merged into the candidate list, and their
        /// real avatars are downloaded afterwards on a separate thread.
        /// </summary>
        public void SetSearchColleaguesList(string lstrFilesJSON)
        {
            try
            {
                if (lstrFilesJSON != string.Empty)
                {
                    DataSet dataTables_cols = new DataSet();
                    dataTables_cols = lobjConnector_Search.GetDataSetFromJSON(lstrFilesJSON);

                    if (dataTables_cols.Tables["users"] != null && teamMembers != null)
                    {
                        DataTable ColleaguesTable = dataTables_cols.Tables["users"];

                        DataTable refresh_previewURL_SearchdataTable = new DataTable();
                        // Clones copy the master list's schema without its rows. One table holds
                        // the display rows and the other holds the id and image URL to download.
                        refresh_previewURL_SearchdataTable = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clone();

                        DataTable chatSearchColleagueList = new DataTable();
                        chatSearchColleagueList = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clone();


                        if (ldrDataRow_Masterlist == null || ldrDataRow_Masterlist.Length < 0)
                        {
                            GetMasterListcontacts();
                        }
                        for (int i = 0; i < ColleaguesTable.Rows.Count; i++)
                        {
                            // A hit is skipped when a cached master row has the same id (ignoring
                            // case, with surrounding whitespace trimmed) and conversation type
                            // "chat".
                            DataRow[] dr = ldrDataRow_Masterlist.AsEnumerable().Where(n => n.Field<string>("chatColleagueID").ToLower() == ColleaguesTable.Rows[i]["id"].ToString().ToLower().Trim() && n.Field<string>("chatconversation_type").ToUpper() == "chat".ToUpper()).ToArray();
                            if (dr.Count() <= 0)
                            {
                                DataRow row = chatSearchColleagueList.NewRow();
                                DataRow imageRow = refresh_previewURL_SearchdataTable.NewRow();
                                row["chatColleagueID"] = ColleaguesTable.Rows[i]["id"];
                                imageRow["chatColleagueID"] = ColleaguesTable.Rows[i]["id"];
                                row["chatEmailID"] = ColleaguesTable.Rows[i]["email"];

                                string profilename = string.Empty;
                                if (ColleaguesTable.Rows[i]["name"] != null)
                                {
                                    profilename = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[i]["name"])));
                                    row["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[i]["name"])));
                                }

                                MainFrameControl.chatColleaguesListControl.setImageOrProfilePlaceHolderRow(ColleaguesTable, row, i, profilename, "chat");
                                // The default image is shown at first; the real image URL goes
                                // into imageRow for the thumbnail thread.
                                row["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";

                                imageRow["chatPhoto"] = ColleaguesTable.Rows[i]["image_url"];
                                row["chatWebURL"] = ColleaguesTable.Rows[i]["image_url"];
                                row["gridColleagueViewVisibility"] = "Visible";
                                row["gridSameDomainColleaguesVisibility"] = "Collapsed";
                                row["gridOtherDomainColleaguesVisibility"] = "Collapsed";
                                row["chatPresence"] = ColleaguesTable.Rows[i]["presence_option_id"];
                                string slstrPresenceString = ColleaguesTable.Rows[i]["presence_string"].ToString();

                                row["chatPresenceString"] = slstrPresenceString;
                                // Presence text, ignoring case, sets the icon and codes: "Online"
                                // gives chatType 1 and presence type 1, "Online On Mobile" 1 and
                                // 4, "Busy" 1 and 2, "Idle" 1 and 3, and any other text 0 and 5.
                                if (slstrPresenceString.ToLower() == "Online".ToLower())
                                {
                                    row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_online.png";
                                    row["chatType"] = 1;
                                    row["chatPresenceType"] = 1;
                                }
                                else if (slstrPresenceString.ToLower() == "Online On Mobile".ToLower())
                                {
                                    row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_mobile.png";
                                    row["chatType"] = 1;
                                    row["chatPresenceType"] = 4;
                                }
                                else if (slstrPresenceString.ToLower() == "Busy".ToLower())
                                {
                                    row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_busy.png";
                                    row["chatType"] = 1;
                                    row["chatPresenceType"] = 2;
                                }
                                else if (slstrPresenceString.ToLower() == "Idle".ToLower())
                                {
                                    row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_idle.png";
                                    row["chatType"] = 1;
                                    row["chatPresenceType"] = 3;
                                }
                                else
                                {
                                    row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                                    row["chatType"] = 0;
                                    row["chatPresenceType"] = 5;
                                }
                                row["chatconversation_type"] = "chat";
                                row["conv_sub_type"] = "FOLLOWERSUSER";
                                chatSearchColleagueList.Rows.Add(row);
                                refresh_previewURL_SearchdataTable.Rows.Add(imageRow);

                            }
                        }

                        if (chatSearchColleagueList != null)
                        {

                            // This method already runs on the UI thread, so the Invoke runs
                            // inline.
                            MainFrameControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                this.SetMemberCombo(chatSearchColleagueList);
                            }));

                            TeamSearch.ItemsSource = null;
                            TeamSearch.ItemsSource = teamMembers;
                            TeamSearch.PopulateComplete();
                        }

                        if (lthrThread_search != null && lthrThread_search.IsAlive)
                            lthrThread_search.Abort();
                        // A thumbnail download still running from an earlier search is aborted
                        // before the new one is created.
                        lthrThread_search = new Thread(() =>
                         {
                             if (refresh_previewURL_SearchdataTable != null && refresh_previewURL_SearchdataTable.Rows.Count > 0)
                             {
                                 RefreshImageThumbnail_Autocomplete(refresh_previewURL_SearchdataTable);
                             }
                         });
                        // The thread is marked STA before starting; it starts only while
                        // Constants.loggedInState is 1.
                        lthrThread_search.SetApartmentState(ApartmentState.STA);

                        if (Constants.loggedInState == 1)
                        {
                            lthrThread_search.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetSearchColleaguesList  ComposeWindowTeamColleagues Ex_" + ex.Message.ToString(), LoggingLevel.Error, null, true);
            }
        }

        #endregion Search Autocomplete colleagues

        /// <summary>
        /// Runs on the thumbnail thread. For each search hit it downloads the avatar and, on the UI
        /// thread, swaps the matching candidate from placeholder to photo. It stops early if the
        /// user logs out, skips default-image URLs, and rebinds TeamSearch at the end so the new
        /// images show.
        /// </summary>
        private void RefreshImageThumbnail_Autocomplete(DataTable prefresh_previewURL_dataTable)
        {
            int presentationCount = prefresh_previewURL_dataTable.Rows.Count;
            string id = string.Empty;
            string Preview_URL = string.Empty;
            for (int index = 0; index < presentationCount; index++)
            {
                try
                {
                    if (Constants.loggedInState == 0)
                    {
                        break;
                    }
                    string previewIconUri = prefresh_previewURL_dataTable.Rows[index].Field<string>("chatPhoto");
                    id = prefresh_previewURL_dataTable.Rows[index].Field<string>("chatColleagueID");
                    if (previewIconUri.Contains("/images/users/default/1.gif") || previewIconUri.Contains("/images/default_images"))
                    {
                        continue;
                    }
                    else
                    {
                        Preview_URL = ImageThumbnail.DownlodChatImage(id, previewIconUri);

                        // A null result means no image is used for that id, and the placeholder
                        // stays.
                        if (Preview_URL != null)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                try
                                {
                                    TeamOrFollowerMember colleagueList = null;
                                    if (teamMembers != null)
                                    {
                                        String Ids = id;
                                        foreach (TeamOrFollowerMember item in teamMembers)
                                        {
                                            // Candidates are matched by exact ID; a hit already
                                            // turned into a chip is not in teamMembers and is left
                                            // alone.
                                            if (item.ID == Ids)
                                            {
                                                colleagueList = item;
                                                break;
                                            }
                                        }
                                        if (colleagueList != null)
                                        {
                                            try
                                            {
                                                hideTeamMemberGridPlaceHolder(colleagueList);
                                                colleagueList.Imagebitmap = Helper.GetBitmapImage(Preview_URL, UriKind.RelativeOrAbsolute);
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            colleagueList.ImageFilePath = Preview_URL;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete ComposeWindowTeamColleagues ex::123" + ex.Message, LoggingLevel.Error, null, true);
                                }
                            }));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete ComposeWindowTeamColleagues ex::" + id + "::" + Preview_URL + "::" + ex.Message, LoggingLevel.Error, null, true);
                }
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    TeamSearch.ItemsSource = null;
                    TeamSearch.ItemsSource = teamMembers;
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete ComposeWindowTeamColleagues ex::" + ex.Message, LoggingLevel.Error, null, true);
                }
            }));
        }

        #region Common Invite and Make Public Thumbnail Refactor
        private void btnCopyPublicLink_MouseEnter(object sender, MouseEventArgs e)
        {
            btnCopyPublicLink.Foreground = (SolidColorBrush)bc.ConvertFrom("#FF15ADE2");
        }

        private void btnCopyPublicLink_MouseLeave(object sender, MouseEventArgs e)
        {
            btnCopyPublicLink.Foreground = Brushes.White;
        }
        #endregion

        /// <summary>
        /// Copies the internal link when one is known; the confirmation banner is shown in either
        /// case.
        /// </summary>
        private void btnGetLink_Click(object sender, RoutedEventArgs e)
        {
            if (InternalLink != string.Empty)
            {
                Clipboard.SetDataObject(InternalLink);
            }
            SetAlertMessage("Link copied to clipboard.");
        }

        /// <summary>
        /// Hides the alert banner five seconds after SetAlertMessage starts it.
        /// </summary>
        public DispatcherTimer MessageInvitecollGridHideTimer;
        public void SetAlertMessage(string message)
        {
            AlertMessagegrid.Visibility = Visibility.Visible;
            txtalertMessage.Text = message;
            MessageInvitecollGridHideTimer.Start();
        }

        /// <summary>
        /// Hidden, not Collapsed, so the banner keeps its layout space and the content below does
        /// not move.
        /// </summary>
        private void MessageInvitecollGridHideTimer_Tick(object sender, EventArgs e)
        {
            AlertMessagegrid.Visibility = Visibility.Hidden;
            MessageInvitecollGridHideTimer.Stop();
        }
        #endregion

        /// <summary>
        /// Delegate types used with BeginInvoke to run the window's service calls on thread-pool
        /// threads.
        /// </summary>
        private delegate void DoWorkDelegate();
        private delegate void DoWorkFourArgDelegate(string UserIds, string TeamIds, string AttachementsIds, string roleId, string message);
        private delegate void DoWorkOneArgDelegate(string[] List);
        private delegate void DoWorkOneArgDelegate_args(string relativePath, bool openLink);
        private delegate void DoWorkOneArgStringDelegate(string List);
        private delegate void DoWorkThreeArgDelegate(string AttachementsIds, bool Is_download, bool RegenPublicLink);
        private delegate void UpdateNotificationUIDelegate();
    }
}
