using System.Drawing;

namespace OfficeConnectUI.Properties
{
    /// <summary>
    /// Images of the library, embedded as PNG files beside this class (blank placeholders).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap folder_up
        {
            get { return Load("folder_up"); }
        }

        internal static Bitmap folder_small
        {
            get { return Load("folder_small"); }
        }

        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("OfficeConnectUI.Properties." + name + ".png"));
        }
    }
}
