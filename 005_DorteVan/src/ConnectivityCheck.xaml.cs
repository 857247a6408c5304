/*
 * Checks whether the application can reach its push servers, then shows the result in a WPF
 * window. On load, a throbber grid appears, and a background thread tries TCP connections to the
 * primary and secondary host:port addresses. Both addresses are read from the main frame's current
 * site when the window is built. The result is sent back through the dispatcher. It shows either a
 * success grid with a Done button or a failure grid with a Check Now button, which runs the load
 * handler again.
 */
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Media;
using System.Threading;
using System.Windows.Controls;
using System.Net.Sockets;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ConnectivityCheck.xaml
    /// </summary>
    public partial class ConnectivityCheck : Window
    {
        private MainFrame mobjMainFrameControl;
        string strpush_url = string.Empty;
        string secondaryPushUrl = string.Empty;

        public ConnectivityCheck(MainFrame mobjMainFrameControl)
        {
            InitializeComponent();
            this.mobjMainFrameControl = mobjMainFrameControl;
            this.Loaded += ConnectivityCheck_Loaded;
            // Both addresses are read once here, so every Check Now retry uses the values captured
            // at construction.
            strpush_url = mobjMainFrameControl.CurrentSite.pushURL;
            secondaryPushUrl = mobjMainFrameControl.CurrentSite.secondaryPushUrl;
        }

        /// <summary>
        /// The Check Now button also calls this directly with null arguments, which works because
        /// neither argument is used. Each call resets the grids to the throbber state and starts a
        /// new thread.
        /// </summary>
        private void ConnectivityCheck_Loaded(object sender, RoutedEventArgs e)
        {
            /// To show Info Animation throbber 
            gridConnectivityChange.Visibility = Visibility.Visible;
            gridConnectivityYes.Visibility = Visibility.Collapsed;
            gridConnectivityNo.Visibility = Visibility.Collapsed;
            progressBar.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF15ADE2"));
            // The background thread waits so the throbber can render for two seconds, then runs
            // the actual connect; the grid and button updates go back to the UI thread via the
            // dispatcher, which keeps them legal there.
            Thread thread = new Thread(() =>
            {
                Thread.Sleep(2000);
                StartConnecting();
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        void StartConnecting()
        {
            try
            {
                TcpClient client = new TcpClient();
                bool returnFlag = false;
                bool returnFlag1 = false;
                try
                {
                    // A value such as server:8080 splits into "server" and port 8080. If there is
                    // no colon, strArray[1] throws, and a non-numeric port also throws; either way
                    // the catch records the attempt as a failure.
                    string[] strArray = strpush_url.Split(':');
                    // Connect blocks this background thread until it connects or fails, so the
                    // throbber stays visible meanwhile.
                    client.Connect(strArray[0], Convert.ToInt32(strArray[1]));
                    returnFlag = true;
                }
                catch (Exception)
                {
                    returnFlag = false;
                }                
                //try new fallback push url
                client = new TcpClient();
                try
                {
                    string[] strArray = secondaryPushUrl.Split(':');
                    client.Connect(strArray[0], Convert.ToInt32(strArray[1]));
                    returnFlag1 = true;
                }
                catch (Exception)
                {
                    returnFlag1 = false;
                }

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                // The connection counts as made if either address succeeded. Success shows Done
                // and hides Check Now; failure does the reverse so the user can retry.
                if (returnFlag || returnFlag1)
                {
                    /// Success
                    tblkInfo.Text = string.Format("You are connected to {0}", "FenroDor");
                    gridConnectivityYes.Visibility = Visibility.Visible;
                    btnDone.Visibility = Visibility.Visible;
                    btnCheckNow.Visibility = Visibility.Collapsed;
                    gridConnectivityChange.Visibility = Visibility.Collapsed;
                    gridConnectivityNo.Visibility = Visibility.Collapsed;
                }
                else
                {
                    /// Fail
                    gridConnectivityYes.Visibility = Visibility.Collapsed;
                    gridConnectivityChange.Visibility = Visibility.Collapsed;
                    gridConnectivityNo.Visibility = Visibility.Visible;
                    btnCheckNow.Visibility = Visibility.Visible;
                    btnDone.Visibility = Visibility.Collapsed;
                }
                }));
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("GettingStarted StartConnecting" + ex.Message, LoggingLevel.Error);
            }
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #region Button Events

        private void btnCheckNow_Click(object sender, RoutedEventArgs e)
        {
            ConnectivityCheck_Loaded(null, null);
        }

        private void SetProxy_Click(object sender, RoutedEventArgs e)
        {
            // Opens the preferences on the proxy tab, then closes this window.
            mobjMainFrameControl.footerUserControl.OpenPrefrenceWindow("SettingProxyTab");
            this.Close();
        }

        private void HelpArtical_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        private void btnDone_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The hover colour is swapped here, and MouseLeave restores white.
            btnDone.Foreground = Brushes.Black;
        }

        private void btnDone_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            btnDone.Foreground = Brushes.White;
        }
    }
}
