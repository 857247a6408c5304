/*
 * Builds the chat sidebar's master table of colleagues, teams and ad hoc group conversations from
 * three server responses that are chained one after another. OnFollowerListFetched creates fresh
 * tables and fills them with one-to-one "chat" rows, then requests the team list.
 * OnTeamGroupListFetched appends "groupchat" team rows and requests the online colleague list.
 * onAdhocListFetched appends ad hoc conversations, rebinds the list views, refreshes presence,
 * starts a team fetch and clears the first-launch flag. Each step reads and replaces the shared
 * ldsColleaguesList and appends to chatColleagueMasterList, which only the first step creates, so
 * the steps must run in this order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.IO;
using System.Threading;

using System.Windows.Interop;


using System.Diagnostics;

using System.Net.NetworkInformation;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Media.Effects;

using DorteVan.Data;

namespace DorteVan
{
    #region Colleague's List

    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl, IDisposable
    {
        #region Variable declaration

        private System.Timers.Timer _errorDisplayTimer;
        private DataView dv_master;
        /// <summary>
        /// Both public events store their subscribers in private delegate fields through explicit
        /// add and remove accessors, so code in this class can inspect or invoke aij and aik
        /// directly.
        /// </summary>
        public event CustomChatTeamCompletedHandler CustomChatTeamCompleted { add { aij += value; } remove { aij -= value; } }
        public event OutlookContactsCompletedHandler OutlookContactsCompleted { add { aik += value; } remove { aik -= value; } }
        private CustomChatTeamCompletedHandler aij;
        private OutlookContactsCompletedHandler aik;
        private ColleaguesListFetched ail;
        public bool autoFetchContact_Google = true;
        public bool autoFetchContact_Linkedin = true;
        public bool autoFetchContact_Outlook = false;
        public bool fetchOutlookContactsFromInviteScreen;
        public DispatcherTimer DelayFetchOutlookContactTimer;
        public string lastfetchlinkedincontacts = string.Empty;
        public string lastGooglefetchcontacttime = string.Empty;
        public string IsGoogleContactsZero = string.Empty;
        public string IsLinkedinContactsZero = string.Empty;
        public DataTable LinkedinContatctTable;
        public int OtherGroupGoogleContatsCount;
        public int OtherGroupLinkedinContatsCount;
        public int SameGroupGoogleContatsCount;
        public int SameGroupLinkedinContatsCount;
        private Thread GoogleImagethread;
        private Thread LinkedinImagethread;

        private System.Windows.Point MoussePos;

        public DataTable GoogleContatctTable;
        /// <summary>
        /// Holds the data set parsed from the most recent server response; each of the three list
        /// handlers replaces it, and the later two clear and dispose the previous one first.
        /// </summary>
        private DataSet ldsColleaguesList;
        /// <summary>
        /// Scratch rows shared by the list handlers; each loop pass overwrites them with new rows
        /// before filling and adding them.
        /// </summary>
        private DataRow ldrDataRow = null;
        private DataRow ldrTempDataRow = null;

        private DataRow ldrTemplevel_badgesDataRow = null;
        private MainFrame mobjMainFrameControl;
        private ConversationData ALLOFUS = null;
        /// <summary>
        /// Parallel table of id, conversation type and remote photo URL for every row added to the
        /// master list, while the master row itself shows a packaged default image.
        /// </summary>
        public DataTable refresh_previewURL_dataTable;
        /// <summary>
        /// Receives a row only for users whose badge image has no local copy yet, keeping its
        /// remote image URL and level number.
        /// </summary>
        private DataTable level_badges_image_DataTable;
        private Thread levelbadgesThread;
        private DataTable level_badges_image_searchDataTable;
        private DataTable refresh_previewURL_SearchdataTable;

        private Microsoft.Office.Interop.Outlook.Application outlookObj;
        private Microsoft.Office.Interop.Outlook.MAPIFolder Folder_Contacts;
        private Microsoft.Office.Interop.Outlook.MAPIFolder folderSuggestedContacts;
        private Microsoft.Office.Interop.Outlook.Items OutlookItems;

        /// <summary>
        /// Set to true in onAdhocListFetched just before the list views are rebound.
        /// </summary>
        private bool IsDatacontextchangedflag;
        /// <summary>
        /// Invoked with this control and an empty string once the ad hoc response has been parsed,
        /// before its conversations are added.
        /// </summary>
        private ColleaguesListFetched colleaguesListFetchedHandler;
        private bool bflag1;
        private bool bflag2;
        public static bool IsFetchStarted;
        private bool openPopup;
        private DataTable teamTable;
        private DataTable peopleTable;
        public SeldaTra.ResourceBundle resBundle = SeldaTra.ResourceBundle.GetInstance();

        #endregion Variable declaration

        #region delegates


        #endregion delegates
        #region Thread Variables
        private Thread lthrCreateChatListThread;
        private Thread UpdateImageThumbnailThread;
        private Thread lthrThread;
        private Thread lthrSearchThread;
        private Thread whtsnewThread;
        private Thread outlookContactThread;
        #endregion

        #region Delegates Declaration


        #endregion

        /// <summary>
        /// Initializes the XAML content and then attaches this control's own handler to
        /// OutlookContactsCompleted.
        /// </summary>
        public UC_ChatColleaguesList()
        {
            InitializeComponent();

            //To subscribe with this event, as it is subscribed with MainFrame earlier
            OutlookContactsCompletedHandler outlookContactsHandler = UC_ChatColleaguesList_OutlookContactsCompleted;
            // Subscribes only when aik does not already hold this handler; delegate equality
            // compares target and method, so a repeated construction path cannot attach the same
            // handler twice.
            if (aik == null ||
                !aik.GetInvocationList().Contains(outlookContactsHandler))
            {
                OutlookContactsCompleted += outlookContactsHandler;
            }
        }

        #region custom

        #region colleagulist

        /// <summary>
        /// Sets the People and Team header captions from one string split on '&amp;', for example
        /// "People &amp; Teams" gives "People" and "Teams".
        /// </summary>
        internal void UpdateString(string lable)
        {
            try
            {
                var lstr = lable.Split('&');
                // With a single part (no '&') both captions fall back to the fixed defaults; with
                // three or more parts only the first two are used.
                if (lstr.Length > 1)
                {
                    txtPeople.Text = lstr[0].Trim();
                    txtTeam.Text = lstr[1].Trim();
                }
                else
                {
                    txtPeople.Text = "Colleagues";
                    txtTeam.Text = "Teams";
                }
            }
            catch (Exception receivedMessageEx)
            {
                SeldaTra.Helper.WriteToLogFile("InitString" + receivedMessageEx.Message.ToString(),
                    SeldaTra.LoggingLevel.Error);
            }
        }

        #endregion

        #endregion custom

        #region Destructor

        /// <summary>
        /// Runs Dispose when the garbage collector finalizes the control, which happens on the
        /// finalizer thread rather than the UI thread.
        /// </summary>
        ~UC_ChatColleaguesList()
        {
            Dispose();
        }

        #endregion Destructor

        #region methods

        #region Odata_Outlook

        /// <summary>
        ///     Description: To get the contact image
        /// </summary>
        /// <param name="contact"></param>
        /// <returns></returns>
        public static string GetContactPicturePath(Microsoft.Office.Interop.Outlook.ContactItem contact, string path)
        {
            string strFilePath = "";
            // Makes sure the given folder exists before any attachment is saved.
            if (Directory.Exists(path) == false)
            {
                Directory.CreateDirectory(path);
            }

            if (contact.HasPicture)
            {
                // Every attachment is examined, so when several match, the path from the last one
                // wins.
                foreach (Microsoft.Office.Interop.Outlook.Attachment attachment in contact.Attachments)
                {
                    try
                    {
                        // Only the attachment with this exact display name is treated as the
                        // contact picture.
                        if (attachment.DisplayName == "ContactPicture.jpg")
                        {
                            try
                            {
                                // Create the file path
                                strFilePath = Path.GetDirectoryName(path) + "\\Contact_" + contact.EntryID + ".png";

                                // An existing file is reused as is, so a picture is saved once per
                                // EntryID and later changes are not written.
                                if (File.Exists(strFilePath) == false)
                                {
                                    attachment.SaveAsFile(strFilePath);
                                }
                            }
                            catch
                            {
                                strFilePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            }
                        }
                    }
                    catch (Exception)
                    {
                        strFilePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                    }
                }
            }
            return strFilePath;
        }

        #endregion

        #region Level_Badges
        /// <summary>
        /// Adds the level image and numeric level columns to the given table and returns that same
        /// table; calling it twice on one table throws because the column names already exist.
        /// </summary>
        private DataTable Initialize_level_badges_imageDataTable(DataTable table)
        {
            DataColumn dataColumn = new DataColumn("current_level_img", typeof(string));
            table.Columns.Add(dataColumn);

            dataColumn = new DataColumn("current_level_int", typeof(Int16));
            table.Columns.Add(dataColumn);

            return table;
        }
        #endregion
        #endregion methods

        #region Events

        #region Create Chat

        /// <summary>
        /// First handler of the chain; rebuilds the master list from the followers response, then
        /// requests the team list so OnTeamGroupListFetched continues the build.
        /// </summary>
        public void OnFollowerListFetched(object sender)
        {
            SoldaFen pobjSoldaFen = (SoldaFen)sender;
            // Detaches itself from the connector that raised the event so the same response cannot
            // run this handler again.
            pobjSoldaFen.mobjConnector.FollowerListResponseEvent -= OnFollowerListFetched;
            FenroDorJsonConnector objMangoConnectorJson = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            string lstrFilesJSON = pobjSoldaFen.requestData.strResponse;
            MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

            // Everything from the previous build is discarded here, so every later handler in the
            // chain appends to these new tables only.
            ldsColleaguesList = null;
            dv_master = null;
            chatColleagueMasterList = new DataTable();
            Changes_People_Team_Table();
            refresh_previewURL_dataTable = new DataTable();
            level_badges_image_DataTable = new DataTable();
            // The master and preview tables go through the same initializer so that both accept
            // the chatColleagueID, chatconversation_type and chatPhoto columns written below.
            chatColleagueMasterList = InitializeDatatable_listview(chatColleagueMasterList);
            refresh_previewURL_dataTable = InitializeDatatable_listview(refresh_previewURL_dataTable);
            level_badges_image_DataTable = Initialize_level_badges_imageDataTable(level_badges_image_DataTable);

            // Runs synchronously on the UI thread so both list views are unbound before their
            // source table is filled from this worker thread; on an empty response they stay
            // bound.
            this.Dispatcher.Invoke(new MainFrame.UpdateDelegate
                (() =>
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(lstrFilesJSON))
                        {
                            colleagueListView_People.DataContext = null;
                            colleagueListView_Team.DataContext = null;
                        }
                    }
                    catch (Exception receivedMessageEx)
                    {
                        SeldaTra.Helper.WriteToLogFile("createChatList" + receivedMessageEx.Message.ToString(),
                            SeldaTra.LoggingLevel.Error);
                    }
                }));

            if (!string.IsNullOrEmpty(lstrFilesJSON))
            {
                ldsColleaguesList = objMangoConnectorJson.GetDataSetFromJSON(lstrFilesJSON);
                // A response without a "users" table marks the account as having zero followers;
                // an empty response leaves that flag unchanged.
                if (ldsColleaguesList.Tables["users"] != null)
                {
                    MainFrameControl.isZeroFollowers = false;
                    var ldtDataTable = ldsColleaguesList.Tables["users"];
                    for (int lintCount = 0; lintCount < ldtDataTable.Rows.Count; lintCount++)
                    {
                        // Stops building as soon as SeldaTra.Constants.loggedInState reads 0,
                        // keeping the rows added so far.
                        if (SeldaTra.Constants.loggedInState == 0)
                        {
                            break;
                        }
                        var id = ldtDataTable.Rows[lintCount]["id"].ToString();
                        // Skips an id already present as a "chat" row; for id 42 the filter is
                        // "chatColleagueID='42' and chatconversation_type='chat'", so a duplicate
                        // user in the response yields one row.
                        if (chatColleagueMasterList.Select("chatColleagueID='" + id +
                                                           "' and chatconversation_type='chat'").Length !=
                            0)
                        {
                            // application is already added, skip the sending again.
                            continue;
                        }
                        ldrDataRow = chatColleagueMasterList.NewRow();
                        ldrTempDataRow = refresh_previewURL_dataTable.NewRow();
                        ldrTemplevel_badgesDataRow = level_badges_image_DataTable.NewRow();
                        ldrDataRow["chatconversation_type"] = "chat";
                        ldrDataRow["chatColleagueID"] = ldtDataTable.Rows[lintCount]["id"];
                        ldrTempDataRow["chatColleagueID"] = ldtDataTable.Rows[lintCount]["id"];
                        ldrTempDataRow["chatconversation_type"] = "chat";
                        ldrDataRow["chatEmailID"] = ldtDataTable.Rows[lintCount]["email"];
                        ldrDataRow["conv_sub_type"] = "FOLLOWERSUSER";

                        //for SFO Search
                        ldrDataRow["NetworkContactsType"] = 0;

                        string chatScreennameForProfilePic = string.Empty;
                        string chatInitFromScreenName = string.Empty;
                        if (ldtDataTable.Rows[lintCount]["name"] != null)
                        {
                            // The name is URL-unescaped before the special-character helper runs,
                            // so "Ann%20Lee" becomes "Ann Lee".
                            chatScreennameForProfilePic =
                                SeldaTra.Helper.GetSpecialCharactersFromString(
                                    Uri.UnescapeDataString(Convert.ToString(ldtDataTable.Rows[lintCount]["name"])));
                            ldrDataRow[
                                "chatScreenname"] =
                                chatScreennameForProfilePic;
                        }

                        //set base64 profile picture background or placeholder
                        setImageOrProfilePlaceHolderRow(ldtDataTable, ldrDataRow, lintCount, chatScreennameForProfilePic,
                            "chat");

                        //custom-status text

                        var presenceStatusStr = ldtDataTable.Rows[lintCount]["presence_string"].ToString();
                        //if presene string is empty consider it as offline
                        if (presenceStatusStr == string.Empty)
                        {
                            presenceStatusStr = "Offline";
                        }

                        // The custom status wins only when its column exists and the value is
                        // neither null, DBNull nor empty; otherwise the presence text (at least
                        // "Offline") is shown instead.
                        if (ldtDataTable.Columns.Contains("custom_status"))
                        {
                            if (ldtDataTable.Rows[lintCount]["custom_status"] != null &&
                                ldtDataTable.Rows[lintCount]["custom_status"] != DBNull.Value &&
                                (string)ldtDataTable.Rows[lintCount]["custom_status"] != string.Empty)
                            {
                                ldrDataRow["customStatusText"] =
                                    SeldaTra.Helper.GetSpecialCharactersFromString(
                                        Uri.UnescapeDataString(
                                            Convert.ToString(ldtDataTable.Rows[lintCount]["custom_status"])));
                            }
                            else
                            {
                                ldrDataRow["customStatusText"] = presenceStatusStr;
                            }
                        }
                        else
                        {
                            ldrDataRow["customStatusText"] = presenceStatusStr;
                        }

                        // The status line's visibility is stored as a string and follows the
                        // MainFrame's custom status flag for every row.
                        if (MainFrameControl.customStatusFlag)
                        {
                            ldrDataRow["customStatusTextVisibility"] = "Visible";
                        }
                        else
                        {
                            ldrDataRow["customStatusTextVisibility"] = "Collapsed";
                        }

                        if (ldtDataTable.Columns.Contains("active_at"))
                        {
                            ldrDataRow["active_at"] = ldtDataTable.Rows[lintCount]["active_at"];
                        }

                        // The row displays the packaged default picture; the real image URL goes
                        // into the preview row and chatWebURL.
                        ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";

                        ldrTempDataRow["chatPhoto"] = ldtDataTable.Rows[lintCount]["image_url"];

                        ldrDataRow["chatWebURL"] = ldtDataTable.Rows[lintCount]["image_url"];
                        ldrDataRow["chatPresence"] = ldtDataTable.Rows[lintCount]["presence_option_id"];
                        ldrDataRow["chatPresenceString"] = presenceStatusStr;

                        setPresenceVisibilityRow(presenceStatusStr, ldrDataRow);

                        if (ldtDataTable.Columns.Contains("conversation_id"))
                        {
                            ldrDataRow["chatconversation_id"] = ldtDataTable.Rows[lintCount]["conversation_id"];
                        }
                        ldrDataRow["muteVisibility"] = "Collapsed";

                        // Scans every badge row for this user's users_id; for a level of 3 the row
                        // gets "Level 3" and current_level_int 3.
                        var level_badges = ldsColleaguesList.Tables["level_badges"];
                        if (level_badges != null)
                        {
                            for (int i = 0; i < level_badges.Rows.Count; i++)
                            {
                                if (ldtDataTable.Rows[lintCount]["users_id"].ToString() ==
                                    level_badges.Rows[i]["users_id"].ToString())
                                {
                                    ldrDataRow["current_level"] = string.Format("Level {0}",
                                        level_badges.Rows[i]["current_level"]);
                                    ldrDataRow["current_level_int"] =
                                        Convert.ToInt16(level_badges.Rows[i]["current_level"]);
                                    // Looks for a cached copy of the badge image under the data
                                    // folder's Temp\badges directory.
                                    string LocalLevel = getLocalLevelImage(level_badges.Rows[i]["current_level_img"].ToString());

                                    // Without a cached copy the row shows a packaged image and the
                                    // badge row keeps the remote URL and level; with a copy the
                                    // row points straight at the local file.
                                    if (string.IsNullOrEmpty(LocalLevel))
                                    {
                                        ldrDataRow[
                                            "current_level_img"] =
                                            "pack://application:,,,/Resources/UserControl/msg_read.png";
                                        ldrTemplevel_badgesDataRow[
                                        "current_level_img"] = level_badges.Rows[i]["current_level_img"];

                                        ldrTemplevel_badgesDataRow[
                                        "current_level_int"] = Convert.ToInt16(level_badges.Rows[i]["current_level"]);
                                    }
                                    else
                                    {
                                        ldrDataRow[
                                        "current_level_img"] = LocalLevel;
                                    }
                                    ldrDataRow["currentBadgeVisibility"] = Visibility.Visible.ToString();
                                }
                            }
                        }

                        SeldaTra.Helper.WriteToLogFileForLock("Waiting For Lock to Acquire createChatList chatColleagueMasterList", SeldaTra.LoggingLevel.Debug);
                        // Appends under a lock on the master table; a failed add is logged and the
                        // loop goes on to the next user.
                        lock (chatColleagueMasterList)
                        {
                            try
                            {
                                SeldaTra.Helper.WriteToLogFileForLock("Lock  createChatList chatColleagueMasterList", SeldaTra.LoggingLevel.Debug);
                                chatColleagueMasterList.Rows.Add(ldrDataRow);
                            }
                            catch (Exception ex)
                            {
                                SeldaTra.Helper.WriteToLogFile("createchatlist chatColleagueMasterList.Rows.Add Lock::" + ex.Message, SeldaTra.LoggingLevel.Error);
                            }
                            finally
                            {
                                SeldaTra.Helper.WriteToLogFileForLock("Released Lock  createChatList chatColleagueMasterList", SeldaTra.LoggingLevel.Debug);
                            }
                        }
                        refresh_previewURL_dataTable.Rows.Add(ldrTempDataRow);
                        // The badge row is kept only when it received a level, which happens only
                        // when no cached image exists; otherwise its level is DBNull, whose text
                        // is empty, and the row is dropped.
                        if (ldrTemplevel_badgesDataRow["current_level_int"].ToString() != "0" &&
                            !string.IsNullOrEmpty(ldrTemplevel_badgesDataRow["current_level_int"].ToString()))
                        {
                            //adding on the level if the badge id is not 0
                            level_badges_image_DataTable.Rows.Add(ldrTemplevel_badgesDataRow);
                        }
                    }
                }
                else
                {
                    MainFrameControl.isZeroFollowers = true;
                }

            }

            // Subscribes the next handler before sending the team request so its response reaches
            // OnTeamGroupListFetched.
            objMangoConnectorJson.TeamGroupListResponseEvent += OnTeamGroupListFetched;
            lstrFilesJSON = objMangoConnectorJson.getTeamGroupList();
            pobjSoldaFen.nullifySoldaFenDataObject(pobjSoldaFen);
        }

        private string getLocalLevelImage(string strURL)
        {
            string strBadgesPath = (SeldaTra.Helper.GetFenroDorDataPath()) + "\\Temp\\badges";
            if (!Directory.Exists(strBadgesPath))
            {
                // Creates the badge folder on first use so later cached badge images have a place
                // to go.
                Directory.CreateDirectory(strBadgesPath);
            }
            string strImagePath = string.Format("{0}\\{1}", strBadgesPath, Path.GetFileName(strURL));
            if (File.Exists(strImagePath))
            {
                return strImagePath;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Second handler of the chain; appends team conversations to the master list built by
        /// OnFollowerListFetched, then requests the online colleague list for onAdhocListFetched.
        /// </summary>
        public void OnTeamGroupListFetched(object sender)
        {
            SoldaFen pobjSoldaFen = (SoldaFen)sender;
            pobjSoldaFen.mobjConnector.TeamGroupListResponseEvent -= OnTeamGroupListFetched;
            FenroDorJsonConnector objMangoConnectorJson = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            string lstrFilesJSON = pobjSoldaFen.requestData.strResponse;

            // Releases the followers data set before it is replaced with the teams response.
            if (ldsColleaguesList != null)
            {
                ldsColleaguesList.Clear();
                ldsColleaguesList.Dispose();
                ldsColleaguesList = null;
            }
            ldrDataRow = null;

            if (!string.IsNullOrEmpty(lstrFilesJSON))
            {
                ldsColleaguesList = objMangoConnectorJson.GetDataSetFromJSON(lstrFilesJSON);

                if (ldsColleaguesList.Tables["teams"] != null)
                {
                    var ldtDataTable = ldsColleaguesList.Tables["teams"];
                    // Teams in state 'R' are removed before the loop; Select returns an array, so
                    // removing rows while iterating it does not disturb the enumeration.
                    var rowremoveindexcount = ldtDataTable.Select("[state] = 'R'");
                    foreach (var row in rowremoveindexcount)
                    {
                        ldtDataTable.Rows.Remove(row);
                    }
                    for (int lintCount = 0; lintCount < ldtDataTable.Rows.Count; lintCount++)
                    {
                        if (SeldaTra.Constants.loggedInState == 0 &&
                            chatColleagueMasterList != null)
                        {
                            break;
                        }
                        var id = ldtDataTable.Rows[lintCount]["id"].ToString();
                        // A team is added only when no "groupchat" row with its id exists yet; the
                        // team id also becomes the conversation id.
                        if (chatColleagueMasterList.Select("chatColleagueID='" + id + "' and chatconversation_type='groupchat'").Length ==
                            0)
                        {
                            ldrDataRow = chatColleagueMasterList.NewRow();
                            ldrTempDataRow = refresh_previewURL_dataTable.NewRow();
                            ldrDataRow["chatconversation_id"] = id;
                            ldrDataRow["creator_id"] = ldtDataTable.Rows[lintCount]["creator_id"].ToString();
                            ldrDataRow["chatconversation_type"] = "groupchat";
                            ldrDataRow["chatColleagueID"] = ldtDataTable.Rows[lintCount]["id"];
                            ldrDataRow["conv_sub_type"] = ldtDataTable.Rows[lintCount]["conv_sub_type"];
                            ldrTempDataRow["chatColleagueID"] = ldtDataTable.Rows[lintCount]["id"];
                            ldrTempDataRow["chatconversation_type"] = "groupchat";

                            //for sfo Search
                            ldrDataRow["NetworkContactsType"] = 0;

                            string chatScreennameForProfilePic = string.Empty;
                            string chatInitFromScreenName = string.Empty;
                            if (ldtDataTable.Rows[lintCount]["name"] != null)
                            {
                                chatScreennameForProfilePic =
                                    SeldaTra.Helper.GetSpecialCharactersFromString(
                                        Uri.UnescapeDataString(Convert.ToString(ldtDataTable.Rows[lintCount]["name"])));
                                ldrDataRow[
                                    "chatScreenname"] =
                                    chatScreennameForProfilePic;
                            }

                            //set base64 profile picture background or placeholder
                            setImageOrProfilePlaceHolderRow(ldtDataTable, ldrDataRow, lintCount, chatScreennameForProfilePic,
                                "groupchat");

                            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";

                            ldrTempDataRow["chatPhoto"] = ldtDataTable.Rows[lintCount]["image_url"];

                            ldrDataRow["chatWebURL"] = ldtDataTable.Rows[lintCount]["image_url"];
                            setGroupPresenceIconVisibility(ldrDataRow);

                            // Responses without a guest column mark the team as having no guest
                            // users.
                            if (ldtDataTable.Columns.Contains("has_guest_users"))
                            {
                                ldrDataRow["has_guest_users"] = ldtDataTable.Rows[lintCount]["has_guest_users"];
                            }
                            else
                            {
                                ldrDataRow["has_guest_users"] = "false";
                            }

                            SeldaTra.Helper.WriteToLogFileForLock("Waiting For Lock to Acquire createChatList group chatColleagueMasterList", SeldaTra.LoggingLevel.Debug);
                            // Same locked append as for followers; an add failure is logged and
                            // the preview row is still added below.
                            lock (chatColleagueMasterList)
                            {
                                try
                                {
                                    SeldaTra.Helper.WriteToLogFileForLock("Lock  createChatList group chatColleagueMasterList", SeldaTra.LoggingLevel.Debug);
                                    chatColleagueMasterList.Rows.Add(ldrDataRow);
                                }
                                catch (Exception ex)
                                {
                                    SeldaTra.Helper.WriteToLogFile("createchatlist group chatColleagueMasterList.Rows.Add Lock::" + ex.Message, SeldaTra.LoggingLevel.Error);
                                }
                                finally
                                {
                                    SeldaTra.Helper.WriteToLogFileForLock("Released Lock  createChatList group chatColleagueMasterList", SeldaTra.LoggingLevel.Debug);
                                }
                            }
                            refresh_previewURL_dataTable.Rows.Add(ldrTempDataRow);
                        }
                    }
                }
            }

            // Chains to the ad hoc conversation step; the online colleague request's response
            // reaches onAdhocListFetched.
            objMangoConnectorJson.AdhocListResponseEvent += onAdhocListFetched;
            lstrFilesJSON = objMangoConnectorJson.getOnlineColleaguesListForOfficeChat();
            pobjSoldaFen.nullifySoldaFenDataObject(pobjSoldaFen);
        }

        /// <summary>
        /// Last handler of the chain; validates the response, appends ad hoc conversations, rebinds
        /// the list views and starts follow-up work.
        /// </summary>
        public void onAdhocListFetched(object sender)
        {
            SoldaFen pobjSoldaFen = (SoldaFen)sender;
            pobjSoldaFen.mobjConnector.AdhocListResponseEvent -= onAdhocListFetched;
            FenroDorJsonConnector objMangoConnectorJson = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            string lstrFilesJSON = pobjSoldaFen.requestData.strResponse;

            // The null test comes first so ToLower never runs on a null response; the two network
            // error texts match in any letter case.
            if (lstrFilesJSON == null ||
                lstrFilesJSON.ToLower().Contains("no connection could be made because the target machine actively refused it") ||
                lstrFilesJSON.ToLower().Contains("the remote name could not be resolved") ||
                (pobjSoldaFen.requestData != null && pobjSoldaFen.requestData.strServerError == "SERVERTIMEOUT"))
            {
                SeldaTra.Helper.WriteToLogFile(
                    "createChatList calling ShowRequestProcessingError 7= " + pobjSoldaFen.mobjConnector.serverError,
                    SeldaTra.LoggingLevel.Error, null, false);

                // On a connection or timeout error the error display is shown and the method
                // returns before rebinding, so the views keep the DataContext cleared by the first
                // handler.
                ShowRequestProcessingError(true);

                return;
            }

            if (ldsColleaguesList != null)
            {
                ldsColleaguesList.Clear();
                ldsColleaguesList.Dispose();
            }
            ldsColleaguesList = null;
            ldrDataRow = null;

            if (!string.IsNullOrEmpty(lstrFilesJSON))
            {
                ldsColleaguesList = objMangoConnectorJson.GetDataSetFromJSON(lstrFilesJSON);
                if (ldsColleaguesList.Tables["users"] != null)
                {
                    // A copy of the users table is kept for mentions so clearing ldsColleaguesList
                    // later does not empty it.
                    ColleaguesTableForMentions = ldsColleaguesList.Tables["users"].Copy();
                }
                if (colleaguesListFetchedHandler != null)
                {
                    colleaguesListFetchedHandler(this, "");
                }
                if (ldsColleaguesList.Tables["conversations"] != null)
                {
                    MainFrameControl.isZeroFollowers = false;
                    var ldtDataTable = ldsColleaguesList.Tables["conversations"];
                    for (int lintCount = 0; lintCount < ldtDataTable.Rows.Count; lintCount++)
                    {
                        if (SeldaTra.Constants.loggedInState == 0)
                        {
                            break;
                        }
                        var id = ldtDataTable.Rows[lintCount]["id"].ToString();
                        bool isAdhocAvailable = false;
                        // Ad hoc conversations share the "groupchat" type with teams, so one whose
                        // id already exists as a team row is skipped.
                        if (chatColleagueMasterList != null && chatColleagueMasterList.Select("chatColleagueID='" +
                                                           id + "' and chatconversation_type='groupchat'").Length == 0)
                        {
                            isAdhocAvailable = true;
                        }
                        if (isAdhocAvailable)
                        {
                            ldrDataRow = chatColleagueMasterList.NewRow();
                            ldrTempDataRow = refresh_previewURL_dataTable.NewRow();

                            ldrDataRow["creator_id"] = ldtDataTable.Rows[lintCount]["creator_id"].ToString();
                            ldrDataRow["chatconversation_type"] = "groupchat";
                            ldrDataRow["chatColleagueID"] = id;
                            ldrDataRow["chatconversation_id"] = id;
                            // Ad hoc rows carry the fixed sub type "ADHOC", the default group
                            // picture and the server's "photo" column as their image URL.
                            ldrDataRow["conv_sub_type"] = "ADHOC";

                            ldrTempDataRow["chatColleagueID"] = id;

                            //for SFO search
                            ldrDataRow["NetworkContactsType"] = 0;

                            string chatScreennameForProfilePic = string.Empty;
                            string chatInitFromScreenName = string.Empty;
                            if (ldtDataTable.Rows[lintCount]["name"] != null)
                            {
                                chatScreennameForProfilePic =
                                    SeldaTra.Helper.GetSpecialCharactersFromString(
                                        Uri.UnescapeDataString(Convert.ToString(ldtDataTable.Rows[lintCount]["name"])));
                                ldrDataRow["chatScreenname"] = chatScreennameForProfilePic;
                            }

                            //set base64 profile picture background or placeholder
                            setImageOrProfilePlaceHolderRow(ldtDataTable, ldrDataRow, lintCount, chatScreennameForProfilePic,
                                 "groupchat");

                            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultgroup.png";
                            ldrTempDataRow["chatPhoto"] = ldtDataTable.Rows[lintCount]["photo"];

                            ldrDataRow["chatWebURL"] = ldtDataTable.Rows[lintCount]["photo"];
                            ldrTempDataRow["chatconversation_type"] = "groupchat";

                            setGroupPresenceIconVisibility(ldrDataRow);

                            if (ldtDataTable.Columns.Contains("has_guest_users"))
                            {
                                ldrDataRow["has_guest_users"] = ldtDataTable.Rows[lintCount]["has_guest_users"];
                            }
                            else
                            {
                                ldrDataRow["has_guest_users"] = "false";
                            }

                            // Mute data is copied only when both columns exist; if is_muted exists
                            // without mute_end_time the row's is_muted stays DBNull, its text is
                            // empty, and the row is not shown as muted.
                            if (ldtDataTable.Columns.Contains("is_muted") && ldtDataTable.Columns.Contains("mute_end_time"))
                            {
                                ldrDataRow["is_muted"] = ldtDataTable.Rows[lintCount]["is_muted"];
                                ldrDataRow["mute_end_time"] = ldtDataTable.Rows[lintCount]["mute_end_time"];
                            }
                            // Compares case-insensitively, so "True" and "true" both show the mute
                            // icon.
                            if (ldtDataTable.Columns.Contains("is_muted") && ldrDataRow["is_muted"].ToString().ToLower() == ("true"))
                            {
                                ldrDataRow["is_mute"] = "pack://application:,,,/Resources/UserControl/mute.png";
                                ldrDataRow["muteVisibility"] = "Visible";
                            }
                            SeldaTra.Helper.WriteToLogFileForLock("Waiting For Lock to Acquire createChatList adhoc chatColleagueMasterList", SeldaTra.LoggingLevel.Debug);
                            lock (chatColleagueMasterList)
                            {
                                try
                                {
                                    SeldaTra.Helper.WriteToLogFileForLock("Lock  createChatList adhoc chatColleagueMasterList", SeldaTra.LoggingLevel.Debug);
                                    chatColleagueMasterList.Rows.Add(ldrDataRow);
                                }
                                catch (Exception ex)
                                {
                                    SeldaTra.Helper.WriteToLogFile("createchatlist adhoc chatColleagueMasterList.Rows.Add Lock::" + ex.Message, SeldaTra.LoggingLevel.Error);
                                }
                                finally
                                {
                                    SeldaTra.Helper.WriteToLogFileForLock("Released Lock  createChatList adhoc chatColleagueMasterList", SeldaTra.LoggingLevel.Debug);
                                }
                            }
                            refresh_previewURL_dataTable.Rows.Add(ldrTempDataRow);
                        }


                    }
                }
            }
            // Rebinding is queued asynchronously on this control's dispatcher, so this worker
            // thread continues without waiting for the views.
            IsDatacontextchangedflag = true;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new UpdaterDelegateDatacontext(setDataContextToListView), false);

            // Presence in the chat tab is refreshed on the MainFrame's dispatcher only when that
            // tab exists.
            MainFrameControl.Dispatcher.BeginInvoke(
                new MainFrame.UpdateDelegate
                    (() =>
                    {
                        if (MainFrameControl.tabchatscreen != null)
                            MainFrameControl.tabchatscreen.RefreshPresenceStatus();
                    }));

            // Team fetching runs on a separate thread so it does not hold up this handler; its
            // exceptions are logged rather than thrown.
            Thread whtsnewThread = new Thread(() =>
            {
                try
                {
                    MainFrameControl.GetTeams("", false);
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("Mainframe.cs GetTeams();:- " + ex.Message.ToString(),
                        SeldaTra.LoggingLevel.Error);
                }
                return;
            });
            // The apartment state must be set before Start; the thread runs as STA.
            whtsnewThread.SetApartmentState(ApartmentState.STA);
            whtsnewThread.Start();

            pobjSoldaFen.nullifySoldaFenDataObject(pobjSoldaFen);


            // Cleared at the end of a completed chain; the error return above leaves it unchanged.
            MainFrameControl.firstTimeLaunch = false;
        }


        #endregion Create Chat

        #endregion Events

        #region Property declaration

        public bool blnshowColleaguesList { get; set; }

        public bool blnshowTeamList { get; set; }

        public bool blnshowOffline { get; set; }

        public bool blnshowAdhocConversationList { get; set; }

        public bool blnshowGoogleContacts { get; set; }

        public bool blnshowLinkedinContacts { get; set; }

        public bool blnshowOutlookContacts { get; set; }

        /// <summary>
        /// Every list handler uses this reference without a null check, so it must be set before
        /// any server response arrives.
        /// </summary>
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        public DataTable chatOutlookColleagueMasterList { get; set; }

        /// <summary>
        /// Created anew in OnFollowerListFetched and locked while rows are added, so readers on
        /// other threads can lock the same instance.
        /// </summary>
        public DataTable chatColleagueMasterList { get; set; }

        public DataTable chatColleagueList { get; set; }

        #endregion Property declaration
    }

    #endregion Colleague's List
}
