/*
 * Switches the main window between its signed-out and signed-in states, and checks for an
 * automatic upgrade around sleep and wake. Every method works on the MainFrame given to the
 * constructor and on shared static state in Constants and DocUserConfig.document. The document's
 * LoggedInState decides at start-up whether CheckLogInState shows the login page, resumes the
 * session or forces a logout. UpdateLogoutUI runs a fixed sequence of teardown steps, and
 * UpdateSuccessfullLoginUI runs a fixed sequence of set-up steps, then queues more work onto the
 * UI dispatcher from a short-lived thread. Failed sign-ins go through UpdateLoginUI, which turns
 * an error string into one message box, while a power-mode subscription made in the constructor
 * calls CheckSilentUpgrade, which can shut the app down and launch an upgrade setup.
 */
using static DorteVan.FileUtilities;
using GalaSoft.MvvmLight.Command;
using DorteVan.HelperClasses;
using SeldaTra;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DorteVan
{
    /// <summary>
    /// Holds no state of its own beyond the window reference and the last suspend time. Several
    /// entry points wrap their work in a try/catch that logs the message and carries on, so a
    /// failing step leaves the remaining steps of that method undone without surfacing an error.
    /// </summary>
    public class UpdateUI_Login_Logout
    {
        /// <summary>
        /// The window whose controls, flags and child controls every method here reads and writes.
        /// It is set once, in the constructor, and several entry points check it for null before
        /// touching anything.
        /// </summary>
        private MainFrame mainFrame;
        /// <summary>
        /// Time recorded when the machine suspends, compared with the resume time in OnPowerChange.
        /// Until the first suspend it holds default(DateTime), so a resume seen before any suspend
        /// measures from that minimum date and always exceeds three hours.
        /// </summary>
        private DateTime suspendTime;

        public UpdateUI_Login_Logout(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
            // SystemEvents.PowerModeChanged is a static event, so the handler stays attached, and
            // this instance stays reachable, until it is removed. Each new instance adds its own
            // handler.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(OnPowerChange);
        }

        internal void CheckLogInState()
        {
            try
            {
                // When launchFormOutlook is set, nothing in this method runs and the window is
                // left as it is.
                if (mainFrame != null && !mainFrame.launchFormOutlook)
                {
                    // LoggedInState is the persisted flag. A value of 0 means signed out, and any
                    // other value is treated as signed in.
                    if (DocUserConfig.document.LoggedInState == 0)
                    {
                        //Login page
                        if (mainFrame.loginUserControl.showAnimationTimer != null)
                        {
                            mainFrame.loginUserControl.showAnimationTimer.Stop();
                        }

                        mainFrame.loginUserControl.lblProgress.Visibility = Visibility.Collapsed;
                        // With a saved site the login form is pre-filled from it. Without one, the
                        // three fields keep whatever they already held.
                        if (mainFrame.CurrentSite != null)
                        {
                            mainFrame.loginUserControl.txtLoginID.Text = mainFrame.CurrentSite.UserID;
                            mainFrame.loginUserControl.txtPassword.Password = mainFrame.CurrentSite.Password;
                            mainFrame.loginUserControl.txtDomainURL.Text = mainFrame.CurrentSite.URL;
                        }

                        // Both sign-in menus get the same caption. The footer one carries a
                        // leading space, as it does everywhere else in this class where it is set.
                        mainFrame.mainApplicationWindowObject.mnuSignOut.Header = "Sign In";
                        mainFrame.footerUserControl.mnuSignout.Header = " Sign In";
                        mainFrame.gridLoginControl.Visibility = Visibility.Visible;
                        mainFrame.setOfflineLogo();

                        // Emptying the cookie and session id leaves no session values from an
                        // earlier run in the shared Constants while the login page is showing.
                        Constants.COOKIE = string.Empty;
                        Constants.SESSION_ID = string.Empty;
                    }
                    else
                    {
                        // A non-empty secondaryPushUrl is the condition for resuming the session.
                        // CurrentSite must be non-null here, because otherwise the property access
                        // throws and the catch only logs it.
                        if (!string.IsNullOrEmpty(mainFrame.CurrentSite.secondaryPushUrl))
                        {
                            // Copies the persisted state into Constants so both copies agree
                            // before the push connection starts.
                            Constants.loggedInState = DocUserConfig.document.LoggedInState;
                            mainFrame.headertabUserControl.has_default_photo = mainFrame.CurrentSite.has_default_photo;
                            // The socket is opened with the current Constants.SESSION_ID, the
                            // user's id, name and photo, and both push URLs from the saved site.
                            mainFrame.InitializeSocketConnection(mainFrame.CurrentSite.pushURL, mainFrame.CurrentSite.UserPrimaryID, mainFrame.CurrentSite.UserName, mainFrame.CurrentSite.UserPhoto, Constants.SESSION_ID, mainFrame.CurrentSite.secondaryPushUrl);
                            mainFrame.setNotificationFilterOption(mainFrame.NotificationControl.selectedFilter, false);
                            mainFrame.UpdateSuccessfullLoginUI();
                        }
                        else
                        {
                            //#Calling logout method when app is opened after upgrade so that seesion vealues will be recreated and local values will be cleared as well.
                            Helper.WriteToLogFile("calling mnuLogout_Click() from MainFrame_Loaded----");
                            mainFrame.footerUserControl.mnuLogout_Click(null, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("UpdateUI_Login_Logout.cs CheckLogInState= " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Puts the window back on the login form after a failed sign-in and shows at most one
        /// dialog chosen from errorMessage. The string is either a bare message or TYPE‡message.
        /// The type picks the branch, and the text after the separator is what may be displayed.
        /// errorMessage must not be null, because Contains on null throws and the catch then skips
        /// the UI reset below.
        /// </summary>
        internal void UpdateLoginUI(string errorMessage)
        {
            try
            {
                if (mainFrame != null)
                {

                    // The login grid is shown and the message and dim overlays are hidden first,
                    // so the dialog below opens over the login form.
                    mainFrame.gridLoginControl.Visibility = Visibility.Visible;
                    mainFrame.gridMessage.Visibility = Visibility.Collapsed;
                    mainFrame.gridDim.Visibility = Visibility.Collapsed;
                    mainFrame.MessageGridHideTimer.Stop();

                    Helper.WriteToLogFile("UpdateLoginUI----errorMessage: " + errorMessage, LoggingLevel.Error);
                    string message = errorMessage;
                    string type = errorMessage;
                    string displayMessage = string.Empty;
                    
                    // Example: "AUTHENTICATION_ERROR‡Bad credentials" splits into type
                    // "AUTHENTICATION_ERROR" and message "Bad credentials". Without the separator,
                    // type and message both stay the whole string, so a bare "DOMAIN_SUSPENDED"
                    // still matches by type. Pieces after the second are ignored, and "X‡" gives
                    // an empty message.
                    if (errorMessage.Contains("‡"))
                    {
                        string[] errorMessageArray = Regex.Split(message, "‡");
                        type = errorMessageArray[0];
                        message = errorMessageArray[1];
                        
                    }
                    

                    // The checks run in order and only the first match shows anything.
                    // DOMAIN_SUSPENDED opens the modal suspended-account screen instead of a
                    // message box, and ACCOUNT_SUSPENDED shows the server text as it is.
                    if (type == "DOMAIN_SUSPENDED")
                    {
                        new SuspendedAccountScreen().ShowDialog();
                    }
                    else if (type == "ACCOUNT_SUSPENDED")
                    {
                        ConnectorHelper.ShowMessage(message, "Unable To Connect", "OK", "Error", mainFrame.mainApplicationWindowObject);
                    }
                    else if (type == "AUTHENTICATION_ERROR")
                    {
                        // An empty server text falls back to the standard wrong-credentials
                        // wording.
                        if (!string.IsNullOrEmpty(message))
                        {
                            displayMessage = message;
                        }
                        else
                        {
                            displayMessage = "Login failed. Please verify that the Login ID and Password have been entered correctly.";
                        }
                        
                        ConnectorHelper.ShowMessage(displayMessage, "Unable To Connect", "OK", "Error", mainFrame.mainApplicationWindowObject);
                    }
                    else if ("Login Failed. Please check the URL you have entered." == message)
                    {
                        ConnectorHelper.ShowMessage(message, "Unable To Connect", "OK", "Error", mainFrame.mainApplicationWindowObject);
                    }
                    else if (message.Contains(mainFrame.loginUserControl.txtDomainURL.Text))
                    {
                        displayMessage = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                        ConnectorHelper.ShowMessage(displayMessage, "Unable To Connect", "OK", "Error", mainFrame.mainApplicationWindowObject);
                    }
                    else if (!message.Equals("Change Password action canceled"))
                    {
                        //when there is no specific message found, then a webexception occurs, therefore changing our message accordingly
                        if (!string.IsNullOrEmpty(message) && !message.ToLower().Contains("webexception"))
                        {
                            displayMessage = message;
                        }
                        else
                        {
                            displayMessage = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                        }
                        ConnectorHelper.ShowMessage(displayMessage, "Unable To Connect", "OK", "Error", mainFrame.mainApplicationWindowObject);
                    }
                    // Whatever branch ran, the form returns to the default login method: the
                    // other-methods panel hides and gridMFW shows.
                    mainFrame.loginUserControl.gridLoginOtherMethods.Visibility = Visibility.Collapsed;
                    mainFrame.loginUserControl.gridMFW.Visibility = Visibility.Visible;
                    LoginUiChanges();
                    // The analytics event carries the raw errorMessage, with any type prefix
                    // included.
                    GoogleAnalyticsLogger.LogEvent("Account Management", "Login", "Failed - " + errorMessage);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("UpdateUI_Login_Logout.cs UpdateLoginUI= " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Returns the login form to its idle look and re-enables the invite, private-message and
        /// follower-update menus at full opacity, undoing any disabling or dimming the signed-in UI
        /// applied.
        /// </summary>
        private void LoginUiChanges()
        {
            if (mainFrame.loginUserControl.showAnimationTimer != null)
            {
                mainFrame.loginUserControl.showAnimationTimer.Stop();
            }

            mainFrame.loginUserControl.lblProgress.Visibility = Visibility.Collapsed;
            mainFrame.loginUserControl.lblLogin.Visibility = Visibility.Visible;

            mainFrame.chatAddMenuBar.mnuInviteColleagues.IsEnabled = true;
            mainFrame.chatAddMenuBar.mnuInviteColleagues.Opacity = 1;
            mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = true;
            mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 1;
            mainFrame.headertabUserControl.mnuPrivateMessage.IsEnabled = true;
            mainFrame.headertabUserControl.mnuPrivateMessage.Opacity = 1;
            mainFrame.headertabUserControl.mnuUpdateFollowers.IsEnabled = true;
            mainFrame.headertabUserControl.mnuUpdateFollowers.Opacity = 1;
            mainFrame.DisplayDomainUrlAsPerPreferanceSetting();
            // firstTimeLaunch is set back to true, the same value the finally block of
            // UpdateLogoutUI sets.
            mainFrame.firstTimeLaunch = true;
        }

        /// <summary>
        /// Tears down the signed-in session and returns the window to the login form by running
        /// eight steps in a fixed order. UpdateConstantChanges fills the login fields before
        /// LogoutClearData, which blanks them again when login data is not remembered, so the
        /// fields end empty in that case. An exception in any step is logged and skips the steps
        /// after it, but the finally block still runs.
        /// </summary>
        internal void UpdateLogoutUI(string pstrErrorMessage)
        {
            try
            {
                if (mainFrame != null)
                {
                    // Runs first, so open chat and huddle windows close and any error dialog shows
                    // before the rest of the teardown.
                    UpdateUILogout(pstrErrorMessage);
                    UpdateConstantChanges();
                    UiChanges();
                    StopPushChanel();
                    UpdateImages();
                    LogoutClearData();
                    ClearList_Tabs();
                    LogoutUiChanges();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("UpdateUI_Login_Logout.cs UpdateLogoutUI= " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                // These resets run even after a failed step. The dim overlay is hidden, and the
                // next login starts with loginRequestRetryCounter at 1.
                mainFrame.gridDim.Visibility = Visibility.Collapsed;
                mainFrame.firstTimeLaunch = true;
                FenroDorJsonConnector.loginRequestRetryCounter = 1;
                if (System.Windows.Application.Current != null)
                {
                    // callGC is queued at ApplicationIdle priority, so it runs only after
                    // higher-priority dispatcher work, such as the layout this teardown caused,
                    // has been processed.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => { mainFrame.callGC(); }));
                }
            }

            
        }

        /// <summary>
        /// Empties and releases the two contact tables and the colleague master list, leaving each
        /// reference null.
        /// </summary>
        private void ClearList_Tabs()
        {
            if (mainFrame.chatColleaguesListControl.GoogleContatctTable != null)
            {
                mainFrame.chatColleaguesListControl.GoogleContatctTable.Rows.Clear();
                mainFrame.chatColleaguesListControl.GoogleContatctTable = null;
            }
            if (mainFrame.chatColleaguesListControl.LinkedinContatctTable != null)
            {
                mainFrame.chatColleaguesListControl.LinkedinContatctTable.Rows.Clear();
                mainFrame.chatColleaguesListControl.LinkedinContatctTable = null;
            }


            // The outer check skips the dispatcher call when there is nothing to clear. The same
            // check is repeated inside the lambda because the field is read again on the
            // dispatcher thread and may have changed by then.
            if (mainFrame.chatColleaguesListControl.chatColleagueMasterList != null)
            {
                mainFrame.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (mainFrame.chatColleaguesListControl.chatColleagueMasterList != null)
                        {
                            // Changes_People_Team_Table is called while the master list still
                            // holds its rows, before they are cleared.
                            mainFrame.chatColleaguesListControl.Changes_People_Team_Table();
                            mainFrame.chatColleaguesListControl.chatColleagueMasterList.Rows.Clear();
                            mainFrame.chatColleaguesListControl.chatColleagueMasterList = null;
                        }
                    }
                    catch (Exception u)
                    {
                        // A failure while clearing is logged at Info level and does not stop the
                        // logout.
                        Helper.WriteToLogFile("UpdateLogoutUI chatColleagueMasterList.Rows.Clear::" + u.Message, LoggingLevel.Info, null, true);
                    }
                });
            }
        }

        /// <summary>
        /// Clears session data held by the window and returns presence, cursors, the user image and
        /// the logged-in state to their signed-out values.
        /// </summary>
        private void LogoutClearData()
        {
            mainFrame.adhocHuddleWindow = null;
            // When login data is not remembered, the form is blanked and CurrentSite is dropped,
            // so the login page opens empty. Otherwise the values that UpdateConstantChanges put
            // there remain.
            if (!DocUserConfig.document.RemenberLoginData)
            {
                Helper.GetAccountPublishingConfigFile(true);
                if (mainFrame.loginUserControl != null)
                {
                    mainFrame.loginUserControl.txtDomainURL.Text = "";
                    mainFrame.loginUserControl.txtLoginID.Text = "";
                    mainFrame.loginUserControl.txtLoginID.Focus();
                    mainFrame.loginUserControl.txtPassword.Password = "";
                    // CurrentSite becomes null only inside this block, that is, only when
                    // loginUserControl exists.
                    mainFrame.CurrentSite = null;
                }
            }
            Constants.AppPresence = "Offline";
            mainFrame.headertabUserControl.imgUser.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/user.png", UriKind.Absolute);
            mainFrame.Cursor = Cursors.Arrow;

            mainFrame.mainApplicationWindowObject.Cursor = Cursors.Arrow;
            // Both copies of the state go to 0. CheckLogInState reads the document copy on the
            // next start and will then show the login page.
            Constants.loggedInState = 0;
            DocUserConfig.document.LoggedInState = Constants.loggedInState;

            // MessageCount is reset only together with the collection it counts, and only when
            // that collection exists.
            if (mainFrame.MessageControlCollection != null)
            {
                mainFrame.MessageControlCollection.Clear();
                mainFrame.MessageCount = 0;
            }
        }

        /// <summary>
        /// Resets the header tabs so the updates tab looks selected, shows a one-time signed-out
        /// balloon if one was requested, closes both profile windows and clears the image cache.
        /// </summary>
        private void UpdateImages()
        {
            mainFrame.headertabUserControl.imgTabUpdate.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Feeds_Selected_Header.png", UriKind.Absolute));
            mainFrame.headertabUserControl.imgTabChat.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Colleagues_UnSelected_Header.png", UriKind.Absolute));
            mainFrame.headertabUserControl.imgTabSync.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Files_UnSelected_Header.png", UriKind.Absolute));
            mainFrame.headertabUserControl.ImgTabInbox.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/Inbox_UnSelected_Header.png", UriKind.Absolute));
            
            // The flag is cleared before the balloon shows, so a later logout shows nothing unless
            // the flag is set again.
            if (mainFrame.showSystemTrayNotification)
            {
                mainFrame.showSystemTrayNotification = false;
                
                mainFrame.mainApplicationWindowObject.MyNotifyIcon.ShowBalloonTip(mainFrame.resBundle.GetString("CommonResourceBundle", "str_dortevan"), "You are no longer signed in. Please sign in again to continue.", Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
            }

            if (mainFrame.OtherUserProfileWindow != null)
            {
                mainFrame.OtherUserProfileWindow.Close();
                mainFrame.OtherUserProfileWindow = null;
            }
            if (mainFrame.LoggedInUserProfileWindow != null)
            {
                mainFrame.LoggedInUserProfileWindow.Close();
                mainFrame.LoggedInUserProfileWindow = null;
            }

            //Cache images logout
            FenrodorImages_Cache.Clear();
            // The static last popup menu is dropped along with the cached images.
            MainFrame.lastPopupMenu = null;
        }

        /// <summary>
        /// Stops the push engine, drops its event subscriptions and releases it. The field is set
        /// to null even when it was already null. Search is disabled and the search grid reset for
        /// tab 0 as the tabs go away.
        /// </summary>
        private void StopPushChanel()
        {
            if (mainFrame.pushChannel != null)
            {
                // The engine is stopped before its events are unsubscribed.
                mainFrame.pushChannel.StopEngine(false);
                mainFrame.pushChannel.unSubscribeAllEvents();
            }
            mainFrame.footerUserControl.SearchGrid.IsEnabled = false;
            mainFrame.headertabUserControl.setSearchGridAsPerTab(0);
            mainFrame.pushChannel = null;
        }

        /// <summary>
        /// Resets idle, custom-status, feed and progress state, and turns both sign-out menus back
        /// into enabled Sign In items.
        /// </summary>
        private void UiChanges()
        {
            MainWindow.IsAlreadyUpdatedIdle = false;
            Constants.STR_CUSTOMSTATUS_TEXT = string.Empty;
            mainFrame.NotificationControl.cancelImageThumbnailJob();            
            mainFrame.gridLogOutAnimation.Visibility = Visibility.Collapsed;
            mainFrame.lblProgress.Visibility = Visibility.Collapsed;
            mainFrame.loginUserControl.lblLogin.Visibility = Visibility.Visible;
            // lastFeed_updated_at is emptied, so no feed timestamp from this session carries into
            // the next one.
            mainFrame.NotificationControl.lastFeed_updated_at = string.Empty;
            if (mainFrame.showAnimationTimer != null)
            {
                mainFrame.showAnimationTimer.Stop();
            }
            mainFrame.headertabUserControl.mnuLevelProgress.Visibility = Visibility.Visible;

            mainFrame.headertabUserControl.mnuLevelProgress.Style = (Style)mainFrame.FindResource("SimpleTopMenuItem");
            // With SpecialLogin set, the other-methods login panel is opened by calling its click
            // handler with a null sender and null args.
            if (DocUserConfig.document.SpecialLogin)
            {
                mainFrame.loginUserControl.btnLoginOtherMethods_MouseLeftButtonDown(null, null);
            }
            mainFrame.mainApplicationWindowObject.mnuSignOut.Header = "Sign In";
            mainFrame.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
            mainFrame.footerUserControl.mnuSignout.Header = " Sign In";
            mainFrame.footerUserControl.mnuSignout.IsEnabled = true;
            mainFrame.mstrBreadCrumbFolder = string.Empty;
            // NetworkRetryTimer is recomputed before the retry animation timer stops, and only
            // when that timer exists.
            if (mainFrame.showChatRetryTimeAnimationTimer != null)
            {
                mainFrame.NetworkRetryTimer = mainFrame.getNetworkTimerBasedOnLastMessageActivityTime(null);
                Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----11");
                mainFrame.showChatRetryTimeAnimationTimer.Stop();
                mainFrame.showChatRetryTimeAnimationTimer.IsEnabled = false;
            }
            mainFrame.collapseNetworkUnavailableGrid();
        }

        /// <summary>
        /// Refills the three login fields, preferring each Constants.CURRENT_* value when it is
        /// non-empty and falling back to the saved site field by field. Example: CURRENT_USERID
        /// empty and CURRENT_URL set gives the ID from CurrentSite.UserID and the URL from
        /// CURRENT_URL. With no CurrentSite nothing changes, even if the constants hold values.
        /// </summary>
        private void UpdateConstantChanges()
        {
            if (mainFrame.CurrentSite != null)
            {
                if (!string.IsNullOrEmpty(Constants.CURRENT_USERID))
                {
                    mainFrame.loginUserControl.txtLoginID.Text = Constants.CURRENT_USERID;
                }
                else {
                    mainFrame.loginUserControl.txtLoginID.Text = mainFrame.CurrentSite.UserID;
                }

                if (!string.IsNullOrEmpty(Constants.CURRENT_PASSWORD))
                {
                    mainFrame.loginUserControl.txtPassword.Password = Constants.CURRENT_PASSWORD;
                }
                else
                {
                    mainFrame.loginUserControl.txtPassword.Password = mainFrame.CurrentSite.Password;
                }

                if (!string.IsNullOrEmpty(Constants.CURRENT_URL))
                {
                    mainFrame.loginUserControl.txtDomainURL.Text = Constants.CURRENT_URL;
                }
                else {
                    mainFrame.loginUserControl.txtDomainURL.Text = mainFrame.CurrentSite.URL;
                }
            }
        }

        /// <summary>
        /// Switches the layout to the logged-out arrangement: the header and login form are
        /// visible, and every tab area, the footer, the upload bar and the notification views are
        /// collapsed. It also clears file sync data, sets the offline logo and writes 0 to both
        /// copies of the logged-in state.
        /// </summary>
        public void UpdateLogout(string pstrErrorMessage)
        {
            mainFrame.selectedTab = -1;
            Constants.loggedInState = 0;
            DocUserConfig.document.LoggedInState = Constants.loggedInState;
            mainFrame.gridHeader.Visibility = Visibility.Visible;
            mainFrame.gridLoginControl.Visibility = Visibility.Visible;
            mainFrame.gridChatTab.Visibility = Visibility.Collapsed;
            mainFrame.isInSearchMode = false;
            mainFrame.gridHeaderTabs.Visibility = Visibility.Collapsed;
            mainFrame.gridFooter.Visibility = Visibility.Collapsed;
            mainFrame.gridNotification.Visibility = Visibility.Collapsed;
            mainFrame.gridFileSync.Visibility = Visibility.Collapsed;
            mainFrame.fileSyncControl.ClearData();
            mainFrame.notificationheaderControl.Visibility = Visibility.Collapsed;
            mainFrame.NotificationControl.Visibility = Visibility.Collapsed;
            mainFrame.gridFetchWaitingAnimation.Visibility = Visibility.Collapsed;
            mainFrame.GridInboxTab.Visibility = Visibility.Collapsed;
            mainFrame.retryConnectionTimer = 0;

            Helper.WriteToLogFile("setting setOfflineLogo---UpdateLogoutUI()");
            mainFrame.setOfflineLogo();

            Constants.SERVER_ACTION_SOCKET_INTERVAL = string.Empty;
            mainFrame.griduploadStatusBar.Visibility = Visibility.Collapsed;
            mainFrame.loginUserControl.lblProgress.Visibility = Visibility.Collapsed;

            // Only the updates tab gets a white background, matching the selected updates image
            // that UpdateImages sets.
            mainFrame.headertabUserControl.gridTabUpdates.Background = Brushes.White;
            mainFrame.headertabUserControl.gridTabChat.Background = Brushes.Transparent;
            mainFrame.headertabUserControl.GridTabInbox.Background = Brushes.Transparent;
            mainFrame.headertabUserControl.gridTabSync.Background = Brushes.Transparent;
            mainFrame.selectedTab = -1;
        }

        /// <summary>
        /// Closes the chat and huddle windows, reports the logout reason and closes any push
        /// notification popup.
        /// </summary>
        public void UpdateUILogout(string pstrErrorMessage)
        {
            if (mainFrame.tabchatscreen != null)
            {
                mainFrame.tabchatscreen.Close();
                // The field is checked again after Close, so Dispose runs only if it is still set.
                if (mainFrame.tabchatscreen != null)
                {
                    mainFrame.tabchatscreen.Dispose();
                }
                mainFrame.tabchatscreen = null;

            }
            if (mainFrame.adhocHuddleWindow != null)
            {
                mainFrame.adhocHuddleWindow.Close();
            }

            // pstrErrorMessage must not be null, because the Trim call below would throw.
            // DOMAIN_SUSPENDED opens the modal suspended screen. Any other non-blank text except
            // "OK" shows the generic STR_UNEXPECTED_ERROR rather than the text itself. Blank text
            // or "OK" shows nothing.
            if (pstrErrorMessage == "DOMAIN_SUSPENDED")
            {
                new SuspendedAccountScreen().ShowDialog();
            }
            else if (pstrErrorMessage.Trim() != string.Empty && pstrErrorMessage != "OK")
            {
                ConnectorHelper.ShowMessage(Constants.STR_UNEXPECTED_ERROR, "Unable To Connect", "OK", "Error", mainFrame.mainApplicationWindowObject);
            }
            // Any open notification popup of the push channel is closed here, before
            // StopPushChanel later releases the channel.
            if (mainFrame.pushChannel != null)
            {
                mainFrame.pushChannel.closenotificatioPopup();
            }
        }

        /// <summary>
        /// Final teardown: disposes the colleague and notification controls, stops sync, re-enables
        /// compose menus, resets config, proxy and session, and starts mention cleanup on its own
        /// thread.
        /// </summary>
        private void LogoutUiChanges()
        {
            if (mainFrame.chatColleaguesListControl != null)
            {
                mainFrame.chatColleaguesListControl.Dispose();
            }
            // NotificationRequestRetryTimer is reset before the control is disposed.
            mainFrame.NotificationControl.NotificationRequestRetryTimer = 0;
            if (mainFrame.NotificationControl != null)
            {
                mainFrame.NotificationControl.Dispose();
            }


            // muteConvo is a static window, so it is closed and nulled on the type itself.
            if (MainFrame.muteConvo != null)
            {
                MainFrame.muteConvo.Close();
                MainFrame.muteConvo = null;
            }

            // Sync is stopped, its status refreshed, and the pause/resume and force-sync menus
            // disabled.
            mainFrame.StopSync(false, false, true);
            mainFrame.updateSyncStatus();
            mainFrame.setPauseResumeSyncMenuStatus(false);
            mainFrame.setForceSyncMenuStatus(false);

            FenrodorSyncedDeleteFolderList.Clear();

            // isNetworkAvailable is refreshed from the operating system, so the next login starts
            // from the current network state.
            mainFrame.isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            
            mainFrame.chatAddMenuBar.mnuInviteColleagues.IsEnabled = true;
            mainFrame.chatAddMenuBar.mnuInviteColleagues.Opacity = 1;
            mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = true;
            mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 1;
            mainFrame.headertabUserControl.mnuPrivateMessage.IsEnabled = true;
            mainFrame.headertabUserControl.mnuPrivateMessage.Opacity = 1;
            mainFrame.headertabUserControl.mnuUpdateFollowers.IsEnabled = true;
            mainFrame.headertabUserControl.mnuUpdateFollowers.Opacity = 1;
            mainFrame.headertabUserControl.mnuCreatePollFollowers.IsEnabled = true;
            mainFrame.headertabUserControl.mnuCreatePollFollowers.Opacity = 1;
            mainFrame.headertabUserControl.mnuAskQuestionToFollowers.IsEnabled = true;
            mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Opacity = 1;

            // Chat history config, proxy settings and the dirty-conversation list are reset for
            // the next user.
            Helper.GetChatHistoryConfigFile(true);
            Helper.resetProxySetting();
            FenrodorDirtyConversationList.Clear();
            // The cookie and session are emptied before the ClearMentionsData thread starts. That
            // thread writes these Constants into the account entry, so the stored session fields
            // end up empty.
            Constants.COOKIE = string.Empty;
            Constants.SESSION_ID = string.Empty;

            mainFrame.NotificationControl.MyFeedsCount = 0;
            mainFrame.NotificationControl.lintFinalRowCount = 0;

            mainFrame.DisplayDomainUrlAsPerPreferanceSetting();

            if (mainFrame.InboxControl != null)
            {
                mainFrame.InboxControl.Cleanup();
            }
            
            // ClearMentionsData runs on its own STA thread, and this method does not wait for it,
            // so the lines after Start may run before it finishes.
            Thread thread = new Thread(new ThreadStart(ClearMentionsData));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // The logged cookie value is the one just emptied above.
            Helper.WriteToLogFile("UpdateLogoutUI----End cookie value: " + Constants.COOKIE);
            mainFrame.headertabUserControl.mnuUpdateTeam.Items.Clear();
            mainFrame.headertabUserControl.mnuAskQuestionToTeam.Items.Clear();
            mainFrame.headertabUserControl.mnuCreatePollInTeam.Items.Clear();
        }

        /// <summary>
        /// Re-saves the stored account with every field unchanged except the cookie and session id,
        /// which come from Constants. It then rebuilds CurrentSite and drops both mention tables.
        /// If the account store returns no document, Add is skipped and GetSite receives null.
        /// </summary>
        internal void ClearMentionsData()
        {
            AccountConfiguration objAccConfig = new AccountConfiguration(false);
            AccountDocument accdoc = objAccConfig.GetDocumentDetails();
            if (accdoc != null)
            {
                objAccConfig.Add(accdoc.pstrName, accdoc.pstrURL, accdoc.pstrUserID, accdoc.pstrPassword, accdoc.pstrDomain, accdoc.pstrAuthenticationKey, accdoc.pintRank, accdoc.pblnStatus, accdoc.pblnisAD, accdoc.pblnIsInviteSetting, accdoc.pblnemployeeInvitFlag, accdoc.pblnemployeeModeratorFlag, Constants.COOKIE, accdoc.pblnisFenroDorite, accdoc.puserPhoto, accdoc.pUserName, accdoc.pUserPrimaryID, Constants.SESSION_ID, accdoc.ppushURL, accdoc.EmailID, accdoc.userType, accdoc.domain_email_name, accdoc.domain_plan, accdoc.domainenable_sync, accdoc.has_default_photo,accdoc.userenable_sync, accdoc.psecondaryPushUrl, accdoc.lastSuccessPushURL,accdoc.ISPremiumAccount,accdoc.pstrUsersDomainURLS,accdoc.domain_setting_delete_chat,accdoc.domain_setting_delete_team,accdoc.domain_enable_messages,accdoc.domain_enable_poll,accdoc.domain_enable_question,accdoc.enable_status_update,accdoc.profile_label_singular,accdoc.profile_label_plural,accdoc.msg_settings,accdoc.huddle_enabled,accdoc.storage_location,accdoc.user_logged_into_box);
            }
            // CurrentSite is built from the document read before Add, not from a fresh read.
            mainFrame.CurrentSite = mainFrame.GetSite(accdoc);
            if (mainFrame.MentionTagsFromNotifications != null)
            {
                // Both mention tables are emptied and then set to null, so code reading them sees
                // null until they are created again.
                mainFrame.MentionTagsFromNotifications.Rows.Clear();
                mainFrame.MentionTagsFromNotifications.Clear();
                mainFrame.MentionTagsFromNotifications = null;
            }
            if (mainFrame.MentionTags != null)
            {
                mainFrame.MentionTags.Rows.Clear();
                mainFrame.MentionTags.Clear();
                mainFrame.MentionTags = null;
            }
        }

        /// <summary>
        /// Builds the signed-in UI in a fixed order: caches and main layout, header profile, tab
        /// backgrounds, default login state, session handlers, feeds order, and selection of the
        /// updates tab. Work that needs the saved account is queued afterwards through
        /// callLoggedInUIInSeparateThread, then a version check starts.
        /// </summary>
        internal void UpdateSuccessfullLoginUI()
        {
            Thread thread;
            try
            {
                if (mainFrame != null)
                {
                    // LAST_LOGIN_REQUEST_TIME records when this UI build began.
                    Constants.LAST_LOGIN_REQUEST_TIME = DateTime.Now;
                    UIChanges();
                    Header_Profile_Changes();
                    mainFrame.headertabUserControl.gridTabUpdates.Background = Brushes.White;
                    
                    mainFrame.headertabUserControl.gridTabSync.Background = Brushes.Transparent;
                    
                    Default_LoginUI();
                    GoogleApiHandlers();
                    mainFrame.notificationheaderControl.setFeedsTabOrder(mainFrame.NotificationControl.FEEDS_TAB_ORDER);                    
                    // Calling the tab handler with null arguments selects the updates tab as if it
                    // had been clicked.
                    mainFrame.headertabUserControl.imgTabUpdate_MouseLeftButtonDown(null, null);
                    mainFrame.InboxControl.mainFrame = mainFrame;
                    // The thread only queues work with BeginInvoke, so that work runs on the UI
                    // thread once the dispatcher processes its queue, not in parallel with the UI.
                    thread = new Thread(delegate ()
                    {
                        callLoggedInUIInSeparateThread();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    mainFrame.chkversionforfenrodor(null, null, false);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("UpdateUI_Login_Logout.cs UpdateSuccessfullLoginUI= " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Gives InboxControl its window reference, then selects the inbox tab by calling its click
        /// handler with null arguments. Failures are logged at Info level.
        /// </summary>
        private void OfficeChatLoadInbox()
        {
            try
            {
                mainFrame.InboxControl.mainFrame = mainFrame;
                mainFrame.headertabUserControl.gridTabInbox_MouseLeftButtonDown(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message,
                    true, LoggingLevel.Info, null, true);
            }
        }

        /// <summary>
        /// An AuthenticationKey containing "GoogleAPI" adds the Google invalid-session handler, and
        /// the inbox invalid-session handler is added for every site. += attaches again on each
        /// call, even if the same handler is already attached. A null AuthenticationKey throws in
        /// Contains, is logged, and skips the inbox subscription.
        /// </summary>
        private void GoogleApiHandlers()
        {
            try
            {
                if (mainFrame != null && mainFrame.CurrentSite != null)
                {
                    if (mainFrame.CurrentSite.AuthenticationKey.Contains("GoogleAPI"))
                    {
                        InvalidSessionHandler.invalidGoogleSessionEvent += mainFrame.loginUserControl.InvalidSessionHandler_invalidGoogleSessionEvent;
                    }
                    InvalidSessionHandler.invalidSessionEventInboxTab += mainFrame.InvalidSessionHandler_invalidSessionEventInboxTab;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message,
                    true, LoggingLevel.Info, null, true);
            }
        }

        /// <summary>
        /// Loads the image, chat id, chat history and chat share caches, then swaps the login form
        /// for the header tabs, footer and notification views.
        /// </summary>
        private void UIChanges()
        {
            try
            {
                // If any cache load throws, the layout switch below is skipped and the login form
                // stays visible, with only a log entry.
                mainFrame.loadImagesFileCache();

                mainFrame.loadChatIDFileCache();

                mainFrame.loadChatHistoryFileconfig();

                //load chatshareImages cache
                mainFrame.loadChatShareImagesCache();

                if (mainFrame.loginUserControl.showAnimationTimer != null)
                {
                    mainFrame.loginUserControl.showAnimationTimer.Stop();
                }

                // The secondary feed menu is shown or hidden to match bln_push_secondary_feed.
                if (mainFrame.NotificationControl.bln_push_secondary_feed)
                {
                    mainFrame.notificationheaderControl.mnuSecondaryFeed.Visibility = Visibility.Visible;
                }
                else
                {
                    mainFrame.notificationheaderControl.mnuSecondaryFeed.Visibility = Visibility.Collapsed;
                }
                mainFrame.loginUserControl.lblProgress.Visibility = Visibility.Collapsed;
                mainFrame.gridLoginControl.Visibility = Visibility.Collapsed;

                mainFrame.gridHeader.Visibility = Visibility.Collapsed;
                mainFrame.gridHeaderTabs.Visibility = Visibility.Visible;
                mainFrame.gridFooter.Visibility = Visibility.Visible;
                mainFrame.gridNotification.Visibility = Visibility.Visible;

                mainFrame.notificationheaderControl.Visibility = Visibility.Visible;
                mainFrame.NotificationControl.Visibility = Visibility.Visible;
                mainFrame.gridFetchWaitingAnimation.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message,
                                    true, LoggingLevel.Info, null, true);
            }
        }

        /// <summary>
        /// Sets the header's profile picture or initials placeholder, the follower-update menu and
        /// the compose menus from the site settings, then refreshes the colleague list.
        /// </summary>
        public void Header_Profile_Changes()
        {
            try
            {
                mainFrame.setProfileLableAsPerDomainSettings();
                List<ImageThumbnailList> strProfilePhotourl = new List<ImageThumbnailList>();
                ImageThumbnailList resultProfilePhotoUrl = new ImageThumbnailList();

                mainFrame.gridDim.Visibility = Visibility.Collapsed;
                // The follower-update menu is hidden when the domain disables status updates.
                if (!mainFrame.CurrentSite.enable_status_update)
                {
                    mainFrame.headertabUserControl.mnuUpdateFollowers.Visibility = Visibility.Collapsed;
                }
                else
                {
                    
                    mainFrame.headertabUserControl.mnuUpdateFollowers.Visibility = Visibility.Visible;
                }

                // has_default_photo is compared with "TRUE" after upper-casing. A null value
                // throws, is logged, and skips the rest of this method.
                if (mainFrame.headertabUserControl.has_default_photo.ToUpper() == "TRUE")
                {
                    
                    // The placeholder colour comes from a resource key built from
                    // Helper.getSumOfDigits of the user id: a result of 6 selects
                    // profilePlaceHolderGridColor6. LOGGED_IN_USER_ID must parse as an Int64 and
                    // the result must fit an Int16, or the conversion throws and the catch skips
                    // every later step, including Header_Profile_MA_UIChanges.
                    long digiSum = Helper.getSumOfDigits(Convert.ToInt64(Constants.LOGGED_IN_USER_ID));
                    mainFrame.headertabUserControl.gridProfileImage.Visibility = Visibility.Collapsed;
                    mainFrame.headertabUserControl.gridProfilePlaceHolder.Visibility = Visibility.Visible;
                    mainFrame.headertabUserControl.gridProfilePlaceHolder.Background = 
                        (SolidColorBrush)mainFrame.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(digiSum));
                    
                    string nameParts = Helper.GetUserNameForPlaceHolder(Constants.LOGGED_IN_USER_NAME, "chat");
                    mainFrame.headertabUserControl.profilePlaceHolderName.Text = nameParts;
                }
                else
                {
                    mainFrame.headertabUserControl.gridProfileImage.Visibility = Visibility.Visible;
                    mainFrame.headertabUserControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                    resultProfilePhotoUrl.ImageControl = mainFrame.headertabUserControl.imgUser;
                    resultProfilePhotoUrl.SenderUserId = Constants.LOGGED_IN_USER_ID;
                    resultProfilePhotoUrl.SenderUserProfileImageURL = mainFrame.CurrentSite.UserPhoto;
                    strProfilePhotourl.Add(resultProfilePhotoUrl);
                    // With a real photo, ImageThumbnail gets a one-item list that binds the header
                    // image control to the user's id and photo URL, and is asked to set the
                    // thumbnail.
                    ImageThumbnail daimage = new ImageThumbnail(strProfilePhotourl, mainFrame);
                    daimage.CallBacgroundThredtoSetThumbnail();
                }

                mainFrame.selectedChatScreen = 1;
                mainFrame.gridFileSync.Visibility = Visibility.Collapsed;

                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---7");
                // Refreshes the colleague list by calling the refresh handler with null arguments.
                mainFrame.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);


                #region Generic_Header_Profile_Changes

                Header_Profile_MA_UIChanges();

                #endregion

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message,
                                    true, LoggingLevel.Info, null, true);
            }
        }

        /// <summary>
        /// Shows or hides the compose menus and their separators from the site's domain flags. For
        /// polls and questions, the follower entry also needs enable_status_update. Example:
        /// domain_enable_poll true and enable_status_update false leaves mnuCreatePoll and
        /// mnuCreatePollInTeam visible, collapses mnuCreatePollFollowers, and keeps fourthSeparator
        /// visible.
        /// </summary>
        private void Header_Profile_MA_UIChanges()
        {
            if (!mainFrame.CurrentSite.domain_enable_messages)
            {
                mainFrame.headertabUserControl.mnuPrivateMessage.Visibility = Visibility.Collapsed;
                mainFrame.headertabUserControl.thirdSeparator.Visibility = Visibility.Collapsed;
            }
            else
            {
                mainFrame.headertabUserControl.mnuPrivateMessage.Visibility = Visibility.Visible;
                mainFrame.headertabUserControl.thirdSeparator.Visibility = Visibility.Visible;
            }

            if (!mainFrame.CurrentSite.domain_enable_poll)
            {
                mainFrame.headertabUserControl.mnuCreatePoll.Visibility = Visibility.Collapsed;
                mainFrame.headertabUserControl.mnuCreatePollInTeam.Visibility = Visibility.Collapsed;
                mainFrame.headertabUserControl.mnuCreatePollFollowers.Visibility = Visibility.Collapsed;
                mainFrame.headertabUserControl.fourthSeparator.Visibility = Visibility.Collapsed;
            }
            else
            {
                mainFrame.headertabUserControl.mnuCreatePoll.Visibility = Visibility.Visible;
                mainFrame.headertabUserControl.mnuCreatePollInTeam.Visibility = Visibility.Visible;
                if (!mainFrame.CurrentSite.enable_status_update)
                {
                    mainFrame.headertabUserControl.mnuCreatePollFollowers.Visibility = Visibility.Collapsed;
                }
                else
                {
                    mainFrame.headertabUserControl.mnuCreatePollFollowers.Visibility = Visibility.Visible;
                }
                mainFrame.headertabUserControl.fourthSeparator.Visibility = Visibility.Visible;
            }

            if (!mainFrame.CurrentSite.domain_enable_question)
            {
                mainFrame.headertabUserControl.mnuAskAQuestion.Visibility = Visibility.Collapsed;
                mainFrame.headertabUserControl.mnuAskQuestionToTeam.Visibility = Visibility.Collapsed;
                mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Visibility = Visibility.Collapsed;
                mainFrame.headertabUserControl.secondSeparator.Visibility = Visibility.Collapsed;
            }
            else
            {
                mainFrame.headertabUserControl.mnuAskAQuestion.Visibility = Visibility.Visible;
                mainFrame.headertabUserControl.mnuAskQuestionToTeam.Visibility = Visibility.Visible;
                if (!mainFrame.CurrentSite.enable_status_update)
                {
                    mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Visibility = Visibility.Collapsed;
                }
                else
                {
                    mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Visibility = Visibility.Visible;
                }
                mainFrame.headertabUserControl.secondSeparator.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Resets retry and server-action state, labels both menus Sign Out, starts the
        /// network-unavailable timer when offline, and creates an empty team master table.
        /// </summary>
        private void Default_LoginUI()
        {
            try
            {
                mainFrame.retryConnectionTimer = 0;
                Constants.SERVER_ACTION_SOCKET_INTERVAL = string.Empty;
                Constants.SERVER_ACTION_RELOGIN_FLAG = false;
                mainFrame.mainApplicationWindowObject.mnuSignOut.Header = "Sign Out";
                mainFrame.footerUserControl.mnuSignout.Header = " Sign Out";
                if (mainFrame.isNetworkAvailable == false)
                {
                    mainFrame.setAndStartNetworkUnAvailableTimer();
                }
                // FirstTimeLogin is a string flag. "false" becomes "true" and sets first_time to
                // "N"; any other value leaves both untouched.
                if (mainFrame.loginUserControl.FirstTimeLogin == "false")
                {
                    mainFrame.loginUserControl.first_time = "N";
                    mainFrame.loginUserControl.FirstTimeLogin = "true";
                }

                mainFrame.Cursor = Cursors.Arrow;
                mainFrame.mainApplicationWindowObject.mnuSignOut.IsEnabled = true;
                mainFrame.footerUserControl.mnuSignout.IsEnabled = true;
                // A fresh DataTable is passed to InitializeDatatable_listview and replaced by
                // whatever it returns.
                mainFrame.chattEAMMasterList = new DataTable();
                mainFrame.chattEAMMasterList = mainFrame.chatColleaguesListControl.InitializeDatatable_listview(mainFrame.chattEAMMasterList);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message,
                                    true, LoggingLevel.Info, null, true);
            }
        }

        /// <summary>
        /// Although it runs on a worker thread, this method only queues a lambda with BeginInvoke,
        /// so every UI change inside runs on mainFrame's dispatcher thread. The outer catch sees
        /// only failures to queue; failures inside the lambda are logged with the Ex_1 tag.
        /// </summary>
        private void callLoggedInUIInSeparateThread()
        {
            try
            {
                mainFrame.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // When no site is loaded yet, it is built from the stored account
                        // document.
                        if (mainFrame.CurrentSite == null)
                        {
                            AccountConfiguration objAccConfig = new AccountConfiguration(false);
                            AccountDocument accdoc = objAccConfig.GetDocumentDetails();
                            mainFrame.CurrentSite = mainFrame.GetSite(accdoc);
                        }

                        UpdateDoConfig();

                        mainFrame.setFenroDorSyncConfiguredFlag();
                        // Sites flagged isADDomain hide the change-password menu; all others show
                        // it.
                        if (mainFrame.CurrentSite.isADDomain)
                        {
                            mainFrame.headertabUserControl.MnuChangePassword.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            mainFrame.headertabUserControl.MnuChangePassword.Visibility = Visibility.Visible;
                        }

                        mainFrame.SetPremiumFeatureMenu();
                        // userType "G" gets the reduced guest menus. For other types, invite is
                        // enabled for userType "S" or when isblnemployeeInvitationFlag is set, and
                        // disabled and dimmed to 0.5 otherwise. The conversation menu is always
                        // enabled for non-guests.
                        if (mainFrame.CurrentSite.userType == "G")
                        {
                            GuestUserUIChnages();
                        }
                        else
                        {
                            if (!mainFrame.CurrentSite.isblnemployeeInvitationFlag && mainFrame.CurrentSite.userType != "S")
                            {
                                mainFrame.chatAddMenuBar.mnuInviteColleagues.IsEnabled = false;
                                mainFrame.chatAddMenuBar.mnuInviteColleagues.Opacity = 0.5;
                                mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = false;
                                mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 0.5;
                            }
                            else
                            {
                                mainFrame.chatAddMenuBar.mnuInviteColleagues.IsEnabled = true;
                                mainFrame.chatAddMenuBar.mnuInviteColleagues.Opacity = 1;
                                mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = true;
                                mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 1;
                            }

                            mainFrame.headertabUserControl.mnuConversation.IsEnabled = true;
                            mainFrame.headertabUserControl.mnuConversation.Opacity = 1;
                        }

                        // With sync configured, the filter and not-synced views show, selective
                        // sync and force sync are disabled, and the status asks the user to
                        // configure sync before startSyncStatusThread runs.
                        if (MainFrame.isFenroDorSyncConfigured)
                        {
                            mainFrame.FileSyncHeader.gridSyncfilter.Visibility = Visibility.Visible;
                            mainFrame.FileSyncHeader.lblStatusFilterHeader.Visibility = Visibility.Visible;
                            mainFrame.FileSyncHeader.setSyncStatuFilterMenuHeader();

                            mainFrame.fileSyncControl.gridNotSync.Visibility = Visibility.Visible;
                            mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;
                            mainFrame.setForceSyncMenuStatus(false);
                            mainFrame.FileSyncStatusActivity.Visibility = Visibility.Collapsed;
                            mainFrame.fileSyncControl.gridSyncedList.Visibility = Visibility.Collapsed;

                            try
                            {
                                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = "Configure Sync to start syncing";
                                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
                            }
                            catch (Exception e)
                            {
                                // A failure while setting the status text or icon is logged and
                                // does not stop the status thread from starting.
                                Helper.WriteToLogFile("FenroDorSyncSummary..cs StartSyncMessage :: " + e.Message, LoggingLevel.Info, null, true);
                            }
                            mainFrame.fileSyncControl.startSyncStatusThread();

                        }
                        else
                        {
                            mainFrame.FileSyncHeader.gridSyncfilter.Visibility = Visibility.Collapsed;
                            mainFrame.FileSyncHeader.lblStatusFilterHeader.Visibility = Visibility.Collapsed;
                        }
                        SyncUIChanges();
                        ContactCardHelper.CallFileLeverPermissions(mainFrame);
                        // domainID is copied into the user config, which is then saved.
                        DocUserConfig.document.domainID = mainFrame.domainID;
                        DocUserConfig.SaveUserDocumentConfig();

                        // The toggle is set checked before its click handler is called with null
                        // arguments, so the handler sees the checked state.
                        mainFrame.headertabUserControl.toggleButton.IsChecked = true;
                        mainFrame.headertabUserControl.ToggleButton_Click(null, null);
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("callLoggedInUIInSeparateThread Ex_1::" + ex.Message,
                                    true, LoggingLevel.Info, null, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("callLoggedInUIInSeparateThread Ex_2::" + ex.Message,
                            true, LoggingLevel.Info, null, true);
            }
        }

        /// <summary>
        /// Sets the sync menus, tray icon and sync start or pause state from the user type, whether
        /// sync is configured, and the persisted pause flag.
        /// </summary>
        private void SyncUIChanges()
        {
            // Guests get the force sync, pause/resume and summary menus disabled, and nothing else
            // changes.
            if (mainFrame.CurrentSite.userType == "G")
            {
                mainFrame.setForceSyncMenuStatus(false);
                mainFrame.setPauseResumeSyncMenuStatus(false);
                mainFrame.setSyncSummaryMenuStatus(false);
            }
            else
            {
                mainFrame.SetSyncTaskBarIconVisible(MainFrame.isFenroDorSyncConfigured);
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    // When not paused, the pause/resume menu is turned off and sync starts. When
                    // paused, sync is stopped with "pause", the status and tray icon read Sync
                    // Paused, and the menus offer Resume.
                    if (!DocUserConfig.document.pause)
                    {
                        Helper.WriteToLogFile("UpdateSuccessfullLoginUI");
                        mainFrame.setPauseResumeSyncMenuStatus(false);
                        mainFrame.StartSync();
                    }
                    else if (DocUserConfig.document.pause)
                    {
                        mainFrame.mainApplicationWindowObject.pause = true;
                        mainFrame.StopFenroDorSync("pause");
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Paused";
                        mainFrame.SetNotificationIcon("Sync Paused");
                        // ChkPauseButton is checked while ignoreSyncStatus is true, and the flag
                        // is lowered straight after, so the change is made with that flag raised.
                        mainFrame.FileSyncStatusActivity.ignoreSyncStatus = true;
                        mainFrame.FileSyncStatusActivity.ChkPauseButton.IsChecked = true;
                        mainFrame.FileSyncStatusActivity.ignoreSyncStatus = false;
                        mainFrame.FileSyncStatusActivity.ChkPauseButton.Visibility = Visibility.Visible;
                        mainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Resume Sync";
                        mainFrame.FileSyncHeader.SelectiveSyncGrid.IsEnabled = false;
                        mainFrame.setPauseResumeSyncMenuStatus(true);
                        mainFrame.setForceSyncMenuStatus(false);
                    }

                }
                else
                {
                    // Without sync configured, the persisted pause flag is cleared and the menu
                    // reads Pause Sync, so a pause does not carry over into a later configuration.
                    mainFrame.mainApplicationWindowObject.pause = false;
                    mainFrame.FileSyncHeader.mnuSyncSummary_Pause_Resume.Header = " Pause Sync";
                    DocUserConfig.document.pause = false;
                    mainFrame.setForceSyncMenuStatus(false);
                }
                // The summary menu is enabled for every non-guest, whatever the sync state.
                mainFrame.setSyncSummaryMenuStatus(true);
            }
        }

        /// <summary>
        /// Disables the invite item and the three follower compose items for guests, and dims them
        /// to 0.5.
        /// </summary>
        private void GuestUserUIChnages()
        {
            mainFrame.chatAddMenuBar.mnuInviteColleagues.IsEnabled = false;
            mainFrame.chatAddMenuBar.mnuInviteColleagues.Opacity = 0.5;
            mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = false;
            mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 0.5;
            mainFrame.headertabUserControl.mnuUpdateFollowers.IsEnabled = false;
            mainFrame.headertabUserControl.mnuUpdateFollowers.Opacity = 0.5;
            mainFrame.headertabUserControl.mnuAskQuestionToFollowers.IsEnabled = false;
            mainFrame.headertabUserControl.mnuAskQuestionToFollowers.Opacity = 0.5;
            mainFrame.headertabUserControl.mnuCreatePollFollowers.IsEnabled = false;
            mainFrame.headertabUserControl.mnuCreatePollFollowers.Opacity = 0.5;
        }

        /// <summary>
        /// Runs only when no domain plan is known or the document-module flag has never been set.
        /// It gets the domain settings for the site URL through getDomainInformation, rewrites the
        /// account entry, re-reads it into CurrentSite, and sets LOGGED_IN_USER_ID.
        /// </summary>
        private void UpdateDoConfig()
        {
            if (string.IsNullOrEmpty(Constants.CURRENT_DOMAIN_PLAN) || !DocUserConfig.document.IsDocumentModuleEnabled.HasValue)
            {

                bool isAdDomain = false;
                string domain_email_id = string.Empty;
                bool isInviteSetting = false;
                bool employeeInvitationFlag = false;
                string usersDomainURLS = string.Empty;
                string domain_plan = string.Empty;

                string userType = string.Empty;
                string has_default_photo = string.Empty;
                string domainenable_sync = string.Empty;
                bool employeeModeratorFlag = false;
                string domain_email_name = string.Empty;
                bool domain_enable_messages = true, domain_enable_poll = true;
                bool domain_enable_question = true, enable_status_update = true, huddle_enabled = false;


                string url = Constants.CURRENT_URL;
                string profile_label_singular = string.Empty;
                string profile_label_plural = string.Empty;
                string storage_location = string.Empty;
                string box_config = string.Empty;
                // The loaded site's URL takes precedence over CURRENT_URL.
                if (mainFrame.CurrentSite != null)
                {
                    url = mainFrame.CurrentSite.URL;
                }
                mainFrame.getDomainInformation(url, out isAdDomain, out isInviteSetting, out employeeInvitationFlag, 
                    out employeeModeratorFlag, out usersDomainURLS, out domain_email_id, out domain_plan, 
                    out domainenable_sync, out domain_email_name, out userType, out has_default_photo, 
                    out domain_enable_messages, out domain_enable_poll,
                    out domain_enable_question, out enable_status_update, out profile_label_singular, out profile_label_plural,
                    out huddle_enabled, out storage_location, out box_config);

                AccountConfiguration objAccConfig = new AccountConfiguration(false);
                AccountDocument accdoc = objAccConfig.GetDocumentDetails();
                // The account is saved under the name "FenroDor" with rank 0, status true and the
                // isFenroDorite flag set. It mixes freshly fetched domain fields with stored user
                // fields. userType, domain_email_name and has_default_photo come from the stored
                // document, not from the fetched values.
                objAccConfig.Add("FenroDor", accdoc.pstrURL, accdoc.pstrUserID, accdoc.pstrPassword, accdoc.pstrDomain, accdoc.pstrAuthenticationKey, 0, true, isAdDomain, isInviteSetting, employeeInvitationFlag, employeeModeratorFlag, accdoc.pstrCookies, true, accdoc.puserPhoto, accdoc.pUserName, accdoc.pUserPrimaryID, accdoc.pSessionID, accdoc.ppushURL, accdoc.EmailID, accdoc.userType, accdoc.domain_email_name, domain_plan, domainenable_sync, accdoc.has_default_photo, accdoc.userenable_sync, accdoc.psecondaryPushUrl, accdoc.lastSuccessPushURL, accdoc.ISPremiumAccount, accdoc.pstrUsersDomainURLS, accdoc.domain_setting_delete_chat, accdoc.domain_setting_delete_team, domain_enable_messages, domain_enable_poll, domain_enable_question, enable_status_update, profile_label_singular, profile_label_plural, accdoc.msg_settings, huddle_enabled, storage_location, box_config);
                // The entry is read again after Add, so CurrentSite reflects what was actually
                // stored.
                accdoc = objAccConfig.GetDocumentDetails();
                mainFrame.CurrentSite = mainFrame.GetSite(accdoc);
                Constants.LOGGED_IN_USER_ID = mainFrame.CurrentSite.UserPrimaryID;
            }
        }

        /// <summary>
        /// Copies the premium flag into the window and sets the invite grid by user type: "G" is
        /// disabled, "S" or a set invitation flag is enabled, and anything else is dimmed to 0.5.
        /// For sites not flagged isADDomain, My Profile and Change Password get the top and bottom
        /// menu item styles.
        /// </summary>
        private void Login_OC_UI()
        {
            mainFrame.ISPremiumAccount = Constants.CURRENT_ISPREMIUMACCOUNT;
            if (mainFrame.CurrentSite.userType == "G")
            {
                mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = false;
                mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 0.5;
            }
            else
            {
                if (!mainFrame.CurrentSite.isblnemployeeInvitationFlag && mainFrame.CurrentSite.userType != "S")
                {
                    mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = false;
                    mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 0.5;
                }
                else
                {
                    mainFrame.headertabUserControl.gridnviteColleagues.IsEnabled = true;
                    mainFrame.headertabUserControl.gridnviteColleagues.Opacity = 1;
                }

            }

            if (!mainFrame.CurrentSite.isADDomain)
            {
                mainFrame.headertabUserControl.mnuMyProfile.Style = (Style)mainFrame.FindResource("SimpleTopMenuItem");
                mainFrame.headertabUserControl.MnuChangePassword.Style = (Style)mainFrame.FindResource("SimpleBottomMenuItem");
            }
        }

        /// <summary>
        /// Shows the upgrade, current-plan and security-level menu entries from the site's
        /// domain_plan. A null site or window skips everything, and a null domain_plan throws
        /// inside and is logged.
        /// </summary>
        internal void SetPremiumFeatureMenu()
        {
            try
            {
                if (mainFrame != null && mainFrame.CurrentSite != null)
                {
                    mainFrame.mainApplicationWindowObject.mnuSeparator1.Visibility = Visibility.Visible;
                    mainFrame.mainApplicationWindowObject.mnuSeparator2.Visibility = Visibility.Visible;
                    mainFrame.footerUserControl.mnuSeparator1.Visibility = Visibility.Visible;
                    mainFrame.footerUserControl.mnuSeparator2.Visibility = Visibility.Visible;

                    string planName = mainFrame.CurrentSite.domain_plan;
                    // Plans that Helper.IsEnterpriseAccount accepts hide both Upgrade Now items;
                    // all other plans show them.
                    if (Helper.IsEnterpriseAccount(mainFrame.CurrentSite.domain_plan))
                    {
                        mainFrame.footerUserControl.mnuUpgradeNow.Visibility = Visibility.Collapsed;
                        mainFrame.mainApplicationWindowObject.mnuUpgradeNow.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        mainFrame.footerUserControl.mnuUpgradeNow.Visibility = Visibility.Visible;
                        mainFrame.mainApplicationWindowObject.mnuUpgradeNow.Visibility = Visibility.Visible;
                    }

                    // The plan name is matched by substring, ignoring case, in the order
                    // enterprise, basic, premium, and the first hit wins. Example:
                    // "premium_enterprise" becomes "Enterprise". An unmatched name is shown as it
                    // is, and an empty one leaves the plan menus unchanged.
                    if (planName.ToUpper().Contains("enterprise".ToUpper()))
                    {
                        planName = "Enterprise";
                    }
                    else if (planName.ToUpper().Contains("basic".ToUpper()))
                    {
                        planName = "Basic (Free)";
                    }
                    else if (planName.ToUpper().Contains("premium".ToUpper()))
                    {
                        planName = "Premium";
                    }

                    if (planName != string.Empty)
                    {
                        mainFrame.mainApplicationWindowObject.mnuCurrentPlan.Visibility = Visibility.Visible;
                        mainFrame.footerUserControl.mnuCurrentPlan.Visibility = Visibility.Visible;
                        mainFrame.footerUserControl.mnuCurrentPlan.Header = " " + string.Format("Your plan: {0}", planName);
                        mainFrame.mainApplicationWindowObject.mnuCurrentPlan.Header = string.Format("Your plan: {0}", planName);
                    }


                    // The security level follows the same order: enterprise gives High, basic
                    // gives Standard, premium gives Medium-High. An unmatched plan keeps the
                    // site's existing security_level in the footer text.
                    if (mainFrame.CurrentSite.domain_plan.ToUpper().Contains("enterprise".ToUpper()))
                    {
                        mainFrame.CurrentSite.security_level = "High";
                    }
                    else if (mainFrame.CurrentSite.domain_plan.ToUpper().Contains("basic".ToUpper()))
                    {
                        mainFrame.CurrentSite.security_level = "Standard";
                    }
                    else if (mainFrame.CurrentSite.domain_plan.ToUpper().Contains("premium".ToUpper()))
                    {
                        mainFrame.CurrentSite.security_level = "Medium-High";
                    }

                    mainFrame.footerUserControl.MnuSSLInfo.Header = " Security Level: " + mainFrame.CurrentSite.security_level;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("UpdateUI_Login_Logout.cs SetPremiumFeatureMenu= " + ex.Message, LoggingLevel.Error);
            }
        }



        #region Silent Upgrade

        /// <summary>
        /// 1. Will check the version of the already downloaded upgrade setup
        /// 2. Will validate for the CRC
        /// 3. Will validate for the Upgrade configuration
        /// 4. Will save runtime data, shut down and start the upgrade setup
        /// </summary>
        internal void CheckSilentUpgrade()
        {
            try
            {
              
                if (mainFrame != null)
                {
                    Assembly ass = Assembly.GetExecutingAssembly();
                    AssemblyName name = ass.GetName();
                    Version ver = name.Version;
                    // The three checks short-circuit in order: first the version of the downloaded
                    // build, then its CRC, then the AutoUpgradeClient setting. The CRC is
                    // therefore computed whenever the version check passes, even if auto-upgrade
                    // is off.
                    if (Helper.GetCompareVerionNumber(ver.ToString(),
                            DocUserConfig.document.buildVersion_AlreadyDownloaded) &&
                            Helper.CheckCRC(DocUserConfig.document.buildPath_AlreadyDownloaded,
                                DocUserConfig.document.CRC) &&
                                DocUserConfig.document.AutoUpgradeClient)
                    {                        
                        if (mainFrame.mainApplicationWindowObject != null)
                        {
                            // Runtime data is saved before shutdown is requested.
                            mainFrame.mainApplicationWindowObject.SaveRuntimeData();
                        }
                        // Shutdown only requests that the application end. Execution continues, so
                        // the upgrade process below still starts.
                        System.Windows.Application.Current.Shutdown();
                        // UseShellExecute lets the shell launch the file at UPGARDELOCATION, and
                        // the SilentUpgrade setting is passed as its argument text.
                        Process p = new Process
                        {
                            StartInfo = {   
                                FileName = SeldaTra.Constants.UPGARDELOCATION,
                                Arguments = DocUserConfig.document.SilentUpgrade.ToString(),
                                UseShellExecute = true
                            }
                        };
                        p.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("UpdateUI_Login_Logout.cs CheckSilentUpgrade= " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// In case of PC laptop hibranation event, it checks time and check for the upgrade event
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void OnPowerChange(object s, PowerModeChangedEventArgs e)
        {
            try
            {
                // Only Resume and Suspend are handled; every other power mode passes through the
                // switch unchanged.
                switch (e.Mode)
                {
                    // On resume, the check runs only if more than three hours have passed since
                    // suspendTime. Example: a suspend at 22:00 and a resume at 02:30 next day is
                    // 4.5 hours, so the check runs; a resume at 00:30 is 2.5 hours, so it is
                    // skipped.
                    case PowerModes.Resume:
                        TimeSpan time = DateTime.Now.Subtract(suspendTime);
                        if (time.TotalHours > 3)
                        {
                            CheckSilentUpgrade();
                        }
                        break;
                    // On suspend, the time is recorded first and then the check runs, so an
                    // upgrade can be launched just before the machine sleeps.
                    case PowerModes.Suspend:
                        suspendTime = new DateTime();
                        suspendTime = DateTime.Now;
                        CheckSilentUpgrade();
                        break;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("UpdateUI_Login_Logout.cs OnPowerChange= " + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion
    }
}
