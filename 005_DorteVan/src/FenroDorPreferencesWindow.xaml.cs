/*
 * Loading copies the saved settings from DocUserConfig.document into the controls, and each
 * section's save button writes its part back through DocUserConfig.SaveUserDocumentConfig, so
 * edits that are not saved are lost when the window closes. Sync, log e-mail, upgrade and
 * secondary-notification actions pass their work to the MainFrame in MainFrameControl. The click
 * handlers that need it skip that work when it is null. Closing clears
 * UC_FooterControl.preferenceWindow, so the footer creates a new window the next time.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DorteVan.HelperClasses;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Preferences, advanced settings and about. Opened from the footer and the tray (through
    /// UC_FooterControl.OpenPrefrenceWindow, which keeps the one open window in
    /// UC_FooterControl.preferenceWindow), from the sync screens on the Sync tab, from the Office
    /// plug-in and from a WM_COPYDATA message. A tab name given to the constructor selects that tab.
    /// </summary>
    public partial class FenroDorPreferencesWindow : Window
    {
        /// <summary>
        /// Appended as it is to Helper.GetFenroDorDataPath() in btnClearLog_Click, so it carries
        /// its own separators on both sides.
        /// </summary>
        private const string LOG_FOLDER = "\\LOGS\\";

        /// <summary>
        /// The name of a TabItem in the XAML, looked up with FindName on load. It is null with the
        /// parameterless constructor, which leaves the tab that XAML selects by default.
        /// </summary>
        private readonly string selectedTabName;

        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public MainFrame MainFrameControl { get; set; }

        public FenroDorPreferencesWindow()
        {
            InitializeComponent();
        }

        public FenroDorPreferencesWindow(string strTabName) : this()
        {
            selectedTabName = strTabName;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Title = resBundle.GetString("CommonResourceBundle", "str_dortevan") + " - Preferences";
                if (!string.IsNullOrEmpty(selectedTabName))
                {
                    // A name that is unknown, or that belongs to an element that is not a TabItem,
                    // gives null and leaves the current tab selected.
                    TabItem tab = FindName(selectedTabName) as TabItem;
                    if (tab != null)
                    {
                        tab.IsSelected = true;
                    }
                }

                chkStartOnWindowsStart.IsChecked = DocUserConfig.document.startApplicationOnWindowStart;
                chkDisplayDomainURL.IsChecked = DocUserConfig.document.IsDisplayDomainURL;
                // The text names the action, which is the opposite of the stored state: when
                // push_on_desktop is true the link reads "Turn Off Secondary notifications".
                tblkChkSecPush.Text = string.Format("Turn {0} Secondary notifications", DocUserConfig.document.push_on_desktop ? "Off" : "On");

                LoadProxySettings();

                txtSyncFolderPath.Text = Constants.FENRODORSYNCFOLDERPATH;
                // Only a loggedInState of 1 counts as signed in. Moving and unlinking also need
                // sync to be set up, but choosing folders needs only sign-in, because
                // btnChooseFolders_Click links the computer first when sync is not set up.
                bool signedIn = Constants.loggedInState == 1;
                btnMoveSyncFolder.IsEnabled = signedIn && MainFrame.isFenroDorSyncConfigured;
                btnChooseFolders.IsEnabled = signedIn;
                btnUnlinkSync.IsEnabled = signedIn && MainFrame.isFenroDorSyncConfigured;
                hlChkSecPush.IsEnabled = signedIn;

                tblkAppTitle.Text = resBundle.GetString("CommonResourceBundle", "str_dortevan");
                // Without a MainFrame the version shown falls back to the built-in
                // APPLICATION_VERSION.
                tblkVersion.Text = "Version " + (MainFrameControl != null ? MainFrameControl.clientVersion : Constants.APPLICATION_VERSION);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorPreferencesWindow Window_Loaded " + ex.Message, LoggingLevel.Error);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            UC_FooterControl.preferenceWindow = null;
        }

        #region General

        private void btnSaveGeneral_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true turns both false and the
            // undecided null state into false.
            DocUserConfig.document.startApplicationOnWindowStart = chkStartOnWindowsStart.IsChecked == true;
            DocUserConfig.document.IsDisplayDomainURL = chkDisplayDomainURL.IsChecked == true;
            DocUserConfig.SaveUserDocumentConfig();
            // Called after saving, with the saved value, so the Windows start-up entry matches the
            // stored choice.
            Helper.Startup(DocUserConfig.document.startApplicationOnWindowStart);
            if (MainFrameControl != null)
            {
                // The new value is copied into the running MainFrame and applied there at once, so
                // the display does not wait for a restart.
                MainFrameControl.IsDisplayDomainURL = DocUserConfig.document.IsDisplayDomainURL;
                MainFrameControl.DisplayDomainUrlAsPerPreferanceSetting();
            }
        }

        /// <summary>
        /// Asks the server to turn the desktop (secondary) notifications the other way; the answer
        /// sets the text of the link (MainFrame_Push_Socket.OnSetPushOnDesktopAPIResponse).
        /// </summary>
        private void hlChkSecPush_Click(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl != null && MainFrameControl.CurrentSite != null)
            {
                // Sends the negation of the stored flag. The flag itself is not changed here, so
                // pressing twice before an answer arrives asks for the same change twice.
                MainFrameControl.setPushOnDesktopFeedNotificationSetting(!DocUserConfig.document.push_on_desktop);
            }
        }

        #endregion General

        #region Proxy

        private void LoadProxySettings()
        {
            string selected = DocUserConfig.document.isNoProxySelected;
            rdbNoProxy.IsChecked = selected == "NoProxy";
            rdbManualProxy.IsChecked = selected == "ManualProxy";
            // Internet proxy is the fallback: any stored value other than "NoProxy" or
            // "ManualProxy", or none at all, selects it.
            rdbInternetProxy.IsChecked = rdbNoProxy.IsChecked != true && rdbManualProxy.IsChecked != true;
            txtProxyServer.Text = DocUserConfig.document.proxyServerURL;
            txtProxyPort.Text = DocUserConfig.document.proxyServerPort;
            chkProxyPassword.IsChecked = DocUserConfig.document.isProxyRequiresPassword;
            txtProxyUser.Text = DocUserConfig.document.proxyUserName;
            txtProxyPassword.Password = DocUserConfig.document.proxyUserPassword;
        }

        private void btnSaveProxy_Click(object sender, RoutedEventArgs e)
        {
            if (rdbManualProxy.IsChecked == true)
            {
                int port;
                // Only the manual choice is checked. The server must not be blank and the port
                // must parse as an int: "8080" passes, "80a" fails. On failure nothing is saved,
                // not even the radio choice.
                if (txtProxyServer.Text.Trim() == string.Empty || !int.TryParse(txtProxyPort.Text.Trim(), out port))
                {
                    ConnectorHelper.ShowMessage("Please enter the proxy server and a port number.", Title, "OK", "Exclamation", this, string.Empty, false, false);
                    return;
                }
                DocUserConfig.document.isNoProxySelected = "ManualProxy";
            }
            else
            {
                DocUserConfig.document.isNoProxySelected = rdbNoProxy.IsChecked == true ? "NoProxy" : "InternetProxy";
            }
            // Server, port and credentials are stored whatever the choice, so going back to a
            // manual proxy later keeps the last values typed.
            DocUserConfig.document.proxyServerURL = txtProxyServer.Text.Trim();
            DocUserConfig.document.proxyServerPort = txtProxyPort.Text.Trim();
            DocUserConfig.document.isProxyRequiresPassword = chkProxyPassword.IsChecked == true;
            DocUserConfig.document.proxyUserName = txtProxyUser.Text.Trim();
            // The password is stored exactly as typed, without the trimming that the other fields
            // get.
            DocUserConfig.document.proxyUserPassword = txtProxyPassword.Password;
            DocUserConfig.SaveUserDocumentConfig();
        }

        #endregion Proxy

        #region Sync

        private void btnMoveSyncFolder_Click(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl == null)
            {
                return;
            }
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    new ChangeSyncConfigurePath(dialog.SelectedPath, MainFrameControl).StartChangeSyncConfigurePath();
                    // Read again from the global after the move call, so the box shows whatever
                    // path Constants.FENRODORSYNCFOLDERPATH holds once ChangeSyncConfigurePath
                    // returns.
                    txtSyncFolderPath.Text = Constants.FENRODORSYNCFOLDERPATH;
                }
            }
        }

        /// <summary>
        /// On a set-up sync opens the folder choice at once, as the sync tab does; otherwise links
        /// this computer first, and the server's answer comes back through
        /// OnCallLinkSyncApiSyncSetupResponse.
        /// </summary>
        private void btnChooseFolders_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless MainFrame's checkAllSyncCondition passes for this window.
            if (MainFrameControl != null && MainFrameControl.checkAllSyncCondition(this))
            {
                if (MainFrame.isFenroDorSyncConfigured)
                {
                    // The shared folder list is reset to null before the setup window opens
                    // modally over this window.
                    MainFrame.syncedDirList = null;
                    new WPFWindow.FenroDorSyncSetupWindow(MainFrameControl) { Owner = this }.ShowDialog();
                }
                else
                {
                    MainFrameControl.fileSyncControl.CallLinkAPI(Constants.SYNCSETUP);
                }
            }
        }

        public void OnCallLinkSyncApiSyncSetupResponse(object sender)
        {
            // Passes the link answer to the file-sync control's summary handler, so it needs
            // MainFrameControl to be set.
            MainFrameControl.fileSyncControl.OnCallLinkSyncApiSyncSetupResponse_summaryCustomize(sender);
        }

        private void btnUnlinkSync_Click(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl != null)
            {
                MainFrameControl.callUnlinkSyncAPIandUpdateUI(this);
            }
        }

        #endregion Sync

        #region Logs

        private void btnEmailLog_Click(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl == null)
            {
                return;
            }
            // Shows the wait state and disables both log buttons before handing the click's sender
            // and arguments to the footer's log e-mail handler.
            emailPlzWait.Visibility = Visibility.Visible;
            emailProgressBar.Visibility = Visibility.Visible;
            btnEmailLog.IsEnabled = false;
            btnClearLog.IsEnabled = false;
            MainFrameControl.footerUserControl.mnuEmailSyncLogs_Click(sender, e);
        }

        private void btnClearLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DirectoryInfo logFolder = new DirectoryInfo(Helper.GetFenroDorDataPath() + LOG_FOLDER);
                if (logFolder.Exists)
                {
                    // Each file is deleted separately so that one locked file does not stop the
                    // rest. GetFiles lists only the top level, so subfolders are left as they are.
                    foreach (FileInfo file in logFolder.GetFiles())
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch (IOException)
                        {
                            // The log being written now stays.
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorPreferencesWindow btnClearLog_Click " + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion Logs

        #region About

        private void btnCheckUpgrade_Click(object sender, RoutedEventArgs e)
        {
            if (MainFrameControl != null)
            {
                // Hands the button and this window to MainFrame's version check.
                MainFrameControl.chkversionforfenrodor(btnCheckUpgrade, this, true);
            }
        }

        #endregion About
    }
}
