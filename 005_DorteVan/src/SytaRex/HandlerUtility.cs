/*
 * Finds, deletes, registers and unregisters the shell handler DLLs whose names start with
 * FenroDor. It searches by file-name prefix and runs regasm or regsvr32 hidden, waiting for each
 * run to exit. The register and unregister methods take componentPath to be a file path: they drop
 * its last segment and append a 64 or 32 subfolder according to the OS bitness. Each public method
 * except IsFileLocked and GetAllHandlerPath catches exceptions and shows them in a message box
 * with a numbered title.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Security.AccessControl;
using System.Security.Permissions;
using SeldaTra;
using Microsoft.Win32;

namespace SytaRex
{
    public static class HandlerUtility
    {

        /// <summary>
        /// Tries to open the file for exclusive reading. Any IOException, including a missing file,
        /// counts as locked. Exceptions that are not IOException, such as access denied, reach the
        /// caller.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                // Closing in finally ensures that a successful check does not leave the file held
                // open.
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
        /// <summary>
        /// Deletes each top-level FenroDor*.dll that is not locked. Each per-file failure is
        /// swallowed, so one failure does not stop the rest. A missing or unreadable folder shows
        /// error 1.
        /// </summary>
        public static void ClearIconHandlers(string installDir)
        {
            try
            {
                var dir = new DirectoryInfo(installDir);
                var files = dir.GetFiles("FenroDor*.dll", SearchOption.TopDirectoryOnly);

                foreach (var file in files)
                {
                    try
                    {
                        if (!IsFileLocked(file))
                        {
                            file.Delete();
                        }
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error - HandlerUtility - 1");
            }
        }
        public static String[] GetAllHandlerPath(String installDir, string handlerName)
        {
            // Searches only the top folder for names of the form handlerName followed by anything
            // and ending in .dll, so a prefix matches every longer handler name as well.
            return Directory.GetFiles(installDir, handlerName+"*.dll", SearchOption.TopDirectoryOnly);
        }
        public static void UnRegisterIconHandlers(string componentPath)
        {
            try
            {
                // For example, C:\App\bin\Setup.exe becomes C:\App\bin and then C:\App\bin\64 on a
                // 64-bit OS. A path without a backslash makes Substring throw, and the error is
                // shown in the message box.
                componentPath = componentPath.Substring(0, componentPath.LastIndexOf("\\"));
                string suffix = string.Empty;
                if (Environment.Is64BitOperatingSystem) suffix = "64";
                else suffix = "32";
                componentPath = componentPath + "\\" + suffix;
                if (Directory.Exists(componentPath))
                {
                    String regasmPath = Helper.GetRegasmPath();

                    // The bare FenroDor prefix matches every handler DLL, so all of them are
                    // unregistered, one regasm run each.
                    foreach (String filepath in GetAllHandlerPath(componentPath, "FenroDor"))
                    {
                        LaunchRegister(regasmPath, "/unregister " + "\"" + filepath + "\"");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error - HandlerUtility - 2");
            }
        }
        public static void RegisterIconHandlers(string componentPath)
        {
            try
            {
                componentPath = componentPath.Substring(0, componentPath.LastIndexOf("\\"));
                string suffix = string.Empty;
                if (Environment.Is64BitOperatingSystem) suffix = "64";
                else suffix = "32";
                componentPath = componentPath + "\\" + suffix;
                if (Directory.Exists(componentPath))
                {
                    String regasmPath = Helper.GetRegasmPath();
                    // For each handler name, only the last entry of the returned array is
                    // registered, with /codebase. If no file matches, that handler is skipped.
                    String[] filesPath = GetAllHandlerPath(componentPath, "FenroDorSyncedIcon");
                    if (filesPath.Count() > 0)
                        LaunchRegister(regasmPath, "/codebase " + "\"" + filesPath[filesPath.Count() - 1] + "\"");

                    filesPath = GetAllHandlerPath(componentPath, "FenroDorSyncProcess");
                    if (filesPath.Count() > 0)
                        LaunchRegister(regasmPath, "/codebase " + "\"" + filesPath[filesPath.Count() - 1] + "\"");

                    filesPath = GetAllHandlerPath(componentPath, "FenroDorSyncError");
                    if (filesPath.Count() > 0)
                        LaunchRegister(regasmPath, "/codebase " + "\"" + filesPath[filesPath.Count() - 1] + "\"");

                    filesPath = GetAllHandlerPath(componentPath, "FenroDorConflictIcon");
                    if (filesPath.Count() > 0)
                        LaunchRegister(regasmPath, "/codebase " + "\"" + filesPath[filesPath.Count() - 1] + "\"");

                    filesPath = GetAllHandlerPath(componentPath, "FenroDorIgnoreIcon");
                    if (filesPath.Count() > 0)
                        LaunchRegister(regasmPath, "/codebase " + "\"" + filesPath[filesPath.Count() - 1] + "\"");

                    OperatingSystem os = Environment.OSVersion;
                    // Windows NT major version 6 and above, that is Vista onward, also gets the
                    // context menu handler.
                    if (os.Version.Major > 5)
                    {
                        filesPath = GetAllHandlerPath(componentPath, "FenroDorContextMenuHandler");
                        if (filesPath.Count() > 0)
                            LaunchRegister(regasmPath, "/codebase " + "\"" + filesPath[filesPath.Count() - 1] + "\"");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error - HandlerUtility - 3");
            }
        }
        /// <summary>
        /// Uses shell execution with a hidden window and blocks until the tool exits. The exit code
        /// is not read, so a failed registration is not reported here.
        /// </summary>
        public static void LaunchRegister(string path, string arguments)
        {
            Process RegSvr;
            RegSvr = Process.Start(
                new ProcessStartInfo()
                {
                    Arguments = arguments,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    FileName = path,
                });
            RegSvr.WaitForExit();
        }
        public static void RegisterCopyHandler(string componentPath)
        {
            try
            {
                // Copy handlers are registered with regsvr32 from the system directory, and /s
                // suppresses its dialogs.
                String RegasmPath = System.Environment.SystemDirectory + @"\regsvr32.exe";
                componentPath = componentPath.Substring(0, componentPath.LastIndexOf("\\"));
                string suffix = string.Empty;
                if (Environment.Is64BitOperatingSystem) suffix = "64";
                else suffix = "32";
                componentPath = componentPath + "\\" + suffix;
                if (Directory.Exists(componentPath))
                {
                    String[] filesPath = GetAllHandlerPath(componentPath, "FenroDorCopyHandler");
                    // As with the icon handlers, only the last matching file is registered.
                    if (filesPath.Count() > 0)
                        LaunchRegister(RegasmPath, @"/s " + "\"" + filesPath[filesPath.Count() - 1] + "\"");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error - HandlerUtility - 4");
            }
        }
        public static void UnRegisterCopyHandler(string componentPath)
        {
            try
            {
                String RegasmPath = System.Environment.SystemDirectory + @"\regsvr32.exe";
                componentPath = componentPath.Substring(0, componentPath.LastIndexOf("\\"));
                string suffix = string.Empty;
                if (Environment.Is64BitOperatingSystem) suffix = "64";
                else suffix = "32";
                componentPath = componentPath + "\\" + suffix;
                if (Directory.Exists(componentPath))
                {
                    // Every matching copy handler is unregistered, where registration covered only
                    // one; /u /s unregisters silently.
                    String[] filesPath = GetAllHandlerPath(componentPath, "FenroDorCopyHandler");
                    foreach (String filepath in filesPath)
                    {
                        LaunchRegister(RegasmPath, "/u " + @"/s " + "\"" + filepath + "\"");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error - HandlerUtility - 5");
            }
        }
    }
}
