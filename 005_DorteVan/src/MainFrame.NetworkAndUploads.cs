/*
 * Part of the main control that handles several UI-side services: property-change notification, a
 * diagnostic text block for log emails, a floating per-document icon window, the inbox unread
 * badge, persistence of chat history and image caches, a file-upload queue, the saved socket port
 * type, the choice of the network polling interval, and reactions to network availability changes.
 * The upload members share the fields up and filepaths. setFileUploadQueue creates one UploadFiles
 * window and fills filepaths, later calls add to that window, and up_Closed deletes the temporary
 * version copies and clears both fields so the next call starts over. Network changes enter
 * through DoAvailabilityChanged, which queues UI work that either calls SetNetworkavailbality to
 * update each child control or shows the offline state. Calls that may arrive off the UI thread go
 * through the Dispatcher.
 */
#region Namespace Declartions

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Net.WebSockets;
using System.Text;
using CefSharp;
using SeldaTra;
using System.Data.SQLite;
using System.Diagnostics;
using Microsoft.Win32;
using System.Web;
using System.Linq;
using DorteVan.Data;
using DrareTo;
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.WPFWindow;

#endregion



namespace DorteVan
{
    /// <summary>
    /// Interaction logic for MainFrame.xaml
    /// </summary>
    public partial class MainFrame : System.Windows.Controls.UserControl, INotifyPropertyChanged, IDisposable
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Backing delegate for PropertyChanged. The event's add and remove accessors combine
        /// handlers into it and remove them from it, and OnPropertyChanged invokes it.
        /// </summary>
        private PropertyChangedEventHandler ahk;

        /// <summary>
        /// Custom accessors store subscribers in ahk instead of a compiler-generated field, so
        /// OnPropertyChanged must read ahk to reach them.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { ahk = (PropertyChangedEventHandler)Delegate.Combine(ahk, value); }
            remove { ahk = (PropertyChangedEventHandler)Delegate.Remove(ahk, value); }
        }

        /// <summary>
        /// Raises PropertyChanged with this control as sender. When no handler is subscribed, ahk
        /// is null and the call does nothing.
        /// </summary>
        public void OnPropertyChanged(String name)
        {
            if (ahk != null)
            {
                ahk(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region "properties"

        public bool SyncTrayIconVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only pass-through that reads the user configuration document on every get, so it
        /// always reflects the current setting and is never cached here.
        /// </summary>
        public bool ChatScreenAutoOpenOnMessage
        {
            get { return DocUserConfig.document.ChatScreenAutoOpenOnMessage; }
        }

        #endregion

        /// <summary>
        /// Fallback for when the log file cannot be attached to an email. It puts the preference
        /// window's email controls back in their idle state if that window is open, copies the log
        /// to the desktop, and tells the user where to find it. emailLogFilePath must hold an
        /// existing file when this is called, because both Path.GetFileName and File.Copy use it.
        /// The method clears that path at the end.
        /// </summary>
        public void displayEmailLogFailMessage()
        {
            if (UC_FooterControl.preferenceWindow != null)
            {
                UC_FooterControl.preferenceWindow.emailPlzWait.Visibility = Visibility.Collapsed;
                UC_FooterControl.preferenceWindow.emailProgressBar.Visibility = Visibility.Collapsed;
                UC_FooterControl.preferenceWindow.btnEmailLog.IsEnabled = true;
                UC_FooterControl.preferenceWindow.btnClearLog.IsEnabled = true;
            }
            // Resets the attach-error counter so the next email attempt starts from zero.
            errorInAttachingLogFile = 0;
            string logFileName = Path.GetFileName(emailLogFilePath);
            // Only the file name is kept. A log at C:\logs\app.log is copied to <Desktop>\app.log.
            string desktopLogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + logFileName;
            // File.Copy overwrites a desktop file of that name, so a repeated failure still
            // reaches the steps below, including the reset of createEmailwithLogsIsInProcess.
            File.Copy(emailLogFilePath, desktopLogFilePath, true);
            // The message template receives the bare file name so the user knows which desktop
            // file to look for.
            string failMessage = string.Format(Constants.STR_EMAILLOG_FAIL_MESSAGE, logFileName);
            ConnectorHelper.ShowMessage(failMessage, resBundle.GetString("CommonResourceBundle", "str_dortevan"), "OK", "Error", mainApplicationWindowObject, "", false, false);
            gridMessage.Visibility = Visibility.Collapsed;
            // Clearing the in-process flag and the stored path lets a new email-with-logs request
            // start.
            createEmailwithLogsIsInProcess = false;
            emailLogFilePath = string.Empty;
        }

        /// <summary>
        /// Builds a multi-line diagnostic block that starts with
        /// EnvironmentInfo.EnvironmentToString() and appends lines ending in \r\n. The appended
        /// lines are domain, user email, role and the sync link ID. Values come from CurrentSite
        /// when it is set. The parameters are used only when CurrentSite is null, and in that case
        /// no email ID is available.
        /// </summary>
        public string getEnvironmentVariableValue(string pstrDomain, string pstrUserID)
        {
            string environmentValue = EnvironmentInfo.EnvironmentToString();
            string domainUrl = string.Empty;
            string userID = string.Empty;
            string emailID = string.Empty;
            if (CurrentSite != null)
            {
                domainUrl = CurrentSite.URL;
                userID = CurrentSite.UserID;
                emailID = CurrentSite.EmailID;
            }
            else
            {
                domainUrl = pstrDomain;
                userID = pstrUserID;
            }
            // Only an empty string is skipped. A null URL or parameter still passes this test, and
            // concatenating null yields the label with no value, for example "Domain URL: \r\n".
            if (domainUrl != string.Empty)
            {
                environmentValue = environmentValue + "Domain URL: " + domainUrl + "\r\n";
            }
            if (userID != string.Empty)
            {
                // With userID "a@x" and emailID "b@x" the line is "User Email: a@x(b@x)". When the
                // two are equal or the email ID is empty, it is "User Email: a@x".
                if (emailID != string.Empty && userID != emailID)
                {
                    environmentValue = environmentValue + "User Email: " + userID + "(" + emailID + ")\r\n";
                }
                else
                {
                    environmentValue = environmentValue + "User Email: " + userID + "\r\n";
                }
            }
            // Only userType "S" is reported as Admin. Any other type, and the case with no current
            // site, is reported as a network user.
            if (CurrentSite != null && CurrentSite.userType == "S")
            {
                environmentValue += "User Role: Admin \r\n";
            }
            else
            {
                environmentValue += "User Role: Network user \r\n";
            }
            environmentValue = environmentValue + "Sync unique link ID: " + Constants.SYNC_COMPUTER_UNIQUE_ID + "\r\n";
            return environmentValue;
        }

        /// <summary>
        /// Closing the window and dropping the reference makes the next
        /// OpenRoundedApplicationIconScreen call build a fresh RoundedAppIcon.
        /// </summary>
        public void closeRoundedApplicationIconScreen()
        {
            if (roundedAppIconObj != null)
            {
                roundedAppIconObj.Close();
                roundedAppIconObj = null;
            }
        }

        /// <summary>
        /// tokens must hold at least ten entries in this order: left, top, width, height,
        /// showOnTop, docID, then four URL-escaped strings (mlink, short URL, public URL, file
        /// name). Fewer entries throw IndexOutOfRangeException. The four position values go through
        /// Convert.ToInt64, so a non-integer throws FormatException. Nothing here catches either
        /// exception. One window is reused across calls.
        /// </summary>
        public void OpenRoundedApplicationIconScreen(string[] tokens)
        {
            string left = tokens[0];
            string top = tokens[1];
            string width = tokens[2];
            string height = tokens[3];
            string showOnTop = tokens[4];
            string docID = tokens[5];
            string docMlink = Uri.UnescapeDataString(tokens[6]);
            string docShortURL = Uri.UnescapeDataString(tokens[7]);
            string docPublicURL = Uri.UnescapeDataString(tokens[8]);
            string docFileName = Uri.UnescapeDataString(tokens[9]);
            if (roundedAppIconObj == null)
            {
                roundedAppIconObj = new RoundedAppIcon();
                roundedAppIconObj.MainFrameControl = this;
            }
            // ToUpper makes the comparison case-insensitive, so "true" and "True" both match. In
            // the other branch only Topmost is changed, so the window reappears with its previous
            // position and document fields.
            if (showOnTop.ToUpper() == "TRUE")
            {
                // Points to pixels
                roundedAppIconObj.Left = (Convert.ToInt64(left) + (Convert.ToInt64(width) - roundedAppIconObj.Width) - 5.0) / 72.0 * 96.0;
                // Centres the icon vertically and shifts it down 20 before scaling. With top 50,
                // height 100 and an icon Height of 40, the result is 50 + 30 + 20 = 100, which
                // scales to about 133.3.
                roundedAppIconObj.Top = (Convert.ToInt64(top) + (Convert.ToInt64(height) - roundedAppIconObj.Height) / 2.0 + 20.0) / 72.0 * 96.0;
                roundedAppIconObj.Topmost = true;
                // The document fields are replaced only in the topmost branch. The reused window
                // then acts on the newly given document.
                roundedAppIconObj.docID = docID;
                roundedAppIconObj.docMlink = docMlink;
                roundedAppIconObj.docShortURL = docShortURL;
                roundedAppIconObj.docPublicURL = docPublicURL;
                roundedAppIconObj.docFileName = docFileName;
                // Both popups belong to the reused window and may still be open from a previous
                // document, so they are closed before it is shown at the new spot.
                roundedAppIconObj.SharePopupUI.IsOpen = false;
                roundedAppIconObj.MessagePopup.IsOpen = false;
            }
            else
            {
                roundedAppIconObj.Topmost = false;
            }
            roundedAppIconObj.Show();
        }

        /// <summary>
        /// BeginInvoke makes this callable from any thread. Null, empty or "0" hides the badge with
        /// Hidden, so its layout space is kept.
        /// </summary>
        internal void SetInboxHeaderUnreadMessagesCount(string unreadMessagesCount)
        {
            Dispatcher.BeginInvoke(new Action(delegate
                                              {
                                                  // The text is set before the visibility is chosen,
                                                  // so a hidden badge still holds the last value, such
                                                  // as "0".
                                                  headertabUserControl.UnreadMessagesCount.Text = unreadMessagesCount;
                                                  if (!string.IsNullOrEmpty(unreadMessagesCount) && unreadMessagesCount != "0")
                                                  {
                                                      headertabUserControl.UnreadMessagesCountBorder.Visibility =
                                                          Visibility.Visible;
                                                  }
                                                  else
                                                  {
                                                      headertabUserControl.UnreadMessagesCountBorder.Visibility =
                                                          Visibility.Hidden;
                                                  }
                                              }));
        }





        /// <summary>
        /// Called by SetNetworkavailbality when the network comes back. It does nothing until the
        /// inbox control exists.
        /// </summary>
        public void SilentRefreshChatInbox()
        {
            if (InboxControl != null)
            {
                InboxControl.SilentRefreshChatInbox();
            }
        }

        /// <summary>
        /// Adds a string-typed column to the given table. DataColumnCollection.Add throws
        /// DuplicateNameException if the table already has a column of that name, and this method
        /// does not check for that first.
        /// </summary>
        public void AddNewColumn(DataTable pdtFinalList, string pstrColumnName)
        {
            //Add your new column
            var columnMyData = new DataColumn(pstrColumnName);
            columnMyData.DataType = typeof(string);

            //Add the Column to the DataColumnCollection.
            pdtFinalList.Columns.Add(columnMyData);
        }

        /// <summary>
        /// Writes a trimmed, encrypted copy of the chat conversations to the chat history file with
        /// BinaryFormatter. It works on the list returned by Clone(). For each conversation it
        /// keeps at most the last ten messages, empties the member list and encrypts every message
        /// body. Conversations left with no messages are not saved. Every failure, including
        /// encryption and file errors, is only logged, so callers cannot tell whether the save
        /// worked.
        /// </summary>
        public static void SaveChatHistoryConfigfile()
        {
            try
            {
                // The call with true runs before the plain call that returns the path. The two
                // must stay in this order.
                Helper.GetChatHistoryConfigFile(true);
                string filename = Helper.GetChatHistoryConfigFile();
                List<ConversationData> conversationObject = new List<ConversationData>();
                conversationObject = ConversationRepository.conversationList.Clone() as List<ConversationData>;
                List<ConversationData> finalConversationData = new List<ConversationData>();
                foreach (ConversationData conversation in conversationObject)
                {
                    if (conversation.messageList.Count > 10)
                    {
                        try
                        {
                            // Keeps the newest ten messages. With 25 messages, RemoveRange(0, 15)
                            // drops indices 0 to 14 and keeps 15 to 24. The lookup dictionary is
                            // cleared because it no longer matches the list.
                            conversation.messageList.RemoveRange(0, conversation.messageList.Count - 10);
                            conversation.messageListDictionary.Clear();
                        }
                        catch (Exception exception)
                        {
                            Helper.WriteToLogFile("SaveChatHistoryConfigfile ResetmessageListCount Ex: ---" + exception.Message);
                        }
                    }

                    // The member list is replaced with an empty list of the same type, not with
                    // null, so code that reads the saved history can still enumerate members.
                    List<UserData> emptyMemberslist = conversation.members.Clone() as List<UserData>;
                    emptyMemberslist.Clear();
                    conversation.members = emptyMemberslist;

                    List<MessageData> dummyMessageList = conversation.messageList.Clone() as List<MessageData>;

                    // Each body is replaced by its TripleDES ciphertext, made with the key and IV
                    // from Helper. Loading the history needs the same key and IV to read the
                    // messages back.
                    foreach (MessageData messagedata in dummyMessageList)
                    {
                        string strMessage = messagedata.body;
                        messagedata.body = Crypto.TripleDESEncrypt(strMessage, Helper.GetCryptoKey(), Helper.GetCryptoIV());
                    }
                    conversation.messageList = dummyMessageList;
                    // Drops conversations with no messages, so the file never holds empty
                    // conversations.
                    if (conversation.messageList.Count > 0)
                        finalConversationData.Add(conversation);
                }

                // OpenOrCreate opens an existing file or creates a new one, and the serializer
                // writes from the start of the stream.
                using (Stream stream = File.Open(filename, FileMode.OpenOrCreate))
                {
                    var binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(stream, finalConversationData);
                }
            }
            catch (Exception ex)
            {
                var exMsg = ex.Message;
                Helper.WriteToLogFile("SaveChatHistoryConfigfile = " + exMsg);
            }
        }

        /// <summary>
        /// Saves three FileUtilities caches to their own config files with one SharpSerializer
        /// instance. All three saves share one try block. If an earlier save throws, the later
        /// files are not written in that call and the error is only logged.
        /// </summary>
        public static void SaveImageFileDictionary()
        {
            try
            {
                var serializer = new Polenter.Serialization.SharpSerializer(true);

                string filename1 = Helper.GetSitesDictionaryImageConfigFile();
                serializer.Serialize(FileUtilities.FenrodorImages_Cache, filename1);
                string filename2 = Helper.GetDictionaryChatShareImageConfigFile();
                serializer.Serialize(FileUtilities.FenrodorShareChatImages_Cache, filename2);
                string filename3 = Helper.GetConversationChatUniqueConfigFile();
                serializer.Serialize(FileUtilities.FenrodorUniqueChatID, filename3);
            }
            catch (Exception ex)
            {
                var exMsg = ex.Message;
                Helper.WriteToLogFile("SaveImageFileDictionary = " + exMsg);
            }
        }


        /// <summary>
        /// Forwards to the sync component when it exists and does nothing otherwise.
        /// </summary>
        public void OpensyncSummary()
        {
            if (mainFrameSync != null)
            {
                mainFrameSync.OpensyncSummary();
            }
        }

        #region This mothod checks clolleaguelist updates and then update chatscreen and colleaguelist controls.


        /// <summary>
        /// Parameterless delegate type used to wrap the lambda passed to Dispatcher.Invoke below.
        /// </summary>
        public delegate void UpdaterDelegateNew();

        /// <summary>
        /// Updates the presence text, last-active time and status image in whichever profile
        /// windows are showing puserID. When both windows show that user, both are updated.
        /// Dispatcher.Invoke runs this on the UI thread and blocks the caller until it finishes.
        /// </summary>
        public void setPresenceInProfileScreen(string puserID, string ppresenceID, string ppresencestring, string pcustomStatusText, string strActiveAt)
        {
            this.Dispatcher.Invoke(new UpdaterDelegateNew(() =>
            {
                // The custom status text wins. For example, when it is null or empty, a presence
                // string such as "Away" is shown instead.
                var presenceText = pcustomStatusText;
                // Fall back to the presence string when no custom status text is set.
                if (presenceText == null || presenceText == string.Empty)
                {
                    presenceText = ppresencestring;
                }
                if (LoggedInUserProfileWindow != null && LoggedInUserProfileWindow._userid == puserID)
                {
                    LoggedInUserProfileWindow.txtCustomStatus.Text = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(presenceText));
                    LoggedInUserProfileWindow.txtCustomStatus.ToolTip = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(presenceText));
                    LoggedInUserProfileWindow.txtChatUserActiveAt.Text = string.Format("Active {0}", Helper.formatMessegeTime(strActiveAt));
                    // The status image always follows ppresencestring, even when custom text is
                    // what gets displayed.
                    LoggedInUserProfileWindow.setUserPresenceStatusImage(ppresencestring);
                }
                if (OtherUserProfileWindow != null && OtherUserProfileWindow._userid == puserID)
                {
                    OtherUserProfileWindow.txtCustomStatus.Text = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(presenceText));
                    OtherUserProfileWindow.txtCustomStatus.ToolTip = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(presenceText));
                    OtherUserProfileWindow.txtChatUserActiveAt.Text = string.Format("Active {0}", Helper.formatMessegeTime(strActiveAt));
                    OtherUserProfileWindow.setUserPresenceStatusImage(ppresencestring);
                }
            }));
        }

        /// <summary>
        /// Records a colleague's last-active time in the master colleague table. When a
        /// conversation ID is given and the colleague is found, it also refreshes the presence
        /// image in the open chat tab for that conversation. strPresence is not read here. The
        /// image values come from the table row instead.
        /// </summary>
        public void updateChatScreenAndColleaguesDataTableValues(string puserID, String strActiveAt, string pconversationID, string strPresence)
        {
            DataRow[] foundeRows = null;
            if (chatColleaguesListControl.chatColleagueMasterList != null)
            {
                // DataTable filter expressions quote strings with single quotes, so embedded
                // quotes are doubled: O'Neil becomes 'O''Neil'. A null ID concatenates as empty
                // and matches only an empty chatColleagueID.
                string escapedUserID = puserID == null ? puserID : puserID.Replace("'", "''");
                foundeRows = chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + escapedUserID + "' and chatconversation_type='chat'");

                // Select runs before this lock is taken. Only the write of active_at is inside it.
                lock (chatColleaguesListControl.chatColleagueMasterList)
                {
                    if (foundeRows.Length > 0)
                    {
                        // Only the first matching row is updated, even if the filter matched
                        // several.
                        foundeRows[0]["active_at"] = strActiveAt;
                    }
                }
            }

            if (pconversationID != null && foundeRows != null && foundeRows.Length > 0)
            {
                foreach (var tabItem in tabchatscreen.ChatTabControl.Items)
                {
                    var chat = tabItem as TabItem;
                    if (chat != null)
                    {
                        var childChat = chat.Content as ChatScreen;
                        if (childChat != null && childChat.conversation.id == pconversationID)
                        {
                            // Columns are read by position (5, 2, 39, 3), so this call depends on
                            // the master table keeping its column order.
                            childChat.setPresenceImage(foundeRows[0].ItemArray[5].ToString(), foundeRows[0].ItemArray[2].ToString(), false, foundeRows[0].ItemArray[39].ToString(), foundeRows[0].ItemArray[3].ToString());
                            // Stops at the first tab showing this conversation.
                            break;
                        }
                    }
                }
            }
        }
        #endregion


        #region BrowseFileOptions

        /// <summary>
        /// Queues files for upload through a single UploadFiles window stored in up. The first
        /// call, while up is null, builds filepaths, creates the window and hooks its Closed event.
        /// Calls made while that window is open hand the paths to AddmoreFiles instead. For a
        /// versioned upload, the first path is replaced by a copy under the temp folder, and
        /// DeleteFiles removes that copy when the window closes. Every exception is logged and
        /// swallowed.
        /// </summary>
        public void setFileUploadQueue(String[] pFilePaths, bool pFromUploadMenu, string pstrUploadLocationName = null, string pstrUploadLocationID = null, string pstrScreenIndex = null,
            string pstrVersionNumber = "", string fileID = "", string fileName = "", bool isOfficeDocument = false)
        {
            try
            {
                //Filter Special Charaters.
                if (pstrUploadLocationName != null)
                {
                    pstrUploadLocationName =
                        Helper.GetSpecialCharactersFromString(
                            Uri.UnescapeDataString(Convert.ToString(pstrUploadLocationName)));
                }
                string strFolderName = string.Empty;
                string strFolderID = string.Empty;
                if (up == null)
                {
                    filepaths = new List<UploadFilesorFolderList>();

                    // Only pFilePaths[0] is copied, and the caller's array is changed to point at
                    // the copy. An empty array throws here, and the catch at the end logs it.
                    if (!string.IsNullOrEmpty(pstrVersionNumber))
                    {
                        string tempPath = Helper.GetTempPath() + "\\" + fileID;
                        if (!Directory.Exists(tempPath))
                        {
                            Directory.CreateDirectory(tempPath);
                        }

                        // The layout is <temp>\<fileID>\<yyyyMMddHHmmssfff>\<fileName>. The
                        // millisecond stamp gives separate calls for the same file their own
                        // folder.
                        string tempFolderPath = tempPath + "\\" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                        if (!Directory.Exists(tempFolderPath))
                        {
                            Directory.CreateDirectory(tempFolderPath);
                        }

                        File.Copy(pFilePaths[0], tempFolderPath + "\\" + fileName, true);
                        pFilePaths[0] = tempFolderPath + "\\" + fileName;
                    }
                }

                strFolderName = pstrUploadLocationName;
                strFolderID = pstrUploadLocationID;
                bool isFolder = false;
                if (up == null)
                {
                    foreach (string filepath in pFilePaths)
                    {
                        // Only existing directories return true. A missing or unreadable path
                        // returns false and is queued as a file.
                        if (!IsFileorDirectory(filepath))
                        {
                            UploadFilesorFolderList objuploadfilefolderlist = new UploadFilesorFolderList();
                            if (filepath != null)
                            {
                                objuploadfilefolderlist.Uploadsrcfilepath =
                                    Helper.GetSpecialCharactersFromString(
                                        Uri.UnescapeDataString(Convert.ToString(filepath)));
                            }
                            if (strFolderName != null)
                            {
                                objuploadfilefolderlist.DestiFoldername =
                                    Helper.GetSpecialCharactersFromString(
                                        Uri.UnescapeDataString(Convert.ToString(strFolderName)));
                            }
                            objuploadfilefolderlist.DestifolderId = strFolderID;
                            objuploadfilefolderlist.versionNumber = pstrVersionNumber;
                            objuploadfilefolderlist.uploadFileID = fileID;
                            objuploadfilefolderlist.isOfficeDocument = isOfficeDocument;
                            filepaths.Add(objuploadfilefolderlist);
                        }
                        else
                        {
                            isFolder = true;
                        }
                    }

                    // One message is shown however many folders were dropped. The window is still
                    // created, even if no files were queued.
                    if (isFolder)
                        System.Windows.MessageBox.Show("Folder Drag and Drop for Upload not Supported");
                    up = new UploadFiles(this, filepaths);
                    // up_Closed clears up and filepaths, which is what lets the next call create a
                    // new window.
                    up.Closed += up_Closed;

                    // Clicking the upload status bar reopens the window. This handler is not
                    // attached when launchFormOutlook is set.
                    if (!launchFormOutlook)
                    {
                        uploadfileStatusBar.MouseLeftButtonUp += gridStatusBar_MouseLeftButtonUp;
                    }
                }
                else
                {
                    // This branch skips the unescaping and the temp-copy step above. Those run
                    // only when no upload window is open yet.
                    up.AddmoreFiles(pFilePaths, strFolderName, strFolderID, pstrVersionNumber, fileID, fileName);
                }
                // Only screen index "2" shows the window, modally. Null or any other value leaves
                // it unshown by this call.
                if (pstrScreenIndex != null)
                {
                    if (pstrScreenIndex == "2")
                    {
                        up.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_bredcrumbarea.cs -  setFileUploadQueue()  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs when the upload window closes. It deletes temporary version copies and then clears
        /// the shared fields so the next setFileUploadQueue starts over.
        /// </summary>
        void up_Closed(object sender, EventArgs e)
        {
            try
            {
                DeleteFiles(filepaths);
                up = null;
                filepaths = null;
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("up_Closed" + ex.Message);
            }
        }
        /// <summary>
        /// Brings the existing non-modal upload window forward. Nothing happens once it has closed,
        /// because up_Closed sets up to null.
        /// </summary>
        void gridStatusBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (up != null)
                {
                    up.Show();
                    up.Focus();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("gridStatusBar_MouseLeftButtonUp" + ex.Message);
            }
        }

        /// <summary>
        /// For each versioned entry whose source file still exists, it takes the parent of the
        /// file's folder, which for the copies made in setFileUploadQueue is
        /// &lt;temp&gt;\&lt;fileID&gt;. That parent is deleted recursively only when its ToString()
        /// equals uploadFileID. Unversioned entries are never touched. Errors, including a null
        /// list, are logged and end the loop.
        /// </summary>
        private void DeleteFiles(List<UploadFilesorFolderList> filesPaths)
        {
            DirectoryInfo folderPath;
            try
            {
                foreach (UploadFilesorFolderList pathoffile in filesPaths)
                {
                    if (!string.IsNullOrEmpty(pathoffile.versionNumber) && File.Exists(pathoffile.Uploadsrcfilepath))
                    {

                        FileInfo absolutefilelocation = new FileInfo(pathoffile.Uploadsrcfilepath);
                        folderPath = absolutefilelocation.Directory.Parent;

                        if (folderPath.ToString() == pathoffile.uploadFileID)
                        {
                            folderPath.Delete(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DeleteFiles Officeplugin uploadfiles" + ex.Message);
            }
        }

        /// <summary>
        /// Returns true only for a path that exists and has the Directory attribute. Missing paths
        /// and access errors are logged and return false.
        /// </summary>
        public bool IsFileorDirectory(string Filepath)
        {
            try
            {
                FileAttributes attr = File.GetAttributes(Filepath);
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("IsFileorDirectory" + ex.Message);
            }
            return false;
        }
        #endregion



        /// <summary>
        /// Defaults to true when there is no sync component, so callers proceed when sync is not
        /// set up.
        /// </summary>
        public bool checkAllSyncCondition(Window windowObject)
        {
            bool allSyncCheck = true;
            if (mainFrameSync != null)
            {
                allSyncCheck = mainFrameSync.CheckAllSyncCondition(windowObject);
            }
            return allSyncCheck;
        }


        //This method will help to keep record of what all ports are used successfully when the socket connection failed to connect to 443 or 8080.OR whethe the socket was for mobile push.
        public void saveLastSuccessFullPort(int pCurrentSocketType)
        {
            // The work runs on a new thread so the caller is not blocked while the account
            // configuration is rewritten. Socket type 1 or 2 is stored as is, and any other value,
            // such as 5, is stored as 0.
            Thread persistenceThread = new Thread(() =>
            {
                //Reset the stored value of port for subsequent TryToConnect calls.

                int intPortType = 0;
                if (pCurrentSocketType == 2)
                {
                    intPortType = 2;
                }
                else if (pCurrentSocketType == 1)
                {
                    intPortType = 1;
                }
                else
                {
                    intPortType = 0;
                }

                // Re-adds the stored account with every field copied back unchanged, except the
                // cookie and session ID, which come from Constants, and the port type computed
                // above.
                AccountConfiguration objMainAppConfiguration = new AccountConfiguration(false);
                AccountDocument account = objMainAppConfiguration.GetDocumentDetails();
                if (account != null)
                {
                    objMainAppConfiguration.Add(account.pstrName, account.pstrURL, account.pstrUserID, account.pstrPassword, account.pstrDomain, account.pstrAuthenticationKey, account.pintRank, account.pblnStatus, account.pblnisAD, account.pblnIsInviteSetting, account.pblnemployeeInvitFlag,
                        account.pblnemployeeModeratorFlag, Constants.COOKIE, account.pblnisFenroDorite, account.puserPhoto, account.pUserName, account.pUserPrimaryID, Constants.SESSION_ID,
                        account.ppushURL, account.EmailID, account.userType, account.domain_email_name, account.domain_plan,
                        account.domainenable_sync, account.has_default_photo, account.userenable_sync, account.psecondaryPushUrl, intPortType,
                        account.ISPremiumAccount, account.pstrUsersDomainURLS, account.domain_setting_delete_chat,
                        account.domain_setting_delete_team, account.domain_enable_messages, account.domain_enable_poll, account.domain_enable_question,
                        account.enable_status_update, account.profile_label_singular, account.profile_label_plural,
                        account.msg_settings, account.huddle_enabled, account.storage_location, account.user_logged_into_box);
                }
                // CurrentSite is assigned from this background thread, even when no account was
                // found.
                CurrentSite = GetSite(account);
            });
            // The apartment state must be set before Start, because Thread throws if it is changed
            // after the thread has started.
            persistenceThread.SetApartmentState(ApartmentState.STA);
            persistenceThread.Start();
        }


        #region Timer functionality
        /// <summary>
        /// Picks the network polling interval. An explicit ptimerValue wins and clears the stored
        /// server interval, so that value is used once. Otherwise it picks a random value, from a
        /// source keyed by the user's primary ID, in a range chosen by recent activity. Next(a, b)
        /// excludes b, so Next(10, 30) yields 10 to 29. If parsing fails, 15 is returned.
        /// </summary>
        public int getNetworkTimerBasedOnLastMessageActivityTime(string ptimerValue = null)
        {
            int newtimer = 15;
            try
            {

                string loggedInUserID = Constants.LOGGED_IN_USER_ID;
                if (CurrentSite != null)
                {
                    loggedInUserID = CurrentSite.UserPrimaryID;
                }

                if (!string.IsNullOrEmpty(ptimerValue))
                {
                    newtimer = Int32.Parse(ptimerValue);
                    Constants.SERVER_ACTION_SOCKET_INTERVAL = string.Empty;
                }
                else
                {
                    var lastLoginRequestTime = Constants.LAST_LOGIN_REQUEST_TIME;
                    var loginDifference = new TimeSpan(DateTime.Now.Ticks - lastLoginRequestTime.Ticks);
                    // A recent login selects the shortest range, 10 to 29.
                    if (loginDifference.Minutes <= 5)
                    {
                        newtimer = RandomNumberProvider.GetThreadRandom(Int32.Parse(loggedInUserID)).Next(10, 30);
                        Helper.WriteToLogFile("Timer Selected based on Last Login Time < 15 Selected ");
                    }
                    else if (!string.IsNullOrEmpty(Constants.LAST_MESSAGE_RECEIVE_TIME))
                    {
                        // The stored receive time is divided by 1000 before conversion. For
                        // example, 5000 becomes 5.
                        DateTime lastActivityTime =
                            Helper.GetDateTime(long.Parse(Constants.LAST_MESSAGE_RECEIVE_TIME) / 1000);
                        var differenceInTime = new TimeSpan(DateTime.Now.Ticks - lastActivityTime.Ticks);
                        // A gap of at least one hour selects 120 to 299. With Hours 0, the Minutes
                        // value picks 10 to 29 (up to 5) or 30 to 119 (6 to 59). Any other result
                        // leaves the default 15.
                        if (differenceInTime.Hours >= 1)
                        {
                            newtimer = RandomNumberProvider.GetThreadRandom(Int32.Parse(loggedInUserID)).Next(120, 300);
                            Helper.WriteToLogFile("Timer Selected based on Last Activity > 60 min");
                        }
                        if (differenceInTime.Hours == 0)
                        {
                            if (differenceInTime.Minutes <= 5)
                            {
                                newtimer = RandomNumberProvider.GetThreadRandom(Int32.Parse(loggedInUserID)).Next(10, 30);
                                Helper.WriteToLogFile("Timer Selected based on Last Activity < 5 min");
                            }
                            else if (differenceInTime.Minutes > 5 && differenceInTime.Minutes < 60)
                            {
                                newtimer = RandomNumberProvider.GetThreadRandom(Int32.Parse(loggedInUserID)).Next(30, 120);
                                Helper.WriteToLogFile("Timer Selected based on Last Activity >5 min and < 60 min");
                            }
                        }
                    }
                    else
                    {
                        // With no recorded message time, the short range 10 to 29 is used.
                        newtimer = RandomNumberProvider.GetThreadRandom(Int32.Parse(loggedInUserID)).Next(10, 30);
                        Helper.WriteToLogFile("Timer Selected based on Last Activity == unknown");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("getNetworkTimerBasedOnLastMessageActivityTime Ex_::" + ex.Message);
            }
            // Every call logs the chosen value together with the current retryConnectionTimer.
            Helper.WriteToLogFile("=====================Newtimer value::" + newtimer + "::" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "::" + retryConnectionTimer + "================");
            return newtimer;
        }
        #endregion


        #region Network detection
        /// <summary>
        // Report what we think the network status is.  Cannot always be trusted.
        /// </summary>
        /// <returns>True if the network is available else return false</returns>
        public static bool ReportAvailability()
        {
            // Copies NetworkStatus.IsAvailable at the moment of the call.
            bool networkAvailableStatus = false;

            if (NetworkStatus.IsAvailable)
            {
                networkAvailableStatus = true;
            }
            else
            {
                networkAvailableStatus = false;
            }
            return networkAvailableStatus;
        }

        /// <summary>
        /// Handle network availability changed events.
        /// </summary>
        /// <param name="sender">arguments that NetworkStatus send on networkstate changed.</param>
        /// <param name="e">On network state changed</param>
        public void DoAvailabilityChanged(object sender, NetworkStatusChangedArgs e)
        {
            try
            {
                // The status is re-read here rather than taken from e, and the field is set before
                // any UI work is queued.
                isNetworkAvailable = ReportAvailability();
                Helper.WriteToLogFile("MainFrame---NetworkAvailabilityChanged:: " + isNetworkAvailable);
                if (isNetworkAvailable)
                {
                    Helper.WriteToLogFile("MainFrame---DoAvailabilityChanged inside Network Available");
                    // BeginInvoke queues the UI work and returns at once, so the network event
                    // thread never waits on the UI.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Helper.WriteToLogFile("MainFrame---DoAvailabilityChanged inside Network Available UpdateDelegate");
                        if (Constants.loggedInState == 1)
                        {
                            try
                            {
                                //Calling recover application so that all the requested updates are notified.
                                //Even though the requested data might not be notified due to offline. on connectivity those
                                //requests wont be initiated, resulting in not getting any notifications.
                                Hyperlink_Click(null, null);
                                Helper.WriteToLogFile("MainFrame---NetworkAvailabilityChanged setting isNetworkAvailable = true");
                                // The flag is set again on the UI thread before the child controls
                                // are told the network is back.
                                isNetworkAvailable = true;
                                SetNetworkavailbality(isNetworkAvailable);
                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile(ex.Message, true);
                            }
                        }
                    }));
                }
                else
                {
                    Helper.WriteToLogFile("MainFrame---DoAvailabilityChanged inside Network Not Available");
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Helper.WriteToLogFile("MainFrame---DoAvailabilityChanged inside Network Not Available UpdateDelegate");
                        try
                        {
                            //setting icons
                            Helper.WriteToLogFile("setting setOfflineLogo---DoAvailabilityChanged()(): ");
                            // The offline logo is shown whatever the login state, but the
                            // unavailable grid is shown only when logged in.
                            setOfflineLogo();
                            if (Constants.loggedInState == 1)
                            {
                                Helper.WriteToLogFile("-------DoAvailabilityChanged Network not available  calling showNetworkUnavailableGrid setting isNetworkAvailable = false");
                                isNetworkAvailable = false;
                                showNetworkUnavailableGrid(isNetworkAvailable);
                            }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile(ex.Message, true);
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, true);
            }
        }

        /// <summary>
        /// Updating UI logo for network connectivity and start long polling.
        /// </summary>
        /// <param name="isNetworkAvailable">the flag</param>
        public void SetNetworkavailbality(bool isNetworkAvailable)
        {
            try
            {
                if (tabchatscreen != null)
                {
                    tabchatscreen.NetworkChange_NetworkAvailabilityChanged(isNetworkAvailable);
                }
                if (chatColleaguesListControl != null)
                {
                    chatColleaguesListControl.NetworkChange_NetworkAvailabilityChanged(isNetworkAvailable);
                }
                if (isNetworkAvailable)
                {
                    SilentRefreshChatInbox();
                }
                if (NotificationControl != null)
                {
                    NotificationControl.NetworkChange_NetworkAvailabilityChanged(isNetworkAvailable);
                }
                if (fileSyncControl != null)
                {
                    fileSyncControl.NetworkChange_NetworkAvailabilityChanged(isNetworkAvailable);
                }
                RefreshFenroDorSyncIcons(isNetworkAvailable);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SetNetworkavailbality Exception -  " + ex.Message);
            }
        }


        /// <summary>
        /// To Show GridUI for network unavailable state based on RetryConnectionTimer
        /// </summary>
        public void setGridNetworkUnavailableVisibilityBasedOnRetryTimer()
        {
            // The banner shows when retryConnectionTimer is at least 3 or a chat tab screen
            // exists. With retry 2 and no chat tab screen, it is collapsed. With retry 3, it is
            // shown.
            if (retryConnectionTimer >= 3 || tabchatscreen != null)
            {
                if (gridNetworkUnavailable.Visibility == Visibility.Collapsed)
                {
                    Helper.WriteToLogFile("-------setGridNetworkUnavailableVisibilityBasedOnRetryTimer gridNetworkUnavailable Visible----------");
                    gridNetworkUnavailable.Visibility = Visibility.Visible;
                }
                if (tabchatscreen != null)
                {
                    if (tabchatscreen.gridNetworkUnavailable.Visibility == Visibility.Collapsed)
                    {
                        tabchatscreen.gridNetworkUnavailable.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                gridNetworkUnavailable.Visibility = Visibility.Collapsed;
                if (tabchatscreen != null)
                {
                    tabchatscreen.gridNetworkUnavailable.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// To Update Retry timer value and Start NetworkUnavilableTimer based on Retry timervalue.
        /// </summary>
        public void setAndStartNetworkUnAvailableTimer()
        {
            // The banner visibility is set before the timer starts, so the UI reflects the current
            // retry count right away.
            Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from setAndStartNetworkUnAvailableTimer");
            setGridNetworkUnavailableVisibilityBasedOnRetryTimer();
            startNetworkUnavailabilityTimer();
        }
        #endregion


        /// <summary>
        /// Passes the request to the push socket, which decides from its own state. It does nothing
        /// when there is no push socket.
        /// </summary>
        public void setAndStartNetworkUnAvailableTimerBasedOnSocketState()
        {
            if (mainFrame_Push_Socket != null)
            {
                mainFrame_Push_Socket.setAndStartNetworkUnAvailableTimerBasedOnSocketState();
            }
        }

    }
}
