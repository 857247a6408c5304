using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BrisaTix;
using Xunit;

namespace FenroDor.Tests.OutlookAddIn
{
    public class FolderFetchQueueTests
    {
        /// <summary>
        /// The folder picker asks the background task to fetch a folder again each time it serves
        /// the folder from its cache. A folder already waiting in the queue is not queued twice;
        /// each request is fetched and reported with its folder and tree item. While the first
        /// report is held, three more requests for one folder wait: only one of them is fetched.
        /// </summary>
        [Fact]
        public void AFolderWaitingInTheQueueIsNotQueuedAgain()
        {
            string siteURL = "https://127.0.0.1:" + ClosedLoopbackPort();
            BackgroundFolderFetchTask task = new BackgroundFolderFetchTask();
            // The worker the constructor starts finds the queue empty and stops.
            Thread.Sleep(500);

            List<string> reported = new List<string>();
            ManualResetEvent firstReported = new ManualResetEvent(false);
            ManualResetEvent release = new ManualResetEvent(false);
            ManualResetEvent allReported = new ManualResetEvent(false);
            task.RefreshEvent += (sender, folderID, json, item) =>
            {
                lock (reported)
                {
                    reported.Add(folderID + "/" + item);
                    if (reported.Count == 2)
                    {
                        allReported.Set();
                    }
                }
                firstReported.Set();
                release.WaitOne();
            };

            task.AddListRequest("10", "_felix_session_id=S1", siteURL, "item10");
            Assert.True(firstReported.WaitOne(30000));
            task.AddListRequest("20", "_felix_session_id=S1", siteURL, "item20");
            task.AddListRequest("20", "_felix_session_id=S1", siteURL, "item20");
            task.AddListRequest("20", "_felix_session_id=S1", siteURL, "item20");
            release.Set();

            Assert.True(allReported.WaitOne(30000));
            Thread.Sleep(1000);
            Assert.Equal(new[] { "10/item10", "20/item20" }, reported);
        }

        private static int ClosedLoopbackPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
