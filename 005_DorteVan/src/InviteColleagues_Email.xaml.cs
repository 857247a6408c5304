/*
 * Collects co-worker names and email addresses from rows of placeholder text boxes, validates
 * them, and sends them as one invitation request to the site's users API. Each row's state is
 * carried by its text box Foreground brush: the shared Gray brush marks untouched placeholder
 * text, the shared Red brush marks an email that failed the pattern check, and any other brush
 * marks entered text. The send button checks every row, and SendMails joins the usable addresses,
 * blocks the window and hands them to CallInvitecollService on a worker thread. The connector's
 * response event then brings control back to the dispatcher to unblock, report errors or success,
 * refresh the colleague list and close.
 */
using DorteVan.InviteColleagues;
using SeldaTra;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for InviteColleagues_Email.xaml
    /// </summary>
    public partial class InviteColleagues_Email : Window
    {
        private static InviteColleagues_Email instance = null;
        /// <summary>
        /// Supplies the current site URL, the logout and error helpers and the colleague list
        /// refresh used after a response.
        /// </summary>
        public MainFrame MainControl { get; set; }
        public InviteColleagues_Gmail inviteGmail;

        /// <summary>
        /// Holds the raw invitation response; CallInvitecollService writes it on the worker thread
        /// and the response handler overwrites it on the UI thread, and the handler's value is what
        /// IsSuccessInvitation parses.
        /// </summary>
        private String lstrInviteUserJSON = string.Empty;
        private string GoogleandOutlookInvitedContacts = string.Empty;

        public InviteColleagues_Email(MainFrame mainFrame)
        {
            InitializeComponent();
            this.MainControl = mainFrame;

            // Starts with three empty rows numbered 1 to 3; AddMore_MouseLeftButtonUp appends more
            // later.
            AddMore(3);
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        private void AddMore(Int32 count)
        {
            try
            {
                for (Int32 i = 0; i < count; i++)
                {
                    staAllEmails.Children.Add(GetChildren());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email AddMore" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Builds one row as a horizontal panel whose children are, in order, the number label, the
        /// name box and the email box; Check_Name_Email and SendMails read indexes 1 and 2, so this
        /// order must not change.
        /// </summary>
        private StackPanel GetChildren()
        {
            StackPanel stackpnlparent = new StackPanel();
            stackpnlparent.Orientation = Orientation.Horizontal;
            stackpnlparent.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            stackpnlparent.Margin = new Thickness(0, 8, 0, 8);

            TextBlock txtblkCount = new TextBlock();
            txtblkCount.Width = 15;

            // The number is taken before the row is added, so with two rows present the new row
            // shows "3." and its boxes are named txtBoxName3 and txtBoxEmail3.
            txtblkCount.Text = (staAllEmails.Children.Count + 1) + ".";
            txtblkCount.VerticalAlignment = VerticalAlignment.Center;

            stackpnlparent.Children.Add(txtblkCount);

            TextBox txtBoxName = new TextBox();
            txtBoxName.Name = "txtBoxName" + (staAllEmails.Children.Count + 1);
            txtBoxName.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF8B8B8B");
            txtBoxName.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFAFAFA");
            txtBoxName.Height = 40;
            txtBoxName.Width = 190;
            txtBoxName.FontSize = 14;
            txtBoxName.Padding = new Thickness(5);
            // Gray, set from the shared Brushes.Gray instance, is the placeholder flag; the checks
            // elsewhere compare against this exact brush object, so a brush converted from a gray
            // colour string would not count.
            txtBoxName.Foreground = Brushes.Gray;
            txtBoxName.Text = "Full Name";
            // Both boxes use the same focus handler to clear the placeholder; only the email box
            // also gets validation when it loses focus.
            txtBoxName.GotFocus += new RoutedEventHandler(txtBoxName_GotFocus);

            txtBoxName.Margin = new Thickness(5, 0, 15, 0);
            txtBoxName.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            stackpnlparent.Children.Add(txtBoxName);

            TextBox txtBoxEmail = new TextBox();
            txtBoxEmail.Name = "txtBoxEmail" + (staAllEmails.Children.Count + 1);
            txtBoxEmail.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF8B8B8B");
            txtBoxEmail.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFFAFAFA");
            txtBoxEmail.Height = 40;
            txtBoxEmail.Width = 275;
            txtBoxEmail.FontSize = 14;
            txtBoxEmail.Padding = new Thickness(5);
            txtBoxEmail.Foreground = Brushes.Gray;
            txtBoxEmail.Text = "eg. john.wright@acme.com";
            txtBoxEmail.GotFocus += new RoutedEventHandler(txtBoxName_GotFocus);
            txtBoxEmail.LostFocus += new RoutedEventHandler(txtBoxEmail_LostFocus);
            txtBoxEmail.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            stackpnlparent.Children.Add(txtBoxEmail);

            return stackpnlparent;
        }

        /// <summary>
        /// Validates only real entries: placeholder (Gray) and blank text are skipped, and such a
        /// row is treated as unused at send time.
        /// </summary>
        private void txtBoxEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtboxEmail = sender as TextBox;

            if (txtboxEmail != null)
            {
                if (txtboxEmail.Foreground != Brushes.Gray && txtboxEmail.Text.Trim().Length > 0)
                {
                    Regex regexObj = new Regex("^[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]\\.[a-zA-Z][a-zA-Z\\.]*[a-zA-Z]$");

                    if (!regexObj.IsMatch(txtboxEmail.Text))
                    {
                        // Red marks the row invalid; Check_Name_Email rejects it and SendMails
                        // skips it until the box regains focus.
                        txtboxEmail.Foreground = Brushes.Red;
                        return;
                    }
                    else
                    {
                        txtboxEmail.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF343434");
                    }
                }
            }
        }

        /// <summary>
        /// Entering a box clears placeholder text once and switches to the dark text brush, a new
        /// instance that does not equal Gray or Red; a red email box keeps its text but loses the
        /// invalid mark until it is validated again on leaving focus.
        /// </summary>
        private void txtBoxName_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtbox = sender as TextBox;

            if (txtbox != null && txtbox.Foreground == Brushes.Gray)
            {
                txtbox.Text = "";
                txtbox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF343434");
            }
            else if (txtbox != null && txtbox.Foreground == Brushes.Red)
            {
                txtbox.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF343434");
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            instance = null;
        }

        /// <summary>
        /// On Click of Google Results Link from Emails
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkViewGoolge_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Gmail contacts dialog modally with this window passed in; the reference is
            // kept in inviteGmail.
            inviteGmail = new InviteColleagues_Gmail(this);
            inviteGmail.ShowDialog();
        }

        /// <summary>
        /// On Click of Outlook Results Link from Emails
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lnkViewOutlook_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Outlook contacts dialog modally, passing this window in the same way as
            // the Gmail link.
            InviteColleagues_Outlook colleaguesGmail = new InviteColleagues_Outlook(this);
            colleaguesGmail.ShowDialog();
        }

        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Boolean validCheck = false;
                Int32 countnew = staAllEmails.Children.Count;

                // Rows are checked in order and the loop stops at the first failure, so only one
                // error message is shown per click and nothing is sent; if every row passes, even
                // when all are unused, SendMails runs.
                for (Int32 i = 0; i < countnew; i++)
                {
                    validCheck = Check_Name_Email(i);

                    if (validCheck)
                    {
                        validCheck = true;
                    }
                    else
                    {
                        validCheck = false;
                        break;
                    }
                }

                if (validCheck)
                {
                    SendMails();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email btnSendEmail_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        private void SendMails()
        {
            try
            {
                string invitedEmailL = string.Empty;
                int countB = staAllEmails.Children.Count;

                for (int i = 0; i < countB; i++)
                {
                    StackPanel stackX = (StackPanel)staAllEmails.Children[i];
                    TextBox template2 = (TextBox)stackX.Children[2];

                    if (template2.Foreground != Brushes.Red && template2.Foreground != Brushes.Gray && template2.Text.Length > 0)
                    {
                        if (invitedEmailL == string.Empty)
                            invitedEmailL = "\"" + template2.Text + "\"";
                        else
                            invitedEmailL = invitedEmailL + ",\"" + template2.Text + "\"";
                    }
                }

                // The UI stays disabled from here until OnSendFenroDorInvitationResponseResponse
                // runs UnBlockUI on the dispatcher, so the user cannot edit rows or send twice
                // while a request is in flight.
                BlockUI();
                // The delegate's BeginInvoke runs CallInvitecollService on a thread-pool thread
                // with no callback, so the UI thread stays free; results come back through the
                // connector event or the catch block in that method.
                DoWorkOneArgDelegate inviteDelegate = new DoWorkOneArgDelegate(CallInvitecollService);
                // Call this Method by passing the comma-separated, quoted Email IDs
                inviteDelegate.BeginInvoke(invitedEmailL, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InviteColleagues_Email SendMails" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Disables the whole window and swaps the send button for the progress bar; UnBlockUI
        /// reverses both and has to run on the UI thread.
        /// </summary>
        private void BlockUI()
        {
            this.IsEnabled = false;
            btnEmailInvite.Visibility = System.Windows.Visibility.Collapsed;
            ProgressBarSendInvite.Visibility = System.Windows.Visibility.Visible;
        }

        private void UnBlockUI()
        {
            this.IsEnabled = true;
            btnEmailInvite.Visibility = System.Windows.Visibility.Visible;
            ProgressBarSendInvite.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Signature used to run CallInvitecollService asynchronously from SendMails.
        /// </summary>
        private delegate void DoWorkOneArgDelegate(String EmailIDs);

        /// <summary>
        /// Parameterless signature used to start the logout off the UI thread after a
        /// suspended-domain response.
        /// </summary>
        private delegate void UpdateNotificationUIDelegate();

        /// <summary>
        /// This Method will be used to Send(Invite) EmailIDs to FenroDor
        /// </summary>
        /// <param name="EmailIDs">pass a string containing Single or Multiple quoted Email IDs separated by commas.</param>
        public void CallInvitecollService(String EmailIDs)
        {
            try
            {
                // Runs on the worker thread, so it must not touch window controls directly; the
                // handler is subscribed before the request is sent, and the handler removes the
                // subscription itself.
                FenroDorJsonConnector mangoConnector = new FenroDorJsonConnector(MainControl.CurrentSite.URL);

                mangoConnector.FormName = "AddAccount";
                lstrInviteUserJSON = string.Empty;
                mangoConnector.SendFenroDorInvitationResponseEvent += new FenroDorJsonConnector.NotifySendFenroDorInvitationResponseEvent(OnSendFenroDorInvitationResponseResponse);
                lstrInviteUserJSON = mangoConnector.sendFenroDorInvitation(MainControl.CurrentSite.URL + "/api/users.json", EmailIDs, "", false);

                //Send google analytics event.
                String category = "Invitations";
                String action = "Invitations Sent";
                // The count is the number of comma-separated parts, so the two-address example
                // from SendMails logs "Count : 2".
                String label = "Count : " + EmailIDs.Split(',').GetLength(0);
                GoogleAnalyticsLogger.LogEvent(category, action, label, null, false);
            }
            catch (Exception ex)
            {
                lstrInviteUserJSON = "#error";
                Helper.WriteToLogFile("CallInvitecollService Ex_" + ex.Message.ToString(), LoggingLevel.Error);
                // Because this method runs off the UI thread, the failure path re-enables the
                // window through the dispatcher.
                this.Dispatcher.BeginInvoke(new Action(UnBlockUI));
            }
        }

        /// <summary>
        /// Raised by the connector, possibly off the UI thread, so all of its work is queued to the
        /// dispatcher at Background priority.
        /// </summary>
        private void OnSendFenroDorInvitationResponseResponse(object sender)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UnBlockUI();

                // The sender is cast to SoldaFen; its connector is where the subscription is
                // removed, and its request data holds the response text and the strOffsetValue
                // passed on as emailIds.
                SoldaFen mr = (SoldaFen)sender;
                mr.mobjConnector.SendFenroDorInvitationResponseEvent -= new FenroDorJsonConnector.NotifySendFenroDorInvitationResponseEvent(OnSendFenroDorInvitationResponseResponse);
                lstrInviteUserJSON = mr.requestData.strResponse;

                bool blnResult;
                // DataTableCollection's string indexer yields null for a missing table, so this
                // branch runs only when the response JSON produced an error table.
                if (lstrInviteUserJSON != string.Empty && mr.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON).Tables["error"] != null)
                {
                    //check for domain suspended or user de-activated. If so, log the user out
                    Action action = null;
                    var tempDataSet = mr.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                    blnResult = MainControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                    if (blnResult)
                    {
                        // Close, logout and the error message are queued as a further dispatcher
                        // item, and the return skips the success check, the refresh and the second
                        // Close below.
                        this.Dispatcher.BeginInvoke(action ?? (action = new Action(() =>
                        {
                            Close();
                            UpdateNotificationUIDelegate updateNotificationUIDelegateObj = new UpdateNotificationUIDelegate(MainControl.footerUserControl.doLogout);
                            // doLogout is started through the delegate's BeginInvoke on a
                            // thread-pool thread, and the error text is shown over the main
                            // application window because this one is closing.
                            updateNotificationUIDelegateObj.BeginInvoke(null, null);
                            String errorMsg = MainControl.getErrorMessageString(tempDataSet);
                            ConnectorHelper.ShowMessage(errorMsg, "FenroDor for Windows", "OK", "Error", MainControl.mainApplicationWindowObject);
                        })));
                        return;
                    }
                }
                DataSet dsInviteUser = mr.mobjConnector.GetDataSetFromJSON(lstrInviteUserJSON);
                if (dsInviteUser != null && dsInviteUser.Tables.Contains("error"))
                {
                    DataTable dtPostLikes = dsInviteUser.Tables["error"];
                    // Only the first error row's message is used; a non-empty one is stored with a
                    // "#error" suffix in lstrInviteUserJSON, which IsSuccessInvitation then
                    // parses.
                    String errorMessage = dtPostLikes.Rows[0]["message"].ToString();
                    if (errorMessage != String.Empty) { lstrInviteUserJSON = errorMessage + "#error"; }
                }

                string emailIds = mr.requestData.strOffsetValue;
                IsSuccessInvitation(emailIds);

                mr.nullifySoldaFenDataObject(mr);
                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---3", LoggingLevel.Error, null, false);

                // The colleague list refresh is triggered by calling its click handler with null
                // arguments, and then this window closes whether or not the invitation succeeded.
                MainControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                Close();
            }), DispatcherPriority.Background);
        }

        // This Method will be used to check whether Invitation is Successfull or not and Accordingly Show
        // the success message
        public void IsSuccessInvitation(String emailids)
        {
            // Parses lstrInviteUserJSON rather than the emailids argument; the green check message
            // appears only when the parsed data has a success table, and it uses the message from
            // that table's first row.
            FenroDorJsonConnector mangoConnector = new FenroDorJsonConnector(MainControl.CurrentSite.URL);
            DataSet dsStatus = mangoConnector.GetDataSetFromJSON(lstrInviteUserJSON);

            if (dsStatus.Tables.Contains("success"))
            {
                String message = dsStatus.Tables["success"].Rows[0]["message"].ToString();
                ConnectorHelper.ShowMessage(message, "FenroDor for Windows", "OK", "GreenCheckMark", this);
            }
        }

        /// <summary>
        /// Shows an error and returns false when the email box is marked red, or when a real email
        /// is entered while the name is still a placeholder or blank; count is the row index into
        /// staAllEmails.
        /// </summary>
        private Boolean Check_Name_Email(Int32 count)
        {
            StackPanel stackpanel = (StackPanel)staAllEmails.Children[count];
            TextBox txtboxName = (TextBox)stackpanel.Children[1];
            TextBox txtboxEmail = (TextBox)stackpanel.Children[2];

            if (txtboxEmail.Foreground != Brushes.Red)
            {
                if (txtboxEmail.Foreground == Brushes.Gray || txtboxEmail.Text.Trim().Length == 0)
                {
                    // A row whose email is still the placeholder or blank is treated as unused and passes,
                    // whatever its name box holds.
                    return true;
                }
                else
                {
                    if (txtboxName.Foreground == Brushes.Gray || txtboxName.Text.Trim().Length == 0)
                    {
                        ConnectorHelper.ShowMessage("Please enter Co-workers Name.", "FenroDor for Windows", "OK", "Error", this);
                        return false;
                    }
                }
            }
            else
            {
                ConnectorHelper.ShowMessage("Please enter Co-workers valid Email ID.", "FenroDor for Windows", "OK", "Error", this);
                return false;
            }
            return true;
        }

        private void AddMore_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each click appends two rows, numbered on from the current count, so after the first
            // three they are 4 and 5.
            AddMore(2);
        }
    }
}
