using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Windows.Threading;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for BrowserAuthentication.xaml
    /// </summary>
    public partial class BrowserAuthentication : Window
    {
        public RepositoryAuthenticate repository;
        private System.Windows.Forms.WebBrowser webBrowserControl = null;

        /// <summary>
        /// The repository gets this window as parentWindow before the window loads.
        /// </summary>
        public BrowserAuthentication(RepositoryAuthenticate repository)
        {
            InitializeComponent();
            this.repository = repository;
            this.repository.parentWindow = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Created on Loaded so LayoutRoot exists. The WinForms browser needs a
            // WindowsFormsHost to sit in WPF.
            webBrowserControl = new System.Windows.Forms.WebBrowser();
            webBrowserControl.ScriptErrorsSuppressed = true;
            webBrowserControl.Navigated +=
              new WebBrowserNavigatedEventHandler(WebBrowserControl_Navigated);

            // Create a WindowsFormsHost object.
            WindowsFormsHost windowsFormsHostObject =
              new WindowsFormsHost();

            // Add the WebBrowser to Controls.
            windowsFormsHostObject.Child = webBrowserControl;

            // Add the WindowsFormsHost to the grid's
            // cell. 
            this.LayoutRoot.Children.Add(windowsFormsHostObject);

            //Invokes token method in background on the UI thread
            GetTokenDelegate get = new GetTokenDelegate(GetToken);
            // Delegate BeginInvoke runs GetToken on a thread-pool thread, so the sleep never
            // blocks the UI.
            get.BeginInvoke(null, null);
        }

        private delegate void GetTokenDelegate();

        void GetToken()
        {
            //Let the browser show properly
            System.Threading.Thread.Sleep(200);
            // The browser belongs to the UI thread, so the repository call is marshalled through
            // the dispatcher.
            Action otherMethod = new Action(() => { repository.GetToken(webBrowserControl); });
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, otherMethod);
        }

        /// <summary>
        /// Runs after every navigation. The window closes on the first response the repository
        /// accepts.
        /// </summary>
        private void WebBrowserControl_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            //Checks whether valid authentcation tokenb is there in the current web page
            if (this.repository.IsValidResponse(sender, e) == true)
            {
                Close();
            }
        }

    }
}
