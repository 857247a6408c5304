using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;

namespace SeldaTra
{
    /// <summary>
    /// Starting programs, documents and addresses; the Windows service, start-up entry, upgrade
    /// task and URL handler of the client.
    /// </summary>
    public static partial class Helper
    {
        public const string SERVICE_NAME = "FenroDor";
        private const string URL_SCHEME = "fenrodors";
        private const string UPGRADE_TASK_NAME = "FenroDor Upgrade";
        private const string RUN_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// Opens a program, document, folder or address through the shell. pblnShowNormal opens
        /// its window normally (not minimised); pblnWaitForExit waits until it has ended. A
        /// failure is logged.
        /// </summary>
        public static void StartProcess(string pstrFileName, string pstrArguments = "", bool pblnShowNormal = true, bool pblnWaitForExit = false)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(pstrFileName, pstrArguments ?? string.Empty);
                startInfo.UseShellExecute = true;
                if (pblnShowNormal)
                {
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                }
                Process process = Process.Start(startInfo);
                if (pblnWaitForExit && process != null)
                {
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("StartProcess " + pstrFileName + " " + pstrArguments + " :: " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Opens a file through Windows Explorer, so it starts as the user and not elevated.
        /// </summary>
        public static void startProcessUsingExplorer(string pstrFilePath)
        {
            StartProcess("explorer.exe", "\"" + pstrFilePath + "\"", true, false);
        }

        public static void LaunchURLInDefaultBrowser(string pstrURL)
        {
            StartProcess(pstrURL, string.Empty, true, false);
        }

        /// <summary>
        /// Starts the client (a running client is brought forward by its single-instance check).
        /// </summary>
        public static void launchFenroDorClientApplication()
        {
            string path = GetClientPath();
            if (File.Exists(path))
            {
                StartProcess(path, string.Empty, true, false);
            }
            else
            {
                WriteToLogFile("launchFenroDorClientApplication: client not found at " + path, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Brings the client forward from an Office add-in.
        /// </summary>
        public static void ShowFenroDorfromOffice()
        {
            launchFenroDorClientApplication();
        }

        private static string GetClientPath()
        {
            string path = Constants.STR_FENRODOR_APPLICATION_PATH;
            Document document = DocUserConfig.document ?? new DocumentConfiguration().GetDocumentDetails();
            if (!File.Exists(path) && document != null && !string.IsNullOrEmpty(document.fenroDorApplicationPath))
            {
                path = document.fenroDorApplicationPath;
            }
            return path;
        }

        public static string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Starts the sync client for the signed-in session.
        /// </summary>
        public static void StartFenroDorSync(string pstrURL, string pstrSessionID, int pintLogLevel)
        {
            string path = Constants.STR_FENRODORSYNC_APPLICATION_PATH;
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(GetApplicationPath(), "FenroDorSync", "FenroDorSync.exe");
            }
            StartProcess(path, string.Format("\"{0}\" \"{1}\" {2}", pstrURL, pstrSessionID, pintLogLevel), false, false);
        }

        public static bool IsFenroDorSyncRunning()
        {
            return Process.GetProcessesByName("FenroDorSync").Length > 0;
        }

        /// <summary>
        /// Closes the Explorer windows showing the folder (pstrFolder written with '/').
        /// </summary>
        public static void closerExplorerWindows(string pstrFolder)
        {
            try
            {
                Type shellType = Type.GetTypeFromProgID("Shell.Application");
                if (shellType == null)
                {
                    return;
                }
                dynamic shell = Activator.CreateInstance(shellType);
                foreach (dynamic window in shell.Windows())
                {
                    string location = Uri.UnescapeDataString(Convert.ToString(window.LocationURL));
                    if (location.TrimEnd('/').EndsWith(pstrFolder.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                    {
                        window.Quit();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("closerExplorerWindows " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Full path of an installed program from the Windows "App Paths" registry; empty when
        /// it is not installed.
        /// </summary>
        public static string GetComponentPath(string pstrExeName)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + pstrExeName))
                {
                    if (key != null && key.GetValue(string.Empty) != null)
                    {
                        return key.GetValue(string.Empty).ToString().Trim('"');
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("GetComponentPath " + ex.Message, LoggingLevel.Error);
            }
            return string.Empty;
        }

        public static string GetRegasmPath()
        {
            return Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "RegAsm.exe");
        }

        /// <summary>
        /// Registers the launcher as a task run at log-on with UPGRADEMFW, which applies a
        /// downloaded upgrade.
        /// </summary>
        public static void RegisterTaskForUpgrade(string pstrLaunchApplicationPath)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            StartHidden("schtasks.exe", string.Format("/Create /F /TN \"{0}\" /SC ONLOGON /TR \"\\\"{1}\\\" UPGRADEMFW\"", UPGRADE_TASK_NAME, pstrLaunchApplicationPath));
        }

        /// <summary>
        /// Adds or removes the client in the user's start-up programs.
        /// </summary>
        public static void Startup(bool pblnStartWithWindows)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RUN_KEY))
                {
                    if (pblnStartWithWindows)
                    {
                        key.SetValue(Constants.STR_APPLICATION_TITLE, "\"" + GetClientPath() + "\"");
                    }
                    else if (key.GetValue(Constants.STR_APPLICATION_TITLE) != null)
                    {
                        key.DeleteValue(Constants.STR_APPLICATION_TITLE);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("Startup " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Registers the client as the handler of fenrodors: links (documents opened from the web).
        /// </summary>
        public static void CheckAllRegisteryHandlers(string pstrClientVersion)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + URL_SCHEME))
                {
                    if (Convert.ToString(key.GetValue("Version")) == pstrClientVersion)
                    {
                        return;
                    }
                    key.SetValue(string.Empty, "URL:" + Constants.STR_APPLICATION_TITLE);
                    key.SetValue("URL Protocol", string.Empty);
                    key.SetValue("Version", pstrClientVersion ?? string.Empty);
                    using (RegistryKey command = key.CreateSubKey(@"shell\open\command"))
                    {
                        command.SetValue(string.Empty, "\"" + GetClientPath() + "\" \"%1\"");
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("CheckAllRegisteryHandlers " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Starts the local service when it is not running.
        /// </summary>
        public static void StartWindowsService()
        {
            try
            {
                using (ServiceController service = new ServiceController(SERVICE_NAME))
                {
                    if (service.Status == ServiceControllerStatus.Stopped)
                    {
                        service.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("StartWindowsService " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Stops and starts the local service, waiting up to pintTimeoutMilliseconds for each step.
        /// </summary>
        public static void ReStartWindowsService(int pintTimeoutMilliseconds)
        {
            using (ServiceController service = new ServiceController(SERVICE_NAME))
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(pintTimeoutMilliseconds);
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
        }

        private static void StartHidden(string pstrFileName, string pstrArguments)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(pstrFileName, pstrArguments);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                Process process = Process.Start(startInfo);
                if (process != null)
                {
                    process.WaitForExit(30000);
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile(pstrFileName + " " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
