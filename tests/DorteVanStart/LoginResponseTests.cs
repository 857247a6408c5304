/*
 * These tests play canned login replies through SoldaFenWrapper.NotifyReponse and catch what
 * arrives on the connector's LoginResponseEvent. Deliver places the reply in strResponse of an
 * ETransLogin request instead of taking it from a server, and the event is caught in the same
 * call. A user reply passes through unchanged, and an error reply becomes its code and message
 * joined by '‡'. On the first try an authentication error clears the cookie and the session id and
 * raises the invalid-credentials event. A retry gets the joined text and no event. The tests share
 * the chat collection because they change static Constants values.
 */
using DorteVan;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanStart
{
    /// <summary>
    /// The login reply as the connector hands it to the login screen (SoldaFenWrapper.NotifyReponse
    /// for ETransLogin, then FenroDorJsonConnector.LoginResponseEvent, which UC_LoginScreen.OnLoggedIn
    /// handles).
    /// </summary>
    [Collection(FenroDor.Tests.DorteVanChat.ChatCollection.Name)]
    public class LoginResponseTests
    {
        /// <summary>
        /// The server name is only used to build addresses: nothing in these tests connects to it.
        /// </summary>
        private const string Server = "https://login.test";

        private static SoldaFen Deliver(string reply, bool isRetry = false)
        {
            FenroDorJsonConnector connector = new FenroDorJsonConnector(Server);
            SoldaFenWrapper wrapper = SoldaFenWrapper.GetInstance(connector, false, Server, Server + "/api/login.json");
            SoldaFen request = new SoldaFen(Server, Server + "/api/login.json", connector);
            // The request already carries a reply, so NotifyReponse works only on strResponse and
            // never fetches one.
            request.requestData = new RequestData
            {
                transactionType = TransactionType.ETransLogin,
                strResponse = reply,
                isRetry = isRetry,
                userID = "ann@login.test",
                password = "pw"
            };
            SoldaFen delivered = null;
            // The handler is attached before NotifyReponse. The assertion right after the call
            // requires the event to have fired during that call, with the same request object.
            connector.LoginResponseEvent += sender => delivered = (SoldaFen)sender;

            wrapper.NotifyReponse(request);

            Assert.Same(request, delivered);
            return delivered;
        }

        [Fact]
        public void AUserReply_ReachesTheLoginScreenAsSent()
        {
            // COOKIE is static and other tests change it, so each test sets the value it starts
            // from.
            Constants.COOKIE = string.Empty;
            string reply = "{\"ms_response\":{\"user\":{\"id\":\"42\",\"name\":\"Ann\",\"session_id\":\"s1\",\"push_url\":\"127.0.0.1:5222\"}}}";

            SoldaFen delivered = Deliver(reply);

            Assert.Equal(reply, delivered.requestData.strResponse);
            // A check that the unchanged reply still parses: GetDataSetFromJSON gives a "user"
            // table whose first row has id "42".
            Assert.Equal("42", new FenroDorJsonConnector(Server).GetDataSetFromJSON(delivered.requestData.strResponse).Tables["user"].Rows[0]["id"]);
        }

        [Fact]
        public void AnErrorReply_BecomesCodeAndMessage()
        {
            Constants.COOKIE = string.Empty;

            SoldaFen delivered = Deliver("{\"ms_errors\":{\"error\":{\"error_code\":\"USER_DEACTIVATED\",\"message\":\"Your account is deactivated\"}}}");

            // The error reply is turned into error_code, then '‡', then message.
            Assert.Equal("USER_DEACTIVATED‡Your account is deactivated", delivered.requestData.strResponse);
        }

        [Fact]
        public void AWrongPassword_ClearsTheSessionAndRaisesTheInvalidCredentialsEvent_OnTheFirstTryOnly()
        {
            string reply = "{\"ms_errors\":{\"error\":{\"error_code\":\"AUTHENTICATION_ERROR\",\"message\":\"Invalid user name or password\"}}}";
            int raised = 0;
            InvalidSessionHandler.NotifyInvalidUsernamePasswordEvent handler = sender => raised++;
            InvalidSessionHandler.invalidUsernamePasswordEvent += handler;
            try
            {
                // Old cookie and session values are put in first so that clearing them can be
                // seen.
                Constants.COOKIE = "_felix_session_id=old";
                Constants.SESSION_ID = "old";
                SoldaFen delivered = Deliver(reply);

                Assert.Equal(1, raised);
                Assert.Equal(string.Empty, Constants.COOKIE);
                Assert.Equal(string.Empty, Constants.SESSION_ID);
                // On the first try the code goes into strServerError, not into strResponse.
                Assert.Equal("AUTHENTICATION_ERROR", delivered.requestData.strServerError);
                // The screen gets the reply itself, not code and message.
                Assert.Equal(reply, delivered.requestData.strResponse);

                Constants.COOKIE = string.Empty;
                // With isRetry set, the raised count stays at 1 and the reply is joined as
                // code‡message, the same as for other errors.
                SoldaFen retried = Deliver(reply, true);

                Assert.Equal(1, raised);
                Assert.Equal("AUTHENTICATION_ERROR‡Invalid user name or password", retried.requestData.strResponse);
            }
            finally
            {
                // The handler is removed in finally so that it cannot count events raised by later
                // tests.
                InvalidSessionHandler.invalidUsernamePasswordEvent -= handler;
                Constants.COOKIE = string.Empty;
                Constants.SESSION_ID = string.Empty;
            }
        }
    }
}
