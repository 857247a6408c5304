/*
 * Builds and sends this connector's account, sign-up, conversation, sync, feed and profile
 * requests to the server, and relays login responses to subscribers. Every request method follows
 * one pattern. It composes a URL from mstrServerURL and, where needed, a JSON body under an
 * ms_request root by concatenation or string.Format. It then gets a SoldaFenWrapper from
 * GetInstance with this connector, mblnIsTimerRequest and the URL, stamps it with FormName, and
 * sends it. Methods that call GetResponse wait, return the raw response text and overwrite
 * serverError through the out argument. Methods that call GetResponseUsingQueue hand the request
 * off with a TransactionType tag and return an empty string, so their results never come back
 * through the return value. The sign-up methods that use try/catch rethrow every failure as a new
 * Exception whose message is the server's error text, the raw response or the original message.
 */
using System;
using System.Linq;

namespace DorteVan
{
    public partial class FenroDorJsonConnector : FenroDorCommons.Interfaces.IMangoDataService, IDisposable
    {

        #region Login Response Event

        /// <summary>
        /// Backing event whose accessors combine handlers into uv. RaiseLoginResponseEvent invokes
        /// uv directly, so the handlers added through these accessors are the ones it calls.
        /// </summary>
        private event NotifyLoginResponseEvent _LoginResponseEvent
        {
            add
            {
                uv += value;
            }

            remove
            {
                uv -= value;
            }
        }

        public event NotifyLoginResponseEvent LoginResponseEvent
        {
            add
            {
                // Removing before adding keeps each handler registered at most once. A form that
                // subscribes twice still gets one call per raise, and removing a handler that was
                // never added changes nothing.
                _LoginResponseEvent -= value;
                _LoginResponseEvent += value;
            }

            remove
            {
                _LoginResponseEvent -= value;
            }
        }

        /// <summary>
        /// Calls every handler combined in uv, passing sender as the only argument. With no
        /// subscribers, the null check turns this into a no-op instead of a NullReferenceException.
        /// An exception thrown by one handler stops the remaining handlers and reaches the caller.
        /// </summary>
        public void RaiseLoginResponseEvent(object sender)
        {
            if (uv != null)
                uv(sender);
        }
        #endregion

        #region Google Login Response Event

        /// <summary>
        /// Same backing arrangement as the login event, but handlers are combined into uw.
        /// </summary>
        private event NotifyGoogleAuthLoginResponseEvent _GoogleAuthLoginResponseEvent
        {
            add
            {
                uw += value;
            }

            remove
            {
                uw -= value;
            }
        }

        public event NotifyGoogleAuthLoginResponseEvent GoogleAuthLoginResponseEvent
        {
            add
            {
                // Remove-then-add again limits each Google login handler to one registration, so
                // repeated subscription never causes repeated calls.
                _GoogleAuthLoginResponseEvent -= value;
                _GoogleAuthLoginResponseEvent += value;
            }

            remove
            {
                _GoogleAuthLoginResponseEvent -= value;
            }
        }

        public void RaiseGoogleAuthLoginResponseEvent(object sender)
        {
            // Skips the call when no handler is subscribed; otherwise every handler in uw receives
            // sender.
            if (uw != null)
                uw(sender);
        }
        #endregion

        #region Convo,Teams, Groups, Projects, Events, Sections, Online users

        /// <summary>
        /// To get the Online colleagues for MS office chat
        /// </summary>
        public string getOnlineColleaguesListForOfficeChat()
        {
            // Queued variant: the colleagues list is requested through GetResponseUsingQueue
            // tagged ETransGetAdhocList. strCookie is never reassigned, so this overload always
            // returns an empty string.
            SoldaFenWrapper soldaFenWrapper;
            string strCookie = string.Empty;
            string urlString = string.Empty;

            //URL for getting the online colleagues list when there is connectivity
            urlString = this.mstrServerURL + "/api/conversations/get_teams_colleagues.json";

            // The GET carries no body, so the post data stays empty.
            string strPostData = string.Empty;

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, urlString);
            soldaFenWrapper.mstrFormName = this.FormName;
            soldaFenWrapper.GetResponseUsingQueue(GET_METHOD, strPostData, this.serverError, TransactionType.ETransGetAdhocList);
            return strCookie;
        }
        /// <summary>
        /// To get online colleagues list for MS Outlook in calendar
        /// </summary>
        public string getOnlineColleaguesListForOfficeChat(string pstrCookie)
        {
            // Synchronous variant of the same endpoint: GetResponse blocks, its raw response text
            // is returned, and serverError is replaced through the out argument.
            SoldaFenWrapper soldaFenWrapper;
            string strCookie = string.Empty;
            string urlString = string.Empty;

            //URL for getting the online colleagues list when there is connectivity
            urlString = this.mstrServerURL + "/api/conversations/get_teams_colleagues.json";

            string strPostData = string.Empty;

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, urlString);
            soldaFenWrapper.mstrFormName = this.FormName;
            strCookie = soldaFenWrapper.GetResponse(GET_METHOD, strPostData, out this.serverError, false);
            return strCookie;
        }

        /// <summary>
        /// To set mute for conversation
        /// </summary>
        public string SetMuteConvo(string id, string startTime, string endTime, string offset)
        {
            string resoponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            // The three time values are inserted verbatim between quotes, so they must contain no
            // double quotes or backslashes. For example, "09:00", "17:00" and "+05:30" give
            // mute_start_time "09:00", mute_end_time "17:00" and time_zone_offset "+05:30" inside
            // ms_request.conversation.
            string strrequey = "{\"ms_request\":{\"conversation\":{\"mute_start_time\":\"" + startTime + "\",\"mute_end_time\":\"" + endTime + "\",\"time_zone_offset\":\"" + offset + "\"}}}";


            // The conversation id goes into the path, not the body; for id 7 the URL ends in
            // /api/conversations/7/mute.json.
            string strUrl = this.mstrServerURL + "/api/conversations/" + id + "/mute.json";

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            // Queued as ETransMuteConversation; resoponse is never assigned afterwards, so the
            // caller always receives an empty string.
            soldaFenWrapper.GetResponseUsingQueue(POST_METHOD, strrequey, this.serverError, TransactionType.ETransMuteConversation);
            return resoponse;
        }

        /// <summary>
        /// To unmute the converstion
        /// </summary>
        public string SetUnMuteConvo(string id)
        {
            string resoponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;


            // Unmuting needs only the conversation id in the URL, so the POST body is empty.
            string strrequey = string.Empty;

            string strUrl = this.mstrServerURL + "/api/conversations/" + id + "/unmute.json";

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;

            // Unlike muting, unmuting waits for the server and returns its raw response text.
            resoponse = soldaFenWrapper.GetResponse(POST_METHOD, strrequey, out this.serverError, false);
            return resoponse;
        }

        #endregion




        public string GetFolderSyncList(string screenName)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            // strCookie holds the full request URL; this endpoint sits directly under the server
            // root rather than under /api.
            string strCookie = this.mstrServerURL + "/folderSyncList";
            string strPostData = string.Empty;
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strCookie);
            soldaFenWrapper.mstrFormName = this.FormName;

            // Default tag when screenName matches none of the names below. Equals is
            // case-sensitive here, so "synclistrefresh" falls back to
            // ETransGetFolderSyncListIfZero. A null screenName throws NullReferenceException
            // before anything is queued.
            TransactionType transactionType = TransactionType.ETransGetFolderSyncListIfZero;
            if (screenName.Equals("SyncListRefresh"))
            {
                transactionType = TransactionType.ETransGetFolderSyncListRefresh;
            }
            else if (screenName.Equals("setupwindow"))
            {
                transactionType = TransactionType.ETransGetFolderSyncListSetup;
            }
            else if (screenName.Equals("SelectiveSync"))
            {
                transactionType = TransactionType.ETransGetFolderSyncListSelectiveSync;
            }

            soldaFenWrapper.GetResponseUsingQueue(GET_METHOD, strPostData, this.serverError, transactionType);
            return string.Empty;
        }
        public string CallLinkSyncApi(string syncUniqueId, string screenName)
        {
            // Both link and unlink use the sync_users resource with a POST body that identifies
            // the machine name and the sync id.
            string strUrl = string.Format("{0}/api/sync_users/link.json", this.mstrServerURL);
            SoldaFenWrapper soldaFenWrapper;
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            // Doubled braces in the format string produce literal braces. For syncUniqueId "abc"
            // the body is {"ms_request":{"sync_user":{"name":"<COMPUTER_NAME
            // value>","unique_id":"abc"}}}, with the name taken from
            // SeldaTra.Constants.COMPUTER_NAME.
            string strrequey = string.Format("{{\"ms_request\":{{\"sync_user\":{{\"name\":\"{0}\",\"unique_id\":\"{1}\"}}}}}}", SeldaTra.Constants.COMPUTER_NAME, syncUniqueId);

            // ETransReLinkSync is used for every screenName except exactly "SyncSummary" and
            // "SyncSetup"; a null screenName throws.
            TransactionType transactionType = TransactionType.ETransReLinkSync;
            if (screenName.Equals("SyncSummary"))
            {
                transactionType = TransactionType.ETransLinkSyncSummary;
            }
            else if (screenName.Equals("SyncSetup"))
            {
                transactionType = TransactionType.ETransLinkSyncSetup;
            }

            soldaFenWrapper.GetResponseUsingQueue(POST_METHOD, strrequey, this.serverError, transactionType);

            return string.Empty;
        }

        public string CallUnLinkSyncApi(string syncUniqueId, string screenName, object windowObject)
        {
            string strUrl = string.Format("{0}/api/sync_users/unlink.json", this.mstrServerURL);
            SoldaFenWrapper soldaFenWrapper;
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            // The window object travels on the wrapper as associateObject only when one is
            // supplied; passing null leaves associateObject untouched.
            if (windowObject != null)
            {
                soldaFenWrapper.associateObject = windowObject;
            }

            // Only the exact string "ReLinkCase" switches the tag to ETransUnLinkReSync. The body
            // is built the same way as in CallLinkSyncApi; only the URL and the tag differ.
            TransactionType transactionType = TransactionType.ETransUnLinkSync;
            if (screenName.Equals("ReLinkCase"))
            {
                transactionType = TransactionType.ETransUnLinkReSync;
            }
            string strrequey = string.Format("{{\"ms_request\":{{\"sync_user\":{{\"name\":\"{0}\",\"unique_id\":\"{1}\"}}}}}}", SeldaTra.Constants.COMPUTER_NAME, syncUniqueId);


            soldaFenWrapper.GetResponseUsingQueue(POST_METHOD, strrequey, this.serverError, transactionType);

            return string.Empty;
        }

        public string callUpgradeToEnterpriseAPI(object windowObject)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            // GET against can_upgrade.json with no body; the request is queued as
            // ETransUpgradeToEnterprise.
            string strCookie = this.mstrServerURL + "/api/domain/can_upgrade.json";
            string strPostData = string.Empty;
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strCookie);
            soldaFenWrapper.mstrFormName = this.FormName;
            // Unlike CallUnLinkSyncApi, windowObject is assigned even when it is null.
            soldaFenWrapper.associateObject = windowObject;
            soldaFenWrapper.GetResponseUsingQueue(GET_METHOD, strPostData, this.serverError, TransactionType.ETransUpgradeToEnterprise);
            return string.Empty;
        }

        #region User Profile, notification and bookmark

        public string GetUserInfo(string pstrUserID, bool pblnFlag)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            string strCookie = string.Empty;
            // Only the path and query are built here; mstrServerURL is prefixed when the wrapper
            // is created. pstrUserID goes into the query unencoded, so id 17 gives
            // /api/users/show_user.json?id=17.
            strCookie = string.Format("/api/users/show_user.json?id={0}", pstrUserID);
            string strPostData = string.Empty;

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, this.mstrServerURL + strCookie);
            soldaFenWrapper.mstrFormName = this.FormName;
            soldaFenWrapper.GetResponseUsingQueue(GET_METHOD, strPostData, this.serverError, TransactionType.ETransGetProfileInfo);
            return string.Empty;
        }

        public string SetUserState(string id, string userState, bool pflag)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            // Both values travel in the query string of a PUT with an empty body. For example, id
            // "5" and userState "away" give change_user_state.json?user_ids=5&new_state=away.
            string strCookie = this.mstrServerURL + "/api/users/change_user_state.json?user_ids=" + id + "&new_state=" + userState;
            string strPostData = string.Empty;
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strCookie);
            soldaFenWrapper.mstrFormName = this.FormName;
            // pflag reaches the wrapper as updateUI for the queued ETransSetUserState request;
            // strResponse stays empty and is what gets returned.
            soldaFenWrapper.updateUI = pflag;
            soldaFenWrapper.GetResponseUsingQueue(PUT_METHOD, strPostData, this.serverError, TransactionType.ETransSetUserState);
            return strResponse;
        }
        #endregion




        #region --GetToken/ GetAttachmentURL--
        internal string GetToken()
        {
            // Synchronous GET with no body; the raw response text is returned unparsed.
            string strResponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            string strCookie = this.mstrServerURL + "/api/get_twilio_token.json";
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strCookie);
            soldaFenWrapper.mstrFormName = this.FormName;
            strResponse = soldaFenWrapper.GetResponse(GET_METHOD, string.Empty, out this.serverError, false);
            return strResponse;
        }

        internal string GetAttachmentURL(string id)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            // The file id is placed in the path, so id 3 gives /api/files/3/get_box_view_url.json.
            string strCookie = this.mstrServerURL + "/api/files/" + id + "/get_box_view_url.json";
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strCookie);
            soldaFenWrapper.mstrFormName = this.FormName;
            strResponse = soldaFenWrapper.GetResponse(GET_METHOD, string.Empty, out this.serverError, false);
            return strResponse;
        }
        #endregion
        /// <summary>
        /// DeleteChatMessage
        /// </summary>
        public string DeleteChatMessage(string pstrmessageID, string Conv_id)
        {
            string returnStatus = string.Empty;
            SoldaFenWrapper soldaFenWrapper;

            // msg_id is inserted without quotes, so pstrmessageID must already be a JSON literal
            // such as a number. For example, "42" yields
            // {"ms_request":{"conversation":{"msg_id":42}}}.
            string strrequey = "{\"ms_request\":{\"conversation\":{\"msg_id\":" + pstrmessageID + "}}}";
            string strUrl = this.mstrServerURL + "/api/conversations/" + Conv_id + "/delete_conv_msg.json";

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            returnStatus = soldaFenWrapper.GetResponse(POST_METHOD, strrequey, out this.serverError, false);
            return returnStatus;

        }
        /// <summary>
        /// DeleteChatMessage s
        /// </summary>
        public string DeleteChatMessages(string pstrmessageID, string Conv_id)
        {
            string returnStatus = string.Empty;
            SoldaFenWrapper soldaFenWrapper;

            // pstrmessageID is wrapped in brackets and sent to the plural delete_conv_msgs
            // endpoint, so pass a comma-separated list. For example, "42,43" gives
            // "msg_id":[42,43].
            string strrequey = "{\"ms_request\":{\"conversation\":{\"msg_id\":[" + pstrmessageID + "]}}}";
            string strUrl = this.mstrServerURL + "/api/conversations/" + Conv_id + "/delete_conv_msgs.json";

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            returnStatus = soldaFenWrapper.GetResponse(POST_METHOD, strrequey, out this.serverError, false);
            return returnStatus;

        }

        /// <summary>
        /// DeleteChatMessage
        /// </summary>
        public string DeleteChatMessage(string pstrmessageID, string Conv_id, object sendChatControl, object messageData)
        {
            // Same body and URL as the two-argument overload, but queued as ETransDeleteMessage
            // with the chat control and message data attached. The caller therefore gets an empty
            // string instead of the server's answer.
            string returnStatus = string.Empty;
            SoldaFenWrapper soldaFenWrapper;

            string strrequey = "{\"ms_request\":{\"conversation\":{\"msg_id\":" + pstrmessageID + "}}}";
            string strUrl = this.mstrServerURL + "/api/conversations/" + Conv_id + "/delete_conv_msg.json";

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            // The two UI objects travel with the request as associateObject and associateObject1.
            soldaFenWrapper.associateObject = sendChatControl;
            soldaFenWrapper.associateObject1 = messageData;

            soldaFenWrapper.GetResponseUsingQueue(POST_METHOD, strrequey, this.serverError, TransactionType.ETransDeleteMessage);

            return returnStatus;

        }
        /// <summary>
        /// DeleteConversation
        /// </summary>
        public string DeleteConversation(string Conv_id)
        {
            string returnStatus = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            // Deletion is an HTTP DELETE on the teams resource, with the id in the path and no
            // body; the raw response is returned.
            string strUrl = this.mstrServerURL + "/api/teams/" + Conv_id + ".json";

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            returnStatus = soldaFenWrapper.GetResponse(DELETE, string.Empty, out this.serverError, false);
            return returnStatus;

        }
        public string GetIntegrations(string Conv_id)
        {
            string returnStatus = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            // Synchronous GET of a conversation's integrations; the id goes into the path.
            string strUrl = this.mstrServerURL + "/api/conversations/" + Conv_id + "/integrations.json";

            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            returnStatus = soldaFenWrapper.GetResponse(GET_METHOD, string.Empty, out this.serverError, false);
            return returnStatus;

        }

        public string GetAcknowledgedMessage(string messageId)
        {
            string urlString = mstrServerURL + "/api/workflows/acknowledge_message.json";
            // initials is always sent empty here; GetAcknowledgedMessageForInitials is the variant
            // that fills it. messageId is quoted as a JSON string.
            string postData = "{\"ms_request\":{\"conversation_msg_id\": \"" + messageId + "\", \"initials\": \"\"}}";
            SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
            requestWrapper.mstrFormName = FormName;
            string response = requestWrapper.GetResponse("POST", postData, out serverError, false);
            return response;
        }

        public string GetAcknowledgedMessageForInitials(string messageId, string initials)
        {
            string urlString = mstrServerURL + "/api/workflows/acknowledge_message.json";
            // For messageId "9" and initials "AB", the body is
            // {"ms_request":{"conversation_msg_id": "9", "initials": "AB"}}; initials must not
            // contain double quotes.
            string postData = "{\"ms_request\":{\"conversation_msg_id\": \"" + messageId + "\", \"initials\": \"" + initials + "\"}}";
            SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
            requestWrapper.mstrFormName = FormName;
            string response = requestWrapper.GetResponse("POST", postData, out serverError, false);
            return response;
        }

        public string GetAcknowledgementReport(string messageId)
        {
            // The message id travels in the query string, so this GET has no body.
            string urlString = mstrServerURL + "/api/workflows/get_acknowledge_report.json?conversation_msg_id=" + messageId;
            string postData = string.Empty;
            SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
            requestWrapper.mstrFormName = FormName;
            string response = requestWrapper.GetResponse("GET", postData, out serverError, false);
            return response;
        }

        public string GetAcknowledgementReport(string messageId, object UIObject, string screenName)
        {
            string urlString = mstrServerURL + "/api/workflows/get_acknowledge_report.json?conversation_msg_id=" + messageId;
            string postData = string.Empty;
            SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
            requestWrapper.mstrFormName = FormName;
            // The UI object rides on the queued request as associateObject.
            requestWrapper.associateObject = UIObject;

            // ETransSendAckMessageReport applies unless screenName is exactly "ReceiveControl"; a
            // null screenName throws.
            TransactionType transactionType = TransactionType.ETransSendAckMessageReport;
            if (screenName.Equals("ReceiveControl"))
            {
                transactionType = TransactionType.ETransReceiveAckMessageReport;
            }
            requestWrapper.GetResponseUsingQueue("GET", postData, serverError, transactionType);
            return string.Empty;
        }

        public string GetProfileLevelsAndPointsData(string userId, bool group)
        {
            // userId goes into the query; the request is queued as
            // ETransGetProfileLevelsAndPointsData, and only an empty string is returned.
            string urlString = mstrServerURL + "/api/levels/points.json?user_id=" + userId;
            string postData = string.Empty;
            SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
            requestWrapper.mstrFormName = FormName;
            requestWrapper.GetResponseUsingQueue("GET", postData, serverError, TransactionType.ETransGetProfileLevelsAndPointsData);
            return string.Empty;
        }
        /// <summary>
        /// To get Inbox data including subfeeds
        /// </summary>
        public string GetInboxData(string minvalUpdatedAt = "", bool Unread = false)
        {
            // With no minvalUpdatedAt, the first 50 conversations are requested. With a value v,
            // the limit is dropped and the URL ends in conversations.json?updated_from=v, so v is
            // appended directly without encoding.
            string urlString = string.IsNullOrEmpty(minvalUpdatedAt) ? mstrServerURL + "/api/conversations.json?limit=50" :
                mstrServerURL + "/api/conversations.json?updated_from=" + minvalUpdatedAt;
            // Unread changes only the path to conversations/unread.json; the choice between
            // limit=50 and updated_from stays the same.
            if (Unread)
            {
                urlString = string.IsNullOrEmpty(minvalUpdatedAt) ? mstrServerURL + "/api/conversations/unread.json?limit=50" :
                mstrServerURL + "/api/conversations/unread.json?updated_from=" + minvalUpdatedAt;
            }
            string postData = string.Empty;
            SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
            requestWrapper.mstrFormName = FormName;
            string response = requestWrapper.GetResponse(GET_METHOD, postData, out serverError, false);
            return response;
        }

        /// <summary>
        /// Sends a request to join the domain
        /// </summary>
        public string SendRequestTo_Join_Admin(string emailId)
        {
            // response is assigned only as the last step of the try, after Trim succeeds. Whenever
            // the catch runs, response is still empty, so the rethrown exception takes ex.Message
            // and keeps the original as InnerException.
            string response = "";
            try
            {
                // The body pairs the email with the api_key literal under ms_request; the email
                // must not contain double quotes.
                string requestData = string.Format("{{\"ms_request\":{{\"email\":\"{0}\",\"api_key\":\"{1}\"}}}}", emailId, "YOUR_API_KEY");
                string urlString = this.mstrServerURL + "/api/domain/signup/join_domain.json";
                SoldaFenWrapper soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
                soldaFenWrapper.mstrFormName = FormName;
                // Trim removes surrounding whitespace from the server text; a null response would
                // throw here and be wrapped by the catch.
                response = soldaFenWrapper.GetResponse("POST", requestData, out serverError, false).Trim();
            }
            catch (Exception ex)
            {
                if (string.IsNullOrEmpty(response))
                {
                    response = ex.Message;
                }

                throw new Exception(response, ex);
            }

            return response;
        }
        /// <summary>
        /// To Forgot Password
        /// </summary>
        public string ForgotPassword(string pstrCookie, string email)
        {
            // An empty or null email returns an empty string without sending any request.
            if (string.IsNullOrEmpty(email))
            {
                return "";
            }
            // The email is nested under user, next to the api_key, and sent synchronously; the raw
            // response text is returned.
            string postdata = "{\"ms_request\":{\"user\":{\"email\":\"" + email + "\",\"api_key\":\"YOUR_API_KEY\"}}}";
            string urlString = this.mstrServerURL + "/api/forgot_password.json";
            SoldaFenWrapper soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
            soldaFenWrapper.mstrFormName = this.FormName;
            string response = soldaFenWrapper.GetResponse("POST", postdata, out this.serverError, false);
            return response;
        }

        /// <summary>
        /// Send invite
        /// </summary>
        public string SendInvite(string emails, string msg)
        {
            // A null or empty emails returns an empty string without any request.
            if (string.IsNullOrEmpty(emails))
            {
                return "";
            }
            // emails is placed inside the brackets verbatim, so it must already be a
            // comma-separated list of quoted JSON strings such as "\"id1\",\"id2\"". msg passes
            // through ToJsonString and is inserted without added quotes, so that helper's output
            // forms the whole personal_note value.
            string postdata = "{\"ms_request\":{\"user\":{\"personal_note\":" + ToJsonString(msg) + ",\"email\":{\"ids\":[" + emails + "]}}}}";
            string urlString = this.mstrServerURL + "/api/users.json";
            SoldaFenWrapper soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
            soldaFenWrapper.mstrFormName = this.FormName;
            string response = soldaFenWrapper.GetResponse("POST", postdata, out this.serverError, false);
            return response;
        }

        /// <summary>
        /// checks if the domain is available to sign up with given email id
        /// </summary>
        public string CheckDomainAvailability(string signupEmailId)
        {
            // Same error handling as SendRequestTo_Join_Admin: the catch always finds response
            // empty, so the rethrown message is ex.Message.
            string response = "";
            try
            {
                // The body has the same shape as the join request; only the endpoint
                // available.json differs.
                string requestData = string.Format("{{\"ms_request\":{{\"email\":\"{0}\",\"api_key\":\"{1}\"}}}}", signupEmailId, "YOUR_API_KEY");
                string urlString = this.mstrServerURL + "/api/domain/available.json";
                SoldaFenWrapper soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
                soldaFenWrapper.mstrFormName = FormName;
                response = soldaFenWrapper.GetResponse("POST", requestData, out serverError, false).Trim();
            }
            catch (Exception ex)
            {
                if (string.IsNullOrEmpty(response))
                {
                    response = ex.Message;
                }

                throw new Exception(response, ex);
            }

            return response;
        }

        public string CreateDomain(string signupEmailId, string signupDomain = "")
        {
            // Same catch behaviour as the other string-returning sign-up calls: any failure is
            // rethrown wrapped, with ex.Message as the text.
            string response = "";
            try
            {
                // name is always sent empty, and oc_domain_url takes signupDomain, which becomes
                // an empty string when the argument is omitted.
                string requestData = string.Format("{{\"ms_request\":{{\"api_key\":\"{0}\",\"email\":\"{1}\",\"name\":\"\",\"oc_domain_url\":\"{2}\"}}}}"
                    , "YOUR_API_KEY", signupEmailId, signupDomain);
                string urlString = string.Format("{0}/api/domain/signup.json", this.mstrServerURL);
                SoldaFenWrapper soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
                soldaFenWrapper.mstrFormName = FormName;
                response = soldaFenWrapper.GetResponse("POST", requestData, out serverError, false).Trim();
            }
            catch (Exception ex)
            {
                if (string.IsNullOrEmpty(response))
                {
                    response = ex.Message;
                }

                throw new Exception(response, ex);
            }

            return response;
        }


        FenroDorCommons.Model.SignUp.DomainAvailability.RootObject FenroDorCommons.Interfaces.IMangoDataService.CheckDomainAvailability(string signupEmailId)
        {
            // Explicit IMangoDataService implementation, reachable only through the interface. It
            // posts the same request as the public CheckDomainAvailability but returns the parsed
            // availability object instead of raw text.
            FenroDorCommons.Model.SignUp.DomainAvailability.RootObject responseObject = null;
            string response = "";
            try
            {
                string requestData = string.Format("{{\"ms_request\":{{\"email\":\"{0}\",\"api_key\":\"{1}\"}}}}", signupEmailId, "YOUR_API_KEY");
                string urlString = this.mstrServerURL + "/api/domain/available.json";
                SoldaFenWrapper soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
                soldaFenWrapper.mstrFormName = FormName;
                response = soldaFenWrapper.GetResponse("POST", requestData, out serverError, false).Trim();

                // Any response whose lowercase text contains "error" is never parsed as
                // availability data. If that text does not yield ms_errors.error, the method
                // returns null instead of throwing.
                if (response.ToLower().Contains("error"))
                {
                    var respObject = HelperClasses.MangoHelper.Deserialize<FenroDorCommons.Model.RootObject>(response);
                    if (respObject != null && respObject.ms_errors != null && respObject.ms_errors.error != null)
                    {
                        // Clearing response before throwing makes the catch use ex.Message, which
                        // is the server's error message, instead of the raw JSON.
                        response = "";
                        throw new Exception(respObject.ms_errors.error.message);
                    }
                }
                else
                {
                    responseObject = HelperClasses.MangoHelper.Deserialize<FenroDorCommons.Model.SignUp.DomainAvailability.RootObject>(response);
                }
            }
            catch (Exception ex)
            {
                // response is non-empty here only when a Deserialize call threw, so the rethrown
                // message is then the raw response text. In every other failure it is the original
                // exception's message.
                if (string.IsNullOrEmpty(response))
                {
                    response = ex.Message;
                }
                throw new Exception(response, ex);
            }
            return responseObject;
        }


        FenroDorCommons.Model.SignUp.CreateAccount.RootObject FenroDorCommons.Interfaces.IMangoDataService.SignUpWithEmailId(string signupEmailId, string signupDomain = "")
        {
            // Same flow as the explicit CheckDomainAvailability, but it posts the CreateDomain
            // body to signup.json and parses a CreateAccount.RootObject.
            FenroDorCommons.Model.SignUp.CreateAccount.RootObject responseObject = null;
            string response = "";
            try
            {
                string requestData = string.Format("{{\"ms_request\":{{\"api_key\":\"{0}\",\"email\":\"{1}\",\"name\":\"\",\"oc_domain_url\":\"{2}\"}}}}"
                    , "YOUR_API_KEY", signupEmailId, signupDomain);
                string urlString = string.Format("{0}/api/domain/signup.json", this.mstrServerURL);
                SoldaFenWrapper soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
                soldaFenWrapper.mstrFormName = FormName;
                response = soldaFenWrapper.GetResponse("POST", requestData, out serverError, false).Trim();

                // Responses containing "error" in any letter case go through the error-model
                // check; if that check finds no ms_errors.error, null is returned.
                if (response.ToLower().Contains("error"))
                {
                    var respObject = HelperClasses.MangoHelper.Deserialize<FenroDorCommons.Model.RootObject>(response);
                    if (respObject != null && respObject.ms_errors != null && respObject.ms_errors.error != null)
                    {
                        // An empty response routes the server's error message into the wrapped
                        // exception's text.
                        response = "";
                        throw new Exception(respObject.ms_errors.error.message);
                    }
                }
                else
                {
                    responseObject = HelperClasses.MangoHelper.Deserialize<FenroDorCommons.Model.SignUp.CreateAccount.RootObject>(response);
                }
            }
            catch (Exception ex)
            {
                // A non-empty response at this point means deserialization failed, so the raw
                // server text becomes the exception message.
                if (string.IsNullOrEmpty(response))
                {
                    response = ex.Message;
                }

                throw new Exception(response, ex);
            }
            return responseObject;
        }

        /// <summary>
        /// Checks if the domain is associated with the given email id
        /// </summary>
        /// <returns>returns 200 if found</returns>
        public string CheckDomainAssociatedWithEmail(string signupEmailId)
        {
            // Unlike the other sign-up bodies, the email is nested under user while api_key stays
            // at the ms_request level.
            string requestData = string.Format("{{\"ms_request\":{{\"user\":{{\"email\":\"{0}\"}},\"api_key\":\"{1}\"}}}}", signupEmailId, "YOUR_API_KEY");

            string urlString = string.Format("{0}/api/domain/available_domain_for_email.json", this.mstrServerURL);
            SoldaFenWrapper soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, urlString);
            soldaFenWrapper.mstrFormName = FormName;
            string response = soldaFenWrapper.GetResponse("POST", requestData, out serverError, false);
            // There is no try/catch, so errors from GetResponse propagate unchanged, and a null
            // response would throw on Trim.
            return response.Trim();
        }

        public string setPushOnDesktopFlag(bool flag)
        {

            string strUrl = string.Format("{0}/api/feeds/update_feed_settings.json", this.mstrServerURL);
            SoldaFenWrapper soldaFenWrapper;
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;

            // One tag serves both directions; only the body and updateUI differ.
            TransactionType transactionType = TransactionType.ETransUpdateFeedSettings;
            // updateUI is the inverse of flag. Turning push off (flag false) sets updateUI true
            // and sends push_on_desktop "false"; turning it on sends "true" with updateUI false.
            soldaFenWrapper.updateUI = !flag;
            // push_on_desktop is a JSON string, not a boolean, and transaction_id is always sent
            // empty.
            string strrequey = "{\"ms_request\":{\"transaction_id\":\"\", \"push_on_desktop\":\"true\"}}";
            if (!flag)
            {
                strrequey = "{\"ms_request\":{\"transaction_id\":\"\", \"push_on_desktop\":\"false\"}}";
            }

            soldaFenWrapper.GetResponseUsingQueue(PUT_METHOD, strrequey, this.serverError, transactionType);
            return string.Empty;
        }


        #region Sync related

        public string MarkFolderSynched(string attachmentID)
        {

            string strUrl = string.Format("{0}/api/sync_users/mark_folder_synched.json", this.mstrServerURL);
            SoldaFenWrapper soldaFenWrapper;
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            // platform is fixed to Windows, and attachmentID is quoted as a JSON string; the
            // request is queued as ETransMarkFolderSynched.
            string strrequey = "{\"ms_request\":{\"web_sync\":{\"attachment_id\":\"" + attachmentID + "\",\"platform\":\"Windows\"}}}";
            soldaFenWrapper.GetResponseUsingQueue(POST_METHOD, strrequey, this.serverError, TransactionType.ETransMarkFolderSynched);
            return string.Empty;
        }


        public string GetPendingSyncFoldersList()
        {
            // The platform filter is part of the query string, so this GET carries no body.
            string strUrl = string.Format("{0}/api/sync_users/pending_sync.json?platform=Windows", this.mstrServerURL);
            string postData = string.Empty;
            SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strUrl);
            requestWrapper.mstrFormName = FormName;
            requestWrapper.GetResponseUsingQueue("GET", postData, serverError, TransactionType.ETransGetPendingSyncFoldersList);
            return string.Empty;
        }
        #endregion


        public string GetHashTagList()
        {

            // Plain GET with no parameters, queued as ETransGetHashTagList; only an empty string
            // is returned.
            string strUrl = string.Format("{0}/api/hash_tags.json", this.mstrServerURL);
            string postData = string.Empty;
            SoldaFenWrapper requestWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, mstrServerURL, strUrl);
            requestWrapper.mstrFormName = FormName;
            requestWrapper.GetResponseUsingQueue(GET_METHOD, postData, serverError, TransactionType.ETransGetHashTagList);
            return string.Empty;
        }














        #region Feed - group feeds,project feeds, unread feeds, all feeds, sub feeds and feed types
        /// <summary>
        /// To post a question to followers
        /// </summary>
        public string postAQuestionToFollowers(string pstrAttachmentIDs, string pstrcomment)
        {
            string strResponse = string.Empty;
            // Double quotes become the HTML entity &#34; so they do not close the JSON string, and
            // CRLF pairs become the two characters \n, the JSON newline escape. A null pstrcomment
            // throws here.
            pstrcomment = pstrcomment.Replace("\"", "&#34;");
            pstrcomment = pstrcomment.Replace("\r\n", "\\n");
            // Comma-separated ids become quoted JSON strings: "12,34" turns into "12","34", giving
            // ["12","34"], while an empty string leaves an empty array. A null value is not equal
            // to string.Empty and becomes "", giving [""].
            if (pstrAttachmentIDs != string.Empty)
            {
                pstrAttachmentIDs = "\"" + pstrAttachmentIDs + "\"";
                pstrAttachmentIDs = pstrAttachmentIDs.Replace(",", "\",\"");
            }
            SoldaFenWrapper soldaFenWrapper;
            string strrequey = "{\"ms_request\":{\"feed\":{\"attachments\":[" + pstrAttachmentIDs + "],\"message\":\"" + pstrcomment + "\"}}}";
            string strUrl = this.mstrServerURL + "/api/feeds/ask_question.json";
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
            soldaFenWrapper.mstrFormName = this.FormName;
            // This question carries no conversation_id and is queued as ETransPostNewFeed, unlike
            // the group and project variant.
            soldaFenWrapper.GetResponseUsingQueue(POST_METHOD, strrequey, this.serverError, TransactionType.ETransPostNewFeed);
            return strResponse;
        }

        public string postAQuestionInGrouporProject(string pstrAttachmentIDs, string pstrcomment, string GroupType, string pstrProjorGroupIds, string privacyType)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            string ParamteterAndValues = string.Empty;
            // The message and attachment ids are prepared exactly as in postAQuestionToFollowers.
            pstrcomment = pstrcomment.Replace("\"", "&#34;");
            pstrcomment = pstrcomment.Replace("\r\n", "\\n");
            if (pstrAttachmentIDs != string.Empty)
            {
                pstrAttachmentIDs = "\"" + pstrAttachmentIDs + "\"";
                pstrAttachmentIDs = pstrAttachmentIDs.Replace(",", "\",\"");
            }
            // Adds conversation_id and visibility, both quoted as strings, to the same question
            // body.
            ParamteterAndValues = "{\"ms_request\":{\"feed\":{\"attachments\":[" + pstrAttachmentIDs + "],\"message\":\"" + pstrcomment + "\",\"conversation_id\":\"" + pstrProjorGroupIds + "\",\"visibility\":\"" + privacyType + "\"}}}";
            if (ParamteterAndValues != string.Empty)
            {
                string strUrl = this.mstrServerURL + "/api/feeds/ask_question.json";
                soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                    this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
                soldaFenWrapper.mstrFormName = this.FormName;
                // Group questions share the ask_question endpoint but are queued as
                // ETransPostNewFeedInGroup.
                soldaFenWrapper.GetResponseUsingQueue(POST_METHOD, ParamteterAndValues, this.serverError, TransactionType.ETransPostNewFeedInGroup);
                return strResponse;
            }
            else
                return string.Empty;
        }
        public string postAPollFeed(string pstrAttachmentIDs, string pstrcomment, string GroupType, string pstrProjorGroupIds, string pstrallowmultiplevote,
                                    string pstrClosePollTime, string pstrisCustomLabel, string pstrCustomLabels, string allowComment, string privacyType)
        {
            string strResponse = string.Empty;
            SoldaFenWrapper soldaFenWrapper;
            string ParamteterAndValues = string.Empty;
            // The comment text and attachment list get the same quote, newline and quoting
            // treatment as the question methods.
            pstrcomment = pstrcomment.Replace("\"", "&#34;");
            pstrcomment = pstrcomment.Replace("\r\n", "\\n");
            if (pstrAttachmentIDs != string.Empty)
            {
                pstrAttachmentIDs = "\"" + pstrAttachmentIDs + "\"";
                pstrAttachmentIDs = pstrAttachmentIDs.Replace(",", "\",\"");
            }
            // Every poll option, including allow_multiple_vote, is_custom_label and allow_comment,
            // is sent as a JSON string, and custom_labels is one string rather than an array.
            // GroupType fills feed_type; for example, pstrallowmultiplevote "true" yields
            // "allow_multiple_vote": "true".
            ParamteterAndValues = "{\"ms_request\":{\"feed\":{\"message\":\"" + pstrcomment + "\",\"conversation_id\":\"" + pstrProjorGroupIds +
                                    "\",\"feed_type\": \"" + GroupType + "\",\"visibility\":\"" + privacyType + "\",\"allow_multiple_vote\": \"" +
                                    pstrallowmultiplevote + "\",\"close_poll_time\": \"" + pstrClosePollTime + "\",\"custom_labels\": \"" + pstrCustomLabels + "\",\"is_custom_label\": \"" +
                                    pstrisCustomLabel + "\",\"allow_comment\":\"" + allowComment + "\",\"attachments\":[" + pstrAttachmentIDs + "]}}}";
            if (ParamteterAndValues != string.Empty)
            {
                string strUrl = this.mstrServerURL + "/api/feeds/poll.json";
                soldaFenWrapper = SoldaFenWrapper.GetInstance(this,
                    this.mblnIsTimerRequest, this.mstrServerURL, strUrl);
                soldaFenWrapper.mstrFormName = this.FormName;
                // Poll posts go to poll.json but are queued under the same
                // ETransPostNewFeedInGroup tag as group questions.
                soldaFenWrapper.GetResponseUsingQueue(POST_METHOD, ParamteterAndValues, this.serverError, TransactionType.ETransPostNewFeedInGroup);
                return strResponse;
            }
            else
                return string.Empty;
        }
        #endregion
    }
}
