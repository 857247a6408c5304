/*
 * Loads the signed-in user's LinkedIn connections into the colleague list, and maintains the
 * LinkedIn and Google contact rows kept in the shared chatColleagueMasterList table.
 * GetLinkedinContacts first clears earlier LinkedIn rows. It then either re-merges the cached
 * LinkedinContatctTable or calls the connections API, flattens the XML reply through DataSet
 * tables, files each new contact by company, merges the result and adds group header rows. Changes
 * to the master list are made inside a lock and run on the UI thread through Dispatcher.Invoke.
 * Photo downloads run afterwards on a separate STA thread that first waits for any running Google
 * image thread. The other methods remove rows by chatType, merge only same-company rows into the
 * master list, and delete invited addresses from the Google and Outlook tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using DorteVan.HelperClasses;
using SeldaTra;
using System.Text.RegularExpressions;
using System.Drawing;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatColleaguesList.xaml
    /// </summary>
    public partial class UC_ChatColleaguesList : UserControl
    {
        /// <summary>
        /// Refreshes LinkedIn contacts using the given OAuth 2 access token. Nothing happens unless
        /// the master list exists, loggedInState is 1, the site has employee invitations enabled or
        /// user type "S", and the token is neither null nor empty. Every exception stops here. A
        /// WebException whose message contains "unauthorized" clears the stored token and may
        /// restore the connect button row. Any other exception is logged.
        /// </summary>
        public void GetLinkedinContacts(string AccessToken)
        {
            // These counters only decide, after the loop, whether a same-group header and an
            // other-group header are added. Their exact values are not used.
            int SameDomainLinkedinCount = 0;
            int OtherDomainLinkedinCount = 0;
            try
            {

                // Keeps the refresh from running before the list is built or after the user has
                // logged out.
                if (chatColleagueMasterList != null && SeldaTra.Constants.loggedInState == 1)
                {
                    if (MainFrameControl.CurrentSite.isblnemployeeInvitationFlag || MainFrameControl.CurrentSite.userType == "S")
                    {
                        if (AccessToken != null && AccessToken != string.Empty)
                        {
                            //Remove old LikedIn Contacts
                            RemoveAllLinkedinContacts();

                            //If AuthenticationSuccess(user was already logined Linkedin)
                            //Get already fetched Linkedin Contacts to LinkedinContatctTable
                            if (!autoFetchContact_Linkedin && LinkedinContatctTable != null)
                            {
                                // This is the cached path. RemoveAllLinkedinContacts has just
                                // taken the rows out of the master list, and here they come back
                                // from the stored table with no web request. It returns before the
                                // group headers are rebuilt and before the image thread is
                                // started, which the fresh path does.
                                MergeLinkedinContacts();
                                if (aij != null)
                                {
                                    aij(this, null);
                                }
                                // Already false on this path. The assignment keeps the flag's
                                // meaning: the next call also takes the cached path.
                                autoFetchContact_Linkedin = false;
                                return;
                            }

                            //Get a fresh copy of chatColleagueMasterList to a table
                            DataTable dataTable = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clone();
                            //Get Access Token
                            AuthenticationAccesstoken auth = new AuthenticationAccesstoken(MainFrameControl);

                            //Request Linkedin api to fetch contacts, response will be in Xml format
                            //In response Positions and Companyname will not get along with connections
                            //We need to request it seperately
                            string Result = auth.LinkedinWebRequest("GET", "https://api.linkedin.com/v1/people/~/connections:(id,headline,first-name,last-name,email-address,picture-url,positions:(company:(id,name)))?oauth2_access_token=" + AccessToken, string.Empty, string.Empty);
                            // A null XmlResolver stops the reader from loading any external
                            // resource named in the reply. The first Read moves it onto the first
                            // node before the DataSet consumes it.
                            XmlTextReader xmlReader = new XmlTextReader(new StringReader(Result));
                            xmlReader.XmlResolver = null;
                            xmlReader.Read();

                            // In Auto mode ReadXml infers one table per repeated element, so
                            // person, positions, position and company become separate tables. The
                            // lookups below join them through the person_id, positions_id and
                            // position_id columns.
                            DataSet dataSet = new DataSet();
                            //Convert XmlReader to DataSet Tables
                            dataSet.ReadXml(xmlReader, System.Data.XmlReadMode.Auto);

                            // This table has the master list's schema. It gets one row for each
                            // added contact, carrying the picture URL, and serves as the work list
                            // for the image thread started at the end of this path.
                            refresh_previewURL_SearchdataTable = new DataTable();
                            refresh_previewURL_SearchdataTable = chatColleagueMasterList.Clone();

                            // Each of these stays null when the reply has no such element. A null
                            // table leaves CompanyName empty, which files the contact under the
                            // other group.
                            DataTable PositionDetails = null;
                            DataTable PositionMap = null;
                            DataTable CompanyDetails = null;
                            // A reply with no person table goes to the else branch. There the
                            // result is recorded as "Zero", the connect button is collapsed and no
                            // rows are added.
                            if (dataSet != null && dataSet.Tables["person"] != null)
                            {
                                // IsLinkedinContactsZero records the outcome as a string:
                                // "Success" here and "Zero" in the else branch.
                                IsLinkedinContactsZero = "Success";
                                // Rows built in this fetch collect here. The table has the master
                                // list's columns so it can be merged into that list and stored as
                                // LinkedinContatctTable.
                                DataTable dataLinkedinContatctTable = new DataTable();
                                dataLinkedinContatctTable = chatColleagueMasterList.Clone();

                                DataTable xmlPersonTable = dataSet.Tables["person"];
                                if (dataSet.Tables["position"] != null)
                                {
                                    PositionDetails = dataSet.Tables["position"];
                                }
                                if (dataSet.Tables["positions"] != null)
                                {
                                    PositionMap = dataSet.Tables["positions"];
                                }
                                if (dataSet.Tables["company"] != null)
                                {
                                    CompanyDetails = dataSet.Tables["company"];
                                }
                                // One pass over the person rows. A row is added only if its id is
                                // not the user's own, is not "private", is not already in the
                                // master list, and has a first name, and only while the site's
                                // invite setting is on.
                                for (int i = 0; i < xmlPersonTable.Rows.Count; i++)
                                {

                                    //Don't add the contact which is already there in Chat Colleague List
                                    if (xmlPersonTable.Rows[i]["id"] != null && xmlPersonTable.Rows[i]["id"].ToString().ToLower() != MainFrameControl.CurrentSite.UserID.ToLower())
                                    {
                                        // A person whose id is the literal "private", in any
                                        // letter case, is skipped.
                                        if (xmlPersonTable.Rows[i]["id"].ToString().ToLower() != "private")
                                        {
                                            // Single quotes in the id are doubled so the value
                                            // stays inside the quoted Select filter. Any
                                            // master-list row with the same chatColleagueID counts
                                            // as already present, so the connection is not added
                                            // twice.
                                            DataRow[] linkedinExistingContact = chatColleagueMasterList.Select("chatColleagueID = '" + xmlPersonTable.Rows[i]["id"].ToString().Replace("'", "''") + "'");
                                            if (linkedinExistingContact.Length == 0)
                                            {
                                                //don't add the contact when the invite setting is disabled
                                                if (MainFrameControl.CurrentSite.isInviteSetting)
                                                {
                                                    //Add the contact which we get from Linkedin connection api
                                                    if (xmlPersonTable.Columns.Contains("first-name") && xmlPersonTable.Rows[i]["first-name"] != null && xmlPersonTable.Rows[i]["first-name"] != (object)string.Empty)
                                                    {
                                                        // Two rows are built side by side. One is shown in
                                                        // the list. The other carries the picture URL for
                                                        // the download thread. They share the id, screen
                                                        // name, chatType 19, chatconversation_type and
                                                        // chatPresenceType, and the image thread later uses
                                                        // the id and conversation type to find the displayed
                                                        // row again.
                                                        DataRow dataLinkedinContacttablerow = dataLinkedinContatctTable.NewRow();
                                                        DataRow refreshIamgesDataRow = refresh_previewURL_SearchdataTable.NewRow();

                                                        // The display row gets the text "false" in
                                                        // chatWebURL. The real picture URL goes only into
                                                        // the image row.
                                                        dataLinkedinContacttablerow["chatWebURL"] = "false";
                                                        dataLinkedinContacttablerow["chatColleagueID"] = xmlPersonTable.Rows[i]["id"];
                                                        if (xmlPersonTable.Columns.Contains("headline"))
                                                        {
                                                            // The LinkedIn headline, not an email address, is
                                                            // stored in chatEmailID. Without a headline column
                                                            // it becomes an empty string.
                                                            dataLinkedinContacttablerow["chatEmailID"] = xmlPersonTable.Rows[i]["headline"];
                                                        }
                                                        else
                                                        {
                                                            dataLinkedinContacttablerow["chatEmailID"] = "";
                                                        }
                                                        // Every contact starts with the default user image.
                                                        // RefreshImageThumbnail_Linkedin replaces it only
                                                        // when a download returns a different path.
                                                        dataLinkedinContacttablerow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                                        dataLinkedinContacttablerow["chatPresence"] = 0;
                                                        dataLinkedinContacttablerow["chatPresenceString"] = "Linkedin";
                                                        dataLinkedinContacttablerow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/contact_linkedin.png";
                                                        dataLinkedinContacttablerow["chatconversation_type"] = "groupchat";
                                                        dataLinkedinContacttablerow["NetworkContactsType"] = 2;
                                                        dataLinkedinContacttablerow["gridProfileImageVisibility"] = "Visible";
                                                        dataLinkedinContacttablerow["gridProfilePlaceHolderVisibility"] = "Collapsed";
                                                        
                                                        //------- below code is added for downloading images contacts for linkedin contacts -- start -----
                                                        if (xmlPersonTable.Columns.Contains("picture-url"))
                                                        {
                                                            // When the reply has no picture-url column,
                                                            // chatWebURL stays unset. The image thread then
                                                            // finds no URL and shows the placeholder for that
                                                            // contact.
                                                            refreshIamgesDataRow["chatWebURL"] = xmlPersonTable.Rows[i]["picture-url"];
                                                        }
                                                        refreshIamgesDataRow["chatColleagueID"] = xmlPersonTable.Rows[i]["id"];                                                       
                                                        refreshIamgesDataRow["chatEmailID"] = "";
                                                        refreshIamgesDataRow["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                                        refreshIamgesDataRow["chatPresence"] = 0;
                                                        refreshIamgesDataRow["chatPresenceString"] = "Linkedin";
                                                        refreshIamgesDataRow["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/contact_linkedin.png";
                                                        refreshIamgesDataRow["chatconversation_type"] = "groupchat";
                                                        //------- below code is added for downloading images contacts for linkedin contacts -- end -----

                                                        string first_name = string.Empty;
                                                        string last_name = string.Empty;
                                                        // If last-name is missing, the screen name becomes
                                                        // the first name followed by a single space.
                                                        if (xmlPersonTable.Columns.Contains("first-name") && xmlPersonTable.Rows[i]["first-name"] != null)
                                                        {
                                                            first_name = xmlPersonTable.Rows[i]["first-name"].ToString();
                                                        }
                                                        if (xmlPersonTable.Columns.Contains("last-name") && xmlPersonTable.Rows[i]["last-name"] != null)
                                                        {
                                                            last_name = xmlPersonTable.Rows[i]["last-name"].ToString();
                                                        }

                                                        // person_id is the key the DataSet generated to link
                                                        // this person row to its positions row. It is
                                                        // unrelated to the LinkedIn id in the id column.
                                                        string IDTable_Position = xmlPersonTable.Rows[i]["person_id"].ToString();
                                                        string IDTable_PositionID = string.Empty;
                                                        string IDXML_PositionID = string.Empty;
                                                        string CompanyName = string.Empty;

                                                        //Find Positions Table Company ID from Positions map table using person id
                                                        if (PositionMap != null && IDTable_Position != null && IDTable_Position != string.Empty)
                                                        {
                                                            // The company comes from three lookups in a row,
                                                            // each stopping at the first match. Example:
                                                            // person_id 3 finds a positions row with
                                                            // positions_id 3, that finds a position row with
                                                            // position_id 5, and the company row with
                                                            // position_id 5 gives the name. A contact with
                                                            // several positions gets the first company listed.
                                                            for (int j = 0; j < PositionMap.Rows.Count; j++)
                                                            {
                                                                if (PositionMap.Rows[j]["person_id"] != null && PositionMap.Rows[j]["person_id"].ToString() == IDTable_Position.ToString())
                                                                {
                                                                    IDTable_PositionID = PositionMap.Rows[j]["positions_id"].ToString();
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        //Find Position Table Position ID from Position Table using TablePositionID
                                                        if (PositionDetails != null && IDTable_PositionID != null && IDTable_PositionID != string.Empty)
                                                        {
                                                            // Any step that finds no match leaves the next key
                                                            // empty, so the later lookups are skipped and
                                                            // CompanyName stays empty.
                                                            for (int j = 0; j < PositionDetails.Rows.Count; j++)
                                                            {
                                                                if (PositionDetails.Rows[j]["positions_id"] != null && PositionDetails.Rows[j]["positions_id"].ToString() == IDTable_PositionID.ToString())
                                                                {
                                                                    IDXML_PositionID = PositionDetails.Rows[j]["position_id"].ToString();
                                                                    break;
                                                                }
                                                            }
                                                        }
                                                        //Find Company Name From Company Table using PositionID
                                                        if (CompanyDetails != null && IDXML_PositionID != null && IDXML_PositionID != string.Empty)
                                                        {
                                                            for (int j = 0; j < CompanyDetails.Rows.Count; j++)
                                                            {
                                                                if (CompanyDetails.Rows[j]["position_id"] != null && CompanyDetails.Rows[j]["position_id"].ToString() == IDXML_PositionID.ToString())
                                                                {
                                                                    // A company row with a null name still ends the
                                                                    // search, leaving CompanyName empty.
                                                                    if (CompanyDetails.Rows[j]["name"] != null)
                                                                    {
                                                                        CompanyName = CompanyDetails.Rows[j]["name"].ToString();
                                                                    }
                                                                    break;
                                                                }
                                                            }
                                                        }

                                                        //Check the colleague is in same company or not
                                                        //put him to that company group
                                                        if (MainFrameControl.Linkedin_CompanyName != null && MainFrameControl.Linkedin_CompanyName != string.Empty && CompanyName != string.Empty)
                                                        {
                                                            // This is a case-insensitive substring test of the
                                                            // contact's company inside the user's LinkedIn
                                                            // company name. Example: with the user at "Blue
                                                            // River Ltd", a contact at "blue river" is treated
                                                            // as the same company, while one at "Blue River
                                                            // Limited" is not.
                                                            if (MainFrameControl.Linkedin_CompanyName.ToLower().Contains(CompanyName.ToLower()))
                                                            {
                                                                // Same-company contacts get chatPresenceType 8.
                                                                // MergeLinkedinContacts selects that value when it
                                                                // copies rows into the master list.
                                                                SameDomainLinkedinCount++;
                                                                dataLinkedinContacttablerow["chatPresenceType"] = 8;
                                                                refreshIamgesDataRow["chatPresenceType"] = 8;
                                                                dataLinkedinContacttablerow["chatPresenceImageVisibility"] = "Collapsed";
                                                                dataLinkedinContacttablerow["chatPresenceImageMobileVisibility"] = "Collapsed";
                                                                dataLinkedinContacttablerow["chatPresenceImageTeamVisibility"] = "Collapsed";
                                                                dataLinkedinContacttablerow["chatPresenceImageOutlookVisibility"] = "Visible";
                                                            }
                                                            else
                                                            {
                                                                // Contacts at a different company get
                                                                // chatPresenceType 10. Such rows stay in
                                                                // LinkedinContatctTable, and MergeLinkedinContacts
                                                                // only counts them.
                                                                OtherDomainLinkedinCount++;
                                                                dataLinkedinContacttablerow["chatPresenceType"] = 10;
                                                                refreshIamgesDataRow["chatPresenceType"] = 10;
                                                                dataLinkedinContacttablerow["chatPresenceImageVisibility"] = "Collapsed";
                                                                dataLinkedinContacttablerow["chatPresenceImageMobileVisibility"] = "Collapsed";
                                                                dataLinkedinContacttablerow["chatPresenceImageTeamVisibility"] = "Collapsed";
                                                                dataLinkedinContacttablerow["chatPresenceImageOutlookVisibility"] = "Visible";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A missing company name, on the user's side or the
                                                            // contact's, files the contact in the other group
                                                            // with the same column values as a mismatch.
                                                            OtherDomainLinkedinCount++;
                                                            dataLinkedinContacttablerow["chatPresenceType"] = 10;
                                                            refreshIamgesDataRow["chatPresenceType"] = 10;
                                                            dataLinkedinContacttablerow["chatPresenceImageVisibility"] = "Collapsed";
                                                            dataLinkedinContacttablerow["chatPresenceImageMobileVisibility"] = "Collapsed";
                                                            dataLinkedinContacttablerow["chatPresenceImageTeamVisibility"] = "Collapsed";
                                                            dataLinkedinContacttablerow["chatPresenceImageOutlookVisibility"] = "Visible";
                                                        }
                                                        // The screen name is the first and last name joined
                                                        // by a space, percent-decoded with
                                                        // Uri.UnescapeDataString and then passed through
                                                        // Helper.GetSpecialCharactersFromString. The image
                                                        // row receives the same value.
                                                        dataLinkedinContacttablerow["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(System.Convert.ToString(first_name + " " + last_name)));
                                                        dataLinkedinContacttablerow["chatType"] = 19;
                                                        refreshIamgesDataRow["chatScreenname"] = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(System.Convert.ToString(first_name + " " + last_name)));
                                                        refreshIamgesDataRow["chatType"] = 19;
                                                        // Both rows are added only here, so the download
                                                        // list and the display table always hold the same
                                                        // contacts in the same order.
                                                        refresh_previewURL_SearchdataTable.Rows.Add(refreshIamgesDataRow);
                                                        dataLinkedinContatctTable.Rows.Add(dataLinkedinContacttablerow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                //Store LinkedinContacts as LinkedinContatctTable
                                LinkedinContatctTable = null;
                                // The new table replaces the cached one. A later call with
                                // autoFetchContact_Linkedin false can then re-merge these rows
                                // without a web request.
                                LinkedinContatctTable = dataLinkedinContatctTable;

                                //Merge Linkedin Contacts LinkedinContatctTable to chatColleagueMasterList
                                MergeLinkedinContacts();

                                // Headers are added only after the merge. The master list gets a
                                // header from Addoutlooksamegroupheader with an empty name when it
                                // has no chatPresenceType 7 row yet. LinkedinContatctTable gets
                                // one named by GetLinkedinSameGroupDomainNameHeader.
                                if (SameDomainLinkedinCount > 0)
                                {
                                    DataRow[] dr = chatColleagueMasterList.Select("chatPresenceType = '" + 7 + "'");
                                    if (dr.Length == 0)
                                    {
                                        //Create Same Group Header, for Header we need a datarow, we put the domain name as datarow header
                                        Addoutlooksamegroupheader(chatColleagueMasterList, string.Empty);
                                    }

                                    Addoutlooksamegroupheader(LinkedinContatctTable, GetLinkedinSameGroupDomainNameHeader());
                                }
                                // The other-group header goes only into LinkedinContatctTable,
                                // because type 10 rows are not merged into the master list.
                                if (OtherDomainLinkedinCount > 0)
                                {
                                    //Create OtherGroupHeader, for Header we need a datarow
                                    AddoutlookOthergroupheader(LinkedinContatctTable);
                                }

                                // Stores the fetch time as DateTime.Now ticks in text form.
                                // Clearing autoFetchContact_Linkedin sends the next call down the
                                // cached path.
                                lastfetchlinkedincontacts = DateTime.Now.Ticks.ToString();
                                //update that linkedin contacts are fetched
                                autoFetchContact_Linkedin = false;
                                // Only the first row with chatPresenceType 16 is changed. The
                                // unauthorized handler looks for the same value before it
                                // recreates the connect button.
                                DataRow[] datarowgooglebutton = chatColleagueMasterList.Select("chatPresenceType = '" + 16 + "'");
                                if (datarowgooglebutton.Length > 0)
                                {
                                    lock (chatColleagueMasterList)
                                    {
                                        // Dispatcher.Invoke blocks until the UI thread has run the
                                        // delegate, so the lock on the master list covers the
                                        // whole change. An error inside the delegate is logged
                                        // there and does not reach the outer handler.
                                        Dispatcher.Invoke((MainFrame.UpdateDelegate)(() =>
                                        {
                                            try
                                            {
                                                datarowgooglebutton[0]["gridLinkedinConnectVisibility"] = "Collapsed";
                                            }
                                            catch (Exception ex)
                                            {
                                                SeldaTra.Helper.WriteToLogFile("GetLinkedinContacts datarowgooglebuttonCollapsed ::" + ex.Message, Constants.FATAL);
                                            }
                                        }));
                                    }
                                }
                                // Runs only when the field is non-null, after the rows, headers
                                // and button have been updated.
                                if (aij != null)
                                {
                                    aij(this, null);
                                }
                                //Image thumbnail downloads should be done in background thread only,
                                //For the same abort the thread if its already active and
                                //Create a new thread for chat colleague image thumbnail download
                                if (LinkedinImagethread != null && LinkedinImagethread.IsAlive)
                                {
                                    LinkedinImagethread.Abort();
                                }
                                // The delegate reads the refresh_previewURL_SearchdataTable field
                                // when the thread runs. If no contact was added, the thread ends
                                // at once.
                                ThreadStart imageThreadStart = () =>
                                {
                                    if (refresh_previewURL_SearchdataTable != null && refresh_previewURL_SearchdataTable.Rows.Count > 0)
                                    {
                                        RefreshImageThumbnail_Linkedin(refresh_previewURL_SearchdataTable);
                                    }
                                };

                                LinkedinImagethread = new Thread(imageThreadStart);
                                // The STA apartment is set before Start, which SetApartmentState
                                // requires. The thread is always created but is started only while
                                // loggedInState is 1.
                                LinkedinImagethread.SetApartmentState(ApartmentState.STA);
                                if (SeldaTra.Constants.loggedInState == 1)
                                {
                                    LinkedinImagethread.Start();
                                }
                            }
                            else
                            {
                                // The DataSet was created above and is not null, so reaching this
                                // branch records "Zero". The connect button is then collapsed the
                                // same way as on the success path.
                                if (dataSet != null)
                                {
                                    IsLinkedinContactsZero = "Zero";
                                }
                                DataRow[] datarowgooglebutton = chatColleagueMasterList.Select("chatPresenceType = '" + 16 + "'");
                                if (datarowgooglebutton.Length > 0)
                                {
                                    lock (chatColleagueMasterList)
                                    {
                                        Dispatcher.Invoke((MainFrame.UpdateDelegate)(() =>
                                        {
                                            try
                                            {
                                                datarowgooglebutton[0]["gridLinkedinConnectVisibility"] = "Collapsed";
                                            }
                                            catch (Exception ex)
                                            {
                                                SeldaTra.Helper.WriteToLogFile("GetLinkedinContacts Zero datarowgooglebuttonCollapsed ::" + ex.Message, Constants.FATAL);
                                            }
                                        }));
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
            catch (System.Net.WebException ex)
            {
                // The match is a case-insensitive search for "unauthorized" in the message. When
                // no chatPresenceType 16 row exists, CreateLinkedinConnectButton is called and the
                // field is invoked if set. A WebException with any other message ends here with no
                // further step.
                if (ex.Message.ToLower().Contains("unauthorized"))
                {
                    SeldaTra.Helper.WriteToLogFile("unauthorized Linkedin ex::" + ex.Message, Constants.FATAL);
                    // Clears the stored LinkedIn access token, which presumably makes the user
                    // connect again before the next fetch.
                    ClearDocumentConfigLinkedinAccessToken();
                    DataRow[] LinkedinDatarow = chatColleagueMasterList.Select("chatPresenceType = '" + 16 + "'");
                    if (LinkedinDatarow.Length == 0)
                    {
                        CreateLinkedinConnectButton();
                        if (aij != null)
                        {
                            aij(this, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, such as an XML parse error or a failed Select filter, is
                // logged and leaves the list as far as it got.
                SeldaTra.Helper.WriteToLogFile("GetLinkedinContacts ex::" + ex.Message, Constants.FATAL);
            }
        }

        /// <summary>
        /// Method to get Header DomainName For Linkedin Same Group
        /// </summary>
        public string GetLinkedinSameGroupDomainNameHeader()
        {
            // Returns the user's LinkedIn company name followed by " Contacts". Example: "Blue
            // River Ltd" gives "Blue River Ltd Contacts". An empty company name gives an empty
            // string, and so does any exception, after it is logged.
            string retunheader = string.Empty;
            try
            {
                if (MainFrameControl.Linkedin_CompanyName != string.Empty)
                {
                    retunheader = MainFrameControl.Linkedin_CompanyName + " Contacts";
                }
                return retunheader;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetLinkedinSameGroupDomainNameHeader Ex_" + ex.Message.ToString(), Constants.FATAL);
            }
            return retunheader;
        }

        /// <summary>
        /// Method to Remove All Linkedin Contacts
        /// </summary>
        public void RemoveAllLinkedinContacts()
        {
            try
            {
                // An empty or null master list needs no change, so no dispatcher call is made.
                if (chatColleagueMasterList != null && chatColleagueMasterList.Rows.Count > 0)
                {
                    UpdaterDelegate updater = null;
                    // chatType 19 is the value GetLinkedinContacts writes on every LinkedIn
                    // contact row. The rows are found on the calling thread, before the lock is
                    // taken.
                    DataRow[] LinkedinDatarow = chatColleagueMasterList.Select("chatType='" + 19 + "'");
                    if (LinkedinDatarow.Length > 0)
                    {
                        lock (chatColleagueMasterList)
                        {
                            // Removal runs on the UI thread inside the lock. If a selected row is
                            // no longer in the table, Remove throws. The error is logged and the
                            // rest of that batch stays in place.
                            Dispatcher.Invoke(updater = (() =>
                            {
                                try
                                {
                                    foreach (DataRow dr in LinkedinDatarow)
                                    {
                                        chatColleagueMasterList.Rows.Remove(dr);
                                    }
                                }
                                catch (Exception ex)
                                {

                                    SeldaTra.Helper.WriteToLogFile("RemoveAllLinkedinContacts Ex_ chatColleagueMasterList.Rows.Remove" + ex.Message.ToString(), Constants.FATAL);
                                }
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("RemoveAllLinkedinContacts Ex_" + ex.Message.ToString(), Constants.FATAL);
            }
        }

        /// <summary>
        /// Method to Merge Google Contacts
        /// </summary>
        public void MergeGoogleContacts()
        {
            try
            {
                // Only chatPresenceType 8 rows from GoogleContatctTable are copied into the master
                // list. Type 10 rows are counted, and both counts are sent to
                // GoogleAnalyticsLogger.
                if (GoogleContatctTable != null && GoogleContatctTable.Rows.Count > 0)
                {
                    DataRow[] GoogleSameDomainContactsDr = GoogleContatctTable.Select("chatPresenceType='" + 8 + "'");
                    if (GoogleSameDomainContactsDr != null && GoogleSameDomainContactsDr.Length > 0)
                    {
                        UpdaterDelegate updater = null;
                        // This field is set only when there is at least one match. When none
                        // match, the value logged below is whatever an earlier call left.
                        SameGroupGoogleContatsCount = GoogleSameDomainContactsDr.Length;
                        // CopyToDataTable throws on an empty sequence. The length check above
                        // ensures it always gets at least one row.
                        DataTable GoogleSameDomainContacts = GoogleSameDomainContactsDr.CopyToDataTable<DataRow>();
                        if (GoogleSameDomainContacts != null)
                        {
                            // ToTable through the default view returns a further copy, and that
                            // copy is what gets merged.
                            GoogleSameDomainContacts = GoogleSameDomainContacts.DefaultView.ToTable();
                            DataRow[] sameGroupLinkedinContacts = chatColleagueMasterList.Select("chatPresenceType = '" + 7 + "'");
                            // Before the merge, Addoutlooksamegroupheader is called with an empty
                            // name on the master list if it has no chatPresenceType 7 row.
                            if (sameGroupLinkedinContacts.Length == 0)
                            {
                                Addoutlooksamegroupheader(chatColleagueMasterList, string.Empty);
                            }
                            lock (chatColleagueMasterList)
                            {
                                Dispatcher.Invoke(updater = (() =>
                                {
                                    try
                                    {
                                        // DataTable.Merge matches rows by primary key when the
                                        // tables have one and appends them otherwise. Rows already
                                        // present can therefore be updated rather than duplicated,
                                        // depending on the master list's key.
                                        chatColleagueMasterList.Merge(GoogleSameDomainContacts);
                                    }
                                    catch (Exception ex)
                                    {

                                        SeldaTra.Helper.WriteToLogFile("MergeGoogleContacts Ex_chatColleagueMasterList.Merge" + ex.Message.ToString(), Constants.FATAL);
                                    }
                                }));
                            }
                        }
                    }
                    DataRow[] GoogleOtherDomainContactsDr = GoogleContatctTable.Select("chatPresenceType='" + 10 + "'");
                    if (GoogleOtherDomainContactsDr != null && GoogleOtherDomainContactsDr.Length > 0)
                    {
                        // Like the same-group count, this is kept from the previous call when no
                        // type 10 rows are found.
                        OtherGroupGoogleContatsCount = GoogleOtherDomainContactsDr.Length;
                    }

                    //Google Analytics
                    GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "Google SameDomain", SameGroupGoogleContatsCount);
                    GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "Google OtherDomain", OtherGroupGoogleContatsCount);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MergeGoogleContacts Ex_" + ex.Message.ToString(), Constants.FATAL);
            }
        }

        /// <summary>
        /// Method to Merge Linkedin Contacts
        /// </summary>
        public void MergeLinkedinContacts()
        {
            try
            {
                // Follows the same steps as MergeGoogleContacts, applied to LinkedinContatctTable.
                // Rows with chatPresenceType 8 are merged into the master list after checking for
                // a type 7 row, and rows with 10 are only counted. GetLinkedinContacts calls this
                // both on the cached path and after a fresh fetch.
                if (LinkedinContatctTable != null && LinkedinContatctTable.Rows.Count > 0)
                {
                    DataRow[] LinkedinSameDomainContactsDr = LinkedinContatctTable.Select("chatPresenceType='" + 8 + "'");
                    if (LinkedinSameDomainContactsDr != null && LinkedinSameDomainContactsDr.Length > 0)
                    {
                        UpdaterDelegate updater = null;
                        // Like the Google counts, these fields keep their previous value when a
                        // group has no rows, and that value is what gets logged.
                        SameGroupLinkedinContatsCount = LinkedinSameDomainContactsDr.Length;
                        DataTable LinkedinSameDomainContacts = LinkedinSameDomainContactsDr.CopyToDataTable<DataRow>();
                        if (LinkedinSameDomainContacts != null)
                        {
                            LinkedinSameDomainContacts = LinkedinSameDomainContacts.DefaultView.ToTable();
                            DataRow[] sameGroupLinkedinContacts = chatColleagueMasterList.Select("chatPresenceType = '" + 7 + "'");
                            if (sameGroupLinkedinContacts.Length == 0)
                            {
                                Addoutlooksamegroupheader(chatColleagueMasterList, string.Empty);
                            }
                            lock (chatColleagueMasterList)
                            {
                                Dispatcher.Invoke(updater = (() =>
                                {
                                    try
                                    {
                                        // Runs on the UI thread while the master list is locked. A
                                        // failure is logged inside the delegate, and the analytics
                                        // events are still sent.
                                        chatColleagueMasterList.Merge(LinkedinSameDomainContacts);
                                    }
                                    catch (Exception ex)
                                    {

                                        SeldaTra.Helper.WriteToLogFile("MergeLinkedinContacts Ex_chatColleagueMasterList.Merge" + ex.Message.ToString(), Constants.FATAL);
                                    }
                                }));
                            }
                        }
                    }
                    DataRow[] LinkedinOtherDomainContactsDr = LinkedinContatctTable.Select("chatPresenceType='" + 10 + "'");
                    if (LinkedinOtherDomainContactsDr != null && LinkedinOtherDomainContactsDr.Length > 0)
                    {
                        OtherGroupLinkedinContatsCount = LinkedinOtherDomainContactsDr.Length;

                    }
                    GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "LinkedIn SameDomain", SameGroupLinkedinContatsCount);
                    GoogleAnalyticsLogger.LogEvent("Colleagues List", "Fetched", "LinkedIn OtherDomain", OtherGroupLinkedinContatsCount);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("MergeLinkedinContacts Ex_" + ex.Message.ToString(), Constants.FATAL);
            }
        }

        /// <summary>
        /// Downloads the photos of the Linkedin contacts and assigns them to the contact lists.
        /// </summary>
        private void RefreshImageThumbnail_Linkedin(DataTable prefresh_previewURL_dataTable)
        {
            try
            {
                // Join blocks this background thread until the Google image thread finishes, so
                // the two download loops never run at once.
                if (GoogleImagethread != null && GoogleImagethread.IsAlive)
                {
                    GoogleImagethread.Join();
                }
                //Get the total number of records in chat list

                int noOfRows = prefresh_previewURL_dataTable.Rows.Count;

                //walk through each conversation and put a tiny thumbnail

                for (int i = 0; i < noOfRows; i++)
                {

                    try
                    {
                        // The loop stops as soon as loggedInState becomes 0. Contacts not yet
                        // reached keep the default image.
                        if (SeldaTra.Constants.loggedInState == 0)
                        {
                            break;
                        }
                        string savePath = string.Empty;
                        string colleagueID = string.Empty;
                        // The conversation type and id are read from the work row. Together they
                        // find the matching display rows in each table below.
                        string conversationType = prefresh_previewURL_dataTable.Rows[i].Field<String>("chatconversation_type");
                        colleagueID = prefresh_previewURL_dataTable.Rows[i].Field<String>("chatColleagueID");

                        //downlaod the image to the location

                        string photoURL = prefresh_previewURL_dataTable.Rows[i].Field<String>("chatWebURL");
                        // A download is tried only when there is an id and a photo URL. Otherwise
                        // savePath stays empty and the contact goes to the placeholder branch.
                        if (colleagueID != string.Empty && !string.IsNullOrEmpty(photoURL))
                        {
                            ImageThumbnail imgThumbnail = new ImageThumbnail(MainFrameControl);
                            // Returns the local path of the downloaded image. If that path equals
                            // the default image URI, the contact is treated as having no photo.
                            savePath = imgThumbnail.DownlodChatImage_Linkedin(colleagueID, photoURL);
                        }

                        //Assign the path
                        if (!string.IsNullOrEmpty(savePath) && !savePath.Equals("pack://application:,,,/Resources/UserControl/chat_defaultuser.png") && !string.IsNullOrEmpty(conversationType))
                        {
                            // Each table the contact appears in is updated separately: the master
                            // list, LinkedinContatctTable and chatColleagueList. Each one is
                            // passed to UpdateImageToMasterList while that table is locked.
                            if (chatColleagueMasterList != null)
                            {
                                // The rows are selected before the lock is taken, and only the
                                // update itself runs under it.
                                DataRow[] selectedRow = chatColleagueMasterList.Select("chatColleagueID='" + colleagueID + "' and chatconversation_type='" + conversationType + "'");
                                lock (chatColleagueMasterList)
                                {
                                    UpdateImageToMasterList(selectedRow, savePath);
                                }
                            }
                            if (LinkedinContatctTable != null)
                            {
                                DataRow[] selectedRowLinkedinContactTable = LinkedinContatctTable.Select("chatColleagueID='" + colleagueID + "' and chatconversation_type='" + conversationType + "'");
                                lock (LinkedinContatctTable)
                                {
                                    UpdateImageToMasterList(selectedRowLinkedinContactTable, savePath);
                                }
                            }
                            if (chatColleagueList != null)
                            {
                                DataRow[] selectedRowLinkedinContactList = chatColleagueList.Select("chatColleagueID='" + colleagueID + "' and chatconversation_type='" + conversationType + "'");
                                lock (chatColleagueList)
                                {
                                    UpdateImageToMasterList(selectedRowLinkedinContactList, savePath);
                                }
                            }
                            if (MainFrameControl.headertabUserControl != null && MainFrameControl.headertabUserControl.invitecall != null)
                            {
                                // Also hands the id and new path to the invitecall control when
                                // the header tab and that control exist.
                                MainFrameControl.headertabUserControl.invitecall.RefreshLinkeidnDownloadImages(colleagueID, savePath);
                            }
                        }
                        else
                        {
                            // When there is no usable image, the matching rows in
                            // LinkedinContatctTable go to DisplayPlaceHolder.
                            DataRow[] selectedRow = LinkedinContatctTable.Select(string.Format("chatColleagueID='{0}' and chatconversation_type='{1}'", colleagueID, conversationType));
                            DisplayPlaceHolder(selectedRow);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error on one contact is logged and the loop moves on to the next
                        // contact.
                        Helper.WriteToLogFile("RefreshImageThumbnail_Linkedin Chat CollegueList ex::" + ex.Message, Constants.FATAL);
                    }
                }
                //If Main Window is closed then not to proceed further and save image list
                if (System.Windows.Application.Current != null && SeldaTra.Constants.loggedInState == 1)
                {
                    // SaveImageFileDictionary is queued at SystemIdle priority on the application
                    // dispatcher, once per run and after the loop. It is skipped when the
                    // application has gone or the user is logged out. BeginInvoke does not wait
                    // for it.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new System.Action(() =>
                        {
                            MainFrame.SaveImageFileDictionary();
                        }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshImageThumbnail_Linkedin Ex_" + ex.Message.ToString(), Constants.FATAL);
            }
        }

        /// <summary>
        /// Method to Remove All Google Contacts
        /// </summary>
        public void RemoveAllGoogleContacts()
        {
            try
            {
                // Same pattern as RemoveAllLinkedinContacts, except that Google contact rows are
                // picked by chatType 18.
                if (chatColleagueMasterList != null && chatColleagueMasterList.Rows.Count > 0)
                {
                    UpdaterDelegate updater = null;
                    DataRow[] GoogleeDatarow = chatColleagueMasterList.Select("chatType='" + 18 + "'");
                    if (GoogleeDatarow.Length > 0)
                    {
                        lock (chatColleagueMasterList)
                        {
                            // Removal runs on the UI thread while the master list is locked. A row
                            // no longer in the table makes Remove throw, and that error is logged.
                            Dispatcher.Invoke(updater = (() =>
                            {
                                try
                                {
                                    foreach (DataRow dr in GoogleeDatarow)
                                    {
                                        chatColleagueMasterList.Rows.Remove(dr);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    SeldaTra.Helper.WriteToLogFile("RemoveAllGoogleContacts Ex_chatColleagueMasterList.Rows.Remove" + ex.Message.ToString(), Constants.FATAL);
                                }
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("RemoveAllGoogleContacts Ex_" + ex.Message.ToString(), Constants.FATAL);
            }
        }

        /// <summary>
        /// Takes addresses separated by commas and double quotes. Example: the text "A","B" (with
        /// the quotes) splits into "", "A", "", "", "B", "". The empty pieces are skipped. The
        /// pieces are not trimmed, so a leading space stops a match.
        /// </summary>
        public void RemoveInvitedGoogleandOutlookContacts(string pstrmailids)
        {
            try
            {
                char[] arr = new char[] { ',', '\"' };
                string[] results = pstrmailids.Split(arr);
                foreach (string value in results)
                {
                    // Each address removes every GoogleContatctTable row whose chatEmailID matches
                    // it exactly, with single quotes doubled for the filter. This runs on the
                    // calling thread.
                    if (GoogleContatctTable != null && GoogleContatctTable.Rows.Count > 0 && value != string.Empty && value != "")
                    {
                        DataRow[] invitedGooglecontacts = GoogleContatctTable.Select("chatEmailID='" + value.Replace("'", "''") + "'");
                        if (invitedGooglecontacts.Length > 0)
                        {
                            foreach (DataRow dr in invitedGooglecontacts)
                            {
                                GoogleContatctTable.Rows.Remove(dr);
                            }
                        }
                    }

                    // The same exact match is applied to chatOutlookColleagueMasterList, so an
                    // invited address leaves both tables in one pass.
                    if (chatOutlookColleagueMasterList != null && chatOutlookColleagueMasterList.Rows.Count > 0 && value != string.Empty && value != "")
                    {
                        DataRow[] invitedoutlookcontacts = chatOutlookColleagueMasterList.Select("chatEmailID='" + value.Replace("'", "''") + "'");
                        if (invitedoutlookcontacts.Length > 0)
                        {
                            foreach (DataRow dr in invitedoutlookcontacts)
                            {
                                chatOutlookColleagueMasterList.Rows.Remove(dr);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The first error ends the whole pass. Addresses after it are not processed and
                // the error is logged.
                SeldaTra.Helper.WriteToLogFile("iRemoveInvitedGoogleContacts" + ex.Message.ToString(), Constants.FATAL);
            }
        }
    }
}
