/*
 * Runs as a command-line helper that either restarts a Windows service or switches three Office
 * add-ins on or off, then exits. The constructor reads the first command-line argument.
 * "STARTSERVICE", in any letter case, triggers the service restart; any other value must parse as
 * a Boolean and is passed to StartRegistryeditProcess. That method writes the LoadBehavior value
 * for each add-in through SetRegistryOfficePlugin and then ends the process through
 * ExitEXEwithSuccessCode with exit code 100. Failures are logged, an error dialog is shown unless
 * the run was a service restart, and the window closes.
 */
using System;
using System.Windows;
using SeldaTra;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Security.Principal;
using System.Diagnostics;

namespace FenroDor
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shown in the error dialog on any failure except in the service-restart path.
        /// </summary>
        public string errorMessage = "The request to Enable/Disable the Office Plugin failed.\nYou must have administrator privileges to Enable/Disable the Office Plugin.";
        /// <summary>
        /// Stays empty if reading the argument fails, so the catch then treats the run as a plugin
        /// request and shows the dialog.
        /// </summary>
        string checkServiceStartCall = string.Empty;
        public MainWindow()
        {
            try
            {
                InitializeComponent();
                String[] args = Environment.GetCommandLineArgs();
                // args[0] is the executable path, so the first real argument is args[1]; with no
                // argument this throws and control goes to the catch below.
                checkServiceStartCall = args[1].ToString();
                // ToUpper makes the match case-insensitive, so "startservice" also restarts the
                // service.
                if (checkServiceStartCall.ToUpper() == "STARTSERVICE")
                {
                    Helper.ReStartWindowsService(2000);
                    ExitEXEwithSuccessCode(true);
                }
                else
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case; any other text
                    // throws FormatException, which the catch below handles.
                    bool IspluginEnable = Convert.ToBoolean(args[1]);
                    StartRegistryeditProcess(IspluginEnable);
                }
                
            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("GetParam fromFenrodor to enable/disable plugin " + ex1.Message + "::" + ex1.StackTrace, LoggingLevel.Error, null, true);
                if (checkServiceStartCall.ToUpper() != "STARTSERVICE")
                    ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows", "OK", "Error", null, "", false, false);
                // Closing the only window ends the application after the error.
                this.Close();
            }
        }

        

        #region StartEnableOfficePlugins

        /// <summary>
        /// Enables or disables the Office plugins and exits
        /// </summary>
        public void StartRegistryeditProcess(bool IspluginEnable)
        {
            try
            {
                // Both branches make the same three writes, with "2" to disable or "3" to enable;
                // if one write throws, the remaining add-ins are left unchanged and exit code 100
                // is never set.
                if (IspluginEnable == false)
                {
                    SetRegistryOfficePlugin("Software\\Microsoft\\Office\\word\\Addins\\MilaLio", "2");
                    SetRegistryOfficePlugin("Software\\Microsoft\\Office\\PowerPoint\\Addins\\SolnoTo", "2");
                    SetRegistryOfficePlugin("Software\\Microsoft\\Office\\Excel\\Addins\\CyraNex", "2");
                    ExitEXEwithSuccessCode(IspluginEnable);
                }
                else if (IspluginEnable == true)
                {
                    SetRegistryOfficePlugin("Software\\Microsoft\\Office\\word\\Addins\\MilaLio", "3");
                    SetRegistryOfficePlugin("Software\\Microsoft\\Office\\PowerPoint\\Addins\\SolnoTo", "3");
                    SetRegistryOfficePlugin("Software\\Microsoft\\Office\\Excel\\Addins\\CyraNex", "3");
                    ExitEXEwithSuccessCode(IspluginEnable);
                }
            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("SetRegistryOfficePlugin fromFenrodor " + ex1.Message + "::" + ex1.StackTrace, LoggingLevel.Error, null, true);
                ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows", "OK", "Error", null, "", false, false);
                this.Close();
            }
        }

        /// <summary>
        /// Method to enable/disable Office Plugins
        /// </summary>
        public void SetRegistryOfficePlugin(string path, string value)
        {
            try
            {
                //LoadBehavior=2 is to Disable 
                //LoadBehavior=3 is to Enable  

                // Each key is written only if it already exists, so a missing add-in key is
                // skipped without error. Opening a LocalMachine key with full control needs
                // administrator rights; otherwise this throws and the caller shows errorMessage.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
                if (registryKey != null)
                {
                    // With RegistryValueKind.DWord, the string "2" or "3" is stored as the number
                    // 2 or 3.
                    registryKey.SetValue("LoadBehavior", value, RegistryValueKind.DWord); //32-bit
                }



                #region 64-bit

                // Opening the 64-bit view as well reaches keys that a 32-bit process would
                // otherwise see only through redirection; in a 64-bit process this writes the same
                // key a second time.
                RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (baseKey != null)
                {
                    baseKey = baseKey.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
                    if (baseKey != null)
                        baseKey.SetValue("LoadBehavior", value, RegistryValueKind.DWord);
                }

                #endregion


                // Repeats the same write in the current user's hive, so per-user add-in
                // registrations change too.
                RegistryKey registryKeyCU = Registry.CurrentUser.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
                if (registryKeyCU != null)
                {
                    registryKeyCU.SetValue("LoadBehavior", value, RegistryValueKind.DWord); //32-bit
                }



                #region 64-bit

                RegistryKey baseKeyCU = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                if (baseKeyCU != null)
                {
                    baseKeyCU = baseKeyCU.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
                    if (baseKeyCU != null)
                        baseKeyCU.SetValue("LoadBehavior", value, RegistryValueKind.DWord);
                }

                #endregion


            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("SetRegistryOfficePlugin fromFenrodor " + ex1.Message + "::" + ex1.StackTrace, LoggingLevel.Error, null, true);
                // Rethrowing lets StartRegistryeditProcess show the dialog and skip the remaining
                // writes.
                throw;
            }
        }


        /// <summary>
        /// Method to close EXE with Success Exit code
        /// </summary>
        public void ExitEXEwithSuccessCode(bool isEnableOfficeplugin)
        {
            try
            {
                // Exit code 100 is what this program returns on success, whichever mode ran.
                Application.Current.Shutdown(100);

            }
            catch (Exception ex1)
            {
                Helper.WriteToLogFile("ExitEXEwithSuccessCode fromFenrodor " + ex1.Message + "::" + ex1.StackTrace, LoggingLevel.Error, null, true);
                // The argument check keeps the service-restart mode free of dialogs even when
                // shutdown fails.
                if (checkServiceStartCall.ToUpper() != "STARTSERVICE")
                    ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows", "OK", "Error", null, "", false, false);
                this.Close();
            }
        }

        #endregion

    }
}
