/*
 * Checks the typed account fields and saves them to the stored account configuration. It updates
 * the account found by URL, or appends a new one. For "EDITACCOUNT" the caller's preset URL is
 * used for the lookup, so the stored account is found even when the address was retyped. After a
 * successful save, AccountName, URL and UserID hold the saved values and DialogResult is set to
 * true. Closing the window clears isOpen.
 */
using System;
using System.Windows;
using SeldaTra;

namespace OfficeConnectUI
{
    /// <summary>
    /// Adds a FenroDor account ("ADDACCOUNT") or changes the stored sign-in of one
    /// ("EDITACCOUNT", when the server refused the stored one). The accounts are kept in the
    /// account configuration that the desktop client signs in with.
    /// </summary>
    public partial class AddNewSite : Window
    {
        /// <summary>Only one account dialog is open at a time.</summary>
        public static bool isOpen = false;

        public string AccountOperation = string.Empty;
        public string AccountName = string.Empty;
        public string URL = string.Empty;
        public string UserID = string.Empty;

        public AddNewSite()
        {
            InitializeComponent();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string lstrName = txtAccount.Text.Trim();
                string lstrURL = txtURL.Text.Trim().TrimEnd('/');
                string lstrUser = txtUserName.Text.Trim();
                if (lstrName == string.Empty || lstrURL == string.Empty || lstrUser == string.Empty || txtPassword.Password == string.Empty)
                {
                    txtError.Text = "Please fill in all the fields.";
                    return;
                }
                Uri lobjURL;
                if (!Uri.TryCreate(lstrURL.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0 ? lstrURL : "https://" + lstrURL, UriKind.Absolute, out lobjURL))
                {
                    txtError.Text = "Please enter a valid server URL.";
                    return;
                }

                AccountConfiguration lobjAccounts = new AccountConfiguration(false);
                // The operation name is compared after trimming and upper-casing. Without a preset
                // URL, the typed one is used for the lookup.
                string lstrExistingURL = AccountOperation.Trim().ToUpper() == "EDITACCOUNT" && URL != string.Empty ? URL : lstrURL;
                // URLs are compared case-insensitively, ignoring trailing slashes.
                AccountDocument lobjAccount = lobjAccounts.accountDocuments.Find(account => string.Equals(account.pstrURL.TrimEnd('/'), lstrExistingURL.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
                if (lobjAccount == null)
                {
                    lobjAccount = new AccountDocument();
                    // A new account is ranked after the others: with 2 stored, it gets 3.
                    lobjAccount.pintRank = lobjAccounts.accountDocuments.Count + 1;
                    lobjAccount.pblnStatus = true;
                    lobjAccounts.accountDocuments.Add(lobjAccount);
                }
                lobjAccount.pstrName = lstrName;
                lobjAccount.pstrURL = lstrURL;
                lobjAccount.pstrUserID = lstrUser;
                lobjAccount.pstrPassword = txtPassword.Password;
                // If the save fails, the error is shown and the dialog stays open.
                if (!lobjAccounts.Save())
                {
                    txtError.Text = Constants.UNEXPECTED_ERROR_MESSAGE;
                    return;
                }
                AccountName = lstrName;
                URL = lstrURL;
                UserID = lstrUser;
                // Setting DialogResult closes a window shown with ShowDialog.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddNewSite.xaml.cs - btnSave_Click " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Error, null, true);
                txtError.Text = Constants.UNEXPECTED_ERROR_MESSAGE;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs on every close, whether after a save, Cancel or the window's close box.
            isOpen = false;
        }
    }
}
