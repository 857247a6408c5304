/*
 * Runs the sign-in screen. It checks the form, starts the login request on a worker thread, and
 * turns the server's reply into shared application state. Password sign-in goes btnLogin_Click,
 * then doLogin, then OnLoggedIn. Google or SSO sign-in goes LoginWithGoogleAuthentication, then
 * doLoginWithGoogleAPI, then OnGoogleAuthLoggedIn. Each response handler unsubscribes itself from
 * its connector. A successful reply fills MainFrameControl.CurrentSite, several Constants and
 * DocUserConfig.document, saves the account, may open the push channel and switches the UI.
 * MainFrameControl must be assigned before any of this runs, because nearly every step goes
 * through it.
 */
using CefSharp.Wpf;
using FenroDorCommons.Interfaces;
using FenroDorCommons.Model;
using DrareTo;
using GalaSoft.MvvmLight.Messaging;
using Unity;
using SeldaTra;
using Microsoft.Win32;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.NetworkInformation;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_LoginScreen.xaml
    /// </summary>
    public partial class UC_LoginScreen : UserControl
    {
        #region Constructor region

        public UC_LoginScreen()
        {

            InitializeComponent();
            refreshResourceBundleUI();
            // The sign-up wizard hands its result back here: sign in with it, or come back to
            // this window.
            Messenger.Default.Register<LoginDataModel>(this, CallLogin);
            Messenger.Default.Register<SignupController>(this, SignupModuleExit);
            // The remember-me box starts out mirroring the stored RemenberLoginData flag.
            // UserControl_Loaded reads the same flag to decide whether to focus the login ID box.
            if (DocUserConfig.document.RemenberLoginData)
            {
                chkboxRemember.IsChecked = true;
            }
            else
            {
                chkboxRemember.IsChecked = false;
            }

        }

        //Office Chat function
        private void OfficeChatSettings()
        {
            // Swaps the main login grid for the chat grid. It then hosts a new OC_UC_Login inside
            // gridOC, passing this control to its constructor.
            gridMFW.Visibility = Visibility.Hidden;
            gridOC.Visibility = Visibility.Visible;
            oC_UC_Login = new OC_UC_Login(this);
            gridOC.Children.Add(oC_UC_Login);
        }

        /// <summary>
        /// Holds the chat login control that OfficeChatSettings created last. It stays null until
        /// that method runs.
        /// </summary>
        public OC_UC_Login oC_UC_Login;

        /// <summary>
        /// Backing field for MainFrameControl. Nothing in this control assigns it, so the owner has
        /// to set the property first.
        /// </summary>
        private MainFrame mobjMainFrameControl;

        /// <summary>
        /// Drives the "Logging in..." dot animation. btnLogin_Click creates it lazily and reuses
        /// it. LoginWithGoogleAuthentication replaces it with a new timer on every call. Several
        /// error and success paths stop it.
        /// </summary>
        public DispatcherTimer showAnimationTimer;

        /// <summary>
        /// Counts how many times the first-login (change password) branch of OnLoggedIn has run in
        /// this control's lifetime.
        /// </summary>
        private int count;

        /// <summary>
        /// Set to "false" by both login handlers when the server reports user_already_logged_in as
        /// "false". Nothing here sets it to any other value.
        /// </summary>
        public string FirstTimeLogin = string.Empty;

        public string first_time = string.Empty;

        #endregion Constructor region

        #region Public region

        /// <summary>
        /// Matches MainFrame.UpdateLoginUI(string), so that method can be queued on the dispatcher
        /// with the error text as its single argument.
        /// </summary>
        private delegate void DoUpdateUIDelegate1(string errorMessage);

        private delegate void DoWorkDownLoadImage(string pstrURL, Image pimgControl, string pstrFileName);

        /// <summary>
        /// Returns true unless the stored authentication configuration demands a fresh second
        /// factor. It also returns true when MainFrameControl or its configuration table is
        /// missing. On a false result, OnLoggedIn stops the sign-in without touching the account
        /// state.
        /// </summary>
        public bool Verify2Fa(DataTable ldtUserDetails)
        {
            var isUserAuthenticated = true;
            // All four columns must exist before any row value is read. A configuration table from
            // a server that sends fewer columns skips the second-factor check entirely.
            if (MainFrameControl != null && MainFrameControl.AuthenticationConfigurations != null &&
                MainFrameControl.AuthenticationConfigurations.Columns.Contains("domain_plan") &&
                MainFrameControl.AuthenticationConfigurations.Columns.Contains("two_factor_auth") &&
                MainFrameControl.AuthenticationConfigurations.Columns.Contains("auth_still_valid") &&
                MainFrameControl.AuthenticationConfigurations.Columns.Contains("auth_url"))
            {
                var authConfig = MainFrameControl.AuthenticationConfigurations.AsEnumerable().FirstOrDefault();

                // Only the first configuration row counts. The check applies when domain_plan
                // contains "enterprise" (case-sensitive) and two_factor_auth is a non-empty
                // string.
                if (authConfig != null && authConfig.Field<string>("domain_plan").Contains("enterprise") &&
                    !string.IsNullOrEmpty(authConfig.Field<string>("two_factor_auth")))
                {
                    // false.ToString() is "False", so after both sides are uppercased this matches
                    // "false", "False" or "FALSE" in auth_still_valid. Any other value leaves the
                    // user authenticated.
                    if (false.ToString().ToUpper().Equals(authConfig.Field<string>("auth_still_valid").ToUpper()))
                    {
                        isUserAuthenticated = false;
                        if (!string.IsNullOrEmpty(authConfig.Field<string>("auth_url")))
                        {
                            // Invoke is synchronous, so isUserAuthenticated holds the browser
                            // result when the method returns. OnLoggedIn already runs on this
                            // dispatcher, so here the lambda runs inline.
                            MainFrameControl.Dispatcher.Invoke((Action)(() =>
                            {
                                var webBrowserWindow = new MangoWebBrowser(authConfig.Field<string>("auth_url"),
                                    ldtUserDetails.Rows[0]["session_id"].ToString());
                                // The browser window receives the auth URL and the session_id from
                                // the first user row. The dialog is shown only if the window is
                                // not already successful on creation. Either way, its final
                                // IsSuccess becomes the result.
                                if (!webBrowserWindow.IsSuccess)
                                    webBrowserWindow.ShowDialog();

                                isUserAuthenticated = webBrowserWindow.IsSuccess;
                            }));
                        }
                    }
                }
            }

            return isUserAuthenticated;
        }

        /// <summary>
        /// Response handler for a password login started by doLogin. It receives the SoldaFen
        /// request object, which carries the original URL, credentials and raw server response. It
        /// then branches: failure message, redirect to another domain, configuration error, first
        /// login (password change), or full sign-in.
        /// </summary>
        public void OnLoggedIn(object sender)
        {
            // The whole body runs synchronously on the main frame's dispatcher, because it writes
            // to UI controls and to MainFrameControl state directly.
            MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    var requestObject = (SoldaFen)sender;
                    requestObject.mobjConnector.LoginResponseEvent -= OnLoggedIn;
                    // Remove event handler to avoid multiple callbacks

                    string purl = requestObject.requestData.domainURL;
                    // The credentials come back from the request object rather than from the text
                    // boxes, so edits made while the request was in flight do not affect what is
                    // stored.
                    string pusername = requestObject.requestData.userID;
                    string ppassword = requestObject.requestData.password;
                    bool pmsg_settings = false;
                    // Captured once at the start. Every later use in this handler, including the
                    // account record and CurrentSite.Cookies, sees this same value.
                    string lstrCookies = Constants.COOKIE;
                    string puserenable_sync = "N";

                    bool pblnemployeeModeratorFlag = false;
                    string has_default_photo = "false";
                    MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                    var checkRedirectionSetting = false;
                    DataTable ldtUserDetails = new DataTable();
                    var strResponse = requestObject.requestData.strResponse;


              
                    // Comparison is trimmed and case-insensitive, so " login failed " also counts.
                    // The UI update is queued with BeginInvoke rather than run inline.
                    if (strResponse.Trim().ToLower() == "Login Failed".ToLower())
                    {
                        requestObject.mobjConnector.FormName = string.Empty;
                        MainFrameControl.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new DoUpdateUIDelegate1(MainFrameControl.UpdateLoginUI), strResponse);
                    }
                    else
                    {

                        // A redirect reply has the form "Redirect‡<address>". Everything after it
                        // is skipped, and the else branch further down only resets the progress
                        // UI.
                        if (strResponse.StartsWith("Redirect‡"))
                        {
                            checkRedirectionSetting = true;
                            var secondaryDomain = strResponse.Split(new char[] { '‡' })[1].ToString();
                            Uri uri = new Uri(secondaryDomain);
                            secondaryDomain = uri.GetLeftPart(UriPartial.Authority);
                            showAnimationTimer.Stop();
                            txtDomainURL.Text = secondaryDomain;
                            // Writes the new domain into the form and starts a complete new login
                            // round through btnLogin_Click, which validates and posts a fresh
                            // request.
                            btnLogin_Click(null, null);
                        }
                        else
                        {
                            checkRedirectionSetting = false;
                            ldtUserDetails = requestObject.mobjConnector.GetLoginDetails(strResponse);
                        }

                        if (!checkRedirectionSetting)
                        {
                            var employeeInvitationFlag = false;
                            // The configuration block is read from the same JSON response as the
                            // user details.
                            var configurationDataSet = FenroDorJsonConnector.GetDataSetFromJSON(strResponse, "configurations");
                            if (configurationDataSet != null)
                            {
                                // A response carrying both ms_errors and error tables is a
                                // server-side rejection. The first error row's message is shown,
                                // and the flag stays false so nothing else runs.
                                if (configurationDataSet.Tables.Contains("ms_errors") && configurationDataSet.Tables.Contains("error"))
                                {
                                    employeeInvitationFlag = false;
                                    requestObject.mobjConnector.FormName = string.Empty;
                                    var errorMessage = configurationDataSet.Tables["error"].Rows[0]["message"].ToString();
                                    MainFrameControl.UpdateLoginUI(errorMessage);
                                }
                                else
                                {
                                    // Only this branch sets the flag. A null configuration dataset
                                    // therefore also ends the sign-in here, with no UI update from
                                    // this handler.
                                    employeeInvitationFlag = true;
                                    MainFrameControl.AuthenticationConfigurations = configurationDataSet.Tables["configurations"];
                                    if (MainFrameControl.AuthenticationConfigurations != null)
                                    {
                                        if (MainFrameControl.AuthenticationConfigurations != null)
                                        {
                                            var enumerableRows = MainFrameControl.AuthenticationConfigurations.AsEnumerable();
                                            var authenticationConfig = enumerableRows.FirstOrDefault();
                                            if (authenticationConfig != null)
                                            {
                                            // The first configuration row supplies the password
                                            // policy. The values are stored as strings on the user
                                            // document for later password checks.
                                            DocUserConfig.document.MinPasswordLength = authenticationConfig.Field<string>("min_password_length");
                                            DocUserConfig.document.PasswordComplexity = authenticationConfig.Field<string>("password_complexity");
                                            }
                                        }

                                        if (MainFrameControl.AuthenticationConfigurations.Columns.Contains("msg_settings"))
                                        {
                                            // Convert.ToBoolean accepts "True"/"False" strings or
                                            // booleans. This value later goes into the saved
                                            // account and into CurrentSite.msg_settings.
                                            pmsg_settings = Convert.ToBoolean(MainFrameControl.AuthenticationConfigurations.Rows[0]["msg_settings"]);
                                        }
                                    }
                                }
                            }

                            // Verify2Fa is reached only when the configuration was accepted,
                            // because && short-circuits. It may open a modal browser before
                            // returning.
                            if (employeeInvitationFlag == true && Verify2Fa(ldtUserDetails))
                            {
                                // The user table must have a row whose first cell is not "Login
                                // Failed". Otherwise the raw response is shown as the error in the
                                // else branch below.
                                if (ldtUserDetails != null && ldtUserDetails.Rows.Count > 0 && ldtUserDetails.Rows[0][0].ToString() != "Login Failed")
                                {

                                    Thread lthrThread=null;
                                    {
                                     
                                        string strUserID = string.Empty;
                                        
                                        
                                        // The primary user id from the response. It later becomes
                                        // CURRENT_USER_PRIMARY_ID, LOGGED_IN_USER_ID and
                                        // CurrentSite.UserPrimaryID.
                                        strUserID = ldtUserDetails.Rows[0]["id"].ToString();
                                  
                                        try
                                        {
                                            var oldURL = Constants.CURRENT_URL;
                                            oldURL = oldURL.Contains("https://") ? oldURL.Replace("https://", string.Empty) : oldURL;
                                            var currentURL = purl;
                                            currentURL = currentURL.Contains("https://")
                                                ? currentURL.Replace("https://", string.Empty)
                                                : currentURL;
                                            if (!oldURL.Trim().ToLower().Equals(currentURL.Trim().ToLower()) ||
                                                !Constants.CURRENT_USERID.Trim().ToLower().Equals(pusername.Trim().ToLower()))
                                            {
                                                // Sync settings of the previous account are saved
                                                // before the sync flag is reset and
                                                // clearAccountRelatedData unlinks the sync folder.
                                                if (MainFrame.isFenroDorSyncConfigured)
                                                {
                                                    MainFrameControl.saveUserNameAndSyncFlagToDocumentConfig();
                                                }
                                                MainFrame.isFenroDorSyncConfigured = false;
                                                Helper.WriteToLogFile("Calling clearAccountRelatedData-----", LoggingLevel.Error, null, false);
                                                Constants.CURRENT_USER_PRIMARY_ID = strUserID;

                                                Constants.CURRENT_URL = purl;
                                                Constants.CURRENT_USERID = pusername;
                                                Constants.CURRENT_PASSWORD = ppassword;
                                                // The new user's identity is written into Constants
                                                // before the clear runs. After the clear, the stored
                                                // upload location is reset as well.
                                                clearAccountRelatedData();
                                                DocUserConfig.document.uploadLocation = string.Empty;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // If the account switch throws, the sign-out menu
                                            // items are re-enabled, since btnLogin_Click disabled
                                            // them. The login then continues with whatever state
                                            // was reached.
                                            MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                                            MainFrameControl.footerUserControl.mnuSignout.IsEnabled = true;
                                        }


                                        // Read here but used only near the end. A value of "Y" in
                                        // any case sends the user into the change-password flow
                                        // instead of the normal post-login UI.
                                        string firstLogin = ldtUserDetails.Rows[0]["is_first_login"].ToString();
                                        if (ldtUserDetails.Columns.Contains("user_already_logged_in"))
                                        {
                                            if (ldtUserDetails.Rows[0]["user_already_logged_in"].ToString() == "false")
                                            {
                                                FirstTimeLogin = "false";
                                            }
                                        }

                                        // Stays "N" when the server omits enable_sync. It is
                                        // passed into the saved account and into
                                        // CurrentSite.userenable_sync.
                                        if (ldtUserDetails.Columns.Contains("enable_sync"))
                                        {
                                            puserenable_sync = ldtUserDetails.Rows[0]["enable_sync"].ToString();
                                        }


                                        bool ISPremiumAccount = false;
                                        // A value that Convert.ToBoolean cannot parse is logged
                                        // and leaves ISPremiumAccount false instead of aborting
                                        // the login.
                                        if (ldtUserDetails.Columns.Contains("has_premium_account") && ldtUserDetails.Rows[0]["has_premium_account"] != null)
                                        {
                                            try
                                            {
                                                ISPremiumAccount = Convert.ToBoolean(ldtUserDetails.Rows[0]["has_premium_account"]);
                                            }
                                            catch (Exception e)
                                            {
                                                Helper.WriteToLogFile("UC_LoginScreen---doLogin 2::" + e.ToString(), LoggingLevel.Error);
                                            }
                                        }

                                        #region Processing of Ordering of Tabs on Feeds page

                                        if (configurationDataSet != null)
                                        {
                                            // Builds a comma-separated order of feed tabs from the
                                            // server's row order. PRIMARY_NEWS_FEED, MENTIONS,
                                            // PINNED_FEEDS gives "1,3,4," and then "1,3,4".
                                            // Unknown names are skipped. A missing table leaves
                                            // the previous order untouched, because the indexer
                                            // returns null.
                                            DataTable tempDataTable = configurationDataSet.Tables["feeds_tab_orders"];
                                            if (tempDataTable != null)
                                            {
                                                MainFrameControl.NotificationControl.FEEDS_TAB_ORDER = string.Empty;
                                                foreach (DataRow row in tempDataTable.Rows)
                                                {
                                                    switch (row[0].ToString())
                                                    {
                                                        case "MENTIONS":
                                                            MainFrameControl.NotificationControl.FEEDS_TAB_ORDER += "3,";
                                                            break;

                                                        case "SECONDARY_NEWS_FEED":
                                                            MainFrameControl.NotificationControl.FEEDS_TAB_ORDER += "2,";
                                                            break;

                                                        case "PINNED_FEEDS":
                                                            MainFrameControl.NotificationControl.FEEDS_TAB_ORDER += "4,";
                                                            break;

                                                        case "PRIMARY_NEWS_FEED":
                                                            MainFrameControl.NotificationControl.FEEDS_TAB_ORDER += "1,";
                                                            break;

                                                        default:
                                                            break;
                                                    }
                                                }

                                                // Trim removes the trailing comma, and an empty
                                                // table yields an empty string. The result goes both
                                                // to the live notification control and to the user
                                                // document.
                                                MainFrameControl.NotificationControl.FEEDS_TAB_ORDER = MainFrameControl.NotificationControl.FEEDS_TAB_ORDER.Trim(new char[] { ',' });
                                                DocUserConfig.document.feeds_tab_orders = MainFrameControl.NotificationControl.FEEDS_TAB_ORDER;
                                            }
                                        }

                                        #endregion Processing of Ordering of Tabs on Feeds page

                                        has_default_photo = ldtUserDetails.Rows[0]["has_default_photo"].ToString();
                                        string strUserImgSourceFile = ldtUserDetails.Rows[0]["image_url"].ToString();
                                        string strUserName = ldtUserDetails.Rows[0]["name"].ToString();
                                        string emailid = ldtUserDetails.Rows[0]["email"].ToString();
                                        string strUserType = ldtUserDetails.Rows[0]["user_type"].ToString();
                                        string strpush_url = string.Empty;
                                        string secondaryPushUrl = string.Empty;
                                        string strSessionID = string.Empty;
                                        // session_id is read only when push_url is present.
                                        // Without a push channel, the session ID stays empty in
                                        // the account record and CurrentSite.
                                        if (ldtUserDetails.Columns.Contains("push_url"))
                                        {
                                            strpush_url = ldtUserDetails.Rows[0]["push_url"].ToString();
                                            strSessionID = ldtUserDetails.Rows[0]["session_id"].ToString();
                                        }

                                        if (ldtUserDetails.Columns.Contains("push_secondary_url"))
                                        {
                                            secondaryPushUrl = ldtUserDetails.Rows[0]["push_secondary_url"].ToString();
                                        }

                                        // lstrCookies is the value captured at the start of the
                                        // handler. Only when it is non-empty does the global
                                        // SESSION_ID change.
                                        if (lstrCookies != string.Empty)
                                        {
                                            Constants.SESSION_ID = strSessionID;
                                        }

                                        // A missing push_secondary_feed column counts as "true".
                                        // Any casing of "true" enables secondary-feed push.
                                        string _PushSecondaryFeed = "true";
                                        if (ldtUserDetails.Columns.Contains("push_secondary_feed"))
                                        {
                                            _PushSecondaryFeed = ldtUserDetails.Rows[0]["push_secondary_feed"].ToString();
                                        }

                                        if (!string.IsNullOrEmpty(_PushSecondaryFeed) && _PushSecondaryFeed.ToLower().Equals("true"))
                                        {
                                            MainFrameControl.NotificationControl.bln_push_secondary_feed = true;

                                            //Store Property-2
                                            DocUserConfig.document.push_secondary_feed = true;

                                            string _PushOnDesktop = string.Empty;
                                            // Desktop push is considered only when secondary-feed
                                            // push is on. It too needs a case-insensitive "true"
                                            // to be enabled, and both the live flag and the
                                            // document value follow.
                                            if (ldtUserDetails.Columns.Contains("push_on_desktop"))
                                            {
                                                _PushOnDesktop = ldtUserDetails.Rows[0]["push_on_desktop"].ToString();
                                            }
                                            if (!string.IsNullOrEmpty(_PushOnDesktop) && _PushOnDesktop.ToLower().Equals("true"))
                                            {
                                                MainFrameControl.NotificationControl.bln_push_on_desktop = true;

                                                //Store Property-1
                                                DocUserConfig.document.push_on_desktop = true;
                                            }
                                            else
                                            {
                                                MainFrameControl.NotificationControl.bln_push_on_desktop = false;

                                                //Store Property-1
                                                DocUserConfig.document.push_on_desktop = false;
                                            }
                                        }
                                        else // Secondary feed push false then desktop push will be false.
                                        {
                                            MainFrameControl.NotificationControl.bln_push_secondary_feed = false;
                                            //Store Property-2
                                            DocUserConfig.document.push_secondary_feed = false;

                                            MainFrameControl.NotificationControl.bln_push_on_desktop = false;
                                            //Store Property-1
                                            DocUserConfig.document.push_on_desktop = false;
                                        }


                                        var blnisADDomain = false;

                                        string pdomain_email_name = string.Empty;
                                        var blnDomainPreferences = false;
                                        var blnemployeeInvitationFlag = false;
                                        string strDomainID = string.Empty;
                                        string pdomain_plan = string.Empty;


                                        string pdomain_setting_delete_chat = string.Empty;
                                        string pdomain_setting_delete_team = string.Empty;

                                        string pdomainenable_sync = string.Empty;

                                        string requires_2Fa = string.Empty;


                                        string pprofile_label_singular = string.Empty;
                                        string pprofile_label_plural = string.Empty;
                                        bool pdomain_enable_messages = true;
                                        bool pdomain_enable_poll = true;
                                        bool pdomain_enable_question = true;
                                        bool penable_status_update = true;
                                        bool phuddle_enabled = true;

                                        string pstorage_location = string.Empty;
                                        string puser_logged_into_box = string.Empty;

                                        // Fetches the domain's settings for this URL. The twenty
                                        // out values feed the IA check, the saved account,
                                        // CurrentSite and the security level below.
                                        MainFrameControl.getDomainInformation(purl, out blnisADDomain,
                                            out blnDomainPreferences,
                                            out blnemployeeInvitationFlag, out pblnemployeeModeratorFlag,
                                            out strDomainID, out pdomain_email_name, out pdomain_plan, out pdomainenable_sync, out requires_2Fa, out pdomain_setting_delete_chat, out pdomain_setting_delete_team, out pdomain_enable_messages, out pdomain_enable_poll, out pdomain_enable_question, out penable_status_update, out pprofile_label_singular, out pprofile_label_plural, out phuddle_enabled, out pstorage_location, out puser_logged_into_box);
                                        // A requires_2Fa value of "IA" (any case) means the
                                        // desktop client may not stay signed in. The user is
                                        // logged out, told to use the browser, and no account is
                                        // saved.
                                        if (requires_2Fa.ToUpper() == "IA")
                                        {
                                            // The session ID is copied before LogoutProcess runs.
                                            // The link built below uses this copy.
                                            string lstrSessionId = Constants.SESSION_ID;
                                            MainFrameControl.footerUserControl.LogoutProcess();
                                            string lstrErrorMsg = string.Format("Please login to your Social Intranet using the browser to get the best experience.", purl);
                                            ConnectorHelper.ShowMessage(lstrErrorMsg, "FenroDor for Windows", "Go To My Social Intranet", "Error", MainFrameControl.mainApplicationWindowObject, string.Empty, false, true);
                                            if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                                            {
                                                try
                                                {
                                                    string URL = purl;
                                                    if (!URL.StartsWith("http"))
                                                        URL = "https://" + URL;
                                                    else
                                                    {
                                                        if (!URL.StartsWith("https"))
                                                            URL = URL.Replace("http://", "https://");
                                                    }

                                                    // Opens the domain's home page in the default
                                                    // browser through the shell, with the session ID
                                                    // passed as a query parameter.
                                                    ProcessStartInfo psi = new ProcessStartInfo()
                                                    {
                                                        FileName = string.Format("{0}/sites/home?felix_session_id={1}", URL, lstrSessionId)
                                                    };
                                                    Process.Start(psi);
                                                }
                                                catch (Exception ex)
                                                {
                                                    Helper.WriteToLogFile("mnuHome_Click" + ex.Message, LoggingLevel.Error);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // lthrThread was set to null just above, so this
                                            // thread is always created here.
                                            if (lthrThread == null)
                                            {

                                                #region Adding account details
                                                lthrThread = new Thread(() =>
                                                {
                                                    try
                                                    {
                                                        // On the worker thread, the existing account
                                                        // document is read first so its whitelisted domain
                                                        // list can be carried into the new record. A null
                                                        // document gives an empty list.
                                                        SeldaTra.AccountConfiguration AddAccountDoc = new SeldaTra.AccountConfiguration(false);

                                                        SeldaTra.AccountDocument pDocument = AddAccountDoc.GetDocumentDetails();
                                                        string whitelisted_domains = string.Empty;
                                                        if (pDocument != null)
                                                            whitelisted_domains = pDocument.pstrUsersDomainURLS;
                                                        AddAccountDoc.Add("FenroDor", purl, pusername, ppassword, string.Empty,
                                                                string.Empty, 0, true, blnisADDomain, blnDomainPreferences,
                                                                blnemployeeInvitationFlag, pblnemployeeModeratorFlag, lstrCookies,
                                                                true, strUserImgSourceFile, strUserName, strUserID, strSessionID,
                                                                strpush_url, emailid, strUserType, pdomain_email_name, pdomain_plan, pdomainenable_sync, has_default_photo, puserenable_sync, secondaryPushUrl, 0, ISPremiumAccount, whitelisted_domains, pdomain_setting_delete_chat, pdomain_setting_delete_team, pdomain_enable_messages, pdomain_enable_poll, pdomain_enable_question, penable_status_update, pprofile_label_singular, pprofile_label_plural, pmsg_settings, phuddle_enabled, pstorage_location, puser_logged_into_box);
                                                        // The document is reloaded after Add.
                                                        // MainFrameControl.CurrentSite is then replaced with
                                                        // the site built from what was actually stored,
                                                        // overwriting the temporary site set on the UI
                                                        // thread below.
                                                        pDocument = AddAccountDoc.GetDocumentDetails();

                                                        MainFrameControl.CurrentSite = MainFrameControl.GetSite(pDocument);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Helper.WriteToLogFile("lthrThread UC_LOGIN MainFrameControl.GetSite :", LoggingLevel.Debug, null, false);
                                                    }
                                                });
                                                #endregion

                                            }

                                            // The thread is marked STA before Start, since
                                            // SetApartmentState cannot change it once the thread
                                            // is running. The UI thread continues without waiting
                                            // for it.
                                            lthrThread.SetApartmentState(ApartmentState.STA);
                                            lthrThread.Start();
                                            MainFrameControl.domainID = strDomainID;
                                            //Call temporary CurrentSite until actual current site is populated
                                            MainFrameControl.CurrentSite = MainFrameControl.GetSite();
                                            // These assignments mirror the arguments given to Add,
                                            // so the rest of the UI can use CurrentSite straight
                                            // away.
                                            MainFrameControl.CurrentSite.URL = purl;
                                            MainFrameControl.CurrentSite.AuthenticationKey = string.Empty;
                                            MainFrameControl.CurrentSite.Cookies = lstrCookies;
                                            MainFrameControl.CurrentSite.CurrentSiteNavigationPath = purl;
                                            MainFrameControl.CurrentSite.Domain = string.Empty;
                                            MainFrameControl.CurrentSite.isADDomain = blnisADDomain;
                                            MainFrameControl.CurrentSite.isblnemployeeInvitationFlag =
                                                blnemployeeInvitationFlag;
                                            MainFrameControl.CurrentSite.isblnemployeeModeratorFlag =
                                                pblnemployeeModeratorFlag;
                                            MainFrameControl.CurrentSite.isInviteSetting = blnDomainPreferences;
                                            MainFrameControl.CurrentSite.isFenroDorite = true;
                                            MainFrameControl.CurrentSite.Name = "FenroDor";
                                            MainFrameControl.CurrentSite.Password = ppassword;
                                            MainFrameControl.CurrentSite.pushURL = strpush_url;
                                            MainFrameControl.CurrentSite.secondaryPushUrl = secondaryPushUrl;
                                            MainFrameControl.CurrentSite.Rank = 0;
                                            MainFrameControl.CurrentSite.SessionID = strSessionID;
                                            MainFrameControl.CurrentSite.Status = true;
                                            MainFrameControl.CurrentSite.UserID = pusername;
                                            MainFrameControl.CurrentSite.UserName = strUserName;
                                            MainFrameControl.CurrentSite.UserPhoto = strUserImgSourceFile;
                                            MainFrameControl.CurrentSite.UserPrimaryID = strUserID;
                                            MainFrameControl.CurrentSite.EmailID = emailid;
                                            MainFrameControl.CurrentSite.userType = strUserType;
                                            MainFrameControl.CurrentSite.domain_email_name = pdomain_email_name;
                                            MainFrameControl.CurrentSite.domain_plan = pdomain_plan;
                                            MainFrameControl.CurrentSite.has_default_photo = has_default_photo;
                                            MainFrameControl.CurrentSite.userenable_sync = puserenable_sync;
                                            MainFrameControl.CurrentSite.lastSuccessfullPort = 0;
                                            
                                            MainFrameControl.CurrentSite.domain_enable_messages = pdomain_enable_messages;

                                            MainFrameControl.CurrentSite.profile_label_singular = pprofile_label_singular;
                                            MainFrameControl.CurrentSite.profile_label_plural = pprofile_label_plural;

                                            MainFrameControl.CurrentSite.domain_enable_poll = pdomain_enable_poll;
                                            MainFrameControl.CurrentSite.domain_enable_question = pdomain_enable_question;
                                            MainFrameControl.CurrentSite.enable_status_update = penable_status_update;

                                            MainFrameControl.CurrentSite.msg_settings = pmsg_settings;

                                            MainFrameControl.setProfileLableAsPerDomainSettings();

                                            // Matching is case-insensitive substring, checked in
                                            // this order. A plan containing both "enterprise" and
                                            // "premium" gets "High". A plan matching none of the
                                            // three leaves security_level as GetSite produced it.
                                            if (MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()))
                                            {
                                                MainFrameControl.CurrentSite.security_level = "High";
                                            }
                                            else if (MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("basic".ToUpper()))
                                            {
                                                MainFrameControl.CurrentSite.security_level = "Standard";
                                            }
                                            else if (MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("premium".ToUpper()))
                                            {
                                                MainFrameControl.CurrentSite.security_level = "Medium-High";
                                            }

                                            // The logged-in user ID and name are published as
                                            // globals for other parts of the program once
                                            // CurrentSite is filled.
                                            Constants.LOGGED_IN_USER_ID = strUserID;


                                            Constants.LOGGED_IN_USER_NAME = strUserName;
                                            MainFrameControl.headertabUserControl.has_default_photo = has_default_photo;

                                            // First login: the request data is released and the
                                            // animation stops. The change-password UI takes over,
                                            // so logged-in state, the push channel and the success
                                            // UI are not set up here.
                                            if (firstLogin.ToUpper().Equals("Y"))
                                            {

                                                count++;
                                                requestObject.nullifySoldaFenDataObject(requestObject);
                                                if (showAnimationTimer != null && showAnimationTimer.IsEnabled)
                                                {
                                                    showAnimationTimer.Stop();
                                                }
                                                MainFrameControl.ChangePasswordFlowUI(false);
                                            }
                                            else
                                            {
                                                // Normal login: the first stored account (index 0)
                                                // is marked as the logged-in user and the state is
                                                // set to NormalLogin, both in the document and in
                                                // Constants.
                                                int new_index = 0;
                                                DocUserConfig.document.LoggedInState = (int)Constants.ControlStatus.NormalLogin;
                                                DocUserConfig.document.LoggedInUser = new_index;

                                                Constants.loggedInState = (int)Constants.ControlStatus.NormalLogin;
                                                Constants.loggedInState = (int)Constants.ControlStatus.NormalLogin;
                                                // A push channel is opened only when the server
                                                // returned a push_url. Without one, the client signs
                                                // in with no live notifications.
                                                if (strpush_url != string.Empty)
                                                {
                                                    InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
                                                }
                                                MainFrameControl.UpdateSuccessfullLoginUI();
                                            }
                                            // The success event is logged for both the first-login
                                            // and normal branches, but not for the IA branch.
                                            GoogleAnalyticsLogger.LogEvent("Account Management", "Login", "Success", null, false);
                                        }
                                    }
                                }
                                else
                                {
                                    // The user table was empty or flagged "Login Failed". The full
                                    // server response is shown as the message.
                                    requestObject.mobjConnector.FormName = string.Empty;
                                    MainFrameControl.UpdateLoginUI(strResponse);
                                }
                            }
                            else
                            {
                                // Reached only after a redirect, where btnLogin_Click has already
                                // posted a new request. The progress label is hidden, the login
                                // label shown again, and the sign-out items re-enabled.
                                MainFrameControl.gridMessage.Visibility = Visibility.Hidden;
                                MainFrameControl.gridDim.Visibility = Visibility.Hidden;
                                MainFrameControl.MessageGridHideTimer.Stop();
                                MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                                MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                                MainFrameControl.footerUserControl.mnuSignout.IsEnabled = true;
                                MainFrameControl.loginUserControl.lblProgress.Visibility = Visibility.Hidden;
                                MainFrameControl.loginUserControl.lblLogin.Visibility = Visibility.Visible;
                            }
                        }
                    }

                    // Releases the request object's data on every path that reaches this point,
                    // including failures and redirects.
                    if (requestObject != null)
                    {
                        requestObject.nullifySoldaFenDataObject(requestObject);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the handler is logged by message only, and the UI is left
                    // as it was.
                    Helper.WriteToLogFile("OnLoggedIn" + ex.Message, LoggingLevel.Error);
                }
            }), null);
        }

        /// <summary>
        /// Runs on a thread-pool thread via AuthenticateDelegate.BeginInvoke. It sets LOGIN_METHOD
        /// to 0, which InvalidSessionHandler_invalidGoogleSessionEvent later treats as "derive from
        /// the saved key". UI changes therefore go through the dispatcher.
        /// </summary>
        public void doLogin(string purl, string pusername, string ppassword)
        {
            Constants.LOGIN_METHOD = 0;
            // The network check happens before any request. Without a network, the progress UI is
            // rolled back and a message is shown instead of posting.
            bool nwAvailable = NetworkInterface.GetIsNetworkAvailable();
            try
            {
                if (nwAvailable == true)
                {
                    // Each attempt uses a new connector. OnLoggedIn is subscribed before
                    // Authenticate so the response cannot be missed, and OnLoggedIn unsubscribes
                    // it again.
                    FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(purl);

                    jsonConnector.FormName = "AddAccount";
                    jsonConnector.LoginResponseEvent += OnLoggedIn;
                    jsonConnector.Authenticate(purl + "/api/login.json", pusername, ppassword, "NormalLogin", false, null, true);
                }
                else
                {
                    // Undoes what btnLogin_Click set up (dim grid, animation, disabled sign-out
                    // items, progress label) and then shows the error.
                    MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        MainFrameControl.gridMessage.Visibility = Visibility.Hidden;
                        MainFrameControl.gridDim.Visibility = Visibility.Hidden;
                        MainFrameControl.MessageGridHideTimer.Stop();
                        MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                        MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                        MainFrameControl.footerUserControl.mnuSignout.IsEnabled = true;
                        MainFrameControl.loginUserControl.lblProgress.Visibility = Visibility.Hidden;

                        MainFrameControl.loginUserControl.lblLogin.Visibility = Visibility.Visible;

                        ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "");
                    }));
                }
            }
            catch (Exception ex)
            {
                // The same rollback for a failure while building or posting the request, with the
                // generic unexpected-error text.
                MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                {
                    MainFrameControl.gridMessage.Visibility = Visibility.Hidden;
                    MainFrameControl.MessageGridHideTimer.Stop();
                    MainFrameControl.gridDim.Visibility = Visibility.Hidden;
                    MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                    MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                    MainFrameControl.footerUserControl.mnuSignout.IsEnabled = true;
                    MainFrameControl.loginUserControl.lblProgress.Visibility = Visibility.Hidden;

                    ConnectorHelper.ShowMessage(Constants.STR_UNEXPECTED_ERROR, "Unable To Connect", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "");
                }));
            }
        }

        /// <summary>
        /// Signatures of doLoginWithGoogleAPI and doLogin, used with BeginInvoke to run those
        /// methods off the UI thread.
        /// </summary>
        public delegate void GoogleAuthenticateDelegate(string url);

        public delegate void AuthenticateDelegate(string url, string username, string password);

        /// <summary>
        /// Replaces the main frame's push channel with one bound to this login's push URLs, user
        /// and session. Both login handlers call it once a push URL is known.
        /// </summary>
        public void InitializeSocketConnection(string strpush_url, string strUserID, string strUserName, string strUserImgSourceFile, string strSessionID, string secondaryPushUrl)
        {
            Helper.WriteToLogFile("inside UC_LOGIN InitializeSocketConnection calling StartClient", LoggingLevel.Debug, null, false);
            if (MainFrameControl.pushChannel != null)
            {
                // Events on the previous channel are unsubscribed first, so a channel from an
                // earlier session stops reacting before it is dropped.
                MainFrameControl.pushChannel.unSubscribeAllEvents();
            }
            MainFrameControl.pushChannel = null;
            MainFrameControl.pushChannel = new PushNotificationChannel(MainFrameControl, strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
            // The invalid-session subscription is made before StartClient, so a session rejection
            // reported during start-up is still handled.
            MainFrameControl.pushChannel.subscribeForInvalidSessionEvents();
            MainFrameControl.pushChannel.StartClient();
        }

        #endregion Public region

        #region Private region

        private delegate void DoUpdateUIDelegate();

        /// <summary>
        /// Owner frame used by almost every method here for UI, configuration and Constants
        /// updates. It must be assigned by the code that hosts this control.
        /// </summary>
        public MainFrame MainFrameControl
        {
            set
            {
                mobjMainFrameControl = value;
            }

            get
            {
                return mobjMainFrameControl;
            }
        }

        /// <summary>
        /// The shared resource bundle instance, used for colours and the product caption in
        /// messages.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// The login ID gets focus only when credentials are not remembered. If the last sign-in
        /// was via Google or SSO (SpecialLogin), the alternative-methods grid opens straight away.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DocUserConfig.document.RemenberLoginData)
            {
                txtLoginID.Focus();
            }
            if (DocUserConfig.document.SpecialLogin)
            {
                btnLoginOtherMethods_MouseLeftButtonDown(null, null);
            }
        }

        /// <summary>
        /// Sign up: the sign-up wizard, talking to the server through this program's connector.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new container maps IMangoDataService to the JSON connector for each sign-up.
                // Results come back through the Messenger registrations in the constructor.
                IUnityContainer container = new UnityContainer();
                container.RegisterType<IMangoDataService, FenroDorJsonConnector>();
                new SignupController(container).ShowInitialSignupWindow();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Hyperlink_Click" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Opens the pricing page in the default browser through the shell. Failures are only
        /// logged.
        /// </summary>
        private void Hyperlink1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string lstrURL = "http://www.fenrodor.example/pricing";
                ProcessStartInfo psi = new ProcessStartInfo()
                {
                    FileName = lstrURL
                };
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Hyperlink_Click" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Per-instance lock used together with the static flag below.
        /// </summary>
        private readonly object _loginAfterSignupLocker = new object();
        /// <summary>
        /// Static and volatile, so it is shared by every instance and read fresh on each thread.
        /// Once set, every later LoginDataModel message is ignored for the rest of the process.
        /// </summary>
        private static volatile bool _loginAfterSignupHandled = false;
        /// <summary>
        /// Handles sign-up results sent through the Messenger. The flag is checked before and again
        /// inside the lock on the UI thread, so only the first message fills the form.
        /// </summary>
        private void CallLogin(LoginDataModel loginData)
        {
            if (!_loginAfterSignupHandled)
            {
                // Text boxes can only be touched on the UI thread, so the work is queued to the
                // application dispatcher, whatever thread sent the message.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    lock (_loginAfterSignupLocker)
                    {
                        if (!_loginAfterSignupHandled)
                        {
                            _loginAfterSignupHandled = true;
                            this.txtDomainURL.Text = loginData.DomainUrl;
                            this.txtLoginID.Text = loginData.LoginEmailId;
                            this.txtPassword.Password = loginData.Password;
                            // With all three fields present, the login starts at once. Otherwise
                            // focus goes to the first empty field, in the order login ID,
                            // password, domain URL.
                            if (!string.IsNullOrEmpty(txtDomainURL.Text) &&
                                !string.IsNullOrEmpty(txtLoginID.Text) &&
                                !string.IsNullOrEmpty(txtPassword.Password))
                            {
                                btnLogin_Click(null, null);
                            }
                            else if (string.IsNullOrEmpty(txtLoginID.Text))
                            {
                                this.txtLoginID.Focus();
                            }
                            else if (string.IsNullOrEmpty(txtPassword.Password))
                            {
                                this.txtPassword.Focus();
                            }
                            else if (string.IsNullOrEmpty(txtDomainURL.Text))
                            {
                                this.txtDomainURL.Focus();
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Brings the main window back when the sign-up wizard exits. It shows and restores it if
        /// needed, then activates it.
        /// </summary>
        private void SignupModuleExit(SignupController signupController)
        {
            if (!MainFrameControl.mainApplicationWindowObject.IsVisible)
            {
                MainFrameControl.mainApplicationWindowObject.Show();
            }
            if (MainFrameControl.mainApplicationWindowObject.WindowState == WindowState.Minimized)
            {
                MainFrameControl.mainApplicationWindowObject.WindowState = WindowState.Normal;
            }
            MainFrameControl.mainApplicationWindowObject.Activate();
            // Setting Topmost to true and straight back to false raises the window above others
            // without leaving it permanently on top. Focus then follows.
            MainFrameControl.mainApplicationWindowObject.Topmost = true;  // important
            MainFrameControl.mainApplicationWindowObject.Topmost = false; // important
            MainFrameControl.mainApplicationWindowObject.Focus();         // important
        }
        /// <summary>
        /// Opens the forgot-password page for the entered domain in the default browser. A domain
        /// is required, and the login ID is passed along when present.
        /// </summary>
        public void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                string username = txtLoginID.Text;
                string firstPartOfURL = txtDomainURL.Text;
                if (firstPartOfURL == string.Empty)
                {
                    ConnectorHelper.ShowMessage("Please enter a valid Domain URL to reset your password.", "Unable To Connect", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "");
                    return;
                }

                if (!firstPartOfURL.StartsWith("http"))
                    firstPartOfURL = "https://" + firstPartOfURL;
                string lstrURL = string.Format("{0}/ce/pulse/user/login/show_forgot_password", firstPartOfURL);
                if (username != string.Empty)
                    lstrURL = lstrURL + "#" + username;
                ProcessStartInfo psi = new ProcessStartInfo()
                {
                    FileName = lstrURL
                };
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Hyperlink_Click_1" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Validates the form and starts a password login on a worker thread. It is also called
        /// with null arguments by the redirect handling, CallLogin and the Enter key in the domain
        /// box.
        /// </summary>
        public void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The forced-update gate. When forceUpdate is set, a downloaded build path exists
                // on disk and the version comparison passes, sign-in is blocked and only the
                // install prompt is offered.
                if (DocUserConfig.document.forceUpdate && !string.IsNullOrEmpty(DocUserConfig.document.buildPath_AlreadyDownloaded) && Helper.GetCompareVerionNumber(MainFrameControl.clientVersion, DocUserConfig.document.buildVersion_AlreadyDownloaded) && File.Exists(DocUserConfig.document.buildPath_AlreadyDownloaded))
                {
                    string lstrCaption = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    string msg = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), DocUserConfig.document.buildVersion_AlreadyDownloaded);
                    ConnectorHelper.ShowMessage(msg, lstrCaption, "Install now", "Exclamation", MainFrameControl.mainApplicationWindowObject, "");
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        try
                        {
                            // The main window's exit handler runs first, and then the downloaded
                            // installer is started through the shell.
                            MainFrameControl.mainApplicationWindowObject.mnuExite_Click_1(null, null);
                            Helper.startProcessUsingExplorer(DocUserConfig.document.buildPath_AlreadyDownloaded);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("btnLogin_Click Ex_" + ex.Message, true, LoggingLevel.Error, null, true);
                        }
                    }
                }
                else
                {
                    // URL and login ID are trimmed but the password is taken exactly as typed.
                    string url = txtDomainURL.Text.Trim();
                    string uName = txtLoginID.Text.Trim();
                    string pass = txtPassword.Password;

                    // All three fields are required. The early return also skips clearing
                    // SpecialLogin.
                    if (url == string.Empty || uName == string.Empty || pass == string.Empty)
                    {
                        ConnectorHelper.ShowMessage("Please enter valid credentials.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", MainFrameControl.mainApplicationWindowObject, "");
                        return;
                    }
                    int lintcountOfDots = url.Split(new char[] { '.' }).Length - 1;

                    if (lintcountOfDots > 1)
                    {
                        if (url.EndsWith("/u")) {
                            url = url.Substring(0, url.IndexOf("/u"));
                        }
                        lblLogin.Visibility = Visibility.Hidden;
                        lblProgress.Visibility = Visibility.Visible;

                        // The timer is created only once, ticks every 100 ms, and is restarted for
                        // each attempt.
                        if (showAnimationTimer == null)
                        {
                            showAnimationTimer = new DispatcherTimer();
                            {
                                showAnimationTimer.Interval = TimeSpan.FromMilliseconds(100);
                                showAnimationTimer.Tick += showAnimationTimer_Tick;
                            }
                        }
                        showAnimationTimer.Start();
                        MainFrameControl.gridDim.Visibility = Visibility.Visible;
                        // Sign-out stays disabled while the request is in flight. The failure and
                        // redirect paths in doLogin and OnLoggedIn re-enable it.
                        MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = false;
                        MainFrameControl.footerUserControl.mnuSignout.IsEnabled = false;
                        // The connector's static retry counter is reset to 1 before each new
                        // attempt.
                        FenroDorJsonConnector.loginRequestRetryCounter = 1;
                        AuthenticateDelegate authenticateDelegate = new AuthenticateDelegate(doLogin);
                        // doLogin runs on a thread-pool thread, so the UI stays responsive. Its
                        // result arrives later in OnLoggedIn.
                        authenticateDelegate.BeginInvoke(url, uName, pass, null, null);
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Please enter a valid domain URL.", "Unable To Connect", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "");
                        return;
                    }
                }
                // Reached after the update prompt or after a login was started. A password sign-in
                // resets SpecialLogin, so the next start shows the normal form, and the document
                // is saved.
                DocUserConfig.document.SpecialLogin = false;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("btnLogin_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Wipes data tied to the previous account when a different account signs in. Each helper
        /// is called with true, the Outlook settings are re-initialised with defaults, and sync
        /// data is unlinked.
        /// </summary>
        private void clearAccountRelatedData()
        {
            try
            {
                Helper.GetSitesConfigFile(true);

                Helper.GetOutlookDocumentConfigFile(true);
                // The Outlook document configuration is rebuilt from default values straight after
                // its file helper is called.
                SeldaTra.OutlookDocumentConfiguration OutlookDocConfig = new SeldaTra.OutlookDocumentConfiguration();
                OutlookDocConfig.InitializeOutlookDocUserConfig_WithDefaultValues();
                Helper.GetSitesDictionaryImageConfigFile(true);
                Helper.GetConversationChatUniqueConfigFile(true);
                Helper.GetChatHistoryConfigFile(true);
                Helper.GetSitesDictionaryConfigFile(true);
                Helper.GetFenroDorCustomStatusList(true);
                Helper.GetWordSitesDictionaryConfigFile(true);
                Helper.GetExcelSitesDictionaryConfigFile(true);
                Helper.GetPowerPointSitesDictionaryConfigFile(true);

                Helper.GetOutlookTreeViewCacheFile(true);
                Helper.GetSpeicalEventDateFile(true);

                MainFrameControl.mstrSpeicalEventDateDictionary.Clear();

                // The temp directory is deleted recursively in its own try, so a locked file there
                // does not stop the remaining clean-up steps.
                try
                {
                    if (Directory.Exists(Helper.GetTempPath()))
                    {
                        Directory.Delete(Helper.GetTempPath(), true);
                    }
                }
                catch (Exception ex)
                {

                }
                Constants.LAST_MESSAGE_RECEIVE_TIME = string.Empty;
                MainFrameControl.uploadDefaultPath = "Select location to upload:";

                // The sync client's config file is removed before the sync folder is unlinked.
                if (File.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg"))
                {
                    File.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\owncloud.cfg");
                }


                MainFrameControl.unlinkSyncFolder();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("clearAccountRelatedData ex_::" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The cookie-based counterpart of doLogin. It runs off the UI thread and relies on the
        /// main frame's cached isNetworkAvailable flag instead of querying the network interfaces.
        /// </summary>
        public void doLoginWithGoogleAPI(string purl)
        {
            bool nwAvailable = MainFrameControl.isNetworkAvailable;
            if (nwAvailable == true)
            {
                FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(purl);
                jsonConnector.FormName = "AddAccount";
                jsonConnector.GoogleAuthLoginResponseEvent += OnGoogleAuthLoggedIn;
                // OnGoogleAuthLoggedIn is subscribed before the request is sent, and it removes
                // itself when the response arrives.
                jsonConnector.AuthenticateUsingCookie(purl + "/api/login.json", true);
                // Subscribes this control to the invalid Google session event, which later opens
                // the matching re-authentication window.
                InvalidSessionHandler.invalidGoogleSessionEvent += InvalidSessionHandler_invalidGoogleSessionEvent;
            }
            else
            {
                MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                {
                    MainFrameControl.gridMessage.Visibility = Visibility.Hidden;
                    MainFrameControl.MessageGridHideTimer.Stop();
                    MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                    MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                    MainFrameControl.footerUserControl.mnuSignout.IsEnabled = true;
                    MainFrameControl.loginUserControl.lblProgress.Visibility = Visibility.Hidden;

                    MainFrameControl.loginUserControl.lblLogin.Visibility = Visibility.Visible;

                    ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "");
                }));
            }
        }

        /// <summary>
        /// Handles the reply of a cookie-based login (Google or SSO). Unlike OnLoggedIn, it does
        /// not marshal its whole body to the dispatcher; it queues its UI updates with BeginInvoke.
        /// </summary>
        public void OnGoogleAuthLoggedIn(object sender)
        {
            DataTable ldtUserDetails = new DataTable();
            var lstrCookies = Constants.COOKIE;


            bool blnisADDomain = false;
            bool blnDomainPreferences = false;
            bool blnemployeeInvitationFlag = false;
            bool blnemployeeModeratorFlag = false;
            string strDomainID = string.Empty;
            string pdomain_email_name = string.Empty;
            string pdomain_plan = string.Empty;
            string pdomain_setting_delete_chat = string.Empty;
            bool pmsg_settings = false;
            string pdomain_setting_delete_team = string.Empty;
            string puserenable_sync = "N";
            string has_default_photo = "false";
            string pdomainenable_sync = string.Empty;
            string requires_2Fa = "false";
            string pprofile_label_singular = string.Empty;
            string pprofile_label_plural = string.Empty;
            bool pdomain_enable_messages = true;
            bool pdomain_enable_poll = true;
            bool pdomain_enable_question=true;
            bool penable_status_update = true;
            string pstorage_location = string.Empty;
            string puser_logged_into_box = string.Empty;
            bool phuddle_enabled = true;
            // The sender must be the SoldaFen request object; any other type makes this cast
            // throw.
            var requestObject = (SoldaFen)sender; //Cast Object to SoldaFen
            requestObject.mobjConnector.GoogleAuthLoginResponseEvent -= OnGoogleAuthLoggedIn;
            // Remove event handler to avoid multiple callbacks
            string purl = requestObject.requestData.domainURL;
            MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
            var strResponse = requestObject.requestData.strResponse;
            // The same trimmed, case-insensitive failure check as the password path, with the
            // message queued to the dispatcher.
            if (strResponse.Trim().ToLower() == "Login Failed".ToLower())
            {
                requestObject.mobjConnector.FormName = string.Empty;
                MainFrameControl.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new DoUpdateUIDelegate1(MainFrameControl.UpdateLoginUI), strResponse);
            }
            else
            {
                ldtUserDetails = requestObject.mobjConnector.GetLoginDetails(strResponse);
                string lstrUserID = string.Empty;
                string lstrPassword = string.Empty;
                // The user table must have a row whose first cell is not "Login Failed". Otherwise
                // the whole response is shown as the error.
                if (ldtUserDetails != null && ldtUserDetails.Rows.Count > 0 && ldtUserDetails.Rows[0][0].ToString() != "Login Failed")
                {
                    // A row carrying both status and message columns is an error reply, and only
                    // its message text is shown.
                    if (ldtUserDetails.Columns.Contains("status") && ldtUserDetails.Columns.Contains("message"))
                    {
                        requestObject.mobjConnector.FormName = string.Empty;
                        string strErrorMessage = ldtUserDetails.Rows[0]["message"].ToString();
                        requestObject.mobjConnector.FormName = string.Empty;
                        MainFrameControl.Dispatcher.BeginInvoke(
                                            System.Windows.Threading.DispatcherPriority.Normal,
                                            new DoUpdateUIDelegate1(MainFrameControl.UpdateLoginUI), strErrorMessage);
                    }
                    else
                    {
                        try
                        {
                            // The saved account's URL, user ID and password are compared with purl
                            // and with lstrUserID and lstrPassword, which this method leaves
                            // empty. Any difference, or no saved document at all, clears account
                            // data and the upload location.
                            var lobjAccountConfig = new SeldaTra.AccountConfiguration(false);
                            if (lobjAccountConfig != null)
                            {
                                var accountDocument = lobjAccountConfig.GetDocumentDetails();
                                if (accountDocument != null)
                                {
                                    if (!accountDocument.pstrURL.Equals(purl) || !accountDocument.pstrUserID.Equals(lstrUserID) || !accountDocument.pstrPassword.Equals(lstrPassword))
                                    {
                                        clearAccountRelatedData();
                                        DocUserConfig.document.uploadLocation = string.Empty;
                                    }
                                }
                                else {
                                    clearAccountRelatedData();
                                    DocUserConfig.document.uploadLocation = string.Empty;
                                }
                            }
                        }
                        catch (Exception ex)
                        {

                            MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                            {
                                MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                                MainFrameControl.footerUserControl.mnuSignout.IsEnabled = true;

                            }));
                        }

                        // Note that is_first_login is read here, but this handler takes no
                        // separate first-login branch.
                        string firstLogin = ldtUserDetails.Rows[0]["is_first_login"].ToString();

                        if (ldtUserDetails.Columns.Contains("user_already_logged_in"))
                        {
                            if (ldtUserDetails.Rows[0]["user_already_logged_in"].ToString() == "false")
                            {
                                FirstTimeLogin = "false";
                            }
                        }

                        if (ldtUserDetails.Columns.Contains("enable_sync"))
                        {
                            puserenable_sync = ldtUserDetails.Rows[0]["enable_sync"].ToString();
                        }


                        has_default_photo = ldtUserDetails.Rows[0]["has_default_photo"].ToString();
                        string strUserImgSourceFile = ldtUserDetails.Rows[0]["image_url"].ToString();
                        string strUserName = ldtUserDetails.Rows[0]["name"].ToString();
                        string emailid = ldtUserDetails.Rows[0]["email"].ToString();
                        string strUserType = ldtUserDetails.Rows[0]["user_type"].ToString();
                        string strpush_url = string.Empty;
                        string strUserID = string.Empty;
                        string strSessionID = string.Empty;
                        string secondaryPushUrl = string.Empty;
                        // The user id and session ID are filled only when push_url is present.
                        // Otherwise they stay empty and are saved that way.
                        if (ldtUserDetails.Columns.Contains("push_url"))
                        {
                            strpush_url = ldtUserDetails.Rows[0]["push_url"].ToString();
                            strUserID = ldtUserDetails.Rows[0]["id"].ToString();
                            // The session ID is the text after the first '=' in the cookie, so
                            // "name=abc123" gives "abc123".
                            strSessionID = lstrCookies.Split(new char[] { '=' })[1];
                        }


                        bool ISPremiumAccount = false;
                        if (ldtUserDetails.Columns.Contains("has_premium_account") && ldtUserDetails.Rows[0]["has_premium_account"] != null)
                        {
                            try
                            {
                                ISPremiumAccount = Convert.ToBoolean(ldtUserDetails.Rows[0]["has_premium_account"]);
                            }
                            catch (Exception e)
                            {
                                Helper.WriteToLogFile("UC_LoginScreen---doLogin 2::" + e.ToString(), LoggingLevel.Error);
                            }


                        }

                        if (ldtUserDetails.Columns.Contains("push_secondary_url"))
                        {
                            secondaryPushUrl = ldtUserDetails.Rows[0]["push_secondary_url"].ToString();
                        }

                        // Unlike the password path, a non-empty cookie is also written back into
                        // Constants.COOKIE here.
                        if (lstrCookies != string.Empty)
                        {
                            Constants.COOKIE = lstrCookies;
                            Constants.SESSION_ID = strSessionID;
                        }

                        Constants.LOGGED_IN_USER_ID = strUserID;
                        Constants.LOGGED_IN_USER_NAME = strUserName;

                        // The same domain lookup as the password path, feeding the IA check and
                        // the saved account.
                        MainFrameControl.getDomainInformation(purl, out blnisADDomain,
                                        out blnDomainPreferences,
                                        out blnemployeeInvitationFlag, out blnemployeeModeratorFlag,
                                        out strDomainID, out pdomain_email_name, out pdomain_plan, out pdomainenable_sync, out requires_2Fa, out pdomain_setting_delete_chat, out pdomain_setting_delete_team, out pdomain_enable_messages, out pdomain_enable_poll, out pdomain_enable_question, out penable_status_update, out pprofile_label_singular, out pprofile_label_plural, out phuddle_enabled, out pstorage_location, out puser_logged_into_box);
                        // The same IA handling as in OnLoggedIn: log out, show a message, and
                        // optionally open the domain's home page in the browser with the copied
                        // session ID.
                        if (requires_2Fa.ToUpper() == "IA")
                        {
                            string lstrSessionId = Constants.SESSION_ID;
                            MainFrameControl.footerUserControl.LogoutProcess();
                            string lstrErrorMsg = string.Format("Please login to your Social Intranet using the browser to get the best experience.", purl);
                            ConnectorHelper.ShowMessage(lstrErrorMsg, "FenroDor for Windows", "Go To My Social Intranet", "Error", MainFrameControl.mainApplicationWindowObject, string.Empty, false, true);
                            if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                            {
                                try
                                {
                                    string URL = purl;
                                    if (!URL.StartsWith("http"))
                                        URL = "https://" + URL;
                                    else
                                    {
                                        if (!URL.StartsWith("https"))
                                            URL = URL.Replace("http://", "https://");
                                    }
                                    ProcessStartInfo psi = new ProcessStartInfo()
                                    {
                                        FileName = string.Format("{0}/sites/home?felix_session_id={1}", URL, lstrSessionId)
                                    };
                                    Process.Start(psi);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("mnuHome_Click" + ex.Message, LoggingLevel.Error);
                                }
                            }
                        }
                        else
                        {
                            var lobjAccountConfig = new SeldaTra.AccountConfiguration(false);
                            lobjAccountConfig.GetDocumentDetails();

                            // The authentication key records how the user signed in. With
                            // LOGIN_METHOD 2 it becomes "GoogleAPI2", and
                            // InvalidSessionHandler_invalidGoogleSessionEvent later reads the last
                            // character of this key.
                            string lstrAuthKey = "GoogleAPI";
                            if (Constants.LOGIN_METHOD != 0)
                                lstrAuthKey += Constants.LOGIN_METHOD;
                            // The account is stored with empty user name and password. The
                            // password path instead fills those slots and leaves the key slot
                            // empty, which the invalid-session handler reads as a user/password
                            // account.
                            lobjAccountConfig.Add("FenroDor", purl, string.Empty, string.Empty, string.Empty,
                                        lstrAuthKey, 0, true, blnisADDomain, blnDomainPreferences,
                                        blnemployeeInvitationFlag, blnemployeeModeratorFlag, lstrCookies,
                                        true, strUserImgSourceFile, strUserName, strUserID, strSessionID,
                                        strpush_url, emailid, strUserType, pdomain_email_name, pdomain_plan, pdomainenable_sync, has_default_photo, puserenable_sync, secondaryPushUrl, 0, ISPremiumAccount, string.Empty, string.Empty, string.Empty, pdomain_enable_messages, pdomain_enable_poll, pdomain_enable_question, penable_status_update, pprofile_label_singular, pprofile_label_plural, pmsg_settings, phuddle_enabled, pstorage_location, puser_logged_into_box);
                            var pDocument = lobjAccountConfig.GetDocumentDetails();
                            // CurrentSite comes straight from the saved document, so no temporary
                            // site is needed on this path.
                            MainFrameControl.CurrentSite = MainFrameControl.GetSite(pDocument);
                            Constants.LOGGED_IN_USER_ID = MainFrameControl.CurrentSite.UserPrimaryID;
                            MainFrameControl.headertabUserControl.has_default_photo = has_default_photo;
                            int new_index = 0;
                            // The first stored account is marked as logged in with NormalLogin
                            // state. The domain ID is saved, and the document is written out
                            // before the push channel starts.
                            DocUserConfig.document.LoggedInUser = new_index;
                            DocUserConfig.document.LoggedInState = (int)Constants.ControlStatus.NormalLogin;
                            DocUserConfig.document.domainID = strDomainID;
                            DocUserConfig.SaveUserDocumentConfig();
                            Constants.loggedInState = (int)Constants.ControlStatus.NormalLogin;
                            Constants.loggedInState = (int)Constants.ControlStatus.NormalLogin;
                            MainFrameControl.domainID = strDomainID;
                            // A push channel is opened only when the server returned a push_url.
                            if (strpush_url != string.Empty)
                            {
                                InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
                            }


                            // The alternative-methods grid is hidden and the main grid shown
                            // again. Then the success UI is queued after it.
                            MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                            {
                                MainFrameControl.loginUserControl.gridLoginOtherMethods.Visibility = Visibility.Hidden;
                                MainFrameControl.loginUserControl.gridMFW.Visibility = Visibility.Visible;
                            }));

                            this.Dispatcher.BeginInvoke(new DoUpdateUIDelegate(MainFrameControl.UpdateSuccessfullLoginUI));
                        }
                    }
                }
                else
                {
                    // The user table was empty or flagged as failed, so the raw response is shown.
                    requestObject.mobjConnector.FormName = string.Empty;
                    MainFrameControl.Dispatcher.BeginInvoke(
                                    System.Windows.Threading.DispatcherPriority.Normal,
                                    new DoUpdateUIDelegate1(MainFrameControl.UpdateLoginUI), strResponse);
                }
            }

            // Releases the request data on every path, including errors.
            requestObject.nullifySoldaFenDataObject(requestObject);
        }

        /// <summary>
        /// Starts a Google or SSO sign-in for the given domain. The loginMethod value ends up in
        /// the saved authentication key through OnGoogleAuthLoggedIn.
        /// </summary>
        public void LoginWithGoogleAuthentication(string purl, int loginMethod)
        {
            Constants.LOGIN_METHOD = loginMethod;
            string url = purl;

            lblLogin.Visibility = Visibility.Hidden;
            lblProgress.Visibility = Visibility.Visible;

            // A new timer is created on every call. A timer from an earlier call that is still
            // running keeps ticking unless something stops it.
            showAnimationTimer = new DispatcherTimer();
            {
                showAnimationTimer.Interval = TimeSpan.FromMilliseconds(100);
                showAnimationTimer.Tick += new EventHandler(showAnimationTimer_Tick);
            }
            showAnimationTimer.Start();

            MainFrameControl.loginUserControl.gridLoginOtherMethods.Visibility = Visibility.Hidden;
            MainFrameControl.loginUserControl.gridMFW.Visibility = Visibility.Visible;
            MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = false;
            MainFrameControl.footerUserControl.mnuSignout.IsEnabled = false;
            MainFrameControl.gridDim.Visibility = Visibility.Visible;


            // doLoginWithGoogleAPI runs on a thread-pool thread. Its result arrives in
            // OnGoogleAuthLoggedIn.
            GoogleAuthenticateDelegate authenticateDelegate = new GoogleAuthenticateDelegate(doLoginWithGoogleAPI);
            authenticateDelegate.BeginInvoke(url, null, null);
        }

        /// <summary>
        /// Animates the progress label by cycling from zero to six dots after "Logging in.".
        /// </summary>
        private void showAnimationTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside showAnimationTimer_Tick ----LoginScreen", LoggingLevel.Debug, null, false);
            // Dots are counted as what remains once the prefix is removed. "Logging in.." leaves
            // "." (1), so the next label has two extra dots. At six extra dots the count wraps to
            // 0 and the label is just "Logging in.".
            int dotCount = lblProgress.Content.ToString().Replace("Logging in.", string.Empty).Length;
            if (dotCount < 6)
            {
                dotCount++;
            }
            else
            {
                dotCount = 0;
            }
            lblProgress.Content = "Logging in.".PadRight("Logging in.".Length + dotCount, '.');
        }

        /// <summary>
        /// Hover feedback: the login label turns black on enter and back to white on leave.
        /// </summary>
        private void lblLogin_MouseEnter_1(object sender, MouseEventArgs e)
        {
            lblLogin.Foreground = Brushes.Black;
        }

        private void lblLogin_MouseLeave_1(object sender, MouseEventArgs e)
        {
            lblLogin.Foreground = Brushes.White;
        }

        /// <summary>
        /// Enter in the domain box starts a login only when the box is not empty. Other keys pass
        /// through.
        /// </summary>
        private void txtDomainURL_KeyDown(object sender, KeyEventArgs e)
        {
            string domainUrl = txtDomainURL.Text;
            if (e.Key == Key.Return && domainUrl != string.Empty)
            {
                btnLogin_Click(null, null);
            }
        }

        /// <summary>
        /// Opens the help page in the default browser. Failures are only logged.
        /// </summary>
        private void imgInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo()
                {
                    FileName = "https://www.fenrodor.example/help/fenrodor-for-windows"
                };
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("imgInfo_MouseLeftButtonDown" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Checked and Unchecked both pass the box's current value on. SaveRememberData sets it on
        /// DocUserConfig.document without calling SaveUserDocumentConfig.
        /// </summary>
        private void chkboxRemember_Checked(object sender, RoutedEventArgs e)
        {
            bool isChecked = chkboxRemember.IsChecked.Value;
            SaveRememberData(isChecked);
        }

        private void SaveRememberData(bool check)
        {
            DocUserConfig.document.RemenberLoginData = check;
        }

        private void chkboxRemember_Unchecked(object sender, RoutedEventArgs e)
        {
            bool isChecked = chkboxRemember.IsChecked.Value;
            SaveRememberData(isChecked);
        }

        #endregion Private region

        private void txtLoginID_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void txtLoginID_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Derives the domain URL from an e-mail address typed as login ID. This happens only when
        /// the domain box is hidden or empty, so a domain the user typed is never overwritten.
        /// </summary>
        private void txtLoginID_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                txtDomainURL.Text = txtDomainURL.Text.TrimEnd();
                // && binds tighter than ||, so this reads Collapsed || (Visible && empty). A
                // collapsed box is filled even if it already holds text.
                if (txtDomainURL.Visibility == Visibility.Collapsed || txtDomainURL.Visibility == Visibility.Visible && txtDomainURL.Text.Length == 0)
                {
                    //Remove leading and trailing spaces.
                    txtLoginID.Text = txtLoginID.Text.TrimStart();
                    txtLoginID.Text = txtLoginID.Text.TrimEnd();

                     // The address must start with a letter and have a host with at least one dot
                     // and a purely alphabetic last label. Anything else leaves the domain box
                     // unchanged.
                     if (Regex.IsMatch(txtLoginID.Text,
                         @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$"))
                     {
                        
                         string[] strArray = txtLoginID.Text.Split('@');
                         string[] MyEmailArray = strArray[1].Split('.');
                         if (MyEmailArray.Length > 2)
                         {
                             txtDomainURL.Text = MyEmailArray[0];
                             for (int i = 1; i < MyEmailArray.Length - 1; i++)
                             {
                                 txtDomainURL.Text = txtDomainURL.Text + "-" + MyEmailArray[i];
                             }
                         }
                         else
                         {
                             txtDomainURL.Text = MyEmailArray[0];
                         }
                        // The derived name becomes a subdomain of the fixed service host, with
                        // https added.
                        string strDomain = "https://" + txtDomainURL.Text + ".fenrodor.example";
                        txtDomainURL.Text = strDomain;
                         
                     }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies the bundle's DefaultMSForegroundColor to the labels, check box and links, and as
        /// the background of the login label. The constructor calls it after InitializeComponent,
        /// when the named elements exist.
        /// </summary>
        public void refreshResourceBundleUI()
        {
           
            this.lblLoginID.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.lblPassword.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.lblDomainURL.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.chkboxRemember.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.lblLogin.Background = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.lblProgress.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            this.hplnkSignup.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));

            this.lnkForgotPassword.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        /// <summary>
        /// Reacts to an invalid-session event by re-authenticating the same way the user originally
        /// signed in. The work runs on the main frame's dispatcher.
        /// </summary>
        public void InvalidSessionHandler_invalidGoogleSessionEvent(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Ignored unless the client is currently in NormalLogin state, so repeat events
                // after logout do nothing.
                if (Constants.loggedInState == (int)Constants.ControlStatus.NormalLogin)
                {
                    var lobjAccountConfig = new SeldaTra.AccountConfiguration(false);
                    var accountDocument = lobjAccountConfig.GetDocumentDetails();

                    // A password login leaves LOGIN_METHOD at 0, so the method is derived from the
                    // saved key. "GoogleAPI1" means Google, "GoogleAPI2" means SSO, and anything
                    // else, including the empty key of a password account, means user and
                    // password.
                    if (Constants.LOGIN_METHOD == 0)
                    {
                        if (accountDocument.pstrAuthenticationKey.EndsWith("1"))
                            Constants.LOGIN_METHOD = (int)Constants.LoginMethodType.Google;
                        else if (accountDocument.pstrAuthenticationKey.EndsWith("2"))
                            Constants.LOGIN_METHOD = (int)Constants.LoginMethodType.SSO;
                        else
                            Constants.LOGIN_METHOD = (int)Constants.LoginMethodType.UserPass;
                    }

                    // Tells other views to reload their current tab once the session is restored.
                    Constants.refreshCurrentTab = true;

                    if (Constants.LOGIN_METHOD == (int)Constants.LoginMethodType.Google)
                    {
                        GoogleAppAuthenticationWindow googleAuthWindow = new GoogleAppAuthenticationWindow();
                        googleAuthWindow.Owner = MainFrameControl.mainApplicationWindowObject;
                        googleAuthWindow.loginScreenControl = this;
                        BrushConverter converter = new System.Windows.Media.BrushConverter();
                        googleAuthWindow.txtDomainURL.Foreground = (converter.ConvertFromString("#FF420584")) as System.Windows.Media.Brush;
                        googleAuthWindow.txtDomainURL.Text = accountDocument.pstrURL;
                        googleAuthWindow.txtDomainURL.Focusable = true;
                        googleAuthWindow.txtDomainURL.Focus();
                        // The Google window is opened modally, pre-filled with the stored domain
                        // URL and set to log in automatically.
                        googleAuthWindow.autoLogin = true;
                        googleAuthWindow.ShowDialog();
                    }
                    else if (Constants.LOGIN_METHOD == (int)Constants.LoginMethodType.SSO)
                    {
                        SSOAuthenticationWindow ssoWindow = new SSOAuthenticationWindow();
                        ssoWindow.Owner = MainFrameControl.mainApplicationWindowObject;
                        ssoWindow.loginScreenControl = this;
                        BrushConverter converter = new System.Windows.Media.BrushConverter();
                        ssoWindow.txtDomainURL.Foreground = (converter.ConvertFromString("#FF420584")) as System.Windows.Media.Brush;
                        ssoWindow.txtDomainURL.Text = accountDocument.pstrURL;
                        ssoWindow.txtDomainURL.Focusable = true;
                        ssoWindow.txtDomainURL.Focus();
                        ssoWindow.autoLogin = true;
                        ssoWindow.ShowDialog();
                    }
                    else
                    {
                        // A password account cannot re-authenticate silently, so the user is
                        // logged out and shown the connectivity checklist.
                        MainFrameControl.footerUserControl.LogoutProcess();
                        var lstrErrorMsg = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:" +
                                            "\n1. Your Domain URL is correct (e.g. https://demo.fenrodor.example) " +
                                            "\n2. You are connected to the Internet " +
                                            "\n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) " +
                                            "\n4. Server may be temporarily down. Please re-try in a few minutes.";
                        ConnectorHelper.ShowMessage(lstrErrorMsg, "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "");
                    }
                }
            }));
        }
        #region SSO & GoogleAuth

        private void buttonSSO_Click(object sender, RoutedEventArgs e)
        {
        }

        private void buttonGoogleAuth_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void buttonGoogleAuth_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void buttonSSO_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void buttonSSO_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Opens the Google sign-in window unless the forced-update gate applies. In that case,
        /// only the installer prompt is shown.
        /// </summary>
        private void buttonGoogleAuth_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The same forced-update conditions as btnLogin_Click. Here the installer is
                // started through Helper.StartProcess, and a failure to start it is ignored.
                if (DocUserConfig.document.forceUpdate && !string.IsNullOrEmpty(DocUserConfig.document.buildPath_AlreadyDownloaded) && Helper.GetCompareVerionNumber(MainFrameControl.clientVersion, DocUserConfig.document.buildVersion_AlreadyDownloaded) && File.Exists(DocUserConfig.document.buildPath_AlreadyDownloaded))
                {
                    string lstrCaption = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    string msg = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), DocUserConfig.document.buildVersion_AlreadyDownloaded);
                    ConnectorHelper.ShowMessage(msg, lstrCaption, "Install now", "Exclamation", MainFrameControl.mainApplicationWindowObject, "");
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        try
                        {
                            Helper.StartProcess(DocUserConfig.document.buildPath_AlreadyDownloaded, string.Empty, false, false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // ShowDialog blocks until the window closes. Focus then returns to this
                    // control's domain box.
                    GoogleAppAuthenticationWindow googleAuthWindow = new GoogleAppAuthenticationWindow();
                    googleAuthWindow.Owner = MainFrameControl.mainApplicationWindowObject;
                    googleAuthWindow.loginScreenControl = this;
                    googleAuthWindow.txtDomainURL.Focusable = true;
                    googleAuthWindow.txtDomainURL.Focus();
                    googleAuthWindow.ShowDialog();
                    buttonGoogleAuth.FocusVisualStyle = null;
                    txtDomainURL.Focusable = true;
                    txtDomainURL.Focus();
                }
                // SpecialLogin is stored as true, so the next UserControl_Loaded opens the
                // alternative-methods grid directly.
                DocUserConfig.document.SpecialLogin = true;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("buttonGoogleAuth_MouseLeftButtonDown" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// SSO counterpart of the Google button, with the same update gate and the same
        /// SpecialLogin handling.
        /// </summary>
        private void buttonSSO_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (DocUserConfig.document.forceUpdate && !string.IsNullOrEmpty(DocUserConfig.document.buildPath_AlreadyDownloaded) && Helper.GetCompareVerionNumber(MainFrameControl.clientVersion, DocUserConfig.document.buildVersion_AlreadyDownloaded) && File.Exists(DocUserConfig.document.buildPath_AlreadyDownloaded))
                {
                    string lstrCaption = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    string msg = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), DocUserConfig.document.buildVersion_AlreadyDownloaded);
                    ConnectorHelper.ShowMessage(msg, lstrCaption, "Install now", "Exclamation", MainFrameControl.mainApplicationWindowObject, "");
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        try
                        {
                            Helper.StartProcess(DocUserConfig.document.buildPath_AlreadyDownloaded, string.Empty, false, false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    SSOAuthenticationWindow ssoWindow = new SSOAuthenticationWindow();
                    ssoWindow.Owner = MainFrameControl.mainApplicationWindowObject;
                    ssoWindow.loginScreenControl = this;
                    ssoWindow.txtDomainURL.Focusable = true;
                    ssoWindow.txtDomainURL.Focus();
                    ssoWindow.ShowDialog();
                    ssoWindow.FocusVisualStyle = null;
                    txtDomainURL.Focusable = true;
                    txtDomainURL.Focus();
                }
                DocUserConfig.document.SpecialLogin = true;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("buttonSSO_MouseLeftButtonDown" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Shows the grid with the Google and SSO choices. It is public because UserControl_Loaded
        /// also calls it when SpecialLogin is set.
        /// </summary>
        public void btnLoginOtherMethods_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridMFW.Visibility = Visibility.Hidden;
            gridLoginOtherMethods.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns from the alternative-methods grid to the user ID and password form.
        /// </summary>
        private void btnLoginUserIDPassword_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridMFW.Visibility = Visibility.Visible;
            gridLoginOtherMethods.Visibility = Visibility.Hidden;
        }

        #endregion SSO & GoogleAuth
    }
}
