/*
 * Runs a first-run wizard window that checks network reach, has the user set a new password and
 * then a display name, and then logs in again. MODE holds the current step; each step change sets
 * MODE and calls ChangeWindow, which shows that step's grid, step markers and footer buttons. Slow
 * work runs on new background threads: a TCP probe of two "host:port" endpoints, the password
 * change request and the profile name request. Each result is passed back with
 * Dispatcher.BeginInvoke before any control is changed. The steps run Connectivity, then
 * ConnectivityPass or ConnectivityFail, then ChangePassword, then SetName; a failed check loops
 * back through Check Now. Password rules come from DocUserConfig and are checked again on every
 * PasswordChanged event, which decides whether Next is enabled.
 */
using DorteVan.Properties;
using SeldaTra;
using System;
using System.ComponentModel;
using System.Data;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for GettingStarted.xaml
    /// </summary>
    public partial class GettingStarted : Window
    {
        /// <summary>
        /// Each pattern matches one character anywhere in the input, so a successful Match means
        /// the password contains at least one character of that class. For example, "abc1" passes
        /// NumericCharRule and LowerCaseAlphaRule but fails UpperCaseAlphaRule.
        /// </summary>
        private const string NumericCharRule = "[0-9]{1}";
        private const string LowerCaseAlphaRule = "[a-z]{1}";
        private const string UpperCaseAlphaRule = "[A-Z]{1}";
        /// <summary>
        /// A character class of punctuation and symbols; a space is not in it, so a space alone
        /// never satisfies the special-character rule.
        /// </summary>
        private const string SpecialCharRule = "[~`!@#$%^&*()+=|\\\\{}':;.,<>/?[\\]\"_-]";

        /// <summary>
        /// Complexity codes are compared with exact, case-sensitive string equality in
        /// ApplyNewPasswordValidationRules. "AC" shows the any-character rule, "AN" shows number
        /// and letter, "ANC" adds special character, and "ULANC" shows upper case, lower case,
        /// number and special character.
        /// </summary>
        private const string PwdComplexityAllAlphaSpecial = "ULANC";
        private const string PwdComplexityAlphanumeric = "AN";
        private const string PwdComplexityAnyCharacter = "AC";
        private const string PwdComplexityAlphaSpecial = "ANC";

        /// <summary>
        /// Win32 constants for GetWindowLong/SetWindowLong: the style index and the system-menu
        /// style bit cleared in GettingStarted_Loaded.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x00080000;
        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        /// <summary>
        /// Both URLs must have the form "host:port", because StartConnecting splits them on ':' and
        /// parses the second part as the port.
        /// </summary>
        private string strpush_url = string.Empty, secondaryPushUrl = string.Empty;
        /// <summary>
        /// The login window that opened this wizard; its password box supplies the current
        /// password, and its login handler is called again at the end.
        /// </summary>
        private OC_Login oC_Login;
        /// <summary>
        /// The current step in MODE decides which grid is shown, what Next and Enter do, and how
        /// BlockUI and UnlockUI set the footer.
        /// </summary>
        enum WindowsMode
        {
            Connectivity, ConnectivityPass, ConnectivityFail, ChangePassword, SetName
        }

        /// <summary>
        /// Set only through int.TryParse in ApplyNewPasswordValidationRules, so it stays 0 until
        /// that runs, and it becomes 0 if parsing fails.
        /// </summary>
        private int _minPasswordLength;
        /// <summary>
        /// Every flag starts true, and only a rule whose panel is visible ever sets its flag. Rules
        /// hidden by the configured complexity therefore never keep Next disabled.
        /// </summary>
        bool isAnyCharValid = true;
        bool isPasswordConfirmValid = true;
        bool isPasswordLowerCaseValid = true;
        bool isPasswordMinLengthValid = true;
        bool isPasswordNumberValid = true;
        bool isPasswordSpecialCharValid = true;
        bool isPasswordUpperCaseValid = true;
        bool isPasswordAlphaValid = true;
        /// <summary>
        /// Becomes true only after the server accepts the new password; until then Window_Closed
        /// cancels any close.
        /// </summary>
        private bool DONEALL = false;

        WindowsMode MODE;
        /// <summary>
        /// The window handle does not exist until the window is shown, so the style change and the
        /// first step are left to the Loaded event.
        /// </summary>
        public GettingStarted(OC_Login oC_Login, string strpush_url, string secondaryPushUrl)
        {
            InitializeComponent();
            this.strpush_url = strpush_url;
            this.secondaryPushUrl = secondaryPushUrl;
            this.oC_Login = oC_Login;
            this.Loaded += GettingStarted_Loaded;
        }
        private void GettingStarted_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts the wizard at the connectivity check, which begins a background probe at
                // once.
                MODE = WindowsMode.Connectivity;
                ChangeWindow();

                IntPtr hwnd = new WindowInteropHelper(this).Handle;
                // Reads the current window style and clears only the WS_SYSMENU bit, which removes
                // the title-bar system menu and its close button, so the user cannot dismiss the
                // wizard that way.
                SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
                GoogleAnalyticsLogger.LogEvent("Account Management", "login_action", "new_user_count");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted GettingStarted_Loaded" + ex.Message);
            }
        }
        /// <summary>
        /// Central dispatcher for step changes: callers set MODE first and then call this, so MODE
        /// and the visible grid always change together.
        /// </summary>
        void ChangeWindow()
        {
            switch (MODE)
            {
                case WindowsMode.Connectivity:
                    ShowConnecting();
                    break;
                case WindowsMode.ConnectivityPass:
                    ShowConnectingPass();
                    break;
                case WindowsMode.ConnectivityFail:
                    ShowConnectingFail();
                    break;
                case WindowsMode.ChangePassword:
                    ShowChangePassword();
                    break;
                case WindowsMode.SetName:
                    ShowSetName();
                    break;
            }
        }
        /// <summary>
        /// Final step: every step marker except the big connectivity ellipse is filled, only the
        /// name grid is shown, and the footer offers "Let's Start" in place of Next. Next is Hidden
        /// rather than Collapsed, so it still takes up layout space.
        /// </summary>
        private void ShowSetName()
        {
            try
            {
                ellipseChangePassword_Big.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                ellipseChangePassword_Small.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                ellipseSetName_Big.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                ellipseSetName_Small.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                ellipseConnectivity_Big.Fill = Brushes.Transparent;
                ellipseConnectivity_Small.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                brdFirst.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                brdSecond.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");


                gridChangePswd.Visibility = Visibility.Collapsed;
                gridSetName.Visibility = Visibility.Visible;
                gridConnectivityChange.Visibility = Visibility.Collapsed;
                gridConnectivityYes.Visibility = Visibility.Collapsed;
                gridConnectivityNo.Visibility = Visibility.Collapsed;

                gridFooter.Visibility = Visibility.Visible;
                btnBack.Visibility = Visibility.Collapsed;
                btnNext.Visibility = Visibility.Hidden;
                btnCheckNow.Visibility = Visibility.Collapsed;
                btnLetsStart.Visibility = Visibility.Visible;
                // Focus goes to the name box so that typing at once clears the gray placeholder
                // through txtboxName_KeyDown.
                txtboxName.Focus();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted ShowSetName" + ex.Message);
            }

        }
        /// <summary>
        /// Shows the password step with the first two markers filled and Next visible. It then
        /// applies the configured password rules, which hide Next again until the typed password
        /// passes them.
        /// </summary>
        private void ShowChangePassword()
        {
            try
            {
                ellipseChangePassword_Big.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                ellipseChangePassword_Small.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                ellipseSetName_Big.Fill = Brushes.Transparent;
                ellipseSetName_Small.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                ellipseConnectivity_Big.Fill = Brushes.Transparent;
                ellipseConnectivity_Small.Fill = Brushes.Transparent;
                brdFirst.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");

                gridChangePswd.Visibility = Visibility.Visible;
                gridSetName.Visibility = Visibility.Collapsed;
                gridConnectivityChange.Visibility = Visibility.Collapsed;
                gridConnectivityYes.Visibility = Visibility.Collapsed;
                gridConnectivityNo.Visibility = Visibility.Collapsed;

                gridFooter.Visibility = Visibility.Visible;
                btnBack.Visibility = Visibility.Collapsed;
                btnNext.Visibility = Visibility.Visible;
                btnCheckNow.Visibility = Visibility.Collapsed;
                txtboxPassword.Focus();
                // This must run after the grid is shown: it resets the check images and disables
                // Next, and the server's rules then decide which rule panels appear.
                ApplyNewPasswordValidationRules();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted ShowChangePassword" + ex.Message);
            }
        }
        /// <summary>
        /// Failure screen: the footer shows only Check Now; Back and Next are Hidden so the layout
        /// keeps its place.
        /// </summary>
        private void ShowConnectingFail()
        {
            try
            {
                gridChangePswd.Visibility = Visibility.Collapsed;
                gridSetName.Visibility = Visibility.Collapsed;
                gridConnectivityChange.Visibility = Visibility.Collapsed;
                gridConnectivityYes.Visibility = Visibility.Collapsed;
                gridConnectivityNo.Visibility = Visibility.Visible;

                gridFooter.Visibility = Visibility.Visible;
                btnBack.Visibility = Visibility.Hidden;
                btnNext.Visibility = Visibility.Hidden;
                btnCheckNow.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted ShowConnectingFail" + ex.Message);
            }
        }
        /// <summary>
        /// Success screen: the "connected" grid stays up for 3.5 seconds, after which the wizard
        /// moves on to ChangePassword on the UI thread.
        /// </summary>
        private void ShowConnectingPass()
        {
            try
            {
                gridChangePswd.Visibility = Visibility.Collapsed;
                gridSetName.Visibility = Visibility.Collapsed;
                gridConnectivityChange.Visibility = Visibility.Collapsed;
                gridConnectivityYes.Visibility = Visibility.Visible;
                gridConnectivityNo.Visibility = Visibility.Collapsed;

                Thread t1 = new Thread(() =>
                {
                    Thread.Sleep(3500);
                    // The timer thread may not touch controls, so the step change is queued on the
                    // window's dispatcher.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MODE = WindowsMode.ChangePassword;
                        ChangeWindow();
                    }));
                });
                t1.SetApartmentState(ApartmentState.STA);
                t1.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted ShowConnectingPass" + ex.Message);
            }
        }

        /// <summary>
        /// Starts or restarts the connectivity check: resets the step markers, shows the checking
        /// grid with a recolored progress ring and hides the footer, so the user cannot act during
        /// the probe.
        /// </summary>
        private void ShowConnecting()
        {
            try
            {
                ellipseChangePassword_Big.Fill = Brushes.Transparent;
                ellipseChangePassword_Small.Fill = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
                ellipseSetName_Big.Fill = Brushes.Transparent;
                ellipseSetName_Small.Fill = Brushes.Transparent;

                ellipseConnectivity_Big.Fill = Brushes.Transparent;
                ellipseConnectivity_Small.Fill = Brushes.Transparent;

                gridChangePswd.Visibility = Visibility.Collapsed;
                gridSetName.Visibility = Visibility.Collapsed;
                gridConnectivityChange.Visibility = Visibility.Visible;
                gridConnectivityYes.Visibility = Visibility.Collapsed;
                gridConnectivityNo.Visibility = Visibility.Collapsed;

                progressBar.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF15ADE2"));

                gridFooter.Visibility = Visibility.Hidden;

                // The one-second pause on a background thread lets the "Checking Connectivity"
                // screen render first. StartConnecting then runs on the same background thread,
                // and its result is marshalled back to the UI thread, where WPF controls may be
                // changed.
                Thread t1 = new Thread(() =>
                {
                    Thread.Sleep(1000);
                    StartConnecting();
                });
                t1.SetApartmentState(ApartmentState.STA);
                t1.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted ShowConnecting" + ex.Message);
            }
        }
        /// <summary>
        /// Runs on a background thread. It tries a plain TCP connect to the primary URL and then to
        /// the secondary URL, each with a new TcpClient. Any exception counts as unreachable: a
        /// string without ':' (index out of range), a port that is not numeric, a DNS failure or a
        /// refused connection. Example: with primary "host:443" refused and secondary reachable,
        /// flag is false, flag1 is true, and the result is ConnectivityPass.
        /// </summary>
        private void StartConnecting()
        {
            try
            {
                TcpClient tcpClient = new TcpClient();
                bool flag = false, flag1 = false;
                try
                {
                    string[] proxy_hostname = strpush_url.Split(':');
                    tcpClient.Connect(proxy_hostname[0], Convert.ToInt32(proxy_hostname[1]));
                    flag = true;
                }
                catch (Exception)
                {
                    flag = false;
                }
                // A fresh client is created because the secondary probe must not reuse the first
                // socket, whether it connected or not.
                tcpClient = new TcpClient();
                try
                {
                    string[] proxy_hostname = secondaryPushUrl.Split(':');
                    tcpClient.Connect(proxy_hostname[0], Convert.ToInt32(proxy_hostname[1]));
                    flag1 = true;
                }
                catch (Exception)
                {
                    flag1 = false;
                }
                // Reached on the background thread, so the result is handed to the UI thread. One
                // reachable endpoint is enough to pass.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (flag||flag1)
                    {
                        MODE = WindowsMode.ConnectivityPass;
                        ChangeWindow();
                    }
                    else
                    {
                        MODE = WindowsMode.ConnectivityFail;
                        ChangeWindow();
                    }
                }));

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted StartConnecting" + ex.Message);
            }
        }
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Next acts only in the ChangePassword and SetName steps; in the connectivity steps it
        /// does nothing.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (MODE)
                {
                    case WindowsMode.ChangePassword:
                        ChangePassword();
                        break;
                    case WindowsMode.SetName:
                        SetName();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted btnNext_Click" + ex.Message);
            }
        }
        /// <summary>
        /// Sends the display name only if the user has typed. A black foreground means
        /// txtboxName_KeyDown has already cleared the gray placeholder. If the trimmed name is
        /// empty, no request is made and the wizard closes and logs in again at once. Otherwise the
        /// window is blocked while SetProfile runs on a background thread. Any response other than
        /// null, empty or "ERROR" (in any letter case) closes the window and logs in again; any
        /// other response re-enables the window.
        /// </summary>
        private void SetName()
        {
            try
            {
                if (txtboxName.Foreground == Brushes.Black)
                {
                    string name = txtboxName.Text.Trim();
                    if (name.Length > 0)
                    {
                        BlockUI();
                        Thread t1 = new Thread(() =>
                        {
                            FenroDorJsonConnector connection = new FenroDorJsonConnector(Constants.CURRENT_URL);
                            string response = connection.SetProfile(name);
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // The empty check comes first; a null response fails the second
                                // test, so null and "" both unlock the window instead of closing
                                // it.
                                if (response != string.Empty && response != null && response.ToUpper() != "ERROR")
                                {
                                    this.Close();
                                    LoginAgainWithNewPassWord();
                                }
                                else
                                {
                                    UnlockUI();
                                }
                            }));
                        });
                        t1.SetApartmentState(ApartmentState.STA);
                        t1.Start();
                    }
                    else
                    {
                        this.Close();
                        LoginAgainWithNewPassWord();
                    }
                }
                else
                {
                    // btnLetsStart_Click hid the button before calling here, so it is shown again
                    // when the placeholder is still in place.
                    btnLetsStart.Visibility = Visibility.Visible;
                    ConnectorHelper.ShowMessage("Please enter name.", "FenroDor for Windows", "OK", "INFO", this);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted SetName" + ex.Message);
            }
        }
        /// <summary>
        /// Points the login window at Constants.CURRENT_URL and runs its login click handler
        /// directly with null arguments, so login starts again without user input.
        /// </summary>
        private void LoginAgainWithNewPassWord()
        {
            try
            {
                oC_Login.strdomainURL = Constants.CURRENT_URL;
                oC_Login.btnLogin_Click(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted LoginAgainWithNewPassWord" + ex.Message);
            }
        }

        /// <summary>
        /// In both cases the Let's Start button returns and the password progress ring is hidden;
        /// only a successful result also closes the window.
        /// </summary>
        private void oCLogin_LoginEvent(bool result, string responce)
        {
            if (result)
            {
                Close();
                btnLetsStart.Visibility = Visibility.Visible;
                progressBarChangePaswd.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnLetsStart.Visibility = Visibility.Visible;
                progressBarChangePaswd.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Compares the trimmed password and confirmation and then requires more than 4 trimmed
        /// characters. For example, "abcd" fails with the short-password message and "abcde"
        /// passes. Trimming means a password padded with spaces counts only its inner characters. A
        /// failed check shows a message and returns false, and so does a thrown exception.
        /// </summary>
        private bool PassWordsValid()
        {
            try
            {
                if (txtboxPassword.Password.Trim().Equals(txtboxConfirmPassword.Password.Trim()))
                {
                    if (txtboxPassword.Password.Trim().Length > 4)
                        return true;
                    ConnectorHelper.ShowMessage("Short passwords are easy to guess. Try one with at least 5 characters.", "FenroDor for Windows", "OK", "Error", this);
                }
                else
                    ConnectorHelper.ShowMessage("The Password and Confirm Password don't match. Try again?", "FenroDor for Windows", "OK", "Error", this);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted SetName" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// btnNext.IsEnabled is checked here because Enter calls btnNext_Click directly, bypassing
        /// the disabled button. Only when the live rules and PassWordsValid both pass is the window
        /// blocked and the request sent off the UI thread.
        /// </summary>
        private void ChangePassword()
        {
            try
            {
                if (btnNext.IsEnabled && PassWordsValid())
                {
                    BlockUI();

                    Thread t1 = new Thread(() => StartChangePassword());
                    t1.SetApartmentState(ApartmentState.STA);
                    t1.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted ChangePassword" + ex.Message);
            }
        }
        /// <summary>
        /// Runs on a background thread. It reads both passwords on the UI thread, sends the change
        /// request, parses the JSON reply into a DataSet and hands the outcome back to the UI
        /// thread. The current password comes from the login window's box untrimmed; the new one is
        /// the trimmed confirmation.
        /// </summary>
        private void StartChangePassword()
        {
            try
            {
                FenroDorJsonConnector connection = null;
                connection = new FenroDorJsonConnector(Constants.CURRENT_URL);
                string currentPassword = null, newPassword = null;
                // Invoke, not BeginInvoke: the thread must wait for the passwords before it sends
                // the request, and the password boxes can only be read on the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    currentPassword = oC_Login.txtboxPassword.Password;
                    newPassword = txtboxConfirmPassword.Password.Trim();
                });
                string result = connection.changePassword(currentPassword, newPassword);
                // An "error" table shows its first row's message and re-enables the window. A
                // "success" table moves on to SetName. If the result has neither table, a generic
                // error is shown and the window is re-enabled.
                DataSet dsCheckInResponse = connection.GetDataSetFromJSON(result);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (dsCheckInResponse != null)
                    {
                        if (dsCheckInResponse.Tables.Contains("error"))
                        {
                            DataTable table = dsCheckInResponse.Tables["error"];
                            // Only the first row's "message" column of the error table is shown to
                            // the user.
                            ConnectorHelper.ShowMessage(table.Rows[0]["message"].ToString(), "FenroDor for Windows", "OK", "Error", this);
                            UnlockUI();
                        }
                        else if (dsCheckInResponse.Tables.Contains("success"))
                        {
                            DataTable table = dsCheckInResponse.Tables["success"];
                            // The login window gets the new password before the step change, and
                            // DONEALL is set so that the window may close from now on.
                            oC_Login.SetNewPassword(txtboxConfirmPassword.Password.Trim());
                            DONEALL = true;
                            UnlockUI();
                            MODE = WindowsMode.SetName;
                            ChangeWindow();
                        }
                        else
                        {
                            ConnectorHelper.ShowMessage("Unable to change password. Please try again.", "FenroDor for Windows", "OK", "Error", this);
                            UnlockUI();
                        }
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted StartChangePassword" + ex.Message);
                // After any exception, including a failed request or bad JSON, the window is
                // re-enabled on the UI thread so the user can try again.
                this.Dispatcher.BeginInvoke(new Action(() => UnlockUI()));
            }
        }
        /// <summary>
        /// Disables the whole window. In the ChangePassword and SetName steps it also hides the
        /// footer buttons and shows the password progress ring; in the connectivity steps it only
        /// disables the window.
        /// </summary>
        private void BlockUI()
        {
            try
            {
                this.IsEnabled = false;
                switch (MODE)
                {
                    case WindowsMode.ChangePassword:
                        progressBarChangePaswd.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF15ADE2"));
                        btnBack.Visibility = Visibility.Hidden;
                        btnNext.Visibility = Visibility.Hidden;
                        btnCheckNow.Visibility = Visibility.Hidden;
                        progressBarChangePaswd.Visibility = Visibility.Visible;
                        break;
                    case WindowsMode.SetName:
                        progressBarChangePaswd.progressColor.Stroke = new SolidColorBrush(SeldaTra.Helper.returnBrushColor("#FF15ADE2"));
                        btnBack.Visibility = Visibility.Hidden;
                        btnNext.Visibility = Visibility.Hidden;
                        btnCheckNow.Visibility = Visibility.Hidden;
                        progressBarChangePaswd.Visibility = Visibility.Visible;
                        break;
                    case WindowsMode.Connectivity:
                        break;
                    case WindowsMode.ConnectivityPass:
                        break;
                    case WindowsMode.ConnectivityFail:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted BlockUI" + ex.Message);
            }
        }
        /// <summary>
        /// Reverses BlockUI. In the ChangePassword and SetName steps it shows Next and hides the
        /// progress ring; in any other step it only re-enables the window.
        /// </summary>
        private void UnlockUI()
        {
            try
            {
                this.IsEnabled = true;
                switch (MODE)
                {
                    case WindowsMode.ChangePassword:
                        btnNext.Visibility = Visibility.Visible;
                        progressBarChangePaswd.Visibility = Visibility.Hidden;
                        break;
                    case WindowsMode.SetName:
                        btnNext.Visibility = Visibility.Visible;
                        progressBarChangePaswd.Visibility = Visibility.Hidden;
                        break;
                    case WindowsMode.Connectivity:
                        break;
                    case WindowsMode.ConnectivityPass:
                        break;
                    case WindowsMode.ConnectivityFail:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted UnlockUI" + ex.Message);
            }
        }
        /// <summary>
        /// Enter does the main action of the current step: Check Now after a failed check, Next for
        /// the password, Let's Start for the name. It does nothing while checking or showing
        /// success.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    switch (MODE)
                    {
                        case WindowsMode.ConnectivityFail:
                            btnCheckNow_Click(null, null);
                            break;
                        case WindowsMode.ChangePassword:
                            btnNext_Click(null, null);
                            break;
                        case WindowsMode.SetName:
                            btnLetsStart_Click(null, null);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted Window_KeyDown" + ex.Message);
            }
        }

        /// <summary>
        /// The gray text is the name placeholder. The first key press clears it and switches to
        /// black, which SetName reads as "user has typed".
        /// </summary>
        private void txtboxName_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (txtboxName.Foreground == Brushes.Gray)
                {
                    txtboxName.Foreground = Brushes.Black;
                    txtboxName.Text = "";
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted txtboxName_KeyDown" + ex.Message);
            }
        }

        /// <summary>
        /// The button is hidden at once to stop repeat presses while SetName runs; SetName shows it
        /// again when no name has been typed.
        /// </summary>
        private void btnLetsStart_Click(object sender, RoutedEventArgs e)
        {
            btnLetsStart.Visibility = Visibility.Hidden;
            SetName();
        }

        /// <summary>
        /// Runs the whole connectivity check again; ShowConnecting starts a new probe thread each
        /// time.
        /// </summary>
        private void btnCheckNow_Click(object sender, RoutedEventArgs e)
        {
            MODE = WindowsMode.Connectivity;
            ChangeWindow();
        }

        /// <summary>
        /// Opens the preferences window on its proxy tab through the login window's chain of
        /// controls.
        /// </summary>
        private void SetProxy_Click(object sender, RoutedEventArgs e)
        {
            oC_Login.oC_UC_Login.uC_LoginScreen.MainFrameControl.footerUserControl.OpenPrefrenceWindow("SettingProxyTab");
        }

        private void HelpArtical_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Cancels the close while DONEALL is false, so the window can only close after the server
        /// accepts the password change.
        /// </summary>
        private void Window_Closed(object sender, CancelEventArgs e)
        {
            try
            {
                if (!DONEALL)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GettingStarted Window_Closed" + ex.Message);
            }
        }

        /// <summary>
        /// Reads txtboxPassword whichever PasswordBox raised the event. Every check image is reset
        /// first, and then only rules whose panel is visible are evaluated again. The match test
        /// compares the raw passwords without trimming, unlike PassWordsValid. Next is enabled only
        /// when every flag holds. Example: with complexity "AN", a minimum of 8 and "abc12345" in
        /// both boxes, the letter, number, length and match checks all pass, so Next is enabled and
        /// shown.
        /// </summary>
        private void txtNewPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox)
            {
                var newPassword = txtboxPassword.Password;
                this.Dispatcher.Invoke(() =>
                {
                    ResetPasswordValidation();
                    if (PnlAnyChar.Visibility == Visibility.Visible)
                    {
                        // The any-character rule needs no literal space and at least one character
                        // from the four classes. "é" alone fails because none of the ASCII classes
                        // match it, and "ab c" fails because of the space.
                        var whiteSpace = newPassword.Contains(" ");
                        var numberMatch = new Regex(UpperCaseAlphaRule).Match(newPassword).Success |
                                          new Regex(LowerCaseAlphaRule).Match(newPassword).Success |
                                          new Regex(NumericCharRule).Match(newPassword).Success | new Regex(SpecialCharRule).Match(newPassword).Success;
                        if (!whiteSpace && numberMatch)
                        {
                            ImgAnyChar.Visibility = Visibility.Visible;
                            ImgAnyChar1.Visibility = Visibility.Collapsed;
                            isAnyCharValid = true;
                        }
                        else
                        {
                            ImgAnyChar.Visibility = Visibility.Collapsed;
                            ImgAnyChar1.Visibility = Visibility.Visible;
                            isAnyCharValid = false;
                        }
                    }

                    if (PnlMinLength.Visibility == Visibility.Visible)
                    {
                        // With _minPasswordLength at 0 (unset or unparsable), any password, even
                        // an empty one, passes this check.
                        if (newPassword.Length >= _minPasswordLength)
                        {
                            ImgMinLength.Visibility = Visibility.Visible;
                            ImgMinLength1.Visibility = Visibility.Collapsed;
                            isPasswordMinLengthValid = true;
                        }
                        else
                        {
                            ImgMinLength.Visibility = Visibility.Collapsed;
                            ImgMinLength1.Visibility = Visibility.Visible;
                            isPasswordMinLengthValid = false;
                        }
                    }

                    if (PnlAlpha.Visibility == Visibility.Visible)
                    {
                        if (new Regex(UpperCaseAlphaRule).Match(newPassword).Success ||
                            new Regex(LowerCaseAlphaRule).Match(newPassword).Success)
                        {
                            ImgAlpha.Visibility = Visibility.Visible;
                            ImgAlpha1.Visibility = Visibility.Collapsed;
                            isPasswordAlphaValid = true;
                        }
                        else
                        {
                            ImgAlpha.Visibility = Visibility.Collapsed;
                            ImgAlpha1.Visibility = Visibility.Visible;
                            isPasswordAlphaValid = false;
                        }
                    }

                    if (PnlUpperCase.Visibility == Visibility.Visible)
                    {
                        if (new Regex(UpperCaseAlphaRule).Match(newPassword).Success)
                        {
                            ImgUpperCase.Visibility = Visibility.Visible;
                            ImgUpperCase1.Visibility = Visibility.Collapsed;
                            isPasswordUpperCaseValid = true;
                        }
                        else
                        {
                            ImgUpperCase.Visibility = Visibility.Collapsed;
                            ImgUpperCase1.Visibility = Visibility.Visible;
                            isPasswordUpperCaseValid = false;
                        }
                    }

                    if (PnlLowerCase.Visibility == Visibility.Visible)
                    {
                        if (new Regex(LowerCaseAlphaRule).Match(newPassword).Success)
                        {
                            ImgLowerCase.Visibility = Visibility.Visible;
                            ImgLowerCase1.Visibility = Visibility.Collapsed;
                            isPasswordLowerCaseValid = true;
                        }
                        else
                        {
                            ImgLowerCase.Visibility = Visibility.Collapsed;
                            ImgLowerCase1.Visibility = Visibility.Visible;
                            isPasswordLowerCaseValid = false;
                        }
                    }

                    if (PnlNumber.Visibility == Visibility.Visible)
                    {
                        if (new Regex(NumericCharRule).Match(newPassword).Success)
                        {
                            ImgNumber.Visibility = Visibility.Visible;
                            ImgNumber1.Visibility = Visibility.Collapsed;
                            isPasswordNumberValid = true;
                        }
                        else
                        {
                            ImgNumber.Visibility = Visibility.Collapsed;
                            ImgNumber1.Visibility = Visibility.Visible;
                            isPasswordNumberValid = false;
                        }
                    }

                    if (PnlSpecialChar.Visibility == Visibility.Visible)
                    {
                        if (new Regex(SpecialCharRule).Match(newPassword).Success)
                        {
                            ImgSpecialChar.Visibility = Visibility.Visible;
                            ImgSpecialChar1.Visibility = Visibility.Collapsed;
                            isPasswordSpecialCharValid = true;
                        }
                        else
                        {
                            ImgSpecialChar.Visibility = Visibility.Collapsed;
                            ImgSpecialChar1.Visibility = Visibility.Visible;
                            isPasswordSpecialCharValid = false;
                        }
                    }

                    // Checked on every change whether a panel is shown or not; an empty password
                    // never counts as confirmed.
                    if (!string.IsNullOrEmpty(txtboxPassword.Password) && txtboxPassword.Password.Equals(txtboxConfirmPassword.Password))
                    {
                        ImgPasswordConfirmed.Visibility = Visibility.Visible;
                        ImgPasswordConfirmed1.Visibility = Visibility.Collapsed;
                        isPasswordConfirmValid = true;
                    }
                    else
                    {
                        ImgPasswordConfirmed.Visibility = Visibility.Collapsed;
                        ImgPasswordConfirmed1.Visibility = Visibility.Visible;
                        isPasswordConfirmValid = false;
                    }
                    // Hidden rules keep their last flag value, which starts as true, so only the
                    // rules on screen and the match check can block Next.
                    btnNext.IsEnabled = isPasswordMinLengthValid && isPasswordUpperCaseValid && isPasswordLowerCaseValid && isPasswordNumberValid && isPasswordSpecialCharValid && isPasswordConfirmValid && isAnyCharValid && isPasswordAlphaValid;
                    // Next is only made visible here; if it is not enabled it stays Hidden, as
                    // ResetPasswordValidation left it.
                    if (btnNext.IsEnabled)
                        btnNext.Visibility = Visibility.Visible;
                });
            }
        }

        /// <summary>
        /// Reads the server-side password policy from DocUserConfig. A positive integer minimum
        /// shows the length panel with its text. A non-empty complexity code first collapses all
        /// six complexity panels and then shows the set that belongs to that code. An unknown code
        /// leaves them all collapsed, so only length and match checks apply; an empty code leaves
        /// the panels as they already are.
        /// </summary>
        public void ApplyNewPasswordValidationRules()
        {
            string minLen = DocUserConfig.document.MinPasswordLength;
            string complexity = DocUserConfig.document.PasswordComplexity;
            // TryParse writes the field even when it fails, setting it to 0; the final "> 0" test
            // keeps "0" or negative values from showing the length panel.
            if (!string.IsNullOrEmpty(minLen) && int.TryParse(minLen, out _minPasswordLength) && _minPasswordLength > 0)
            {
                TxtMinLength.Text = $@"{_minPasswordLength} characters minimum";
                PnlMinLength.Visibility = Visibility.Visible;
                ResetPasswordValidation();
            }

            if (!string.IsNullOrEmpty(complexity))
            {
                ResetPasswordValidation();
                PnlAnyChar.Visibility = Visibility.Collapsed;
                PnlNumber.Visibility = Visibility.Collapsed;
                PnlAlpha.Visibility = Visibility.Collapsed;
                PnlSpecialChar.Visibility = Visibility.Collapsed;
                PnlUpperCase.Visibility = Visibility.Collapsed;
                PnlLowerCase.Visibility = Visibility.Collapsed;

                if (PwdComplexityAnyCharacter == complexity)
                {
                    PnlAnyChar.Visibility = Visibility.Visible;
                    ResetPasswordValidation();
                }

                if (PwdComplexityAlphanumeric == complexity)
                {
                    PnlNumber.Visibility = Visibility.Visible;
                    PnlAlpha.Visibility = Visibility.Visible;
                    ResetPasswordValidation();
                }

                if (PwdComplexityAlphaSpecial == complexity)
                {
                    PnlNumber.Visibility = Visibility.Visible;
                    PnlAlpha.Visibility = Visibility.Visible;
                    PnlSpecialChar.Visibility = Visibility.Visible;
                    ResetPasswordValidation();
                }

                if (PwdComplexityAllAlphaSpecial == complexity)
                {
                    PnlUpperCase.Visibility = Visibility.Visible;
                    PnlLowerCase.Visibility = Visibility.Visible;
                    PnlNumber.Visibility = Visibility.Visible;
                    PnlSpecialChar.Visibility = Visibility.Visible;
                    ResetPasswordValidation();
                }
            }
        }

        /// <summary>
        /// Puts every rule back to its failed image and hides and disables Next. Dispatcher.Invoke
        /// lets it be called from any thread; on the UI thread it runs at once.
        /// </summary>
        private void ResetPasswordValidation()
        {
            this.Dispatcher.Invoke(() =>
            {
                ImgAnyChar.Visibility = Visibility.Collapsed;
                ImgAnyChar1.Visibility = Visibility.Visible;
                ImgAlpha.Visibility = Visibility.Collapsed;
                ImgAlpha1.Visibility = Visibility.Visible;
                ImgMinLength.Visibility = Visibility.Collapsed;
                ImgMinLength1.Visibility = Visibility.Visible;
                ImgUpperCase.Visibility = Visibility.Collapsed;
                ImgUpperCase1.Visibility = Visibility.Visible;
                ImgLowerCase.Visibility = Visibility.Collapsed;
                ImgLowerCase1.Visibility = Visibility.Visible;
                ImgNumber.Visibility = Visibility.Collapsed;
                ImgNumber1.Visibility = Visibility.Visible;
                ImgSpecialChar.Visibility = Visibility.Collapsed;
                ImgSpecialChar1.Visibility = Visibility.Visible;
                btnNext.IsEnabled = false;
                btnNext.Visibility = Visibility.Hidden;
            });
        }
    }
}
