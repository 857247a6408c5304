/*
 * Backs the window where the user chooses another sign-up domain. The constructor seeds the URL,
 * email and main domain from the SignupController. When given a sign-up response, it reads
 * availability and a comma-separated suggestion list from that response. ChangeDomainNameCommand
 * turns a chosen suggestion back into a prefix, and the DomainNamePreFix setter then matches that
 * prefix against the suggestions to set SelectedDomain. CreateNewDomainCommand is enabled only for
 * a non-empty prefix and rejects prefixes that start or end with '-' or '_'. It then calls the
 * controller's Signup with this view model on a worker thread. Setting CloseTrigger to true runs
 * Cleanup, and closing the window calls ModuleExit.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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
    public class CreateNewDomainViewModel : ViewModelBase, IUserWindow
    {
        /// <summary>
        /// Anchored pattern that accepts only ASCII letters, digits, hyphens and underscores.
        /// Because of the '*' quantifier, it also matches an empty string.
        /// </summary>
        private const string DomainNamePreFixRegexPattern = "^[a-zA-Z0-9-_]*$";
        private SignupController _signupController;

        private bool _isViewBusy;
        private string _windowTitle;
        private bool _closeTrigger;

        private string _signupEmailId;
        /// <summary>
        /// Starts equal to DomainUrl when the view model is constructed.
        /// </summary>
        private string _lastSubmittedDomainUrl;

        #region Domain Fields

        private string _domainUrl;
        private string _domainNamePreFix;
        private string _selectedDomain;
        private string _domainName;
        private string _mainDomain;
        private IList<string> _domainSuggestions;
        private bool _isDomainSuggestionsAvailable;
        private bool _isDomainNotAvailable;

        #endregion

        private bool _isError;
        private string _errorText;

        /// <summary>
        /// Neither CanExecute method in this class reads this flag. It is only raised around the
        /// Signup task.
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

        public bool CloseTrigger
        {
            get { return _closeTrigger; }
            set
            {
                if (_closeTrigger == value)
                    return;

                // As in the setters below, the value is stored first. When it is true, Cleanup
                // clears the other properties before observers are notified.
                _closeTrigger = value;
                if (_closeTrigger)
                    Cleanup();

                RaisePropertyChanged("CloseTrigger");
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

        public string LastSubmittedDomainUrl
        {
            get { return _lastSubmittedDomainUrl; }
            set
            {
                if (_lastSubmittedDomainUrl == value)
                    return;
                _lastSubmittedDomainUrl = value;
                RaisePropertyChanged("LastSubmittedDomainUrl");
            }
        }

        #region Domain Properties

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

        public string DomainNamePreFix
        {
            get { return _domainNamePreFix; }
            set
            {
                if (_domainNamePreFix == value)
                    return;
                // The selection is updated before the DomainNamePreFix notification is raised.
                _domainNamePreFix = value;

                // SelectedDomain becomes the first suggestion that, with every "-"+DomainUrl
                // removed, equals the prefix ignoring case; if none matches, it becomes null. For
                // example, with DomainUrl "acme.example.com" and suggestion
                // "acme2-acme.example.com", the prefix "ACME2" selects that suggestion, and the
                // prefix "other" clears the selection.
                if (DomainSuggestions != null)
                    SelectedDomain = DomainSuggestions.FirstOrDefault(
                        e => e.Replace("-" + DomainUrl, "").Equals(_domainNamePreFix, StringComparison.OrdinalIgnoreCase));

                RaisePropertyChanged("DomainNamePreFix");
            }
        }

        public string SelectedDomain
        {
            get { return _selectedDomain; }
            set
            {
                if (_selectedDomain == value)
                    return;
                _selectedDomain = value;
                RaisePropertyChanged("SelectedDomain");
            }
        }

        public string DomainName
        {
            get { return _domainName; }
            set
            {
                if (_domainName == value)
                    return;
                _domainName = value;
                RaisePropertyChanged("DomainName");
            }
        }

        public string MainDomain
        {
            get { return _mainDomain; }
            set
            {
                if (_mainDomain == value)
                    return;
                _mainDomain = value;
                RaisePropertyChanged("MainDomain");
            }
        }

        public IList<string> DomainSuggestions
        {
            get { return _domainSuggestions; }
            set
            {
                // For a list, object.Equals compares references, so assigning any new list
                // instance replaces the old one and raises a notification.
                if (Equals(_domainSuggestions, value))
                    return;
                _domainSuggestions = value;
                RaisePropertyChanged("DomainSuggestions");
            }
        }

        public bool IsDomainSuggestionsAvailable
        {
            get { return _isDomainSuggestionsAvailable; }
            set
            {
                if (_isDomainSuggestionsAvailable == value)
                    return;
                _isDomainSuggestionsAvailable = value;
                RaisePropertyChanged("IsDomainSuggestionsAvailable");
            }
        }

        public bool IsDomainNotAvailable
        {
            get { return _isDomainNotAvailable; }
            set
            {
                if (_isDomainNotAvailable == value)
                    return;
                _isDomainNotAvailable = value;
                RaisePropertyChanged("IsDomainNotAvailable");
            }
        }

        #endregion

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
        /// Only a RootObject response is inspected. Any other value, including null, leaves the
        /// availability flag and the suggestions at their defaults.
        /// </summary>
        public CreateNewDomainViewModel(SignupController signupController, object responseObject)
        {
            try
            {
                _signupController = signupController;
                CreateNewDomainCommand = new RelayCommand<string>(ExecuteCreateNewDomainCommand, CanExecuteCreateNewDomainCommand);
                ChangeDomainNameCommand = new RelayCommand<string>(ExecuteChangeDomainNameCommand, CanExecuteChangeDomainNameCommand);
                DomainUrl = _signupController.SignupDomainUrl;
                LastSubmittedDomainUrl = DomainUrl;
                SignupEmailId = _signupController.SignupEmailId;

                MainDomain = _signupController.GetMainDomain();
                // Removes every occurrence of MainDomain from DomainUrl. For example,
                // "acme.example.com" with MainDomain ".example.com" gives "acme". A null or empty
                // MainDomain makes Replace throw, and the catch then skips the rest of the setup.
                DomainName = DomainUrl.Replace(MainDomain, "");

                if (responseObject is RootObject)
                {
                    DomainName = DomainUrl.Replace(MainDomain, "");

                    var signUpResponse = responseObject as RootObject;
                    // ms_response is dereferenced without a null check; a null value throws, and
                    // the catch below leaves the title unset.
                    IsDomainNotAvailable = !signUpResponse.ms_response.available;

                    // This is an exact type comparison, so an instance of a type derived from
                    // MsResponse skips this block.
                    if (signUpResponse.ms_response.GetType() == typeof(MsResponse))
                    {
                        var response = signUpResponse.ms_response;
                        // A public domain always clears the not-available flag. For example,
                        // available false with public_domain true leaves IsDomainNotAvailable
                        // false.
                        if (response.public_domain)
                            IsDomainNotAvailable = false;
                    }
                    // Each suggestion gets "-"+DomainUrl appended, matching the form that the
                    // DomainNamePreFix setter strips back off.
                    SetDomainSuggestions(signUpResponse.ms_response.domain_suggestions);
                }

                WindowTitle = string.Format("Signup for {0}", "FenroDor for Windows");

                GoogleAnalyticsLogger.LogScreen(GetType().Name);
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile(objException.Message);
            }
        }

        private ICommand _changeDomainNameCommand;

        public ICommand ChangeDomainNameCommand
        {
            get { return _changeDomainNameCommand; }
            set
            {
                if (_changeDomainNameCommand == value)
                {
                    return;
                }

                _changeDomainNameCommand = value;
                RaisePropertyChanged("ChangeDomainNameCommand");
            }
        }

        /// <summary>
        /// Always enabled, whatever the argument.
        /// </summary>
        private bool CanExecuteChangeDomainNameCommand(string arg)
        {
            return true;
        }

        private void ExecuteChangeDomainNameCommand(string domainUrlText)
        {
            // For example, "acme2-acme.example.com" with MainDomain ".example.com" and DomainName
            // "acme" first becomes "acme2-acme", then "acme2". Assigning the result runs the
            // DomainNamePreFix setter, which reselects the matching suggestion. A null argument
            // throws here, since nothing catches it.
            DomainNamePreFix = domainUrlText.Replace(MainDomain, "").Replace("-" + DomainName, "");
        }

        private ICommand _createNewDomainCommand;

        public ICommand CreateNewDomainCommand
        {
            get { return _createNewDomainCommand; }
            set
            {
                if (_createNewDomainCommand == value)
                {
                    return;
                }

                _createNewDomainCommand = value;
                RaisePropertyChanged("CreateNewDomainCommand");
            }
        }

        private bool CanExecuteCreateNewDomainCommand(string arg)
        {
            // Keeps the command disabled for a null or empty prefix. When the command is invoked
            // through its CanExecute, this also keeps the validation's StartsWith calls from
            // receiving null.
            return !string.IsNullOrEmpty(DomainNamePreFix);
        }

        /// <summary>
        /// The domainName argument is not used; the controller receives this view model instead.
        /// Validation runs on the calling thread, and only a passing prefix queues the Signup task.
        /// </summary>
        private void ExecuteCreateNewDomainCommand(string domainName)
        {
            if (DomainNamePrefixValidation())
            {
                Task.Run(() =>
                {
                    try
                    {
                        // The busy flag is set inside the task, on the worker thread. It is
                        // cleared after Signup returns or its exception is logged.
                        IsViewBusy = true;
                        _signupController.Signup(this);
                    }
                    catch (Exception objException)
                    {
                        Helper.WriteToLogFile(objException.Message);
                    }
                    IsViewBusy = false;
                });
            }
        }

        /// <summary>
        /// For example, "-acme" and "acme_" fail, while "ac-me" and "acme" pass. A failure sets the
        /// error text and hides the not-available message. A pass leaves IsError and ErrorText
        /// unchanged, so an earlier error stays visible. A null prefix throws.
        /// </summary>
        private bool DomainNamePrefixValidation()
        {
            var isPassed = true;

            if (DomainNamePreFix.StartsWith("-") ||
                DomainNamePreFix.StartsWith("_") ||
                DomainNamePreFix.EndsWith("-") ||
                DomainNamePreFix.EndsWith("_"))
            {
                isPassed = false;
                IsError = true;
                ErrorText = "Domain name must start and end with alpha-numeric characters.";
                IsDomainNotAvailable = false;
            }

            return isPassed;
        }

        public ICommand WindowClosing
        {
            get
            {
                // Same behaviour as the closing command of the account window: a new command on
                // each read that never cancels the close and calls ModuleExit with this view
                // model.
                return new RelayCommand<CancelEventArgs>(ex => _signupController.ModuleExit(this),
                    ex => true);
            }
        }

        internal void SetDomainSuggestions(string domainSuggestions)
        {
            // A null input leaves both the existing list and IsDomainSuggestionsAvailable
            // untouched.
            if (domainSuggestions != null)
            {
                var newSuggestions = new List<string>();
                // Split always returns at least one element, so IsDomainSuggestionsAvailable ends
                // up true here, even for an empty string. Spaces around the commas are kept. For
                // example, "one,two" with DomainUrl "acme.example.com" yields
                // "one-acme.example.com" and "two-acme.example.com".
                var suggestions = domainSuggestions.Split(',').ToList();
                foreach (var domainSuggestion in suggestions)
                {
                    newSuggestions.Add(string.Format("{0}{1}", domainSuggestion, "-" + DomainUrl));
                }
                DomainSuggestions = newSuggestions;
                IsDomainSuggestionsAvailable = DomainSuggestions.Any();
            }
        }

        public override void Cleanup()
        {
            IsViewBusy = false;

            IsError = false;

            ChangeDomainNameCommand = null;
            CreateNewDomainCommand = null;

            WindowTitle = "";

            SignupEmailId = "";

            DomainUrl = "";
            DomainName = "";
            MainDomain = "";

            ErrorText = "";
            // Clear empties the list instance itself, so any other holder of that list also sees
            // it emptied before the property is set to null.
            if (DomainSuggestions != null)
                DomainSuggestions.Clear();
            DomainSuggestions = null;

            // DomainNamePreFix, SelectedDomain, LastSubmittedDomainUrl and both availability flags
            // are not reset by this method.
            base.Cleanup();
        }
    }
}
