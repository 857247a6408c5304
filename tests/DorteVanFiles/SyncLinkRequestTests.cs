using System;
using System.Collections.Concurrent;
using DorteVan;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanFiles
{
    /// <summary>
    /// The link request of the sync tab's "Configure Sync" (Constants.SYNCSUMMARY) and of the folder
    /// choice (Constants.SYNCSETUP), through the connector's request queue without a network: each
    /// answer comes back on the event its screen listens to.
    /// </summary>
    // Constants.loggedInState and the network flag, the queue's gates, are also set by the chat tests.
    [Collection("DorteVan chat")]
    public class SyncLinkRequestTests
    {
        [Fact]
        public void EachScreensLinkRequestIsAnsweredOnItsOwnEvent()
        {
            int loggedInState = Constants.loggedInState;
            bool networkState = SoldaFenWrapper.mblnIsNetWorkConnected;
            Constants.loggedInState = Constants.LoginStatus.LOGGED_IN;
            SoldaFenWrapper.mblnIsNetWorkConnected = false;
            try
            {
                BlockingCollection<string> answers = new BlockingCollection<string>();
                FenroDorJsonConnector connector = new FenroDorJsonConnector("https://127.0.0.1:1");
                connector.CallLinkSyncApiResponseEvent += sender => answers.Add("relink " + ((SoldaFen)sender).requestData.transactionType);
                connector.CallLinkSyncApiSyncSummaryResponseEvent += sender => answers.Add("summary " + ((SoldaFen)sender).requestData.transactionType);
                connector.CallLinkSyncApiSyncSetupResponseEvent += sender => answers.Add("setup " + ((SoldaFen)sender).requestData.transactionType);

                string answer;
                connector.CallLinkSyncApi("computer-1", Constants.SYNCSUMMARY);
                Assert.True(answers.TryTake(out answer, TimeSpan.FromSeconds(10)));
                Assert.Equal("summary ETransLinkSyncSummary", answer);

                connector.CallLinkSyncApi("computer-1", Constants.SYNCSETUP);
                Assert.True(answers.TryTake(out answer, TimeSpan.FromSeconds(10)));
                Assert.Equal("setup ETransLinkSyncSetup", answer);
            }
            finally
            {
                Constants.loggedInState = loggedInState;
                SoldaFenWrapper.mblnIsNetWorkConnected = networkState;
            }
        }
    }
}
