/*
 * Runs a WPF window where the user asks for a password reset by email. The submit handler checks
 * the address and the network state, then runs ForgotPassword on a background thread against
 * either the default domain or one the user picked. The JSON reply is parsed back on the UI thread
 * into one of three outcomes: a list of domains shown as radio buttons, a success message, or an
 * error. The shared domainURL field links these steps: picking a radio button sets it, the next
 * submit uses it, and editing the email clears it.
 */
using CefSharp.Wpf;
using SeldaTra;
using System;
using System.Data;
using System.Linq;
using System.Timers;
using System.Web;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static SeldaTra.Constants;
using static SeldaTra.ConnectorHelper;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for Forgot_Password.xaml
    /// </summary>
    public partial class Forgot_Password : System.Windows.Window
    {
        public DispatcherTimer ShowAnimationTimer;

        private MainFrame _mainFrameControl;
        private FenroDorJsonConnector _lobjConnector;
        /// <summary>
        /// Empty means no domain has been picked, so submit falls back to
        /// Constants.OC_DEFAULT_DOMAINURL. rButton_Checked sets it and ClearDomianURLS resets it.
        /// </summary>
        private string domainURL = string.Empty;
        public Forgot_Password(MainFrame mainFrameControl)
        {
            this.InitializeComponent();
            _mainFrameControl = mainFrameControl;
            txtEmail.Focus();

            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }





        #region Event Handler
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Also called from Window_KeyDown with null arguments, which this handler never reads. The
        /// checks run in order: email not empty, email matches the pattern, network available. Only
        /// when all pass does it start the background request.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            const string emailRegex = @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$";
            bool isNetWork = _mainFrameControl.isNetworkAvailable;
            if (txtEmail.Text != string.Empty && txtEmail.Text.Length > 0)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(txtEmail.Text, @emailRegex))
                {
                    if (isNetWork == true)
                    {
                        // The progress bar replaces the submit button while the request runs.
                        // Every later outcome except success brings the button back.
                        ProgressBar.Visibility = Visibility.Visible;
                        btnSubmit.Visibility = Visibility.Collapsed;
                        // BeginInvoke on a delegate runs ForgotPassword asynchronously, so the UI
                        // thread is not blocked by the network call. Nothing waits on or ends the
                        // call, because the result is returned through the Dispatcher.
                        DoWorkOneArgDelegate ForgotPasswordWithArg = new DoWorkOneArgDelegate(ForgotPassword);
                        if (domainURL == string.Empty)
                        {
                            ForgotPasswordWithArg.BeginInvoke(txtEmail.Text, Constants.OC_DEFAULT_DOMAINURL, null, null);
                        }
                        else
                        {
                            ForgotPasswordWithArg.BeginInvoke(txtEmail.Text, domainURL, null, null);
                        }

                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("No network available!!! Try again.", "FenroDor for Windows", "OK", "Error", this);
                    }
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "FenroDor for Windows", "OK", "Error", this);
                }
            }
            else
            {
                ConnectorHelper.ShowMessage("Please enter your email ID.", "FenroDor for Windows", "OK", "Error", this);
            }


        }

        #endregion

        private delegate void DoWorkOneArgDelegate(string email, string domainUrl);

        /// <summary>
        /// To forgot password
        /// </summary>
        /// <param name="email"></param>
        /// <param name="domainUrl"></param>
        private void ForgotPassword(string email, string domainUrl)
        {
            // Runs on a worker thread, so any access to controls must go through Dispatcher.
            FenroDorJsonConnector lobjConnector = null;
            string enteredDomainName = domainUrl.Trim();
            // A blank or whitespace-only domain leaves the connector null, so only ShowError runs
            // and no request is sent.
            if (enteredDomainName != string.Empty)
                lobjConnector = new FenroDorJsonConnector(enteredDomainName);
            else
                ShowError();

            if (lobjConnector != null)
            {
                // The first argument is passed as empty. The reply is a JSON string that
                // GetDataSetFromJSON turns into named tables.
                string result = lobjConnector.ForgotPassword(string.Empty, email.Trim());
                if (!String.IsNullOrEmpty(result))
                {
                    // Invoke marshals parsing and all control updates to the UI thread and blocks
                    // this worker until they finish.
                    Dispatcher.Invoke(new UpdateUiDelegate(delegate ()
                    {
                        DataSet ds = lobjConnector.GetDataSetFromJSON(result);

                        DataTable tableMsResponse = ds.Tables["ms_response"];
                        DataTable tableDomainUrl = ds.Tables["domain_url"];
                        // The domain_url table is checked before ms_response, so a reply that
                        // lists domains always shows the picker and restores the submit button.
                        // The user then picks a domain and submits again, and that request goes to
                        // the chosen domain.
                        if (tableDomainUrl != null)
                        {
                            //To Handling of domain
                            ShowAllDomainURL(tableDomainUrl);
                            ProgressBar.Visibility = Visibility.Collapsed;
                            btnSubmit.Visibility = Visibility.Visible;

                        }
                        else if (tableMsResponse != null)
                        {
                            DataTable tablesuccess = ds.Tables["success"];
                            if (tablesuccess.Columns.Contains("message"))
                            {
                                // Only the first row's message is shown. On success the submit
                                // button is replaced by Close, and the domain picker is hidden and
                                // emptied.
                                string success_message = tablesuccess.Rows[0]["message"].ToString();

                                griddomainURLS.Visibility = Visibility.Collapsed;
                                ProgressBar.Visibility = Visibility.Collapsed;
                                txtMessage.Text = success_message;
                                gridMessage.Visibility = Visibility.Visible;
                                btnSubmit.Visibility = Visibility.Collapsed;
                                btnClose.Visibility = Visibility.Visible;
                                gridDomains.Children.Clear();
                                GoogleAnalyticsLogger.LogEvent(eventCategory: "Account Management", eventAction: "Forgot Password", eventLabel: "Success : " + success_message);

                            }
                            else
                            {
                                ShowError();
                            }
                        }
                        else
                        {
                            // When there is neither a domain list nor ms_response, the reply is
                            // read as an error. The server's first error message is shown if
                            // present, and the generic error is shown if there is no ms_errors
                            // table.
                            tableMsResponse = ds.Tables["ms_errors"];
                            if (tableMsResponse != null)
                            {
                                DataTable tableerror = ds.Tables["error"];
                                if (tableerror != null && tableerror.Columns.Contains("message"))
                                {
                                    string error_message = tableerror.Rows[0]["message"].ToString();
                                    ShowError(pstrMessage: error_message);
                                }
                            }
                            else
                            {

                                ShowError();
                            }

                        }
                    }));
                }
                else
                {
                    // A null or empty reply from the connector is treated as a generic failure.
                    ShowError();
                }
            }
        }



        // This method add the all domain url of peradive person email.
        private void ShowAllDomainURL(DataTable dataTableDomainURL)
        {
            // Adds one radio button per row, labelled with the row's domain_url_Text value. All
            // the buttons share the same parent panel, so WPF makes them mutually exclusive.
            // Failures are logged and not shown.
            try
            {
                foreach (DataRow dr in dataTableDomainURL.Select())
                {
                    var rButton = new RadioButton();
                    var txtBlock = new TextBlock();
                    txtBlock.Text = dr["domain_url_Text"].ToString();
                    rButton.Content = txtBlock;
                    rButton.Style = (Style)FindResource("RadioButtonStyle");
                    rButton.Checked += new RoutedEventHandler(rButton_Checked);
                    gridDomains.Children.Add(rButton);
                }
                // The Checked handler is attached before this line, so checking the first button
                // fires rButton_Checked and domainURL is set to that domain right away.
                var firstDomain = (RadioButton)gridDomains.Children[0];
                firstDomain.IsChecked = true;

                // With fewer than four domains the list is shown without a border or margin. Four
                // or more get a 1-pixel border and padding.
                if (gridDomains.Children.Count < 4)
                {
                    borderDomainURLS.BorderThickness = new Thickness(0);
                    gridDomains.Margin = new Thickness(0);
                }
                else
                {
                    borderDomainURLS.BorderThickness = new Thickness(1);
                    gridDomains.Margin = new Thickness(5, 3, 5, 3);
                }

                griddomainURLS.Visibility = Visibility.Visible;

            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("OC_Login ShowAllDomainURL" + Ex.Message, LoggingLevel.ERROR, null, true);
            }
        }


        /// <summary>
        /// Copies the label text of the checked radio button into domainURL. That text is the same
        /// domain_url_Text value that was shown, and it is used on the next submit.
        /// </summary>
        void rButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rButton = sender as RadioButton;

                if (rButton != null)
                {
                    TextBlock txtBlock;
                    if (rButton.IsChecked == true)
                    {
                        txtBlock = (TextBlock)rButton.Content;

                        if (txtBlock != null)
                            domainURL = txtBlock.Text;
                    }
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login rButton_Checked" + ex.Message, LoggingLevel.ERROR, null, true);
            }
        }

        /// <summary>
        /// Uses BeginInvoke so it can be called from the worker thread or the UI thread without
        /// blocking. A null message shows Constants.UNEXPECTED_ERROR_MESSAGE and logs a generic
        /// failure label. Otherwise the server text is shown and logged.
        /// </summary>
        private void ShowError(string pstrMessage = null)
        {
            Dispatcher.BeginInvoke(new UpdateUiDelegate(delegate ()
            {
                btnSubmit.Visibility = Visibility.Visible;
                ProgressBar.Visibility = Visibility.Collapsed;
                if (pstrMessage != null)
                {
                    ConnectorHelper.ShowMessage(pstrMessage, "FenroDor for Windows", "OK", "Error", this);
                    GoogleAnalyticsLogger.LogEvent(eventCategory: "Account Management", eventAction: "Forgot Password", eventLabel: "Failed : " + pstrMessage);
                }
                else
                {
                    ConnectorHelper.ShowMessage(SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE, "FenroDor for Windows", "OK", "Error", this);
                    GoogleAnalyticsLogger.LogEvent(eventCategory: "Account Management", eventAction: "Forgot Password", eventLabel: "Failed : Error");
                }
            }));
        }

        private delegate void UpdateUiDelegate();

        /// <summary>
        /// The Enter key acts as a submit click.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                btnSubmit_Click(null, null);
        }

        /// <summary>
        /// Prefills the email from the login screen's email text box on the main frame.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_mainFrameControl != null)
                this.txtEmail.Text = _mainFrameControl.loginUserControl.oC_UC_Login.oCLogin.txtboxEmailId.Text;
        }

        /// <summary>
        /// Any key press in the email box while domains are listed throws away the list and the
        /// picked domain, because they belonged to the previous address.
        /// </summary>
        private void txtEmail_KeyUp(object sender, KeyEventArgs e)
        {
            if (griddomainURLS.Visibility == Visibility.Visible)
                ClearDomianURLS();
        }

        /// <summary>
        /// After this runs, the next submit goes to the default domain until a new domain list
        /// arrives.
        /// </summary>
        private void ClearDomianURLS()
        {
            try
            {
                griddomainURLS.Visibility = Visibility.Collapsed;
                domainURL = string.Empty;
                gridDomains.Children.Clear();
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("OC_Login ClearDomianURLS" + Ex.Message, LoggingLevel.ERROR, null, true);
            }
        }
    }
}
