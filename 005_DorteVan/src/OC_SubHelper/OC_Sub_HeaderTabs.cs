/*
 * Prepares a header tab control at setup by hiding five menu entries and giving two others a
 * shared simple top-menu style.
 */
using System.Windows;

namespace DorteVan.OC_SubHelper
{
    public class OC_Sub_HeaderTabs
    {
        private UC_HeaderTabs uC_HeaderTabs;

        public OC_Sub_HeaderTabs(UC_HeaderTabs uC_HeaderTabs)
        {
            this.uC_HeaderTabs = uC_HeaderTabs;
        }

        /// <summary>
        /// FindResource searches the control's resource scopes and throws if the key is missing, so
        /// SimpleTopMenuItem must be reachable from uC_HeaderTabs.
        /// </summary>
        public void Init()
        {
           
            uC_HeaderTabs.mnuUpdateFollowers.Visibility = Visibility.Collapsed;

            uC_HeaderTabs.mnuUpdateTeam.Visibility = Visibility.Collapsed;

            uC_HeaderTabs.mnuPrivateMessage.Visibility = Visibility.Collapsed;

            uC_HeaderTabs.mnuLevelProgress.Visibility = Visibility.Collapsed;

            uC_HeaderTabs.mnuHome.Visibility = Visibility.Collapsed;
            uC_HeaderTabs.mnuConversation.Style = (System.Windows.Style)uC_HeaderTabs.FindResource("SimpleTopMenuItem");
            uC_HeaderTabs.mnuMyProfile.Style = (System.Windows.Style)uC_HeaderTabs.FindResource("SimpleTopMenuItem");
        }
    }
}
