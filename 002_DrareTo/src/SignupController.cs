/*
 * Runs the signup flow as a chain of dialogs that replace one another. Each step stores a new view
 * in the static `_currentWindow`, gives it a view model holding this controller, and posts its
 * creation to the WPF dispatcher; the view models then call back into the controller with the
 * user's choice. `CheckDomainAvailability` resolves the data service and records the email and
 * domain name, so it has to run before `Signup` or `SignupAndShowLoginViewModel`, which use that
 * service without resolving it. The flow ends by sending a `LoginDataModel` through the MvvmLight
 * default messenger. If the user closes a window before the flow moves on, `ModuleExit` sends the
 * controller itself instead.
 */
using System;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using FenroDorCommons.Interfaces;
using FenroDorCommons.Model;
using FenroDorCommons.Model.SignUp.CreateAccount;
using FenroDorCommons.Model.SignUp.DomainAvailability;
using DrareTo.ViewModel;
using DrareTo.Views;
using SeldaTra;
using MessageBox = System.Windows.MessageBox;
using Unity;
using Unity.Resolution;

namespace DrareTo
{
    /// <summary>
    /// Signup Module Controler Class Containing the domainUrl, sets the defaults to main application winow filed and closes the windows once after succefull exit
    /// </summary>
    public class SignupController : IDisposable
    {
        /// <summary>
        /// The title that appears on the window
        /// </summary>
        public const string SignUpWindowTitle = "Signup for {0}";

        private IUnityContainer _container;
        private IMangoDataService _mangoDataService;
        /// <summary>
        /// Static and shared by every controller instance. Null means no signup window is open; the
        /// Closed handler sets it back to null.
        /// </summary>
        private static Window _currentWindow;
        public string SignupUrl { get; internal set; }
        public string DomainName { get; internal set; }
        /// <summary>
        /// Joins the domain name with the suffix from `GetMainDomain`. For example, DomainName
        /// "acme" and a SignupUrl containing ".region-two.example" give "acme.region-two.example".
        /// A null DomainName leaves only the suffix.
        /// </summary>
        public string SignupDomainUrl { get { return DomainName + GetMainDomain(); } }
        public string SignupEmailId { get; internal set; }


        public SignupController(IUnityContainer container)
        {
            _container = container;
            SignupUrl = Constants.SIGNUP_URL_Selected;
        }

        public void ShowInitialSignupWindow()
        {
            if (_currentWindow == null)// this handles multiple screens on muliple click from click event on main windows and jumplist
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _currentWindow = new EmailSignUp()
                    {
                        DataContext = new EmailSignUpViewModel(this)
                    };
                    ShowWindowAsDialog();
                }));
        }

        internal void CheckDomainAvailability(ViewModelBase sender, string emailId = "")
        {
            var viewModel = sender as EmailSignUpViewModel;
            if (viewModel == null)
                return;
            viewModel.ErrorText = "";
            viewModel.IsError = false;
            if (!string.IsNullOrEmpty(emailId)) // From Assosited Domains
                SignupEmailId = emailId;
            if (_mangoDataService == null)
            {
                // Resolved once and reused by later steps. The override fills the constructor
                // parameter "pstrServerURL" with the current SignupUrl. This call sits outside the
                // try, so a resolution failure reaches the caller instead of the view's error
                // text.
                _mangoDataService = _container.Resolve<IMangoDataService>(new ParameterOverride("pstrServerURL", SignupUrl));
            }

            try
            {
                // The branches below are checked in order. A public domain wins over availability,
                // then an invalid email, then existing associated domains, then suggestions. If no
                // branch matches, the window stays open and no error is shown.
                FenroDorCommons.Model.SignUp.DomainAvailability.RootObject domainAvailabilityResponse = _mangoDataService.CheckDomainAvailability(SignupEmailId);

                if (domainAvailabilityResponse != null)
                {
                    DomainName = domainAvailabilityResponse.ms_response.domain_name;
                    if (domainAvailabilityResponse.ms_response.public_domain == true)
                    {
                        // Closing the current view model comes before the next window is posted.
                        // The new window is created later on the dispatcher, and the static field
                        // then points to it.
                        viewModel.CloseTrigger = true;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _currentWindow = new CreateNewDomain
                            {
                                DataContext = new CreateNewDomainViewModel(this, domainAvailabilityResponse)
                            };
                            ShowWindowAsDialog();
                        }));
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, "Is Domain Public:" + domainAvailabilityResponse.ms_response.public_domain);
                    }
                    else if (domainAvailabilityResponse.ms_response.available)
                    {
                        viewModel.CloseTrigger = true;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _currentWindow = new CreateMyAccount
                            {
                                DataContext = new CreateMyAccountViewModel(this, domainAvailabilityResponse)
                            };
                            ShowWindowAsDialog();
                        }));
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, "Is Domain Available:" + domainAvailabilityResponse.ms_response.available);
                    }
                    else if (!domainAvailabilityResponse.ms_response.valid)
                    {
                        viewModel.IsViewBusy = false;
                        viewModel.IsError = true;
                        viewModel.ErrorText = "Email-id is not valid";
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, "Is Emailid Invalid:" + domainAvailabilityResponse.ms_response.valid);
                    }
                    else if (domainAvailabilityResponse.ms_response.domain_urls != null && domainAvailabilityResponse.ms_response.domain_urls.Any())
                    {
                        viewModel.CloseTrigger = true;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _currentWindow = new AssociatedDomains
                            {
                                DataContext = new AssociatedDomainsViewModel(this, domainAvailabilityResponse)
                            };
                            ShowWindowAsDialog();
                        }));
                        // Logs the number of associated domains as the event value rather than as
                        // part of the label.
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, "Emailid associated with domains count", domainAvailabilityResponse.ms_response.domain_urls.Count);
                    }
                    else if (!string.IsNullOrEmpty(domainAvailabilityResponse.ms_response.domain_suggestions))
                    {
                        viewModel.CloseTrigger = true;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _currentWindow = new CreateNewDomain
                            {
                                DataContext = new CreateNewDomainViewModel(this, domainAvailabilityResponse)
                            };
                            ShowWindowAsDialog();
                        }));
                        GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, "Domains Suggested instead of:" + domainAvailabilityResponse.ms_response.domain_urls);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service call or from reading the response becomes the
                // view's error text. Busy is cleared so the form can be submitted again.
                viewModel.ErrorText = ex.Message;
                viewModel.IsViewBusy = false;
                viewModel.IsError = true;
                Helper.WriteToLogFile("CheckDomainAvailability Ex::" + ex.Message);
            }
        }

        /// <summary>
        /// Creates a domain from the user's prefix and the current DomainName. The server's
        /// success_type picks the next window or fills the form with alternatives.
        /// </summary>
        internal void Signup(CreateNewDomainViewModel viewModel)
        {
            if (viewModel == null)
                return;

            viewModel.ErrorText = "";
            viewModel.IsError = false;
            try
            {
                // The domain argument is prefix, hyphen, then DomainName: prefix "sales" with
                // DomainName "acme" gives "sales-acme".
                FenroDorCommons.Model.SignUp.CreateAccount.RootObject signUpResponse = _mangoDataService.SignUpWithEmailId(SignupEmailId, viewModel.DomainNamePreFix + "-" + DomainName);
                if (signUpResponse != null)
                {
                    switch (signUpResponse.ms_response.success_type)
                    {
                        case "DOMAIN_CREATED":
                            // Removes every occurrence of the main-domain suffix. For example,
                            // "sales-acme.region-one.example" becomes "sales-acme", so
                            // SignupDomainUrl rebuilds the full address.
                            DomainName = signUpResponse.ms_response.domain_url.Replace(GetMainDomain(), "");
                            viewModel.CloseTrigger = true;
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                _currentWindow = new Login
                                {
                                    DataContext = new LoginViewModel(this, signUpResponse)
                                };
                                ShowWindowAsDialog();
                            }));
                            break;
                        case "DOMAIN_ALREADY_EXISTING":
                        // Both codes share this handling. A non-empty message fills the form with
                        // the server's key and URL and shows them as unavailable. Suggestions are
                        // applied whether or not a message was sent.
                        case "USER_ALREADY_PRESENT":
                            {
                                if (!string.IsNullOrEmpty(signUpResponse.ms_response.message))// it means domain not available
                                {
                                    viewModel.DomainName = signUpResponse.ms_response.domain_key;
                                    viewModel.LastSubmittedDomainUrl = signUpResponse.ms_response.domain_url;
                                    // Keeps the full URL in LastSubmittedDomainUrl but removes
                                    // "prefix-" for display. With prefix "sales",
                                    // "sales-acme.region-one.example" shows as
                                    // "acme.region-one.example".
                                    viewModel.DomainUrl = signUpResponse.ms_response.domain_url.Replace(viewModel.DomainNamePreFix + "-", "");
                                    viewModel.IsDomainNotAvailable = true;
                                }
                                viewModel.SetDomainSuggestions(signUpResponse.ms_response.domain_suggestions);
                            }
                            // Any other success_type changes no window and is only logged below.
                            break;
                    }
                    GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, signUpResponse.ms_response.success_type);
                }
            }
            catch (Exception ex)
            {
                viewModel.ErrorText = ex.Message;
                viewModel.IsViewBusy = false;
                viewModel.IsError = true;
                Helper.WriteToLogFile("Signup EX_::" + ex.Message);
            }
        }

        internal void SignupAndShowLoginViewModel(CreateMyAccountViewModel viewModel)
        {
            if (viewModel == null)
                return;

            try
            {
                // An empty domain argument lets the server choose the domain for this email.
                FenroDorCommons.Model.SignUp.CreateAccount.RootObject signUpResponse = _mangoDataService.SignUpWithEmailId(SignupEmailId, "");
                if (signUpResponse != null)
                {
                    if (signUpResponse.ms_response.success_type == "DOMAIN_CREATED")
                    {
                        // Unlike `Signup`, this step takes the server's domain_key as is, without
                        // removing a suffix.
                        DomainName = signUpResponse.ms_response.domain_key;
                        viewModel.CloseTrigger = true;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _currentWindow = new Login
                            {
                                DataContext = new LoginViewModel(this, signUpResponse)
                            };
                            ShowWindowAsDialog();
                        }));
                    }
                    else
                    {
                        // Every success_type other than DOMAIN_CREATED sends the user to choose a
                        // domain, passing the create-account response instead of an availability
                        // one.
                        viewModel.CloseTrigger = true;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _currentWindow = new CreateNewDomain
                            {
                                DataContext = new CreateNewDomainViewModel(this, signUpResponse)
                            };
                            ShowWindowAsDialog();
                        }));
                    }

                    GoogleAnalyticsLogger.LogEvent("Signup", viewModel.GetType().Name, signUpResponse.ms_response.success_type);
                }
            }
            catch (Exception ex)
            {
                viewModel.ErrorText = ex.Message;
                viewModel.IsViewBusy = false;
                viewModel.IsError = true;
                Helper.WriteToLogFile("SignupAndShowLoginViewModel Ex_::" + ex.Message);
            }
        }
        /// <summary>
        /// Reopens the login window with no signup response, so the new view model starts without
        /// server data.
        /// </summary>
        internal void ShowLoginViewModel(ViewModelBase sender)
        {
            var viewModel = sender as LoginViewModel;
            if (viewModel == null)
                return;
            viewModel.CloseTrigger = true;
            viewModel.IsViewBusy = false;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _currentWindow = new Login
                {
                    DataContext = new LoginViewModel(this, null)
                };
                ShowWindowAsDialog();
            }));
        }

        internal void UpdateDataToMainWindowLogin(AssociatedDomainsViewModel viewModel)
        {
            if (viewModel == null)
                return;
            viewModel.ErrorText = "";
            viewModel.IsError = false;
            // This path closes the window, and the message carries no password.
            viewModel.CloseTrigger = true;
            viewModel.IsViewBusy = false;
            Messenger.Default.Send(new LoginDataModel()
            {
                LoginEmailId = SignupEmailId,
                DomainUrl = SignupDomainUrl
            });
        }

        internal void UpdateDataToMainWindowLogin(LoginViewModel viewModel)
        {
            if (viewModel == null)
                return;
            viewModel.IsViewBusy = false;
            // Unlike the associated-domains overload, this one adds the typed password and leaves
            // the window open.
            Messenger.Default.Send(new LoginDataModel()
            {
                LoginEmailId = SignupEmailId,
                Password = viewModel.Password,
                DomainUrl = SignupDomainUrl
            });
        }

        internal void ShowModifyNewDomain(AssociatedDomainsViewModel viewModel)
        {
            if (viewModel == null)
                return;
            viewModel.ErrorText = "";
            viewModel.IsError = false;
            viewModel.CloseTrigger = true;
            viewModel.IsViewBusy = false;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _currentWindow = new CreateNewDomain
                {
                    DataContext = new CreateNewDomainViewModel(this, viewModel.DomainAvailabilityResponse)
                };
                ShowWindowAsDialog();
            }));
        }
        internal void ShowModifyNewDomain(CreateMyAccountViewModel viewModel)
        {
            if (viewModel == null)
                return;
            viewModel.CloseTrigger = true;
            viewModel.IsViewBusy = false;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _currentWindow = new CreateNewDomain
                {
                    DataContext = new CreateNewDomainViewModel(this , viewModel._signUpResponse)
                };
                ShowWindowAsDialog();
            }));
        }

        /// <summary>
        /// Shows the main Modal window as dialog by blocking the all other windows and if any events comes to main
        /// modal window it will be fowarded
        /// </summary>
        private static void ShowWindowAsDialog()
        {
            Helper.CreateModalDialog(_currentWindow);
            // The Closed handler clears the static field, which lets `ShowInitialSignupWindow`
            // open a window again after the user closes this one.
            _currentWindow.Closed += CurrentWindowOnClosed;
            if (!_currentWindow.IsVisible)
                _currentWindow.Show();
            if (_currentWindow.WindowState == WindowState.Minimized)
                _currentWindow.WindowState = WindowState.Normal;
            _currentWindow.Activate();
            // Setting Topmost to true and then false brings the window to the front without
            // keeping it above other windows afterwards.
            _currentWindow.Topmost = true;
            _currentWindow.Topmost = false; //  to restrict previous intances opening due topmost flag set as true
            _currentWindow.Focus();
        }

        private static void CurrentWindowOnClosed(object sender, EventArgs e)
        {
            _currentWindow = null;
        }

        /// <summary>
        /// Picks the domain suffix from the first region string found in SignupUrl. It falls back
        /// to ".region-one.example" when none match, which includes the empty SignupUrl left by
        /// `Dispose`. A null SignupUrl makes `Contains` throw.
        /// </summary>
        internal string GetMainDomain()
        {
            string domain = ".region-one.example";
            if (SignupUrl.Contains(".region-one.example"))
                domain = ".region-one.example";
            else if (SignupUrl.Contains(".region-two.example"))
                domain = ".region-two.example";
            else if (SignupUrl.Contains(".region-three.example"))
                domain = ".region-three.example";
            return domain;
        }
        public void Dispose()
        {
            // The controller disposes the container it was given, so the container must not be
            // used elsewhere afterwards.
            if (_container != null)
                _container.Dispose();

            _container = null;
            // Only the static reference is dropped. An open window is not closed here.
            _currentWindow = null;
            SignupUrl ="";
            DomainName="";
            SignupEmailId="";
        }

        /// <summary>
        /// Send the submitted data to main window on success and close the window
        /// </summary>
        /// <param name="viewModel"></param>
        internal void ModuleExit(ViewModelBase viewModel)
        {

            // A login view model always sends its data, including the password, whether or not its
            // window was closed by the flow.
            if (viewModel is LoginViewModel)
            {
                var loginViewModel = viewModel as LoginViewModel;
                loginViewModel.IsViewBusy = false;
                Messenger.Default.Send(new LoginDataModel()
                {
                    LoginEmailId = SignupEmailId,
                    Password = loginViewModel.Password,
                    DomainUrl = SignupDomainUrl
                });
            }
            else if (viewModel is IUserWindow && !((viewModel as IUserWindow).CloseTrigger))
                Messenger.Default.Send(this);
        }
    }
}
