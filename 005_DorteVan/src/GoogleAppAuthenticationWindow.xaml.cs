/*
 * Lets the user enter a site address, loads that site's sign-in page in an embedded browser, and
 * detects when sign-in is done by reading the browser's cookies through the WinINet API.
 * btnOk_Click normalizes and validates the address, then navigates. Every Navigated event calls
 * ValidateCookie, which gets cookies through ExtractCookiesFromUrl, ExtractCookieContainerFromUrl
 * and GetCookie, and writes the session id or an access error into the static Constants fields.
 * Once a check succeeds, the window closes and either passes the address to whichever login
 * control was set or shows an error on it. The isSuccess and googlePageCount fields carry state
 * across navigations, and btnOk_Click resets the counter before each new sign-in.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using SeldaTra;
using System.Windows.Input;
using System.Windows.Media;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for GoogleAppAuthenticationWindow.xaml
    /// </summary>
    public partial class GoogleAppAuthenticationWindow : Window
    {
        /// <summary>
        /// WinINet call that reads the cookies stored for a URL; with the HTTP-only flag it also
        /// returns cookies that page scripts cannot see, which is how the session cookie becomes
        /// readable here.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, Int32 flags, IntPtr pReserved);

        private const int INTERNET_COOKIE_HTTPONLY = 0x00002000;
        /// <summary>
        /// Set by the caller before the window loads; the Loaded handler then clears it and submits
        /// once, using whatever text is already in the address box.
        /// </summary>
        public bool autoLogin = false;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        BrushConverter _converter = new BrushConverter();

        public EventHandler BrowserauthenticationComplete;

        public bool isSuccess = false;
        public bool isCloseWindow = false;
        private string siteURL;
        /// <summary>
        /// Exactly one of these two login controls is expected to be set; it decides where success
        /// is handed off and where error messages are parented, and the first one is checked first.
        /// </summary>
        public UC_LoginScreen loginScreenControl = null;
        public OC_Login oc_loginScreenControl = null;
        AccountConfiguration mobjAccCogfig;
        AccountDocument mobjAccDocument;
        /// <summary>
        /// Counts cookie checks that found cookies since the last submit; the first such check is
        /// always treated as not yet signed in.
        /// </summary>
        int googlePageCount = 0;

        public GoogleAppAuthenticationWindow()
        {
            InitializeComponent();
            this.refreshResourceBundleUI();
            this.isSuccess = false;
            this.isCloseWindow = false;
            this.Loaded += new System.Windows.RoutedEventHandler(this.BrowserAuthentication_Loaded);
            this.Closed += new System.EventHandler(this.BrowserAuthentication_Closed);
        }

        /// <summary>
        /// Hides the progress indicator on close, so a window closed in the middle of a navigation
        /// does not leave it showing.
        /// </summary>
        private void BrowserAuthentication_Closed(object sender, EventArgs e)
        {
            ProgressBar.Visibility = Visibility.Collapsed;
            txtBlkProgressBar.Visibility = Visibility.Collapsed;
        }

        private void BrowserAuthentication_Loaded(object sender, RoutedEventArgs e)
        {
            // The stored account document gives both the prefilled address and the saved session
            // id that ValidateCookie compares against.
            mobjAccCogfig = new AccountConfiguration(false);
            mobjAccDocument = mobjAccCogfig.GetDocumentDetails();
            if (this.autoLogin)
            {
                this.autoLogin = false;
                // Passing null sender and args is fine because the handler never reads them.
                btnOk_Click(null, null);
            }
            else
            {
                if (mobjAccDocument != null && !string.IsNullOrEmpty(mobjAccDocument.pstrURL))
                {
                    // Clears any earlier session id and cookie, so a session id that
                    // ValidateCookie finds afterwards comes from this sign-in.
                    Constants.SESSION_ID = string.Empty;
                    Constants.COOKIE = string.Empty;
                    // Uses a non-grey colour on purpose, because the focus handler treats grey
                    // text as the placeholder and would erase this stored address.
                    txtDomainURL.Foreground = (System.Windows.Media.Brush)this._converter.ConvertFromString("#FF420584");
                    txtDomainURL.Text = mobjAccDocument.pstrURL;
                }
            }
        }

        private void WebBrowserControl_Navigated(object sender, NavigationEventArgs e)
        {
            // Once a check has succeeded, later navigations (including the about:blank below) are
            // ignored, so the hand-off runs only once.
            if (!this.isSuccess)
            {
                this.isSuccess = this.ValidateCookie(siteURL, "user_session");
                if (isSuccess)
                {
                    if (loginScreenControl != null)
                    {
                        // Unloads the web page before closing; the hand-off after Close still
                        // works because it reads only fields and static Constants values.
                        WebBrowserControl.Navigate("about:blank");
                        ProgressBar.Visibility = Visibility.Collapsed;
                        txtBlkProgressBar.Visibility = Visibility.Collapsed;
                        this.Close();

                        // ValidateCookie also succeeds when it finds only an access-error cookie;
                        // in that case the session id is empty and this branch shows the error
                        // instead of logging in.
                        if (Constants.SESSION_ID != string.Empty)
                        {
                            loginScreenControl.LoginWithGoogleAuthentication(siteURL, 1);
                        }
                        else
                        {
                            // With no access-error text recorded, a generic deactivated-account
                            // message is shown instead.
                            if (string.IsNullOrEmpty(Constants.LOGIN_ACCESS_ERROR))
                            {
                                SeldaTra.ConnectorHelper.ShowMessage("Your account has been deactivated. Please contact your domain administrator to re-activate your account.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                            }
                            else
                            {
                                SeldaTra.ConnectorHelper.ShowMessage(Constants.LOGIN_ACCESS_ERROR, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                                // Cleared after showing, so a later attempt does not repeat a
                                // stale error.
                                Constants.LOGIN_ACCESS_ERROR = string.Empty;
                            }
                        }
                    }
                    else if (oc_loginScreenControl != null)
                    {
                        // Same sequence as the branch above, but the hand-off and the message
                        // parent go through the other login control.
                        WebBrowserControl.Navigate("about:blank");
                        ProgressBar.Visibility = Visibility.Collapsed;
                        txtBlkProgressBar.Visibility = Visibility.Collapsed;
                        this.Close();

                        if (Constants.SESSION_ID != string.Empty)
                        {
                            oc_loginScreenControl.LoginWithGoogleAuthentication(siteURL);
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(Constants.LOGIN_ACCESS_ERROR))
                            {
                                SeldaTra.ConnectorHelper.ShowMessage("Your account has been deactivated. Please contact your domain administrator to re-activate your account.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                            }
                            else
                            {
                                SeldaTra.ConnectorHelper.ShowMessage(Constants.LOGIN_ACCESS_ERROR, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                                Constants.LOGIN_ACCESS_ERROR = string.Empty;
                            }
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Returns true when a usable session id was found, or when no session id exists but the
        /// site set an access-error cookie; it also stores the result in the isSuccess field.
        /// </summary>
        public bool ValidateCookie(string customSiteURL, string cookieName)
        {
            isSuccess = false;
            // A null result (no cookies, the cookie name is absent from the cookie string, or an
            // exception while reading) counts as failure, and the page counter does not move.
            CookieCollection cookies = ExtractCookiesFromUrl(customSiteURL, cookieName);
            if (cookies == null)
            {
                isSuccess = false;
            }
            else
            {
                // The first check that finds the cookie only bumps the counter and returns false,
                // so success needs at least one more navigation with the cookie present.
                if (googlePageCount == 0)
                {
                    isSuccess = false;
                    googlePageCount++;
                }
                else
                {
                    foreach (Cookie cookie in cookies)
                    {
                        if (cookie.Name == "user_session")
                        {
                            string SID = cookie.Value;
                            // The value is split on a URL-encoded comma or a colon and the second
                            // part is taken as the session id; "abc%2Cxyz" becomes ["abc", "xyz"]
                            // and gives "xyz". A value with no separator is skipped.
                            SID = SID.Replace("%2C", ":");
                            string[] SID_arr = SID.Split(':');
                            if (SID_arr.Length < 2)
                            {
                                continue;
                            }
                            // Takes a new session id only when it differs from the current one,
                            // and only if it also differs from the saved account's session id or
                            // there is no saved one. Example: saved id "xyz", current empty,
                            // cookie "abc%2Cxyz" gives "xyz", which matches the saved id, so
                            // Constants stays empty and the access-error path below runs.
                            if (Constants.SESSION_ID != SID_arr[1] || SID_arr[1] == string.Empty)
                            {
                                if ((mobjAccDocument != null && !string.IsNullOrEmpty(mobjAccDocument.pSessionID)
                                        && mobjAccDocument.pSessionID != SID_arr[1])
                                        || (mobjAccDocument != null && string.IsNullOrEmpty(mobjAccDocument.pSessionID)) || mobjAccDocument == null)
                                {
                                    Constants.SESSION_ID = SID_arr[1];
                                    // Builds the cookie header string that other code reads from
                                    // Constants.COOKIE.
                                    Constants.COOKIE = "_felix_session_id=" + SID_arr[1];
                                }
                            }
                            // Without a session id, looks for a login_access_error cookie; finding
                            // one URL-decodes it into Constants and counts as success, so the
                            // window can close and show it.
                            if (string.IsNullOrEmpty(Constants.SESSION_ID))
                            {
                                foreach (Cookie listcookie in cookies)
                                {
                                    if (listcookie.Name == "login_access_error")
                                    {
                                        Constants.LOGIN_ACCESS_ERROR = Uri.UnescapeDataString(listcookie.Value);
                                        isSuccess = true;
                                        break;
                                    }
                                    else
                                    {
                                        isSuccess = false;
                                    }
                                }
                                if (isSuccess)
                                {
                                    break;
                                }
                                // No error cookie either, so the loop moves on to the next cookie
                                // and the result stays false.
                                continue;
                            }
                            else
                            {
                                isSuccess = true;
                                break;
                            }
                        }
                    }
                }
            }
            return isSuccess;
        }

        //Internet Cookies information

        /// <summary>
        /// Extracts cookies and returns a strongly typed CookieCollection.
        /// Returns null on failure.
        /// </summary>
        public CookieCollection ExtractCookiesFromUrl(string url, string cookieName)
        {
            // Any exception, such as a malformed URL, is turned into a null return, which callers
            // treat as "no cookies".
            try
            {
                // *** Retrieve the HTTPOnly cookies into a container
                CookieContainer container = ExtractCookieContainerFromUrl(url, cookieName);
                // A null container means the cookie string was empty or did not contain the
                // requested name.
                if (container != null)
                {
                    // Get the request URL as Uri that we need to look up the cookies for
                    Uri webUri = new Uri(url);

                    // re-create the Uri with just the Scheme and the host - UserInfo and Path points might
                    // throw off the cookie lookup if they are included (and you won't get any cookies back)
                    Uri cookieUri = new Uri(webUri, "/");

                    // *** Retrieve the cookies into a collection
                    CookieCollection cookies = container.GetCookies(cookieUri);

                    return cookies;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Extracts Cookies into a CookieContainer - so 'HTTPOnly' cookies are extracted.
        /// </summary>
        /// <param name="cookieName">Name of the cookie. You have to know the cookie name when using this method</param>
        public CookieContainer ExtractCookieContainerFromUrl(string url, string cookieName)
        {
            // The name is required, because it is only used to check that the raw cookie string
            // mentions it before parsing.
            if (string.IsNullOrEmpty(cookieName))
            {
                return null;
            }

            // Get the request URL as Uri that we need to look up the cookies for
            Uri webUri = new Uri(url);

            // re-create the Uri with just the Scheme and the host - UserInfo and Path points might
            // throw off the cookie lookup if they are included (and you won't get any cookies back)
            Uri cookieUri = new Uri(webUri, "/");

            // Passing a null name asks WinINet for every cookie for the site root, not just the
            // requested one.
            string cookieString = GetCookie(cookieUri.ToString(), null);

            if (String.IsNullOrEmpty(cookieString)) { return null; }

            // A plain substring test, so the name also matches when it appears anywhere in another
            // cookie's name or value.
            if (!cookieString.Contains(cookieName)) { return null; }

            // Cookie string needs to be tweaked in order to work with CookieContainer.SetCookie
            cookieString = cookieString.Replace("; ", ",").Replace(";", ",");

            CookieContainer container = new CookieContainer();
            container.SetCookies(cookieUri, cookieString);

            return container;
        }
        private void txtDomainURL_KeyDown(object sender, KeyEventArgs e)
        {
        }
        /// <summary>
        /// Starts with a 512-character buffer; when the call fails, datasize holds the size it
        /// reported, and the call is retried once with a buffer of that size.
        /// </summary>
        public string GetCookie(string url, string cookieName)
        {


            StringBuilder cookieData;
            int datasize = 512;

            cookieData = new StringBuilder(datasize);

            if (InternetGetCookieEx(url, cookieName, cookieData, ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) == false)
            {
                // **** Return null if no matches found
                if (datasize < 0)
                {
                    // A negative size is taken as "no cookie stored", so null is returned.
                    return null;
                }

                // *** Re-allocate the buffer and retry
                cookieData = new StringBuilder(datasize);
                // The retry asks for every cookie rather than the named one, and any second
                // failure returns null.
                if (InternetGetCookieEx(url, null, cookieData, ref datasize, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) == false)
                {
                    return null;
                }
            }

            return cookieData.ToString();
        }


        public bool IsURLaddressValid(string pURL)
        {
            string strURL = pURL;
            Regex rex;
            Match mat;
            rex = new Regex(@"((?:(?:https?|ftp|gopher|telnet|file|notes|ms-help):(?://|\\\\)(?:www\.)?|www\.)[\w\d:#@%/;$()~_?\+,\-=\\\.&]+)");
            mat = rex.Match(strURL);
            if (mat.Success && mat.ToString().ToUpper() == strURL.ToUpper())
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
            string emailString = EmailId;
            Regex rex;
            Match mat;
            rex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,4})+)$");
            mat = rex.Match(emailString);
            if (mat.Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Also called with null arguments from the Loaded handler; each validation failure shows
        /// its message on whichever login control is set and returns before any navigation.
        /// </summary>
        public void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                siteURL = txtDomainURL.Text.Trim();
                // Also catches a box that held only spaces, since the text is trimmed first.
                if (siteURL == string.Empty)
                {
                    if (loginScreenControl != null)
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Please enter a valid domain URL.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                    }
                    else if (oc_loginScreenControl != null)
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Please enter a valid domain URL.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    }
                    return;
                }

                if (IsEmailaddressValid(siteURL))
                {
                    if (loginScreenControl != null)
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                    }
                    else if (oc_loginScreenControl != null)
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    }
                    return;
                }

                if (!siteURL.StartsWith("http"))
                {
                    siteURL = "https://" + siteURL;
                }

                if (siteURL.StartsWith("http://"))
                    siteURL = siteURL.Replace("http://", "https://");


                if (!IsURLaddressValid(siteURL))
                {
                    if (loginScreenControl != null)
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", loginScreenControl.MainFrameControl.mainApplicationWindowObject);
                    }
                    else if (oc_loginScreenControl != null)
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oc_loginScreenControl.oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    }
                    return;
                }

                // Resets the counter so the new sign-in again skips its first cookie check.
                googlePageCount = 0;

                this.WebBrowserControl.Navigate(siteURL + "/gapps?openId=&is_desktop=true");
                WebBrowserControl.Visibility = Visibility.Visible;
                // Hides the address-entry controls and grows the window so the sign-in page has
                // room.
                btnOk.Visibility = Visibility.Collapsed;
                label2.Visibility = Visibility.Collapsed;
                txtDomainURL.Visibility = Visibility.Collapsed;
                this.Height = 500;
                WebBrowserControl.Height = 500;

            }
            catch (UriFormatException)
            {
                // These messages have no owner window, unlike the validation messages above.
                SeldaTra.ConnectorHelper.ShowMessage("Please check the URL you have entered.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error");
            }
            catch (Exception)
            {
                SeldaTra.ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error");
            }
        }

        private void WebBrowserControl_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Navigating fires for every page and redirect; the check only changes visibility when
            // it is hidden.
            if (ProgressBar.Visibility == Visibility.Collapsed)
            {
                ProgressBar.Visibility = Visibility.Visible;
                txtBlkProgressBar.Visibility = Visibility.Visible;
            }
        }

        private void WebBrowserControl_LoadCompleted(object sender, NavigationEventArgs e)
        {
            ProgressBar.Visibility = Visibility.Collapsed;
            txtBlkProgressBar.Visibility = Visibility.Collapsed;
            // The image stays hidden after the first page finishes loading; nothing here shows it
            // again.
            imgGoogle.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the help page in the default browser; a failure is logged rather than shown.
        /// </summary>
        private void imgInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/help/desktop-client");
                System.Diagnostics.Process.Start(sInfo);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("imgInfo_MouseLeftButtonDown" + ex.Message, LoggingLevel.Exception);
            }
        }

        public void refreshResourceBundleUI()
        {
            // The label colour comes from the resource bundle, so it can be changed without
            // touching this code.
            this.label2.Foreground = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        private void txtDomainURL_LostFocus(object sender, RoutedEventArgs e)
        {
            // An emptied box gets placeholder text in grey; the grey brush marks the text as a
            // placeholder rather than a real address.
            if (txtDomainURL.Text.Length == 0)
            {
                txtDomainURL.Text = "e.g. company.vendor.example";
                txtDomainURL.Foreground = System.Windows.Media.Brushes.Gray;
            }
        }

        private void txtDomainURL_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Reference comparison against the shared grey brush, so only placeholder text is
            // cleared on focus, and real input keeps its text.
            if (txtDomainURL.Foreground == System.Windows.Media.Brushes.Gray)
            {
                txtDomainURL.Text = "";
                txtDomainURL.Foreground = (System.Windows.Media.Brush)this._converter.ConvertFromString("#FF420584");
            }
        }
    }
}
