/*
 * Loads Google contacts into the colleague list's DataTables, adds section header rows and handles
 * a few related contact actions. GetGoogleContacts is the main path. It fetches the contacts feed,
 * reads the XML into a DataSet, and joins its email, title and entry tables by entry_id. Addresses
 * not already listed become rows that are passed to MergeGoogleContacts, and a background thread
 * then refreshes their thumbnails. Edits to shared tables happen under a lock on the table, and
 * changes the UI may observe go through Dispatcher.Invoke. The ColleaguesFetched event swaps its
 * handler list in the ail field without locks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using DorteVan.HelperClasses;
using SeldaTra;
using Microsoft.Office.Core;
using ContactItem = Microsoft.Office.Interop.Outlook.ContactItem;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl
    {
        /// <summary>
        /// Keeps one profile window in MainFrameControl.OtherUserProfileWindow and shows the
        /// profile for the button's Tag value in it. The window is created on first use. Nothing
        /// happens if the sender is not a Button or no site is current.
        /// </summary>
        void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Button btnSelected = sender as Button;

            if (btnSelected != null && MainFrameControl.CurrentSite != null)
            {
                if (MainFrameControl.OtherUserProfileWindow == null)
                {
                    MainFrameControl.OtherUserProfileWindow = new ProfileWindow(MainFrameControl, null);
                    // Without this subscription the field would keep a closed window, and the next
                    // click would try to show a window that WPF can no longer display.
                    MainFrameControl.OtherUserProfileWindow.Closed += profile_Closed;
                }

                MainFrameControl.OtherUserProfileWindow.ShowProfile(false, btnSelected.Tag.ToString(), false, false, "");
            }
        }

        /// <summary>
        /// Detaches the handler and drops the reference, so the next click in ButtonBase_OnClick
        /// builds a new window instead of reusing the closed one.
        /// </summary>
        void profile_Closed(object sender, EventArgs e)
        {
            MainFrameControl.OtherUserProfileWindow.Closed -= profile_Closed;
            MainFrameControl.OtherUserProfileWindow = null;
        }
        /// <summary>
        /// Gives the header text for same-domain contacts. For example, domain_email_name
        /// "acme.com" gives "acme.com Contacts", and an empty domain gives an empty string. A null
        /// domain passes the empty-string test and gives " Contacts". Any exception is logged and
        /// the empty string is returned.
        /// </summary>
        public string GetSameGroupDomainNameHeader()
        {
            string DomainName = string.Empty;
            try
            {
                if (MainFrameControl.CurrentSite.domain_email_name != string.Empty)
                {
                    DomainName = MainFrameControl.CurrentSite.domain_email_name + " Contacts";
                }

                return DomainName;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("GetDomainName Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
            return DomainName;
        }

        /// <summary>
        /// Builds a same-domain header row (HeaderType, Offline sort, same-domain grid visible)
        /// with Titlename as its screen name and inserts it at index 0. It runs on the caller's
        /// thread without the dispatcher, unlike Addoutlooksamegroupheader, which appends the same
        /// kind of row on the UI thread.
        /// </summary>
        public void AddoutlooksamegroupheaderAtZeroPos(DataTable dttable, string Titlename)
        {
            DataRow ldrDataRow = dttable.NewRow();
            ldrDataRow["chatColleagueID"] = "sameDomainContacts";
            ldrDataRow["chatEmailID"] = string.Empty;
            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            ldrDataRow["chatPresence"] = (int)Constants.ePresence.Offline;
            ldrDataRow["chatPresenceString"] = "Offline";
            ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
            ldrDataRow["chatPresenceType"] = (int)Constants.eSortingType.Offline;
            ldrDataRow["chatScreenname"] = Titlename;
            ldrDataRow["chatType"] = (int)Constants.eChatType.HeaderType;
            ldrDataRow["chatconversation_type"] = "groupchat";
            ldrDataRow["gridColleagueViewVisibility"] = "Collapsed";
            ldrDataRow["gridSameDomainColleaguesVisibility"] = "Visible";
            ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Collapsed";
            ldrDataRow["NetworkContactsType"] = 1;

            // Locks on the table instance itself, so other code that locks the same table cannot
            // interleave. An insert failure, such as a constraint violation, is logged and not
            // rethrown.
            lock (dttable)
            {
                try
                {
                    dttable.Rows.InsertAt(ldrDataRow, 0);
                }
                catch (Exception Ex)
                {
                    Helper.WriteToLogFile("RemoveAllOutlookContacts Ex_ AddoutlooksamegroupheaderAtZeroPos" + Ex.Message.ToString(), LoggingLevel.Error);
                }
            }
        }
        /// <summary>
        /// Builds the header row for the other-domain section (OtherHeaderType, Otherdomain sort,
        /// empty screen name, other-domain grid visible) and appends it at the end of the table on
        /// the caller's thread. GetGoogleContacts uses it when at least one outside-network address
        /// was added.
        /// </summary>
        public void AddoutlookOthergroupheader(DataTable dttable)
        {
            DataRow ldrDataRow = dttable.NewRow();
            ldrDataRow["chatColleagueID"] = "sameDomainContacts";
            ldrDataRow["chatEmailID"] = string.Empty;
            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            ldrDataRow["chatPresence"] = (int)Constants.ePresence.Offline;
            ldrDataRow["chatPresenceString"] = "Offline";
            ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
            ldrDataRow["chatPresenceType"] = (int)Constants.eSortingType.Otherdomain;
            ldrDataRow["chatScreenname"] = string.Empty;
            ldrDataRow["chatType"] = (int)Constants.eChatType.OtherHeaderType;
            ldrDataRow["chatconversation_type"] = "groupchat";
            ldrDataRow["gridColleagueViewVisibility"] = "Collapsed";
            ldrDataRow["gridSameDomainColleaguesVisibility"] = "Collapsed";
            ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Visible";
            ldrDataRow["NetworkContactsType"] = 1;
            lock (dttable)
            {
                try
                {
                    dttable.Rows.Add(ldrDataRow);
                }    
                catch(Exception Ex)
                {
                    Helper.WriteToLogFile("RemoveAllOutlookContacts Ex_ AddoutlookOthergroupheader" + Ex.Message.ToString(), LoggingLevel.Error);
                }
            }
        }

        /// <summary>
        /// Removes every row whose chatType is OutlookUser from the master list. The matches are
        /// collected with Select first, and the removal then runs on the UI thread. An empty or
        /// null list does nothing, and any failure is only logged.
        /// </summary>
        public void RemoveAllOutlookContacts()
        {
            try
            {
                if (chatColleagueMasterList != null && chatColleagueMasterList.Rows.Count > 0)
                {
                    // Gathering the rows into an array first lets them be removed one by one;
                    // removing rows while enumerating Rows itself would end the enumeration with
                    // an exception. The filter compares chatType against the enum's integer
                    // written as a quoted literal.
                    DataRow[] OutlookDatarow = chatColleagueMasterList.Select("chatType='" + (int)Constants.eChatType.OutlookUser + "'");
                    if (OutlookDatarow.Length > 0)
                    {
                        lock (chatColleagueMasterList)
                        {
                            // Invoke is synchronous, so the lock on the master list is held until
                            // the UI thread has removed the rows. Called from the UI thread, the
                            // delegate simply runs inline.
                            this.Dispatcher.Invoke(new UpdaterDelegate(delegate
                            {
                                try
                                {
                                    foreach (var row in OutlookDatarow)
                                    {
                                        chatColleagueMasterList.Rows.Remove(row);
                                    }

                                }
                                catch (Exception Ex)
                                {
                                    Helper.WriteToLogFile("RemoveAllOutlookContacts Ex_ chatColleagueMasterList.Rows.Remove" + Ex.Message.ToString(), LoggingLevel.Error);
                                }
                            }));
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("RemoveAllOutlookContacts Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Builds the same header row as AddoutlooksamegroupheaderAtZeroPos, plus customStatusText
        /// "Offline", but appends it through Dispatcher.Invoke. It then reapplies the current row
        /// filter so the new row is judged by the filter in use. GetGoogleContacts calls it on the
        /// master list and on the Google table.
        /// </summary>
        public void Addoutlooksamegroupheader(DataTable dttable, string Titlename)
        {
            DataRow ldrDataRow = dttable.NewRow();
            ldrDataRow["chatColleagueID"] = "sameDomainContacts";
            ldrDataRow["chatEmailID"] = string.Empty;
            ldrDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            ldrDataRow["chatPresence"] = (int)Constants.ePresence.Offline;
            ldrDataRow["chatPresenceString"] = "Offline";
            ldrDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
            ldrDataRow["chatPresenceType"] = (int)Constants.eSortingType.Offline;
            ldrDataRow["chatScreenname"] = Titlename;
            ldrDataRow["chatType"] = (int)Constants.eChatType.HeaderType;
            ldrDataRow["chatconversation_type"] = "groupchat";
            ldrDataRow["gridColleagueViewVisibility"] = "Collapsed";
            ldrDataRow["gridSameDomainColleaguesVisibility"] = "Visible";
            ldrDataRow["gridOtherDomainColleaguesVisibility"] = "Collapsed";
            ldrDataRow["NetworkContactsType"] = 1;
            ldrDataRow["customStatusText"] = "Offline";

            lock (dttable)
            {
                this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate
                {
                    try
                    {
                        dttable.Rows.Add(ldrDataRow);
                        // Reads back the current filter string and sets it again, which makes the
                        // bound view re-evaluate all rows, the new header included.
                        SetRowFilterToDataRowView(GetRowFilterToDataRowView());
                    }
                    catch(Exception Ex)
                    {
                        Helper.WriteToLogFile("Addoutlooksamegroupheader::"+Ex.Message, LoggingLevel.Error);
                    }
                }));
              
                
            }
        }

        #region Outlook Contacts

        /// <summary>
        /// Picks a display name. "First Last" wins when both parts are non-null, FullName is used
        /// otherwise, and Email1Address is the fallback when the name is null or empty. For
        /// example, FirstName "Ana" with a null LastName falls back to FullName. Two empty parts
        /// give " ", which is not empty, so the email is not used.
        /// </summary>
        private static string GetContactName(ContactItem contact)
        {
            string name = contact.FullName;
            if (contact.FirstName != null && contact.LastName != null)
            {
                name = contact.FirstName + " " + contact.LastName;
            }
            //Insert a coalesce of primary email or first email address.
            if (name == String.Empty || name == null)
            {
                name = contact.Email1Address;
            }
            return name;
        }
        public DataTable ColleaguesTableForMentions { get; set; }
        /// <summary>
        /// The add and remove accessors update the ail delegate field without locks. Each builds a
        /// new combined delegate from a snapshot and swaps it in only if ail still holds that
        /// snapshot. If another thread changed ail in between, it retries with the fresh value, so
        /// no concurrent subscription is lost.
        /// </summary>
        public event ColleaguesListFetched ColleaguesFetched
        {
            add
            {
                var initialHandler = ail;

                ColleaguesListFetched newHandler;
                ColleaguesListFetched curHandler;


                do
                {
                    curHandler = initialHandler;

                    // Combining with a null current value returns the new handler itself, so the
                    // first subscriber needs no special case.
                    newHandler =
                    (ColleaguesListFetched)Delegate.Combine(curHandler, value);

                    // CompareExchange returns the value ail held before the call. When it equals
                    // curHandler the swap happened and the loop ends; otherwise that returned
                    // value becomes the next snapshot.
                    initialHandler = Interlocked.CompareExchange
                    (ref ail, newHandler, curHandler);
                }
                while (initialHandler != curHandler);
            }
            remove
            {
                var initialHandler = ail;

                ColleaguesListFetched newHandler;
                ColleaguesListFetched curHandler;

                do
                {
                    curHandler = initialHandler;

                    // Delegate.Remove drops the last occurrence of the handler. An absent handler
                    // leaves the list unchanged, and removing the only handler leaves null.
                    newHandler =
                    (ColleaguesListFetched)Delegate.Remove(curHandler, value);

                    initialHandler = Interlocked.CompareExchange
                    (ref ail, newHandler, curHandler);
                }
                while (initialHandler != curHandler);
            }
        }

        #endregion

        
        #region Google Contacts

        

        /// <summary>
        /// Acts as a one-shot gate. The fetch thread starts only while IsDatacontextchangedflag is
        /// true, and the flag is cleared first, so repeated calls start nothing more until
        /// something sets the flag again.
        /// </summary>
        public void GetOutlookGoogleandLinkedeinContacts()
        {
            try
            {
                if (IsDatacontextchangedflag == true)
                {
                    IsDatacontextchangedflag = false;
                    StartFetchOutllokContactThread();
                }

            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("GetOutlookGoogleandLinkedeinContacts" + Ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Asks the user to confirm, then posts an invitation message to the LinkedIn messaging
        /// endpoint for the given person id. Only an exact "Created" response counts as sent: it
        /// shows the invite banner and starts the timer that hides it. Any other response, or any
        /// exception, shows the same error dialog.
        /// </summary>
        public void SendLinedinInvitation(string linkeinID, string LinkedinPersonName)
        {
            try
            {                
                string message = string.Format("Linkedin contacts need to be invited to Office Chat before you can send messages to them. Would you like to invite this linkedin contact to Office Chat?", "FenroDor for Windows");                
                string strTitle = string.Format("Send Message", "FenroDor for Windows");

                ConnectorHelper.ShowMessage(message, strTitle, "InviteCancel", "Question", MainFrameControl.mainApplicationWindowObject, "", false, false);             

                // The user's choice is read from ConnectorHelper.mstrResult once ShowMessage
                // returns. The comparison ignores case, and any answer other than yes leaves the
                // method without a request.
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    string recipientLinkedinpath = string.Format("<recipient><person path='/people/{0}'/></recipient>", linkeinID);

                    string siteURL = MainFrameControl.CurrentSite.URL;

                    Uri siteuri = null;

                    if (siteURL.StartsWith("http"))
                    {
                        siteuri = new Uri(siteURL);
                    }
                    else
                    {
                        siteURL = "https://" + siteURL;
                        siteuri = new Uri(siteURL);
                    }

                    string strorgshortname = string.Empty;
                    if (siteuri.Host != null)
                    {
                        strorgshortname = siteuri.Host;
                    }

                    // The subject names the site's host, taken from the normalized URI.
                    string SubjectLine = string.Format("Join me on {0}", strorgshortname);
                    // The template is unescaped and passed through
                    // Helper.SetSpecialCharactersFromString before Format fills it. {0} takes the
                    // contact's name, {1} the download link and {2} the signed-in user name. Any
                    // other brace left in the text would make Format throw into the catch below.
                    string InvitationContent = Helper.SetSpecialCharactersFromString(Uri.UnescapeDataString("Hello {0},\n I have signed up for Office Chat, a simple & secure messaging app for Co-workers.\n\nPlease join our company network and to have secure private and group conversations.\n\nOffice Chat is free and can be found on the Windows Desktop Store, Apple App Store or the Google Play Store.\n \nYou can also visit the following link to download and get started - {1} Thanks! \n {2} \n\n Sent from Office Chat"));

                    InvitationContent = string.Format(InvitationContent, LinkedinPersonName, "http://chatservice.example", MainFrameControl.CurrentSite.UserName);

                    // The mailbox-item XML carries the recipient path, the subject and the body as
                    // its three parts. The access token travels as the oauth2_access_token query
                    // parameter, not as a header.
                    String linkedmessageajax = string.Format("<?xml version='1.0' encoding='UTF-8'?><mailbox-item><recipients>{0}</recipients><subject>{1}</subject><body>{2}</body></mailbox-item>", recipientLinkedinpath, SubjectLine, InvitationContent);                    

                    AuthenticationAccesstoken objaauthenticationaccesstoken = new AuthenticationAccesstoken(MainFrameControl);
                    string getResponce = objaauthenticationaccesstoken.LinkedinWebRequest("POST", "https://api.linkedin.com/v1/people/~/mailbox?oauth2_access_token=" + MainFrameControl.Linkedin_AccessToken, linkedmessageajax, string.Empty);

                    if (getResponce == "Created")
                    {
                        getResponce = "Success";
                        MainFrameControl.txtMessageinvite.Text = "Invitation Sent";
                        MainFrameControl.gridInviteCollMessage.Visibility = Visibility.Visible;
                        MainFrameControl.MessageInvitecollGridHideTimer.Start();
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Error", null, "", false, false);
                        getResponce = "#error";
                    }
                }

            }
            catch (Exception ex)
            {
                ConnectorHelper.ShowMessage("Invitation did not send. Please wait a minute and try again.", "Error", "OK", "Error", null, "", false, false);
                Helper.WriteToLogFile("SendLinkedinInvitation Ex_" + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

      
        /// <summary>
        /// Clears the LinkedIn token and company name in memory and in the persisted user document.
        /// It writes the current in-memory Google tokens into the document so the same save keeps
        /// them, then saves it. Failures are logged only.
        /// </summary>
        public void ClearDocumentConfigLinkedinAccessToken()
        {
            try
            {
                if (MainFrameControl != null)
                {
                    MainFrameControl.Linkedin_AccessToken = "";
                    MainFrameControl.Linkedin_CompanyName = "";
                }
                DocUserConfig.document.Google_AccessToken = MainFrameControl.Google_AccessToken;
                DocUserConfig.document.Google_RefreshToken = MainFrameControl.Google_RefreshToken;
                DocUserConfig.document.Linkedin_AccessToken = string.Empty;
                DocUserConfig.document.Linkedin_CompanyName = string.Empty;

                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ClearDocumentConfigAccessToken Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Refreshes the Google contacts in the colleague list. It runs only while connected, with
        /// a master list, for invitation-enabled sites or userType "S", and with a non-empty token.
        /// IsGoogleContactsZero is reset to empty and becomes "Success" when the feed has email
        /// entries or "Zero" when it has none. It stays empty when the method returns early or
        /// fails.
        /// </summary>
        public void GetGoogleContacts(string AccessToken, bool IsReAuthenticate = true)
        {
            try
            {
                IsGoogleContactsZero = string.Empty;
                if (chatColleagueMasterList != null && Constants.loggedInState == ((int)Constants.LoginState.Connected))
                {
                    if (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S")
                    {
                        if (AccessToken != null && AccessToken != string.Empty)
                        {

                            // Existing Google rows are removed first, so both the cached path and
                            // the network path re-add them without duplicates.
                            RemoveAllGoogleContacts();

                            // Unless autoFetchContact_Google forces a network fetch, an existing
                            // cached table is merged back, subscribers are notified and the method
                            // returns. The re-authentication path sets the flag to true to skip
                            // this cache.
                            if (autoFetchContact_Google == false && GoogleContatctTable != null)
                            {
                                MergeGoogleContacts();
                                if (aij != null)
                                {
                                    aij(this, null);
                                }
                                autoFetchContact_Google = false;
                                return;
                            }


                            int inetworkcount = 0;
                            int iOuttsidenetworkcount = 0;
                            DataTable oGoogleEmailTable = null;
                            DataTable oGoogleEntryTable = null;


                            AuthenticationAccesstoken objaauthenticationaccesstoken = new AuthenticationAccesstoken(MainFrameControl);
                            // max-results=1500 caps the request; only this single response is
                            // read, so a larger contact set is truncated to it.
                            string getResponce = objaauthenticationaccesstoken.GoogleWebRequest("GET", "https://www.google.com/m8/feeds/contacts/default/full?max-results=1500", string.Empty, "Bearer " + AccessToken);

                            // Setting XmlResolver to null stops the reader from fetching external
                            // resources named in the feed.
                            XmlTextReader textReader = new XmlTextReader(new StringReader(getResponce));
                            textReader.XmlResolver = null;

                            textReader.Read();

                            DataSet ds = new DataSet();
                            // In Auto mode ReadXml infers a schema. Each repeated element becomes
                            // a table, and nested ones get a generated parent key column; for
                            // child elements of <entry> this is entry_id. That key is how the
                            // email, title and entry tables are joined below.
                            ds.ReadXml(textReader, XmlReadMode.Auto);
                            // Collects one row per contact entry with its entry id in chatWebURL.
                            // The thumbnail thread uses this table later.
                            refresh_previewURL_SearchdataTable = new DataTable();
                            refresh_previewURL_SearchdataTable = chatColleagueMasterList.Clone();
                            String strDomainName = MainFrameControl.CurrentSite.domain_email_name;

                            if (ds != null && ds.Tables["email"] != null)
                            {
                                {
                                    IsGoogleContactsZero = "Success";
                                    DataTable oGoogleInnerTable = new DataTable();
                                    oGoogleInnerTable = chatColleagueMasterList.Clone();

                                    DataTable oGoogleTargetTable = ds.Tables["email"];

                                    if (ds.Tables["title"] != null)
                                    {
                                        oGoogleEmailTable = ds.Tables["title"];
                                    }
                                    if (ds.Tables["entry"] != null)
                                    {
                                        oGoogleEntryTable = ds.Tables["entry"];
                                    }

                                    // For each email address, the signed-in user's own address
                                    // (compared case-insensitively) is skipped, and so is any
                                    // address already present in the master list.
                                    for (int i = 0; i < oGoogleTargetTable.Rows.Count; i++)
                                    {
                                        if (oGoogleTargetTable.Rows[i]["address"] != null && oGoogleTargetTable.Rows[i]["address"].ToString().ToLower() != MainFrameControl.CurrentSite.UserID.ToLower())
                                        {
                                            string escapedAddress = oGoogleTargetTable.Rows[i]["address"].ToString();
                                            // Doubling single quotes escapes the value for the
                                            // DataTable.Select filter syntax. For example,
                                            // o'neil@x becomes o''neil@x, so the quote doesn't end
                                            // the literal.
                                            escapedAddress = escapedAddress.Replace("'", "''");
                                            DataRow[] ldremailrow = chatColleagueMasterList.Select("chatEmailID = '" + escapedAddress + "'");

                                            if (ldremailrow.Length == 0)
                                            {
                                                // Each new address gets two rows. loDataRow is the
                                                // list entry for the Google table; loDataRow1 is the
                                                // thumbnail work item.
                                                DataRow loDataRow = oGoogleInnerTable.NewRow();
                                                DataRow loDataRow1 = refresh_previewURL_SearchdataTable.NewRow();
                                                {
                                                    loDataRow["has_default_photo"] = "True";
                                                    loDataRow["chatColleagueID"] = oGoogleTargetTable.Rows[i]["address"];
                                                    loDataRow["chatEmailID"] = oGoogleTargetTable.Rows[i]["address"];
                                                    loDataRow["chatWebURL"] = "false";

                                                    loDataRow1["chatColleagueID"] = oGoogleTargetTable.Rows[i]["address"];
                                                    loDataRow1["chatEmailID"] = oGoogleTargetTable.Rows[i]["address"];
                                                    loDataRow1["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                                    loDataRow["has_default_photo"] = "True";
                                                    loDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                                    loDataRow["chatPresence"] = (int)Constants.ePresence.Offline;
                                                    loDataRow["chatPresenceString"] = "Google";
                                                    loDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/contact_google.png";
                                                    loDataRow["chatconversation_type"] = "groupchat";
                                                    loDataRow["NetworkContactsType"] = (int)Constants.eNetworkContactsType.Google;

                                                    loDataRow1["chatconversation_type"] = "groupchat";
                                                    loDataRow["gridProfileImageVisibility"] = "Visible";
                                                    loDataRow["gridProfilePlaceHolderVisibility"] = "Collapsed";

                                                    string entryValue = string.Empty;
                                                    // entry_id ties this email to its parent <entry>,
                                                    // and the title and entry tables are matched against
                                                    // it below.
                                                    if (oGoogleTargetTable.Rows[i]["entry_id"] != null)
                                                    {
                                                        entryValue = oGoogleTargetTable.Rows[i]["entry_id"].ToString();
                                                    }
                                                    if (oGoogleEmailTable != null)
                                                    {
                                                        for (int j = 0; j < oGoogleEmailTable.Rows.Count; j++)
                                                        {
                                                            if (oGoogleEmailTable.Rows[j]["entry_id"].ToString() == entryValue.ToString())
                                                            {
                                                                if (strDomainName != string.Empty && oGoogleTargetTable.Rows[i]["address"].ToString().Contains(strDomainName) == true)
                                                                {
                                                                    inetworkcount++;
                                                                    loDataRow["chatPresenceType"] = (int)Constants.eSortingType.Fenrodor;
                                                                    loDataRow["chatPresenceImageVisibility"] = "Collapsed";
                                                                    loDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                                                                    loDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                                                                    loDataRow["chatPresenceImageOutlookVisibility"] = "Visible";
                                                                    if (oGoogleEmailTable.Rows[j]["title_text"] != null && oGoogleEmailTable.Rows[j]["title_text"].ToString() != string.Empty)
                                                                    {
                                                                        try
                                                                        {
                                                                            // The title is URL-unescaped and then passed through
                                                                            // GetSpecialCharactersFromString. If unescaping
                                                                            // throws, the raw title is used instead, and an
                                                                            // empty title falls back to the email address.
                                                                            loDataRow["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(oGoogleEmailTable.Rows[j]["title_text"].ToString()));
                                                                        }
                                                                        catch (Exception)
                                                                        {
                                                                            loDataRow["chatScreenname"] = Helper.GetSpecialCharactersFromString(oGoogleEmailTable.Rows[j]["title_text"].ToString());
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        loDataRow["chatScreenname"] = oGoogleTargetTable.Rows[i]["address"];
                                                                    }
                                                                    loDataRow["chatType"] = (int)Constants.eChatType.googleUser;
                                                                    loDataRow1["chatType"] = (int)Constants.eChatType.googleUser;
                                                                    oGoogleInnerTable.Rows.Add(loDataRow);
                                                                }
                                                                else if (MainFrameControl.CurrentSite.isInviteSetting == true)
                                                                {
                                                                    iOuttsidenetworkcount++;
                                                                    loDataRow["chatPresenceType"] = (int)Constants.eSortingType.google;
                                                                    loDataRow["chatPresenceImageVisibility"] = "Collapsed";
                                                                    loDataRow["chatPresenceImageMobileVisibility"] = "Collapsed";
                                                                    loDataRow["chatPresenceImageTeamVisibility"] = "Collapsed";
                                                                    loDataRow["chatPresenceImageOutlookVisibility"] = "Visible";
                                                                    if (oGoogleEmailTable.Rows[j]["title_text"] != null && oGoogleEmailTable.Rows[j]["title_text"].ToString() != string.Empty)
                                                                    {
                                                                        try
                                                                        {
                                                                            loDataRow["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(oGoogleEmailTable.Rows[j]["title_text"].ToString()));
                                                                        }
                                                                        catch (Exception)
                                                                        {
                                                                            loDataRow["chatScreenname"] = Helper.GetSpecialCharactersFromString(oGoogleEmailTable.Rows[j]["title_text"].ToString());
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        loDataRow["chatScreenname"] = oGoogleTargetTable.Rows[i]["address"];
                                                                    }
                                                                    loDataRow["chatType"] = (int)Constants.eChatType.googleUser;
                                                                    loDataRow1["chatType"] = (int)Constants.eChatType.googleUser;
                                                                    oGoogleInnerTable.Rows.Add(loDataRow);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Every entry row with the same entry_id sets
                                                    // chatWebURL to that entry's id and queues the
                                                    // thumbnail row. This happens whether or not the
                                                    // address was added to the Google table above.
                                                    if (oGoogleEntryTable != null)
                                                    {
                                                        {

                                                            for (int j = 0; j < oGoogleEntryTable.Rows.Count; j++)
                                                            {
                                                                if (oGoogleEntryTable.Rows[j]["entry_id"].ToString() == entryValue.ToString())
                                                                {
                                                                    loDataRow1["chatWebURL"] = oGoogleEntryTable.Rows[j]["id"].ToString();
                                                                    refresh_previewURL_SearchdataTable.Rows.Add(loDataRow1);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    // The fresh table replaces the cached one, which is what a
                                    // later call with autoFetchContact_Google false merges back.
                                    GoogleContatctTable = null;
                                    GoogleContatctTable = oGoogleInnerTable;


                                    MergeGoogleContacts();


                                    // With at least one in-network contact, the master list gets
                                    // an empty-titled header row if it has no Offline-sorted row
                                    // yet. The Google table then gets a header titled with the
                                    // domain, for example "acme.com Contacts".
                                    if (inetworkcount > 0)
                                    {
                                        DataRow[] datarow1 = chatColleagueMasterList.Select("chatPresenceType = '" + (int)Constants.eSortingType.Offline + "'");

                                        if (datarow1.Length == 0)
                                        {
                                            Addoutlooksamegroupheader(chatColleagueMasterList, string.Empty);
                                        }
                                        Addoutlooksamegroupheader(GoogleContatctTable, GetSameGroupDomainNameHeader());
                                    }
                                    if (iOuttsidenetworkcount > 0)
                                    {
                                        AddoutlookOthergroupheader(GoogleContatctTable);
                                    }

                                    // The time of the last successful fetch is stored as a
                                    // tick-count string, and the forced-fetch flag is cleared.
                                    lastGooglefetchcontacttime = DateTime.Now.Ticks.ToString();
                                    autoFetchContact_Google = false;

                                    // Only the first row with connectbutton sort is changed, and
                                    // its Google connect control is collapsed on the UI thread.
                                    DataRow[] datarow = chatColleagueMasterList.Select("chatPresenceType = '" + (int)Constants.eSortingType.connectbutton + "'");
                                    if (datarow.Length > 0)
                                    {
                                        lock (chatColleagueMasterList)
                                        {
                                            this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate
                                            {
                                                try
                                                {
                                                    datarow[0]["gridGoogleConnectVisibility"] = "Collapsed";
                                                }
                                                catch (Exception Ex)
                                                {
                                                    Helper.WriteToLogFile("GetGoogleContacts gridGoogleConnectVisibilityCollapsed::" + Ex.Message, LoggingLevel.Error);
                                                }
                                            }));
                                        }
                                    }

                                }

                                // Subscribers in aij are invoked synchronously on this thread,
                                // with this control as the sender and null as the second argument.
                                if (aij != null)
                                {
                                    aij(this, null);
                                }

                                // A thumbnail thread still running from an earlier call is aborted
                                // before a new one is created, so the two threads never work on
                                // the shared preview table at once.
                                if (GoogleImagethread != null && GoogleImagethread.IsAlive)
                                {
                                    GoogleImagethread.Abort();
                                }

                                
                                    GoogleImagethread = new Thread(() =>
                                    {
                                        if (refresh_previewURL_SearchdataTable != null && refresh_previewURL_SearchdataTable.Rows.Count > 0)
                                        {
                                            RefreshImageThumbnail_Google(refresh_previewURL_SearchdataTable);
                                        }
                                    });

                                    // The apartment state must be set before Start. If the login
                                    // state has changed since the check above, the thread is
                                    // created but never started.
                                    GoogleImagethread.SetApartmentState(ApartmentState.STA);
                                    if (Constants.loggedInState == ((int)Constants.LoginState.Connected))
                                    {
                                        GoogleImagethread.Start();
                                    }
                               

                            }
                            else
                            {
                                {
                                    // ds is already non-null at this point, so a parsed feed
                                    // without any email element sets the status to "Zero". The
                                    // connect control is still collapsed and subscribers are still
                                    // notified.
                                    if (ds != null)
                                    {
                                        IsGoogleContactsZero = "Zero";
                                    }
                                    DataRow[] datarow = chatColleagueMasterList.Select("chatPresenceType = '" + (int)Constants.eSortingType.connectbutton + "'");
                                    if (datarow.Length > 0)
                                    {
                                        lock (chatColleagueMasterList)
                                        {
                                            this.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate
                                            {
                                                try
                                                {
                                                    datarow[0]["gridGoogleConnectVisibility"] = "Collapsed";
                                                }
                                                catch (Exception Ex)
                                                {
                                                    Helper.WriteToLogFile("GetGoogleContacts gridGoogleConnectVisibilityCollapsed::" + Ex.Message, LoggingLevel.Error);
                                                }
                                            }));
                                        }
                                    }

                                }
                                if (aij != null)
                                {
                                    aij(this, null);
                                }
                            }
                        }
                    }
                }
            }
            catch (WebException webEx)
            {

                // An "unauthorized" failure with a stored refresh token exchanges it for a new
                // access token and retries once. The retry passes IsReAuthenticate false, so a
                // second rejection does not loop, and it forces a network fetch instead of the
                // cache. Any other web failure clears the stored Google token and adds a connect
                // button if none exists.
                Helper.WriteToLogFile("UC_ChatColleagueList---GetGoogleContacts::" + webEx.ToString(), LoggingLevel.Error);
                if (IsReAuthenticate == true && webEx.Message.ToLower().Contains("unauthorized") && MainFrameControl.Google_RefreshToken != null && MainFrameControl.Google_RefreshToken != string.Empty)
                {
                    string Token = this.GetRefreshToken(MainFrameControl.Google_RefreshToken);
                    autoFetchContact_Google = true;
                    this.GetGoogleContacts(Token, false);
                }
                else
                {
                    Helper.WriteToLogFile("GetGoogleContacts Webexception without Reautheticate Ex_" + webEx.Message.ToString(), LoggingLevel.Error);
                    this.ClearDocumentConfigGoogleAccessToken();
                    DataRow[] datarow = chatColleagueMasterList.Select("chatPresenceType = '" + (int)Constants.eSortingType.connectbutton + "'");
                    if (datarow.Length == 0)
                    {
                        CreateGoogleConnectButton();
                    }

                }

            }
            catch (Exception Ex)
            {
                // Non-web failures are only logged. Rows already removed or merged before the
                // failure stay as they are, and IsGoogleContactsZero keeps whatever value it had
                // reached.
                Helper.WriteToLogFile("GetGoogleContacts Ex_" + Ex.Message.ToString(), LoggingLevel.Error);
            }
        }


        #endregion



      
    }
}
