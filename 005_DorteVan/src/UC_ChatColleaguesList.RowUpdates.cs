/*
 * Keeps the chat colleague DataTables in step with incoming presence, display-name, group-name,
 * mute and custom-status changes, and tears down the control's background threads and tables. Each
 * update method finds rows with DataTable.Select filters on chatColleagueID and
 * chatconversation_type, locks the table object, and edits the rows inside a synchronous
 * Dispatcher.Invoke so the changes happen on the UI thread that owns the bound list views.
 * chatColleagueMasterList holds the main rows. setPresenceForID also patches chatColleagueList
 * when the search view exists, and passes presence for IDs it cannot find to the inbox control. A
 * data-context change starts a five-second one-shot timer whose tick starts the contact fetch off
 * the UI thread.
 */
using System;
using System.Data;
using System.Linq;
using DorteVan;
using SeldaTra;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DorteVan
{
    public partial class UC_ChatColleaguesList : UserControl, IDisposable, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Applies one presence update to the one-to-one ("chat") row for puserID, first in
        /// chatColleagueMasterList and then in chatColleagueList. Each table is handled by the same
        /// sequence: select the row, lock the table, then write the columns on the UI thread. Only
        /// the first matching row is changed. Failures inside the UI-thread work are logged and
        /// dropped, so the caller never sees an exception. When the ID is missing from a table that
        /// exists, the update goes to the inbox control instead. An ID missing from both tables
        /// therefore reaches SetPresence once per table.
        /// </summary>
        public void setPresenceForID(string puserID, string ppresenceID, string pstatusText, string pstruserName,
            string pstruserImage, string pstrplatform, string customStatusText, string strActiveAt)
        {
            try
            {
                if (chatColleagueMasterList != null)
                {
                    // The rows are selected before the lock is taken. The lambda below closes over
                    // this array, so it works on the rows that matched at this moment.
                    DataRow[] ldrDataRow = chatColleagueMasterList.Select("chatColleagueID='" + puserID + "' and chatconversation_type='chat'");
                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire setPresenceForID chatColleagueMasterList",
                                LoggingLevel.LOCK);
                    lock (chatColleagueMasterList)
                    {
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock  setPresenceForID chatColleagueMasterList",
                                LoggingLevel.LOCK);
                            // Invoke blocks until the lambda finishes on the UI thread. The lock
                            // therefore stays held for the whole row edit, and the "Released" log
                            // line below comes only after the row has been written.
                            this.Dispatcher.Invoke(
                                 new UpdaterDelegate(() =>
                                {
                                    try
                                    {
                                        // A non-empty match gets every presence column rewritten.
                                        // An empty array falls to the else-if branch. A null array
                                        // matches neither branch, and nothing happens.
                                        if (ldrDataRow != null && ldrDataRow.Length > 0 && ldrDataRow[0] != null)
                                        {
                                            ldrDataRow[0]["active_at"] = strActiveAt;
                                            ldrDataRow[0]["chatPresence"] = ppresenceID;
                                            ldrDataRow[0]["chatPresenceString"] = pstatusText;
                                            try
                                            {
                                                // The name arrives URL-escaped, so "A%20B" is stored
                                                // as "A B" after GetSpecialCharactersFromString runs
                                                // on it. If UnescapeDataString throws, for example
                                                // on a null name, the catch stores the raw value
                                                // instead.
                                                ldrDataRow[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(pstruserName)));
                                            }
                                            catch (Exception ex)
                                            {
                                                ldrDataRow[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(pstruserName);
                                            }
                                            // Only an exact empty string falls back to the
                                            // presence text. A null custom status takes this
                                            // branch, throws inside UnescapeDataString, and ends
                                            // up stored through the raw fallback.
                                            if(customStatusText != string.Empty)
                                            {
                                                try
                                                {
                                                    ldrDataRow[0]["customStatusText"] = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(customStatusText)));
                                                }
                                                catch (Exception ex)
                                                {
                                                    ldrDataRow[0]["customStatusText"] = Helper.GetSpecialCharactersFromString(customStatusText);
                                                }
                                            }
                                            else
                                            {
                                                ldrDataRow[0]["customStatusText"] = pstatusText;
                                            }
                                            // Visibility is stored as the text of a WPF Visibility
                                            // value. The same flag mapping is applied to every
                                            // chat row by setCustomStatusVisiblity.
                                            if(MainFrameControl.customStatusFlag)
                                            {
                                                ldrDataRow[0]["customStatusTextVisibility"] = "Visible";
                                            }
                                            else
                                            {
                                                ldrDataRow[0]["customStatusTextVisibility"] = "Collapsed";
                                            }
                                            // Runs after all the other columns are set, so it sees
                                            // the row already updated with the new presence.
                                            setPresenceVisibilityRow(pstatusText, ldrDataRow[0]);
                                        }
                                        else if (ldrDataRow != null && ldrDataRow.Length == 0)
                                        {
                                            // The ID is not in this list, so the whole update is
                                            // passed on unchanged to the inbox control.
                                            MainFrameControl.InboxControl.SetPresence(puserID, ppresenceID, pstatusText, pstruserName,
                                                pstruserImage, pstrplatform, customStatusText, strActiveAt);
                                        }
                                        ldrDataRow = null;
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFileForLock("Exception  setPresenceForID chatColleagueMasterList::" + ex.StackTrace,
                                            LoggingLevel.LOCK);
                                    }
                                })
                                );
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("setPresenceForID=chatColleagueMasterList Lock" + ex.Message,
                                LoggingLevel.ERROR);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock setPresenceForID chatColleagueMasterList",
                                LoggingLevel.LOCK);
                        }
                    }
                }
                // The secondary list is patched only while the search view exists. When
                // colleagueListView_Search is null, chatColleagueList is left stale even if it is
                // not null.
                if (colleagueListView_Search != null && chatColleagueList != null)
                {
                    // This block repeats the master-list logic step for step against
                    // chatColleagueList. Any change to the column handling above must be copied
                    // here to keep the two tables consistent.
                    DataRow[] ldrDataRow = chatColleagueList.Select("chatColleagueID='" + puserID + "' and chatconversation_type='chat'");
                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire setPresenceForID chatColleagueList",
                                LoggingLevel.LOCK);
                    lock (chatColleagueList)
                    {
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock  setPresenceForID chatColleagueList",
                                LoggingLevel.LOCK);
                            this.Dispatcher.Invoke(
                                 new UpdaterDelegate(() =>
                                 {
                                     try
                                     {
                                         if (ldrDataRow != null && ldrDataRow.Length > 0 && ldrDataRow[0] != null)
                                         {
                                             ldrDataRow[0]["active_at"] = strActiveAt;
                                             ldrDataRow[0]["chatPresence"] = ppresenceID;
                                             ldrDataRow[0]["chatPresenceString"] = pstatusText;

                                             try
                                             {
                                                 ldrDataRow[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(pstruserName)));
                                             }
                                             catch (Exception ex)
                                             {
                                                 ldrDataRow[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(pstruserName);
                                             }
                                             if (customStatusText != string.Empty)
                                             {
                                                 try
                                                 {
                                                     ldrDataRow[0]["customStatusText"] = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(customStatusText)));
                                                 }
                                                 catch (Exception ex)
                                                 {
                                                     ldrDataRow[0]["customStatusText"] = Helper.GetSpecialCharactersFromString(customStatusText);
                                                 }
                                             }
                                             else
                                             {
                                                 ldrDataRow[0]["customStatusText"] = pstatusText;
                                             }
                                             if (MainFrameControl.customStatusFlag)
                                             {
                                                 ldrDataRow[0]["customStatusTextVisibility"] = "Visible";
                                             }
                                             else
                                             {
                                                 ldrDataRow[0]["customStatusTextVisibility"] = "Collapsed";
                                             }
                                             setPresenceVisibilityRow(pstatusText, ldrDataRow[0]);
                                         }
                                         else if (ldrDataRow != null && ldrDataRow.Length == 0)
                                         {
                                             // This is the second place the inbox can receive the
                                             // same update, for an ID that is also missing from
                                             // chatColleagueList.
                                             MainFrameControl.InboxControl.SetPresence(puserID, ppresenceID, pstatusText, pstruserName,
                                                 pstruserImage, pstrplatform, customStatusText, strActiveAt);
                                         }
                                         ldrDataRow = null;
                                     }
                                     catch (Exception ex)
                                     {
                                         Helper.WriteToLogFile("setPresenceForID=chatColleagueMasterList---1" + ex.Message,
                                            LoggingLevel.ERROR);
                                     }
                                 })
                                );
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("setPresenceForID=chatColleagueMasterList Lock" + ex.Message,
                                LoggingLevel.ERROR);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock setPresenceForID chatColleagueList",
                                LoggingLevel.LOCK);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setPresenceForID=" + ex.Message,
                LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Stops five worker threads, then empties the colleague data. The table work is only
        /// queued on the dispatcher, so the method returns before the master and search tables are
        /// cleared and set to null.
        /// </summary>
        public void clearColleagueListViewData()
        {
            if (lthrThread != null)
            {
                if (lthrThread.IsAlive)
                {
                    lthrThread.Abort();
                }
            }
            if (levelbadgesThread != null)
            {
                if (levelbadgesThread.IsAlive)
                {
                    levelbadgesThread.Abort();
                }
            }
            if (lthrSearchThread != null)
            {
                if (lthrSearchThread.IsAlive)
                {
                    lthrSearchThread.Abort();
                }
            }
            if (UpdateImageThumbnailThread != null)
            {
                if (UpdateImageThumbnailThread.IsAlive)
                {
                    UpdateImageThumbnailThread.Abort();
                }
            }
            if (lthrCreateChatListThread != null)
            {
                if (lthrCreateChatListThread.IsAlive)
                {
                    lthrCreateChatListThread.Abort();
                }
            }
            // Three BeginInvoke calls are queued in this order. Dispatcher operations of equal
            // priority run in queue order, so the list views are unbound from their data before
            // the tables behind them are emptied.
            this.Dispatcher.BeginInvoke(new UpdaterDelegate(() =>
            {

                if (colleagueListView_People != null)
                {
                    colleagueListView_People.DataContext = null;
                }
                if (colleagueListView_Team != null)
                {
                    colleagueListView_Team.DataContext = null;
                }

                if (colleagueListView_Search != null)
                {
                    colleagueListView_Search.DataContext = null;
                }
            }
            ));
            this.Dispatcher.BeginInvoke(new UpdaterDelegate(() =>
            {

                if (chatColleagueMasterList != null)
                {
                    // Runs while the master rows still exist, before Clear removes them.
                    Changes_People_Team_Table();
                    chatColleagueMasterList.Clear();
                    chatColleagueMasterList = null;
                }
            }
            ));
            this.Dispatcher.BeginInvoke(new UpdaterDelegate(() =>
            {

                if (chatColleagueList != null)
                {
                    chatColleagueList.Clear();
                    chatColleagueList = null;
                }
            }
            ));
            // Unlike the colleague tables, the preview tables are cleared right away on the
            // calling thread, not through the dispatcher.
            if (refresh_previewURL_dataTable != null)
            {
                refresh_previewURL_dataTable.Clear();
                refresh_previewURL_dataTable = null;
            }
            if (refresh_previewURL_SearchdataTable != null)
            {
                refresh_previewURL_SearchdataTable.Clear();
                refresh_previewURL_SearchdataTable = null;
            }
        }

        /// <summary>
        /// Aborts every live background thread the control uses, plus MainFrameControl.TeamThread,
        /// but leaves all tables and bindings untouched. Compared with clearColleagueListViewData,
        /// it also stops whtsnewThread and the contacts thread.
        /// </summary>
        public void stopRefreshImageThread()
        {
            if (lthrSearchThread != null)
            {
                if (lthrSearchThread.IsAlive)
                {
                    lthrSearchThread.Abort();
                }
            }
            if (lthrThread != null)
            {
                if (lthrThread.IsAlive)
                {
                    lthrThread.Abort();
                }
            }
            if (levelbadgesThread != null)
            {
                if (levelbadgesThread.IsAlive)
                {
                    levelbadgesThread.Abort();
                }
            }
            if (whtsnewThread != null)
            {
                if (whtsnewThread.IsAlive)
                {
                    whtsnewThread.Abort();
                }
            }
            if (outlookContactThread != null)
            {
                if (outlookContactThread.IsAlive)
                {
                    outlookContactThread.Abort();
                }
            }
            if (UpdateImageThumbnailThread != null)
            {
                if (UpdateImageThumbnailThread.IsAlive)
                {
                    UpdateImageThumbnailThread.Abort();
                }
            }
            if (lthrCreateChatListThread != null)
            {
                if (lthrCreateChatListThread.IsAlive)
                {
                    lthrCreateChatListThread.Abort();
                }
            }
            if (MainFrameControl.TeamThread != null)
            {
                if (MainFrameControl.TeamThread.IsAlive)
                {
                    MainFrameControl.TeamThread.Abort();
                }
            }
        }

        /// <summary>
        /// Renames a one-to-one contact in the master list and, if the contact is the signed-in
        /// user, refreshes that user's name in the header. The method does nothing at all when
        /// chatColleagueMasterList is null; that includes skipping the chat-screen update at the
        /// end.
        /// </summary>
        public void UpdateUserName(string strUserId, string userName, string type)
        {
            if (chatColleagueMasterList != null)
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire UpdateUserName chatColleagueMasterList",
                                LoggingLevel.LOCK);
                lock (chatColleagueMasterList)
                {
                    try
                    {
                        Helper.WriteToLogFileForLock("Lock  UpdateUserName chatColleagueMasterList",
                                LoggingLevel.LOCK);
                        this.Dispatcher.Invoke(
                                 new System.Action(() =>
                        {
                            try
                            {
                                // Every matching chat row gets the raw userName. Unlike
                                // setPresenceForID, this does no URL unescaping and no
                                // special-character conversion.
                                chatColleagueMasterList.Select("chatColleagueID='" + strUserId + "' and chatconversation_type='chat'").ToList().ForEach(r => { r["chatScreenname"] = userName; });

                                // Only rows flagged as using the default photo get a new
                                // placeholder built from the name. Rows with a real image keep
                                // their current placeholder value.
                                var rows = chatColleagueMasterList.Select(string.Format("[chatColleagueID] = '{0}' AND [chatconversation_type] = '{1}' AND [has_default_photo] = 'true'",
                                                            strUserId, "chat"));
                                foreach (DataRow row in rows)
                                {
                                    row["ProfileNameForPlaceholder"] = Helper.GetUserNameForPlaceHolder(userName, "chat");
                                    
                                }
                                // When the renamed user is the signed-in user, the new name is
                                // copied into the site object, the global constant and the header
                                // label, and then the profile header is rebuilt.
                                if (strUserId == MainFrameControl.CurrentSite.UserPrimaryID)
                                {
                                    MainFrameControl.CurrentSite.UserName = userName;
                                    Constants.LOGGED_IN_USER_NAME = userName;
                                    MainFrameControl.headertabUserControl.LoggedInUserDisplayName.Text = Helper.GetSpecialCharactersFromString(MainFrameControl.CurrentSite.UserName);
                                    MainFrameControl.updateUI_Login_Logout.Header_Profile_Changes();
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("UpdateUserName 1" + ex.Message,
                                                LoggingLevel.LIFECYCLE, null, false);
                            }
                        })
                                );

                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UpdateUserName Lock" + ex.Message,
                                                LoggingLevel.LIFECYCLE, null, false);
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock UpdateUserName chatColleagueMasterList",
                                LoggingLevel.LOCK);
                    }
                }

                // Runs outside the lock and outside the dispatcher call, on the caller's thread,
                // once the table update has finished.
                if (MainFrameControl.tabchatscreen != null)
                {
                    MainFrameControl.tabchatscreen.UpdateChatScreenName(strUserId, userName);
                }
            }
        }
        /// <summary>
        /// Renames a group conversation row. The update goes ahead only when exactly one groupchat
        /// row matches pconversationid. Zero matches or duplicate matches leave the table
        /// unchanged, with nothing logged.
        /// </summary>
        public void setGroupName(string pconversationid, string pstrMessage)
        {
            try
            {
                if (chatColleagueMasterList != null && chatColleagueMasterList.Select("chatColleagueID='" + pconversationid + "' and chatconversation_type='groupchat'").Length == 1)
                {
                    Helper.WriteToLogFileForLock("Waiting For Lock to Acquire setGroupName chatColleagueMasterList",
                                LoggingLevel.LOCK);
                    lock (chatColleagueMasterList)
                    {
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock  setGroupName chatColleagueMasterList",
                                LoggingLevel.LOCK);
                            this.Dispatcher.Invoke(
                                 new MainFrame.UpdateDelegate(() =>
                                {
                                    try
                                    {
                                        // The row is selected again on the UI thread, so the
                                        // update uses the row as it exists once the lock is held.
                                        // The count check above ran before the lock was taken.
                                        DataRow[] rows = chatColleagueMasterList.Select("chatColleagueID='" + pconversationid + "' and chatconversation_type='groupchat'");
                                        if (rows != null && rows.Length > 0)
                                        {
                                            // This call has no raw fallback. If unescaping throws,
                                            // the catch below logs the error, and neither the
                                            // screen name nor the placeholder is updated.
                                            rows[0]["chatScreenname"] = Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(pstrMessage)));

                                            //Update ProfileNameForPlaceholder
                                            string hasDefaultPhoto = rows[0]["has_default_photo"].ToString();
                                            // The placeholder is built from the still-escaped
                                            // pstrMessage, while chatScreenname above holds the
                                            // unescaped form.
                                            if (hasDefaultPhoto.ToUpper() == "TRUE")
                                            {
                                                rows[0]["ProfileNameForPlaceholder"] = Helper.GetUserNameForPlaceHolder(pstrMessage, "groupchat");
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("setGroupName chatColleagueMasterList ex1::::" + ex.Message,
                                            LoggingLevel.ERROR);
                                    }
                                })
                                );
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("setGroupName chatColleagueMasterList Lock::" + ex.Message,
                                LoggingLevel.ERROR);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock setGroupName chatColleagueMasterList",
                                LoggingLevel.LOCK);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setGroupName=" + ex.Message, LoggingLevel.LIFECYCLE, null, false);
            }
        }

        /// <summary>
        /// Marks every groupchat row for convoId as muted until endTime. The method does nothing
        /// when the table has no is_muted column. One-to-one chat rows with the same ID are not
        /// affected.
        /// </summary>
        public void MuteConvo(string convoId, string endTime)
        {
            if(chatColleagueMasterList != null && chatColleagueMasterList.Columns.Contains("is_muted"))
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire MuteConvo chatColleagueMasterList",
                               LoggingLevel.LOCK);
                lock (chatColleagueMasterList)
                {
                    try
                    {
                        Helper.WriteToLogFileForLock("Lock  MuteConvo chatColleagueMasterList",
                            LoggingLevel.LOCK);
                        this.Dispatcher.Invoke(
                            new MainFrame.UpdateDelegate(() =>
                            {
                                // This lambda has no try block. Dispatcher.Invoke passes
                                // exceptions thrown here back to this thread, where the
                                // surrounding catch logs them.
                                DataRow[] rows = chatColleagueMasterList.Select("chatColleagueID='" + convoId + "' and chatconversation_type='groupchat'");
                                if(rows.Count() > 0)
                                {
                                    foreach(DataRow row in rows)
                                    {
                                        row["muteVisibility"] = "Visible";
                                        row["is_muted"] = "true";
                                        // is_mute holds an image pack URI, not a flag;
                                        // muteVisibility and is_muted carry the state.
                                        // mute_end_time is stored exactly as it was passed in.
                                        row["is_mute"] = "pack://application:,,,/Resources/UserControl/mute.png";
                                        row["mute_end_time"] = endTime;
                                    }
                                }
                            })
                            );
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("MuteConvo chatColleagueMasterList Lock::" + ex.Message,
                            LoggingLevel.ERROR);
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock MuteConvo chatColleagueMasterList",
                                LoggingLevel.LOCK);
                    }
                }
            }
        }
        /// <summary>
        /// Reverses MuteConvo on the same groupchat rows, switching the icon to the empty image.
        /// mute_end_time is left holding its previous value.
        /// </summary>
        public void UnMuteConvo(string convoId)
        {
            if (chatColleagueMasterList != null && chatColleagueMasterList.Columns.Contains("is_muted"))
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire UnMuteConvo chatColleagueMasterList",
                               LoggingLevel.LOCK);
                lock (chatColleagueMasterList)
                {
                    try
                    {
                        Helper.WriteToLogFileForLock("Lock  UnMuteConvo chatColleagueMasterList",
                            LoggingLevel.LOCK);
                        this.Dispatcher.Invoke(
                            new MainFrame.UpdateDelegate(() =>
                            {
                                DataRow[] rows = chatColleagueMasterList.Select("chatColleagueID='" + convoId + "' and chatconversation_type='groupchat'");
                                if (rows.Count() > 0)
                                {
                                    foreach (DataRow row in rows)
                                    {
                                        row["muteVisibility"] = "Collapsed";
                                        row["is_muted"] = "false";
                                        row["is_mute"] = "pack://application:,,,/Resources/UserControl/Empty.png";
                                    }
                                }
                            })
                            );
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("UnMuteConvo chatColleagueMasterList Lock::" + ex.Message,
                            LoggingLevel.ERROR);
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock UnMuteConvo chatColleagueMasterList",
                                LoggingLevel.LOCK);
                    }
                }
            }
        }

        #region Boolean

        /// <summary>
        /// Despite its name, this method only reads. It returns false only when the first matching
        /// row has has_default_photo "FALSE" and gridProfileImageVisibility "VISIBLE", compared in
        /// a case-insensitive way. In every other case it returns true: a null table, no match,
        /// other column values, or an exception. It takes no lock and runs on the caller's thread.
        /// </summary>
        public bool SetHasDefaultPhotoFlag(string pGroupID, string strType)
        {
            bool retVal = true;
            try
            {
                if (chatColleagueMasterList != null)
                {
                    var row = chatColleagueMasterList.Select("chatColleagueID='" + pGroupID + "' and chatconversation_type='" + strType + "'");
                    // ToUpper on both sides makes the test case-insensitive. For example, "False"
                    // with "visible" yields false, while "false" with "Collapsed" yields true.
                    if (row.Length > 0 && row[0]["has_default_photo"].ToString().ToUpper() == "FALSE" &&
                    row[0]["gridProfileImageVisibility"].ToString().ToUpper() == "Visible".ToUpper())
                    {
                        retVal = false;
                    }
                }   
            }
            catch(Exception ex)
            {
                retVal = true;
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Sets customStatusTextVisibility on every one-to-one chat row to "Visible" when pflag is
        /// true and "Collapsed" when it is false. Group chat rows keep their current value.
        /// </summary>
        public void setCustomStatusVisiblity(bool pflag)
        {
            if (chatColleagueMasterList != null)
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire setCustomStatusVisiblity chatColleagueMasterList",
                                               LoggingLevel.LOCK);
                lock (chatColleagueMasterList)
                {
                    try
                    {
                        Helper.WriteToLogFileForLock("Lock setCustomStatusVisiblity chatColleagueMasterList",
                            LoggingLevel.LOCK);
                        // The empty object array is the argument list for the parameterless
                        // delegate.
                        this.Dispatcher.Invoke(
                     new UpdaterDelegate(() =>
                     {
                         var rows = chatColleagueMasterList.Select(string.Format("[chatconversation_type] = '{0}'", "chat"));
                         foreach (DataRow row in rows)
                         {
                             if (pflag)
                             {
                                 row["customStatusTextVisibility"] = "Visible";
                             }
                             else
                             {
                                 row["customStatusTextVisibility"] = "Collapsed";
                             }
                         }
                     }), new object[0]);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("setCustomStatusVisiblity Lock" + ex.Message.ToString(),
                                                LoggingLevel.ERROR);
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock setCustomStatusVisiblity chatColleagueMasterList",
                                LoggingLevel.LOCK);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the timer handler, aborts the worker threads and empties and disposes the
        /// tables, all on the caller's thread. All the steps run in order under one try, so an
        /// exception at any step leaves the later steps undone and is only logged. Threads are
        /// aborted here without checking IsAlive, unlike in the other teardown methods.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (aik == null)
                {
                    OutlookContactsCompleted -= new OutlookContactsCompletedHandler(UC_ChatColleaguesList_OutlookContactsCompleted);
                }
                aik = null;
                // The timer is stopped from firing this handler and the field is then set to null.
                // A later data-context change would create a new timer.
                if (DelayFetchOutlookContactTimer != null)
                {
                    DelayFetchOutlookContactTimer.Tick -= new System.EventHandler(DelayFetchOutlookContactTimer_Tick);
                }
                DelayFetchOutlookContactTimer = null;
                if (lthrCreateChatListThread != null)
                {
                    lthrCreateChatListThread.Abort();
                }
                if (UpdateImageThumbnailThread != null)
                {
                    UpdateImageThumbnailThread.Abort();
                }
                if (lthrThread != null)
                {
                    lthrThread.Abort();
                }
                if (levelbadgesThread != null)
                {
                    levelbadgesThread.Abort();
                }
                if (lthrSearchThread != null)
                {
                    lthrSearchThread.Abort();
                }
                if (whtsnewThread != null)
                {
                    whtsnewThread.Abort();
                }
                if (outlookContactThread != null)
                {
                    outlookContactThread.Abort();
                }
                // These three tables are disposed, but their fields keep their references. Null
                // checks elsewhere will still find them.
                if (refresh_previewURL_dataTable != null)
                {
                    refresh_previewURL_dataTable.Clear();
                    refresh_previewURL_dataTable.Dispose();
                }
                if (refresh_previewURL_SearchdataTable != null)
                {
                    refresh_previewURL_SearchdataTable.Clear();
                    refresh_previewURL_SearchdataTable.Dispose();
                }
                if (chatOutlookColleagueMasterList != null)
                {
                    chatOutlookColleagueMasterList.Clear();
                    chatOutlookColleagueMasterList.Dispose();
                }
                // Changes_People_Team_Table runs before the rows are cleared, as in
                // clearColleagueListViewData. Here, though, it runs directly on the caller's
                // thread instead of through the dispatcher.
                if (chatColleagueMasterList != null)
                {
                    Changes_People_Team_Table();
                    chatColleagueMasterList.Clear();
                    chatColleagueMasterList.Dispose();
                    chatColleagueMasterList = null;
                }
                if (chatColleagueList != null)
                {
                    chatColleagueList.Clear();
                    chatColleagueList.Dispose();
                    chatColleagueList = null;
                }
                // The contact-fetch state is dropped, and IsFetchStarted is reset so that a later
                // fetch can begin again.
                outlookObj = null;
                Folder_Contacts = null;
                folderSuggestedContacts = null;
                OutlookItems = null;
                IsFetchStarted = false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatColleagueList::Dispose()::EX_::" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        #region PRIVATE HELPER METHODS        

        /// <summary>
        ///  Call to Update Thumbnail of Member dynamically
        /// </summary>
        private void UC_ChatColleaguesList_OutlookContactsCompleted(object sender, EventArgs e)
        {
            try
            {
                // The thumbnail refresh starts through an asynchronous delegate BeginInvoke, so it
                // runs on a thread-pool thread and the event handler returns right away.
                UpdateChatColleagueUIDelegate dUpdateImageThumbnail = new UpdateChatColleagueUIDelegate(StartRefreshImageThumbnailThread);
                dUpdateImageThumbnail.BeginInvoke(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatColleaguesList_OutlookContactsCompleted Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// To Handle the data context changed event
        /// </summary>
        private void colleagueListView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The timer is created only once and keeps its five-second interval. Its handler
                // is attached a single time.
                if (DelayFetchOutlookContactTimer == null)
                {
                    DelayFetchOutlookContactTimer = new System.Windows.Threading.DispatcherTimer();
                    DelayFetchOutlookContactTimer.Interval = TimeSpan.FromSeconds(5.0);
                    DelayFetchOutlookContactTimer.Tick += DelayFetchOutlookContactTimer_Tick;
                }
                // Start is skipped while the timer is already running. Several data-context
                // changes within five seconds therefore produce one fetch, timed from the first
                // change, not from the last.
                if (!DelayFetchOutlookContactTimer.IsEnabled)
                {
                    DelayFetchOutlookContactTimer.Start();
                }

                // aik is raised with this control as the sender only while
                // refresh_previewURL_dataTable exists.
                if (aik != null)
                {
                    if (refresh_previewURL_dataTable != null)
                    {
                        aik.Invoke(this, null);
                    }
                }                           
                CheckOfficeChaStettings();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("colleagueListView_DataContextChanged Ex_" + ex.Message.ToString(), LoggingLevel.ERROR);
            }
        }

        private void CheckOfficeChaStettings()
        {

        }

        /// <summary>
        /// Returns true when the master list holds at least one row whose chatColleagueID is not
        /// "SAMEDOMAINCONTACTS", compared without regard to case. For example, rows with IDs
        /// "SameDomainContacts" and "42" give a count of 1 and return true; the first row alone
        /// returns false. A null table, an empty table or an exception returns false.
        /// </summary>
        private bool CheckColleagueCount()
        {
            try
            {
                int strcount = 0;
                if (chatColleagueMasterList != null)
                {
                    DataRow[] drr = chatColleagueMasterList.Select();
                    if (drr.Count() > 0)
                    {
                        foreach (var row in drr)
                        {
                            
                            string strID = row["chatColleagueID"].ToString();

                            // The entry with this ID is skipped, so it never counts as a
                            // colleague.
                            if (!strID.ToUpper().Equals("SAMEDOMAINCONTACTS"))
                            {
                                strcount += 1;
                            }
                        }

                        if (strcount > 0)
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckColleagueCount " + ex.Message.ToString(), LoggingLevel.ERROR);
            }
            return false;
        }

        /// <summary>
        /// DispatcherTimer ticks on the UI thread. The contact fetch is therefore started through
        /// an asynchronous delegate BeginInvoke, so it runs on a thread-pool thread.
        /// </summary>
        private void DelayFetchOutlookContactTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside DelayFetchOutlookContactTimer_Tick----", LoggingLevel.LIFECYCLE, null, false);
            UpdateChatColleagueUIDelegate getOutlook = new UpdateChatColleagueUIDelegate(GetOutlookGoogleandLinkedeinContacts);
            getOutlook.BeginInvoke(null, null);
            // Stopping the timer makes each Start produce exactly one fetch. The next data-context
            // change then finds the timer stopped and starts it again.
            DelayFetchOutlookContactTimer.Stop();
        }

        #endregion        

    }
}
