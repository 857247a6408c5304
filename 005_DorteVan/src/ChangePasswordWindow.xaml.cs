/*
 * Drives a change-password dialog that checks a new password live against rules read from the user
 * configuration, then hands the change off to the main frame. ApplyNewPasswordValidationRules
 * picks which rule panels show from the configured minimum length and complexity code. On every
 * edit of the new password, txtNewPassword_PasswordChanged first calls ResetPasswordValidation to
 * mark every rule unmet, then re-checks only the rules whose panels are visible. The submit button
 * is enabled only when all eight validation flags are true. Submitting starts the loading-dots
 * timer and runs MainFrame.ChangePassword asynchronously, passing the new password first and the
 * old one second.
 */
using SeldaTra;
using System;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using System.Windows.Media.Effects;
using System.Web;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ChangePasswordWindow.xaml
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        /// <summary>
        /// Each pattern is unanchored, so Match succeeds if the password holds at least one such
        /// character anywhere; the {1} does not cap the count, so "ab12" still matches
        /// NumericCharRule.
        /// </summary>
        private const string NumericCharRule = "[0-9]{1}";
        private const string LowerCaseAlphaRule = "[a-z]{1}";
        private const string UpperCaseAlphaRule = "[A-Z]{1}";
        /// <summary>
        /// The character class covers common punctuation, including underscore and hyphen, but not
        /// space, letters or digits.
        /// </summary>
        private const string SpecialCharRule = @"[~`!@#$%^&*()+=|\\{}':;.,<>/?[\]""_-]";

        /// <summary>
        /// These codes are compared with the configured PasswordComplexity by exact, case-sensitive
        /// equality, and each one selects which requirement panels are shown.
        /// </summary>
        private const string PwdComplexityAllAlphaSpecial = "ULANC";
        private const string PwdComplexityAlphanumeric = "AN";
        private const string PwdComplexityAnyCharacter = "AC";
        private const string PwdComplexityAlphaSpecial = "ANC";

        /// <summary>
        /// Window_Closed reads this: while it is false, closing a window opened without the
        /// old-password prompt reports the change as canceled.
        /// </summary>
        public bool IsPasswordChangeSuccess = false;

        /// <summary>
        /// Ticks every 100 ms to advance the loading-dots label, and is started when the password
        /// is submitted.
        /// </summary>
        public DispatcherTimer ShowAnimationTimer;
        /// <summary>
        /// Set by TryParse in ApplyNewPasswordValidationRules, and only compared against when
        /// PnlMinLength is visible.
        /// </summary>
        int _minPasswordLength = 0;
        #region Validation Flags
        /// <summary>
        /// All flags start true and are recomputed only for rules whose panel is visible, so a rule
        /// that is hidden never blocks submit. ResetPasswordValidation does not touch these flags.
        /// </summary>
        private bool isAnyCharValid = true;
        private bool isPasswordConfirmValid = true;
        private bool isPasswordLowerCaseValid = true;
        private bool isPasswordMinLengthValid = true;
        private bool isPasswordNumberValid = true;
        private bool isPasswordSpecialCharValid = true;
        private bool isPasswordUpperCaseValid = true;
        private bool isPasswordAlphaValid = true;
        #endregion

        public ChangePasswordWindow(bool isAskedForOldPassword = false)
        {
            InitializeComponent();
            ShowAnimationTimer = new DispatcherTimer();
            ShowAnimationTimer.Interval = TimeSpan.FromMilliseconds(100);
            ShowAnimationTimer.Tick += showAnimationTimer_Tick;
            this.IsAskedForOldPassword = isAskedForOldPassword;
            // The constructor runs on the UI thread, so Invoke runs this lambda at once. Hidden,
            // rather than Collapsed, keeps the old-password panel's layout space.
            this.Dispatcher.Invoke(() =>
            {
                if (isAskedForOldPassword)
                {
                    this.TxtOldPassword.Focus();
                    this.PnlOldPassword.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.TxtNewPassword.Focus();
                    this.PnlOldPassword.Visibility = System.Windows.Visibility.Hidden;
                }
            });
            // This must follow InitializeComponent because it sets the named panels and text
            // blocks.
            this.ApplyNewPasswordValidationRules();
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        public MainFrame MainFrameControl { get; set; }
        public EnumerableRowCollection<DataRow> NewPasswordValidationRules { get; set; }

        public bool IsAskedForOldPassword { get; set; }
        /// <summary>
        /// Reads the minimum length and complexity code from SeldaTra.DocUserConfig.document and
        /// turns them into visible requirement panels, which txtNewPassword_PasswordChanged later
        /// uses to decide which checks to run.
        /// </summary>
        public void ApplyNewPasswordValidationRules()
        {
            string MinPasswordLength = SeldaTra.DocUserConfig.document.MinPasswordLength;
            string PasswordComplexity = SeldaTra.DocUserConfig.document.PasswordComplexity;

            // For example, "12" parses to 12 and shows "12 characters minimum". A value of "0",
            // "-3" or "abc" leaves the min-length panel as the markup set it.
            if (!string.IsNullOrEmpty(MinPasswordLength) && Int32.TryParse(MinPasswordLength, out _minPasswordLength) && _minPasswordLength > 0)
            {
                this.TxtMinLength.Text = string.Format("{0} characters minimum", _minPasswordLength);
                this.PnlMinLength.Visibility = System.Windows.Visibility.Visible;
                this.ResetPasswordValidation();
            }
            if (!string.IsNullOrEmpty(PasswordComplexity))
            {
                // All six complexity panels are hidden first so that only those for the matched
                // code become visible. An unrecognised code leaves every one of them hidden, and
                // their flags stay true.
                this.ResetPasswordValidation();
                this.PnlAnyChar.Visibility = System.Windows.Visibility.Hidden;
                this.PnlNumber.Visibility = System.Windows.Visibility.Hidden;
                this.PnlAlpha.Visibility = System.Windows.Visibility.Hidden;
                this.PnlSpecialChar.Visibility = System.Windows.Visibility.Hidden;
                this.PnlUpperCase.Visibility = System.Windows.Visibility.Hidden;
                this.PnlLowerCase.Visibility = System.Windows.Visibility.Hidden;
                
                // The codes are distinct, so at most one of these four branches runs. For example,
                // "ANC" shows the number, alpha and special-character panels.
                if (PwdComplexityAnyCharacter == PasswordComplexity)
                {
                    this.PnlAnyChar.Visibility = System.Windows.Visibility.Visible;
                    this.ResetPasswordValidation();
                }
                if (PwdComplexityAlphanumeric == PasswordComplexity)
                {
                    this.PnlNumber.Visibility = System.Windows.Visibility.Visible;
                    this.PnlAlpha.Visibility = System.Windows.Visibility.Visible;
                    this.ResetPasswordValidation();
                }
                if (PwdComplexityAlphaSpecial == PasswordComplexity)
                {
                    this.PnlNumber.Visibility = System.Windows.Visibility.Visible;
                    this.PnlAlpha.Visibility = System.Windows.Visibility.Visible;
                    this.PnlSpecialChar.Visibility = System.Windows.Visibility.Visible;
                    this.ResetPasswordValidation();
                }
                // This code shows separate upper- and lower-case panels in place of PnlAlpha, so
                // each letter case must appear on its own.
                if (PwdComplexityAllAlphaSpecial == PasswordComplexity)
                {
                    this.PnlUpperCase.Visibility = System.Windows.Visibility.Visible;
                    this.PnlLowerCase.Visibility = System.Windows.Visibility.Visible;
                    this.PnlNumber.Visibility = System.Windows.Visibility.Visible;
                    this.PnlSpecialChar.Visibility = System.Windows.Visibility.Visible;
                    this.ResetPasswordValidation();
                }
            }
        }
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            string currentPassword = this.TxtNewPassword.Password;
            string oldPassword = this.TxtOldPassword.Password;
            // When the old password is not asked for, it is taken from the current site's stored
            // password, or from Constants.CURRENT_PASSWORD when no site is set.
            if (!IsAskedForOldPassword)
            {
                if (MainFrameControl.CurrentSite != null)
                {
                    oldPassword = MainFrameControl.CurrentSite.Password;
                }
                else
                {
                    oldPassword = Constants.CURRENT_PASSWORD;
                }
            }
            // The button is disabled before the work starts. Window_KeyDown checks IsEnabled, so
            // pressing Enter cannot start a second change while this one runs.
            this.BtnSubmit.IsEnabled = false;
            this.MsgWrapPanel.Visibility = System.Windows.Visibility.Hidden;
            ShowAnimationTimer.Start();
            // BeginInvoke runs MainFrame.ChangePassword on a thread-pool thread. Because no
            // callback is passed, this handler returns at once and does not see the result.
            DoWorkTwoArgDelegate doWork = new DoWorkTwoArgDelegate(MainFrameControl.ChangePassword);
            doWork.BeginInvoke(currentPassword, oldPassword, null, null);
           
        }

        private void btnSubmit_MouseEnter(object sender, MouseEventArgs e)
        {
            this.BtnSubmit.Foreground = new SolidColorBrush(Colors.Black);
        }

        private void btnSubmit_MouseLeave(object sender, MouseEventArgs e)
        {
            this.BtnSubmit.Foreground = new SolidColorBrush(Colors.White);
        }


        private delegate void DoWorkOneArgDelegate(string pstrUrl);
        private delegate void DoWorkTwoArgDelegate(string arg1,string arg2);


        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Puts every rule except confirmation back into its unmet look: the first image of each
        /// pair hidden, its "1" image shown, and its label bold. It also disables submit. It leaves
        /// the validation flags and the confirmation images unchanged.
        /// </summary>
        private void ResetPasswordValidation()
        {
            this.Dispatcher.Invoke(() =>
            {
                this.ImgAnyChar.Visibility = System.Windows.Visibility.Hidden;
                this.ImgAnyChar1.Visibility = System.Windows.Visibility.Visible;

                this.ImgAlpha.Visibility = System.Windows.Visibility.Hidden;
                this.ImgAlpha1.Visibility = System.Windows.Visibility.Visible;

                this.ImgMinLength.Visibility = System.Windows.Visibility.Hidden;
                this.ImgMinLength1.Visibility = System.Windows.Visibility.Visible;

                this.ImgUpperCase.Visibility = System.Windows.Visibility.Hidden;
                this.ImgUpperCase1.Visibility = System.Windows.Visibility.Visible;

                this.ImgLowerCase.Visibility = System.Windows.Visibility.Hidden;
                this.ImgLowerCase1.Visibility = System.Windows.Visibility.Visible;

                this.ImgNumber.Visibility = System.Windows.Visibility.Hidden;
                this.ImgNumber1.Visibility = System.Windows.Visibility.Visible;

                this.ImgSpecialChar.Visibility = System.Windows.Visibility.Hidden;
                this.ImgSpecialChar1.Visibility = System.Windows.Visibility.Visible;

                this.TxtAlpha.FontWeight = FontWeights.Bold;
                this.TxtAnyChar.FontWeight = FontWeights.Bold;
                this.TxtMinLength.FontWeight = FontWeights.Bold;
                this.TxtUpperCase.FontWeight = FontWeights.Bold;
                this.TxtLowerCase.FontWeight = FontWeights.Bold;
                this.TxtNumber.FontWeight = FontWeights.Bold;
                this.TxtSpecialChar.FontWeight = FontWeights.Bold;
                this.BtnSubmit.IsEnabled = false;
            });
        }


        /// <summary>
        /// Counts the dots after "Loading." and adds one, wrapping to zero after six. For example,
        /// "Loading..." leaves "..", so the count goes from 2 to 3 and the label becomes
        /// "Loading....".
        /// </summary>
        void showAnimationTimer_Tick(object sender, EventArgs e)
        {
            int loadlength = this.LblProgress.Content.ToString().Replace("Loading.", string.Empty).Length;
            if (loadlength < 6)
            {
                loadlength++;
            }
            else
            {
                loadlength = 0;
            }
            // PadRight pads to the length of "Loading." plus the count, so a count of 0 gives just
            // "Loading.".
            this.LblProgress.Content = ("Loading.").PadRight(("Loading.").Length + loadlength, '.');
        }

        private void txtNewPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox)
            {
                // The password is read before the Invoke, which runs inline here because
                // PasswordChanged is raised on the UI thread.
                string password = this.TxtNewPassword.Password;
                this.Dispatcher.Invoke(() =>
                {

                    // Resetting first makes every rule start as unmet, so the blocks below only
                    // need to mark the rules that pass.
                    this.ResetPasswordValidation();
                    if (PnlAnyChar.Visibility == System.Windows.Visibility.Visible)
                    {
                        // The password must have no space and at least one character from the four
                        // classes. "ab c" fails because of the space, "é" alone fails because it
                        // is in no class, and "a" passes.
                        if (!password.Contains(" ") && (new Regex(UpperCaseAlphaRule).Match(password).Success ||
                            new Regex(LowerCaseAlphaRule).Match(password).Success ||
                            new Regex(NumericCharRule).Match(password).Success ||
                            new Regex(SpecialCharRule).Match(password).Success))
                        {

                            this.ImgAnyChar.Visibility = System.Windows.Visibility.Visible;
                            this.ImgAnyChar1.Visibility = System.Windows.Visibility.Hidden;
                            this.TxtAnyChar.FontWeight = FontWeights.Normal;
                            this.isAnyCharValid = true;

                        }
                        else
                        {
                            this.ImgAnyChar.Visibility = System.Windows.Visibility.Hidden;
                            this.ImgAnyChar1.Visibility = System.Windows.Visibility.Visible;
                            this.isAnyCharValid = false;
                            this.TxtAnyChar.FontWeight = FontWeights.Bold;
                        }
                    }
                    if (PnlMinLength.Visibility == System.Windows.Visibility.Visible)
                    {
                        // With a minimum of 8, "abc123" (length 6) fails and "abc12345" passes.
                        if (password.Length >= this._minPasswordLength)
                        {

                            this.ImgMinLength.Visibility = System.Windows.Visibility.Visible;
                            this.ImgMinLength1.Visibility = System.Windows.Visibility.Hidden;
                            this.TxtMinLength.FontWeight = FontWeights.Normal;
                            this.isPasswordMinLengthValid = true;

                        }
                        else
                        {
                            this.ImgMinLength.Visibility = System.Windows.Visibility.Hidden;
                            this.ImgMinLength1.Visibility = System.Windows.Visibility.Visible;
                            this.isPasswordMinLengthValid = false;
                            this.TxtMinLength.FontWeight = FontWeights.Bold;

                        }
                    }
                    if (PnlAlpha.Visibility == System.Windows.Visibility.Visible)
                    {
                        // Either letter case satisfies this rule, so "123A" passes.
                        if ((new Regex(UpperCaseAlphaRule).Match(password).Success ||
                             new Regex(LowerCaseAlphaRule).Match(password).Success))
                        {

                            this.ImgAlpha.Visibility = System.Windows.Visibility.Visible;
                            this.ImgAlpha1.Visibility = System.Windows.Visibility.Hidden;
                            this.TxtAlpha.FontWeight = FontWeights.Normal;
                            this.isPasswordAlphaValid = true;

                        }
                        else
                        {
                            this.ImgAlpha.Visibility = System.Windows.Visibility.Hidden;
                            this.ImgAlpha1.Visibility = System.Windows.Visibility.Visible;
                            this.isPasswordAlphaValid = false;
                            this.TxtAlpha.FontWeight = FontWeights.Bold;
                        }
                    }
                    if (PnlUpperCase.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (new Regex(UpperCaseAlphaRule).Match(password).Success)
                        {

                            this.ImgUpperCase.Visibility = System.Windows.Visibility.Visible;
                            this.ImgUpperCase1.Visibility = System.Windows.Visibility.Hidden;
                            this.TxtUpperCase.FontWeight = FontWeights.Normal;
                            this.isPasswordUpperCaseValid = true;

                        }
                        else
                        {
                            this.ImgUpperCase.Visibility = System.Windows.Visibility.Hidden;
                            this.ImgUpperCase1.Visibility = System.Windows.Visibility.Visible;
                            this.isPasswordUpperCaseValid = false;
                            this.TxtUpperCase.FontWeight = FontWeights.Bold;
                        }
                    }
                    if (PnlLowerCase.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (new Regex(LowerCaseAlphaRule).Match(password).Success)
                        {

                            this.ImgLowerCase.Visibility = System.Windows.Visibility.Visible;
                            this.ImgLowerCase1.Visibility = System.Windows.Visibility.Hidden;
                            this.TxtLowerCase.FontWeight = FontWeights.Normal;
                            this.isPasswordLowerCaseValid = true;

                        }
                        else
                        {
                            this.ImgLowerCase.Visibility = System.Windows.Visibility.Hidden;
                            this.ImgLowerCase1.Visibility = System.Windows.Visibility.Visible;
                            this.isPasswordLowerCaseValid = false;
                            this.TxtLowerCase.FontWeight = FontWeights.Bold;
                        }
                    }
                    if (PnlNumber.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (new Regex(NumericCharRule).Match(password).Success)
                        {

                            this.ImgNumber.Visibility = System.Windows.Visibility.Visible;
                            this.ImgNumber1.Visibility = System.Windows.Visibility.Hidden;
                            this.TxtNumber.FontWeight = FontWeights.Normal;
                            this.isPasswordNumberValid = true;

                        }
                        else
                        {
                            this.ImgNumber.Visibility = System.Windows.Visibility.Hidden;
                            this.ImgNumber1.Visibility = System.Windows.Visibility.Visible;
                            this.isPasswordNumberValid = false;
                            this.TxtNumber.FontWeight = FontWeights.Bold;
                        }
                    }
                    if (PnlSpecialChar.Visibility == System.Windows.Visibility.Visible)
                    {
                        if (new Regex(SpecialCharRule).Match(password).Success)
                        {

                            this.ImgSpecialChar.Visibility = System.Windows.Visibility.Visible;
                            this.ImgSpecialChar1.Visibility = System.Windows.Visibility.Hidden;
                            this.TxtSpecialChar.FontWeight = FontWeights.Normal;
                            this.isPasswordSpecialCharValid = true;

                        }
                        else
                        {
                            this.ImgSpecialChar.Visibility = System.Windows.Visibility.Hidden;
                            this.ImgSpecialChar1.Visibility = System.Windows.Visibility.Visible;
                            this.isPasswordSpecialCharValid = false;
                            this.TxtSpecialChar.FontWeight = FontWeights.Bold;
                        }
                    }
                    // Confirmation is checked against the confirm box each time the new password
                    // changes. An empty new password never counts as confirmed, even when both
                    // boxes are empty.
                    if (!string.IsNullOrEmpty(this.TxtNewPassword.Password) && TxtNewPassword.Password.Equals(TxtConfirmPassword.Password))
                    {
                        this.ImgPasswordConfirmed.Visibility = System.Windows.Visibility.Visible;
                        this.ImgPasswordConfirmed1.Visibility = System.Windows.Visibility.Hidden;
                        this.TxtPasswordConfirmed.FontWeight = FontWeights.Normal;
                        this.isPasswordConfirmValid = true;
                    }
                    else
                    {
                        this.ImgPasswordConfirmed.Visibility = System.Windows.Visibility.Hidden;
                        this.ImgPasswordConfirmed1.Visibility = System.Windows.Visibility.Visible;
                        this.isPasswordConfirmValid = false;
                        this.TxtPasswordConfirmed.FontWeight = FontWeights.Bold;
                    }


                    // Submit is enabled only when all eight flags are true. The flags of rules
                    // that are hidden keep their starting value of true.
                    this.BtnSubmit.IsEnabled = (isPasswordMinLengthValid && isPasswordUpperCaseValid &&
                        isPasswordLowerCaseValid && isPasswordNumberValid && isPasswordSpecialCharValid
                        && isPasswordConfirmValid && isAnyCharValid && isPasswordAlphaValid);
                });
            }

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Nothing is reported when the change succeeded, or when the window was opened with
            // the old-password prompt.
            if (!IsPasswordChangeSuccess && !IsAskedForOldPassword)
            {
                MainFrameControl.UpdateLoginUI("Change Password action canceled");
            }
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (BtnSubmit.IsEnabled)
                {
                    // Passing nulls is allowed because btnSubmit_Click reads neither its sender
                    // nor its event arguments.
                    this.btnSubmit_Click(null, null);
                }
            }
        }
    }
}
