using System;
using MyIconOverlayHandlerError;
using SharpShell.Interop;

namespace OverlayExample
{
    /// <summary>
    /// Does what Explorer does with the overlay handler: creates it, asks for its priority and icon,
    /// then asks about each path given on the command line (S_OK: the "Ignore" overlay is shown).
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            IShellIconOverlayIdentifier handler = new AFenroDorIgnoreIconHandler();

            int priority;
            handler.GetPriority(out priority);
            string iconFile;
            int iconIndex;
            handler.GetOverlayInfo(out iconFile, out iconIndex);
            Console.WriteLine("priority " + priority + ", icon " + iconFile + "," + iconIndex);

            foreach (string path in args)
            {
                bool member = handler.IsMemberOf(path, FILE_ATTRIBUTE.FILE_ATTRIBUTE_NORMAL) == 0;
                Console.WriteLine((member ? "overlay    " : "no overlay ") + path);
            }
            return 0;
        }
    }
}
