/*
 * Checks the server for a newer client build, downloads its setup, verifies it against the CRC the
 * server sent, and asks the user whether to install it. chkversion records the main frame and an
 * optional preferences window, subscribes OnClientUpgrade and sends the request. OnClientUpgrade
 * runs on the main frame's dispatcher when the answer arrives and hands a found build to
 * DownloadSetup. DownloadSetup either downloads asynchronously and prompts from the completion
 * handler, or reuses a setup the user config already records and prompts at once. Shared state
 * lives in DocUserConfig (downloaded version, path, force flag),
 * ConnectorHelper.previousUpgradeMessageOpen, which blocks stacked prompts, and MainFrame's static
 * 10-minute logout timer for deferred mandatory upgrades; chkversion must run first because it
 * sets MainFrameControl.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.IO;
using SeldaTra;
using Hardcodet.Wpf.TaskbarNotification;
using System.Net;
using System.Windows.Controls;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// One instance holds the context of a check. chkversion fills MainFrameControl, windowObj and
    /// upgradeerror, and the response handler and download completion read them later, so a new
    /// check on the same instance replaces the context that a still-pending earlier one will see.
    /// </summary>
    class UpgradeVersion
    {
        /// <summary>
        /// Null until chkversion assigns it; OnClientUpgrade, DownloadSetup and StartUpgrade
        /// dereference it without a null check.
        /// </summary>
        MainFrame MainFrameControl;
        /// <summary>
        /// Set only in DownloadSetup's new-download branch and read by the install prompts as the
        /// version shown to the user.
        /// </summary>
        private string strVersionNumber = string.Empty;

        public ResourceBundle resBundle = ResourceBundle.GetInstance(); //getting instance of ResourceBundle class
        /// <summary>
        /// The preferences window the check was started from, or null. Every UI update on it is
        /// guarded by a null check, and its presence also decides whether logout and exit run
        /// before the installer starts.
        /// </summary>
        FenroDorPreferencesWindow windowObj;
        public bool userClickUpgrade;
        /// <summary>
        /// Reset to empty by chkversion and set to "PARAMETERMISSING" by OnClientUpgrade when the
        /// server sends that value in place of a version URL; a non-empty value makes the handler
        /// end with the error report.
        /// </summary>
        public string upgradeerror=string.Empty;

        public UpgradeVersion()
        {
        }

        /// <summary>
        /// Handles the connector's client-upgrade response. All of the work is queued with
        /// BeginInvoke onto the main frame's dispatcher so that the window's controls are changed
        /// on that dispatcher's thread; the method itself returns at once.
        /// </summary>
        public void OnClientUpgrade(object sender)
        {
            this.MainFrameControl.Dispatcher.BeginInvoke((Action)(() => {
                SoldaFen soldaFenObj = (SoldaFen)sender;
                // Removing the handler here means each subscription made by chkversion handles a
                // single response; it is removed from the connector carried by the response
                // object.
                soldaFenObj.mobjConnector.ClientUpgradeResponseEvent -= new FenroDorJsonConnector.NotifyClientUpgradeResponseEvent(OnClientUpgrade);
                // The server marks missing request parameters by putting "PARAMETERMISSING" in the
                // version URL; that case skips the whole upgrade flow and is reported by the block
                // after this one.
                if (soldaFenObj.requestData.strVersionURL != "PARAMETERMISSING")
                {
                    MainFrameControl.checkJSONResponseAndSetNetworkUnavailableGrid();

                    //Setting the time for the upgrade check
                    SeldaTra.DocUserConfig.document.appTimeStarted = DateTime.Now.ToString();
                    SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                    // This flag is true while DownloadSetup has an install prompt on screen; a
                    // response that arrives then is dropped without downloading and without the
                    // up-to-date message.
                    if (SeldaTra.ConnectorHelper.previousUpgradeMessageOpen == false)
                    {

                        if (soldaFenObj.requestData.versionFound)
                        {
                            // The CRC the server gives for this build; the downloaded setup must match it.
                            SeldaTra.Constants.CRC = soldaFenObj.requestData.crc;
                            // The setup is always saved under this one file name in the upgrade
                            // folder, so a new download replaces the previous setup file.
                            DownloadSetup(soldaFenObj.requestData.strVersionURL, soldaFenObj.requestData.strVersionNumber, soldaFenObj.requestData.forceUpdate, "fenrodor_for_windows.exe", false);
                        }
                        else
                        {
                            // With no preferences window, a "no version found" answer ends
                            // silently; only a check started from that window gets the up-to-date
                            // message.
                            if (windowObj != null)
                            {
                                MainFrameControl.isUpgradeProcessStarted = false;
                                windowObj.btnCheckUpgrade.Visibility = Visibility.Visible;
                                windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                                windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;

                                //Showing No update found message
                                string lstrMessage = "You are currently up-to-date. No update available";

                                if (!string.IsNullOrEmpty(soldaFenObj.requestData.strServerError)) //42972: Show Server Response on UI
                                {
                                    lstrMessage = lstrMessage + "\nServer Response::" + soldaFenObj.requestData.strServerError;
                                } //end 42972
                                if (upgradeerror != "PARAMETERMISSING")
                                {
                                    ConnectorHelper.ShowMessage(lstrMessage, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", (Window)windowObj, "", false, false);
                                }
                                else
                                {
                                    Helper.WriteToLogFile("chkversionforfenrodor Inside UPGRADE_API_SOME_PARAMETER_MISSING", LoggingLevel.Flow);
                                    ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", (Window)windowObj, "", false, false);
                                    
                                }
                            }
                        }
                    }


                }
                else
                {
                    upgradeerror = "PARAMETERMISSING";
                }

                // Runs after both branches. With a window present and upgradeerror set, it
                // restores the button and reports the result. Example: a URL of "PARAMETERMISSING"
                // sets upgradeerror, the first branch is skipped, and this block logs the event
                // and shows STR_DEFAULT_UNEXPECTED_ERROR.
                if ((windowObj != null) && (!string.IsNullOrEmpty(upgradeerror)))
                {
                    MainFrameControl.isUpgradeProcessStarted = false;
                    windowObj.btnCheckUpgrade.Visibility = Visibility.Visible;
                    windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                    windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                    if (upgradeerror != "PARAMETERMISSING")
                {
                    ConnectorHelper.ShowMessage("You are currently up-to-date. No update available", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", (Window)windowObj, "", false, false);
                }
                else
                {
                    Helper.WriteToLogFile("chkversionforfenrodor Inside UPGRADE_API_SOME_PARAMETER_MISSING", LoggingLevel.Flow);
                    ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark", (Window)windowObj, "", false, false);

                }
                }

                // Clears the response object's data once handling is done; it runs on every path,
                // including the ones that show nothing.
                soldaFenObj.nullifySoldaFenDataObject(soldaFenObj);
            }));
        }

        /// <summary>
        /// Starts an update check for the current site and returns before the answer arrives; the
        /// outcome comes back through OnClientUpgrade. The method returns false on every path, so
        /// callers learn the result only from that handler.
        /// </summary>
        public bool chkversion(MainFrame MainFrameControl, FenroDorPreferencesWindow windowObj, bool userClickUpgrade)
        {
            try
            {
                // Cleared first so that an error left by an earlier check on this instance does
                // not make OnClientUpgrade report an error for this one.
                upgradeerror = string.Empty;
                this.MainFrameControl = MainFrameControl;
                this.windowObj = windowObj; //used in OnClientUpgrade
                this.userClickUpgrade = userClickUpgrade;

                FenroDorJsonConnector ralvoLiaJSONConnect = null;
                 // With no current site nothing is sent and the window's controls are left
                 // untouched. A null MainFrameControl argument throws here and is caught below.
                 if (MainFrameControl.CurrentSite != null)
                {
                    //Row Light the upgrade button and show the progress bar, once it is complete revert back.
                    if (windowObj != null)
                    {
                        windowObj.btnCheckUpgrade.Visibility = Visibility.Collapsed;
                        windowObj.ProgressBar.Visibility = Visibility.Visible;
                        windowObj.lblUpgradeUpdate.Visibility = Visibility.Visible;
                        windowObj.lblUpgradeUpdate.Text = "Checking";
                        // Stays true until the response handler, the download completion or the
                        // already-downloaded branch of DownloadSetup resets it.
                        MainFrameControl.isUpgradeProcessStarted = true; //DE28500 upgrades
                    }

                    ralvoLiaJSONConnect = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);

                    // The handler is attached before checkForClientUpdates is called, since that
                    // call is what leads to the response event.
                    ralvoLiaJSONConnect.ClientUpgradeResponseEvent += new FenroDorJsonConnector.NotifyClientUpgradeResponseEvent(this.OnClientUpgrade);
                    string lstrUserId=this.MainFrameControl.CurrentSite.UserID;

                    // The identity falls back from UserID to EmailID to UserPrimaryID, taking the
                    // first that is not null or empty; UserPrimaryID is sent even when it is empty
                    // too.
                    if(string.IsNullOrEmpty(lstrUserId))
                    {
                        lstrUserId=this.MainFrameControl.CurrentSite.EmailID;
                        if (string.IsNullOrEmpty(lstrUserId))
                        {
                            lstrUserId = MainFrameControl.CurrentSite.UserPrimaryID;
                        }
                    }
                    // Sends the product name, the running client version, the chosen identity and
                    // the site URL; the connector answers later through
                    // ClientUpgradeResponseEvent.
                    ralvoLiaJSONConnect.checkForClientUpdates("RalvoLiaForWindows", MainFrameControl.clientVersion, lstrUserId, MainFrameControl.CurrentSite.URL);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from a null argument, is logged and the method
                // returns false.
                Helper.WriteToLogFile("chkversion=" + ex.Message, LoggingLevel.Error);
                return false;
            }
            return false;
        }

      

        /// <summary>
        /// Puts the setup for versionNumver in the upgrade folder and prompts the user to install
        /// it. Helper.GetCompareVerionNumber compares the offered version with the one the user
        /// config records as already downloaded. A true result starts an asynchronous download
        /// whose completion handler verifies the file and prompts. Otherwise the existing file is
        /// checked against Constants.CRC and the prompt appears at once, or, if that check fails,
        /// the record is cleared and the method calls itself. It always returns null.
        /// </summary>
        public string DownloadSetup(string lstrSourceFile,string versionNumver,bool forceUpdate, string pstrFileName = null, bool silentUpgrade =false)
        {
            // Set before any work so other code sees an upgrade in progress; the completion
            // handler and the already-downloaded branches reset it.
            MainFrameControl.isUpgradeProcessStarted = true; //DE28500 upgrades
            try
            {
                string lstrAlreadyDownloadedVersion = SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded;
                bool lbIsNewUpgradeVersion = Helper.GetCompareVerionNumber(lstrAlreadyDownloadedVersion, versionNumver);
                // The destination depends only on the file name and not on the version, which is
                // why a stale file at this path is deleted before a new download.
                string lstrFullDestinationFilePath = Helper.GetUpgradePath() + "\\" + pstrFileName;


                if (lbIsNewUpgradeVersion)
                {
                    strVersionNumber = versionNumver;
                    try
                    {
                        // A failed delete is only logged; the download then still targets the same
                        // path.
                        if (File.Exists(lstrFullDestinationFilePath))
                        {
                            File.Delete(lstrFullDestinationFilePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("calling File.Delete from Download Setup----::" + ex.Message, LoggingLevel.Flow, null, true);
                    }

                    Uri uri = null;
                    WebClient webClient = new WebClient();
                    uri = new Uri(lstrSourceFile, UriKind.RelativeOrAbsolute);

                    
                    // Verification and prompting happen in this handler because DownloadFileAsync
                    // returns before the file is written. Constants.CRC is read when the download
                    // completes, so it is checked against the value set by the latest response.
                    webClient.DownloadFileCompleted += (object sender, System.ComponentModel.AsyncCompletedEventArgs args) =>
                    {
                        // Reset first, whatever the outcome, so a failed download does not leave
                        // the flow marked as running.
                        MainFrameControl.isUpgradeProcessStarted = false;
                        if (windowObj != null)
                        {
                            windowObj.btnCheckUpgrade.Visibility = Visibility.Visible;
                            windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                            windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                            MainFrameControl.isUpgradeProcessStarted = false; //DE28500 upgrades
                            
                        }

                        // A setup that does not match the server's CRC is dropped like a failed download.
                        if (args.Error != null || !Helper.CheckCRC(lstrFullDestinationFilePath, SeldaTra.Constants.CRC))
                        {
                            try
                            {
                                System.IO.File.Delete(lstrFullDestinationFilePath);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("calling File.Delete from Download Setup----1::" + ex.Message, LoggingLevel.Flow, null, true);
                            }
                            string lstrTitle = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));

                            // Messages and prompts are owned by UC_FooterControl.preferenceWindow
                            // when it is set, else by the main application window.
                            if (UC_FooterControl.preferenceWindow != null)
                            {
                                ConnectorHelper.ShowMessage("Another installation is already in progress or something went wrong while downloading the setup file. Please close the application from System Tray and try to upgrade again after relaunching FenroDor for Windows", lstrTitle, "OK", "Error", UC_FooterControl.preferenceWindow, "", false, false);
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage("Another installation is already in progress or something went wrong while downloading the setup file. Please close the application from System Tray and try to upgrade again after relaunching FenroDor for Windows", lstrTitle, "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false);
                            }
                        }
                        else
                        {
                            // Reached only after the error and CRC checks passed; if no file is at
                            // the path, nothing further happens.
                            if (File.Exists(lstrFullDestinationFilePath))
                            {
                                string lstrTitle = string.Empty, lsrtMessage = string.Empty;

                                lstrTitle = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                                lsrtMessage = string.Format("A new version of {0} is available.  Click \"Yes\" to upgrade your version to {1} or \"No\" to upgrade later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);


                                // The version, path and force flag are saved before prompting, so
                                // a later check can compare against this download instead of
                                // fetching it again.
                                SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded = versionNumver;
                                SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded = lstrFullDestinationFilePath;
                                SeldaTra.DocUserConfig.document.forceUpdate = forceUpdate;
                                SeldaTra.DocUserConfig.SaveUserDocumentConfig();
                                // Set while the prompt is shown so OnClientUpgrade drops responses
                                // that arrive in the meantime. It is cleared right after, and the
                                // user's answer is then read from ConnectorHelper.mstrResult once
                                // ShowMessage has returned.
                                ConnectorHelper.previousUpgradeMessageOpen = true;
                                // A forced update goes through StartUpgrade, which offers Install
                                // now or a 10-minute delay in place of Yes/No.
                                if (forceUpdate == false)
                                {
                                    lsrtMessage = string.Format("A new version of {0} is available.  Click \"Yes\" to upgrade your version to {1} or \"No\" to upgrade later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                                    if (UC_FooterControl.preferenceWindow != null)
                                    {
                                        ConnectorHelper.ShowMessage(lsrtMessage, lstrTitle, "YesNo", "Question", UC_FooterControl.preferenceWindow, string.Empty, false, true);
                                    }
                                    else
                                    {
                                        ConnectorHelper.ShowMessage(lsrtMessage, lstrTitle, "YesNo", "Question", MainFrameControl.mainApplicationWindowObject, string.Empty, false, true);
                                    }

                                }
                                else
                                {
                                    lsrtMessage = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1} or \"After 10 minutes\" to launch upgrade after 10 minutes.\n\nYou will be automatically logged out after 10 minutes and unable to login until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                                    StartUpgrade(lsrtMessage, lstrTitle);

                                }
                                ConnectorHelper.previousUpgradeMessageOpen = false;
                                // The result is compared upper-cased, so "Yes" from the optional
                                // dialog and "Install now" from the mandatory one both start the
                                // installer.
                                if (ConnectorHelper.mstrResult.ToUpper() == "YES" || ConnectorHelper.mstrResult.ToUpper() == "INSTALL NOW")
                                {
                                    try
                                    {
                                        try
                                        {
                                            // Closing the window, logging out, saving
                                            // LoggedInState as 0 and exiting run only when the
                                            // check came from the preferences window. The
                                            // installer is started after this block either way,
                                            // and an exception here is logged without stopping it.
                                            if (windowObj != null)
                                            {
                                                windowObj.Close();
                                                Helper.WriteToLogFile("calling mnuLogout_Click() from Download Setup----", LoggingLevel.Flow);
                                                MainFrameControl.footerUserControl.mnuLogout_Click(null, null);

                                                SeldaTra.DocUserConfig.document.LoggedInState = 0;
                                                SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                                                MainFrameControl.mainApplicationWindowObject.mnuExite_Click_1(null, null);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Flow, null, true);
                                        }
                                        Helper.startProcessUsingExplorer(lstrFullDestinationFilePath);
                                    }
                                    catch (System.Exception ex)
                                    {
                                        Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Flow, null, true);
                                    }
                                }
                            }
                        }
                    };
                    // The proxy from the application's settings has to be set before
                    // DownloadFileAsync starts the transfer.
                    webClient.Proxy = Helper.CreateProxyFromSettings();
                    webClient.DownloadFileAsync(uri, lstrFullDestinationFilePath);
                    // The window shows "Downloading" only once the transfer has started; if
                    // starting it throws, the outer catch is reached first.
                    if (windowObj != null)
                    {
                        windowObj.btnCheckUpgrade.Visibility = Visibility.Collapsed;
                        windowObj.ProgressBar.Visibility = Visibility.Visible;
                        windowObj.lblUpgradeUpdate.Visibility = Visibility.Visible;
                        windowObj.lblUpgradeUpdate.Text = "Downloading";
                    }
                }
                else
                {
                    // When the comparison says the offered version is not new, the file already at
                    // the path is reused if it matches the CRC the server just sent.
                    if (Helper.CheckCRC(lstrFullDestinationFilePath, SeldaTra.Constants.CRC))
                    {
                        //Show message to the user;
                        
                        MainFrameControl.isUpgradeProcessStarted = false;
                        if (windowObj != null)
                        {
                            MainFrameControl.isUpgradeProcessStarted = false;
                            windowObj.btnCheckUpgrade.Visibility = Visibility.Visible;
                            windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                            windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                        }

                        string lstrTitle = string.Empty, lsrtMessage = string.Empty;
                        lstrTitle = string.Format(" {0} Update", resBundle.GetString("CommonResourceBundle", "str_dortevan"));
                        lsrtMessage = string.Format("A new version of {0} is available.  Click \"Yes\" to upgrade your version to {1} or \"No\" to upgrade later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);


                        // Saving the record again keeps the stored force flag in step with the
                        // latest response.
                        SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded = versionNumver;
                        SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded = lstrFullDestinationFilePath;
                        SeldaTra.DocUserConfig.document.forceUpdate = forceUpdate;
                        SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                        ConnectorHelper.previousUpgradeMessageOpen = true;
                        
                        if (forceUpdate == false)
                        {
                            lsrtMessage = string.Format("A new version of {0} is available.  Click \"Yes\" to upgrade your version to {1} or \"No\" to upgrade later.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                            if (UC_FooterControl.preferenceWindow != null)
                            {
                                ConnectorHelper.ShowMessage(lsrtMessage, lstrTitle, "YesNo", "Question", UC_FooterControl.preferenceWindow, string.Empty, false, true);
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage(lsrtMessage, lstrTitle, "YesNo", "Question", MainFrameControl.mainApplicationWindowObject, string.Empty, false, true);
                            }
                                
                        }
                        else
                        {
                            lsrtMessage = string.Format("A mandatory upgrade of {0} is ready to install. Click \"Install now\" to upgrade your version to {1} or \"After 10 minutes\" to launch upgrade after 10 minutes.\n\nYou will be automatically logged out after 10 minutes and unable to login until the application upgrades.", resBundle.GetString("CommonResourceBundle", "str_dortevan"), strVersionNumber);
                            if (UC_FooterControl.preferenceWindow != null)
                            {
                                ConnectorHelper.ShowMessage(lsrtMessage, lstrTitle, "InstallNow_After10Min", "Exclamation", UC_FooterControl.preferenceWindow, string.Empty, false, true);
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage(lsrtMessage, lstrTitle, "InstallNow_After10Min", "Exclamation", MainFrameControl.mainApplicationWindowObject, string.Empty, false, true);
                            }
                            // Any running deferred-logout timer is stopped and dropped before the
                            // answer is checked. Example: a timer is running and the user again
                            // picks the delay, so the old timer is discarded and a fresh 10-minute
                            // one starts; choosing to install leaves no timer.
                            if (MainFrame.mobjClientUpgradeLogoutTimer != null)
                            {
                                MainFrame.mobjClientUpgradeLogoutTimer.Stop();
                                MainFrame.mobjClientUpgradeLogoutTimer = null;
                            }
                            // Only a "NO" result starts the timer, whose tick calls
                            // MainFrameControl.mobjClientUpgradeLogoutTimer_Tick after 10 minutes.
                            // The field is static on MainFrame and shared by every UpgradeVersion
                            // instance.
                            if (ConnectorHelper.mstrResult.ToUpper() == "NO" && MainFrame.mobjClientUpgradeLogoutTimer == null)
                            {
                                MainFrame.mobjClientUpgradeLogoutTimer = new System.Windows.Threading.DispatcherTimer();
                                MainFrame.mobjClientUpgradeLogoutTimer.Interval = TimeSpan.FromMinutes(10);//10 minutes
                                MainFrame.mobjClientUpgradeLogoutTimer.Tick += new EventHandler(MainFrameControl.mobjClientUpgradeLogoutTimer_Tick);
                                MainFrame.mobjClientUpgradeLogoutTimer.Start();
                            }
                        }
                        ConnectorHelper.previousUpgradeMessageOpen = false;
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES" || ConnectorHelper.mstrResult.ToUpper() == "INSTALL NOW")
                        {
                            try
                            {
                                try
                                {
                                    // Same shutdown order as in the download completion: close the
                                    // window, log out, save LoggedInState 0, exit, then start the
                                    // setup.
                                    if (windowObj != null)
                                    {
                                        windowObj.Close();
                                        Helper.WriteToLogFile("calling mnuLogout_Click() from Download Setup----2", LoggingLevel.Flow);
                                        MainFrameControl.footerUserControl.mnuLogout_Click(null, null);

                                        SeldaTra.DocUserConfig.document.LoggedInState = 0;
                                        SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                                        MainFrameControl.mainApplicationWindowObject.mnuExite_Click_1(null, null);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Flow, null, true);
                                }

                                Helper.startProcessUsingExplorer(lstrFullDestinationFilePath);
                            }
                            catch (System.Exception ex)
                            {
                                Helper.WriteToLogFile(ex.Message, true, LoggingLevel.Flow, null, true);
                            }
                        }
                    }
                    else
                    {
                        // The file is missing or fails the CRC check, so the recorded download
                        // cannot be used.
                        MainFrameControl.isUpgradeProcessStarted = false;
                        //try to load the setup path
                        if (windowObj != null)
                        {
                            MainFrameControl.isUpgradeProcessStarted = false;
                            windowObj.btnCheckUpgrade.Visibility = Visibility.Visible;
                            windowObj.ProgressBar.Visibility = Visibility.Collapsed;
                            windowObj.lblUpgradeUpdate.Visibility = Visibility.Collapsed;
                        }
                        // Clearing the record drops the stale version and path so they are not
                        // offered again. The same arguments are then passed back in, except
                        // silentUpgrade, which falls back to its default. Whether the retry
                        // downloads depends on how GetCompareVerionNumber treats the cleared
                        // version.
                        SeldaTra.DocUserConfig.document.buildVersion_AlreadyDownloaded = "";
                        SeldaTra.DocUserConfig.document.buildPath_AlreadyDownloaded = "";
                        SeldaTra.DocUserConfig.document.forceUpdate = false;
                        SeldaTra.DocUserConfig.SaveUserDocumentConfig();
                        DownloadSetup(lstrSourceFile, versionNumver, forceUpdate, pstrFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs exceptions thrown before the download is handed off, including from a null
                // MainFrameControl; the completion handler runs later and is outside this try.
                Helper.WriteToLogFile("DownloadSetup=" + ex.Message,LoggingLevel.Error);
            }
            return null;
        }
        /// <summary>
        /// Shows the mandatory-upgrade dialog for the download-completion path and arms the
        /// deferred-logout timer when the result is "NO". Unlike the already-downloaded branch of
        /// DownloadSetup, it does not stop an existing timer: if one is set, it keeps its original
        /// start time and no new one is created.
        /// </summary>
        private void StartUpgrade(string strMessage, string strTitle)
        {
            if (UC_FooterControl.preferenceWindow != null)
            {
                ConnectorHelper.ShowMessage(strMessage, strTitle, "InstallNow_After10Min", "Exclamation", UC_FooterControl.preferenceWindow, string.Empty, false, true);
            }
            else
            {
                ConnectorHelper.ShowMessage(strMessage, strTitle, "InstallNow_After10Min", "Exclamation", MainFrameControl.mainApplicationWindowObject, string.Empty, false, true);
            }
                            
            if (ConnectorHelper.mstrResult.ToUpper() == "NO" && MainFrame.mobjClientUpgradeLogoutTimer == null)
            {
                MainFrame.mobjClientUpgradeLogoutTimer = new System.Windows.Threading.DispatcherTimer();
                MainFrame.mobjClientUpgradeLogoutTimer.Interval = TimeSpan.FromMinutes(10);//10 minutes
                MainFrame.mobjClientUpgradeLogoutTimer.Tick += new EventHandler(this.MainFrameControl.mobjClientUpgradeLogoutTimer_Tick);
                MainFrame.mobjClientUpgradeLogoutTimer.Start();
            }
        }
        /// <summary>
        /// Records the silent-upgrade choice and CRC in the user config and, on request, starts the
        /// upgrade program. It falls back to launching the application when the setup fails its CRC
        /// check or anything throws.
        /// </summary>
        private void StartOCUpgrade(bool silentUpgrade, string lstrFullDestinationFilePath, bool UI=false)
        {
            try
            {
                // When AutoUpgradeClient is off in the config, silent mode is turned off, so
                // neither the stored flag nor the argument passed to the upgrade program asks for
                // silent mode against that setting.
                if (!SeldaTra.DocUserConfig.document.AutoUpgradeClient)
                {
                    silentUpgrade = false;
                }

                if (Helper.CheckCRC(lstrFullDestinationFilePath, SeldaTra.Constants.CRC))
                {
                    SeldaTra.DocUserConfig.document.SilentUpgrade = silentUpgrade;
                    SeldaTra.DocUserConfig.document.CRC = SeldaTra.Constants.CRC;
                    SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                    // With UI false only the config is written. The upgrade program at
                    // Constants.UPGARDELOCATION is started only when UI is true and gets the flag
                    // through bool.ToString, so its argument is "True" or "False".
                    if (UI == true)
                    {
                        Process upgradeProcess = new Process();
                        upgradeProcess.StartInfo.FileName = Constants.UPGARDELOCATION;
                        upgradeProcess.StartInfo.Arguments = silentUpgrade.ToString();
                        upgradeProcess.StartInfo.UseShellExecute = true;
                        upgradeProcess.Start();
                    }
                }
                else
                {
                    // On a CRC mismatch silent mode is turned off and the stored CRC is cleared
                    // before the application at STR_LAUNCH_APPLICATION_PATH is started.
                    SeldaTra.DocUserConfig.document.SilentUpgrade = false;

                    SeldaTra.DocUserConfig.document.CRC = string.Empty;
                    SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                    string exitFilePath = Constants.STR_LAUNCH_APPLICATION_PATH;
                    Helper.StartProcess(exitFilePath, string.Empty,false,false);
                }
            }
            catch (Exception ex)
            {
                // The application is launched before the error is logged, so a failure while
                // logging cannot prevent the launch.
                string exitFilePath = Constants.STR_LAUNCH_APPLICATION_PATH;
                Helper.StartProcess(exitFilePath, string.Empty, false, false);
                Helper.WriteToLogFile("StartOCUpgrade=" + ex.Message, LoggingLevel.Error);
            }
        }
        public string MakeUnique(string path)
        {
            String dir = (Path.GetDirectoryName(path));
            String filename = Path.GetFileNameWithoutExtension(path);
            String ext = Path.GetExtension(path);
            int i = 1;
            while (File.Exists(path))
            {
                String newfile = filename + " (" + (i++) + ")" + ext;
                path = Path.Combine(dir, newfile);
            }

            return path;
        }
        public void refreshResourceBundleUI()
        {
        }
    }
}
