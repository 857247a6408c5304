/*
 * Provides a Windows shell icon overlay, built on SharpShell, that shows the Ignore icon on paths
 * found in the syncignore table. Each instance opens the shared database connection when
 * constructed and closes it when finalized. Lookups and the close both run under one static lock,
 * because DatabaseManager's connection and parameter are static.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using DorteVan;
using SharpShell.Interop;
using SharpShell.SharpIconOverlayHandler;

namespace MyIconOverlayHandlerError
{
    [ComVisible(true)]
    [Guid("C74A0BF8-79CE-4D98-8D33-8D78843AFA9E")]
    public class AFenroDorIgnoreIconHandler : SharpIconOverlayHandler
    {
        /// <summary>
        /// This is static rather than per instance because every instance uses the same static
        /// DatabaseManager state.
        /// </summary>
        private static object LOCK = new object();

        public AFenroDorIgnoreIconHandler()
        {
            DatabaseManager.OpenSQLConnection();
        }

        ~AFenroDorIgnoreIconHandler()
        {
            lock (LOCK)
            {
                DatabaseManager.CloseSQLConnection();
            }
        }

        protected override int GetPriority()
        {
            return 0;
        }

        protected override bool CanShowOverlay(string path, FILE_ATTRIBUTE attributes)
        {
            try
            {
                lock (LOCK)
                {
                    return DatabaseManager.IsPresentInSyncIgnoreTable(path);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        protected override Icon GetOverlayIcon()
        {
            return Properties.Resources.Ignore;
        }
    }
}
