/*
 * Runs an external tray helper executable from the application folder so the app's notification
 * icon is set to be always shown, then blocks until that process ends. Version 6.2 or higher
 * (Windows 8 onwards) selects the copy in the Win8 subfolder, and lower versions select the copy
 * in the Win subfolder. Any failure, including a missing executable, is logged and swallowed, so
 * callers never see an exception.
 */
using System;
using System.Diagnostics;
using SeldaTra;

namespace DorteVan
{
    public static class TrayManager
    {
        private const string TrayManagerExePath = @"{0}Win\TrayManager.exe";
        private const string TrayManagerExeForWin8Path = @"{0}Win8\TrayManager.exe";
        private const SysTrayNotifocatioIcon SysTrayNotifocatioChoice = SysTrayNotifocatioIcon.AlwaysShow;

        enum SysTrayNotifocatioIcon
        {
            HideWhenInactive = 0,
            AlwaysHide = 1,
            AlwaysShow = 2
        }

        public static void SetAppIconToSystemTray()
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = string.Format(TrayManagerExePath, Helper.GetApplicationPath())
                };
                Helper.WriteToLogFile("SetAppIconToSystemTray---------" + string.Format(TrayManagerExePath, Helper.GetApplicationPath()), LoggingLevel.VeryLow, null, false);
                var osInfo = Environment.OSVersion;
                // For example, 6.1 keeps the Win path, while 6.2, 6.3 and 10.0 switch to the Win8
                // path.
                if (osInfo.Version.Major > 6 || (osInfo.Version.Major == 6 && osInfo.Version.Minor >= 2)) //Windows 8, 8.1, and 10
                {
                    psi.FileName = string.Format(TrayManagerExeForWin8Path, Helper.GetApplicationPath());
                }
                Helper.WriteToLogFile("SetAppIconToSystemTray end---------" + psi.FileName, LoggingLevel.VeryLow, null, false);
                // The enum's underlying number is passed, so arguments read -p "FenroDor for
                // Windows" 2.
                var sysTrayValue = Convert.ChangeType(SysTrayNotifocatioIcon.AlwaysShow, Enum.GetUnderlyingType(typeof(SysTrayNotifocatioIcon)));
                psi.Arguments = "-p \"FenroDor for Windows\" " + sysTrayValue;
                // Process.Start can return null, hence the check. Waiting keeps the caller from
                // continuing until the helper has applied its setting.
                using (var p = Process.Start(psi))
                {
                    if (p != null) p.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetAppIconToSystemTray---------" + ex.Message, LoggingLevel.Normal, null, true);
                return;
            }
        }
    }
}
