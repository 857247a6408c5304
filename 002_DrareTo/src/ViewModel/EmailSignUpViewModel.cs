/*
 * Backs a WPF sign-up window: it holds the email address the user types, validates it to enable
 * the sign-up command, and passes it to the SignupController on a background task to check domain
 * availability. A domain switch panel offers three signup URLs through three flags, checked in the
 * order test, staging, prod. Applying the choice writes the URL to the controller and to the
 * shared Constants.SIGNUP_URL_Selected, which the constructor reads, so a new instance starts from
 * the last applied choice. Each bindable property raises a change notification only when its value
 * changes, and setting CloseTrigger to true resets all state and drops the commands through
 * Cleanup.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using SeldaTra;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DrareTo.ViewModel
{
    /// <summary>
    /// Passed as `this` to the controller's CheckDomainAvailability and ModuleExit calls, so the
    /// controller works with the view model through the IUserWindow interface.
    /// </summary>
    public class EmailSignUpViewModel : ViewModelBase, IUserWindow
    {
        #region Private variables

        /// <summary>
        /// Receives the chosen SignupUrl and performs the availability check and module exit. It
        /// must be set before SetDefaultSignupUrl runs, because applying a domain reads its
        /// SignupUrl.
        /// </summary>
        private SignupController _signupController;
        private bool _domainSwitchPanelVisible;
        private bool _isViewBusy;
        private string _signupEmailId;
        /// <summary>
        /// The three domain flags are independent booleans. If more than one is true,
        /// ExecuteApplyDomainSwitchCommand uses the first in the order test, staging, prod.
        /// </summary>
        private bool _isTestDomain;
        private bool _isStagingDomain;
        private bool _isProdDomain;
        private string _windowTitle;
        /// <summary>
        /// Once this is true it is not reset, not even by Cleanup.
        /// </summary>
        private bool _closeTrigger;
        private bool _isError;
        private string _errorText;

        private ICommand _showDomainSwitchCommand;
        private ICommand _applyDomainSwitchCommand;
        private ICommand _signUpCommand;

        #endregion Private variables

        #region Public variables

        /// <summary>
        /// Domain switch panel visible property
        /// </summary>
        public bool DomainSwitchPanelVisible
        {
            get
            {
                return _domainSwitchPanelVisible;
            }
            set
            {
                // All setters share this guard, so assigning the current value raises no
                // PropertyChanged and bindings are not refreshed needlessly.
                if (_domainSwitchPanelVisible == value)
                {
                    return;
                }
                _domainSwitchPanelVisible = value;

                RaisePropertyChanged("DomainSwitchPanelVisible");
            }
        }

        /// <summary>
        /// Whether View is busy
        /// </summary>
        public bool IsViewBusy
        {
            get
            {
                return _isViewBusy;
            }
            set
            {
                if (_isViewBusy == value)
                {
                    return;
                }
                _isViewBusy = value;

                RaisePropertyChanged("IsViewBusy");
            }
        }

        /// <summary>
        /// Signup Email id
        /// </summary>
        public string SignupEmailId
        {
            get
            {
                return _signupEmailId;
            }
            set
            {
                if (_signupEmailId == value)
                {
                    return;
                }
                _signupEmailId = value;

                RaisePropertyChanged("SignupEmailId");
            }
        }

        /// <summary>
        /// Test Domain property
        /// </summary>
        public bool IsTestDomain
        {
            get
            {
                return _isTestDomain;
            }
            set
            {
                if (_isTestDomain == value)
                {
                    return;
                }

                _isTestDomain = value;
                RaisePropertyChanged("IsTestDomain");
            }
        }

        /// <summary>
        /// Staging domain property
        /// </summary>
        public bool IsStagingDomain
        {
            get
            {
                return _isStagingDomain;
            }
            set
            {
                if (_isStagingDomain == value)
                {
                    return;
                }

                _isStagingDomain = value;
                RaisePropertyChanged("IsStagingDomain");
            }
        }

        /// <summary>
        /// Prod domain property
        /// </summary>
        public bool IsProdDomain
        {
            get
            {
                return _isProdDomain;
            }
            set
            {
                if (_isProdDomain == value)
                {
                    return;
                }

                _isProdDomain = value;
                RaisePropertyChanged("IsProdDomain");
            }
        }

        /// <summary>
        /// Window title
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            // Private, so only the constructor and Cleanup set the title.
            private set
            {
                if (_windowTitle == value)
                {
                    return;
                }
                _windowTitle = value;
                RaisePropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Close window trigger
        /// </summary>
        public bool CloseTrigger
        {
            get
            {
                return _closeTrigger;
            }
            set
            {
                if (_closeTrigger == value)
                {
                    return;
                }
                _closeTrigger = value;
                // Cleanup runs before the notification below. A view that closes on this
                // notification therefore sees the commands already null and the fields cleared.
                // Setting the flag to false runs no cleanup.
                if (_closeTrigger)
                {
                    Cleanup();
                }

                RaisePropertyChanged("CloseTrigger");
            }
        }

        /// <summary>
        /// Set true if error comes during signup process
        /// </summary>
        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                if (_isError == value)
                {
                    return;
                }
                _isError = value;

                RaisePropertyChanged("IsError");
            }
        }

        /// <summary>
        /// Error text
        /// </summary>
        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            set
            {
                if (_errorText == value)
                {
                    return;
                }
                _errorText = value;

                RaisePropertyChanged("ErrorText");
            }
        }

        #endregion Public variables

        #region Constructor

        /// <summary>
        /// The order matters: the commands exist before SetDefaultSignupUrl, and the controller is
        /// stored before it, since applying a domain reads the controller's SignupUrl.
        /// </summary>
        public EmailSignUpViewModel(SignupController signupController)
        {
            try
            {
                _signupController = signupController;
                SignUpCommand = new RelayCommand(ExecuteSignUpCommand, CanExecuteSignUpCommand);
                ShowDomainSwitchCommand = new RelayCommand(ExecuteShowDomainSwitchCommand, CanExecuteShowDomainSwitchCommand);
                ApplyDomainSwitchCommand = new RelayCommand(ExecuteApplyDomainSwitchCommand, CanExecuteApplyDomainSwitchCommand);

                // This yields "Signup for FenroDor for Windows".
                WindowTitle = string.Format("Signup for {0}", "FenroDor for Windows");
                // Syncs the flags and the controller with the URL last stored in
                // Constants.SIGNUP_URL_Selected.
                SetDefaultSignupUrl();
                GoogleAnalyticsLogger.LogScreen(GetType().Name);
            }
            catch (Exception ex)
            {
                // Any failure in construction, such as a null controller reaching SignupUrl, is
                // only logged. The view model stays alive with whatever was set before the
                // exception.
                Helper.WriteToLogFile(ex.Message);
            }
        }

        #endregion Constructor

        #region Commands

        /// <summary>
        /// Show domain switch
        /// </summary>
        public ICommand ShowDomainSwitchCommand
        {
            get
            {
                return _showDomainSwitchCommand;
            }
            set
            {
                if (_showDomainSwitchCommand == value)
                {
                    return;
                }

                _showDomainSwitchCommand = value;
                RaisePropertyChanged("ShowDomainSwitchCommand");
            }
        }

        private bool CanExecuteShowDomainSwitchCommand()
        {
            // While a sign-up check runs, both domain commands are disabled, so the URL cannot
            // change during the check.
            return !IsViewBusy;
        }

        private void ExecuteShowDomainSwitchCommand()
        {
            DomainSwitchPanelVisible = true;
        }

        /// <summary>
        /// Apply domain switch
        /// </summary>
        public ICommand ApplyDomainSwitchCommand
        {
            get
            {
                return _applyDomainSwitchCommand;
            }
            set
            {
                if (_applyDomainSwitchCommand == value)
                {
                    return;
                }

                _applyDomainSwitchCommand = value;
                RaisePropertyChanged("ApplyDomainSwitchCommand");
            }
        }

        private bool CanExecuteApplyDomainSwitchCommand()
        {
            return !IsViewBusy;
        }

        private void ExecuteApplyDomainSwitchCommand()
        {
            // If no flag is set, the controller's SignupUrl is left unchanged. The lines below
            // then still copy that unchanged URL into the shared setting and hide the panel.
            if (IsTestDomain)
            {
                _signupController.SignupUrl = "https://test.signup.example";
            }
            else if (IsStagingDomain)
            {
                _signupController.SignupUrl = "https://staging.signup.example";
            }
            else if(IsProdDomain)
            {
                _signupController.SignupUrl = "https://prod.signup.example";
            }

            // Storing the applied URL globally lets the next EmailSignUpViewModel restore the same
            // choice in SetDefaultSignupUrl.
            Constants.SIGNUP_URL_Selected = _signupController.SignupUrl;
            DomainSwitchPanelVisible = false;
        }

        /// <summary>
        /// Domain Sign up command
        /// </summary>
        public ICommand SignUpCommand
        {
            get
            {
                return _signUpCommand;
            }
            set
            {
                if (_signUpCommand == value)
                {
                    return;
                }

                _signUpCommand = value;
                RaisePropertyChanged("SignUpCommand");
            }
        }

        /// <summary>
        /// Email id must be a valid address with a local part shorter than 101 characters
        /// </summary>
        /// <returns></returns>
        private bool CanExecuteSignUpCommand()
        {
            bool isSignUpEmailIdValid = false;
            if (!string.IsNullOrEmpty(SignupEmailId))
            {
                if (Regex.IsMatch(SignupEmailId, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
                {
                    // Counts the characters before the first @, so a local part of 100 characters
                    // is accepted and one of 101 is rejected.
                    if (SignupEmailId.Split('@').FirstOrDefault().Length < 101)
                    {
                        isSignUpEmailIdValid = true;
                    }
                }
            }
            return isSignUpEmailIdValid;
        }

        /// <summary>
        /// This command should be executed to check whether domain available or not
        /// </summary>
        private void ExecuteSignUpCommand()
        {
            // The check runs on a thread-pool thread, so the UI stays responsive. The properties
            // below are set from that thread.
            Task.Run(() =>
                {
                    try
                    {
                        // Busy is raised before the controller call. On success this method does
                        // not clear it; only the catch block below does.
                        IsViewBusy = true;
                        _signupController.CheckDomainAvailability(this, SignupEmailId);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile(ex.Message);
                        // On failure the busy flag is cleared, re-enabling the domain commands,
                        // and the exception message is exposed through ErrorText for the view.
                        IsViewBusy = false;
                        IsError = true;
                        ErrorText = ex.Message;
                    }
                });
        }

        /// <summary>
        /// Window closing command
        /// </summary>
        public ICommand WindowClosing
        {
            get
            {
                // Each read of this property builds a new RelayCommand. The CancelEventArgs is
                // never touched, so this handler never cancels the close.
                return new RelayCommand<CancelEventArgs>(
                    (e) =>
                    {
                        _signupController.ModuleExit(this);
                    },
                    (e) =>
                    {
                        // Always executable, so the controller is notified on every window closing
                        // event.
                        return true;
                    }
               );
            }
        }

        #endregion Commands

        #region Helper functions

        /// <summary>
        /// Set default signup url
        /// </summary>
        private void SetDefaultSignupUrl()
        {
            // Each flag is true only if the stored URL equals its string exactly. If the stored
            // value matches none, all three end up false.
            IsProdDomain = (Constants.SIGNUP_URL_Selected == "https://prod.signup.example") ? true : false;
            IsTestDomain = (Constants.SIGNUP_URL_Selected == "https://test.signup.example") ? true : false;
            IsStagingDomain = (Constants.SIGNUP_URL_Selected == "https://staging.signup.example") ? true : false;
            // Applies the restored flags at once. With all flags false, the controller's current
            // SignupUrl is kept and written back to the shared setting.
            ExecuteApplyDomainSwitchCommand();
        }
        #endregion Helper functions

        public override void Cleanup()
        {
            // Resets go through the setters, so each field that changes raises its notification
            // and the bound view reflects the cleared state.
            DomainSwitchPanelVisible = false;
            IsViewBusy = false;
            IsTestDomain = false;
            IsStagingDomain = false;
            IsProdDomain = false;
            IsError = false;

            // With the commands nulled, bound controls lose them; after cleanup the view model can
            // no longer start a sign-up or switch domains.
            SignUpCommand = null;
            ShowDomainSwitchCommand = null;
            ApplyDomainSwitchCommand = null;

            SignupEmailId = "";
            WindowTitle = "";
            ErrorText = "";
            // Called last, so the base ViewModelBase cleanup runs after this class has reset its
            // own state.
            base.Cleanup();
        }
    }
}
