/*
 * Builds and shows the chat list by keeping one shared colleague table, chatColleagueMasterList,
 * and binding views of it to the People, Team and Search list views. createChatList fetches one
 * user, or one group or huddle, as JSON, turns the first record into a row, and adds that row on
 * the UI thread while holding a lock on the table. It then starts an STA background thread that
 * fetches remote thumbnails and level-badge images listed in scratch tables. UpdateImageThumbnail
 * refreshes one photo in the same way. setDataContextToListView binds the views using the row
 * filter and sort strings built here, and then sets the visibility of the empty, invite and search
 * panels.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using SeldaTra;
using System.Windows.Automation;

namespace DorteVan
{
    public partial class UC_ChatColleaguesList
    {
        #region public methods
        /// <summary>
        /// Create chat list
        /// </summary>
        /// <param name="ChatType"></param>
        /// <param name="chatscreen"></param>
        public void createChatList(string ChatType, ChatScreen chatscreen)
        {
            // The whole method sits in one try, so any failure is logged at the end and the method
            // returns without starting the image refresh thread.
            try
            {
                // Assigning each lambda to one of these locals inside the Dispatcher.Invoke call
                // gives it the MainFrame.UpdateDelegate type, which Invoke needs.
                MainFrame.UpdateDelegate setUserPresenceTextResourceDelegate = null;
                MainFrame.UpdateDelegate ResourceDelegate = null;


                FenroDorJsonConnector fenroDorConnection = null;
                // One connector for the current site's URL serves both the single-user lookup and
                // the group lookup below.
                fenroDorConnection = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                string jsonText = string.Empty;
                DataSet chatColleagueDataSet = null;
                DataRow ldrDataRow;
                DataRow ldrTempDataRow;
                // Two scratch tables: dt_ChatColleagueList holds rows that carry the remote image
                // URL for the thumbnail refresh, and levelBadgeDT holds badge rows whose images
                // still have to be fetched. Each is replaced by the table that its Initialize
                // helper returns.
                DataTable dt_ChatColleagueList = new DataTable();
                DataTable levelBadgeDT = new DataTable();
                levelBadgeDT = Initialize_level_badges_imageDataTable(levelBadgeDT);
                dt_ChatColleagueList = InitializeDatatable_listview(dt_ChatColleagueList);
                // i stays 0, so only the first row of the returned user or team table is ever
                // read.
                int i = 0;
                // The one-to-one path runs when the type is neither "groupchat" nor "huddle" and
                // the user ID is not the "#NEW#" marker. Every other case goes to the group
                // branch.
                if ((ChatType != "groupchat") && (ChatType != "huddle") && (!(chatscreen.conversation.userID == "#NEW#")))
                {
                    // A blank or whitespace-only reply skips the rest of this branch, but the
                    // refresh thread below still starts, with empty scratch tables.
                    jsonText = fenroDorConnection.getUserInfo(MainFrameControl.domainID, chatscreen.conversation.userID);
                    if (jsonText.Trim() != string.Empty)
                    {
                        chatColleagueDataSet = fenroDorConnection.GetDataSetFromJSON(jsonText);
                        if (chatColleagueDataSet.Tables["user"] != null)
                        {
                            DataTable chatColleagueDataTable = chatColleagueDataSet.Tables["user"];

                            // Rows are matched by email, and single quotes are doubled so the
                            // value stays one literal in the DataTable.Select expression. For
                            // example, O'Neil becomes 'O''Neil'.
                            string chatUserEmailID = chatColleagueDataTable.Rows[i]["email"].ToString();
                            DataRow[] myfilerows = chatColleagueMasterList.Select("[chatEmailID] = '" + chatUserEmailID.Replace("'", "''") + "'");

                            SeldaTra.Helper.WriteToLogFileForLock("Waiting For Lock to Acquire createChatList param chatColleagueMasterList", LoggingLevel.Debug);
                            // The lock is on the table object itself, and Dispatcher.Invoke blocks
                            // until the UI thread finishes. The lock is therefore held for the
                            // whole UI-thread removal, and other code that locks the same table
                            // waits.
                            lock (chatColleagueMasterList)
                            {
                                try
                                {
                                    SeldaTra.Helper.WriteToLogFileForLock("Lock  createChatList param chatColleagueMasterList", LoggingLevel.Debug);
                                    // Every earlier row with this email is removed so the fresh
                                    // row built below replaces it. Each removal has its own try,
                                    // so an exception on one row is swallowed and the loop moves
                                    // on to the next.
                                    this.Dispatcher.Invoke(setUserPresenceTextResourceDelegate = () =>
                                    {
                                        foreach (var filterrows in myfilerows)
                                        {
                                            try
                                            {
                                                if (filterrows != null)
                                                { chatColleagueMasterList.Rows.Remove(filterrows); }

                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                    });
                                }
                                catch (Exception e)
                                {
                                    SeldaTra.Helper.WriteToLogFile("createchatlist param  chatColleagueMasterList.Rows.Remove Lock::" + e.Message, LoggingLevel.Normal, null, true);
                                }
                                finally
                                {
                                    SeldaTra.Helper.WriteToLogFileForLock("Released Lock  createChatList param chatColleagueMasterList", LoggingLevel.Debug);
                                }
                            }

                            // The master row, the thumbnail scratch row and the badge scratch row
                            // are all detached until Rows.Add is called. Only the master row is
                            // shown in the list.
                            ldrDataRow = chatColleagueMasterList.NewRow();
                            ldrTempDataRow = dt_ChatColleagueList.NewRow();
                            DataRow ldrTempLevelBadgeDataRow = levelBadgeDT.NewRow();
                            // One-to-one rows always get type "chat", sub-type "FOLLOWERSUSER" and
                            // NetworkContactsType 0. The 0 is the first key of the Name and
                            // Presence sort strings built in GetSortFilterToDataRowView.
                            ldrDataRow["chatconversation_type"] = "chat";
                            string strcolleagueId = chatColleagueDataTable.Rows[i]["id"].ToString();
                            ldrDataRow["chatColleagueID"] = strcolleagueId;
                            ldrTempDataRow["chatColleagueID"] = chatColleagueDataTable.Rows[i]["id"];
                            ldrTempDataRow["chatconversation_type"] = "chat";
                            ldrDataRow["conv_sub_type"] = "FOLLOWERSUSER";
                            ldrDataRow["NetworkContactsType"] = 0;
                            string strName = string.Empty;
                            // active_at is copied only when the JSON has that column. Otherwise
                            // the row keeps its column default.
                            if (chatColleagueDataTable.Columns.Contains("active_at"))
                            {
                                ldrDataRow["active_at"] = chatColleagueDataTable.Rows[i]["active_at"];
                            }
                            string strScreenName = string.Empty;
                            // The name is percent-decoded before it goes to the helper, so
                            // "Ann%20Lee" arrives there as "Ann Lee".
                            if (chatColleagueDataTable.Rows[i]["name"] != null)
                            {
                                strName = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(chatColleagueDataTable.Rows[i]["name"])));
                                ldrDataRow["chatScreenname"] = strName;
                            }
                            // The resolved name is passed here, so this call runs only after
                            // strName has been set.
                            setImageOrProfilePlaceHolderRow(chatColleagueDataTable, ldrDataRow, i, strName, "chat");
                            // A DBNull value turns into an empty string through ToString, so a
                            // missing presence_string also becomes "Offline".
                            string chatPresence = chatColleagueDataTable.Rows[i]["presence_string"].ToString();
                            if (chatPresence == null || chatPresence == string.Empty)
                            {
                                chatPresence = "Offline";
                            }
                            // The status text is the decoded custom_status when that column exists
                            // and holds a non-empty value, and the presence text otherwise. For
                            // example, "In%20a%20meeting" gives "In a meeting", and a missing
                            // value with empty presence gives "Offline".
                            if (chatColleagueDataTable.Columns.Contains("custom_status"))
                            {
                                if (chatColleagueDataTable.Rows[i]["custom_status"] != null && chatColleagueDataTable.Rows[i]["custom_status"] != DBNull.Value && (String)chatColleagueDataTable.Rows[i]["custom_status"] != string.Empty)
                                {
                                    ldrDataRow["customStatusText"] = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(chatColleagueDataTable.Rows[i]["custom_status"])));
                                }
                                else
                                {
                                    ldrDataRow["customStatusText"] = chatPresence;
                                }
                            }
                            else
                            {
                                ldrDataRow["customStatusText"] = chatPresence;
                            }
                            // The global customStatusFlag decides whether the status line shows.
                            // The choice is stored as the text "Visible" or "Collapsed".
                            if (MainFrameControl.customStatusFlag)
                            {
                                ldrDataRow["customStatusTextVisibility"] = "Visible";
                            }
                            else
                            {
                                ldrDataRow["customStatusTextVisibility"] = "Collapsed";
                            }
                            // The row first shows the bundled default picture. The real URL is
                            // kept in chatWebURL and in the scratch row, so the background refresh
                            // can fetch it later.
                            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            ldrTempDataRow["chatPhoto"] = chatColleagueDataTable.Rows[i]["image_url"];
                            ldrDataRow["chatWebURL"] = chatColleagueDataTable.Rows[i]["image_url"];
                            ldrDataRow["chatPresence"] = chatColleagueDataTable.Rows[i]["presence_option_id"];
                            ldrDataRow["followed"] = "0";
                            ldrDataRow["chatPresenceString"] = chatPresence;
                            // This runs after chatPresenceString has been set, using the same
                            // presence text.
                            setPresenceVisibilityRow(chatPresence, ldrDataRow);
                            // The optional level_badges table is read from row 0 only.
                            // current_level 3 gives "Level 3", current_level_int 3 and a visible
                            // badge, while 0 hides the badge. A value that is not a number, or one
                            // outside the Int16 range, makes Convert.ToInt16 throw, and the outer
                            // catch drops the whole row.
                            DataTable level_badges = chatColleagueDataSet.Tables["level_badges"];
                            string currentLevelName = string.Empty;
                            if (level_badges != null)
                            {
                                currentLevelName = string.Format("Level {0}", level_badges.Rows[0]["current_level"]);
                                ldrDataRow["current_level"] = string.Format("Level {0}", level_badges.Rows[0]["current_level"]);
                                ldrDataRow["current_level_int"] = Convert.ToInt16(level_badges.Rows[0]["current_level"]);
                                if (Convert.ToInt16(level_badges.Rows[0]["current_level"]) > 0)
                                {
                                    ldrDataRow["currentBadgeVisibility"] = Visibility.Visible.ToString();
                                }
                                else
                                {
                                    ldrDataRow["currentBadgeVisibility"] = Visibility.Collapsed.ToString();
                                }
                            }
                            // The badge whose name equals currentLevelName, for example "Level 3",
                            // supplies the level image, and the first match ends the scan. With no
                            // level_badges table, currentLevelName is empty, so only a badge with
                            // an empty name could match.
                            if (chatColleagueDataSet.Tables.Contains("badge"))
                            {
                                DataTable levelBadges = chatColleagueDataSet.Tables["badge"];
                                if (levelBadges.Rows.Count > 0)
                                {
                                    for (int j = 0; j < levelBadges.Rows.Count; j++)
                                    {
                                        try
                                        {
                                            if (levelBadges.Rows[j]["name"].ToString() == currentLevelName)
                                            {
                                                // When a local copy exists, its path is used at once
                                                // and the badge scratch row stays empty. Otherwise
                                                // the read-receipt icon stands in, and the scratch
                                                // row gets the remote URL and level so the
                                                // background thread can fetch the image.
                                                string imgpath = getLocalLevelImage(levelBadges.Rows[j]["image_url"].ToString());
                                                if (string.IsNullOrEmpty(imgpath))
                                                {

                                                    ldrDataRow["current_level_img"] = "pack://application:,,,/Resources/UserControl/msg_read.png";
                                                    ldrTempLevelBadgeDataRow["current_level_img"] = levelBadges.Rows[j]["image_url"];
                                                    ldrTempLevelBadgeDataRow["current_level_int"] = Convert.ToInt16(level_badges.Rows[0]["current_level"]);
                                                }
                                                else
                                                {
                                                    ldrDataRow["current_level_img"] = imgpath;
                                                }
                                                break;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure on one badge is logged and the scan goes
                                            // on to the next badge.
                                            SeldaTra.Helper.WriteToLogFile("createchatlist1 param ::" + ex.Message, LoggingLevel.Normal, null, true);
                                        }

                                    }
                                }
                            }
                            SeldaTra.Helper.WriteToLogFileForLock("Waiting For Lock to Acquire createChatList param chatColleagueMasterList", LoggingLevel.Debug);
                            // The lock was released after the removal, so the add below checks
                            // again for a row with this ID and type "chat". That catches any row
                            // added between the two locked sections.
                            lock (chatColleagueMasterList)
                            {
                                try
                                {
                                    SeldaTra.Helper.WriteToLogFileForLock("Lock  createChatList param chatColleagueMasterList", LoggingLevel.Debug);
                                    this.Dispatcher.Invoke(ResourceDelegate = () =>
                                    {
                                        try
                                        {

                                            var myRow = chatColleagueMasterList.Select("chatColleagueID='" + ldrDataRow["chatColleagueID"] + "' and chatconversation_type='chat'");
                                            if (myRow.Count() == 0)
                                            {
                                                chatColleagueMasterList.Rows.Add(ldrDataRow);
                                            }
                                        }
                                        catch (Exception)
                                        {

                                        }
                                        return;
                                    });
                                }
                                catch (Exception e)
                                {
                                    SeldaTra.Helper.WriteToLogFile("createchatlist param  chatColleagueMasterList.Rows.Add Lock::" + e.Message, LoggingLevel.Normal, null, true);
                                }
                                finally
                                {
                                    SeldaTra.Helper.WriteToLogFileForLock("Released Lock createChatList param chatColleagueMasterList", LoggingLevel.Debug);
                                }
                            }
                            // The badge scratch row is kept only if its level text is neither "0"
                            // nor empty. A row that never got a level, because a local image was
                            // found or no badge matched, holds DBNull, reads as "", and is
                            // dropped.
                            try
                            {
                                dt_ChatColleagueList.Rows.Add(ldrTempDataRow);

                                if (ldrTempLevelBadgeDataRow["current_level_int"].ToString() != "0" && !string.IsNullOrEmpty(ldrTempLevelBadgeDataRow["current_level_int"].ToString()))
                                {
                                    levelBadgeDT.Rows.Add(ldrTempLevelBadgeDataRow);
                                }
                            }
                            catch (Exception)
                            {
                            }


                            // The chat screen is processed only after the row has reached the
                            // master list.
                            chatscreen.ChatScreenProcess();
                        }
                    }

                }
                else
                {
                    // The group path needs both the conversation ID and the user ID to differ from
                    // "#NEW#". Otherwise the method returns early and no refresh thread starts.
                    if ((chatscreen.conversation.id != "#NEW#") && (chatscreen.conversation.userID != "#NEW#"))
                    {
                        // Group and huddle details are fetched by conversation ID, not by user ID.
                        jsonText = fenroDorConnection.getTeamGroupinfoList(chatscreen.conversation.id);
                        if (chatColleagueDataSet != null)
                        {
                            chatColleagueDataSet.Clear();
                            chatColleagueDataSet.Dispose();
                        }
                        chatColleagueDataSet = null;
                        ldrDataRow = null;
                        if (jsonText != string.Empty)
                        {
                            chatColleagueDataSet = fenroDorConnection.GetDataSetFromJSON(jsonText);
                            // Only the "team" table is read, and only its first row.
                            if (chatColleagueDataSet.Tables["team"] != null)
                            {
                                DataTable chatColleagueDataTable = chatColleagueDataSet.Tables["team"];
                                ldrDataRow = chatColleagueMasterList.NewRow();
                                ldrTempDataRow = dt_ChatColleagueList.NewRow();
                                string groupchatID = chatColleagueDataTable.Rows[i]["id"].ToString();
                                ldrDataRow["chatColleagueID"] = groupchatID;
                                ldrDataRow["conv_sub_type"] = chatColleagueDataTable.Rows[i]["conv_sub_type"];
                                ldrDataRow["NetworkContactsType"] = 0;
                                // Sub-type "H" makes the row a huddle, and any other sub-type
                                // makes it a groupchat. The master row and the scratch row always
                                // get the same type.
                                if (chatColleagueDataTable.Rows[i]["conv_sub_type"].ToString() == "H")
                                {
                                    ldrTempDataRow["chatconversation_type"] = "huddle";
                                    ldrDataRow["chatconversation_type"] = "huddle";
                                }
                                else
                                {
                                    ldrTempDataRow["chatconversation_type"] = "groupchat";
                                    ldrDataRow["chatconversation_type"] = "groupchat";
                                }
                                ldrTempDataRow["chatColleagueID"] = chatColleagueDataTable.Rows[i]["id"];
                                string colleagueName = string.Empty;
                                string strScreenName = string.Empty;
                                if (chatColleagueDataTable.Rows[i]["name"] != null)
                                {
                                    colleagueName = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(chatColleagueDataTable.Rows[i]["name"])));
                                    ldrDataRow["chatScreenname"] = colleagueName;
                                }
                                // The literal "groupchat" is passed here even when the row was
                                // typed as a huddle above.
                                setImageOrProfilePlaceHolderRow(chatColleagueDataTable, ldrDataRow, i, colleagueName, "groupchat");
                                ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                ldrTempDataRow["chatPhoto"] = chatColleagueDataTable.Rows[i]["image_url"];
                                ldrDataRow["chatWebURL"] = chatColleagueDataTable.Rows[i]["image_url"];
                                // Group rows take their icon state from
                                // setGroupPresenceIconVisibility instead of from a presence
                                // string.
                                setGroupPresenceIconVisibility(ldrDataRow);
                                // A missing has_guest_users column is stored as the text "false".
                                if (chatColleagueDataTable.Columns.Contains("has_guest_users"))
                                {
                                    ldrDataRow["has_guest_users"] = chatColleagueDataTable.Rows[i]["has_guest_users"];
                                }
                                else
                                {
                                    ldrDataRow["has_guest_users"] = "false";
                                }
                                SeldaTra.Helper.WriteToLogFileForLock("Waiting For Lock to Acquire createChatList param chatColleagueMasterList", LoggingLevel.Debug);
                                lock (chatColleagueMasterList)
                                {
                                    try
                                    {
                                        SeldaTra.Helper.WriteToLogFileForLock("Lock  createChatList param chatColleagueMasterList", LoggingLevel.Debug);
                                        // No earlier rows are removed on this path. If a row with
                                        // the same ID and type already exists, it stays, and the
                                        // newly built row is discarded.
                                        this.Dispatcher.Invoke(setUserPresenceTextResourceDelegate = () =>
                                        {
                                            try
                                            {

                                                // The duplicate check matches on the ID and the type
                                                // of the new row.
                                                var myRow = chatColleagueMasterList.Select("chatColleagueID='" + ldrDataRow["chatColleagueID"] + "' and chatconversation_type='" + ldrDataRow["chatconversation_type"] + "'");
                                                if (myRow.Count() == 0)
                                                {
                                                    chatColleagueMasterList.Rows.Add(ldrDataRow);
                                                }

                                            }
                                            catch (Exception)
                                            {

                                            }
                                        },new object[0]);
                                    }
                                    catch (Exception e)
                                    {
                                        SeldaTra.Helper.WriteToLogFile("createchatlist param Group chatColleagueMasterList.Rows.Add Lock::" + e.Message, LoggingLevel.Normal, null, true);
                                    }
                                    finally
                                    {
                                        SeldaTra.Helper.WriteToLogFileForLock("Released Lock createChatList param chatColleagueMasterList", LoggingLevel.Debug);
                                    }
                                }
                                try
                                {
                                    // Only the thumbnail scratch row is queued here. levelBadgeDT
                                    // stays empty, so the thread below skips the badge refresh for
                                    // groups.
                                    dt_ChatColleagueList.Rows.Add(ldrTempDataRow);
                                }
                                catch (Exception)
                                {
                                }
                                chatscreen.ChatScreenProcess();
                            }

                        }
                    }
                    else
                    {
                        return;
                    }

                }
                // The thread is stored in lthrCreateChatListThread, which each call overwrites. A
                // thread started by an earlier call keeps running without a reference.
                lthrCreateChatListThread = new Thread(new ThreadStart(() =>
                {
                    if (dt_ChatColleagueList != null)
                    {
                        RefreshImageThumbnail(dt_ChatColleagueList);

                    }

                    // The badge refresh runs only when at least one badge row was queued.
                    if (levelBadgeDT != null)
                    {
                        if (levelBadgeDT.Rows.Count > 0)
                        {
                            RefreshLevelAndBadgeImage(levelBadgeDT);
                        }
                    }
                }));
                // The apartment state must be set before Start, because it cannot be changed once
                // the thread is running.
                lthrCreateChatListThread.SetApartmentState(ApartmentState.STA);
                lthrCreateChatListThread.Start();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Chat Colleague List createChatList(with conversationID) _" + ex.Message.ToString(), LoggingLevel.Normal, null, true);
            }
        }

        /// <summary>
        /// Update image thumbnail
        /// </summary>
        /// <param name="id"></param>
        /// <param name="imageurl"></param>
        /// <param name="chatType"></param>
        public void UpdateImageThumbnail(string id, string imageurl, string chatType)
        {
            // The row is looked up by ID and type, first in the master list and then in the search
            // list. On a background thread, a match gets its photo refreshed through a one-row
            // scratch table, and no match sends the image to the notification and inbox controls.
            DataRow ldrTempDataRow;
            List<DataRow> datarows = null;
            DataTable dt_ChatColleagueList = new DataTable();
            dt_ChatColleagueList = InitializeDatatable_listview(dt_ChatColleagueList);
            if (chatColleagueMasterList != null)
            {
                // For id "42" and chatType "chat" the filter reads [chatColleagueID] = '42' AND
                // chatconversation_type = 'chat'.
                datarows = chatColleagueMasterList.Select(String.Format("[chatColleagueID] = '{0}' AND chatconversation_type = '{1}'", id, chatType)).ToList();
            }
            // The search list is tried only when the master list is null or has no matching row.
            if (datarows == null || datarows.Count == 0)
            {
                if (chatColleagueList != null)
                {
                    datarows = chatColleagueList.Select(String.Format("[chatColleagueID] = '{0}' AND chatconversation_type = '{1}'", id, chatType)).ToList();
                }
            }

            // The refresh runs on an STA background thread, in the same way as in
            // createChatList. Bound rows are changed on the UI thread.
            UpdateImageThumbnailThread = new Thread(new ThreadStart(() =>
            {
                // datarows is null only when both tables were null, and then nothing happens. An
                // empty result takes the else branch below.
                if (datarows != null)
                {
                    if (datarows.Count > 0)
                    {
                        ldrTempDataRow = dt_ChatColleagueList.NewRow();
                        ldrTempDataRow["chatColleagueID"] = id.ToString();
                        // Any chatType other than "chat", huddle included, gives the scratch row
                        // type "groupchat". The lookup above used chatType unchanged.
                        if (chatType == "chat")
                        {
                            ldrTempDataRow["chatconversation_type"] = "chat";
                        }
                        else
                        {
                            ldrTempDataRow["chatconversation_type"] = "groupchat";
                        }
                        ldrTempDataRow["chatPhoto"] = imageurl;
                        ldrTempDataRow["has_default_photo"] = false;
                        // Invoke blocks until the UI thread has updated the first match. That row
                        // shows the image instead of the placeholder, but its chatPhoto value is
                        // not changed here.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            datarows[0]["has_default_photo"] = false;
                            datarows[0]["gridProfileImageVisibility"] = "Visible";
                            datarows[0]["gridProfilePlaceHolderVisibility"] = "Collapsed";
                        }));
                        ldrTempDataRow["gridProfileImageVisibility"] = "Visible";
                        ldrTempDataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
                        // The thumbnail refresh runs on this background thread with the single
                        // scratch row. Failures are logged.
                        try
                        {
                            dt_ChatColleagueList.Rows.Add(ldrTempDataRow);
                            RefreshImageThumbnail(dt_ChatColleagueList);
                        }
                        catch (Exception ex)
                        {
                            SeldaTra.Helper.WriteToLogFile("Chat Colleague List UpdateImageThumbnail _" + ex.Message.ToString(), LoggingLevel.Normal, null, true);
                        }

                    }
                    else
                    {
                        // With no row in either list, the image is sent to the notification
                        // control and the inbox control with this ID.
                        MainFrameControl.NotificationControl.UpdateUserImage(id, imageurl, true);
                        MainFrameControl.InboxControl.SetProfileImage(imageurl, id, chatType);
                    }
                }
            }));
            // The thread is STA, like the one started in createChatList, and the state is set
            // before Start.
            UpdateImageThumbnailThread.SetApartmentState(ApartmentState.STA);
            UpdateImageThumbnailThread.Start();

        }

        #endregion
        #region Methods for improving the refresh time

        public void setDataContextToListView(bool IsinSearch = false)
        {
            // Assigning the lambda to this local gives it the UpdaterDelegate type that
            // BeginInvoke needs.
            UpdaterDelegate lupdaterDelegate = null;
            try
            {
                // When loggedInState is 0, the logout UI is queued on the dispatcher without
                // waiting, and nothing is bound.
                if (Constants.loggedInState == 0)
                {
                    this.Dispatcher.BeginInvoke(lupdaterDelegate = () =>
                    {

                        MainFrameControl.UpdateLogoutUI(String.Empty);
                        return;

                    });
                    return;
                }
                // Outside search mode, the search table is disposed and dropped.
                if (!MainFrameControl.isInSearchMode)
                {
                    if (chatColleagueList != null)
                    {
                        chatColleagueList.Dispose();
                    }
                    chatColleagueList = null;
                }
                // With no master list, nothing below runs, and the wait animation and panels keep
                // their current state.
                if (chatColleagueMasterList != null)
                {
                    string strSortFilter = string.Empty;
                    if (!MainFrameControl.isInSearchMode)
                    {
                        VisibleCollgueListBox();
                        // The view is rebuilt only when there is none yet or the People list has
                        // lost its DataContext. Otherwise the existing view, with its earlier
                        // filter and sort, is reused.
                        if ((dv_master == null) || colleagueListView_People.DataContext == null)
                        {
                            dv_master = new DataView(chatColleagueMasterList);
                            // The filter is "chatType ='1'", or "chatType ='1' OR chatType = '0'"
                            // when offline contacts are shown. The same filter also goes to
                            // peopleTable's default view if that table is set.
                            dv_master.RowFilter = GetRowFilterToDataRowView();
                            SetRowFilterToDataRowView(GetRowFilterToDataRowView());
                            strSortFilter = GetSortFilterToDataRowView();
                            // The People and Team lists bind to the same view only when the master
                            // list has rows. Clearing peopleTable and teamTable makes
                            // SetSortFilterToDataRowView and SetRowFilterToDataRowView skip them
                            // until they are set again.
                            if (dv_master != null && dv_master.Table != null && dv_master.Table.Rows.Count > 0)
                            {
                                colleagueListView_People.DataContext = dv_master;
                                colleagueListView_Team.DataContext = dv_master;
                                peopleTable = null;
                                teamTable = null;
                                ExpanderPeople.Visibility = Visibility.Collapsed;
                                // Removing both handlers before adding them keeps repeated
                                // rebuilds from attaching the same handler more than once.
                                chatColleagueMasterList.ColumnChanged -= new DataColumnChangeEventHandler(chatColleagueMasterList_ColumnChanged);
                                chatColleagueMasterList.RowChanged -= new DataRowChangeEventHandler(chatColleagueMasterList_RowChanged);
                                chatColleagueMasterList.ColumnChanged += new DataColumnChangeEventHandler(chatColleagueMasterList_ColumnChanged);
                                chatColleagueMasterList.RowChanged += new DataRowChangeEventHandler(chatColleagueMasterList_RowChanged);
                                Grid_ExpanderPeople(null, null);
                            }
                            // The sort is applied only when the view was rebuilt in this call.
                            // GetSortFilterToDataRowView returns an empty string only after an
                            // exception.
                            if (strSortFilter != string.Empty)
                            {
                                dv_master.Sort = strSortFilter;
                                SetSortFilterToDataRowView(strSortFilter);
                            }
                        }
                        // The empty-results panel is decided from the view's count, and then both
                        // lists scroll to the top.
                        CheckDataviewHAsRecords(dv_master, IsinSearch);
                        // The scroll viewer is looked up by name in the list's template, and the
                        // result is null if the template has no element with that name.
                        ScrollViewer scrollViewer = colleagueListView_People.Template.FindName("MyListViewScrollViewer", colleagueListView_People) as ScrollViewer;
                        if (scrollViewer != null) { scrollViewer.ScrollToTop(); }
                        scrollViewer = colleagueListView_Team.Template.FindName("MyListViewScrollViewer", colleagueListView_Team) as ScrollViewer;
                        if (scrollViewer != null) { scrollViewer.ScrollToTop(); }
                    }
                    else
                    {
                        // In search mode the search list shows a new view over chatColleagueList,
                        // sorted by the current sort string.
                        VisibleCollgueSearchListBox();
                        DataView dv_searchlist = new DataView(chatColleagueList);
                        strSortFilter = GetSortFilterToDataRowView();
                        if (strSortFilter != string.Empty)
                        {
                            dv_searchlist.Sort = strSortFilter;
                        }
                        colleagueListView_Search.DataContext = dv_searchlist;
                        CheckDataviewHAsRecords(dv_searchlist, IsinSearch);
                        ScrollViewer scrollViewer = colleagueListView_Search.Template.FindName("MyListViewScrollViewer", colleagueListView_Search) as ScrollViewer;
                        if (scrollViewer != null) { scrollViewer.ScrollToTop(); }
                    }
                    // When selectedChatScreen is 1, the list control is made visible.
                    if (MainFrameControl.selectedChatScreen == 1)
                    {
                        MainFrameControl.chatColleaguesListControl.Visibility = Visibility.Visible;
                    }
                    // Binding has finished, so the wait animation is hidden, its timer stops and
                    // the list accepts input again.
                    MainFrameControl.gridChatFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                    MainFrameControl.showAnimationTimer.Stop();
                    MainFrameControl.chatColleaguesListControl.IsEnabled = true;
                    if (MainFrameControl.isNetworkAvailable) { MainFrameControl.collapseNetworkUnavailableGrid(); }
                    // The aij callback is raised only when something is attached to it.
                    if (aij != null)
                        aij(this, null);

                    #region Chat Onboarding invite colleagues
                    // For userType "G", the invite panel and the no-colleague grid are hidden.
                    if (MainFrameControl.CurrentSite.userType == "G")
                    {
                        MainFrameControl.inviteColleaguesListControl.Visibility = Visibility.Collapsed;
                        gridNocolleague.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // When the master list holds no real colleagues, the lists, the invite
                        // border and the menu bar are hidden.
                        DataRow[] rows = chatColleagueMasterList.Select();
                        if (CheckColleagues(rows))
                        {
                            gridLists.Visibility = Visibility.Collapsed;
                            brdInvite.Visibility = Visibility.Collapsed;
                            MainFrameControl.chatMenuBar.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            MainFrameControl.inviteColleaguesListControl.Visibility = Visibility.Collapsed;
                            gridNocolleague.Visibility = Visibility.Collapsed;
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                IsDatacontextchangedflag = false;
                SeldaTra.Helper.WriteToLogFile("Chat Colleague List setDataContextToListView() _" + ex.Message.ToString(), LoggingLevel.Normal, null, true);
            }
        }

        private bool CheckColleagues(DataRow[] rows)
        {
            // Returns true when there are no rows, or when every row is the current user, has
            // is_default "true", or has the ID "sameDomainContacts". It returns false at the first
            // row that is none of these. For example, rows for the user and "sameDomainContacts"
            // give true, and one more colleague row gives false.
            if (rows != null && rows.Length > 0)
            {
                foreach (DataRow row in rows)
                {
                    if (!row["chatColleagueID"].Equals(MainFrameControl.CurrentSite.UserPrimaryID) && !row["is_default"].Equals("true") && !row["chatColleagueID"].Equals("sameDomainContacts") && !row["chatColleagueID"].Equals("sameDomainContacts"))
                        return false;
                }
            }
            else
                return true;
            return true;
        }

        public string GetSortFilterToDataRowView()
        {
            // The result is a DataView sort string built from the global sort type and order. The
            // method also sets the menu bar label, so it touches a WPF control and has to run on
            // that control's thread.
            string strSortFilter = string.Empty;
            try
            {
                // An unknown sort type falls through to the Presence case.
                switch (MainFrameControl.chatSortType)
                {
                    case (int)Constants.ChatSortType.Name:
                        if (MainFrameControl.chatSortOrder == (int)Constants.ChatSortOrder.Ascending)
                        {
                            // With Name descending the string is "NetworkContactsType ASC ,
                            // chatScreenname DESC". The contact-type key always stays ascending,
                            // so rows with NetworkContactsType 0 come first.
                            strSortFilter = "NetworkContactsType ASC , chatScreenname ASC";
                        }
                        else
                        {
                            strSortFilter = "NetworkContactsType ASC , chatScreenname DESC";
                        }
                        MainFrameControl.chatMenuBar.txtblkOnline.Text = "Name";
                        break;

                    case (int)Constants.ChatSortType.Level:
                        if (MainFrameControl.chatSortOrder == (int)Constants.ChatSortOrder.Ascending)
                        {
                            // Level sorting has no NetworkContactsType key, and ties on level
                            // always sort by name ascending.
                            strSortFilter = "current_level_int ASC, chatScreenname ASC";
                        }
                        else
                        {
                            strSortFilter = "current_level_int DESC, chatScreenname ASC";
                        }
                        MainFrameControl.chatMenuBar.txtblkOnline.Text = "Level";
                        break;
                    case (int)Constants.ChatSortType.Presence:
                    default:
                        if (MainFrameControl.chatSortOrder == (int)Constants.ChatSortOrder.Ascending)
                        {
                            // With Presence descending, the presence and chatType keys flip, but
                            // the name key stays ascending.
                            strSortFilter = "NetworkContactsType ASC ,chatPresenceType ASC , chatType ASC,chatScreenname ASC";
                        }
                        else
                        {
                            strSortFilter = "NetworkContactsType ASC ,chatPresenceType DESC , chatType DESC,chatScreenname ASC";
                        }
                        MainFrameControl.chatMenuBar.txtblkOnline.Text = "Presence";
                        break;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetSortFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.Normal, null, true);
            }
            return strSortFilter;
        }
        public void SetSortFilterToDataRowView(string SortFilter, bool teamTableSort = false)
        {
            try
            {
                // peopleTable is sorted only when it is set and the sort string is not empty.
                // teamTable follows only under Name sorting.
                if (colleagueListView_People != null && SortFilter != string.Empty && peopleTable != null)
                {
                    peopleTable.DefaultView.Sort = SortFilter;
                    if (MainFrameControl.chatSortType == (int)Constants.ChatSortType.Name && teamTable != null)
                    {
                        teamTable.DefaultView.Sort = SortFilter;
                    }
                }
                // The search view is sorted only when the search list has items and its
                // DataContext is a DataView.
                if (colleagueListView_Search != null && colleagueListView_Search.Items != null && colleagueListView_Search.Items.Count > 0 && SortFilter != string.Empty)
                {
                    DataView dv_datacontext = colleagueListView_Search.DataContext as DataView;
                    if (dv_datacontext != null)
                    {
                        dv_datacontext.Sort = SortFilter;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetSortFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.Normal, null, true);
            }
        }

        public void SetRowFilterToDataRowView(string RowFilter)
        {
            try
            {
                // Only peopleTable's default view gets the filter. Nothing changes while that
                // table is null.
                if (colleagueListView_People != null)
                {
                    if (peopleTable != null)
                    {
                        peopleTable.DefaultView.RowFilter = RowFilter;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetRowFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.Normal, null, true);
            }
        }

        public string GetRowFilterToDataRowView()
        {
            // chatType is compared as text, so online rows need chatType '1'. When blnshowOffline
            // is true, '0' is added with OR.
            string strRowFilter = String.Format("chatType ='{0}'", 1);
            try
            {
                if (blnshowOffline == true)
                {
                    strRowFilter = strRowFilter + String.Format(" OR chatType = '{0}'", 0);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetRowFilterToDataRowView() _" + ex.Message.ToString(), LoggingLevel.Normal, null, true);
            }
            return strRowFilter;
        }

        #endregion

        #region protected methods
        public void VisibleCollgueListBox()
        {
            // Shows the People and Team lists with their grid and hides the search list.
            colleagueListView_Search.Visibility = Visibility.Collapsed;
            colleagueListView_People.Visibility = Visibility.Visible;
            colleagueListView_Team.Visibility = Visibility.Visible;
            gridLists.Visibility = Visibility.Visible;

        }
        public void VisibleCollgueSearchListBox()
        {

            // Hides the grid that holds the People and Team lists and shows the search list.
            gridLists.Visibility = Visibility.Collapsed;
            colleagueListView_Search.Visibility = Visibility.Visible;
        }
        public void CollapsedCollandSearchListBox()
        {

            // Hides the search list and shows the People and Team grid again.
            colleagueListView_Search.Visibility = Visibility.Collapsed;
            gridLists.Visibility = Visibility.Visible;
        }
        public void CheckDataviewHAsRecords(DataView dv, bool IsinSearch)
        {
            // Invoke waits until the UI thread finishes. A null view throws inside the lambda, and
            // the exception is logged.
            this.Dispatcher.Invoke(new UpdaterDelegate(() =>
            {
                try
                {
                    // With rows present, the empty panel is hidden and the list matching the mode
                    // is shown.
                    if (dv.Count > 0)
                    {
                        MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Collapsed;
                        if (!IsinSearch)
                        {
                            VisibleCollgueListBox();
                        }
                        else
                        {
                            VisibleCollgueSearchListBox();
                        }
                    }
                    else
                    {
                        MainFrameControl.txtColleaguesMessage.Text = "No results found";
                        MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Visible;
                        // Outside search mode, the panel is hidden again if the master list has
                        // rows. For example, five rows that are all offline, with offline contacts
                        // hidden, give a count of 0 but no empty panel.
                        if (!IsinSearch)
                        {
                            if (chatColleagueMasterList != null)
                            {
                                if (chatColleagueMasterList.Rows.Count > 0)
                                {
                                    MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("CheckDataviewHAsRecords() _" + ex.Message.ToString(), LoggingLevel.Normal, null, true);
                }
            }), new object[0]);
        }

        #endregion
        #region private methods
        /// <summary>
        /// show/hide request processing error
        /// </summary>
        private void ShowRequestProcessingError(bool proxyError = false)
        {
            // BeginInvoke queues the update and returns at once. With no network, the network
            // message wins even when proxyError is set.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainFrameControl.gridChatFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                MainFrameControl.chatColleaguesListControl.IsEnabled = true;
                string lstrError = "There was an error processing this request.";
                if (proxyError)
                    lstrError = "Unable to process this request, please check your proxy settings.";
                MainFrameControl.txtColleaguesMessage.Text = !MainFrameControl.isNetworkAvailable ? "No network available!!! Try again." : lstrError;
                MainFrameControl.emptyColleaguesPanel.Visibility = Visibility.Visible;
            }));
        }
        /// <summary>
        /// set filtered row to datatable 
        /// </summary>
        public void SetFilteredRow(DataTable pdtFilteredDatatable, int pintFilteredDatatableIndex, DataTable pdtSortedDataTable)
        {
            try
            {
                // Values are copied by ItemArray, so both tables need matching column order. A bad
                // index or an array longer than the column list throws, and the error is logged.
                DataRow filteredDatatableRow = pdtFilteredDatatable.Rows[pintFilteredDatatableIndex];
                DataRow row = pdtSortedDataTable.NewRow();
                row.ItemArray = filteredDatatableRow.ItemArray;
                // The position is past the end, and DataRowCollection.InsertAt adds the row at the
                // end in that case.
                pdtSortedDataTable.Rows.InsertAt(row, pdtSortedDataTable.Rows.Count + 1);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("Chat Colleague List SetFilteredRow() _" + ex.Message.ToString(), LoggingLevel.Normal, null, true);
            }
        }

        #endregion
    }
}
