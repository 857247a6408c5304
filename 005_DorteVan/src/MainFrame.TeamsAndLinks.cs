/*
 * Bridges the MainFrame UI to the server and to local caches. Local sync-folder paths become
 * escaped server paths for the info window and for link requests, and a stored account is copied
 * into CurrentSite and static Constants. Teams are loaded into chattEAMMasterList and the header
 * menus, the network retry flow is driven from here, and chat history and dictionary caches are
 * reloaded from disk. Link requests run GetMLinkFromServer through an asynchronous delegate call,
 * and their response comes back through OnGetMLinkResponse to mainFrameSync. Menu building and tab
 * refreshes are queued to the Dispatcher because they touch WPF controls from worker threads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using System.Windows.Documents;

using SeldaTra;
using DorteVan.Data;
using DorteVan.WPFWindow;
using static SeldaTra.GoogleAnalyticsLogger;
using System.Net.Sockets;
using Polenter.Serialization;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Drawing;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for MainFrame.xaml
    /// </summary>
    public partial class MainFrame : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Opens a topmost DocumentInfoWindow for a path under the sync folder, sent as a relative,
        /// forward-slash, URI-escaped string. Example: with FENRODORSYNCFOLDERPATH set to C:\Sync,
        /// the path C:\Sync\Docs\a b.txt becomes \Docs\a b.txt, then /Docs/a b.txt, then
        /// %2FDocs%2Fa%20b.txt.
        /// </summary>
        public void GetInfoLink(string relativePath)
        {
            //Check if its a root for mzntual app folder
            bool root_folder = false;

            // Any path that is not an existing file is flagged as root_folder. That covers a
            // folder, a missing path and an empty string, and the flag is passed to the window.
            if (!File.Exists(relativePath))
                root_folder = true;

            // An empty path skips the prefix strip, but EscapeDataString still runs on it and
            // yields an empty string.
            if (relativePath != "")
            {
                // String.Replace removes every occurrence of the sync root in the path, not only a
                // leading one.
                relativePath = relativePath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                relativePath = relativePath.Replace('\\', '/');
            }
            // EscapeDataString also escapes the slashes, so the whole relative path travels as one
            // encoded value.
            relativePath = Uri.EscapeDataString(relativePath);
            DocumentInfoWindow documentInfosunationWindow = new DocumentInfoWindow(this, string.Empty, relativePath, root_folder, "")
            {
                Topmost = true
            };
            documentInfosunationWindow.Show();
        }

        /// <summary>
        /// Returns whatever mainFrameSync reports. It returns 0 when that component is null, so
        /// callers always get a number.
        /// </summary>
        public double GetFenroDorFileLocalDriveSyncSpace()
        {
            double size = 0;
            if (mainFrameSync != null)
            {
                size = mainFrameSync.GetFenroDorFileLocalDriveSyncSpace();
            }
            return size;
        }

        /// <summary>
        /// Requests a link for a local path without blocking the caller. Both branches hand a query
        /// string to GetMLinkFromServer through an asynchronous delegate call, and the result
        /// arrives later through OnGetMLinkResponse. openLink decides how the path is prepared and
        /// is passed on unchanged to the server call.
        /// </summary>
        public void GetMLink(string relativePath, bool openLink = false)
        {
            try
            {
                if (openLink == true)
                {
                    // When the path names an existing file, the file name is cut off so the
                    // request is for its containing folder. Example: C:\Sync\Docs\a.txt becomes
                    // C:\Sync\Docs. If the path has no backslash, LastIndexOf returns -1,
                    // Substring throws, and the catch below only logs it.
                    if (File.Exists(relativePath))
                    {
                        //For links getMLink should pass the extension of the file
                        //Truncate the end pieces /xxx.xxx
                        relativePath = relativePath.Substring(0, relativePath.LastIndexOf("\\"));
                    }
                    //Truncate the unwanted root path
                    if (relativePath != "")
                    {
                        // This is the same strip-and-convert step as in GetInfoLink. The sync root
                        // is removed and backslashes become forward slashes, so the server sees a
                        // relative web-style path.
                        relativePath = relativePath.Replace(Constants.FENRODORSYNCFOLDERPATH, "");
                        relativePath = relativePath.Replace('\\', '/');
                    }
                    // The escape runs before the "path=" prefix is added, so only the path value
                    // is encoded and the '=' stays literal.
                    relativePath = Uri.EscapeDataString(relativePath);
                    // The server receives a "path=" query form, as Helper.GetRelativePath gives it
                    // in the other branch.
                    relativePath = "path=" + relativePath;
                    // BeginInvoke runs GetMLinkFromServer on a thread-pool thread, so this method
                    // returns at once. No callback or EndInvoke is supplied, so the outcome is
                    // seen only through the response event or the log.
                    DoWorkOneArgDelegate oneArgDelegate = new DoWorkOneArgDelegate(GetMLinkFromServer);
                    oneArgDelegate.BeginInvoke(relativePath, openLink, null, null);
                }
                else
                {
                    // Without openLink the path goes through Helper.GetRelativePath unchanged by
                    // the steps above. An empty input leaves path empty, and a request is still
                    // sent with it.
                    string path = string.Empty;
                    if (relativePath != "")
                    {
                        path = Helper.GetRelativePath(relativePath);
                    }
                    DoWorkOneArgDelegate oneArgDelegate = new DoWorkOneArgDelegate(GetMLinkFromServer);
                    oneArgDelegate.BeginInvoke(path, openLink, null, null);

                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. The caller gets no signal that no request was queued.
                Helper.WriteToLogFile("GetMLink" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Handles the connector's getMLink response by forwarding the sender to mainFrameSync. The
        /// response is dropped when that component is null.
        /// </summary>
        public void OnGetMLinkResponse(object sender)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.OnGetMLinkResponse(sender);
            }
        }

        /// <summary>
        /// Runs on the worker thread started by GetMLink. Each request builds its own connector for
        /// CurrentSite.URL. The handler is attached before getMLinkMultipleORSingle is called, so a
        /// response raised during that call still reaches OnGetMLinkResponse. The third argument is
        /// always false here. A null CurrentSite throws, and the exception is only logged.
        /// </summary>
        public void GetMLinkFromServer(string relativePath, bool openLink)
        {
            try
            {
                FenroDorJsonConnector jsonClient = new FenroDorJsonConnector(CurrentSite.URL);
                jsonClient.getMLinkResponseEvent += new FenroDorJsonConnector.NotifygetMLinkResponseEvent(OnGetMLinkResponse);
                jsonClient.getMLinkMultipleORSingle(relativePath, openLink, false);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetMLinkFromServer" + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Maps a presence word to a code string, case-insensitively because of ToUpper: ONLINE
        /// gives "3", OFFLINE "2", BUSY "4" and IDLE "6". A null argument throws at ToUpper before
        /// the switch.
        /// </summary>
        public string GetPresence(string stringPresence)
        {
            stringPresence = stringPresence.ToUpper();
            string presence = string.Empty;
            switch (stringPresence)
            {
                case "ONLINE":
                    presence = "3";          //Active
                    break;
                case "OFFLINE":
                    presence = "2";
                    break;
                case "BUSY":
                    presence = "4";
                    break;
                case "IDLE":
                    presence = "6";
                    break;
                // Any unrecognised word, including an empty string, gets the same code as ONLINE
                // rather than being rejected.
                default:
                    presence = "3";         //Active
                    break;
            }
            return presence;
        }

        /// <summary>
        /// Setting a new empty site as the current site
        /// </summary>
        /// <returns></returns>
        public Site GetSite()
        {
            // The previous CurrentSite and all its account values are discarded. The static
            // Constants set by the other overload keep their old values.
            CurrentSite = new Site();
            return CurrentSite;
        }

        /// <summary>
        /// Builds CurrentSite from a stored account record and returns it. It also copies the URL,
        /// user ID, password, plan, premium flag and primary ID into static Constants, so both hold
        /// the same account. A null record returns null and leaves CurrentSite and Constants
        /// untouched.
        /// </summary>
        public Site GetSite(AccountDocument mobjAccDocument)
        {
            if (mobjAccDocument != null)
            {
                // A fresh Site is created each time. Any Site field not copied below keeps its
                // default rather than a value from a previously loaded account.
                CurrentSite = new Site();

                CurrentSite.URL = mobjAccDocument.pstrURL;
                CurrentSite.AuthenticationKey = mobjAccDocument.pstrAuthenticationKey;
                CurrentSite.Cookies = mobjAccDocument.pstrCookies;
                // Navigation starts at the account URL itself.
                CurrentSite.CurrentSiteNavigationPath = mobjAccDocument.pstrURL;
                CurrentSite.Domain = mobjAccDocument.pstrDomain;
                CurrentSite.isADDomain = mobjAccDocument.pblnisAD;
                CurrentSite.isblnemployeeInvitationFlag = mobjAccDocument.pblnemployeeInvitFlag;
                CurrentSite.isblnemployeeModeratorFlag = mobjAccDocument.pblnemployeeModeratorFlag;
                CurrentSite.isInviteSetting = mobjAccDocument.pblnIsInviteSetting;
                CurrentSite.isFenroDorite = mobjAccDocument.pblnisFenroDorite;

                CurrentSite.Name = mobjAccDocument.pstrName;
                CurrentSite.Password = mobjAccDocument.pstrPassword;

                CurrentSite.pushURL = mobjAccDocument.ppushURL;
                // A null secondary push URL is stored as an empty string, so readers of
                // secondaryPushUrl never see null from this path.
                if (mobjAccDocument.psecondaryPushUrl != null)
                {
                    CurrentSite.secondaryPushUrl = mobjAccDocument.psecondaryPushUrl;
                }
                else
                {
                    CurrentSite.secondaryPushUrl = string.Empty;
                }
                CurrentSite.Rank = mobjAccDocument.pintRank;
                CurrentSite.SessionID = mobjAccDocument.pSessionID;
                CurrentSite.Status = mobjAccDocument.pblnStatus;
                CurrentSite.UserID = mobjAccDocument.pstrUserID;
                CurrentSite.UserName = mobjAccDocument.pUserName;
                CurrentSite.UserPhoto = mobjAccDocument.puserPhoto;
                CurrentSite.UserPrimaryID = mobjAccDocument.pUserPrimaryID;
                CurrentSite.EmailID = mobjAccDocument.EmailID;
                CurrentSite.userType = mobjAccDocument.userType;

                CurrentSite.domain_email_name = mobjAccDocument.domain_email_name;
                CurrentSite.domain_setting_delete_chat = mobjAccDocument.domain_setting_delete_chat;
                CurrentSite.domain_setting_delete_team = mobjAccDocument.domain_setting_delete_team;
                CurrentSite.domain_plan = mobjAccDocument.domain_plan;
                CurrentSite.has_default_photo = mobjAccDocument.has_default_photo;

                CurrentSite.userenable_sync = mobjAccDocument.userenable_sync;

                // lastSuccessfullPort is filled from the record's lastSuccessPushURL field.
                CurrentSite.lastSuccessfullPort = mobjAccDocument.lastSuccessPushURL;
                CurrentSite.domain_enable_messages=mobjAccDocument.domain_enable_messages;
                CurrentSite.domain_enable_poll=mobjAccDocument.domain_enable_poll;  
                CurrentSite.domain_enable_question=mobjAccDocument.domain_enable_question;

                CurrentSite.enable_status_update = mobjAccDocument.enable_status_update;
                
                CurrentSite.profile_label_singular = mobjAccDocument.profile_label_singular;
                CurrentSite.profile_label_plural = mobjAccDocument.profile_label_plural;
                CurrentSite.msg_settings = mobjAccDocument.msg_settings;

                //Extra Account parameters
                if (CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()))
                {
                    // Plans are matched by substring in the order enterprise, basic, premium, and
                    // the first match wins. For example, a plan named "Enterprise Premium" gets
                    // High. A plan matching none of them leaves security_level at the Site
                    // default. A null domain_plan throws at ToUpper, and no catch here stops it.
                    CurrentSite.security_level = "High";
                }
                else if (CurrentSite.domain_plan.ToUpper().Contains("basic".ToUpper()))
                {
                    CurrentSite.security_level = "Standard";
                }
                else if (CurrentSite.domain_plan.ToUpper().Contains("premium".ToUpper()))
                {
                    CurrentSite.security_level = "Medium-High";
                }
                // Constants are static, so they describe one account at a time. Every successful
                // call overwrites them.
                Constants.CURRENT_URL = mobjAccDocument.pstrURL;
                Constants.CURRENT_USERID = mobjAccDocument.pstrUserID;
                Constants.CURRENT_PASSWORD = mobjAccDocument.pstrPassword;
                Constants.CURRENT_DOMAIN_PLAN = mobjAccDocument.domain_plan;
                Constants.CURRENT_ISPREMIUMACCOUNT = mobjAccDocument.ISPremiumAccount;

                Constants.CURRENT_USER_PRIMARY_ID = mobjAccDocument.pUserPrimaryID;

                return CurrentSite;
            }
            return null;
        }

        /// <summary>
        /// Fetches all teams, or those matching SearchText, from the server with a blocking call.
        /// It drops teams whose can_post is 'N' and adds the rest to chattEAMMasterList. It also
        /// fills a parallel dtInvite table that is handed to the thumbnail thread. The failure flag
        /// is set on an empty response, a missing teams table or any exception. With ISSearchCall
        /// false it also raises ALLTeamCompleted and rebuilds the header menus.
        /// </summary>
        public void GetTeams(string SearchText = "", bool ISSearchCall = false)
        {
            try

            {
                FenroDorJsonConnector jsonClient = null;
                jsonClient = new FenroDorJsonConnector(CurrentSite.URL);
                // The flag is reset before the request, so a failure from an earlier call does not
                // remain after a later success.
                IsTeamSearchTeamFailed = false;

                //This Operation  can take longer duration
                string jsonData = jsonClient.getTeamALL(SearchText);

                //Initializing the table with proper columns
                DataTable dtInvite = new DataTable();
                // dtInvite gets the column layout of the colleague list view. Per team, only
                // chatColleagueID, chatconversation_type and chatPhoto are set below.
                dtInvite = chatColleaguesListControl.InitializeDatatable_listview(dtInvite);

                DataRow newRowEAM = null;
                DataSet chatTeamsDataSet = null;

                // An empty response counts as failure and leaves chattEAMMasterList as it was.
                if (jsonData != string.Empty)
                {
                    chatTeamsDataSet = jsonClient.GetDataSetFromJSON(jsonData);

                    // A response without a teams table is also a failure. The Clear below is not
                    // reached, so the existing master list is kept.
                    if (chatTeamsDataSet.Tables["teams"] != null)
                    {
                        DataTable dtTeamsList = chatTeamsDataSet.Tables["teams"];
                        //Remove Teams that cannot be posted
                        DataRow[] rowsToRemove = dtTeamsList.Select("can_post = 'N'");
                        // Matching rows are collected with Select first and removed afterwards, so
                        // the row collection is not modified while it is being searched.
                        foreach (DataRow row in rowsToRemove)
                        {
                            dtTeamsList.Rows.Remove(row);
                        }

                        //While in the of getting Team names remove everything from the team list
                        chattEAMMasterList.Rows.Clear();

                        // Loop over the teams that remain after the can_post filter.
                        for (int i = 0; i < dtTeamsList.Rows.Count; i++)
                        {
                            //When Logout click stop writing to table
                            if (Constants.loggedInState == 0 && chattEAMMasterList != null)
                            {
                                // A logout stops the loop with the list partly filled. The
                                // completion event, the menu rebuild and the thumbnail thread
                                // below still run after the break.
                                break;
                            }

                            string getchatColleagueID = dtTeamsList.Rows[i]["id"].ToString();
                            // Duplicate guard: a groupchat row with the same ID already in the
                            // list means the team is skipped. Because the list was just cleared,
                            // this only removes repeats within one response. Single quotes are
                            // doubled for DataTable filter syntax, so O'Neil becomes O''Neil.
                            if (chattEAMMasterList.Select("chatColleagueID='" + getchatColleagueID.Replace("'", "''") + "' and chatconversation_type='groupchat'").Length == 0)
                            {
                                newRowEAM = chattEAMMasterList.NewRow();
                                DataRow newRowChatitem = dtInvite.NewRow();
                                // Both chatconversation_id and chatColleagueID carry the team id.
                                // The first holds its string form, the second the raw cell value.
                                newRowEAM["chatconversation_id"] = getchatColleagueID;
                                newRowEAM["creator_id"] = dtTeamsList.Rows[i]["creator_id"].ToString();
                                newRowEAM["chatconversation_type"] = "groupchat";
                                newRowEAM["chatColleagueID"] = dtTeamsList.Rows[i]["id"];

                                //On reateTeam we need to differentiate between the sms,standard and sharepoint chats
                                newRowEAM["conv_sub_type"] = dtTeamsList.Rows[i]["conv_sub_type"];

                                // The dtInvite row carries the same id and type as the master row,
                                // plus the server image URL set below.
                                newRowChatitem["chatColleagueID"] = dtTeamsList.Rows[i]["id"];
                                newRowChatitem["chatconversation_type"] = "groupchat";

                                // The enum value is stored as an int in NetworkContactsType.
                                newRowEAM["NetworkContactsType"] = (int)NetworkContactsType.Team;

                                string strVal = string.Empty;

                                // This test only skips a C# null. A DBNull cell passes it, and
                                // Convert.ToString then gives an empty name.
                                if (dtTeamsList.Rows[i]["name"] != null)
                                {
                                    // The name is URL-unescaped first and then passed through
                                    // Helper.GetSpecialCharactersFromString. For example,
                                    // Sales%20Team unescapes to Sales Team before that call.
                                    strVal = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(dtTeamsList.Rows[i]["name"])));
                                    newRowEAM["chatScreenname"] = strVal;
                                }


                                /*Set the groupimage placeholder for the SMS Chat*/
                                chatColleaguesListControl.setImageOrProfilePlaceHolderRow(dtTeamsList, newRowEAM, i, strVal, "groupchat");

                                // The master row shows the packaged default group image. The
                                // server image_url is kept in chatWebURL and in the dtInvite row,
                                // which is what StartRefreshImageThumbnail_TeamsThread receives.
                                newRowEAM["chatPhoto"] = "pack://application:,,,/Resources/UserControl/chat_defaultgroup.png";
                                newRowChatitem["chatPhoto"] = dtTeamsList.Rows[i]["image_url"];

                                newRowEAM["chatWebURL"] = dtTeamsList.Rows[i]["image_url"];
                                chatColleaguesListControl.setGroupPresenceIconVisibility(newRowEAM);
                                // When the response has no has_guest_users column, the string
                                // "false" is written, so the field is always set.
                                if (dtTeamsList.Columns.Contains("has_guest_users"))
                                {
                                    newRowEAM["has_guest_users"] = dtTeamsList.Rows[i]["has_guest_users"];
                                }
                                else
                                { newRowEAM["has_guest_users"] = "false"; }

                                // Lock acquisition and release are written to the hang log so
                                // waits on chattEAMMasterList can be traced.
                                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire GetTeams chattEAMMasterList", LoggingLevel.Hang);
                                // The Add is serialized with any other code that locks
                                // chattEAMMasterList. A failed Add is logged and the loop
                                // continues. The matching dtInvite row is still added after the
                                // lock.
                                lock (chattEAMMasterList)
                                {
                                    try
                                    {
                                        Helper.WriteToLogFileForLock("Lock  createChatList GetTeams chattEAMMasterList", LoggingLevel.Hang);
                                        chattEAMMasterList.Rows.Add(newRowEAM);
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("GetTeams chattEAMMasterList.Rows.Add Lock::" + ex.Message, LoggingLevel.Debug, null, true);
                                    }
                                    finally
                                    {
                                        Helper.WriteToLogFileForLock("Released Lock GetTeams chattEAMMasterList", LoggingLevel.Hang);
                                    }
                                }
                                dtInvite.Rows.Add(newRowChatitem);
                            }
                        }
                        // Search calls skip the completion event and the menu rebuild, so a
                        // filtered result does not replace the header menus. The thumbnail thread
                        // starts in both cases.
                        if (!ISSearchCall)
                        {
                            //Notify the completed handler after all the Teams have been retrieved.
                            if (ALLTeamCompleted != null)
                            {
                                // The event is raised on the calling thread, usually the worker
                                // running GetTeams, with null event args.
                                ALLTeamCompleted(this, null);
                            }
                            //Add the Teams to the header menus.
                            addTeamToHeaderMenu();

                        }
                        //Create a thread to retrieve all the team images from the server cache them when they do not exist and replace them 
                        //on the team screen list.
                        StartRefreshImageThumbnail_TeamsThread(dtInvite, ISSearchCall);
                    }
                    else
                    {
                        IsTeamSearchTeamFailed = true;
                    }
                }
                else
                {
                    IsTeamSearchTeamFailed = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception marks the fetch as failed and is logged, including a null
                // CurrentSite or a bad JSON parse, and nothing is rethrown. Rows added before the
                // exception stay in the master list.
                IsTeamSearchTeamFailed = true;
                Helper.WriteToLogFile("Mainframe.cs GetTeams --Exception: " + ex.Message, LoggingLevel.Debug, null, true);
            }

        }

        /// <summary>
        /// Rebuilds three header menus (update team, ask question, create poll) from
        /// chattEAMMasterList sorted by chatScreenname. The work is queued to the Dispatcher, so
        /// callers on worker threads return at once and the menus change later on the UI thread.
        /// Each team gets one item per menu, tagged for teamMenuitem_Click.
        /// </summary>
        public void addTeamToHeaderMenu()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // All three menus are cleared first, so an empty master list leaves them
                    // empty.
                    headertabUserControl.mnuUpdateTeam.Items.Clear();
                    headertabUserControl.mnuAskQuestionToTeam.Items.Clear();
                    headertabUserControl.mnuCreatePollInTeam.Items.Clear();
                    // An empty filter selects every row, ordered by screen name ascending.
                    DataRow[] rows = chattEAMMasterList.Select("", "chatScreenname ASC");
                    if (rows != null && rows.Length > 0)
                    {

                        for (int i = 0; i < rows.Length; i++)
                        {
                            MenuItem newUpdateTeamMenuitem = new MenuItem();
                            MenuItem newQuestionTeamMenuitem = new MenuItem();
                            MenuItem newPollTeamMenuitem = new MenuItem();

                            String TeamName = rows[i]["chatScreenname"].ToString();
                            String TeamID = rows[i]["chatColleagueID"].ToString();
                            newUpdateTeamMenuitem.Header = TeamName;
                            newUpdateTeamMenuitem.ToolTip = TeamName;
                            BitmapImage tempimage = null;

                            try
                            {
                                // If the stored photo cannot be loaded, the packaged default group
                                // image is used instead.
                                tempimage = Helper.GetBitmapImage(rows[i]["chatPhoto"].ToString(), UriKind.RelativeOrAbsolute);
                            }
                            catch (Exception)
                            {
                                tempimage = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png", UriKind.RelativeOrAbsolute);
                            }

                            // One BitmapImage is shared by the three menus. Each menu gets its own
                            // Image element, because a WPF element can have only one visual
                            // parent.
                            newUpdateTeamMenuitem.Icon = new System.Windows.Controls.Image()
                            { Source = tempimage as ImageSource, Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };

                            // The style depends on position: the first item gets the top style,
                            // the last the bottom style, and the others the middle style. A single
                            // team is index 0, so it gets only the top style.
                            if (i == 0)
                            {
                                newUpdateTeamMenuitem.Style = (Style)FindResource("SimpleTopMenuItem");
                            }
                            else if (i == rows.Length - 1)
                            {
                                newUpdateTeamMenuitem.Style = (Style)FindResource("SimpleBottomMenuItem");
                            }
                            else
                            {
                                newUpdateTeamMenuitem.Style = (Style)FindResource("SimpleMenuItem");
                            }

                            newUpdateTeamMenuitem.Click += new RoutedEventHandler(teamMenuitem_Click);
                            // Tag format is team id, '#', then the menu name, for example
                            // 42#MNUUPDATETEAM. teamMenuitem_Click splits on '#' to get the two
                            // parts back.
                            newUpdateTeamMenuitem.Tag = TeamID + "#" + "MNUUPDATETEAM";
                            headertabUserControl.mnuUpdateTeam.Items.Add(newUpdateTeamMenuitem);

                            newQuestionTeamMenuitem.Header = TeamName;
                            newQuestionTeamMenuitem.ToolTip = TeamName;

                            newQuestionTeamMenuitem.Icon = new System.Windows.Controls.Image()
                            { Source = tempimage as ImageSource, Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };

                            if (i == 0)
                            {
                                newQuestionTeamMenuitem.Style = (Style)FindResource("SimpleTopMenuItem");
                            }
                            else if (i == rows.Length - 1)
                            {
                                newQuestionTeamMenuitem.Style = (Style)FindResource("SimpleBottomMenuItem");
                            }
                            else
                            {
                                newQuestionTeamMenuitem.Style = (Style)FindResource("SimpleMenuItem");
                            }

                            newQuestionTeamMenuitem.Click += new RoutedEventHandler(teamMenuitem_Click);
                            // Same tag format, with the ask-question menu name.
                            newQuestionTeamMenuitem.Tag = TeamID + "#" + "MNUASKQUESTIONTOTEAM";
                            headertabUserControl.mnuAskQuestionToTeam.Items.Add(newQuestionTeamMenuitem);


                            newPollTeamMenuitem.Header = TeamName;
                            newPollTeamMenuitem.ToolTip = TeamName;

                            newPollTeamMenuitem.Icon = new System.Windows.Controls.Image()
                            { Source = tempimage as ImageSource , Width = 30, Height = 30, Stretch = System.Windows.Media.Stretch.UniformToFill };

                            if (i == 0)
                            {
                                newPollTeamMenuitem.Style = (Style)FindResource("SimpleTopMenuItem");
                            }
                            else if (i == rows.Length - 1)
                            {
                                newPollTeamMenuitem.Style = (Style)FindResource("SimpleBottomMenuItem");
                            }
                            else
                            {
                                newPollTeamMenuitem.Style = (Style)FindResource("SimpleMenuItem");
                            }

                            newPollTeamMenuitem.Click += new RoutedEventHandler(teamMenuitem_Click);
                            // Same tag format, with the create-poll menu name.
                            newPollTeamMenuitem.Tag = TeamID + "#" + "MNUCREATEPOLLINTEAM";
                            headertabUserControl.mnuCreatePollInTeam.Items.Add(newPollTeamMenuitem);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors during the rebuild are logged, and the menus may be left partly
                    // filled.
                    Helper.WriteToLogFile("MainFrameControl_ALLTeamCompleted Ex::" + ex.Message, LoggingLevel.Hang);
                }
            }));
        }

        /// <summary>
        /// Opens or reuses the single compose window held by headertabUserControl. The tag is split
        /// on '#': array[1] becomes sendusertag and the lowercased array[0] becomes selectType,
        /// passed in that order to ComposeWindow. Example: tag 42#MNUASKQUESTIONTOTEAM gives
        /// sendusertag MNUASKQUESTIONTOTEAM and selectType 42.
        /// </summary>
        private void teamMenuitem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            string myTag = item.Tag.ToString();
            string[] array = myTag.Split('#');
            string sendusertag = array[1];
            string selectType = array[0].ToLower();
            // Only one compose window exists at a time. If one is already open, it is activated
            // and shown, and the clicked item's tag is not used.
            if (headertabUserControl.composewindow == null)
            {
                headertabUserControl.composewindow = new ComposeWindow(this, sendusertag, selectType, "", "", "");
                headertabUserControl.composewindow.Closed += new EventHandler(headertabUserControl.composewindow_Closed);
                headertabUserControl.composewindow.Show();
            }
            else
            {
                headertabUserControl.composewindow.Activate();
                headertabUserControl.composewindow.Show();
            }
        }
        /// <summary>
        /// Hiding the file action status bar
        /// </summary>
        public void HideStatusBar()
        {
            // Hiding also resets the progress value to 0 and restores the arrow cursor. These are
            // WPF controls, so the call belongs on the UI thread.
            gridStatusBar.Visibility = Visibility.Collapsed;
            fileStatusBar.prgBarStatus1.Value = 0;
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Retry handler for the network banners on this frame and on tabchatscreen. It rechecks
        /// connectivity when the network is flagged down and disables both retry links. It updates
        /// the banner text and stops the retry animation timer. When logged in, it starts
        /// startHyperLinkClick asynchronously. Code may call it with a null e, which skips only the
        /// first pair of text updates.
        /// </summary>
        public void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                /*If Network Is not available check for Network Connectivity every time you click on 
                 * Retry link so that when the Network comes availalble proceed with call. */
                if (isNetworkAvailable == false)
                {
                    Helper.WriteToLogFile("*************************Hyperlink_Click::Network Not Available checking Connection", LoggingLevel.Hang);
                    // CheckConnection runs synchronously here, so for a real click the UI thread
                    // waits on it.
                    if (Helper.CheckConnection(CurrentSite.URL))
                    {
                        Helper.WriteToLogFile("*************************Hyperlink_Click::Connection Successfull Clicking on HyperLinkClick---setting isNetworkAvailable=true", LoggingLevel.Debug);
                        // The field and SetNetworkavailbality are both updated, so the message
                        // choice below sees the new state.
                        isNetworkAvailable = true;
                        SetNetworkavailbality(true);
                    }
                    else
                    {
                        Helper.WriteToLogFile("*************************Hyperlink_Click::Connection UnSuccessfull", LoggingLevel.Hang);
                    }
                }
                fiveSecondCount = 0;
                // Both retry links are disabled, so the user cannot start another retry while this
                // one is being handled.
                hlinkRetry.IsEnabled = false;
                if (tabchatscreen != null)
                {
                    tabchatscreen.hlinkRetry.IsEnabled = false;
                }
                if (e != null)
                {
                    txtRetryTimer.Text = "Connecting...";

                    if (tabchatscreen != null)
                    {
                        tabchatscreen.txtRetryTimer.Text = "Connecting...";
                    }
                }

                Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from Hyperlink_Click", LoggingLevel.Debug);

                setGridNetworkUnavailableVisibilityBasedOnRetryTimer();

                // The check reads isNetworkAvailable after the recheck above. A successful recheck
                // therefore shows the server message instead of the no-network message.
                if (!isNetworkAvailable)
                {
                    setNetworkUnavailablityMessagesToTextBlock("No network connectivity");
                }
                else
                {
                    setNetworkUnavailablityMessagesToTextBlock("Unable to connect to server");
                }

                // This is set unconditionally, so this frame shows Connecting... even when e is
                // null.
                txtRetryTimer.Text = "Connecting...";

                if (showChatRetryTimeAnimationTimer != null)
                {
                    Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----4", LoggingLevel.Debug);
                    showChatRetryTimeAnimationTimer.Stop();
                }
                if (Constants.loggedInState == 1)
                {
                    // A login retry counter of 4 or more clears the reauthentication flag and
                    // restarts the counter at 1 before the retry runs.
                    if (FenroDorJsonConnector.loginRequestRetryCounter >= 4)
                    {
                        Helper.WriteToLogFile("Setting isInReauthenticationProcess=false----3", LoggingLevel.Hang);
                        Constants.isInReauthenticationProcess = false;
                        FenroDorJsonConnector.loginRequestRetryCounter = 1;
                    }

                    // BeginInvoke runs startHyperLinkClick on a thread-pool thread. When
                    // loggedInState is not 1, no refresh is started at all.
                    UpdateDelegate oneArgDelegate = new UpdateDelegate(startHyperLinkClick);
                    oneArgDelegate.BeginInvoke(null, null);
                }
                // The analytics event is recorded for every click that gets this far, whether
                // logged in or not.
                GoogleAnalyticsLogger.LogEvent("Connectivity", "Retry click", "");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Hyperlink_Click Ex_" + ex.ToString(), LoggingLevel.Debug, null, true);
            }

        }


        /// <summary>
        /// Runs on a worker thread. It restarts the push engine there, then queues a refresh of the
        /// selected tab to the UI thread. Tabs 0, 2 and 3 each have their own refresh. For any
        /// other selectedTab, only the footer search is cancelled.
        /// </summary>
        public void startHyperLinkClick()
        {
            if (pushChannel != null)
            {
                Helper.WriteToLogFile("Calling pushChannel StartClient() from Hyperlink_Click", LoggingLevel.Debug);
                pushChannel.StartEngine();
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                footerUserControl.CancelSearch();
                switch (selectedTab)
                {
                    case 0:
                        {
                            notificationheaderControl.mnuRefresh_Click(null, null);
                        }
                        break;
                    case 2:
                        {
                            // firstTimeLaunch is set before the colleague list refresh is called
                            // with null sender and args.
                            firstTimeLaunch = true;
                            Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---6", LoggingLevel.Debug);
                            chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                        }
                        break;
                    case 3:
                        {
                            SilentRefreshChatInbox();
                        }
                        break;
                }
            }));
        }



        /// <summary>
        /// Forwards to mainFrame_Push_Socket. When that component is null, nothing happens and no
        /// connection is attempted.
        /// </summary>
        public void InitializeSocketConnection(string strpush_url, string strUserID, string strUserName, string strUserImgSourceFile, string strSessionID, string secondaryPushUrl)
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
            }
        }

        /// <summary>
        /// Returns false when mainFrameSync is null; otherwise it returns that component's answer.
        /// </summary>
        public bool IsRootSyncFolder(string relativePathstring)
        {
            bool folderExist = false;
            if (mainFrameSync != null)
            {
                folderExist = mainFrameSync.IsRootSyncFolder(relativePathstring);
            }
            return folderExist;
        }
        /// <summary>
        /// A URL is given to Process.Start as the FileName. With shell execution, the default on
        /// .NET Framework, this opens it in the default browser. Any failure is swallowed with no
        /// log entry.
        /// </summary>
        public void launchFenroDorPricingPage()
        {
            try
            {
                ProcessStartInfo l_processStartInfo = new ProcessStartInfo();
                string redirectionURL = "http://www.vendor-site.example/pricing";
                l_processStartInfo.FileName = redirectionURL;
                Process.Start(l_processStartInfo);

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Replaces ConversationRepository.conversationList with the list deserialized from the
        /// chat history file. Each message body is decrypted with TripleDES using the helper's key
        /// and IV, and the message-id to conversation-id index is rebuilt. A missing file leaves
        /// the current list unchanged. An exception is logged, and a list already assigned may be
        /// left partly decrypted.
        /// </summary>
        public void loadChatHistoryFileconfig()
        {
            try
            {
                string configPath = Helper.GetChatHistoryConfigFile();
                if (File.Exists(configPath))
                {
                    using (Stream stream = File.Open(configPath, FileMode.Open))
                    {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        ConversationRepository.conversationList = (List<ConversationData>)binaryFormatter.Deserialize(stream);
                        foreach (ConversationData conversation in ConversationRepository.conversationList)
                        {
                            // members is reset to an empty list for every conversation, so no
                            // member data is taken from the file.
                            conversation.members = new List<UserData>();

                            foreach (MessageData message in conversation.messageList)
                            {
                                // Bodies are stored encrypted and decrypted in place. Each load
                                // deserializes new objects, so a body is decrypted once per load.
                                message.body = Crypto.TripleDESDecrypt(message.body, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                                // The index dictionary is created on demand when the deserialized
                                // conversation has none.
                                if (conversation.messageListDictionary == null)
                                {
                                    conversation.messageListDictionary = new Dictionary<string, string>();
                                }
                                // Messages without an msgID are not indexed. A repeated msgID
                                // keeps its first entry, because ContainsKey prevents a second Add
                                // from throwing.
                                if (message != null && message.msgID != null && conversation.messageListDictionary.ContainsKey(message.msgID) == false)
                                {
                                    conversation.messageListDictionary.Add(message.msgID, conversation.id);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("loadChatHistoryFileconfig = " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Reads the whole history file again but returns only the messages of the first
        /// conversation whose id matches pconversation.id, decrypted and indexed as in
        /// loadChatHistoryFileconfig. The shared ConversationRepository list is not changed. A
        /// missing file, no matching id or an exception leaves the initial empty list as the
        /// result.
        /// </summary>
        public List<MessageData> loadChatHistoryFromFile(ConversationData pconversation)
        {
            List<MessageData> messageArray = new List<MessageData>();
            try
            {
                string configPath = Helper.GetChatHistoryConfigFile();
                if (File.Exists(configPath))
                {
                    using (Stream stream = File.Open(configPath, FileMode.Open))
                    {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        List<ConversationData> conversationdumb = (List<ConversationData>)binaryFormatter.Deserialize(stream);
                        foreach (ConversationData conversation in conversationdumb)
                        {
                            if (conversation.id == pconversation.id)
                            {
                                conversation.members = new List<UserData>();

                                foreach (MessageData message in conversation.messageList)
                                {
                                    message.body = Crypto.TripleDESDecrypt(message.body, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                                    if (conversation.messageListDictionary == null)
                                    {
                                        conversation.messageListDictionary = new Dictionary<string, string>();
                                    }
                                    if (message != null && message.msgID != null && conversation.messageListDictionary.ContainsKey(message.msgID) == false)
                                    {
                                        conversation.messageListDictionary.Add(message.msgID, conversation.id);
                                    }
                                }
                                messageArray = conversation.messageList;
                                // The search stops at the first match, so later conversations with
                                // the same id are ignored.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("loadChatHistoryFileconfig = " + ex.Message, LoggingLevel.Debug, null, true);
            }
            return messageArray;
        }
        /// <summary>
        /// Loads the unique chat-id dictionary from its file into
        /// FileUtilities.FenrodorUniqueChatID using SharpSerializer in binary mode. A missing file
        /// leaves the current dictionary in place.
        /// </summary>
        public void loadChatIDFileCache()
        {
            try
            {
                SharpSerializer serializer = new SharpSerializer(true);
                string filepath = Helper.GetConversationChatUniqueConfigFile();
                if (File.Exists(filepath))
                {
                    FileUtilities.FenrodorUniqueChatID = (Dictionary<string, string>)serializer.Deserialize(filepath);
                }
            }
            catch (Exception ex)
            {
                // On failure the helper is called again with true, its return value is ignored,
                // and the error is logged with its stack trace.
                Helper.GetConversationChatUniqueConfigFile(true);
                Helper.WriteToLogFile("loadChatIDFileCache  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Debug, null, true);
            }
        }

        
        /// <summary>
        /// Same pattern for the shared chat image dictionary in
        /// FileUtilities.FenrodorShareChatImages_Cache. A missing file keeps the current
        /// dictionary, and a failure calls the path helper with true and logs the error.
        /// </summary>
        public void loadChatShareImagesCache()
        {
            try
            {
                SharpSerializer serializer = new SharpSerializer(true);
                string filepath = Helper.GetDictionaryChatShareImageConfigFile();
                if (File.Exists(filepath))
                {
                    FileUtilities.FenrodorShareChatImages_Cache = (Dictionary<string, string>)serializer.Deserialize(filepath);
                }
            }
            catch (Exception ex)
            {
                Helper.GetDictionaryChatShareImageConfigFile(true);
                Helper.WriteToLogFile("loadChatShareImagesCache  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Same pattern for the site image dictionary in FileUtilities.FenrodorImages_Cache, with
        /// the same missing-file and failure handling.
        /// </summary>
        public void loadImagesFileCache()
        {
            try
            {
                SharpSerializer serializer = new SharpSerializer(true);
                string filepath = Helper.GetSitesDictionaryImageConfigFile();
                if (File.Exists(filepath))
                {
                    FileUtilities.FenrodorImages_Cache = (Dictionary<string, string>)serializer.Deserialize(filepath);
                }
            }
            catch (Exception ex)
            {
                Helper.GetSitesDictionaryImageConfigFile(true);
                Helper.WriteToLogFile("loadImagesFileCache  " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        /// Forwards to mainFrame_OfficePlugin and does nothing when that component is null.
        /// </summary>
        public void setOfficePluginValueAtStartup()
        {
            if (mainFrame_OfficePlugin != null)
            {
                mainFrame_OfficePlugin.SetOfficePluginValueAtStartup();
            }
        }
    }
}
