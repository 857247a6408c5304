/*
 * Hosts an authentication page in an embedded browser and detects a successful one-time-password
 * step from its cookies. The constructor builds the URL and navigates. After each navigation the
 * cookies are checked, and once an otp_success cookie parses as true the flag behind IsSuccess is
 * set and the window closes. Closing clears the document's cookies and content and disposes the
 * control.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for MangoWebBrowser.xaml
    /// </summary>
    public partial class MangoWebBrowser : Window
    {
        private bool _isSuccess;

        public MangoWebBrowser(string url, string sessionid)
        {
            InitializeComponent();
            _isSuccess = false;
            // Shows placeholder content until the real page arrives; the cookie access below
            // is skipped while no document exists yet.
            MyWebBrowser.NavigateToString("<html><body><h1>Loading..</h1></body></html>");
            if (string.IsNullOrEmpty(url))
            {
                MessageBox.Show("The Authentication URL is not valid");
                Close();
                return;
            }
            string newUrl = url;
            if (!url.StartsWith("https://") && !url.StartsWith("http://"))
            {
                newUrl = "https://" + newUrl;
            }
            newUrl = newUrl + "&felix_session_id=" + sessionid;
            /* Logic to clear session cookies */
            var initialDocument = MyWebBrowser.Document as mshtml.IHTMLDocument2;
            if (initialDocument != null)
                initialDocument.cookie = null;
            /* End */
            MyWebBrowser.Navigate(newUrl);
        }

        public bool IsSuccess
        {
            get { return _isSuccess; }
        }

        private void MyWebBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Skips the cookie check once success has been recorded.
            if (!_isSuccess && CheckCookieValueForOtpSuccess())
                Close();
        }

        private bool CheckCookieValueForOtpSuccess()
        {
            try
            {
                // Without a document the cast yields null and the property access throws; the
                // catch logs it and the method returns false.
                String cookies = ((mshtml.IHTMLDocument2) MyWebBrowser.Document).cookie;

                if (cookies != null && cookies.Contains("otp_success="))
                {
                    string[] cookiesData = cookies.Split(';');
                    // Each pair is split on '=' and its name trimmed, TryParse writes straight
                    // into _isSuccess, and Any stops at the first true. Example: 'a=1;
                    // otp_success=True' matches ' otp_success', parses 'True' and returns true. A
                    // value of '1' fails to parse and leaves the field false.
                    return cookiesData.Select(item => item.Split('='))
                        .Where(obj1 => obj1[0].Trim() == "otp_success").Where(obj1 => Boolean.TryParse(obj1[1], out _isSuccess))
                        .Where(obj1 => _isSuccess).Any();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckCookieValueForOtpSuccess---Dispose()::" + ex, LoggingLevel.Error, null, true);
            }
            return false;
        }

        private void MyWebBrowser_OnLoaded(object sender, RoutedEventArgs e)
        {
            /* To Hide Script Errors */
            HideScriptErrors(MyWebBrowser, true);
        }

        public void HideScriptErrors(System.Windows.Controls.WebBrowser wb, bool Hide)
        {
            // Reads the WPF control's private ActiveX browser field by reflection and sets its
            // Silent property. It returns quietly when the field is missing or the browser object
            // is not yet created.
            FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }

        private void MangoWebBrowser_OnClosed(object sender, EventArgs e)
    {
        try
        {
            /* Logic to clear session cookies */
            ((mshtml.IHTMLDocument2) MyWebBrowser.Document).cookie = null;
            /* End */
            ((mshtml.IHTMLDocument2) MyWebBrowser.Document).clear();
            // Any failure in this block, including a missing document, is only logged.
            MyWebBrowser.Dispose();
            MyWebBrowser = null;
        }
        catch (Exception ex)
        {
            Helper.WriteToLogFile("MangoWebBrowser_OnClosed---Dispose()::" + ex, LoggingLevel.Error, null);
        }
    }
    }
}
