/*
 * Part of the main WPF control that applies per-domain wording, opens helper windows and handles
 * background maintenance. Sync, push-socket and premium-menu calls go to the mainFrameSync,
 * mainFrame_Push_Socket and updateUI_Login_Logout objects, and do nothing while those are null. To
 * create a log archive, a background call zips the logs, and the archive is then copied to the
 * desktop with an error message. To switch the Office plug-in, the code runs FenroDor.exe elevated
 * and blocks until it exits, and only exit code 100 counts as success. Timers, power events and
 * the configuration refresh keep sync state, old log files and the current site's settings up to
 * date.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.IO;
using SeldaTra;
using System.Security.AccessControl;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using System.Data;
using Microsoft.Win32;
using System.Linq;
using System.Timers;
using DorteVan.HelperClasses;
using DorteVan.WPFWindow;


namespace DorteVan
{
    /// <summary>
    /// Interaction logic for MainFrame.xaml
    /// </summary>
    public partial class MainFrame : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Puts the domain's profile labels into the chat and header controls and into several
        /// shared message templates. An empty label, or no CurrentSite, falls back to "Colleagues"
        /// and "Colleague".
        /// </summary>
        public void setProfileLableAsPerDomainSettings()
        {
            // Plural form. A plural label of "Members" gives "Members & Teams" and "Invite
            // Members".
            string strProfile = String.Empty;
            if (CurrentSite == null || string.IsNullOrEmpty(CurrentSite.profile_label_plural))
            {
                strProfile = "Colleagues";
            }
            else
            {
                strProfile = CurrentSite.profile_label_plural;
            }
            // The same text is given to the colleague list below through UpdateString, so this
            // line has to run first.
            this.chatAddMenuBar.lblColleagues.Text = String.Format("{0} & Teams", strProfile);
            this.headertabUserControl.gridnviteColleagues.ToolTip =  String.Format("Invite {0}", strProfile);
            this.chatAddMenuBar.mnuInviteColleagues.Header = String.Format("Invite {0}", strProfile);
            this.chatAddMenuBar.mnuInviteColleagues.ToolTip = String.Format("Invite {0}", strProfile);
            this.headertabUserControl.imgTabChat.ToolTip = string.Format("{0} & Teams", strProfile);

            // Singular form, used only to fill the Constants templates.
            string profile = String.Empty;
            if (CurrentSite == null || string.IsNullOrEmpty(CurrentSite.profile_label_singular))
            {
                profile = "Colleague";
            }
            else
            {
                profile = CurrentSite.profile_label_singular;
            }
            
            // Each template is overwritten with its formatted result, where the singular label
            // takes the template's {0} placeholder.
            Constants.STR_ENTER_COLLEAGUE_NAME_TEAM_NAME = String.Format(Constants.STR_ENTER_COLLEAGUE_NAME_TEAM_NAME, profile);
            chatColleaguesListControl.UpdateString(this.chatAddMenuBar.lblColleagues.Text);
            chatColleaguesListControl.tblkNoColleague.Text = string.Format("There are no {0} in", strProfile);
            Constants.STR_CHAT_INVITETEXT_STARTTYPING = string.Format(Constants.STR_CHAT_INVITETEXT_STARTTYPING, profile);
            Constants.STR_ENTER_COLLEAGUE_NAME = string.Format(Constants.STR_ENTER_COLLEAGUE_NAME, profile);
            Constants.STR_ENTER_COLLEAGUENAME = string.Format(Constants.STR_ENTER_COLLEAGUENAME, profile);
            chatColleaguesListControl.tblkNoColleagueInvite.Text = String.Format("your {0}", strProfile);
        }

        /// <summary>
        /// When the session is found invalid while on the inbox tab, the chat inbox is refreshed
        /// without visible feedback.
        /// </summary>
        public void InvalidSessionHandler_invalidSessionEventInboxTab(object sender)
        {
            SilentRefreshChatInbox();
        }
        /// <summary>
        /// Forwarder: passes the call to mainFrameSync and does nothing when it is null. The same
        /// holds for updateSyncStatus below.
        /// </summary>
        public void SetSyncTaskBarIconVisible(bool isSyncConfigured)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.SetSyncTaskBarIconVisible(isSyncConfigured);
            }
        }
        public void updateSyncStatus()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.updateSyncStatus();
            }
        }

        /// <summary>
        /// Keeps a single premium-features window owned by the main window. It is created on first
        /// use and reused afterwards.
        /// </summary>
        internal void OpenPremiumFeatureWindow(string selectedTab)
        {
            if (PremiumFeaturesWindow == null)
            {
                // The field is cast to Window to set Owner, Activate and Show, which are Window
                // members.
                PremiumFeaturesWindow = new PremiumFeatures(this);
                ((Window)PremiumFeaturesWindow).Owner = mainApplicationWindowObject;
            }
            if (!((Window)PremiumFeaturesWindow).IsActive)
            {
                ((Window)PremiumFeaturesWindow).Activate();
            }
            // The tab is chosen before Show, so the window opens with the requested tab already
            // selected.
            PremiumFeaturesWindow.SetSelectedTab(selectedTab);
            ((Window)PremiumFeaturesWindow).Show();
        }

        /// <summary>
        /// Same single-instance pattern as the premium window. A failure to create or show the
        /// window is only logged.
        /// </summary>
        internal void OpenSecurityLevelInfoWindow()
        {
            try
            {
                if (SecurityLevelInfoWindow == null)
                {
                    SecurityLevelInfoWindow = new SecurityLevelInfo(this);
                    SecurityLevelInfoWindow.Owner = mainApplicationWindowObject;
                }
                if (!SecurityLevelInfoWindow.IsActive)
                {
                    SecurityLevelInfoWindow.Activate();
                }
                SecurityLevelInfoWindow.Show();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UpdateSuccessfullLoginUI OpenSecurityLevelInfoWindow.cs ex::" + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Finalizer: calls Dispose when the garbage collector reclaims this control.
        /// </summary>
        ~MainFrame()
        {
            Dispose();
        }

        /// <summary>
        /// Forwards the push-socket connection state to mainFrameSync so it can refresh its sync
        /// icons. Does nothing while mainFrameSync is null.
        /// </summary>
        public void RefreshFenroDorSyncIcons(bool socketConnection)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.RefreshFenroDorSyncIcons(socketConnection);
            }
        }

        /// <summary>
        /// Drops the reference to the balloon popup once it closes, so messagePopupBalloon is null
        /// again.
        /// </summary>
        public void popup_Closed(object sender, EventArgs e)
        {
            messagePopupBalloon = null;
        }

        /// <summary>
        /// When the control leaves the visual tree, asks an existing push channel to disconnect,
        /// passing true.
        /// </summary>
        private void Mainframe_Unloaded(object sender, RoutedEventArgs e)
        {
            if (pushChannel != null)
            {
                Helper.WriteToLogFile("calling sendDisconnectRequest() from Mainframe_Unloaded", LoggingLevel.RESTAPI);
                pushChannel.sendDisconnectRequest(true);
            }
        }

        /// <summary>
        /// Periodic sync scan. The timer is stopped first so no new Elapsed run can start while the
        /// folder walk is still going, and restarted at the end.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            // An interval of 30000 ms (30 s) is raised once to 120000 ms, so every later scan
            // comes two minutes after the previous one ends.
            if (timer.Interval == 30000)
            {
                timer.Interval = 120000;
            }
            if (isFenroDorSyncConfigured)
            {
                // Collects the paths that mainFrameSync reports under the sync root. Each path is
                // then passed to the shell updater one at a time, so a failure on one path does
                // not stop the others.
                List<string> errorPaths = StartTraversing(Constants.FENRODORSYNCFOLDERPATH);

                if (errorPaths != null)
                {
                    foreach (string errorPath in errorPaths)
                    {
                        try
                        {
                            fenrodorsyncHandler.UpdateShell(errorPath);
                        }
                        catch (Exception exp)
                        {
                        }
                    }
                }
            }
            timer.Start();
        }
        /// <summary>
        /// Checks the top folder first. Its immediate subfolders are checked only when that check
        /// returns false, and deeper levels are not visited here.
        /// </summary>
        private List<string> TraverseFolders(string folderPath, List<String> errorPaths)
        {
            string[] directories = Directory.GetDirectories(folderPath);
            if (TraverseFiles(folderPath, errorPaths) != true)
            {
                foreach (string directory in directories)
                {
                    TraverseFiles(directory, errorPaths);
                }
            }
            return errorPaths;
        }
        /// <summary>
        /// Returns false, and leaves errorPaths unchanged here, while mainFrameSync is null.
        /// </summary>
        private bool TraverseFiles(string folderPath, List<string> errorPaths)
        {
            bool isSyncedFolder = false;
            if (mainFrameSync != null)
            {
                isSyncedFolder = mainFrameSync.TraverseFiles(folderPath, errorPaths);
            }
            return isSyncedFolder;
        }
        private bool isSyncedFolder(string folderPath)
        {
            bool isSynced = false;
            if (mainFrameSync != null)
            {
                isSynced = mainFrameSync.isSyncedFolder(folderPath);
            }
            return isSynced;
        }
        /// <summary>
        /// Starts with an empty list, so the caller gets an empty result rather than null while
        /// mainFrameSync is null.
        /// </summary>
        private List<string> StartTraversing(string rootPath)
        {
            List<string> errorPath = new List<string>();
            if (mainFrameSync != null)
            {
                errorPath = mainFrameSync.StartTraversing(rootPath);
            }
            return errorPath;
        }
        private void UpdateSyncSummary(List<string> errorPaths)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.UpdateSyncSummary(errorPaths);
            }
        }

        /// <summary>
        /// The default task value is "quit". Like the other sync calls, it is ignored while
        /// mainFrameSync is null.
        /// </summary>
        public void StopFenroDorSync(string task = "quit")
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.StopFenroDorSync(task);
            }
        }


        #region basic helper method
        /// <summary>
        /// BackgroundWorker body: sends "mfwtosync=ping" over the socket engine. A failed send is
        /// logged and not rethrown.
        /// </summary>
        void BroadcastJob_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                SocketEngine.Send("mfwtosync" + "=" + "ping");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MAinframe " + "BroadcastJob_DoWork ex" + "=" + ex.Message, LoggingLevel.ERROR);
            }
        }
        #endregion


        /// <summary>
        /// Runs off the UI thread when started from DisplayDefaultEmailLogsFailMessage. It stores
        /// the zip path in emailLogFilePath, then queues displayEmailLogFailMessage on the
        /// dispatcher so the UI is updated on its own thread.
        /// </summary>
        public void createLOGZIPFolder(string pstrURL, string pstrLoginID)
        {
            emailLogFilePath = Helper.createLogFolderAsZIP(getEnvironmentVariableValue(pstrURL, pstrLoginID));
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new MainFrame.DoLogWork(displayEmailLogFailMessage));
        }

        /// <summary>
        /// Two modes. With no file name, it reads the domain URL and login ID from the login form
        /// and starts building the zip in the background. With a file name, it resets the
        /// e-mail-log progress UI, copies the given zip to the desktop and shows the failure
        /// message. In both modes the download-location log folder is then deleted.
        /// </summary>
        public void DisplayDefaultEmailLogsFailMessage(string strFileName = null)
        {
            string logFolderZipFile = string.Empty;
            if (string.IsNullOrEmpty(strFileName))
            {
                string strURL = string.Empty;
                string strLoginID = string.Empty;
                // If the login controls cannot be read, the error is logged and empty URL and
                // login ID strings are passed on.
                try
                {
                    strURL = loginUserControl.txtDomainURL.Text;
                    strLoginID = loginUserControl.txtLoginID.Text;
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("DisplayDefaultEmailLogsFailMessage--1" + " ex" + "=" + ex.Message, LoggingLevel.ERROR);
                }
                DoLogWorkWithTwoArg doLogWork = new DoLogWorkWithTwoArg(createLOGZIPFolder);
                // Asynchronous delegate invocation: createLOGZIPFolder runs on a thread-pool
                // thread and this method returns at once.
                doLogWork.BeginInvoke(strURL, strLoginID, null, null);        

            }
            else
            {
                // Resets the attach-error counter before the UI work is queued.
                errorInAttachingLogFile = 0;
                // Queued on the dispatcher because it touches controls and may be called from a
                // worker thread.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate()
                {
                    // Re-enables the preference window's log buttons and hides its wait
                    // indicators, but only if that window is open.
                    if (UC_FooterControl.preferenceWindow != null)
                    {
                        UC_FooterControl.preferenceWindow.emailPlzWait.Visibility = Visibility.Hidden;
                        UC_FooterControl.preferenceWindow.emailProgressBar.Visibility = Visibility.Hidden;
                        UC_FooterControl.preferenceWindow.btnEmailLog.IsEnabled = true;
                        UC_FooterControl.preferenceWindow.btnClearLog.IsEnabled = true;
                    }

                    gridMessage.Visibility = Visibility.Hidden;
                    // Clearing this flag and emailLogFilePath marks the e-mail-with-logs process
                    // as finished.
                    createEmailwithLogsIsInProcess = false;
                    emailLogFilePath = string.Empty;

                    logFolderZipFile = strFileName;
                    string ZipFileName = System.IO.Path.GetFileName(logFolderZipFile);
                    string ZipFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\" + ZipFileName;
                    // Copy overwrites, so a file of the same name already on the desktop is
                    // replaced before the message is shown.
                    System.IO.File.Copy(logFolderZipFile, ZipFilePath, true);

                    // The message names only the file (for example "Logs.zip"), not its full path,
                    // because the copy sits on the desktop.
                    string messageToShow = String.Format(Constants.STR_EMAILLOG_FAIL_MESSAGE, ZipFileName);
                    SeldaTra.ConnectorHelper.ShowMessage(messageToShow, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", this.mainApplicationWindowObject);

                });

            }
            // Deleting with true removes the folder and everything in it. Any error is logged and
            // not rethrown.
            try
            {
                string strFolderPath = Constants.STR_DEFAULT_DOWNLOAD_LOCATION + LOG_FOLDER;
                DirectoryInfo directoryInfo = new DirectoryInfo(strFolderPath);
                if (Directory.Exists(strFolderPath))
                {
                    directoryInfo.Delete(true);
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DisplayDefaultEmailLogsFailMessage" + " ex" + "=" + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Enables or disables the Office plug-in. In normal mode it asks for confirmation before
        /// disabling, saves the new setting only when the helper exe succeeds, and reminds the user
        /// to restart any running Office app. Silent mode only runs the exe, with no prompt and no
        /// saved setting.
        /// </summary>
        public void SetEnableDisableOfflicePlugin(bool NewPluginValue, bool doSilently = false)
        {
            try
            {
                bool result = false;
                // The preference window is made non-topmost through its own dispatcher, because
                // this may run on a separate thread. This lets the dialogs below appear above it.
                // Topmost is set back to true at the end.
                if (UC_FooterControl.preferenceWindow != null)
                {
                    UC_FooterControl.preferenceWindow.Dispatcher.Invoke((Action)(() => UC_FooterControl.preferenceWindow.Topmost = false));
                }
                if (!doSilently)
                {
                    if (NewPluginValue == false)
                    {
                        string msg = string.Format("Are you sure you want to disable {0} Office Plugin?", resBundle.GetString("CommonResourceBundle", "appTitle"));
                        ConnectorHelper.ShowMessage(msg, "Office Plugin", "YesNo", "Question", this.mainApplicationWindowObject);
                        // ShowMessage leaves the user's button choice in
                        // ConnectorHelper.mstrResult. Only "YES", in any letter case, goes ahead
                        // with disabling.
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            result = StartExeforEnableOrDisableOfficePlugin(NewPluginValue);
                        }
                        else
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        // Enabling needs no confirmation.
                        result = StartExeforEnableOrDisableOfficePlugin(NewPluginValue);
                    }

                    if (result)
                    {
                        // The setting is written to the user document config and saved only after
                        // the exe reports success (exit code 100).
                        DocUserConfig.document.isEnableOfficeplugin = NewPluginValue;
                        SeldaTra.DocUserConfig.SaveUserDocumentConfig();

                        // Checks for running Word, Excel and PowerPoint by process name. If any is
                        // running, the user is told to relaunch Office so the change takes effect.
                        Process[] officeProcessesWinword = Process.GetProcessesByName("winword");
                        Process[] officeProcessesExcel = Process.GetProcessesByName("excel");
                        Process[] officeProcessesPpt = Process.GetProcessesByName("powerpoint");
                        if (officeProcessesWinword.Length > 0 || officeProcessesExcel.Length > 0 || officeProcessesPpt.Length > 0)
                        {
                            string actionStatement = string.Empty;
                            if (NewPluginValue == true)
                            {
                                actionStatement = string.Format("Please close and relaunch Office to {0} {1} for Windows Office add-in.", "enable", resBundle.GetString("CommonResourceBundle", "appTitle"));
                            }
                            else
                            {
                                actionStatement = string.Format("Please close and relaunch Office to {0} {1} for Windows Office add-in.", "disable", resBundle.GetString("CommonResourceBundle", "appTitle"));
                            }
                            SeldaTra.ConnectorHelper.ShowMessage(actionStatement, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "GreenCheckMark");
                        }
                    }
                }
                else
                {
                    result = StartExeforEnableOrDisableOfficePlugin(NewPluginValue, doSilently: doSilently);

                }
                if (UC_FooterControl.preferenceWindow != null)
                {
                    UC_FooterControl.preferenceWindow.Dispatcher.Invoke((Action)(() => UC_FooterControl.preferenceWindow.Topmost = true));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetEnableDisableOfflicePlugin Ex1_ " + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Starts FenroDor.exe from the running program's folder with STARTSERVICE. Only exit code
        /// 100 counts as success.
        /// </summary>
        public bool StartExeforServiceStart()
        {
            try
            {
                bool result = false;
                // Takes the folder of the running executable from the first command-line argument,
                // up to and including the last backslash. For example, "…\App\DorteVan.exe"
                // becomes "…\App\".
                string programToExecute = System.Environment.GetCommandLineArgs()[0];
                programToExecute = programToExecute.Substring(0, programToExecute.LastIndexOf("\\") + 1);
                ProcessStartInfo objStartInfo = new ProcessStartInfo(programToExecute + "FenroDor.exe", "STARTSERVICE");
                // The "runas" verb asks Windows for elevation. If the user declines, Process.Start
                // throws, the exception is logged and false is returned.
                objStartInfo.Verb = "runas";
                Process objProcess = Process.Start(objStartInfo);
                // Blocks the calling thread until the helper exits, so the exit code can be read.
                objProcess.WaitForExit();
                if (objProcess.ExitCode == 100)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetEnableDisableOfflicePlugin Ex2_" + ex.Message, LoggingLevel.ERROR);
            }
            return false;
        }
        /// <summary>
        /// Runs FenroDor.exe elevated with "True" or "False" (bool.ToString) as its only argument,
        /// and waits for it to exit. Exit code 100 means success, any other code means failure.
        /// </summary>
        public bool StartExeforEnableOrDisableOfficePlugin(bool NewPluginValue, bool doSilently = false)
        {
            try
            {
                bool result = false;
                string programToExecute = System.Environment.GetCommandLineArgs()[0];
                programToExecute = programToExecute.Substring(0, programToExecute.LastIndexOf("\\") + 1);
                Helper.WriteToLogFile("StartExeforEnableOrDisableOfficePlugin::" + programToExecute);
                ProcessStartInfo objStartInfo = new ProcessStartInfo(programToExecute + "FenroDor.exe", NewPluginValue.ToString());
                objStartInfo.Verb = "runas";
                Process objProcess = Process.Start(objStartInfo);
                objProcess.WaitForExit();
                if (objProcess.ExitCode == 100)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                // A failure to start the exe, including a declined elevation prompt, is logged.
                // The user sees an error dialog only when not in silent mode.
                Helper.WriteToLogFile("SetEnableDisableOfflicePlugin Ex3_" + ex.Message, LoggingLevel.ERROR);
                if (!doSilently)
                    SeldaTra.ConnectorHelper.ShowMessage("The request to Enable/Disable the OfficePlugin failed", resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error");
            }
            return false;
        }
        /// <summary>
        /// Runs SetEnableDisableOfflicePlugin on a new thread so the elevated exe and its wait do
        /// not block the UI. A previous thread that is still alive is aborted first, so only the
        /// latest request continues.
        /// </summary>
        public void StartSetEnableDisableOfflicePluginThread(bool NewPluginValue)
        {
            try
            {
                if (Officepluginthread != null)
                {
                    if (Officepluginthread.IsAlive)
                    {
                        Officepluginthread.Abort();
                    }
                }
                this.Officepluginthread = new Thread(() =>
                {
                    this.SetEnableDisableOfflicePlugin(NewPluginValue);
                });
                // The thread is set to STA, which WPF needs on any thread that creates windows,
                // because the called method shows message dialogs.
                this.Officepluginthread.SetApartmentState(ApartmentState.STA);
                this.Officepluginthread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartSetEnableDisableOfflicePluginThread"+ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// One-shot banner timers: each tick hides its message grid and stops its timer, so the
        /// banner disappears once after the set delay. The same applies to the three handlers
        /// below.
        /// </summary>
        private void MessageComposeGridHideTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside MessageComposeGridHideTimer_Tick----", LoggingLevel.RESTAPI);
            gridComposeMessage.Visibility = System.Windows.Visibility.Collapsed;
            MessageComposeGridHideTimer.Stop();
        }

        private void MessageInvitecollGridHideTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside MessageInvitecollGridHideTimer_Tick----", LoggingLevel.RESTAPI);
            gridInviteCollMessage.Visibility = System.Windows.Visibility.Collapsed;
            MessageInvitecollGridHideTimer.Stop();
        }

        private void MessageImportContactscollGridHideTimer_Tick(object sender, EventArgs e)
        {
            gridImportContatsMessage.Visibility = System.Windows.Visibility.Collapsed;
            MessageImportContactscollGridHideTimer.Stop();
        }

        private void MessageGridHideTimer_Tick(object sender, EventArgs e)
        {

            Helper.WriteToLogFile("Inside mainframe MessageGridHideTimer_Tick----", LoggingLevel.RESTAPI);
            gridMessage.Visibility = System.Windows.Visibility.Collapsed;
            MessageGridHideTimer.Stop();
        }

        /// <summary>
        /// Downloads the chat photo for each row in the table. For group chats, the downloaded
        /// image is stored in the matching rows of the team master list. Unless this is a search
        /// call, the compose window's team combo is refreshed on the UI thread afterwards.
        /// </summary>
        private void RefreshImageThumbnail_Teams(DataTable prefresh_previewURL_dataTable, bool IsSearchCall)
        {
            try
            {
                int count = prefresh_previewURL_dataTable.Rows.Count;
                string chat_Photo_hash = string.Empty;
                string imageDownLodFilesPath = string.Empty;
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        // Stops processing the remaining rows as soon as the user is logged out
                        // (loggedInState 0).
                        if (Constants.loggedInState == 0)
                            break;

                        imageDownLodFilesPath = string.Empty;

                        string chatPhoto = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatPhoto");
                        string chatConversationtype = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatconversation_type");
                        chat_Photo_hash = prefresh_previewURL_dataTable.Rows[i].Field<string>("chatColleagueID");
                        if (chatPhoto != null)
                        {
                            // Downloads only when the row has a photo value. The row's
                            // chatColleagueID is passed along with it.
                            imageDownLodFilesPath = ImageThumbnail.DownlodChatImage(chat_Photo_hash, chatPhoto);

                        }
                        // The master list is updated only for "groupchat" rows that have a
                        // non-empty image path and a non-empty team master list.
                        if (imageDownLodFilesPath != null && imageDownLodFilesPath != string.Empty && chatConversationtype == "groupchat" && this.chattEAMMasterList != null && this.chattEAMMasterList.Rows.Count > 0)
                        {
                            // Single quotes in the ID are doubled for the DataTable filter syntax,
                            // so O'Neil becomes 'O''Neil'. A null ID matches an empty string.
                            DataRow[] chattARR = this.chattEAMMasterList.Select("chatColleagueID" + "=" + "'" + (chat_Photo_hash ?? string.Empty).Replace("'", "''") + "'" + " and " + "chatconversation_type" + "=" + "'" + "groupchat" + "'");
                            if (chattARR.Length > 0)
                            {
                                bool hasDefaultImage = (chattARR[0]["has_default_photo"].ToString().ToUpper() == "FALSE") ? true : false;
                            }
                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire RefreshImageThumbnail_Teams ");
                            // The master list is locked while the image is written into it,
                            // because other code also locks this table.
                            lock (chattEAMMasterList)
                            {
                                Helper.WriteToLogFileForLock("Lock  RefreshImageThumbnail_Teams");
                                UpdateImageToMasterList_Teams(chattARR, imageDownLodFilesPath, IsSearchCall);
                                Helper.WriteToLogFileForLock("Released Lock RefreshImageThumbnail_Teams");
                            }

                        }
                    }
                    catch (Exception exp)
                    {
                        // An error on one row is logged with its ID and image path, and the loop
                        // goes on to the next row.
                        SeldaTra.Helper.WriteToLogFile("RefreshImageThumbnail_Teams MainFram.cs ex::" + chat_Photo_hash + "::" + imageDownLodFilesPath + "::" + exp.Message, LoggingLevel.ERROR);
                    }
                }
                if (!IsSearchCall)
                {
                    // The combo refresh runs through Dispatcher.Invoke because this method may run
                    // off the UI thread. It happens once after all rows are done.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                        {
                            if (this.headertabUserControl != null && this.headertabUserControl.composewindow != null)
                            {
                                this.headertabUserControl.composewindow.SetTeamMemberCombo();
                            }
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("RefreshImageThumbnail_Teams MainFram.cs ex::" + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Entry points for the Office plug-in. The first reuses the footer's advanced-settings
        /// click handler with null arguments. The second opens the preference window on its
        /// "SettingAboutTab" tab.
        /// </summary>
        public void CallSettingswindowfromOfficeplugin()
        {
            footerUserControl.mnuAdvanceSetting_Click(null, null);
        }
        public void CallAboutScreenFromOfficePlugin()
        {
            this.footerUserControl.OpenPrefrenceWindow("SettingAboutTab");
        }
        #region Cleanup to delete older logs
        /// <summary>
        /// Deletes files in the application-data log folder that are three or more whole days old,
        /// except files whose names start with "ErrorlogSyncRegHandler". Errors are logged with
        /// their stack trace.
        /// </summary>
        private void deleteOldLogFiles()
        {
            try
            {
                string LOGFilesPath = Helper.GetBelveTecApplicationDataPath() + LOG_FOLDER;
                DirectoryInfo directoryFolders = new DirectoryInfo(LOGFilesPath);
                FileInfo[] arrFileInfo = directoryFolders.GetFiles();
                DateTime createdDate = DateTime.Now;
                TimeSpan difference;
                foreach (FileInfo currentFile in arrFileInfo)
                {
                    if (!currentFile.Name.StartsWith("ErrorlogSyncRegHandler"))
                    {
                        createdDate = currentFile.CreationTimeUtc;
                        // TimeSpan.Days is truncated. A difference of 71 hours gives 2 days and
                        // the file is kept, while 72 hours gives 3 days and the file is deleted.
                        difference = new TimeSpan(System.DateTime.Now.Ticks - createdDate.Ticks);
                        if (difference.Days >= 3)
                        {
                            currentFile.Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("deleteOldLogFiles " + ex.Message + "::" + ex.StackTrace, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Adds every file and then every folder below path, at all depths, to errorPath. The path
        /// itself is not added.
        /// </summary>
        private void FetchAllFilesFolders(string path, List<String> errorPath)
        {
            // Process the list of files found in the directory. 
            string[] files = Directory.GetFiles(path, "*.*", System.IO.SearchOption.AllDirectories);
            string[] directories = Directory.GetDirectories(path, "*.*", System.IO.SearchOption.AllDirectories);

            foreach (string file in files)
            {
                errorPath.Add(file);
            }
            foreach (string dir in directories)
            {
                errorPath.Add(dir);
            }
        }

        /// <summary>
        /// Adds only the files directly inside folderPath to errorPaths. Subfolders and their
        /// contents are not added.
        /// </summary>
        public void IgnoreFiles(string folderPath, List<string> errorPaths)
        {
            string[] files = Directory.GetFiles(folderPath);

            //ignoring the files 
            foreach (string file in files)
            {
                errorPaths.Add(file);
            }
        }
        #endregion

        /// <summary>
        /// True only when Windows reports the power line as Offline. An Online or Unknown status
        /// returns false.
        /// </summary>
        public static bool IsRunningOnBattery
        {
            get
            {
                System.Windows.Forms.PowerStatus status = System.Windows.Forms.SystemInformation.PowerStatus;
                return (status.PowerLineStatus == System.Windows.Forms.PowerLineStatus.Offline);
            }
        }

        /// <summary>
        /// On Suspend, resets the sync bookkeeping and shows the idle state. On Resume, clears the
        /// same state, re-runs the login hyperlink action if logged in, and queues a new sync if
        /// sync is enabled. For every mode, the battery state is then sent to the sync side.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            try
            {
                if (e.Mode == PowerModes.Suspend)
                {
                    updateSyncStatus();
                    // A fresh, empty table replaces the sync handler's data, so stale rows from
                    // before the sleep are not carried over.
                    fenrodorsyncHandler.dataTable = new System.Data.DataTable();
                    SetNotificationIcon("Normal");
                    ClearRuntimeData();
                    Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Up to date";
                    FileSyncStatusActivity.setLastSyncTimeToHeader();
                    // default(DateTime) marks that no sync start time is recorded.
                    Constants.FENRODOR_STARTSYNC_TIME = default(DateTime);
                }
                else if (e.Mode == PowerModes.Resume)
                {
                    fenrodorsyncHandler.dataTable = new System.Data.DataTable();
                    Constants.FENRODOR_STARTSYNC_TIME = default(DateTime);
                    if (SeldaTra.Constants.loggedInState == 1)
                    {
                        SeldaTra.Helper.WriteToLogFile("MainFrame---SystemEvents_PowerModeChanged::Resume calling Hyperlink_Click", LoggingLevel.ERROR);
                        this.Hyperlink_Click(null, null);
                    }
                    if (SeldaTra.DocUserConfig.document.isFenroDorSyncEnabled == true)
                    {
                        Helper.WriteToLogFile("SystemEvents_PowerModeChanged");
						// StartSync is queued on the dispatcher, so it runs on the UI thread after
						// this handler returns.
						this.Dispatcher.BeginInvoke((Action)(() =>
						{
							StartSync();
						}));
                    }
                }

                // Sends, for example, "mfwtosync=IsRunningOnBattery:True" (bool.ToString) over the
                // socket engine.
                SocketEngine.Send("mfwtosync" + "=" + "IsRunningOnBattery" + ":" + IsRunningOnBattery);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SystemEvents_PowerModeChanged = mode" + ex.Message, LoggingLevel.ERROR);
            }
        }

        /// <summary>
        /// Socket timer and event handlers are forwarded to mainFrame_Push_Socket and ignored while
        /// it is null. The same applies to the handlers further down.
        /// </summary>
        private void mBroadcastTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.mBroadcastTimer_Elapsed(sender, e);
            }
        }
        /// <summary>
        /// Whatever the first delay was, the interval is then set to 24 hours, so later ticks come
        /// once a day. Each tick deletes old logs and, when logged in, refreshes the domain
        /// configuration.
        /// </summary>
        private void mobjClientUpgradeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("Inside mobjClientUpgradeTimer_Tick----", LoggingLevel.RESTAPI);
                mobjClientUpgradeTimer.Stop();
                mobjClientUpgradeTimer.Interval = TimeSpan.FromHours(24);                
                mobjClientUpgradeTimer.Start();
                deleteOldLogFiles();
                if (Constants.loggedInState == 1)
                {
                    this.callConfigurationAPIAndUpdateUI();
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("mobjClientUpgradeTimer_Tick " + "MainFram" + ".cs ex" + "::" + ex.Message, LoggingLevel.ERROR);
            }

        }
        /// <summary>
        /// Fetches the current domain settings and stores them in the saved account together with
        /// the account's existing stored values. CurrentSite is then rebuilt from that record. The
        /// full logged-in UI is redrawn only if a setting that affects it has changed.
        /// </summary>
        private void callConfigurationAPIAndUpdateUI()
        {
            try
            {
                bool shouldBeAbleToLoginViaSSO = false;
                string strSSOProtocolType = string.Empty;
                bool ISDisable_EmailAddress_InGCAPP = false;
                bool isCustomHelpInstalled = false;
                string customHelpWebURL = string.Empty;
                string customSupportModuleWebURL = string.Empty;
                string domainPlanType = string.Empty;
                string domainEmailName = string.Empty;
                string loginSuccessAfterFailureMessage = string.Empty;
                bool isPremiumAccount = false;
                string domainInfo = string.Empty;
                bool domain_enable_question = true;
                bool domain_enable_poll = true;
                bool domain_enable_message = true;
                bool enable_status_update = true;
                string profile_label_singular = string.Empty;
                string profile_label_plural = string.Empty;
                string ResourceCenter_Enabled = string.Empty;
                string ResourceCenter_URL = string.Empty;
                bool organizationHasGIFsEnabled = false;
                // Uses Constants.CURRENT_URL unless a current site exists, in which case its URL
                // is used.
                var strDomain = Constants.CURRENT_URL;
                if (CurrentSite != null)
                {
                    strDomain = CurrentSite.URL;
                }
                getDomainInformation(strDomain, out shouldBeAbleToLoginViaSSO, out ISDisable_EmailAddress_InGCAPP, out isCustomHelpInstalled, out isPremiumAccount, out customHelpWebURL, out customSupportModuleWebURL, out domainPlanType, out loginSuccessAfterFailureMessage, out strSSOProtocolType, out domainEmailName, out domainInfo, out domain_enable_message, out domain_enable_poll, out domain_enable_question, out enable_status_update, out profile_label_singular, out profile_label_plural, out organizationHasGIFsEnabled, out ResourceCenter_Enabled, out ResourceCenter_URL);

                SeldaTra.AccountConfiguration objAccountConfiguration = new AccountConfiguration(isTemp: false);
                // Reads the stored account so its credentials, session and push details can be
                // written back unchanged, alongside the freshly fetched domain values.
                AccountDocument objAccountDocument = objAccountConfiguration.GetDocumentDetails();

                objAccountConfiguration.Add("FenroDor", objAccountDocument.pstrURL, objAccountDocument.pstrUserID, objAccountDocument.pstrPassword, objAccountDocument.pstrDomain, objAccountDocument.pstrAuthenticationKey, 0, true, shouldBeAbleToLoginViaSSO, ISDisable_EmailAddress_InGCAPP, isCustomHelpInstalled, isPremiumAccount, objAccountDocument.pstrCookies, true, objAccountDocument.puserPhoto, objAccountDocument.pUserName, objAccountDocument.pUserPrimaryID, objAccountDocument.pSessionID, objAccountDocument.ppushURL, objAccountDocument.EmailID,objAccountDocument.userType,objAccountDocument.domain_email_name,domainPlanType,loginSuccessAfterFailureMessage, objAccountDocument.has_default_photo, objAccountDocument.userenable_sync, objAccountDocument.psecondaryPushUrl, objAccountDocument.lastSuccessPushURL, objAccountDocument.ISPremiumAccount, objAccountDocument.pstrUsersDomainURLS, objAccountDocument.domain_setting_delete_chat, objAccountDocument.domain_setting_delete_team, domain_enable_message, domain_enable_poll, domain_enable_question, enable_status_update, profile_label_singular, profile_label_plural, objAccountDocument.msg_settings, organizationHasGIFsEnabled, ResourceCenter_Enabled, ResourceCenter_URL);
                // Read again so that GetSite below works from the record just saved.
                objAccountDocument = objAccountConfiguration.GetDocumentDetails();

                bool isLoginNeededForUIUpdate = false;
                // Must be compared before CurrentSite is replaced below, otherwise the old values
                // would be lost. The fields checked are message, poll, question and status-update
                // switches, both profile labels and the plan type.
                if ((CurrentSite.domain_enable_messages != domain_enable_message) || (CurrentSite.domain_enable_poll != domain_enable_poll) || (CurrentSite.domain_enable_question != domain_enable_question) || (CurrentSite.enable_status_update != enable_status_update) || (CurrentSite.profile_label_singular != profile_label_singular) || (CurrentSite.profile_label_plural != profile_label_plural) || (CurrentSite.domain_plan != domainPlanType))
                {
                    isLoginNeededForUIUpdate = true;
                }
                this.CurrentSite = GetSite(objAccountDocument);
                Constants.LOGGED_IN_USER_ID = CurrentSite.UserPrimaryID;
                if (isLoginNeededForUIUpdate)
                {
                    // The UI update is queued on the dispatcher because this may run from a timer
                    // tick off the UI thread.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.UpdateSuccessfullLoginUI();
                    }));
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("callConfigurationAPIAndUpdateUI " + "MainFram" + ".cs ex" + "::" + ex.Message, LoggingLevel.ERROR);
            }
        }

        private void showChatRetryTimeAnimationTimer_Tick(object sender, EventArgs e)
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.showChatRetryTimeAnimationTimer_Tick(sender, e);
            }
        }

        private void SocketEngine_socketRecieveEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.SocketEngine_socketRecieveEvent(sender, updateInformation);
            }
        }
        private void SocketEngine_socketConnectedEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.SocketEngine_socketConnectedEvent(sender, updateInformation);
            }
        }
        /// <summary>
        /// Forwards to updateUI_Login_Logout and does nothing while it is null.
        /// </summary>
        public void SetPremiumFeatureMenu()
        {
            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.SetPremiumFeatureMenu();
            }
            
        }
    }
}
