// Stand-in for SharpShell (not served here): the base class of an Explorer icon overlay handler. It
// answers Explorer's IShellIconOverlayIdentifier calls through the three members a handler overrides.
using System;
using System.Drawing;
using System.IO;
using SharpShell.Interop;

namespace SharpShell.SharpIconOverlayHandler
{
    public abstract class SharpIconOverlayHandler : IShellIconOverlayIdentifier
    {
        private const int S_OK = 0;
        private const int S_FALSE = 1;

        private string iconFilePath;

        /// <summary>
        /// 0 (highest) to 100 (lowest).
        /// </summary>
        protected abstract int GetPriority();

        protected abstract bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes);

        protected abstract Icon GetOverlayIcon();

        int IShellIconOverlayIdentifier.IsMemberOf(string pwszPath, FILE_ATTRIBUTE dwAttrib)
        {
            try
            {
                return CanShowOverlay(pwszPath, dwAttrib) ? S_OK : S_FALSE;
            }
            catch (Exception)
            {
                return S_FALSE;
            }
        }

        /// <summary>
        /// Explorer loads the overlay from an icon file, so the handler's icon is written once to a
        /// file in the temp folder.
        /// </summary>
        int IShellIconOverlayIdentifier.GetOverlayInfo(out string pwszIconFile, out int pIndex)
        {
            pIndex = 0;
            if (iconFilePath == null)
            {
                string path = Path.Combine(Path.GetTempPath(), GetType().FullName + ".ico");
                using (FileStream stream = File.Create(path))
                {
                    GetOverlayIcon().Save(stream);
                }
                iconFilePath = path;
            }
            pwszIconFile = iconFilePath;
            return S_OK;
        }

        int IShellIconOverlayIdentifier.GetPriority(out int pPriority)
        {
            pPriority = Math.Max(0, Math.Min(100, GetPriority()));
            return S_OK;
        }
    }
}
