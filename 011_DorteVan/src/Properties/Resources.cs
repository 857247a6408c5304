using System.Drawing;

namespace MyIconOverlayHandlerError.Properties
{
    /// <summary>
    /// The overlay's resources: the "Ignore" icon, embedded as Properties/Ignore.ico (a blank
    /// placeholder icon).
    /// </summary>
    internal class Resources
    {
        internal static Icon Ignore
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("MyIconOverlayHandlerError.Properties.Ignore.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}
