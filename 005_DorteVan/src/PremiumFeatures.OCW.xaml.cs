/*
 * Shows a window describing premium features for the site currently open in the supplied main
 * frame. The constructor shows either an upgrade button or a done button, depending on whether the
 * site's plan name contains "enterprise". Callers can then pick a feature tab by its caption
 * through SetSelectedTab. The upgrade handler opens the site's upgrade page in the default browser
 * over HTTPS. When the window closes, it clears the main frame's reference to itself.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using DorteVan.WPFWindow;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for PremiumFeaturesOCW.xaml
    /// </summary>
    public partial class PremiumFeaturesOCW : Window, IPremiumFeatures
    {

        public PremiumFeaturesOCW( MainFrame mainFrame)
        {
            InitializeComponent();
            MainFrameControl = mainFrame;
            // Upgrade is the default, so a signed-out user (no current site) still gets the
            // upgrade button.
            this.btnUpgrade.Visibility = Visibility.Visible;
            this.btnDone.Visibility = Visibility.Collapsed;
            // The plan check is a case-sensitive substring match, so any plan name containing
            // "enterprise" counts as already upgraded.
            if (MainFrameControl.CurrentSite != null && MainFrameControl.CurrentSite.domain_plan.Contains("enterprise"))
            {
                this.btnUpgrade.Visibility = Visibility.Collapsed;
                this.btnDone.Visibility = Visibility.Visible;
            }
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        public MainFrame MainFrameControl { get; set; }

        /// <summary>
        /// Captions must match exactly, including case and hyphen; any other value, null included,
        /// falls to the default branch and selects the security features tab.
        /// </summary>
        public void SetSelectedTab(string selectedTab)
        {
            switch (selectedTab)
            {
                case "Delete Message":
                    this.premiumTabControl.SelectedIndex = 1;
                    this.tabDeleteMessage.IsSelected = true;
                    break;
                case "Delete Team":
                    this.premiumTabControl.SelectedIndex = 2;
                    this.tabDeleteTeam.IsSelected = true;
                    break;
                case "De-activate Users":
                    this.premiumTabControl.SelectedIndex = 3;
                    this.tabDeActivateUser.IsSelected = true;
                    break;
                case "No Promotions":
                    this.premiumTabControl.SelectedIndex = 4;
                    this.tabNoPromotions.IsSelected = true;
                    break;
                case "Acknowledged Message":
                    this.premiumTabControl.SelectedIndex = 0;
                    this.tabAckMessage.IsSelected = true;
                    break;
                default:
                    this.premiumTabControl.SelectedIndex = 0;
                    this.tabSecurityFeatures.IsSelected = true;
                    break;
            }
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnLearnMore_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://vendor.example/features");
        }

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // Repeats the constructor's plan test, so a click on an enterprise site does nothing.
            if (MainFrameControl.CurrentSite == null || !MainFrameControl.CurrentSite.domain_plan.Contains("enterprise"))
            {
                try
                {
                    if (MainFrameControl.CurrentSite != null)
                    {
                        string path = MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("http") ? MainFrameControl.CurrentSite.CurrentSiteNavigationPath.StartsWith("https") ? MainFrameControl.CurrentSite.CurrentSiteNavigationPath : MainFrameControl.CurrentSite.CurrentSiteNavigationPath.Replace("http://", "https://") : "https://" + MainFrameControl.CurrentSite.CurrentSiteNavigationPath;
                        Process.Start(path + "/mobile/domain/upgrade/initiate");
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Please sign in to upgrade", "FenroDor for Windows", "OK", "Exclamation", (Window)MainFrameControl.mainApplicationWindowObject, "", false, false);
                    }
                }
                catch (System.Exception exp)
                {
                    // Failures, such as the browser launch failing, are only logged, so the click
                    // never raises to the caller.
                    Helper.WriteToLogFile("mnuUpgradeNow_Click Exception_  : " + exp.Message, LoggingLevel.Error ,null ,true);
                }
            }
        }

        private void PremiumFeatures_OnClosed(object sender, System.EventArgs e)
        {
            // Drops the main frame's reference so it no longer points at this closed window.
            MainFrameControl.PremiumFeaturesWindow = null;
        }
    }
}
