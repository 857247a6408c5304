/*
 * A settings window for the office plugin that copies three stored options from the shared
 * DocUserConfig.document into checkboxes when it loads, and writes them back when Done is clicked.
 * Changing the enable-plugin option runs an external FenroDor.exe with elevation, and the new
 * value is kept only if that program reports success. Each handler first builds
 * DocUserConfig.document from the publishing config file if it is still null, so the window works
 * whichever handler runs first. Two hyperlinks open help pages.
 */
namespace  OfficeConnectUI
{
    using Microsoft.Win32;
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using SeldaTra;
    using OfficeConnectUI.MSOffice;

    /// <summary>
    /// Interaction logic for PluginSettingWindow.xaml
    /// </summary>
    public partial class PluginSettingWindow : Window
    {
        OfficeApplication mOfficeApplication;
        OfficeDocument mobjOfficeDoc;
        public OfficeApplication objOfficeApplication
        {
            get { return mOfficeApplication; }
            set { mOfficeApplication = value; }
        }
        public OfficeDocument OfficeDoc
        {
            get { return mobjOfficeDoc; }
            set { mobjOfficeDoc = value; }
        }

        public PluginSettingWindow()
        {
           
            InitializeComponent();
        }

        /// <summary>
        /// Saves the dialog's choices and closes it. The plugin flag has its own path because
        /// changing it needs the external program; the other two options are stored directly.
        /// </summary>
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            // The reads and writes below all go through DocUserConfig.document, so the config is
            // loaded here when nothing has loaded it yet.
            if (DocUserConfig.document == null)
            {
                DocUserConfig lobjUSerConfig = new DocUserConfig();
                lobjUSerConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }
            bool lblnPluginValueUpdate = false;
            // IsChecked is a nullable bool, so comparing with true makes an unset or indeterminate
            // box count as off.
            if (chkEnableOfficePlugin.IsChecked == true)
            {
                lblnPluginValueUpdate = true;
            }
            // The external program runs only when the checkbox differs from the stored flag; an
            // unchanged flag goes straight to saving the other options.
            if (lblnPluginValueUpdate != DocUserConfig.document.isEnableOfficeplugin)
            { 
                bool lblnOfficePluginEnableDisable = false;
                // Only disabling asks for confirmation. ShowMessage leaves the pressed button in
                // the static ConnectorHelper.mstrResult, which is upper-cased so "Yes" and "YES"
                // both match.
                if(lblnPluginValueUpdate == false)
                {
                    string lstrDisablePluginConfirmationDialogMsg = String.Format("Are you sure you want to disable {0} Office Plugin?", "FenroDor for Windows");
                    ConnectorHelper.ShowMessage(lstrDisablePluginConfirmationDialogMsg, "Office Plugin", "YesNo", "Question", null);
                    if(ConnectorHelper.mstrResult.ToUpper()=="YES")
                    {
                        lblnOfficePluginEnableDisable = StartExeforEnableOrDisableOfficePlugin(lblnPluginValueUpdate);
                    }
                    else
                    {
                        lblnOfficePluginEnableDisable=false;
                    }
                }
                else
                {
                    lblnOfficePluginEnableDisable = StartExeforEnableOrDisableOfficePlugin(lblnPluginValueUpdate);
                }
                // The stored flag changes only when the program reported success. After a refusal
                // or a failure it keeps its old value, and the checkbox shows that old value the
                // next time the window opens.
                if (lblnOfficePluginEnableDisable)
                {
                    DocUserConfig.document.isEnableOfficeplugin = (bool)chkEnableOfficePlugin.IsChecked;
                }
            }
            // These two options are saved whatever happened to the plugin flag, including a
            // declined confirmation.
            DocUserConfig.document.autoLockOfficeDocument = chkAutoLockDocument.IsChecked.Value;
            DocUserConfig.document.openFenroDorTab = chkOpenFenroDorTab.IsChecked.Value;
            Close();
        }

        /// <summary>
        /// Starts FenroDor.exe from the application folder with "True" or "False" as its only
        /// argument and blocks until it exits. Returns true only for exit code 100; any other code
        /// or any exception returns false. doSilently is not read here.
        /// </summary>
        public bool StartExeforEnableOrDisableOfficePlugin(bool NewPluginValue, bool doSilently = false)
        {
            try
            {
                if (DocUserConfig.document == null)
                {
                    DocUserConfig lobjUSerConfig = new DocUserConfig();
                    lobjUSerConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
                }
                string lstrFenroDorOfficePluginPath = DocUserConfig.document.fenroDorApplicationPath;

                // Keeps the directory including its trailing backslash, e.g. "C:\App\FenroDor.exe"
                // becomes "C:\App\". With no backslash in the path the result is empty and the exe
                // is looked up relative to the working directory.
                lstrFenroDorOfficePluginPath = lstrFenroDorOfficePluginPath.Substring(0, lstrFenroDorOfficePluginPath.LastIndexOf("\\") + 1); //For installed release version
                Console.WriteLine("FenroDorOfficePlugin path::" + lstrFenroDorOfficePluginPath);

                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(
                        lstrFenroDorOfficePluginPath + "FenroDor.exe",
                        NewPluginValue.ToString());

                    // The runas verb asks the shell to start the program elevated. If the launch
                    // fails, for example because the user refuses the elevation prompt, the
                    // exception goes to the catch below and false is returned.
                    startInfo.Verb = "runas";
                    Process startedProcess = Process.Start(startInfo);
                    // This blocks the calling thread, which is the UI thread when the call comes
                    // from btnDone_Click, until the program exits.
                    startedProcess.WaitForExit();
                    if (startedProcess.ExitCode == 100)
                    {
                        return true;
                    }
                    else
                    { return false; }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetEnableDisableOfflicePlugin Ex4_" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Fills the checkboxes from the stored config, which btnDone_Click later compares against.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (DocUserConfig.document == null)
            {
                DocUserConfig lobjUSerConfig = new DocUserConfig();
                lobjUSerConfig.InitializeDocUserConfig(Helper.GetDocumentPublishingConfigFile());
            }
            chkEnableOfficePlugin.IsChecked = DocUserConfig.document.isEnableOfficeplugin;
            chkAutoLockDocument.IsChecked = DocUserConfig.document.autoLockOfficeDocument;
            chkOpenFenroDorTab.IsChecked = DocUserConfig.document.openFenroDorTab;
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Opens a help page in the default handler; a failure to start is only logged, at Info
        /// level.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.StartProcess("http://help.example/?p=7510", string.Empty);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnHelp_Click " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Info, null, false);
            }

        }

        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Opens a second help page and handles failures the same way as Hyperlink_Click.
        /// </summary>
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                Helper.StartProcess("http://help.example/?p=17909", string.Empty);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnHelp_Click " + ex.Message + "::" + ex.StackTrace, LoggingLevel.Info, null, false);
            }
        }
    }
}
