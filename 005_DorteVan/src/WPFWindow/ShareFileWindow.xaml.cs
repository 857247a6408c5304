/*
 * Shows who can reach one file or folder, and lets the user share it with more colleagues and
 * teams. The constructor starts two background requests, one for the permission list and one for
 * the role list. Their answers come back through connector events and are passed to the UI thread,
 * where they fill the permission ListBox and the role combo. Contacts for the invite box come from
 * the main frame's colleague list and from server searches. Each picked contact becomes a chip in
 * TeamWrapPanel, and the share button sends the chips' IDs with a role and an optional message.
 * Helper threads download avatars afterwards and patch rows, templates and autocomplete items,
 * which all share the same tables and lists held in fields.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;
using System.Windows.Interop;
using Newtonsoft.Json;
using System.Diagnostics;
using Microsoft.Win32;

namespace DorteVan.WPFWindow
{
    public partial class ShareFileWindow : Window,IDisposable
    {
        #region Constructor, Events

        /// <summary>
        /// Owner window that supplies the current site URL, the colleague list control, the
        /// dispatcher used by some handlers, the logout routine and the error message helpers.
        /// </summary>
        MainFrame MainFrameControl;
        /// <summary>
        /// SetAlertMessage starts this timer, and its Tick handler hides the alert grid and stops
        /// the timer, so each message stays visible for about five seconds.
        /// </summary>
        public DispatcherTimer MessageInvitecollGridHideTimer;
        /// <summary>
        /// Holds the share_on_web value of the last permission response. edithyper_Click opens it
        /// only when it parses as an absolute http or https address.
        /// </summary>
        private string Editonweb = string.Empty;
        /// <summary>
        /// Starts as the constructor argument. SetPermissionListbox replaces it with file_id from
        /// the server when that column exists, and the share and get-link calls then use the
        /// replaced value.
        /// </summary>
        string FileId;

        /// <summary>
        /// A non-empty value makes GetPermissionList ask by path instead of by ID. It is also the
        /// source of FileName when the caller passes an empty name.
        /// </summary>
        string relativePath;

        string FileName = string.Empty;
        /// <summary>
        /// When not empty, btnGetLink copies this link directly. Otherwise a document info request
        /// is made to fetch one.
        /// </summary>
        string ShareLink = string.Empty;
        bool Isfolder;
        /// <summary>
        /// Table bound as DataContext of SharePermissionListBox. It is rebuilt on every permission
        /// response, and its rows are matched by chatColleagueID.
        /// </summary>
        private DataTable chatSearchColleagueList;
        /// <summary>
        /// Maps a team row's chatColleagueID to a StackPanel of role grids. SetPermissionListbox
        /// builds the panels before any item containers exist, and GetRolePermissionTemplate later
        /// inserts them into the generated item templates.
        /// </summary>
        Dictionary<string, StackPanel> Rolepermissionlist = new Dictionary<string, StackPanel>();
        /// <summary>
        /// Autocomplete candidates. An entry leaves this list when it becomes a chip and is
        /// appended again when the chip is removed.
        /// </summary>
        List<Invitecolleagueslist> Invitecolllist = new List<Invitecolleagueslist>();
        /// <summary>
        /// Roles bound to cmbeditororviewer. SetRolecombo appends to it on every role response.
        /// </summary>
        List<Invitecolleagueslist> roleslist = new List<Invitecolleagueslist>();
        /// <summary>
        /// Thread that downloads avatars for the permission list, started by StartImageThread.
        /// ResetThread aborts it when the window closes.
        /// </summary>
        private Thread lthrThread_permission;
        /// <summary>
        /// Thread that downloads avatars for new search results, started by
        /// SetSearchColleaguesList.
        /// </summary>
        private Thread lthrThread;
        /// <summary>
        /// Runs in step with chatSearchColleagueList. It has the same IDs, but its chatPhoto holds
        /// the remote photo address, while the bound table starts with the default avatar.
        /// </summary>
        private DataTable refresh_previewURL_SearchdataTable;
        /// <summary>
        /// Public link from the last permission response that had one. btnCopyPublicLink copies it,
        /// and it adds an extra row to the permission list.
        /// </summary>
        String PublicLink = string.Empty;
        /// <summary>
        /// Decides whether the public-link row reads "View &amp; Download" or "View".
        /// </summary>
        Boolean IsPublicLinkViewDnload = false;

        /// <summary>
        /// Starts with the schema of the main frame's master colleague table, then collects its
        /// rows and every merged search result. SetSearchColleaguesList uses it both as a schema
        /// and to skip users it already holds.
        /// </summary>
        private DataTable colleaguesMasterDatatable;
        /// <summary>
        /// Copy of the master colleague rows. It stays null while the master list is empty, which
        /// lets chatColleaguesListControl_CustomChatTeamCompleted rebuild the candidates later.
        /// </summary>
        private DataTable followerscollcontacts;
        /// <summary>
        /// Latest search worker. TeamSearch_Populating cancels it before creating a new one, so
        /// only the newest search may fill the list.
        /// </summary>
        private BackgroundWorker mobjBackgroundWorker = null;

        /// <summary>
        /// The delegates below are started with BeginInvoke, so the work they point to runs off the
        /// UI thread.
        /// </summary>
        private delegate void DoWorkDelegate();
        private delegate void DoWorkFourArgDelegate(string UserIds, string TeamIds, string roleId, string message);
        private delegate void DoWorkOneArgDelegate(string EmailIDs);
        private delegate void UpdateNotificationUIDelegate();
        

        /// <summary>
        /// FileName and ShareLink may be empty. The permission and role requests both start here,
        /// and their answers can arrive in either order.
        /// </summary>
        public ShareFileWindow(MainFrame MainFrameControl, string FileId, string FileName,string ShareLink, bool Isfolder,string relativePath = "")
        {
            InitializeComponent();
            this.MainFrameControl = MainFrameControl;
            this.FileId = FileId;
            this.relativePath = relativePath;
            this.FileName = FileName;
            this.ShareLink = ShareLink;
            this.Isfolder = Isfolder;
            // With no name given, the name is taken as the last path segment of the unescaped
            // relative path. For example, "Docs%2FA%20b.txt" becomes "Docs/A b.txt" and then "A
            // b.txt". A path with no slash gives LastIndexOf of -1, so the whole string is kept.
            if(this.FileName==string.Empty)
            {
                this.FileName = Uri.UnescapeDataString(relativePath);
                this.FileName = this.FileName.Substring(this.FileName.LastIndexOf("/") + 1);
            }

            // The timer is created before any request starts, so SetAlertMessage can always start
            // it.
            MessageInvitecollGridHideTimer = new DispatcherTimer();
            MessageInvitecollGridHideTimer.Interval = TimeSpan.FromMilliseconds(5000);
            MessageInvitecollGridHideTimer.Tick += new EventHandler(MessageInvitecollGridHideTimer_Tick);
            // Both calls return at once. The "Please Wait.." text set by CallPermissionListService
            // stays up until a permission response arrives.
            CallPermissionListService();
            CallRoleComboService();
            this.Title = "Share Permissions - " + this.FileName;
            GoogleAnalyticsLogger.LogScreen(GetType().Name);

            // Subscribes so the invite candidates can be rebuilt once the main colleague list
            // finishes loading. Dispose removes this handler.
            if (this.MainFrameControl.chatColleaguesListControl != null)
            {
                this.MainFrameControl.chatColleaguesListControl.CustomChatTeamCompleted += new UC_ChatColleaguesList.CustomChatTeamCompletedHandler(chatColleaguesListControl_CustomChatTeamCompleted);
            }
        }

        /// <summary>
        /// Shows the role popup next to imgedit while the pointer is over it. MouseLeave closes it
        /// again.
        /// </summary>
        private void imgedit_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                if (Sharerolepopup != null)
                {
                    Sharerolepopup.PlacementTarget = imgedit;
                    Sharerolepopup.IsOpen = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Share window - imgedit_MouseEnter Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void imgedit_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                if (Sharerolepopup != null)
                {
                    Sharerolepopup.PlacementTarget = imgedit;
                    Sharerolepopup.IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Share window - imgedit_MouseLeave Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }
        #endregion Constructor, Events

        #region Role Combo
        /// <summary>
        /// Shared connector used to turn JSON into DataSets. The role, permission and search
        /// requests each overwrite it, so every parse uses whichever connector was created most
        /// recently.
        /// </summary>
        FenroDorJsonConnector lobjConnector;
        /// <summary>
        /// Queues GetRolecomboList on a pool thread. The try here only covers the queuing, because
        /// GetRolecomboList catches its own errors.
        /// </summary>
        public void CallRoleComboService()
        {
            try
            {
                new DoWorkDelegate(GetRolecomboList).BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CallRoleComboService Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Called on the connector's thread. It removes itself from the event, then does all its
        /// work on the main frame's dispatcher at Background priority.
        /// </summary>
        public void OnShareRoleResponse(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                SoldaFen requestData = (SoldaFen)sender;
                requestData.mobjConnector.ShareRoleResponseEvent -= OnShareRoleResponse;
                string lstrFileJSON = requestData.requestData.strResponse;

                // An error table alone does not stop the combo from being filled. Only a suspended
                // domain or a deactivated user ends here, with a logout and a message box. An
                // empty response skips this check, and SetRolecombo then ignores it.
                if (lstrFileJSON != string.Empty && requestData.mobjConnector.GetDataSetFromJSON(lstrFileJSON).Tables["error"] != null)
                {
                    DataSet tempDataSet = requestData.mobjConnector.GetDataSetFromJSON(lstrFileJSON);
                    if (MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet))
                    {
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            // doLogout runs through BeginInvoke on another thread, so the error
                            // message box below does not wait for it.
                            UpdateNotificationUIDelegate stateUpdater1 = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                            stateUpdater1.BeginInvoke(null, null);
                            String errorMsg = MainFrameControl.getErrorMessageString(tempDataSet);
                            ConnectorHelper.ShowMessage(errorMsg, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                            return;
                        }));
                        return;
                    }
                }
                // Also reached for error responses that are not a suspension. SetRolecombo finds
                // no role table in those and leaves the combo unchanged.
                SetRolecombo(lstrFileJSON);
                requestData.nullifySoldaFenDataObject(requestData);
                return;
            }),
           System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// The handler is attached before the request is sent, so the response event always has a
        /// subscriber. Isfolder tells the server whether to list roles for a folder or a file.
        /// </summary>
        public void GetRolecomboList()
        {
            try
            {
                if (MainFrameControl != null)
                {
                    FenroDorJsonConnector lobjRoleConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    lobjRoleConnector.ShareRoleResponseEvent += OnShareRoleResponse;
                    lobjConnector = lobjRoleConnector;
                    lobjRoleConnector.getShareRolenList(Isfolder);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetRolecomboList Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Turns each row of the "role" table into an item with its id and name, then binds the
        /// whole list to the combo. An empty string or a reply without that table changes nothing.
        /// </summary>
        public void SetRolecombo(string lstrFilesJSON)
        {
            try
            {
                if (lstrFilesJSON != string.Empty)
                {

                    DataSet ldaResult = lobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                    if (ldaResult.Tables["role"] != null)
                    {
                        DataTable Roledt = ldaResult.Tables["role"];

                        for (int i = 0; i < Roledt.Rows.Count; i++)
                        {
                            Invitecolleagueslist Rolelistitem = new Invitecolleagueslist();
                            Rolelistitem.ID = Roledt.Rows[i]["id"].ToString();
                            Rolelistitem.Name = Roledt.Rows[i]["name"].ToString();
                            roleslist.Add(Rolelistitem);

                        }

                        // Clearing ItemsSource first makes the combo read the list again, since a
                        // plain List raises no change notifications.
                        cmbeditororviewer.ItemsSource = null;
                        cmbeditororviewer.ItemsSource = roleslist;
                        // Preselects index 1, the second role in the list.
                        ResetRoleCombo();

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetRolecombo Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        #endregion Role Combo

        #region Permission List

        /// <summary>
        /// Called from the constructor and again after a successful share, to reload the list. The
        /// waiting text is hidden by the response handlers.
        /// </summary>
        public void CallPermissionListService()
        {
            try
            {
                PermissionListboxerror.Text = "Please Wait..";
                PermissionListboxerror.Visibility = Visibility.Visible;
                // FileId is read now. GetPermissionList ignores it when relativePath is set.
                new DoWorkOneArgDelegate(GetPermissionList).BeginInvoke(FileId, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CallPermissionListService Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Handles the by-ID permission response. It does no suspension check and passes the JSON
        /// straight to SetPermissionListbox on the UI thread.
        /// </summary>
        public void OnSharePermissionResponse(object sender)
        {
            SoldaFen requestData = (SoldaFen)sender;
            requestData.mobjConnector.SharePermissionResponseEvent -= OnSharePermissionResponse;
            // The response string is copied into a local before the update is queued, so releasing
            // the request object below does not affect the queued update.
            string lstrFileJSON = requestData.requestData.strResponse;


            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.PermissionListboxerror.Visibility = Visibility.Collapsed;
                this.SetPermissionListbox(lstrFileJSON);
                return;
            }),
               System.Windows.Threading.DispatcherPriority.Background);
            requestData.nullifySoldaFenDataObject(requestData);
        }
        //SHARE PERMISSION FOR SYNC FOLDER
        public void OnSharePermissionWithRelativePathResponse(object sender)
        {
            SoldaFen requestData = (SoldaFen)sender;
            requestData.mobjConnector.SharePermissionRelativePathResponseEvent -= OnSharePermissionWithRelativePathResponse;
            string lstrFileJSON = requestData.requestData.strResponse;

          


            if (lstrFileJSON != string.Empty && requestData.mobjConnector.GetDataSetFromJSON(lstrFileJSON).Tables["error"] != null)
            {
                DataSet tempDataSet = requestData.mobjConnector.GetDataSetFromJSON(lstrFileJSON);
                if (MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet))
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        UpdateNotificationUIDelegate stateUpdater1 = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                        stateUpdater1.BeginInvoke(null, null);
                        String errorMsg = MainFrameControl.getErrorMessageString(tempDataSet);
                        ConnectorHelper.ShowMessage(errorMsg, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                        return;
                    }));
                    return;
                }
            }

            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.PermissionListboxerror.Visibility = Visibility.Collapsed;
                this.SetPermissionListbox(lstrFileJSON);
                return;
            }),
               System.Windows.Threading.DispatcherPriority.Background);
            requestData.nullifySoldaFenDataObject(requestData);
        }

        /// <summary>
        /// Picks one of two requests based on relativePath and attaches the matching response
        /// handler before sending. The answer arrives through that handler, not as a return value.
        /// </summary>
        public void GetPermissionList(string attachmentID)
        {
            try
            {
                if (MainFrameControl != null)
                {
                    FenroDorJsonConnector lobjPermissionConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

                    if(this.relativePath==string.Empty)
                    {
                        lobjPermissionConnector.SharePermissionResponseEvent += OnSharePermissionResponse;
                        lobjConnector = lobjPermissionConnector;
                        lobjPermissionConnector.getSharePermissionList(attachmentID);
                    }
                    else
                    {
                        lobjPermissionConnector.SharePermissionRelativePathResponseEvent += OnSharePermissionWithRelativePathResponse;
                        lobjConnector = lobjPermissionConnector;
                        lobjPermissionConnector.getSharePermissionListWithRelativePath(this.relativePath);
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetPermissionList Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        //SETTING THE PERMISSION
        public void SetPermissionListbox(string lstrFilesJSON)
        {
            try
            {
                // Clears the previous tables and role panels, so a reload after sharing does not
                // mix old rows or old dictionary keys with new ones.
                refresh_previewURL_SearchdataTable = null;
                chatSearchColleagueList = null;
                this.Rolepermissionlist.Clear();
                if (lstrFilesJSON != string.Empty)
                {
                    DataRow dataRow;
                    DataRow dataRowRefresh;

                    DataSet ldaResult = lobjConnector.GetDataSetFromJSON(lstrFilesJSON);

                    if (ldaResult.Tables["ms_response"] != null)
                    {
                        var ldtResults = ldaResult.Tables["ms_response"];
                        for (int index = 0; index < ldtResults.Rows.Count; index++)
                        {
                            // A DataRow indexer returns DBNull rather than null for an empty cell,
                            // so this test passes for any row that has the column. The later
                            // fields are also checked against DBNull and empty text.
                            if (ldtResults.Rows[index]["share_on_web"] != null)
                            {
                                Editonweb = ldtResults.Rows[index]["share_on_web"].ToString();

                                // Button choice: an existing public link shows the copy button. If
                                // there is none, a file whose show_create_public_link is true
                                // shows the get button. Every other case, including any folder
                                // without a link, hides both buttons.
                                if (ldtResults.Columns.Contains("public_link") && ldtResults.Rows[index]["public_link"] != null && !DBNull.Value.Equals(ldtResults.Rows[index]["public_link"]) && ldtResults.Rows[index]["public_link"].ToString() != string.Empty)
                                {
                                    PublicLink = ldtResults.Rows[index]["public_link"].ToString();
                                    btnCopyPublicLink.Visibility = Visibility.Visible;
                                    btnGetPublicLink.Visibility = Visibility.Collapsed;
                                    if (ldtResults.Columns.Contains("public_file_is_download") && ldtResults.Rows[index]["public_file_is_download"] != null && !DBNull.Value.Equals(ldtResults.Rows[index]["public_file_is_download"]) && ldtResults.Rows[index]["public_file_is_download"].ToString() != string.Empty)
                                    {
                                        // Convert.ToBoolean on text accepts "true" or "false" in
                                        // any case. Any other text throws, and the outer catch
                                        // then stops building the rest of the list.
                                        IsPublicLinkViewDnload = Convert.ToBoolean(ldtResults.Rows[index]["public_file_is_download"].ToString());
                                    }
                                }
                                else if (!Isfolder && ldtResults.Columns.Contains("show_create_public_link") && ldtResults.Rows[index]["show_create_public_link"] != null && !DBNull.Value.Equals(ldtResults.Rows[index]["show_create_public_link"]) && ldtResults.Rows[index]["show_create_public_link"].ToString() != string.Empty)
                                {
                                    Boolean isfile = Convert.ToBoolean(ldtResults.Rows[index]["show_create_public_link"]);
                                    if (isfile)
                                    {
                                        btnCopyPublicLink.Visibility = Visibility.Collapsed;
                                        btnGetPublicLink.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        btnCopyPublicLink.Visibility = Visibility.Collapsed;
                                        btnGetPublicLink.Visibility = Visibility.Collapsed;
                                    }
                                }
                                else
                                {
                                    btnCopyPublicLink.Visibility = Visibility.Collapsed;
                                    btnGetPublicLink.Visibility = Visibility.Collapsed;
                                }

                                // Replacing FileId here means the share request and the get-link
                                // fallback use the server's ID. This matters when the window was
                                // opened by path.
                                if (ldtResults.Columns.Contains("file_id"))
                                {
                                    FileId = ldtResults.Rows[index]["file_id"].ToString();
                                }
                            }
                        }
                    }

                    // If the reply has neither table, the else branch below treats it as an error,
                    // even when "ms_response" was present.
                    if (ldaResult.Tables["users"] != null || ldaResult.Tables["teams"] != null)
                    {
                        // Two tables are filled in step. The bound one starts every row with the
                        // default avatar so the list can render at once. The other holds the
                        // remote photo for the image thread. Both rows get the same
                        // chatColleagueID so the thread can match them.
                        refresh_previewURL_SearchdataTable = new DataTable();
                        refresh_previewURL_SearchdataTable = InitializeDatatable_Permission(refresh_previewURL_SearchdataTable);

                        chatSearchColleagueList = new DataTable();
                        chatSearchColleagueList = InitializeDatatable_Permission(chatSearchColleagueList);

                        if (ldaResult.Tables["users"] != null)
                        {
                            var ldtResults = ldaResult.Tables["users"];

                            for (int index = 0; index < ldtResults.Rows.Count; index++)
                            {
                                dataRow = chatSearchColleagueList.NewRow();
                                dataRowRefresh = refresh_previewURL_SearchdataTable.NewRow();

                                dataRow["chatColleagueID"] = ldtResults.Rows[index]["id"];
                                dataRowRefresh["chatColleagueID"] = ldtResults.Rows[index]["id"];
                                // Same DBNull note as above: the name is unescaped and passed
                                // through the special-character helper whenever the column exists.
                                if (ldtResults.Rows[index]["name"] != null)
                                    dataRow["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ldtResults.Rows[index]["name"])));

                                dataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                dataRowRefresh["chatPhoto"] = ldtResults.Rows[index]["photo"];
                                dataRow["chatWebURL"] = ldtResults.Rows[index]["photo"];
                                dataRow["groupimageVisibility"] = "Collapsed";
                                dataRow["role"] = ldtResults.Rows[index]["role"];

                                // Only rows whose is_admin text reads "true" in any case get the
                                // admin label. All other rows leave IsAdmin empty.
                                if (ldtResults.Rows[index]["is_admin"].ToString().ToLower() == "true")
                                    dataRow["IsAdmin"] = "Network Admin";

                                chatSearchColleagueList.Rows.Add(dataRow);
                                refresh_previewURL_SearchdataTable.Rows.Add(dataRowRefresh);
                            }
                        }

                        // Team rows work like user rows, but they show the group image and may
                        // carry role panels built from the "roles" table.
                        if (ldaResult.Tables["teams"] != null)
                        {
                            var Teamdt = ldaResult.Tables["teams"];

                            for (int index = 0; index < Teamdt.Rows.Count; index++)
                            {
                                dataRow = chatSearchColleagueList.NewRow();
                                dataRowRefresh = refresh_previewURL_SearchdataTable.NewRow();

                                dataRow["chatColleagueID"] = Teamdt.Rows[index]["id"];
                                dataRowRefresh["chatColleagueID"] = Teamdt.Rows[index]["id"];
                                if (Teamdt.Rows[index]["name"] != null)
                                    dataRow["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(Teamdt.Rows[index]["name"])));

                                dataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                dataRowRefresh["chatPhoto"] = Teamdt.Rows[index]["photo"];
                                dataRow["chatWebURL"] = Teamdt.Rows[index]["photo"];
                                dataRow["groupimageVisibility"] = "Visible";
                                if (ldaResult.Tables["roles"] != null)
                                {
                                    // Role rows are matched by the team's position in the teams
                                    // table, not by its id. For example, the third team (index 2)
                                    // collects the rows whose teams_id is '2'.
                                    var Roleresult = ldaResult.Tables["roles"].Select("teams_id='" + index + "'");
                                    StackPanel RolestackPanel = new StackPanel();

                                    if (Roleresult.Length > 0)
                                    {
                                        // Each matching role row adds one grid to the panel.
                                        // roleinfo is overwritten on each pass, so the table keeps
                                        // only the last row's text.
                                        var Roledt = Roleresult.CopyToDataTable();
                                        for (int j = 0; j < Roledt.Rows.Count; j++)
                                        {
                                            dataRow["roleinfo"] = Roledt.Rows[j]["roles_text"];
                                            // A team with an empty id gets "#$" plus its index,
                                            // for example "#$2", so it still has a key for the
                                            // dictionary.
                                            if (dataRow["chatColleagueID"].ToString().Length <= 0)
                                            {
                                                dataRow["chatColleagueID"] = "#$" + index;
                                                dataRowRefresh["chatColleagueID"] = "#$" + index;
                                            }

                                            Grid Rolegrid = null;
                                            if (dataRow["roleinfo"] != null)
                                            {
                                                // Only the unescaped role text reaches the grid's
                                                // TextBlock.
                                                Rolegrid = GetPermissionRoleGridforTeams(dataRow["role"].ToString(), Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(dataRow["roleinfo"]))));
                                            }
                                            if (Rolegrid != null)
                                            {
                                                RolestackPanel.Children.Add(Rolegrid);
                                            }
                                        }
                                        // The index is appended to the ID in both tables so the
                                        // dictionary key matches the list row. For example, team
                                        // id "15" at index 2 becomes "152", and an empty id
                                        // becomes "#$22". Teams without role rows keep their plain
                                        // id.
                                        dataRow["chatColleagueID"] = dataRow["chatColleagueID"] + index.ToString();
                                        dataRowRefresh["chatColleagueID"] = dataRowRefresh["chatColleagueID"] + index.ToString();
                                        // Dictionary.Add throws on a duplicate key. The outer
                                        // catch would then stop building the list.
                                        this.Rolepermissionlist.Add(dataRow["chatColleagueID"].ToString(), RolestackPanel);
                                    }
                                }
                                // Each team row is added whether or not it has roles.
                                chatSearchColleagueList.Rows.Add(dataRow);
                                refresh_previewURL_SearchdataTable.Rows.Add(dataRowRefresh);
                            }
                        }

                        // This row goes only into the bound table, under ID "99999". With no
                        // matching row in the refresh table, the image thread never touches it.
                        // The row is only added when users or teams were present.
                        if (PublicLink != string.Empty)
                        {
                            dataRow = chatSearchColleagueList.NewRow();
                            dataRow["chatColleagueID"] = "99999";
                            if (IsPublicLinkViewDnload)
                            {
                                dataRow["chatScreenname"] = "Anyone inside or outside the compnay can view and download with Public link.No sign in required.";
                                dataRow["role"] = "View & Download";
                            }
                            else
                            {
                                dataRow["chatScreenname"] = "Anyone inside or outside the compnay can view with Public link.No sign in required.";
                                dataRow["role"] = "View";
                            }
                            dataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            dataRow["groupimageVisibility"] = "Collapsed";

                            chatSearchColleagueList.Rows.Add(dataRow);
                        }

                        if (chatSearchColleagueList != null)
                        {
                            // DataContext is cleared and then set, which raises
                            // DataContextChanged. That handler waits until the item containers
                            // exist before inserting role panels and starting the avatar thread.
                            this.SharePermissionListBox.DataContext = null;
                            this.SharePermissionListBox.DataContextChanged += new DependencyPropertyChangedEventHandler(SharePermissionListBox_DataContextChanged);
                            this.SharePermissionListBox.DataContext = chatSearchColleagueList;
                          
                        }
                    }
                    else
                    {
                        if (ldaResult.Tables["error"] != null)
                        {
                            var ldtResults = ldaResult.Tables["error"];

                            // When there are several error rows, each one overwrites the text, so
                            // the last message is the one shown.
                            for (int index = 0; index < ldtResults.Rows.Count; index++)
                            {
                                this.PermissionListboxerror.Visibility = Visibility.Visible;
                                this.PermissionListboxerror.Text = ldtResults.Rows[index]["message"].ToString();
                            }
                        }
                        else
                        {
                            this.PermissionListboxerror.Visibility = Visibility.Visible;
                            this.PermissionListboxerror.Text = "Server Error";
                        }
                        // With no permission list loaded, both inviting and get-link are disabled
                        // for the rest of this window's life.
                        InviteCollaboratorsBorder.IsEnabled = false;
                        btnGetLink.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetPermissionListbox Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Only one avatar thread runs for the permission list: a thread that is still running is
        /// aborted first. The new thread is only started while loggedInState is 1.
        /// </summary>
        public void StartImageThread()
        {
            try
            {
                if ((lthrThread_permission != null) && lthrThread_permission.IsAlive)
                    lthrThread_permission.Abort();

                lthrThread_permission = new Thread(delegate ()
                {
                    if (refresh_previewURL_SearchdataTable != null)
                        this.RefreshImageThumbnail(refresh_previewURL_SearchdataTable);
                });
                // Apartment state can only be set before a thread starts, so STA is set here,
                // ahead of Start.
                lthrThread_permission.SetApartmentState(ApartmentState.STA);
                if (Constants.loggedInState == 1)
                    lthrThread_permission.Start();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SHARE StartImageThread Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// For each refresh row, it downloads the avatar and writes the result into every bound row
        /// with the same ID. It then sets the Image named "imgworddoc" in that row's template on
        /// the UI thread. If the download returns null, the remote address is used instead. A
        /// logout stops the loop, and an error in one row is logged without stopping the others.
        /// </summary>
        private void RefreshImageThumbnail(DataTable prefresh_previewURL_dataTable)
        {
            int llngRowCount = prefresh_previewURL_dataTable.Rows.Count, i;

            String id = string.Empty;
            String Preview_URL = string.Empty;

            for (i = 0; i < llngRowCount; i++)
            {
                try
                {
                    // The logged-in state is checked before each row, so a logout during a long
                    // list stops further downloads.
                    if (SeldaTra.Constants.loggedInState == 0)
                        break;
                    string preview_URL = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatPhoto");
                    id = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatColleagueID");
                    Preview_URL = ImageThumbnail.DownlodChatImage(id, preview_URL);

                    if (Preview_URL != null)
                    {
                        // The filter is built from the id text, so every bound row with that ID
                        // gets the local file path.
                        List<DataRow> values = chatSearchColleagueList.Select(string.Format("[chatColleagueID] = '{0}'", id)).ToList(); values.ForEach(r => r["chatPhoto"] = Preview_URL);
                    }
                    else
                    {
                        List<DataRow> values = chatSearchColleagueList.Select(string.Format("[chatColleagueID] = '{0}'", id)).ToList(); values.ForEach(r => r["chatPhoto"] = preview_URL);
                    }


                    // Invoke is synchronous, so the thread waits for each row's UI update before
                    // downloading the next avatar.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (this.SharePermissionListBox != null)
                        {
                            foreach (DataRowView item in SharePermissionListBox.Items)
                            {
                                if (item.Row["chatColleagueID"].ToString() == id)
                                {
                                    // If no container was generated for the item, FindVisualChild
                                    // returns null. The next line then throws, and the per-row
                                    // catch logs it and moves on.
                                    ListBoxItem lvi = SharePermissionListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                                    ContentPresenter cp = FindVisualChild<ContentPresenter>(lvi);
                                    DataTemplate dt = cp.ContentTemplate;
                                    Image imgWC = (Image)dt.FindName("imgworddoc", cp);
                                    try
                                    {
                                        if (Preview_URL != null)
                                        {
                                            imgWC.Source = Helper.GetBitmapImage(Preview_URL, UriKind.RelativeOrAbsolute);
                                        }
                                        else
                                        {
                                            imgWC.Source = Helper.GetBitmapImage(preview_URL, UriKind.RelativeOrAbsolute);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An image that cannot be loaded falls back to the default
                                        // avatar, so the row never stays blank.
                                        imgWC.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);

                                    }
                                }
                            }
                        }
                    }));

                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("RefreshImageThumbnail Share ex::" + id + "::" + Preview_URL + "::" + ex.Message, LoggingLevel.Error);
                }
            }
        }

        /// <summary>
        /// Attaches a StatusChanged handler that removes itself. When the containers are ready, it
        /// first adds the role panels and then starts the avatar thread, since both need the
        /// generated item templates.
        /// </summary>
        private void SharePermissionListBox_DataContextChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                EventHandler eventHandler = null;
                eventHandler = (param0, param1) =>
                {
                    if (SharePermissionListBox.ItemContainerGenerator.Status ==
                        System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        GetRolePermissionTemplate();
                        SharePermissionListBox.ItemContainerGenerator.StatusChanged -= eventHandler;

                        StartImageThread();
                    }
                };

                SharePermissionListBox.ItemContainerGenerator.StatusChanged += eventHandler;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SharePermissionListBox_DataContextChanged Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// For each team with role panels, finds its list item and hides the "colleguesrole" grid.
        /// It then places the panel inside "rolestk". A missing container or template part throws,
        /// and the catch skips the remaining entries. It always returns null.
        /// </summary>
        public StackPanel GetRolePermissionTemplate()
        {
            try
            {

                foreach (KeyValuePair<string, StackPanel> kvp in Rolepermissionlist)
                {

                    foreach (DataRowView item in SharePermissionListBox.Items)
                    {
                        if (item.Row["chatColleagueID"].ToString() == kvp.Key.ToString())
                        {
                            ListBoxItem lvi = SharePermissionListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                            ContentPresenter cp = FindVisualChild<ContentPresenter>(lvi);
                            DataTemplate dt = cp.ContentTemplate;
                            Grid colleguesrolegrid = (Grid)dt.FindName("colleguesrole", cp);
                            colleguesrolegrid.Visibility = Visibility.Collapsed;

                            StackPanel rolestk = (StackPanel)dt.FindName("rolestk", cp);
                            rolestk.Children.Add(kvp.Value);

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetRolePermissionGrid Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return null;
        }

        /// <summary>
        /// Builds a grid with a single 185-pixel column holding wrapped, grey, 10-point role text,
        /// with a 5-pixel bottom margin. On error it logs and returns null, and the caller then
        /// adds nothing.
        /// </summary>
        public Grid GetPermissionRoleGridforTeams(string Rolename, string Roleinfoname)
        {
            try
            {
                Grid Rolebasegrid = new Grid();

                ColumnDefinition column1 = new ColumnDefinition();
                column1.Width = new GridLength(185, GridUnitType.Pixel);

                RowDefinition row1 = new RowDefinition();
                row1.Height = new GridLength(0, GridUnitType.Auto);

                Rolebasegrid.ColumnDefinitions.Add(column1);


                TextBlock Roleinfotxt = new TextBlock();
                Roleinfotxt.Foreground = Brushes.Gray;
                Roleinfotxt.VerticalAlignment = VerticalAlignment.Top;
                Roleinfotxt.TextWrapping = TextWrapping.Wrap;
                Roleinfotxt.Margin = new Thickness(5, 0, 5, 0);
                Roleinfotxt.FontSize = 10;
                Roleinfotxt.Text = Roleinfoname;

                Grid.SetColumn(Roleinfotxt, 0);
                Grid.SetRow(Roleinfotxt, 0);
                Rolebasegrid.Children.Add(Roleinfotxt);

                Rolebasegrid.Margin = new Thickness(0, 0, 0, 5);

                return Rolebasegrid;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetPermissionRoleGrid Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return null;
        }

        /// <summary>
        /// Depth-first search of the visual tree. Each child is tested before its own children are
        /// searched, so the first match in that order wins. It returns null when nothing matches,
        /// or when the tree walk throws, for example on a null start object.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                    if (child != null && child is childItem)
                        return (childItem)child;

                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FindVisualChild Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
            return null;
        }

        /// <summary>
        /// Adds the eight string columns used by the permission list to the table passed in and
        /// returns that same instance. groupimageVisibility defaults to "Collapsed" for rows that
        /// never set it.
        /// </summary>
        public DataTable InitializeDatatable_Permission(DataTable table)
        {
            DataColumn dataColumn = new DataColumn("chatColleagueID", typeof(string));
            table.Columns.Add(dataColumn);
            dataColumn = new DataColumn("chatPhoto", typeof(string));
            table.Columns.Add(dataColumn);
            dataColumn = new DataColumn("chatScreenname", typeof(string));
            table.Columns.Add(dataColumn);
            dataColumn = new DataColumn("role", typeof(string));
            table.Columns.Add(dataColumn);
            dataColumn = new DataColumn("roleinfo", typeof(string));
            table.Columns.Add(dataColumn);
            dataColumn = new DataColumn("IsAdmin", typeof(string));
            table.Columns.Add(dataColumn);
            dataColumn = new DataColumn("chatWebURL", typeof(string));
            table.Columns.Add(dataColumn);
            dataColumn = new DataColumn("groupimageVisibility", typeof(string));
            dataColumn.DefaultValue = "Collapsed";
            table.Columns.Add(dataColumn);

            return table;
        }

        #endregion Permission List

        #region Autocompletebox Search


        /// <summary>
        /// MergeAutocompleteserchcontacts appends entries, so the list is only rebuilt when it is
        /// empty or no master copy was taken yet.
        /// </summary>
        private void chatColleaguesListControl_CustomChatTeamCompleted(object sender, EventArgs e)
        {
            if (Invitecolllist.Count == 0 || followerscollcontacts==null)
            {
                SetAutocompletebox();
            }
        }


        /// <summary>
        /// Fills the invite candidates once the search box has loaded.
        /// </summary>
        private void TeamSearch_Loaded(object sender, RoutedEventArgs e)
        {
            SetAutocompletebox();
        }

        /// <summary>
        /// When the master colleague table exists, its rows are copied, merged into
        /// colleaguesMasterDatatable and returned. The schema is cloned only on the first call, and
        /// an empty master leaves the previous copy in place. Otherwise an empty table with the
        /// list-view schema is prepared and null is returned, so no candidates are added.
        /// </summary>
        public DataTable GetColluguesContacts()
        {
            try
            {
                if (this.MainFrameControl.chatColleaguesListControl != null && this.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {

                    DataRow[] todayfollowers = this.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select();
                    if (todayfollowers.Length > 0)
                        followerscollcontacts = todayfollowers.CopyToDataTable();

                    if (colleaguesMasterDatatable == null)
                    {
                        colleaguesMasterDatatable = new DataTable();
                        colleaguesMasterDatatable = this.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clone();
                    }

                    if (followerscollcontacts != null)
                        colleaguesMasterDatatable.Merge(followerscollcontacts);

                    return colleaguesMasterDatatable;
                }
                else
                {
                    colleaguesMasterDatatable = new DataTable();
                    if (this.MainFrameControl.chatColleaguesListControl != null)
                    {
                        colleaguesMasterDatatable = this.MainFrameControl.chatColleaguesListControl.InitializeDatatable_listview(colleaguesMasterDatatable);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetColluguesContacts Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Rebinds the search box even when no contacts were merged, so it always shows the current
        /// candidate list.
        /// </summary>
        public void SetAutocompletebox()
        {
            try
            {
                var ColluguesContacts = GetColluguesContacts();
                if (ColluguesContacts != null)
                {
                    MergeAutocompleteserchcontacts(ColluguesContacts);
                }

                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = Invitecolllist; 
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetAutocompletebox Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Adds one candidate for each contact row except ADHOC conversations. It does not check
        /// for duplicates. A chatType of "2" marks a group, which later puts the ID into the team
        /// list rather than the user list of the share request.
        /// </summary>
        public void MergeAutocompleteserchcontacts(DataTable ColluguesContacts)
        {
            try
            {
                if (ColluguesContacts != null)
                {
                    var dataRowCollection = ColluguesContacts.Rows;
                    foreach (DataRow contact in dataRowCollection)
                    {

                        if (contact["conv_sub_type"].ToString() == "ADHOC")
                            continue;

                        Invitecolleagueslist collegeitem = new Invitecolleagueslist();
                        collegeitem.ID = contact["chatColleagueID"].ToString();
                        collegeitem.Name = contact["chatScreenname"].ToString();
                        // Column lookups in a DataTable fall back to matching without regard to
                        // case, so "chatphoto" finds the chatPhoto column.
                        collegeitem.ImageFilePath = contact["chatphoto"].ToString();
                        collegeitem.EmailId = contact["chatEmailID"].ToString();

                        if (contact["chatType"].ToString() == "2")
                        {
                            collegeitem.IsGroup = true;
                        }
                        else
                        {
                            collegeitem.IsGroup = false;
                        }
                        try
                        {
                        // An avatar that fails to load falls back to the default image, so one bad
                        // path does not stop the merge.
                        collegeitem.Imagebitmap = Helper.GetBitmapImage(collegeitem.ImageFilePath, UriKind.RelativeOrAbsolute);
                        }
                        catch(Exception ex)
                        {
                        collegeitem.Imagebitmap = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);

                        }
                        Invitecolllist.Add(collegeitem);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MergeAutocompleteserchcontacts Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }


        /// <summary>
        /// Whatever item is still selected when the drop-down closes becomes a chip.
        /// </summary>
        private void TeamSearch_DropDownClosing(object sender, RoutedPropertyChangingEventArgs<bool> e)
        {
            if (TeamSearch.SelectedItem != null)
            {
                AddTeamControl(TeamSearch.SelectedItem as Invitecolleagueslist);
            }
        }


        /// <summary>
        /// The search box sits as the last item of TeamWrapPanel, so each chip is inserted just
        /// before it. For example, with two chips the count is 3 and the new chip goes to index 2.
        /// The entry then leaves the candidate list, and the invite controls are shown or hidden.
        /// </summary>
        public void AddTeamControl(Invitecolleagueslist Teamselecteditem)
        {
            try
            {
                ComposeTeamControl teamcontrol = new ComposeTeamControl();
                teamcontrol.HorizontalAlignment = HorizontalAlignment.Left;
                teamcontrol.VerticalAlignment = VerticalAlignment.Center;
                teamcontrol.DataContext = Teamselecteditem;
                teamcontrol.imgCloseGrid.MouseLeftButtonUp += imgCloseGrid_MouseLeftButtonUp;

                TeamWrapPanel.Items.Insert(TeamWrapPanel.Items.Count - 1, teamcontrol);
                Invitecolllist.Remove(Teamselecteditem);
                TeamSearch.Text = "";
                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = Invitecolllist;

                IsInviteColleaguesEnable();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddTeamControl Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The chip is read from the close grid's Tag. If the Tag is not a chip, RemoveTeamControl
        /// only updates the invite controls.
        /// </summary>
        void imgCloseGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Grid imgCloseGrid = sender as Grid;
                ComposeTeamControl teamcontrol = imgCloseGrid.Tag as ComposeTeamControl;
                RemoveTeamControl(teamcontrol);
                FocusAutocompletebox();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("imgCloseGrid_MouseLeftButtonUp Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Puts the chip's entry back at the end of the candidate list and clears the selection.
        /// The invite controls are updated even when no chip was given.
        /// </summary>
        public void RemoveTeamControl(ComposeTeamControl Teamcontrol)
        {
            if (Teamcontrol != null)
            {
                TeamWrapPanel.Items.Remove(Teamcontrol);

                Invitecolllist.Add(Teamcontrol.DataContext as Invitecolleagueslist);
                TeamSearch.ItemsSource = null;
                TeamSearch.ItemsSource = Invitecolllist;
                TeamSearch.SelectedItem = null;
            }
            IsInviteColleaguesEnable();
        }
        

        
        /// <summary>
        /// PopulateComplete is called at once, so the box shows its local matches straight away.
        /// Any real text other than the placeholder also starts a server search. CancelAsync only
        /// flags the older worker, which checks the flag inside SearchServiceCall.
        /// </summary>
        private void TeamSearch_Populating(object sender, PopulatingEventArgs e)
        {
            try
            {
                TeamSearch.PopulateComplete();
                if (TeamSearch.Text != null && TeamSearch.Text != string.Empty && TeamSearch.Text != "Type name or email")
                {
                    if (mobjBackgroundWorker != null)
                    {
                        mobjBackgroundWorker.CancelAsync();
                    }
                    mobjBackgroundWorker = new BackgroundWorker();
                    mobjBackgroundWorker.WorkerSupportsCancellation = true;
                    mobjBackgroundWorker.DoWork += mobjBackgroundWorker_DoWork;
                    mobjBackgroundWorker.RunWorkerAsync(TeamSearch.Text);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TeamSearch_Populating Ex_Sharefilewindow" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }


        /// <summary>
        /// Passes the worker itself along, so SearchServiceCall can keep checking whether a newer
        /// search has cancelled this one.
        /// </summary>
        void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!e.Cancel)
                {
                    string searchtext = e.Argument as String;
                    BackgroundWorker worker = sender as BackgroundWorker;

                    SearchServiceCall(searchtext, worker);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("TeamSearch_Populating mobjBackgroundWorker_DoWork Sharefilewindow" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs the search synchronously on the worker thread and replaces the shared connector.
        /// Cancellation is checked before the request, after it, and again on the UI thread, so a
        /// slow, outdated reply never fills the list.
        /// </summary>
        public void SearchServiceCall(String SearchText, BackgroundWorker mobjBackgroundWorker)
        {
            try
            {
                if (MainFrameControl != null && mobjBackgroundWorker != null && !mobjBackgroundWorker.CancellationPending)
                {
                    lobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                    string lstrFilesJSON = lobjConnector.getSearchColleaguesList(SearchText);


                    if (lstrFilesJSON != string.Empty && lobjConnector.GetDataSetFromJSON(lstrFilesJSON).Tables["error"] != null)
                    {
                        DataSet tempDataSet = lobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                        if (MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet))
                        {
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                UpdateNotificationUIDelegate stateUpdater1 = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                stateUpdater1.BeginInvoke(null, null);
                                String errorMsg = MainFrameControl.getErrorMessageString(tempDataSet);
                                ConnectorHelper.ShowMessage(errorMsg, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                                return;
                            }));
                            return;
                        }
                    }

                    if (mobjBackgroundWorker != null && !mobjBackgroundWorker.CancellationPending)
                    {
                        // Invoke at Normal priority keeps the worker waiting until the list is
                        // filled.
                        this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            if (mobjBackgroundWorker != null && !mobjBackgroundWorker.CancellationPending)
                            {
                                SetSearchColleaguesList(lstrFilesJSON);
                            }
                        }),
                        System.Windows.Threading.DispatcherPriority.Normal);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SearchServiceCall Ex Sharefilewindow_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Adds server search results that the master table does not hold yet. Each becomes a row
        /// with presence data and a candidate, and is merged into the master table so later
        /// searches skip it. A thread then downloads avatars for the new rows. Nothing happens
        /// unless the reply has a "users" table and the master table exists.
        /// </summary>
        public void SetSearchColleaguesList(string lstrFilesJSON)
        {
            try
            {
                
                DataRow dataRow;
                DataRow dataRowRefresh;
                DataTable searchdataTable;
                // This local hides the field of the same name, so the permission list's avatar
                // table is untouched.
                DataTable refresh_previewURL_SearchdataTable;

                searchdataTable = null;
                refresh_previewURL_SearchdataTable = null;

                if (lstrFilesJSON != string.Empty)
                {
                    DataSet ldaResult = lobjConnector.GetDataSetFromJSON(lstrFilesJSON);

                    if (ldaResult.Tables["users"] != null && colleaguesMasterDatatable!=null)
                    {

                            refresh_previewURL_SearchdataTable = new DataTable();
                            refresh_previewURL_SearchdataTable = colleaguesMasterDatatable.Clone();

                            searchdataTable = new DataTable();
                            searchdataTable = colleaguesMasterDatatable.Clone();

                            var ColleaguesTable = ldaResult.Tables["users"];

                            for (int index = 0; index < ColleaguesTable.Rows.Count; index++)
                            {
                                // IDs are compared after lower-casing, and the server ID is also
                                // trimmed. For example, " AB12" from the server matches "ab12" in
                                // the master table.
                                var query = from chatmaster in colleaguesMasterDatatable.AsEnumerable() where (chatmaster.Field<string>("chatColleagueID").ToLower() == ColleaguesTable.Rows[index]["id"].ToString().ToLower().Trim()) select chatmaster;

                                if (query.Count() <= 0)
                                {
                                    dataRow = searchdataTable.NewRow();
                                    dataRowRefresh = refresh_previewURL_SearchdataTable.NewRow();

                                    dataRow["chatColleagueID"] = ColleaguesTable.Rows[index]["id"];
                                    dataRowRefresh["chatColleagueID"] = ColleaguesTable.Rows[index]["id"];

                                    dataRow["chatEmailID"] = ColleaguesTable.Rows[index]["email"];

                                    if (ColleaguesTable.Rows[index]["name"] != null)
                                        dataRow["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[index]["name"])));
                                    dataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                    dataRowRefresh["chatPhoto"] = ColleaguesTable.Rows[index]["image_url"];
                                    dataRow["chatWebURL"] = ColleaguesTable.Rows[index]["image_url"];

                                    dataRow["gridColleagueViewVisibility"] = "Visible";
                                    dataRow["gridSameDomainColleaguesVisibility"] = "Collapsed";
                                    dataRow["gridOtherDomainColleaguesVisibility"] = "Collapsed";

                                    dataRow["chatPresence"] = ColleaguesTable.Rows[index]["presence_option_id"];

                                    string lstrIsOnline = ColleaguesTable.Rows[index]["presence_string"].ToString();
                                    dataRow["chatPresenceString"] = lstrIsOnline;

                                    // Presence text maps to an icon and codes as follows: "online"
                                    // gives type 1 and presence 1, "online on mobile" gives 1 and
                                    // 4, "busy" gives 1 and 2, "idle" gives 1 and 3, and anything
                                    // else gives 0 and 5. Since chatType is never "2" here, search
                                    // results always count as users, not groups.
                                    if (lstrIsOnline.ToLower() == "online")
                                    {
                                        dataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_online.png";
                                        dataRow["chatType"] = 1;
                                        dataRow["chatPresenceType"] = 1;

                                    }
                                    else if (lstrIsOnline.ToLower() == "online on mobile")
                                    {
                                        dataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_mobile.png";
                                        dataRow["chatType"] = 1;
                                        dataRow["chatPresenceType"] = 4;
                                    }
                                    else if (lstrIsOnline.ToLower() == "busy")
                                    {
                                        dataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_busy.png";
                                        dataRow["chatType"] = 1;
                                        dataRow["chatPresenceType"] = 2;
                                    }
                                    else if (lstrIsOnline.ToLower() == "idle")
                                    {
                                        dataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_idle.png";
                                        dataRow["chatType"] = 1;
                                        dataRow["chatPresenceType"] = 3;
                                    }
                                    else
                                    {
                                        dataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                                        dataRow["chatType"] = 0;
                                        dataRow["chatPresenceType"] = 5;
                                    }

                                    searchdataTable.Rows.Add(dataRow);
                                    refresh_previewURL_SearchdataTable.Rows.Add(dataRowRefresh);

                                }
                            }

                            if (searchdataTable != null)
                            {
                                // Merging into the master table makes the next search skip these
                                // users, so no duplicate candidates appear.
                                colleaguesMasterDatatable.Merge(searchdataTable);

                                MergeAutocompleteserchcontacts(searchdataTable);

                                TeamSearch.ItemsSource = null;
                                TeamSearch.ItemsSource = Invitecolllist;
                                TeamSearch.PopulateComplete();
                            }

                        // The thread only downloads when new rows were added. Like the permission
                        // thread, it is started only while logged in.
                        lthrThread = new Thread(delegate ()
                        {
                            if (refresh_previewURL_SearchdataTable != null && refresh_previewURL_SearchdataTable.Rows.Count > 0)
                            {
                                this.RefreshImageThumbnail_Autocomplete(refresh_previewURL_SearchdataTable);
                            }
                        });
                        lthrThread.SetApartmentState(ApartmentState.STA);
                        if (Constants.loggedInState == 1)
                            lthrThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetSearchColleaguesList Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        
        //POP UP CLOSING THE THEAD
        public void ResetThread()
        {
            try
            {
                if ((lthrThread_permission != null) && lthrThread_permission.IsAlive)
                    lthrThread_permission.Abort();
                
                if ((lthrThread != null) && lthrThread.IsAlive)
                    lthrThread.Abort();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ResetThread sharewindow Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }

        }

        /// <summary>
        /// Works like RefreshImageThumbnail but for candidates. Rows whose photo address contains
        /// one of the default image paths are skipped. Downloaded images update the matching
        /// entry's bitmap and path on the UI thread. A null result, or a contact already moved to a
        /// chip, leaves things unchanged.
        /// </summary>
        private void RefreshImageThumbnail_Autocomplete(DataTable prefresh_previewURL_dataTable)
        {
            int llngRowCount = prefresh_previewURL_dataTable.Rows.Count, i;

            String id = string.Empty;
            String Preview_URL = string.Empty;

            for (i = 0; i < llngRowCount; i++)
            {
                try
                {
                    if (SeldaTra.Constants.loggedInState == 0)
                        break;
                    string preview_URL = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatPhoto");
                    id = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatColleagueID");

                    if(preview_URL.Contains("/images/users/default/1.gif") || preview_URL.Contains("/images/default_images"))
                    {
                        continue;
                    }

                    Preview_URL = ImageThumbnail.DownlodChatImage(id, preview_URL);

                    if (!ReferenceEquals(Preview_URL, null))
                    {

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                if (Invitecolllist != null)
                                {
                                    var Teamemberitem = Invitecolllist.FirstOrDefault(x => x.ID == id);
                                    if (Teamemberitem != null)
                                    {
                                        try
                                        {
                                            hideTeamMemberGridPlaceHolder(Teamemberitem);
                                            Teamemberitem.Imagebitmap = Helper.GetBitmapImage(Preview_URL, UriKind.RelativeOrAbsolute);

                                        }
                                        catch (Exception ex)
                                        {
                                            Teamemberitem.Imagebitmap = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);

                                        }
                                        Teamemberitem.ImageFilePath = Preview_URL;
                                    }

                                }



                            }
                            catch (Exception ex1)
                            {

                                Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete Share ex::" + ex1.Message, LoggingLevel.Error);

                            }
                        })
                        );
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("RefreshImageThumbnail_Autocomplete Share ex::" + id + "::" + Preview_URL + "::" + ex.Message, LoggingLevel.Error);
                }

            }
        }
        private void hideTeamMemberGridPlaceHolder(Invitecolleagueslist Teamemberitem)
        {
           
        }

        #endregion Autocompletebox Search

        #region InviteCollegues

        /// <summary>
        /// More than one item means at least one chip besides the search box. The role combo, share
        /// and message areas are then shown. With no chips they are hidden, the message is
        /// discarded and the link-done area returns. The result decides whether a share may be
        /// sent.
        /// </summary>
        public bool IsInviteColleaguesEnable()
        {
            if (this.TeamWrapPanel.Items.Count > 1)
            {
                this.cmbeditororviewer.Visibility = Visibility.Visible;
                this.ShareGrid.Visibility = Visibility.Visible;
                this.MessageGrid.Visibility = Visibility.Visible;
                LinkdoneGrid.Visibility = Visibility.Collapsed;
                return true;
            }
            else
            {
                this.cmbeditororviewer.Visibility = Visibility.Collapsed;
                this.ShareGrid.Visibility = Visibility.Collapsed;
                this.MessageGrid.Visibility = Visibility.Collapsed;
                // Called with null arguments just to clear and hide the optional message.
                this.txtdiscardStatusmsg_Click(null, null);
                LinkdoneGrid.Visibility = Visibility.Visible;
                return false;
            }
        }
        
        /// <summary>
        /// Only an absolute http or https address is opened through the shell. Anything else is
        /// ignored.
        /// </summary>
        private void edithyper_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Uri webUri;
                if (Editonweb != null && Editonweb != string.Empty
                    && Uri.TryCreate(Editonweb, UriKind.Absolute, out webUri)
                    && (webUri.Scheme == Uri.UriSchemeHttp || webUri.Scheme == Uri.UriSchemeHttps))
                {
                    ProcessStartInfo sInfo = new ProcessStartInfo(Editonweb);
                    Process.Start(sInfo);
                }
               
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("edithyper_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        private void btnGetLink_Click(object sender, RoutedEventArgs e)
        {
            if (ShareLink != string.Empty)
            {
                Clipboard.SetDataObject(ShareLink);
                SetAlertMessage("Link copied to clipboard.");
            }
            else
            {
                // Uses FileId, which may already have been replaced by the server's file_id.
                getLinkForSyncFolder(FileId);
            }
        }

        /// <summary>
        /// Shows the message and starts the hide timer.
        /// </summary>
        public void SetAlertMessage(string message)
        {
            AlertMessagegrid.Visibility = Visibility.Visible;
            txtalertMessage.Text = message;
            MessageInvitecollGridHideTimer.Start();
        }

        void MessageInvitecollGridHideTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside MessageInvitecollGridHideTimer_Tick----", LoggingLevel.Debug, null, false);
            AlertMessagegrid.Visibility = Visibility.Collapsed;
            MessageInvitecollGridHideTimer.Stop();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btndone_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clears Sharemsg, so a discarded message is not sent with the next share.
        /// </summary>
        private void txtdiscardStatusmsg_Click(object sender, RoutedEventArgs e)
        {
            Discardstatusmessage.Visibility = System.Windows.Visibility.Collapsed;
            Includestatusmessage.Visibility = System.Windows.Visibility.Visible;
            Sharemsg.Text = "";
            Msggrid.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void txtStatusincludemsg_Click(object sender, RoutedEventArgs e)
        {
            Discardstatusmessage.Visibility = System.Windows.Visibility.Visible;
            Includestatusmessage.Visibility = System.Windows.Visibility.Collapsed;
            Msggrid.Visibility = System.Windows.Visibility.Visible;
        }

        public void getLinkForSyncFolder(string id)
        {
            FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            // getDocumentInfoList only queues the request; its answer comes by
            // GetDocumentInfoResponseEvent.
            lobjConnector.GetDocumentInfoResponseEvent += OnLinkForSyncFolderResponse;
            lobjConnector.getDocumentInfoList(id, null);
        }

        /// <summary>
        /// Copies the "mlink" of the first "file" row to the clipboard and shows an alert. An empty
        /// reply, a missing table or column, or an empty link does nothing and shows no alert.
        /// </summary>
        public void OnLinkForSyncFolderResponse(object sender)
        {
            SoldaFen requestData = (SoldaFen)sender;
            FenroDorJsonConnector lobjConnector = requestData.mobjConnector;
            lobjConnector.GetDocumentInfoResponseEvent -= OnLinkForSyncFolderResponse;
            string lstrFilesJSON = requestData.requestData.strResponse;
            this.Dispatcher.BeginInvoke(
                new System.Action(() =>
                {
                    DataSet ldaResult = null;
                    if (lstrFilesJSON != string.Empty)
                    {
                        ldaResult = lobjConnector.GetDataSetFromJSON(lstrFilesJSON);
                        if (ldaResult.Tables["file"] != null)
                        {
                            DataTable ldtResults = ldaResult.Tables["file"];
                            if (ldtResults != null && ldtResults.Rows.Count > 0 && ldtResults.Columns.Contains("mlink"))
                            {
                                string link = ldtResults.Rows[0]["mlink"].ToString();
                                if (link != string.Empty)
                                {
                                    Clipboard.SetDataObject(link);
                                    SetAlertMessage("Link copied to clipboard.");
                                }
                            }
                        }
                    }
                    return;
                }),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// The ID strings are built before IsInviteColleaguesEnable runs. A share is sent only when
        /// there is at least one chip, at least one ID and a selected role. The share area is
        /// swapped for the progress bar while CallShareFileService runs on a pool thread. If
        /// anything here throws, the share area is restored.
        /// </summary>
        private void btnShareMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string colleaguesId = GetColleaguesIDs();
                string teamId = GetTeamIDs();
                Invitecolleagueslist roleselecteditem = cmbeditororviewer.SelectedItem as Invitecolleagueslist;
                if (IsInviteColleaguesEnable())
                {
                    if (colleaguesId != string.Empty || teamId!=string.Empty)
                    {
                        // ResetRoleCombo preselects a role when the roles arrive and again after a
                        // successful share.
                        if (roleselecteditem != null)
                        {
                            this.ShareGrid.Visibility = System.Windows.Visibility.Collapsed;
                            Shareingpogress.Visibility = System.Windows.Visibility.Visible;
                            SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                            new DoWorkFourArgDelegate(CallShareFileService).BeginInvoke(colleaguesId,teamId,roleselecteditem.ID.ToString(),Sharemsg.Text,null, null);
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                Shareingpogress.Visibility = System.Windows.Visibility.Collapsed;
                this.ShareGrid.Visibility = System.Windows.Visibility.Visible;
                SeldaTra.Helper.WriteToLogFile("btnShareMessage_Click Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs on the main frame's dispatcher. A suspended domain or deactivated user closes the
        /// window and logs out. A non-empty server error message becomes the text plus "#error".
        /// The response counts as failed if it is empty or contains "UNAUTHORIZED", "#error" or
        /// "Error" anywhere. Success clears the chips, role and message, reloads the permissions
        /// and shows an alert.
        /// </summary>
        public void OnShareFileResponse(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    SoldaFen requestData = (SoldaFen)sender;
                    requestData.mobjConnector.ShareFile1ResponseEvent -= OnShareFileResponse;
                    string lstrFileJSON = requestData.requestData.strResponse;

                    if (lstrFileJSON != string.Empty && requestData.mobjConnector.GetDataSetFromJSON(lstrFileJSON).Tables["error"] != null)
                    {
                        DataSet tempDataSet = requestData.mobjConnector.GetDataSetFromJSON(lstrFileJSON);
                        if (MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet))
                        {
                            this.Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                this.Close();
                                UpdateNotificationUIDelegate stateUpdater1 = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                stateUpdater1.BeginInvoke(null, null);
                                String errorMsg = MainFrameControl.getErrorMessageString(tempDataSet);
                                ConnectorHelper.ShowMessage(errorMsg, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject);
                                return;
                            }));
                            return;
                        }
                    }

                    DataSet ldaResult = requestData.mobjConnector.GetDataSetFromJSON(lstrFileJSON);
                    if (ldaResult != null)
                    {
                        if (ldaResult.Tables.Contains("error"))
                        {
                            var ldtResults = ldaResult.Tables["error"];
                            // Only the first error row is read. A table with no rows throws, and
                            // the catch below restores the share area.
                            var message = ldtResults.Rows[0]["message"].ToString();
                            if (message != string.Empty)
                            {
                                lstrFileJSON = message + "#error";
                            }

                        }
                    }
                    SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    Shareingpogress.Visibility = System.Windows.Visibility.Collapsed;
                    this.ShareGrid.Visibility = System.Windows.Visibility.Visible;
                    if (lstrFileJSON == string.Empty || lstrFileJSON.Contains("UNAUTHORIZED") || lstrFileJSON.Contains("#error") || lstrFileJSON.Contains("Error"))
                    {
                        if (lstrFileJSON.Contains("#error"))
                        {
                            // The marker is cut off again before display. For example, "Not
                            // allowed#error" shows as "Not allowed".
                            ConnectorHelper.ShowMessage(lstrFileJSON.Substring(0, lstrFileJSON.IndexOf("#error")), "Error", "OK", "Error", this);
                        }
                        else
                        {
                            ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Error", this);
                        }
                    }
                    else
                    {
                        // Reset order: chips go first, so the candidates are restored, then the
                        // role and message, then the permission list is reloaded to show the new
                        // share.
                        ResetAutocompleteSearch();
                        ResetRoleCombo();
                        ResetTextbox();
                        CallPermissionListService();
                        SetAlertMessage("Document Shared.");
                    }
                    requestData.nullifySoldaFenDataObject(requestData);
                }
                catch (Exception ex)
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        Shareingpogress.Visibility = System.Windows.Visibility.Collapsed;
                        this.ShareGrid.Visibility = System.Windows.Visibility.Visible;
                        return;
                    }),
                    System.Windows.Threading.DispatcherPriority.Background);
                    
                    SeldaTra.Helper.WriteToLogFile("CallShareFileService Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                }
                
                return;
            }),
           System.Windows.Threading.DispatcherPriority.Background);
        }
        /// <summary>
        /// Posts to the site URL plus "/api/files/", the ID and "/permissions.json". For example,
        /// FileId "42" gives ".../api/files/42/permissions.json". The user and team ID strings are
        /// sent exactly as GetColleaguesIDs and GetTeamIDs built them. The result arrives through
        /// OnShareFileResponse.
        /// </summary>
        public void CallShareFileService(string UserIds, string TeamIds, string roleId, string message)
        {
            try
            {
                FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                lobjConnector.FormName = "AddAccount";
                lobjConnector.ShareFile1ResponseEvent += OnShareFileResponse;

                lobjConnector.sendShareFile(MainFrameControl.CurrentSite.URL+"/api/files/"+FileId+"/permissions.json", UserIds, roleId, TeamIds, message);
                
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    SearchProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    Shareingpogress.Visibility = System.Windows.Visibility.Collapsed;
                    this.ShareGrid.Visibility = System.Windows.Visibility.Visible;
                    return;
                }),
                System.Windows.Threading.DispatcherPriority.Background);
                
                SeldaTra.Helper.WriteToLogFile("CallShareFileService Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Removes the first chip it finds, then calls itself until a pass finds none, and finally
        /// focuses the search box. For example, three chips take four calls. Each removal returns
        /// its entry to the candidate list.
        /// </summary>
        public void ResetAutocompleteSearch()
        {
            try
            {
                Boolean lblDone = true;
                for (int i = 0; i < this.TeamWrapPanel.Items.Count; i++)
                {
                    ComposeTeamControl teamcontrol = this.TeamWrapPanel.Items[i] as ComposeTeamControl;
                    if (teamcontrol != null)
                    {
                        RemoveTeamControl(teamcontrol);
                        lblDone = false;
                        break;
                    }
                    else
                        lblDone = true;
                }
                if (!lblDone)
                {
                    ResetAutocompleteSearch();
                }
                else
                    FocusAutocompletebox();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ResetAutocompleteSearch Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Index 1 is the second role returned by the server.
        /// </summary>
        public void ResetRoleCombo()
        {
            cmbeditororviewer.SelectedIndex = 1;
        }

        public void ResetTextbox()
        {
            Sharemsg.Text = "";
        }

        /// <summary>
        /// Joins the IDs of non-group chips with commas and wraps the whole list in one pair of
        /// double quotes. For example, users 7 and 12 give "7,12" inside quotes. With no such chips
        /// it returns an empty string, and if anything throws it returns what was built so far.
        /// </summary>
        public string GetColleaguesIDs()
        {
            string TeamIDs = string.Empty;
            try
            {
                for (int i = 0; i < this.TeamWrapPanel.Items.Count; i++)
                {
                    ComposeTeamControl teamcontrol = this.TeamWrapPanel.Items[i] as ComposeTeamControl;
                    if (teamcontrol != null)
                    {
                        if((teamcontrol.DataContext as Invitecolleagueslist).ID!=string.Empty && !(teamcontrol.DataContext as Invitecolleagueslist).IsGroup)
                        {
                            if (TeamIDs == string.Empty)
                                TeamIDs = "\"" + (teamcontrol.DataContext as Invitecolleagueslist).ID;
                            else
                                TeamIDs = TeamIDs + "," + (teamcontrol.DataContext as Invitecolleagueslist).ID;
                        }
                    }
                }
                if (TeamIDs != string.Empty)
                {
                    TeamIDs = TeamIDs + "\"";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetTeamOrGroupIDs Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                return TeamIDs;
            }
            return TeamIDs;
        }
        /// <summary>
        /// Same as GetColleaguesIDs but only for group chips. For example, groups 3 and 9 give
        /// "3,9" inside quotes.
        /// </summary>
        public string GetTeamIDs()
        {
            string TeamIDs = string.Empty;
            try
            {
                for (int i = 0; i < this.TeamWrapPanel.Items.Count; i++)
                {
                    ComposeTeamControl teamcontrol = this.TeamWrapPanel.Items[i] as ComposeTeamControl;
                    if (teamcontrol != null)
                    {
                        if ((teamcontrol.DataContext as Invitecolleagueslist).ID != string.Empty && (teamcontrol.DataContext as Invitecolleagueslist).IsGroup)
                        {
                            if (TeamIDs == string.Empty)
                                TeamIDs = "\"" + (teamcontrol.DataContext as Invitecolleagueslist).ID;
                            else
                                TeamIDs = TeamIDs + "," + (teamcontrol.DataContext as Invitecolleagueslist).ID;
                        }
                    }
                }
                if (TeamIDs != string.Empty)
                {
                    TeamIDs = TeamIDs + "\"";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetTeamOrGroupIDs Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                return TeamIDs;
            }
            return TeamIDs;
        }


        /// <summary>
        /// Clears the placeholder when the box gets focus and selects the last wrap-panel item,
        /// which is the search box. The Backspace and Left-arrow logic relies on that selection.
        /// </summary>
        private void TeamSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            if (TeamSearch.Text == "Type name or email")
            {
                TeamSearch.Text = "";
                TeamSearch.Foreground = Brushes.Black;
            }
            TeamWrapPanel.SelectedIndex = TeamWrapPanel.Items.Count - 1;
        }

        

        private void TeamSearch_LostFocus(object sender, RoutedEventArgs e)
        {
            SetDefaultTextAutoComplete();
        }

        /// <summary>
        /// The placeholder comes back only when no chips remain (the search box is the only item),
        /// and only if the drop-down is closed or an item is selected.
        /// </summary>
        public void SetDefaultTextAutoComplete()
        {
            if (!TeamSearch.IsDropDownOpen || TeamSearch.SelectedItem != null)
            {
                if (TeamWrapPanel.Items.Count == 1)
                {
                    TeamSearch.Text = "Type name or email";
                    TeamSearch.Foreground = Brushes.Gray;
                }
            }
        }

        /// <summary>
        /// Keyboard editing of the chips. Delete removes the selected chip and selects whatever now
        /// sits at its index, or focuses the search box. For example, with chips A, B, C, deleting
        /// B selects C. Backspace removes the selected chip and moves left. With the search box
        /// selected and empty, Backspace removes the last chip. Left and Right move between chips
        /// and the box.
        /// </summary>
        private void TeamWrapPanel_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                ComposeTeamControl teamcontrol = TeamWrapPanel.SelectedItem as ComposeTeamControl;
                if (teamcontrol != null)
                {
                    int recentindex = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(teamcontrol);
                    // The search box always stays last, so this index is still in range after the
                    // removal.
                    ComposeTeamControl Recentteamcontrol = TeamWrapPanel.Items[recentindex] as ComposeTeamControl;
                    if (Recentteamcontrol != null)
                    {
                        TeamWrapPanel.SelectedIndex = recentindex;
                    }
                    else
                        FocusAutocompletebox();
                }
            }
            else if (e.Key == System.Windows.Input.Key.Back)
            {
                ComposeTeamControl teamcontrol = TeamWrapPanel.SelectedItem as ComposeTeamControl;
                if (teamcontrol != null)
                {
                    int recentindex = TeamWrapPanel.SelectedIndex;
                    RemoveTeamControl(teamcontrol);
                    if (recentindex != 0)
                    {
                        TeamWrapPanel.SelectedIndex = recentindex - 1;
                        ComposeTeamControl Recentteamcontrol = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem lvi = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(Recentteamcontrol) as ListBoxItem;
                        Keyboard.Focus(lvi);
                    }
                    else
                        FocusAutocompletebox();
                }
                else
                {
                    if (string.IsNullOrEmpty(TeamSearch.Text))
                    {
                        // The selected item is the search box, so the item before it is the last
                        // chip. When the box is the only item, the index is -1 and nothing is
                        // removed.
                        int index = TeamWrapPanel.SelectedIndex - 1;
                        if (index > -1)
                        {
                            ComposeTeamControl selectedteamcontrol = TeamWrapPanel.Items[index] as ComposeTeamControl;
                            RemoveTeamControl(selectedteamcontrol);
                        }
                    }
                }
            }
            else if (e.Key == System.Windows.Input.Key.Left)
            {
                // From the search box, Left moves to the last chip only when nothing has been
                // typed. Otherwise the caret moves inside the text as usual.
                if (TeamWrapPanel.SelectedIndex == TeamWrapPanel.Items.Count - 1)
                {
                    if (string.IsNullOrEmpty(TeamSearch.SearchText) && TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex != -1)
                    {
                        ComposeTeamControl PreviousListviewitem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;
                        if (PreviousListviewitem != null)
                        {
                            TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex - 1;
                            ListBoxItem lvi = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(PreviousListviewitem) as ListBoxItem;
                            Keyboard.Focus(lvi);
                            e.Handled = true;
                        }
                    }
                }
                else if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex > 0)
                {
                    ComposeTeamControl PreviousListviewitem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex - 1] as ComposeTeamControl;
                    if (PreviousListviewitem != null)
                    {
                        TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex - 1;
                        ComposeTeamControl selecteditem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem lvi = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(selecteditem) as ListBoxItem;
                        Keyboard.Focus(lvi);
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == System.Windows.Input.Key.Right)
            {
                // From the last chip (count minus two), Right goes back into the search box.
                if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex == TeamWrapPanel.Items.Count - 2)
                {
                    FocusAutocompletebox();
                    e.Handled = true;
                    return;
                }
                if (TeamWrapPanel.Items.Count > 1 && TeamWrapPanel.SelectedIndex > -1 && TeamWrapPanel.SelectedIndex != TeamWrapPanel.Items.Count - 1)
                {
                    ComposeTeamControl NextListviewitem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex + 1] as ComposeTeamControl;
                    if (NextListviewitem != null)
                    {
                        TeamWrapPanel.SelectedIndex = TeamWrapPanel.SelectedIndex + 1;
                        ComposeTeamControl selecteditem = TeamWrapPanel.Items[TeamWrapPanel.SelectedIndex] as ComposeTeamControl;
                        ListBoxItem lvi = TeamWrapPanel.ItemContainerGenerator.ContainerFromItem(selecteditem) as ListBoxItem;
                        Keyboard.Focus(lvi);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Focus landing on the ListBoxItem that wraps the search box is redirected into its text
        /// box, so typing always reaches the box.
        /// </summary>
        private void TeamWrapPanel_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            IInputElement FocusedElement = e.NewFocus;
            if (FocusedElement != null)
                if ((FocusedElement as ListBoxItem) != null)
                {
                    ListBoxItem FocusedElementItem = FocusedElement as ListBoxItem;
                    if ((FocusedElementItem.Content as AutoCompleteBox) != null)
                    {
                        FocusAutocompletebox();
                        e.Handled = true;
                    }
                }
        }

        private void TeamWrapPanel_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            FocusAutocompletebox();
        }

        /// <summary>
        /// Looks up the template part named "Text" as a TextBox. If the template has no such part,
        /// nothing is focused.
        /// </summary>
        public void FocusAutocompletebox()
        {
            if (TeamSearch.Template.FindName("Text", TeamSearch) is TextBox PART_EditableTextBox)
            {
                PART_EditableTextBox.Focus();
            }
        }

        #endregion InviteCollegues

        /// <summary>
        /// Aborting the threads here stops them from writing to the list after the window closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.ResetThread();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// Both Closed and this finalizer call Dispose, so the cleanup can be queued twice. The
        /// null checks let a later run skip what an earlier one cleared, and removing a handler
        /// that is not attached does nothing.
        /// </summary>
        ~ShareFileWindow()
        {
           this.Dispose();
        }

        /// <summary>
        /// All cleanup is queued to the UI thread. It empties the tables and candidate list and
        /// detaches the main frame event. It unhooks each chip's close handler before clearing the
        /// chips, and finally unbinds both lists. Removing a handler through a new delegate works
        /// because delegates compare by target and method.
        /// </summary>
        public void Dispose()
        {
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    if (chatSearchColleagueList != null)
                    {
                        chatSearchColleagueList.Rows.Clear();
                        chatSearchColleagueList = null;
                    }

                    this.MainFrameControl.chatColleaguesListControl.CustomChatTeamCompleted -= new UC_ChatColleaguesList.CustomChatTeamCompletedHandler(chatColleaguesListControl_CustomChatTeamCompleted);
                    if (Invitecolllist != null)
                    {
                        Invitecolllist.Clear();
                        Invitecolllist = null;
                    }

                    if (TeamSearch != null)
                    {
                        this.TeamSearch.ItemsSource = null;
                    }
                    ComposeTeamControl teamcontrol;
                    foreach (var item in TeamWrapPanel.Items)
                    {
                        if (item is ComposeTeamControl)
                        {
                            teamcontrol = item as ComposeTeamControl;
                            teamcontrol.imgCloseGrid.MouseLeftButtonUp -= imgCloseGrid_MouseLeftButtonUp;
                        }
                    }

                    if (TeamWrapPanel.Items != null && TeamWrapPanel.Items.Count > 0)
                    {
                        this.TeamWrapPanel.Items.Clear();
                    }
                    TeamWrapPanel.ItemsSource = null;

                    SharePermissionListBox.DataContextChanged -= new DependencyPropertyChangedEventHandler(SharePermissionListBox_DataContextChanged);
                    SharePermissionListBox.DataContext = null;
                    SharePermissionListBox.ItemsSource = null;
                    
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("InviteColleagues Dispose() Ex::" + ex.Message.ToString(), LoggingLevel.Error);
                }

                return;
            }));
        }

        /// <summary>
        /// Builds a one-row table with id, filename and is_folder for the current item and opens
        /// ComposeWindowTeamColleagues with it. When FileId is empty, the table has no rows.
        /// </summary>
        private void btnGetPublicLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable Filessearchdt = new DataTable();
                MainFrameControl.AddNewColumn(Filessearchdt, "id");
                MainFrameControl.AddNewColumn(Filessearchdt, "filename");
                MainFrameControl.AddNewColumn(Filessearchdt, "is_folder");

                DataRow Filessearchdr = Filessearchdt.NewRow();
                if (FileName != null && FileId != string.Empty)
                {
                    Filessearchdr["id"] = FileId;
                    Filessearchdr["filename"] = FileName;
                    Filessearchdr["is_folder"] = Isfolder;

                    Filessearchdt.Rows.Add(Filessearchdr);
                }

                ComposeWindowTeamColleagues ComposeWindow = new ComposeWindowTeamColleagues(MainFrameControl, Filessearchdt, true);
                ComposeWindow.Show();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Permission btnGetPublicLink_Click Ex::" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Copies the link kept from the last permission response that had one.
        /// </summary>
        private void btnCopyPublicLink_Click(object sender, RoutedEventArgs e)
        {
            if (PublicLink != string.Empty)
            {
                Clipboard.SetDataObject(PublicLink);
            }
            SetAlertMessage("Public Link copied to clipboard.");
        }
    }
}
