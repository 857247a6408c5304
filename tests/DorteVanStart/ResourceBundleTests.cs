/*
 * These tests read DorteVan's strings through ResourceBundle, set up the way
 * App.InitResourceBundle does it. Each test points the instance from GetInstance at the DorteVan
 * assembly's resources and adds CommonResourceBundle. They check keys the screens use, the
 * fallback to the added files for a null or unknown bundle name, and an empty string for a key
 * that does not exist.
 */
using DorteVan;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanStart
{
    /// <summary>
    /// The strings DorteVan reads through ResourceBundle, set up as App.InitResourceBundle does.
    /// </summary>
    public class ResourceBundleTests
    {
        private static ResourceBundle CommonBundle()
        {
            // Every call sets the settings again, so no test depends on another test having set
            // them up.
            ResourceBundle bundle = ResourceBundle.GetInstance();
            // RequestData only serves to find the DorteVan assembly, where the resources are
            // embedded.
            bundle.ResourceAssembly = typeof(RequestData).Assembly;
            bundle.LocaleRoot = "DorteVan.Resources";
            bundle.AddResourceFile("CommonResourceBundle");
            bundle.resourceBundleName = "";
            return bundle;
        }

        [Fact]
        public void GetString_ReadsTheKeysTheScreensUse()
        {
            ResourceBundle bundle = CommonBundle();

            Assert.Equal("Mango taltanex for windows", bundle.GetString("CommonResourceBundle", "str_dortevan"));
            Assert.Equal("Mango Taltanex", bundle.GetString("CommonResourceBundle", "appTitle"));
            // Colours go to Helper.returnBrushColor.
            Assert.Equal("#0499CD", bundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor"));
            // Only the leading '#' of this colour is checked, not its value.
            Assert.StartsWith("#", bundle.GetString("CommonResourceBundle", "DefaultOfficeChatSendControl"));
        }

        [Fact]
        public void GetString_FallsBackToTheAddedFilesAndGivesEmptyForAnUnknownKey()
        {
            ResourceBundle bundle = CommonBundle();

            Assert.Equal("Mango Taltanex", bundle.GetString(null, "appTitle"));
            // An unknown bundle name still finds the key in CommonResourceBundle, which was added.
            Assert.Equal("Mango Taltanex", bundle.GetString("NoSuchBundle", "appTitle"));
            Assert.Equal(string.Empty, bundle.GetString("CommonResourceBundle", "no_such_key"));
        }
    }
}
