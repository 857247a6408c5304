/*
 * Handles the enterprise-upgrade request and the daily upgrade-check timer for the main frame.
 * Most sync-folder and config members only forward to mainFrameSync, doing nothing or returning a
 * fixed default when that helper is null. The same part also covers e-mailing zipped logs, opening
 * chat screens, reading the domain configuration and tearing the frame down. The upgrade flow has
 * two steps. callUpgradeToEnterpriseAPI subscribes OnCallUpgradeToEnterpriseAPIResponse to a fresh
 * connector and starts the request, and the handler unsubscribes itself before reading the
 * response on the dispatcher. Dispose unhooks and stops the timers and static event subscriptions
 * listed there, then drops references, with the sync icon timer released through a queued
 * dispatcher call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Messaging;
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.Data;
using DorteVan.HelperClasses;
using DrareTo;
using SeldaTra;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Timer = System.Timers.Timer;
using WindowsFormsForFolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace DorteVan
{
    public partial class MainFrame : System.Windows.Controls.UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Runs as the connector's response callback, which may arrive off the UI thread, so all
        /// work is queued to the dispatcher at Background priority, after pending input and render
        /// work. The sender is cast to SoldaFen, which carries the connector, the raw response
        /// string and the window object that was passed to callUpgradeToEnterpriseAPI.
        /// </summary>
        public void OnCallUpgradeToEnterpriseAPIResponse(object sender)
        {
            this.Dispatcher.BeginInvoke(new Action(delegate()
            {
                SoldaFen newThread = (SoldaFen)sender;
                // Unsubscribing first means this handler runs once per request; each call to
                // callUpgradeToEnterpriseAPI makes a new connector and subscribes again.
                newThread.mobjConnector.callUpgradeToEnterpriseAPIResponseEvent -= OnCallUpgradeToEnterpriseAPIResponse;
                string strresponse = newThread.requestData.strResponse;
                Object windowObject = newThread.requestData.associateObject;
                // An empty response skips both the error check and the upgrade step and goes
                // straight to clearing the request data at the end.
                if (strresponse != string.Empty)
                {
                    // An "error" table on its own does not stop the flow. The flow stops only when
                    // checkDomainSuspendedOrUserDeActivated accepts the parsed response; any other
                    // error falls through to the upgrade handling below. The JSON is parsed again
                    // for each of these checks.
                    if (newThread.mobjConnector.GetDataSetFromJSON(strresponse).Tables["error"] != null)
                    {
                        if (checkDomainSuspendedOrUserDeActivated(newThread.mobjConnector.GetDataSetFromJSON(strresponse)))
                        {
                            this.Dispatcher.BeginInvoke(new Action(delegate()
                            {
                                // The footer's logout is started through the delegate's
                                // BeginInvoke, so the error message box below is shown without
                                // waiting for logout to finish.
                                UpdateNotificationUIDelegate objSDel = new UpdateNotificationUIDelegate(footerUserControl.doLogout);
                                objSDel.BeginInvoke(null, null);
                                string strErrorMessage = getErrorMessageString(newThread.mobjConnector.GetDataSetFromJSON(strresponse));
                                // windowObject is cast to Window to own the message box, so the
                                // object passed into the request must be a Window or null.
                                ConnectorHelper.ShowMessage(strErrorMessage, "FenroDor for Windows", "OK", "Error", (Window)windowObject, "", false, false);
                            }));
                            // This return skips nullifySoldaFenDataObject, so on this path the
                            // request data is not cleared here.
                            return;
                        }
                    }
                }

                ProcessStartInfo ps = new ProcessStartInfo();
                if (strresponse != string.Empty)
                {
                    string upgradeURL = string.Empty;
                    // Fallback text shown when the response has no ms_response table, or when that
                    // table gives no message.
                    string message = "Unable to fetch information. Please try again after some time.";
                    DataSet dateSet = newThread.mobjConnector.GetDataSetFromJSON(strresponse);
                    if (dateSet.Tables["ms_response"] != null)
                    {
                        DataTable table1 = dateSet.Tables["ms_response"];
                        // Only the first row of ms_response is read, and it must have both
                        // upgrade_url and message columns; if it has none of them, the indexers
                        // throw inside the dispatcher callback.
                        upgradeURL = table1.Rows[0]["upgrade_url"].ToString();
                        message = table1.Rows[0]["message"].ToString();
                    }

                    if (upgradeURL != null && upgradeURL != string.Empty)
                    {
                        if (!upgradeURL.StartsWith("http"))
                        {
                            upgradeURL = "https://" + upgradeURL;
                        }

                        // With the URL as FileName, Process.Start hands it to the shell, which
                        // opens it in the default browser.
                        ps.FileName = upgradeURL;
                        Process.Start(ps);
                    }
                    else
                    {
                        // When no upgrade URL came back, the server's message, or the fallback
                        // text, is shown instead of opening anything.
                        ConnectorHelper.ShowMessage(message, "Upgrade to Enterprise Plan", "OK", "GreenCheckMark", (Window)windowObject, "", false, false);
                    }
                }
                newThread.nullifySoldaFenDataObject(newThread);
            }), DispatcherPriority.Background);

        }

        /// <summary>
        /// Starts the upgrade request against the current site; the result arrives later in
        /// OnCallUpgradeToEnterpriseAPIResponse. windowObject travels with the request as its
        /// associated object and is later cast to Window to own any message box shown.
        /// </summary>
        public void callUpgradeToEnterpriseAPI(object windowObject)
        {
            FenroDorJsonConnector objConnectors = new FenroDorJsonConnector(CurrentSite.URL);
            objConnectors.callUpgradeToEnterpriseAPIResponseEvent += OnCallUpgradeToEnterpriseAPIResponse;
            objConnectors.callUpgradeToEnterpriseAPI(windowObject);
        }

        /// <summary>
        /// Forwards to the change-password helper; nothing happens when that helper has not been
        /// created.
        /// </summary>
        public void ChangePassword(string strNewPassword, string currentPassword)
        {
            if (mainFrame_ChangePswd != null)
            {
                mainFrame_ChangePswd.ChangePassword(strNewPassword, currentPassword);
            }
        }

        public void ChangePasswordFlowUI(Boolean isAskedForOldPassword = false)
        {
            if (mainFrame_ChangePswd != null)
            {
                mainFrame_ChangePswd.ChangePasswordFlowUI(isAskedForOldPassword);
            }
        }

        /// <summary>
        /// Like the other sync members in this part, this only forwards to mainFrameSync and does
        /// nothing when that helper is null.
        /// </summary>
        public void checkandsetSyncedFoldersAreValid()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.CheckandsetSyncedFoldersAreValid();
            }
        }

        public void CheckConfigFileProp()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.CheckConfigFileProp();
            }
        }

        /// <summary>
        /// Returns false when mainFrameSync is null, so a missing helper reads as "folder not
        /// present".
        /// </summary>
        public bool checkFolderPresentInFenroDorSync(string folderName)
        {
            bool isFolderPresentInMAsync = false;
            if (mainFrameSync != null)
            {
                isFolderPresentInMAsync = mainFrameSync.CheckFolderPresentInFenroDorSync(folderName);
            }
            return isFolderPresentInMAsync;
        }

        public void checkJSONResponseAndSetNetworkUnavailableGrid()
        {
            this.Dispatcher.BeginInvoke(new UpdateDelegate(delegate()
            {
                return;
            }), null);
        }

        /// <summary>
        /// Defaults to true when mainFrameSync is null, the opposite default to
        /// checkFolderPresentInFenroDorSync, so callers treat a missing helper as sync already
        /// configured.
        /// </summary>
        public bool checkSyncConfiguredOrNot()
        {
            bool isSyncConfigured = true;
            if (mainFrameSync != null)
            {
                isSyncConfigured = mainFrameSync.CheckSyncConfiguredOrNot();
            }
            return isSyncConfigured;
        }

        /// <summary>
        /// Schedules the periodic upgrade timer relative to the stored app start time and deletes
        /// old log files once a full day has passed since then. appTimeStarted is written with
        /// DateTime.Now.ToString() and read back with Convert.ToDateTime, both using the current
        /// culture. A parse failure lands in the catch and leaves the timer unset.
        /// </summary>
        public void ChkUpgrade()
        {
            try
            {
                if (DocUserConfig.document.appTimeStarted != null && DocUserConfig.document.appTimeStarted != string.Empty)
                {
                    DateTime now = Convert.ToDateTime(DocUserConfig.document.appTimeStarted);
                    // Elapsed time since the stored start. For example, a start 30 hours ago gives
                    // Days = 1 and Hours = 6.
                    TimeSpan tspast = new TimeSpan(DateTime.Now.Ticks - now.Ticks);

                    bool isLogFileChecked = false;
                    if (tspast.Days >= 1)
                    {
                        deleteOldLogFiles();
                        isLogFileChecked = true;
                    }
                    // The timer is built only once; later calls while it exists leave its schedule
                    // as it is.
                    if (mobjClientUpgradeTimer == null)
                    {
                        mobjClientUpgradeTimer = new DispatcherTimer();
                        // The value is used as hours: the first tick is placed at the next 24-hour
                        // mark. For example, 5 hours elapsed gives a 19-hour interval. Hours is
                        // the 0 to 23 component only, so for a past start time the result lies
                        // between 1 and 24.
                        int minuteLeft = 24 - tspast.Hours;
                        if (minuteLeft <= 0)
                            minuteLeft = 1;
                        // When a day or more has passed, the logs were just cleaned on this call,
                        // so the interval is a full 24 hours rather than the remainder of the day.
                        mobjClientUpgradeTimer.Interval = isLogFileChecked == false ? TimeSpan.FromHours(minuteLeft) : TimeSpan.FromHours(24);
                        mobjClientUpgradeTimer.Tick += new EventHandler(mobjClientUpgradeTimer_Tick);
                        mobjClientUpgradeTimer.Start();
                    }
                }
                else
                {
                    // No stored start time yet: record now and persist it, so later runs measure
                    // elapsed time from this moment and the first tick comes a full day later.
                    DocUserConfig.document.appTimeStarted = DateTime.Now.ToString();
                    DocUserConfig.SaveUserDocumentConfig();

                    if (mobjClientUpgradeTimer == null)
                    {
                        mobjClientUpgradeTimer = new DispatcherTimer();
                        mobjClientUpgradeTimer.Interval = TimeSpan.FromHours(24);
                        mobjClientUpgradeTimer.Tick += new EventHandler(mobjClientUpgradeTimer_Tick);
                        mobjClientUpgradeTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChkUpgrade ex=" + ex.Message, LoggingLevel.Level4);
            }
        }

        /// <summary>
        /// Delegates the version check to a new UpgradeVersion helper, passing this frame and the
        /// preferences window. When no window is given, the footer's shared preferences window is
        /// used. Any exception is logged and swallowed.
        /// </summary>
        public void chkversionforfenrodor(System.Windows.Controls.Button btnCheckUpgrade, FenroDorPreferencesWindow windowObj, bool userClickUpgrade = false)
        {
            try
            {
                HelperClasses.UpgradeVersion objUpgradeVersionHelperClass = new HelperClasses.UpgradeVersion();
                if (windowObj == null)
                {
                    windowObj = UC_FooterControl.preferenceWindow;
                }
                objUpgradeVersionHelperClass.chkversion(this, windowObj, userClickUpgrade);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("chkversionforfenrodor ex=" + ex.Message, LoggingLevel.Level4);
            }
        }

        public void ClearMangoSyncCFGFile()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ClearMangoSyncCFGFile();
            }
        }

        public void ClearMangoSyncDBFile()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ClearMangoSyncDBFile();
            }
        }

        public void ClearMangoSyncSummary()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ClearMangoSyncSummary();
            }
        }

        public void ClearRuntimeData()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ClearRuntimeData();
            }
        }

        public void ClearSyncData()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.ClearSyncData();
            }
        }

        /// <summary>
        /// Hides the network-unavailable banners only when the chat retry countdown timer exists
        /// and is stopped. A running countdown keeps them visible, and so does a null timer. The
        /// chat tab's banner and send button are touched only when the tab window exists. The send
        /// button is re-enabled only when the socket reports Connected.
        /// </summary>
        public void collapseNetworkUnavailableGrid()
        {
            if (showChatRetryTimeAnimationTimer != null)
            {
                if (showChatRetryTimeAnimationTimer.IsEnabled == false)
                {
                    gridNetworkUnavailable.Visibility = System.Windows.Visibility.Collapsed;
                    if (tabchatscreen != null)
                    {
                        tabchatscreen.gridNetworkUnavailable.Visibility = System.Windows.Visibility.Collapsed;
                        if (MySocketEngine != null && MySocketEngine.ConnectionStatus == FenroDor.Engine.SocketConnectionState.Connected)
                        {
                            setbtnSendMessageState(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a support e-mail through Outlook interop, with environment details in the body
        /// and the zipped log folder attached, then displays it for the user to send.
        /// errorInAttachingLogFile is read at the end without being reset in this method, so its
        /// value on entry also decides which branch runs.
        /// </summary>
        public void createEMailwithLogs(string pstrDomain, string pstrUserID)
        {
            string dirFullPath = Constants.STR_DEFAULT_DOWNLOAD_LOCATION + LOG_FOLDER;
            System.IO.DirectoryInfo dirLogFiles = new System.IO.DirectoryInfo(dirFullPath);

            try
            {
                createEmailwithLogsIsInProcess = true;

                // A new Outlook Application object is created on each call. If Outlook cannot be
                // started or the mail item cannot be created, the outer catch handles it.
                Outlook.Application objApplication = new Outlook.Application();
                Outlook.MailItem objMail = null;
                objMail = (Outlook.MailItem)objApplication.CreateItem(Outlook.OlItemType.olMailItem);
                objMail.To = Constants.REPORTMANGOSUPPORT;
                string strBody = "FenroDor for Windows";
                // The full body text, including what getEnvironmentVariableValue returns for the
                // domain and user, is also passed to createLogFolderAsZIP below.
                strBody += getEnvironmentVariableValue(pstrDomain, pstrUserID);
                strBody += "\r\n" + "Log files attached.";
                objMail.Body = strBody;


                // The zip path is stored in emailLogFilePath so the failure message in the catch
                // can show the user where the archive is.
                string filePath = Helper.createLogFolderAsZIP(strBody);
                emailLogFilePath = filePath;
                // If the zip file does not exist, nothing is attached and the error code stays as
                // it was on entry.
                if (File.Exists(filePath))
                {
                    FileInfo t = new FileInfo(filePath);
                    long fileSize = t.Length;

                    // Archives larger than 20971520 bytes are not attached; the call is flagged
                    // with FileSizeException instead.
                    if (fileSize > 20971520L)
                    {
                        errorInAttachingLogFile = (int)LogAttachmentExceptions.FileSizeException;
                    }
                    else
                    {
                        try
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                            // Type.Missing fills the optional COM parameters of Attachments.Add. A
                            // failure here is logged and recorded as OutlookException, without
                            // leaving the method.
                            objMail.Attachments.Add(fi.FullName, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("MainFrame createEMailwithLogs--1 =" + ex.Message, LoggingLevel.Level2, null, true);
                            errorInAttachingLogFile = (int)LogAttachmentExceptions.OutlookException;
                        }
                    }
                }

                // On success the draft is shown to the user and a success analytics event is
                // logged. Otherwise the mail item is dropped without being shown.
                if (errorInAttachingLogFile == 0)
                {
                    objMail.Subject = resBundle.GetString("CommonResourceBundle", "str_dortevan") + " Log Files";
                    objMail.Display(System.Reflection.Missing.Value);
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Attaching Log File SUCCESS");
                }
                else
                {
                    // Only the local reference is cleared here. The failure reason remains in
                    // errorInAttachingLogFile and the archive path in emailLogFilePath.
                    objMail = null;
                    GoogleAnalyticsLogger.LogEvent("Global Actions", "Email Logs to Support", "Attaching Log File Failed");
                }
            }
            catch (System.Exception ex)
            {
                // Any failure outside the attachment step is recorded as OutlookException and the
                // fallback message is shown with emailLogFilePath. If the failure came before the
                // zip step, that field holds whatever was last stored in it.
                Helper.WriteToLogFile("Main Frame createEMailwithLogs =" + ex.Message, LoggingLevel.Level2, null, true);
                errorInAttachingLogFile = (int)LogAttachmentExceptions.OutlookException;
                DisplayDefaultEmailLogsFailMessage(emailLogFilePath);
            }
        }

        public void CreateFolderConfigFile(StreamWriter sw, string createFolder, string folderName, string folderID, bool disable = false)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.CreateFolderConfigFile(sw, createFolder, folderName, folderID, disable);
            }
        }

        public void CreateFenroDorSyncRootFolderFile(string folderID)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.CreateFenroDorSyncRootFolderFile(folderID);
            }
        }

        public void CreateSyncFolderFile(string folderName, string folderID)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.CreateSyncFolderFile(folderName, folderID);
            }
        }

        /// <summary>
        /// Builds a three-column string table (id, filename, is_folder) holding only the files the
        /// user may share. With singleFile_Folder true, rows come from the "file" table and
        /// is_folder is set from isFolder. Otherwise rows come from "files" and is_folder is copied
        /// from each row. Each file's can_share flag is looked up in the "role" table by file_Id; a
        /// file with no role row throws IndexOutOfRangeException.
        /// </summary>
        public DataTable CreateTableForAttachementControl(DataSet dataTableList, bool isFolder, bool singleFile_Folder)
        {
            DataTable dtArr = new DataTable();
            AddNewColumn(dtArr, "id");
            AddNewColumn(dtArr, "filename");
            AddNewColumn(dtArr, "is_folder");

            DataTable files = dataTableList.Tables["file"];
            if (singleFile_Folder == false)
            {
                files = dataTableList.Tables["files"];
            }

            DataTable roleFiles = dataTableList.Tables["role"];
            for (int i = 0; i < files.Rows.Count; i++)
            {
                string file_id = files.Rows[i]["file_Id"].ToString();

                // The role row is found through a DataTable.Select filter on the quoted file_Id,
                // and only the first match is read.
                DataRow[] dRowCheckDelete = roleFiles.Select("file_Id=" + "'" + file_id + "'");
                // Convert.ToBoolean accepts "True" or "False" in any letter case; any other text
                // throws FormatException and ends the whole build.
                bool canShare = Convert.ToBoolean(dRowCheckDelete[0]["can_share"].ToString());
                if (canShare)
                {
                    DataRow toAdd = dtArr.NewRow();
                    // The direct casts require the id, filename and is_folder source columns to
                    // hold strings; other types throw InvalidCastException.
                    toAdd["id"] = (string)files.Rows[i]["id"];
                    toAdd["filename"] = (string)files.Rows[i]["filename"];
                    if (singleFile_Folder == false)
                    {
                        toAdd["is_folder"] = (string)files.Rows[i]["is_folder"];
                    }
                    else if (singleFile_Folder == true)
                    {
                        if (isFolder == true)
                        {
                            toAdd["is_folder"] = "true";
                        }
                        else
                        {
                            toAdd["is_folder"] = "false";
                        }
                    }
                    dtArr.Rows.Add(toAdd);
                }
            }
            return dtArr;
        }

        public void delete_fenrodorsync_config_folder_data()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.delete_fenrodorsync_config_folder_data();
            }
        }

        public void DeleteDatabase(string folderPath)
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.DeleteDatabase(folderPath);
            }
        }

        public void deleteFoldersWhichAreNotSynced()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.deleteFoldersWhichAreNotSynced();
            }
        }

        public void deleteFenroDorSyncRelatedFiles()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.deleteFenroDorSyncRelatedFiles();
            }
        }

        /// <summary>
        /// Drives the sync tray icon on each tick of SyncdispatcherTimer. Checks run in this order:
        /// socket unavailable, resuming, paused (either the window's pause flag or the status
        /// text), error. Any other status except "EndSync" and "Up to date" counts as syncing and
        /// alternates between two icons. Both "EndSync" and "Up to date" show the EndSync icon.
        /// </summary>
        public void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Without a socket, the icons are refreshed with false and the status checks are
                // skipped for this tick.
                if (isSocketAvailable == false)
                {
                    RefreshFenroDorSyncIcons(false);
                    return;
                }
                if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Resuming")
                {
                    SetNotificationIcon("Sync Resuming");
                    return;
                }
                else if (mainApplicationWindowObject.pause || Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Sync Paused")
                {
                    SetNotificationIcon("Sync Paused");
                    return;
                }
                else if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS == "Error in sync - ")
                {
                    SetNotificationIcon("Error in sync - ");
                    return;
                }
                else if (Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS != "EndSync" && Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS != "Up to date")
                {
                    // processSync flips on every tick: true shows sync4 and sets it false, false
                    // shows sync5 and sets it true, giving a two-frame icon animation at the
                    // timer's rate.
                    if (processSync)
                    {
                        if (SyncTaskBarIconHandle != null && SyncTaskBarIconHandle.MyNotifyIconSync != null)
                        {
                            SyncTaskBarIconHandle.MyNotifyIconSync.Icon = DorteVan.Properties.Resources.sync4;
                        }

                        processSync = false;
                    }
                    else
                    {
                        if (SyncTaskBarIconHandle != null && SyncTaskBarIconHandle.MyNotifyIconSync != null)
                        {
                            SyncTaskBarIconHandle.MyNotifyIconSync.Icon = DorteVan.Properties.Resources.sync5;
                        }
                        processSync = true;
                    }
                }
                else
                {
                    SetNotificationIcon("EndSync");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MainFrame dispatcherTimer_Tick ex=" + ex.Message, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// Nesting counter for DisplayChatScreen's retry. It is nonzero only while the single retry
        /// call runs, so a second failure inside it is logged but not retried again.
        /// </summary>
        private int displayChatScreenRetryDepth = 0;

        /// <summary>
        /// Opens a conversation, looking it up by id or, when id is empty, by userID. A stored
        /// conversation takes the passed name only if its own is empty; mute, mute end time, photo
        /// flag, sub type and creator are always copied. It then gets a new ChatScreen if
        /// ChatManager does not list it, or else its tab is selected. An unknown conversation is
        /// added to the repository with a new screen, except the "#NEW#" placeholder user. When no
        /// new screen is built, the selected tab's screen is returned.
        /// </summary>
        public ChatScreen DisplayChatScreen(ConversationData conversation)
        {
            ChatScreen chatScreen = null;
            bool showLProfileWindow = false;
            ConversationData conversationFromDb = null;

            try
            {
                string conversationKey = string.Empty;
                if (conversation.id != string.Empty)
                {
                    conversationFromDb = ConversationRepository.GetConversation(conversation.id);
                    conversationKey = conversation.id;
                }
                else
                {
                    conversationFromDb = ConversationRepository.GetConversationWithUserID(conversation.userID);
                    conversationKey = conversation.userID;
                }

                if (conversationFromDb != null)
                {
                    if (conversationFromDb.userName == string.Empty && conversation.userName != string.Empty)
                    {
                        conversationFromDb.userName = conversation.userName;
                    }
                    conversationFromDb.mute = conversation.mute;
                    conversationFromDb.mute_end_time = conversation.mute_end_time;
                    conversationFromDb.has_default_photo = conversation.has_default_photo;

                    conversationFromDb.sub_type = conversation.sub_type;
                    bool isFormerMember = false;
                    // An empty stored creator_id sets isFormerMember. It has to be read before the
                    // overwrite on the next line; when set, the more menu of the selected tab's
                    // screen is made visible again.
                    if (conversationFromDb.creator_id == string.Empty)
                    {
                        isFormerMember = true;
                    }
                    conversationFromDb.creator_id = conversation.creator_id;


                    // Group chats and huddles are checked against ChatManager by conversation id
                    // only. One-to-one chats below are checked by both id and userID.
                    if (conversationFromDb.type == "groupchat" || conversationFromDb.type == "huddle")
                    {
                        if (ChatManager.conversationList.Contains(conversationFromDb.id) == false)
                        {
                            chatScreen = new ChatScreen(conversationFromDb, this);
                        }
                        else
                        {
                            if (tabchatscreen == null)
                            {
                                tabchatscreen = new TabChatScreen(this);
                            }
                            // For an already open group, the tab is selected by key and null is
                            // passed instead of the refreshed conversation object.
                            tabchatscreen.SetChatScreenObject(conversationKey, null);
                        }
                        if (isFormerMember == true)
                        {
                            if (tabchatscreen != null && tabchatscreen.ChatTabControl.SelectedItem != null)
                            {
                                TabItem tb = tabchatscreen.ChatTabControl.SelectedItem as TabItem;
                                if (tb != null)
                                {
                                    ChatScreen newchatScreen = tb.Content as ChatScreen;
                                    if (newchatScreen != null)
                                    {
                                        newchatScreen.setMoreMenuVisibility(true);
                                    }
                                }
                            }
                            isFormerMember = false;
                        }
                    }
                    else if (ChatManager.conversationList.Contains(conversationFromDb.id) == false && ChatManager.conversationList.Contains(conversationFromDb.userID) == false)
                    {
                        chatScreen = new ChatScreen(conversationFromDb, this);
                    }
                    else
                    {
                        // The tab key for an open one-to-one chat prefers userID and falls back to
                        // id. For example, id "c1" with userID "u7" gives "u7", and an empty id
                        // always uses userID.
                        if (conversationFromDb.id == string.Empty)
                        {
                            conversationKey = conversationFromDb.userID;
                        }
                        else
                        {
                            conversationKey = conversationFromDb.userID != string.Empty ? conversationFromDb.userID : conversationFromDb.id;
                        }

                        if (tabchatscreen == null)
                        {
                            tabchatscreen = new TabChatScreen(this);
                        }
                        tabchatscreen.SetChatScreenObject(conversationKey, conversationFromDb);
                    }
                }
                else if (conversation.userID == "#NEW#")
                {
                    // This branch uses tabchatscreen without creating it, so the tab window must
                    // already exist. conversationFromDb is null here, and showTabChatScreen is
                    // asked to show the profile window.
                    tabchatscreen.SetChatScreenObject("#NEW#", conversationFromDb);
                    showLProfileWindow = true;
                }
                else
                {
                    conversationFromDb = conversation;
                    ConversationRepository.AddConversation(conversation);
                    chatScreen = new ChatScreen(conversation, this);
                }
                // chatScreen stays null in the reuse branches, so showTabChatScreen receives null
                // there.
                showTabChatScreen(chatScreen, true, showLProfileWindow);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DisplayChatScreen Ex_::" + ex.Message, LoggingLevel.Level4);
                // On error the conversation is removed from the repository list and the whole
                // method is retried once. A nested attempt that fails again is not retried.
                if (conversation != null && displayChatScreenRetryDepth == 0)
                {
                    ConversationRepository.conversationList.Remove(conversation);
                    displayChatScreenRetryDepth++;
                    try
                    {
                        DisplayChatScreen(conversation);
                    }
                    finally
                    {
                        displayChatScreenRetryDepth--;
                    }
                }
            }
            // When no new screen was built, the method falls back to the ChatScreen in the tab
            // window's selected tab, if there is one.
            if (chatScreen == null && tabchatscreen != null)
            {
                TabItem newTab = tabchatscreen.ChatTabControl.SelectedItem as TabItem;
                if (newTab != null)
                {
                    chatScreen = newTab.Content as ChatScreen;
                }
            }
            // removeIDs is applied to the returned screen and then cleared on the passed object,
            // so passing the same object again does not reapply it.
            if (conversation.removeIDs != string.Empty)
            {
                chatScreen.setMenuBaseOnRemoveIDs(conversation.removeIDs);
                conversation.removeIDs = string.Empty;
            }
            // A muted stored conversation has its messages refreshed on the returned screen.
            if (conversationFromDb != null && conversationFromDb.mute == true)
            {
                chatScreen.RefreshChatMessages();
            }
            return chatScreen;
        }

        /// <summary>
        /// Each dispatcher timer is unhooked, stopped and nulled so no further Tick reaches this
        /// frame. Removal with a new EventHandler wrapping the same method matches the handler that
        /// was added, because delegate equality compares target and method.
        /// </summary>
        public void Dispose()
        {
            if (updateUI_Login_Logout != null)
            {
                updateUI_Login_Logout.ClearMentionsData();
            }

            if (showAnimationTimer != null)
            {
                showAnimationTimer.Tick -= new EventHandler(showAnimationTimerFetchingWait_Tick);
                showAnimationTimer.Stop();
                showAnimationTimer.IsEnabled = false;
                showAnimationTimer = null;
            }

            if (showChatRetryTimeAnimationTimer != null)
            {
                showChatRetryTimeAnimationTimer.Tick -= new EventHandler(showChatRetryTimeAnimationTimer_Tick);
                Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----3", LoggingLevel.Level2);

                showChatRetryTimeAnimationTimer.Stop();
                showChatRetryTimeAnimationTimer.IsEnabled = false;
                showChatRetryTimeAnimationTimer = null;
            }

            if (MessageGridHideTimer != null)
            {
                MessageGridHideTimer.Tick -= new EventHandler(MessageGridHideTimer_Tick);
                MessageGridHideTimer.Stop();
                MessageGridHideTimer.IsEnabled = false;
                MessageGridHideTimer = null;
            }

            if (MessageComposeGridHideTimer != null)
            {
                MessageComposeGridHideTimer.Tick -= new EventHandler(MessageComposeGridHideTimer_Tick);
                MessageComposeGridHideTimer.Stop();
                MessageComposeGridHideTimer.IsEnabled = false;
                MessageComposeGridHideTimer = null;
            }

            if (MessageInvitecollGridHideTimer != null)
            {
                MessageInvitecollGridHideTimer.Tick -= new EventHandler(MessageInvitecollGridHideTimer_Tick);
                MessageInvitecollGridHideTimer.Stop();
                MessageInvitecollGridHideTimer.IsEnabled = false;
                MessageInvitecollGridHideTimer = null;
            }

            if (mobjClientUpgradeTimer != null)
            {
                mobjClientUpgradeTimer.Tick -= new EventHandler(mobjClientUpgradeTimer_Tick);
                mobjClientUpgradeTimer.Stop();
                mobjClientUpgradeTimer.IsEnabled = false;
                mobjClientUpgradeTimer = null;
            }

            // The sync icon timer and the window reference are released in a queued dispatcher
            // call, so they are cleared only after Dispose returns and the dispatcher reaches this
            // call. Until then dispatcherTimer_Tick can still run and read
            // mainApplicationWindowObject.
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                if (SyncdispatcherTimer != null)
                {
                    SyncdispatcherTimer.Tick -= new EventHandler(dispatcherTimer_Tick);
                    SyncdispatcherTimer.Stop();
                    SyncdispatcherTimer.IsEnabled = false;
                    SyncdispatcherTimer = null;
                }
                mainApplicationWindowObject = null;
            }));

            // SocketEngine's events are static; without removing these handlers, the events would
            // keep this frame alive and keep calling into it after disposal.
            SocketEngine.socketConnectedEvent -= SocketEngine_socketConnectedEvent;
            SocketEngine.socketRecieveEvent -= SocketEngine_socketRecieveEvent;

            // SystemEvents is static as well, so this handler is removed for the same reason.
            Microsoft.Win32.SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;

            // This System.Timers timer is also disposed after stopping, which the DispatcherTimer
            // instances above cannot be, since DispatcherTimer has no Dispose.
            if (timer != null)
            {
                timer.Elapsed -= timer_Elapsed;
                timer.Stop();
                timer.Enabled = false;
                timer.Dispose();
                timer = null;
            }

            if (messagePopupBalloon != null)
            {
                // The popup's Closed handler is removed before the balloon reference is dropped.
                messagePopupBalloon.popup.Closed -= popup_Closed;
                messagePopupBalloon = null;
            }

            if (mBroadcastTimer != null)
            {
                mBroadcastTimer.Elapsed -= mBroadcastTimer_Elapsed;
                mBroadcastTimer.Stop();
                mBroadcastTimer.Enabled = false;
                mBroadcastTimer = null;
            }

            if (mobjClientUpgradeLogoutTimer != null)
            {
                mobjClientUpgradeLogoutTimer.Tick -= new EventHandler(mobjClientUpgradeLogoutTimer_Tick);
                mobjClientUpgradeLogoutTimer.Stop();
                mobjClientUpgradeLogoutTimer.IsEnabled = false;
                mobjClientUpgradeLogoutTimer = null;
            }

            if (Officepluginthread != null)
            {
                // Abort is called only on a thread that is still running. The thread is not
                // joined, so Dispose does not wait for it to end.
                if (Officepluginthread.IsAlive == true)
                {
                    Officepluginthread.Abort();
                }
            }
            ribbon = null;
            pushChannel = null;
            lastPopupMenu = null;
            if (disbaleFolderList != null)
            {
                disbaleFolderList.Clear();
                disbaleFolderList = null;
            }
            LoggedInUserProfileWindow = null;
            OtherUserProfileWindow = null;
            mobjConnector = null;
            ChangePasswordWindowObj = null;
            CurrentSite = null;
            if (tabchatscreen != null)
            {
                tabchatscreen.Dispose();
                tabchatscreen = null;
            }
            fenrodorsyncHandler = null;
            adhocHuddleWindow = null;
            muteConvo = null;
            // syncedDirList is emptied but kept, while disbaleFolderList and strerrorMessage are
            // emptied and then set to null.
            if (syncedDirList != null)
            {
                syncedDirList.Clear();
            }
            if (strerrorMessage != null)
            {
                strerrorMessage.Clear();
                strerrorMessage = null;
            }
            loginUserControl = null;
        }

        public void FileUploadUpdateUI()
        {
            HideStatusBar();
        }

        /// <summary>
        /// Fetches the domain configuration from the server's configuration.xml and maps its fields
        /// to out parameters. Every out parameter gets a default before the request, so all are
        /// defined even when the request throws. The feature flags for messages, poll, question and
        /// status update default to enabled and turn off only on an explicit value. A failure is
        /// logged and the defaults are returned.
        /// </summary>
        public void getDomainInformation(string pstrServerURL, out bool pstrisAdDomain, out bool pstrDomainPreferences, out bool pblnemployeeInvflag, out bool pblnemployeeModflag, out string pdomainID, out string pdomain_email_name, out string pdomain_plan, out string pdomainenable_sync, out string pdomain_app_type, out string pdomain_setting_delete_chat, out string pdomain_setting_delete_team, out bool pdomain_enable_messages, out bool pdomain_enable_poll, out bool pdomain_enable_question, out bool penable_status_update, out string pprofile_label_singular, out string pprofile_label_plural, out bool phuddlesEnable, out string pstorage_location, out string puser_logged_into_box)
        {
            string strResponse = string.Empty;
            FenroDorJsonConnector Connector = new FenroDorJsonConnector(pstrServerURL);
            pstrisAdDomain = false;
            pstrDomainPreferences = false;
            pblnemployeeInvflag = false;
            pblnemployeeModflag = false;
            pdomainID = string.Empty;
            pdomain_plan = string.Empty;
            pdomainenable_sync = string.Empty;
            pdomain_email_name = string.Empty;
            pdomain_app_type = string.Empty;
            pdomain_setting_delete_chat = string.Empty;
            pdomain_setting_delete_team = string.Empty;
            pdomain_enable_messages = true;
            pdomain_enable_poll = true;
            pdomain_enable_question = true;
            penable_status_update = true;
            pprofile_label_singular = string.Empty;
            pprofile_label_plural = string.Empty;

            phuddlesEnable = false;
            pstorage_location = string.Empty;
            puser_logged_into_box = string.Empty;
            try
            {
                string isADDomain = string.Empty;
                string employeeInvFlag = string.Empty;
                string domainPreferences = string.Empty;
                string sso_router_url = string.Empty;
                string domain_email_name = string.Empty;
                string domain_id = string.Empty;
                string domain_plan = String.Empty;
                string domain_app_type = String.Empty;
                string setting_delete_chat = String.Empty;
                string setting_delete_team = String.Empty;
                string enable_messages = String.Empty;
                string enable_poll = String.Empty;
                string enable_question = String.Empty;
                string enable_status_update = String.Empty;
                string deleted_at = String.Empty;
                string profile_label_singular = String.Empty;
                string profile_label_plural = String.Empty;
                bool huddles = false;
                string storage_location = string.Empty;
                string logged_into_box = string.Empty;

                // The connector fills the individual string fields and also returns the whole
                // response text, which is parsed again below only for enable_document_module.
                strResponse = Connector.getDomainInformation(pstrServerURL + "/api/configuration.xml", out isADDomain, out employeeInvFlag, out domainPreferences, out domain_id, out domain_email_name, out domain_plan, out sso_router_url, out domain_app_type, out setting_delete_chat, out setting_delete_team, out enable_messages, out enable_poll, out enable_question, out enable_status_update, out profile_label_singular, out profile_label_plural, out huddles, out storage_location, out logged_into_box);
                XmlTextReader rdr1 = new XmlTextReader(new StringReader(strResponse));
                // DTD content is ignored and no XmlResolver is set, so the reader does not load
                // external documents or entities while parsing the response.
                rdr1.DtdProcessing = DtdProcessing.Ignore;
                rdr1.XmlResolver = null;
                rdr1.Read();
                DataSet ds1 = new DataSet();
                ds1.ReadXml(rdr1, XmlReadMode.Auto);

                if (ds1.Tables.Contains("domain"))
                {
                    if(ds1.Tables["domain"].Columns.Contains("enable_document_module"))
                    {
                        // Only the first domain row is read, and "Y" in any letter case enables
                        // the document module. When the column is missing, the stored setting is
                        // left unchanged.
                        DocUserConfig.document.IsDocumentModuleEnabled = Convert.ToString(ds1.Tables["domain"].Rows[0]["enable_document_module"]).ToUpper().Equals("Y");
                    }                    
                }

                checkJSONResponseAndSetNetworkUnavailableGrid();
                pstrisAdDomain = isADDomain.ToUpper() == "Y" ? true : false;
                pstrDomainPreferences = domainPreferences.ToUpper() == "Y" ? true : false;
                // employeeInvFlag "A" sets only the invite flag, "M" sets both the invite and the
                // moderate flags, and anything else leaves both false.
                if (employeeInvFlag.ToUpper() == "A" || employeeInvFlag.ToUpper() == "M")
                {
                    pblnemployeeInvflag = true;
                }
                else
                {
                    pblnemployeeInvflag = false;
                }
                if (employeeInvFlag.ToUpper() == "M")
                {
                    pblnemployeeModflag = true;
                }
                // These string settings are copied unchanged, so an empty value from the server
                // stays empty for the caller.
                pdomain_setting_delete_chat = setting_delete_chat;
                pdomain_setting_delete_team = setting_delete_team;
                pdomain_email_name = domain_email_name;
                pdomainID = domain_id;
                pdomain_plan = domain_plan;
                pdomain_app_type = domain_app_type;

                phuddlesEnable = huddles;
                pstorage_location = storage_location;
                puser_logged_into_box = logged_into_box;
                // The off values differ by field. Messages and question turn off on "false", while
                // poll and status update turn off on "n", each compared case-insensitively; any
                // other value keeps the default true.
                if (!string.IsNullOrEmpty(enable_messages))
                {
                    if (enable_messages.ToLower() == "false")
                    {
                        pdomain_enable_messages = false;
                    }
                }
                if (!string.IsNullOrEmpty(enable_poll))
                {
                    if (enable_poll.ToLower() == "n")
                    {
                        pdomain_enable_poll = false;
                    }
                }
                if (!string.IsNullOrEmpty(enable_question))
                {
                    if (enable_question.ToLower() == "false")
                    {
                        pdomain_enable_question = false;
                    }
                }
                if (!string.IsNullOrEmpty(enable_status_update))
                {
                    if (enable_status_update.ToLower() == "n")
                    {
                        penable_status_update = false;
                    }
                }
                pprofile_label_singular = profile_label_singular;
                pprofile_label_plural = profile_label_plural;
            }
            catch (Exception ao)
            {
                Helper.WriteToLogFile("AddNewSite_EditSiteBasedonOpenAPI_" + ao.Message, LoggingLevel.Level2, null, true);
            }
        }

        /// <summary>
        /// Returns the text after the last "@" in the current site's e-mail, so an address with
        /// more than one "@" yields only its final part. No current site, an empty e-mail or no "@"
        /// gives an empty string.
        /// </summary>
        public string getDomainNameFromSelectedSite()
        {
            string emailId = string.Empty;
            string strDomainName = string.Empty;
            if (CurrentSite != null)
            {
                emailId = CurrentSite.EmailID;
            }
            if (emailId != string.Empty && emailId.Contains("@"))
            {
                strDomainName = emailId.Substring(emailId.LastIndexOf("@") + 1);
            }
            return strDomainName;
        }

        /// <summary>
        /// Looks up a colleague's photo path in the colleague master list by sender id and
        /// conversation type. The first matching row with a non-empty photo wins. If all matches
        /// lack a photo, or anything throws, the default user image path is returned. A missing
        /// list, or no matching row at all, gives an empty string instead.
        /// </summary>
        public string GetImagePath(string from, string chattype)
        {
            string imgPath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
            DataRow[] dRowArr;

            try
            {
                if (chatColleaguesListControl != null && chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    dRowArr = chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID=" + "'" + from + "' and chatconversation_type=" + "'" + chattype + "'");

                    if (dRowArr.Count() > 0)
                    {
                        foreach (DataRow dRow in dRowArr)
                        {
                            if (dRow["chatphoto"].ToString() != string.Empty)
                            {
                                // Assigns the photo path to imgPath and returns it in one step,
                                // ending the loop at the first non-empty photo.
                                return imgPath = dRow["chatphoto"].ToString();
                            }
                        }
                    }
                    else
                    {
                        return imgPath = "";
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return imgPath;
            }

            return imgPath;
        }
    }
}
