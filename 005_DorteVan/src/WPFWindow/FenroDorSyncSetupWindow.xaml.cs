/*
 * Lets a signed-in user choose which remote folders to sync and where the local sync folder lives,
 * then applies that choice. Window_Loaded sends the folder-list request on a pool thread. A
 * 5-second DispatcherTimer resends the request while no reply has arrived and the user is logged
 * in. The reply handler converts the JSON into a DataSet and builds the tree from it. The proceed
 * button runs DoSelectiveSyncProceesing on the UI thread, which compares the tree's rows with
 * FileUtilities.FenrodorSyncedFolderList, asks for delete and clean-or-merge confirmation, and
 * then hands off to StartUpdate on a pool thread. StartUpdate edits the synced folder list and
 * MainFrame state, sends add and remove messages through SocketEngine, and queues the closing UI
 * work on the dispatcher, where first-time setup goes on in doOpenFenroDorSyncfolderActivity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using SeldaTra;
using Newtonsoft.Json;
using System.Windows.Threading;
using System.Xml;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Data.SQLite;
using System.Web;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using System.Windows.Markup;
using Newtonsoft.Json.Linq;
namespace DorteVan.WPFWindow
{   
    public partial class FenroDorSyncSetupWindow : System.Windows.Window
    {
        public MainFrame MainFrameControl { get; set; }
        public ResourceBundle ResBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Keys of synced folders (remote paths such as "/Team") that are no longer among the
        /// tree's rows. DoSelectiveSyncProceesing may replace it with the classified copy below.
        /// StartUpdate reads only its keys and removes each of them from the synced list.
        /// </summary>
        private Dictionary<string , string> tempFenrodorSyncFolderList = new Dictionary<string, string>();
        /// <summary>
        /// Classification buffer. Each key to be removed maps to "ChildFolderSelected",
        /// "RootFolderSelected" or an empty string. Only the empty-valued keys are listed in the
        /// delete prompt.
        /// </summary>
        private Dictionary<string, string> tempFenrodorSyncFolderList1 = new Dictionary<string, string>();
        public bool  SelectiveSyncSelected = false;
        //repeat validation of server resource for latest status
        public System.Windows.Threading.DispatcherTimer GetFolderSyncTimer = null;
        /// <summary>
        /// Folder list parsed from the server reply. Every row of its "children" table must have a
        /// non-empty path and id before the tree is built.
        /// </summary>
        private DataSet ldsListData;
        /// <summary>
        /// Set when a marked row is not yet a synced folder, meaning the proceed adds at least one
        /// folder.
        /// </summary>
        private bool showModificationPopupOnChange = false;
        /// <summary>
        /// Set when at least one synced folder is no longer in the tree's rows, meaning the proceed
        /// removes something. It is cleared again after the delete prompt is shown.
        /// </summary>
        private bool showConfirmationPopupOnChange = false;
        /// <summary>
        /// Snapshot of the tree's table taken when the user proceeds. StartUpdate later reads it on
        /// a pool thread, so DoSelectiveSyncProceesing must fill it first.
        /// </summary>
        private DataTable selectedList;
        /// <summary>
        /// Answer to the delete-confirmation prompt, passed on to StartUpdate. It is reset to true
        /// at the start of every proceed, so it is false only after the user declines.
        /// </summary>
        public bool onSuccessConfirmation = true;

        public FenroDorSyncSetupWindow(MainFrame mainFrameControl)
        {
            // The busy cursor stays until a valid folder list arrives and
            // OnGetFolderSyncListSetupResponse sets it back to Arrow.
            this.Cursor = Cursors.AppStarting;
            this.InitializeComponent();
            RefreshResourceBundleUi();
            this.MainFrameControl = mainFrameControl;
            // The timer is only built and wired here. SendRequest starts it after each request and
            // the reply handler stops it, so it works as a 5-second resend while a reply is
            // pending.
            GetFolderSyncTimer = new System.Windows.Threading.DispatcherTimer();
            GetFolderSyncTimer.Interval = TimeSpan.FromMilliseconds(5000);
            GetFolderSyncTimer.Tick += new EventHandler(GetFolderSyncTimer_Tick);

           
        }

        private void GetFolderSyncTimer_Tick(Object sender, EventArgs e)
        {
            /*
             * After every 5sec,checks whether user is logged in or not
             * If logged in, stop timer,and then Start Download of 
             * Latest Folder list and perform all operations
             */
            try
            {
                // Logged on every tick, including ticks where nothing else happens because the
                // user is not logged in.
                Helper.WriteToLogFile("Inside GetFolderSyncTimer_Tick ----", LoggingLevel.Informational, null, false);
                // A resend happens only when logged in. Otherwise the timer keeps running and
                // checks again every 5 seconds.
                if (Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
                {
                    // Stopping first keeps more ticks from stacking up requests while the new one
                    // is in flight. SendRequest starts the timer again after sending.
                    GetFolderSyncTimer.Stop();
                    GetFolderSyncTimer.IsEnabled = false;
                    // Marks sync setup as in progress in the main frame, the same way
                    // Window_Loaded does before its first request.
                    MainFrameControl.isDisableSyncCheckBoxSelected = true;
                    DoWorkDelegate workDelegate = new DoWorkDelegate(SendRequest);
                    // BeginInvoke on the delegate runs SendRequest on a thread-pool thread, so the
                    // network call does not block the dispatcher.
                    workDelegate.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetNotificationTimer_Tick " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Called from the constructor right after InitializeComponent, because the button must
        /// exist before its background brush is set from the resource bundle colour.
        /// </summary>
        public void RefreshResourceBundleUi()
        {
            // Set button last clicked color at the time of start
            btnOpenFenroDorSyncFolderAdvance.Background = new System.Windows.Media.SolidColorBrush(Helper.returnBrushColor(ResBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));

            // Reports this window's type name as the screen name for usage logging.
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);

        }

        // onClose event fn
        private void Window_Closed(object sender, EventArgs e)
        {
            // The sync-limit handler is added each time a folder-list reply is handled, so it is
            // removed here to keep its message from appearing after the window is gone.
            unSubscribeForSyncLimitExceededEvent();
            // Clears the main frame's launch flag, so the next time the window opens, the delete
            // prompt in DoSelectiveSyncProceesing is not skipped because of a stale value.
            MainFrameControl.isSelectiveSyncLaunchFromSyncSetupWindow = false;
            // if syncsetupwindow is closed,we need to stop the timer for getFolderList
            if (GetFolderSyncTimer != null)
            {
                // Detaching the tick handler and disabling the timer stops any further folder-list
                // requests once the window has closed.
                GetFolderSyncTimer.Tick -= new EventHandler(GetFolderSyncTimer_Tick);
                GetFolderSyncTimer.IsEnabled = false;
            }   
        }



        // onMouseEnter event for foreground color
        private void btnOpenFenroDorSyncFolderAdvance_MouseEnter(object sender, MouseEventArgs e)
        {
            // Black text while hovered. MouseLeave restores white.
            btnOpenFenroDorSyncFolderAdvance.Foreground = System.Windows.Media.Brushes.Black;
        }
        //OnMouseLeave event for foreground color
        private void btnOpenFenroDorSyncFolderAdvance_MouseLeave(object sender, MouseEventArgs e)
        {
            btnOpenFenroDorSyncFolderAdvance.Foreground = System.Windows.Media.Brushes.White;
        }

      
        // Perform Commands on Window Loaded
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Marks sync setup as in progress in the main frame. UpdateUI clears this flag only on
            // the success path.
            MainFrameControl.isDisableSyncCheckBoxSelected = true;

            DoWorkDelegate workDelegate = new DoWorkDelegate(SendRequest);

            // SendRequest runs on a pool thread. The result comes back later through
            // OnGetFolderSyncListSetupResponse, not through this call.
            workDelegate.BeginInvoke(null, null);
            
        }

        /// <summary>
        /// Row count of the tree's current table, refreshed on every check and uncheck.
        /// </summary>
        public int Foldercounter { get; set; }

       /*
        * Fetch List of sync folders Server
        * Create Treeview list of Sync Folders 
        */
        private void SendRequest()
        {
            try
            {  
                // A new connector is made for each request, against the current site's URL. The
                // reply handler detaches itself from that connector when the reply comes.
                FenroDorJsonConnector fenroDorJsonConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                fenroDorJsonConnector.GetFolderSyncListSetupResponseEvent += new FenroDorJsonConnector.NotifyGetFolderSyncListSetupResponseEvent(OnGetFolderSyncListSetupResponse);
                // The reply is delivered only through the event subscribed above, so the
                // subscription must be in place before this call.
                fenroDorJsonConnector.GetFolderSyncList("setupwindow");
                // Started after the request. If no reply stops it within 5 seconds, the tick
                // handler sends the request again.
                GetFolderSyncTimer.Start();
            }
            catch (Exception ex)
            {
                // SendRequest runs on a pool thread, so the message and Close are queued on the
                // window's dispatcher. The window closes because it has no list to show.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    String message = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                    ConnectorHelper.ShowMessage(message, "FenroDor for Windows", "OK", "Error", this, "", false, false);
                    Close();
                                                    
                }));
            }
        }
                   
        // Check nullity and length of attributes
        public  bool IsPathAndFolderIdValid(DataRow row)
        {
            // ToString on a DBNull value gives an empty string, so a missing value fails the
            // length test just like an empty one. A missing column makes the indexer throw
            // instead.
            string remotePath = row["path"].ToString();//remote path 
            string folderId = row["id"].ToString();//folder id

            if (remotePath.Length == 0 || folderId.Length == 0)
            {
                Helper.WriteToLogFile("Invalid Folder Data - Remote Path = " + remotePath + " Folder Id is = " + folderId, LoggingLevel.Error, null, false);
                return false;
            }
            return true;
        }
        /*
         * Validation of Server Response after requesting for folder sync list setup
         * server response check - response,server error
         *  
         */
        public void OnGetFolderSyncListSetupResponse(object sender)
        {
            // The connector calls back off the UI thread, so all handling is queued on the main
            // frame's dispatcher at Background priority.
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {  
                    // The handler is added on every reply, including replies to resends made by
                    // the timer.
                    subscribeForSyncLimitExceededEvent();
                    // Stops the resend timer so that no further request goes out once any reply,
                    // good or bad, has arrived.
                    GetFolderSyncTimer.Stop();
                    SoldaFen req = (SoldaFen)sender;
                    // The sender is cast to SoldaFen, and any other sender type throws into the
                    // catch below. The handler is then detached from that request's connector.
                    req.mobjConnector.GetFolderSyncListSetupResponseEvent -= new FenroDorJsonConnector.NotifyGetFolderSyncListSetupResponseEvent(OnGetFolderSyncListSetupResponse);
                    string strResponse = req.requestData.strResponse;
                    // A reply is usable only when it is non-empty, is not the text ERROR in any
                    // letter case, and carries an empty server-error string.
                    if (strResponse != string.Empty && strResponse != null && strResponse.ToUpper() != "ERROR" && req.requestData.strServerError == string.Empty)
                    {
                        ldsListData = new DataSet();
                        // The JSON is wrapped under a "root" element and converted to XML so that
                        // DataSet.ReadXml can infer tables from repeated elements. The code then
                        // reads the table named "children".
                        XmlDocument xmlDoc = JsonConvert.DeserializeXmlNode(strResponse, "root");
                        ldsListData.ReadXml(FenroDorJsonConnector.GetXmlString(xmlDoc));
                        bool flag = true;
                        // If the reply has no "children" table, Tables returns null and the loop
                        // throws into the catch, which only logs. Otherwise one row with an empty
                        // path or id rejects the whole list, and the loop stops at the first such
                        // row.
                        foreach (DataRow dr in ldsListData.Tables["children"].Rows)
                        {
                            if (!IsPathAndFolderIdValid(dr))
                            {
                                flag = false;
                                break;
                            }
                        }
                        if (!flag)
                        {
                            string message = string.Format("There was an error in fetching the Folder list. Please try again.");
                            ConnectorHelper.ShowMessage(message, "FenroDor for Windows", "OK", "Error", this, "", false, false);
                            Close();
                            // Returning here closes the window without building the tree.
                            return;
                        }
                        // Restores the normal cursor set to AppStarting in the constructor, now
                        // that the list is valid.
                        this.Cursor = Cursors.Arrow;
                        //Create Folder tree view nested structure of folders and folders
                        CreateTree(ldsListData);

                    }
                    else
                    {
                        String message = "We were unable to reach the server or it did not properly respond.\n\n Kindly verify the following and try again:\n1. Your Domain URL is correct (e.g. https://demo.example) \n2. You are connected to the Internet \n3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n4. Server may be temporarily down. Please re-try in a few minutes.";
                        ConnectorHelper.ShowMessage(message, "FenroDor for Windows", "OK", "Error", this, "", false, false);
                        // Server failures and empty replies show the same connection message as a
                        // failed request, then close the window.
                        Close();
                    }
                    // Releases the request's data after the reply has been handled.
                    req.nullifySoldaFenDataObject(req);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("OnGetFolderSyncListSetupResponse Ex_:: " + ex.Message, LoggingLevel.Error, null, true);
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }


        //Create Folder tree view
        private void CreateTree(DataSet ldsListData)
        {
            try
            {
                // SetTree builds the item models from the DataSet on the current thread. Only the
                // ItemsSource assignment is queued on the dispatcher.
                List<TreeViewModel> treeview = TreeViewModel.SetTree(ldsListData);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    treeView.ItemsSource = treeview;                 

                }));
                

               
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateTree ==" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        // onLoad flowchart dropdown of default sync folder and option to select other folder
        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            List<string> list = new List<string>();
            list.Add(Constants.FENRODORSYNCFOLDERPATH);
            list.Add("Other");
            // The sender is used rather than a named control, so this handler fills whichever
            // combo box raises Loaded. Index 0 selects the current sync folder path.
            ComboBox cbx = (sender as ComboBox);
            if (cbx != null)
            {
                cbx.ItemsSource = list;
                cbx.SelectedIndex = 0;
            }
        }

        // function to set selected flowchart option of default sync folder or other folder
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // define sync folder
            ComboBox cbx = (sender as ComboBox);
            if (cbx != null)
            {

                // Choosing the path item does nothing. Only "Other" opens a folder picker.
                // Resetting ItemsSource below raises this event again with the path item, which
                // falls through without action.
                String selectedVal = cbx.SelectedItem as String;
                if (selectedVal == "Other")
                {
                    System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                    dialog.Description = "Choose a new place to put your FenroDorSync folder. A folder named 'FenroDorSync' will be created in the folder you select.";
                    dialog.SelectedPath = Constants.FENRODORSYNCFOLDERPATH;
                    // The DialogResult is compared as text. Any result other than OK leaves every
                    // setting unchanged, and the box keeps showing Other.
                    String strResult = dialog.ShowDialog().ToString();
                    if (strResult.Equals("OK"))
                    {
                        String tempSyncFolderPath = dialog.SelectedPath;
                        // The old sync data and the database are cleared only when the resulting
                        // sync folder path differs from the current one.
                        String previousSyncFolderPath = Constants.FENRODORSYNCFOLDERPATH;
                        // The picked folder becomes the parent. For example, picking "D:\Work"
                        // sets the sync folder to "D:\Work\FenroDorSync\" and USERFOLDERPATH to
                        // "D:\Work".
                        Constants.FENRODORSYNCFOLDERPATH = tempSyncFolderPath + "\\FenroDorSync\\";
                        if (Constants.FENRODORSYNCFOLDERPATH != previousSyncFolderPath)
                        {

                            // Sync data is cleared outside the lock. Only the database clear runs
                            // under MainWindow._DBLock, so it does not overlap other code that
                            // takes the same lock.
                            Helper.FenroDorSyncData_Clear();
                            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire ComboBox_SelectionChanged _DBLock", LoggingLevel.Informational);
                            lock (MainWindow._DBLock)
                            {
                                try
                                {
                                    Helper.WriteToLogFileForLock("Lock  ComboBox_SelectionChanged _DBLock", LoggingLevel.Informational);
                                    // A failure here is logged and swallowed, so the new path is
                                    // still stored and saved below.
                                    DatabaseManager.ClearDataBase();
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("ComboBox_SelectionChanged ex=Lock" + ex.Message, LoggingLevel.Error, null, true);
                                }
                                finally
                                {
                                    Helper.WriteToLogFileForLock("Released Lock ComboBox_SelectionChanged _DBLock", LoggingLevel.Informational);
                                }
                            }
                        }
                        Constants.USERFOLDERPATH = tempSyncFolderPath;
                        List<String> list = new List<string>();
                        list.Add(Constants.FENRODORSYNCFOLDERPATH);
                        list.Add("Other");
                        // The list is rebuilt so its first item shows the new path, and index 0
                        // selects that item.
                        cbx.ItemsSource = list;
                        cbx.SelectedIndex = 0;
                        DocUserConfig.document.syncDonwloadFolder = Constants.USERFOLDERPATH;
                        // Stores the parent folder in the user document config so the choice is
                        // saved to disk.
                        DocUserConfig.SaveUserDocumentConfig();
                        // Each synced folder entry is an ArrayList. Element 2 of every entry is
                        // set to "0" after a folder change, editing the lists in place through the
                        // dictionary's values.
                        var SyncedFolderList = FileUtilities.FenrodorSyncedFolderList.Keys.Select(strKey => FileUtilities.FenrodorSyncedFolderList[strKey]);
                        foreach (ArrayList lst in SyncedFolderList)
                        {
                           lst[2] = "0";
                        }  
                    }    
                }
            }
            
        }

        // onClick in treview selection change
        // check all child as  and accordingly filter data
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {  
                // The count is recomputed from the tree's table on every change rather than
                // stepped up or down, so checks and unchecks cannot drift apart.
                DataTable selectedList = TreeViewModel.GetTree();
                if (selectedList != null && selectedList.Rows != null)
                {
                    Foldercounter = selectedList.Rows.Count;               
                }
                // Marking the event handled stops it from routing further up, so parent tree items
                // do not also receive it.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("checkBox_Checked ex=" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        // onClick in treview selection change
        // check accordingly filter data
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
               
                DataTable selectedList = TreeViewModel.GetTree();
                if (selectedList != null && selectedList.Rows != null)
                {
                    Foldercounter = selectedList.Rows.Count;
                }
                e.Handled = true;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("checkBox_Unchecked ex=" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        // Onclick event function for btnOpenFenroDorSyncFolderAdvance
        private void btnOpenFenroDorSyncFolderAdvance_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when the user is not logged in or when checkAllSyncCondition rejects
            // the state. No message is shown here for the logged-out case.
            if (Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
            {
                bool boolResult = MainFrameControl.checkAllSyncCondition(this);
                if (boolResult)
                {
                    // Check last sync history and clear data if required
                    MainFrameControl.CheckAndClearPreviousSyncHistoryIfAny();
                    // The tree is hidden and progress shown before the synchronous work, which may
                    // open modal dialogs. On cancel, that work puts the tree back itself.
                    gridTreeview.Visibility = System.Windows.Visibility.Collapsed;
                    ProgressBar.Visibility = System.Windows.Visibility.Visible;
                    btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Collapsed;
                    // Runs on the UI thread and hands the slow part to StartUpdate on a pool
                    // thread.
                    DoSelectiveSyncProceesing();
                }
            }
        }


        /// <summary>
        /// Works out which folders are added and which are removed, asks the user to confirm, and
        /// starts StartUpdate. Synced keys that are not in the tree's table are removals. Marked
        /// rows that are not yet synced are additions, and those already present in the local
        /// folder go into MainFrame.syncedDirList for the clean-or-merge prompt.
        /// </summary>
        private void DoSelectiveSyncProceesing()
        {
            try
            {
                Boolean boolResult = true;
                tempFenrodorSyncFolderList = new Dictionary<String, String>();
                tempFenrodorSyncFolderList1 = new Dictionary<String, String>();
                selectedList = TreeViewModel.GetTree();
                showModificationPopupOnChange = false;
                showConfirmationPopupOnChange = false;
                bool isRootFolderSelected = false;
                this.onSuccessConfirmation = true;
                // An empty table, or one holding only "/", sets the root flag that is passed to
                // StartUpdate.
                if ((selectedList.Rows.Count == 1 && selectedList.Rows[0]["path"].ToString() == "/") || selectedList.Rows.Count == 0)
                {
                    isRootFolderSelected = true;
                }
               
                // Starts by assuming every synced folder is dropped. Each table row removed in the
                // loop below survives, leaving only the folders to remove.
                foreach (String strKey in FileUtilities.FenrodorSyncedFolderList.Keys)
                {
                    tempFenrodorSyncFolderList.Add(strKey.ToString(), string.Empty);
                }
                foreach (DataRow dr in selectedList.Rows)
                {
                    string strIsSelected = string.Empty, strItemPath = string.Empty;
                    strItemPath = dr["path"].ToString();//remote path 
                    strItemPath = Helper.GetSpecialCharactersFromString(strItemPath);
                    // Paths pass through GetSpecialCharactersFromString, lose all leading slashes,
                    // and are compared as "/" plus the rest. For example, "//Team" and "/Team"
                    // both compare as "/Team".
                    strItemPath = strItemPath.TrimStart('/');
                    // Without a children_Id column, no row counts as newly marked, although the
                    // rows still keep their synced folders.
                    if (selectedList.Columns.Contains("children_Id"))
                    {
                        strIsSelected = dr["children_Id"].ToString();
                    }
                    // A marked row that is not yet synced is a new folder. When
                    // checkFolderPresentInFenroDorSync reports it already exists locally, it is
                    // recorded so the clean-or-merge prompt can list it.
                    if (strIsSelected != string.Empty && !FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + strItemPath))
                    {
                        showModificationPopupOnChange = true;
                        Boolean isFenroDorSyncFolder = MainFrameControl.checkFolderPresentInFenroDorSync("/" + strItemPath);
                        if (isFenroDorSyncFolder)
                        {
                            // The shared list is created on first use and set back to null after
                            // the prompt, so each proceed starts empty.
                            if (MainFrame.syncedDirList == null)
                            {
                                MainFrame.syncedDirList = new List<string>();
                            }
                            MainFrame.syncedDirList.Add("/" + strItemPath);
                        }
                        
                    }
                    if (tempFenrodorSyncFolderList.Keys.Count != 0)
                    {
                        // Removing a key that is not present leaves the dictionary unchanged, so
                        // rows that were never synced need no separate check.
                        tempFenrodorSyncFolderList.Remove("/" + strItemPath);
                    }
                }


                // Example: synced "/A", "/B/C" and "/D" with table rows "/A/X" and "/B". "/A" has
                // a row below it and becomes ChildFolderSelected. "/B/C" has "/B" above it and
                // becomes RootFolderSelected. "/D" gets an empty value and is listed for deletion.
                if (tempFenrodorSyncFolderList.Keys.Count > 0)
                {
                    showConfirmationPopupOnChange = true;
                    bool isChildFolderSelected = false;
                    foreach (String strKey in tempFenrodorSyncFolderList.Keys)
                    {
                        // The child test runs first, so a folder that has both a selected child
                        // and a selected parent is recorded as ChildFolderSelected.
                        isChildFolderSelected = checkChildFolderSelected(strKey, selectedList);
                        if (!isChildFolderSelected)
                        {
                            isChildFolderSelected = checkRootLevelFolderSelected(strKey, selectedList);
                            if (isChildFolderSelected)
                            {
                                tempFenrodorSyncFolderList1.Add(strKey, "RootFolderSelected");
                            }
                            else
                            {
                                tempFenrodorSyncFolderList1.Add(strKey, string.Empty);
                            }

                        }
                        else
                        {
                            tempFenrodorSyncFolderList1.Add(strKey, "ChildFolderSelected");
                        }
                    }

                }
                // When the window was launched from the setup window, no prompt is shown and
                // removal goes ahead. The unclassified dictionary is then kept, but it has the
                // same keys.
                if (!MainFrameControl.isSelectiveSyncLaunchFromSyncSetupWindow)
                {
                    if (showConfirmationPopupOnChange)
                    {
                        // From here on the field holds the classified values. StartUpdate reads
                        // only its keys.
                        tempFenrodorSyncFolderList = tempFenrodorSyncFolderList1;
                       //createDeleteFolderList
                        string msg = createDeletedSyncFolderList(tempFenrodorSyncFolderList);

                        // An empty message means every removed folder still has a related row
                        // above or below it, so the delete prompt is skipped and the removal is
                        // confirmed.
                        if (msg != string.Empty)
                        {
                          SyncDeleteFolderMessageWindow cw = new SyncDeleteFolderMessageWindow();
                          // The prompt is owned by the main application window, not by this
                          // window.
                          cw.Owner =  MainFrameControl.mainApplicationWindowObject;
                          cw.tblkfolderList.Text = msg;
                          cw.ShowDialog();
                          showConfirmationPopupOnChange = false;

                          // The user's answer decides whether StartUpdate runs at all. A decline
                          // restores the tree in the branch further down.
                          if (cw.confirmDeleteFiles)
                          {
                              this.onSuccessConfirmation = true;
                          }
                          else
                          {                          
                              this.onSuccessConfirmation = false;
                          }
                       }
                     else
                       {
                          this.onSuccessConfirmation = true;
                       }
                    }
                    else if (showModificationPopupOnChange)
                    {
                        showConfirmationPopupOnChange = false;
                        this.onSuccessConfirmation = true;
                    }
                }
                else
                {
                    this.onSuccessConfirmation = true;
                }


                if (this.onSuccessConfirmation)
                {
                    // The clean-or-merge prompt appears only when sync is already configured and
                    // some newly marked folder was found in the local sync folder.
                    if (MainFrame.isFenroDorSyncConfigured && MainFrame.syncedDirList != null && MainFrame.syncedDirList.Count > 0)
                    {
                        StringBuilder sbFiles = new StringBuilder();
                        int counter = 1;
                        foreach (string str in MainFrame.syncedDirList)
                        {
                            // Each line is numbered, with the leading '/' removed. For example,
                            // "/Team/Docs" first in the list gives "1. Team/Docs".
                            sbFiles.Append(counter).Append(".").Append(" ").Append(str.TrimStart('/')).Append("\n");
                            counter++;
                        }

                        SyncCleanMegeConfirmationWindow cmw = new SyncCleanMegeConfirmationWindow();
                        cmw.tblkfolderList.Text = sbFiles.ToString();
                        cmw.Owner = this;
                        cmw.ShowDialog();
                        switch (cmw.syncOptionSelected)
                        {
                            // Cancel puts the tree and button back and stops here. The shared list
                            // is dropped so it cannot reach a later run.
                            case -1://Cancel Window
                                gridTreeview.Visibility = System.Windows.Visibility.Visible;
                                ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                                btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
                                boolResult = false;
                                MainFrame.syncedDirList = null;
                                boolResult = false;
                                break;
                            case 0: // Clean Sync Start
                                int syncdfolderslistcount = MainFrame.syncedDirList.Count();
                                if (syncdfolderslistcount != 0)
                                {
                                    foreach (string str in MainFrame.syncedDirList)
                                    {
                                        String strFolderPath = Constants.USERFOLDERPATH;
                                        strFolderPath = strFolderPath.TrimEnd('\\');
                                        strFolderPath = strFolderPath + "\\FenroDorSync";
                                        // Remote paths map under USERFOLDERPATH\FenroDorSync. For
                                        // example, "C:\Data\" with "/Team/Docs" gives
                                        // "C:\Data\FenroDorSync\Team\Docs".
                                        String folderString = strFolderPath + "\\" + str.TrimStart('/').Replace('/', '\\');
                                        // Each listed folder is moved to the recycle bin, not
                                        // deleted outright.
                                        Helper.MoveToRecycleBin(folderString);  
                                    }
                                }
                                boolResult = true;
                                break;
                            case 1: // Merge Sync Start
                                // Merge keeps the local files and proceeds.
                                boolResult = true;
                                break;
                            // Any other value leaves boolResult at its initial true, so the update
                            // still runs.
                            default:// Do Nothing
                                break;
                        }
                        // The list is cleared after every answer. StartUpdate also sets it to null
                        // when it starts.
                        MainFrame.syncedDirList = null;
                    }
                }
                else
                {
                    // The user declined the delete prompt, so nothing changes and the selection
                    // screen comes back.
                    gridTreeview.Visibility = System.Windows.Visibility.Visible;
                    ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
                    boolResult = false;
                    MainFrame.syncedDirList = null;
                }

                if (boolResult)
                {
                    gridTreeview.Visibility = System.Windows.Visibility.Collapsed;
                    ProgressBar.Visibility = System.Windows.Visibility.Visible;
                    btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Collapsed;
                    DoWorkTwoArgDelegate workDelegate = new DoWorkTwoArgDelegate(this.StartUpdate);
                    // StartUpdate runs on a pool thread and reads selectedList and
                    // tempFenrodorSyncFolderList, which were filled above.
                    workDelegate.BeginInvoke(this.onSuccessConfirmation, isRootFolderSelected, null, null);
                }
           }
            catch (Exception ex)
            {
                // Exceptions are logged only. The UI is not restored here, so the progress view
                // stays visible after a failure.
                Helper.WriteToLogFile("btnOk_Click2 ex=" + ex.Message, LoggingLevel.Error, null, true);
            }
        }


        /// <summary>
        /// Tells whether any table row is an ancestor of a synced key. A row of "/" trims to an
        /// empty prefix, giving "/", so a selected root counts as the parent of every longer key.
        /// </summary>
        private Boolean checkRootLevelFolderSelected(string pstrKey, DataTable selectedList)
        {
            bool isRootFolderSelected = false;
            string strItemPath1 = String.Empty;
            foreach (DataRow dr1 in selectedList.Rows)
            {
                strItemPath1 = dr1["path"].ToString().ToUpper();

                // This is a case-insensitive prefix test on whole path segments where the selected
                // path must be shorter than the key. For example, key "/A/B" with selected "/A"
                // counts as a parent being selected.
                if (pstrKey.ToUpper().StartsWith(strItemPath1.TrimEnd('/') + "/", StringComparison.Ordinal) && strItemPath1.Length < pstrKey.Length)
                {   //Root Folder Selected
                    isRootFolderSelected = true;
                    break;
                }
            }
            return isRootFolderSelected;
        }


        /// <summary>
        /// Tells whether any table row lies below the given key. It stops at the first match and
        /// otherwise returns false, including for an empty table.
        /// </summary>
        private Boolean checkChildFolderSelected(string pstrKey, DataTable selectedList)
        {
            bool isChildFolderSelected = false;
            string strItemPath1 = String.Empty;
            foreach (DataRow dr1 in selectedList.Rows)
            {
                strItemPath1 = dr1["path"].ToString().ToUpper();

                // This is the mirror of the parent test: a longer selected path that starts with
                // the key as whole segments. For example, key "/A" with selected "/A/B" counts as
                // a child being selected.
                if (strItemPath1.StartsWith(pstrKey.ToUpper().TrimEnd('/') + "/", StringComparison.Ordinal) && strItemPath1.Length > pstrKey.Length)
                {   //Child Folder Selected
                    isChildFolderSelected = true;
                    break;
                }
            }
            return isChildFolderSelected;
        }

        /// <summary>
        /// Builds the delete prompt text from keys whose value is empty, numbered from 1 and
        /// without the leading '/'. For example, {"/D": "", "/A": "ChildFolderSelected"} gives "1.
        /// D\n". Returns an empty string when no key qualifies.
        /// </summary>
        private String createDeletedSyncFolderList(Dictionary<string, string> tempFenrodorSyncFolderList)
        {
            String msg = null;
            StringBuilder sbDeletedFolders = new StringBuilder();
            int counter = 1;
            foreach (String strKey in tempFenrodorSyncFolderList.Keys)
            {
                String value = tempFenrodorSyncFolderList[strKey].ToString();
                if (value == string.Empty)
                {
                    sbDeletedFolders.Append(counter).Append(". ").Append(strKey.TrimStart('/')).Append("\n");
                    counter++;
                }
            }
            msg = sbDeletedFolders.ToString();
            return msg;
        }

        /// <summary>
        /// Returns the element-1 values of synced entries that appear in MainFrame.syncedDirList.
        /// The result is empty when that list is null.
        /// </summary>
        private List<string> getSyncedList()
        {
            string srtsyncDirList = string.Empty;
            List<string> listDirFolderList = new List<string>();
            if (MainFrame.syncedDirList != null)
            {
            foreach (string str in MainFrame.syncedDirList)
            {
                // The entries are joined into one string, each preceded by ';'. For example,
                // ["/A", "/B"] gives ";/A;/B".
                srtsyncDirList = srtsyncDirList + ';' + str;
            }
           
            ArrayList ary = null;
            foreach (String strValue in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                ary = FileUtilities.FenrodorSyncedFolderList[strValue];
                // The match is a plain substring test on the joined text, not a comparison with
                // whole entries.
                if (srtsyncDirList.Contains(ary[1].ToString()))
                {
                    listDirFolderList.Add(ary[1].ToString());
                }
            }
           }  
            return listDirFolderList;
        }

        /// <summary>
        /// Finishes the window after an update. Only the exact string "success" counts as success.
        /// Any other text is shown to the user as an error and the selection screen stays open.
        /// </summary>
        public void UpdateUI(string pstrErrorMessage)
        {
            if (pstrErrorMessage == "success")
            {
                Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Sync Resuming";
                MainFrameControl.SetNotificationIcon("Sync Resuming");
                // Clearing this flag lets the main frame refresh below run after the window
                // closes.
                MainFrameControl.isDisableSyncCheckBoxSelected = false;                
                // Close runs first, then the main frame's summary, configured state and taskbar
                // icon are refreshed.
                Close();
                if (!MainFrameControl.isDisableSyncCheckBoxSelected)
                {
                    MainFrameControl.fileSyncControl.UpdateSyncSummaryUI();
                    MainFrameControl.SetFenroDorConfigured();
                    MainFrameControl.refreshAfterSyncOpration(false);
                    MainFrameControl.SetSyncTaskBarIconVisible(true);
              }
            }
            else
            {
                ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
                ConnectorHelper.ShowMessage(pstrErrorMessage, "FenroDor for Windows", "OK", "Error", this, "", false, false);
            }
            // These resets run in both branches, including after Close on the success path.
            ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
            btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
            gridTreeview.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Same test as the table overload, but it scans the synced folder keys instead of the
        /// tree's rows. StartUpdate uses it while the list still holds keys it has not yet removed.
        /// </summary>
        private Boolean checkChildFolderSelected(string pstrKey)
        {
            bool isChildFolderSelected = false;
            foreach (String strFolderPath in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                if (strFolderPath.ToUpper().StartsWith(pstrKey.ToUpper().TrimEnd('/') + "/", StringComparison.Ordinal) && strFolderPath.Length > pstrKey.Length)
                {
                    isChildFolderSelected = true;
                    break;
                }
            }
            return isChildFolderSelected;
        }

        /// <summary>
        /// Gives the same text as createDeletedSyncFolderList, selecting the empty-valued keys with
        /// LINQ.
        /// </summary>
        private String CreateDeletedSyncFolderList(Dictionary<string, string> tempFenrodorSyncFolderList)
        {
            StringBuilder sbDeletedFolders = new StringBuilder();
            int counter = 1;
            var deletedFolderList = tempFenrodorSyncFolderList.Keys.Select(item => new { item = item, value = tempFenrodorSyncFolderList[item] }).Where(b => b.value == string.Empty).Select(b => b.item);
            foreach (String strKey in deletedFolderList)
            {
                sbDeletedFolders.Append(counter).Append(". ").Append(strKey.TrimStart('/')).Append("\n");
                counter++;
            }
            String msg = sbDeletedFolders.ToString();
            return msg;
        }

        /// <summary>
        /// These delegates are called with BeginInvoke, to run work on a pool thread or, for the
        /// one-argument form, to queue UpdateUI on the dispatcher.
        /// </summary>
        delegate void DoWorkDelegate();
        delegate void DoWorkOneArgDelegate(string errormessage);
        delegate void DoWorkTwoArgDelegate(Boolean confirmation, Boolean rootFolderSelected);
        /// <summary>
        /// Applies the change off the UI thread. It removes each dropped folder from config,
        /// database and the synced list, creates folder files for new rows, sends the add and
        /// remove messages, and saves the list. It then queues the matching UI outcome. An empty
        /// list afterwards clears the configured flag and counts as failure.
        /// </summary>
        private void StartUpdate(Boolean onSuccessConfirmation, Boolean rooFolderSelected)
        {
            Boolean startupdateSuccess = true;
            try
            {

                if (onSuccessConfirmation)
                {
                    // Clears the shared list before the removals start.
                    MainFrame.syncedDirList = null;
                    foreach (String strKey in tempFenrodorSyncFolderList.Keys)
                    {
                        ArrayList ary = FileUtilities.FenrodorSyncedFolderList[strKey];
                        string strFolderPath = ary[1].ToString();
                        // In each synced entry, element 0 is the folder id and element 1 the local
                        // path, as they are read here.
                        string syncFolderId = ary[0].ToString();
                        Helper.WriteToLogFile("RemoveFolder " + strKey, LoggingLevel.Error, null, false);
                        if (syncFolderId != string.Empty)
                        {
                            MainFrameControl.RemoveFromConfigFolder(syncFolderId);
                            // Ids build up into one message. For example, ids 11 and 12 give
                            // "mfwtosync=removefolders/11,12".
                            MainFrameControl.RemoveFolders_IDs += (MainFrameControl.RemoveFolders_IDs == string.Empty ? "mfwtosync=removefolders/" : ",") + syncFolderId;
                        }
                        Boolean isChildFolderSelected = false;
                            // The local path and the key are joined with a '‡' separator. For
                            // example, "C:\x" and "/Team" give "C:\x‡/Team".
                            MainFrameControl.DeleteDatabase(strFolderPath + '‡' + strKey);
                          
                        if (MainFrame.isFenroDorSyncConfigured)
                        {
                            if (Directory.Exists(strFolderPath))
                            {
                                // Runs only when the local folder exists. Both checks scan the
                                // synced keys, which still include this key and the others not yet
                                // removed.
                                isChildFolderSelected = checkChildFolderSelected(strKey);
                                if(!isChildFolderSelected)
                                {
                                    isChildFolderSelected = checkRootLevelFolderSelected(strKey);
                                }
                            }
                            // A removed folder with a related synced folder above or below it is
                            // queued once in FenrodorSyncedDeleteFolderList.
                            if (isChildFolderSelected == true && (!FileUtilities.FenrodorSyncedDeleteFolderList.ContainsKey(strKey)))
                            {
                                FileUtilities.FenrodorSyncedDeleteFolderList.Add(strKey, FileUtilities.FenrodorSyncedFolderList[strKey]);
                            }
                        }

                        // Removed last, so the checks above still see this key's own entry.
                        FileUtilities.FenrodorSyncedFolderList.Remove(strKey.ToString());
                    }
                    foreach (DataRow dr in selectedList.Rows)
                    {
                        string strIsSelected = string.Empty, strItemId = string.Empty, strItemPath = string.Empty;
                        strItemPath = dr["path"].ToString();//remote path 
                        strItemPath = Helper.GetSpecialCharactersFromString(strItemPath);
                        strItemPath = strItemPath.TrimStart('/');
                        if (selectedList.Columns.Contains("children_Id"))  //isSelected
                        {
                            strIsSelected = dr["children_Id"].ToString(); 
                        }
                        if (selectedList.Columns.Contains("id"))
                        {
                            strItemId = dr["id"].ToString(); //folder id
                        }
                        if (strIsSelected != string.Empty)
                        {
                            string folderName = Constants.FENRODORSYNC_CONFIG_FOLDER_PATH + "\\folders\\" + strItemPath;
                            // A marked folder is (re)created when it is not synced yet or its file
                            // under the config folder's "folders" directory is missing. Only the
                            // first case adds its id to the add message, so a missing file alone
                            // is rebuilt locally without being added to that message.
                            if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + strItemPath) || (!File.Exists(folderName)))
                            {
                                if (!FileUtilities.FenrodorSyncedFolderList.ContainsKey("/" + strItemPath))
                                {
                                    MainFrameControl.AddFolders_IDs += (MainFrameControl.AddFolders_IDs == string.Empty ? "mfwtosync=addfolders/" : ",") + strItemId;
                                }
                                // The path is passed with its leading slash. AddFolder logs and
                                // swallows failures, so one bad folder does not stop the loop.
                                AddFolder(Helper.GetSpecialCharactersFromString(dr["path"].ToString()), strItemId);
                            }
                        }
                    }
                    if (MainFrameControl.AddFolders_IDs != string.Empty)
                    {
                        // The add message is sent before the remove message, and each builder is
                        // emptied after sending so the next update starts fresh.
                        SocketEngine.Send(MainFrameControl.AddFolders_IDs);
                        MainFrameControl.AddFolders_IDs = string.Empty;
                    }
                    if (MainFrameControl.RemoveFolders_IDs != string.Empty)
                    {
                        SocketEngine.Send(MainFrameControl.RemoveFolders_IDs);
                        MainFrameControl.RemoveFolders_IDs = string.Empty;
                    }
                    FileUtilities.saveFenroDorSyncFolderList();
                    MainFrameControl.ResetSyncMenuProcess();
                    MainFrameControl.fileSyncControl.isSyncFolderListUpdated = true;
                    // Marks the file-sync control's list as changed before rebuilding it.
                    MainFrameControl.fileSyncControl.createSyncFolderList();

                    // An empty list means every folder was unticked. The configured flag is
                    // cleared, and the failure path below unlinks sync.
                    if (FileUtilities.FenrodorSyncedFolderList.Count == 0)
                    {
                        //set record for delete_and_untick all if no folder left after untick
                        MainFrame.isFenroDorSyncConfigured = false;
                        startupdateSuccess = false;
                    }
                    else
                    {
                        startupdateSuccess = true;
                    }
                }
                else
                {
                    //user has cancel confirm window so nothing is going to do and need to reset label
                    startupdateSuccess = false;
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("StartUpdate1 ex=" + ex.Message, LoggingLevel.Error, null, true);
                // Any exception counts as failure. Which UI branch runs then depends on the
                // configured flag.
                startupdateSuccess = false;
            }
            if (!MainFrame.isFenroDorSyncConfigured)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The flag is read again when the queued action runs, so the else branch is
                    // taken only if the flag became true after the outer check.
                    if (!MainFrame.isFenroDorSyncConfigured)
                    {
                        if (startupdateSuccess)  // When the user has checked some folder for sync
                        {
                            // First-time configuration goes on to the local folder checks and the
                            // clean-or-merge prompt.
                            doOpenFenroDorSyncfolderActivity();
                        }
                        else   //When the user has not checked any folder for sync
                        {
                            Helper.WriteToLogFile("StartUpdate22", LoggingLevel.Error, null, false);
                            gridTreeview.Visibility = System.Windows.Visibility.Visible;
                            ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                            btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
                            // Sync is unlinked unless this window is owned by the preferences
                            // window, and then the window closes.
                            if (!(this.Owner is FenroDorPreferencesWindow))
                            {
                                MainFrameControl.callUnlinkSyncAPIandUpdateUI(this.Owner); 
                            }                     
                            Close();

                        }
                    }
                    else // When user tried to remove all previously checked folders
                    {
                        if (startupdateSuccess)  // When the user checked the folders
                        {
                            gridTreeview.Visibility = System.Windows.Visibility.Visible;
                            ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                            btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
                            Close();
                        }
                        else  // When the user un checks the folders
                        {
                            Helper.WriteToLogFile("StartUpdate22", LoggingLevel.Error, null, false);
                            gridTreeview.Visibility = System.Windows.Visibility.Visible;
                            ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                            btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
                            if (!(this.Owner is FenroDorPreferencesWindow))
                            {
                                MainFrameControl.callUnlinkSyncAPIandUpdateUI(this.Owner);
                            }
                            Close();
                        }
                    }
                }));
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (startupdateSuccess)  // When the user checked the folders
                    {
                        gridTreeview.Visibility = System.Windows.Visibility.Visible;
                        ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
                        // Only logs when the window was not launched from the setup window. It
                        // closes either way.
                        if (!(MainFrameControl.isSelectiveSyncLaunchFromSyncSetupWindow))
                        {
                            Helper.WriteToLogFile("StartUpdate11", LoggingLevel.Error, null, false);
                        }
                        Close();
                    }
                    else  // When the user un checks the folders
                    {
                        // Sync stays configured, so the selection screen comes back and the window
                        // stays open.
                        Helper.WriteToLogFile("StartUpdate22", LoggingLevel.Error, null, false);
                        gridTreeview.Visibility = System.Windows.Visibility.Visible;
                        ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                        btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
                    }                   
                }));
            }
        }
       
        /// <summary>
        /// Prepares the local sync folder for a first sync and, when folders already exist there,
        /// asks whether to clean or merge them before UpdateUI finishes. It creates the folder if
        /// needed and falls back to CheckAndSetSyncFolderPathIfNotExist when creation throws. If
        /// the folder is still missing, the result stays false and the UI is restored.
        /// </summary>
        public void doOpenFenroDorSyncfolderActivity()
        {
            Boolean boolResult = false;


                if (!Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                {
                    try{
                            Directory.CreateDirectory(Constants.FENRODORSYNCFOLDERPATH);
                        }
                    catch
                        {
                            MainFrameControl.CheckAndSetSyncFolderPathIfNotExist();
                        }
                }
                if (Directory.Exists(Constants.FENRODORSYNCFOLDERPATH))
                {

                    bool iscreatepopupwindow = false;

                    // An empty-folder flag skips the prompt. A selective-screen flag forces it.
                    // Each flag is cleared once it has been read.
                    if (MainFrame.isSyncedfolderEmpty)
                    {
                        MainFrame.isSyncedfolderEmpty = false;
                        MainFrame.syncedDirList = null;
                    }
                    else
                    {
                        if (MainFrame.isSyncedUsingSelectiveScreen)
                        {
                            MainFrame.isSyncedUsingSelectiveScreen = false;
                            iscreatepopupwindow = true;
                        }
                        else
                        {
                            // Only top-level folders are listed. With none, there is nothing to
                            // merge and the prompt is skipped.
                            var directories = Directory.GetDirectories(Constants.FENRODORSYNCFOLDERPATH, "*", SearchOption.TopDirectoryOnly);
                            int count = directories.Count();
                            if (count == 0)
                            {
                                iscreatepopupwindow = false;
                            }
                            else
                            {
                                MainFrame.syncedDirList = null;
                                try
                                {
                                    // Fills the synced folder list from the local folders. Errors
                                    // are logged and the prompt is still attempted.
                                    MainFrameControl.calculateSycedFolderList(directories);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("doOpenFenroDorSyncfolderActivity calculateSycedFolderList=" + ex.Message, LoggingLevel.Error, null, true);
                                }
                                iscreatepopupwindow = true;
                            }
                        }
                    }
                if (iscreatepopupwindow)
                    {
                        // The prompt needs at least one matching synced entry. Otherwise the
                        // activity succeeds without asking.
                        List<string> listDirFolderList = getSyncedList();
                        int count = listDirFolderList.Count();  
                        if (count > 0)
                        {
                            StringBuilder sbFiles = new StringBuilder();
                            int counter = 1;
                            string folderName = string.Empty;
                            foreach (string folderString in listDirFolderList)
                            {
                               // Only the last path segment is shown. For example,
                               // "C:\Data\FenroDorSync\Docs" is listed as "Docs".
                               folderName = folderString.Substring(folderString.LastIndexOf('\\')+1);
                                sbFiles.Append(counter).Append(".").Append(" ").Append(folderName.TrimStart('/')).Append("\n");
                                counter++;
                            }
                            iscreatepopupwindow = false;
                            SyncCleanMegeConfirmationWindow cmw = new SyncCleanMegeConfirmationWindow();
                            cmw.tblkfolderList.Text = sbFiles.ToString().TrimStart('/');
                            cmw.Owner = this;
                            cmw.ShowDialog();
                            switch (cmw.syncOptionSelected)
                            {   
                                case -1://Cancel Window
                                    boolResult = false;
                                    break;
                                case 0: // Clean Sync Start
                                    // getSyncedList returns entries only when
                                    // MainFrame.syncedDirList is non-null, so this list is set
                                    // whenever the prompt has been shown.
                                    int syncdfolderslistcount = MainFrame.syncedDirList.Count();
                                    if (syncdfolderslistcount != 0)
                                    {
                                        foreach (string folderString in listDirFolderList)
                                        {
                                            // Only folders that still exist are moved to the
                                            // recycle bin.
                                            if (Directory.Exists(folderString))
                                            {
                                                Helper.MoveToRecycleBin(folderString);
                                            }
                                        }                                        
                                    }
                                    boolResult = true;
                                    break;
                                case 1: // Do Nothing
                                    // Merge keeps the local files. Any value other than -1, 0 or 1
                                    // leaves boolResult false and restores the tree.
                                    boolResult = true;
                                    break;
                            }
                        }
                        else
                        {
                        boolResult = true;                    
                        MainFrame.syncedDirList = null;
                        }
                    }
                    else
                    {
                    boolResult = true;                   
                    MainFrame.syncedDirList = null;
                    }
                }
            if (boolResult)
            {
                btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Collapsed;
                ProgressBar.Visibility = System.Windows.Visibility.Visible;
                // The success path is queued as UpdateUI("success") at Normal priority, which
                // closes the window and refreshes the main frame.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (DoWorkOneArgDelegate)UpdateUI, "success");
            }
            else
            {this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    btnOpenFenroDorSyncFolderAdvance.Visibility = System.Windows.Visibility.Visible;
                    gridTreeview.Visibility = System.Windows.Visibility.Visible;
                }));
            }

          
        }
        

        /// <summary>
        /// Tells whether any synced key is an ancestor of the given key. It is the synced-list
        /// counterpart of the table overload and is used by StartUpdate.
        /// </summary>
        private Boolean checkRootLevelFolderSelected(string pstrKey)
        {
            bool isRootFolderSelected = false;
            foreach (String strFolderPath in FileUtilities.FenrodorSyncedFolderList.Keys)
            {
                if (pstrKey.ToUpper().StartsWith(strFolderPath.ToUpper().TrimEnd('/') + "/", StringComparison.Ordinal) && strFolderPath.Length < pstrKey.Length)
                {   //Root Folder Selected
                    isRootFolderSelected = true;                    
                    break;
                }
            }            
            return isRootFolderSelected;
        }

        /// <summary>
        /// Wraps CreateSyncFolderFile so that a failure for one folder is logged and swallowed, and
        /// the caller's loop goes on.
        /// </summary>
        private void AddFolder(string folderName, string folderID)
        {
            try
            {
                MainFrameControl.CreateSyncFolderFile(folderName, folderID);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddFolder ex=" + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Finishes configuration in the main frame: hides its message grid, saves the folder list,
        /// resets the sync menu, marks sync configured, starts sync, refreshes, and finally drops
        /// the main frame's reference to the setup window.
        /// </summary>
        public void UpdateSyncUiAfterConfigure()
        {
            MainFrameControl.gridMessage.Visibility = Visibility.Collapsed;
            FileUtilities.saveFenroDorSyncFolderList();
            MainFrameControl.ResetSyncMenuProcess();
            MainFrameControl.SetFenroDorConfigured();
            MainFrameControl.StartSync();
            MainFrameControl.refreshAfterSyncOpration(false);
            MainFrameControl.syncSetupWindow = null;
        }

        // subscribe for event when sync folder is blocked
        public void subscribeForSyncLimitExceededEvent()
        {
            // Called from each folder-list reply. Window_Closed removes the handler.
            InvalidSessionHandler.SyncLimitExceededEvent += InvalidSessionHandler_SyncLimitExceededEvent;
        }

        // unsubscribe for event when sync folder is blocked
        public void unSubscribeForSyncLimitExceededEvent()
        {
            InvalidSessionHandler.SyncLimitExceededEvent -= InvalidSessionHandler_SyncLimitExceededEvent;
        }

        // funtion to handle event when sync folder is blocked
        private void InvalidSessionHandler_SyncLimitExceededEvent(object sender)
        {
            // The event may arrive off the UI thread, so the blocked-folder message is queued on
            // the main frame's dispatcher, with this window as its owner.
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                ConnectorHelper.ShowMessage("The folder has been blocked from syncing as the number of files in this folder exceeded maximum sync limit.\n\n1. Please contact your domain admin to move some files in different folder.\n2. After first step is done, please contact FenroDor customer support to unblock the folder.", "FenroDor for Windows", "OK", "Error", this, "", false, false);

            }));

           
        }
    
    }
}
