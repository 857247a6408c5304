/*
 * Hosts a login panel and a sign-up panel, shows one at a time, and records which is showing in
 * MODE. Callers go through this control, and it forwards their requests to the login panel. Both
 * panels receive a back-reference so they can call back into it. After a domain is created, it
 * logs in and then returns to the login view or refocuses sign-up, depending on the result.
 * Exceptions in the view-switching methods are written to the log file and not rethrown.
 */
using SeldaTra;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for OC_UC_Login.xaml
    /// </summary>
    public partial class OC_UC_Login : UserControl
    {
        public UC_LoginScreen uC_LoginScreen;
        private enum WindowsMode {SignUp, Login};
        private WindowsMode MODE;
        /// <summary>
        /// Setting the panel back-references before ShowLogin makes login the default view. The
        /// remembered-credentials check waits for Loaded.
        /// </summary>
        public OC_UC_Login( UC_LoginScreen uC_LoginScreen)
        {
            InitializeComponent();
            this.uC_LoginScreen = uC_LoginScreen;
            oCLogin.oC_UC_Login = this;
            oCSignUp.oC_UC_Login = this;
            this.Loaded += OC_UC_Login_Loaded;
            ShowLogin();
        }

        void OC_UC_Login_Loaded(object sender, RoutedEventArgs e)
        {
            CheckRememberMe();
        }


        /// <summary>
        /// Chooses by the saved RemenberLoginData flag whether the login panel refills stored data
        /// or clears it.
        /// </summary>
        private void CheckRememberMe()
        {
            if (DocUserConfig.document.RemenberLoginData)
            {
                if (oCLogin != null)
                  oCLogin.FillData();
            }
            else
            {
                if (oCLogin != null)
                oCLogin.ClearData();
            }
        }

        

        /// <summary>
        /// Points the login panel at the current site's URL, then runs its click handler directly
        /// with null arguments to start a login without user input.
        /// </summary>
        public void AfterPasswordChangeLogin() 
        {
            if (oCLogin != null)
                {
                    oCLogin.strdomainURL = uC_LoginScreen.MainFrameControl.CurrentSite.URL;
                    oCLogin.btnLogin_Click(null, null);
                }
        }

        public void SetNewPassword(string password)
        {
         if (oCLogin != null)
             {
                oCLogin.SetNewPassword(password);
             }
        }
        public void ClearLoginData()
        {
            if (oCLogin != null)
            {
                oCLogin.ClearData();
            }
        }

        /// <summary>
        /// Does not switch to the sign-up panel. Instead it shows or activates the shared tour
        /// window and minimizes the main window. It does nothing if any of the three references it
        /// needs is null.
        /// </summary>
        public void ShowSignUp()
        {
            if (uC_LoginScreen != null && uC_LoginScreen.MainFrameControl != null && uC_LoginScreen.MainFrameControl.mainApplicationWindowObject !=null)
            {
                OC_TakeATour oC_TakeATour = OC_TakeATour.Instance;
                oC_TakeATour.MainControl = uC_LoginScreen.MainFrameControl.mainApplicationWindowObject;
                if (oC_TakeATour.Visibility != Visibility.Visible)
                    oC_TakeATour.Show();
                else
                    oC_TakeATour.Activate();
               uC_LoginScreen.MainFrameControl.mainApplicationWindowObject.WindowState= System.Windows.WindowState.Minimized;
            }
        }
        /// <summary>
        /// With exactly one URL only the email is filled in. With two or more, the list and the
        /// selected domain are passed as well. A null list throws, and the exception is logged.
        /// </summary>
        public void ShowLogin(string emailID, System.Collections.Generic.List<string> AlldomainURLS, string selectedDomain)
        {
            try
            {
                if (AlldomainURLS.Count == 1)
                {
                    oCLogin.FillData(emailID);
                }
                else
                {
                    oCLogin.FillData(emailID, AlldomainURLS, selectedDomain);
                    
                }
                ShowLogin();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ShowLogin" + ex.Message);
            }
        }
        /// <summary>
        /// Puts the given email in the login box and clears the password box before showing the
        /// login panel.
        /// </summary>
        public void ShowLogin(string emailId)
        {
            try
            {
                oCLogin.txtboxEmailId.Text = emailId;
                oCLogin.txtboxPassword.Password = "";
                oCLogin.Visibility = Visibility.Visible;
                oCSignUp.Visibility = Visibility.Hidden;
                MODE = WindowsMode.Login;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ShowLogin" + ex.Message);
            }
        }
        public void ShowLogin()
        {
            try
            {
                oCLogin.Visibility = Visibility.Visible;
                oCSignUp.Visibility = Visibility.Hidden;
              
                MODE = WindowsMode.Login;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ShowLogin" + ex.Message);
            }
        }

        public void ShowSignUpWithEmail(string emailId)
        {
            try
            {
                oCSignUp.MainSignUp(emailId);
                oCLogin.Visibility =  Visibility.Hidden;
                oCSignUp.Visibility = Visibility.Visible;

                MODE = WindowsMode.SignUp;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login ShowSignUpWithEmail" + ex.Message);
            }
        }
        /// <summary>
        /// The handler is attached after the login call starts, and each call attaches it again.
        /// </summary>
        public void LoginAfterDomianCreate(string emailID, string password, string url)
        {
            try
            {
                oCLogin.Login_WithDomainURL(url, emailID, password);
                oCLogin.LoginEvent += oCLogin_LoginEvent;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login LoginAfterDomianCreate" + ex.Message);
            }
        }

        /// <summary>
        /// Sign-up input is unblocked whatever the result. Success shows the login panel, and
        /// failure returns focus to a sign-up text box.
        /// </summary>
        void oCLogin_LoginEvent(bool result, string responce)
        {
            try
            {
                oCSignUp.UnBlockUI();
                if (result)
                {
                    ShowLogin();
                }
                else
                   oCSignUp.SetTxtBoxFocus();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OC_Login LoginAfterDomianCreate" + ex.Message);
            }

        }
    }
}
