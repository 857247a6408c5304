/*
 * Runs a password change for the current site and shows the result in a shared change-password
 * window. ChangePassword sends the current and new passwords through a JSON connector and turns
 * the reply into an error or success message. It then posts both messages to the UI thread through
 * the main frame's dispatcher. UpdateChangePasswordFlowUI uses them to update the window kept in
 * the static MainFrame.ChangePasswordWindowObj. On success it may log out, or log back in with the
 * new password. ChangePasswordFlowUI creates that window only when none exists, and its Closed
 * handler clears the reference so a later call builds a new one.
 */
using DorteVan;
using SeldaTra;
using System;
using System.Data;
using System.Windows;
using System.Windows.Threading;

namespace DorteVan
{
    public class MainFrame_ChangePswd
    {
        /// <summary>
        /// Supplies the site URL, dispatcher, message grid and login control; when null, both
        /// ChangePassword and ChangePasswordFlowUI do nothing.
        /// </summary>
        private MainFrame mainFrame;
        #region Constructor
        public MainFrame_ChangePswd(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
        }
        #endregion

        /// <summary>
        /// Any exception, including a response with no rows, is logged and the dialog is shown a
        /// generic error message.
        /// </summary>
        internal void ChangePassword(String strNewPassword, String currentPassword)
        {
            try
            {
                if (mainFrame != null)
                {
                    FenroDorJsonConnector conn = null;

                    conn = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);  
                    String strSuccessMessage=string.Empty, strErrorMessage = string.Empty;
                    String response = conn.changePassword(currentPassword, strNewPassword);
                    // An empty response skips parsing and leaves both messages empty, so the
                    // generic failure text below is used.
                    if (Convert.ToString(response) != String.Empty)
                    {
                        DataSet responseDS = conn.GetDataSetFromJSON(response);
                        if (responseDS != null)
                        {
                            // The "error" table is checked first, so a reply holding both tables
                            // counts as a failure; only the first row's "message" column is read.
                            if (responseDS.Tables.Contains("error"))
                            {
                                DataTable dt = responseDS.Tables["error"];
                                strErrorMessage = dt.Rows[0]["message"].ToString();
                                // The comparison ignores case through ToUpper, so
                                // "password_not_changed" is also replaced with the same-password
                                // explanation.
                                if (dt.Rows[0]["message"].ToString().ToUpper() == "PASSWORD_NOT_CHANGED")
                                {
                                    strErrorMessage = "The current and new password cannot be the same. Please enter a different password.";
                                }
                            }
                            else if (responseDS.Tables.Contains("success"))
                            {
                                DataTable dt = responseDS.Tables["success"];
                                strSuccessMessage = dt.Rows[0]["message"].ToString();
                            }
                        }
                    }
                    // Reached with both messages empty after an empty response, a null DataSet, or
                    // a DataSet with neither an "error" nor a "success" table.
                    if (strErrorMessage == string.Empty && strSuccessMessage == string.Empty)
                    {
                        strErrorMessage = "Unable to change password. Please try again.";
                    }
                    // BeginInvoke queues the UI update on the main frame's dispatcher thread and
                    // returns without waiting; the error message goes first, matching the
                    // delegate's parameter order.
                    mainFrame.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new MainFrame_ChangePswd.UpdaterDelegate(UpdateChangePasswordFlowUI), strErrorMessage, strSuccessMessage);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_ChangePswd.cs ChangePassword= " + ex.Message, LoggingLevel.Exception);
                if (mainFrame != null)
                {
                    // Queues the same generic failure text, so the wait panel is still hidden and
                    // the submit button re-enabled after an exception.
                    mainFrame.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new MainFrame_ChangePswd.UpdaterDelegate(UpdateChangePasswordFlowUI), "Unable to change password. Please try again.", string.Empty);
                }
            }
        }
        /// <summary>
        /// Has the same two-string signature as UpdateChangePasswordFlowUI so that method can be
        /// queued through the dispatcher.
        /// </summary>
        public delegate void UpdaterDelegate(String failMessage,string successMessage);
        /// <summary>
        /// This is a ui updater function for change passsword window.Checks for erro condition and shows error message on change password window.
        /// </summary>
        /// <param name="strErrorMessage">Error message</param>
        /// <param name="strSuccessMessage">Success message</param>
        public void UpdateChangePasswordFlowUI(String strErrorMessage,string strSuccessMessage)
        {
            // Any non-empty error message means failure; otherwise the change is treated as
            // successful, even when the success message is empty too.
            if (strErrorMessage != string.Empty)
            {
                
                #region If change password is fale for any reason
                MainFrame.ChangePasswordWindowObj.IsPasswordChangeSuccess = false;
                MainFrame.ChangePasswordWindowObj.waitPanel.Visibility = Visibility.Hidden;
                MainFrame.ChangePasswordWindowObj.ShowAnimationTimer.Stop();
                MainFrame.ChangePasswordWindowObj.BtnSubmit.IsEnabled = true;
                MainFrame.ChangePasswordWindowObj.MsgWrapPanel.Visibility = Visibility.Visible;
                MainFrame.ChangePasswordWindowObj.tblkMessage.Text = strErrorMessage;
                // Returning here leaves the window open with the submit button enabled so the user
                // can try again; the closing steps at the end run only on the success path.
                return;
                #endregion
            }
            else
            {
                #region If change password is success
                MainFrame.ChangePasswordWindowObj.IsPasswordChangeSuccess = true;
                MainFrame.ChangePasswordWindowObj.waitPanel.Visibility = Visibility.Hidden;
                MainFrame.ChangePasswordWindowObj.ShowAnimationTimer.Stop();
                MainFrame.ChangePasswordWindowObj.BtnSubmit.IsEnabled = true;
                MainFrame.ChangePasswordWindowObj.MsgWrapPanel.Visibility = Visibility.Visible;
                if (0 > strSuccessMessage.Length)
                {
                    strSuccessMessage = strSuccessMessage + "\n";
                }
                string changePasswordSuccessMessage = strSuccessMessage;
                // When Constants.loggedInState is 1, a re-login hint is appended here and the main
                // frame's logout UI is updated below.
                if (Constants.loggedInState == 1)
                {
                    changePasswordSuccessMessage = changePasswordSuccessMessage + " Please login with your new password.";
                }
                MainFrame.ChangePasswordWindowObj.tblkMessage.Text = changePasswordSuccessMessage;
                mainFrame.txtMessage.Text = changePasswordSuccessMessage;
                mainFrame.gridMessage.Visibility = System.Windows.Visibility.Visible;
                // The same text also appears in the main frame's message grid, and the hide timer
                // is started so the grid is hidden again later.
                mainFrame.MessageGridHideTimer.Start();
                if (Constants.loggedInState == 1)
                {
                    mainFrame.UpdateLogoutUI(string.Empty);
                }
                #endregion
            }
            if(MainFrame.ChangePasswordWindowObj!=null)
            {
                if (MainFrame.ChangePasswordWindowObj.IsPasswordChangeSuccess == false)
                {
                    
                    //Log-out user.
                    mainFrame.UpdateLogoutUI(string.Empty);
                    MainFrame.ChangePasswordWindowObj.Close();
                }
                else if (DocUserConfig.document.RemenberLoginData == true)
                { 
                    // The new password is read from the window's password box before Close, while
                    // the window reference is still set.
                    mainFrame.saveNewPassword(MainFrame.ChangePasswordWindowObj.TxtNewPassword.Password);
                    mainFrame.loginUserControl.txtPassword.Password = MainFrame.ChangePasswordWindowObj.TxtNewPassword.Password;
                    MainFrame.ChangePasswordWindowObj.Close();
                    MainFrame.ChangePasswordWindowObj = null;
                    mainFrame.loginUserControl.btnLogin_Click(null,null);
                }
                else
                {
                    MainFrame.ChangePasswordWindowObj.Close();
                    MainFrame.ChangePasswordWindowObj = null;
                }
            }
        }
        /// <summary>
        /// This function shows the change password window.
        /// </summary>
        /// <param name="isAskedForOldPassword">Whether the current password is asked for</param>
        internal void ChangePasswordFlowUI(bool isAskedForOldPassword)
        {
            try
            {
            if (mainFrame != null)
            {
                    // Stops the login control's animation before the modal dialog opens.
                    if (mainFrame.loginUserControl.showAnimationTimer != null)
                {
                        mainFrame.loginUserControl.showAnimationTimer.Stop();
                }
                // An existing window is reused, so the Closed handler, owner and frame link are
                // set only once, when the window is created.
                if (MainFrame.ChangePasswordWindowObj == null)
                {
                    MainFrame.ChangePasswordWindowObj = new ChangePasswordWindow(isAskedForOldPassword);
                        MainFrame.ChangePasswordWindowObj.Closed += new EventHandler(ChangePasswordWindowObj_Closed);
                        MainFrame.ChangePasswordWindowObj.Owner = mainFrame.mainApplicationWindowObject;
                        MainFrame.ChangePasswordWindowObj.MainFrameControl = mainFrame;
                }
                    // ShowDialog blocks until the window closes; because the owner is set above,
                    // the dialog stays tied to the main application window.
                    MainFrame.ChangePasswordWindowObj.ShowDialog();
            }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_ChangePswd.cs ChangePasswordFlowUI= " + ex.Message, LoggingLevel.Exception);
            }
        }
        /// <summary>
        /// This event want to make null of ChangePasswordlWindow static reference so, we get unique instance again.
        /// </summary>
        void ChangePasswordWindowObj_Closed(object sender, EventArgs e)
        {
            // A closed WPF window cannot be shown again, so clearing the reference makes
            // ChangePasswordFlowUI build a fresh one on its next call.
            MainFrame.ChangePasswordWindowObj = null;
        }
    }
}
