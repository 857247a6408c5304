/*
 * Fetches folder lists off the UI thread. AddListRequest looks up the site URL from the site name
 * and queues a request, unless one for the same folder is already waiting, then makes sure the
 * BackgroundWorker is running. The worker drains the queue one item at a time, calls
 * Connector.GetList for each and raises RefreshEvent with the folder ID and the resulting
 * DataTable. Callers and the worker thread share the queue, so every access happens inside lock
 * (this). When the queue is empty the worker exits, and the next AddListRequest or
 * RunBackgroundWorker call starts it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using SeldaTra;

namespace OfficeConnectUI
{
    public class BackgroundManager
    {
        #region Variables
        /// <summary>
        /// Pending requests in arrival order. AddListRequest and the worker thread both use it, so
        /// it is only touched under lock (this).
        /// </summary>
        private Queue<UpdateList> backgroundQueue;
        private BackgroundWorker backroundWorker;
        private FenroDorSites mobjFenroDorSites;
        private Connector mobjConnector;
        #endregion

        #region Events
        public delegate void NotifyRefreshEvent(object sender, string pstrFolderID, DataTable pdtList);
        /// <summary>
        /// Raised from DoWork on a thread-pool thread, not the UI thread, so handlers that update
        /// controls have to marshal back to the UI thread themselves.
        /// </summary>
        public event NotifyRefreshEvent RefreshEvent;
        #endregion

        #region Constructor
        public BackgroundManager()
        {
            backgroundQueue = new Queue<UpdateList>();
            backroundWorker = new BackgroundWorker();
            backroundWorker.DoWork += new DoWorkEventHandler(backroundWorker_DoWork);
            // Started while the queue is still empty, so this first run exits at once; the IsBusy
            // checks in AddListRequest and RunBackgroundWorker start it again when work arrives.
            backroundWorker.RunWorkerAsync();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Queues a request for the list of a folder unless the folder is already queued
        /// </summary>
        /// <param name="pstrFolderID"></param>
        /// <param name="pstrCookie"></param>
        /// <param name="pstrFileType"></param>
        /// <param name="pstrSiteName"></param>
        /// <param name="pblnIsRefresh"></param>
        public void AddListRequest(string pstrFolderID, string pstrCookie, string pstrFileType, string pstrSiteName, bool pblnIsRefresh)
        {
            int lintSameFolderCount = 0;
            UpdateList lobjUpdateList = new UpdateList();
            mobjFenroDorSites = new FenroDorSites();
            foreach (SiteOffice lobjSite in mobjFenroDorSites.Sites)
            {
                // Names are compared trimmed and case-insensitively. If no site matches, SiteUrl
                // stays null and that null is what the Connector is later built with.
                if (lobjSite.Name.Trim().ToUpper() == pstrSiteName.Trim().ToUpper())
                {
                    lobjUpdateList.SiteUrl = lobjSite.URL.Trim();
                    break;
                }
            }
            lobjUpdateList.FolderID = pstrFolderID;
            lobjUpdateList.Cookies = pstrCookie;
            lobjUpdateList.FilType = pstrFileType;
            lobjUpdateList.SiteName = pstrSiteName;
            lobjUpdateList.IsRefresh = pblnIsRefresh;

            lock (this)
            {
                if (backgroundQueue != null && backgroundQueue.Count > 0)
                {
                    // Only requests still waiting count as duplicates; one already dequeued and
                    // being fetched does not. Example: the queue holds folder "A " and a request
                    // for "A" arrives; both trim to "A", the count becomes 1 and nothing is added.
                    foreach (UpdateList lobjQueued in backgroundQueue)
                    {
                        if (lobjQueued.FolderID.Trim() == lobjUpdateList.FolderID.Trim())
                        {
                            lintSameFolderCount++;
                        }
                    }
                }
                if (lintSameFolderCount == 0)
                {
                    backgroundQueue.Enqueue(lobjUpdateList);
                    // RunWorkerAsync throws while the worker is already running, hence the IsBusy
                    // check.
                    if (!backroundWorker.IsBusy)
                    {
                        backroundWorker.RunWorkerAsync();
                    }
                }
            }
        }

        public void RunBackgroundWorker()
        {
            if (!backroundWorker.IsBusy)
            {
                backroundWorker.RunWorkerAsync();
            }
        }

        private void backroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool lblnContinue = true;
            while (lblnContinue)
            {
                UpdateList lobjUpdateList = null;
                // The item is dequeued under the lock but fetched outside it, so a slow GetList
                // does not block AddListRequest.
                lock (this)
                {
                    if (backgroundQueue.Count > 0)
                    {
                        lobjUpdateList = backgroundQueue.Dequeue();
                    }
                    else
                    {
                        lblnContinue = false;
                    }
                }
                // Each item has its own try block, so a failing fetch is logged and the loop goes
                // on to the next request.
                try
                {
                    if (lobjUpdateList != null)
                    {
                        string lstrFolderID = string.Empty;
                        DataTable ldtList = null;
                        mobjConnector = new Connector(lobjUpdateList.SiteUrl);
                        ldtList = mobjConnector.GetList(lobjUpdateList.FolderID, lobjUpdateList.Cookies, lobjUpdateList.FilType, lobjUpdateList.SiteName, lobjUpdateList.IsRefresh);
                        lstrFolderID = lobjUpdateList.FolderID;
                        if (RefreshEvent != null)
                        {
                            RefreshEvent(this, lstrFolderID, ldtList);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("BackGroundManager.cs_backroundWorker_DoWork():- " + ex.Message.ToString(), LoggingLevel.Error, null, true);
                }
            }
        }
        #endregion
    }

    public class UpdateList
    {
        public string FolderID;
        public string Cookies;
        public string FilType;
        public string SiteName;
        public string SiteUrl;
        public bool IsRefresh;
    }
}
