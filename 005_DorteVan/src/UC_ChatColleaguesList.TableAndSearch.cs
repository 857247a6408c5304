/*
 * Builds the column layout of the colleague list table, runs a colleague search against the
 * current site's JSON service and merges the users it returns into the search list, and writes
 * image URLs into existing rows. On its first run, searchColleague copies the master list's
 * default view into chatColleagueList. For each returned user whose email is not already listed,
 * it fills a row with the columns that InitializeDatatable_listview defines and adds it on the UI
 * thread. It also queues photo URLs and badge images in two side tables, which a background thread
 * then loads. State is shared through class fields: chatColleagueList, the two side tables, the
 * row fields, the search thread, and Constants.SEARCH_TEXTBOX_STRING, which holds the last search
 * text. UpdateImageToMasterList also marshals its row edits through the Dispatcher.
 */
using GalaSoft.MvvmLight.Messaging;
using DorteVan.Data;
using SeldaTra;
using System;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl
    {
        #region UpdateImageToLastMessage
        /// <summary>
        /// Updates the image to master list.
        /// </summary>
        /// <param name="datarowParam">The datarow param.</param>
        /// <param name="url">The URL.</param>
        public void UpdateImageToMasterList(DataRow[] datarowParam, string url)
        {
            // A null or empty array returns at once, with no dispatcher call.
            if (datarowParam != null && datarowParam.Length > 0)
            {
                // The edits are wrapped in a delegate so they run on the control's dispatcher
                // thread rather than on the caller's thread.
                UpdaterDelegate lupDelegate = delegate
                {
                    // Null entries in the array are skipped; every other row is updated.
                    foreach (DataRow ldrDataRow in datarowParam.Where(dataRow => (dataRow != null)))
                    {
                        // Each row has its own try, so a failure on one row, such as a missing
                        // column, is logged and the remaining rows are still updated.
                        try
                        {
                            // The photo URL is written whether or not the user has a default
                            // photo; only the two visibility columns depend on that flag.
                            ldrDataRow["chatPhoto"] = url;
                            // The flag is compared in upper case, so "false" and "False" both
                            // match. Any other value, including an empty cell, keeps the table
                            // defaults: image Collapsed and placeholder Visible.
                            if (ldrDataRow["has_default_photo"].ToString().ToUpper() == "FALSE")
                            {
                                ldrDataRow["gridProfileImageVisibility"] = "Visible";
                                ldrDataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("UpdateImageToMasterList" + url + "::" + ex.Message, LoggingLevel.Error);
                        }
                    }
                };
                // Invoke is synchronous, so the method returns only after every row has been
                // updated.
                this.Dispatcher.Invoke(lupDelegate);
            }
        }
        #endregion

        #region Initialize Colleague DataTable

        /// <summary>
        /// Initializes the datatable_listview.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        public DataTable InitializeDatatable_listview(DataTable table)
        {
            // Columns are added to the caller's table, and the same instance is returned. Column
            // names must be unique in a DataColumnCollection, so passing a table that already has
            // these columns throws DuplicateNameException.
            DataColumn column = new DataColumn("chatColleagueID", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("chatPhoto", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("chatScreenname", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("chatPresence", typeof(string));
            table.Columns.Add(column);
            // Columns without a DefaultValue, such as this int column, hold DBNull until a row
            // sets them.
            column = new DataColumn("chatPresenceType", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("chatPresenceString", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("chatPresenceImage", typeof(string));
            table.Columns.Add(column);
            // The visibility columns store Visibility names as text ("Visible" or "Collapsed"),
            // matching Visibility.Visible.ToString(), which searchColleague writes into
            // currentBadgeVisibility.
            column = new DataColumn("chatPresenceImageVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);
            column = new DataColumn("chatPresenceImageMobileVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);
            column = new DataColumn("chatPresenceImageTeamVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);
            column = new DataColumn("chatPresenceImageOutlookVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);
            column = new DataColumn("chatType", typeof(Int16));
            table.Columns.Add(column);
            column = new DataColumn("conv_sub_type", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("chatWebURL", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("has_guest_users", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("chatEmailID", typeof(string));
            table.Columns.Add(column);
            // By default a new row shows the colleague view grid and hides the same-domain and
            // other-domain grids; searchColleague also sets these three values explicitly.
            column = new DataColumn("gridColleagueViewVisibility", typeof(string));
            column.DefaultValue = "Visible";
            table.Columns.Add(column);
            column = new DataColumn("gridSameDomainColleaguesVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);
            column = new DataColumn("gridOtherDomainColleaguesVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            ////chatconversation_type may have feed/chat/group values
            column = new DataColumn("chatconversation_type", typeof(string));
            table.Columns.Add(column);

            //// Populated with the conversation id for chat conversations
            column = new DataColumn("chatconversation_id", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("creator_id", typeof(string));
            table.Columns.Add(column);

            //// Is Muted will have values 1: if the conversation is muted or 0: not muted
            column = new DataColumn("is_muted", typeof(string));
            table.Columns.Add(column);

            //// Muted icon should be visible only if the conversation is muted
            column = new DataColumn("muteVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            //// The datetime till which a conversation is muted
            column = new DataColumn("mute_end_time", typeof(string));
            table.Columns.Add(column);

            //// the major value that determines the behavior of muted conversation
            //// 1:indefinite or not muted, till date or 2: a specific time (till) or 3: periodically
            column = new DataColumn("is_mute", typeof(string));
            table.Columns.Add(column);

            // "Offline" here is the same fallback that searchColleague uses when a user's
            // presence_string is empty.
            column = new DataColumn("customStatusText", typeof(string));
            column.DefaultValue = "Offline";
            table.Columns.Add(column);

            column = new DataColumn("customStatusTextVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            
            table.Columns.Add(column);
            // 0 is also the value that searchColleague writes for search results.
            column = new DataColumn("NetworkContactsType", typeof(Int16));
            column.DefaultValue = 0;
            table.Columns.Add(column);

            // Image Collapsed and placeholder Visible is the starting state;
            // UpdateImageToMasterList swaps the two only when has_default_photo is "FALSE".
            column = new DataColumn("gridProfileImageVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);

            column = new DataColumn("gridProfilePlaceHolderVisibility", typeof(string));
            column.DefaultValue = "Visible";
            table.Columns.Add(column);

            column = new DataColumn("ProfileNameForPlaceholder", typeof(string));
            table.Columns.Add(column);

            // Default placeholder colour, held as a colour string.
            column = new DataColumn("gridProfilePlaceHolderColor", typeof(string));
            column.DefaultValue = "#FF5F5893";
            table.Columns.Add(column);

            ////If followed = 0, The conversation is a direct 1:1 with a non-follower, if followed = 1:conversation is with a follwed user
            column = new DataColumn("followed", typeof(string));
            // Rows count as followed ("1") unless a caller sets the value to "0".
            column.DefaultValue = "1";
            table.Columns.Add(column);

            //// HAS PROFILE PHOTO NOT AVAILABLE
            column = new DataColumn("has_default_photo", typeof(string));
            table.Columns.Add(column);

            //// LEVEL BADGES
            column = new DataColumn("current_level", typeof(string));
            table.Columns.Add(column);
            // The badge image starts empty; searchColleague fills it with a local image or a
            // fallback image.
            column = new DataColumn("current_level_img", typeof(string));
            column.DefaultValue = string.Empty;
            table.Columns.Add(column);
            column = new DataColumn("currentBadgeVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);
            // Level 0 is the default. searchColleague queues a badge for download only when its
            // level text is neither "0" nor empty.
            column = new DataColumn("current_level_int", typeof(Int16));
            column.DefaultValue = 0;
            table.Columns.Add(column);

            ////PRESENCE OF THE USER
            column = new DataColumn("active_at", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("gridGoogleConnectVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);
            column = new DataColumn("gridLinkedinConnectVisibility", typeof(string));
            column.DefaultValue = "Collapsed";
            table.Columns.Add(column);
            column = new DataColumn("coworkers_count", typeof(int));
            table.Columns.Add(column);
            column = new DataColumn("is_default", typeof(string));
            table.Columns.Add(column);
            column = new DataColumn("user_type", typeof(string));
            table.Columns.Add(column);
            // The caller's table is returned, now with the full schema, so callers may ignore the
            // result.
            return table;
        }
        #endregion
        #region Search Colleague
        /// <summary>
        /// Searches the colleague.
        /// </summary>
        /// <param name="pstrSearchString">The search string.</param>
        public void searchColleague(string pstrSearchString)
        {
            // A search with the same text as the last one skips the request and only resets the
            // search UI in the else branch. The text is stored before the request is made, so a
            // repeat of a search that failed is also skipped.
            if (Constants.SEARCH_TEXTBOX_STRING != pstrSearchString)
            {
                Constants.SEARCH_TEXTBOX_STRING = pstrSearchString;
                try
                {
                    #region Backup chatColleagueList
                    
                    // Only the first search builds chatColleagueList: a copy of the master list's
                    // current default view, including any sort or filter. Search results are added
                    // to this copy and not to the master list. The new DataTable() is replaced
                    // straight away by the ToTable copy.
                    if (chatColleagueList == null)
                    {
                        chatColleagueList = new DataTable();
                        chatColleagueList = chatColleagueMasterList.DefaultView.ToTable();
                        if (chatColleagueList != null)
                        {
                            // Synchronous Invoke: the list view is switched to search mode and the
                            // empty-colleagues panel is hidden before the network request begins.
                            this.Dispatcher.Invoke(new UpdaterDelegate
                            (() =>
                            {
                                try
                                {
                                    setDataContextToListView(true);
                                    MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Collapsed;
                                    VisibleCollgueSearchListBox();
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("searchColleague Ex_1::" + ex.Message, LoggingLevel.Error);
                                }
                            }));
                        }
                    }
                    
                    #endregion


                    FenroDorJsonConnector lobjFenroDorJSONConnector = null;
                    string lstrJSONResponse;
                    lobjFenroDorJSONConnector = null;
                    // Each search starts with fresh side tables. Clone copies only the schema of
                    // chatColleagueList, with no rows, to hold photo URLs; the other table holds
                    // badge images that must be downloaded.
                    refresh_previewURL_SearchdataTable = new DataTable();
                    refresh_previewURL_SearchdataTable = chatColleagueList.Clone();
                    level_badges_image_searchDataTable = new DataTable();
                    level_badges_image_searchDataTable = Initialize_level_badges_imageDataTable(level_badges_image_searchDataTable);
                    // The connector targets the site that MainFrameControl currently holds.
                    lobjFenroDorJSONConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

                    // This network call blocks the calling thread until the response string
                    // returns.
                    lstrJSONResponse = lobjFenroDorJSONConnector.getSearchColleaguesList(pstrSearchString);
                    if (lstrJSONResponse != string.Empty)
                    {
                        // When the response has an "error" table and MainFrameControl reports a
                        // suspended domain or a deactivated user, the search stops. The progress
                        // bar is hidden and the list is emptied asynchronously, and the UI reset
                        // and image thread below are skipped. The JSON is parsed twice on this
                        // path.
                        if (lobjFenroDorJSONConnector.GetDataSetFromJSON(lstrJSONResponse).Tables["error"] != null)
                        {
                            var tempDataSet = (lobjFenroDorJSONConnector.GetDataSetFromJSON(lstrJSONResponse));
                            bool ldomainFound = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            if (ldomainFound)
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Collapsed;
                                    chatColleagueList.Rows.Clear();
                                }));
                                return;
                            }
                        }
                    }

                    // Called on every search that reaches this point, whether or not the response
                    // is empty.
                    MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

                    if (lstrJSONResponse != string.Empty)
                    {
                        DataSet ldtSetService = lobjFenroDorJSONConnector.GetDataSetFromJSON(lstrJSONResponse);
                        // Only the "users" table creates rows. If it is missing, nothing is added,
                        // but the UI reset and image thread below still run.
                        if (ldtSetService.Tables["users"] != null)
                        {
                            DataTable ColleaguesTable = ldtSetService.Tables["users"];

                            EnumerableRowCollection<DataRow> query;

                            for (int i = 0; i < ColleaguesTable.Rows.Count; i++)
                            {
                                // Duplicates are detected by comparing chatEmailID with the
                                // response's email. Users already in the list, from the master
                                // copy or an earlier search, are skipped. For example, if three
                                // users come back and one email is already listed, two rows are
                                // added.
                                query = from order in chatColleagueList.AsEnumerable()
                                        where order.Field<string>("chatEmailID") == ColleaguesTable.Rows[i]["email"].ToString()
                                        select order;

                                if (query.Count() <= 0)
                                {
                                    // ldrDataRow and the two temp rows are class fields, not
                                    // locals. The delegate that adds ldrDataRow reads the field
                                    // when it runs; because Invoke is synchronous, that is this
                                    // iteration's row.
                                    ldrDataRow = chatColleagueList.NewRow();
                                    // The temp row carries only the type, id and image_url, which
                                    // the thumbnail refresh needs.
                                    ldrTempDataRow = refresh_previewURL_SearchdataTable.NewRow();
                                    ldrTemplevel_badgesDataRow = level_badges_image_searchDataTable.NewRow();

                                    ldrDataRow["chatconversation_type"] = "chat";
                                    ldrTempDataRow["chatconversation_type"] = "chat";

                                    string userid = ColleaguesTable.Rows[i]["id"].ToString();

                                    ldrDataRow["chatColleagueID"] = userid;
                                    ldrTempDataRow["chatColleagueID"] = ColleaguesTable.Rows[i]["id"];
                                    ldrDataRow["NetworkContactsType"] = 0;
                                    ldrDataRow["chatEmailID"] = ColleaguesTable.Rows[i]["email"];
                                    ldrDataRow["user_type"] = ColleaguesTable.Rows[i]["user_type"].ToString();

                                    // Every search result is marked with the same sub-type and
                                    // with NetworkContactsType 0.
                                    ldrDataRow["conv_sub_type"] = "FOLLOWERSUSER";

                                    // active_at is copied only when the response includes that
                                    // column; otherwise it stays DBNull.
                                    if (ColleaguesTable.Columns.Contains("active_at"))
                                    {
                                        ldrDataRow["active_at"] = ColleaguesTable.Rows[i]["active_at"];
                                    }

                                    string lstrScreenName = string.Empty;
                                    string lstrPresenceImage = string.Empty;

                                    if (ColleaguesTable.Rows[i]["name"] != null)
                                    {
                                        // The name is URL-unescaped, then passed through
                                        // Helper.GetSpecialCharactersFromString. The result is
                                        // also reused for the placeholder call below.
                                        lstrScreenName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[i]["name"])));
                                        ldrDataRow["chatScreenname"] = lstrScreenName;
                                    }

                                    string lstrPresenceString = ColleaguesTable.Rows[i]["presence_string"].ToString();

                                    // DBNull.ToString() returns an empty string, so a missing
                                    // presence value also becomes "Offline".
                                    if (lstrPresenceString == null || lstrPresenceString == string.Empty)
                                    {
                                        lstrPresenceString = "Offline";
                                    }

                                    // customStatusText is the unescaped custom status when that
                                    // column exists and is non-empty; otherwise it is the presence
                                    // string. For example, an empty custom_status with presence
                                    // "Away" gives "Away".
                                    if (ColleaguesTable.Columns.Contains("custom_status"))
                                    {
                                        if (ColleaguesTable.Rows[i]["custom_status"] != null && Convert.ToString(ColleaguesTable.Rows[i]["custom_status"]) != string.Empty)
                                        {
                                            ldrDataRow["customStatusText"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(ColleaguesTable.Rows[i]["custom_status"])));
                                        }
                                        else
                                        {
                                            ldrDataRow["customStatusText"] = lstrPresenceString;
                                        }
                                    }
                                    else
                                    {
                                        ldrDataRow["customStatusText"] = lstrPresenceString;
                                    }

                                    // Whether the status text shows depends on the global
                                    // MainFrameControl.customStatusFlag, not on the user.
                                    if (MainFrameControl.customStatusFlag)
                                    {
                                        ldrDataRow["customStatusTextVisibility"] = "Visible";
                                    }
                                    else
                                    {
                                        ldrDataRow["customStatusTextVisibility"] = "Collapsed";
                                    }

                                    // The visible row starts with the bundled default user image.
                                    // The real image_url goes into the temp row for the background
                                    // refresh and into chatWebURL.
                                    ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                    ldrTempDataRow["chatPhoto"] = ColleaguesTable.Rows[i]["image_url"];
                                    ldrDataRow["chatWebURL"] = ColleaguesTable.Rows[i]["image_url"];

                                    // Receives the response table, the row index and the unescaped
                                    // screen name for this row, with "chat" as the conversation
                                    // type.
                                    setImageOrProfilePlaceHolderRow(ColleaguesTable, ldrDataRow, i, lstrScreenName, "chat");

                                    ldrDataRow["gridColleagueViewVisibility"] = "Visible";
                                    ldrDataRow["gridSameDomainColleaguesVisibility"] = "Collapsed";
                                    ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Collapsed";
                                    ldrDataRow["chatPresence"] = ColleaguesTable.Rows[i]["presence_option_id"];
                                    ldrDataRow["chatPresenceString"] = lstrPresenceString;
                                    // The presence string, already defaulted to "Offline", is the
                                    // input for the presence icon columns set by
                                    // setPresenceVisibilityRow.
                                    setPresenceVisibilityRow(lstrPresenceString, ldrDataRow);
                                    
                                    ldrDataRow["muteVisibility"] = "Collapsed";

                                    //// Badges
                                    DataTable level_badgesDataTable = ldtSetService.Tables["level_badges"];
                                    // Every level_badges row is scanned for a users_id equal to
                                    // this user's users_id, which is a different field from the id
                                    // used above. If several rows match, the last match wins.
                                    if (level_badgesDataTable != null)
                                    {
                                        for (int badgeCount = 0; badgeCount < level_badgesDataTable.Rows.Count; badgeCount++)
                                        {
                                            if (ColleaguesTable.Rows[i]["users_id"].ToString() == level_badgesDataTable.Rows[badgeCount]["users_id"].ToString())
                                            {
                                                // A current_level of 3 gives "Level 3" here and 3 in
                                                // current_level_int; a value that cannot convert to
                                                // Int16 throws.
                                                ldrDataRow["current_level"] = string.Format("Level {0}", level_badgesDataTable.Rows[badgeCount]["current_level"]);
                                                ldrDataRow["current_level_int"] = Convert.ToInt16(level_badgesDataTable.Rows[badgeCount]["current_level"]);

                                                // An empty result from getLocalLevelImage means no
                                                // local badge image exists. The row then shows a
                                                // fallback image, and the remote URL and level are
                                                // queued in the badge side row for download.
                                                string currentbadge = getLocalLevelImage(level_badgesDataTable.Rows[badgeCount]["current_level_img"].ToString());

                                                if (string.IsNullOrEmpty(currentbadge))
                                                {
                                                    ldrDataRow["current_level_img"] = "pack://application:,,,/Resources/UserControl/msg_read.png";

                                                    ldrTemplevel_badgesDataRow["current_level_img"] = level_badgesDataTable.Rows[badgeCount]["current_level_img"];
                                                    ldrTemplevel_badgesDataRow["current_level_int"] = Convert.ToInt16(level_badgesDataTable.Rows[badgeCount]["current_level"]);

                                                }
                                                else
                                                {
                                                    ldrDataRow["current_level_img"] = currentbadge;
                                                }

                                                // Visibility.Visible.ToString() yields "Visible",
                                                // matching the text used in the other visibility
                                                // columns.
                                                ldrDataRow["currentBadgeVisibility"] = Visibility.Visible.ToString();
                                            }
                                        }
                                    }
                                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire searchColleague chatColleagueList", LoggingLevel.Debug);
                                    // The list is locked while the add is marshalled synchronously
                                    // to the UI thread, so the lock is held until the row is in
                                    // the table.
                                    lock (chatColleagueList)
                                    {
                                        try
                                        {
                                            Helper.WriteToLogFileForLock("Lock searchColleague chatColleagueList", LoggingLevel.Debug);
                                            this.Dispatcher.Invoke(new UpdaterDelegate(() =>
                                            {
                                                try
                                                {
                                                    // The add runs on the UI thread. A failure is
                                                    // logged, and the loop goes on to the next user.
                                                    chatColleagueList.Rows.Add(ldrDataRow);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Helper.WriteToLogFile("searchColleague Ex_ 2::" + ex.Message, LoggingLevel.Error);
                                                }
                                            }));
                                        }
                                        catch (Exception ex)
                                        {
                                            Helper.WriteToLogFile("searchColleague chatColleagueList rows ADD Lock::" + ex.Message, LoggingLevel.Error);
                                        }
                                        finally
                                        {
                                            Helper.WriteToLogFileForLock("Released Lock searchColleague chatColleagueList", LoggingLevel.Debug);
                                        }
                                    }

                                    try
                                    {
                                        // Every new user's temp row is queued for the thumbnail
                                        // refresh. A badge row is queued only when its level is
                                        // neither "0" nor empty; DBNull gives an empty string, so
                                        // users without a badge match are left out.
                                        refresh_previewURL_SearchdataTable.Rows.Add(ldrTempDataRow);
                                        if (ldrTemplevel_badgesDataRow["current_level_int"].ToString() != "0" && !string.IsNullOrEmpty(ldrTemplevel_badgesDataRow["current_level_int"].ToString()))
                                        {
                                            level_badges_image_searchDataTable.Rows.Add(ldrTemplevel_badgesDataRow);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("searchColleague chatColleagueList rows ADD Lock::" + ex.Message, LoggingLevel.Error);
                                    }
                                }
                            }
                        }
                    }

                    // BeginInvoke queues the UI reset without waiting. The search view's DataView
                    // goes to CheckDataviewHAsRecords, cursors return to the arrow, the progress
                    // bar is hidden, the search button is shown and the header text is set.
                    this.Dispatcher.BeginInvoke(new UpdaterDelegate
                    (() =>
                    {
                        if (chatColleagueList != null)
                        {
                            try
                            {
                                if (colleagueListView_Search != null && colleagueListView_Search.DataContext is DataView)
                                {
                                    CheckDataviewHAsRecords(((DataView)colleagueListView_Search.DataContext), true);
                                }
                               
                                this.MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                                this.MainFrameControl.Cursor = Cursors.Arrow;
                                this.Cursor = Cursors.Arrow;
                                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Collapsed;
                                MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Visible;
                                MainFrameControl.chatAddMenuBar.txtSearch.Text = "Search Results";
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("searchColleague Ex_3::" + ex.Message, LoggingLevel.Error);
                            }
                        }
                    }));

                    // Only one image thread runs at a time: a previous one that is still alive is
                    // aborted before the new one starts. The lambda reads the side-table fields
                    // when it runs, so it uses the tables from the latest search.
                    if (lthrSearchThread != null && lthrSearchThread.IsAlive)
                    {
                        lthrSearchThread.Abort();
                    }
                    lthrSearchThread = new Thread
                        (() =>
                        {
                            if (refresh_previewURL_SearchdataTable != null)
                            {
                                try
                                {
                                    // Photo thumbnails are refreshed from the temp rows, with true
                                    // as the second argument; failures are logged.
                                    RefreshImageThumbnail(refresh_previewURL_SearchdataTable, true);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("searchColleague Ex_4::" + ex.Message, LoggingLevel.Error);
                                }
                            }
                            // The badge refresh runs only when at least one badge row was queued.
                            if ((level_badges_image_searchDataTable != null && level_badges_image_searchDataTable.Rows.Count > 0))
                            {
                                try
                                {
                                    RefreshLevelAndBadgeImage(level_badges_image_searchDataTable);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("searchColleague Ex_4::" + ex.Message, LoggingLevel.Error);
                                }
                            }
                        });

                    // SetApartmentState must be called before Start; the thread runs in a
                    // single-threaded apartment.
                    lthrSearchThread.SetApartmentState(ApartmentState.STA);
                    lthrSearchThread.Start();
                }
                catch (Exception ex)
                {
                    // Any exception in the main path is logged and not rethrown.
                    Helper.WriteToLogFile("searchColleague Ex_ Main::" + ex.Message, LoggingLevel.Error);
                }
            }
            else
            {
                // Repeat-search path: the search button comes back, the progress bar is hidden,
                // and the search grid is swapped back for the chat header.
                this.Dispatcher.BeginInvoke(new UpdaterDelegate
                        (() =>
                        {
                            MainFrameControl.footerUserControl.btnSearch.Visibility = Visibility.Visible;
                            MainFrameControl.footerUserControl.SearchProgressBar.Visibility = Visibility.Collapsed;
                            MainFrameControl.chatAddMenuBar.gridChatSearch.Visibility = Visibility.Collapsed;
                            MainFrameControl.chatAddMenuBar.gridChatHeader.Visibility = Visibility.Visible;
                        }));
            }

        }
        #endregion

        /// <summary>
        /// Passes the conversation straight to MainFrameControl.DisplayChatScreen and does no other
        /// work.
        /// </summary>
        public void InitiliazeChatScreen(ConversationData conversation)
        {
            MainFrameControl.DisplayChatScreen(conversation);

        }

    }
}
