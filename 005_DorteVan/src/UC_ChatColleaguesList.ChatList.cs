/*
 * Builds the chat sidebar's data from three blocking server requests and hands it to the list
 * views. createChatList fetches followed users, then team groups, then office-chat conversations.
 * Each response is checked first for an account error, which logs out, and then for a connection
 * failure, which shows the processing error and stops. Accepted entries become rows in
 * chatColleagueMasterList, while remote picture URLs go to refresh_previewURL_dataTable and
 * unresolved level images to level_badges_image_DataTable, and StartRefreshImageThumbnailThread
 * runs background threads over those two tables. IsFetchStarted makes a call return at once while
 * an earlier one is still marked in progress; GetDownloadBadgeImages caches a badge image on disk
 * and ChangeScrollView detaches the list views' sources.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using SeldaTra;
using Application = System.Windows.Application;
using Point = System.Windows.Point;
using System.Windows.Threading;
using System.Windows.Documents;
using System.Web;
using System.Collections.Generic;
using Hardcodet.Wpf.TaskbarNotification;
using System.Net.NetworkInformation;
using System.Dynamic;
using System.Drawing;
using Image = System.Windows.Controls.Image;

namespace DorteVan
{   
    public partial class UC_ChatColleaguesList : UserControl, IDisposable
    {
        #region chatlist

        /// <summary>
        /// Posts its work to the control's dispatcher and returns at once, so it can be called from
        /// any thread while the list views are touched only on the UI thread. The team expander is
        /// shown and both list views are detached from their item sources.
        /// </summary>
        private void ChangeScrollView()
        {

            // This catch only sees failures in queuing the work; exceptions thrown while the
            // posted work runs are handled by the inner catch on the UI thread.
            try
            {

                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {

                        DisablePeopleTabAnimation();
                        
                        ExpanderTeam.Visibility = System.Windows.Visibility.Visible;

                        // Setting ItemsSource to null clears what the list shows; it is skipped
                        // for a list that is null or already shows no items.
                        if (colleagueListView_People != null && colleagueListView_People.Items.Count > 0)
                        {

                            colleagueListView_People.ItemsSource = null;
                        }
                        if (colleagueListView_Team != null && colleagueListView_Team.Items.Count > 0)
                        {

                            colleagueListView_Team.ItemsSource = null;
                        }
                    }


                    catch (System.Exception e)
                    {
                        Helper.WriteToLogFile("createchatlist ChangeScrollView.Rows.Add ::" + e.Message, LoggingLevel.NormalLevel, null, true);
                    }

                }));

            }
            catch (System.Exception e)
            {
                Helper.WriteToLogFile("createchatlist ChangeScrollView.Rows.Add ::" + e.Message, LoggingLevel.NormalLevel, null, true);
            }
        }

        /// <summary>
        /// Blocks on three server calls and posts all UI work to dispatchers. Nothing is fetched
        /// unless Constants.loggedInState is 1, yet the finally block still runs. An account error
        /// or connection failure on any request returns early and skips the binding at the end.
        /// </summary>
        public void createChatList()
        {
            Helper.WriteToLogFile("Inside createChatList----IsFetchStarted::" + IsFetchStarted, LoggingLevel.LowLevel, null, false);
            // This return is outside the try, so it does not reach the finally block and does not
            // clear the flag that the running call owns.
            if (IsFetchStarted)
            {
                return;
            }
            try
            {
                IsFetchStarted = true;
                OutlookContactsCompletedHandler contactsCompleteHandler = new OutlookContactsCompletedHandler(UC_ChatColleaguesList_OutlookContactsCompleted);
                // Delegates built from the same target and method compare equal, so Contains finds
                // a handler added by an earlier call and the subscription is not repeated each
                // time the list is rebuilt.
                if ((aik == null) || (!aik.GetInvocationList().Contains(contactsCompleteHandler)))
                {
                    OutlookContactsCompleted += contactsCompleteHandler;
                }

                if (Constants.loggedInState == 1)
                {
                    FenroDorJsonConnector _FenroDorConnector = null;
                    // The connector is built outside the inner try, so a failure here goes to the
                    // outer catch.
                    _FenroDorConnector = new FenroDorJsonConnector(this.MainFrameControl.CurrentSite.URL);
                    try
                    {
                        String returnJsonString = "";

                        Helper.WriteToLogFile("Inside createChatList----getOnlineColleaguesList", LoggingLevel.LowLevel, null, false);

                        returnJsonString = _FenroDorConnector.getOnlineColleaguesList(Constants.COOKIE, MainFrameControl.domainID);
                        // A non-empty response that parses to a DataSet holding an "error" table
                        // is checked for a suspended domain or deactivated user; other errors fall
                        // through to the checks below. The response is parsed once for the test
                        // and again inside the block.
                        if (returnJsonString != string.Empty && _FenroDorConnector.GetDataSetFromJSON(returnJsonString).Tables["error"] != null)
                        {
                            DataSet tempDataSet = _FenroDorConnector.GetDataSetFromJSON(returnJsonString);
                            bool isDomainSuspendedOrUserDeactivated = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            if (isDomainSuspendedOrUserDeactivated)
                            {

                                // Logout is started as an asynchronous delegate call from the UI
                                // thread and the error text is shown; this thread returns at once
                                // without building anything.
                                this.Dispatcher.BeginInvoke((Action)(() =>
                                    {
                                        UpdateNotificationUIDelegate updateNotificationUIDelegateInvoker = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                        updateNotificationUIDelegateInvoker.BeginInvoke(null, null);
                                        String errorMessages = MainFrameControl.getErrorMessageString(tempDataSet);
                                        ConnectorHelper.ShowMessage(errorMessages, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false);

                                    }));
                                return;
                            }
                        }

                        // Connection failures are recognised by error text in the response body,
                        // by the connector's SERVERTIMEOUT marker, or by the main frame reporting
                        // no network. In that case the marker is cleared, the processing error is
                        // shown and the method returns before the shared tables are replaced, so
                        // the previous list data stays in the fields.
                        if (returnJsonString.ToLower().Contains("no connection could be made because the target machine actively refused it") || returnJsonString.ToLower().Contains("the remote name could not be resolved") || _FenroDorConnector.serverError == "SERVERTIMEOUT" || (MainFrameControl != null && MainFrameControl.isNetworkAvailable == false))
                        {
                            bool isConnected = false;
                            if (MainFrameControl != null && MainFrameControl.isNetworkAvailable == false)
                            {
                                isConnected = MainFrameControl.isNetworkAvailable;
                            }
                            Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 1= " + _FenroDorConnector.serverError + "::" + returnJsonString + "::" + isConnected, LoggingLevel.NormalLevel, null, false);
                            if (_FenroDorConnector.serverError == "SERVERTIMEOUT")
                            {
                                _FenroDorConnector.serverError = string.Empty;
                            }
                            ShowRequestProcessingError(true);
                            return;
                        }
                        MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

                        DataSet onlineColleagueLstdataSet = null;
                        DataRow chatDataRow = null;
                        DataRow refreshImageDataRow = null;
                        // From here on the shared tables are replaced by fresh, empty instances; a
                        // later early return leaves them partly filled and unbound. dv_master is
                        // cleared alongside them.
                        dv_master = null;
                        chatColleagueMasterList = new DataTable();
                        Changes_People_Team_Table();
                        refresh_previewURL_dataTable = new DataTable();


                        // The master list and the refresh table get the same column layout, which
                        // is why the refresh rows below can carry chatColleagueID,
                        // chatconversation_type and chatPhoto.
                        chatColleagueMasterList = InitializeDatatable_listview(chatColleagueMasterList);
                        refresh_previewURL_dataTable = InitializeDatatable_listview(refresh_previewURL_dataTable);
                        level_badges_image_DataTable = new DataTable();

                        level_badges_image_DataTable = Initialize_level_badges_imageDataTable(level_badges_image_DataTable);


                        // A blank users response leaves isZeroFollowers as it was; a response
                        // without a "users" table sets it to true.
                        if (returnJsonString.Trim() != string.Empty)
                        {
                            onlineColleagueLstdataSet = _FenroDorConnector.GetDataSetFromJSON(returnJsonString);
                            if (onlineColleagueLstdataSet.Tables["users"] != null)
                            {
                                MainFrameControl.isZeroFollowers = false;

                                DataTable AppendUserstable = onlineColleagueLstdataSet.Tables["users"];

                                // Each user yields at most one "chat" row. A failure on one user
                                // is logged and skips only that user, because the row is added
                                // near the end of the try block.
                                for (int i = 0; i < AppendUserstable.Rows.Count; i++)
                                {
                                    try
                                    {
                                        // Stops building when the user logs out during the fetch;
                                        // rows added so far are still bound at the end.
                                        if (Constants.loggedInState == 0)
                                        {
                                            break;
                                        }
                                        string userID = AppendUserstable.Rows[i]["id"].ToString();
                                        // Duplicate ids in the response are skipped by querying
                                        // for an existing chat row with the same id. Example: ids
                                        // 7, 9, 7 give two rows.
                                        if (chatColleagueMasterList.Select("chatColleagueID='" + userID + "' and chatconversation_type='chat'").Length == 0)
                                        {

                                            // Three rows are prepared together; the badge row is
                                            // held in the field ldrTemplevel_badgesDataRow, not in
                                            // a local.
                                            chatDataRow = chatColleagueMasterList.NewRow();
                                            refreshImageDataRow = refresh_previewURL_dataTable.NewRow();
                                            ldrTemplevel_badgesDataRow = level_badges_image_DataTable.NewRow();

                                            // Msg person and Team Table value updation
                                            chatDataRow["chatconversation_type"] = "chat";
                                            chatDataRow["chatColleagueID"] = AppendUserstable.Rows[i]["id"];
                                            refreshImageDataRow["chatColleagueID"] = AppendUserstable.Rows[i]["id"];
                                            refreshImageDataRow["chatconversation_type"] = "chat";
                                            chatDataRow["chatEmailID"] = AppendUserstable.Rows[i]["email"];
                                            // Every user row is tagged FOLLOWERSUSER with
                                            // NetworkContactsType 0; group rows take conv_sub_type
                                            // from the server or use ADHOC.
                                            chatDataRow["conv_sub_type"] = "FOLLOWERSUSER";
                                            chatDataRow["NetworkContactsType"] = 0;
                                            if (AppendUserstable.Columns.Contains("user_type"))
                                            {
                                                chatDataRow["user_type"] = AppendUserstable.Rows[i]["user_type"].ToString();
                                            }


                                            string Username = string.Empty;
                                            string Firstname = string.Empty;
                                            // Names arrive URL-escaped; they are unescaped and
                                            // passed through
                                            // Helper.GetSpecialCharactersFromString, and the same
                                            // text is handed on as Username.
                                            if (AppendUserstable.Rows[i]["name"] != null)
                                            {
                                                Username = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(AppendUserstable.Rows[i]["name"])));

                                                chatDataRow["chatScreenname"] = Username;

                                            }
                                            setImageOrProfilePlaceHolderRow(AppendUserstable, chatDataRow, i, Username,"chat");

                                            // An empty presence_string becomes "Offline", and that
                                            // text also backs customStatusText and the presence
                                            // icon below.
                                            String exPresenceString = AppendUserstable.Rows[i]["presence_string"].ToString();
                                            if (exPresenceString == string.Empty)
                                            {
                                                exPresenceString = "Offline";
                                            }
                                            // customStatusText falls back to the presence text
                                            // when the column is missing or its value is empty.
                                            // Example: presence_string "" and custom_status ""
                                            // give "Offline" for both.
                                            if (AppendUserstable.Columns.Contains("custom_status"))
                                            {
                                                if (AppendUserstable.Rows[i]["custom_status"] != null && Convert.ToString(AppendUserstable.Rows[i]["custom_status"]) != string.Empty)
                                                {
                                                    chatDataRow["customStatusText"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(AppendUserstable.Rows[i]["custom_status"])));
                                                }
                                                else
                                                {
                                                    chatDataRow["customStatusText"] = exPresenceString;
                                                }
                                               
                                            }
                                            else
                                            {
                                                chatDataRow["customStatusText"] = exPresenceString;
                                            }
                                            // Visibility is stored in the row as the text
                                            // "Visible" or "Collapsed", chosen from the main
                                            // frame's customStatusFlag.
                                            if (MainFrameControl.customStatusFlag)
                                            {
                                                chatDataRow["customStatusTextVisibility"] = "Visible";
                                            }
                                            else
                                            {
                                                chatDataRow["customStatusTextVisibility"] = "Collapsed";
                                            }

                                            if (AppendUserstable.Columns.Contains("active_at"))
                                            {
                                                chatDataRow["active_at"] = AppendUserstable.Rows[i]["active_at"];
                                            }
                                            // The row starts with the bundled placeholder picture;
                                            // the server image_url is kept in chatWebURL and
                                            // copied into the refresh row, and
                                            // refresh_previewURL_dataTable is the table
                                            // StartRefreshImageThumbnailThread passes to
                                            // RefreshImageThumbnail.
                                            chatDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                            refreshImageDataRow["chatPhoto"] = AppendUserstable.Rows[i]["image_url"];
                                            chatDataRow["chatWebURL"] = AppendUserstable.Rows[i]["image_url"];

                                            // chatPresence keeps the server's presence option,
                                            // while chatPresenceString keeps the text after the
                                            // "Offline" fallback, which setPresenceVisibilityRow
                                            // uses for the icon.
                                            chatDataRow["chatPresence"] = AppendUserstable.Rows[i]["presence_option_id"];
                                            chatDataRow["chatPresenceString"] = exPresenceString;

                                            setPresenceVisibilityRow(exPresenceString, chatDataRow);


                                            if (AppendUserstable.Columns.Contains("conversation_id"))
                                            {
                                                chatDataRow["chatconversation_id"] = AppendUserstable.Rows[i]["conversation_id"];
                                            }

                                            // User rows start with the mute icon hidden.
                                            chatDataRow["muteVisibility"] = "Collapsed";
                                            //Adding bagdes
                                            DataTable level_badges_table = onlineColleagueLstdataSet.Tables["level_badges"];

                                            if (level_badges_table != null)
                                            {
                                                // Every badge row whose users_id matches is applied,
                                                // so with several matches the last one wins. The
                                                // match uses the user's users_id column, not the id
                                                // used for the chat row.
                                                for (int level_badges_rowcount_index = 0; level_badges_rowcount_index < level_badges_table.Rows.Count; level_badges_rowcount_index++)
                                                {
                                                    if (AppendUserstable.Rows[i]["users_id"].ToString() == level_badges_table.Rows[level_badges_rowcount_index]["users_id"].ToString())
                                                    {

                                                        chatDataRow["current_level"] = string.Format("Level {0}", level_badges_table.Rows[level_badges_rowcount_index]["current_level"]);
                                                        // Convert.ToInt16 throws on a non-numeric or
                                                        // out-of-range level, which lands in the per-user
                                                        // catch and drops that user.
                                                        chatDataRow["current_level_int"] = Convert.ToInt16(level_badges_table.Rows[level_badges_rowcount_index]["current_level"]);
                                                        chatDataRow["currentBadgeVisibility"] = Visibility.Visible.ToString();

                                                        // When no local level image is found, the row shows
                                                        // a bundled placeholder and the server image URL
                                                        // with its level is recorded in the badge row for
                                                        // later download; a found path is used directly and
                                                        // the badge row is left untouched.
                                                        String levelImageLocalPath = getLocalLevelImage(level_badges_table.Rows[level_badges_rowcount_index]["current_level_img"].ToString());

                                                        if (String.IsNullOrEmpty(levelImageLocalPath))
                                                        {
                                                            chatDataRow["current_level_img"] = "pack://application:,,,/Resources/UserControl/msg_read.png";
                                                            ldrTemplevel_badgesDataRow["current_level_img"] = level_badges_table.Rows[level_badges_rowcount_index]["current_level_img"];
                                                            ldrTemplevel_badgesDataRow["current_level_int"] = Convert.ToInt16(level_badges_table.Rows[level_badges_rowcount_index]["current_level"]);
                                                        }
                                                        else
                                                        {
                                                            chatDataRow["current_level_img"] = levelImageLocalPath;
                                                        }
                                                    }
                                                }
                                            }

                                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire createChatList chatColleagueMasterList", LoggingLevel.LowLevel);
                                            // The lock is taken on the table object created
                                            // earlier in this call, so it only excludes code that
                                            // locks that same instance. An add failure is logged,
                                            // but the refresh row below is still added.
                                            lock (chatColleagueMasterList)
                                            {
                                                try
                                                {
                                                    Helper.WriteToLogFileForLock("Lock  createChatList chatColleagueMasterList", LoggingLevel.LowLevel);
                                                    
                                                    chatColleagueMasterList.Rows.Add(chatDataRow);
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    Helper.WriteToLogFile("createchatlist chatColleagueMasterList.Rows.Add Lock::" + ex.Message, LoggingLevel.NormalLevel, null, true);
                                                }

                                                finally
                                                {
                                                    Helper.WriteToLogFileForLock("Released Lock  createChatList chatColleagueMasterList", LoggingLevel.LowLevel);
                                                }
                                            }

                                            refresh_previewURL_dataTable.Rows.Add(refreshImageDataRow);

                                            // Badge rows are queued only when current_level_int
                                            // holds a non-empty value other than "0"; above, it is
                                            // written only when the local image lookup failed.
                                            // Example: level 3 with no local image is queued.
                                            if (ldrTemplevel_badgesDataRow["current_level_int"].ToString() != "0" && !string.IsNullOrEmpty(ldrTemplevel_badgesDataRow["current_level_int"].ToString()))
                                            {
                                                level_badges_image_DataTable.Rows.Add(ldrTemplevel_badgesDataRow);
                                            }


                                        }

                                    }
                                    catch (System.Exception exFollowers)
                                    {

                                        Helper.WriteToLogFile("createchatlist Ex_1" + exFollowers.Message, LoggingLevel.NormalLevel, null, true);
                                    }
                                }
                            }
                            else
                            {
                                MainFrameControl.isZeroFollowers = true;
                            }
                        }


                        #region GroupChat
                        Helper.WriteToLogFile("Inside createChatList----getTeamGroupList", LoggingLevel.LowLevel, null, false);
                        // The same connector serves the team groups request, and the same error
                        // and connection checks follow, except that the main frame's network flag
                        // is not consulted here.
                        returnJsonString = _FenroDorConnector.getTeamGroupList(Constants.COOKIE);
                        if (returnJsonString != string.Empty && _FenroDorConnector.GetDataSetFromJSON(returnJsonString).Tables["error"] != null)
                        {
                            DataSet tempDataSet = _FenroDorConnector.GetDataSetFromJSON(returnJsonString);
                            bool isDomainSuspendedOrUserDeactivated = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            if (isDomainSuspendedOrUserDeactivated)
                            {

                                this.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    UpdateNotificationUIDelegate updateNotificationUIDelegateInvoker = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                    updateNotificationUIDelegateInvoker.BeginInvoke(null, null);
                                    String errorMessages = MainFrameControl.getErrorMessageString(tempDataSet);
                                    ConnectorHelper.ShowMessage(errorMessages, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false);

                                }));
                                return;
                            }
                        }

                        // Returning here skips the binding at the end, although the fields already
                        // hold the newly built user rows.
                        if (returnJsonString.ToLower().Contains("no connection could be made because the target machine actively refused it") || returnJsonString.ToLower().Contains("the remote name could not be resolved") || _FenroDorConnector.serverError == "SERVERTIMEOUT")
                        {
                            Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 2= " + _FenroDorConnector.serverError + "::" + returnJsonString, LoggingLevel.NormalLevel, null, false);
                            if (_FenroDorConnector.serverError == "SERVERTIMEOUT")
                            {
                                _FenroDorConnector.serverError = string.Empty;
                            }
                            ShowRequestProcessingError(true);
                            return;

                        }

                        // The previous DataSet is cleared before the next request's result is
                        // parsed. If the first response was empty or whitespace,
                        // onlineColleagueLstdataSet is still null here and there is nothing to clear.
                        if (onlineColleagueLstdataSet != null)
                        {
                            onlineColleagueLstdataSet.Clear();
                            onlineColleagueLstdataSet.Dispose();
                        }
                        onlineColleagueLstdataSet = null;
                        chatDataRow = null;

                        if (returnJsonString.Trim() != string.Empty)
                        {
                            onlineColleagueLstdataSet = _FenroDorConnector.GetDataSetFromJSON(returnJsonString);
                            if (onlineColleagueLstdataSet.Tables["teams"] != null)
                            {
                                DataTable tempTable = onlineColleagueLstdataSet.Tables["teams"];

                                // Teams in state "R" are dropped before the loop; Select returns
                                // an array, so removing rows from the table while walking it is
                                // allowed.
                                DataRow[] results = tempTable.Select("[state] = 'R'");
                                foreach (DataRow row in results)
                                {
                                    tempTable.Rows.Remove(row);
                                }

                                // The count is read after the removals, so i walks only the
                                // remaining teams.
                                for (int i = 0; i < tempTable.Rows.Count; i++)
                                {
                                    try
                                    {
                                        // chatColleagueMasterList was created earlier in this
                                        // call, so the break depends on the logout test.
                                        if (Constants.loggedInState == 0 && chatColleagueMasterList != null)
                                        {
                                            break;
                                        }
                                        string conversationId = tempTable.Rows[i]["id"].ToString();
                                        // A team id that already has a groupchat row is skipped,
                                        // so a team repeated in the response yields one row.
                                        if (chatColleagueMasterList.Select("chatColleagueID='" + conversationId + "' and chatconversation_type='groupchat'").Length == 0)
                                        {
                                            chatDataRow = chatColleagueMasterList.NewRow();
                                            refreshImageDataRow = refresh_previewURL_dataTable.NewRow();
                                            chatDataRow["chatconversation_id"] = conversationId;
                                            chatDataRow["creator_id"] = tempTable.Rows[i]["creator_id"].ToString();
                                            chatDataRow["chatconversation_type"] = "groupchat";
                                            chatDataRow["chatColleagueID"] = tempTable.Rows[i]["id"];
                                            chatDataRow["conv_sub_type"] = tempTable.Rows[i]["conv_sub_type"];
                                            refreshImageDataRow["chatColleagueID"] = tempTable.Rows[i]["id"];
                                            refreshImageDataRow["chatconversation_type"] = "groupchat";


                                            chatDataRow["NetworkContactsType"] = 0;

                                            string Username = string.Empty;
                                            string Firstname = string.Empty;
                                            if (tempTable.Rows[i]["name"] != null)
                                            {
                                                Username = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(tempTable.Rows[i]["name"])));
                                                chatDataRow["chatScreenname"] = Username; 

                                            }
                                            setImageOrProfilePlaceHolderRow(tempTable, chatDataRow, i, Username,"groupchat");

                                            // Teams use the user placeholder picture; ADHOC
                                            // conversations below use the group one.
                                            chatDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                            refreshImageDataRow["chatPhoto"] = tempTable.Rows[i]["image_url"];
                                            chatDataRow["chatWebURL"] = tempTable.Rows[i]["image_url"];

                                            setGroupPresenceIconVisibility(chatDataRow);
                                            // has_guest_users holds the text "false" when the
                                            // response lacks the column.
                                            if (tempTable.Columns.Contains("has_guest_users"))
                                            {
                                                chatDataRow["has_guest_users"] = tempTable.Rows[i]["has_guest_users"];
                                            }
                                            else
                                            {
                                                chatDataRow["has_guest_users"] = "false";
                                            }

                                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire createChatList group chatColleagueMasterList", LoggingLevel.LowLevel);
                                            lock (chatColleagueMasterList)
                                            {
                                                try
                                                {
                                                    Helper.WriteToLogFileForLock("Lock  createChatList group chatColleagueMasterList", LoggingLevel.LowLevel);

                                                    chatColleagueMasterList.Rows.Add(chatDataRow);
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    Helper.WriteToLogFile("createchatlist group chatColleagueMasterList.Rows.Add Lock::" + ex.Message, LoggingLevel.NormalLevel, null, true);
                                                }

                                                finally
                                                {
                                                    Helper.WriteToLogFileForLock("Released Lock  createChatList group chatColleagueMasterList", LoggingLevel.LowLevel);
                                                }
                                            }

                                            // Unlike the users pass, teams queue no badge rows.
                                            refresh_previewURL_dataTable.Rows.Add(refreshImageDataRow);
                                        }
                                    }
                                    catch (Exception exGroup)
                                    {
                                        Helper.WriteToLogFile("createchatlist Ex_2" + exGroup.Message, LoggingLevel.NormalLevel, null, true);
                                    }
                                }
                            }
                        }
                        #endregion

                        Helper.WriteToLogFile("Inside createChatList----getOnlineColleaguesListForOfficeChat", LoggingLevel.LowLevel, null, false);
                        // The third response supplies both the mention list and the conversations.
                        returnJsonString = _FenroDorConnector.getOnlineColleaguesListForOfficeChat(Constants.COOKIE);

                        if (returnJsonString != string.Empty && _FenroDorConnector.GetDataSetFromJSON(returnJsonString).Tables["error"] != null)
                        {
                            DataSet tempDataSet = _FenroDorConnector.GetDataSetFromJSON(returnJsonString);
                            bool isDomainSuspendedOrUserDeactivated = MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            if (isDomainSuspendedOrUserDeactivated)
                            {

                                this.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    UpdateNotificationUIDelegate updateNotificationUIDelegateInvoker = new UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout);
                                    updateNotificationUIDelegateInvoker.BeginInvoke(null, null);
                                    String errorMessages = MainFrameControl.getErrorMessageString(tempDataSet);
                                    ConnectorHelper.ShowMessage(errorMessages, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false);

                                }));
                                return;
                            }
                        }

                        if (returnJsonString.ToLower().Contains("no connection could be made because the target machine actively refused it") || returnJsonString.ToLower().Contains("the remote name could not be resolved") || _FenroDorConnector.serverError == "SERVERTIMEOUT")
                        {
                            Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 3= " + _FenroDorConnector.serverError + "::" + returnJsonString, LoggingLevel.NormalLevel, null, false);
                            if (_FenroDorConnector.serverError == "SERVERTIMEOUT")
                            {
                                _FenroDorConnector.serverError = string.Empty;
                            }
                            ShowRequestProcessingError(true);
                            return;

                        }

                        // Disposes the teams DataSet; it is null here when the teams response was
                        // blank, because the reference was cleared after the users pass.
                        if (onlineColleagueLstdataSet != null)
                        {
                            onlineColleagueLstdataSet.Clear();
                            onlineColleagueLstdataSet.Dispose();
                        }
                        onlineColleagueLstdataSet = null;
                        chatDataRow = null;

                        if (returnJsonString.Trim() != string.Empty)
                        {
                            onlineColleagueLstdataSet = _FenroDorConnector.GetDataSetFromJSON(returnJsonString);
                            // Contains is used here where the other passes compare the indexer
                            // with null; both skip a missing table.
                            if (onlineColleagueLstdataSet.Tables.Contains("users"))
                            {
                                // Copy gives an independent table that does not belong to this
                                // DataSet, replacing the previous mention table.
                                ColleaguesTableForMentions = onlineColleagueLstdataSet.Tables["users"].Copy();
                            }
                            // The ail handlers are raised with this control and an empty string
                            // after the mention table is replaced and before conversations are
                            // processed.
                            if (ail != null)
                            {
                                ail.Invoke(this, "");
                            }

                            // isZeroFollowers becomes false when conversations exist, even if the
                            // users request returned none; a missing "conversations" table leaves
                            // it as it was.
                            if (onlineColleagueLstdataSet.Tables["conversations"] != null)
                            {
                                MainFrameControl.isZeroFollowers = false;

                                DataTable AppendUserstable = onlineColleagueLstdataSet.Tables["conversations"];
                                for (int i = 0; i < AppendUserstable.Rows.Count; i++)
                                {
                                    try
                                    {
                                        if (Constants.loggedInState == 0)
                                        {
                                            break;
                                        }

                                        string conversationId = AppendUserstable.Rows[i]["id"].ToString();
                                        bool isAdhoc = false;
                                        // Conversations already present as groupchat rows are
                                        // skipped; every other conversation is added once as an
                                        // ADHOC group row. Example: teams gave id 12,
                                        // conversations list 12 and 40, so only 40 is added.
                                        if (chatColleagueMasterList.Select("chatColleagueID='" + conversationId + "' and chatconversation_type='groupchat'").Length == 0)
                                        {
                                            isAdhoc = true;
                                        }

                                        if (isAdhoc)
                                        {
                                            chatDataRow = chatColleagueMasterList.NewRow();
                                            refreshImageDataRow = refresh_previewURL_dataTable.NewRow();

                                            chatDataRow["creator_id"] = AppendUserstable.Rows[i]["creator_id"].ToString();
                                            chatDataRow["chatconversation_type"] = "groupchat";
                                            chatDataRow["chatColleagueID"] = conversationId;
                                            chatDataRow["chatconversation_id"] = conversationId;
                                            chatDataRow["conv_sub_type"] = "ADHOC";
                                            refreshImageDataRow["chatColleagueID"] = conversationId;
                                            chatDataRow["NetworkContactsType"] = 0;

                                            string Username = string.Empty;
                                            string Firstname = string.Empty;
                                            if (AppendUserstable.Rows[i]["name"] != null)
                                            {
                                                Username = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(AppendUserstable.Rows[i]["name"])));
                                                chatDataRow["chatScreenname"] = Username;

                                            }

                                            setImageOrProfilePlaceHolderRow(AppendUserstable, chatDataRow, i, Username,"groupchat");

                                            chatDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultgroup.png";
                                            // Conversation pictures come from the "photo" column,
                                            // not image_url as for users and teams.
                                            refreshImageDataRow["chatPhoto"] = AppendUserstable.Rows[i]["photo"];
                                            chatDataRow["chatWebURL"] = AppendUserstable.Rows[i]["photo"];
                                            refreshImageDataRow["chatconversation_type"] = "groupchat";
                                            setGroupPresenceIconVisibility(chatDataRow);
                                            if (AppendUserstable.Columns.Contains("has_guest_users"))
                                            {
                                                chatDataRow["has_guest_users"] = AppendUserstable.Rows[i]["has_guest_users"];
                                            }
                                            else
                                            {
                                                chatDataRow["has_guest_users"] = "false";
                                            }

                                            // is_muted and mute_end_time are copied only when both
                                            // columns exist; the mute icon is shown when is_muted
                                            // reads "true" in any letter case.
                                            if (AppendUserstable.Columns.Contains("is_muted") && AppendUserstable.Columns.Contains("mute_end_time"))
                                            {
                                                chatDataRow["is_muted"] = AppendUserstable.Rows[i]["is_muted"];
                                                chatDataRow["mute_end_time"] = AppendUserstable.Rows[i]["mute_end_time"];
                                            }

                                            if (AppendUserstable.Columns.Contains("is_muted") && chatDataRow["is_muted"].ToString().ToLower() == "true")
                                            {
                                                chatDataRow["is_mute"] = "pack://application:,,,/Resources/UserControl/mute.png";
                                                chatDataRow["muteVisibility"] = "Visible";

                                            }

                                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire createChatList adhoc chatColleagueMasterList", LoggingLevel.LowLevel);
                                            lock (chatColleagueMasterList)
                                            {
                                                try
                                                {
                                                    Helper.WriteToLogFileForLock("Lock  createChatList adhoc chatColleagueMasterList", LoggingLevel.LowLevel);
                                                    chatColleagueMasterList.Rows.Add(chatDataRow);
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    Helper.WriteToLogFile("createchatlist adhoc chatColleagueMasterList.Rows.Add Lock::" + ex.Message, LoggingLevel.NormalLevel, null, true);
                                                }

                                                finally
                                                {
                                                    Helper.WriteToLogFileForLock("Released Lock  createChatList adhoc chatColleagueMasterList", LoggingLevel.LowLevel);
                                                }
                                            }

                                            refresh_previewURL_dataTable.Rows.Add(refreshImageDataRow);
                                        }
                                    }
                                    catch (Exception exAdhoc)
                                    {
                                        Helper.WriteToLogFile("createchatlist Ex_3" + exAdhoc.Message, LoggingLevel.NormalLevel, null, true);
                                    }
                                }
                            }
                        }
                        // The flag is set before binding is queued; GetOutlookandWhtsNewContacts
                        // clears it.
                        IsDatacontextchangedflag = true;

                        // Binding is queued on the control's dispatcher with false as its
                        // argument; this thread does not wait for it.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdaterDelegateDatacontext(setDataContextToListView), false);

                        // Presence in the chat tab is refreshed on the main frame's dispatcher,
                        // only if that tab exists when the posted work runs.
                        MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate()
                        {
                            if (MainFrameControl.tabchatscreen != null)
                            {
                                MainFrameControl.tabchatscreen.RefreshPresenceStatus();
                            }

                        }));

                        // GetTeams runs on its own thread so this method does not wait for it; its
                        // failures are logged on that thread.
                        Thread GetTeamsThread = new Thread(new ThreadStart(delegate ()
                        {
                            try
                            {
                                MainFrameControl.GetTeams("", false);
                            }
                            catch (System.Exception ex)
                            {
                                Helper.WriteToLogFile("Mainframe.cs GetTeams();:- " + ex.Message.ToString(), SeldaTra.LoggingLevel.NormalLevel, null, true);
                            }
                        }));
                        // SetApartmentState must be called before Start, or it throws.
                        GetTeamsThread.SetApartmentState(ApartmentState.STA);
                        GetTeamsThread.Start();
                    }
                    catch (System.Exception ex)
                    {
                        // A failure anywhere in the fetch and build shows the processing error;
                        // the connector's serverError, when present, is added to the log.
                        String serverError = string.Empty;
                        if (_FenroDorConnector != null && _FenroDorConnector.serverError != null)
                        {
                            serverError = _FenroDorConnector.serverError;
                        }
                        Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 4= " + serverError + "::" + ex.Message, LoggingLevel.NormalLevel, null, false);
                        ShowRequestProcessingError(true);
                    }
                }
            }
            catch (System.Exception ex)
            {
                
                // Reached for failures outside the inner try, such as the handler subscription or
                // creating the connector.
                Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 5= ::" + ex.Message, LoggingLevel.NormalLevel, null, false);
                ShowRequestProcessingError(true);
            }
            finally
            {
                // Runs on every exit from the try, early returns included, so the guard is
                // released and firstTimeLaunch is cleared even when nothing was fetched.
                MainFrameControl.firstTimeLaunch = false;
                IsFetchStarted = false;
            }
        }

        /// <summary>
        /// Clears IsDatacontextchangedflag on both paths; it fetches nothing.
        /// </summary>
        public void GetOutlookandWhtsNewContacts()
        {

            try
            {
                if (IsDatacontextchangedflag == true)
                {
                    IsDatacontextchangedflag = false;
                }
            }
            catch (Exception ex)
            {
                IsDatacontextchangedflag = false;
                Helper.WriteToLogFile("GetOutlookandWhtsNewContacts Ex_" + ex.Message.ToString(), SeldaTra.LoggingLevel.NormalLevel, null, true);
            }

        }

        /// <summary>
        /// Restarts the two image workers: a previous worker still alive is aborted and replaced by
        /// a new STA thread. Each lambda reads its table field when it runs, not when the thread is
        /// created, so it sees whatever table createChatList has stored by then. Threads are only
        /// started when MainFrameControl exists and loggedInState is 1.
        /// </summary>
        public void StartRefreshImageThumbnailThread()
        {
            try
            {
                if (lthrThread != null && lthrThread.IsAlive)
                {
                    // Thread.Abort raises ThreadAbortException in the running worker, ending a
                    // refresh pass that is under way.
                    lthrThread.Abort();
                }
                this.lthrThread = new Thread(() =>
                {

                    if (refresh_previewURL_dataTable != null)
                    {
                        RefreshImageThumbnail(refresh_previewURL_dataTable, false);
                    }

                });
                lthrThread.SetApartmentState(ApartmentState.STA);
                // The if has no braces and covers only Start; an unstarted thread is left in the
                // field.
                if (MainFrameControl != null && Constants.loggedInState == 1)
                    lthrThread.Start();

                if (levelbadgesThread != null && levelbadgesThread.IsAlive)
                {
                    levelbadgesThread.Abort();
                }
                this.levelbadgesThread = new Thread(() =>
                {

                    // The badge worker does nothing when the table is missing or empty.
                    if (level_badges_image_DataTable != null && level_badges_image_DataTable.Rows.Count > 0)
                    {
                        RefreshLevelAndBadgeImage(level_badges_image_DataTable);
                    }

                });
                levelbadgesThread.SetApartmentState(ApartmentState.STA);
                if (MainFrameControl != null && Constants.loggedInState == 1)
                    levelbadgesThread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartRefreshImageThumbnailThread" + ex.Message.ToString(), LoggingLevel.NormalLevel, null, true);
            }
        }

        /// <summary>
        /// Returns a local path for a badge image, downloading it on first use into Temp\badges
        /// under the app data path. The file name is the URL's last segment, so two URLs ending in
        /// the same name share one cached file. Example: a URL ending in /level3.png maps to
        /// ...\Temp\badges\level3.png.
        /// </summary>
        public string GetDownloadBadgeImages(string strURL)
        {
            // Setting the path to badges folder
            string badgesPath = string.Format("{0}\\Temp\\badges", Helper.GetFenroDorDataPath());

            // Creating badges folder if it does not exist

            if (!Directory.Exists(badgesPath))
            {
                // CreateDirectory also creates missing parent folders.
                Directory.CreateDirectory(badgesPath);
            }

            // Setting local badge image path 
            string defaultPhotoPath = string.Format("{0}\\{1}", badgesPath, Path.GetFileName(strURL));

            // Return if badge image already exists
            if (File.Exists(defaultPhotoPath))
            {
                // A cached file is returned without being checked against the server.
                return defaultPhotoPath;
            }

            //Download image from server to local path 
            byte[] imageData = null;
            // The proxy from the app settings is applied only when a download is made.
            WebClient webClient = new WebClient();
            if (strURL != String.Empty)
            {
                webClient.Proxy = Helper.CreateProxyFromSettings();
                // DownloadData throws WebException on failure, which this method does not catch,
                // so it reaches the caller.
                imageData = webClient.DownloadData(strURL);
            }
            // imageData stays null only when the URL was empty, and then the empty string is
            // returned.
            if (imageData != null)
            {
                MemoryStream ms = new MemoryStream(imageData);
                // The bytes are decoded with System.Drawing before saving, so data that is not an
                // image throws here instead of being written to the cache.
                System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
                img.Save(defaultPhotoPath);
                return defaultPhotoPath;
            }
          
            return string.Empty;
        }

        #endregion


    }
}
