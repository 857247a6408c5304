/*
 * Provides a dialog that creates a folder on the site, and a queue that fetches folder sync lists
 * in the background. When OK is clicked, the dialog checks the typed name against a set of
 * disallowed characters. It then runs createFolder on a thread-pool thread through an asynchronous
 * delegate call. createFolder posts its outcome through the Dispatcher to UpdateUI, which either
 * reports the error or records the name and closes the window. BackgroundFolderFetchTask keeps a
 * locked queue of UpdateList requests that one BackgroundWorker drains, raising RefreshEvent with
 * each JSON reply.
 */
using System;
using System.Data;
using System.Linq;

namespace BrisaTix
{
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.ComponentModel;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using System.Collections.Generic;
    using JSONConnector;
    using SeldaTra;

    public partial class AddFolderWindow : Window
    {
        /// <summary>
        /// Set by the constructors; btnOk_Click only validates and creates a folder when this is
        /// true.
        /// </summary>
        private bool mblnIsFolder;
        /// <summary>
        /// Signature matching createFolder, so it can be started with BeginInvoke off the UI
        /// thread.
        /// </summary>
        private delegate void DoWorkOneArgDelegate(string pstrFolderName, Site pObjSite);
        /// <summary>
        /// Signature matching UpdateUI: an error message, empty on success, plus a second string
        /// that is passed through.
        /// </summary>
        private delegate void DoWorkDelegate(string pstrURL, string pstrFolderURL);
        /// <summary>
        /// Set to true by UpdateUI just before Close, so the caller can read it after ShowDialog
        /// returns, together with FileName.
        /// </summary>
        public bool isFolderCreated = false;

        /// <summary>
        /// Must be set before OK is clicked, because btnOk_Click reads CurrentSite from it to
        /// choose the target site.
        /// </summary>
        public OutlookUploadAttachmentWindow uploadWindow { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Parent folder ID sent with the create request; when it is null, createFolder sends an
        /// empty string instead.
        /// </summary>
        public string parentFolderID { get; set; }

        /// <summary>
        /// The currentSite argument is not stored, because the site comes from uploadWindow at
        /// click time.
        /// </summary>
        public AddFolderWindow(bool pblnIsFolder, Site currentSite = null, string folderID = null)
        {
            InitializeComponent();
            this.mblnIsFolder = pblnIsFolder;
            this.parentFolderID = folderID;
        }

        public AddFolderWindow(bool pblnIsFolder)
        {
            InitializeComponent();
            this.mblnIsFolder = pblnIsFolder;

        }
        

        /// <summary>
        /// Disables OK and shows the wait cursor first, so a second click cannot start a duplicate
        /// request; each exit path restores both.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            btnOk.IsEnabled = false;
            Cursor = Cursors.Wait;
            string lstrURL = string.Empty;
            // Character class of disallowed characters; a single match anywhere in the name
            // rejects it. For example, "a/b" fails on the slash.
            string pstrRegExPattern = @"[~""#/\%&*:<>?{|}]";
            Regex regex = new Regex(pstrRegExPattern);
            if (this.mblnIsFolder)
            {
                // On a rejected name, the dialog stays open, focus returns to the text box and the
                // button is re-enabled.
                if (regex.IsMatch(txtFolderName.Text))
                {
                    MessageWindow objMessageWindow = new MessageWindow();
                    objMessageWindow.Show("Failed to create a new folder. The folder name '" + txtFolderName.Text + "' contains invalid characters. Please use a different name. Invalid characters include:~#%&*:<>?{|}/\". The name can't begin or end with dot and cannot contain consecutive dots.", "Invalid Character in Name", "Ok", "Error", "", false);
                    objMessageWindow.ShowDialog();
                    txtFolderName.Focus();
                    btnOk.IsEnabled = true;
                    Cursor = Cursors.Arrow;
                    return;
                }
                Site currentSite = this.uploadWindow.CurrentSite;
                DoWorkOneArgDelegate DoWorkOneArgDelegate = createFolder;
                // The name is trimmed before sending, so "  Docs " is created as "Docs". The
                // callback runs on a pool thread, and EndInvoke rethrows any exception raised
                // inside createFolder. That exception's message is therefore marshalled to
                // UpdateUI with an empty second argument.
                IAsyncResult call = DoWorkOneArgDelegate.BeginInvoke(txtFolderName.Text.Trim(), currentSite, ar =>
                {
                    try
                    {
                        DoWorkOneArgDelegate.EndInvoke(ar);
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoWorkDelegate(UpdateUI), ex.Message, string.Empty);
                    }
                }, null);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it only touches the UI through Dispatcher.BeginInvoke
        /// at the end. An exception thrown here is caught by the callback in btnOk_Click instead.
        /// </summary>
        private void createFolder(string pstrFolderName, Site pobjSite)
        {
            string error = string.Empty;
            string spath = string.Empty;
            string lstrFolderURL = string.Empty;
            string pstrParentFolderID = string.Empty;
            string pstrErrorMesage = string.Empty;

            string pstrURL = pobjSite.URL;
            if (this.parentFolderID != null)
            {
                pstrParentFolderID = this.parentFolderID;
            }

            string pstrUserID = pobjSite.UserID;
            string pstrPassword = pobjSite.Password;
            string pstrDomain = pobjSite.Domain;
            // Every request in this class uses the shared cookie constant rather than a cookie
            // taken from the Site.
            string pstrCookieContainer = SeldaTra.Constants.COOKIE;
            bool pisAppSite = pobjSite.isFenroDorite;

            FenroDorJsonConnector objFenroDorJsonConnector = null;
            objFenroDorJsonConnector = new FenroDorJsonConnector(pstrURL);

            string folderContent = objFenroDorJsonConnector.createFolder(pstrFolderName, pstrParentFolderID, pstrCookieContainer);

            // The JSON reply is parsed into a DataSet. Success is inferred from the absence of an
            // "error" table, so a null DataSet also counts as success.
            DataSet createFolderResponse = objFenroDorJsonConnector.GetDataSetFromJSON(folderContent);

            if (createFolderResponse != null)
            {
                if (createFolderResponse.Tables.Contains("error"))
                {
                    DataTable errorTable = createFolderResponse.Tables["error"];
                    // Only the first row of the error table is read. If that row's message is
                    // empty, the generic text below is used instead.
                    string errorMessage = errorTable.Rows[0]["message"].ToString();
                    if (errorMessage != string.Empty)
                    {
                        pstrErrorMesage = errorMessage;
                    }
                    else
                    {
                        pstrErrorMesage = "Failed to create a new folder.";
                    }

                }
            }
            // Reports back to the UI thread. An empty pstrErrorMesage tells UpdateUI that creation
            // succeeded.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoWorkDelegate(UpdateUI), pstrErrorMesage, pstrParentFolderID);
        }

        /// <summary>
        /// Runs on the UI thread. The second parameter receives the parent folder ID from
        /// createFolder, or an empty string from the failure callback.
        /// </summary>
        private void UpdateUI(string pstrErrorMesage, string pstrFolderURL)
        {
            // A non-empty message keeps the dialog open so the user can edit the name and try
            // again.
            if (pstrErrorMesage != string.Empty)
            {
                URLLookUpDictionary.GetMangoURL(pstrFolderURL);
                string mobjBrandName = "FenroDor";
                MessageWindow objMessageWindow = new MessageWindow();
                objMessageWindow.Show(pstrErrorMesage, mobjBrandName, "Ok", "Exclamation", "", false);
                objMessageWindow.ShowDialog();
                txtFolderName.Focus();
                btnOk.IsEnabled = true;
            }
            else
            {
                // The stored name is trimmed to match the name that was sent to the server.
                this.FileName = txtFolderName.Text.Trim();
                this.isFolderCreated = true;
                Close();
            }
            Cursor = Cursors.Arrow;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Keeps OK disabled while the box is empty. Whitespace-only text still enables it, and
        /// that text is trimmed when sent.
        /// </summary>
        private void txtFolderName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.txtFolderName.Text != string.Empty)
            {
                btnOk.IsEnabled = true;
            }
            else
            {
                btnOk.IsEnabled = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            btnOk.IsEnabled = false;
            txtFolderName.Focus();
        }
}

/// <summary>
/// Serialises folder-list fetches onto one BackgroundWorker. Requests go into a queue guarded by
/// lock(this), and DoWork keeps dequeuing until the queue is empty.
/// </summary>
public class BackgroundFolderFetchTask
    {
        /// <summary>
        /// Handlers are invoked from DoWork, which runs on a background thread, so any UI work
        /// inside them must be marshalled by the subscriber.
        /// </summary>
        public delegate void NotifyRefreshEvent(object sender, string pstrFolderID, string jsonResponse, object selectedItem);
        public event NotifyRefreshEvent RefreshEvent;
        Queue<UpdateList> backgroundQueue;
        BackgroundWorker backroundWorker = null;
        FenroDorJsonConnector mobjConnector = null;
        /// <summary>
        /// Starts the worker at once. With an empty queue, DoWork finds nothing and returns
        /// immediately.
        /// </summary>
        public BackgroundFolderFetchTask()
        {
            this.backgroundQueue = new Queue<UpdateList>();
            this.backroundWorker = new BackgroundWorker();
            this.backroundWorker.DoWork += new DoWorkEventHandler(backroundWorker_DoWork);
            this.backroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backroundWorker_RunWorkerCompleted);
            this.backroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Queues a fetch unless a request for the same trimmed FolderID is already waiting.
        /// FolderID must be non-null because Trim is called on it. A request that has already been
        /// dequeued is not counted, so a folder being fetched can be queued again.
        /// </summary>
        public void AddListRequest(string pstrFolderID, string pstrCookie, string pstrSiteURL,object pselectedItem)
        {
            int count = 0;
            
            UpdateList objListUpdateReq = new UpdateList();
            objListUpdateReq.FolderID = pstrFolderID;
            objListUpdateReq.Cookies = pstrCookie;
            objListUpdateReq.SiteUrl = pstrSiteURL;
            objListUpdateReq.selectedItem = pselectedItem;

            lock (this)
            {
                if (this.backgroundQueue != null)
                {
                    if (this.backgroundQueue.Count > 0)
                    {
                        foreach (UpdateList objFolderUpdateReq in this.backgroundQueue)
                        {
                            // Compares trimmed IDs, so "12" and " 12 " count as the same folder.
                            if (objFolderUpdateReq.FolderID.Trim() == objListUpdateReq.FolderID.Trim())
                            {
                                count++;
                            }
                        }
                    }
                }

                if (count == 0)
                {
                    this.backgroundQueue.Enqueue(objListUpdateReq);
                    // Calling RunWorkerAsync on a busy worker throws, hence the IsBusy check. A
                    // busy worker will pick up the new item in its loop.
                    if (!this.backroundWorker.IsBusy)
                    {
                        this.backroundWorker.RunWorkerAsync();
                    }
                }
            }
        }

        public void RunBackgroundWorker()
        {
            if (!this.backroundWorker.IsBusy)
            {
                this.backroundWorker.RunWorkerAsync();
            }
        }

        private void backroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (this)
            {
                // Restarts the worker for an item that was queued while DoWork was finishing but
                // IsBusy still reported true.
                if (this.backgroundQueue.Count > 0 && !this.backroundWorker.IsBusy)
                {
                    this.backroundWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Dequeues under the lock but performs the network call outside it, so AddListRequest is
        /// not blocked during the fetch.
        /// </summary>
        void backroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool isProcess = true;
            while (isProcess)
            {
                UpdateList listUpdateReq = null;
                lock (this)
                {
                    if (this.backgroundQueue.Count > 0)
                    {
                        listUpdateReq = this.backgroundQueue.Dequeue();
                    }
                    else
                    {
                        isProcess = false;
                    }
                }
                // Each request has its own try block, so a failed fetch is logged and the loop
                // moves on to the next queued request.
                try
                {
                    if (listUpdateReq != null)
                    {
                        string lstrFolderID = string.Empty;
                        string jsonResponse = string.Empty;
                        // A new connector is built per request because each request can carry a
                        // different site URL.
                        mobjConnector = new FenroDorJsonConnector(listUpdateReq.SiteUrl);

                        jsonResponse = mobjConnector.GetFolderSyncList(listUpdateReq.Cookies, listUpdateReq.FolderID);
                        lstrFolderID = listUpdateReq.FolderID;

                        if (RefreshEvent != null)
                        {
                            RefreshEvent(this, lstrFolderID, jsonResponse, listUpdateReq.selectedItem);
                        }
                    }
                }
                catch (Exception ec)
                {
                    SeldaTra.Helper.WriteToLogFile("BackGroundManager.cs_backroundWorker_DoWork():- " + ec.Message.ToString(), LoggingLevel.Error, null, true);
                }
            }
        }
    }

    /// <summary>
    /// One queued fetch request. selectedItem is passed back unchanged in RefreshEvent.
    /// </summary>
    public class UpdateList
    {
        public string FolderID;
        public string Cookies;
        public string SiteUrl;
        public object selectedItem;
    }

    internal static class Extensions
    {
        /// <summary>
        /// A shorthand for string.Format; for example, "{0}-{1}".FormatWith(1, 2) gives "1-2".
        /// </summary>
        public static string FormatWith(this string s, params object[] args)
        {
            return string.Format(s, args);
        }
    }
}
