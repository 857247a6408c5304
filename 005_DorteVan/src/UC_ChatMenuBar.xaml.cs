/*
 * Code-behind for the chat menu bar that sorts and filters the colleagues list held by MainFrame.
 * MainFrameControl must be set before the handlers run, because they read and write MainFrame's
 * chatSortType and chatSortOrder and call into its chatColleaguesListControl. Each sort item click
 * checks its own item, unchecks the other two and stores the choice through saveMenuSettings. It
 * then records the sort type on MainFrame, updates the label and reapplies the sort. The
 * sort-order toggle flips between 1 and 2 and saves straight to DocUserConfig.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatMenuBar.xaml
    /// </summary>
    public partial class UC_ChatMenuBar : UserControl
    {
        #region Member Data

        private MainFrame mobjMainFrameControl;

        #endregion

        #region Public Properties

        public MainFrame MainFrameControl
        {
            get
            {
                return mobjMainFrameControl;
            }
            set
            {
                mobjMainFrameControl = value;
            }
        }

        #endregion
        public UC_ChatMenuBar()
        {
            InitializeComponent();
            // The level badge sort item is made visible as soon as the control is built.
            mnuLevelBadge.Visibility = System.Windows.Visibility.Visible;
        }
        #region Window Event Handling

        /// <summary>
        /// This method gets called when the control is loaded
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The strings are filled on Loaded, not in the constructor, because
                // MainFrameControl is assigned after construction.
                InitStrings();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatMenuBar - UserControl_Loaded " + ex.Message, LoggingLevel.Exception);
            }
        }
        #endregion

        /// <summary>
        /// Initialize the localized strings
        /// </summary>
        private void InitStrings()
        {
            // Without a main frame or current site, the two headers keep whatever text the XAML
            // gave them.
            if (MainFrameControl != null && MainFrameControl.CurrentSite!=null)
            {
                mnuDisable1.Header = string.Format("Sort {0} by",MainFrameControl.CurrentSite.profile_label_plural);
                mnuDisable2.Header = string.Format("Show offline {0}",MainFrameControl.CurrentSite.profile_label_plural);
            }
        }
        /// <summary>
        /// Writes all nine values into the shared DocUserConfig document and saves it in one step.
        /// Every caller in this control passes false for the colleagues, team and adhoc list flags
        /// and for all three contact flags, so each menu click stores false for those six settings.
        /// </summary>
        public void saveMenuSettings(Boolean pshowColleaguesList, Boolean pshowTeamList, Boolean pshowOfflineList, Boolean pshowAdhocList, int psortChatListType, int pchatSortOrder, Boolean pbshowOutlookContact, Boolean pbshowLinkedinContact, Boolean pbshowGoogleContact)
        {
            DocUserConfig.document.showColleaguesList = pshowColleaguesList;
            DocUserConfig.document.showTeamList = pshowTeamList;
            DocUserConfig.document.showAdhocList = pshowAdhocList;
            DocUserConfig.document.showOfflineList = pshowOfflineList;
            DocUserConfig.document.bshowOutlookContact = pbshowOutlookContact;
            DocUserConfig.document.sortChatListType = psortChatListType;
            DocUserConfig.document.chatSortOrder = pchatSortOrder;
            DocUserConfig.document.bshowLinkedinContact = pbshowLinkedinContact;
            DocUserConfig.document.bshowGoogleContact = pbshowGoogleContact;
            DocUserConfig.SaveUserDocumentConfig();
        }


        /// <summary>
        /// The sort type saved here is the current one (chatSortType), so the next start keeps it.
        /// </summary>
        private void mnuOffline_Click(object sender, RoutedEventArgs e)
        {
            /* Get current value of the option  0-Name,2-Level,1-Presence */
            int SortType = MainFrameControl.chatSortType;
            // The current sort type is stored again unchanged, so only the offline flag differs
            // from the saved state.
            saveMenuSettings(false, false, mnuOffline.IsChecked, false, SortType, MainFrameControl.chatSortOrder, false,false, false);
            // blnshowOffline is set before the row filter is read and reapplied, so the reapplied
            // filter is read after the flag has changed.
            MainFrameControl.chatColleaguesListControl.blnshowOffline = mnuOffline.IsChecked;
            MainFrameControl.chatColleaguesListControl.SetRowFilterToDataRowView(MainFrameControl.chatColleaguesListControl.GetRowFilterToDataRowView());
            GoogleAnalyticsLogger.LogEvent("Colleagues List", "Filter", "Offline IsChecked : " + mnuOffline.IsChecked);
        }

        /// <summary>
        /// Sort by Name
        /// </summary>
        private void mnuName_Click(object sender, RoutedEventArgs e)
        {
            /* Get current value of the option  0-Name,2-Level,1-Presence */
            int SortType = 0;
            // If the click left the item unchecked, it is checked again, so the chosen sort item
            // stays checked.
            if (!mnuName.IsChecked)
            {
                mnuName.IsChecked = true;
            }
            // Unchecking the other two keeps exactly one of Name, Presence and Level checked.
            mnuOnlinePresence.IsChecked = false;
            mnuLevelBadge.IsChecked = false;
            // The settings are saved before MainFrame's chatSortType is updated, so SortType is
            // passed in directly rather than read back.
            saveMenuSettings(false, false, mnuOffline.IsChecked, false, SortType, MainFrameControl.chatSortOrder, false, false, false);
            MainFrameControl.chatSortType = SortType;
            txtblkOnline.Text = "Name";
            string sortType = MainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowView();
            // An empty sort string from the list control means nothing is reapplied, though the
            // choice is still saved and labelled.
            if (sortType != string.Empty)
            {
                MainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView(sortType, false);
            }
        }

        /// <summary>
        /// Sort by online tab
        /// </summary>
        private void mnuOnlinePresence_Click(object sender, RoutedEventArgs e)
        {
            /* Get current value of the option  0-Name,2-Level,1-Presence */
            int SortType = 1;
            // Same pattern as mnuName_Click, with sort type 1 and the label "Presence".
            if (!mnuOnlinePresence.IsChecked)
            {
                mnuOnlinePresence.IsChecked = true;
            }
            mnuName.IsChecked = false;
            mnuLevelBadge.IsChecked = false;
            saveMenuSettings(false, false, mnuOffline.IsChecked, false, SortType, MainFrameControl.chatSortOrder, false, false, false);
            MainFrameControl.chatSortType = SortType;
            txtblkOnline.Text = "Presence";
            string sortType = MainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowView();
            if (sortType != string.Empty)
            {
                MainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView(sortType, false);
            }
        }



        /// <summary>
        /// Sort order will change asc/desc
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Order 1 becomes 2 with a down arrow. Any other value, including 2 or an unset 0,
                // becomes 1 with an up arrow.
                if (MainFrameControl.chatSortOrder == 1)
                {
                    MainFrameControl.chatSortOrder = 2;
                    imgSortArrow.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/down_arrow.png", UriKind.Absolute);
                }
                else
                {
                    MainFrameControl.chatSortOrder = 1;
                    imgSortArrow.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/up_arrow.png", UriKind.Absolute);
                }
                // This handler saves directly rather than through saveMenuSettings, so the list
                // and contact flags keep their stored values. sortOrder is copied from MainFrame
                // unchanged.
                DocUserConfig.document.sortOrder = MainFrameControl.sortOrder;
                DocUserConfig.document.chatSortOrder = MainFrameControl.chatSortOrder;
                DocUserConfig.SaveUserDocumentConfig();
                // Unlike the sort item handlers, this one checks for a missing list control before
                // reapplying the sort.
                if (MainFrameControl.chatColleaguesListControl != null)
                {
                    string sortType = MainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowView();
                    if (sortType != string.Empty)
                    {
                        MainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView(sortType, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatMenuBar - TextBlock_MouseLeftButtonDown " + ex.Message, LoggingLevel.Exception);
            }
        }
        private void mnuLevelBadge_Click(object sender, RoutedEventArgs e)
        {
            /* Get current value of the option  0-Name,2-Level,1-Presence */
            int SortType = 2;
            // Same pattern as the other sort items, with sort type 2 and the label "Level".
            if (!mnuLevelBadge.IsChecked)
            {
                mnuLevelBadge.IsChecked = true;
            }
            mnuName.IsChecked = false;
            mnuOnlinePresence.IsChecked = false;
            saveMenuSettings(false, false, mnuOffline.IsChecked, false, SortType, MainFrameControl.chatSortOrder, false, false, false);
            MainFrameControl.chatSortType = SortType;
            txtblkOnline.Text = "Level";
            string sortType = MainFrameControl.chatColleaguesListControl.GetSortFilterToDataRowView();
            if (sortType != string.Empty)
            {
                MainFrameControl.chatColleaguesListControl.SetSortFilterToDataRowView(sortType, false);
            }
        }
    }
}
