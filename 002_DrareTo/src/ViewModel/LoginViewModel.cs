/*
 * Holds the state of the wizard's last window. It takes the signup email and domain URL from the
 * SignupController once, in the constructor, and gets the password from the view. LoginCommand can
 * run only when a password is set and no hand-off is running. Running it passes this whole view
 * model to SignupController.UpdateDataToMainWindowLogin and then sets CloseTrigger, which runs
 * Cleanup and lets the window close. The WindowClosing command passes this view model to
 * SignupController.ModuleExit. Every setter returns early on an equal value, so PropertyChanged is
 * raised only on a real change.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using FenroDorCommons.Model.SignUp.CreateAccount;
using SeldaTra;

#endregion

namespace DrareTo.ViewModel
{
    /// <summary>
    /// Last window of the wizard: the domain is created, and the password typed here goes with the
    /// email and the domain to the main login.
    /// </summary>
    public class LoginViewModel : ViewModelBase, IUserWindow
    {
        /// <summary>
        /// Set once in the constructor and read by both commands; every path here assumes it is not
        /// null.
        /// </summary>
        private SignupController _signupController;

        /// <summary>
        /// True only while ExecuteLoginCommand runs; CanExecuteLoginCommand reads it so the command
        /// is disabled during the hand-off.
        /// </summary>
        private bool _isViewBusy;
        private string _signupEmailId;
        private string _windowTitle;
        private bool _closeTrigger;
        private string _domainUrl;
        private string _password;

        public bool IsViewBusy
        {
            get { return _isViewBusy; }
            set
            {
                if (_isViewBusy == value)
                    return;
                _isViewBusy = value;
                RaisePropertyChanged("IsViewBusy");
            }
        }

        public string SignupEmailId
        {
            get { return _signupEmailId; }
            set
            {
                if (_signupEmailId == value)
                    return;
                _signupEmailId = value;
                RaisePropertyChanged("SignupEmailId");
            }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            private set
            {
                if (_windowTitle == value)
                    return;
                _windowTitle = value;
                RaisePropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// A true value runs Cleanup before PropertyChanged is raised, so listeners that close the
        /// window see LoginCommand already null; setting it back to false raises the event without
        /// any cleanup.
        /// </summary>
        public bool CloseTrigger
        {
            get { return _closeTrigger; }
            set
            {
                if (_closeTrigger == value)
                    return;

                _closeTrigger = value;
                if (_closeTrigger)
                    Cleanup();

                RaisePropertyChanged("CloseTrigger");
            }
        }

        public string DomainUrl
        {
            get { return _domainUrl; }
            set
            {
                if (_domainUrl == value)
                    return;
                _domainUrl = value;
                RaisePropertyChanged("DomainUrl");
            }
        }

        /// <summary>
        /// The view writes this on each keystroke, and CanExecuteLoginCommand reads it to enable or
        /// disable the login.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value)
                    return;
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// Initializes a new instance of the LoginViewModel class.
        /// </summary>
        public LoginViewModel(SignupController signupController, RootObject signUpResponse)
        {
            // Any exception here is only written to the log file, so the window can still open
            // with empty fields or with no LoginCommand.
            try
            {
                _signupController = signupController;
                SignupEmailId = _signupController.SignupEmailId;
                DomainUrl = _signupController.SignupDomainUrl;

                LoginCommand = new RelayCommand(ExecuteLoginCommand, CanExecuteLoginCommand);
                // SignUpWindowTitle is used as a format string, and the literal fills its first
                // placeholder.
                WindowTitle = string.Format(SignupController.SignUpWindowTitle, "FenroDor for Windows");

                GoogleAnalyticsLogger.LogScreen(GetType().Name);
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile(objException.Message);
            }
        }

        private ICommand _loginCommand;

        public ICommand LoginCommand
        {
            get { return _loginCommand; }
            set
            {
                if (_loginCommand == value)
                {
                    return;
                }

                _loginCommand = value;
                RaisePropertyChanged("LoginCommand");
            }
        }

        /// <summary>
        /// Example: Password null or "" gives false, and so does IsViewBusy true; "x" with the view
        /// idle gives true.
        /// </summary>
        private bool CanExecuteLoginCommand()
        {
            return !IsViewBusy && !string.IsNullOrEmpty(Password);
        }

        /// <summary>
        /// The data is handed over before CloseTrigger is set, so Cleanup runs only after the
        /// controller has read this view model; if the hand-off throws, CloseTrigger stays false
        /// and the window stays open.
        /// </summary>
        private void ExecuteLoginCommand()
        {
            try
            {
                IsViewBusy = true;
                _signupController.UpdateDataToMainWindowLogin(this);
                CloseTrigger = true;
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile(objException.Message);
            }
            // Reset on success and on failure, so a failed attempt leaves the command usable
            // again.
            IsViewBusy = false;
        }

        public ICommand WindowClosing
        {
            get
            {
                // Each read builds a new command. It always executes, ignores the CancelEventArgs
                // and never cancels the close.
                return new RelayCommand<CancelEventArgs>(ex => _signupController.ModuleExit(this),
                    ex => true);
            }
        }

        /// <summary>
        /// The password stays, because closing the window still hands it to the main login.
        /// </summary>
        public override void Cleanup()
        {
            // Setting this to null raises PropertyChanged, so a bound button loses its command.
            LoginCommand = null;

            IsViewBusy = false;
            WindowTitle = "";

            base.Cleanup();
        }
    }
}
