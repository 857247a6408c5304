using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using NorroVo;
using NorroVo.Engine;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.Service
{
    /// <summary>
    /// The tests that use the local service port (DorteVanFiles' SocketEngine tests reconnect to it),
    /// run apart from the parallel tests: the service blocks a pool thread for 1.5 s after asking for
    /// the upstream link and takes the link as failed if its connect callback has not run by then,
    /// which a pool kept busy by other tests can delay that long.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ServicePortCollection
    {
        public const string Name = "Local service port";
    }

    [Collection(ServicePortCollection.Name)]
    public class ServiceCommandTests
    {
        /// <summary>Starts and stops the service the way the service host does.</summary>
        private class HostedService : Service1
        {
            /// <summary>
            /// The service port is one for the whole machine: while another process (another run of
            /// these tests) listens on it, OnStart only logs the failed bind, and the clients would
            /// reach that process's service. So this starts again until this service listens itself.
            /// </summary>
            public void Start()
            {
                FieldInfo socketServer = typeof(Service1).GetField("socketServer", BindingFlags.NonPublic | BindingFlags.Instance);
                DateTime end = DateTime.Now.AddMinutes(2);
                do
                {
                    OnStart(new string[0]);
                    if (socketServer.GetValue(this) != null)
                        return;
                    Thread.Sleep(200);
                } while (DateTime.Now < end);
                throw new InvalidOperationException("port " + Constants.ServicePort + " stays taken by another process");
            }
            public new void Stop() { OnStop(); }
        }

        private static string RetryLogin(string pushURL, string sessionID)
        {
            string[] fields = { pushURL, sessionID, "42", "Ann Lee", "", "", "NoProxy", "", "", "", "", "1" };
            return "RETRYLOGIN&" + string.Join("&", Array.ConvertAll(fields, Uri.EscapeDataString)) + "\0";
        }

        [Fact]
        public void RelaysBetweenLocalClientsAndTheUpstreamPushServer()
        {
            var upstreamListener = new TcpListener(IPAddress.Loopback, 0);
            upstreamListener.Start();
            string pushURL = "127.0.0.1:" + ((IPEndPoint)upstreamListener.LocalEndpoint).Port;
            var service = new HostedService();
            service.Start();
            try
            {
                using (var a = FrameSocket.Connect((int)Constants.ServicePort))
                using (var b = FrameSocket.Connect((int)Constants.ServicePort))
                {
                    Assert.NotNull(a.NextStartingWith("CONNECTED"));
                    Assert.NotNull(b.NextStartingWith("CONNECTED"));

                    // Without a session the service cannot log in upstream.
                    a.Send(RetryLogin(pushURL, ""));
                    Assert.Equal("SOCKET_DISCONNECTED&1", b.NextStartingWith("SOCKET_DISCONNECTED"));

                    a.Send(RetryLogin(pushURL, "session-1"));
                    using (var upstream = FrameSocket.Accept(upstreamListener))
                    {
                        string subscribe = upstream.NextStartingWith("<iq type=\"set\"");
                        Assert.Contains("<subscribe platform=\"13\" jid=\"session-1\" userName=\"Ann Lee\"", subscribe);
                        Assert.NotNull(b.NextStartingWith("BERKLEY_SOCKET_CONNECTED"));
                        upstream.Send("<iq from=\"-1\" type=\"result\" id=\"\" connect_uri=\"x\"/>\0");

                        // Upstream pushes reach every local client.
                        upstream.Send("<message from=\"7\">push</message>\0");
                        Assert.Equal("<message from=\"7\">push</message>", a.NextStartingWith("<message"));
                        Assert.Equal("<message from=\"7\">push</message>", b.NextStartingWith("<message"));
                        // A character split over two 1024-byte reads arrives whole.
                        string accented = "<message from=\"7\">" + new string('x', 1005) + "é</message>";
                        upstream.Send(accented + "\0");
                        Assert.Equal(accented, a.NextStartingWith("<message"));

                        // A client's stanza goes upstream; plain text goes to the other clients only.
                        b.Send("<presence from=\"42\"/>\0");
                        Assert.Equal("<presence from=\"42\"/>", upstream.NextStartingWith("<presence"));
                        a.Send("ShowSettingsScreen\0");
                        Assert.Equal("ShowSettingsScreen", b.NextStartingWith("ShowSettingsScreen"));
                        Assert.Null(a.NextStartingWith("ShowSettingsScreen", 500));

                        a.Send("CLOSECONNECTION\0");
                        Assert.Equal("SOCKET_DISCONNECTED&2", b.NextStartingWith("SOCKET_DISCONNECTED"));
                        Assert.True(upstream.WaitClosed());
                    }
                }
            }
            finally
            {
                service.Stop();
                upstreamListener.Stop();
            }
        }

        /// <summary>Reads one HTTP request head, up to its blank line.</summary>
        private static string ReadRequestHead(NetworkStream stream)
        {
            var head = new StringBuilder();
            stream.ReadTimeout = 10000;
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                    break;
                head.Append((char)b);
            }
            return head.ToString();
        }

        [Fact]
        public void TheWebSocketAuthenticatesAtTheProxyWithThePasswordAsTyped()
        {
            var proxyListener = new TcpListener(IPAddress.Loopback, 0);
            proxyListener.Start();
            int proxyPort = ((IPEndPoint)proxyListener.LocalEndpoint).Port;
            var service = new HostedService();
            service.Start();
            try
            {
                using (var a = FrameSocket.Connect((int)Constants.ServicePort))
                {
                    Assert.NotNull(a.NextStartingWith("CONNECTED"));
                    // Last success on the secondary address: the web socket is tried first.
                    string[] fields = { "127.0.0.1:" + FrameSocket.FreePort(), "session-1", "42", "Ann Lee", "", "127.0.0.1:5443",
                                        "ManualProxy", proxyPort.ToString(), "127.0.0.1", "ann", "p&ss<1>", "2" };
                    a.Send("RETRYLOGIN&" + string.Join("&", Array.ConvertAll(fields, Uri.EscapeDataString)) + "\0");

                    using (TcpClient proxied = proxyListener.AcceptTcpClient())
                    {
                        NetworkStream stream = proxied.GetStream();
                        Assert.StartsWith("CONNECT 127.0.0.1:5443 ", ReadRequestHead(stream));
                        byte[] challenge = Encoding.ASCII.GetBytes("HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"proxy\"\r\nContent-Length: 0\r\n\r\n");
                        stream.Write(challenge, 0, challenge.Length);

                        string credentials = ReadRequestHead(stream).Split(new[] { "\r\n" }, StringSplitOptions.None)
                            .Single(line => line.StartsWith("Proxy-Authorization: Basic ")).Substring("Proxy-Authorization: Basic ".Length);
                        Assert.Equal("ann:p&ss<1>", Encoding.UTF8.GetString(Convert.FromBase64String(credentials)));
                    }
                    // Both attempts are over before the service stops.
                    Assert.NotNull(a.NextStartingWith("Connection failed"));
                }
            }
            finally
            {
                service.Stop();
                proxyListener.Stop();
            }
        }

        [Fact]
        public void ConnectWithoutAnAddressConnectsToTheStoredOne()
        {
            var upstreamListener = new TcpListener(IPAddress.Loopback, 0);
            upstreamListener.Start();
            SocketEngine engine = BerkleySocketEngine.GetInstance();
            engine.BaseService = new Service1();
            try
            {
                engine.Connect("127.0.0.1:" + ((IPEndPoint)upstreamListener.LocalEndpoint).Port);
                using (FrameSocket.Accept(upstreamListener))
                {
                    engine.Connect();
                    FrameSocket.Accept(upstreamListener).Dispose();
                }
            }
            finally
            {
                engine.DisConnect();
                upstreamListener.Stop();
            }
        }

        [Fact]
        public void AnUpstreamCloseDropsTheLinkAndTellsTheSubscribers()
        {
            var upstreamListener = new TcpListener(IPAddress.Loopback, 0);
            upstreamListener.Start();
            var engine = (BerkleySocketEngine)BerkleySocketEngine.GetInstance();
            engine.BaseService = new Service1();
            var connected = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            engine.SocketConnectedEvent += (sender, e) => connected.Set();
            engine.SocketDisConnectedEvent += (sender, e) => disconnected.Set();
            try
            {
                engine.Connect("127.0.0.1:" + ((IPEndPoint)upstreamListener.LocalEndpoint).Port);
                FrameSocket.Accept(upstreamListener).Dispose();
                Assert.True(connected.Wait(5000));

                Assert.True(disconnected.Wait(5000), "no disconnect event after the upstream closed");
                Assert.Equal("DisConnected", engine.ConnectionStatus.ToString());
                Assert.Null(engine.SocketClient);
            }
            finally
            {
                // A new engine for the next test, without these handlers.
                engine.DisConnect();
                engine.Dispose();
                upstreamListener.Stop();
            }
        }
    }
}
