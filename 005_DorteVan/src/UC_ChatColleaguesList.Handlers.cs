/*
 * Keeps a WPF chat contact list's data and visuals in step: it downloads Google profile thumbnails
 * into the contact tables, adds "connect" entries for LinkedIn and Google, and marks colleagues
 * offline. chatColleagueMasterList is the source table, and peopleTable and teamTable are lazily
 * built copies of its one-to-one/Outlook rows and its group rows. The RowChanged and ColumnChanged
 * handlers mirror added, deleted and edited master rows into whichever copy exists. The expander
 * handlers build those copies on first open, bind them to the two list views and swap which panel
 * is visible. Work that touches bound tables or controls is routed through the Dispatcher, and the
 * shared tables are locked on their own objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorteVan.Data;
using DorteVan.HelperClasses;
using SeldaTra;
using static SeldaTra.Constants;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Timers;
using System.Windows.Media.Effects;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl
    {
        /// <summary>
        /// Walks the given rows and downloads each contact's Google photo. It writes the local file
        /// path into every matching row of chatColleagueMasterList, GoogleContatctTable and
        /// chatColleagueList, or marks the GoogleContatctTable rows for a placeholder when no real
        /// image came back. Rows are matched on both chatColleagueID and chatconversation_type. A
        /// failing row is logged and skipped, and the image dictionary is saved once at the end.
        /// </summary>
        private void RefreshImageThumbnail_Google(DataTable prefresh_previewURL_dataTable)
        {

            try
            {
                {
                    // Join blocks until a running LinkedIn image thread ends, so that thread and
                    // this pass never write image paths into the same tables at once.
                    if (LinkedinImagethread != null && LinkedinImagethread.IsAlive)
                    {
                        LinkedinImagethread.Join();
                    }
                    // The row count is read once, and the loop runs over that many rows.
                    int cnt_rows = prefresh_previewURL_dataTable.Rows.Count;
                    {
                        // These are declared outside the loop so the per-row catch can include the
                        // last file name and path in its log line.
                        string chatWebURL = string.Empty;
                        string ImageFilePathFromBlobLocal = string.Empty;
                        string filepath = string.Empty;
                        for (int rCnt = 0; rCnt < cnt_rows; rCnt++)
                        {
                            try
                            {
                                // Checked before every row, so a logout part-way through stops
                                // further downloads; rows already updated keep their new paths.
                                if (Constants.loggedInState == (int)eUserState.eUserState_Loggedout) //if user logged out break from here
                                {
                                    break;
                                }
                                // A null URL gives an empty file name below, so no download is
                                // made for that row.
                                chatWebURL = prefresh_previewURL_dataTable.Rows[rCnt].Field<string>("chatWebURL");
                                // Field<string> gives null for a DBNull cell, so a missing type or
                                // ID arrives here as null.
                                string chatconversationtype = prefresh_previewURL_dataTable.Rows[rCnt].Field<string>("chatconversation_type");
                                string chatColleagueID = prefresh_previewURL_dataTable.Rows[rCnt].Field<string>("chatColleagueID");

                                ////added to avoid crassing of WPF (unable to save the file as it is used by another process)
                                filepath = chatWebURL == null ? string.Empty : chatWebURL.Substring(chatWebURL.LastIndexOf("/") + 1);

                                // An empty name, from a trailing '/', also skips the download.
                                if (chatWebURL != null && filepath != string.Empty)
                                {
                                    //this method will get you image stored directly from google server
                                    ImageThumbnail imageThumbnail = new ImageThumbnail(MainFrameControl);
                                    // Returns a local file path on success. The default-user pack
                                    // URI checked below is treated as "no real image".
                                    ImageFilePathFromBlobLocal = imageThumbnail.DownlodChatImage_Google(filepath, chatWebURL);
                                }

                                // Three conditions send the row to the placeholder branch instead:
                                // an empty path, the default-user image, or a missing conversation
                                // type.
                                if (!string.IsNullOrEmpty(ImageFilePathFromBlobLocal) && !ImageFilePathFromBlobLocal
                                    .Equals("pack://application:,,,/Resources/UserControl/chat_defaultuser.png") &&
                                       !string.IsNullOrEmpty(chatconversationtype))
                                {
                                    if (chatColleagueMasterList != null)
                                    {
                                        // Select runs before the lock is taken. The lock then
                                        // covers only the writes, made through
                                        // UpdateImageToMasterList.
                                        DataRow[] selectedDataRow = chatColleagueMasterList.Select("chatColleagueID='" + chatColleagueID + "' and chatconversation_type='" + chatconversationtype + "'");
                                        // Locking on the table object serializes these writes with
                                        // other code that locks the same instance, such as the
                                        // connect-button methods.
                                        lock (chatColleagueMasterList)
                                        {
                                            UpdateImageToMasterList(selectedDataRow, ImageFilePathFromBlobLocal);
                                        }
                                    }

                                    // GoogleContatctTable and chatColleagueList are updated only
                                    // when they exist and already hold rows.
                                    if (GoogleContatctTable != null && GoogleContatctTable.Rows.Count > 0)
                                    { //incase of expanders
                                        DataRow[] selectedDataRow = GoogleContatctTable.Select("chatColleagueID='" + chatColleagueID + "' and chatconversation_type='" + chatconversationtype + "'");
                                        lock (GoogleContatctTable)
                                        {
                                            UpdateImageToMasterList(selectedDataRow, ImageFilePathFromBlobLocal);
                                        }
                                    }
                                    if (chatColleagueList != null && chatColleagueList.Rows.Count > 0)
                                    {
                                        DataRow[] selectedDataRow = chatColleagueList.Select("chatColleagueID='" + chatColleagueID + "' and chatconversation_type='" + chatconversationtype + "'");
                                        lock (chatColleagueList)
                                        {
                                            UpdateImageToMasterList(selectedDataRow, ImageFilePathFromBlobLocal);
                                        }
                                    }
                                    if (MainFrameControl.headertabUserControl != null)
                                    {
                                    }
                                }
                                else
                                {
                                    // The placeholder is applied only to GoogleContatctTable rows;
                                    // the other two tables keep whatever image they had.
                                    DataRow[] selectedDataRow = GoogleContatctTable.Select("chatColleagueID='" + chatColleagueID + "' and chatconversation_type='" + chatconversationtype + "'");
                                    DisplayPlaceHolder(selectedDataRow);
                                }// incase of account without any profile pic
                            }//try
                            catch (Exception exe)
                            {
                                // A per-row catch, so one bad URL or failed download does not stop
                                // the rows after it.
                                Helper.WriteToLogFile("RefreshImageThumbnail_Google Chat CollegueList ex::" + filepath +
                                    "::" + ImageFilePathFromBlobLocal + "::" + exe.Message);
                            }
                        }//for - each row service response

                        //call only once when refresh
                        if (Application.Current != null && Constants.loggedInState == (int)eUserState.eUserState_Loggedin)
                        {
                            // BeginInvoke only queues the save at SystemIdle priority and returns
                            // at once. The dictionary is written when the UI thread has nothing
                            // else to do, and not if the user has logged out by then.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() => { MainFrame.SaveImageFileDictionary(); }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers failures outside the row loop, such as the Join or
                // reading the row count.
                Helper.WriteToLogFile("RefreshImageThumbnail_Google Chat CollegueList ex::" + ex.Message);
            }
        }

        /// <summary>
        /// Passes the given refresh token, tagged "ReauthenticateGoogle", to
        /// AuthenticationAccesstoken.GetAccessToken and returns the access token it yields. Any
        /// exception is logged and turned into an empty string, so callers must treat String.Empty
        /// as failure.
        /// </summary>
        public string GetRefreshToken(string RefreshToken)
        {
            try
            {
                AuthenticationAccesstoken authentication = new AuthenticationAccesstoken(MainFrameControl);
                string accessToken = authentication.GetAccessToken(RefreshToken, "ReauthenticateGoogle");
                return accessToken;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetRefreshToken Ex_" + ex.Message.ToString(), LoggingLevel.ErrorLevel);
            }
            return String.Empty;
        }


        /// <summary>
        /// Switches each given row from photo to placeholder display. It sets the upper-cased
        /// placeholder name, picks a random background colour, collapses the image grid and shows
        /// the placeholder grid. Visibilities are stored as the strings "Collapsed"/"Visible". An
        /// empty sequence changes nothing.
        /// </summary>
        private void DisplayPlaceHolder(IEnumerable<DataRow> datarowparam)
        {
            foreach (DataRow datarow in datarowparam)
            {
                // chatScreenname goes through ToString, so a DBNull cell reaches the helper as an
                // empty string.
                datarow["ProfileNameForPlaceholder"] = Helper.GetUserNameForPlaceHolder(datarow["chatScreenname"].ToString(), "chat").ToUpper();
                // Random.Next(0, 9) returns 0 to 8 (the upper bound is exclusive), so
                // ProfilePlaceHolderGridColor needs at least nine entries.
                datarow["gridProfilePlaceHolderColor"] = Helper.ProfilePlaceHolderGridColor[Convert.ToInt16(new Random().Next(0, 9))];
                datarow["gridProfileImageVisibility"] = "Collapsed";
                datarow["gridProfilePlaceHolderVisibility"] = "Visible";
            }

        }


        #region linkedin

        /// <summary>
        /// Adds one pseudo-contact row to chatColleagueMasterList that acts as the LinkedIn
        /// "connect" entry. It does this only when the site has the employee-invitation flag set or
        /// the user type is "S". The row is added on the UI thread while the table is locked.
        /// </summary>
        public void CreateLinkedinConnectButton()
        {
            try
            {
                if (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S")
                {
                    MainFrame.UpdateDelegate dgUpdator = null;
                    {
                        // NewRow gives a detached row with the table's columns. It is not part of
                        // the table until Rows.Add below.
                        DataRow dtrow = chatColleagueMasterList.NewRow();
                        // Every connect row uses the fixed ID "sameDomainContacts" with
                        // conversation type "groupchat", the same pair CreateGoogleConnectButton
                        // uses.
                        dtrow["chatColleagueID"] = "sameDomainContacts";
                        //Added for handling issue of group chat member email-id not exists
                        dtrow["chatEmailID"] = string.Empty;
                        // The row starts with the default avatar and offline presence, like an
                        // ordinary contact that has no photo.
                        dtrow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        dtrow["chatPresence"] = 0;
                        dtrow["chatPresenceString"] = "Offline";
                        dtrow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                        dtrow["chatPresenceType"] = 16;

                        dtrow["chatPresenceImageVisibility"] = "Collapsed";
                        dtrow["chatPresenceImageMobileVisibility"] = "Collapsed";
                        dtrow["chatPresenceImageTeamVisibility"] = "Collapsed";
                        dtrow["chatPresenceImageOutlookVisibility"] = "Visible";
                        dtrow["chatScreenname"] = string.Empty;
                        // chatType marks this row as the LinkedIn connect entry, as distinct from
                        // real contacts. chatColleagueMasterList_RowChanged sends any chatType
                        // other than OneToOne/Outlook to the team branch.
                        dtrow["chatType"] = (int)eNetworkContactsType.SameDomainContactsLinkedinConnect;
                        dtrow["chatconversation_type"] = "groupchat";
                        dtrow["gridColleagueViewVisibility"] = "Collapsed";
                        dtrow["gridSameDomainColleaguesVisibility"] = "Collapsed";
                        dtrow["gridOtherDomainColleaguesVisibility"] = "Collapsed";
                        // Of the row's grid visibilities, only the LinkedIn connect grid is
                        // "Visible", so this entry shows just the connect button.
                        dtrow["gridLinkedinConnectVisibility"] = "Visible";
                        dtrow["gridGoogleConnectVisibility"] = "Collapsed";
                        dtrow["NetworkContactsType"] = (int)eNetworkContactsType.Connect;
                        lock (chatColleagueMasterList)
                        {
                            // Dispatcher.Invoke is synchronous: the caller waits, still holding
                            // the table lock, until the UI thread has added the row.
                            Dispatcher.Invoke(dgUpdator = delegate
                            {
                                try
                                {
                                    // Rows.Add can throw if the table's constraints reject the
                                    // row. The exception is caught inside the delegate, so it is
                                    // logged here and not thrown back through Invoke.
                                    chatColleagueMasterList.Rows.Add(dtrow);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("CreateLinkedinConnectButton chatColleagueMasterList.Rows.Add ::" + ex.Message);
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateLinkedinConnectButton Ex_" + ex.Message.ToString(), LoggingLevel.ErrorLevel);
            }
        }
        #endregion linkedin

        #region Google

        /// <summary>
        /// Builds the Google counterpart of the LinkedIn connect row, under the same site
        /// condition. It differs only in chatType, chatPresenceType and which connect grid is
        /// visible.
        /// </summary>
        public void CreateGoogleConnectButton()
        {
            try
            {
                if (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S")
                {
                    MainFrame.UpdateDelegate dgUpdator = null;
                    {
                        DataRow dtrow = chatColleagueMasterList.NewRow();
                        dtrow["chatColleagueID"] = "sameDomainContacts";
                        //Added for handling issue of group chat member email-id not exists
                        dtrow["chatEmailID"] = string.Empty;
                        dtrow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                        dtrow["chatPresence"] = 0;
                        dtrow["chatPresenceString"] = "Offline";
                        dtrow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                        dtrow["chatPresenceType"] = 15;

                        dtrow["chatPresenceImageVisibility"] = "Collapsed";
                        dtrow["chatPresenceImageMobileVisibility"] = "Collapsed";
                        dtrow["chatPresenceImageTeamVisibility"] = "Collapsed";
                        dtrow["chatPresenceImageOutlookVisibility"] = "Visible";
                        dtrow["chatScreenname"] = string.Empty;
                        // chatType marks this row as the Google connect entry, so code filtering
                        // on chatType can tell it apart from the LinkedIn one.
                        dtrow["chatType"] = (int)eNetworkContactsType.SameDomainContactsGoogleConnect;
                        dtrow["chatconversation_type"] = "groupchat";
                        dtrow["gridColleagueViewVisibility"] = "Collapsed";
                        dtrow["gridSameDomainColleaguesVisibility"] = "Collapsed";
                        dtrow["gridOtherDomainColleaguesVisibility"] = "Collapsed";
                        // Only the Google connect grid is visible, the reverse of the LinkedIn
                        // row.
                        dtrow["gridGoogleConnectVisibility"] = "Visible";
                        dtrow["gridLinkedinConnectVisibility"] = "Collapsed";
                        dtrow["NetworkContactsType"] = (int)eNetworkContactsType.Connect;
                        lock (chatColleagueMasterList)
                        {
                            Dispatcher.Invoke(dgUpdator = delegate
                            {
                                try
                                {
                                    chatColleagueMasterList.Rows.Add(dtrow);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("CreateGoogleConnectButton chatColleagueMasterList.Rows.Add ::" + ex.Message);
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateGoogleConnectButton Ex_" + ex.Message.ToString(), LoggingLevel.ErrorLevel);
            }
        }

        /// <summary>
        /// Clears the Google access and refresh tokens both in memory and in the saved user
        /// document. The in-memory part is skipped when MainFrameControl is null, but the document
        /// is still cleared and saved.
        /// </summary>
        public void ClearDocumentConfigGoogleAccessToken()
        {
            try
            {
                if (MainFrameControl != null)
                {
                    MainFrameControl.Google_AccessToken = "";
                    MainFrameControl.Google_RefreshToken = "";
                }
                // Both document fields are emptied before SaveUserDocumentConfig, so the saved
                // configuration holds no Google tokens afterwards.
                DocUserConfig.document.Google_AccessToken = string.Empty;
                DocUserConfig.document.Google_RefreshToken = string.Empty;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ClearDocumentConfigGoogleAccessToken Ex_" + ex.Message.ToString(), LoggingLevel.ErrorLevel);
            }
        }

        #endregion Google

        /// <summary>
        /// Hover colour for the Google button: BrushConverter parses the ARGB hex "#FF29ABE2"
        /// (fully opaque) into a SolidColorBrush. The sender must be a Button.
        /// </summary>
        private void btnGoogle_MouseEnter(object sender, MouseEventArgs e)
        {
            Button btnSender = sender as Button;
            btnSender.Foreground = new System.Windows.Media.BrushConverter().ConvertFrom("#FF29ABE2") as SolidColorBrush;
        }

        /// <summary>
        /// Restores the white foreground set on leave, pairing with btnGoogle_MouseEnter.
        /// </summary>
        private void btnGoogle_MouseLeave(object sender, MouseEventArgs e)
        {
            Button btnSender = sender as Button;
            btnSender.Foreground = Brushes.White;
        }

        /// <summary>
        /// Same hover colour as the Google button, for the LinkedIn button.
        /// </summary>
        private void btnLinkedin_MouseEnter(object sender, MouseEventArgs e)
        {
            Button btnSender = sender as Button;

            btnSender.Foreground = new System.Windows.Media.BrushConverter().ConvertFrom("#FF29ABE2") as SolidColorBrush;
        }

        /// <summary>
        /// Pairs with btnLinkedin_MouseEnter and resets the text to white.
        /// </summary>
        private void btnLinkedin_MouseLeave(object sender, MouseEventArgs e)
        {
            Button btnSender = sender as Button;
            btnSender.Foreground = Brushes.White;
        }


        /// <summary>
        /// Starts the Google contacts flow in a WebbrowserAuthenticate window and shows it modally.
        /// ShowDialog blocks until that window closes, so the analytics event is logged afterwards
        /// whatever the outcome.
        /// </summary>
        public void btnGoogle_Click(object sender, RoutedEventArgs e)
        {
            WebbrowserAuthenticate webAuth = new WebbrowserAuthenticate(MainFrameControl);
            webAuth.GetGoogleContacts();
            webAuth.ShowDialog();
            GoogleAnalyticsLogger.LogEvent("Invitations", "Google configured");
        }

        /// <summary>
        /// LinkedIn version of btnGoogle_Click: GetLinkdinContacts, then the modal dialog, then the
        /// analytics event.
        /// </summary>
        public void btnLinkedin_Click(object sender, RoutedEventArgs e)
        {
            WebbrowserAuthenticate webAuth = new WebbrowserAuthenticate(MainFrameControl);
            webAuth.GetLinkdinContacts();
            webAuth.ShowDialog();
            GoogleAnalyticsLogger.LogEvent("Invitations", "Linkedin configured");
        }

        #region Network Change
        /// <summary>
        /// Reacts to connectivity changes. When the network is back it hides the empty-colleagues
        /// panel, stops the error-display timer and re-enables refresh. When the network is lost it
        /// disables refresh and calls Changes_People_Team_Table. It sets properties on WPF
        /// controls, so it must run on the UI thread.
        /// </summary>
        internal void NetworkChange_NetworkAvailabilityChanged(bool isNetworkAvailable)
        {
            //stop the timer for error display as per connection state
            if (isNetworkAvailable)
            {
                MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Collapsed;

                if (_errorDisplayTimer != null)
                {
                    // Disabling the timer stops further error-display ticks once the connection is
                    // back.
                    _errorDisplayTimer.Enabled = false;
                }

                MainFrameControl.chatAddMenuBar.MnuRefresh.IsEnabled = true;
                MainFrameControl.chatAddMenuBar.imgRefresh1.IsEnabled = true;
            }
            else
            {
                // Both the refresh menu item and its image are disabled, so a refresh cannot be
                // started while offline.
                MainFrameControl.chatAddMenuBar.MnuRefresh.IsEnabled = false;
                MainFrameControl.chatAddMenuBar.imgRefresh1.IsEnabled = false;
                Changes_People_Team_Table();
            }
        }

        #endregion Network Change

        /// <summary>
        /// Marks every one-to-one colleague offline in two separate passes: one over
        /// chatColleagueMasterList, also covering peopleTable, and one over chatColleagueList.
        /// Group-chat rows are left untouched. In each pass, the flag and lock let only one caller
        /// at a time run the UI update; a caller that finds the flag set skips that pass.
        /// </summary>
        public void setAllColleaguesStatusToOffline()
        {
            try
            {
                UpdaterDelegate dgUpdator = null;
                if (chatColleagueMasterList != null && chatColleagueMasterList.Rows.Count > 0)
                {
                    // The rows are selected on the calling thread, and the delegate below works on
                    // this snapshot.
                    DataRow[] dataRows = chatColleagueMasterList.Select("chatconversation_type='chat'");
                    // The flag is tested before taking the lock, so a call made while an update is
                    // running returns at once.
                    if (dataRows.Length > 0 && !bflag1)
                    {
                        lock (_lockerObj1)
                        {
                            // The flag is tested again inside the lock because another caller may
                            // have set it between the first test and the lock.
                            if (!bflag1)
                            {
                                bflag1 = true;
                                // Invoke runs the delegate synchronously on the UI thread, so
                                // bflag1 stays true for the whole update and is cleared only at
                                // its end.
                                Dispatcher.Invoke(dgUpdator = delegate
                                {
                                    // SetOffilineToPeopleTable runs on the UI thread here, before
                                    // the master rows are changed.
                                    SetOffilineToPeopleTable();

                                    foreach (var dataRow in dataRows.Where(dataRow => dataRow != null))
                                    {
                                        try
                                        {
                                            // active_at is reset to "0" along with the presence
                                            // fields in this pass; the chatColleagueList pass
                                            // below leaves active_at unchanged.
                                            dataRow["active_at"] = "0";

                                            setPresenceVisibilityRow("Offline", dataRow);
                                        }
                                        catch (Exception ex1)
                                        {
                                            Helper.WriteToLogFile("setAllColleaguesStatusToOffline 0::" + ex1.Message.ToString());
                                        }
                                    }

                                    // The open chat screen is told to redraw presence after all
                                    // rows have been changed.
                                    if (MainFrameControl.tabchatscreen != null)
                                    {
                                        MainFrameControl.tabchatscreen.RefreshPresenceStatus();
                                    }
                                    bflag1 = false;
                                });
                            }
                        }
                    }
                }

                // The second pass has its own flag and lock object, so it is guarded independently
                // of the master-list pass.
                if (chatColleagueList != null && chatColleagueList.Rows.Count > 0)
                {
                    DataRow[] dataRows = chatColleagueList.Select("chatconversation_type='chat'");
                    if (dataRows.Length > 0 && !bflag2)
                    {
                        lock (_lockerObj2)
                        {
                            if (!bflag2)
                            {
                                bflag2 = true;
                                Dispatcher.Invoke(dgUpdator = delegate
                                {
                                    foreach (var dataRow in dataRows.Where(dataRow => dataRow != null))
                                    {

                                        try
                                        {
                                            setPresenceVisibilityRow("Offline", dataRow);
                                        }
                                        catch (Exception ex1)
                                        {
                                            Helper.WriteToLogFile("setAllColleaguesStatusToOffline 1::" + ex1.Message.ToString());
                                        }
                                    }
                                    bflag2 = false;
                                });
                            }
                        }
                    }
                }

            }
            catch (Exception exe)
            {
                Helper.WriteToLogFile("setPresenceForID=" + exe.Message.ToString());
            }
        }


        /// <summary>
        /// Sets active_at to "0" and presence to Offline on every peopleTable row. Then, if the
        /// network is down, it drops peopleTable and teamTable so that the next expander open
        /// rebuilds them from chatColleagueMasterList (see Grid_ExpanderPeople and
        /// Grid_ExpanderTeam).
        /// </summary>
        private void SetOffilineToPeopleTable()
        {
            try
            {
                if (peopleTable != null)
                {
                    // Select() with no filter returns all rows except deleted ones.
                    DataRow[] dataRows = peopleTable.Select();
                    foreach (var dataRow in dataRows.Where(dataRow => dataRow != null))
                    {
                        try
                        {
                            dataRow["active_at"] = "0";

                            setPresenceVisibilityRow("Offline", dataRow);
                        }
                        catch (Exception ex1)
                        {
                            Helper.WriteToLogFile("setAllColleaguesStatusToOffline 0::" + ex1.Message.ToString());
                        }
                    }
                }
                // The null check lets this run after MainFrameControl is gone; in that case both
                // tables are kept.
                if (MainFrameControl != null) //added for avoiding issues on logout via sighout window
                {
                    if (!MainFrameControl.isNetworkAvailable)
                    {
                        //for issue of chatting started from the bell icon of chat widget we are making people/team list null
                        peopleTable = null;
                        teamTable = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetOffilineToPeopleTable=" + ex.Message.ToString());
            }
        }


        #region Save All Of Us
        private void btnInviteclg_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Closes the save/share popup and opens the chat screen for the ALLOFUS conversation, then
        /// logs an analytics event.
        /// </summary>
        private void ShowChatAllOfUs_Click(object sender, RoutedEventArgs e)
        {
            SaveAndShareTooltipPopup.IsOpen = false;
            InitiliazeChatScreen(ALLOFUS);
            GoogleAnalyticsLogger.LogEvent("FirstTime", "Say Hello to All");
        }

        private bool IsFirstTimeAllofUs(string id)
        {
            return false;
        }
        #endregion

        #region Save Popup

        /// <summary>
        /// PreviewMouseDown tunnels, so the position relative to this control is recorded before
        /// child elements handle the click.
        /// </summary>
        private void colleagueListView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            MoussePos = e.GetPosition(this);
        }
        /// <summary>
        /// Keeps IsOpen in step when the popup closes itself.
        /// </summary>
        private void SaveAndShareTooltipPopup_Closed(object sender, EventArgs e)
        {
            SaveAndShareTooltipPopup.IsOpen = false;
        }


        /// <summary>
        /// Opens the save/share popup anchored to the clicked grid, and only while openPopup is
        /// true.
        /// </summary>
        private void gridMain_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (openPopup == true)
            {
                Grid gridMainSender = sender as Grid;
                SaveAndShareTooltipPopup.PlacementTarget = gridMainSender;
                SaveAndShareTooltipPopup.IsOpen = true;
            }
        }


        #endregion

        /// <summary>
        /// Sizes both expanders to the control's height minus 70, minus the invite border's height
        /// when it is shown. Example: ActualHeight 600 with a visible 80-pixel brdInvite gives 530
        /// and then 450. A control shorter than 70 gives a negative Height, which WPF rejects; that
        /// exception is caught and logged.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
               ExpanderPeople.Height = this.ActualHeight - 70; 
               ExpanderTeam.Height = this.ActualHeight - 70; 

               if (brdInvite.Visibility == Visibility.Visible && brdInvite != null && brdInvite.ActualHeight != double.NaN)
               {                
                   ExpanderPeople.Height = ExpanderPeople.Height - brdInvite.ActualHeight;
                   ExpanderTeam.Height = ExpanderTeam.Height - brdInvite.ActualHeight;                        
               }              
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UserControl_SizeChanged " + ex.Message.ToString(), LoggingLevel.ErrorLevel);
            }
        }

        /// <summary>
        /// Mirrors row additions and deletions from chatColleagueMasterList into the lazily built
        /// copies. OneToOne and Outlook rows go to peopleTable, matched with conversation type
        /// 'chat'. Every other chatType, the connect rows included, goes to teamTable, matched with
        /// 'groupchat'. Nothing happens for a copy that has not been built yet (null).
        /// </summary>
        private void chatColleagueMasterList_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            try
            {
                DataRow dataRow = e.Row;
                if (dataRow.Table.Columns.Contains("chatType") && dataRow.Table.Columns.Contains("chatColleagueID") && dataRow.Table.Columns.Contains("chatColleagueID"))
                {
                    // chatType is compared as text against the enum's integer value, because the
                    // cell may hold either a number or a string.
                    if (dataRow["chatType"].ToString() == ((int)eNetworkContactsType.OneToOne).ToString() || dataRow["chatType"].ToString() == ((int)eNetworkContactsType.Outlook).ToString())
                    {
                        if (peopleTable != null)
                        {
                            if (e.Action == DataRowAction.Add)
                            {
                                // RowChanged for Add fires after the row is in the master table,
                                // so the master check mainly rejects rows whose conversation type
                                // does not fit. For example, a OneToOne row whose conversation
                                // type is 'groupchat' is not imported. The peopleTable check
                                // prevents duplicates.
                                if (peopleTable.Select("chatColleagueID='" + dataRow["chatColleagueID"].ToString() + "' and chatconversation_type='chat'").Length == 0
                                         && chatColleagueMasterList.Select("chatColleagueID='" + dataRow["chatColleagueID"].ToString() + "' and chatconversation_type='chat'").Length > 0)
                                {
                                    // ImportRow copies the row's values into peopleTable, so later
                                    // edits to the master row reach the copy only through
                                    // chatColleagueMasterList_ColumnChanged.
                                    peopleTable.ImportRow(dataRow);
                                }
                            }
                            else if (e.Action == DataRowAction.Delete)
                            {
                                if (peopleTable.Select("chatColleagueID='" + dataRow["chatColleagueID"].ToString() + "' and chatconversation_type='chat'").Length > 0)
                                {
                                    // The copy found in peopleTable is removed, not the master
                                    // row itself.
                                    peopleTable.Rows.Remove(peopleTable.Select("chatColleagueID='" + dataRow["chatColleagueID"].ToString() + "' and chatconversation_type='chat'")[0]);
                                }
                            }
                        }
                    }
                    else if (teamTable != null)
                    {
                        if (e.Action == DataRowAction.Add)
                        {
                            // For a Google or LinkedIn connect row (ID "sameDomainContacts", type
                            // 'groupchat'), the master check finds the row just added. The entry
                            // is therefore imported into teamTable once, if that table exists.
                            if (teamTable.Select("chatColleagueID='" + dataRow["chatColleagueID"].ToString() + "' and chatconversation_type='groupchat'").Length == 0
                                && chatColleagueMasterList.Select("chatColleagueID='" + dataRow["chatColleagueID"].ToString() + "' and chatconversation_type='groupchat'").Length > 0)
                            {
                                teamTable.ImportRow(dataRow);
                            }
                        }
                        else if (e.Action == DataRowAction.Delete)
                        {
                            if (teamTable.Select("chatColleagueID='" + dataRow["chatColleagueID"].ToString() + "' and chatconversation_type='groupchat'").Length > 0)
                            {
                                // Only the first matching team copy is removed.
                                teamTable.Rows.Remove(teamTable.Select("chatColleagueID='" + dataRow["chatColleagueID"].ToString() + "' and chatconversation_type='groupchat'")[0]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createchatlist chatColleagueMasterList_RowChanged::" + ex.Message);
            }
        }

        /// <summary>
        /// Copies a single column edit on a master row to its copy in peopleTable (OneToOne/Outlook
        /// rows) or teamTable (GroupChat rows), matching on chatColleagueID alone. e.Column.Caption
        /// is used as the column name; it equals ColumnName unless a caption was set.
        /// </summary>
        private void chatColleagueMasterList_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            try
            {
                DataRow dataRow = e.Row;

                // The row and both key columns must exist before anything is read.
                if (dataRow != null && dataRow.Table != null && dataRow.Table.Columns.Contains("chatColleagueID") && dataRow.Table.Columns.Contains("chatType"))
                {
                    string ColleagueID = dataRow["chatColleagueID"].ToString();
                    string chat_type = dataRow["chatType"].ToString();

                    if (peopleTable != null)
                    {
                        if (!string.IsNullOrEmpty(ColleagueID) && peopleTable.Columns.Contains("chatColleagueID") && !string.IsNullOrEmpty(chat_type))
                        {
                            if (dataRow["chatType"].ToString() == ((int)eNetworkContactsType.OneToOne).ToString() || dataRow["chatType"].ToString() == ((int)eNetworkContactsType.Outlook).ToString())
                            {
                                // Matching ignores conversation type, and only the first row found
                                // is updated.
                                DataRow[] dRow = peopleTable.Select("chatColleagueID ='" + dataRow["chatColleagueID"].ToString() + "'");
                                // Columns the copy lacks are skipped rather than throwing.
                                if (dRow.Count() > 0 && peopleTable.Columns.Contains(e.Column.Caption))
                                {
                                    // ProposedValue is the incoming value, so the copy gets the
                                    // same value the master row is taking.
                                    dRow[0][e.Column.Caption] = e.ProposedValue;
                                }
                            }
                        }
                    }

                    if (teamTable != null)
                    {
                        if (!string.IsNullOrEmpty(ColleagueID) && teamTable.Columns.Contains("chatColleagueID") && !string.IsNullOrEmpty(chat_type))
                        {
                            // Only GroupChat rows are mirrored here. Rows of other types that
                            // reached teamTable through chatColleagueMasterList_RowChanged keep
                            // the values they had when imported.
                            if (dataRow["chatType"].ToString() == ((int)eNetworkContactsType.GroupChat).ToString())
                            {
                                DataRow[] dRow = teamTable.Select("chatColleagueID ='" + dataRow["chatColleagueID"].ToString() + "'");
                                if (dRow.Count() > 0 && teamTable.Columns.Contains(e.Column.Caption))
                                {
                                    dRow[0][e.Column.Caption] = e.ProposedValue;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createchatlist chatColleagueMasterList_ColumnChanged::" + ex.Message);
            }
        }


        /// <summary>
        /// Toggles to the People panel. On first show, or after SetOffilineToPeopleTable cleared
        /// it, it builds peopleTable as a schema-only Clone of the master list plus imported
        /// OneToOne/Outlook rows, binds it and applies the stored filter and sort. If the panel is
        /// already visible, it switches to Team instead. Grid_ExpanderTeam calls back here when
        /// People is hidden, so the two handlers form the toggle between them.
        /// </summary>
        private void Grid_ExpanderPeople(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (ExpanderPeople.Visibility != Visibility.Visible)
                {
                    // Visibility is set before the possible call to Grid_ExpanderTeam below. That
                    // call then sees People as visible and does not call back here.
                    ExpanderPeople.Visibility = Visibility.Visible;
                    EnablePeopleTabAnimation();
                    if (peopleTable == null && chatColleagueMasterList != null)
                    {
                        // Clone copies the columns and constraints but no rows; the rows come from
                        // ImportRow.
                        peopleTable = chatColleagueMasterList.Clone();

                        DataRow[] dRows = chatColleagueMasterList.Select("chatType = '" + ((int)eNetworkContactsType.OneToOne).ToString() + "' or chatType = '" + ((int)eNetworkContactsType.Outlook).ToString() + "'");
                        for (int i = 0; i < dRows.Length; i++)
                        {
                            peopleTable.ImportRow(dRows[i]);

                        }
                        // Binding DefaultView means the filter and sort set next apply directly to
                        // what the list shows.
                        colleagueListView_People.ItemsSource = peopleTable.DefaultView;

                        //for filter
                        SetRowFilterToDataRowView(GetRowFilterToDataRowView());

                        //for sorting
                        SetSortFilterToDataRowView(GetSortFilterToDataRowView(), false);

                        //if people table is blank showing team tab
                        if (peopleTable != null && peopleTable.Rows.Count == 0)
                        {
                            // With no people rows, the Team panel is opened. Because
                            // ExpanderPeople is already visible, Grid_ExpanderTeam takes its first
                            // branch and does not call back.
                            Grid_ExpanderTeam(null, null);
                        }
                    }
                    else
                    {
                        colleagueListView_People.ItemsSource = peopleTable.DefaultView;
                    }
                }
                else
                {
                    Grid_ExpanderTeam(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Grid_ExpanderPeople " + ex.Message.ToString(), LoggingLevel.ErrorLevel);
            }
        }

        /// <summary>
        /// Switches from People to Team: it starts the People collapse animation, shows the Team
        /// expander, and on first use builds teamTable from the master list's GroupChat rows. If
        /// People is not visible, it calls Grid_ExpanderPeople instead.
        /// </summary>
        private void Grid_ExpanderTeam(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (ExpanderPeople.Visibility == Visibility.Visible)
                {
                    // The animation only shrinks People's height for 150 ms; the Visibility of
                    // ExpanderPeople is not changed in this method.
                    DisablePeopleTabAnimation();
                    ExpanderTeam.Visibility = Visibility.Visible;

                    if (teamTable == null && chatColleagueMasterList != null)
                    {
                        teamTable = chatColleagueMasterList.Clone();

                        // Only GroupChat rows are loaded here, while
                        // chatColleagueMasterList_RowChanged later adds rows of any other
                        // non-people chatType too.
                        DataRow[] dRowsTeam = chatColleagueMasterList.Select("chatType = '" + ((int)eNetworkContactsType.GroupChat).ToString() + "'");
                        for (int i = 0; i < dRowsTeam.Length; i++)
                        {
                            teamTable.ImportRow(dRowsTeam[i]);
                        }
                        colleagueListView_Team.ItemsSource = teamTable.DefaultView;

                        //for sorting
                        if (MainFrameControl.chatSortType == 0 && teamTable != null)
                        {
                            string sortByteam = GetSortFilterToDataRowView();
                            if (sortByteam != String.Empty)
                            {
                                teamTable.DefaultView.Sort = sortByteam;
                            }
                        }
                    }
                    else
                    {
                        colleagueListView_Team.ItemsSource = teamTable.DefaultView;
                    }
                }
                else
                {
                    Grid_ExpanderPeople(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Grid_ExpanderTeam " + ex.Message.ToString(), LoggingLevel.ErrorLevel);
            }
        }


        /// <summary>
        /// Animates ExpanderPeople's Height from its current value to 0 over 150 ms and then calls
        /// myStoryboard_Completed. A new storyboard and handler are created on each call.
        /// </summary>
        public void DisablePeopleTabAnimation()
        {
            try
            {
                // Panels at 10 pixels or less are not animated, and in that case
                // myStoryboard_Completed is not raised.
                if (ExpanderPeople.ActualHeight > 10)
                {
                    DoubleAnimation anim = new DoubleAnimation();
                    anim.From = ExpanderPeople.ActualHeight;
                    anim.To = 0;
                    anim.Duration = new Duration(TimeSpan.FromMilliseconds(150));
                    // FillBehavior.Stop drops the animated value when the 150 ms end, so Height
                    // goes back to its set value (e.g. the one from UserControl_SizeChanged).
                    anim.FillBehavior = FillBehavior.Stop;

                    // The target name is resolved when Begin is called with ExpanderPeople as the
                    // containing element.
                    Storyboard.SetTargetName(anim, "ExpanderPeople");
                    Storyboard.SetTargetProperty(anim, new PropertyPath(FrameworkElement.HeightProperty));

                    Storyboard strStoryBoard = new Storyboard();
                    strStoryBoard.Children.Add(anim);
                    strStoryBoard.Completed += new EventHandler(myStoryboard_Completed);

                    strStoryBoard.Begin(ExpanderPeople);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DisablePeopleTabAnimation " + ex.Message.ToString(), LoggingLevel.ErrorLevel);
            }

        }
    }
}
