/*
 * These tests exercise the HTTP layer against servers on loopback ports that are free at the time.
 * A TcpListener looks at the first byte the JSON connector sends. HttpListener servers check
 * cookie handling in SoldaFen.GetResponse and the version read by GetResponseStream. Each server
 * runs on its own Task so that serving and the request overlap. Every wait is limited to 30
 * seconds, so a hang fails the test instead of blocking it. The listeners are stopped in finally.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using JSONConnector;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.JSONConnector
{
    public class RequestTests
    {
        /// <summary>
        /// The account's address says http; what reaches the loopback server is a TLS handshake
        /// (record type 0x16), never a plain-text request. The handshake can't complete: the
        /// connector takes only a certificate without policy errors, and no such one exists for
        /// a server on this machine.
        /// </summary>
        [Fact]
        public void TheConnectorSpeaksTlsToAnHttpAccountAddress()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                // The accept is started before the request so that the incoming connection is
                // caught.
                Task<TcpClient> accepted = listener.AcceptTcpClientAsync();
                var connector = new FenroDorJsonConnector("http://127.0.0.1:" + port);
                // The connector sends nothing while the machine reports no network.
                SoldaFenWrapper.mblnIsNetWorkConnected = true;
                SoldaFenWrapper.mblnIsOnlineMode = true;

                // The call runs on a Task because it blocks until the handshake fails, while this
                // thread has to read from the accepted socket.
                Task<string> call = Task.Run(() => connector.GetFolderSyncList("_felix_session_id=S1"));

                Assert.True(accepted.Wait(30000));
                using (TcpClient client = accepted.Result)
                {
                    Assert.Equal(0x16, client.GetStream().ReadByte());
                }
                // The test only requires the call to finish. What it returns after the failed
                // handshake is not checked.
                Assert.True(call.Wait(30000));
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Cookie handling of one request, against a plain loopback server: SoldaFen is given the
        /// address as it is (the wrapper makes it https in the program).
        /// </summary>
        [Fact]
        public void LoginSendsTheMachineCookieAndKeepsTheSessionCookie()
        {
            string server;
            HttpListener listener = StartLoopbackListener(out server);
            try
            {
                // With an empty cookie, the first request sends "user_link_id=" followed by this
                // id, which is why the id is set here.
                Constants.SYNC_COMPUTER_UNIQUE_ID = "MACHINE-7";
                var cookies = new string[2];
                Task serve = Task.Run(() =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        cookies[i] = context.Request.Headers["Cookie"];
                        // Each response sets a different session value, S0 and then S1, so the
                        // test can tell which one the client kept.
                        context.Response.Headers.Add("Set-Cookie", "_felix_session_id=S" + i + "; path=/; HttpOnly");
                        byte[] body = Encoding.UTF8.GetBytes("{\"ms_response\":{\"id\":\"1\"}}");
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                string cookie = string.Empty;
                string error;
                // The cookie is passed by ref and starts empty. Afterwards it holds only
                // "_felix_session_id=S0", without the path and HttpOnly attributes.
                string reply = new SoldaFen(server, server + "/api/login.json", null).GetResponse("POST", "{}", ref cookie, out error);

                Assert.Equal("{\"ms_response\":{\"id\":\"1\"}}", reply);
                Assert.Equal("user_link_id=MACHINE-7", cookies[0]);
                Assert.Equal("_felix_session_id=S0", cookie);

                // The second request sends the kept session cookie instead of the machine cookie.
                // The S1 cookie in its response does not replace S0, as the next assertions show.
                new SoldaFen(server, server + "/api/folders.json", null).GetResponse("GET", string.Empty, ref cookie, out error);

                Assert.Equal("_felix_session_id=S0", cookies[1]);
                Assert.Equal("_felix_session_id=S0", cookie);
                Assert.True(serve.Wait(30000));
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// HttpListener prefixes need an actual port number. A TcpListener on port 0 finds a free
        /// port and is stopped again so that HttpListener can bind to that port.
        /// </summary>
        private static HttpListener StartLoopbackListener(out string server)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = "http://127.0.0.1:" + port;
            var listener = new HttpListener();
            // An HttpListener prefix has to end with '/'.
            listener.Prefixes.Add(server + "/");
            listener.Start();
            return listener;
        }

        /// <summary>
        /// A download reads the file's version from the final address, here its first query
        /// piece.
        /// </summary>
        [Fact]
        public void ADownloadReadsTheVersionFromTheFirstQueryPiece()
        {
            string server;
            HttpListener listener = StartLoopbackListener(out server);
            try
            {
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes("content");
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                int status, version;
                long length;
                string response = string.Empty;
                // The version 7 comes from file_version_no=7 in the query. The status and length
                // outputs are not checked.
                var download = new SoldaFen(server, server + "/api/files/5/download?file_version_no=7", null).GetResponseStream("GET", string.Empty, string.Empty, out status, out version, ref response, out length);

                Assert.NotNull(download);
                Assert.Equal(7, version);
                // Closing the download stream releases the connection, so the serving task can
                // finish.
                download.Close();
                Assert.True(serve.Wait(30000));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
