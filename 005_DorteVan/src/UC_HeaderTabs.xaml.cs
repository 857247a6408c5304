/*
 * Drives the header strip of the signed-in window, and most of what it changes lives on the
 * MainFrame assigned through MainFrameControl. Every tab click goes through SelectTab. SelectTab
 * ends a running search and records the tab on MainFrame. It then shows that tab's content grid,
 * paints the chosen header tab white with its selected picture and the others transparent with
 * unselected ones, and runs the tab's own set-up. Presence is shared through Constants.AppPresence
 * and Constants.STR_CUSTOMSTATUS_TEXT together with the local socketConnectionDown flag. The
 * compose and invite windows are each kept as a single instance whose Closed handler detaches
 * itself and clears the reference, so the next click builds a new window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DorteVan.WPFWindow;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// The header of the signed-in window: the tabs Updates (0), Sync (1), Chat (2) and Inbox (3)
    /// with their unread counts, the signed-in user's picture and presence, the compose menus, the
    /// profile menu and the invite button.
    /// </summary>
    public partial class UC_HeaderTabs : UserControl
    {
        /// <summary>
        /// Backing field of MainFrameControl. It stays null until the host assigns it, and most
        /// handlers here return early while it is null.
        /// </summary>
        private MainFrame mobjMainFrameControl;

        /// <summary>
        /// The compose window currently open, or null. OpenComposeWindow sets it and
        /// composewindow_Closed clears it.
        /// </summary>
        public ComposeWindow composewindow;
        /// <summary>
        /// The invite window currently open, or null. invitecall_Closed disposes it and clears the
        /// reference.
        /// </summary>
        public DorteVan.WPFWindow.InviteColleagues invitecall;
        public string has_default_photo = "False";
        /// <summary>
        /// Set true by checkSocketConnectedOrNotAndSetNetworkUnavailableGrid when the push
        /// connection is lost. It is cleared when the connection returns or when a real presence is
        /// set. While it is true, SetPresenceandCustomStatus displays Offline.
        /// </summary>
        public bool socketConnectionDown;

        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        public UC_HeaderTabs()
        {
            InitializeComponent();
            // MainFrameControl is still null inside the constructor, so this call does nothing
            // here. It only has an effect when called again after the host has set
            // MainFrameControl.
            refreshResourceBundleUI();
        }

        public void refreshResourceBundleUI()
        {
            // Re-applied after a plan change (SecurityLevelInfo), so the premium menus follow it.
            if (MainFrameControl != null && MainFrameControl.CurrentSite != null)
            {
                // Skipped until a site is signed in, because the premium menus depend on
                // CurrentSite.
                MainFrameControl.SetPremiumFeatureMenu();
            }
        }

        #region Tabs

        public void imgTabUpdate_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Index 0 is Updates. The same indices are used by SelectTab's switch and stored in
            // MainFrame.selectedTab.
            SelectTab(0);
        }

        public void imgTabSync_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectTab(1);
        }

        /// <summary>
        /// The Chat tab: colleagues and teams, where a new conversation is started.
        /// </summary>
        public void gridTabConversationImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectTab(2);
        }

        public void gridTabInbox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectTab(3);
        }

        private void SelectTab(int tab)
        {
            // Until the host sets MainFrameControl, a tab click changes nothing, not even the
            // header pictures.
            if (MainFrameControl == null)
            {
                return;
            }
            try
            {
                // A search started on the previous tab is cancelled first, so its filtered results
                // do not carry over to the new tab.
                if (MainFrameControl.isInSearchMode)
                {
                    MainFrameControl.footerUserControl.CancelSearch();
                }
                MainFrameControl.selectedTab = tab;
                // The sync view flag is true only for tab 1 and is reset by every other tab.
                MainFrameControl.isOnSyncView = tab == 1;

                // Exactly one of the four content grids ends up visible. A tab number outside 0–3
                // would collapse all four.
                MainFrameControl.gridNotification.Visibility = tab == 0 ? Visibility.Visible : Visibility.Collapsed;
                MainFrameControl.gridFileSync.Visibility = tab == 1 ? Visibility.Visible : Visibility.Collapsed;
                MainFrameControl.gridChatTab.Visibility = tab == 2 ? Visibility.Visible : Visibility.Collapsed;
                MainFrameControl.GridInboxTab.Visibility = tab == 3 ? Visibility.Visible : Visibility.Collapsed;

                gridTabUpdates.Background = tab == 0 ? Brushes.White : Brushes.Transparent;
                gridTabSync.Background = tab == 1 ? Brushes.White : Brushes.Transparent;
                gridTabChat.Background = tab == 2 ? Brushes.White : Brushes.Transparent;
                GridTabInbox.Background = tab == 3 ? Brushes.White : Brushes.Transparent;

                // Each picture is rebuilt on every switch. For example, choosing tab 1 gives
                // Files_Selected_Header.png for Sync and Feeds_UnSelected_Header.png for Updates.
                imgTabUpdate.Source = TabImage("Feeds", tab == 0);
                imgTabSync.Source = TabImage("Files", tab == 1);
                imgTabChat.Source = TabImage("Colleagues", tab == 2);
                ImgTabInbox.Source = TabImage("Inbox", tab == 3);

                // The footer search box is re-enabled or disabled for the newly chosen tab.
                setSearchGridAsPerTab(tab);

                switch (tab)
                {
                    case 0:
                        MainFrameControl.notificationheaderControl.Visibility = Visibility.Visible;
                        MainFrameControl.NotificationControl.Visibility = Visibility.Visible;
                        break;
                    case 1:
                        // Sync needs its summary screen rebuilt each time it is shown.
                        MainFrameControl.setSyncSymmaryScreen();
                        break;
                    case 2:
                        MainFrameControl.chatAddMenuBar.Visibility = Visibility.Visible;
                        MainFrameControl.chatMenuBar.Visibility = Visibility.Visible;
                        // The Chat tab always reopens on the colleagues list instead of the last
                        // chat screen.
                        MainFrameControl.selectedChatScreen = (int)Constants.DefaultChatScreenName.ChatColleaguesListTab;
                        break;
                    case 3:
                        // The inbox control gets its MainFrame reference before
                        // SilentRefreshChatInbox runs, so the refresh has it available.
                        MainFrameControl.InboxControl.mainFrame = MainFrameControl;
                        MainFrameControl.InboxControl.SilentRefreshChatInbox();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown. Any steps done before the failure stay in
                // effect.
                Helper.WriteToLogFile("UC_HeaderTabs SelectTab " + tab + " :: " + ex.Message, LoggingLevel.Error);
            }
        }

        private static BitmapImage TabImage(string name, bool selected)
        {
            return new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/" + name + (selected ? "_Selected_Header.png" : "_UnSelected_Header.png"), UriKind.Absolute));
        }

        /// <summary>
        /// The footer's search box searches the selected tab; it is open only while signed in.
        /// </summary>
        public void setSearchGridAsPerTab(int tab)
        {
            if (MainFrameControl == null)
            {
                return;
            }
            // Signed-in state is read from Constants.loggedInState at each call.
            bool signedIn = Constants.loggedInState == 1;
            // The tab >= 0 test keeps the search box disabled for a negative tab number even while
            // signed in.
            MainFrameControl.footerUserControl.SearchGrid.IsEnabled = signedIn && tab >= 0;
        }

        #endregion Tabs

        #region Profile and presence

        /// <summary>
        /// Shows the signed-in user's presence and custom status in the header. "REFRESH" shows the
        /// presence already held again, as offline while the push connection is down.
        /// </summary>
        public void SetPresenceandCustomStatus(string pstrPresence, string pstrCustomStatus)
        {
            // Any value other than "REFRESH" becomes the stored app presence and clears
            // socketConnectionDown. The display can still show Offline if MainFrame reports the
            // socket unavailable.
            if (pstrPresence != "REFRESH")
            {
                Constants.AppPresence = pstrPresence;
                socketConnectionDown = false;
            }
            // A null custom status is stored as an empty string, so the comparison below never
            // sees null.
            Constants.STR_CUSTOMSTATUS_TEXT = pstrCustomStatus == null ? string.Empty : pstrCustomStatus;

            string presence = Constants.AppPresence;
            // Either a lost connection recorded here or MainFrame's isSocketAvailable being false
            // forces Offline. This applies to the display only; Constants.AppPresence keeps the
            // real value.
            if (socketConnectionDown || (MainFrameControl != null && !MainFrameControl.isSocketAvailable))
            {
                presence = "Offline";
            }
            // The comparison ignores case: "online" or "Online" checks the toggle, while Busy,
            // Offline or anything else unchecks it.
            toggleButton.IsChecked = presence.ToUpper() == "ONLINE";
            // A custom status replaces the presence word in the text. It is URL-unescaped first
            // (for example, %20 becomes a space) and then passed through
            // GetSpecialCharactersFromString. The tooltip below keeps the presence.
            txtPresence.Text = Constants.STR_CUSTOMSTATUS_TEXT != string.Empty ? Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Constants.STR_CUSTOMSTATUS_TEXT)) : presence;
            txtPresence.ToolTip = presence;
        }

        /// <summary>
        /// Checked: available (online); unchecked: busy. The choice goes to the push channel.
        /// </summary>
        public void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // Presence can only be sent for a signed-in site, so without CurrentSite the toggle's
            // visual state simply stays as clicked.
            if (MainFrameControl == null || MainFrameControl.CurrentSite == null)
            {
                return;
            }
            try
            {
                string presence = toggleButton.IsChecked == true ? "Online" : "Busy";
                toggleButton.ToolTip = toggleButton.IsChecked == true ? "Available" : "Busy";
                // Without a push channel the new presence is shown locally but not sent anywhere.
                if (MainFrameControl.pushChannel != null)
                {
                    MainFrameControl.pushChannel.SetPresenceStatus(MainFrameControl.CurrentSite.UserPrimaryID, MainFrameControl.CurrentSite.SessionID, MainFrameControl.CurrentSite.UserName, MainFrameControl.GetPresence(presence), presence, Constants.STR_CUSTOMSTATUS_TEXT);
                }
                // Showing the presence locally goes through the non-REFRESH path. That path stores
                // it and clears socketConnectionDown.
                SetPresenceandCustomStatus(presence, Constants.STR_CUSTOMSTATUS_TEXT);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_HeaderTabs ToggleButton_Click :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Shows the downloaded profile picture of the signed-in user.
        /// </summary>
        public void setHearderProfileImage(string pstrImagePath)
        {
            try
            {
                // The path must be absolute. If loading fails, the failure is logged and the
                // placeholder stays visible.
                imgUser.Source = Helper.GetBitmapImage(pstrImagePath, UriKind.Absolute);
                gridProfileImage.Visibility = Visibility.Visible;
                gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_HeaderTabs setHearderProfileImage :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Shows the network-unavailable banner while the push connection is down.
        /// </summary>
        public void checkSocketConnectedOrNotAndSetNetworkUnavailableGrid()
        {
            if (MainFrameControl == null)
            {
                return;
            }
            // This keeps socketConnectionDown in step with MainFrame.isSocketAvailable, so the
            // next "REFRESH" presence shows the right state.
            if (MainFrameControl.isSocketAvailable)
            {
                socketConnectionDown = false;
                MainFrameControl.collapseNetworkUnavailableGrid();
            }
            else
            {
                socketConnectionDown = true;
                MainFrameControl.setAndStartNetworkUnAvailableTimerBasedOnSocketState();
            }
        }

        private void mnuMyProfile_Click(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl == null || MainFrameControl.CurrentSite == null)
            {
                return;
            }
            // The profile window is reused while it is open. Its Closed handler clears MainFrame's
            // reference, so the next click creates a new window.
            if (MainFrameControl.LoggedInUserProfileWindow == null)
            {
                MainFrameControl.LoggedInUserProfileWindow = new ProfileWindow(MainFrameControl, null);
                MainFrameControl.LoggedInUserProfileWindow.Closed += LoggedInUserProfileWindow_Closed;
            }
            MainFrameControl.LoggedInUserProfileWindow.ShowProfile(true, Constants.LOGGED_IN_USER_ID, false, false, MainFrameControl.CurrentSite.UserName);
        }

        private void LoggedInUserProfileWindow_Closed(object sender, EventArgs e)
        {
            if (MainFrameControl.LoggedInUserProfileWindow != null)
            {
                // Unsubscribed and cleared together, so a closed window is never shown again.
                MainFrameControl.LoggedInUserProfileWindow.Closed -= LoggedInUserProfileWindow_Closed;
                MainFrameControl.LoggedInUserProfileWindow = null;
            }
        }

        private void MnuChangePassword_Click(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl != null)
            {
                MainFrameControl.ChangePasswordFlowUI(true);
            }
        }

        private void mnuHome_Click(object sender, RoutedEventArgs e)
        {
            Helper.launchFenroDorClientApplication();
        }

        #endregion Profile and presence

        #region Compose

        private void mnuUpdateFollowers_Click(object sender, RoutedEventArgs e)
        {
            // The string selects the compose mode in which ComposeWindow opens.
            OpenComposeWindow("SHAREANUPDATE");
        }

        private void mnuAskQuestionToFollowers_Click(object sender, RoutedEventArgs e)
        {
            OpenComposeWindow("ASKAQUESTION");
        }

        private void mnuCreatePollFollowers_Click(object sender, RoutedEventArgs e)
        {
            OpenComposeWindow("CREATEAPOLL");
        }

        private void mnuPrivateMessage_Click(object sender, RoutedEventArgs e)
        {
            OpenComposeWindow("PRIVATEMESSAGE");
        }

        /// <summary>
        /// One compose window at a time, as the team sub-menus do (MainFrame.teamMenuitem_Click).
        /// </summary>
        private void OpenComposeWindow(string type)
        {
            if (MainFrameControl == null)
            {
                return;
            }
            // Only a missing window is created with the requested type.
            if (composewindow == null)
            {
                composewindow = new ComposeWindow(MainFrameControl, type);
                composewindow.Closed += new EventHandler(composewindow_Closed);
                composewindow.Show();
            }
            else
            {
                // An open window is only brought forward. The type of this click is not applied to
                // it, so it keeps the mode it was opened with.
                composewindow.Activate();
                composewindow.Show();
            }
        }

        public void composewindow_Closed(object sender, EventArgs e)
        {
            if (composewindow != null)
            {
                // Clearing the field lets OpenComposeWindow create a fresh window on the next menu
                // click.
                composewindow.Closed -= composewindow_Closed;
                composewindow = null;
            }
        }

        #endregion Compose

        #region Invite

        private void gridnviteColleagues_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A null sender makes the invite window use its default tab.
            mnuInviteColleagues_Click(null, null);
        }

        /// <summary>
        /// One invite window at a time. A string sender names the tab to show ("Google",
        /// "Linkedin"); otherwise the Outlook tab opens.
        /// </summary>
        public void mnuInviteColleagues_Click(object sender, RoutedEventArgs e)
        {
            // The as cast yields null for any sender that is not a string, such as a menu item.
            // That null selects the default tab.
            string pstrLinkID = sender as string;
            if (invitecall == null)
            {
                invitecall = new DorteVan.WPFWindow.InviteColleagues(MainFrameControl, string.IsNullOrEmpty(pstrLinkID) ? "Outlook" : pstrLinkID);
                invitecall.Closed += invitecall_Closed;
                invitecall.Show();
            }
            else
            {
                invitecall.Activate();
                invitecall.Show();
                // An already open window changes tab only when a tab name was given.
                if (!string.IsNullOrEmpty(pstrLinkID))
                {
                    invitecall.DefaultSelectedTab = pstrLinkID;
                    invitecall.SetDefaultSelectedTab();
                }
            }
        }

        private void invitecall_Closed(object sender, EventArgs e)
        {
            invitecall.Closed -= invitecall_Closed;
            // The invite window is disposed as well as released, so the next invite click builds a
            // new one.
            invitecall.Dispose();
            invitecall = null;
        }

        #endregion Invite
    }
}
