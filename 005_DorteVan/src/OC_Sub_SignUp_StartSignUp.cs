/*
 * Runs the sign-up flow for an email address as a chain of background calls and UI-thread
 * callbacks. StartSignUp blocks the UI and starts the availability check on a thread-pool thread
 * through asynchronous delegate invocation. Each background step asks the connector for JSON,
 * turns it into a DataSet and passes it to a RetriveData method. That method runs on the main
 * frame's dispatcher and reads row 0 of the ms_response table. From there the flow branches to
 * existing-user, join, admin-request or customize screens, or starts account creation, which
 * follows the same background-then-dispatcher pattern. The emailId, domainURL and domainName
 * values are shared across these threads.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;

namespace DorteVan
{
    public class OC_Sub_SignUp_StartSignUp
    {
        /// <summary>
        /// Owner object that supplies the network check, UI blocking and the screens shown by this
        /// flow.
        /// </summary>
        private OC_SignUp oC_SignUp;

        /// <summary>
        /// Signature CreateAccount uses to run StartCreatingAccount asynchronously.
        /// </summary>
        public delegate void CreateDomainDelegate(string domainURL, string emailId);

        public delegate void SendRequestDelegate(string emailId);

        /// <summary>
        /// Signature used to start both the availability check and the join-admin request in the
        /// background.
        /// </summary>
        public delegate void SignUpDelegate(string emailId);

        /// <summary>
        /// Set by CheckDomainAvailability and read later by the join request, account creation and
        /// screen calls. Those steps therefore depend on StartSignUp having run first, unless a
        /// caller assigns the property directly.
        /// </summary>
        public string emailId { get; set; }

        /// <summary>
        /// Holds the last value passed to CreateAccount.
        /// </summary>
        public string domainURL { get; set; }

        /// <summary>
        /// Filled from domain_name by the availability check. When non-empty, it replaces the
        /// domain key shown after account creation.
        /// </summary>
        public string domainName = string.Empty;

        public OC_Sub_SignUp_StartSignUp(OC_SignUp oC_SignUp)
        {
            this.oC_SignUp = oC_SignUp;
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the background caller waits until the UI thread has
        /// unblocked the screen and shown the generic error.
        /// </summary>
        private void ShowErrorOnUIThread()
        {
            oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(
              new MainFrame.UpdateDelegate(delegate
              {
                  oC_SignUp.UnBlockUI();
                  oC_SignUp.GenericErrorMessage();
              }));
        }

        /// <summary>
        /// Blocks the UI before any network work; the later callbacks release it, not this method.
        /// </summary>
        public void StartSignUp(string emailId)
        {
            try
            {
                oC_SignUp.BlockUI();
                CheckDomainAvailability(emailId);
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp StartSignUp Ex_" + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs the join request in the background with the stored emailId, not with a parameter.
        /// </summary>
        public void SendRequestTo_Join_Admin()
        {
            SignUpDelegate signUpDelegate = new SignUpDelegate(StartSendRequestTo_Join_Admin);
            signUpDelegate.BeginInvoke(emailId, null, null);
        }

        /// <summary>
        /// Does nothing when Network() is false. An empty response shows the generic error;
        /// otherwise the parsed DataSet goes to the UI-thread handler.
        /// </summary>
        private void StartSendRequestTo_Join_Admin(string emailId)
        {
            if (oC_SignUp.Network())
            {
                FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(Constants.OC_DEFAULT_DOMAINURL);
                fenroDorJsonConnector.FormName = "AddAccount";
                string responseJSON = fenroDorJsonConnector.SendRequestTo_Join_Admin(emailId);
                if (responseJSON != string.Empty)
                {
                    DataSet ldtUserDetails = new DataSet();
                    ldtUserDetails = fenroDorJsonConnector.GetDataSetFromJSON(responseJSON);
                    RetriveData_AfterRequestTo_Join_Admin(ldtUserDetails);
                }
                else
                {
                    ShowErrorOnUIThread();
                }
            }
        }

        private void CheckDomainAvailability(string emailId)
        {
            try
            {
                // Stored before the background start so that later steps, which read the property
                // rather than the parameter, see this address.
                this.emailId = emailId;
                SignUpDelegate signUpDelegate = new SignUpDelegate(StartAvailabilityCheck);
                // BeginInvoke on a delegate runs the target on a thread-pool thread. This
                // asynchronous delegate pattern is available on .NET Framework only, not on .NET
                // Core.
                signUpDelegate.BeginInvoke(emailId, null, null);
            }
            catch (Exception exp)
            {
                oC_SignUp.UnBlockUI();
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp CheckDomainAvailability" + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Any exception from the request or the parsing shows the generic error on the UI thread
        /// and is logged.
        /// </summary>
        private void StartAvailabilityCheck(string emailId)
        {
            try
            {
                if (oC_SignUp.Network())
                {
                    FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(Constants.OC_DEFAULT_DOMAINURL);
                    fenroDorJsonConnector.FormName = "AddAccount";
                    string responseJSON = fenroDorJsonConnector.CheckDomainAvailability(emailId);
                    if (responseJSON != string.Empty)
                    {
                        DataSet ldtUserDetails = new DataSet();
                        ldtUserDetails = fenroDorJsonConnector.GetDataSetFromJSON(responseJSON);
                        RetriveData_DomainAvailabilityCheck(ldtUserDetails);
                    }
                    else
                    {
                        ShowErrorOnUIThread();
                    }
                }
            }
            catch (Exception exp)
            {
                ShowErrorOnUIThread();
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp StartAvailabilityCheck" + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// On the UI thread, reads domain_url, success_type and domain_key from the first
        /// ms_response row. If that table is absent, nothing is shown. A missing row or column
        /// throws, which only unblocks and logs.
        /// </summary>
        private void RetriveData_AfterRequestTo_Join_Admin(DataSet ldtUserDetails)
        {
            oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(
              new MainFrame.UpdateDelegate(delegate
              {
                  try
                  {
                      if (ldtUserDetails != null)
                      {
                          if (ldtUserDetails.Tables.Contains("ms_response"))
                          {
                              oC_SignUp.UnBlockUI();
                              DataTable dt = ldtUserDetails.Tables["ms_response"];
                              string domainURL = dt.Rows[0]["domain_url"].ToString();
                              string moderated = dt.Rows[0]["success_type"].ToString();
                              // domain_key is passed on as the domainName argument of
                              // AfterRequestTo_Join_Admin.
                              string domainKey = dt.Rows[0]["domain_key"].ToString();
                              AfterRequestTo_Join_Admin(domainURL, moderated, domainKey);
                          }
                      }
                      else
                      {
                          oC_SignUp.GenericErrorMessage();
                      }
                  }
                  catch (Exception exp)
                  {
                      oC_SignUp.UnBlockUI();
                      Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_After_DomainAvailabilityCheck" + exp.Message, LoggingLevel.Error);
                  }
              }));
        }

        /// <summary>
        /// A success_type of P, in any case, leads to the admin-approval notice. Any other value,
        /// including empty, goes to the password screen with the last flag set to true. The two
        /// screen calls take the domain URL and the domain name in different orders.
        /// </summary>
        private void AfterRequestTo_Join_Admin(string domainURL, string moderated, string domainName)
        {
            try
            {
                if (moderated.ToUpper().Equals("P"))
                {
                    oC_SignUp.ShowAfterSendRequest_AdminApprove(domainURL, domainName, emailId);
                    GoogleAnalyticsLogger.LogEvent("Account Management", "Sign up", "Success AdminApprove");
                }
                else
                {
                    oC_SignUp.ShowEnterPassword(domainName, domainURL, emailId, true);
                    GoogleAnalyticsLogger.LogEvent("Account Management", "Sign up", "Success Join");
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterDomainAvailability" + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs on the UI thread and chooses between the existing-user list and the availability
        /// branch.
        /// </summary>
        private void RetriveData_DomainAvailabilityCheck(DataSet ldtUserDetails)
        {
            oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(
              new MainFrame.UpdateDelegate(delegate
              {
                  try
                  {
                      if (ldtUserDetails != null)
                      {
                          if (ldtUserDetails.Tables.Contains("ms_response"))
                          {
                              DataTable dt = ldtUserDetails.Tables["ms_response"];
                              // Convert.ToBoolean accepts only True or False text, ignoring case.
                              // Any other text throws FormatException, which the catch turns into
                              // an unblock and a log entry, with no error message shown.
                              bool domainAvailable = Convert.ToBoolean(dt.Rows[0]["available"].ToString());
                              string moderated = dt.Rows[0]["privacy"].ToString();
                              bool public_domain = Convert.ToBoolean(dt.Rows[0]["public_domain"].ToString());
                              // Stored in the shared field so that RetriveData_DomainCreate later
                              // uses it in place of the returned domain key.
                              domainName = dt.Rows[0]["domain_name"].ToString();
                              var domainURLS = new List<string>();
                              // Existing accounts arrive either as a separate domain_urls table,
                              // with one URL per row in domain_urls_Text, or as a comma-separated
                              // domain_urls column in ms_response. Either form leads to
                              // UserAlreadyExist; without them the flow goes to
                              // AfterDomainAvailability.
                              if (ldtUserDetails.Tables.Contains("domain_urls"))
                              {
                                  DataTable multiDomainurls = ldtUserDetails.Tables["domain_urls"];
                                  if (multiDomainurls != null)
                                  {
                                      oC_SignUp.UnBlockUI();
                                      DataRow[] AllDomainURLsRow = multiDomainurls.Select();
                                      foreach (DataRow row in AllDomainURLsRow)
                                      {
                                          domainURLS.Add(row["domain_urls_Text"].ToString());
                                      }
                                      UserAlreadyExist(domainURLS, emailId, domainName);
                                  }
                                  else
                                  {
                                      AfterDomainAvailability(domainAvailable, moderated, domainName, public_domain);
                                  }
                              }
                              else if (dt.Columns.Contains("domain_urls"))
                              {
                                  oC_SignUp.UnBlockUI();
                                  // Split keeps spaces and empty parts. The text x.com, y.com
                                  // therefore gives x.com and y.com with a leading space.
                                  string[] urlList = dt.Rows[0]["domain_urls"].ToString().Split(',');
                                  foreach (string url in urlList)
                                  {
                                      domainURLS.Add(url);
                                  }
                                  UserAlreadyExist(domainURLS, emailId, domainName);
                              }
                              else
                              {
                                  AfterDomainAvailability(domainAvailable, moderated, domainName, public_domain);
                              }
                          }
                          else
                          {
                              oC_SignUp.UnBlockUI();
                              oC_SignUp.GenericErrorMessage();
                          }
                      }
                      else
                      {
                          oC_SignUp.UnBlockUI();
                          oC_SignUp.GenericErrorMessage();
                      }
                  }
                  catch (Exception exp)
                  {
                      oC_SignUp.UnBlockUI();
                      Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_After_DomainAvailabilityCheck" + exp.Message, LoggingLevel.Error);
                  }
              }));
        }

        /// <summary>
        /// Shows the existing domains for this email and logs an analytics event; an exception only
        /// unblocks and logs.
        /// </summary>
        private void UserAlreadyExist(List<string> domainURLS, string emailId, string domainName)
        {
            try
            {
                oC_SignUp.ShowUserAlreadyExist(domainURLS, emailId, domainName);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Signup Events", "UserAlreadyExist");
            }
            catch (Exception exp)
            {
                oC_SignUp.UnBlockUI();
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp UserAlreadyExist" + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// public_domain is checked first and overrides availability: the domain name and email go
        /// to the owner, and the customize button is simulated. An available domain goes on to
        /// account creation with the UI still blocked. Otherwise privacy M, A or D picks the admin,
        /// join or customize request screen, and any other value shows nothing after unblocking.
        /// </summary>
        private void AfterDomainAvailability(bool domainAvailable, string moderated, string domainName, bool public_domain)
        {
            try
            {
                if (public_domain)
                {
                    oC_SignUp.UnBlockUI();
                    oC_SignUp.domainKey = domainName;
                    oC_SignUp.emailID = emailId;
                    oC_SignUp.btnCustomize_Click(null, null);
                }
                else
                {
                    if (domainAvailable)
                    {
                        // move to creating account...
                        CreateAccount(domainName);
                    }
                    else
                    {
                        // show request screens
                        oC_SignUp.UnBlockUI();
                        if (moderated.ToString().ToUpper() == "M")
                        {
                            ShowAdminRequest(domainName);
                        }
                        else if (moderated.ToString().ToUpper() == "A")
                        {
                            ShowJoinMeRequest(domainName);
                        }
                        else if (moderated.ToString().ToUpper() == "D")
                        {
                            ShowJoinMeCustomizeRequest(domainName);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterDomainAvailability" + exp.Message, LoggingLevel.Error);
            }
        }

        private void ShowDomainAvailable(string domainName)
        {
            try
            {
                oC_SignUp.ShowDomainAvailable(domainName);
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp ShowDomainAvailable" + exp.Message, LoggingLevel.Error);
            }
        }

        private void ShowJoinMeRequest(string domainName)
        {
            try
            {
                oC_SignUp.ShowomainAlreadyExist_AnyJoin(domainName);
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp ShowJoinMeRequest" + exp.Message, LoggingLevel.Error);
            }
        }

        private void ShowAdminRequest(string domainName)
        {
            try
            {
                oC_SignUp.ShowomainAlreadyExist_AdminApprove(domainName);
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp ShowAdminRequest" + exp.Message, LoggingLevel.Error);
            }
        }

        private void ShowJoinMeCustomizeRequest(string domainName)
        {
            try
            {
                oC_SignUp.ShowomainAlreadyExist_CustomizeRequest(domainName);
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp ShowAdminRequest" + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Called from AfterDomainAvailability with the domain name from the availability check.
        /// The value is stored, then sent with the current emailId to StartCreatingAccount on a
        /// background thread.
        /// </summary>
        public void CreateAccount(string domainURL)
        {
            try
            {
                this.domainURL = domainURL;
                CreateDomainDelegate createDomainDelegate = new CreateDomainDelegate(StartCreatingAccount);
                createDomainDelegate.BeginInvoke(domainURL, emailId, null, null);
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp CreateAccount" + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Asks the connector to create the domain. An empty response or any exception shows the
        /// generic error on the UI thread.
        /// </summary>
        private void StartCreatingAccount(string domainURL, string emailId)
        {
            try
            {
                if (oC_SignUp.Network())
                {
                    FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(Constants.OC_DEFAULT_DOMAINURL);
                    fenroDorJsonConnector.FormName = "AddAccount";
                    string responseJSON = fenroDorJsonConnector.CreateDomain(emailId, domainURL);
                    if (responseJSON != string.Empty)
                    {
                        DataSet ldtUserDetails = new DataSet();
                        ldtUserDetails = fenroDorJsonConnector.GetDataSetFromJSON(responseJSON);
                        RetriveData_DomainCreate(ldtUserDetails, emailId);
                    }
                    else
                    {
                        ShowErrorOnUIThread();
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp StartCreatingAccount" + exp.Message, LoggingLevel.Error);
                ShowErrorOnUIThread();
            }
        }

        /// <summary>
        /// Runs on the UI thread and unblocks once ms_response is present. It routes by exact,
        /// case-sensitive success_type: DOMAIN_CREATED opens the password screen, and
        /// DOMAIN_ALREADY_EXISTING or USER_ALREADY_PRESENT opens the customize screen with
        /// suggestions. Any other value shows nothing further.
        /// </summary>
        private void RetriveData_DomainCreate(DataSet ldtUserDetails, string emailId)
        {
            try
            {
                oC_SignUp.oC_UC_Login.uC_LoginScreen.MainFrameControl.Dispatcher.Invoke(
           new MainFrame.UpdateDelegate(delegate
           {
               try
               {
                   if (ldtUserDetails != null)
                   {
                       if (ldtUserDetails.Tables.Contains("ms_response"))
                       {
                           oC_SignUp.UnBlockUI();
                           DataTable dt = ldtUserDetails.Tables["ms_response"];
                           string success_type = dt.Rows[0]["success_type"].ToString();
                           string domain_key = dt.Rows[0]["domain_key"].ToString();
                           // Keeps the part after the last hyphen, so acme-team-42 becomes 42.
                           // Split always returns at least one element, so a key without hyphens
                           // stays whole.
                           var spltDomain = domain_key.Split('-');
                           if (spltDomain.Length > 0)
                           {
                               domain_key = spltDomain[spltDomain.Length - 1];
                           }
                           // A domain name saved by an earlier availability check replaces the key
                           // derived above.
                           if (domainName != string.Empty)
                           {
                               domain_key = domainName;
                           }
                           string domain_url = dt.Rows[0]["domain_url"].ToString();
                           // If the message column is missing, this lookup throws, and the catch
                           // shows the generic error and unblocks.
                           string message = dt.Rows[0]["message"].ToString();
                           if (success_type.Equals("DOMAIN_CREATED"))
                           {
                               AfterDomainCreate(success_type, domain_key, domain_url, emailId);
                           }
                           else if (success_type.Equals("DOMAIN_ALREADY_EXISTING") || success_type.Equals("USER_ALREADY_PRESENT"))
                           {
                               // domain_suggestions is read only in this branch, so its column
                               // matters only for these two results.
                               string domain_suggestions = dt.Rows[0]["domain_suggestions"].ToString();
                               AfterDomainAlreadyExits(domain_key, domain_suggestions, domain_url);
                           }
                       }
                   }
                   else
                   {
                       oC_SignUp.GenericErrorMessage();
                   }
               }
               catch (Exception exp)
               {
                   oC_SignUp.GenericErrorMessage();
                   oC_SignUp.UnBlockUI();
                   Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_DomainCreate" + exp.Message, LoggingLevel.Error);
               }
           }));
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp RetriveData_DomainCreate" + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Passes true as the last argument to the customize screen and logs an analytics event.
        /// </summary>
        private void AfterDomainAlreadyExits(string domain_key, string domain_suggestions, string domain_url)
        {
            try
            {
                oC_SignUp.ShowCustomizeDomainAlreadyExits(domain_key, domain_suggestions, domain_url, true);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Signup Events", "DomainAlreadyExits");
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterDomainAlreadyExits" + exp.Message, LoggingLevel.Error);
            }
        }

        private void AfterUserAlreadyExist(string emailId, string message)
        {
            try
            {
                oC_SignUp.ShowLoginUserAlreadyExist(emailId, message);
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterUserAlreadyExist" + exp.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Opens the password screen with false as the last flag, unlike the join path in
        /// AfterRequestTo_Join_Admin, which passes true.
        /// </summary>
        private void AfterDomainCreate(string success_type, string domain_key, string domain_url, string emailId)
        {
            try
            {
                oC_SignUp.ShowEnterPassword(domain_key, domain_url, emailId, false);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Sign up", "Success");
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("OC_Sub_SignUp_StartSignUp AfterDomainCreate" + exp.Message, LoggingLevel.Error);
            }
        }
    }
}
