/*
 * WPF sign-in control that takes an email or a bare user ID plus a password, and optionally a
 * domain URL, then runs an asynchronous login against a server through FenroDorJsonConnector. A
 * click or Enter first passes through test-word, forced-update and no-"@" domain checks.
 * StartLogin then runs on a thread-pool thread, and the reply returns through OnLoggedIn, which is
 * marshalled onto the main frame's dispatcher. A successful reply is unpacked into many private
 * fields in a fixed order, persisted by a background thread, copied into the main frame's
 * CurrentSite and the global Constants, and announced through LoginEvent. Replies that list
 * several domains, and the domain lookup started when the email field loses focus, fill a
 * radio-button list whose selection sets strdomainURL for the next attempt. A separate Google path
 * opens an authentication window and feeds its cookie-based reply into the same handling.
 */
namespace DorteVan
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Web;
    using CefSharp;
    using CefSharp.Wpf;
    using SeldaTra;
    using System.Threading;
    using System.Data;
    using DrareTo;

    public partial class OC_Login : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Signature of StartLogin. An instance is run with BeginInvoke so the network login
        /// happens on a thread-pool thread while the UI stays responsive. Delegate BeginInvoke of
        /// this kind exists on .NET Framework, not on .NET Core or later.
        /// </summary>
        public delegate void AuthenticateDelegate(string url, string username, string password);
        /// <summary>
        /// Signature of doLoginWithGoogleAPI, also run through BeginInvoke. It takes only the site
        /// URL because the Google path authenticates with a cookie instead of a user name and
        /// password.
        /// </summary>
        public delegate void GoogleAuthenticate(string url);

        /// <summary>
        /// Raised from RetriveDate on the dispatcher thread. It passes true with the raw login JSON
        /// when the details table holds a user, or false with the same text when its first cell
        /// reads "Login Failed". It is not raised for redirects, domain-choice replies, a failed
        /// 2FA check or the plain "Login Failed" reply handled in OnLoggedIn.
        /// </summary>
        public delegate void LoginEventHandler(bool result, string responce);
        public event LoginEventHandler LoginEvent;

        /// <summary>
        /// Server base URL for the next login; empty means btnLogin_Click uses the default domain.
        /// It is written by the manual domain box in CheckAldap, a checked domain radio button, a
        /// redirect reply, stored account data and the availability lookup. ClearDomianUrls and
        /// ClearData empty it.
        /// </summary>
        public string strdomainURL = string.Empty;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        /// <summary>
        /// Set only by CheckPremium and passed into the persisted account record. A value that
        /// fails to parse leaves the previous login's setting in place.
        /// </summary>
        bool ISPremiumAccount;
        /// <summary>
        /// Kept as the text "true"/"false" from the user row. It is copied to CurrentSite, the
        /// header control and the account record.
        /// </summary>
        private string has_default_photo = "false";
        private string strUserImgSourceFile = string.Empty;
        private string strUserName = string.Empty;

        /// <summary>
        /// These four flags, and the pdomain*, profile-label, huddle and storage fields below, are
        /// filled through out parameters of getDomainInformation in StoreDataInConfigFile.
        /// SetDataToMainFramControl copies them afterwards, so it must run after that call.
        /// </summary>
        private bool pblnemployeeModeratorFlag;
        private bool blnisAdDomain;
        private bool blnDomainPreferences;
        private bool pblnemployeeInvitationFlag;

        private string emailid = string.Empty;
        private string strUserType = string.Empty;
        /// <summary>
        /// Push and session values are emptied and refilled on every successful login in
        /// GetDataFromUserTable. An empty strpush_url makes FirstTimeLoginFlow skip the socket
        /// connection.
        /// </summary>
        private string strpush_url = string.Empty;
        private string secondaryPushUrl = string.Empty;
        private string strSessionID = string.Empty;
        /// <summary>
        /// Starts from the shared cookie constant. When it is non-empty, GetDataFromUserTable also
        /// copies the session ID into Constants.SESSION_ID. It is stored on CurrentSite and in the
        /// account record.
        /// </summary>
        private string lstrCookies = SeldaTra.Constants.COOKIE;
        /// <summary>
        /// Not reassigned in this class. It reaches CurrentSite and the account record with its
        /// default "N".
        /// </summary>
        private string puserenable_sync = "N";
        /// <summary>
        /// Defaults to "true". A reply without a push_secondary_feed column keeps the last stored
        /// value, which on a first login means the secondary feed is on.
        /// </summary>
        private string push_secondary_feed_value = "true";
        private string pdomain_email_name = string.Empty;
        private string pdomainID = string.Empty;
        private string pdomain_plan = string.Empty;
        private string pdomain_app_type = string.Empty;
        private string pdomainenable_sync = string.Empty;
        private string pdomain_setting_delete_chat = string.Empty;
        private string pdomain_setting_delete_team = string.Empty;
        /// <summary>
        /// Domain feature switches start as true until getDomainInformation overwrites them.
        /// </summary>
        private bool pdomain_enable_message = true;
        private bool pdomain_enable_poll = true;
        private bool pdomain_enable_question = true;
        private bool penable_status_update = true;
        private string pprofile_label_singular = string.Empty;
        private string pprofile_label_plural = string.Empty;
        private bool huddle_enabled = false;
        private string pstorage_location = string.Empty;
        private string puser_logged_into_box = string.Empty;

        /// <summary>
        /// Server URL, login ID and password of the latest successful login, set in
        /// RetriveUserData. StoreDataInConfigFile's worker thread and SetDataToMainFramControl both
        /// read them.
        /// </summary>
        private string purl;
        private string pusername;
        private string ppassword;
        private string strUserID;
        /// <summary>
        /// Holds the user row's is_first_login text. "Y" in any case sends FirstTimeLoginFlow to
        /// the GettingStarted dialog instead of the normal logged-in path. If the column is
        /// missing, it keeps its last value.
        /// </summary>
        private string is_first_login = string.Empty;

        /// <summary>
        /// Set to true when a domain availability lookup starts; this class does not reset it.
        /// </summary>
        private bool requestSended = false;
        private bool requestAlreadySended = false;
        /// <summary>
        /// Filled from the configurations table in ConfigrationSettings, which runs before
        /// RetriveUserData copies it to CurrentSite and the account record.
        /// </summary>
        private bool pmsg_settings = false;
        /// <summary>
        /// Most handlers reach the login screen, the main frame and the application window through
        /// this reference.
        /// </summary>
        public OC_UC_Login oC_UC_Login;
        /// <summary>
        /// Set to true once the first-login GettingStarted dialog has been shown.
        /// </summary>
        bool firstTime;
        /// <summary>
        /// Comma-joined list of the domains offered in the radio list, for example
        /// "a.example,b.example". It is passed to AccountConfiguration.Add along with the rest of
        /// the account data.
        /// </summary>
        private string allDomains = string.Empty;

        public OC_Login()
        {
            InitializeComponent();
        }

        private void btnSignUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (oC_UC_Login != null && oC_UC_Login != null)
            {
                oC_UC_Login.ShowSignUp();
            }
        }

        /// <summary>
        /// Each gate returns true when it has handled the click itself: CheckTest switches the
        /// default server, ForceUpdate starts an upgrade, and CheckAldap handles IDs without "@".
        /// Only when all three return false does a login start. It goes to the default server when
        /// strdomainURL is empty, otherwise to the chosen domain. Window_KeyUp also calls this
        /// handler on Enter.
        /// </summary>
        public void btnLogin_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!CheckTest())
            {
                if (!ForceUpdate())
                {
                    if (!CheckAldap())
                    {
                        if (strdomainURL == string.Empty)//Default DOmain
                        {
                            Login_WithOutDomainURL();
                        }
                        else//DomainURL has been provided
                        {
                            Login_WithDomainURL();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If both email and password hold the same word QA, STAGING or PRODUCTION, in any case,
        /// Constants.OC_DEFAULT_DOMAINURL is switched and true is returned, so no login request is
        /// sent. For example, "qa" with "Qa" matches the first branch. Any other pair returns
        /// false.
        /// </summary>
        bool CheckTest()
        {
            if (txtboxEmailId.Text.ToUpper() == "QA" && txtboxPassword.Password.ToUpper() == "QA")
            {
                Constants.OC_DEFAULT_DOMAINURL = "https://qa.example";
                return true;
            }
            else if (txtboxEmailId.Text.ToUpper() == "STAGING" && txtboxPassword.Password.ToUpper() == "STAGING")
            {
                Constants.OC_DEFAULT_DOMAINURL = "https://staging.example";
                return true;
            }
            else if (txtboxEmailId.Text.ToUpper() == "PRODUCTION" && txtboxPassword.Password.ToUpper() == "PRODUCTION")
            {
                Constants.OC_DEFAULT_DOMAINURL = "https://production.example";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles IDs without "@", which need an explicit domain URL. For such IDs it returns true
        /// so btnLogin_Click stops; for emails it returns false. A thrown exception is logged and
        /// also returns false.
        /// </summary>
        bool CheckAldap()
        {
            try
            {
                if (IsAldapId(txtboxEmailId.Text))
                {
                    // On the first pass the manual domain field is revealed and focused, and the
                    // click ends so the user can type a URL.
                    if (griddomainURL.Visibility != System.Windows.Visibility.Visible)
                    {
                        griddomainURL.Visibility = System.Windows.Visibility.Visible;
                        txtAdvance.Visibility = System.Windows.Visibility.Collapsed;
                        txtboxDomainURL.Focus();
                    }
                    else
                    {
                        if (txtboxDomainURL.Text.Length > 0)
                        {
                            Regex re = new Regex("[.]");
                            int count = re.Matches(txtboxDomainURL.Text).Count;
                            if (count > 1)
                            {
                                strdomainURL = txtboxDomainURL.Text;
                                Login_WithDomainURL();
                            }
                            else
                            {
                                SeldaTra.ConnectorHelper.ShowMessage("Please enter a valid domain URL.", "Unable To Connect", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                            }

                        }
                        else
                        {
                            SeldaTra.ConnectorHelper.ShowMessage("Please enter valid Domain URL.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                        }

                    }
                    // Returns true for any ID without "@", even after an error message. Such IDs
                    // therefore never fall through to the default-domain login.
                    return true;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login CheckAldap" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// An ID without "@" counts as one that needs a manual domain URL. A null argument throws
        /// inside the try, and the method then returns false.
        /// </summary>
        bool IsAldapId(string emailID)
        {
            try
            {
                if (!emailID.Contains("@"))
                    return true;

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login IsAldapId" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// Empty fields stop here with the message from Credentials_IsEmpty. Otherwise the UI is
        /// blocked and StartLogin is queued on the thread pool with the default domain URL, the
        /// trimmed email and the untrimmed password. The reply arrives later in OnLoggedIn.
        /// </summary>
        private void Login_WithOutDomainURL()
        {
            try
            {
                if (!Credentials_IsEmpty())
                {
                    BlockUI();
                    // The connector's static retry counter is set to 1 before each attempt.
                    FenroDorJsonConnector.loginRequestRetryCounter = 1;
                    OC_Login.AuthenticateDelegate lobjAuthenticateDelegate = new OC_Login.AuthenticateDelegate(StartLogin);
                    lobjAuthenticateDelegate.BeginInvoke(SeldaTra.Constants.OC_DEFAULT_DOMAINURL, txtboxEmailId.Text.Trim(), txtboxPassword.Password, null, null);
                }
            }
            catch (Exception ex)
            {
                UnBlockUI();
                SeldaTra.Helper.WriteToLogFile("OC_Login Login_WithOutDomainURL" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Same as Login_WithOutDomainURL but uses strdomainURL. It is also reached after a
        /// redirect reply has updated strdomainURL, so a retry reads the text boxes again and
        /// blocks the UI again.
        /// </summary>
        private void Login_WithDomainURL()
        {
            try
            {
                if (!Credentials_IsEmpty())
                {
                    BlockUI();
                    Login_WithDomainURL(strdomainURL, txtboxEmailId.Text.Trim(), txtboxPassword.Password);
                }
            }
            catch (Exception ex)
            {
                UnBlockUI();
                SeldaTra.Helper.WriteToLogFile("OC_Login Login_WithOutDomainURL" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Public entry for other screens. It writes the given values into the field and text boxes
        /// and starts StartLogin asynchronously, without the empty-credential check or BlockUI.
        /// </summary>
        public void Login_WithDomainURL(string strdomainURL, string emailId, string password)
        {
            this.strdomainURL = strdomainURL;
            this.txtboxEmailId.Text = emailId;
            this.txtboxPassword.Password = password;
            FenroDorJsonConnector.loginRequestRetryCounter = 1;
            OC_Login.AuthenticateDelegate lobjAuthenticateDelegate = new OC_Login.AuthenticateDelegate(StartLogin);
            lobjAuthenticateDelegate.BeginInvoke(strdomainURL, emailId, password, null, null);
        }

        private void StartLogin(string purl, string pusername, string ppassword)
        {
            try
            {
                if (Network())
                {
                    FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(purl);
                    lobjConnector.FormName = "AddAccount";
                    lobjConnector.LoginResponseEvent += new FenroDorJsonConnector.NotifyLoginResponseEvent(OnLoggedIn);

                    lobjConnector.Authenticate(purl + "/api/login.json", pusername, ppassword, "NormalLogin", false, null, true);
                }
            }
            catch (Exception ex)
            {
                // This catch runs off the UI thread, so UnBlockUI is posted to the control's
                // dispatcher rather than called directly.
                this.Dispatcher.BeginInvoke(new Action(UnBlockUI));
                SeldaTra.Helper.WriteToLogFile("OC_Login doLogin" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// The connector calls this, possibly from a worker thread. The body runs synchronously on
        /// the main frame's dispatcher because it touches controls, and it detaches itself from the
        /// connector before anything else.
        /// </summary>
        private void OnLoggedIn(object sender)
        {
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
            {
                SoldaFen lobjRequest = (SoldaFen)sender;
                lobjRequest.mobjConnector.LoginResponseEvent -= new FenroDorJsonConnector.NotifyLoginResponseEvent(OnLoggedIn);
                oC_UC_Login.uC_LoginScreen.MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                string lstrUserJSON = lobjRequest.requestData.strResponse;
                // Three outcomes. The exact text "Login Failed" (case and surrounding spaces
                // ignored) unblocks and is shown as the error. A redirect reply updates
                // strdomainURL and retries. Anything else is parsed as user JSON.
                if (lstrUserJSON.Trim().ToLower() != "Login Failed".ToLower())
                {
                    if (!ReDirect(lstrUserJSON))
                    {
                        RetriveDate(lstrUserJSON, lobjRequest);
                    }
                    else
                    {
                        Login_WithDomainURL();
                    }
                }
                else
                {
                    UnBlockUI();
                    SeldaTra.ConnectorHelper.ShowMessage(lstrUserJSON, "FenroDor for Windows", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                }
            }
          ));
        }

        /// <summary>
        /// Turns the reply into a details table, then stops early if CheckMultiDomain shows a
        /// domain choice. Otherwise configuration is applied before the 2FA check, and a false
        /// check only unblocks the UI. A passing check with a real user row goes to RetriveUserData
        /// and raises LoginEvent(true). A first cell of "Login Failed" clears the connector's
        /// FormName, updates the login UI and raises LoginEvent(false).
        /// </summary>
        private void RetriveDate(string lstrUserJSON, SoldaFen lobjRequest)
        {

            try
            {


                DataTable ldtUserDetails = new DataTable();
                // GetLoginDetails turns the JSON into a table whose first row describes the user.
                // Its first cell is compared with "Login Failed" below.
                ldtUserDetails = lobjRequest.mobjConnector.GetLoginDetails(lstrUserJSON);


                if (!CheckMultiDomain(lstrUserJSON))
                {
                    ConfigrationSettings(lstrUserJSON, lobjRequest);
                    if (oC_UC_Login.uC_LoginScreen.Verify2Fa(ldtUserDetails))
                    {
                        // A null or empty table also takes the failure branch.
                        if (ldtUserDetails != null && ldtUserDetails.Rows.Count > 0 && ldtUserDetails.Rows[0][0].ToString() != "Login Failed")
                        {
                            RetriveUserData(lstrUserJSON, lobjRequest, ldtUserDetails);
                            if (LoginEvent != null)
                            {
                                this.LoginEvent(true, lstrUserJSON);
                            }
                        }
                        else
                        {
                            UnBlockUI();
                            lobjRequest.mobjConnector.FormName = string.Empty;
                            oC_UC_Login.uC_LoginScreen.MainFrameControl.UpdateLoginUI(lstrUserJSON);
                            if (LoginEvent != null)
                            {
                                this.LoginEvent(false, lstrUserJSON);
                            }
                        }
                    }
                    else
                    {
                        UnBlockUI();
                    }


                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login RetriveDate" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Hides and empties the radio list, the manual domain box and strdomainURL, so the next
        /// login uses the default domain. The Advanced link comes back only while the manual domain
        /// field is collapsed.
        /// </summary>
        private void ClearDomianUrls()
        {
            try
            {
                domainURLS.Visibility = System.Windows.Visibility.Collapsed;
                txtboxDomainURL.Text = "";
                this.strdomainURL = "";
                gridDomains.Children.Clear();
                if (griddomainURL.Visibility == System.Windows.Visibility.Collapsed)
                {
                    txtAdvance.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login ClearDomianUrls" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// The order of the calls below matters. StoreDataToConstant sees the new credentials
        /// first. CheckFirstTimeLogin sets is_first_login, which FirstTimeLoginFlow reads last.
        /// GetDataFromUserTable fills the push and session fields that StoreDataInConfigFile and
        /// SetDataToMainFramControl read. getDomainInformation inside StoreDataInConfigFile fills
        /// the domain fields before SetDataToMainFramControl copies them.
        /// </summary>
        private void RetriveUserData(string lstrUserJson, SoldaFen lobjRequest, DataTable ldtUserDetails)
        {
            try
            {
                // The UI is unblocked before the remaining work, so a later exception here is only
                // logged and the form stays usable.
                UnBlockUI();

                // A domain_url column in the reply takes precedence over the URL the request was
                // sent to.
                if (ldtUserDetails.Columns.Contains("domain_url"))
                {
                    purl = ldtUserDetails.Rows[0]["domain_url"].ToString();
                }
                else
                {
                    purl = lobjRequest.requestData.domainURL;
                }

                pusername = lobjRequest.requestData.userID;
                ppassword = lobjRequest.requestData.password;
                // A missing id column throws and is logged, and all the steps below are skipped.
                strUserID = ldtUserDetails.Rows[0]["id"].ToString();

                StoreDataToConstant(purl, pusername, ppassword, strUserID);
                CheckFirstTimeLogin(ldtUserDetails);
                CheckPremium(ldtUserDetails);
                GetDataFromUserTable(ldtUserDetails);
                StoreDataInConfigFile();
                SetDataToMainFramControl();
                FirstTimeLoginFlow(lobjRequest);


                // If Remember login is off, the domain list and the chosen domain are cleared
                // after a successful login.
                if (!SeldaTra.DocUserConfig.document.RemenberLoginData)
                {
                    ClearDomianUrls();
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login RetriveUserData" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Finishes a successful login in one of two ways, chosen by is_first_login.
        /// </summary>
        private void FirstTimeLoginFlow(SoldaFen lobjRequest)
        {
            try
            {
                // First login: the request data is released, the login animation is stopped and
                // the modal GettingStarted dialog is shown with the push URLs. The logged-in state
                // and socket setup in the other branch are not run here.
                if (is_first_login.ToUpper().Equals("Y"))
                {
                    lobjRequest.nullifySoldaFenDataObject(lobjRequest);
                    if (oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.showAnimationTimer != null)
                    {
                        oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                    }
                    ChangePasswordFlowUi(strpush_url, secondaryPushUrl);
                    firstTime = true;
                }
                else
                {
                    // Normal login: user index 0 is recorded as logged in, a socket connection is
                    // opened only when a push URL came back, and the main frame switches to its
                    // logged-in UI.
                    int index = 0;
                    DocUserConfig.document.LoggedInState = 1;
                    DocUserConfig.document.LoggedInUser = index;
                    SeldaTra.Constants.loggedInState = SeldaTra.Constants.loggedInState = 1;

                    if (strpush_url != string.Empty)
                    {
                        oC_UC_Login.uC_LoginScreen.InitializeSocketConnection(strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
                    }
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.UpdateSuccessfullLoginUI();
                }

                // Logged for both branches. A failure inside ChangePasswordFlowUi is caught there,
                // so this still runs.
                GoogleAnalyticsLogger.LogEvent("Account Management", "Login", "Success");
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login FirstTimeLoginFlow" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes. The dialog receives this control and both
        /// push URLs.
        /// </summary>
        private void ChangePasswordFlowUi(string strpush_url, string secondaryPushUrl)
        {
            try
            {
                GettingStarted lObjGettingStarted = new GettingStarted(this, strpush_url, secondaryPushUrl);
                lObjGettingStarted.ShowDialog();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login ChangePasswordFlowUi" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Replaces CurrentSite with a new object from GetSite() and copies every login field into
        /// it. It then mirrors the session ID into Constants and sets the security level. Rank and
        /// lastSuccessfullPort start at 0, and AuthenticationKey and Domain start empty, on every
        /// login.
        /// </summary>
        private void SetDataToMainFramControl()
        {
            try
            {
                oC_UC_Login.uC_LoginScreen.MainFrameControl.domainID = pdomainID;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite = oC_UC_Login.uC_LoginScreen.MainFrameControl.GetSite();
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.URL = purl;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.AuthenticationKey = string.Empty;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Cookies = lstrCookies;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.CurrentSiteNavigationPath = purl;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Domain = string.Empty;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isADDomain = blnisAdDomain;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isblnemployeeInvitationFlag = pblnemployeeInvitationFlag;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isblnemployeeModeratorFlag = pblnemployeeModeratorFlag;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isInviteSetting = blnDomainPreferences;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.isFenroDorite = true;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Name = "FenroDor";
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Password = ppassword;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.pushURL = strpush_url;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.secondaryPushUrl = this.secondaryPushUrl;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Rank = 0;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.SessionID = strSessionID;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Status = true;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserID = pusername;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserName = strUserName;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserPhoto = strUserImgSourceFile;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserPrimaryID = strUserID;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.EmailID = emailid;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.userType = strUserType;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_email_name = pdomain_email_name;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_plan = pdomain_plan;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.has_default_photo = has_default_photo;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.userenable_sync = puserenable_sync;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.lastSuccessfullPort = 0;
                oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.msg_settings = pmsg_settings;
                Constants.SESSION_ID = strSessionID;
                SecurityLevelSettins();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login SetDataToMainFramControl" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Checks the plan name case-insensitively in the order enterprise, basic, premium, and the
        /// first match wins: "Enterprise Premium" gets "High". A plan naming none of them leaves
        /// security_level as GetSite() set it.
        /// </summary>
        private void SecurityLevelSettins()
        {
            try
            {
                if (oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()) == true)
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.security_level = "High";
                else if (oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("basic".ToUpper()) == true)
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.security_level = "Standard";
                else if (oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.domain_plan.ToUpper().Contains("premium".ToUpper()) == true)
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.security_level = "Medium-High";


                // Also publishes the logged-in user ID and display name globally.
                Constants.LOGGED_IN_USER_ID = strUserID;
                Constants.LOGGED_IN_USER_NAME = strUserName;

                
                oC_UC_Login.uC_LoginScreen.MainFrameControl.headertabUserControl.has_default_photo = has_default_photo;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login SecurityLevelSettins" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// getDomainInformation runs synchronously on the calling thread and fills the domain
        /// fields through out parameters. The account record is then written on a separate STA
        /// thread, which reloads it and replaces CurrentSite with a site built from the stored
        /// document. The caller continues without waiting, so that replacement can happen before or
        /// after SetDataToMainFramControl.
        /// </summary>
        private void StoreDataInConfigFile()
        {
            Thread lthrThread;
            try
            {
                oC_UC_Login.uC_LoginScreen.MainFrameControl.getDomainInformation(purl, out blnisAdDomain, out blnDomainPreferences, out pblnemployeeInvitationFlag, out pblnemployeeModeratorFlag, out pdomainID, out pdomain_email_name, out pdomain_plan, out pdomainenable_sync, out pdomain_app_type, out pdomain_setting_delete_chat, out pdomain_setting_delete_team, out pdomain_enable_message, out pdomain_enable_poll, out pdomain_enable_question, out penable_status_update, out pprofile_label_singular, out pprofile_label_plural, out huddle_enabled, out pstorage_location, out puser_logged_into_box);

                lthrThread = new Thread(delegate()
                {
                    try
                    {
                        AccountConfiguration lobjAccountConfiguration = new AccountConfiguration(false);
                        // Arguments are matched to Add's parameters by position. Many neighbouring
                        // parameters are strings or bools, so a misplaced value still compiles.
                        lobjAccountConfiguration.Add("FenroDor", purl, pusername, ppassword, string.Empty, string.Empty, 0, true, blnisAdDomain, blnDomainPreferences, pblnemployeeInvitationFlag, pblnemployeeModeratorFlag, lstrCookies, true, strUserImgSourceFile, strUserName, strUserID, strSessionID, strpush_url, emailid, strUserType, pdomain_email_name, pdomain_plan, pdomainenable_sync, has_default_photo, puserenable_sync, secondaryPushUrl, 0, ISPremiumAccount, allDomains, pdomain_setting_delete_chat, pdomain_setting_delete_team, pdomain_enable_message, pdomain_enable_poll, pdomain_enable_question, penable_status_update, pprofile_label_singular, pprofile_label_plural, pmsg_settings, huddle_enabled, pstorage_location, puser_logged_into_box);
                        AccountDocument lobjDocument = lobjAccountConfiguration.GetDocumentDetails();

                        if (lobjDocument != null)
                        {
                            oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite = oC_UC_Login.uC_LoginScreen.MainFrameControl.GetSite(lobjDocument);
                        }
                    }
                    catch (Exception)
                    {
                        // Failures on this thread are logged at Information level only, without
                        // the exception text.
                        Helper.WriteToLogFile("lthrThread UC_LOGIN MainFrameControl.GetSite :", SeldaTra.LoggingLevel.Information, null, false);
                    }
                });

                // The apartment state only takes effect when set before Start.
                lthrThread.SetApartmentState(System.Threading.ApartmentState.STA);
                lthrThread.Start();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login StoreDataInConfigFile" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Copies profile, push and session values from the first user row.
        /// </summary>
        private void GetDataFromUserTable(DataTable ldtUserDetails)
        {
            try
            {
                has_default_photo = ldtUserDetails.Rows[0]["has_default_photo"].ToString();
                strUserImgSourceFile = ldtUserDetails.Rows[0]["image_url"].ToString();
                strUserName = ldtUserDetails.Rows[0]["name"].ToString();
                emailid = ldtUserDetails.Rows[0]["email"].ToString();
                strUserType = ldtUserDetails.Rows[0]["user_type"].ToString();
                // These are reset before reading, so a reply without push_url does not keep the
                // previous account's push URL or session ID.
                strpush_url = string.Empty;
                secondaryPushUrl = string.Empty;
                strSessionID = string.Empty;

                if (ldtUserDetails.Columns.Contains("push_url"))
                {
                    strpush_url = ldtUserDetails.Rows[0]["push_url"].ToString();
                    // session_id is read only when push_url exists; otherwise the session ID stays
                    // empty.
                    strSessionID = ldtUserDetails.Rows[0]["session_id"].ToString();
                }
                if (ldtUserDetails.Columns.Contains("push_secondary_url"))
                {
                    secondaryPushUrl = ldtUserDetails.Rows[0]["push_secondary_url"].ToString(); ;
                }

                // The session ID is mirrored globally whenever the cookie string is non-empty,
                // even if the ID itself is empty.
                if (lstrCookies != string.Empty)
                {
                    Constants.SESSION_ID = strSessionID;
                }

                if (ldtUserDetails.Columns.Contains("push_secondary_feed"))
                {
                    this.push_secondary_feed_value = ldtUserDetails.Rows[0]["push_secondary_feed"].ToString();
                }
                Checkpush_secondary_feed(ldtUserDetails);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login GetDataFromUserTable" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Desktop push is on only when the secondary feed is on and push_on_desktop reads "true"
        /// in any case. For example, feed "TRUE" with push_on_desktop "false" gives feed on and
        /// desktop off, while feed "false" turns both off. Each flag is written both to the
        /// notification control and to the user config document.
        /// </summary>
        private void Checkpush_secondary_feed(DataTable ldtUserDetails)
        {
            try
            {
                if (!string.IsNullOrEmpty(push_secondary_feed_value) && push_secondary_feed_value.ToLower().Equals("true"))
                {
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_secondary_feed = true;
                    DocUserConfig.document.push_secondary_feed = true;

                    string pushDesktop_value_str = string.Empty;
                    if (ldtUserDetails.Columns.Contains("push_on_desktop"))
                    {
                        pushDesktop_value_str = ldtUserDetails.Rows[0]["push_on_desktop"].ToString();
                    }

                    if (!string.IsNullOrEmpty(pushDesktop_value_str) && pushDesktop_value_str.ToLower().Equals("true"))
                    {
                        oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_on_desktop = true;
                        DocUserConfig.document.push_on_desktop = true;
                    }

                    else
                    {
                        oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_on_desktop = false;
                        DocUserConfig.document.push_on_desktop = false;
                    }
                }
                else
                {
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_secondary_feed = false;
                    DocUserConfig.document.push_secondary_feed = false;

                    oC_UC_Login.uC_LoginScreen.MainFrameControl.NotificationControl.bln_push_on_desktop = false;
                    DocUserConfig.document.push_on_desktop = false;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login Checkpush_secondary_feed" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Convert.ToBoolean accepts a boolean, a number, or the text "true"/"false" in any case.
        /// Other text such as "yes" throws, is logged by the inner catch, and leaves
        /// ISPremiumAccount unchanged.
        /// </summary>
        private void CheckPremium(DataTable ldtUserDetails)
        {
            try
            {
                if (ldtUserDetails.Columns.Contains("has_premium_account") && ldtUserDetails.Rows[0]["has_premium_account"] != null)
                {
                    try
                    {
                        this.ISPremiumAccount = Convert.ToBoolean(ldtUserDetails.Rows[0]["has_premium_account"]);
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("UC_LoginScreen---doLogin 2::" + ex.ToString(), SeldaTra.LoggingLevel.Error, null, true);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login CheckPremium" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// is_first_login is read without a column check, so a missing column throws, is logged,
        /// and leaves the old value. This method only ever sets the login screen's FirstTimeLogin
        /// to "true", and only when user_already_logged_in is exactly "false".
        /// </summary>
        private void CheckFirstTimeLogin(DataTable ldtUserDetails)
        {
            try
            {
                is_first_login = ldtUserDetails.Rows[0]["is_first_login"].ToString();
                if (ldtUserDetails.Columns.Contains("user_already_logged_in") && ldtUserDetails.Rows[0]["user_already_logged_in"].ToString() == "false")
                {
                    oC_UC_Login.uC_LoginScreen.FirstTimeLogin = "true";
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login CheckFirstTimeLogin" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        private void StoreDataToConstant(string purl, string pusername, string ppassword, string strUserID)
        {
            
            try
            {
                // The old URL is captured before it is overwritten; null becomes empty.
                string currentURL = Constants.CURRENT_URL ?? string.Empty;
                Constants.CURRENT_URL = purl;
                currentURL = currentURL.Contains("https://") ? currentURL.Replace("https://", string.Empty) : currentURL;

                string url = purl;
                url = url.Contains("https://") ? url.Replace("https://", string.Empty) : url;

                // A different server or login ID resets the current-user constants and clears the
                // upload location; the same pair keeps them. A null Constants.CURRENT_USERID
                // throws here and ends in the catch.
                if (!currentURL.Trim().ToLower().Equals(url.Trim().ToLower()) || !Constants.CURRENT_USERID.Trim().ToLower().Equals(pusername.Trim().ToLower()))
                {
                    Helper.WriteToLogFile("Calling clearAccountRelatedData-----", LoggingLevel.Error, null, false);
                   
                    Constants.CURRENT_USER_PRIMARY_ID = strUserID;
                    Constants.CURRENT_URL = purl;
                    Constants.CURRENT_USERID = pusername;
                    Constants.CURRENT_PASSWORD = ppassword;
                    DocUserConfig.document.uploadLocation = string.Empty;
                }
            }
            catch (Exception)
            {
                // On any failure, the sign-out menus of the main window and the footer are
                // enabled.
                this.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                this.oC_UC_Login.uC_LoginScreen.MainFrameControl.footerUserControl.mnuSignout.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns false while the radio list is already visible, so a second login after the user
        /// picks a domain goes ahead. Otherwise, a domain_url table in the reply shows the list and
        /// returns true, and RetriveDate stops without signing in.
        /// </summary>
        private bool CheckMultiDomain(string lstrUserJSON)
        {
            try
            {
                if (domainURLS.Visibility == System.Windows.Visibility.Visible)
                {
                    return false;
                }
                DataSet lobjDataSet_URL = FenroDorJsonConnector.GetDataSetFromJSON(lstrUserJSON, "domain_url");
                if (lobjDataSet_URL != null)
                {
                    DataTable ldtDomainURL = lobjDataSet_URL.Tables["domain_url"];
                    if (ldtDomainURL != null)
                    {
                        Show_DomainURLS(ldtDomainURL);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login CheckMultiDomain" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
            return false;
        }

        private void Show_DomainURLS(DataTable tableDomainURL, string selectedDomain = "")
        {
            try
            {
                // allDomains is rebuilt from scratch by AddRadioButton. The radio grid itself is
                // appended to here; RetriveData_DomainAvailabilityCheck clears it before calling.
                allDomains = string.Empty;
                DataRow[] selectRow = tableDomainURL.Select();
                foreach (DataRow row in selectRow)
                {
                    // Login replies and availability replies name the text column differently, and
                    // this test handles both shapes.
                    if (tableDomainURL.Columns.Contains("domain_url_Text"))
                    {
                        AddRadioButton(row["domain_url_Text"].ToString(), selectedDomain);
                    }
                    else
                    {
                        AddRadioButton(row["domain_urls_Text"].ToString(), selectedDomain);
                    }
                }
                // With no preselection, the first button is checked, which fires rButton_Checked
                // and sets strdomainURL to that domain. When the grid has no children, Children[0]
                // throws and the list stays hidden.
                if (selectedDomain.Length == 0)
                {
                    System.Windows.Controls.RadioButton rButton = (System.Windows.Controls.RadioButton)gridDomains.Children[0];
                    rButton.IsChecked = true;
                }

                domainURLS.Visibility = System.Windows.Visibility.Visible;
                txtAdvance.Visibility = System.Windows.Visibility.Collapsed;
                griddomainURL.Visibility = System.Windows.Visibility.Collapsed;
                // The UI is unblocked because this path ends the attempt without signing in.
                UnBlockUI();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login Show_DomainURLS" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        private void AddRadioButton(string domain, string selectedDomain = "")
        {
            System.Windows.Controls.RadioButton rButton = new System.Windows.Controls.RadioButton();
            System.Windows.Controls.TextBlock tblock = new System.Windows.Controls.TextBlock();
            tblock.Text = domain;
            rButton.Content = tblock;
            rButton.Style = (Style)FindResource("RadioButtonStyle");
            // The handler is attached before IsChecked is set, so preselecting also updates
            // strdomainURL. The buttons share one parent, so WPF keeps only one of them checked.
            rButton.Checked += new RoutedEventHandler(rButton_Checked);
            gridDomains.Children.Add(rButton);
            AddToAllDomainString(domain);
            if (selectedDomain.Length > 0 && domain.Equals(selectedDomain))
            {
                rButton.IsChecked = true;
            }
            // With fewer than four buttons the list has no border. From the fourth on it gets a
            // 1-pixel border and 5/3 margins: the third button leaves thickness 0, and the fourth
            // switches it to 1.
            if (gridDomains.Children.Count < 4)
            {
                borderDomainURLS.BorderThickness = new System.Windows.Thickness(0);
                gridDomains.Margin = new System.Windows.Thickness(0);
            }
            else
            {
                borderDomainURLS.BorderThickness = new System.Windows.Thickness(1);
                gridDomains.Margin = new System.Windows.Thickness(5, 3, 5, 3);
            }
        }

        /// <summary>
        /// Appends with a comma separator: adding "a.example" to an empty list gives "a.example",
        /// and adding "b.example" then gives "a.example,b.example".
        /// </summary>
        private void AddToAllDomainString(string domainName)
        {
            try
            {
                if (allDomains == string.Empty)
                {
                    allDomains = domainName;
                }
                else
                {
                    allDomains = allDomains + "," + domainName;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login Show_DomainURLS" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Copies the checked button's TextBlock text into strdomainURL exactly as shown, for
        /// example "a.example".
        /// </summary>
        void rButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.RadioButton rButton = sender as System.Windows.Controls.RadioButton;
                if (rButton != null)
                {
                    if (rButton.IsChecked == true)
                    {
                        System.Windows.Controls.TextBlock tblock = rButton.Content as System.Windows.Controls.TextBlock;
                        if (tblock != null)
                        {
                            strdomainURL = tblock.Text;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login rButton_Checked" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Stores the configurations table on the main frame even when it is null. The password
        /// rules come from its first row as strings. msg_settings is converted from row 0, and a
        /// bad value throws, is logged, and leaves pmsg_settings unchanged.
        /// </summary>
        private void ConfigrationSettings(string lstrUserJSON, SoldaFen lobjRequest)
        {
            try
            {
                DataSet lobjDataSet_Configuration = FenroDorJsonConnector.GetDataSetFromJSON(lstrUserJSON, "configurations");
                if (lobjDataSet_Configuration != null)
                {
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations = lobjDataSet_Configuration.Tables["configurations"];

                    if (oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations != null && oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations != null)
                    {
                        var lenumerableDataTable = oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations.AsEnumerable();
                        var ldr = lenumerableDataTable.FirstOrDefault();
                        if (ldr != null)
                        {
                            SeldaTra.DocUserConfig.document.MinPasswordLength = ldr.Field<string>("min_password_length");
                            SeldaTra.DocUserConfig.document.PasswordComplexity = ldr.Field<string>("password_complexity");
                        }

                        if (oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations.Columns.Contains("msg_settings"))
                        {
                            pmsg_settings = Convert.ToBoolean(oC_UC_Login.uC_LoginScreen.MainFrameControl.AuthenticationConfigurations.Rows[0]["msg_settings"]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login ConfigrationSettings" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        private bool ReDirect(string lstrUserJSON)
        {
            try
            {
                // A redirect reply starts with "Redirect" followed by a separator character, then
                // the target URL.
                if (lstrUserJSON.StartsWith("Redirect‡"))
                {
                    string lstrURL = lstrUserJSON.Split('‡')[1].ToString();
                    Uri lobjUri = new Uri(lstrURL);
                    lstrURL = lobjUri.GetLeftPart(UriPartial.Authority);
                    strdomainURL = lstrURL;

                    return true;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login ReDirect" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
            return false;
        }

        private bool Network()
        {
            bool visibility = true;
            try
            {
                // Asks the operating system whether any network interface is up.
                visibility = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                if (!visibility)
                {
                    // This runs on the login worker thread, so the unblock and the message are
                    // posted asynchronously to the main frame's dispatcher.
                    this.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate ()
                    {
                        UnBlockUI();
                        SeldaTra.ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                    }));
                }
            }
            catch (Exception ex)
            {
                // If the check throws, the method still returns true and the login goes ahead.
                UnBlockUI();
                SeldaTra.Helper.WriteToLogFile("OC_Login Network" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
            return visibility;
        }

        /// <summary>
        /// Disables the whole control and swaps the login panel for the progress bar; UnBlockUI
        /// reverses both.
        /// </summary>
        private void BlockUI()
        {
            try
            {
                this.IsEnabled = false;
                stacLogin.Visibility = System.Windows.Visibility.Hidden;
                // The progress ring colour is set again on every block.
                this.ProgressBarLogin.progressColor.Stroke = new System.Windows.Media.SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF15ADE2"));
                this.ProgressBarLogin.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception ex)
            {
                UnBlockUI();
                SeldaTra.Helper.WriteToLogFile("OC_Login BlockUI" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        private void UnBlockUI()
        {
            try
            {
                this.IsEnabled = true;
                stacLogin.Visibility = System.Windows.Visibility.Visible;
                ProgressBarLogin.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login BlockUI" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// The email is trimmed but the password is not, so a password of spaces counts as filled.
        /// A true result means a message was shown and the caller must stop.
        /// </summary>
        private bool Credentials_IsEmpty()
        {
            try
            {
                string emailId = txtboxEmailId.Text.Trim();
                string password = txtboxPassword.Password;
                if (emailId == string.Empty || password == string.Empty)
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Please enter valid credentials.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                    return true;
                }
            }
            catch (Exception ex)
            {
                UnBlockUI();
                SeldaTra.Helper.WriteToLogFile("OC_Login Credentials_IsEmpty" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// All four tests must hold: the forced-update flag is set, a build path is stored,
        /// GetCompareVerionNumber returns true for the running and downloaded versions, and the
        /// file exists. Choosing Install now runs the app's exit handler, opens the upgrade
        /// location and returns true. Declining returns false, so btnLogin_Click goes on with the
        /// login.
        /// </summary>
        private bool ForceUpdate()
        {
            try
            {
                if (DocUserConfig.document.forceUpdate && DocUserConfig.document.buildPath_AlreadyDownloaded != string.Empty && SeldaTra.Helper.GetCompareVerionNumber(oC_UC_Login.uC_LoginScreen.MainFrameControl.clientVersion, DocUserConfig.document.buildVersion_AlreadyDownloaded) && System.IO.File.Exists(DocUserConfig.document.buildPath_AlreadyDownloaded))
                {
                    string display_title = string.Format(" {0} Update", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    string Message = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), DocUserConfig.document.buildVersion_AlreadyDownloaded);
                    SeldaTra.ConnectorHelper.ShowMessage(Message, display_title, "Install now", "Exclamation", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                    // The choice is read from ConnectorHelper.mstrResult after ShowMessage
                    // returns; only "YES", in any case, starts the upgrade.
                    if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        try
                        {
                            oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject.mnuExite_Click_1(null, null);
                            SeldaTra.Helper.startProcessUsingExplorer(SeldaTra.Constants.UPGARDELOCATION);
                            return true;
                        }
                        catch (Exception ex0)
                        {
                            SeldaTra.Helper.WriteToLogFile(ex0.Message, true, LoggingLevel.Error, null, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login ForceUpdate" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
            return false;
        }

        /// <summary>
        /// Setting chkRemember.IsChecked raises its Checked or Unchecked handler, which writes the
        /// same value back to the config.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (txtboxEmailId.Text.Length == 0)
                {
                    txtboxEmailId.Focus();
                }
                if (SeldaTra.DocUserConfig.document.RemenberLoginData)
                {
                    chkRemember.IsChecked = true;
                }
                else
                {
                    chkRemember.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login UserControl_Loaded" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        public void SetNewPassword(string password)
        {
            txtboxPassword.Password = password;
        }

        /// <summary>
        /// Any key in the email box drops a stale domain list. Otherwise it shows the Advanced link
        /// again while the manual field is hidden, or clears the manual domain text once the ID
        /// contains "@". FillData calls it with null arguments, which it never reads.
        /// </summary>
        private void txtboxEmailId_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (domainURLS.Visibility == System.Windows.Visibility.Visible)
            {
                ClearDomianUrls();
            }
            else if (griddomainURL.Visibility == System.Windows.Visibility.Collapsed)
            {
                txtAdvance.Visibility = System.Windows.Visibility.Visible;
            }
            else if (IsAldapId(txtboxEmailId.Text) == false)
            {
                txtboxDomainURL.Text = "";

            }
        }

        /// <summary>
        /// The Remember login choice is written to the user config document at once.
        /// </summary>
        private void SaveRememberData(bool check)
        {
            SeldaTra.DocUserConfig.document.RemenberLoginData = check;
        }

        /// <summary>
        /// Resets the form to blank, hides the manual domain field and clears any domain list.
        /// </summary>
        public void ClearData()
        {
            txtboxEmailId.Text = "";
            txtboxPassword.Password = "";
            this.strdomainURL = string.Empty;
            txtboxDomainURL.Text = "";
            griddomainURL.Visibility = System.Windows.Visibility.Collapsed;
            chkRemember.IsChecked = false;

            if (domainURLS.Visibility == System.Windows.Visibility.Visible)
            {
                ClearDomianUrls();
            }
        }

        private void chkRemember_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SaveRememberData(true);
        }

        private void chkRemember_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            SaveRememberData(false);
        }

        /// <summary>
        /// Refills the form from CurrentSite. An ID without "@" gets the manual domain field
        /// holding the stored site URL. An email rebuilds the domain list from the stored account,
        /// and when not logged in it also starts a new domain lookup. Remember login is then
        /// ticked, which saves true.
        /// </summary>
        public void FillData()
        {
            if (oC_UC_Login.uC_LoginScreen.MainFrameControl != null && oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite != null)
            {
                this.txtboxEmailId.Text = oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.UserID;
                this.txtboxPassword.Password = this.oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.Password;
                string siteURI = this.oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.URL;
                if (IsAldapId(txtboxEmailId.Text))
                {
                    griddomainURL.Visibility = System.Windows.Visibility.Visible;
                    txtAdvance.Visibility = System.Windows.Visibility.Collapsed;
                    txtboxDomainURL.Text = siteURI;
                    domainURLS.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    Fill_DataCheckMultiDomain();
                    // A new lookup starts only when the app is not already logged in.
                    if (Constants.loggedInState != Constants.LoginStatus.LOGGED_IN)
                    {
                        GetDomains();
                    }
                }

                chkRemember.IsChecked = true;
            }
        }

        /// <summary>
        /// Restores the domain choice saved with the account.
        /// </summary>
        private void Fill_DataCheckMultiDomain()
        {
            AccountConfiguration lobjAccountConfiguration = new SeldaTra.AccountConfiguration(false);
            if (lobjAccountConfiguration != null)
            {
                AccountDocument lobjDocument = lobjAccountConfiguration.GetDocumentDetails();
                if (lobjDocument != null)
                {
                    // Split on "," always returns at least one element, so a single stored domain,
                    // or an empty string, becomes strdomainURL directly.
                    string[] aDomains = lobjDocument.pstrUsersDomainURLS.Split(',');
                    if (aDomains.Length > 0)
                    {
                        if (aDomains.Length == 1)
                        {
                            strdomainURL = aDomains[0];
                        }
                        else
                        {
                            ClearDomianUrls();
                            strdomainURL = oC_UC_Login.uC_LoginScreen.MainFrameControl.CurrentSite.URL;
                            string substrDomain = strdomainURL.Replace("http://", "");
                            substrDomain = substrDomain.Replace("https://", "");
                            foreach (string adomain in aDomains)
                            {
                                AddRadioButton(adomain, substrDomain);
                            }
                            domainURLS.Visibility = System.Windows.Visibility.Visible;
                            txtAdvance.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        private void lnkForgotPassword_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (oC_UC_Login.uC_LoginScreen != null)
            {
                oC_UC_Login.uC_LoginScreen.Hyperlink_Click_1(null, null);
            }
        }

        /// <summary>
        /// The KeyUp handler runs first so a domain list from the previous ID is cleared before the
        /// new ID is set; the password is emptied.
        /// </summary>
        public void FillData(string emailID)
        {
            try
            {
                txtboxEmailId_KeyUp(null, null);
                this.txtboxEmailId.Text = emailID;
                this.txtboxPassword.Password = "";
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login FillData" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Builds the buttons directly rather than through AddRadioButton, so allDomains is not
        /// updated, and they are added after whatever KeyUp left in the grid. The button equal to
        /// selectedDomain is checked before it is added, and its Checked handler sets strdomainURL.
        /// </summary>
        public void FillData(string emailID, List<string> AlldomainURLS, string selectedDomain)
        {
            try
            {
                txtboxEmailId_KeyUp(null, null);
                this.txtboxEmailId.Text = emailID;
                this.txtboxPassword.Password = "";
                foreach (string domain in AlldomainURLS)
                {
                    System.Windows.Controls.RadioButton rButton = new System.Windows.Controls.RadioButton();
                    System.Windows.Controls.TextBlock tblock = new System.Windows.Controls.TextBlock();
                    tblock.Text = domain;
                    rButton.Content = tblock;
                    rButton.Style = (Style)FindResource("RadioButtonStyle");
                    rButton.Checked += new RoutedEventHandler(rButton_Checked);
                    if (selectedDomain.Equals(domain))
                    {
                        rButton.IsChecked = true;
                    }
                    gridDomains.Children.Add(rButton);
                }
                // Uses the same four-button border rule as AddRadioButton.
                if (gridDomains.Children.Count < 4)
                {
                    borderDomainURLS.BorderThickness = new System.Windows.Thickness(0);
                    gridDomains.Margin = new System.Windows.Thickness(0);
                }
                else
                {
                    borderDomainURLS.BorderThickness = new System.Windows.Thickness(1);
                    gridDomains.Margin = new System.Windows.Thickness(5, 3, 5, 3);
                }
                domainURLS.Visibility = System.Windows.Visibility.Visible;
                txtAdvance.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login FillData" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Enter anywhere in the control starts the same login as the button.
        /// </summary>
        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btnLogin_Click(null, null);
            }
        }

        private void txtboxPassword_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (domainURLS.Visibility != System.Windows.Visibility.Visible)
                {
                    // CheckAldap does more than test the ID. For an ID without "@" it reveals the
                    // domain field, or, if the field is already open, validates the typed URL and
                    // can start a login. For an email it returns false, and the login button is
                    // disabled until the domain lookup answers.
                    if (!CheckAldap())
                    {
                        btnLogin.IsEnabled = false;
                        GetDomains();
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Login txtboxPassword_GotFocus" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// The email is read here on the UI thread because the worker thread cannot touch the
        /// TextBox; the lookup runs on a new STA thread.
        /// </summary>
        private void GetDomains()
        {
            string email = txtboxEmailId.Text.Trim();
            Thread lobjThread = new Thread(() => StartAvailabilityCheck(email));
            lobjThread.SetApartmentState(System.Threading.ApartmentState.STA);
            lobjThread.Start();
        }

        /// <summary>
        /// Always queries the default domain server, whatever strdomainURL holds. An empty response
        /// or an exception skips RetriveData_DomainAvailabilityCheck, the only place in this class
        /// that enables btnLogin again.
        /// </summary>
        private void StartAvailabilityCheck(String emailId)
        {
            try
            {
                requestSended = true;
                FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(Constants.OC_DEFAULT_DOMAINURL);
                lobjConnector.FormName = "AddAccount";
                string responce = lobjConnector.CheckDomainAvailability(emailId);
                if (responce != string.Empty)
                {
                    DataSet ldtUserDetails = new DataSet();
                    ldtUserDetails = lobjConnector.GetDataSetFromJSON(responce);
                    RetriveData_DomainAvailabilityCheck(ldtUserDetails);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp StartAvailabilityCheck" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        private void RetriveData_DomainAvailabilityCheck(DataSet ldtUserDetails)
        {
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate
            {
                try
                {
                    // The button is enabled again first, so a malformed reply below does not leave
                    // it disabled.
                    btnLogin.IsEnabled = true;
                    if (ldtUserDetails != null && ldtUserDetails.Tables.Contains("ms_response"))
                    {
                        DataTable ldtMS_response = ldtUserDetails.Tables["ms_response"];
                        // Each of these reads throws if its column is missing or the text is not
                        // "true"/"false", and the catch then skips the domain handling.
                        bool lstrAvailable = Convert.ToBoolean(ldtMS_response.Rows[0]["available"].ToString());
                        bool lstrModerated = Convert.ToBoolean(ldtMS_response.Rows[0]["moderated"].ToString());
                        bool lstrPublic_Domain = Convert.ToBoolean(ldtMS_response.Rows[0]["public_domain"].ToString());
                        string lpstrDomain_Name = ldtMS_response.Rows[0]["domain_name"].ToString();
                        List<string> lpallDomainURLS = new List<string>();
                        if (ldtUserDetails.Tables.Contains("domain_urls"))
                        {
                            DataTable ldtdomain_urls = ldtUserDetails.Tables["domain_urls"];
                            gridDomains.Children.Clear();
                            // A domain_urls table replaces the radio list. The current
                            // strdomainURL is preselected when it matches; otherwise the first
                            // entry is checked.
                            Show_DomainURLS(ldtdomain_urls, strdomainURL);
                        }
                        else if (ldtMS_response.Columns.Contains("domain_urls"))
                        {
                            // A comma-separated column is handled instead: each pass overwrites
                            // the values, so the last entry wins. "a.example,b.example" leaves
                            // b.example in strdomainURL, allDomains and the domain text box.
                            string[] aDomains = ldtMS_response.Rows[0]["domain_urls"].ToString().Split(',');
                            foreach (string adomain in aDomains)
                            {
                                strdomainURL = adomain;
                                allDomains = adomain;
                                txtboxDomainURL.Text = adomain;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_After_DomainAvailabilityCheck" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
                }
            }));
        }

        private void txtboxEmailId_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // If focus moved to the login button, validation is skipped and the click handles
                // the login.
                IInputElement focusedControl = FocusManager.GetFocusedElement(this.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                if (focusedControl != null && focusedControl is System.Windows.Controls.Button)
                {
                    System.Windows.Controls.Button focusedBtn = (System.Windows.Controls.Button)focusedControl;
                    if (focusedBtn.Name == "btnLogin")
                        return;
                }

                if (IsAldapId(txtboxEmailId.Text) == false)
                {
                   
                    if (!Regex.IsMatch(txtboxEmailId.Text, "^[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]\\.[a-zA-Z][a-zA-Z\\.]*[a-zA-Z]$"))
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "FenroDor for Windows", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                        // The refocus is posted to the dispatcher so it runs after the current
                        // focus change has finished.
                        ThreadStart thr0 = new ThreadStart(() => { txtboxEmailId.Focus(); });
                        this.Dispatcher.BeginInvoke(thr0);
                    }
                    else
                    {
                        // A valid email starts the same domain lookup as focusing the password
                        // box.
                        txtboxPassword_GotFocus(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp txtboxEmailId_LostFocus" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }




        private void SetDomainURL_TEST(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Sets the default server from the test text box; any error is ignored.
                Constants.OC_DEFAULT_DOMAINURL = textDomianURL.Text;
            }
            catch
            { }
        }

        private void txtAdvance_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {


            // The Advanced link reveals the manual domain URL field and hides itself.
            griddomainURL.Visibility = System.Windows.Visibility.Visible;
            txtAdvance.Visibility = System.Windows.Visibility.Collapsed;
        }

        /*############################################# Google Auths code  #####################################*/
        private void btnGoogleLogin_Click(object sender, RoutedEventArgs e)
        {
            // Google sign-in first repeats ForceUpdate's four-part test. On Install now it
            // launches the downloaded build directly, without running the exit handler that
            // ForceUpdate uses. Otherwise it opens the Google window modally with this control
            // attached, so the window can call LoginWithGoogleAuthentication. SpecialLogin is then
            // set and saved in both branches unless an exception occurs first.
            try
            {
                try
                {
                    if (DocUserConfig.document.forceUpdate && DocUserConfig.document.buildPath_AlreadyDownloaded != string.Empty && SeldaTra.Helper.GetCompareVerionNumber(oC_UC_Login.uC_LoginScreen.MainFrameControl.clientVersion, DocUserConfig.document.buildVersion_AlreadyDownloaded) && System.IO.File.Exists(DocUserConfig.document.buildPath_AlreadyDownloaded))
                    {

                        string display_title = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                        string Message = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1}.\n\nYou will be unable to sign in until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), DocUserConfig.document.buildVersion_AlreadyDownloaded);
                        SeldaTra.ConnectorHelper.ShowMessage(Message, display_title, "Install now", "Exclamation", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                        if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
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
                        DorteVan.GoogleAppAuthenticationWindow GoogleAuthenticationWindow = new GoogleAppAuthenticationWindow();
                        GoogleAuthenticationWindow.Owner = oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject;
                        GoogleAuthenticationWindow.oc_loginScreenControl = this;
                        GoogleAuthenticationWindow.txtDomainURL.Focusable = true;
                        GoogleAuthenticationWindow.txtDomainURL.Focus();
                        GoogleAuthenticationWindow.ShowDialog();

                        // When the dialog closes, focus returns to this control's domain URL box.
                        this.txtDomainURL.Focusable = true;
                        this.txtDomainURL.Focus();
                    }
                    DocUserConfig.document.SpecialLogin = true;
                    DocUserConfig.SaveUserDocumentConfig();
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("buttonGoogleAuth_MouseLeftButtonDown" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp btnGoogleLogin_Click" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Blocks the UI and runs doLoginWithGoogleAPI on a thread-pool thread, in the same way as
        /// the password login.
        /// </summary>
        internal void LoginWithGoogleAuthentication(string siteURL)
        {
            try
            {
                BlockUI();
                OC_Login.GoogleAuthenticate GoogleAuthDellegate = new OC_Login.GoogleAuthenticate(doLoginWithGoogleAPI);
                GoogleAuthDellegate.BeginInvoke(siteURL, null, null);
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp LoginWithGoogleAuthentication" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and uses the main frame's isNetworkAvailable flag rather
        /// than Network(). The reply goes to OnGoogleAuthLoggedIn. The static invalid-session event
        /// is also subscribed so a later rejected Google session can sign the user out.
        /// </summary>
        public void doLoginWithGoogleAPI(string purl)
        {
            bool isNetWorkAvailableStatus = oC_UC_Login.uC_LoginScreen.MainFrameControl.isNetworkAvailable;

            if (isNetWorkAvailableStatus)
            {
                FenroDorJsonConnector lobjConnector = new FenroDorJsonConnector(purl);
                lobjConnector.FormName = "AddAccount";
                lobjConnector.GoogleAuthLoginResponseEvent += new FenroDorJsonConnector.NotifyGoogleAuthLoginResponseEvent(OnGoogleAuthLoggedIn);
                // The request goes to the same login.json endpoint, authenticated by cookie.
                lobjConnector.AuthenticateUsingCookie(purl + "/api/login.json", true);//It is handling special GoogleAuth Login
                InvalidSessionHandler.invalidGoogleSessionEvent += new InvalidSessionHandler.NotifyInvalidGoogleSessionEvent(InvalidSessionHandler_invalidGoogleSessionEvent);
            }
            else
            {
                // Offline: resets the main frame's message grid, timers, sign-out menus and login
                // labels, then shows the network message, all on the main frame's dispatcher.
                this.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(delegate ()
                {
                    this.oC_UC_Login.uC_LoginScreen.MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Collapsed;
                    this.oC_UC_Login.uC_LoginScreen.MainFrameControl.MessageGridHideTimer.Stop();

                    this.oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.showAnimationTimer.Stop();
                    this.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                    this.oC_UC_Login.uC_LoginScreen.MainFrameControl.footerUserControl.mnuSignout.IsEnabled = true;
                    this.oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.lblProgress.Visibility = System.Windows.Visibility.Collapsed;
                    this.oC_UC_Login.uC_LoginScreen.MainFrameControl.loginUserControl.lblLogin.Visibility = System.Windows.Visibility.Visible;

                    SeldaTra.ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                }));
            }
        }

        /// <summary>
        /// Handles the reply with the same three outcomes as OnLoggedIn. A redirect here retries as
        /// a password login through Login_WithDomainURL, using strdomainURL and the text boxes.
        /// </summary>
        private void OnGoogleAuthLoggedIn(object sender)
        {
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(delegate ()
            {
                SoldaFen lobjRequest = (SoldaFen)sender;
                lobjRequest.mobjConnector.LoginResponseEvent -= new FenroDorJsonConnector.NotifyLoginResponseEvent(OnLoggedIn);
                oC_UC_Login.uC_LoginScreen.MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();
                string lstrUserJSON = lobjRequest.requestData.strResponse;


                if (lstrUserJSON.Trim().ToLower() != "Login Failed".ToLower())
                {
                    if (!ReDirect(lstrUserJSON))
                    {
                        RetriveDate(lstrUserJSON, lobjRequest);
                    }
                    else
                    {
                        Login_WithDomainURL();
                    }
                }
                else
                {
                    UnBlockUI();
                    SeldaTra.ConnectorHelper.ShowMessage(lstrUserJSON, "FenroDor for Windows", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                }
            }
          ));
        }

        /// <summary>
        /// Acts only while the app is logged in: it unblocks the UI, runs the footer's logout
        /// process and shows the list of likely causes. The work is posted asynchronously to the
        /// main frame's dispatcher.
        /// </summary>
        public void InvalidSessionHandler_invalidGoogleSessionEvent(object sender)
        {
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
                {
                    UnBlockUI();

                    // The logout runs before the message box, so the user is already signed out
                    // when the message appears.
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.footerUserControl.LogoutProcess();

                    string alertMessageTitle = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";

                    SeldaTra.ConnectorHelper.ShowMessage(alertMessageTitle, "FenroDor for Windows", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                }

            }));
        }

        /*############################################### End #################################################*/
    }
}
