#region Using Directives

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using FenroDorCommons.Model.SignUp.DomainAvailability;
using SeldaTra;

#endregion

namespace DrareTo.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class CreateMyAccountViewModel : ViewModelBase, IUserWindow
    {
        /// <summary>
        /// Set once by the constructor, and every command and the closing handler delegate to it.
        /// Cleanup does not null it, so it stays set after the window closes.
        /// </summary>
        private SignupController _signupController;
        /// <summary>
        /// Holds the response passed to the constructor; Cleanup sets it back to null.
        /// </summary>
        public RootObject _signUpResponse;

        private bool _isViewBusy;
        private string _signupEmailId;
        private string _windowTitle;
        private bool _closeTrigger;
        private string _domainUrl;

        private bool _isError;
        private string _errorText;

        /// <summary>
        /// Read by both CanExecute methods, so while it is true both commands report that they
        /// cannot execute. The setter skips equal values, so no duplicate change notification is
        /// raised.
        /// </summary>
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
        /// Setting this to true runs Cleanup before the change notification is raised, so anything
        /// reacting to CloseTrigger already sees the cleared properties and null commands. Setting
        /// it back to false does not restore them.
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

        public bool IsError
        {
            get { return _isError; }
            set
            {
                if (_isError == value)
                    return;
                _isError = value;
                RaisePropertyChanged("IsError");
            }
        }

        public string ErrorText
        {
            get { return _errorText; }
            set
            {
                if (_errorText == value)
                    return;
                _errorText = value;
                RaisePropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// Initializes a new instance of the CreateMyAccountViewModel class.
        /// </summary>
        public CreateMyAccountViewModel(SignupController signupController, RootObject signUpResponse)
        {
            // Any exception during setup is only logged. The instance is still created, possibly
            // with null commands and no title.
            try
            {
                _signupController = signupController;
                _signUpResponse = signUpResponse;
                DomainUrl = _signupController.SignupDomainUrl;
                if (!DomainUrl.StartsWith("http"))
                    DomainUrl = string.Format("{0}{1}", "https://", DomainUrl);

                CreateMyAccountCommand = new RelayCommand(ExecuteCreateMyAccountCommand, CanExecuteCreateMyAccountCommand);
                CustomizeMyDomainUrlCommand = new RelayCommand(ExecuteCustomizeMyDomainUrlCommand, CanExecuteCustomizeMyDomainUrlCommand);
                WindowTitle = string.Format("Signup for {0}", "FenroDor for Windows");

                // Logs a screen view named after the runtime type of the view model.
                GoogleAnalyticsLogger.LogScreen(GetType().Name);
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile(objException.Message);
            }
        }

        private ICommand _createMyAccountCommand;

        public ICommand CreateMyAccountCommand
        {
            get { return _createMyAccountCommand; }
            set
            {
                if (_createMyAccountCommand == value)
                {
                    return;
                }

                _createMyAccountCommand = value;
                RaisePropertyChanged("CreateMyAccountCommand");
            }
        }

        private bool CanExecuteCreateMyAccountCommand()
        {
            return !IsViewBusy;
        }

        private void ExecuteCreateMyAccountCommand()
        {
            // The sign-up call runs on a worker thread so the window stays responsive; IsViewBusy
            // is raised on the calling thread before it starts, and the view disables both commands
            // through their CanExecute checks.
            if (IsViewBusy)
                return;
            // Set on the calling thread before the task is queued, so a second execution returns
            // early at the guard above.
            IsViewBusy = true;
            Task.Run(() =>
            {
                try
                {
                    _signupController.SignupAndShowLoginViewModel(this);
                }
                catch (Exception objException)
                {
                    Helper.WriteToLogFile(objException.Message);
                }
                // Runs after the controller call whether it returned or threw, so the commands
                // become available again. The exception itself is only logged.
                IsViewBusy = false;
            });
        }


        private ICommand _customizeMyDomainUrlCommand;

        public ICommand CustomizeMyDomainUrlCommand
        {
            get { return _customizeMyDomainUrlCommand; }
            set
            {
                if (_customizeMyDomainUrlCommand == value)
                {
                    return;
                }

                _customizeMyDomainUrlCommand = value;
                RaisePropertyChanged("CustomizeMyDomainUrlCommand");
            }
        }

        private bool CanExecuteCustomizeMyDomainUrlCommand()
        {
            return !IsViewBusy;
        }

        /// <summary>
        /// Runs synchronously on the calling thread. IsViewBusy is cleared after the controller
        /// call returns or its exception is logged.
        /// </summary>
        private void ExecuteCustomizeMyDomainUrlCommand()
        {
            try
            {
                _signupController.ShowModifyNewDomain(this);
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile(objException.Message);
            }
            IsViewBusy = false;
        }

        /// <summary>
        /// Each read builds a new RelayCommand. It ignores the CancelEventArgs, so it never cancels
        /// the close; it always executes and hands this view model to ModuleExit.
        /// </summary>
        public ICommand WindowClosing
        {
            get
            {
                return new RelayCommand<CancelEventArgs>(ex => _signupController.ModuleExit(this),
                    ex => true);
            }
        }

        /// <summary>
        /// Nulling both commands raises change notifications, so bound controls lose their
        /// commands. IsError and ErrorText are left as they were. The base Cleanup of MvvmLight's
        /// ViewModelBase unregisters the instance from its messenger.
        /// </summary>
        public override void Cleanup()
        {
            _signUpResponse = null;

            CustomizeMyDomainUrlCommand = null;
            CreateMyAccountCommand = null;

            IsViewBusy = false;
            SignupEmailId = "";
            WindowTitle = "";
            DomainUrl = "";

            base.Cleanup();
        }
    }
}
