/*
 * Keeps the colleague lists in step with three background sources: level badge images, the user's
 * Outlook contacts, and chat messages that arrived since the last one seen. Badge and Outlook work
 * changes rows of chatColleagueMasterList and chatColleagueList under a lock on the table and then
 * hands the actual row edits or merges to the UI dispatcher, because those tables are also touched
 * from the UI thread. The two Start methods each replace any running worker with a new STA thread,
 * but only start it while Constants.loggedInState is 1. The what's-new path is asynchronous:
 * WhtsnewChat sends a request with the Constants.LAST_MESSAGE_RECEIVE_TIME cursor, and
 * OnWhatsNewChatFetched handles the reply. For each message that no open tab screen handles, it
 * goes through CheckCalliigueorGroupID and CrateTabChatScreen to open a chat screen.
 */
using DorteVan.Data;
using SeldaTra;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    public partial class UC_ChatColleaguesList : UserControl, IDisposable
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="level_badges_image_DataTable"></param>
        private void RefreshLevelAndBadgeImage(DataTable level_badges_image_DataTable)
        {
            // Each row of the table pairs a level number with the image for that level. Every row
            // that resolves to an image rewrites the matching rows in both the master list and the
            // displayed list.
            int levelDataTableRowCount = level_badges_image_DataTable.Rows.Count;
            int currentLevelIntINT = 0;
            string currentLevelImgURL = string.Empty;
            string previousLevelImgURL = string.Empty;

            for (int k = 0; k < levelDataTableRowCount; k++)
            {
                try
                {
                    // Checked on each pass, so logging out stops the loop between rows. Rows
                    // already handled keep their new image.
                    if (Constants.loggedInState == 0)
                        break;

                    currentLevelImgURL = (level_badges_image_DataTable.Rows[k].Field<string>("current_level_img"));
                    // Field<Int16> throws if the cell is DBNull or the column is not Int16. The
                    // catch below logs this, and the loop goes on with the next row.
                    currentLevelIntINT = (level_badges_image_DataTable.Rows[k].Field<Int16>("current_level_int"));
                    if (currentLevelImgURL != string.Empty)
                    {
                        // The stored value becomes whatever GetDownloadBadgeImages returns, not
                        // the incoming URL. A null or empty result leaves both lists untouched for
                        // this level.
                        currentLevelImgURL = GetDownloadBadgeImages(currentLevelImgURL);
                        if (currentLevelImgURL != null && currentLevelImgURL != string.Empty)
                        {
                            if (chatColleagueMasterList != null && chatColleagueMasterList.Rows.Count > 0)
                            {
                                // For level 3 the filter becomes "current_level_int='3' and
                                // chatconversation_type='chat'", so group conversations never get
                                // a badge image.
                                DataRow[] datarow = chatColleagueMasterList.Select("current_level_int='" + currentLevelIntINT + "' and chatconversation_type='chat'");
                                if (datarow.Length > 0)
                                {
                                    // The lock is held for the whole synchronous dispatcher call
                                    // inside UpdateLevelBadgesImageToMasterList. Other threads
                                    // locking the same table wait until the UI thread has written
                                    // every row.
                                    lock (chatColleagueMasterList)
                                    {
                                        UpdateLevelBadgesImageToMasterList(datarow, currentLevelImgURL);
                                    }
                                }
                            }
                            // The displayed list is searched separately from the master list,
                            // because its rows are separate DataRow objects that need their own
                            // update.
                            if (chatColleagueList != null && chatColleagueList.Rows.Count > 0)
                            {
                                DataRow[] datarow = chatColleagueList.Select("current_level_int='" + currentLevelIntINT + "' and chatconversation_type='chat'");
                                if (datarow.Length > 0)
                                {
                                    lock (chatColleagueList)
                                    {
                                        UpdateLevelBadgesImageToMasterList(datarow, currentLevelImgURL);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("RefreshLevelAndBadgeImage Ex_" + ex.Message, LoggingLevel.Medium);
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="datarowParam"></param>
        /// <param name="url"></param>
        private void UpdateLevelBadgesImageToMasterList(DataRow[] datarowParam, string url)
        {
            if (datarowParam != null && datarowParam.Length > 0)
            {
                // Invoke blocks until the UI thread has run the delegate. When this returns, every
                // row has been written, or its failure has been logged.
                this.Dispatcher.Invoke((UpdaterDelegate)delegate ()
                {
                    foreach (var dataRow in datarowParam.Where(dataRow => dataRow != null))
                    {
                        // Each row has its own try, so one row that rejects the value does not
                        // stop the remaining rows from updating.
                        try
                        {
                            dataRow["current_level_img"] = url;
                        }
                        catch (Exception ops)
                        {
                            Helper.WriteToLogFile("UpdateLevelBadgesImageToMasterList" + url + "::" + ops.Message, LoggingLevel.Medium);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public void StartwhtsnewChatThread()
        {
            try
            {
                // A worker that is still running is aborted before the new thread replaces it.
                // This avoids two what's-new requests in flight from this control.
                if (whtsnewThread != null && whtsnewThread.IsAlive)
                {
                    whtsnewThread.Abort();
                }

                whtsnewThread = new Thread(() => WhtsnewChat());
                whtsnewThread.SetApartmentState(ApartmentState.STA);
                // When logged out, the new thread is stored but never started. A later call sees
                // IsAlive as false and simply replaces it.
                if (Constants.loggedInState == 1)
                    whtsnewThread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartwhtsnewChatThread" + ex.Message.ToString(), LoggingLevel.Medium);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public void StartFetchOutllokContactThread()
        {
            try
            {
                // Users of type "G" never read Outlook. The completion event aik is still raised
                // at once, in the else branch, so listeners are not left waiting.
                if (MainFrameControl.CurrentSite.userType != "G")
                {
                    if (outlookContactThread != null && outlookContactThread.IsAlive)
                    {
                        outlookContactThread.Abort();
                    }

                    outlookContactThread = new Thread(() => {
                        try
                        {
                            fetchOutlookContact();
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("StartFetchOutllokContactThread - inside Ex_::" + ex.Message.ToString(), LoggingLevel.Medium);
                        }
                        // Raised after fetchOutlookContact whether or not it threw, because the
                        // exception is caught just above. The event fires on the worker thread,
                        // not the UI thread.
                        aik?.Invoke(this, null);
                    });
                    // The apartment must be set before Start, since it cannot be changed once the
                    // thread is running.
                    outlookContactThread.SetApartmentState(ApartmentState.STA);
                    // If not logged in, the thread is not started and aik is never raised on this
                    // path.
                    if (Constants.loggedInState == 1)
                        outlookContactThread.Start();
                }
                else
                {
                    if (aik != null)
                        aik(this, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartFetchOutllokContactThread" + ex.Message.ToString(), LoggingLevel.Medium);
            }
        }
        public void fetchOutlookContact()
        {
            try
            {
                // Outlook contacts are read only when employee invitations are enabled or the user
                // type is "S", and only when MSOFFICE_VERSION is at least 14. In every other case
                // the method does nothing.
                if (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S")
                {
                    if (Constants.MSOFFICE_VERSION >= 14)
                    {
                        CreateOutlookContactList(chatColleagueMasterList);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("inside CreateChatList createOutlookContactList Ex_" + ex.Message.ToString(), LoggingLevel.Medium);
            }

        }
        public void MergeOutlookcontacts(System.Data.DataTable pParentMasterList)
        {
            try
            {

                // Works on chatOutlookColleagueMasterList, which must already be filled. When it
                // is null or empty, no merge happens and no analytics events are sent.
                if (chatOutlookColleagueMasterList != null && chatOutlookColleagueMasterList.Rows.Count > 0)
                {

                    // Type 8 marks same-domain Outlook contacts, as set in
                    // createColleagueItemFromOutlookContacts. Only these rows are merged into the
                    // visible parent list.
                    DataRow[] drOutlookContactsRows = chatOutlookColleagueMasterList.Select("chatPresenceType='" + 8 + "'");
                    if (drOutlookContactsRows.Length > 0)
                    {
                        // CopyToDataTable throws on an empty sequence, so the Length check above
                        // it is required.
                        DataTable outlookSameDomainContacts = drOutlookContactsRows.CopyToDataTable();
                        if (outlookSameDomainContacts != null)
                        {
                            outlookSameDomainContacts = outlookSameDomainContacts.DefaultView.ToTable();
                            // The header check looks for a type 7 row in chatColleagueMasterList.
                            // When none exists, Addoutlooksamegroupheader is called on
                            // pParentMasterList with an empty string, before the contacts are
                            // merged.
                            DataRow[] SameGroupDrow = chatColleagueMasterList.Select("chatPresenceType = '" + 7 + "'");
                            if (SameGroupDrow.Length == 0)
                                Addoutlooksamegroupheader(pParentMasterList, "");
                            lock (chatColleagueMasterList)
                            {
                                // DataTable.Merge matches rows by primary key when the tables
                                // define one. Matching rows are updated and the rest are appended.
                                // The merge runs on the UI thread while this thread holds the
                                // master-list lock.
                                this.Dispatcher.Invoke((UpdaterDelegate)delegate ()
                                {
                                    try
                                    {
                                        pParentMasterList.Merge(outlookSameDomainContacts);
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("MergeOutlookcontacts Ex_pParentMasterList.Merge" + ex.Message.ToString(), LoggingLevel.Medium);
                                    }

                                });
                            }
                        }
                    }
                    // Both counts are read from the Outlook table itself, so they are logged even
                    // when there were no type 8 rows to merge. Type 10 rows are counted and logged
                    // but never merged here.
                    int outlookSameDomainContactCount = chatOutlookColleagueMasterList.Select("chatPresenceType='" + 8 + "'").Length;
                    SeldaTra.GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "Outlook Same Domain", outlookSameDomainContactCount);
                    int outlookOtherDomainContactCount = chatOutlookColleagueMasterList.Select("chatPresenceType='" + 10 + "'").Length;
                    SeldaTra.GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "Outlook Other Domain", outlookOtherDomainContactCount);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MergeOutlookcontacts Ex_" + ex.Message.ToString(), LoggingLevel.Medium);
            }
        }
        /// <summary>
        /// Turns each Outlook contact into a row of pParentMasterList and returns how many rows
        /// were added in each domain group through the out parameters. The pChatParentMasterList
        /// parameter is not read in this body.
        /// </summary>
        public void createColleagueItemFromOutlookContacts(Microsoft.Office.Interop.Outlook.Items OutlookItems,
                                                                            DataTable pParentMasterList,
                                                                            DataTable pChatParentMasterList,
                                                                            out int psameDomainContactCount,
                                                                            out int potherDomainContactCount)
        {
            Helper.WriteToLogFile("createColleagueItemFromOutlookContacts---1 ::", LoggingLevel.Debug, null, false);
            DataRow currentDataRow = null;
            int sameDomainContactCount = 0;
            int otherDomainContactCount = 0;

            string domainEmailName = MainFrameControl.CurrentSite.domain_email_name;
            // Outlook collections are indexed from 1, hence OutlookItems[i + 1]. An item that is
            // not a ContactItem makes the cast throw. The catch logs it and moves on, so that item
            // is skipped.
            for (int i = 0; i < OutlookItems.Count; i++)  // 0 based collection(1 based Indexer)
            {
                try
                {
                    Microsoft.Office.Interop.Outlook.ContactItem contactItem = (Microsoft.Office.Interop.Outlook.ContactItem)OutlookItems[i + 1];
                    Helper.WriteToLogFile("createColleagueItemFromOutlookContacts---2 ::" + contactItem.FullName, LoggingLevel.Debug, null, false);
                    // Contacts with no primary email are skipped, and so is the user's own
                    // address. The comparison with UserID ignores case.
                    if (contactItem.Email1Address != null && contactItem.Email1Address.ToLower() != MainFrameControl.CurrentSite.UserID.ToLower())
                    {
                        DataRow[] drOutlokContactMasterList = pParentMasterList.Select("chatEmailID = '" + contactItem.Email1Address.Replace("'", "''") + "'");
                        if (drOutlokContactMasterList.Length == 0)
                        {

                            // NewRow only builds a row with the table's schema. It is added only
                            // in one of the two domain branches below. Otherwise it is dropped,
                            // and neither count changes.
                            currentDataRow = pParentMasterList.NewRow();
                            currentDataRow["chatColleagueID"] = contactItem.Email1Address;
                            currentDataRow["chatWebURL"] = "false";
                            currentDataRow["chatEmailID"] = contactItem.Email1Address;
                            string pName = GetContactName(contactItem);
                            // A contact with a picture has the image saved into the Temp folder
                            // under the data path, and the image cell is shown. Without one, the
                            // default user image is used, with a text placeholder made from the
                            // name.
                            if (contactItem.HasPicture)
                            {
                                currentDataRow["chatPhoto"] = GetContactPicturePath(contactItem, Helper.GetFenroDorDataPath() + @"\Temp\");
                                currentDataRow["gridProfileImageVisibility"] = "Visible";
                                currentDataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";
                            }
                            else
                            {
                                currentDataRow["chatPhoto"] = @"pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                currentDataRow["ProfileNameForPlaceholder"] = Helper.GetUserNameForPlaceHolder(pName, "chat").ToUpper();
                                // Random.Next(0, 9) returns 0 through 8, so the placeholder colour
                                // is one of the first nine entries of ProfilePlaceHolderGridColor.
                                currentDataRow["gridProfilePlaceHolderColor"] = Helper.ProfilePlaceHolderGridColor[Convert.ToInt16(new Random().Next(0, 9))];
                                currentDataRow["gridProfileImageVisibility"] = "Collapsed";
                                currentDataRow["gridProfilePlaceHolderVisibility"] = "Visible";
                            }
                            currentDataRow["chatPresence"] = 0;
                            currentDataRow["NetworkContactsType"] = 2;
                            currentDataRow["chatPresenceString"] = "Outlook";
                            currentDataRow["chatPresenceImage"] = @"pack://application:,,,/Resources/UserControl/contact_outlook.png";
                            currentDataRow["chatconversation_type"] = "groupchat";
                            currentDataRow["customStatusText"] = "Offline";

                            if (domainEmailName != string.Empty && contactItem.Email1Address.Contains(domainEmailName))
                            {
                                sameDomainContactCount++;
                                currentDataRow["chatScreenname"] = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(pName)));
                                currentDataRow["chatPresenceType"] = 8;
                                currentDataRow["chatPresenceImageVisibility"] = "Collapsed";
                                currentDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                                currentDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                                currentDataRow["chatPresenceImageOutlookVisibility"] = "Visible";
                                currentDataRow["chatType"] = 3;
                                pParentMasterList.Rows.Add(currentDataRow);
                            }
                            else if (MainFrameControl.CurrentSite.isInviteSetting)
                            {
                                otherDomainContactCount++;
                                string displayName = contactItem.FullName;
                                // The display name is FullName unless both first and last names
                                // are present. If both are missing and FullName is empty too, the
                                // email address is used, so the screen name is never blank.
                                if (contactItem.FirstName != null && contactItem.LastName != null)
                                    displayName = contactItem.FirstName + " " + contactItem.LastName;

                                if (string.IsNullOrEmpty(displayName))
                                    displayName = contactItem.Email1Address;

                                currentDataRow["chatScreenname"] = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(displayName)));
                                currentDataRow["chatPresenceType"] = 10;
                                currentDataRow["chatPresenceImageVisibility"] = "Collapsed";
                                currentDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                                currentDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                                currentDataRow["chatPresenceImageOutlookVisibility"] = "Visible";
                                currentDataRow["chatType"] = 3;
                                pParentMasterList.Rows.Add(currentDataRow);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("createColleagueItemFromOutlookContacts Ex_" + ex.Message.ToString(), LoggingLevel.Medium);
                }
            }
            // Out parameters are assigned after the loop, so the counts still hold when individual
            // contacts failed and were skipped.
            psameDomainContactCount = sameDomainContactCount;
            potherDomainContactCount = otherDomainContactCount;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        public void OnWhatsNewChatFetched(object sender)
        {
            // The sender must be the SoldaFen request that raised the event. The cast throws for
            // anything else.
            SoldaFen objrequest = (SoldaFen)sender;
            // The handler unsubscribes itself, so each request is handled once and the connector
            // does not keep this control alive.
            objrequest.mobjConnector.WhtsNewChatResponseEvent -= new FenroDorJsonConnector.NotifyWhtsNewChatResponseEvent(OnWhatsNewChatFetched);
            FenroDorJsonConnector objJsonjandler = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
            string response = objrequest.requestData.strResponse;
            DataSet dtresponse = null;
            // An empty response skips all handling, but still reaches nullifySoldaFenDataObject at
            // the end.
            if (response != string.Empty)
            {
                dtresponse = objJsonjandler.GetDataSetFromJSON(response);
                // Connection refused, unresolved host, or a server timeout shows the error state
                // and returns early; in that case nullifySoldaFenDataObject at the end is not
                // called.
                if (response.ToLower().Contains("no connection could be made because the target machine actively refused it") || response.ToLower().Contains("the remote name could not be resolved") || (objrequest.requestData != null && objrequest.requestData.strServerError == "SERVERTIMEOUT"))
                {
                    Helper.WriteToLogFile("createChatList calling ShowRequestProcessingError 6= " + objrequest.mobjConnector.serverError, LoggingLevel.Medium, null, false);
                    ShowRequestProcessingError(true);
                    return;
                }
                else
                {
                    // The DataSet indexer returns null when there is no "messages" table. A reply
                    // without messages changes nothing but still releases the request.
                    if (dtresponse.Tables["messages"] != null)
                    {
                        DataTable dtmessage = dtresponse.Tables["messages"];
                        // Sorting by created_at descending puts the newest message at row 0. Its
                        // created_at becomes the cursor that the next WhtsnewChat call sends.
                        dtmessage.DefaultView.Sort = "created_at DESC";
                        dtmessage = dtmessage.DefaultView.ToTable();

                        if (dtmessage.Rows.Count > 0)
                        {
                            Constants.LAST_MESSAGE_RECEIVE_TIME = dtmessage.Rows[0]["created_at"].ToString();
                        }

                        for (int i = 0; i < dtmessage.Rows.Count; i++)
                        {
                            Constants.LAST_MESSAGE_RECEIVE_TIME = dtmessage.Rows[0]["message_id"].ToString();
                            bool IsTabscreenOpen = false;
                            string id = dtmessage.Rows[i]["id"].ToString();
                            string user_id = dtmessage.Rows[i]["user_id"].ToString();
                            string user_name = dtmessage.Rows[i]["user_name"].ToString();
                            string to_user_id = dtmessage.Rows[i]["to_user_id"].ToString();

                            // RefreshChatScreen runs on the UI thread and reports whether an open
                            // tab already shows conversation id. Invoke is synchronous, so
                            // IsTabscreenOpen is set before the test below.
                            if (MainFrameControl.tabchatscreen != null)
                            {
                                this.Dispatcher.Invoke((UpdaterDelegate)delegate ()
                                {
                                    try
                                    {
                                        IsTabscreenOpen = MainFrameControl.tabchatscreen.RefreshChatScreen(id);
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("WhtsnewChat  Ex_" + ex.Message.ToString(), LoggingLevel.Medium);
                                    }
                                });
                            }

                            // Only messages that no open tab has taken are turned into new chat
                            // screens. Any cached conversation is removed first, so the screen is
                            // built fresh.
                            if (!IsTabscreenOpen)
                            {
                                // For a direct chat the conversation is found by the sender's
                                // user_id, falling back to the message id. That same user_id is
                                // passed on as the colleague ID.
                                if (dtmessage.Rows[i]["is_group"].ToString().ToLower() == "false")  //chat
                                {
                                    ConversationData conversation = ConversationRepository.GetConversationWithUserID(user_id);
                                    if (conversation == null)
                                    {
                                        conversation = ConversationRepository.GetConversation(id);
                                    }
                                    if (conversation != null)
                                    {
                                        ConversationRepository.conversationList.Remove(conversation);
                                    }
                                    CheckCalliigueorGroupID(user_id, user_name, dtmessage.Rows[i]["is_group"].ToString(), to_user_id);
                                }
                                else //groupchat
                                {
                                    // Group messages are keyed by the message id, which is both
                                    // the cache lookup and the ID passed to
                                    // CheckCalliigueorGroupID.
                                    ConversationData conversation = ConversationRepository.GetConversation(id);
                                    if (conversation != null)
                                    {
                                        ConversationRepository.conversationList.Remove(conversation);
                                    }
                                    CheckCalliigueorGroupID(id, user_name, dtmessage.Rows[i]["is_group"].ToString(), to_user_id);
                                }
                            }
                        }

                        // More than ten new messages, that is eleven or more, maximize the tab
                        // chat window. BeginInvoke queues this without waiting for the UI thread.
                        if (dtmessage.Rows.Count > 10)
                        {
                            this.Dispatcher.BeginInvoke((System.Action)(() =>
                                 {

                                     mobjMainFrameControl.tabchatscreen.WindowState = System.Windows.WindowState.Maximized;

                                 }));

                        }
                    }
                }
            }
            // Releases the request's data once the reply has been handled, or once an empty reply
            // is found.
            objrequest.nullifySoldaFenDataObject(objrequest);
        }
        /// <summary>
        /// 
        /// </summary>
        public void WhtsnewChat()
        {
            // Without a cursor from an earlier fetch, no request is sent, so the first what's-new
            // fetch depends on LAST_MESSAGE_RECEIVE_TIME being set elsewhere.
            if (Constants.LAST_MESSAGE_RECEIVE_TIME != string.Empty && Constants.LAST_MESSAGE_RECEIVE_TIME != "")
            {
                FenroDorJsonConnector ChatjsonConnector = null;
                ChatjsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                // The reply comes back through this event and is handled by OnWhatsNewChatFetched,
                // which also removes the subscription.
                ChatjsonConnector.WhtsNewChatResponseEvent += new FenroDorJsonConnector.NotifyWhtsNewChatResponseEvent(OnWhatsNewChatFetched);
                ChatjsonConnector.getWhatsNewChatList(MainFrameControl.domainID, Constants.LAST_MESSAGE_RECEIVE_TIME);
            }
        }
        public void CheckCalliigueorGroupID(string ID, string chatorGroupName, string Isgroup, string to_user_ID)
        {

            // A known chat colleague who is not the current user opens directly from the existing
            // master-list row.
            if (chatColleagueMasterList != null && MainFrameControl.CurrentSite.UserPrimaryID != ID && chatColleagueMasterList.Select("chatColleagueID='" + ID + "' and chatconversation_type='chat'").Length > 0)
            {
                DataRow[] dr = chatColleagueMasterList.Select("chatColleagueID='" + ID + "' and chatconversation_type='chat'");
                if (dr != null && dr.Length > 0)
                {
                    DataRow row = dr[0];
                    if (row != null)
                        CrateTabChatScreen(row);
                }

            }
            else
            {
                // In every other case a detached row is built from the master-list schema. It is
                // never added to the table and only carries values to CrateTabChatScreen.
                DataRow row = null;
                if (chatColleagueMasterList != null)
                    row = chatColleagueMasterList.NewRow();
                if (row != null)
                {
                    // A direct message whose sender is the user's own ID was sent by this user.
                    // The chat is opened with the recipient instead, for example chatColleagueID
                    // "42" when to_user_ID is "42", and that recipient's cached conversation is
                    // dropped.
                    if (Isgroup.ToLower() == "false" && MainFrameControl.CurrentSite.UserPrimaryID == ID)
                    {


                        if (to_user_ID != string.Empty)
                        {
                            row["chatColleagueID"] = to_user_ID;
                            ConversationData conversation = ConversationRepository.GetConversationWithUserID(to_user_ID);
                            if (conversation != null)
                                ConversationRepository.conversationList.Remove(conversation);
                        }
                        else
                            row["chatColleagueID"] = ID;
                    }
                    else
                        row["chatColleagueID"] = ID;

                    if (row["chatColleagueID"] != null)
                    {
                        row["chatScreenname"] = SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(chatorGroupName)));
                        // Group rows get chatType 2, which CrateTabChatScreen treats as group
                        // chat, and the sub type "ADHOC".
                        if (Isgroup.ToLower() == "true")
                        {
                            row["chatType"] = 2;
                            row["conv_sub_type"] = "ADHOC";
                        }
                        CrateTabChatScreen(row);
                    }
                }
            }

        }

        public void CrateTabChatScreen(DataRow row)
        {
            // The conversation is built only from chatColleagueID, chatScreenname, chatType and,
            // for groups, conv_sub_type of the given row.
            ConversationData conversation = new ConversationData(string.Empty);
            conversation.userID = row["chatColleagueID"].ToString();
            conversation.userName = row["chatScreenname"].ToString();
            // A chatType of "2" or "huddle" gives a group chat, whose id falls back to the
            // colleague ID when empty. Any other value opens a one-to-one chat.
            if (row["chatType"].ToString() == 2.ToString() || row["chatType"].ToString() == "huddle") // IF ITS HUDDLE
            {
                if (conversation.id == string.Empty)
                {
                    conversation.id = conversation.userID;
                }
                conversation.type = "groupchat";
                conversation.sub_type = row["conv_sub_type"].ToString();
            }
            else
            { conversation.type = "chat"; }

            // The chat screen is set up on the UI thread. Invoke blocks the calling worker thread
            // until InitiliazeChatScreen returns.
            this.Dispatcher.Invoke((UpdaterDelegate)delegate ()
            {
                InitiliazeChatScreen(conversation);
            });
        }
    }
}
