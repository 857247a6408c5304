using System.Collections.Concurrent;
using DorteVan;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanFeeds
{
    /// <summary>
    /// An invitation as the invite screens send it (FenroDorJsonConnector.sendFenroDorInvitation to
    /// /api/users.json), through the connector's request queue to a server on this machine that does not
    /// answer; the answer event carries the request that was sent.
    /// </summary>
    // Constants.loggedInState, the queue's gate, is also set by the chat connector tests.
    [Collection("DorteVan chat")]
    public class InvitationRequestTests
    {
        [Fact]
        public void TheInvitationCarriesTheNoteAndTheAddressesAndItsAnswerComesBack()
        {
            int loggedInState = Constants.loggedInState;
            Constants.loggedInState = (int)Constants.ControlStatus.NormalLogin;
            try
            {
                BlockingCollection<SoldaFen> answers = new BlockingCollection<SoldaFen>();
                FenroDorJsonConnector connector = new FenroDorJsonConnector("https://127.0.0.1:1");
                connector.SendFenroDorInvitationResponseEvent += sender => answers.Add((SoldaFen)sender);

                connector.sendFenroDorInvitation("https://127.0.0.1:1/api/users.json", "\"ann@example.org\",\"bo@example.org\"", "Join \"us\"\r\nthere", false);

                SoldaFen answer;
                Assert.True(answers.TryTake(out answer, 20000), "the invitation's answer event did not come");
                Assert.Equal("POST", answer.requestData.strRequestMethod);
                Assert.Equal("{\"ms_request\":{\"user\":{\"personal_note\":\"Join%20%26%2334%3Bus%26%2334%3B%0Athere\",\"email\":{\"ids\":[\"ann@example.org\",\"bo@example.org\"]}}}}",
                    answer.requestData.strRequestText);
                Assert.Equal("\"ann@example.org\",\"bo@example.org\"", answer.requestData.strOffsetValue);
            }
            finally
            {
                Constants.loggedInState = loggedInState;
            }
        }
    }
}
