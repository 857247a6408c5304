using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Navigation;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for SecurityLevelInfo.xaml
    /// </summary>
    public partial class SecurityLevelInfo : Window
    {

        // member variables
        public MainFrame MainFrameControl { get; set; }

        /// <summary>
        /// Constructor method
        /// <para part="use_case">Initial method when user access the widget,It is display when user click the security level for notification.</para>
        /// </summary>
        /// <param part="inp_param">mainFrame is object of MainFrame</param>
        public SecurityLevelInfo(MainFrame mainFrame)
        {

            try
            {
                // web broswer init
                InitializeComponent();
                MainFrameControl = mainFrame;
                // A placeholder page is shown first; its cookie is cleared if the document already
                // exists, and the real page loads.
                MyWebBrowser1.NavigateToString("<html><body><h1>Loading..</h1></body></html>");
                // The session id goes in the query string, so the page can identify the session
                // without a cookie.
                string strURLToNavigate = MainFrameControl.CurrentSite.URL + string.Format("/officechat/security_levels?felix_session_id={0}&origin=dortevan", mainFrame.CurrentSite.SessionID);
                // Sites stored without a scheme get https, so a bare host still gives an absolute
                // address.
                if (!strURLToNavigate.StartsWith("https://") && !strURLToNavigate.StartsWith("http://"))
                    strURLToNavigate = "https://" + strURLToNavigate;
                mshtml.IHTMLDocument2 doc2 = (mshtml.IHTMLDocument2)MyWebBrowser1.Document;
                if (doc2 != null)
                    doc2.cookie = null;
                MyWebBrowser1.Navigate(strURLToNavigate, null, null, "origin:dortevan");
                SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
            }
            catch (Exception ex)
            {
                // Any failure, including a null site, is only logged; the window still opens and
                // may be blank.
                Helper.WriteToLogFile("SecurityLevelInfo SecurityLevelInfo.cs ex::" + ex.Message, LoggingLevel.EXCEPTION);
            }
        }

        /// <summary>
        /// Method defines on_click event of Done button to close the window
        /// <para part="use_case">This method is called when user done the operation after reading security level info</para>
        /// </summary>
        /// <param part="inp_param">object is an instance of the object that has the event</param>
        /// <param part="inp_param">e carries event-specific information</param>
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnLearnMore_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor-site.example/features");
        }

        /// <summary>
        /// The browser is disposed and the MainFrame reference is cleared so the next request opens
        /// a new window; MainFrameControl must have been set for this handler to work.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            mshtml.IHTMLDocument2 doc2 = (mshtml.IHTMLDocument2)MyWebBrowser1.Document;
            doc2.cookie = null;
            doc2.clear();
            MyWebBrowser1.Dispose();
            MyWebBrowser1 = null;
            MainFrameControl.SecurityLevelInfoWindow = null;
        }

        /// <summary>
        /// Reflection reaches the private ActiveX browser to set Silent; if that field is absent or
        /// not yet created, the method does nothing.
        /// </summary>
        public void HideScriptErrors(System.Windows.Controls.WebBrowser wb, bool Hide)
        {
            FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
                return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
                return;
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }

        /// <summary>
        /// A true result means the window should close. The success page only refreshes the header
        /// bundle and keeps the window open; only the exit page with success=true closes it.
        /// </summary>
        private bool CheckValueForDomainPlanSuccess(string pstrURL)
        {
            if (pstrURL.Contains("upgrade/success?domain_plan="))
            {
                MainFrameControl.headertabUserControl.refreshResourceBundleUI();
                return false;
            }
            else if(pstrURL.Contains("/upgrade/exit?success=true&domain_plan="))
                return true;

            return false;
        }

        /// <summary>
        /// Run on Loaded, because before that the underlying ActiveX browser may not exist.
        /// </summary>
        private void MyWebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            HideScriptErrors(MyWebBrowser1, true);
        }

        /// <summary>
        /// Method is used to implement custom attributes over webbroswer
        /// <para part="use_case">This method is called when webbroswer is navigated to another url.</para>
        /// </summary>
        /// <param part="inp_param">object is sender of the event</param>
        /// <param part="inp_param">e System.Windows.Navigation.NavigationEventArgs Constructor</param>
        private void MyWebBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (e.Uri != null && CheckValueForDomainPlanSuccess(e.Uri.AbsoluteUri.ToString()))
            {
                this.Close();
            }
        }
    }
}
