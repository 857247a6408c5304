/*
 * A WPF header control for the notification panel. It passes clicks on its menu items and images
 * (mark all as read, refresh, feed filter, cancel search, mark everything) on to the MainFrame's
 * notification and footer controls. It also rebuilds the filter menu in an order taken from a
 * comma-separated string. MainFrameControl must be assigned before any handler fires or
 * setFeedsTabOrder runs, because each of them dereferences it without a null check. The filter
 * handlers ask MainFrame to switch only when the choice differs from the current filter; otherwise
 * they just keep the clicked item checked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SeldaTra;
using System.Windows.Markup;
using CefSharp;
using System.Windows.Threading;
using System.Media;
using System.Web;

namespace DorteVan
{
    public partial class UC_NotificationHeader : UserControl
    {
        /// <summary>
        /// Backing field for MainFrameControl; it stays null until the owning frame assigns it.
        /// </summary>
        private MainFrame mobjMainFrameControl ;
        public MainFrame MainFrameControl { get { return mobjMainFrameControl; } set { mobjMainFrameControl = value; } }
        /// <summary>
        /// Shared instance taken from ResourceBundle.GetInstance when the control is created.
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        public UC_NotificationHeader()
        {
            InitializeComponent();
            refreshResourceBundleUI();            
            // Starts with the single mark-all-as-read grid visible and the mark-all menu grid
            // collapsed.
            gridMarkAllAsRead.Visibility = System.Windows.Visibility.Visible;
            gridMarkAllMenu.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void mnuallasread_Click(object sender, RoutedEventArgs e)
        {
            MainFrameControl.NotificationControl.mnumarlAllReadclicked();
        }

        public void mnuRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The read/unread flag is set on the notification control before the feed is reloaded
            // on the next line.
            MainFrameControl.NotificationControl.IsReadUnreadNotification = true;
            // The refresh image is disabled here, and nothing in this method turns it back on.
            imgRefresh.IsEnabled = false;
            // Reloads the feed tab with an empty string, 0, and the notification control's last
            // feed update time.
            MainFrameControl.NotificationControl.ShowMangoNotificationFeedTab(string.Empty, 0, MainFrameControl.NotificationControl.lastFeed_updated_at);
            SeldaTra.GoogleAnalyticsLogger.LogEvent("Notifications", "Manual Refresh", null);                      
        }

        private void imgMarkAllAsRead_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only when opacity is exactly 1, so a click on a dimmed image is ignored.
            if (imgMarkAllAsRead.Opacity == 1)
            {
               MainFrameControl.NotificationControl.mnumarlAllReadclicked();
            }
        }

        /// <summary>
        /// Empty body; the constructor still calls it after InitializeComponent.
        /// </summary>
        public void refreshResourceBundleUI()
        {
        }

        private void MnuAllFeeds_OnClick(object sender, RoutedEventArgs e)
        {
            // Filter 0 is the All view. If another filter is active, MainFrame switches it with
            // the flag true and the method returns; if All is already active, the item is set back
            // to checked so a repeat click leaves it checked.
            if (MainFrameControl.NotificationControl.selectedFilter != 0)
            {
                MainFrameControl.setNotificationFilterOption(0,true);
                return;
            }
            mnuAllFeeds.IsChecked = true;
        }

        private void MnuPrimaryFeed_OnClick(object sender, RoutedEventArgs e)
        {
            // Same pattern as the All handler, keyed on Enums.FilterUI.ALERT.
            if (MainFrameControl.NotificationControl.selectedFilter != Enums.FilterUI.ALERT)
            {
                MainFrameControl.setNotificationFilterOption(Enums.FilterUI.ALERT,true);
                return;
            }
            mnuPrimaryFeed.IsChecked = true;
        }

        private void MnuSecondaryFeed_OnClick(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl.NotificationControl.selectedFilter != Enums.FilterUI.NOTIFICATION)
            {
                MainFrameControl.setNotificationFilterOption(Enums.FilterUI.NOTIFICATION,true);
                return;
            }
            mnuSecondaryFeed.IsChecked = true;
        }

        private void MnuMentionsFeed_OnClick(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl.NotificationControl.selectedFilter != Enums.FilterUI.MENTION)
            {
                MainFrameControl.setNotificationFilterOption(Enums.FilterUI.MENTION,true);
                return;
            }
            mnuMentionsFeed.IsChecked = true;
        }

        private void MnuDirectMessage_OnClick(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl.NotificationControl.selectedFilter != Enums.FilterUI.MESSAGE)
            {
                MainFrameControl.setNotificationFilterOption(Enums.FilterUI.MESSAGE,true);
                return;
            }
            mnuDirectMessage.IsChecked = true;
        }

        private void mnuPinnedFeed_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern, keyed on Enums.FilterUI.PINNDED as the enum spells it.
            if (MainFrameControl.NotificationControl.selectedFilter != Enums.FilterUI.PINNDED)
            {
                MainFrameControl.setNotificationFilterOption(Enums.FilterUI.PINNDED,true);
                return;
            }
            mnuPinnedFeed.IsChecked = true;
        }

        /// <summary>
        /// Rebuilds the filter menu from codes 1 to 4; other codes add nothing. For example,
        /// "2,1,3" with messages disabled gives All, separator, Secondary, Primary, then Mentions
        /// in the bottom style because "3" is last. With messages enabled, every item gets
        /// SimpleMenuItem and Direct Message is appended. A null pTabOrder throws on Split.
        /// </summary>
        public void setFeedsTabOrder(string pTabOrder)
        {
            var sort = pTabOrder.Split(',');
            // Only the final code in the string can receive the bottom style, and only when
            // messages are off.
            string lastElement = sort[sort.Length - 1];

            // Clears the menu and re-adds the existing menu item objects, so a call replaces the
            // previous order instead of appending to it.
            mnuSyncfilterMenuname.Items.Clear();
            mnuSyncfilterMenuname.Items.Add(mnuAllFeeds);
            // A new separator is created on each call, because the cleared one is not reused.
            Separator splitter = new Separator();
            splitter.Style = (Style)FindResource("SimpleSeparator"); 
            mnuSyncfilterMenuname.Items.Add(splitter);

            foreach (string val in sort)
            {
                switch (val)
                {
                    case "1":
                        mnuSyncfilterMenuname.Items.Add(mnuPrimaryFeed);
                        if (!MainFrameControl.CurrentSite.domain_enable_messages && lastElement == "1")
                            mnuPrimaryFeed.Style = (Style)FindResource("SimpleBottomMenuItem");
                        else
                            mnuPrimaryFeed.Style = (Style)FindResource("SimpleMenuItem");
                        break;
                    case "2":
                        mnuSyncfilterMenuname.Items.Add(mnuSecondaryFeed);
                        if (!MainFrameControl.CurrentSite.domain_enable_messages && lastElement == "2")
                            mnuSecondaryFeed.Style = (Style)FindResource("SimpleBottomMenuItem");
                        else
                            mnuSecondaryFeed.Style = (Style)FindResource("SimpleMenuItem");
                        break;
                    case "3":
                        mnuSyncfilterMenuname.Items.Add(mnuMentionsFeed);
                        if (!MainFrameControl.CurrentSite.domain_enable_messages && lastElement == "3")
                            mnuMentionsFeed.Style = (Style)FindResource("SimpleBottomMenuItem");
                        else
                            mnuMentionsFeed.Style = (Style)FindResource("SimpleMenuItem");
                        break;
                    case "4":
                        mnuSyncfilterMenuname.Items.Add(mnuPinnedFeed);
                        if (!MainFrameControl.CurrentSite.domain_enable_messages && lastElement == "4")
                            mnuPinnedFeed.Style = (Style)FindResource("SimpleBottomMenuItem");
                        else
                            mnuPinnedFeed.Style = (Style)FindResource("SimpleMenuItem");
                        break;
                }
            }
            // Direct Message is always placed after the ordered items, and only when the site
            // enables messages.
            if (MainFrameControl.CurrentSite.domain_enable_messages)
            {
                mnuSyncfilterMenuname.Items.Add(mnuDirectMessage);
            }
        }

        private void imgRefresh_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            // Passes nulls because mnuRefresh_Click does not read its sender or event arguments.
            mnuRefresh_Click(null, null);
        }

        private void imgCancelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainFrameControl.footerUserControl.CancelSearch();            
        }

        private void MnuMarkEverything_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation is skipped when the unread count is empty or "0"; in that case
            // everything is marked read without a prompt.
            if(MainFrameControl.NotificationControl.UnreadAllNotificationcount != string.Empty && MainFrameControl.NotificationControl.UnreadAllNotificationcount!="0")
            {
                string strConfirmation1 = string.Format("This will mark all {0} (primary + secondary) unread feeds as read.\nAre you sure you want to go ahead?", MainFrameControl.NotificationControl.UnreadAllNotificationcount);
                SeldaTra.ConnectorHelper.ShowMessage(strConfirmation1, "FenroDor for Windows", "YesNo", "Question", MainFrameControl.mainApplicationWindowObject, "", false, false);
                // Reads the static result left by ShowMessage. Only "NO", compared without regard
                // to case, cancels; any other answer goes ahead.
                if (SeldaTra.ConnectorHelper.mstrResult.ToUpper() == "NO")
                    return;
            }
            MainFrameControl.NotificationControl.mnuMarkEverythingAsReadclick();
        }
    }
}
