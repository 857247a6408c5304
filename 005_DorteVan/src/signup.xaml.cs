/*
 * Runs a sign-up window that checks an email address, the terms checkbox and network access, then
 * starts the sign-up request off the UI thread while a progress bar replaces the create button.
 * Grey foreground on the email box marks placeholder text, which the focus handler clears on first
 * focus and the checks treat as no input. ShowMessage later swaps the form for a result panel, and
 * ShowError restores the button through the dispatcher. A hidden panel, revealed by F4, picks the
 * sign-up address from three choices.
 */
using SeldaTra;
using System;
using System.CodeDom.Compiler;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DorteVan
{
    public partial class SignUp : Window
    {
        public string SignupUrl { get; set; }
        /// <summary>
        /// Matches Request_SignUp's signature so that method can be started asynchronously with
        /// BeginInvoke.
        /// </summary>
        private delegate void DoWorkOneArgDelegate(string Email, string cookie);
        /// <summary>
        /// Gives the lambda in ShowError a concrete delegate type, which Dispatcher.BeginInvoke
        /// needs because it takes a plain Delegate.
        /// </summary>
        private delegate void UpdateUIDelegate();

        public DispatcherTimer showAnimationTimer;
        private UC_LoginScreen uC_LoginScreen;

        /// <summary>
        /// Hides the footer and success banner up front so they appear only when ShowMessage
        /// reports a created account, then logs this screen by its type name.
        /// </summary>
        public SignUp(UC_LoginScreen uC_LoginScreen)
        {
            InitializeComponent();
            this.uC_LoginScreen = uC_LoginScreen;
            texblockfooter2.Visibility = Visibility.Hidden;
            SignUpSuccessfully.Visibility = Visibility.Hidden;
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }
        public void CreateAccount()
        {
            // Stays false if the network query throws, so any failure there is reported as no
            // network.
            bool NetworkAvailable = false;
            try
            {
                NetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            }
            catch (Exception) { }

            // Checks run in order: real text, address format, accepted terms, then network; the
            // first failure shows its message and stops.
            if (textBox_email.Text.Length > 0 && textBox_email.Foreground != Brushes.Gray)
            {
                // Needs a local part of at least two characters that starts with a letter and ends
                // with a letter or digit, a domain label of at least two characters before the
                // last dot, and a final part of at least two letters; a one-letter local part
                // fails.
                if (Regex.IsMatch(textBox_email.Text, "^[a-zA-Z][\\w\\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]\\.[a-zA-Z][a-zA-Z\\.]*[a-zA-Z]$"))
                {
                    if (checkBox.IsChecked == true && checkBox.IsChecked.HasValue)
                    {
                        if (NetworkAvailable)
                        {
                            // Collapsing the button before the request starts keeps both the click
                            // and the Enter key from sending a second request.
                            button_createaccount.Visibility = Visibility.Collapsed;
                            ProgressBar.Visibility = Visibility.Visible;
                            DoWorkOneArgDelegate task = Request_SignUp;
                            // Runs on a worker thread; the email text is read here on the UI
                            // thread and passed in, since the worker must not touch the controls.
                            task.BeginInvoke(textBox_email.Text, SeldaTra.Constants.COOKIE, null, null);
                        }
                        else
                            ConnectorHelper.ShowMessage("No network available!!! Try again.", "FenroDor for Windows", "OK", "Error", this, "", false, false);
                    }
                    else
                        ConnectorHelper.ShowMessage("Please accept Terms of Services and Privacy Policy. ", "FenroDor for Windows", "OK", "Error", this, "", false, false);
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "FenroDor for Windows", "OK", "Error", this, "", false, false);
                }
            }
            else
            {
                // Reached when the box is empty or still shows grey placeholder text.
                if (textBox_email.Foreground == Brushes.Gray || textBox_email.Text == string.Empty)
                {
                    ConnectorHelper.ShowMessage("Please enter your Email ID.", "FenroDor for Windows", "OK", "Error", this, "", false, false);
                    return;
                }
                if (textBox_email.Foreground == Brushes.Gray || textBox_email.Text == string.Empty)
                {
                    ConnectorHelper.ShowMessage("Please enter your company email ID.", "FenroDor for Windows", "OK", "Error", this, "", false, false);
                    return;
                }
            }
        }

        private void Request_SignUp(string Email, string cookie)
        {
        }

        private void ShowError()
        {
            // Queued on the window's dispatcher so the controls are changed on the UI thread even
            // when this is called from a worker; the event below is logged without waiting for
            // that work.
            this.Dispatcher.BeginInvoke((UpdateUIDelegate)(() =>
            {
                button_createaccount.Visibility = Visibility.Visible;
                ProgressBar.Visibility = Visibility.Collapsed;
                ConnectorHelper.ShowMessage(SeldaTra.Constants.UNEXPECTED_ERROR_MESSAGE, "FenroDor for Windows", "OK", "Error", this, "", false, false);
            }));
            GoogleAnalyticsLogger.LogEvent("Account Management", "Sign up", "Failed : Error", null, false);
        }

        private void textBox_email_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Clears the placeholder only once, because the text turns black here and later focus
            // no longer matches grey.
            if (textBox_email.Foreground == Brushes.Gray)
            {
                textBox_email.Text = "";
                textBox_email.Foreground = Brushes.Black;
            }
        }
        private void textBox_name_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
        }
        private void button_createaccount_Click(object sender, RoutedEventArgs e)
        {
            CreateAccount();
        }
        private void button_createaccount_MouseEnter(object sender, MouseEventArgs e)
        {
            button_createaccount.Foreground = Brushes.White;
        }
        private void button_createaccount_MouseLeave(object sender, MouseEventArgs e)
        {
            button_createaccount.Foreground = Brushes.White;
        }
        private void button_close_MouseEnter(object sender, MouseEventArgs e)
        {
            button_close.Foreground = Brushes.White;
        }
        private void button_close_MouseLeave(object sender, MouseEventArgs e)
        {
            button_close.Foreground = Brushes.White;
        }

        private void button_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Hides the form and shows the result panel; both outcomes show the email, and created
        /// chooses between the success layout and the already-registered text.
        /// </summary>
        public void ShowMessage(string email, bool created)
        {
            Sign_Up.Visibility = Visibility.Hidden;
            AfterSignUp.Visibility = Visibility.Visible;

            if (created)
            {
                SignUpSuccessfully.Visibility = Visibility.Visible;
                texblockfooter2.Visibility = Visibility.Visible;
                txtblock_emailhelptxt1.Visibility = Visibility.Visible;
                txtblock_txt.Visibility = Visibility.Visible;
                divider.Visibility = Visibility.Visible;

                txtblock_email.Text = email;
            }
            else
            {
                txtblock_email.Text = email;
                txtblock_txt.Visibility = Visibility.Hidden;
                texblockfooter2.Visibility = Visibility.Hidden;
                txtblock_emailhelptxt.Text = "Good news! You are already a user in your company's network. Please go ahead and sign in directly. In case you have forgotten your password please click on 'forgot password' to retrieve your login information and then sign in.";
                txtblock_emailhelptxt1.Visibility = Visibility.Hidden;
                divider.Visibility = Visibility.Hidden;
                SignUpSuccessfully.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Opens the terms page in the default browser.
        /// </summary>
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            Helper.LaunchURLInDefaultBrowser("http://blog.chatvendor.example/tos/");
        }

        /// <summary>
        /// Opens the privacy page in the default browser.
        /// </summary>
        private void Hyperlink_Click_2(object sender, RoutedEventArgs e)
        {
            Helper.LaunchURLInDefaultBrowser("http://blog.chatvendor.example/privacy/");
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter submits only while the button is visible and the result panel is not
                // shown, so it does nothing during a request or after one ends; sender and args
                // are passed as null because the click handler does not read them.
                if (button_createaccount.Visibility == Visibility.Visible && AfterSignUp.Visibility != Visibility.Visible)
                {
                    button_createaccount_Click(null, null);
                }
            }


        }
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            // F4 on key release reveals the hidden panel for choosing where sign-up requests go.
            if (e.Key == Key.F4)
            {
                DomainSwitch.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void btnDomainSwitch_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order QA, staging, then production, so the first one checked wins;
            // with none checked SignupUrl keeps its old value.
            DomainSwitch.Visibility = System.Windows.Visibility.Hidden;

            if (DomainSwitchQA.IsChecked == true)
            {
                SignupUrl = "https://qa.chatvendor.example";
            }
            else
                if (DomainSwitchStaging.IsChecked == true)
                {
                    SignupUrl = "https://staging.chatvendor.example";
                }
                else
                    if (DomainSwitchProd.IsChecked == true)
                    {
                        SignupUrl = "https://signup.chatvendor.example";
                    }
        }
    }
}
