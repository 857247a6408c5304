/*
 * Shows the premium-features information window for the main frame and offers either an upgrade
 * button or a done button, depending on the current site's plan. The constructor fills the tab
 * texts with the application title and picks the button. SetSelectedTab lets a caller open a tab
 * by feature name, and the upgrade handler asks the main frame to run the enterprise upgrade.
 * Closing clears the main frame's PremiumFeaturesWindow reference.
 */
using System;
using DorteVan.WPFWindow;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for PremiumFeatures.xaml
    /// </summary>
    public partial class PremiumFeatures : System.Windows.Window, IPremiumFeatures
    {
        /// <summary>
        /// Set from the constructor argument and dereferenced by the constructor and the handlers,
        /// so the window must be built with a non-null main frame.
        /// </summary>
        public MainFrame MainFrameControl { get; set; }
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public PremiumFeatures(MainFrame mainFrame)
        {
            InitializeComponent();
            refreshResourceBundleUI();
            MainFrameControl = mainFrame;
            // Upgrade is the default. Only an enterprise plan on a signed-in site swaps it for
            // Done, so a null CurrentSite keeps Upgrade showing.
            btnUpgrade.Visibility = System.Windows.Visibility.Visible;
            btnDone.Visibility = System.Windows.Visibility.Collapsed;
            if (MainFrameControl.CurrentSite != null)
            {
                if (Helper.IsEnterpriseAccount(MainFrameControl.CurrentSite.domain_plan))
                {
                    btnUpgrade.Visibility = System.Windows.Visibility.Collapsed;
                    btnDone.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        private void btnLearnMore_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Opens the features page with the system's default handler for that address.
            System.Diagnostics.Process.Start("http://www.productsite.example/features");
        }

        private void btnUpgrade_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The upgrade runs only for a signed-in, non-enterprise site. Both a missing site and
            // an enterprise plan fall to the sign-in message in the else branch.
            if (MainFrameControl.CurrentSite != null && (!Helper.IsEnterpriseAccount(MainFrameControl.CurrentSite.domain_plan)))
            {
                try
                {
                    if (MainFrameControl.CurrentSite != null)
                    {
                        MainFrameControl.callUpgradeToEnterpriseAPI(MainFrameControl.mainApplicationWindowObject);
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Please sign in to upgrade", "FenroDor for Windows",
                          "OK", "Exclamation",
                          MainFrameControl.mainApplicationWindowObject, "", false, false);
                    }
                }
                catch (Exception ex)
                {
                    // Failures from the upgrade call are logged with the exception message only,
                    // and the user sees no prompt.
                    Helper.WriteToLogFile("mnuUpgradeNow_Click Exception_  : " + ex.Message, LoggingLevel.Error);
                }
            }
            else
            {
                ConnectorHelper.ShowMessage("Please sign in to upgrade", "FenroDor for Windows",
                      "OK", "Exclamation",
                      MainFrameControl.mainApplicationWindowObject, "", false, false);
            }
        }

        private void btnDone_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Maps a feature name to a tab index, and unknown names open tab 0 like 'Acknowledged
        /// Message'. The last three cases also set the tab item's IsSelected, while 'Delete
        /// Message' and 'Delete Team' only set the index.
        /// </summary>
        public void SetSelectedTab(string selectedTab)
        {
            switch (selectedTab)
            {
                case "Delete Message":
                    premiumTabControl.SelectedIndex = 1;
                    break;
                case "Delete Team":
                    premiumTabControl.SelectedIndex = 2;
                    break;
                case "De-activate Users":
                    premiumTabControl.SelectedIndex = 3;
                    tabDeActivateUser.IsSelected = true;
                    break;
                case "Sync File":
                    premiumTabControl.SelectedIndex = 4;
                    tabSync.IsSelected = true;
                    break;
                case "Acknowledged Message":
                    premiumTabControl.SelectedIndex = 0;
                    tabAckMessage.IsSelected = true;
                    break;
                default:
                    premiumTabControl.SelectedIndex = 0;
                    tabAckMessage.IsSelected = true;
                    break;
            }
        }

        private void PremiumFeatures_OnClosed(object sender, EventArgs e)
        {
            // Clears the main frame's reference to this window when it closes.
            MainFrameControl.PremiumFeaturesWindow = null;
        }

        public void refreshResourceBundleUI()
        {
            // Each text takes the app title from the CommonResourceBundle 'appTitle' key as its
            // {0}.
            tblkAckTab.Text = string.Format("With {0} enterprise, you can activate acknowledgments when sending important messages in one-to-one or group conversations to see who has seen and not seen your messages. To activate this feature, choose the plus indicator next to the compose area in chat and select the type of acknowledgement you want to receive before sending the message. Afterwards you can review an up-to-date acknowledgement report to learn more about who has acknowledged your messages.", resBundle.GetString("CommonResourceBundle", "appTitle"));
            tblkDeactivateTab.Text = string.Format("On {0} business or enterprise domain a network admin can deactivate and activate users without leaving the desktop app. To deactivate a user, simply navigate to the user’s Info page and select the ‘Deactivate User’ option to suspend him or her.", resBundle.GetString("CommonResourceBundle", "appTitle"));
            tblkSyncTab.Text = string.Format("Drag and drop files directly to your {0} Sync folder to share them with your team and access them on your other devices. This feature is available on the FenroDor Enterprise plan.", resBundle.GetString("CommonResourceBundle", "appTitle"));
        }
    }
}
