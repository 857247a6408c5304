/*
 * Builds JSON bodies and URLs for calls to a FenroDor server and sends them through
 * SoldaFenWrapper, either synchronously with GetResponse, which returns the reply text, or through
 * a queue with GetResponseUsingQueue and a TransactionType, in which case these methods return an
 * empty string. Expired sessions are handled in a cycle: ReAuthenticate clears the cookie,
 * subscribes OnReLoggedIn to ReLoginResponseEvent and calls Authenticate with screen name
 * "ReLogin". OnReLoggedIn then stores the new cookie and session id in Constants and in the saved
 * account, and puts the failed request back on the queue through ResendAfterReLogin. Replies are
 * read by turning JSON into XML with Newtonsoft and then into DataSet tables. Constants.COOKIE,
 * Constants.SESSION_ID and Constants.isInReauthenticationProcess are shared by all of these steps.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Linq;
using System.Data;
using System.Xml;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using SeldaTra;
using System.Windows.Threading;
using FenroDorCommons.Interfaces;
using System.Windows;
using System.Runtime.Remoting.Messaging;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// This class has all methods to make service calls to FenroDor and get results
    /// </summary>
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        #region Members
        #region Constants
        /// <summary>
        /// Public names for the two output types, a DataSet or a plain string; the methods shown
        /// here do not read them.
        /// </summary>
        public const string OUTPUT_TYPE_DATASET = "DATASET";
        public const string OUTPUT_TYPE_STRING = "STRING";

        /// <summary>
        /// HTTP verbs passed as the first argument of GetResponse and GetResponseUsingQueue.
        /// </summary>
        private const string GET_METHOD = "GET";
        private const string POST_METHOD = "POST";
        private const string PUT_METHOD = "PUT";
        private const string DELETE = "DELETE";

        /// <summary>
        /// GetXMLFromJSON compares an upper-cased, trimmed reply with this text and returns null
        /// when they match, so an empty folder list yields no table at all.
        /// </summary>
        private const string EMPTY_FOLDER_JSON = "{\"MS_RESPONSE\":{\"TRANSACTION_ID\":NULL,\"FOLDERS\":[]}}";
        private const string EMPTY_FILES_JSON = "{\"MS_RESPONSE\":{\"FILES\":[],\"TRANSACTION_ID\":NULL,\"TOTAL_COUNT\":0}}";
        #endregion

        /// <summary>
        /// WinINet import that reports whether a connection to the given URL can be made; flag and
        /// ReservedValue are passed straight to the Win32 call.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);
        public string errorMessage = string.Empty;

        private string mstrServerURL;
        /// <summary>
        /// Passed as an out argument to every synchronous GetResponse call, so it is overwritten by
        /// each one; queued calls get its current value passed in, and OnReLoggedIn sets it to the
        /// raw reply when a relogin fails.
        /// </summary>
        public string serverError = string.Empty;
        private string mstrCurrentID = string.Empty;
        private string mstrRelativeFolderPath = string.Empty;
        private string mstrLastFolderIDFromArray = string.Empty;
        private string mstrSearchText = string.Empty;
        private DataTable mdtFinalList;
        public DateTime mdtEnd = new DateTime();
        private bool mblnIsTimerRequest;
        public string FormName = string.Empty;
        

        #region NotifyEvents
        // Backing fields of the response events declared in the other pieces.
        private NotifyLoginResponseEvent uv;
        private NotifyGoogleAuthLoginResponseEvent uw;
        private NotifyNotificationFeedListResponseEvent ux;
        private NotifyNotificationUnReadFeedListResponseEvent uy;
        private NotifyClientUpgradeResponseEvent uz;
        private NotifyFollowNotificationScreenResponseEvent va;
        private NotifyFollowChatScreenResponseEvent vb;
        private NotifyFollowProfileScreenResponseEvent vc;
        private NotifyPostPrivateMessageResponseEvent vd;
        private NotifymarkFeedAsReadResponseEvent ve;
        private NotifymarkFeedAsReadFromPopupResponseEvent vf;
        private NotifyMarkAllFeedsAsReadResponseEvent vg;
        private NotifyFollowerListResponseEvent vh;
        private NotifyTeamGroupListResponseEvent vi;
        private NotifyAdhocListResponseEvent vj;
        private NotifyWhtsNewChatResponseEvent vk;
        private NotifySearchColleaguesListResponseEvent vl;
        private NotifySearchColleaguesListShareFileScreenResponseEvent vm;
        private NotifySearchColleaguesListChatScreenResponseEvent vn;
        private NotifySearchColleaguesListComposeWindowScreenResponseEvent vo;
        private NotifySearchColleaguesListComposeTeamWindowScreenResponseEvent vp;
        private NotifyGetMLinkResponseEvent vq;
        private NotifyGetDocumentInfoResponseEvent vr;
        private NotifySharePermissionResponseEvent vs;
        private NotifySharePermissionRelativePathResponseEvent vt;
        private NotifyRestoreDocumentVerResponseEvent vu;
        private NotifyShareRoleResponseEvent vv;
        private NotifyGetTeamAllResponseEvent vw;
        private NotifyGetTeamGroupResponseEvent vx;
        private NotifyGetUserInfoResponseEvent vy;
        private NotifyGetUserInfoCSResponseEvent vz;
        private NotifyChangePasswordResponseEvent wa;
        private NotifyStartNewConversationResponseEvent wc;
        private NotifySetProfileResponseEvent wd;
        private NotifyCallLinkSyncApiSyncSummaryResponseEvent wu;
        private NotifyCallLinkSyncApiSyncSetupResponseEvent wv;
        private NotifyCallUnLinkSyncApiResponseEvent ww;
        private NotifyCallUnLinkSyncApiReLinkResponseEvent wx;
        private NotifycallUpgradeToEnterpriseAPIResponseEvent wy;
        private NotifyGetProfileInfoResponseEvent wz;
        private NotifySetUserStateResponseEvent xa;
        private NotifyDeleteChatMessageResponseEvent xb;
        private NotifyDeleteConversationResponseEvent xc;
        private NotifyGetAcknowledgedMessageForInitialsResponseEvent xd;
        private NotifyGetAcknowledgedMessageResponseEvent xe;
        private NotifyGetSendAckReportResponseEvent xf;
        private NotifyGetReceiveAckReportResponseEvent xg;
        private NotifyGetProfileLevelsAndPointsDataResponseEvent xh;
        private NotifygetMLinkResponseEvent xi;
        private NotifyGetTeamMemberListResponseEvent xj;
        private NotifyGetConversationDataResponseEvent xk;
        private NotifyGetConversationMessagesResponseEvent xl;
        private NotifySendFenroDorInvitationResponseEvent xm;
        private NotifyShareFileResponseEvent xn;
        private NotifyShareFile1ResponseEvent xo;
        private NotifyMakePublicResponseEvent xp;
        private NotifyLogoutResponseEvent xq;
        private NotifyGetDomainInformationResponseEvent xr;
        private NotifySearchColleaguesListRichTextBoxResponseEvent xs;
        private NotifyReLoginResponseEvent xt;
        private NotifyForgotPasswordResponseEvent xu;
        private NotifyDocumentInfoResponseEvent xv;
        private NotifyPushOnDesktopFeedResponseEvent xw;
        private NotifyMarkFolderSynchedResponseEvent xx;
        private NotifyPendingSyncFoldersResponseEvent xy;
        private NotifyHashTagResponseEvent xz;
        private NotifySpecialFeedListResponseEvent ya;
        private NotifyMarkEverythingAsReadResponseEvent yb;
        #endregion
        #endregion

        public FenroDorJsonConnector(string pstrServerURL)
        {
            serverError = string.Empty;
            string lstrServerUrl = pstrServerURL;
            bool lblnIsProtocolFound = true;

            if (!(lstrServerUrl.ToLower().StartsWith("http://")))
            {
                if (!(lstrServerUrl.ToLower().StartsWith("https://")))
                {
                    lblnIsProtocolFound = false;
                }
            }
            else
            {
                lblnIsProtocolFound = true;
                if (lstrServerUrl.ToLower().StartsWith("http://")) 
                    lstrServerUrl = lstrServerUrl.Replace("http://", "https://");
            }

            if (!(lblnIsProtocolFound))
            {
                // When no scheme is found the original argument is prefixed, which gives the same
                // result as prefixing lstrServerUrl because nothing has changed it yet.
                lstrServerUrl = "https://" + pstrServerURL;
            }

            this.mstrServerURL = lstrServerUrl;
            // Every SoldaFenWrapper.GetInstance call in this class passes this flag, and it stays
            // false unless it is changed elsewhere.
            mblnIsTimerRequest = false;

            try
            {
                // These flags are static and shared with SoldaFenWrapper. If the network check
                // throws, all three are set to false, so the wrapper starts in offline mode.
                FenroDorJsonConnector.mblnIsNetWorkConnected = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                SoldaFenWrapper.mblnIsNetWorkConnected = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                SoldaFenWrapper.mblnIsOnlineMode = true;
            }
            catch (Exception ex)
            {
                FenroDorJsonConnector.mblnIsNetWorkConnected = false;
                SoldaFenWrapper.mblnIsNetWorkConnected = false;
                SoldaFenWrapper.mblnIsOnlineMode = false;
            }
        }

        /// <summary>
        /// Sends an empty POST to the server's post_login endpoint and returns the raw reply. On
        /// any exception it logs and returns an empty string.
        /// </summary>
        public string GetServerResponseForAuthenticate(string pstrServerURL)
        {
            string lstrResponse = string.Empty;
            string lstrLoginResponse = string.Empty;

            try
            {
                // Uses a new wrapper rather than GetInstance. Only the URL is trimmed before
                // "/api/post_login.json" is appended; the base URL argument is passed untrimmed.
                SoldaFenWrapper lobjRequestWrapper = new SoldaFenWrapper(false, pstrServerURL, pstrServerURL.Trim() + "/api/post_login.json");
                lstrResponse = lobjRequestWrapper.GetResponse(POST_METHOD, string.Empty, out serverError, false);
                return lstrResponse;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Helper.cs -  GetServerResponseForAuthenticate " + ex.Message, LoggingLevel.Level1, null, true);
            }
            return lstrResponse;
        }

        /// <summary>
        /// To Authenticate mango user and sets cookie details.
        /// </summary>
        /// <param name="pstrRequestURL">URL for Authentication</param>
        /// <param name="pstrUserName">User Name</param>
        /// <param name="pstrPassword">Password</param>
        /// <param name="screenName">it specifies which screen the request is coming from...</param>
        /// <param name="praiseInvalidSessionEvent"> raises invalid session event when users session becomes invalid</param>
        /// <returns></returns>
        public string Authenticate(string pstrRequestURL, string pstrUserName, string pstrPassword,string screenName, bool praiseInvalidSessionEvent, object requestObject,bool isRetry=false)
        {
            // The old cookie and session id are cleared before the login is sent. OnReLoggedIn
            // depends on this: a non-empty Constants.COOKIE afterwards means the login reply set a
            // new one.
            Constants.COOKIE = string.Empty;
            Constants.SESSION_ID = string.Empty;
            string pstrRequestData;
            string lstrResponse = string.Empty;
            string lstrSubscribeResponse = string.Empty;

            try
            {
                    // The password is sent as the Base64 form of its UTF-8 bytes, and the user
                    // name goes through ToJsonString so quotes and backslashes are escaped.
                    // Example: a password "ab" goes out as "YWI=".
                    pstrRequestData = "{\"ms_request\":{\"user\":{\"api_key\":\"YOUR_API_KEY\",\"password\":\"" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(pstrPassword)) + "\",\"current_version\":\"" + Constants.APPLICATION_VERSION + "\",\"username\":" + ToJsonString(pstrUserName) + "}}}";

                    SoldaFenWrapper lobjRequestWrapper = SoldaFenWrapper.GetInstance(this, this.mblnIsTimerRequest, this.mstrServerURL, pstrRequestURL);
                    lobjRequestWrapper.userID = pstrUserName;
                    lobjRequestWrapper.password = pstrPassword;
                    lobjRequestWrapper.mstrFormName = FormName;//FrmQueue or FrmNonQueue
                    TransactionType transactionType = TransactionType.ETransLogin;
                    // Only the exact, case-sensitive screen name "ReLogin" selects the relogin
                    // transaction; every other value is sent as an ordinary login.
                    if (screenName.Equals("ReLogin"))
                    {
                        transactionType = TransactionType.ETransReLogin;
                    }
                    // OnReLoggedIn later reads an updateUI flag from the request data; when it is
                    // true, it resets the retry counter and raises the invalid-session event.
                    lobjRequestWrapper.updateUI = praiseInvalidSessionEvent;//to check wether to reauthenticate or not,when the actual request is resent.
                    // The request that met the expired session rides along with the login so that
                    // OnReLoggedIn can put it back on the queue. A null requestObject leaves the
                    // wrapper's associateObject untouched.
                    if (requestObject != null)
                    {
                        lobjRequestWrapper.associateObject = requestObject;
                    }
                    lobjRequestWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequestData, serverError, transactionType, isRetry);
            }
            catch (Exception ex)
            {
                return string.Empty;
            }

            // lstrResponse is never assigned, so the method returns an empty string both on
            // success and on failure; the server reply is handled through the queued transaction.
            return lstrResponse;

        }

        /// <summary>
        /// To Authenticate Mango user if he is already loggedin to google and we are able to get cookie details directly.
        /// </summary>
        /// <param name="pstrRequestURL">URL for Authentication</param>
        /// <returns></returns>
        public string AuthenticateUsingCookie(string pstrRequestURL,bool isRetry=false)
        {
            string pstrRequestData;
            string lstrResponse = string.Empty;
            string lstrSubscribeResponse = string.Empty;

            try
            {
                // Sends empty user name and password fields, so the login relies on a cookie
                // already held by the wrapper. The last argument to GetResponseUsingQueue is fixed
                // at true.
                pstrRequestData = "{\"ms_request\":{\"user\":{\"api_key\":\"YOUR_API_KEY\",\"password\":\"" + string.Empty + "\",\"current_version\":\"" + Constants.APPLICATION_VERSION + "\",\"username\":\"" + string.Empty + "\"}}}";

                SoldaFenWrapper lobjRequestWrapper = SoldaFenWrapper.GetInstance(this, this.mblnIsTimerRequest, this.mstrServerURL, pstrRequestURL);
                lobjRequestWrapper.mstrFormName = FormName;//FrmQueue or FrmNonQueue
                TransactionType transactionType = TransactionType.ETransGoogleLogin;
                lobjRequestWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequestData, serverError, transactionType, true);
            }
            catch (Exception ex)
            {
                return string.Empty;
            }

            return lstrResponse;
        }

        /// <summary>
        /// return datatable for login and 
        /// </summary>
        /// <returns></returns>
        public DataTable GetLoginDetails(string pstrUserJSON)
        {
            // Returns the single table chosen by GetDataFromJSON, or null if parsing throws or the
            // reply has no usable content.
            DataTable ldtUser = new DataTable();
            try
            {
                ldtUser = GetDataFromJSON(pstrUserJSON);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("JSONConnector.cs -  GetLoginDetails " + ex.Message, LoggingLevel.Level1, null, true);
                ldtUser = null;
            }

            return ldtUser;
        }
        #region GoogleAuth ReAuthenticate when Response came as 401 Invalid session



        /// <summary>
        /// to reauthenticate when session becomes invalid
        /// raises the google session event for google accounts, otherwise
        /// authenticates the user with saved credentials.
        /// </summary>
        /// <param name="requestObject"></param>
        /// <param name="raiseInvalidSessionEvent"></param>
        /// <returns></returns>
        public string ReAuthenticate(SoldaFen requestObject = null, bool raiseInvalidSessionEvent = false)
        {                 

            Helper.WriteToLogFile("Inside ReAuthenticate()----1::" + Constants.isInReauthenticationProcess, LoggingLevel.Level4);

            // Returns at once while a relogin is already running or when loggedInState is 0, so
            // two 401 replies that arrive together start only one relogin.
            if (Constants.isInReauthenticationProcess || Constants.loggedInState == 0)
                return string.Empty;

            Helper.WriteToLogFile("Inside ReAuthenticate()----2", LoggingLevel.Level4);
            // The flag is set before any early return below; the retry-limit branch clears it
            // again.
            Constants.isInReauthenticationProcess = true;
            Constants.COOKIE = string.Empty;
            Constants.SESSION_ID = string.Empty;
            string responseAuthenticationhandler = string.Empty;
            // The counter caps automatic relogins. If it stands at 1, as OnReLoggedIn leaves it,
            // the next two calls go ahead (2 and 3), and the third one after that reaches 4,
            // clears the session and stops. It then stays at 4, so every later call also stops
            // until the counter is reset.
            loginRequestRetryCounter = loginRequestRetryCounter + 1;
            if (loginRequestRetryCounter >= 4)
            {
                Helper.WriteToLogFile("Inside ReAuthenticate() loginRequestRetryCounter >= 4----", LoggingLevel.Level4);
                loginRequestRetryCounter = 4;
                Constants.COOKIE = string.Empty;
                Constants.SESSION_ID = string.Empty;
                Constants.isInReauthenticationProcess = false;
                return responseAuthenticationhandler;
            }
            try
            {
                // Credentials come from the saved account document. If the document is null,
                // nothing is sent and the method returns an empty string.
                AccountConfiguration configuration = new AccountConfiguration(false);
                if (configuration != null)
                {
                    AccountDocument document = configuration.GetDocumentDetails();
                    if (document != null)
                    {
                        // Accounts whose authentication key contains "GoogleAPI" cannot be logged
                        // in again with a password, so the Google session event is raised and no
                        // login request is sent.
                        if (document.pstrAuthenticationKey.Contains("GoogleAPI"))
                        {
                            Helper.WriteToLogFile("Inside ReAuthenticate() Calling  RaiseInvalidGoogleSessionEvent----", LoggingLevel.Level4);                            
                            InvalidSessionHandler.RaiseInvalidGoogleSessionEvent();
                        }
                        else
                        {
                            Helper.WriteToLogFile("Inside ReAuthenticate() Calling  Authenticate----", LoggingLevel.Level4);
                            // Subscribing here, before Authenticate, makes sure the handler is
                            // attached when the ETransReLogin reply arrives; OnReLoggedIn removes
                            // it from the connector that sent the request.
                            this.ReLoginResponseEvent += new NotifyReLoginResponseEvent(OnReLoggedIn);
                            Authenticate(document.pstrURL + "/api/login.json", document.pstrUserID, document.pstrPassword, "ReLogin", raiseInvalidSessionEvent, requestObject,false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReAuthenticate--- Ex_::" + ex.Message, LoggingLevel.Level1, null, true);
            }

            return responseAuthenticationhandler;
        }

        /// <summary>
        /// will be called after reauthentication request is done. parse the cookie from response and save it in Constants.
        /// </summary>
        /// <param name="sender"></param>
        public void OnReLoggedIn(object sender)
        {
            Helper.WriteToLogFile("Inside OnReLoggedIn()----", LoggingLevel.Level1);
            // sender is the SoldaFen from the relogin queue. Its connector is the one that
            // subscribed, so the handler is detached there, which keeps one relogin from firing it
            // twice.
            SoldaFen requestObjectToBeResent = (SoldaFen)sender;
            requestObjectToBeResent.mobjConnector.ReLoginResponseEvent -= new NotifyReLoginResponseEvent(OnReLoggedIn);

            // The cookie is read before the reply is examined. Because Authenticate cleared
            // Constants.COOKIE before sending, it is non-empty only if the login reply set it
            // again.
            string cookie = Constants.COOKIE;
            bool updateUI = requestObjectToBeResent.requestData.updateUI;
            SoldaFen associateObject = null;
            DataSet lds = null;
            // A reply of "Login Failed", compared case-insensitively after trimming, skips parsing
            // and leads to the branch that clears the session.
            if (requestObjectToBeResent.requestData.strResponse.Trim().ToLower() != "Login Failed".ToLower())
            {
                try
                {
                    // Parse errors are only logged, so lds may still be null or lack the user
                    // table when the cookie branch below reads it.
                    lds = requestObjectToBeResent.mobjConnector.GetDataSetFromJSON(requestObjectToBeResent.requestData.strResponse);
                    if (lds != null && (lds.Tables.Contains("error")))
                    {
                        DataTable ldtTempError = lds.Tables["error"];
                        string strErrorCode = string.Empty;
                        // Only an error table that has an error_code column counts as a failed
                        // login. In that case serverError keeps the raw reply, the request data is
                        // released, the invalid-credentials event is raised, and the method
                        // returns before any resend or UI update.
                        if (ldtTempError.Columns.Contains("error_code"))
                        {
                            try
                            {
                                if (ldtTempError.Rows.Count > 0)
                                {
                                    strErrorCode = ldtTempError.Rows[0]["error_code"].ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("Inside OnReLoggedIn() error ", LoggingLevel.Level4);
                            }
                            serverError = requestObjectToBeResent.requestData.strResponse;
                            requestObjectToBeResent.nullifySoldaFenDataObject(requestObjectToBeResent);
                            InvalidSessionHandler.RaiseInvalidUsernamePasswordEvent();
                            GoogleAnalyticsLogger.LogEvent("Account Management", "Auto Login", "Failed : " + strErrorCode);
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("Inside OnReLoggedIn() error -- 1 - Ex_" + ex.Message, LoggingLevel.Level4);
                }

                // associateObject is the request saved by Authenticate; it is what gets resent
                // below.
                if (requestObjectToBeResent.requestData.associateObject != null)
                {
                    associateObject = (SoldaFen)requestObjectToBeResent.requestData.associateObject;
                }
            }
            else
            {
                Constants.COOKIE = string.Empty;
                Constants.SESSION_ID = string.Empty;
                cookie = string.Empty;
            }

            // A non-empty cookie means the relogin worked: the push URLs are read from the user
            // table, the cookie and session id are saved, and the waiting request is resent.
            if (cookie != string.Empty)
            {

                DataTable dt = new DataTable();
                // Assumes the login reply produced a "user" table with at least one row; the two
                // push URLs are read from its first row and stay empty when their columns are
                // missing.
                dt = lds.Tables["user"];
                string pushUrl = string.Empty;
                string pushSecondaryUrl = string.Empty;
                string type = string.Empty;
                if (dt.Columns.Contains("push_url"))
                {
                    pushUrl = dt.Rows[0]["push_url"].ToString();
                }
                if (dt.Columns.Contains("push_secondary_url"))
                {
                    pushSecondaryUrl = dt.Rows[0]["push_secondary_url"].ToString();
                }
                Helper.WriteToLogFile("Inside ReAuthenticate---new cookie received", LoggingLevel.Level4);
                Constants.COOKIE = cookie;
                // The session id is the text between the first and second '=' of the cookie.
                // Example: "sid=abc123" gives "abc123". A cookie without '=' makes the index
                // throw.
                Constants.SESSION_ID = cookie.Split(new char[] { '=' })[1];
                Constants.LAST_LOGIN_REQUEST_TIME = DateTime.Now;

                //Update Cookie information in the account configuration.
                AccountConfiguration configuration = new AccountConfiguration(false);

                // The saved account is written back with every field kept, except the cookie, the
                // session id, the push URL and the secondary push URL, which take the new values.
                AccountDocument adObject = configuration.GetDocumentDetails();
                if (adObject != null)
                {
                    configuration.Add(adObject.pstrName, adObject.pstrURL, adObject.pstrUserID, adObject.pstrPassword, adObject.pstrDomain, adObject.pstrAuthenticationKey, adObject.pintRank, adObject.pblnStatus, adObject.pblnisAD, adObject.pblnIsInviteSetting, adObject.pblnemployeeInvitFlag, adObject.pblnemployeeModeratorFlag, Constants.COOKIE, adObject.pblnisFenroDorite, adObject.puserPhoto, adObject.pUserName, adObject.pUserPrimaryID, Constants.SESSION_ID, pushUrl, adObject.EmailID, adObject.userType, adObject.domain_email_name, adObject.domain_plan, adObject.domainenable_sync, adObject.has_default_photo, adObject.userenable_sync, pushSecondaryUrl, adObject.lastSuccessPushURL, adObject.ISPremiumAccount, adObject.pstrUsersDomainURLS, adObject.domain_setting_delete_chat, adObject.domain_setting_delete_team,adObject.domain_enable_messages, adObject.domain_enable_poll, adObject.domain_enable_question,adObject.enable_status_update,adObject.profile_label_singular,adObject.profile_label_plural, adObject.msg_settings,adObject.huddle_enabled,adObject.storage_location,adObject.user_logged_into_box);
                }


                    // A failed request to the conversations endpoint also raises the inbox tab's
                    // session event, so the inbox can reload as well as the request being resent.
                    if (associateObject != null && associateObject.RequestURL.Contains("/api/conversations.json"))
                    {
                        InvalidSessionHandler.RaiseInvalidSessionEventInboxTab();

                    }

                    // The queued request that met the expired session goes back on the queue with
                    // the new cookie. It is marked as a retry, so a second 401 does not relogin again.
                    if (associateObject != null && associateObject.requestData != null)
                    {
                        ResendAfterReLogin(associateObject);
                    }


            }
            else if (Constants.isInReauthenticationProcess)
            {
                // Reached when the relogin gave no cookie. Clearing the flag here lets a later 401
                // start ReAuthenticate again.
                Helper.WriteToLogFile("Setting isInReauthenticationProcess=false----2", LoggingLevel.Level4);
                Constants.isInReauthenticationProcess = false;
            }

            if (updateUI)
            {
                Helper.WriteToLogFile("Inside ReAuthenticate---raising startPushChannelAfterReAuthenticate::", LoggingLevel.Level1);
                // Setting the counter to 1 after a relogin with UI update gives two more automatic
                // relogins before the cap in ReAuthenticate is reached.
                loginRequestRetryCounter = 1;
                startPushChannelAfterReAuthenticate();
            }
            // Runs on every path except the failed-credentials return above, which has already
            // released the request data.
            requestObjectToBeResent.nullifySoldaFenDataObject(requestObjectToBeResent);
        }



        /// <summary>
        /// Puts a request back on the background queue of the wrapper for that request's own
        /// connector and URL, with the timer flag false, and then starts the worker.
        /// </summary>
        internal static void ResendAfterReLogin(SoldaFen request)
        {
            SoldaFenWrapper wrapper = SoldaFenWrapper.GetInstance(request.mobjConnector, false, request.mobjConnector.mstrServerURL, request.RequestURL);
            // The queue is shared with the background worker, so the Enqueue is done under a lock
            // on the queue itself.
            lock (wrapper.backgroundQueue)
            {
                wrapper.backgroundQueue.Enqueue(request);
            }
            wrapper.RunBackgroundWorker();
        }

        private void startPushChannelAfterReAuthenticate()
        {
            // Raises the general invalid-session event once a relogin has finished and asked for a
            // UI update.
            InvalidSessionHandler.RaiseInvalidSessionEvent();
        }




        #endregion
        
        /// <summary>
        /// It will return a DataTable from JSON string. Assumed that there will be only one table in Dataset, otherwise it will flatten
        /// the tables.
        /// </summary>
        /// <param name="pstrJSON">JSON string</param>
        /// <returns>Data table</returns>
        public DataTable GetDataFromJSON(string pstrJSON)
        {
            return GetDataFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// Returns one table from the reply: the second table (index 1) when there are two or more,
        /// the only table when there is one, and null when GetXMLFromJSON gives null or no table
        /// can be inferred.
        /// </summary>
        public static DataTable GetDataFromJSON(string pstrJSON, string pstrRootElement)
        {
            DataTable ldtResult = null;

            DataSet lds = new DataSet();

            XmlDocument xl = GetXMLFromJSON(pstrJSON, pstrRootElement);

            if (xl == null)
            {
                return ldtResult;
            }

            lds.ReadXml(GetXmlString(xl));

            if (lds.Tables.Count > 1)
            {
                ldtResult = lds.Tables[1];
            }
            else if(lds.Tables.Count > 0)
            {
                ldtResult = lds.Tables[0];
            }

            return ldtResult;
        }

        /// <summary>
        /// This returns whole data set from json
        /// </summary>
        /// <param name="pstrJSON">JSON string</param>
        /// <returns>data set containing all relative tables</returns>
        public DataSet GetDataSetFromJSON(string pstrJSON)
        {
            return GetDataSetFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// This returns whole data set from json
        /// </summary>
        /// <param name="pstrJSON">JSON string</param>
        /// <returns>data set containing all relative tables</returns>
        public static DataSet GetDataSetFromJSON(string pstrJSON, string pstrRootElement)
        {
            // Unlike GetDataFromJSON, this never returns null: replies that GetXMLFromJSON turns
            // away give an empty DataSet.
            DataSet lds = new DataSet();

            XmlDocument xl = GetXMLFromJSON(pstrJSON, pstrRootElement);

            if (xl == null)
            {
                return lds;
            }

            lds.ReadXml(GetXmlString(xl));

            return lds;
        }

        public XmlDocument GetXMLFromJSON(string pstrJSON)
        {
            return GetXMLFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// Converts a JSON reply into an XmlDocument, or returns null when the reply carries no
        /// data: the empty-folder reply, "OK", "ERROR", a single-table reply whose total_count is
        /// "0", or any JSON that fails to convert.
        /// </summary>
        public static XmlDocument GetXMLFromJSON(string pstrJSON, string pstrRootElement)
        {
            XmlDocument x = new XmlDocument();
            DataSet lds = new DataSet();
            DataTable ldt = null;

            try
            {
                // The empty-folder test upper-cases and trims the reply, and the Replace leaves
                // the constant unchanged because it holds no backslash. The "OK" and "ERROR" tests
                // are case-insensitive but are not trimmed.
                if (pstrJSON.Trim().ToUpper() == (EMPTY_FOLDER_JSON.Replace("\\", "")) || pstrJSON.ToUpper() == "OK" || pstrJSON.ToUpper() == ("Error".ToUpper()))
                {
                    return null;
                }

                // With an empty root element name, Newtonsoft uses the JSON's own top-level
                // property as the XML root.
                x = JsonConvert.DeserializeXmlNode(pstrJSON, pstrRootElement);
                

                if (x == null)
                {
                    return null;
                }

                // The document is loaded into a scratch DataSet only to check total_count; this
                // check applies only when exactly one table is inferred and it is named
                // ms_response.
                lds.ReadXml(GetXmlString(x));


                if(lds != null && lds.Tables.Count == 1)
                {
                    ldt = lds.Tables["ms_response"];
                    if(ldt != null && ldt.Rows.Count > 0 && ldt.Columns.Contains("total_count") && ldt.Rows[0]["total_count"].ToString().Trim() == "0")
                    {
                        return null;
                    }
                } 
            }
            catch (Exception  ex)
            {

                // The full JSON text is written to the log, so large replies produce long log
                // lines; any exception is turned into a null return.
                Helper.WriteToLogFile("GetXMLFromJSON - ex__" + ex.Message+"::" + pstrJSON.ToString() ,LoggingLevel.Level1, null, true);
                return null;

            }

            return x;
        }

        private static string ToJsonString(string value)
        {
            // Produces a complete double-quoted JSON string literal with escaping. A null value
            // becomes "" instead of the JSON null.
            return JsonConvert.ToString(value ?? string.Empty);
        }

        /// <summary>
        /// Writes the XML document as indented text into memory and returns a reader over that
        /// text, which DataSet.ReadXml can consume.
        /// </summary>
        public static StringReader GetXmlString(XmlDocument xmlDoc)
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);
            xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
            xmlDoc.WriteTo(xmlTextWriter);
            StringReader stringRead = new StringReader(stringWriter.ToString());
            return stringRead;
        }


        /// <summary>
        /// To get list of members data with their status
        /// </summary>
        /// <returns>MemberArray</returns>
        public string GetMembersData(string conversationID, string type, string subType)
        {
            // The sub type picks the members endpoint: "G" for groups, "D" for departments, "O"
            // for opportunities, "U" and "NA" for projects, and "ADHOC" or any other value for
            // conversations. The id is inserted without URL-encoding.
            string lstrRequestURL = mstrServerURL;
            switch (subType)
            {
                case "G":
                    lstrRequestURL += string.Format("/api/groups/{0}/members.json", conversationID);
                    break;

                case "D":
                    lstrRequestURL += string.Format("/api/departments/members.json?department_id={0}", conversationID);
                    break;

                case "O":
                    lstrRequestURL += string.Format("/api/opportunities/members.json?opportunity_id={0}", conversationID);
                    break;

                case "U":
                case "NA":
                    lstrRequestURL += string.Format("/api/projects/{0}/members.json", conversationID);
                    break;
                case "ADHOC":
                    lstrRequestURL += string.Format("/api/conversations/{0}/members.json", conversationID);
                    break;
                default:
                    lstrRequestURL += string.Format("/api/conversations/{0}/members.json", conversationID);
                    break;

            }
            SoldaFenWrapper lobjRequestWrapper = SoldaFenWrapper.GetInstance(this, this.mblnIsTimerRequest, this.mstrServerURL, lstrRequestURL);
            // A synchronous GET; the reply is returned as it is, and any error text lands in
            // serverError.
            string lstrResponse = lobjRequestWrapper.GetResponse(GET_METHOD, string.Empty,out serverError,false);
            return lstrResponse;
        }



        /// <summary>
        /// To get conversation data for a chat
        /// </summary>
        /// <param name="chatID">request data for the chat</param>
        /// <returns>response string</returns>
        public string GetConversationData(string chatID)
        {
            string lstrRequestURL = this.mstrServerURL + "/api/chats.json";
            SoldaFenWrapper lobjRequestWrapper = SoldaFenWrapper.GetInstance(this, this.mblnIsTimerRequest, this.mstrServerURL, lstrRequestURL);
            // The chatID argument is sent as the POST body itself, so callers pass a complete
            // request text rather than a bare id.
            string lstrResponse = lobjRequestWrapper.GetResponse(POST_METHOD, chatID,out serverError,false);
            return lstrResponse;
        }

        /// <summary>
        /// To get messages 
        /// </summary>
        /// <returns>GetConversationMessages</returns>
        public string GetConversationMessages(string conversationID, int offSet, string createdAt)
        {
            // The page size is sent as a negative limit and is doubled when a created_at anchor is
            // given. Example: offSet 20 gives limit=-20 without createdAt, or limit=-40 with
            // createdAt "X", followed by "&created_at=X&show_curr=N". A null createdAt takes the
            // doubled path and adds an empty created_at.
            if (createdAt == string.Empty || createdAt == "")
                offSet = offSet * (-1);
            else
                offSet = offSet * (-2);
            string lstrRequestURL = mstrServerURL + string.Format("/api/chats/get_history.json?conversation_id={0}&limit={1}", conversationID, offSet.ToString());

            if (createdAt != string.Empty)
            {
                lstrRequestURL += string.Format("&created_at={0}&show_curr=N", createdAt);
            }

            SoldaFenWrapper lobjRequestWrapper = SoldaFenWrapper.GetInstance(this, this.mblnIsTimerRequest, this.mstrServerURL, lstrRequestURL);
            string lstrResponse = lobjRequestWrapper.GetResponse(GET_METHOD, string.Empty,out serverError,false);
            return lstrResponse;
        }



        /// <summary>
        /// To send invitations by e-mail
        /// </summary>
        /// <param name="pstrRequestURL">URL for the invitation</param>
        /// <param name="pstrEmailIDs">E-mail IDs</param>
        /// <param name="pstrMessage">Personal note</param>
        /// <returns></returns>
        public string sendFenroDorInvitation(string pstrRequestURL, string pstrEmailIDs, string pstrMessage, bool isRetry=false)
        {
            string pstrRequestData;
            string lstrResponse = string.Empty;
            string lstrSubscribeResponse = string.Empty;

            try
            {
                // The note has its line breaks normalised, its quotes turned into the HTML entity
                // &#34;, and is then percent-encoded, so it can sit inside the JSON quotes.
                // pstrEmailIDs must already be a JSON array body of quoted IDs.
                pstrMessage = pstrMessage.Replace("\r\n", "\n");
                pstrMessage = pstrMessage.Replace("\"", "&#34;");
                pstrMessage = Uri.EscapeDataString(pstrMessage);
                pstrRequestData = "{\"ms_request\":{\"user\":{\"personal_note\":\"" + pstrMessage + "\",\"email\":{\"ids\":[" + pstrEmailIDs + "]}}}}";

                SoldaFenWrapper lobjRequestWrapper = SoldaFenWrapper.GetInstance(this, this.mblnIsTimerRequest, this.mstrServerURL, pstrRequestURL);
                lobjRequestWrapper.mstrFormName = FormName;//FrmQueue or FrmNonQueue
                // The email id list is also stored as the wrapper's offset value, so it travels
                // with the queued invitation request.
                lobjRequestWrapper.strOffsetValue = pstrEmailIDs;
                lobjRequestWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequestData, serverError, TransactionType.ETransInviteResponse, false);

                // Returns an empty string whether the request was queued or an exception was
                // caught; the reply is handled through ETransInviteResponse.
                return lstrResponse;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }

        }

        public string sendShareFile(string pstrRequestURL, string pstrUserIds, string attachementsiDs, string roleId, string TeamorGroupIds, string pstrMessage)
        {
            string pstrRequestData = string.Empty;
            string lstrResponse = string.Empty;
            string lstrSubscribeResponse = string.Empty;

            try
            {
                // Quotes are replaced with the &#34; entity before the text is JSON-escaped by
                // ToJsonString, so the server receives entities rather than escaped quotes.
                pstrMessage = pstrMessage.Replace("\"", "&#34;");
                pstrMessage = pstrMessage.Replace("\r\n", "\n");
                // The body depends on which lists are non-empty: both, users only, or teams only.
                // When both are empty, pstrRequestData stays empty and an empty body is still
                // queued.
                if (pstrUserIds != string.Empty && TeamorGroupIds != string.Empty)
                { 
                    // roleId is inserted unquoted, so it must already be a valid JSON value such
                    // as a number; the other values are quoted by ToJsonString.
                    pstrRequestData = "{\"ms_request\":{\"file_id\":" + ToJsonString(attachementsiDs) + ",\"conv_ids\":" + ToJsonString(TeamorGroupIds) + ",\"message\":" + ToJsonString(pstrMessage) + ",\"role_id\":" + roleId + ",\"user_ids\":" + ToJsonString(pstrUserIds) + "}}"; 
                }
                else if (pstrUserIds != string.Empty)
                {
                    pstrRequestData = "{\"ms_request\":{\"file_id\":" + ToJsonString(attachementsiDs) + ",\"message\":" + ToJsonString(pstrMessage) + ",\"role_id\":" + roleId + ",\"user_ids\":" + ToJsonString(pstrUserIds) + "}}";
                }
                else if (TeamorGroupIds != string.Empty)
                {

                    pstrRequestData = "{\"ms_request\":{\"file_id\":" + ToJsonString(attachementsiDs) + ",\"conv_ids\":" + ToJsonString(TeamorGroupIds) + ",\"message\":" + ToJsonString(pstrMessage) + ",\"role_id\":" + roleId + "}}"; 
                }


                SoldaFenWrapper lobjRequestWrapper = SoldaFenWrapper.GetInstance(this, this.mblnIsTimerRequest, this.mstrServerURL, pstrRequestURL);
                lobjRequestWrapper.mstrFormName = FormName;//FrmQueue or FrmNonQueue
                lobjRequestWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequestData, serverError, TransactionType.ETransShareFileResponse, false);

            }
            catch (Exception ex)
            {
                return string.Empty;
            }

            return lstrResponse;

        }

        //Make it Public API Integration
        public string MakePublicService(string pstrRequestURL, string attachementsiDs, bool Is_download, bool RegenPublicLink)
        {
            string pstrRequestData = string.Empty;
            string lstrResponse = string.Empty;
            string lstrSubscribeResponse = string.Empty;

            try
            {
                // The booleans are lower-cased into the JSON literals true and false; the file ids
                // are sent as a single quoted string.
                pstrRequestData = "{\"ms_request\":{\"is_download\":" + Is_download.ToString().ToLower() + ",\"file_ids\":" + ToJsonString(attachementsiDs) + ",\"regen\":" + RegenPublicLink.ToString().ToLower() + "}}";
                                   SoldaFenWrapper lobjRequestWrapper = SoldaFenWrapper.GetInstance(this, this.mblnIsTimerRequest, this.mstrServerURL, pstrRequestURL);
                lobjRequestWrapper.mstrFormName = FormName;//FrmQueue or FrmNonQueue
                lobjRequestWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequestData, serverError, TransactionType.ETransMakePublic, false);
            }
            catch (Exception ex)
            {
                return string.Empty;
            }

            return lstrResponse;

        }

        /// <summary>
        /// This overload posts to the secure-share endpoint given by the caller. pstrUserIds and
        /// TeamorGroupIds go in verbatim, as the quoted lists ShareFileWindow gives ("\"12,34\"");
        /// an empty list goes out as "". roleId is quoted here, unlike in the other overload.
        /// </summary>
        public string sendShareFile(string pstrRequestURL, string pstrUserIds, string roleId, string TeamorGroupIds, string pstrMessage)
        {
            //for secure_share private
            string pstrRequestData;
            string lstrResponse = string.Empty;
            string lstrSubscribeResponse = string.Empty;

            try
            {
                pstrMessage = pstrMessage.Replace("\"", "&#34;");
                pstrMessage = pstrMessage.Replace("\r\n", "\n");
                //secureshare post
                pstrRequestData = "{\"ms_request\":{\"user_ids\":" + (pstrUserIds == string.Empty ? "\"\"" : pstrUserIds) + ",\"role_id\":" + ToJsonString(roleId) + ",\"conv_ids\":" + (TeamorGroupIds == string.Empty ? "\"\"" : TeamorGroupIds) + ",\"message\":" + ToJsonString(pstrMessage) + "}}";
                                   
                SoldaFenWrapper lobjRequestWrapper = SoldaFenWrapper.GetInstance(this, this.mblnIsTimerRequest, this.mstrServerURL, pstrRequestURL);
                lobjRequestWrapper.mstrFormName = FormName;//FrmQueue or FrmNonQueue
             // Queued as ETransShareFile1Response, separate from the other overload's
             // ETransShareFileResponse, so the two replies are handled apart; the method itself
             // returns an empty string.
             lobjRequestWrapper.GetResponseUsingQueue(POST_METHOD, pstrRequestData, serverError, TransactionType.ETransShareFile1Response, false);

            }
            catch (Exception)
            {
                return string.Empty;
            }

            return lstrResponse;

        }
    }
}
