/*
 * Builds REST requests for a feed, messaging, colleague, team, file-sharing and profile service,
 * and hands each one to a SoldaFenWrapper obtained from SoldaFenWrapper.GetInstance with this
 * connector, mblnIsTimerRequest, the server URL and a per-call URI. Most methods append paths and
 * query values to mstrServerURL, set FormName on the wrapper along with any extra fields, and then
 * make one of two calls. GetResponseUsingQueue takes a TransactionType, and those methods return
 * an empty string. GetResponse returns the reply and writes the shared serverError field through
 * out. JSON and XML bodies are joined by string concatenation, so callers supply values already
 * shaped for the body. checkForClientUpdates adds a machine identifier read through WMI, and it
 * raises the upgrade event itself when a required value is missing.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

using System.ComponentModel;
using System.Management;


using FenroDorCommons.Interfaces;
using SeldaTra;
using Constants = SeldaTra.Constants;
using Helper = SeldaTra.Helper;
using SearchType = SeldaTra.SearchType;



namespace DorteVan
{
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        #region Get Methods

        /// <summary>
        /// Gets the pinned feed list.
        /// </summary>
        /// <param name="pstrOffset">The PSTR offset.</param>
        /// <param name="updated_at">The updated_at.</param>
        /// <param name="pblnupdateUI">if set to <c>true</c> [pblnupdateUI].</param>
        /// <returns></returns>
        public string getPinnedFeedList(string pstrOffset, string updated_at, bool pblnupdateUI)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string pstrRequest = default(string);
            string strURI = default(string);
            string strResponse = string.Empty;

            // The three branches choose the query. An empty or "0" offset asks for the first page
            // with limit=50 and no updated_from. An offset of exactly "10" sends offset and
            // updated_from but no limit. Any other offset, such as "20", sends offset, limit=50
            // and updated_from. A null pstrOffset fails both equality tests and then throws
            // NullReferenceException at the ToString call in the second test.
            if (pstrOffset == string.Empty || pstrOffset == "0")
            {
                strURI = mstrServerURL + "/api/users/notifications/pinned.json?all_comments=N&limit=50";
            }
            else if (pstrOffset.ToString() != "10")
            {
                strURI = mstrServerURL + "/api/users/notifications/pinned.json?all_comments=N&offset=" + pstrOffset + "&limit=50&updated_from=" + updated_at;
            }
            else
            {
                strURI = mstrServerURL + "/api/users/notifications/pinned.json?all_comments=N&offset=" + pstrOffset + "&updated_from=" + updated_at;
            }
            // GET requests in this file carry an empty body; everything the server needs is in the
            // URI.
            pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;


            // The UI flag, offset and timestamp are stored on the wrapper in addition to the URI.
            // They are set before GetResponseUsingQueue because that call is the last step.
            objSoldaFenWrapper.updateUI = pblnupdateUI;
            objSoldaFenWrapper.strOffsetValue = pstrOffset;
            objSoldaFenWrapper.strUpdated_at = updated_at;

            // Nothing from the queued call is assigned, so strResponse stays empty and the method
            // returns string.Empty. serverError is passed by value, so this call cannot change
            // that field. The request is tagged ETransNotificationFeedList.
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransNotificationFeedList);


            return strResponse;
        } //End method getPinnedFeedList

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private string getMACAddress()
        {
            // Queries WMI for the Win32_NetworkAdapterConfiguration instances and keeps the
            // MacAddress of the first one, in enumeration order, whose IPEnabled value is true.
            // Returns an empty string when no IP-enabled adapter is listed.
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();
            string sMacAddress = string.Empty;
            foreach (ManagementObject mo in moc)
            {
                // Once a MAC address has been found, this test stops later adapters from
                // overwriting it. The loop still runs to the end so that every object is disposed.
                if (sMacAddress == string.Empty)
                {
                    if ((bool)mo["IPEnabled"] == true) sMacAddress = mo["MacAddress"].ToString();

                }
                // Each ManagementObject is disposed inside the loop whether or not it was used, so
                // none stays open after enumeration.
                mo.Dispose();
            }

            return sMacAddress;


        }

        /// <summary>
        /// Checks for client updates.
        /// </summary>
        /// <param name="pstrAppType">Type of the PSTR app.</param>
        /// <param name="pstrAppVersion">The PSTR app version.</param>
        /// <param name="pstrEmailID">The PSTR email ID.</param>
        /// <param name="pstrdomainURL">The PSTR domain URL.</param>
        public void checkForClientUpdates(string pstrAppType, string pstrAppVersion, string pstrEmailID, string pstrdomainURL)
        {
            string pstrRequest = string.Empty;
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            string strURI = string.Empty;

            try
            {
                // The WMI lookup is tried a second time when the first returns empty. If both come
                // back empty, the check below sends control to the missing-parameter event instead
                // of a request.
                string strMACAddress = getMACAddress();
                if (strMACAddress == string.Empty) strMACAddress = getMACAddress();

                // blncheck needs a MAC address, app version, email and domain URL that are all
                // non-empty; pstrAppType is not tested. A null argument is not equal to
                // string.Empty, so null passes this test and later formats as empty text.
                bool blncheck = true;
                if (strMACAddress == string.Empty || pstrAppVersion == string.Empty || pstrEmailID == string.Empty || pstrdomainURL == string.Empty)
                {
                    blncheck = false;
                }

                if (blncheck)
                {
                    // Colons are removed so the ID is sent as bare hex, for example
                    // AA:BB:CC:DD:EE:FF becomes AABBCCDDEEFF.
                    strMACAddress = strMACAddress.Replace(":", "");

                    string strMSOutlookPath = Helper.GetComponentPath("outlook.exe");


                    string strMSOfficeName = string.Empty;
                    // The major version of the file found for outlook.exe picks the product label.
                    // 12 maps to the first label, 11 to the second, and any other value, whether
                    // newer or unexpected, falls to the last label. GetMajorVersion is evaluated
                    // again for the second test.
                    if (Helper.GetMajorVersion(strMSOutlookPath) == 12)
                    {
                        strMSOfficeName = "Office 2007";
                    }
                    else if (Helper.GetMajorVersion(strMSOutlookPath) == 11)
                    {
                        strMSOfficeName = "Office 2003";
                    }
                    else
                    {
                        //for Office 2010
                        strMSOfficeName = "Office 2010";
                    }

                    // When mstrServerURL is empty, strURI stays string.Empty, and the request is
                    // still built and given to the wrapper with that empty URI.
                    if (mstrServerURL != string.Empty)
                    {
                        strURI = mstrServerURL + "/api/version.xml";
                    }

                    // Placeholders {0} to {6} take, in order: app type, app version, the OS
                    // version string, the Office label, email, domain URL and the colon-free MAC
                    // address. string.Format inserts the values as given, so they must already be
                    // valid XML text.
                    pstrRequest = "<ms_request><check_for_upgrade><app_type>{0}</app_type>" +
                             "<app_version>{1}</app_version><os_version>{2}</os_version>" +
                             "<product_version>{3}</product_version>" +
                             "<email_id>{4}</email_id><domain_url>{5}</domain_url>" +
                             "<mac_id>{6}</mac_id></check_for_upgrade></ms_request>";


                    pstrRequest = string.Format(pstrRequest,
                                                  pstrAppType, pstrAppVersion,
                                                  Environment.OSVersion.ToString(), strMSOfficeName,
                                                  pstrEmailID, pstrdomainURL, strMACAddress);

                    // Unlike the JSON calls, no form name is set on this wrapper. The POST is
                    // tagged ETransClientUpgrade, and nothing from it is returned by this method.
                    objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
                    objSoldaFenWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequest, serverError,
                                                                 TransactionType.ETransClientUpgrade);
                }
                else
                {
                    // With a required value missing, no request is made. An upgrade response event
                    // is raised locally instead, and its RequestData.strVersionURL carries the
                    // marker PARAMETERMISSING, so listeners to that event hear back whether or not
                    // the request went out.
                    var objEventArgument = new SoldaFen(mstrServerURL, string.Empty, this);
                    var objRequestData = new RequestData();
                    objRequestData.strVersionURL = "PARAMETERMISSING";
                    objEventArgument.requestData = objRequestData;
                    RaiseClientUpgradeResponseEvent(objEventArgument);
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from WMI, building the request or raising the event, is
                // logged at ERROR level and swallowed, so the caller never sees it.
                Helper.WriteToLogFile("Connector.cs - checkForClientUpdates " + ex.Message, LoggingLevel.ERROR);
            }

        }
        #endregion Get Methods


        #region Post Methods

        /// <summary>
        /// Sets the follow un follow flag.
        /// </summary>
        /// <param name="pstrUserID">The PSTR user ID.</param>
        /// <param name="pblnFlag">if set to <c>true</c> [pbl nflag].</param>
        /// <param name="name">The name.</param>
        /// <param name="screenName">The screen name.</param>
        /// <returns></returns>
        public string setFollowUnFollowFlag(string pstrUserID, bool pblnFlag, string name, string screenName)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;
            // pblnFlag picks the endpoint: true sends /follow and false sends /unfollow. In both
            // cases follower_id is set to pstrUserID as given, and the request is a GET with an
            // empty body.
            if (pblnFlag)
            {
                strURI = mstrServerURL + "/follow?follower_id=" + pstrUserID;
            }
            else
            {
                strURI = mstrServerURL + "/unfollow?follower_id=" + pstrUserID;
            }
            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            // FollowName carries the display name on the wrapper, separately from the URI, for the
            // queued request.
            objSoldaFenWrapper.FollowName = name;
            // The transaction type defaults to the notification-screen variant. Only the exact,
            // case-sensitive strings ChatScreen and ProfileScreen switch it. A null screenName
            // throws NullReferenceException at the first Equals, after the wrapper is obtained but
            // before anything is queued.
            TransactionType transtype = TransactionType.ETransFollowActionNotificationScreen;
            if (screenName.Equals("ChatScreen"))
            {
                transtype = TransactionType.ETransFollowActionChatScreen;
            }
            else if (screenName.Equals("ProfileScreen"))
            {
                transtype = TransactionType.ETransFollowActionProfileScreen;
            }

            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError, transtype);
            return strResponse;
        }//End method setFollowUnFollowFlag

        /// <summary>
        /// This synchronous version builds the same follow or unfollow URI but sets no display name
        /// and no transaction type. The reply from GetResponse is returned directly, and
        /// serverError is overwritten through out, so a caller can read it right after this
        /// returns.
        /// </summary>
        public string setFollowUnFollowFlag(string pstrUserID, bool pblnFlag)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = default(string);
            if (pblnFlag)
            {
                strURI = mstrServerURL + "/follow?follower_id=" + pstrUserID;
            }
            else
            {
                strURI = mstrServerURL + "/unfollow?follower_id=" + pstrUserID;
            }
            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            strResponse = objSoldaFenWrapper.GetResponse(GET_METHOD, pstrRequest, out serverError);


            return strResponse;
        }//End method setFollowUnFollowFlag

        /// <summary>
        /// Posts a private message.
        /// </summary>
        /// <param name="pstrAttachmentIDs">The PSTR attachment I ds.</param>
        /// <param name="pstrcomment">The PSTR comment.</param>
        public string postPrivateMessage(string pstrAttachmentIDs, string pstrcomment, string GroupType, string pstrUSERSIds, string Privasytype)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strJsonReq = string.Empty;

            // Double quotes become the HTML entity &#34; rather than a JSON escape, so the body
            // stays valid JSON. Backslashes are not escaped, so a '\' in the text can still break
            // the request.
            pstrcomment = pstrcomment.Replace("\"", "&#34;");


            // Only the two-character Windows line ending becomes the JSON escape, a backslash
            // followed by n in the payload. A lone line feed or carriage return is left raw in the
            // string.
            pstrcomment = pstrcomment.Replace("\r\n", "\\n");

            // Comma-separated attachment IDs become a list of JSON strings. a,b is first wrapped
            // as "a,b", then each comma becomes "," so the array reads ["a","b"]. A space after a
            // comma stays inside the next value. An empty string leaves the array as [].
            if (pstrAttachmentIDs != string.Empty)
            {

                pstrAttachmentIDs = "\"" + pstrAttachmentIDs + "\"";

                pstrAttachmentIDs = pstrAttachmentIDs.Replace(",", "\",\"");
            }


            // The body describes a direct feed. pstrUSERSIds is inserted unquoted into the users
            // array, so the caller supplies it already in JSON form, for example 3,4 gives [3,4].
            // feed_type is fixed to direct.
            strJsonReq = "{\"ms_request\":{\"feed\":{\"attachments\":[" + pstrAttachmentIDs + "],\"users\":[" + pstrUSERSIds +
                "],\"feed_type\":\"direct\",\"body\":\"" + pstrcomment + "\"}}}";

            if (strJsonReq != string.Empty)
            {
                string pstrRequest = strJsonReq;
                string strURI = mstrServerURL + "/api/feeds/direct_messages.json";

                objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
                objSoldaFenWrapper.mstrFormName = FormName;


                // This is a queued POST to the direct-messages endpoint, tagged
                // ETransPostPrivateMessage. Nothing from it is assigned, so the method returns
                // string.Empty.
                objSoldaFenWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransPostPrivateMessage);


                return strResponse;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Posts the new feed.
        /// </summary>
        /// <param name="pstrAttachmentIDs">The PSTR attachment I ds.</param>
        /// <param name="pstrcomment">The PSTR comment.</param>
        public string postNewFeed(string pstrAttachmentIDs, string pstrcomment)
        {
            string pstrResponse = string.Empty;

            // The text gets the same handling as in postPrivateMessage: double quotes become &#34;
            // and CRLF pairs become \n, so the text fits inside the quoted body value.
            pstrcomment = pstrcomment.Replace("\"", "&#34;");

            pstrcomment = pstrcomment.Replace("\r\n", "\\n");

            // Attachment IDs are turned into a quoted JSON list the same way as above; an empty
            // string gives [].
            if (pstrAttachmentIDs != string.Empty)
            {

                pstrAttachmentIDs = "\"" + pstrAttachmentIDs + "\"";

                pstrAttachmentIDs = pstrAttachmentIDs.Replace(",", "\",\"");
            }


            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);


            // A plain status post. The body holds only body, feed_type status and the attachments
            // array, with no team, visibility or platform fields.
            string pstrRequest = "{\"ms_request\":{\"feed\":{\"body\":\"" + pstrcomment + "\",\"feed_type\":\"status\",\"attachments\":["
                + pstrAttachmentIDs + "]}}}";
            string strURI = mstrServerURL + "/api/feeds.json";

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;


            // Queued under ETransPostNewFeed. pstrResponse is never assigned, so the empty string
            // is returned.
            objSoldaFenWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequest, serverError, TransactionType.ETransPostNewFeed);

            return pstrResponse;
        }//End method postNewFeed


        /// <summary>
        /// Posts the new feed in a group or project.
        /// </summary>
        /// <param name="pstrAttachmentIDs">The PSTR attachment I ds.</param>
        /// <param name="pstrcomment">The PSTR comment.</param>
        public string postNewFeed_grouporProj(string pstrAttachmentIDs, string pstrcomment, string GroupType, string pstrProjorGroupIds, string Privasytype)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strJsonReq = string.Empty;

            // The comment text and attachment IDs below are prepared exactly as in postNewFeed.
            pstrcomment = pstrcomment.Replace("\"", "&#34;");


            pstrcomment = pstrcomment.Replace("\r\n", "\\n");

            if (pstrAttachmentIDs != string.Empty)
            {

                pstrAttachmentIDs = "\"" + pstrAttachmentIDs + "\"";

                pstrAttachmentIDs = pstrAttachmentIDs.Replace(",", "\",\"");
            }

            // Besides the text and attachments, the body carries GroupType as feed_type, a fixed
            // platform value of W, Privasytype as visibility and pstrProjorGroupIds as a quoted
            // team_id string, each inserted as given.
            strJsonReq = "{\"ms_request\":{\"feed\":{\"body\":\"" + pstrcomment + "\",\"feed_type\":\"" + GroupType + "\",\"platform\":\"W\"," +
                "\"visibility\":\"" + Privasytype + "\",\"team_id\":\"" + pstrProjorGroupIds + "\",\"attachments\":["
                + pstrAttachmentIDs + "]}}}";

            if (strJsonReq != string.Empty)
            {
                string pstrRequest = strJsonReq;
                string strURI = mstrServerURL + "/api/feeds.json";

                objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
                objSoldaFenWrapper.mstrFormName = FormName;


                // This posts to the same /api/feeds.json endpoint as postNewFeed. The team fields
                // and the ETransPostNewFeedInGroup type are what distinguish it. The method
                // returns string.Empty.
                objSoldaFenWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransPostNewFeedInGroup);


                return strResponse;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Marks the feed as read.
        /// </summary>
        /// <param name="pstrfeedID">The PSTR feed ID.</param>
        /// <param name="screenName">The screen name.</param>
        /// <returns></returns>
        public string markFeedAsRead(string pstrfeedID, string screenName)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;

            // The read flag travels in the query string as read=true, and the request is a GET
            // with an empty body. The feed ID goes into the path as given.
            strURI = mstrServerURL + "/api/feeds/" + pstrfeedID + ".json?read=true";

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            // The feed ID is also stored on the wrapper, apart from the URI, before the queued
            // call.
            objSoldaFenWrapper.strFeedIDForMarkRead = pstrfeedID;
            // Only the exact string PopupControlScreen selects the popup variant. Any other value
            // keeps ETransMarkAsReadFeed, and a null screenName throws at Equals before the
            // request is queued.
            TransactionType transType = TransactionType.ETransMarkAsReadFeed;
            if (screenName.Equals("PopupControlScreen"))
            {
                transType = TransactionType.ETransMarkAsReadFeedFromPopup;
            }
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError, transType);


            return strResponse;

        }//End method markFeedAsRead


        /// <summary>
        /// Marks all feeds as read.
        /// </summary>
        /// <param name="pstrfeedIDs">The PSTR feed I ds.</param>
        /// <returns></returns>
        public string markAllFeedsAsRead(string pstrfeedIDs)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;

            // pstrfeedIDs is appended verbatim as the ids value, so the caller decides the
            // separator. An empty string sends ids= with nothing after it.
            strURI = mstrServerURL + "/api/feeds/mark_all_as_read.json?ids=" + pstrfeedIDs;

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransMarkAllAsReadFeed);
            return strResponse;
        } //End method markAllFeedsAsRead

        /// <summary>
        /// Gets the online colleagues list.
        /// </summary>
        /// <param name="pdomainID">The pdomain ID.</param>
        /// <returns></returns>
        public string getOnlineColleaguesList(string pdomainID)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;

            // Fetches /api/users/following.json through the queue under ETransGetFollowerList and
            // returns string.Empty.
            strURI = mstrServerURL + "/api/users/following.json";

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransGetFollowerList);
            return strResponse;
        } //End method getOnlineColleaguesList

        /// <summary>
        /// Gets the online colleagues list.
        /// </summary>
        /// <param name="pdomainID">The pdomain ID.</param>
        /// <returns></returns>
        public string getOnlineColleaguesList(string pstrCookie, string pdomainID)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = default(string);

            // This version calls the same endpoint synchronously: it returns the reply and updates
            // serverError through out.
            strURI = mstrServerURL + "/api/users/following.json";

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            strResponse = objSoldaFenWrapper.GetResponse(GET_METHOD, pstrRequest, out serverError);
            return strResponse;
        } //End method getOnlineColleaguesList


        /// <summary>
        /// LastTime is placed in the time query value as given, so it must already be in a form
        /// that can sit in a URL. The request is queued under ETransWhatsNewChat, and the method
        /// returns string.Empty.
        /// </summary>
        public string getWhatsNewChatList(string pdomainID, string LastTime)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;

            strURI = mstrServerURL + "/api/chats/whats_new.json?time=" + LastTime;

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransWhatsNewChat);
            return strResponse;
        } //End method getWhatsNewChatList

        /// <summary>
        /// Gets the search colleagues list.
        /// </summary>
        /// <param name="pstrSearchText">The search text.</param>
        /// <returns></returns>
        public string getSearchColleaguesList(string pstrSearchText)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = default(string);

            // Synchronous search. pstrSearchText is appended as the query value exactly as passed,
            // so any URL encoding is up to the caller. The reply is returned, and serverError is
            // set through out.
            strURI = mstrServerURL + "/api/users/colleagues.json?query=" + pstrSearchText;

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            strResponse = objSoldaFenWrapper.GetResponse(GET_METHOD, pstrRequest, out serverError);
            return strResponse;
        } //End method getSearchColleaguesList

        /// <summary>
        /// This queued search uses the calling screen name to pick one of six transaction types,
        /// defaulting to ETransSearchColleagueList. Matching is exact and case-sensitive, and a
        /// null screenName throws at the first Equals.
        /// </summary>
        public string getSearchColleaguesList(string pstrSearchText, string screenName, object associatedObject = null)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;

            strURI = mstrServerURL + "/api/users/colleagues.json?query=" + pstrSearchText;

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            TransactionType type = TransactionType.ETransSearchColleagueList;
            if (screenName.Equals("ChatScreen"))
            {
                type = TransactionType.ETransSearchColleagueListChatScreen;
            }
            else if (screenName.Equals("ComposeWindowScreen"))
            {
                type = TransactionType.ETransSearchColleagueListComposeWindowScreen;
            }
            else if (screenName.Equals("ComposeTeamWindowScreen"))
            {
                type = TransactionType.ETransSearchColleagueListComposeTeamWindowScreen;
            }
            else if (screenName.Equals("ShareFileScreen"))
            {
                type = TransactionType.ETransSearchColleagueListShareFileScreen;
            }
            else if (screenName.Equals("RichTextBox"))
            {
                type = TransactionType.ETransSearchColleagueListRichTextBoxScreen;
                // Only the RichTextBox branch stores associatedObject on the wrapper. For every
                // other screen the argument is not passed along, even when it is supplied.
                objSoldaFenWrapper.associateObject = associatedObject;
            }
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError, type);
            return strResponse;
        } //End method getSearchColleaguesList

        /// <summary>
        /// Gets the m link multiple or single.
        /// </summary>
        /// <param name="pstrFilePath">The query string with the file path.</param>
        /// <param name="openLink">if set to <c>true</c> the link is opened.</param>
        /// <param name="isFolder">if set to <c>true</c> the item is a folder.</param>
        /// <returns></returns>
        public string getMLinkMultipleORSingle(string pstrFilePath, bool openLink, bool isFolder)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;
            // pstrFilePath is used as the whole query string, so the caller builds it with the
            // parameter names included. getMLink, in contrast, adds path= itself.
            strURI = mstrServerURL + "/api/files/get_mlink.json?" + pstrFilePath;

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            // isFolder is stored in the wrapper's ISSearchCall field and openLink in updateUI.
            // Both are set before the request is queued under ETransGetMLinkSingle.
            objSoldaFenWrapper.ISSearchCall = isFolder;
            objSoldaFenWrapper.updateUI = openLink;
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransGetMLinkSingle);
            return strResponse;
        } //End method getMLinkMultipleORSingle

        public string getMLink(string pstrFilePath)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;
            // Uses the same endpoint as getMLinkMultipleORSingle, but for a single path passed as
            // the path parameter without encoding. It is queued under ETransGetMLink with no extra
            // flags.
            strURI = mstrServerURL + "/api/files/get_mlink.json?path=" + pstrFilePath;

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransGetMLink);
            return strResponse;
        } //End method getMLink

        /// <summary>
        /// Gets the share permission list.
        /// </summary>
        /// <param name="pstrFileID">The file ID.</param>
        /// <returns></returns>
        public string getSharePermissionList(string pstrFileID)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;
            // The file ID goes into a path segment. It is also stored on the wrapper as
            // strattachmentIDForPermission before the queued call.
            strURI = mstrServerURL + "/api/files/" + pstrFileID + "/permissions.json";

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            objSoldaFenWrapper.strattachmentIDForPermission = pstrFileID;
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransSharePermission);
            return strResponse;
        } //End method getSharePermissionList

        public string getSharePermissionListWithRelativePath(string pstrFilePath)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;
            // Looks up permissions by relative path instead of by file ID. The path is sent as the
            // path query value and kept on the wrapper in strRelativePathForPermission.
            strURI = mstrServerURL + "/api/files/permissions/get_permissions.json?path=" + pstrFilePath;

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            objSoldaFenWrapper.strRelativePathForPermission = pstrFilePath;
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransSharePermissionWithRelativePath);
            return strResponse;
        } //End method getSharePermissionListWithRelativePath


        public string getDocumentInfoList(string FileID, object OldFolderPath = null)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;
            strURI = mstrServerURL + "/api/files/" + FileID + ".json";

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            // associateObject is set only when OldFolderPath is non-null. A null argument leaves
            // the wrapper's associateObject as GetInstance returned it.
            if (OldFolderPath != null)
            {
                objSoldaFenWrapper.associateObject = OldFolderPath;
            }
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransGetDocumetInfo);

            return strResponse;
        } //End method getDocumentInfoList


        public string GetRestoreDocumentVer(string requestString)
        {
            string strResponse = string.Empty;
            string pstrRequest = string.Empty;
            // requestString is appended after /restore? as the entire query, and the request is a
            // POST with an empty body. Unlike most methods here, no form name is set on the
            // wrapper.
            string strURI = mstrServerURL + "/restore?" + requestString;
            SoldaFenWrapper objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransRestoreDocumentVersion);
            return strResponse;
        }

        /// <summary>
        /// Gets the share rolen list.
        /// </summary>
        /// <returns></returns>
        public string getShareRolenList(bool Is_folder)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;

            // Requests the role list at the fixed /api/files/roles.json URI through the queue
            // under ETransGetRole, and returns string.Empty.
            strURI = mstrServerURL + "/api/files/roles.json";

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransGetRole);
            return strResponse;
        } //End method getShareRolenList

        /// <summary>
        /// Gets the team group list.
        /// </summary>
        /// <param name="pstrCookie">The PSTR cookie.</param>
        /// <returns></returns>
        public string getTeamGroupList(string pstrCookie)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = default(string);


            // Synchronous team list: returns the reply and updates serverError through out.
            strURI = mstrServerURL + "/api/teams.json";

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;



            strResponse = objSoldaFenWrapper.GetResponse(GET_METHOD, pstrRequest, out serverError);
            return strResponse;
        } //End method getTeamGroupList

        public string getTeamGroupList()
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;


            // This is the queued form of the same /api/teams.json request, tagged
            // ETransGetTeamGroupList, and it returns string.Empty.
            strURI = mstrServerURL + "/api/teams.json";

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransGetTeamGroupList);

            return strResponse;
        } //End method getTeamGroupList

        /// <summary>
        /// Gets the team all.
        /// </summary>
        /// <param name="SearchText">The search text.</param>
        /// <returns></returns>
        public string getTeamALL(string SearchText)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = default(string);

            // Synchronous team search. SearchText is appended as given, and the reply is returned.
            strURI = mstrServerURL + "/api/teams/search.json?query=" + SearchText;

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;


            strResponse = objSoldaFenWrapper.GetResponse(GET_METHOD, pstrRequest, out serverError);
            return strResponse;
        } //End method getTeamALL

        public string getTeamALL(string SearchText, bool ISSearchCall)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;

            strURI = mstrServerURL + "/api/teams/search.json?query=" + SearchText;

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            // The ISSearchCall flag is copied to the wrapper so it goes along with the queued
            // ETransGetTeamAll request.
            objSoldaFenWrapper.ISSearchCall = ISSearchCall;

            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError,
                                                         TransactionType.ETransGetTeamAll);

            return strResponse;
        } //End method getTeamALL


        /// <summary>
        /// Gets the team group info list.
        /// </summary>
        /// <param name="GroupID">The group ID.</param>
        /// <returns></returns>
        public string getTeamGroupinfoList(string GroupID)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = default(string);


            // Fetches one team, with GroupID in the path, synchronously and returns the reply.
            strURI = mstrServerURL + "/api/teams/" + GroupID + ".json";

            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;



            strResponse = objSoldaFenWrapper.GetResponse(GET_METHOD, pstrRequest, out serverError);
            return strResponse;
        } //End method getTeamGroupinfoList

        public string getUserInfo(string pdomainID, string UserID)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = default(string);

            // The domain ID becomes a path segment and the user ID a query value, with full=Y
            // always added. With pdomainID d1 and UserID 42, the URI is the server URL followed by
            // /desktop/d1/users.json?user_id=42&full=Y.
            strURI = string.Format("{0}/desktop/{1}/users.json?user_id={2}&full=Y", mstrServerURL, pdomainID, UserID);


            string pstrRequest = string.Empty;
            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            strResponse = objSoldaFenWrapper.GetResponse(GET_METHOD, pstrRequest, out serverError);
            return strResponse;
        } //End method getUserInfo

        public string changePassword(string currentPassword, string newPassword)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            // Both passwords are UTF-8 encoded and then Base64 encoded before being placed in the
            // JSON; for example, abc becomes YWJj. Base64 output uses only letters, digits, +, /
            // and =, so these values never contain a quote. The body is sent with PUT, and the
            // reply is returned.
            string strInput = "{\"ms_request\":{\"user\":{\"new_password\":\"" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(newPassword)) + "\",\"old_password\":\"" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(currentPassword)) + "\"}}}";

            string strURI = mstrServerURL + "/api/users/change_password.json";


            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            string strOutput = objSoldaFenWrapper.GetResponse(PUT_METHOD, strInput, out serverError);
            return strOutput;
        }

        public string StartNewConversation(string[] pstrMemberUserIDs, string[] pstrMemberEmailIDs, string pinviteMessage, string pattachementID)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            // Only the first element of each array is used, wrapped in quotes, so each list in the
            // body has exactly one entry. An empty array throws IndexOutOfRangeException before
            // any request is made. The reply is returned synchronously.
            string pstrRequest = "{\"ms_request\":{\"conversation\":{\"add_member_ids\":[\"" + pstrMemberUserIDs[0] + "\"], \"member_email_ids\":[\"" + pstrMemberEmailIDs[0] + "\"], \"invite_msg\" : \"" + pinviteMessage + "\", \"msg_attachment_id\":\"" + pattachementID + "\"}}}";
            string strURI = mstrServerURL + "/api/conversations.json";

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            strResponse = objSoldaFenWrapper.GetResponse(POST_METHOD, pstrRequest, out serverError);
            return strResponse;
        }

        public string StartNewConversation(string pstrMemberUserIDs, string pstrMemberEmailIDs, string pinviteMessage, string pattachementID)
        {
            string strResponse = string.Empty;

            // Whitespace is trimmed first, then leading and trailing commas. " ,5,7, " becomes
            // ",5,7,", then "5,7,", then "5,7". Inner commas and spaces are kept.
            string strTrimmedUserIDs = pstrMemberUserIDs.Trim().TrimStart(',');
            pstrMemberUserIDs = strTrimmedUserIDs.TrimEnd(',');
            string strTrimmedEmailIDs = pstrMemberEmailIDs.Trim().TrimStart(',');
            pstrMemberEmailIDs = strTrimmedEmailIDs.TrimEnd(',');

            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            // Unlike the array version, the trimmed lists are inserted without added quotes. IDs
            // such as 5,7 give [5,7], and email entries must already be quoted by the caller. The
            // invite message and attachment ID are quoted strings.
            string pstrRequest = "{\"ms_request\":{\"conversation\":{\"add_member_ids\":[" + pstrMemberUserIDs + "], \"member_email_ids\":[" + pstrMemberEmailIDs + "], \"invite_msg\" : \"" + pinviteMessage + "\", \"msg_attachment_id\":\"" + pattachementID + "\"}}}";
            string strURI = mstrServerURL + "/api/conversations.json";

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            strResponse = objSoldaFenWrapper.GetResponse(POST_METHOD, pstrRequest, out serverError);
            return strResponse;
        }

        /// <summary>
        /// Sets the profile.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="email">The email.</param>
        /// <param name="number">The number.</param>
        /// <param name="profileImagePreviewURL">The profile image preview URL.</param>
        /// <param name="about">The about text.</param>
        /// <returns></returns>
        public string SetProfile(string name, string email, string number, string profileImagePreviewURL, string about)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            // Only the name, the about text and the mobile number (nested under work) go into the
            // body. It is sent with PUT to /api/users.json through the queue under
            // ETransSetProfile, and the method returns string.Empty.
            string strInput = "{\"ms_request\":{\"user\":{\"name\":\"" + name + "\",\"about_me\":\"" + about + "\",\"work\":{\"mobile\":\"" + number + "\"}}}}";

            string strURI = mstrServerURL + "/api/users.json";


            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            objSoldaFenWrapper.GetResponseUsingQueue(PUT_METHOD, strInput, serverError,
                                                         TransactionType.ETransSetProfile);

            return string.Empty;
        }

        /// <summary>
        /// Sets the profile.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public string SetProfile(string name)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            // This name-only update is sent synchronously with PUT. The reply is returned, and
            // serverError is updated through out.
            string strInput = "{\"ms_request\":{\"user\":{\"name\":\"" + name + "\"}}}";            

            string strURI = mstrServerURL + "/api/users.json";


            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            strResponse = objSoldaFenWrapper.GetResponse(PUT_METHOD, strInput, out serverError);

            return strResponse;
        }

        /// <summary>
        /// The group flag picks the resource: false reads /api/users/{id}.json and true reads
        /// /api/conversations/{id}.json, using the same userId value for both. The exact screen
        /// name ProfileWindow selects the PS transaction type; anything else gets the default.
        /// </summary>
        public string GetProfileDate(string userId, bool group, string screenName)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            string strURI = default(string);
            string strResponse = string.Empty;
            if (!group)
            {
                strURI = mstrServerURL + "/api/users/" + userId + ".json";
            }
            else
            {
                strURI = mstrServerURL + "/api/conversations/" + userId + ".json";
            }

            TransactionType type = TransactionType.ETransGetProfileDate;
            if (screenName.Equals("ProfileWindow"))
            {
                type = TransactionType.ETransGetProfileDatePS;
            }

            string pstrRequest = string.Empty;

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            objSoldaFenWrapper.GetResponseUsingQueue(GET_METHOD, pstrRequest, serverError, type);

            return strResponse;
        }

        /// <summary>
        /// Uploads the image.
        /// </summary>
        /// <param name="pstrLocalFile">The PSTR local file.</param>
        /// <param name="pobjBackgroundWorker">The pobj background worker.</param>
        /// <returns></returns>
        public string UploadImage(string pstrLocalFile, string pstrConversationID, string userID, string userName, bool pisGroupRequest, ref BackgroundWorker pobjBackgroundWorker)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            string strResponse = string.Empty;
            string strExtension = string.Empty;


            string strFileName = Path.GetFileName(pstrLocalFile);
            strExtension = Path.GetExtension(pstrLocalFile);

            try
            {
                // The group form of the URI uses upload_type UTP and adds conversation_id; the
                // other form uses UUP and leaves it out. Both carry the user ID, the trimmed and
                // URL-encoded user name, and Constants.SESSION_ID, and both ask for the reply with
                // get_response=true.
                string strURI = pisGroupRequest ? string.Format("{0}/fileupload?felix_id={1}&user_name={2}&_felix_session_id={3}&get_response=true&upload_type=UTP&conversation_id={4}", mstrServerURL, userID, Helper.UrlEncode(userName.Trim()), Constants.SESSION_ID, pstrConversationID) : string.Format("{0}/fileupload?felix_id={1}&user_name={2}&_felix_session_id={3}&get_response=true&upload_type=UUP", mstrServerURL, userID, Helper.UrlEncode(userName.Trim()), Constants.SESSION_ID);
                objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
                // The file is uploaded as the form field named file, with a content type that
                // Helper.GetContentType picks from the extension. The BackgroundWorker is passed
                // on by reference. The string that comes back is what this method returns.
                strResponse = objSoldaFenWrapper.HttpUploadFile(pstrLocalFile, strFileName, "file", Helper.GetContentType(strExtension), ref pobjBackgroundWorker);
            }
            catch (WebException webEx)
            {
                // A timeout shows a message box only when mblnIsNetWorkConnected is true; the
                // status is compared by its upper-cased enum name. The exception is rethrown in
                // every case, and because it leaves through this catch, the general handler below
                // does not log it.
                if (mblnIsNetWorkConnected && webEx.Status.ToString().ToUpper() == "TIMEOUT")
                {
                    MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                }
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged at ERROR level and rethrown with its original
                // stack, so the caller still sees the failure.
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + ex.Message, LoggingLevel.ERROR);
                throw;
            }
            return strResponse;
        }

        //manage HuddleGroup
        public string StartHuddleConversation(string pstrMemberUserIDs, string pHuddleName)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            // Creates a conversation with start_huddle set to Y. pHuddleName becomes the name and
            // pstrMemberUserIDs goes unquoted into add_member_ids. The email list, invite text and
            // attachment ID are empty. The reply is returned synchronously.
            string pstrRequest = "{\"ms_request\":{\"conversation\":{\"name\":\"" + pHuddleName + "\",\"add_member_ids\":[" + pstrMemberUserIDs + "], \"member_email_ids\":[], \"invite_msg\" : \"\", \"msg_attachment_id\":\"\",\"start_huddle\":\"Y\"}}}";
            string strURI = mstrServerURL + "/api/conversations.json";

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            strResponse = objSoldaFenWrapper.GetResponse(POST_METHOD, pstrRequest, out serverError);
            return strResponse;
        }

        public string StartHuddleConversationWithID(string pconversationID)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            string pstrRequest = string.Empty;
            // Starts a huddle in an existing conversation with a GET, with an empty body, to that
            // conversation's start endpoint.
            string strURI = mstrServerURL + "/api/huddles/" + pconversationID + "/start.json";

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            strResponse = objSoldaFenWrapper.GetResponse(GET_METHOD, pstrRequest, out serverError);
            return strResponse;
        }

        public string renameConversation(string pconversationID, string strNewName)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            // The body nests name and convId under group. convId is written as a quoted string
            // with a space before the ID.
            string pstrRequest = "{\"ms_request\":{\"group\":{\"name\":\"" + strNewName + "\",\"convId\":\" " + pconversationID + "\"}}}";
            string strURI = mstrServerURL + "/api/groups/rename.json";

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            strResponse = objSoldaFenWrapper.GetResponse(POST_METHOD, pstrRequest, out serverError);
            return strResponse;
        }

        public string AddRemoveMembersToConversation(string pconversationID, string pAddMemberIDs, string pAddMemberEmailIDs,
            string pRemoveMemberIDs)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            // All three ID lists are inserted unquoted, so numbers such as 3,4 give [3,4] and
            // emails must arrive already quoted. An empty argument gives an empty array. The
            // conversation ID appears only in the URI path.
            string pstrRequest = "{\"ms_request\":{\"conversation\":{\"add_member_ids\":[" + pAddMemberIDs + "], " +
                "\"member_email_ids\":[" + pAddMemberEmailIDs + "], \"remove_member_ids\":[" + pRemoveMemberIDs + "]}}}";
            string strURI = mstrServerURL + "/api/conversations/" + pconversationID + "/manage.json";

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            strResponse = objSoldaFenWrapper.GetResponse(POST_METHOD, pstrRequest, out serverError);

            return strResponse;

        }
        //added for Member setiing
        public string GetMemberInviteSetting(string pconversationID)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);
            // Reads the conversation's settings with a synchronous GET and an empty body, and
            // returns the reply.
            string strURI = mstrServerURL + "/api/conversations/" + pconversationID + "/settings.json";
            string strResponse = string.Empty;

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;
            strResponse = objSoldaFenWrapper.GetResponse(GET_METHOD, string.Empty, out serverError);
            return strResponse;
        }
        public string PutIAddMemberSetting(string pconversationID, string setting)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            // setting is written as a quoted string under other_member_invite and sent with PUT to
            // the conversation resource itself.
            string strInput = "{\"ms_request\":{\"conversation\":{\"other_member_invite\":\"" + setting + "\"}}}";

            string strURI = mstrServerURL + "/api/conversations/" + pconversationID + ".json";


            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            string strOutput = objSoldaFenWrapper.GetResponse(PUT_METHOD, strInput, out serverError);
            return strOutput;
        }
        public string leaveConversation(string pconversationID)
        {
            SoldaFenWrapper objSoldaFenWrapper = default(SoldaFenWrapper);

            string strInput = string.Empty;
            string strURI = mstrServerURL + "/api/conversations/" + pconversationID + "/leave.json";

            objSoldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strURI);
            objSoldaFenWrapper.mstrFormName = FormName;

            // Leaving is a DELETE to the leave endpoint with an empty body. The reply is returned,
            // and serverError is set through out.
            string strOutput = objSoldaFenWrapper.GetResponse(DELETE, strInput, out serverError);
            return strOutput;
        }

        #endregion Post Methods
    }
}
