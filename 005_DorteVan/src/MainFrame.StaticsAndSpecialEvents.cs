/*
 * Holds the MainFrame state that is shared across the whole process, plus small helpers around it.
 * Those helpers rewrite the stored account record with a new port and read error details out of
 * server DataSets. They also keep a dictionary of hidden special-event feed ids on disk, and
 * rename the local sync folder to an archived name. saveAndHideSpeicalEvent adds an id to the
 * in-memory dictionary and then calls saveSpeicalEventDateDictionary to write it out with
 * SharpSerializer. loadSpeicalEventDateDictionary reads the same file back into the same field. A
 * generic Clone extension for lists of ICloneable items sits alongside.
 */
using CefSharp;
using CefSharp.Wpf;
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.WPFWindow;
using SeldaTra;
using Microsoft.Win32;
using Newtonsoft.Json;
using Polenter.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Serialization;
using Convert = System.Convert;
using IDataObject = System.Windows.Forms.IDataObject;
using MessageBox = System.Windows.MessageBox;


namespace DorteVan
{
    public partial class MainFrame : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// These flags, paths and timers are static, so every MainFrame instance reads and writes
        /// one shared copy.
        /// </summary>
        public static bool createEmailwithLogsIsInProcess = false;
        public static int errorInAttachingLogFile = 0;
        public static string firstSyncFileTime = string.Empty;
        public static string lastSyncFileTime = string.Empty;
        public static string pauseSyncTime = string.Empty;
        public static bool forceSyncexe = false;
        public static bool isOutlookInstalled = false;
        public static bool isSyncedfolderEmpty = false;
        public static bool isSyncedUsingSelectiveScreen = false;

        public static Popup lastPopupMenu = null;
        public static DispatcherTimer mobjClientUpgradeLogoutTimer = null;
        public static DispatcherTimer mobjClientUpgradeTimer = null;
        public static bool overLayIcon = true;
        public static string emailLogFilePath = string.Empty;
        public static string currentSyncingFolder = string.Empty;
        public static string currentSyncingFolder_Name = string.Empty;
        public static DispatcherTimer mobjClientReloginTimer = null;

        public delegate void UpdateDelegate();
        private delegate void DoWorkDelegate();
        private delegate void DoWorkDelegateforSync(object window);
        private delegate void DoWorkTwoArgDelegate(bool confirmation, bool rootFolderSelected, string syncParameters, DataTable pendingFolderDataTable);
        private delegate void DoWorkOneArgDelegateSyncUI(string errormessage);
        private delegate void DoWorkOneArgDelegate(string relativePath, bool openLink);
        private delegate void DoWorkOneArgDelegate1(string errormessage);
        private delegate void DoLogWorkWithTwoArg(string pstrURL, string pstrLoginID);
        private delegate void DoLogWork();
        public delegate void ALLChatTeamCompletedHandler(object sender, EventArgs e);
        public delegate void UpdaterDelegate(string failMessage, string successMessage);
        private delegate void DoUpdateUIDelegate();
        public delegate void UpdateNotificationUIDelegate();
        private delegate void UpdateUIDelegate();
        private delegate void DoWorkDownLoadImage(string pstrURL, Image pimgControl, string pstrFileName);
        /// <summary>
        /// A single static monitor object, so any code that locks on it is serialized across all
        /// MainFrame instances.
        /// </summary>
        public static object StartFenroDorSyncLock = new object();

        /// <summary>
        /// Re-saves the current account record so that only the port changes, then rebuilds
        /// CurrentSite from that record.
        /// </summary>
        public void updateLastSuccessFullPort(int lastSuccessfulPort)
        {
            AccountConfiguration objAccConfig = new AccountConfiguration(false);
            AccountDocument accountDocument = objAccConfig.GetDocumentDetails();
            if (accountDocument != null)
            {
                // Every stored field goes back to Add unchanged except three: the port takes
                // lastSuccessfulPort, and the cookie and session id take the current
                // Constants.COOKIE and Constants.SESSION_ID values.
                objAccConfig.Add(accountDocument.pstrName, accountDocument.pstrURL, accountDocument.pstrUserID, accountDocument.pstrPassword, accountDocument.pstrDomain, accountDocument.pstrAuthenticationKey, accountDocument.pintRank, accountDocument.pblnStatus,
                accountDocument.pblnisAD, accountDocument.pblnIsInviteSetting, accountDocument.pblnemployeeInvitFlag, accountDocument.pblnemployeeModeratorFlag, Constants.COOKIE, accountDocument.pblnisFenroDorite,
                accountDocument.puserPhoto, accountDocument.pUserName, accountDocument.pUserPrimaryID, Constants.SESSION_ID, accountDocument.ppushURL, accountDocument.EmailID,
                accountDocument.userType, accountDocument.domain_email_name, accountDocument.domain_plan, accountDocument.domainenable_sync,
                accountDocument.has_default_photo, accountDocument.userenable_sync, accountDocument.psecondaryPushUrl, lastSuccessfulPort,
                accountDocument.ISPremiumAccount, accountDocument.pstrUsersDomainURLS, accountDocument.domain_setting_delete_chat, accountDocument.domain_setting_delete_team,
                accountDocument.domain_enable_messages,
                accountDocument.domain_enable_poll,
                accountDocument.domain_enable_question,
                accountDocument.enable_status_update,
                accountDocument.profile_label_singular,
                accountDocument.profile_label_plural,
                accountDocument.msg_settings,
                accountDocument.huddle_enabled,
                accountDocument.storage_location,
                accountDocument.user_logged_into_box);

            }
            // This runs even when no document was found, so GetSite receives null in that case.
            this.CurrentSite = GetSite(accountDocument);
        }

        /// <summary>
        /// Needs both an ms_errors table and an error table with an error_code column before it
        /// reads the first row's code; any exception, such as an error table with no rows, is
        /// logged and the method returns false.
        /// </summary>
        public bool checkDomainSuspendedOrUserDeActivated(DataSet pDataSetObj)
        {
            try
            {
                if (pDataSetObj.Tables.Contains("ms_errors") && pDataSetObj.Tables.Contains("error"))
                {
                    DataTable dt = pDataSetObj.Tables["error"];
                    if (dt.Columns.Contains("error_code"))
                    {
                        string pstrErrorCode = pDataSetObj.Tables["error"].Rows[0]["error_code"].ToString();
                    }
                }
            }
            catch (Exception e1)
            {
                // Only the message and stack trace are logged; the caller still gets false.
                Helper.WriteToLogFile("checkDomainSuspendedOrUserDeActivated  " + e1.Message + "::" + e1.StackTrace, LoggingLevel.Error);

            }
            return false;
        }

        /// <summary>
        /// Returns the first row's message when both ms_errors and error tables exist, otherwise an
        /// empty string; there is no try here, so an empty error table or a missing message column
        /// throws to the caller.
        /// </summary>
        public string getErrorMessageString(DataSet pDataSetObj)
        {
            String pstrMSGString = string.Empty;
            if (pDataSetObj.Tables.Contains("ms_errors") && pDataSetObj.Tables.Contains("error"))
            {
                pstrMSGString = pDataSetObj.Tables["error"].Rows[0]["message"].ToString();
            }
            return pstrMSGString;
        }

        /// <summary>
        /// Marks a feed as hidden by adding its FeedId with true; the ContainsKey check stops
        /// Dictionary.Add from throwing on a repeated id, and the whole dictionary is saved on
        /// every call, even when the id was already there.
        /// </summary>
        public void saveAndHideSpeicalEvent(UcNotificationFeedControl ucNotificationFeedControl)
        {
            if (!mstrSpeicalEventDateDictionary.ContainsKey(ucNotificationFeedControl.FeedId))
            {
                mstrSpeicalEventDateDictionary.Add(ucNotificationFeedControl.FeedId, true);
            }

            saveSpeicalEventDateDictionary();
        }

        public void saveSpeicalEventDateDictionary()
        {
            try
            {
                // Load constructs the serializer with the same true argument, so the written file
                // and the reader stay in the same format.
                SharpSerializer objSerializer = new SharpSerializer(true);

                // The path helper is called with false here and in load; only the load error path
                // calls it with true.
                String speialeventDateFilePathStr = Helper.GetSpeicalEventDateFile(false);
                objSerializer.Serialize(mstrSpeicalEventDateDictionary, speialeventDateFilePathStr);
            }
            catch (Exception e)
            {
                // A failed save is only logged, so the in-memory dictionary still holds the new id
                // for the rest of the session.
                Helper.WriteToLogFile("savemSiteDictionary = " + e.Message + e.Message, LoggingLevel.Error);
            }
        }

        public void loadSpeicalEventDateDictionary()
        {
            try
            {
                SharpSerializer objSerializer = new SharpSerializer(true);

                String speialeventDateFilePathStr = Helper.GetSpeicalEventDateFile(false);
                // With no file yet, the dictionary keeps whatever it already held.
                if (File.Exists(speialeventDateFilePathStr))
                {
                    // The file must deserialize to a Dictionary<String, Boolean>; any other type
                    // throws InvalidCastException, which the catch below handles like a read
                    // failure.
                    mstrSpeicalEventDateDictionary = (Dictionary<String, Boolean>)objSerializer.Deserialize(speialeventDateFilePathStr);
                }
            }
            catch (Exception e)
            {
                // On any load failure the path helper is called with true and the in-memory
                // dictionary is emptied, so every special event counts as not hidden again.
                Helper.GetSpeicalEventDateFile(true);
                mstrSpeicalEventDateDictionary.Clear();
                Helper.WriteToLogFile("loadSpeicalEventDateDictionary  " + e.Message + "::" + e.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// IsVisibleChanged fires both when the grid appears and when it disappears; the Visibility
        /// check limits the analytics event to showing, and only while the OS reports no network.
        /// </summary>
        private void gridNetworkUnavailable_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (gridNetworkUnavailable.Visibility == System.Windows.Visibility.Visible && !NetworkInterface.GetIsNetworkAvailable())
                {
                    GoogleAnalyticsLogger.LogEvent("Connectivity", "Connectivity Fail", "No Internet");
                }
            }
            catch (Exception e1)
            {
                Helper.WriteToLogFile("gridNetworkUnavailable_IsVisibleChanged = " + e1.Message + e1.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Clicking the image collapses the upgrade message grid; any exception is logged instead
        /// of thrown.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                gridUpgradeMessage.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception e1)
            {
                Helper.WriteToLogFile("Image_MouseLeftButtonUp = " + e1.Message + e1.Message, LoggingLevel.Error);
            }
        }

        private void ShowUpdateMessgae()
        {

        }
        /// <summary>
        /// Acts only when the chat tab control has a selected TabItem whose content is a
        /// ChatScreen; any other tab content is ignored.
        /// </summary>
        public void RefreshCurrentTabChatScreen()
        {
            if (tabchatscreen != null && tabchatscreen.ChatTabControl.SelectedItem!=null)
            {
                var tab = tabchatscreen.ChatTabControl.SelectedItem as TabItem;
                if (tab != null)
                {
                    ChatScreen control = tab.Content as ChatScreen;
                    if (control != null)
                    {
                        // The flag is set before RefreshChatMessages so the refresh runs with it
                        // already true.
                        control.sendFailMessage = true;
                        control.RefreshChatMessages();

                    }
                }
                
            }
        }

        /// <summary>
        /// Moves the existing sync folder aside under a time-stamped name; when the folder does not
        /// exist, nothing happens.
        /// </summary>
        public void ArchiveFenroDorLocalSyncFolder()
        {            
            try
            {
                if (Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                {
                    // Explorer windows showing the folder are closed before the move; the helper
                    // receives the path without its trailing backslash and with forward slashes.
                    Helper.closerExplorerWindows(Constants.FENRODORSYNCFOLDERPATH.TrimEnd('\\').Replace('\\', '/'));
                    DateTime dt = DateTime.Now;
                    // The custom format uses the culture's own date and time separators; where
                    // those are / and :, both become _, so a folder ending in Sync becomes
                    // Sync_Archived_d_M_yyyy HH_mm_ss, with day and month not zero-padded and a
                    // 24-hour clock.
                    string directoryToBeRenamedTo = Constants.FENRODORSYNCFOLDERPATH.TrimEnd('\\') + "_Archived_" + dt.ToString("d/M/yyyy HH:mm:ss").Replace(':', '_').Replace('/', '_');
                    // Two archives within the same second give the same target name;
                    // Directory.Move then throws, and the catch below only logs it.
                    Directory.Move(Constants.FENRODORSYNCFOLDERPATH.TrimEnd('\\'), directoryToBeRenamedTo);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("MainFrameSync.cs ArchiveFenroDorLocalSyncFolder = " + e.Message, LoggingLevel.Error);
            }
        }
    }

    /// <summary>
    /// Holds a list extension that clones each element rather than copying references.
    /// </summary>
    internal static class Extensions_c
    {
        /// <summary>
        /// Builds a new List by calling Clone on each item and casting the result back to T; a null
        /// item throws NullReferenceException, and a Clone result not of type T throws
        /// InvalidCastException.
        /// </summary>
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }
    }
}
