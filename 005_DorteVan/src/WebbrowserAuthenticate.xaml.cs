/*
 * Hosts an embedded browser window that signs the user in to Google or LinkedIn through OAuth,
 * captures the authorization code and imports that service's contacts. GetGoogleContacts or
 * GetLinkdinContacts records the service in WebbrowserID and opens its authorization page. Each
 * completed page load goes through GetAuthPinCode, which looks for a code and stores it in
 * AuthPin. Once a code is found, ProcessContacts runs off the UI thread, exchanges the code for an
 * access token and fetches contacts, then posts the UI updates back through the Dispatcher. On
 * failure the progress bar is hidden and the browser is shown again.
 */
using DorteVan.HelperClasses;
using SeldaTra;
using mshtml;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for WebbrowserAuthenticate.xaml
    /// </summary>
    public partial class WebbrowserAuthenticate : Window
    {
        private MainFrame MainFrameControl = null;
        /// <summary>
        /// Authorization code from the latest page load. GetAuthPinCode sets it and the background
        /// import reads it; it is reset to empty whenever a load yields no code.
        /// </summary>
        public string AuthPin = string.Empty;
        /// <summary>
        /// Selects which import ProcessContacts runs, either "Google" or "Linkedin". It stays empty
        /// until one of the Get...Contacts methods is called, and while it is empty ProcessContacts
        /// does nothing.
        /// </summary>
        private string WebbrowserID = string.Empty;

        public WebbrowserAuthenticate(MainFrame MainFrameControl)
        {
            InitializeComponent();
            this.MainFrameControl = MainFrameControl;
        }

        public void GetGoogleContacts()
        {
            try
            {
                this.Height = 650;
                this.Width = 500;

                WebbrowserID = "Google";
                Title = "Connect with Google";

                // The redirect URI in this request is the out-of-band form, so Google shows the
                // code on its approval page instead of redirecting. GetAuthPinCode reads the code
                // from that page.
                string googleAuthURL = "https://accounts.google.com/o/oauth2/auth?response_type=code&client_id=YOUR_GOOGLE_CLIENT_ID&redirect_uri=urn:ietf:wg:oauth:2.0:oob&scope=https://www.googleapis.com/auth/contacts&access_type=offline&approval_prompt=auto";

                AuthBrowser.Navigate(new Uri(googleAuthURL));
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetGoogleContacts Ex_" + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        public void GetLinkdinContacts()
        {
            try
            {
                this.Height = 650;
                this.Width = 450;

                WebbrowserID = "Linkedin";
                Title = "Connect with LinkedIn";

                // The redirect URI is built from the current domain. GetAuthPinCode recognises the
                // callback by a prefix made by a related helper from the same domain.
                string linkedinAuthURL = "https://www.linkedin.com/uas/oauth2/authorization?response_type=code&client_id=YOUR_LINKEDIN_CLIENT_ID&scope=r_network w_messages&redirect_uri=" + SeldaTra.Helper.GetLinedinRedirectURI(MainFrameControl.Getdomainname()) + "&state=STATE";
                AuthBrowser.Navigate(new Uri(linkedinAuthURL));
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetLinkdinContacts Ex_" + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Runs on the UI thread after every navigation, including intermediate pages. Most loads
        /// yield no code, and nothing else happens for them.
        /// </summary>
        private void AuthBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                bool AuthRedirect = GetAuthPinCode(e.Uri);

                if (AuthRedirect)
                {
                    // Hides the browser and shows the progress bar and label while the import
                    // runs.
                    SetPogreesbarVisible();

                    DoWorkOneArgDelegate delegateInstance = new DoWorkOneArgDelegate(ProcessContacts);
                    // Delegate BeginInvoke runs ProcessContacts on a thread-pool thread, so the
                    // token request and contact fetch do not block the UI. No callback is passed.
                    delegateInstance.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                SetPogreesbarCollpased();
                SeldaTra.Helper.WriteToLogFile("AuthBrowser_LoadCompleted Ex_" + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }
        private delegate void DoWorkOneArgDelegate();

        /// <summary>
        /// Chooses the import from WebbrowserID. Any other value, including empty, does nothing.
        /// </summary>
        public void ProcessContacts()
        {
            if (WebbrowserID == "Google")
            {
                GetGoogleContatcts();
            }
            else if (WebbrowserID == "Linkedin")
            {
                GetLinkedinContacts();
            }
        }

        public void GetGoogleContatcts()
        {
            try
            {
                // An empty AuthPin skips the whole import.
                if (AuthPin != string.Empty)
                {
                    AuthenticationAccesstoken objauthenticatecontact = new AuthenticationAccesstoken(MainFrameControl);

                    // Exchanges the code for an access token. An empty result counts as failure
                    // and restores the browser.
                    string strAccesstoken = objauthenticatecontact.GetAccessToken(AuthPin, "Google");
                    if (strAccesstoken != string.Empty)
                    {
                        MainFrameControl.chatColleaguesListControl.autoFetchContact_Google = true;

                        // The fetch runs on this background thread. Only the UI changes below are
                        // posted to the Dispatcher, which reads the same-group and other-group
                        // counts from the colleague list.
                        MainFrameControl.chatColleaguesListControl.GetGoogleContacts(strAccesstoken, true);
                        this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                MainFrameControl.gridImportContatsMessage.Visibility = Visibility.Visible;
                                // Zero contacts gives "No Contacts Imported"; for example, 3
                                // same-group plus 2 other-group contacts gives "5 Contacts
                                // Imported".
                                string contatcsCount = "No";
                                var count = MainFrameControl.chatColleaguesListControl.SameGroupGoogleContatsCount + MainFrameControl.chatColleaguesListControl.OtherGroupGoogleContatsCount;
                                if (count > 0)
                                {
                                    contatcsCount = count.ToString();
                                }
                                var txtMessage = string.Format("{0} Contacts Imported", contatcsCount);
                                MainFrameControl.txtMessageImportContats.Text = txtMessage;
                                MainFrameControl.MessageImportContactscollGridHideTimer.Start();


                                ProgressBar.Visibility = System.Windows.Visibility.Collapsed; lblfetchcontact.Visibility = System.Windows.Visibility.Collapsed;
                                // The Google invite menu opens only when the add menu bar exists.
                                if (MainFrameControl.chatAddMenuBar != null)
                                {
                                    MainFrameControl.headertabUserControl.mnuInviteColleagues_Click("Google", null);
                                }
                                // The window closes last, after the main frame has been updated.
                                this.Close();
                            }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    else
                    {
                        SetPogreesbarCollpased();
                    }
                }
            }
            catch (Exception ex)
            {
                SetPogreesbarCollpased();
                SeldaTra.Helper.WriteToLogFile("webbrowserauthenticate_Closed Ex_" + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Both progress helpers queue their work at Background priority, so any thread can call
        /// them. They only swap visibility between the progress bar with its label and the browser.
        /// </summary>
        public void SetPogreesbarVisible()
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                ProgressBar.Visibility = System.Windows.Visibility.Visible;
                lblfetchcontact.Visibility = System.Windows.Visibility.Visible;
                AuthBrowser.Visibility = System.Windows.Visibility.Collapsed;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Shows the browser again so the user can retry after a failed token request or an
        /// exception.
        /// </summary>
        public void SetPogreesbarCollpased()
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                lblfetchcontact.Visibility = System.Windows.Visibility.Collapsed;
                AuthBrowser.Visibility = System.Windows.Visibility.Visible;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        public void GetLinkedinContacts()
        {
            try
            {
                if (AuthPin != string.Empty)
                {
                    AuthenticationAccesstoken objauthenticatecontact = new AuthenticationAccesstoken(MainFrameControl);

                    string strAccesstoken = objauthenticatecontact.GetAccessToken(AuthPin, "Linkedin");
                    if (strAccesstoken != string.Empty)
                    {

                        // LinkedIn adds a company-name lookup with the same token before fetching
                        // contacts. Otherwise the flow mirrors the Google import and uses the
                        // LinkedIn counts.
                        objauthenticatecontact.GetLinkedinCompanyname(strAccesstoken);
                        MainFrameControl.chatColleaguesListControl.autoFetchContact_Linkedin = true;
                        MainFrameControl.chatColleaguesListControl.GetLinkedinContacts(strAccesstoken);
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            MainFrameControl.gridImportContatsMessage.Visibility = Visibility.Visible;
                            string contatcsCount = "No";
                            var count = MainFrameControl.chatColleaguesListControl.SameGroupLinkedinContatsCount + MainFrameControl.chatColleaguesListControl.OtherGroupLinkedinContatsCount;
                            if (count > 0)
                            {
                                contatcsCount = count.ToString();
                            }
                            var txtMessage = string.Format("{0} Contacts Imported", contatcsCount);
                            MainFrameControl.txtMessageImportContats.Text = txtMessage;
                            MainFrameControl.MessageImportContactscollGridHideTimer.Start();
                            ProgressBar.Visibility = System.Windows.Visibility.Collapsed; lblfetchcontact.Visibility = System.Windows.Visibility.Collapsed;
                            if (MainFrameControl.chatAddMenuBar != null)
                            {
                                MainFrameControl.headertabUserControl.mnuInviteColleagues_Click("Linkedin", null);
                            }
                            this.Close();
                        }), System.Windows.Threading.DispatcherPriority.Background);
                    }
                    else
                    {
                        SetPogreesbarCollpased();
                    }
                }
            }
            catch (Exception ex)
            {
                SetPogreesbarCollpased();
                SeldaTra.Helper.WriteToLogFile("Linkedincontacts_Closed Ex_" + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Returns true and sets AuthPin when the loaded URI carries a code. In every other case,
        /// including exceptions, it clears AuthPin and returns false.
        /// </summary>
        public bool GetAuthPinCode(Uri AuthorizeURI)
        {
            try
            {
                // On the Google approval page, if the query has no oauth_token, the code is read
                // from the page's input element with id "code". Reading the DOM works here because
                // LoadCompleted runs on the UI thread.
                if (AuthorizeURI.AbsoluteUri.StartsWith("https://accounts.google.com/o/oauth2/approval"))
                {
                    if (!AuthorizeURI.Query.Contains("oauth_token"))
                    {
                        dynamic HTMLDocument = (mshtml.HTMLDocument)AuthBrowser.Document;
                        var authElement = HTMLDocument.getElementById("code");
                        if (authElement != null)
                        {
                            HTMLInputElement result = (HTMLInputElement)authElement;
                            AuthPin = result.value;
                            return true;
                        }
                    }
                }
                else if (AuthorizeURI.AbsoluteUri.StartsWith(SeldaTra.Helper.GetLinedinRedirectURI_WithoutCookie(MainFrameControl.Getdomainname())))
                {
                    // In the LinkedIn case the code arrives in the callback URL's query string,
                    // which is parsed by hand below.
                    Uri myUri = new Uri(AuthorizeURI.AbsoluteUri);
                    string query = myUri.Query;
                    var queries = new System.Collections.Specialized.NameValueCollection();
                    // For example, "?code=abc&state=STATE" becomes code→abc and state→STATE, with
                    // '?' and spaces trimmed from keys. A piece without '=' is skipped, only the
                    // text between the first and second '=' becomes the value, and values are not
                    // URL-decoded.
                    foreach (string item in query.Split('&'))
                    {
                        var kvpair = item.Split('=');
                        if (kvpair.Length > 1)
                        {
                            var key = kvpair[0].Trim(new char[] { '?', ' ' });
                            var value = kvpair[1].Trim();
                            queries.Add(key, value);
                        }
                    }

                    string authPinParam = "code";
                    // If there is no code parameter, control falls through to the failure path,
                    // which clears AuthPin.
                    if (queries[authPinParam] != null)
                    {
                        AuthPin = queries[authPinParam];
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GetAuthPinCode Ex_" + ex.Message.ToString(), LoggingLevel.Exception, null, true);
            }
            AuthPin = string.Empty;
            return false;
        }
    }
}
