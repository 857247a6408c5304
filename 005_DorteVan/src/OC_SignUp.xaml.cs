/*
 * Drives a sign-up control that walks a user through nine pages (email entry and confirmation,
 * domain available, customize domain, domain taken with suggestions, join or request to join,
 * request sent, user already exists, and password entry after creation) by showing one page's grid
 * at a time. Public Show* methods store the data for a page, set the private MODE and call
 * ChangeWindowMode, which picks the matching private Show* to set grid and footer visibilities.
 * The same MODE decides which button the Enter key presses and which button BlockUI and UnBlockUI
 * swap for a progress bar. Server work goes through the OC_Sub_SignUp_StartSignUp helper made in
 * the constructor, while messages, login and navigation go through the externally assigned
 * oC_UC_Login, which most handlers dereference without a null check.
 */
namespace DorteVan
{
    using SeldaTra;
    using System;
    using System.Collections.Generic;
    using System.Net.NetworkInformation;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Text.RegularExpressions;
    /// <summary>
    /// To handle signup and joining domain
    /// </summary>
    public partial class OC_SignUp : UserControl
    {
        /// <summary>
        /// The nine pages the control can show; the current value in MODE is read by
        /// ChangeWindowMode, WindowsKeyDown, BlockUI and UnBlockUI, so a new page needs a case in
        /// each switch that should react to it.
        /// </summary>
        private enum WindowsMode
        {
            MainSignUp,
            DomainAvailable,
            AfterSendRequest_AdminApprove,
            DomainAlreadyExist_AnyJoin,
            DomainAlreadyExist_AdminApprove,
            CustomizeDomain,
            CustomizeDomainAlreadyExits,
            UserAlreadyExist,
            EnterPassword
        }
        /// <summary>
        /// built in usercontrol object
        /// </summary>
        public OC_UC_Login oC_UC_Login;
        /// <summary>
        /// Helper that receives this control in its constructor; the domain creation, join request
        /// and email sign-up calls all go through it.
        /// </summary>
        public OC_Sub_SignUp_StartSignUp oC_Sub_SignUp_StartSignUp;
        /// <summary>
        /// Domain URL chosen on the user-already-exists page (set by rButton_Checked) or built on
        /// the domain-taken page; passed to ShowLogin from the user-already-exists login button.
        /// </summary>
        public string strdomainURL = string.Empty;
        /// <summary>
        /// Bare domain name saved by several Show methods; ShowCustomizeDomain prefixes it with "-"
        /// to form the fixed suffix the user's typed prefix is joined to, e.g. "acme" gives
        /// "-acme".
        /// </summary>
        public string domainKey = string.Empty;
        /// <summary>
        /// Email and domain list saved by ShowUserAlreadyExist (the email also by
        /// ShowAfterSendRequest_AdminApprove) and handed back to ShowLogin when the user picks a
        /// domain to log in to.
        /// </summary>
        public string emailID = string.Empty;
        public List<string> AlldomainURLS;
        /// <summary>
        /// Current page; every public Show method assigns it before calling ChangeWindowMode, and
        /// BlockUI/UnBlockUI act on whichever page it names at the time they run.
        /// </summary>
        private WindowsMode MODE;
        /// <summary>
        /// Last arguments given to ShowCustomizeDomainAlreadyExits, kept so they outlive that call.
        /// </summary>
        private string domain_key = string.Empty;
        private string domain_suggestions = string.Empty;
        private string domain_url = string.Empty;

        /// <summary>
        /// Default constructor
        /// </summary>
        public OC_SignUp()
        {
            InitializeComponent();
            // The helper gets a reference to this control, so it must be created after
            // InitializeComponent has built the named elements.
            oC_Sub_SignUp_StartSignUp = new OC_Sub_SignUp_StartSignUp(this);
            // Focus is moved to the confirm-email box whenever the main sign-up grid becomes
            // visible, not only when the control is first shown.
            gridSignUp.IsVisibleChanged += new DependencyPropertyChangedEventHandler(gridSignUp_IsVisibleChanged);
            GoogleAnalyticsLogger.LogScreen("SignUp");
        }
        /// <summary>
        /// Runs on every visibility change of gridSignUp; NewValue is true only when the grid turns
        /// visible, so hiding it does nothing.
        /// </summary>
        private void gridSignUp_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Focus is queued at Input priority rather than set at once, so it runs after the
                // pending visibility change has been processed by the dispatcher.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
                {
                    txtboxEmailId.Focus();

                }));
            }
        }
        /// <summary>
        /// Switches to the login screen; the null check makes the click a no-op if oC_UC_Login has
        /// not been assigned yet.
        /// </summary>
        private void btnLoginUp_Click(object sender, RoutedEventArgs e)
        {
            if (oC_UC_Login != null)
            {
                oC_UC_Login.ShowLogin();
            }
        }

        /// <summary>
        /// Turns the read-only email label into an editable box: the current email is copied into
        /// txtBoxEditEmail, the label is emptied, and the prompts change from confirm-style to
        /// enter-style text, so btnSignUp_Click will compare the confirm box against the edit box
        /// instead of the label.
        /// </summary>
        private void txtEmailId_beforeCreatedomain_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            txtBoxEditEmail.Visibility = Visibility.Visible;
            // The edit box takes the same foreground as the confirm box so both inputs look alike.
            txtBoxEditEmail.Foreground = txtboxEmailId.Foreground;
            txtBoxEditEmail.Text = txtEmailId_beforeCreatedomain.Text;
            this.txtEmailId_beforeCreatedomain.Text = "";
            txtAboutSignup.Text = "Enter your Email ID";
            txtAboutSignup.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF15ADE2");
            txtReenteremailId.Text = "Confirm your Email ID";
            txtEmailNonEditMode.Visibility = Visibility.Collapsed;
            txtAboutSignup.HorizontalAlignment = HorizontalAlignment.Left;

        }
        /// <summary>
        /// Entry point for the email page: it resets all three email fields, shows the given email
        /// as a read-only label, and restores the prompt texts that
        /// txtEmailId_beforeCreatedomain_MouseLeftButtonDown changes; any exception is only logged.
        /// </summary>
        public void MainSignUp(string emailId)
        {
            try
            {
                txtEmailNonEditMode.Visibility = Visibility.Visible;
                txtBoxEditEmail.Visibility = Visibility.Collapsed;
                // The fields are cleared before the new email is written so no text from an
                // earlier pass stays in the edit or confirm boxes.
                this.txtEmailId_beforeCreatedomain.Text = string.Empty;
                this.txtBoxEditEmail.Text = string.Empty;
                this.txtboxEmailId.Text = string.Empty;
                MODE = WindowsMode.MainSignUp;
                this.txtEmailId_beforeCreatedomain.Text = emailId;
                txtAboutSignup.Text = "You are about to SignUp as";
                txtReenteremailId.Text = "Re-Enter your Email ID to confirm";
                txtAboutSignup.HorizontalAlignment = HorizontalAlignment.Center;
                // ChangeWindowMode with MainSignUp shows gridSignUp and puts focus in the confirm
                // box.
                ChangeWindowMode();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp MainSignUp" + er.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// To hanlde window change
        /// </summary>
        public void ChangeWindowMode()
        {
            // Maps MODE to the private method that lays out that page;
            // AfterSendRequest_AdminApprove goes to ShowDomainAlreadyExist, which shows
            // gridAdminApprove, while the two DomainAlreadyExist modes have their own methods.
            try
            {
                switch (MODE)
                {
                    case WindowsMode.MainSignUp:
                        ShowMainSignUp();
                        break;
                    case WindowsMode.CustomizeDomain:
                        ShowCustomizeDomain();
                        break;
                    case WindowsMode.CustomizeDomainAlreadyExits:
                        ShowCustomizeDomainAlreadyExits();
                        break;
                    case WindowsMode.AfterSendRequest_AdminApprove:
                        ShowDomainAlreadyExist();
                        break;
                    case WindowsMode.DomainAlreadyExist_AdminApprove:
                        ShowDomainAlreadyExist_AdminApprove();
                        break;
                    case WindowsMode.DomainAlreadyExist_AnyJoin:
                        ShowDomainAlreadyExist_AnyJoin();
                        break;
                    case WindowsMode.DomainAvailable:
                        ShowDomainAvailable();
                        break;
                    case WindowsMode.EnterPassword:
                        ShowEnterPassword();
                        break;
                    case WindowsMode.UserAlreadyExist:
                        ShowUserAlreadyExist();
                        break;
                }
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ChangeWindowMode" + er.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Each private Show method below sets the nine page grids through SetWindowsVisibility,
        /// then the footer links and the back link; the back link is shown on every page except the
        /// main email page and the password page.
        /// </summary>
        private void ShowUserAlreadyExist()
        {
            // Only the ninth argument, gridUserAlreadyExist, is visible; the terms link and the
            // back link are offered instead of the tour link.
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible);
            txtTakaTour.Visibility = Visibility.Collapsed;
            txtTermService.Visibility = Visibility.Visible;
            txtContactUs.Visibility = Visibility.Collapsed;
            stcBack.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Password page after a domain is created or joined: only gridAfterDomainCreate is
        /// visible, the contact link replaces the terms link, and there is no back link, so the
        /// user cannot return to the email page from here.
        /// </summary>
        private void ShowEnterPassword()
        {
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed);
            txtTakaTour.Visibility = Visibility.Collapsed;
            txtTermService.Visibility = Visibility.Collapsed;
            txtContactUs.Visibility = Visibility.Visible;
            stcBack.Visibility = Visibility.Collapsed;
            // Focus goes straight to the password box so the user can type and press Enter, which
            // WindowsKeyDown routes to the login button.
            txtboxPassword.Focus();

        }
        /// <summary>
        /// Only the seventh argument, griddomainAvailable, is visible; the create button on it is
        /// the one DomainAvailableBlock hides while the request runs.
        /// </summary>
        private void ShowDomainAvailable()
        {
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed);
            txtTakaTour.Visibility = Visibility.Collapsed;
            txtTermService.Visibility = Visibility.Visible;
            txtContactUs.Visibility = Visibility.Collapsed;
            stcBack.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// The fifth and sixth arguments both target gridDomainAlreadyExit, so the any-join and
        /// admin-approve pages share one grid and differ only in the button text set by their
        /// public Show methods.
        /// </summary>
        private void ShowDomainAlreadyExist_AnyJoin()
        {
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Visible, Visibility.Visible,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
            txtTakaTour.Visibility = Visibility.Collapsed;
            txtTermService.Visibility = Visibility.Visible;
            txtContactUs.Visibility = Visibility.Collapsed;
            stcBack.Visibility = Visibility.Visible;
        }
        private void ShowDomainAlreadyExist_AdminApprove()
        {
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                Visibility.Collapsed, Visibility.Visible, Visibility.Visible,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
            txtTakaTour.Visibility = Visibility.Collapsed;
            txtTermService.Visibility = Visibility.Visible;
            txtContactUs.Visibility = Visibility.Collapsed;
            stcBack.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Used for the request-sent page: the fourth argument maps to gridAdminApprove, which is
        /// the only grid shown.
        /// </summary>
        private void ShowDomainAlreadyExist()
        {
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
            txtTakaTour.Visibility = Visibility.Collapsed;
            txtTermService.Visibility = Visibility.Visible;
            txtContactUs.Visibility = Visibility.Collapsed;
            stcBack.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// The third argument shows gridCustomize_DomainAlreadyExist; the prefix box is emptied
        /// after the public method has filled the suggestions, and the GotFocus handler is called
        /// directly to move focus into it.
        /// </summary>
        private void ShowCustomizeDomainAlreadyExits()
        {
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
            txtTakaTour.Visibility = Visibility.Collapsed;
            txtTermService.Visibility = Visibility.Visible;
            txtContactUs.Visibility = Visibility.Collapsed;
            stcBack.Visibility = Visibility.Visible;
            txtboxCustomizeDomainAlreadyExist.Text = string.Empty;
            txtDomainKeyCustomizeAlready_GotFocus(null, null);
        }
        /// <summary>
        /// Writes the fixed suffix "-" plus domainKey (e.g. "-acme") beside the prefix box, then
        /// calls the GotFocus handler directly so the caret lands at the end of the prefix text.
        /// </summary>
        private void ShowCustomizeDomain()
        {
            SetWindowsVisibility(Visibility.Collapsed, Visibility.Visible, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
            txtTakaTour.Visibility = Visibility.Collapsed;
            txtTermService.Visibility = Visibility.Visible;
            txtContactUs.Visibility = Visibility.Collapsed;
            stcBack.Visibility = Visibility.Visible;
            this.txtDomainKey.Text = "-" + domainKey;
            txtDomainKey_GotFocus(null, null);
        }
        /// <summary>
        /// Main page: only gridSignUp is visible and the tour link is the only footer item; focus
        /// goes to the confirm-email box.
        /// </summary>
        private void ShowMainSignUp()
        {
            SetWindowsVisibility(Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed,
                                 Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
            txtTakaTour.Visibility = Visibility.Visible;
            txtTermService.Visibility = Visibility.Collapsed;
            txtContactUs.Visibility = Visibility.Collapsed;
            stcBack.Visibility = Visibility.Collapsed;
            txtboxEmailId.Focus();
        }

        /// <summary>
        /// Parameter order does not follow assignment order: DomainAlreadyExist drives
        /// gridAdminApprove, EnterPassword drives gridAfterDomainCreate and UserAlreadyExist drives
        /// gridUserAlreadyExist, so callers must pass values by position in the signature, not in
        /// the order of the lines below.
        /// </summary>
        private void SetWindowsVisibility(Visibility MainSignUp, Visibility CustomizeDomain, Visibility CustomizeDomainAlreadyExits,
                                        Visibility DomainAlreadyExist,
                                          Visibility DomainAlreadyExist_AdminApprove,
                                          Visibility DomainAlreadyExist_AnyJoin, Visibility DomainAvailable,
                                          Visibility EnterPassword, Visibility UserAlreadyExist)
        {
            try
            {
                gridSignUp.Visibility = MainSignUp;
                gridCustomizeDomain.Visibility = CustomizeDomain;
                gridCustomize_DomainAlreadyExist.Visibility = CustomizeDomainAlreadyExits;
                gridAdminApprove.Visibility = DomainAlreadyExist;
                gridDomainAlreadyExit.Visibility = DomainAlreadyExist_AdminApprove;
                gridDomainAlreadyExit.Visibility = DomainAlreadyExist_AnyJoin;
                griddomainAvailable.Visibility = DomainAvailable;
                gridUserAlreadyExist.Visibility = UserAlreadyExist;
                gridAfterDomainCreate.Visibility = EnterPassword;
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp SetWindowsVisibility" + er.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// To hanlde windows mode key presssed events
        /// </summary>
        public void WindowsKeyDown()
        {
            // Called by UserControl_KeyDown on Enter; it presses the main button of the current
            // page by calling its click handler with null arguments, so those handlers must not
            // use sender or e. Pages with no case here (both domain-taken pages, request sent,
            // user already exists) ignore Enter.
            try
            {
                switch (MODE)
                {
                    case WindowsMode.MainSignUp:
                        btnSignUp_Click(null, null);
                        break;
                    case WindowsMode.CustomizeDomain:
                        btnCreateDomian_CustomizeDomian_Click(null, null);
                        break;
                    case WindowsMode.CustomizeDomainAlreadyExits:
                        btnCreateDomian_CustomizeDomianAlreadyExist_Click(null, null);
                        break;
                    case WindowsMode.DomainAvailable:
                        btnCreateDomain_Click(null, null);
                        break;
                    case WindowsMode.EnterPassword:
                        btnLogin_afterDomainCreate_Click(null, null);
                        break;
                }
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp WindowsKeyDown" + er.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Sign up button click to start signup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnSignUp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty confirm box is rejected first; whitespace-only text passes this length
                // check and is left for the regex in StartSignUp.
                if (txtboxEmailId.Text.Length > 0)
                {
                    // When the edit box is visible the user has replaced the shown email, so the
                    // confirm text is checked against the edit box; otherwise it is checked
                    // against the read-only label.
                    if (this.txtBoxEditEmail.Visibility == Visibility.Visible)
                    {
                        if (this.txtBoxEditEmail.Text.Length > 0)
                        {
                            if (this.txtBoxEditEmail.Text.ToUpper().Trim().Equals(this.txtboxEmailId.Text.ToUpper().Trim()))
                            {
                                StartSignUp();
                            }
                            else
                            {
                                InvalidConfirmEmail();
                            }
                        }
                        else
                        {
                            // The message calls reach through oC_UC_Login; if it is null here the
                            // dereference throws and the catch below only logs it, so no message
                            // appears.
                            ConnectorHelper.ShowMessage("Please enter your Email ID.", "FenroDor for Windows", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                        }
                    }
                    else
                    {
                        // Label case: the label was filled by MainSignUp, so this checks the
                        // confirm box against the email that page was opened with.
                        if (this.txtEmailId_beforeCreatedomain.Text.ToUpper().Trim().Equals(this.txtboxEmailId.Text.ToUpper().Trim()))
                        {
                            StartSignUp();
                        }
                        else
                        {
                            InvalidConfirmEmail();
                        }
                    }
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter your Email ID.", "FenroDor for Windows", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                }
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp btnSignUp_Click" + er.Message, LoggingLevel.ERROR);
            }

        }

        /// <summary>
        /// Shows the mismatch message and records an analytics event; both happen in one try, so a
        /// failure in the message call skips the event.
        /// </summary>
        private void InvalidConfirmEmail()
        {
            try
            {
                ConnectorHelper.ShowMessage("The two Email ID's don't match. Try again?", "FenroDor for Windows", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Signup Events", "Email ID's don't match", null, false);

            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp InvalidConfirmEmail" + er.Message, LoggingLevel.ERROR);
            }
        }

        private void StartSignUp()
        {
            try
            {
                if (Regex.IsMatch(txtboxEmailId.Text.ToLower().Trim(), @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z"))
                {
                    // The helper receives the lowercased confirm text, not the label or edit box,
                    // which have only been compared to it.
                    oC_Sub_SignUp_StartSignUp.StartSignUp(txtboxEmailId.Text.ToLower());
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter your valid Email ID.", "FenroDor for Windows", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                }
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp StartSignUp" + er.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Attached to the whole control, so Enter in any child that lets the key event reach the
        /// control triggers the current page's main action.
        /// </summary>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                WindowsKeyDown();
            }
        }

        #region *************************BlockUnBlockUI*************************
        /// <summary>
        /// To block UI
        /// </summary>
        public void BlockUI()
        {
            try
            {
                // Disabling the whole control stops further input while a request runs; the switch
                // then swaps the page's action button for its progress bar.
                this.IsEnabled = false;
                // Both domain-taken modes share btnJoinDomain and its progress bar; modes with no
                // case here only get the IsEnabled change.
                switch (MODE)
                {
                    case WindowsMode.MainSignUp:
                        MainSignUpBlock();
                        break;
                    case WindowsMode.CustomizeDomain:
                        CustomizeDomainBlock();
                        break;
                    case WindowsMode.CustomizeDomainAlreadyExits:
                        CustomizeDomainAlreadyExitsBlock();
                        break;
                    case WindowsMode.DomainAlreadyExist_AdminApprove:
                        DomainAlreadyExist_AnyJoinBlock();
                        break;
                    case WindowsMode.DomainAlreadyExist_AnyJoin:
                        DomainAlreadyExist_AnyJoinBlock();
                        break;
                    case WindowsMode.DomainAvailable:
                        DomainAvailableBlock();
                        break;
                    case WindowsMode.EnterPassword:
                        EnterPasswordBlock();
                        break;
                }
            }
            catch (Exception er)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_SignUp BlockUI" + er.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Each block helper hides its page's button with Hidden rather than Collapsed so the
        /// layout keeps the button's space, then colors and shows the progress bar in that place.
        /// </summary>
        private void CustomizeDomainAlreadyExitsBlock()
        {
            btnCreateDomian_CustomizeDomianAlreadyExist.Visibility = Visibility.Hidden;
            ProgressBar_CreateDomian_CustomizeDomianAlreadyExist.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBar_CreateDomian_CustomizeDomianAlreadyExist.Visibility = Visibility.Visible;
        }

        private void CustomizeDomainBlock()
        {
            btnCreateDomian_CustomizeDomian.Visibility = Visibility.Hidden;
            ProgressBar_CreateDomian_CustomizeDomian.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBar_CreateDomian_CustomizeDomian.Visibility = Visibility.Visible;
        }

        private void DomainAlreadyExist_AnyJoinBlock()
        {
            btnJoinDomain.Visibility = Visibility.Hidden;
            ProgressBar_DomainExistAnyjoin.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBar_DomainExistAnyjoin.Visibility = Visibility.Visible;
        }

        private void EnterPasswordBlock()
        {
            btnLogin_afterDomainCreate.Visibility = Visibility.Hidden;
            ProgressBar_AfterDomainCreate.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBar_AfterDomainCreate.Visibility = Visibility.Visible;
        }

        private void DomainAvailableBlock()
        {
            btnCreateDomain.Visibility = Visibility.Hidden;
            ProgressBarCreateDomian_DomainAvailable.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBarCreateDomian_DomainAvailable.Visibility = Visibility.Visible;
        }

        private void MainSignUpBlock()
        {
            btnSignUp.Visibility = Visibility.Hidden;
            ProgressBarLogin.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBarLogin.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// To unblock UI
        /// </summary>
        public void UnBlockUI()
        {
            try
            {
                // Mirror of BlockUI: re-enables the control and, for the current MODE, shows the
                // button again and collapses the progress bar. Because it follows MODE at the time
                // it runs, a page change between BlockUI and UnBlockUI restores the new page's
                // button, not the old one.
                this.IsEnabled = true;
                switch (MODE)
                {
                    case WindowsMode.MainSignUp:
                        MainSignUpUnBlock();
                        break;
                    case WindowsMode.CustomizeDomain:
                        CustomizeDomainUnBlock();
                        break;
                    case WindowsMode.CustomizeDomainAlreadyExits:
                        CustomizeDomainAlreadyExitsUnBlock();
                        break;
                    case WindowsMode.DomainAlreadyExist_AdminApprove:
                        DomainAlreadyExist_AnyJoinUnBlock();
                        break;
                    case WindowsMode.DomainAlreadyExist_AnyJoin:
                        DomainAlreadyExist_AnyJoinUnBlock();
                        break;
                    case WindowsMode.DomainAvailable:
                        DomainAvailableUnBlock();
                        break;
                    case WindowsMode.EnterPassword:
                        EnterPasswordUnBlock();
                        break;
                }
            }
            catch (Exception er)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_SignUp BlockUI" + er.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Each unblock helper is the reverse of the matching block helper; the progress bar is
        /// collapsed rather than hidden, and the stroke is set again to the same color.
        /// </summary>
        private void CustomizeDomainAlreadyExitsUnBlock()
        {
            btnCreateDomian_CustomizeDomianAlreadyExist.Visibility = Visibility.Visible;
            ProgressBar_CreateDomian_CustomizeDomianAlreadyExist.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBar_CreateDomian_CustomizeDomianAlreadyExist.Visibility = Visibility.Collapsed;
        }

        private void CustomizeDomainUnBlock()
        {
            btnCreateDomian_CustomizeDomian.Visibility = Visibility.Visible;
            ProgressBar_CreateDomian_CustomizeDomian.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBar_CreateDomian_CustomizeDomian.Visibility = Visibility.Collapsed;
        }

        private void DomainAlreadyExist_AnyJoinUnBlock()
        {
            btnJoinDomain.Visibility = Visibility.Visible;
            ProgressBar_DomainExistAnyjoin.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBar_DomainExistAnyjoin.Visibility = Visibility.Collapsed;
        }

        private void EnterPasswordUnBlock()
        {
            btnLogin_afterDomainCreate.Visibility = Visibility.Visible;
            ProgressBar_AfterDomainCreate.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBar_AfterDomainCreate.Visibility = Visibility.Collapsed;
        }

        private void DomainAvailableUnBlock()
        {
            btnCreateDomain.Visibility = Visibility.Visible;
            ProgressBarCreateDomian_DomainAvailable.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBarCreateDomian_DomainAvailable.Visibility = Visibility.Collapsed;
        }

        private void MainSignUpUnBlock()
        {
            btnSignUp.Visibility = Visibility.Visible;
            ProgressBarLogin.progressColor.Stroke = new SolidColorBrush(Helper.returnBrushColor("#FF15ADE2"));
            ProgressBarLogin.Visibility = Visibility.Collapsed;
        }

        #endregion
        #region *****************Common fuctionalities*********************
        /// <summary>
        /// meethod to check if network available
        /// </summary>
        public bool Network()
        {
            // Starts as true, so if the availability check itself throws, the method still reports
            // the network as available.
            bool bReturn = true;
            try
            {
                // GetIsNetworkAvailable reports whether any network interface is up; it does not
                // test that the sign-up server can be reached.
                bReturn = NetworkInterface.GetIsNetworkAvailable();
                if (!bReturn)
                {
                    // On no network the unblock and message are queued with BeginInvoke on the
                    // main frame's dispatcher, so the method returns false at once and the message
                    // shows later; callers should stop on false without unblocking again.
                    oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
                    {
                        UnBlockUI();
                        ConnectorHelper.ShowMessage("No network available!!! Try again.", "Unable To Connect", "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);

                    }));
                }
            }
            catch (Exception er)
            {
                UnBlockUI();
                Helper.WriteToLogFile("OC_SignUp Network" + er.Message, LoggingLevel.ERROR);
            }
            return bReturn;
        }

        /// <summary>
        /// Messege box for error handling
        /// </summary>
        public void GenericErrorMessage()
        {
            // Uses Invoke, not BeginInvoke, so the caller waits until the error message and
            // analytics call have run on the main frame's thread; any exception inside is
            // swallowed so the caller does not see it.
            oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(new MainFrame.UpdateDelegate(() =>
            {
                try
                {
                    ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR, oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    GoogleAnalyticsLogger.LogEvent("Account Management", "Sign up", "Failed : Error", null, false);
                }
                catch (Exception)
                {
                }
            }));
        }
        #endregion
        #region *****************Windows Modes***********************
        /// <summary>
        /// method to Invoke "MainSignUp" window
        /// </summary>
        public void ShowMainSignUp(string email)
        {
            // Only switches MODE and the page; unlike MainSignUp(string) it does not touch the
            // email fields, so what the user typed before stays in place.
            try
            {
                MODE = WindowsMode.MainSignUp;
                ChangeWindowMode();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ShowDomainAvailable" + er.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// method to Invoke "Domain Available" window
        /// </summary>
        /// <param name="domainName">domain name</param>
        public void ShowDomainAvailable(string domainName)
        {

            try
            {
                // Stores the name both in the page label, which btnCreateDomain_Click later sends
                // to CreateAccount, and in domainKey, which the customize page turns into its "-"
                // suffix.
                MODE = WindowsMode.DomainAvailable;
                txtDomainName_beforeDomainCreate.Text = domainName;
                domainKey = domainName;
                ChangeWindowMode();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ShowDomainAvailable" + er.Message, LoggingLevel.ERROR);
            }
        }


        /// <summary>
        /// Method to invoke "Enter Password" window
        /// </summary>
        /// <param name="domain_key"> domain key</param>
        /// <param name="domain_url"> domain url</param>
        /// <param name="emailId"> email ID</param>
        public void ShowEnterPassword(string domain_key, string domain_url, string emailId, bool join = false)
        {
            try
            {
                // Fills the password page: the email label and domainUrlAfterCreateDomain are what
                // btnLogin_afterDomainCreate_Click sends to the login call, and the password box
                // is cleared each time the page is opened.
                MODE = WindowsMode.EnterPassword;
                txtDomainName_afterDomainCreate.Text = domain_url;
                txtEmailId_afterCreatedomain.Text = emailId;
                txtboxPassword.Password = string.Empty;
                domainUrlAfterCreateDomain.Text = domain_url;
                // With join set the header reads as being added to an existing domain and the
                // footer is emptied; otherwise it reports a newly created domain.
                if (join)
                {
                    txtDomainName_afterDomainCreate_header.Text = "You are added to";
                    txtDomainName_afterDomainCreate_footer.Text = "";
                }
                else
                {
                    txtDomainName_afterDomainCreate_header.Text = "Domain";
                    txtDomainName_afterDomainCreate_footer.Text = "Successfully created";

                }
                ChangeWindowMode();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ShowEnterPassword" + er.Message, LoggingLevel.ERROR);
            }
        }

        private void txtboxCustomizeDomainAlreadyExist_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Only letters, top-row and keypad digits, minus and Backspace count as typing;
                // arrows, Tab or Enter leave the suggestion choice alone.
                if (e.Key >= Key.A && e.Key <= Key.Z || e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 || e.Key == Key.OemMinus || e.Key >= Key.D0 && e.Key <= Key.D9 || e.Key == Key.Back)
                {
                    if (stcDomailURLS != null)
                    {
                        // Clears all three suggestion radios when the user edits the prefix by
                        // hand, so no suggestion looks chosen for text it no longer matches; with
                        // any other number of suggestions nothing is unchecked.
                        if (stcDomailURLS.Children.Count == 3)
                        {
                            RadioButton rBtn = (RadioButton)stcDomailURLS.Children[0];
                            rBtn.IsChecked = false;
                            rBtn = (RadioButton)stcDomailURLS.Children[1];
                            rBtn.IsChecked = false;
                            rBtn = (RadioButton)stcDomailURLS.Children[2];
                            rBtn.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp txtboxCustomizeDomainAlreadyExist_KeyUp" + er.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// method to Invoke "domain already exist" window to create new domain
        /// </summary>
        /// <param name="domain_key"> domain key</param>
        /// <param name="domain_suggestions"> domain_suggestions</param>
        /// <param name="domain_url"> domain_url</param>
        public void ShowCustomizeDomainAlreadyExits(string domain_key, string domain_suggestions, string domain_url, bool empty = true)
        {
            try
            {
                // Keeps the arguments in fields, shows the taken URL, and rebuilds the suggestion
                // list; the page itself is shown last by ChangeWindowMode.
                this.domain_key = domain_key;
                this.domain_suggestions = domain_suggestions;
                this.domain_url = domain_url;
                MODE = WindowsMode.CustomizeDomainAlreadyExits;
                txtDomainAlreadyExits.Text = domain_url;
                // With empty false the existing suffix text is kept instead of being rebuilt from
                // domain_key.
                if (empty)
                {
                    this.txtDomainKeyDomainAlreadyExist.Text = "-" + domain_key;
                }
                // Old suggestions are removed first so repeated calls do not stack radios.
                ClearDomain();
                // Suggestions arrive as one comma-separated string: "acme1,acme2,acme3" yields
                // three radios, and an empty string yields one radio with empty text. A null
                // string throws here, after the list was cleared, and the catch only logs it.
                string[] domains = domain_suggestions.Split(',');
                stcDomailURLS.Visibility = Visibility.Visible;
                foreach (string sDomainName in domains)
                {
                    RadioButton radioButton = new RadioButton();
                    TextBlock textBlock = new TextBlock();
                    textBlock.Text = sDomainName;
                    radioButton.Content = textBlock;
                    radioButton.Visibility = Visibility.Visible;
                    // Checking a suggestion copies its text into the prefix box through
                    // rButtomSuggFirst_Checked.
                    radioButton.Checked += rButtomSuggFirst_Checked;
                    radioButton.Style = (Style)FindResource("RadioButtonStyle");
                    stcDomailURLS.Children.Add(radioButton);
                }
                // Focus is set before ChangeWindowMode, whose private
                // ShowCustomizeDomainAlreadyExits empties the prefix box and focuses it again.
                txtboxCustomizeDomainAlreadyExist.Focus();
                ChangeWindowMode();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ShowCustomizeDomainAlreadyExits" + er.Message, LoggingLevel.ERROR);
            }
        }

        private void ClearDomain()
        {
            try
            {
                stcDomailURLS.Children.Clear();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ClearDomain" + er.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// Copies the checked suggestion's text into the prefix box; the KeyUp handler then
        /// unchecks the radios once the user edits that text.
        /// </summary>
        private void rButtomSuggFirst_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rButton = sender as RadioButton;
                if (rButton != null)
                {
                    TextBlock textBlock;
                    // The Checked event also fires for IsChecked becoming true only, so this test
                    // passes for every call from the event.
                    if (rButton.IsChecked == true && rButton.IsChecked != null)
                    {
                        textBlock = (TextBlock)rButton.Content;
                        if (textBlock != null)
                        {
                            this.txtboxCustomizeDomainAlreadyExist.Text = textBlock.Text;
                        }
                    }
                }

            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ShowCustomizeDomainAlreadyExits" + er.Message, LoggingLevel.ERROR);
            }
        }
        /// <summary>
        /// method to Invoke "domain already exist" window
        /// </summary>
        public void ShowomainAlreadyExist_AnyJoin(string domainName)
        {
            // AnyJoin and AdminApprove set up the same grid; they differ only in MODE and the
            // button text. The page shows the name with a fixed host suffix appended, while
            // domainKey keeps the bare name.
            MODE = WindowsMode.DomainAlreadyExist_AnyJoin;
            this.txtDomainName_DomainAlreadyExist.Text = domainName + ".chatdesk.example";
            this.btnJoinDomain.Visibility = Visibility.Visible;
            this.txtRequestAdmain.Visibility = Visibility.Collapsed;
            domainKey = domainName;
            btnJoinDomain.Content = "Join domain";
            ChangeWindowMode();
        }


        /// <summary>
        /// method to Invoke "domain already exist" window with request button
        /// </summary>
        public void ShowomainAlreadyExist_AdminApprove(string domainName)
        {
            // Same page as ShowomainAlreadyExist_AnyJoin but labeled as a request to the domain
            // admin; pressing the button calls the same join-request helper method.
            MODE = WindowsMode.DomainAlreadyExist_AdminApprove;
            this.txtDomainName_DomainAlreadyExist.Text = domainName + ".chatdesk.example";
            domainKey = domainName;
            this.btnJoinDomain.Visibility = Visibility.Visible;
            this.txtRequestAdmain.Visibility = Visibility.Collapsed;
            btnJoinDomain.Content = "Request to join domain";
            ChangeWindowMode();
        }

        /// <summary>
        /// method to Invoke "domain already exist" window with the request text instead of the join button
        /// </summary>
        public void ShowomainAlreadyExist_CustomizeRequest(string domainName)
        {
            // Reuses the AdminApprove mode but hides the join button and shows the request text,
            // so BlockUI and UnBlockUI in this mode toggle a button the user cannot see.
            MODE = WindowsMode.DomainAlreadyExist_AdminApprove;
            this.txtDomainName_DomainAlreadyExist.Text = domainName + ".chatdesk.example";
            domainKey = domainName;
            this.btnJoinDomain.Visibility = Visibility.Collapsed;
            this.txtRequestAdmain.Visibility = Visibility.Visible;
            ChangeWindowMode();
        }

        /// <summary>
        /// method to Invoke "user already exist" window
        /// </summary>
        public void ShowUserAlreadyExist(List<string> domainURLS, string emailId, string domainName)
        {
            try
            {
                // The domain radios from an earlier visit are removed before anything else, so
                // only the current list is shown.
                MODE = WindowsMode.UserAlreadyExist;
                gridDomains.Children.Clear();
                emailID = emailId;
                AlldomainURLS = domainURLS;
                domainKey = domainName;
                // One domain is shown as plain text with the single-domain help; any other count
                // shows the radio list. An empty list reaches CreateRadioButton, where indexing
                // the first child throws and the catch logs it before the page is shown; a null
                // list throws at Count.
                if (domainURLS.Count == 1)
                {
                    txtDomainName_Single.Text = domainURLS[0];
                    txtHelpTxt_MUlti.Visibility = Visibility.Collapsed;
                    txtSelectToLogin.Visibility = Visibility.Collapsed;
                    borderDomainURLS.Visibility = Visibility.Collapsed;
                    txtHelpTxt_Single.Visibility = Visibility.Visible;
                }
                else
                {
                    txtHelpTxt_MUlti.Visibility = Visibility.Visible;
                    txtSelectToLogin.Visibility = Visibility.Visible;
                    borderDomainURLS.Visibility = Visibility.Visible;
                    txtHelpTxt_Single.Visibility = Visibility.Collapsed;
                    // CreateRadioButton checks the first radio, which runs rButton_Checked and so
                    // sets strdomainURL to the first URL.
                    CreateRadioButton(domainURLS);
                }
                ChangeWindowMode();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ShowUserAlreadyExist" + er.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Builds one styled radio per URL in gridDomains and preselects the first. The border and
        /// margin depend on the count: with 3 URLs the list has no border and no margin, with 4 or
        /// more it gets a 1-pixel border and a 5,3,5,3 margin.
        /// </summary>
        private void CreateRadioButton(List<string> domainURLS)
        {
            foreach (string sdomainName in domainURLS)
            {
                RadioButton radioButton = new RadioButton();
                TextBlock textBlock = new TextBlock();
                textBlock.Text = sdomainName;
                radioButton.Content = textBlock;
                radioButton.Style = (Style)FindResource("RadioButtonStyle");
                radioButton.Checked += new RoutedEventHandler(rButton_Checked);
                gridDomains.Children.Add(radioButton); //To add the new elements into the Grid
            }
            RadioButton rBtn = (RadioButton)gridDomains.Children[0];
            if (rBtn != null)
            {
                rBtn.IsChecked = true;
            }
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
        }
        /// <summary>
        /// Records the text of the checked domain radio in strdomainURL, which
        /// btnLogin_UserAlreadyExist_Click passes to ShowLogin.
        /// </summary>
        private void rButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rButton = sender as RadioButton;
                if (rButton != null)
                {
                    TextBlock textBlock;
                    if (rButton.IsChecked == true && rButton.IsChecked != null)
                    {
                        textBlock = (TextBlock)rButton.Content;
                        if (textBlock != null)
                        {
                            strdomainURL = textBlock.Text;
                        }
                    }
                }

            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp rButton_Checked" + er.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// MEthod to invoke "Send Request" window
        /// </summary>
        public void ShowAfterSendRequest_AdminApprove(string domainURL, string domainName, string emailId)
        {
            try
            {
                // Request-sent page: saves the email and domain name and fills the two labels;
                // ChangeWindowMode maps this mode to the page showing gridAdminApprove.
                MODE = WindowsMode.AfterSendRequest_AdminApprove;
                emailID = emailId;
                domainKey = domainName;
                this.txtDomainName_AdminRequest.Text = domainURL;
                this.txtEmailId_AdminApprove.Text = emailId;
                ChangeWindowMode();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ShowAfterSendRequest_AdminApprove" + er.Message, LoggingLevel.ERROR);
            }
        }
        #endregion

        #region *****************WindowMode1*********************
        private void btnCreateDomain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Blocks first so the create button is replaced by the progress bar before the
                // request starts; the control stays disabled until something calls UnBlockUI.
                BlockUI();
                oC_Sub_SignUp_StartSignUp.CreateAccount(this.txtDomainName_beforeDomainCreate.Text);
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp ShowDomainAvailable" + er.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Button click to show "customize Domain" window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnCustomize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the customize page with a gray "Enter prefix" placeholder; the gray brush
                // is how the create handler and the KeyDown handler tell the placeholder from user
                // text.
                MODE = WindowsMode.CustomizeDomain;
                this.txtboxCustomizeDomain.Foreground = Brushes.Gray;
                this.txtboxCustomizeDomain.Text = "Enter prefix";
                ShowCustomizeDomain();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp btnCustomize_Click" + er.Message, LoggingLevel.ERROR);
            }
        }
        #endregion

        #region **************Window mode2**********************
        /// <summary>
        /// click event to log in after the domain is created
        /// </summary>
        private void btnLogin_afterDomainCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A password made only of spaces is rejected; a non-blank password is sent as
                // typed, without trimming.
                if (txtboxPassword.Password.Trim().Length > 0)
                {
                    // The email and domain sent for login come from the labels ShowEnterPassword
                    // filled, not from fields of this class.
                    BlockUI();
                    oC_UC_Login.LoginAfterDomianCreate(this.txtEmailId_afterCreatedomain.Text,
                                         txtboxPassword.Password, this.domainUrlAfterCreateDomain.Text);
                }
                else
                {
                    ConnectorHelper.ShowMessage("Please enter valid credentials.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                }
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp btnLogin_afterDomainCreate_Click" + er.Message, LoggingLevel.ERROR);
            }
        }

        #endregion

        #region **************Window mode3**********************
        /// <summary>
        /// button click event to send request 
        /// </summary>
        private void btnJoinDomain_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Blocks the page before the request; the request method takes no arguments from
                // this handler.
                BlockUI();
                oC_Sub_SignUp_StartSignUp.SendRequestTo_Join_Admin();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp btnLogin_afterDomainCreate_Click" + er.Message, LoggingLevel.ERROR);
            }
        }
        #endregion

        #region *********Window mode4***********
        /// <summary>
        /// click event to go back to the main signup window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stcBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Hides the suggestion list so it does not linger when the domain-taken page is
                // opened again, then returns to the email page without clearing the email boxes.
                this.stcDomailURLS.Visibility = Visibility.Collapsed;
                ShowMainSignUp("");
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp stcBack_MouseLeftButtonUp" + er.Message, LoggingLevel.ERROR);
            }
        }
        #endregion

        #region ***********Window mode5****************
        private void btnGotIt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Leaves sign-up for the login screen.
                oC_UC_Login.ShowLogin();
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp btnGotIt_Click" + er.Message, LoggingLevel.ERROR);
            }
        }
        #endregion
        #region ***************Window Mode6***********************
        private void btnLogin_UserAlreadyExist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hands the saved email, the full domain list and the chosen URL to the login
                // screen; with a single domain strdomainURL is not set by ShowUserAlreadyExist and
                // keeps whatever value it held.
                oC_UC_Login.ShowLogin(emailID, AlldomainURLS, strdomainURL);
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp btnLogin_UserAlreadyExist_Click" + er.Message, LoggingLevel.ERROR);
            }
        }

        #endregion
        #region ***************window mode7***********************
        /// <summary>
        /// button click event to create domain
        /// </summary>
        private void btnCreateDomian_CustomizeDomian_Click(object sender, RoutedEventArgs e)
        {
            try
            {


                // A gray foreground means the placeholder is still in the box, because
                // txtboxCustomizeDomain_KeyDown changes the brush on the first key; the test
                // compares against the Brushes.Gray brush set in btnCustomize_Click.
                if (this.txtboxCustomizeDomain.Foreground == Brushes.Gray)
                {
                    ConnectorHelper.ShowMessage("Please enter valid Domain URL.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                }
                else
                {
                    if (this.txtboxCustomizeDomain.Text.Length > 0)
                    {
                        string enter_url = this.txtboxCustomizeDomain.Text;
                        // Only the first and last characters are checked here: "-team" and "team_"
                        // are rejected, while "te_am" passes to the server.
                        if (enter_url.StartsWith("-") || enter_url.StartsWith("_") || enter_url.EndsWith("-") || enter_url.EndsWith("_"))
                        {
                            ConnectorHelper.ShowMessage("Domain name must start and end with alpha-numeric characters.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                        }
                        else
                        {
                            BlockUI();
                            // The prefix is joined to the suffix made in ShowCustomizeDomain:
                            // "team" plus "-acme" gives "team-acme".
                            string url = enter_url + this.txtDomainKey.Text;
                            oC_Sub_SignUp_StartSignUp.CreateAccount(url);
                        }
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Please enter valid Domain URL.", oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
                    }
                }

            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp btnCreateDomian_CustomizeDomian_Click" + er.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// method to go to login screen
        /// </summary>
        /// <param name="emailId">email id</param>
        /// <param name="message">message to display</param>
        public void ShowLoginUserAlreadyExist(string emailId, string message)
        {
            // The message is shown before the switch to the login screen, which is opened with the
            // email filled in.
            ConnectorHelper.ShowMessage(message, oC_UC_Login.uC_LoginScreen.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", oC_UC_Login.uC_LoginScreen.MainFrameControl.mainApplicationWindowObject);
            oC_UC_Login.ShowLogin(emailId);
        }

        /// <summary>
        /// Redirects focus from the fixed suffix to the editable prefix box and puts the caret
        /// after the last character; ShowCustomizeDomain calls it directly with null arguments.
        /// </summary>
        private void txtDomainKey_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtboxCustomizeDomain.Focus();
            this.txtboxCustomizeDomain.SelectionStart = this.txtboxCustomizeDomain.Text.Length;
        }
        #endregion

        #region **********Win mode7***************
        private void btnCreateDomian_CustomizeDomianAlreadyExist_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unlike the customize page, this path sends the prefix plus suffix without
                // checking the prefix characters, and stores the joined URL in strdomainURL.
                BlockUI();
                // Example: suggestion "acme2" checked and suffix "-k1" gives "acme2-k1".
                strdomainURL = this.txtboxCustomizeDomainAlreadyExist.Text + this.txtDomainKeyDomainAlreadyExist.Text;
                oC_Sub_SignUp_StartSignUp.CreateAccount(strdomainURL);
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp btnCreateDomian_CustomizeDomianAlreadyExist_Click" + er.Message, LoggingLevel.ERROR);
            }
        }


        /// <summary>
        /// Sends focus from the suffix to the prefix box; also called directly with nulls from
        /// ShowCustomizeDomainAlreadyExits.
        /// </summary>
        private void txtDomainKeyCustomizeAlready_GotFocus(object sender, RoutedEventArgs e)
        {
            this.txtboxCustomizeDomainAlreadyExist.Focus();
        }
        #endregion


        #region ***************Common Methods**********************
        private void lnkTakeATour_Click(object sender, RoutedEventArgs e)
        {
            // The tour link calls ShowSignUp on the login control.
            oC_UC_Login.ShowSignUp();
        }

        private void TOS_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the terms page in the default browser; the contact link below does the same
            // for the contact page.
            Helper.LaunchURLInDefaultBrowser("http://blog.chatdesk.example/tos");
        }

        private void Contact_Click(object sender, RoutedEventArgs e)
        {
            Helper.LaunchURLInDefaultBrowser("http://chatdesk.example/contact-us");
        }
        #endregion



        private void txtboxCustomizeDomain_KeyDown(object sender, KeyEventArgs e)
        {
            // The first key pressed while the placeholder is shown clears it and switches to the
            // normal text brush, so the key's own character lands in an empty box and later keys
            // leave the text alone.
            if (this.txtboxCustomizeDomain.Foreground == Brushes.Gray)
            {
                this.txtboxCustomizeDomain.Text = "";
                this.txtboxCustomizeDomain.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF343434");
            }
        }

        private void txtEmailId_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows a "Change" hint while the pointer is over the email label, pointing to the
            // click that turns it into an edit box.
            txtChangeEmailId.Text = "Change";
        }

        private void txtEmailId_MouseLeave(object sender, MouseEventArgs e)
        {
            txtChangeEmailId.Text = "";
        }
        /// <summary>
        /// Used from outside this class to put focus in the password box; like the visibility
        /// handler, it queues the call at Input priority instead of focusing at once.
        /// </summary>
        internal void SetTxtBoxFocus()
        {
            try
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
                {
                    txtboxPassword.Focus();

                }));
            }
            catch (Exception er)
            {
                Helper.WriteToLogFile("OC_SignUp SetTxtBoxFocus" + er.Message, LoggingLevel.ERROR);

            }
        }
    }
}
