/*
 * Lets the user browse a remote folder hierarchy in a lazily loaded tree and pick an upload
 * destination for a parent upload window. Expanding an item clears its placeholder child and runs
 * LoadSubItems on a pool thread through an asynchronous delegate. GetFolders returns each child as
 * a five-field tag string, taken from a folder-id-to-JSON cache when present and otherwise fetched
 * from the server, and AddFolderItem and IntAddItem add the children on the UI thread. A cache hit
 * also queues a request on the shared static background task, whose refresh event reloads the item
 * when the server's JSON differs from the cached copy. The cache is read from a file when the
 * window loads and written back by Done and Cancel, and a per-item flag dictionary lets the cancel
 * button stop a load between children.
 */
namespace BrisaTix
{
    using SeldaTra;
    using Newtonsoft.Json;
    using Polenter.Serialization;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;

    /// <summary>
    /// Interaction logic for FenroDorFolderLibrary.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Window" />
    public partial class FenroDorFolderLibrary : Window
    {
        /// <summary>
        /// The MobjBackgroundManager object
        /// </summary>
        public static BackgroundFolderFetchTask mobjBackgroundManager = new BackgroundFolderFetchTask();

        /// <summary>
        /// The sm_dic_ items executing
        /// </summary>
        private Dictionary<System.Windows.Controls.TreeViewItem, bool> m_dic_ItemsExecuting = new Dictionary<System.Windows.Controls.TreeViewItem, bool>();

        /// <summary>
        /// The sm_dbl_ item delay in seconds
        /// </summary>
        private static double sm_dbl_ItemDelayInSeconds = 0.3;

        /// <summary>
        /// The parent class
        /// </summary>
        public OutlookUploadAttachmentWindow parentClass;

        /// <summary>
        /// The selected item name
        /// </summary>
        private string selectedItemName = string.Empty;

        /// <summary>
        /// The string selected path
        /// </summary>
        private string strSelectedPath = string.Empty;
        /// <summary>
        /// The string selected folder name
        /// </summary>
        private string strSelectedFolderName = string.Empty;
        /// <summary>
        /// The string selected folder ID
        /// </summary>
        private string strSelectedFolderID = string.Empty;
        /// <summary>
        /// The dummy node
        /// </summary>
        private readonly object _dummyNode = null;
        /// <summary>
        /// The MStrOutlookFolderTreeDictionary object
        /// </summary>
        public Dictionary<string, string> mstrOutlookFolderTreeDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Guards mstrOutlookFolderTreeDictionary, which loads on pool threads and the UI both use
        /// </summary>
        private readonly object mobjFolderTreeDictionaryLock = new object();

        /// <summary>
        /// The string currentFolderID
        /// </summary>
        private string currentFolderID = string.Empty;

        /// <summary>
        /// Child table of the listing parsed most recently; GetFolders resets it at the start of
        /// each call, and every load shares it.
        /// </summary>
        private System.Data.DataTable mdtSubSitesDocLibraries;
        /// <summary>
        /// Set by btnNewFolder_Click and reset by GetFolders.
        /// </summary>
        private bool refreshFolder = false;
        private NewSidePanel NewSidePanelControl;
        /// <summary>
        /// The item most recently passed to StartItemLoading; GetFolders reads it on the worker
        /// thread to tie a background refresh request to a tree item.
        /// </summary>
        System.Windows.Controls.TreeViewItem selectedBackGroundTreeViewItem = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="FenroDorFolderLibrary" /> class.
        /// </summary>
        /// <param name="pParentClass">The parent class.</param>
        public FenroDorFolderLibrary(OutlookUploadAttachmentWindow pParentClass)
        {
            InitializeComponent();
            // Kept for the parent's current site, its selection fields and its location controls,
            // which the rest of the class reads and updates.
            this.parentClass = pParentClass;
            NewSidePanelControl = new NewSidePanel(true, parentClass);
        }

        /// <summary>
        /// Handles the Click event of the btnDone control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            // Copies the selection made in foldersTree_SelectedItemChanged to the parent window;
            // if no folder was ever selected, these are still the empty strings the fields start
            // with.
            this.parentClass.selectedPath = this.strSelectedPath;
            this.parentClass.selectedFolderName = this.strSelectedFolderName;
            this.parentClass.selectedFolderID = this.strSelectedFolderID;
            // Switches the parent from the plain text block to the rich text location display; the
            // hidden text block still keeps the path as its text and tooltip.
            this.parentClass.CreateUploadLocationRTB(this.strSelectedPath, strSelectedFolderName);
            parentClass.tblkDownloadLocation.Text = this.strSelectedPath;
            parentClass.tblkDownloadLocation.Visibility = Visibility.Hidden;
            parentClass.tblkDownloadLocation.ToolTip = this.strSelectedPath;
            parentClass.rtbDownloadLocation.Visibility = Visibility.Visible;
            parentClass.btnChangeFolder.Content = "Change Folder";
            // Done and Cancel both persist the folder cache, so listings fetched in this session
            // are reused the next time the window opens.
            this.saveOutlookFolderTreeDictionary();
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            saveOutlookFolderTreeDictionary();
            Close();
        }

        /// <summary>
        /// Handles the Click event of the btnNewFolder control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnNewFolder_Click(object sender, RoutedEventArgs e)
        {
            // Assumes an item is selected; foldersTree_SelectedItemChanged enables this button
            // only for a selected item whose relID is not excepted.
            System.Windows.Controls.TreeViewItem selectedFolderTVI = (System.Windows.Controls.TreeViewItem)foldersTree.SelectedItem;
            string folderPath = (string)selectedFolderTVI.Tag;
            // Tags hold five fields split by the two-character marker: folder id, name, path,
            // parent folder id and relID, in the order GetFolders builds them.
            string[] tagArray = Regex.Split(folderPath, "‡!");
            MyTreeItem mti = new MyTreeItem(tagArray[0], tagArray[1], tagArray[2], tagArray[3], tagArray[4]);
            // The new folder is created under the selected item's folder id on the parent's
            // current site; ShowDialog blocks until that window closes.
            AddFolderWindow addFolder = new AddFolderWindow(true, parentClass.CurrentSite, mti.folderID);
            addFolder.uploadWindow = parentClass;
            addFolder.Owner = this;
            addFolder.ShowDialog();
            if (addFolder.isFolderCreated)
            {
                // Remembered so that IntAddItem selects the new folder when the reload adds a
                // child whose header equals this name.
                this.selectedItemName = addFolder.FileName;

                refreshFolder = true;
                // Blocks the calling thread for four seconds before the listing is requested
                // again.
                Thread.Sleep(4000);
                lock (this.mobjFolderTreeDictionaryLock)
                {
                    // Dropping the cached listing makes GetFolders ask the server instead of
                    // returning the children from before the new folder existed.
                    if (mstrOutlookFolderTreeDictionary.ContainsKey(mti.folderID))
                    {
                        mstrOutlookFolderTreeDictionary.Remove(mti.folderID);
                    }
                }

                // Reloads directly rather than through expansion, because the item is already
                // marked loaded and OnFolder_Expanded would do nothing.
                StartItemLoading(selectedFolderTVI, this.GetFolders, this.AddFolderItem);
                // Each click adds one more handler to the same item; OnFolder_Expanded loads only
                // when the item is not marked loaded, so the extra handlers start no extra loads.
                selectedFolderTVI.Expanded += OnFolder_Expanded;
                selectedFolderTVI.ExpandSubtree();
            }
        }

        /// <summary>
        /// Foldersts the tree_ selected item changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedPropertyChangedEventArgs{Object}"/> instance containing the event data.</param>
        private void foldersTree_SelectedItemChanged(
            object sender,
            RoutedPropertyChangedEventArgs<object> e)
        {
            // Set the Done button to Enable only if the Item is a Folder.
            // Create the path
            if (this.foldersTree.SelectedItem == null)
            {
                // The selection can become null, for example when Window_Loaded clears the tree's
                // items.
                return;
            }

            System.Windows.Controls.TreeViewItem selectedTreeViewItem = (System.Windows.Controls.TreeViewItem)this.foldersTree.SelectedItem;

            string Tag = (string)selectedTreeViewItem.Tag;
            MyTreeItem selecteItems = null;
            // An item without a tag falls back to the site's name and URL with an empty relID,
            // which the check below treats as excepted; the selected folder name and id keep their
            // previous values.
            if (!string.IsNullOrEmpty(Tag))
            {
                string[] TagValues = Regex.Split(Tag, "‡!");
                selecteItems = new MyTreeItem(
                TagValues[0],
                TagValues[1],
                TagValues[2],
                TagValues[3],
                TagValues[4]);
                this.strSelectedFolderName = TagValues[1];
                this.strSelectedFolderID = TagValues[0];
            }
            else
            {
                selecteItems = new MyTreeItem(" ", parentClass.CurrentSite.Name, parentClass.CurrentSite.URL, parentClass.CurrentSite.URL, string.Empty);
            }

            this.strSelectedPath = string.Empty;

            // Walks from the selected item up through its TreeViewItem parents, appending headers
            // child-first with a single separator; the walk stops at a top-level item, whose
            // Parent is the TreeView itself.
            TreeViewItem item = selectedTreeViewItem;
            int count = 0;
            while (item != null)
            {
                if (count == 0)
                {
                    strSelectedPath = item.Header.ToString();
                }
                else
                {
                    strSelectedPath = this.strSelectedPath + "‡" + item.Header.ToString();
                }

                item = item.Parent as TreeViewItem;
                count++;
            }

            // Reverses the child-first list into a root-first breadcrumb, so Reports‡Projects‡Site
            // becomes Site > Projects > Reports. A top-level item has no separator and keeps its
            // header alone.
            if (strSelectedPath.Contains("‡"))
            {
                string[] Fpath = Regex.Split(strSelectedPath.Trim(), "‡");
                strSelectedPath = string.Empty;
                for (int j = (Fpath.Length - 1); j >= 0; j--)
                {
                    if (j != 0)
                    {
                        strSelectedPath = strSelectedPath + Fpath[j] + " > ";
                    }
                    else
                    {
                        strSelectedPath += Fpath[j];
                    }
                }
            }

            // These relIDs, an empty relID or one that starts with a dash disable Done and New
            // Folder. The named checks compare the upper-cased relID, so case does not matter for
            // them, while the dash test uses the value as it is.
            bool isExcepted = false;
            if (selecteItems.RelID.ToUpper() == string.Empty
                || selecteItems.RelID.ToUpper() == "ROOT"
                || selecteItems.RelID.ToUpper() == "RECENT"
                || selecteItems.RelID.ToUpper() == "DEPARTMENT"
                || selecteItems.RelID.ToUpper() == "PROJECT"
                || selecteItems.RelID.ToUpper() == "SHARED_WITH_ME"
                || selecteItems.RelID.ToUpper() == "GROUP"
                || selecteItems.RelID.ToUpper() == "OPPORTUNITY"
                || selecteItems.RelID.ToUpper() == "OWNED"
                || selecteItems.RelID.ToUpper() == "VIEWED"
                || selecteItems.RelID.ToUpper() == "SHARED"
                || selecteItems.RelID.ToUpper() == "SIMPLESHARE"
                || selecteItems.RelID.ToUpper() == "INTRANET"
                || selecteItems.RelID.ToUpper() == "TINYTAKE"
                || selecteItems.RelID.ToUpper() == "PUBLIC_DRIVE"
                || selecteItems.RelID.StartsWith("-"))
            {
                isExcepted = true;
            }

            // The add-folder icon is dimmed in step with the New Folder button.
            if (!isExcepted)
            {
                btnDone.IsEnabled = true;
                btnNewFolder.IsEnabled = true;
                imgAddSite.Opacity = 1;
            }
            else
            {
                btnDone.IsEnabled = false;
                btnNewFolder.IsEnabled = false;
                imgAddSite.Opacity = 0.2;
            }
        }

        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SharpSerializer obj = null;
            string sPath = String.Empty;
            try
            {
                // Restores the folder-id-to-JSON cache written by saveOutlookFolderTreeDictionary;
                // without a file the dictionary stays empty and every folder is fetched from the
                // server.
                obj = new SharpSerializer(true);
                sPath = SeldaTra.Helper.GetOutlookTreeViewCacheFile();

                if (File.Exists(sPath))
                {
                    this.mstrOutlookFolderTreeDictionary = (Dictionary<string, string>)obj.Deserialize(sPath);
                }
            }
            catch (Exception ex)
            {
                // If reading or casting fails, the cache-path helper is called with true and the
                // error is logged; the dictionary keeps its empty initial value, because the
                // assignment never ran.
                SeldaTra.Helper.GetOutlookTreeViewCacheFile(true);
                SeldaTra.Helper.WriteToLogFile(
                    "GetSitesDictionaryConfigFile  " + ex.Message + "::" + ex.StackTrace,
                    SeldaTra.LoggingLevel.Info);
            }


            // Builds a single top-level item for the current site. Its tag has an empty folder id,
            // so GetFolders requests the top-level listing with a null id, and its relID of ROOT
            // keeps Done disabled for it.
            List<MyTreeItem> MyTreeItemList = new List<MyTreeItem>();
            foldersTree.Items.Clear();
                MyTreeItemList.Add(new MyTreeItem(
                    string.Empty,
                    parentClass.CurrentSite.Name,
                    "ROOT",
                    string.Empty,
                    "ROOT"));

            foreach (MyTreeItem rootitem in MyTreeItemList)
            {
                System.Windows.Controls.TreeViewItem item1 = new System.Windows.Controls.TreeViewItem();
                item1.Header = rootitem.folderName;
                item1.Tag = string.Empty + "‡!" + rootitem.folderName + "‡!ROOT‡!" + string.Empty + "‡!ROOT";
                // The null placeholder child gives the item an expander before its children are
                // known; StartItemLoading clears it.
                item1.Items.Add(_dummyNode);
                item1.Expanded += OnFolder_Expanded;
                TreeViewItemProps.SetItemImageName(item1, "/BrisaTix;component/Resources/FenroDor.ico");
                foldersTree.Items.Add(item1);
            }

            if (foldersTree.Items.Count > 0)
            {
                System.Windows.Controls.TreeViewItem item = foldersTree.Items.GetItemAt(0) as System.Windows.Controls.TreeViewItem;
                if (item != null)
                {
                    // Selecting and expanding the root raises Expanded, which starts the first
                    // load through OnFolder_Expanded.
                    item.IsSelected = true;
                    item.IsExpanded = true;
                }
            }
            // The background task is static and shared across windows; Window_Closed removes this
            // subscription so a closed window is no longer refreshed.
            mobjBackgroundManager.RefreshEvent += new BackgroundFolderFetchTask.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
        }

        #region Function Declarations

        #region Event Handlers
        #region Root Item
        /// <summary>
        /// Handles the Expanded event of the OnRoot control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnRoot_Expanded(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.TreeViewItem tviSender = e.OriginalSource as System.Windows.Controls.TreeViewItem;

            // The result is discarded, so this handler starts no load; loading is done by
            // OnFolder_Expanded.
            IsItemNotLoaded(tviSender);
        }
        #endregion

        #region Folder Item
        /// <summary>
        /// Handles the Expanded event of the OnFolder control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnFolder_Expanded(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used because Expanded bubbles: expanding a nested item also
            // reaches its ancestors' handlers, and only the item that actually expanded should
            // load.
            System.Windows.Controls.TreeViewItem tviSender = e.OriginalSource as System.Windows.Controls.TreeViewItem;
            if (IsItemNotLoaded(tviSender))
            {
                // Once a load has started, marking the event handled keeps handlers further up
                // from acting on it.
                e.Handled = true;
                StartItemLoading(tviSender, this.GetFolders, this.AddFolderItem);
            }
        }
        #endregion
        #endregion
        #region Support Functions

        #region Load Handling
        /// <summary>
        /// Determines whether [is item not loaded] [the specified TVI in].
        /// </summary>
        /// <param name="tviSender">The TVI in.</param>
        /// <returns>The determinition of Item not loaded</returns>
        private bool IsItemNotLoaded(System.Windows.Controls.TreeViewItem tviSender)
        {
            // An item counts as not loaded until StartItemLoading sets its loaded flag, and again
            // after ResetTreeItem clears that flag.
            return (tviSender != null && !TreeViewItemProps.GetIsLoaded(tviSender));
        }

        /// <summary>
        /// Starts the item loading.
        /// </summary>
        /// <param name="tviSender">The TVI sender.</param>
        /// <param name="actGetItems">The act get items.</param>
        /// <param name="actAddSubItem">The act add sub item.</param>
        private void StartItemLoading(System.Windows.Controls.TreeViewItem tviSender, DEL_GetItems actGetItems, DEL_AddSubItem actAddSubItem)
        {
            // Registers the item in the cancel dictionary with no cancel requested, before the
            // worker can read it.
            SetCancelState(tviSender, false);
            // Removes the placeholder and any earlier children, so a reload rebuilds the list from
            // scratch.
            tviSender.Items.Clear();
            TreeViewItemProps.SetIsCanceled(tviSender, false);
            // Marked loaded before the work starts, so a second expansion during the load does not
            // start another one.
            TreeViewItemProps.SetIsLoaded(tviSender, true);
            TreeViewItemProps.SetIsLoading(tviSender, true);
            DEL_Loader actDelLoad = new DEL_Loader(this.LoadSubItems);
            // A later StartItemLoading overwrites this, so a background request queued during
            // GetFolders refers to whichever item was started last.
            this.selectedBackGroundTreeViewItem = tviSender;
            // Runs LoadSubItems on a thread-pool thread; the delegate itself is passed as the
            // async state so that ProcessEndInvoke can call EndInvoke on it.
            actDelLoad.BeginInvoke(tviSender, tviSender.Tag as string, actGetItems, actAddSubItem, this.ProcessAsyncCallback, actDelLoad);
        }

        /// <summary>
        /// Sets the state of the cancel.
        /// </summary>
        /// <param name="tviSender">The TVI sender.</param>
        /// <param name="bState">if set to <c>true</c> [b state].</param>
        private void SetCancelState(System.Windows.Controls.TreeViewItem tviSender, bool bState)
        {
            // Passing a ref flag to Enter means finally releases the lock only if it was actually
            // taken.
            bool bLocked = false;
            try
            {
                Monitor.Enter(this.m_dic_ItemsExecuting, ref bLocked);
                // False means the load may continue; btnCancelLoad_Click sets the value to true.
                this.m_dic_ItemsExecuting[tviSender] = bState;
            }
            finally
            {
                if (bLocked)
                {
                    Monitor.Exit(this.m_dic_ItemsExecuting);
                }
            }
        }

        /// <summary>
        /// Gets the state of the cancel.
        /// </summary>
        /// <param name="tviSender">The TVI sender.</param>
        /// <returns>To check the sender is executing or not, if the sender is executing the service call will terminate to execute</returns>
        private bool GetCancelState(System.Windows.Controls.TreeViewItem tviSender)
        {
            bool bLocked = false;
            try
            {
                Monitor.Enter(this.m_dic_ItemsExecuting, ref bLocked);
                bool bReturn = false;
                // A missing entry leaves the default false, so an unregistered item is treated as
                // not cancelled.
                this.m_dic_ItemsExecuting.TryGetValue(tviSender, out bReturn);
                return bReturn;
            }
            finally
            {
                if (bLocked)
                {
                    Monitor.Exit(this.m_dic_ItemsExecuting);
                }
            }
        }

        /// <summary>
        /// Removes the cancel.
        /// </summary>
        /// <param name="tviSender">The TVI sender.</param>
        private void RemoveCancel(System.Windows.Controls.TreeViewItem tviSender)
        {
            bool bLocked = false;
            try
            {
                Monitor.Enter(this.m_dic_ItemsExecuting, ref bLocked);
                // After removal, btnCancelLoad_Click finds no entry and changes nothing, so a late
                // cancel cannot affect the next load of this item.
                this.m_dic_ItemsExecuting.Remove(tviSender);
            }
            finally
            {
                if (bLocked)
                {
                    Monitor.Exit(this.m_dic_ItemsExecuting);
                }
            }
        }

        /// <summary>
        /// Resets the tree item.
        /// </summary>
        /// <param name="tviIn">Resetting a tree view item.</param>
        /// <param name="bClear">if set to <c>true</c> [b clear].</param>
        private void ResetTreeItem(System.Windows.Controls.TreeViewItem tviIn, bool bClear)
        {
            // Clearing restores the placeholder and collapses the item, so a failed load looks the
            // same as a folder that was never loaded.
            if (bClear)
            {
                tviIn.Items.Clear();
                tviIn.Items.Add(_dummyNode);
                tviIn.IsExpanded = false;
            }

            // In both cases the item is no longer marked loaded, so the next expansion calls
            // StartItemLoading again.
            TreeViewItemProps.SetIsLoaded(tviIn, false);
        }

        /// <summary>
        /// Loads the sub items.
        /// </summary>
        /// <param name="tviParent">The TVI parent.</param>
        /// <param name="strPath">The string path.</param>
        /// <param name="actGetItems">The act get items.</param>
        /// <param name="actAddSubItem">The act add sub item.</param>
        private void LoadSubItems(System.Windows.Controls.TreeViewItem tviParent, string strPath, DEL_GetItems actGetItems, DEL_AddSubItem actAddSubItem)
        {
            try
            {
                // strPath is the parent's tag; its field 2 is the path, which is compared with the
                // site URL below.
                string[] TagValues = Regex.Split(strPath, "‡!");
                // Runs on the worker thread; GetFolders may block on a server call or on its error
                // dialog.
                string[] arrSubItems = (string[])(actGetItems(strPath));
                // A null result, from an empty listing or a failed request, ends the load with no
                // children, and finally still clears the loading state.
                if (arrSubItems == null)
                {
                    return;
                }

                foreach (string strSubItem in arrSubItems)
                {
                    if (strSubItem != null && strSubItem != string.Empty)
                    {
                        // Cancel is checked before each child is queued. Children already queued
                        // still appear, and the item is only marked unloaded, not cleared.
                        if (this.GetCancelState(tviParent))
                        {
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { this.ResetTreeItem(tviParent, false); }));
                            break;
                        }

                        // Children are added on the UI thread at Normal priority. The loading flag
                        // in finally is cleared at Background priority, which the dispatcher runs
                        // after these pending adds.
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, actAddSubItem, tviParent, new object[] { strSubItem });
                    }
                    else
                    {
                        // An empty entry comes from a row GetFolders skipped; the failure grid is
                        // shown only when the parent's path field equals the site URL.
                        if (TagValues[2] == parentClass.CurrentSite.URL)
                        {
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                    new Action(() =>
                                    {

                                        this.gridFailureMessage.Visibility = Visibility.Visible;
                                    }));
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // On failure the item is reset to a collapsed placeholder, and the cached listing
                // for the folder being fetched is dropped, so a retry goes to the server.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                            new Action(() =>
                            {
                                this.ResetTreeItem(tviParent, true);
                            }));
                lock (this.mobjFolderTreeDictionaryLock)
                {
                    if (mstrOutlookFolderTreeDictionary.ContainsKey(this.currentFolderID))
                    {
                        mstrOutlookFolderTreeDictionary.Remove(this.currentFolderID);
                    }
                }

                this.currentFolderID = string.Empty;
                // The exception goes back to the asynchronous call; ProcessEndInvoke receives it
                // through EndInvoke and discards it.
                throw ex;
            }
            finally
            {
                // Runs after success, cancel and failure alike, so the item leaves the cancel
                // dictionary and stops showing as loading in each case.
                this.RemoveCancel(tviParent);
                this.currentFolderID = string.Empty;
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { TreeViewItemProps.SetIsLoading(tviParent, false); }));
            }
        }
        #endregion
        /// <summary>
        /// Persists the folder cache to the same file that Window_Loaded reads; a failure is only
        /// logged, and the callers close the window anyway.
        /// </summary>
        public void saveOutlookFolderTreeDictionary()
        {
            SharpSerializer obj = null;
            try
            {
                obj = new SharpSerializer(true);
                var sPath = SeldaTra.Helper.GetOutlookTreeViewCacheFile();

                // The whole dictionary is written under the lock, so a worker thread cannot change
                // it while it is being serialized.
                lock (this.mobjFolderTreeDictionaryLock)
                {
                    obj.Serialize(this.mstrOutlookFolderTreeDictionary, sPath);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile(
                    "savemSiteDictionary = " + ex.Message + ex.Message,
                    SeldaTra.LoggingLevel.Info);
            }
        }


        /// <summary>
        /// Gets the folders.
        /// </summary>
        /// <param name="strParent">The string parent.</param>
        /// <returns>To get the Folder and sub folders</returns>
        public string[] GetFolders(string strParent)
        {
            // The refresh flag set by btnNewFolder_Click is only reset here; the listing request
            // does not depend on it.
            if (refreshFolder)
            {
                refreshFolder = false;
            }
            this.mdtSubSitesDocLibraries = null;
            string[] childArray = null;
            // A new connector is built on each call for the current site's URL.
            JSONConnector.FenroDorJsonConnector jsonConnector = new JSONConnector.FenroDorJsonConnector(parentClass.CurrentSite.URL);

            string strOUtPut = string.Empty;
            string[] TagValues = Regex.Split(strParent, "‡!");
            MyTreeItem selectedItems = new MyTreeItem(
                    TagValues[0],
                    TagValues[1],
                    TagValues[2],
                    TagValues[3],
                    TagValues[4]);
            // Kept in a shared field so that LoadSubItems' catch can drop this folder's cache
            // entry on failure; LoadSubItems clears it again when the load ends.
            currentFolderID = selectedItems.folderID;
            // The lock is held only around the dictionary, never across the server call; a load
            // that misses the same key as another one overwrites its entry instead of throwing.
            bool blnCached;
            lock (this.mobjFolderTreeDictionaryLock)
            {
                blnCached = mstrOutlookFolderTreeDictionary.TryGetValue(selectedItems.folderID, out strOUtPut);
            }

            if (!blnCached)
            {
                // The root item's empty folder id is sent as null, which requests the top-level
                // listing.
                if (string.IsNullOrEmpty(selectedItems.folderID))
                {
                    strOUtPut = jsonConnector.GetFolderSyncList(SeldaTra.Constants.COOKIE, null);

                }
                else
                {
                    strOUtPut = jsonConnector.GetFolderSyncList(SeldaTra.Constants.COOKIE, selectedItems.folderID);

                }

                // An empty or "ERROR" reply is a failure (see below) and is not cached, so the
                // next expansion asks the server again.
                if (!string.IsNullOrEmpty(strOUtPut) && strOUtPut.ToUpper() != "ERROR")
                {
                    lock (this.mobjFolderTreeDictionaryLock)
                    {
                        mstrOutlookFolderTreeDictionary[selectedItems.folderID] = strOUtPut;
                    }
                }
            }
            else
            {
                // A cache hit is shown at once while the background task fetches a fresh copy, and
                // mobjBackgroundManager_RefreshEvent reloads the item if that copy differs. A
                // fresh fetch queues no such request, so a reload triggered by a refresh does not
                // queue another.
                mobjBackgroundManager.AddListRequest(selectedItems.folderID, SeldaTra.Constants.COOKIE, parentClass.CurrentSite.URL, selectedBackGroundTreeViewItem);
            }

            string responseString = strOUtPut;
            if (!string.IsNullOrEmpty(responseString) && responseString.ToUpper() != "ERROR")
            {
                DataSet ds = new DataSet();
                // The JSON is converted to XML under a root element and read into a DataSet, whose
                // children table holds one row per child folder.
                XmlDocument doc = JsonConvert.DeserializeXmlNode(responseString, "root");
                ds.ReadXml(JSONConnector.FenroDorJsonConnector.GetXmlString(doc));
                this.mdtSubSitesDocLibraries = ds.Tables["children"];
                DataTable dtsorted = null;
                // When root_id exists, only rows whose root_id is 0 are kept, so rows with root_id
                // 0, 7 and 0 leave two. They are copied into a clone and merged into an empty
                // clone, so the result keeps the original schema.
                if (mdtSubSitesDocLibraries != null && mdtSubSitesDocLibraries.Columns.Contains("root_id"))
                {
                    DataTable dtSortedResultTable = mdtSubSitesDocLibraries.Clone();
                    System.Data.DataTable dtDuplicate = mdtSubSitesDocLibraries.Clone();
                    string sortCol = "root_id";
                    string filterCol = "0";

                    DataRow[] FilteredRows = mdtSubSitesDocLibraries.Select(string.Format("[{0}]='{1}'", sortCol, filterCol));
                    for (int i = 0; i < FilteredRows.Length; i++)
                    {

                        DataRow dr = dtDuplicate.NewRow();
                        dr.ItemArray = FilteredRows[i].ItemArray;
                        dtDuplicate.Rows.Add(dr);
                    }

                    //Sort
                    dtDuplicate = dtDuplicate.DefaultView.ToTable();
                    //Merge
                    dtSortedResultTable.Merge(dtDuplicate);

                    mdtSubSitesDocLibraries = dtSortedResultTable;
                }
                if (mdtSubSitesDocLibraries != null)
                {
                    // Sorting the default view by name and calling ToTable gives a new table
                    // ordered by name.
                    mdtSubSitesDocLibraries.DefaultView.Sort = "name";
                    dtsorted = this.mdtSubSitesDocLibraries.DefaultView.ToTable();
                }

                if (dtsorted != null && dtsorted.Rows.Count > 0)
                {
                    DataRow[] rows = new DataRow[dtsorted.Rows.Count];
                    dtsorted.Rows.CopyTo(rows, 0);
                    childArray = new string[rows.Length];

                    for (int j = 0; j < childArray.Length; j++)
                    {
                        // relID defaults to Folder. A filled relID column wins, an empty one falls
                        // back to folderType (W for a W and R folder), and when the column is
                        // missing folderType is used.
                        string relID = "Folder";

                        if (dtsorted.Columns.Contains("relID"))
                        {
                            relID = rows[j]["relID"].ToString();
                            if (string.IsNullOrEmpty(relID))
                            {
                                string folderType = rows[j]["folderType"].ToString();
                                string privacyType = rows[j]["privacyType"].ToString();
                                if (folderType == "W" && privacyType == "R")
                                {
                                    relID = "W";
                                }
                                else
                                {
                                    relID = folderType;
                                }
                            }

                        }
                        else
                        {
                            relID = rows[j]["folderType"].ToString();
                        }

                        // A row named .. leaves a null slot, which LoadSubItems treats as an empty
                        // entry.
                        if (rows[j]["name"].ToString() != "..")
                        {
                            // Id, name and path are URL-unescaped and joined into the five-field
                            // tag with the parent folder id and relID. For example, id 42, name
                            // Reports, path /a, parent 7 and relID W give 42‡!Reports‡!/a‡!7‡!W.
                            childArray[j] = System.Uri.UnescapeDataString(rows[j]["id"].ToString()) + "‡!" +
                            SeldaTra.Helper.GetSpecialCharactersFromString(System.Uri.UnescapeDataString(Convert.ToString(rows[j]["name"]))) + "‡!" +
                            System.Uri.UnescapeDataString(rows[j]["path"].ToString()) + "‡!" + selectedItems.folderID + "‡!" + relID;
                        }
                    }
                }
            }
            else
            {
                // Reached for an empty reply or one equal to ERROR in any case.
                string errorMessage = "We were unable to reach the server or it did not properly respond.\n\n" +
                " Kindly verify the following and try again:\n" +
                "1. Your Domain URL is correct (e.g. https://demo.example) \n" +
                "2. You are connected to the Internet \n" +
                "3. The proxy settings are configured correctly in Preferences (if you use a proxy to connect to the Internet) \n" +
                "4. Server may be temporarily down. Please re-try in a few minutes.";

                // Invoke, unlike BeginInvoke, keeps the worker waiting while the message is shown
                // and the window closes. childArray stays null, so LoadSubItems adds nothing.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    SeldaTra.ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows", "OK", "Error", this, string.Empty, false, false);
                    this.Close();
                }));
            }

            return childArray;
        }

        /// <summary>
        /// Gives the lambda passed to Dispatcher.BeginInvoke a concrete delegate type.
        /// </summary>
        public delegate void UpdaterDelegate();
        /// <summary>
        /// Called by the shared background task with the folder id, the fresh JSON and the tree
        /// item recorded when the request was queued. The folder must still be in the cache, since
        /// the dictionary indexer throws for a missing key.
        /// </summary>
        public void mobjBackgroundManager_RefreshEvent(object sender, string pstrFolderID, string pstrJSONResponse, object ptreeviewItem)
        {
            string currentJSONResponse;
            UpdaterDelegate d = null;
            lock (this.mobjFolderTreeDictionaryLock)
            {
                currentJSONResponse = mstrOutlookFolderTreeDictionary[pstrFolderID];
            }
            // If the responses are equal, the children shown are current and nothing happens.
            if (currentJSONResponse != pstrJSONResponse)
            {
                this.Dispatcher.BeginInvoke(d = () =>
                {
                    System.Windows.Controls.TreeViewItem selectedFolderTVI = (System.Windows.Controls.TreeViewItem)ptreeviewItem;
                    lock (this.mobjFolderTreeDictionaryLock)
                    {
                        // Removing the entry makes the reload fetch from the server and cache the
                        // fresh reply, instead of showing the stale copy again.
                        mstrOutlookFolderTreeDictionary.Remove(pstrFolderID);
                    }
                    StartItemLoading(selectedFolderTVI, this.GetFolders, this.AddFolderItem);
                });
            }
        }
        /// <summary>
        /// Gets the drives.
        /// </summary>
        /// <param name="strParent">The string parent.</param>
        /// <returns>To get all physical and logical drivers</returns>
        private IEnumerable<string> GetDrives(string strParent)
        {
            return Directory.GetLogicalDrives();
        }

        /// <summary>
        /// Adds the folder item.
        /// </summary>
        /// <param name="tviParent">The TVI parent.</param>
        /// <param name="strPath">The string path.</param>
        private void AddFolderItem(System.Windows.Controls.TreeViewItem tviParent, string strPath)
        {
            // Empty entries from LoadSubItems add nothing.
            if (strPath == null || strPath == string.Empty)
            {
                return;
            }
            string[] TagValues = Regex.Split(strPath, "‡!");
            MyTreeItem newItem = new MyTreeItem(
                TagValues[0],
                TagValues[1],
                TagValues[2],
                TagValues[3],
                TagValues[4]);
            string strImage = null;
            // The icon is chosen from relID, which is field 4: the site icon for ROOT, a named
            // icon for each special listing, and otherwise the raw field value, so G gives the
            // group icon and an unknown value the plain folder icon.
            if (newItem.RelID.ToUpper() == "ROOT")
            {
                strImage = "/BrisaTix;component/Resources/FenroDor.ico";
            }
            else
            {
                switch (newItem.RelID.Trim().ToUpper())
                {
                    case "CLOUD":
                        strImage = "/BrisaTix;component/Resources/folder_cloud.png";
                        break;
                    case "RECENT":
                        strImage = "/BrisaTix;component/Resources/folder_recent.png";
                        break;
                    case "SHARED":
                        strImage = "/BrisaTix;component/Resources/folder_shared.png";
                        break;
                    case "SHARED_WITH_ME":
                        strImage = "/BrisaTix;component/Resources/folder_shared_with_me.png";
                        break;
                    case "TINYTAKE":
                    case "SIMPLESHARE":
                        strImage = "/BrisaTix;component/Resources/folder_simpleshare.png";
                        break;
                    case "GROUP":
                        strImage = "/BrisaTix;component/Resources/folder_group.png";
                        break;
                    case "PROJECT":
                        strImage = "/BrisaTix;component/Resources/folder_project.png";
                        break;
                    case "UPLOADED":
                        strImage = "/BrisaTix;component/Resources/folder_uploaded.png";
                        break;
                    case "VIEWED":
                        strImage = "/BrisaTix;component/Resources/folder_viewed.png";
                        break;
                    case "OWNED":
                        strImage = "/BrisaTix;component/Resources/folder_owned.png";
                        break;
                    case "OPPORTUNITY":
                        strImage = "/BrisaTix;component/Resources/folder_opportunity.png";
                        break;
                    case "INTRANET":
                        strImage = "/BrisaTix;component/Resources/fldr_intranet.png";
                        break;
                    case "DEPARTMENT":
                        strImage = "/BrisaTix;component/Resources/fldr_dept.png";
                        break;
                    case "PUBLIC_DRIVE":
                        strImage = "/BrisaTix;component/Resources/folder_simpleshare.png";
                        break;
                    default:
                        // Field 4 is compared again without trimming or upper-casing, so case
                        // matters here.
                        if (TagValues.Length > 4)
                        {
                            switch (TagValues[4].ToString())
                            {
                                case "W":
                                    strImage = "/BrisaTix;component/Resources/folder_myworkfolder.png";
                                    break;
                                case "CLOUD":
                                    strImage = "/BrisaTix;component/Resources/folder_cloud.png";
                                    break;
                                case "G":
                                    strImage = "/BrisaTix;component/Resources/folder_group.png";
                                    break;
                                case "R":
                                case "S":
                                    // A sixth field would hold a sharing type, where values above
                                    // 1 pick the shared icon and a non-numeric value makes
                                    // Convert.ToInt16 throw. Tags built by GetFolders have five
                                    // fields, so they get the work-folder icon.
                                    if (TagValues.Length > 5)
                                    {
                                        Int16 SharingType = Convert.ToInt16(TagValues[5].ToString());
                                        if (SharingType > 1)
                                        {
                                            strImage = "/BrisaTix;component/Resources/folder_privateshared.png";
                                        }
                                        else
                                        {
                                            strImage = "/BrisaTix;component/Resources/folder_myworkfolder.png";
                                        }
                                    }
                                    else
                                    {
                                        strImage = "/BrisaTix;component/Resources/folder_myworkfolder.png";
                                    }
                                    break;
                                default:
                                    strImage = "/BrisaTix;component/Resources/folder.PNG";
                                    break;
                            }
                        }
                        else
                        {
                            strImage = "/BrisaTix;component/Resources/folder.PNG";
                        }
                        break;
                }
            }
            this.IntAddItem(tviParent, newItem.folderName, strPath, strImage);
        }

        /// <summary>
        /// Adds the drive item.
        /// </summary>
        /// <param name="tviParent">The TVI parent.</param>
        /// <param name="strPath">The string path.</param>
        private void AddDriveItem(System.Windows.Controls.TreeViewItem tviParent, string strPath)
        {
        }

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="tviParent">The TVI parent.</param>
        /// <param name="strName">The string name.</param>
        /// <param name="strpath">The strpath.</param>
        /// <param name="strImageName">Name of the string image.</param>
        private void IntAddItem(System.Windows.Controls.TreeViewItem tviParent, string strName, string strpath, string strImageName)
        {
            // Every child starts with a placeholder and the expand handler, so it loads its own
            // children the first time it is expanded.
            System.Windows.Controls.TreeViewItem tviCurrent = new System.Windows.Controls.TreeViewItem();
            tviCurrent.Header = strName;
            tviCurrent.Tag = strpath;
            tviCurrent.Items.Add(_dummyNode);
            tviCurrent.Expanded += this.OnFolder_Expanded;
            TreeViewItemProps.SetItemImageName(tviCurrent, strImageName);
            TreeViewItemProps.SetIsLoading(tviCurrent, false);

            // Matches by header text only, so the first child added with that name is selected and
            // the name is then cleared.
            if (strName == this.selectedItemName)
            {
                tviCurrent.IsSelected = true;
                this.selectedItemName = string.Empty;
            }
            tviParent.Items.Add(tviCurrent);
        }

        /// <summary>
        /// DEL_s the load.
        /// </summary>
        /// <param name="tviLoad">The TVI load.</param>
        /// <param name="strPath">The string path.</param>
        /// <param name="actGetItems">The act get items.</param>
        /// <param name="actAddSubItem">The act add sub item.</param>
        private delegate void DEL_Loader(System.Windows.Controls.TreeViewItem tviLoad, string strPath, DEL_GetItems actGetItems, DEL_AddSubItem actAddSubItem);

        /// <summary>
        /// DEL_s the sub item.
        /// </summary>
        /// <param name="tviParent">The TVI parent.</param>
        /// <param name="strPath">The string path.</param>
        private delegate void DEL_AddSubItem(System.Windows.Controls.TreeViewItem tviParent, string strPath);

        /// <summary>
        /// DEL_s the get items.
        /// </summary>
        /// <param name="strParent">The string parent.</param>
        /// <returns>Method for Call back</returns>
        private delegate IEnumerable<string> DEL_GetItems(string strParent);

        /// <summary>
        /// Processes the async callback.
        /// </summary>
        /// <param name="iAR">The i ar.</param>
        private void ProcessAsyncCallback(IAsyncResult iAR)
        {
            // Runs on the pool thread when the load ends, and moves EndInvoke to the UI thread.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { this.ProcessEndInvoke(iAR); }));
        }

        /// <summary>
        /// Processes the end invoke.
        /// </summary>
        /// <param name="iAR">The i ar.</param>
        private void ProcessEndInvoke(IAsyncResult iAR)
        {
            try
            {
                DEL_Loader actLoad = (DEL_Loader)iAR.AsyncState;
                // EndInvoke completes the asynchronous call and rethrows any exception from
                // LoadSubItems, which is discarded here.
                actLoad.EndInvoke(iAR);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the Click event of the btnCancelLoad control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCancelLoad_Click(object sender, RoutedEventArgs e)
        {
            Button btnSender = e.OriginalSource as Button;
            if (btnSender != null)
            {
                System.Windows.Controls.TreeViewItem tviLoader = btnSender.Tag as System.Windows.Controls.TreeViewItem;
                if (tviLoader != null)
                {
                    // The item's cancel flag is set in any case, but the dictionary entry that
                    // LoadSubItems checks is changed only while the item is still loading.
                    TreeViewItemProps.SetIsCanceled(tviLoader, true);

                    bool bLocked = false;
                    try
                    {
                        Monitor.Enter(this.m_dic_ItemsExecuting, ref bLocked);

                        if (this.m_dic_ItemsExecuting.ContainsKey(tviLoader))
                        {
                            this.m_dic_ItemsExecuting[tviLoader] = true;
                        }
                    }
                    finally
                    {
                        if (bLocked)
                        {
                            Monitor.Exit(this.m_dic_ItemsExecuting);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the btnReload control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            Button btnSender = e.OriginalSource as Button;
            if (btnSender != null)
            {
                System.Windows.Controls.TreeViewItem tviLoader = btnSender.Tag as System.Windows.Controls.TreeViewItem;

                if (tviLoader != null)
                {
                    // Collapsing and expanding again raises Expanded once more. OnFolder_Expanded
                    // starts a new load only if the item is no longer marked loaded, for example
                    // after a failed or cancelled load.
                    tviLoader.IsExpanded = false;
                    tviLoader.IsExpanded = true;
                }
            }
        }
        #endregion
        #endregion

        private string trimmedString(string pselectedPath)
        {

            string rPath = string.Empty;

            return rPath;



        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // subscription added in Window_Loaded.
            mobjBackgroundManager.RefreshEvent -= new BackgroundFolderFetchTask.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
        }
    }
}
