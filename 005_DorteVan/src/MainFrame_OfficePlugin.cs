/*
 * Bridges requests from an office add-in into the main window and runs startup checks, all through
 * the MainFrame reference handed to the constructor. The three Call methods each build a small
 * input and open a chat, document info or share window: a conversation record, a file id and name,
 * or a one-row file table. SetOfficePluginValueAtStartup reads the add-in's LoadBehavior registry
 * value and records in DocUserConfig.document whether the add-in is enabled.
 * Check_Outlook_OS_Settings sets up network tracking and, depending on conditions, a favourites
 * path and a push URL parameter. Each method does nothing when the reference is null and logs,
 * rather than rethrows, any exception it catches.
 */
namespace DorteVan
{
    using DorteVan.Data;
    using DorteVan.WPFWindow;
    using System;
    using System.Data;
    using System.Linq;
    using Microsoft.Win32;
    using System.Security.AccessControl;
    using System.Windows.Forms;
    using SeldaTra;
    using System.Diagnostics;
    public class MainFrame_OfficePlugin
    {
        /// <summary>
        /// Every method here works through this window's members; a null value turns each call into
        /// a no-op.
        /// </summary>
        private MainFrame mainFrame;
        public MainFrame_OfficePlugin(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
        }

        /// <summary>
        /// Builds a conversation record from the add-in's arguments and hands it to the main window
        /// to show the chat screen.
        /// </summary>
        internal void CallChatfromOfficePlugin(string chatColleagueID, string chatScreenname, string chatType, string conv_sub_type)
        {
            try
            {
                if (mainFrame != null)
                {
                    ConversationData chatToDisplay = new ConversationData(string.Empty);
                    chatToDisplay.userID = chatColleagueID;
                    if (chatScreenname != null)
                    {
                        // The screen name arrives percent-encoded, so "Ann%20Lee" first becomes
                        // "Ann Lee" before the helper processes its special characters; a null
                        // name leaves userName unset.
                        chatToDisplay.userName = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(chatScreenname)));
                    }

                    // Both the code "2" and the word "huddle" select a group chat, and only then
                    // is the sub type copied; any other value, including null, gives a one-to-one
                    // chat.
                    if (chatType == 2.ToString() || chatType == "huddle")
                    {
                        chatToDisplay.type = "groupchat";
                        chatToDisplay.sub_type = conv_sub_type;
                    }
                    else
                    {
                        chatToDisplay.type = "chat";
                    }
                    mainFrame.DisplayChatScreen(chatToDisplay);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_OfficePlugin.cs CallChatfromOfficePlugin= " + ex.Message, LoggingLevel.Error);
            }
        }

        internal void CallDocumentInfofromOfficePlugin(string FileId, string FileName)
        {
            try
            {
                if (mainFrame != null)
                {
                    // The file id and name are passed straight through; the window is flagged as
                    // opened from the add-in and kept above other windows.
                    DocumentInfoWindow documentInfoWindow = new DocumentInfoWindow(this.mainFrame, FileId, FileName, false, "");
                    documentInfoWindow.IsLoadedFromPlugin = true;
                    documentInfoWindow.Topmost = true;
                    documentInfoWindow.Show();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_OfficePlugin.cs CallDocumentInfofromOfficePlugin= " + ex.Message, LoggingLevel.Error);
            }
        }

        internal void CallNewShareWindowfromOfficePlugin(string FileId, string FileName, string ShareLink, bool IsSharePublic, bool IsShare)
        {
            try
            {
                if (mainFrame != null)
                {
                    // The share window takes a table of attachments, so the single file is wrapped
                    // in a one-row table with the columns it reads.
                    DataTable dtAttachedFiles = new DataTable();
                    mainFrame.AddNewColumn(dtAttachedFiles, "id");
                    mainFrame.AddNewColumn(dtAttachedFiles, "filename");
                    mainFrame.AddNewColumn(dtAttachedFiles, "is_folder");

                    DataRow drAttachedFiles = dtAttachedFiles.NewRow();
                    drAttachedFiles["id"] = FileId;
                    drAttachedFiles["filename"] = FileName;
                    // The file from the add-in is always described as a plain file, never a
                    // folder.
                    drAttachedFiles["is_folder"] = "false";
                    dtAttachedFiles.Rows.Add(drAttachedFiles);

                    ComposeWindowTeamColleagues newShareWindow = new ComposeWindowTeamColleagues(this.mainFrame, dtAttachedFiles, IsSharePublic, true, IsShare, ShareLink);
                    newShareWindow.Show();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_OfficePlugin.cs CallNewShareWindowfromOfficePlugin= " + ex.Message, LoggingLevel.Error);
            }
        }

        //Read LoadBehaiviour Registry value and set the value
        internal void SetOfficePluginValueAtStartup()
        {
            try
            {
                if (mainFrame != null)
                {
                    string loadBehaviourValue = string.Empty;
                    // The add-in's registration key under the machine-wide hive; the first lookup
                    // uses the process's default registry view.
                    string path = @"Software\Microsoft\Office\word\Addins\MilaLio";
                    var localKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.ExecuteKey);
                    if (localKey != null)
                    {
                        try
                        {
                            // Registry value names are case-insensitive, so the upper-cased name
                            // still matches. A missing value returns null, and ToString then
                            // throws; that is logged at Debug level and leaves the value empty,
                            // which triggers the fallback below.
                            loadBehaviourValue = localKey.GetValue("LoadBehavior".ToUpper()).ToString();
                        }
                        catch (Exception loadBehaiviourEx)
                        {
                            Helper.WriteToLogFile("MainFrame_OfficePlugin.cs loadBehaviourValue Ex1----:: " + loadBehaiviourEx.Message, LoggingLevel.Debug, null, true);
                        }
                    }
                    if (string.IsNullOrEmpty(loadBehaviourValue))
                    {
                        // Retries the same key through the explicit 64-bit registry view, for
                        // cases where the default view did not yield a value.
                        RegistryKey localkey32 = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry64);
                        if (localkey32 != null)
                        {
                            localkey32 = localkey32.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.ExecuteKey);
                            if (localkey32 != null)
                            {
                                try
                                {
                                    loadBehaviourValue = localkey32.GetValue("LoadBehavior".ToUpper()).ToString();
                                }
                                catch (Exception loadBehaivourEx)
                                {
                                    Helper.WriteToLogFile("MainFrame_OfficePlugin.cs loadBehaviourValue Ex2----:: " + loadBehaivourEx.Message, LoggingLevel.Debug, null, true);
                                }
                            }
                        }

                    }
                    Helper.WriteToLogFile("MainFrame_OfficePlugin.cs loadBehaviourValue ----:: " + loadBehaviourValue, LoggingLevel.Debug, null, true);
                    // Only the exact string "3" enables the add-in; a missing key, an unreadable
                    // value or any other number sets the flag to false.
                    if (!string.IsNullOrEmpty(loadBehaviourValue) && loadBehaviourValue == "3")
                    {
                        DocUserConfig.document.isEnableOfficeplugin = true;
                    }
                    else
                    {
                        DocUserConfig.document.isEnableOfficeplugin = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_OfficePlugin.cs SetOfficePluginValueAtStartup= " + ex.Message, LoggingLevel.Error);
            }
        }

        internal void Check_Outlook_OS_Settings()
        {
            try
            {
                if (mainFrame != null)
                {
                    // Network tracking is set up only when the launchFormOutlook flag is false.
                    // The current availability is read first, and later changes then arrive
                    // through the event handler.
                    if (!mainFrame.launchFormOutlook)
                    {
                        try
                        {
                            mainFrame.isNetworkAvailable = MainFrame.ReportAvailability();
                            NetworkStatus.AvailabilityChanged += new NetworkStatusChangedHandler(mainFrame.DoAvailabilityChanged);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("Mainframe_Loaded ReportAvailability----:: " + ex.Message, LoggingLevel.Debug, null, true);
                        }

                    }

                    // On an OS reported as WinXP, the favourites path is rebuilt from the user
                    // profile folder, e.g. C:\Users\Name plus \Favorites.
                    string OS = Helper.determineOS_CS();
                    if (OS.Contains("WinXP"))
                    {
                        Constants.FAVOURATIE_PATH = Environment.ExpandEnvironmentVariables("%USERPROFILE%") + "\\Favorites";
                    }

                    try
                    {
                        // The secondary push URL parameter is checked only for application
                        // versions starting with "1.5". A failure there is logged with its stack
                        // trace and does not stop the outer method.
                        if (Constants.APPLICATION_VERSION.StartsWith("1.5"))
                        {
                            mainFrame.checkAndSetTheSecondaryPushURLParameter();
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFileForLock("Ex_ MainFrame_loaded checkAndSetTheSecondaryPushURLParameter ::" + ex.StackTrace, LoggingLevel.Error);
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_OfficePlugin.cs Check_Outlook_OS_Settings= " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
