/*
 * View model for the window that lists domains already associated with the signup email. The
 * constructor copies the email, domain URL and main domain from the controller and, given an
 * availability response, keeps it and fills `DomainsAlreadyAssociated`. Its two commands call the
 * controller on a thread-pool task: one sends login data to the main window, the other opens the
 * create-domain window from the stored response. Setting `CloseTrigger` to true runs `Cleanup`,
 * which resets the bound values and drops both commands. `WindowClosing` hands the view model to
 * the controller's `ModuleExit`, which reads that flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using FenroDorCommons.Interfaces;
using FenroDorCommons.Model;
using FenroDorCommons.Model.SignUp.CreateAccount;
using FenroDorCommons.Model.SignUp.DomainAvailability;
using SeldaTra;

namespace DrareTo.ViewModel
{
    public class AssociatedDomainsViewModel : ViewModelBase, IUserWindow
    {
        private SignupController _signupController;

        private bool _isViewBusy;
        private object _signUpResponse;
        private ICommand _showLoginCommand;
        private ICommand _modifyNewDomainCommand;

        /// <summary>
        /// Property HTTP Call in progress 
        /// </summary>
        public bool IsViewBusy
        {
            get { return _isViewBusy; }
            // Each setter in this class returns early on an equal value, so PropertyChanged is
            // raised only on a real change.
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

        private string _windowTitle;

        /// <summary>
        /// Main windows Title property with a prefix based on Application being used
        /// </summary>
        public string WindowTitle
        {
            get { return _windowTitle; }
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

        private bool _closeTrigger;

        /// <summary>
        /// Property Window Close - Fires the Window close event if true
        /// </summary>
        public bool CloseTrigger
        {
            get { return _closeTrigger; }
            set
            {
                if (_closeTrigger == value)
                {
                    return;
                }

                _closeTrigger = value;
                // `Cleanup` runs before CloseTrigger's own notification, so bound values are
                // already cleared when the view reacts. The flag itself stays true, so
                // `ModuleExit` sends nothing for a window the flow closed.
                if (_closeTrigger)
                    Cleanup();
                RaisePropertyChanged("CloseTrigger");
            }
        }

        private string _signupEmailId;

        /// <summary>
        /// Signup EmailId
        /// </summary>
        public string SignupEmailId
        {
            get { return _signupEmailId; }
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

        private string _domainUrl;
        public string DomainUrl
        {
            get { return _domainUrl; }
            set
            {
                if (_domainUrl == value)
                {
                    return;
                }

                _domainUrl = value;
                RaisePropertyChanged("DomainUrl");
            }
        }

        private string _domainName;
        public string DomainName
        {
            get { return _domainName; }
            set
            {
                if (_domainName == value)
                {
                    return;
                }

                _domainName = value;
                RaisePropertyChanged("DomainName");
            }
        }

        private string _mainDomain;
        public string MainDomain
        {
            get { return _mainDomain; }
            set
            {
                if (_mainDomain == value)
                {
                    return;
                }

                _mainDomain = value;
                RaisePropertyChanged("MainDomain");
            }
        }



        private IList<string> _domainsAlreadyAssociated;
        public IList<string> DomainsAlreadyAssociated
        {
            get { return _domainsAlreadyAssociated; }
            set
            {
                // Uses `object.Equals`, which for a List is a reference comparison: a different
                // list with the same items still counts as a change.
                if (Equals(_domainsAlreadyAssociated, value))
                {
                    return;
                }

                _domainsAlreadyAssociated = value;
                RaisePropertyChanged("DomainsAlreadyAssociated");
            }
        }

        private bool _isError;

        /// <summary>
        /// Error flag - the view shows the error message if true
        /// </summary>
        public bool IsError
        {
            get { return _isError; }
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

        private string _errorText;

        /// <summary>
        /// Error message shown in the view
        /// </summary>
        public string ErrorText
        {
            get { return _errorText; }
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

        /// <summary>
        /// Read by the controller's `ShowModifyNewDomain`. It stays null when the constructor gets
        /// a response of another type.
        /// </summary>
        public FenroDorCommons.Model.SignUp.DomainAvailability.RootObject DomainAvailabilityResponse { get; set; }
        /// <summary>
        /// ViewModel Constructor for the associated domains window
        /// </summary>
        public AssociatedDomainsViewModel(SignupController signupController, object responseObject)
        {
            try
            {
                _signupController = signupController;
                _signUpResponse = responseObject;
                ModifyNewDomainCommand = new RelayCommand<string>(ExecuteModifyNewDomainCommand, CanExecuteModifyNewDomainCommand);
                ShowLoginCommand = new RelayCommand<string>(ExecuteShowLoginCommand, CanExecuteShowLoginCommand);
                // DomainUrl also decides whether the modify-domain command is enabled.
                DomainUrl = _signupController.SignupDomainUrl;
                SignupEmailId = _signupController.SignupEmailId;
                MainDomain = _signupController.GetMainDomain();

                if (responseObject is FenroDorCommons.Model.SignUp.DomainAvailability.RootObject)
                {
                    DomainAvailabilityResponse = responseObject as FenroDorCommons.Model.SignUp.DomainAvailability.RootObject;
                    // Throws when the response has no ms_response; the catch logs it, leaving the
                    // title unset.
                    DomainName = DomainAvailabilityResponse.ms_response.domain_name;
                    ShowDomainOptions(DomainAvailabilityResponse);
                }

                // With the title format this gives "Signup for FenroDor for Windows".
                WindowTitle = string.Format(SignupController.SignUpWindowTitle, "FenroDor for Windows");
                GoogleAnalyticsLogger.LogScreen(GetType().Name);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the window still opens.
                Helper.WriteToLogFile(ex.Message);
            }
        }

        private void ShowDomainOptions(object signUpResponseTemp)
        {
            if (signUpResponseTemp is FenroDorCommons.Model.SignUp.DomainAvailability.RootObject)
            {
                var root = signUpResponseTemp as FenroDorCommons.Model.SignUp.DomainAvailability.RootObject;
                // Matches only the exact MsResponse type, so a derived type would skip both the
                // error and the list.
                if (root.ms_response.GetType() == typeof(FenroDorCommons.Model.SignUp.DomainAvailability.MsResponse))
                {
                    var response = root.ms_response;
                    // A public domain sets the error and returns before any domains are listed.
                    if (response.public_domain)
                    {
                        IsViewBusy = false;
                        IsError = true;
                        ErrorText = "Email-id is not valid";
                        return;
                    }
                    // An empty list leaves DomainsAlreadyAssociated null.
                    if (response.domain_urls != null && response.domain_urls.Count>0)
                    {
                        DomainsAlreadyAssociated = response.domain_urls;
                    }
                }
            }
        }


        public ICommand ShowLoginCommand
        {
            get { return _showLoginCommand; }
            set
            {
                if (_showLoginCommand == value)
                {
                    return;
                }

                _showLoginCommand = value;
                RaisePropertyChanged("ShowLoginCommand");
            }
        }
        /// <summary>
        /// Checks to see if Login button should be enabled
        /// </summary>
        /// <param name="arg"></param>
        /// <returns>true</returns>
        private bool CanExecuteShowLoginCommand(string arg)
        {
            // The login button is always enabled.
            return true;
        }
        /// <summary>
        /// Updates the maindow modsl with login data from main viewmodel
        /// </summary>
        /// <param name="domainUrlText"></param>
        private void ExecuteShowLoginCommand(string domainUrlText)
        {
            // The controller call runs off the UI thread. If it throws, the window is closed after
            // logging. On success, the controller's `UpdateDataToMainWindowLogin` sets
            // CloseTrigger itself.
            Task.Run(() =>
            {
                try
                {
                    IsViewBusy = true;
                    _signupController.UpdateDataToMainWindowLogin(this);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile(ex.Message);
                    IsViewBusy = false;
                    CloseTrigger = true;
                }
            });
        }


        public ICommand ModifyNewDomainCommand
        {
            get { return _modifyNewDomainCommand; }
            set
            {
                if (_modifyNewDomainCommand == value)
                {
                    return;
                }

                _modifyNewDomainCommand = value;
                RaisePropertyChanged("ModifyNewDomainCommand");
            }
        }
        /// <summary>
        /// Checks to see if the modify domain button should be enabled
        /// </summary>
        /// <param name="arg"></param>
        /// <returns>true if a domain url is set</returns>
        private bool CanExecuteModifyNewDomainCommand(string arg)
        {
            // Once `Cleanup` empties DomainUrl, this returns false.
            return !string.IsNullOrEmpty(DomainUrl);
        }
        /// <summary>
        /// Shows the window to create a new domain
        /// </summary>
        /// <param name="domainName"></param>
        private void ExecuteModifyNewDomainCommand(string domainName)
        {
            // The controller closes this window and posts the create-domain window on the
            // dispatcher. A throw closes this window without opening another one.
            Task.Run(() =>
            {
                try
                {
                    IsViewBusy = true;
                    _signupController.ShowModifyNewDomain(this);
                }
                catch (Exception ex)
                {
                    IsViewBusy = false;
                    CloseTrigger = true;
                    Helper.WriteToLogFile(ex.Message);
                }
            });
        }


        /// <summary>
        /// Window close event command 
        /// </summary>
        public ICommand WindowClosing
        {
            get
            {
                // A new command is built on every read. It never sets Cancel, so closing is never
                // blocked.
                return new RelayCommand<CancelEventArgs>(e =>
                {
                    _signupController.ModuleExit(this);
                },
                    e =>
                    {
                        return true;
                    });
            }
        }

        public override void Cleanup()
        {
            IsViewBusy = false;
            IsError = false;
            // Dropping the commands unbinds the buttons after the window closes.
            ShowLoginCommand = null;
            ModifyNewDomainCommand = null;
            WindowTitle = "";
            SignupEmailId = "";
            DomainUrl = "";
            DomainName = "";
            MainDomain = "";
            ErrorText = "";
            // Throws when the list is fixed-size; a null list is skipped.
            if (DomainsAlreadyAssociated != null)
                DomainsAlreadyAssociated.Clear();
            // Set to null after clearing, so a later `Cleanup` skips the clear.
            DomainsAlreadyAssociated = null;
            base.Cleanup();
        }
    }
}
