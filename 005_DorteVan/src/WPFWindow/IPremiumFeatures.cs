/*
 * Declares one member that selects a tab, named by a string.
 */
namespace DorteVan.WPFWindow
{
    public interface IPremiumFeatures
    {
        void SetSelectedTab(string selectedTab);
    }
}
