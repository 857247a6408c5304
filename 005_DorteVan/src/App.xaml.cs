/*
 * Starts the desktop app as a single instance and hands web-launched document links to
 * winword.exe, powerpnt.exe or excel.exe. The static application field creates the one App object,
 * whose constructor initializes the embedded CEF browser and changes tooltip and animation
 * defaults. Main tries LaunchDocument on its first argument and stops if a document was found.
 * Otherwise it picks data folders from the Windows installation type, takes the single-instance
 * lock, sets up resources, runs the WPF loop and cleans up. SignalExternalCommandLineArgs applies
 * the same document check to a later launch before restoring the main window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Resources;

using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        #region Life cycle
	    /// <summary>
	    /// Key for the single-instance lock and the source name for event-log entries.
	    /// </summary>
	    private const string Unique = "DorteVan";

        /// <summary>
        /// Read by the unhandled-exception handler for site and user details, and to save runtime
        /// data before shutdown.
        /// </summary>
        public MainWindow mMainWindow;

        /// <summary>
        /// The only App object, since the constructor is private; Main runs the message loop on it.
        /// </summary>
        private static App application = new App();

        private App()
        {
            // CEF is initialized here, with its logging disabled, before any window is built.
            CefSharp.Settings settings = new CefSharp.Settings();
            settings.LogSeverity = CefSharp.LogSeverity.Disable;
            CefSharp.CEF.Initialize(settings);

            //Disables the tooltip autohide after 5 secs.
            ToolTipService.ShowDurationProperty.OverrideMetadata(
                        typeof(DependencyObject), new FrameworkPropertyMetadata(Int32.MaxValue));

            // If this override throws, the error is logged and construction continues with the
            // default frame rate.
            try 
	        {
                //Reduced the FPS for the display to reduce CPU usage
                Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline),
                    new FrameworkPropertyMetadata { DefaultValue = 30 });
	        }
	        catch (Exception ex)
	        {
                Helper.WriteToLogFile("App - Main():: " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Fatal, null, false);
	        }
        }
        #endregion

        #region Startup

        /// <summary>
        /// WPF needs its UI thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                // A recognized document link is handed to a document editor and the process ends
                // here, before the single-instance lock and without any UI.
                if (args.Length > 0)
                {
                    if (LaunchDocument(args[0]))
                    {
                        return;
                    }
                }

                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                if (regKey != null)
                {
                    string win32ProductType;
                    // On a machine whose installation type is "Server", data goes to the shared
                    // ProgramData folder instead of the per-user folders; a missing
                    // InstallationType value is treated as a non-server machine.
                    win32ProductType = Convert.ToString(regKey.GetValue("InstallationType"));
                    // The comparison is exact and case-sensitive, so a value such as "Server Core"
                    // leaves the defaults.
                    if (win32ProductType == "Server")
                    {
                        Constants.FENRODOR_APPDATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        Constants.FENRODORSYNC_CONFIG_FOLDER_PATH = Constants.FENRODOR_APPDATA_PATH + @"\FenroDorSync";
                    }
                }

                // Falls back when the server branch set nothing: roaming AppData for data and
                // local AppData for the sync configuration.
                if (Constants.FENRODOR_APPDATA_PATH == String.Empty)
                {
                    Constants.FENRODOR_APPDATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    Constants.FENRODORSYNC_CONFIG_FOLDER_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\FenroDorSync";
                }

                // When this call returns false, Main ends without creating any UI.
                if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
                {
                    InitResourceBundle();
                    try
                    {
                        application.InitializeComponent();
                        // Run blocks until shutdown; the cleanup below follows only a normal
                        // return.
                        application.Run();

                        // Allow single instance code to perform cleanup operations
                        SingleInstance<App>.Cleanup();
                        // Waiting for finalizers after a forced full collection lets them finish
                        // before CEF is shut down last.
                        GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                        GC.WaitForPendingFinalizers();
                        CefSharp.CEF.Shutdown();
                    }
                    catch (Exception ex)
                    {
                        // Failures in the UI run go to the Windows event log under the Unique
                        // source and to the log file, and the cleanup steps are skipped.
                        EventLog eventLog = new EventLog("");
                        eventLog.Source = Unique;
                        eventLog.WriteEntry("Exception1 in App.cs:: " + ex.Message, EventLogEntryType.Error);
                        Helper.WriteToLogFile("App - Main():: " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Fatal, null, false);
                    }
                }
            }
            catch (Exception ex)
            {
                EventLog eventLog = new EventLog("");
                eventLog.Source = Unique;
                eventLog.WriteEntry("Exception2 in App.cs:: " + ex.Message, EventLogEntryType.Error);
                Helper.WriteToLogFile("App - Main():: " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Fatal, null, false);
            }
        }

        /// <summary>
        /// Called once from Main before InitializeComponent; it only configures the shared instance
        /// from GetInstance.
        /// </summary>
        private static void InitResourceBundle()
        {
            ResourceBundle bundle = ResourceBundle.GetInstance();

            // This will set the correct path for the Resources
            bundle.LocaleRoot = "DorteVan.Resources";

            // Add all the resource files that you will need for this app
            bundle.AddResourceFile("CommonResourceBundle");

            //Set it to this so that GetResource will use this
            const string testDummy = "";
            bundle.resourceBundleName = testDummy;
        }
        #endregion

        #region ISingleInstanceApp
        /// <summary>
        /// The method gets invoked any time using the click in Desktop/Taskbar
        /// to open application even though there is an instance of the app in memory.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // handle command line arguments of second instance
            if (args.Count > 1)
            { 
                // Only the second entry is examined, whereas Main checks the first; a recognized
                // document link is opened and false is returned without restoring the window.
                if (LaunchDocument(args[1]))
                {
                    return false;
                }
            }

            // True is returned only when a main window exists and has been shown, un-minimized,
            // put back in the taskbar and activated.
            if (Application.Current != null)
            {
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.Show();
                    if (Application.Current.MainWindow.WindowState == System.Windows.WindowState.Minimized)
                    {
                        Application.Current.MainWindow.WindowState = System.Windows.WindowState.Normal;
                    }
                    application.MainWindow.ShowInTaskbar = true;  
                   Application.Current.MainWindow.Activate();

                    return true;
                }
                return false;
            }
        
            return false;
        }

        /// <summary>
        /// Builds context from the current site, shows the bug report form modally, then shuts down
        /// only if SaveRuntimeData succeeds. For example, UserID "u1" with EmailID "u1@site" gives
        /// "User Email: u1(u1@site)", equal values give "User Email: u1", and a missing window or
        /// site leaves the context empty.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                string lstrMessage = String.Empty;
                if (mMainWindow != null)
                {
                    if (mMainWindow.MainFrameControl != null)
                    {
                        string lstrDomainURL = string.Empty;
                        string lstrUserName = string.Empty;
                        string lstrUserEmail = string.Empty;

                        if (mMainWindow.MainFrameControl.CurrentSite != null)
                        {
                            lstrDomainURL = mMainWindow.MainFrameControl.CurrentSite.URL;
                            lstrUserName = mMainWindow.MainFrameControl.CurrentSite.UserID;
                            lstrUserEmail = mMainWindow.MainFrameControl.CurrentSite.EmailID;

                            if (lstrDomainURL != String.Empty)
                            {
                                lstrMessage = lstrMessage + "Domain URL: " + lstrDomainURL + "\r\n";
                            }

                            if (lstrUserName != String.Empty)
                            {
                                if (lstrUserEmail != String.Empty && lstrUserName != lstrUserEmail)
                                {
                                    lstrMessage = lstrMessage + "User Email: " + lstrUserName + "(" + lstrUserEmail + ")" + "\r\n";
                                }
                                else { lstrMessage = lstrMessage + "User Email: " + lstrUserName + "\r\n";
                                }
                            }


                            // userType "S" is reported as Admin; every other value, including
                            // null, is reported as Network user.
                            if (mMainWindow.MainFrameControl.CurrentSite.userType == "S")
                                { lstrMessage = lstrMessage + "User Role: Admin " + "\r\n"; }
                            else
                                { lstrMessage = lstrMessage + "User Role: Network user " + "\r\n"; }
                        }
                    }
                }

                //report bug by displaying form
                DorteVan.WPFWindow.BugReportForm lobjBugReportForm = new DorteVan.WPFWindow.BugReportForm(e.Exception, lstrMessage);
                lobjBugReportForm.ShowDialog();

                if (mMainWindow.SaveRuntimeData() == true)
                {
                    Application.Current.Shutdown();
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Only Win32Exception is caught; other exceptions thrown while reporting leave
                // this handler.
                Helper.WriteToLogFile("App_DispatcherUnhandledException " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Fatal, null, false);
            }
        }

        /// <summary>
        /// Requires open_from_web=true in the string, splits it on '&amp;' and looks for a
        /// fileName= entry. The text after the file name's last dot, trimmed and upper-cased, picks
        /// winword.exe, powerpnt.exe or excel.exe, which Helper.StartProcess receives with the
        /// quoted string minus its first ten characters. Returns true at the first non-empty file
        /// name, even when the extension matches no list, and false otherwise.
        /// </summary>
        private static bool LaunchDocument(string url)
        {
            string[] lstrCommandArguments;
            string lstrCommandArgument;
            string lstrFileExt;

            if (url.Contains("open_from_web=true"))
            {
                lstrCommandArguments = url.Split('&');
                foreach (String argument in lstrCommandArguments)
                {
                    if (argument.Contains("fileName="))
                    {
                        // Cuts off as many characters as the fileName= prefix has, which gives the
                        // file name when the entry starts with that prefix.
                        lstrCommandArgument = (argument.Substring("fileName=".Length, argument.Length - "fileName=".Length));
                        if (lstrCommandArgument.Length > 0)
                        {
                            // With no dot, LastIndexOf gives -1, so the whole name becomes the
                            // extension; "Plan.v2.XLSX" gives "XLSX", which selects excel.exe.
                            lstrFileExt = lstrCommandArgument.Substring((lstrCommandArgument.LastIndexOf('.') + 1));
                            if (lstrFileExt.ToUpper().Trim() == "DOC" ||
                                lstrFileExt.ToUpper().Trim() == "DOCX" ||
                                lstrFileExt.ToUpper().Trim() == "DOCM" ||
                                lstrFileExt.ToUpper().Trim() == "DOTX" ||
                                lstrFileExt.ToUpper().Trim() == "DOTM" ||
                                lstrFileExt.ToUpper().Trim() == "DOT" ||
                                lstrFileExt.ToUpper().Trim() == "RTF" ||
                                lstrFileExt.ToUpper().Trim() == "ODT")
                            {
                                Helper.StartProcess("winword.exe", QuoteArgument(url.Substring(10)), true, false);
                            }
                            else if (lstrFileExt.ToUpper().Trim() == "PPT" ||
                                lstrFileExt.ToUpper().Trim() == "PPTX" ||
                                lstrFileExt.ToUpper().Trim() == "PPTM" ||
                                lstrFileExt.ToUpper().Trim() == "PPSX" ||
                                lstrFileExt.ToUpper().Trim() == "PPS" ||
                                lstrFileExt.ToUpper().Trim() == "PPSM" ||
                                lstrFileExt.ToUpper().Trim() == "POTX" ||
                                lstrFileExt.ToUpper().Trim() == "POT" ||
                                lstrFileExt.ToUpper().Trim() == "POTM" ||
                                lstrFileExt.ToUpper().Trim() == "ODP" ||
                                lstrFileExt.ToUpper().Trim() == "PPAM" ||
                                lstrFileExt.ToUpper().Trim() == "PPA")
                            {
                                Helper.StartProcess("powerpnt.exe", QuoteArgument(url.Substring(10)), true, false);
                            }
                            else if (lstrFileExt.ToUpper().Trim() == "XLS" ||
                                lstrFileExt.ToUpper().Trim() == "XLSX" ||
                                lstrFileExt.ToUpper().Trim() == "XL" ||
                                lstrFileExt.ToUpper().Trim() == "XLSM" ||
                                lstrFileExt.ToUpper().Trim() == "XLSB" ||
                                lstrFileExt.ToUpper().Trim() == "XLAM" ||
                                lstrFileExt.ToUpper().Trim() == "XLTX" ||
                                lstrFileExt.ToUpper().Trim() == "XLTM" ||
                                lstrFileExt.ToUpper().Trim() == "XLA" ||
                                lstrFileExt.ToUpper().Trim() == "XLT" ||
                                lstrFileExt.ToUpper().Trim() == "XLM" ||
                                lstrFileExt.ToUpper().Trim() == "XLW" ||
                                lstrFileExt.ToUpper().Trim() == "XLL" ||
                                lstrFileExt.ToUpper().Trim() == "XLB" ||
                                lstrFileExt.ToUpper().Trim() == "XLK" || 
                                lstrFileExt.ToUpper().Trim() == "ODS")
                            {
                                Helper.StartProcess("excel.exe", QuoteArgument(url.Substring(10)), true, false);
                            }
                            return true;
                        }
                    }

                }
            }
            // Without the marker or a non-empty file name, nothing is launched and startup
            // continues.
            return false;
        }

        /// <summary>
        /// Wraps a document URL in quotes so that it reaches the editor as a single argument.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // Embedded quotes become %22 so they cannot end the argument early. Trailing
            // backslashes are doubled because Windows command-line parsing reads backslashes
            // before a closing quote in pairs: a\b\\ has two trailing backslashes and becomes
            // "a\b\\\\", which the program reads back as a\b\\.
            string lstrEscaped = value.Replace("\"", "%22");
            int lintTrailing = lstrEscaped.Length - lstrEscaped.TrimEnd('\\').Length;
            return "\"" + lstrEscaped + new string('\\', lintTrailing) + "\"";
        }


        #endregion

        /// <summary>
        /// Shuts CEF down on exit and logs any failure; Main also calls CEF.Shutdown after Run
        /// returns.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                CefSharp.CEF.Shutdown();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Application_Exit - App.xaml:: " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Fatal, null, false);
            }
        }
    }
}
