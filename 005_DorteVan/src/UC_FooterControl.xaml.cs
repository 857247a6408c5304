/*
 * Drives the main window's footer: the search box, the options menu, docking the main window to
 * the right screen edge, and the sign-out sequence. A key press in the search box either starts a
 * search at once on Return, through a Start_Tab*_Search method, or restarts a half-second
 * DispatcherTimer. The timer's tick picks a search helper by MainFrameControl.selectedTab (0
 * notifications, 1 file sync, 2 chat colleagues, 3 inbox) and runs it on a thread-pool thread. The
 * shared flag searchProcessStarted is read by the key handler, the tick and CancelSearch so that
 * one search is not launched twice. Sign-out runs LogoutProcess, which switches MainFrame to its
 * login layout and then leaves the teardown to LogOutCeanUp, which posts it back to the
 * dispatcher. Most handlers dereference MainFrameControl without a null check, so the owner must
 * assign it before the control is used.
 */
using SeldaTra;

using System;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using SeldaTra.WindowCustomizer;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_FooterControl.xaml
    /// </summary>
    public partial class UC_FooterControl : UserControl
    {
        /// <summary>
        /// Created on the first key press in txtSearch_PreviewKeyDown with a 0.5 second interval.
        /// Each qualifying key restarts it, so the tick only searches once typing pauses for half a
        /// second, and the tick always stops it again.
        /// </summary>
        public System.Windows.Threading.DispatcherTimer searchTimer;

        /// <summary>
        /// True from the moment a search is launched, by Return or by the timer tick, until
        /// CancelSearch clears it or the next non-Return, non-Tab key resets it. While it is true,
        /// neither Return nor the tick starts another search.
        /// </summary>
        public Boolean searchProcessStarted = false;
        /// <summary>
        /// Backing field for MainFrameControl. Only SearchInboxVM and SearchGrid_IsEnabledChanged
        /// check it for null before use.
        /// </summary>
        private MainFrame mobjMainFrameControl;

        /// <summary>
        /// Static, so it is shared by every footer instance. OpenPrefrenceWindow builds a new
        /// preferences window only while this is null and otherwise brings the existing one
        /// forward; UpdateEmailLogUI re-enables its email log controls when it is set.
        /// </summary>
        public static FenroDorPreferencesWindow preferenceWindow;
        private Thread lthrThread;
        /// <summary>
        /// The constructor does not set this, so the owning frame has to assign it before any
        /// handler or the logout and search methods run.
        /// </summary>
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        /// <summary>
        /// Singleton lookup used to fetch the application's display name for dialog titles.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        public bool isNextCharacterType = false;
        public UC_FooterControl()
        {
            // InitializeComponent has to run first so that brdFooter exists before
            // refreshResourceBundleUI sets its border brush.
            InitializeComponent();
            refreshResourceBundleUI();
        }

        /// <summary>
        /// Swaps the placeholder label for the real text box. The box is reached through the main
        /// frame's footerUserControl rather than through this, so MainFrameControl must already be
        /// set.
        /// </summary>
        private void txtSearch_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            mobjMainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Visible;
            lblSearchText.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Clicking the placeholder shows the text box and gives it focus, which also raises
        /// txtSearch_GotFocus.
        /// </summary>
        private void lblSearchText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mobjMainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Visible;
            lblSearchText.Visibility = Visibility.Hidden;
            txtSearch.Focus();
        }

        /// <summary>
        /// The placeholder comes back only when the box is empty, so text the user typed stays
        /// visible after focus moves away.
        /// </summary>
        private void txtSearch_LostFocus_1(object sender, RoutedEventArgs e)
        {
            if (txtSearch.Text == string.Empty)
            {
                mobjMainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Hidden;
                lblSearchText.Visibility = Visibility.Visible;
                txtSearch.Text = string.Empty;
            }
        }
        /// <summary>
        /// Menu entry for signing out. Any exception is logged and swallowed, so a failed sign-out
        /// leaves the UI in whatever state it reached.
        /// </summary>
        public void mnuLogout_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string strTitle = string.Empty,
                strMessage = " is in Progress.Are you sure you want to Sign Out ?";
                bool bIsClientUpdate = false, bIsAutoLogout = false;

                // The client-upgrade logout timer is static on MainFrame and may not exist, hence
                // the null check before stopping it ahead of the sign-out.
                if (MainFrame.mobjClientUpgradeLogoutTimer != null)
                {
                    MainFrame.mobjClientUpgradeLogoutTimer.Stop();
                }

                if (bIsClientUpdate || bIsAutoLogout)
                {
                    strTitle = string.Format("Warning");
                    strMessage = string.Format(strMessage, resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                    SeldaTra.ConnectorHelper.ShowMessage(strMessage, strTitle, "YesNo", "Question", MainFrameControl.mainApplicationWindowObject);

                    if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        Helper.WriteToLogFile("calling LogoutProcess() from mnuLogout_click----", LoggingLevel.DEVELOPMENT);
                        LogoutProcess();
                    }
                }
                else
                {
                    Helper.WriteToLogFile("calling LogoutProcess() from mnuLogout_click--1--", LoggingLevel.DEVELOPMENT);
                    LogoutProcess();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Footer mnuLogout_Click " + ex.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Marks MainFrame as logging out and switches the visible layout to the signed-out state:
        /// header tabs hidden, header shown, footer hidden, animation timer started. It then hands
        /// the teardown to LogOutCeanUp, which returns immediately. isInLogoutProcess is cleared
        /// only at the end of that deferred work, not here.
        /// </summary>
        public void LogoutProcess()
        {
            try
            {
                MainFrameControl.isInLogoutProcess = true;

                MainFrameControl.gridHeaderTabs.Visibility = Visibility.Hidden;

                // The same "OK" argument is passed to UpdateLogoutUI later in StartLogouUiChanges.
                MainFrameControl.LogoutUI("OK");
                MainFrameControl.gridHeader.Visibility = Visibility.Visible;
                MainFrameControl.gridFooter.Visibility = Visibility.Hidden;
                MainFrameControl.showAnimationTimer.Start();

                LogOutCeanUp();
            }
            catch (Exception lobjException)
            {
                // If a UI step above throws, chat history is still saved and the conversation,
                // image and chat-ID collections are still emptied. The deferred teardown is not
                // started in that case.
                MainFrame.SaveChatHistoryConfigfile();
                ConversationRepository.ResetConversationList();
                FileUtilities.FenrodorImages_Cache.Clear();
                FileUtilities.FenrodorUniqueChatID.Clear();
                DorteVan.ChatManager.conversationList.Clear();
                Helper.WriteToLogFile("UC_Footer LogoutProcess " + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Starts a short-lived STA thread that waits 100 ms and then posts the whole teardown to
        /// MainFrame's dispatcher at Background priority. The teardown therefore runs on the UI
        /// thread only after pending higher-priority work, such as rendering the signed-out layout
        /// set in LogoutProcess. The helper thread does no UI work itself and ends once the post is
        /// queued.
        /// </summary>
        private void LogOutCeanUp()
        {
            Thread lthrLogoutCeanUpThread;
            try
            {
                lthrLogoutCeanUpThread = new Thread(() =>
                {
                    Thread.Sleep(100);
                    MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // Order of the teardown: the push channel disconnects first; then
                            // searches stop and the chat screen closes, the colleague lists are
                            // emptied and secondary windows close. The two saves run before the
                            // conversation repository and caches are cleared.
                            // SendSocketDisconnect, StopThread_Search, CleanColleaguesList and
                            // CloseWindows each catch and log their own exceptions, so one failing
                            // does not stop the rest; the remaining steps here are covered only by
                            // the catch below.
                            SendSocketDisconnect();
                            StopThread_Search();
                            CleanColleaguesList();
                            CloseWindows();
                            MainFrame.SaveChatHistoryConfigfile();
                            MainFrame.SaveImageFileDictionary();
                            ConversationRepository.ResetConversationList();
                            FileUtilities.FenrodorImages_Cache.Clear();
                            FileUtilities.FenrodorUniqueChatID.Clear();

                            // Resets the login control to show its main sign-in grid instead of
                            // the alternative methods grid, ready for the next sign-in.
                            MainFrameControl.loginUserControl.gridLoginOtherMethods.Visibility = Visibility.Hidden;
                            MainFrameControl.loginUserControl.gridMFW.Visibility = Visibility.Visible;

                            MainFrameControl.mainApplicationWindowObject.SaveMainwindowPos();

                            ChatManager.conversationList.Clear();

                            // Tells the push channel that a sign-out is under way;
                            // OnLogoutResponse sets the same flag on the server-response path.
                            if (MainFrameControl.pushChannel != null)
                            {
                                MainFrameControl.pushChannel.IslogoutprocessEnabled = true;
                            }
                            // isInLogoutProcess, set at the start of LogoutProcess, is cleared
                            // only after the signed-out state has been written by
                            // StartLogouUiChanges.
                            StartLogouUiChanges();
                            MainFrameControl.isInLogoutProcess = false;
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("LogoutProcess LogOutCeanUp::" + ex.Message, LoggingLevel.PRODUCTION_ERROR);
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                });

                // SetApartmentState must be called before Start; calling it on a started thread
                // throws.
                lthrLogoutCeanUpThread.SetApartmentState(ApartmentState.STA);
                lthrLogoutCeanUpThread.Start();
            }
            catch (Exception lobjException)
            {
                // Reached if creating or starting the helper thread fails: the same in-memory
                // cleanup as LogoutProcess's catch runs, but none of the UI teardown does.
                MainFrame.SaveChatHistoryConfigfile();
                ConversationRepository.ResetConversationList();
                FileUtilities.FenrodorImages_Cache.Clear();
                FileUtilities.FenrodorUniqueChatID.Clear();
                ChatManager.conversationList.Clear();
                Helper.WriteToLogFile("UC_Footer LogoutProcess " + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }


        /// <summary>
        /// Final step of the local sign-out. It updates MainFrame's signed-out UI, records a
        /// "Logout" analytics event, sets the logged-in state to 0 in both Constants and the
        /// persisted user document, resets the last message receive time to its constant, saves the
        /// document and releases the tray sync icon. doLogout only contacts the server while
        /// LoggedInState is 1, so after this it takes its offline branch.
        /// </summary>
        private void StartLogouUiChanges()
        {
            try
            {
                MainFrameControl.UpdateLogoutUI("OK");
                GoogleAnalyticsLogger.LogEvent("Account Management", "Logout", "Success - ");
                Constants.loggedInState = 0;
                DocUserConfig.document.LoggedInState = 0;
                DocUserConfig.document.lastMessageReceiveTime = Constants.LAST_MESSAGE_RECEIVE_TIME;
                DocUserConfig.SaveUserDocumentConfig();

                if (MainFrameControl.SyncTaskBarIconHandle != null)
                {
                    // The handle is nulled right after Dispose so that this check, and the same
                    // one in OnLogoutResponse, does not dispose the icon a second time.
                    MainFrameControl.SyncTaskBarIconHandle.MyNotifyIconSync.Dispose();
                    MainFrameControl.SyncTaskBarIconHandle = null;	
                }
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("LogoutProcess StartLogouUiChanges::" + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Closes each secondary window that is open. The two profile window references are also
        /// set to null, so later null checks on MainFrame see them as closed.
        /// </summary>
        private void CloseWindows()
        {
            try
            {
                if (MainFrameControl.headertabUserControl.composewindow != null)
                {
                    MainFrameControl.headertabUserControl.composewindow.Close();
                }

                if (MainFrameControl.chatAddMenuBar.invitecall != null)
                {   
                    MainFrameControl.chatAddMenuBar.invitecall.Close();

                }

                if (MainFrameControl.OtherUserProfileWindow != null)
                {
                    MainFrameControl.OtherUserProfileWindow.Close();
                    MainFrameControl.OtherUserProfileWindow = null;
                }

                if (MainFrameControl.LoggedInUserProfileWindow != null)
                {
                    MainFrameControl.LoggedInUserProfileWindow.Close();
                    MainFrameControl.LoggedInUserProfileWindow = null;
                }

                if (MainFrameControl.pushChannel != null)
                {
                    // The notify-icon flag on the push channel is turned off before any
                    // notification popup is closed.
                    MainFrameControl.pushChannel.QNotifyIcon = false;
                    MainFrameControl.pushChannel.closenotificatioPopup();
                }

            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("LogoutProcess CloseWindows::" + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Empties the chat colleague collections. The working list is cleared and then released to
        /// null. Changes_People_Team_Table is called before the master list is cleared, so it still
        /// sees the populated list. The inner catch logs list failures under its own message; the
        /// outer one covers reaching the control itself.
        /// </summary>
        private void CleanColleaguesList()
        {
            try
            {
                if (MainFrameControl.chatColleaguesListControl != null)
                {
                    try
                    {
                        if (MainFrameControl.chatColleaguesListControl.chatColleagueList != null)
                        {
                            MainFrameControl.chatColleaguesListControl.chatColleagueList.Clear();
                            MainFrameControl.chatColleaguesListControl.chatColleagueList = null;
                        }

                        if (MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                        {
                            MainFrameControl.chatColleaguesListControl.Changes_People_Team_Table();
                            MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Clear();
                        }

                        
                    }
                    catch (Exception lobjException)
                    {
                        Helper.WriteToLogFile("LogoutProcess chatColleagueList.Rows.Clear::" + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
                    }
                }
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("UC_Footer CleanColleaguesList " + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Stops background and search activity tied to the session. It stops the colleague image
        /// refresh thread and cancels a running search, which resets every tab's search UI. It also
        /// sets the notification read-state flag, hides the unread feeds badge and closes the tab
        /// chat screen. CancelSearch runs only when MainFrame reports search mode, which only
        /// Start_Tabchat_Search and the timer tick set.
        /// </summary>
        private void StopThread_Search()
        {
            try
            {
                MainFrameControl.chatColleaguesListControl.stopRefreshImageThread();
                if (MainFrameControl.isInSearchMode)
                {
                    MainFrameControl.footerUserControl.CancelSearch();
                }
                
                MainFrameControl.NotificationControl.IsReadUnreadNotification = true;
                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = System.Windows.Visibility.Collapsed;

                if(MainFrameControl.tabchatscreen!=null)
                {
                    // logoutProcessStarted is set before Close, so it is already true while the
                    // chat screen closes.
                    MainFrameControl.tabchatscreen.logoutProcessStarted = true;
                    MainFrameControl.tabchatscreen.Close();
                }
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("UC_Footer StopThread_Search " + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Sends a disconnect request on the push channel with the argument true; without a channel
        /// it does nothing beyond the check.
        /// </summary>
        private void SendSocketDisconnect()
        {
            try
            {
                if (MainFrameControl.pushChannel != null)
                {
                    Helper.WriteToLogFile("calling sendDisconnectRequest() from doLogout", LoggingLevel.DEVELOPMENT);
                    MainFrameControl.pushChannel.sendDisconnectRequest(true);
                }
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("UC_Footer SendSocketDisconnect " + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Handles the connector's LogoutResponseEvent, subscribed in doLogout, by posting all work
        /// to MainFrame's dispatcher at Background priority. strError starts as the raw response
        /// text. If the response parses into a DataSet with an "error" table whose first row has a
        /// non-empty "message", that message replaces it. For example, a message of "Session
        /// expired" reaches UpdateLogoutUI as-is, and the analytics label becomes "Success -
        /// Session expired". It then applies the same state reset as StartLogouUiChanges.
        /// </summary>
        public void OnLogoutResponse(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                // sender must be a SoldaFen carrying the connector and response; any other type
                // makes the cast throw inside the dispatcher callback.
                SoldaFen objSoldaFen = (SoldaFen)sender;
                // Removing a freshly built delegate works because delegate removal matches on
                // target and method, so this instance's handler is detached from the connector
                // after one response.
                objSoldaFen.mobjConnector.LogoutResponseEvent -= new FenroDorJsonConnector.NotifyLogoutResponseEvent(OnLogoutResponse);

                string strError = objSoldaFen.requestData.strResponse;

                if (MainFrameControl.pushChannel != null)
                {
                    MainFrameControl.pushChannel.IslogoutprocessEnabled = true;
                }

                DataSet aMangoDataSet;
                // The parsed DataSet may be null, in which case the raw response text is kept as
                // the message.
                aMangoDataSet = objSoldaFen.mobjConnector.GetDataSetFromJSON(strError);

                if (aMangoDataSet != null)
                {
                    if (aMangoDataSet.Tables.Contains("error"))
                    {
                        DataTable aErrorDetails = aMangoDataSet.Tables["error"];
                        string strMessage;

                        strMessage = aErrorDetails.Rows[0]["message"].ToString();
                        if (strMessage != string.Empty)
                        {
                            strError = strMessage;
                        }
                    }
                }

                MainFrameControl.UpdateLogoutUI(strError);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Logout", "Success - " + strError);
                Constants.loggedInState = 0;
                DocUserConfig.document.LoggedInState = 0;
                DocUserConfig.document.lastMessageReceiveTime = Constants.LAST_MESSAGE_RECEIVE_TIME;
                DocUserConfig.SaveUserDocumentConfig();

                if (MainFrameControl.SyncTaskBarIconHandle != null)
                {
                    MainFrameControl.SyncTaskBarIconHandle.MyNotifyIconSync.Dispose();
                    MainFrameControl.SyncTaskBarIconHandle = null;	
                }


                // The response object is released last, after its response text and connector have
                // been read.
                objSoldaFen.nullifySoldaFenDataObject(objSoldaFen);
                MainFrameControl.isInLogoutProcess = false;

            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Server-side sign-out. Only when the persisted LoggedInState is 1 and a CurrentSite is
        /// known does it build a connector for the site URL, subscribe OnLogoutResponse and call
        /// LogoutSession. The UI update then arrives through OnLogoutResponse. When not logged in,
        /// it posts UpdateLogoutUI with an empty string at Normal priority. Logged in with no
        /// CurrentSite does nothing. Exceptions are logged and reported as a "Failed" analytics
        /// event.
        /// </summary>
        public void doLogout()
        {

            try
            {
                string lstrRes = string.Empty;
               
                    if (DocUserConfig.document.LoggedInState == 1)
                    {
                        if (MainFrameControl.CurrentSite != null)
                        {
                            FenroDorJsonConnector aFenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                            aFenroDorJsonConnector.LogoutResponseEvent += OnLogoutResponse;
                            // The endpoint is the site's URL with the path /api/logout.json
                            // appended.
                            lstrRes = aFenroDorJsonConnector.LogoutSession(MainFrameControl.CurrentSite.URL + "/api/logout.json",false);
                        }
                    }
                    else
                    {
                        // lstrRes is still the empty string on this branch, so UpdateLogoutUI
                        // receives "".
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoUpdateUIDelegate(MainFrameControl.UpdateLogoutUI), lstrRes);
                    }
                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Footer doLogout " + ex.Message, LoggingLevel.PRODUCTION_ERROR);
                GoogleAnalyticsLogger.LogEvent("Account Management", "Logout", "Failed - " + ex.Message);
            }
        }

        /// <summary>
        /// Persists the notification sound choice and copies the check state to the matching main
        /// window menu item and to MainFrame's flag, keeping both menus in step.
        /// </summary>
        private void mnuNotificationSound_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DocUserConfig.document.notificationSound = mnuNotificationSound.IsChecked;
            DocUserConfig.SaveUserDocumentConfig();

            MainFrameControl.mainApplicationWindowObject.mnuNotificationSound.IsChecked = mnuNotificationSound.IsChecked;
            MainFrameControl.notificationSoundEnable = mnuNotificationSound.IsChecked;
        }

        /// <summary>
        /// Same pattern as the notification sound toggle: persist, mirror to the main window menu,
        /// then update MainFrame's flag.
        /// </summary>
        private void mnuChatSound_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DocUserConfig.document.ChatSound = mnuChatSound.IsChecked;
            DocUserConfig.SaveUserDocumentConfig();

            MainFrameControl.mainApplicationWindowObject.mnuChatSound.IsChecked = mnuChatSound.IsChecked;
            MainFrameControl.ChatSoundEnable = mnuChatSound.IsChecked;
        }

        /// <summary>
        /// An empty tab name makes OpenPrefrenceWindow use the parameterless window constructor,
        /// opening preferences at their default tab.
        /// </summary>
        public void mnuAdvanceSetting_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenPrefrenceWindow(string.Empty);
        }

        /// <summary>
        /// Docks the main window as an application bar on the right screen edge. A docked chat
        /// screen is undocked first. The dock and undock icons are swapped, the window leaves the
        /// taskbar and shows its left border, the static dock flag is set, and the menu header is
        /// changed to offer undocking. Unlike undocking, this handler has no try/catch.
        /// </summary>
        public void imgDock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MainFrameControl.tabchatscreen != null && MainFrameControl.tabchatscreen.IsinDockState)        //If Chat is in Dock State
            {
                MainFrameControl.tabchatscreen.imgUnDock_MouseLeftButtonDown(null, null);
            }

            AppBarFunctions.SetAppBar(MainFrameControl.mainApplicationWindowObject, ABEdge.RIGHT);

            imgDock.Visibility = System.Windows.Visibility.Hidden;
            imgUnDock.Visibility = System.Windows.Visibility.Visible;
            MainFrameControl.mainApplicationWindowObject.ShowInTaskbar = false;
            MainFrameControl.mainApplicationWindowObject.FrameLeftBorder.Visibility = System.Windows.Visibility.Visible;
            MainWindow.isInDockState = true;
            MainFrameControl.mainApplicationWindowObject.mnuDockUndock.Header = "Undock window";
            Window mainWindow = MainFrameControl.mainApplicationWindowObject;
            mainWindow.WindowState = WindowState.Normal;            //if the Main Window is in Max State

            GoogleAnalyticsLogger.LogEvent("Global Actions", "Dock");
        }

        /// <summary>
        /// Reverses imgDock_MouseLeftButtonDown: the app bar registration is removed, icons are
        /// swapped back, the window returns to the taskbar, the dock flag is cleared and maximize
        /// is disabled. Exceptions are logged.
        /// </summary>
        public void imgUnDock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                AppBarFunctions.SetAppBar(MainFrameControl.mainApplicationWindowObject, ABEdge.NONE);

                imgDock.Visibility = System.Windows.Visibility.Visible;
                imgUnDock.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.mainApplicationWindowObject.ShowInTaskbar = true;
                MainFrameControl.mainApplicationWindowObject.FrameLeftBorder.Visibility = System.Windows.Visibility.Hidden;
                MainWindow.isInDockState = false;
                MainFrameControl.mainApplicationWindowObject.mnuDockUndock.Header = "Dock window to right";
                Window mainWindow = MainFrameControl.mainApplicationWindowObject;
                WindowHelper.DisableMaximize(mainWindow);
                GoogleAnalyticsLogger.LogEvent("Global Actions", "UnDock");
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("Footer imgUnDock_MouseLeftButtonDown Ex_" + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Closes the last open popup menu when the mouse enters the footer, unless
        /// UC_NotificationFeedsList reports a popup click in progress.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!UC_NotificationFeedsList.IspopupClick && MainFrame.lastPopupMenu != null)
            {
                MainFrame.lastPopupMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Runs before the key's character reaches txtSearch, so searchText holds the text as it
        /// was before this key press. Per tab: Return starts an immediate search unless one is
        /// running, and tabs 2 and 3 also require non-empty text. Tab does nothing. Any other key
        /// switches the footer into search mode by hiding the options menu and dock grid and
        /// showing the cancel icon. Tab 3 is ignored entirely while InboxControl is null. Then the
        /// debounce timer is restarted for keys other than Return and Tab.
        /// </summary>
        public void txtSearch_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            string searchText = txtSearch.Text;   // for checking whether the value in txtSearch Changes or not
            if (lblSearchText.Visibility == System.Windows.Visibility.Visible)
                lblSearchText.Visibility = System.Windows.Visibility.Hidden;

            // Tab 2 targets the chat colleagues list through Start_Tabchat_Search.
            if (MainFrameControl.selectedTab == 2)
            {
                searchText = txtSearch.Text;
                if (e.Key == Key.Return && txtSearch.Text != string.Empty)
                {
                    if (!searchProcessStarted)
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Visible;

                        Start_Tabchat_Search();

                        btnSearch.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
                else if (e.Key == Key.Tab)
                {

                }
                else
                {
                    if (gridOptionMenu.Visibility == System.Windows.Visibility.Visible)
                    {
                        gridOptionMenu.Visibility = System.Windows.Visibility.Hidden;
                        gridDock.Visibility = System.Windows.Visibility.Hidden;
                        imgCancelSearch.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else if (MainFrameControl.selectedTab == 3)
            {
                if (MainFrameControl.InboxControl != null)
                {
                    searchText = txtSearch.Text;
                    if (e.Key == Key.Return && txtSearch.Text != string.Empty)
                    {
                        if (!searchProcessStarted)
                        {
                            SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                            Start_Tabinbox_Search();
                            btnSearch.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                    else if (e.Key == Key.Tab)
                    {

                    }
                    else
                    {
                        if (gridOptionMenu.Visibility == System.Windows.Visibility.Visible)
                        {
                            gridOptionMenu.Visibility = System.Windows.Visibility.Hidden;
                            gridDock.Visibility = System.Windows.Visibility.Hidden;
                            imgCancelSearch.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
            else if (MainFrameControl.selectedTab == 0)
            {
                searchText = txtSearch.Text;
                // Tabs 0 and 1 do not test for empty text on Return, so Return in an empty box
                // starts a search with an empty string.
                if (e.Key == Key.Return)
                {
                    if (!searchProcessStarted)
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                        Start_Tabupdate_Search();
                        btnSearch.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
                else if (e.Key == Key.Tab)
                {

                }
                else
                {
                    if (gridOptionMenu.Visibility == System.Windows.Visibility.Visible)
                    {
                        gridOptionMenu.Visibility = System.Windows.Visibility.Hidden;
                        gridDock.Visibility = System.Windows.Visibility.Hidden;
                        imgCancelSearch.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else if (MainFrameControl.selectedTab == 1)
            {
                searchText = txtSearch.Text;
                if (e.Key == Key.Return)
                {
                    if (!searchProcessStarted)
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                        Start_TabFile_Search();
                        btnSearch.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
                else if (e.Key == Key.Tab)
                {

                }
                else
                {
                    if (gridOptionMenu.Visibility == System.Windows.Visibility.Visible)
                    {
                        gridOptionMenu.Visibility = System.Windows.Visibility.Hidden;
                        gridDock.Visibility = System.Windows.Visibility.Hidden;
                        imgCancelSearch.Visibility = System.Windows.Visibility.Visible;
                    }
                }
               
            }
            // The timer is built once and kept; later key presses reuse it.
            if (searchTimer == null)
            {
                searchTimer = new System.Windows.Threading.DispatcherTimer();
                searchTimer.Tick += new EventHandler(searchTimer_Tick);
                searchTimer.Interval = TimeSpan.FromSeconds(0.5);
            }
            // Return and Tab leave the timer alone, so Return's immediate search is not repeated.
            // If earlier typing left the timer running, its tick finds searchProcessStarted true
            // and only stops the timer.
            if (e.Key != Key.Return && e.Key != Key.Tab)
            {
                
                if (!searchProcessStarted)
                {
                    // Stop then Start restarts the 0.5 second countdown, because Start on a
                    // DispatcherTimer that is already running does not move its deadline. Example:
                    // typing "a" into an empty box skips this (searchText is "") and starts the
                    // timer; "b" 0.2 s later finds "a" and a running timer, so the tick moves from
                    // 0.5 s to 0.7 s and then searches for "ab".
                    if (searchText != string.Empty && searchTimer.IsEnabled)
                    {
                        searchTimer.Stop();
                        searchTimer.IsEnabled = false;
                    }
                }
                else
                {
                    // After a search has run, the next typed key clears the flag, so the upcoming
                    // tick is allowed to search again with the new text.
                    searchProcessStarted = false;
                }
                searchTimer.Start();
                searchTimer.IsEnabled = true;
            }
        }
         /// <summary>
         /// Immediate file sync search for Return. It sets the search flag, swaps the file sync
         /// header to its search grid showing "Searching...", clears the global search string and
         /// calls fileSyncControl.Search with the footer text on the UI thread.
         /// </summary>
         public void Start_TabFile_Search()
        {
            try
            {
                searchProcessStarted = true;
                MainFrameControl.FileSyncHeader.gridSearch.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.FileSyncHeader.gridSyncHeader.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.FileSyncHeader.txtSearch.Text = "Searching...";
                SeldaTra.Constants.SEARCH_TEXTBOX_STRING = "";
                btnSearch.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.fileSyncControl.Search(txtSearch.Text);
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("Footer Start_TabFile_Search Ex_" + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Immediate notification search for Return: it swaps the notification header to its search
        /// grid, clears the global search string and searches with the footer text on the UI
        /// thread.
        /// </summary>
        public void Start_Tabupdate_Search()
        {
            try
            {
                searchProcessStarted = true;
                MainFrameControl.notificationheaderControl.gridSearch.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.notificationheaderControl.gridNotificationHeader.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.notificationheaderControl.txtSearch.Text = "Searching...";
                SeldaTra.Constants.SEARCH_TEXTBOX_STRING = "";
                MainFrameControl.NotificationControl.Search(txtSearch.Text);
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("Footer Start_Tabupdate_Search Ex_" + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }

        }
        /// <summary>
        /// Immediate inbox search for Return. It uses the chat menu bar's search grid as its
        /// header, the same header as the chat colleague search.
        /// </summary>
        public void Start_Tabinbox_Search()
        {
            try
            {
                searchProcessStarted = true;
                MainFrameControl.chatAddMenuBar.gridChatSearch.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.chatAddMenuBar.gridChatHeader.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.chatAddMenuBar.txtSearch.Text = "Searching...";
                SeldaTra.Constants.SEARCH_TEXTBOX_STRING = "";
                MainFrameControl.InboxControl.Search(txtSearch.Text);
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("Footer Start_Tabinbox_Search Ex_" + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        /// <summary>
        /// Immediate chat colleague search for Return. It is the only Start_Tab*_Search method that
        /// also sets MainFrame's isInSearchMode, which StopThread_Search checks before cancelling.
        /// </summary>
        public void Start_Tabchat_Search()
        {
            try
            {
                searchProcessStarted = true;
                MainFrameControl.isInSearchMode = true;

                MainFrameControl.chatAddMenuBar.gridChatSearch.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.chatAddMenuBar.gridChatHeader.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.chatAddMenuBar.txtSearch.Text = "Searching...";
                SeldaTra.Constants.SEARCH_TEXTBOX_STRING = "";
                MainFrameControl.chatColleaguesListControl.searchColleague(txtSearch.Text);
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("Footer Start_Tabchat_Search Ex_" + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }
        /// <summary>
        /// Signature of the per-tab search helpers. The tick calls them with BeginInvoke, which
        /// queues each one on a thread-pool thread.
        /// </summary>
        delegate void DoWorkOneArgDelegate(string psearchString);
        /// <summary>
        /// Debounce tick. It acts only when no search is running. For the selected tab, non-empty
        /// text shows progress, switches that tab's header to search mode, sets
        /// searchProcessStarted and isInSearchMode, and queues the tab's helper off the UI thread.
        /// Empty text hides progress and calls CancelSearch, which resets every tab's search UI.
        /// The timer is stopped on every path, so each pause in typing yields at most one tick.
        /// </summary>
        public void searchTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside searchTimer_Tick 1----", LoggingLevel.DEVELOPMENT);
            if (!searchProcessStarted)
            {
                string searchString = txtSearch.Text;   // for checking whether the value in txtSearch Changes or not
                if (MainFrameControl.selectedTab == 2)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                        MainFrameControl.chatAddMenuBar.gridChatSearch.Visibility = System.Windows.Visibility.Visible;
                        MainFrameControl.chatAddMenuBar.gridChatHeader.Visibility = System.Windows.Visibility.Hidden;
                        MainFrameControl.chatAddMenuBar.txtSearch.Text = "Searching...";
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = System.Windows.Visibility.Hidden;
                        btnSearch.Visibility = System.Windows.Visibility.Hidden;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkOneArgDelegate doWorkDelegate = new DoWorkOneArgDelegate(searchColleague);
                        // searchColleague calls the colleague list directly on the pool thread;
                        // the other helpers marshal their work back with Dispatcher.Invoke.
                        doWorkDelegate.BeginInvoke(txtSearch.Text, null, null);
                    }
                    else
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        btnSearch.Visibility = System.Windows.Visibility.Visible;
                        CancelSearch();
                        MainFrameControl.chatColleaguesListControl.setDataContextToListView(false);
                    }
                }
                else if (MainFrameControl.selectedTab == 3)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = System.Windows.Visibility.Hidden;
                        btnSearch.Visibility = System.Windows.Visibility.Hidden;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkOneArgDelegate dispeatcherdinboxSearch = new DoWorkOneArgDelegate(SearchInboxVM);
                        dispeatcherdinboxSearch.BeginInvoke(txtSearch.Text, null, null);
                    }

                    else
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        btnSearch.Visibility = System.Windows.Visibility.Visible;
                        // On tab 3 with an empty box, an inbox search with "" is queued before
                        // CancelSearch, which itself re-runs the inbox search with "" when
                        // InboxControl exists.
                        DoWorkOneArgDelegate dispeatcherdinboxSearch = new DoWorkOneArgDelegate(SearchInboxVM);
                        dispeatcherdinboxSearch.BeginInvoke(txtSearch.Text, null, null);
                        CancelSearch();
                        MainFrameControl.chatColleaguesListControl.setDataContextToListView(false);
                        
                    }
                }
                else if (MainFrameControl.selectedTab == 0)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        MainFrameControl.notificationheaderControl.gridSearch.Visibility = System.Windows.Visibility.Visible;
                        MainFrameControl.notificationheaderControl.gridNotificationHeader.Visibility = System.Windows.Visibility.Hidden;
                        MainFrameControl.notificationheaderControl.txtSearch.Text = "Searching...";
                        SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = System.Windows.Visibility.Hidden;
                        btnSearch.Visibility = System.Windows.Visibility.Hidden;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkOneArgDelegate doWorkDelegate = new DoWorkOneArgDelegate(SearchNotification);
                        doWorkDelegate.BeginInvoke(txtSearch.Text, null, null);
                    }
                    else
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        btnSearch.Visibility = System.Windows.Visibility.Visible;
                        DoWorkOneArgDelegate doWorkDelegate = new DoWorkOneArgDelegate(SearchNotification);
                        doWorkDelegate.BeginInvoke(txtSearch.Text, null, null);
                        CancelSearch();
                        // The notification list is reloaded later through the dispatcher, and only
                        // while MainFrame reports the network as available.
                        MainFrameControl.Dispatcher.BeginInvoke(new Action(()=>{
                            if (MainFrameControl.isNetworkAvailable)
                            {
                                MainFrameControl.NotificationControl.setItemSource();
                            }
                        }));
                    }
                }
                else if (MainFrameControl.selectedTab == 1)
                {
                    if (txtSearch.Text != string.Empty)
                    {
                        MainFrameControl.FileSyncHeader.gridSearch.Visibility = System.Windows.Visibility.Visible;
                        MainFrameControl.FileSyncHeader.gridSyncHeader.Visibility = System.Windows.Visibility.Hidden;
                        MainFrameControl.FileSyncHeader.txtSearch.Text = "Searching...";
                        SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                        MainFrameControl.footerUserControl.lblSearchText.Visibility = System.Windows.Visibility.Hidden;
                        btnSearch.Visibility = System.Windows.Visibility.Hidden;
                        searchProcessStarted = true;
                        MainFrameControl.isInSearchMode = true;
                        DoWorkOneArgDelegate doWorkDelegate = new DoWorkOneArgDelegate(SearchSync);
                        doWorkDelegate.BeginInvoke(txtSearch.Text, null, null);
                    }
                    else
                    {
                        SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        btnSearch.Visibility = System.Windows.Visibility.Visible;
                        CancelSearch();
                        // The file sync tab's empty-box path resets the chat colleague list view
                        // as well; CancelSearch has already re-run the file sync search with "".
                        MainFrameControl.chatColleaguesListControl.setDataContextToListView(false);
                        
                    }
                }
            }
            searchTimer.Stop();
        }
        private delegate void DoLogoutDelegate();
        /// <summary>
        /// Matches MainFrame.UpdateLogoutUI so doLogout can post it through Dispatcher.BeginInvoke
        /// with one string argument.
        /// </summary>
        private delegate void DoUpdateUIDelegate(string errorMessage);
        private delegate void UpdateUIDelegate();
        /// <summary>
        /// Used to run doEmailLog and MainFrame.ReportAProblem off the UI thread with the domain
        /// URL and login ID.
        /// </summary>
        private delegate void DoLogWork(string strDomain, string strUserID);

        /// <summary>
        /// Called on a pool thread, but all of its work runs inside one synchronous
        /// Dispatcher.Invoke, so the UI thread is busy for the whole file sync search. Wait cursors
        /// are set on the main window, the frame and the footer, and progress is shown. The search
        /// runs, then the arrow cursors return, progress hides and the file sync header reads
        /// "Search Results".
        /// </summary>
        private void SearchSync(string searchText)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Wait;
                MainFrameControl.Cursor = Cursors.Wait;
                this.Cursor = Cursors.Wait;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.footerUserControl.btnSearch.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.FileSyncHeader.txtSearch.Text = "Searching...";
                MainFrameControl.fileSyncControl.Search(searchText);
                
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                MainFrameControl.Cursor = Cursors.Arrow;
                this.Cursor = Cursors.Arrow;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.footerUserControl.btnSearch.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.FileSyncHeader.txtSearch.Text = "Search Results";
            }));
        }

        /// <summary>
        /// Same pattern as SearchSync for the notification list. The notification header text is
        /// blanked first and set to "Search Results" afterwards.
        /// </summary>
        private void SearchNotification(string searchText)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Wait;
                MainFrameControl.Cursor = Cursors.Wait;
                this.Cursor = Cursors.Wait;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.footerUserControl.btnSearch.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.notificationheaderControl.txtSearch.Text = "";
                MainFrameControl.NotificationControl.Search(searchText);
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                MainFrameControl.Cursor = Cursors.Arrow;
                this.Cursor = Cursors.Arrow;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.footerUserControl.btnSearch.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.notificationheaderControl.txtSearch.Text = "Search Results";
            }));
        }

        /// <summary>
        /// Same pattern for the inbox. The null checks run inside the dispatcher callback, so they
        /// test MainFrame and InboxControl as they are when the callback runs, not when it was
        /// queued.
        /// </summary>
        private void SearchInboxVM(string psearchstring)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (MainFrameControl == null || MainFrameControl.InboxControl == null)
                {
                    return;
                }
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Wait;
                MainFrameControl.Cursor = Cursors.Wait;
                this.Cursor = Cursors.Wait;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.footerUserControl.btnSearch.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.chatAddMenuBar.txtSearch.Text = "";
                MainFrameControl.InboxControl.Search(psearchstring);
                MainFrameControl.mainApplicationWindowObject.Cursor = Cursors.Arrow;
                MainFrameControl.Cursor = Cursors.Arrow;
                this.Cursor = Cursors.Arrow;
                MainFrameControl.footerUserControl.SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                MainFrameControl.footerUserControl.btnSearch.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.chatAddMenuBar.txtSearch.Text = "Search Results";
            }));
        }

        /// <summary>
        /// Timer-path helper for tab 2. It runs on whatever thread calls it and forwards the text
        /// to the colleague list.
        /// </summary>
        public void searchColleague(string psearchString)
        {
            MainFrameControl.chatColleaguesListControl.searchColleague(psearchString);
        }

        /// <summary>
        /// Restores the chat tab from search mode: progress hidden, search button and placeholder
        /// text restored, chat header shown again. The chat menu bar's search text is put back to
        /// "Searching..." for the next search. The box must still hold its text when it is tested
        /// below, before it is cleared, so that the colleague list reset is posted only when a
        /// search had text.
        /// </summary>
        public void setChatHeader()
        {
            SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
            btnSearch.Visibility = System.Windows.Visibility.Visible;
            MainFrameControl.footerUserControl.lblSearchText.Content = "Search";
            MainFrameControl.footerUserControl.lblSearchText.ToolTip = "Search";
            MainFrameControl.chatAddMenuBar.gridChatSearch.Visibility = System.Windows.Visibility.Hidden;
            MainFrameControl.chatAddMenuBar.gridChatHeader.Visibility = System.Windows.Visibility.Visible;
            MainFrameControl.chatAddMenuBar.txtSearch.Text = "Searching...";
            if (txtSearch.Text != string.Empty)
            {
                MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MainFrameControl.isNetworkAvailable)
                    {
                        MainFrameControl.chatColleaguesListControl.setDataContextToListView(false);
                    }
                }));
            }
            txtSearch.Text = string.Empty;
            SeldaTra.Constants.SEARCH_TEXTBOX_STRING = string.Empty;
        }

        /// <summary>
        /// Leaves search mode on the cancel icon click. e may be null when the method is called
        /// directly, in which case the event is not marked handled.
        /// </summary>
        public void imgCancelSearch_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mobjMainFrameControl.footerUserControl.txtSearch.Visibility = Visibility.Hidden;
            lblSearchText.Visibility = Visibility.Visible;
            CancelSearch();
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Resets search state on every tab, whichever one was searching. The footer menu and dock
        /// return and setChatHeader restores the chat tab. The inbox and file sync searches re-run
        /// with the now empty box. The notification header is restored and its list reloaded
        /// through the dispatcher when the network is available. searchProcessStarted is cleared
        /// last, so the next tick or Return may search again.
        /// </summary>
        public void CancelSearch()
        {
            gridOptionMenu.Visibility = System.Windows.Visibility.Visible;
            gridDock.Visibility = System.Windows.Visibility.Visible;
            imgCancelSearch.Visibility = System.Windows.Visibility.Hidden;
            SeldaTra.Constants.SEARCH_TEXTBOX_STRING = "";
            MainFrameControl.isInSearchMode = false;
            setChatHeader();
            if (MainFrameControl.InboxControl != null)
            {
                MainFrameControl.isInSearchMode = false;
                SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                btnSearch.Visibility = System.Windows.Visibility.Visible;
                
                txtSearch.Text = string.Empty;
                
                // txtSearch was cleared on the line above, so this passes the empty string to the
                // inbox search.
                MainFrameControl.InboxControl.Search(txtSearch.Text);
            }
            MainFrameControl.isInSearchMode = false;
            MainFrameControl.FileSyncHeader.gridSearch.Visibility = System.Windows.Visibility.Hidden;
            MainFrameControl.FileSyncHeader.gridSyncHeader.Visibility = System.Windows.Visibility.Visible;
            MainFrameControl.FileSyncHeader.txtSearch.Text = "Searching...";
            SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
            btnSearch.Visibility = System.Windows.Visibility.Visible;
            
            txtSearch.Text = string.Empty;
            // The box is empty again here, so the file sync search also receives "".
            MainFrameControl.fileSyncControl.Search(txtSearch.Text);
            MainFrameControl.isInSearchMode = false;
            SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
            btnSearch.Visibility = System.Windows.Visibility.Visible;
            MainFrameControl.footerUserControl.lblSearchText.Content = "Search";
            MainFrameControl.footerUserControl.lblSearchText.ToolTip = "Search";
            MainFrameControl.notificationheaderControl.gridSearch.Visibility = System.Windows.Visibility.Hidden;
            MainFrameControl.notificationheaderControl.gridNotificationHeader.Visibility = System.Windows.Visibility.Visible;
            MainFrameControl.notificationheaderControl.txtSearch.Text = "Searching...";
            MainFrameControl.Dispatcher.BeginInvoke(new Action(()=>
                {
                    if (MainFrameControl.isNetworkAvailable)
                    {
                        MainFrameControl.NotificationControl.setItemSource();
                    }
                }));
            
            txtSearch.Text = string.Empty;
            SeldaTra.Constants.SEARCH_TEXTBOX_STRING = string.Empty;

            txtSearch.Text = string.Empty;
            searchProcessStarted = false;
        }
        /// <summary>
        /// Lighter reset than CancelSearch that touches only the footer and MainFrame's search mode
        /// flag. No tab's results are re-searched or reloaded, and searchProcessStarted is left as
        /// it is.
        /// </summary>
        public void ClearSearchUI()
        {
            gridOptionMenu.Visibility = System.Windows.Visibility.Visible;
            gridDock.Visibility = System.Windows.Visibility.Visible;
            imgCancelSearch.Visibility = System.Windows.Visibility.Hidden;
            SeldaTra.Constants.SEARCH_TEXTBOX_STRING = "";
            MainFrameControl.isInSearchMode = false;

            SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
            btnSearch.Visibility = System.Windows.Visibility.Visible;
            txtSearch.Text = string.Empty;
        }

        /// <summary>
        /// Opens the help page in the default browser.
        /// </summary>
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            Helper.LaunchURLInDefaultBrowser("https://help.example/windows-client");
        }

        private void mnuPauseSync_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; negating null yields null, so an indeterminate pause
            // box stays indeterminate.
            MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked = !MainFrameControl.FileSyncStatusActivity.ChkPauseButton.IsChecked;
        }

        private void mnuSyncSummary_Click(object sender, RoutedEventArgs e)
        {
            // Forwards to the main window's own handler with null sender and arguments; this also
            // applies to the two forwarding handlers below.
            MainFrameControl.mainApplicationWindowObject.mnuSyncSummary_Click(null, null);
        }

        private void mnuNotificationPopup_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.mainApplicationWindowObject.mnupopup_Click(null, null);
        }

        private void mnuRestartSync_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.mainApplicationWindowObject.mnuRestart_Sync_Click(null, null);
        }

        /// <summary>
        /// Reads the domain URL and login ID from the login control before anything else. With
        /// MainFrame.isOutlookInstalled true and no log email already being built, it shows the
        /// "Please wait..." overlay and queues doEmailLog on a pool thread. If one is already in
        /// progress, the click does nothing. Without the mail client, or on any exception, it shows
        /// the overlay, displays the default failure message and records an analytics event.
        /// </summary>
        public void mnuEmailSyncLogs_Click(object sender, RoutedEventArgs e)
        {
            string strDomainURL = MainFrameControl.loginUserControl.txtDomainURL.Text;
            string strLoginID = MainFrameControl.loginUserControl.txtLoginID.Text;
            try
            {
                if (MainFrame.isOutlookInstalled)
                {
                    // createEmailwithLogsIsInProcess guards against a second click starting a
                    // parallel build; UpdateEmailLogUI sets it back to false when the work
                    // finishes.
                    if (!MainFrame.createEmailwithLogsIsInProcess)
                    {
                        MainFrame.emailLogFilePath = string.Empty;
                        MainFrameControl.txtMessage.Text = "Please wait...";
                        MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                        DoLogWork doLogWork = new DoLogWork(doEmailLog);
                        doLogWork.BeginInvoke(strDomainURL, strLoginID, null, null);
                    }
                }
                else
                {
                    MainFrame.emailLogFilePath = string.Empty;
                    MainFrameControl.txtMessage.Text = "Please wait...";
                    MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                    MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Outlook not available.");
                }
            }
            catch
            {
                MainFrame.emailLogFilePath = string.Empty;
                MainFrameControl.txtMessage.Text = "Please wait...";
                MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
                GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Cannot start Microsoft Office Outlook");
            }
        }

        /// <summary>
        /// Runs on a pool thread. It builds the log email synchronously, then posts
        /// UpdateEmailLogUI to the UI thread at Normal priority with the same two arguments.
        /// </summary>
        public void doEmailLog(string strDomainURL, string strLoginID)
        {
            MainFrameControl.createEMailwithLogs(strDomainURL, strLoginID);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DoLogWork(UpdateEmailLogUI), strDomainURL, strLoginID);
        }

        /// <summary>
        /// UI-thread completion for the log email. It hides the overlay and re-enables the
        /// preference window's log buttons, then reads MainFrame.errorInAttachingLogFile. For -1 it
        /// offers to open the log folder, for 1 it shows the default failure message. It then
        /// resets the error code to 0, clears the in-process flag and the log file path, and
        /// deletes the download LOGS folder.
        /// </summary>
        public void UpdateEmailLogUI(string strDomainURL, string strLoginID)
        {
            MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Hidden;
            if (preferenceWindow != null)
            {
                preferenceWindow.emailPlzWait.Visibility = System.Windows.Visibility.Collapsed;
                preferenceWindow.emailProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                preferenceWindow.btnEmailLog.IsEnabled = true;
                preferenceWindow.btnClearLog.IsEnabled = true;
            }
            if (MainFrame.errorInAttachingLogFile == -1)
            {
                string strLogFolder = Helper.GetBelveTecApplicationDataPath() + "\\LOGS\\";
                SeldaTra.ConnectorHelper.ShowMessage("The file's size is too big to attach to email. Please view log folder and delete some older files.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "ViewCancel", "Question", MainFrameControl.mainApplicationWindowObject);
                // ConnectorHelper.mstrResult holds the dialog's answer; it is compared after
                // ToUpper, so any casing of "yes" opens Explorer at the log folder.
                if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    Process.Start("explorer.exe", strLogFolder);
                }
            }
            else if (MainFrame.errorInAttachingLogFile == 1)
            {
                MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
            }

            if (MainFrame.errorInAttachingLogFile > -1)
            {
                GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Failed : Error in Attaching log file");
            }

            MainFrame.errorInAttachingLogFile = 0;
            MainFrame.createEmailwithLogsIsInProcess = false;
            MainFrame.emailLogFilePath = string.Empty;
            try
            {
                string strDownloadLogFolder = Constants.STR_DEFAULT_DOWNLOAD_LOCATION + "\\LOGS\\";
                System.IO.DirectoryInfo logDirectory = new System.IO.DirectoryInfo(strDownloadLogFolder);
                if (System.IO.Directory.Exists(strDownloadLogFolder))
                {
                    // Delete(true) removes the folder with all of its contents; any exception from
                    // the delete is swallowed by the empty catch.
                    logDirectory.Delete(true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Restyles the search area when it is enabled or disabled. Enabled gives a white
        /// background, a fully opaque search button and a placeholder at 0.7 opacity. Disabled
        /// gives a WhiteSmoke background, the button at 0.4 and the placeholder at 0.1. The guard
        /// returns early while the frame or its footer is not yet wired up.
        /// </summary>
        private void SearchGrid_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (MainFrameControl == null || MainFrameControl.footerUserControl == null || MainFrameControl.footerUserControl.SearchGrid == null)
            {
                return;
            }

            if (e.OldValue != e.NewValue)
            {
                bool isEnabled = (bool)e.NewValue;
                if (isEnabled)
                {
                    MainFrameControl.footerUserControl.SearchGrid.Background = new SolidColorBrush(Colors.White);
                    MainFrameControl.footerUserControl.btnSearch.Opacity = 1d;
                    MainFrameControl.footerUserControl.lblSearchText.Opacity = 0.7;
                    return;
                }
                MainFrameControl.footerUserControl.SearchGrid.Background = new SolidColorBrush(Colors.WhiteSmoke);
                MainFrameControl.footerUserControl.btnSearch.Opacity = 0.4;
                MainFrameControl.footerUserControl.lblSearchText.Opacity = 0.1;
            }
        }

        public void mnuPremiumFeatures_Click(object sender, RoutedEventArgs e)
        {
            // Opens the premium features window with an empty argument.
            MainFrameControl.OpenPremiumFeatureWindow("");
        }

        /// <summary>
        /// Calls the upgrade API only while a site is known; otherwise it asks the user to sign in
        /// first. The analytics event is recorded after the try block, so it is logged even when
        /// the call throws.
        /// </summary>
        public void mnuUpgradeNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainFrameControl.CurrentSite != null)
                {
                    MainFrameControl.callUpgradeToEnterpriseAPI(MainFrameControl.mainApplicationWindowObject);
                }
                else
                {
                    SeldaTra.ConnectorHelper.ShowMessage("Please sign in to upgrade", "FenroDor for Windows", "OK", "Exclamation", MainFrameControl.mainApplicationWindowObject);
                }
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("mnuUpgradeNow_Click Exception_  : " + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
            GoogleAnalyticsLogger.LogEvent("Account Management", "Upgrade Now");
        }

        /// <summary>
        /// Same overlay and mail-client handling as mnuEmailSyncLogs_Click, but it has no
        /// in-process guard and runs MainFrame.ReportAProblem directly on the pool thread, with no
        /// UpdateEmailLogUI step afterwards.
        /// </summary>
        public void mnuReportAProblem_Click(object sender, RoutedEventArgs e)
        {
            string strDomainURL = MainFrameControl.loginUserControl.txtDomainURL.Text;
            string strLoginID = MainFrameControl.loginUserControl.txtLoginID.Text;
            try
            {
                if (MainFrame.isOutlookInstalled)
                {
                    MainFrame.emailLogFilePath = string.Empty;
                    MainFrameControl.txtMessage.Text = "Please wait...";
                    MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                    DoLogWork doLogWork = new DoLogWork(MainFrameControl.ReportAProblem);
                    doLogWork.BeginInvoke(strDomainURL, strLoginID, null, null);
                }
                else
                {
                    MainFrame.emailLogFilePath = string.Empty;
                    MainFrameControl.txtMessage.Text = "Please wait...";
                    MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                    MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Report a Problem", "Outlook not available.");
                }
            }
            catch
            {
                MainFrame.emailLogFilePath = string.Empty;
                MainFrameControl.txtMessage.Text = "Please wait...";
                MainFrameControl.gridMessage.Visibility = System.Windows.Visibility.Visible;
                MainFrameControl.DisplayDefaultEmailLogsFailMessage(MainFrame.emailLogFilePath);
                GoogleAnalyticsLogger.LogEvent("Global Actions", "Report a Problem", "Cannot start Microsoft Office Outlook");
            }
        }

        private void mnuOnlineHelp_Click(object sender, RoutedEventArgs e)
        {
            // Opens the same help page as mnuHelp_Click.
            Helper.LaunchURLInDefaultBrowser("https://help.example/windows-client");
        }

        /// <summary>
        /// Sets the footer border brush from a fixed hex color string through
        /// Helper.returnBrushColor; the constructor calls it once.
        /// </summary>
        public void refreshResourceBundleUI()
        {
            brdFooter.BorderBrush = new SolidColorBrush(Helper.returnBrushColor("#FFBBBBBB"));
        }

        /// <summary>
        /// Keeps the preferences window single-instance through the static preferenceWindow. A null
        /// or empty strTabName uses the default constructor; otherwise the window opens at that
        /// tab. A new window gets MainFrame and the main window as owner, clears
        /// launchFromSystemTrayMenu and is shown modally, so ShowDialog blocks until it closes. An
        /// existing window is made topmost and activated instead.
        /// </summary>
        public void OpenPrefrenceWindow(string strTabName)
        {
            try
            {
                if (preferenceWindow == null)
                {
                    if (string.IsNullOrEmpty(strTabName))
                    {
                        preferenceWindow = new FenroDorPreferencesWindow();
                    }
                    else
                    {
                        preferenceWindow = new FenroDorPreferencesWindow(strTabName);
                    }
                    preferenceWindow.MainFrameControl = MainFrameControl;
                    preferenceWindow.Owner = MainFrameControl.mainApplicationWindowObject;
                    MainFrameControl.launchFromSystemTrayMenu = false;
                    preferenceWindow.Topmost = true;
                    preferenceWindow.ShowDialog();
                }
                else
                {
                    preferenceWindow.Topmost = true;
                    preferenceWindow.Activate();
                }
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("Footer OpenPrefrenceWindow Ex_" + lobjException.Message, LoggingLevel.PRODUCTION_ERROR);
            }
        }

        private void MnuSSLInfo_Click(object sender, RoutedEventArgs e)
        {
            // Opens MainFrame's security level information window.
            MainFrameControl.OpenSecurityLevelInfoWindow();
        }

        /// <summary>
        /// Persists the auto-open chat window choice. Unlike the sound toggles, nothing is mirrored
        /// to the main window or to MainFrame.
        /// </summary>
        private void mnuAutoOpenChatWindow_Click(object sender, RoutedEventArgs e)
        {
            DocUserConfig.document.ChatScreenAutoOpenOnMessage = mnuAutoOpenChatWindow.IsChecked;
            DocUserConfig.SaveUserDocumentConfig();
        }
    }
}
