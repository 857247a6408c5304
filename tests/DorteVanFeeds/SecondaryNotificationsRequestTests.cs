using System;
using System.Collections.Concurrent;
using DorteVan;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanFeeds
{
    /// <summary>
    /// Preferences › General "Turn On Secondary notifications" (FenroDorJsonConnector.setPushOnDesktopFlag
    /// with the value chosen), through the connector's request queue without a network: the request carries
    /// the chosen value, and its answer carries the value before the change, which the answer's handler
    /// (MainFrame_Push_Socket.OnSetPushOnDesktopAPIResponse) keeps on an error and turns over on a success.
    /// </summary>
    // Constants.loggedInState and the network flag, the queue's gates, are also set by the chat tests.
    [Collection("DorteVan chat")]
    public class SecondaryNotificationsRequestTests
    {
        [Fact]
        public void TurningThemOnSendsOnAndTheAnswerKeepsTheValueBeforeTheChange()
        {
            int loggedInState = Constants.loggedInState;
            bool networkState = SoldaFenWrapper.mblnIsNetWorkConnected;
            Constants.loggedInState = Constants.LoginStatus.LOGGED_IN;
            SoldaFenWrapper.mblnIsNetWorkConnected = false;
            try
            {
                BlockingCollection<SoldaFen> answers = new BlockingCollection<SoldaFen>();
                FenroDorJsonConnector connector = new FenroDorJsonConnector("https://127.0.0.1:1");
                connector.PushOnDesktopFeedResponseEvent += sender => answers.Add((SoldaFen)sender);

                connector.setPushOnDesktopFlag(true);

                SoldaFen answer;
                Assert.True(answers.TryTake(out answer, TimeSpan.FromSeconds(10)), "the answer event did not come");
                Assert.Equal("{\"ms_request\":{\"transaction_id\":\"\", \"push_on_desktop\":\"true\"}}", answer.requestData.strRequestText);
                Assert.False(answer.requestData.updateUI);
            }
            finally
            {
                Constants.loggedInState = loggedInState;
                SoldaFenWrapper.mblnIsNetWorkConnected = networkState;
            }
        }
    }
}
