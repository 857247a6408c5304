/*
 * Runs a single-sign-on login inside an embedded browser. The user's domain text is normalized to
 * https and checked, then the browser is sent to that domain's /saml/init page with
 * is_desktop=true. After each navigation the window reads the site's cookie string from WinINet
 * through InternetGetCookieEx, parses it into a CookieContainer and looks for a user_session or
 * login_access_error cookie. A later qualifying navigation marks success, closes the window and
 * either hands the site URL to the login screen control or shows an error. State is shared through
 * static Constants fields and the siteURL field, which the OK click sets and the Navigating
 * handler may rewrite.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using SeldaTra;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for AuthenticationWindow.xaml
    /// </summary>
    public partial class SSOAuthenticationWindow : Window
    {
        /// <summary>
        /// When true, Loaded presses OK once on the user's behalf with whatever the domain box
        /// holds, then resets the flag so it fires only one time.
        /// </summary>
        public bool autoLogin = false;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        public EventHandler BrowserauthenticationComplete;
        /// <summary>
        /// Written by ValidateCookie and ValidateURL; once true, Navigated ignores every later
        /// navigation, including the about:blank one it starts itself.
        /// </summary>
        public bool isSuccess;
        public bool isCloseWindow;
        /// <summary>
        /// The https base of the domain, without "/saml/init"; it is the URL cookies are read for
        /// and the value handed to the login screen.
        /// </summary>
        String siteURL;
        public UC_LoginScreen loginScreenControl;
        private BrushConverter _converter = new BrushConverter();
        private AccountConfiguration mobjAccCogfig;
        private AccountDocument mobjAccDocument;
        /// <summary>
        /// Reset to 0 on each OK click; the first navigation whose cookies pass the name check only
        /// raises it to 1, so that navigation is never accepted as a login.
        /// </summary>
        private int ssoPageCount;

        /// <summary>
        /// Passed to InternetGetCookieEx so cookies marked HttpOnly are included in the returned
        /// string as well.
        /// </summary>
        const int INTERNET_COOKIE_HTTPONLY = 0x00002000;

        #region WinInterop :: DeleteUrlCacheEntry
        [DllImport("wininet", EntryPoint = "DeleteUrlCacheEntryA", SetLastError = true, CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern bool DeleteUrlCacheEntry(IntPtr lpszUrlName);

        #endregion
        #region WinINet :: InternetGetCookieEx
        /// <summary>
        /// Fills a buffer with the "name=value; name=value" cookie string WinINet holds for a URL,
        /// which is where cookies set by the embedded browser's pages are read back from.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, Int32 flags, IntPtr pReserved);
        #endregion

        /// <summary>
        /// Loaded does the account lookup and the optional auto-login, so autoLogin must be set
        /// before the window is shown.
        /// </summary>
        public SSOAuthenticationWindow()
        {
            InitializeComponent();
            refreshResourceBundleUI();
            isSuccess = false;
            isCloseWindow = false;
            Loaded += new RoutedEventHandler(BrowserAuthentication_Loaded);
            this.Closed += new EventHandler(BrowserAuthentication_Closed);

        }

        private void BrowserAuthentication_Closed(object sender, EventArgs e)
        {
            ProgressBar.Visibility = Visibility.Hidden;
            txtBlkProgressBar.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The saved account document read here is used again in ValidateCookie, where its session
        /// id keeps an already known id from being adopted.
        /// </summary>
        private void BrowserAuthentication_Loaded(object sender, RoutedEventArgs e)
        {
            mobjAccCogfig = new AccountConfiguration(false);
            mobjAccDocument = mobjAccCogfig.GetDocumentDetails();

            // This returns before the saved URL is copied into the box, so an automatic click uses
            // the box's current text.
            if (autoLogin == true)
            {
                autoLogin = false;
                btnOk_Click(null, null);
                return;
            }
            // Clearing the session id and cookie makes ValidateCookie's comparison start fresh;
            // the non-gray brush keeps GotKeyboardFocus from wiping the saved URL as if it were
            // the placeholder.
            if (mobjAccDocument != null && !string.IsNullOrEmpty(mobjAccDocument.pstrURL))
            {
                Constants.SESSION_ID = string.Empty;
                Constants.COOKIE = string.Empty;
                txtDomainURL.Foreground = _converter.ConvertFromString("#FF420584") as Brush;
                txtDomainURL.Text = mobjAccDocument.pstrURL;
            }

        }

        private void WebBrowserControl_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (isSuccess == false)
            {
                // Cookies are always looked up for siteURL, which may have been rewritten in
                // WebBrowserControl_Navigating to the host that served /saml/init.
                isSuccess = ValidateCookie(siteURL, "user_session");
                if (isSuccess == true && loginScreenControl != null)
                {

                    // siteURL is still read after Close below, since closing does not clear the
                    // window's fields.
                    WebBrowserControl.Navigate("about:blank");
                    WebBrowserControl.Visibility = Visibility.Hidden;
                    ProgressBar.Visibility = Visibility.Hidden;
                    txtBlkProgressBar.Visibility = Visibility.Hidden;
                    Close();
                    // An empty SESSION_ID here means success came from the login_access_error
                    // cookie rather than from a session id.
                    if (Constants.SESSION_ID != string.Empty)
                    {
                        loginScreenControl.LoginWithGoogleAuthentication(siteURL, 2);
                    }
                    else
                    {
                        // A login_access_error cookie with an empty value leaves the text empty,
                        // which falls back to the fixed deactivated-account message.
                        if (string.IsNullOrEmpty(Constants.LOGIN_ACCESS_ERROR))
                        {
                            ConnectorHelper.ShowMessage("Your account has been deactivated. Please contact your domain administrator to re-activate your account.", resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                                             "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject, "", false);
                        }
                        else
                        {
                            ConnectorHelper.ShowMessage(Constants.LOGIN_ACCESS_ERROR, resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                                            "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject, "", false);
                            // Cleared after display so a later attempt does not show the same
                            // error again.
                            Constants.LOGIN_ACCESS_ERROR = string.Empty;
                        }
                    }
                }
            }
        }

        private bool ValidateURL(string strURL)
        {
            isSuccess = false;
            if ((strURL.EndsWith("/saml/init")))
            {
                isSuccess = true;
            }
            return isSuccess;
        }
        /// <summary>
        /// Returns true when a login_access_error cookie is present, or when a user_session cookie
        /// yields a session id; either way only from the second cookie-bearing navigation onward.
        /// </summary>
        public bool ValidateCookie(string customSiteURL, string cookieName)
        {
            isSuccess = false;

            CookieCollection cookies = ExtractCookiesFromUrl(customSiteURL, cookieName);
            if (cookies == null)
            {
                // With no WinINet cookie string, or none containing the cookie name or an access-error cookie, this
                // navigation does not count and the wait goes on.
                isSuccess = false;
            }
            else if (ssoPageCount == 0)
            {
                isSuccess = false;
                ssoPageCount++;
            }
            else
            {
                foreach (Cookie cookie in cookies)
                {
                    // An access error ends the loop at once; its value is percent-decoded, so
                    // "No%20access" is stored as "No access".
                    if (cookie.Name == "login_access_error")
                    {
                        Constants.LOGIN_ACCESS_ERROR = Uri.UnescapeDataString(cookie.Value);
                        isSuccess = true;
                        break;
                    }
                    else if (cookie.Name == "user_session")
                    {
                        Constants.LastUserSession = cookie.Value;
                        // Example: "abc%2Cdef" becomes "abc:def", splits into ["abc","def"], and
                        // "def" is the session id; a value with no separator gives one element and
                        // is skipped.
                        string strID = cookie.Value;
                        strID = strID.Replace("%2C", ":");
                        string[] ary = strID.Split(':');
                        if (ary.Length < 2)
                        {
                            continue;
                        }
                        // The id is adopted only if it differs from the current SESSION_ID and
                        // from the saved account's id, or no saved id exists. With SESSION_ID "",
                        // saved id "def" and cookie id "def", nothing is adopted and the loop goes
                        // on.
                        if (Constants.SESSION_ID != ary[1] || ary[1] == string.Empty)
                        {
                            if ((mobjAccDocument != null && mobjAccDocument.pSessionID != ary[1]) || ((mobjAccDocument != null && string.IsNullOrEmpty(mobjAccDocument.pSessionID)) || mobjAccDocument == null))
                            {
                                Constants.SESSION_ID = ary[1];
                                Constants.COOKIE = "_felix_session_id=" + ary[1];
                            }
                        }

                        // Success depends on Constants.SESSION_ID, which may still hold an id
                        // adopted in an earlier call even when this cookie's id was not taken.
                        if (!string.IsNullOrEmpty(Constants.SESSION_ID))
                        {
                            isSuccess = true;
                            break;
                        }
                        else
                        {
                            if (isSuccess == false)
                            {
                                continue;
                            }
                            break;
                        }
                    }

                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Any exception, from a malformed URL or a cookie string SetCookies cannot parse, becomes
        /// null, which ValidateCookie treats as not yet logged in.
        /// </summary>
        public CookieCollection ExtractCookiesFromUrl(string url, string cookieName)
        {
            try
            {
                CookieContainer container = ExtractCookieContainerFromUrl(url, cookieName);
                if (container != null)
                {
                    Uri baseUrl = new Uri(url);
                    Uri newUrl = new Uri(baseUrl, "/");
                    return container.GetCookies(newUrl);
                }
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }
        public CookieContainer ExtractCookieContainerFromUrl(string url, string cookieName)
        {

            if (string.IsNullOrEmpty(cookieName))
            {
                return null;
            }

            Uri baseUrl = new Uri(url);
            Uri newUrl = new Uri(baseUrl, "/");

            // The whole cookie string for the root is requested, not a single named cookie.
            string cookieString = GetCookie(newUrl.ToString(), null);
            if (string.IsNullOrEmpty(cookieString))
            {
                return null;
            }
            else
            {
                // This is a plain substring test, so a longer name containing "user_session" also
                // passes here; exact names are matched later in ValidateCookie.
                if (!cookieString.Contains(cookieName) && !cookieString.Contains("login_access_error"))
                {
                    return null;
                }
            }
            // WinINet separates cookies with "; " while CookieContainer.SetCookies expects commas,
            // so "a=1; b=2" becomes "a=1,b=2".
            cookieString = cookieString.Replace("; ", ",").Replace(";", ",");

            CookieContainer container = new CookieContainer();
            container.SetCookies(newUrl, cookieString);

            return container;
        }

        private void txtDomainURL_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private static void _DeleteSingleCookie(string cookieName, Uri url)
        {
            try
            {
                var ptrResult = DeleteUrlCacheEntry(IntPtr.Zero);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Starts with a 512-character buffer. If the call fails, WinINet writes the needed size
        /// into datasize and the call is retried once with a buffer of that size. Null is returned
        /// when the reported size is negative or the retry fails too.
        /// </summary>
        public string GetCookie(string url, string cookieName)
        {
            int datasize = 512;
            StringBuilder cookieData = new StringBuilder(datasize);
            if (!InternetGetCookieEx(url, cookieName, cookieData, ref datasize,
                INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
            {
                // Give it a 2nd chance with suggested datasize 
                // (if different from 512)
                if (datasize < 0) return null;
                cookieData = new StringBuilder(datasize);
                if (!InternetGetCookieEx(url, null, cookieData, ref datasize,
                    INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
                    return null;
            }
            return cookieData.ToString();
        }
        public bool IsURLaddressValid(string pURL)
        {

            string URLValue = pURL;
            // Regular expression for validate URL
            Regex r = new Regex(@"((?:(?:https?|ftp|gopher|telnet|file|notes|ms-help):(?://|\\\\)(?:www\.)?|www\.)[\w\d:#@%/;$()~_?\+,\-=\\.&]+)");


            Match m = r.Match(URLValue);


            if (m.Success && m.ToString().ToUpper() == URLValue.ToUpper())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public bool IsEmailaddressValid(string EmailId)
        {
            bool flag = false;
            string inputEmail = EmailId;
            string strRegex = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,4})+)$";
            Regex re = new Regex(strRegex);
            if (re.IsMatch(inputEmail))
            {
                flag = true;
            }
            return (flag);
        }
        /// <summary>
        /// Validates and normalizes the domain text, then starts the SSO navigation and swaps the
        /// input controls for the browser.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                siteURL = txtDomainURL.Text.Trim();

                if (siteURL == string.Empty)
                {
                    ConnectorHelper.ShowMessage("Please enter a valid domain URL.", resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                                   "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject, "", false);
                    return;
                }

                if (IsEmailaddressValid(siteURL))
                {
                    ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                                    "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject, "", false);
                    return;
                }

                if (!(siteURL.StartsWith("http")))
                {
                    siteURL = "https://" + siteURL;
                }
                if (siteURL.StartsWith("http://"))
                {
                    siteURL = siteURL.Replace("http://", "https://");
                }
                if (!IsURLaddressValid(siteURL))
                {
                    ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                                  "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject, "", false);
                    return;
                }
                // The counter is reset before each new SSO attempt so the skip of the first
                // cookie-bearing navigation applies again.
                ssoPageCount = 0;
                WebBrowserControl.Navigate(siteURL + "/saml/init?is_desktop=true");
                WebBrowserControl.Visibility = Visibility.Visible;
                btnOk.Visibility = Visibility.Hidden;
                label2.Visibility = Visibility.Hidden;
                txtDomainURL.Visibility = Visibility.Hidden;
                // The window and browser are enlarged to 500 so the identity provider's page fits.
                this.Height = 500;
                WebBrowserControl.Height = 500;
            }
            catch (UriFormatException)
            {
                // A malformed URL that reaches Navigate ends up here; the message is shown with no
                // owner window.
                ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                                          "OK", "Error", null, "", false);
            }
            catch (Exception)
            {
                ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, resBundle.GetString("CommonResourceBundle", "str_dortevan"),
                                                   "OK", "Error", null, "", false);
            }
        }

        private void WebBrowserControl_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if ((e.Uri.AbsoluteUri.Contains("/saml/init")))
            {
                string strNavigationURL = e.Uri.AbsoluteUri;
                if (!strNavigationURL.StartsWith(siteURL))
                {
                    siteURL = strNavigationURL.Substring(0, strNavigationURL.IndexOf("/saml/init"));
                }
            }
            // Only a Collapsed bar is made visible; the Hidden state set by LoadCompleted and
            // Closed is left unchanged.
            if (ProgressBar.Visibility == Visibility.Collapsed)
            {
                ProgressBar.Visibility = Visibility.Visible;
                txtBlkProgressBar.Visibility = Visibility.Visible;
            }
        }

        private void WebBrowserControl_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            ProgressBar.Visibility = System.Windows.Visibility.Hidden;
            txtBlkProgressBar.Visibility = System.Windows.Visibility.Hidden;
            imgSSO.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens the help page through the shell's default handler; a failure is only logged.
        /// </summary>
        private void imgInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var mangoHelpUrl = "https://www.vendor.example/help/desktop-client";
                var sInfo = new ProcessStartInfo(mangoHelpUrl)
                {
                    FileName = mangoHelpUrl
                };
                Process.Start(sInfo);
            }
            catch (Exception exp)
            {
                SeldaTra.Helper.WriteToLogFile("imgInfo_MouseLeftButtonDown" + exp.Message, LoggingLevel.ERROR);
            }
        }
        public void refreshResourceBundleUI()
        {
            // The label colour comes from the resource bundle, so it follows the configured
            // foreground rather than the XAML value.
            label2.Foreground = new SolidColorBrush((Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor"))));
        }

        /// <summary>
        /// An empty box gets sample text in Gray, and that gray brush is what GotKeyboardFocus
        /// checks to tell the placeholder apart from real input.
        /// </summary>
        private void txtDomainURL_LostFocus(object sender, RoutedEventArgs e)
        {
            if (txtDomainURL.Text.Length == 0)
            {
                txtDomainURL.Text = "e.g. company.vendor.example";
                txtDomainURL.Foreground = System.Windows.Media.Brushes.Gray;
            }
        }

        private void txtDomainURL_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // The check is reference equality with Brushes.Gray, so text shown in the normal
            // brush, such as a saved or typed URL, is never cleared.
            if (txtDomainURL.Foreground == System.Windows.Media.Brushes.Gray)
            {
                txtDomainURL.Text = "";
                txtDomainURL.Foreground = _converter.ConvertFromString("#FF420584") as Brush;
            }
        }
    }
}
