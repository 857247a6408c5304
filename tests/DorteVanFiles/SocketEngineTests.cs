/*
 * Drives the static socket engine against a loopback listener that plays the local service. Each
 * test connects through ConnectToService, then writes or reads NUL-terminated packets on the
 * service side and watches the engine's static events through two blocking queues. Because the
 * engine and its flags are static, the constructor subscribes per test, and Dispose unsubscribes
 * and resets every flag, counter and queued sync command the tests touch. The last class checks
 * that a close on the push server's side becomes a disconnect event and a cleared socket.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorteVan;
using SeldaTra;
using Xunit;
using PushEngine = FenroDor.Engine.BerkleySocketEngine;

namespace FenroDor.Tests.DorteVanFiles
{
    /// <summary>
    /// The static DorteVan.SocketEngine, the client's link to the local service, against a listener on
    /// this machine standing for the service.
    /// </summary>
    // A reconnect goes to the local service's port, where the service's own tests listen.
    [Collection("Local service port")]
    public class SocketEngineTests : IDisposable
    {
        /// <summary>
        /// Port 0 below lets the system pick a free loopback port, so this listener never clashes
        /// with the real service port.
        /// </summary>
        private readonly TcpListener service;
        private readonly string serviceURL;
        /// <summary>
        /// Filled from the engine's event threads; tests wait on them with TryTake and a 5 s limit
        /// instead of sleeping.
        /// </summary>
        private readonly BlockingCollection<string> connected = new BlockingCollection<string>();
        private readonly BlockingCollection<string> received = new BlockingCollection<string>();

        public SocketEngineTests()
        {
            service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            // Built from the port actually bound, in the host:port form that Connect takes.
            serviceURL = "127.0.0.1:" + ((IPEndPoint)service.LocalEndpoint).Port;
            // The events are static, so each test instance adds its own handlers here and must
            // remove them in Dispose, or later tests would feed stale queues.
            SocketEngine.socketConnectedEvent += OnConnected;
            SocketEngine.socketRecieveEvent += OnReceived;
        }

        public void Dispose()
        {
            SocketEngine.socketConnectedEvent -= OnConnected;
            SocketEngine.socketRecieveEvent -= OnReceived;
            // Puts the static engine back to disconnected with a reconnect count of 0, which the
            // reconnect tests rely on when they assert exactly 1.
            SocketEngine.Disconnect();
            SocketEngine.inConnectingState = false;
            SocketEngine.connectCountToService = 0;
            Constants.FenroDorSync_Socket_Connected = false;
            // Empties the sync commands queued while the sync side was down, so one test's queue
            // never shows up in another's expected array.
            lock (Constants.FenroDorSync_Events)
            {
                Constants.FenroDorSync_Events.Clear();
            }
            service.Stop();
        }

        private void OnConnected(object sender, SocketNotificationEventArgs e)
        {
            connected.Add(e.notificationMessage);
        }

        private void OnReceived(object sender, SocketNotificationEventArgs e)
        {
            received.Add(e.notificationMessage);
        }

        private TcpClient ConnectToService()
        {
            // Connect runs before the accept starts; the pending connection waits in the
            // listener's backlog until AcceptTcpClientAsync takes it.
            SocketEngine.Connect(serviceURL);
            Task<TcpClient> accept = service.AcceptTcpClientAsync();
            Assert.True(accept.Wait(5000), "the engine did not connect to the service");
            string state;
            // The connected event carries the outcome as the text True or False, and only True
            // counts as a working link.
            Assert.True(connected.TryTake(out state, 5000));
            Assert.Equal("True", state);
            // Returns the service's end of the link, which the test reads, writes or closes.
            return accept.Result;
        }

        private static string ReadPacket(NetworkStream stream)
        {
            // A packet that never arrives makes ReadByte throw after 5 s instead of hanging the
            // test.
            stream.ReadTimeout = 5000;
            List<byte> bytes = new List<byte>();
            int b;
            // Stops at the NUL terminator (0) or at end of stream (-1); the NUL itself is not
            // kept.
            while ((b = stream.ReadByte()) > 0)
            {
                bytes.Add((byte)b);
            }
            // Decodes only once the whole packet is collected, so a multi-byte character is never
            // cut.
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        [Fact]
        public void SendsNulTerminatedCommandsAndRaisesEachPacketTheServiceSends()
        {
            using (TcpClient serviceSide = ConnectToService())
            {
                NetworkStream stream = serviceSide.GetStream();
                // With the sync side marked up, mfwtosync= commands go straight onto the socket
                // instead of into the queue checked by the third test.
                Constants.FenroDorSync_Socket_Connected = true;

                Assert.True(SocketEngine.Send("mfwtosync=ping"));
                Assert.Equal("mfwtosync=ping", ReadPacket(stream));

                // Two packets in a single write: the engine must split them at each NUL and raise
                // one receive event per packet, each keeping its trailing NUL.
                byte[] packets = Encoding.UTF8.GetBytes("CONNECTED\0fenrodorsync={\"fenrodorsync\":\"EndSync\"}\0");
                stream.Write(packets, 0, packets.Length);
                string first, second;
                Assert.True(received.TryTake(out first, 5000));
                Assert.True(received.TryTake(out second, 5000));
                Assert.Equal("CONNECTED\0", first);
                Assert.Equal("fenrodorsync={\"fenrodorsync\":\"EndSync\"}\0", second);
            }
        }

        [Fact]
        public void APacketSplitAcrossTwoReadsArrivesWhole()
        {
            using (TcpClient serviceSide = ConnectToService())
            {
                NetworkStream stream = serviceSide.GetStream();
                // CONNECTED\0 fills bytes 0 to 9 and Caf bytes 10 to 12, so the 14-byte write
                // stops after the first of the e-acute's two bytes.
                byte[] packet = Encoding.UTF8.GetBytes("CONNECTED\0Caf\u00e9.txt\0");
                // The first read ends inside the two bytes of the e-acute.
                stream.Write(packet, 0, 14);
                string first, second;
                // The whole first packet is raised before the rest is sent, so the engine must
                // hold the partial bytes until their NUL arrives.
                Assert.True(received.TryTake(out first, 5000));
                stream.Write(packet, 14, packet.Length - 14);
                Assert.True(received.TryTake(out second, 5000));
                Assert.Equal("CONNECTED\0", first);
                Assert.Equal("Caf\u00e9.txt\0", second);
            }
        }

        [Fact]
        public void SyncCommandsWaitInTheQueueWhileTheSyncSideIsDown_OtherPacketsStillGo()
        {
            using (TcpClient serviceSide = ConnectToService())
            {
                Constants.FenroDorSync_Socket_Connected = false;

                // With the sync side down, these two commands are refused and kept in the order
                // they were sent.
                Assert.False(SocketEngine.Send("mfwtosync=pause"));
                Assert.False(SocketEngine.Send("mfwtosync=resume"));
                Assert.Equal(new[] { "mfwtosync=pause", "mfwtosync=resume" }, Constants.FenroDorSync_Events.ToArray());

                // A packet without the mfwtosync= prefix is still written while the sync side is
                // down.
                Assert.True(SocketEngine.Send("MFW is Alive"));
                Assert.Equal("MFW is Alive", ReadPacket(serviceSide.GetStream()));
            }
        }

        [Fact]
        public void WithTheServiceGoneASendFailsAndStartsAReconnect()
        {
            TcpClient serviceSide = ConnectToService();
            // The engine is disconnected first, so the send below fails for lack of a link.
            SocketEngine.Disconnect();
            serviceSide.Close();

            Assert.False(SocketEngine.Send("MFW is Alive"));
            // One failed send starts one reconnect attempt; Dispose set the count to 0 before.
            Assert.Equal(1, SocketEngine.connectCountToService);

            // The reconnect goes to Constants.PUSH_NOTIFICATION_URL and reports its outcome.
            string state;
            // Only the event's arrival is checked, not True or False, since the reconnect target
            // may or may not be listening.
            Assert.True(connected.TryTake(out state, 5000), "the failed send did not reconnect");
            // Lets the connect callback finish before the next test replaces the engine's socket.
            Thread.Sleep(500);
        }

        [Fact]
        public void WhenTheServiceClosesTheLinkTheEngineDropsItAndTheNextSendReconnects()
        {
            TcpClient serviceSide = ConnectToService();
            serviceSide.Close();

            Stopwatch wait = Stopwatch.StartNew();
            // Polls every 20 ms for up to 5 s until the engine notices the close by itself and
            // clears its client.
            while (SocketEngine.client != null && wait.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(20);
            }
            Assert.Null(SocketEngine.client);
            // Here the engine dropped the link itself before the send, unlike the previous test.
            Assert.False(SocketEngine.Send("MFW is Alive"));
            Assert.Equal(1, SocketEngine.connectCountToService);

            string state;
            Assert.True(connected.TryTake(out state, 5000), "the failed send did not reconnect");
            // Lets the connect callback finish before the next test replaces the engine's socket.
            Thread.Sleep(500);
        }
    }

    /// <summary>
    /// The client's own push link, FenroDor.Engine.BerkleySocketEngine, against a listener on this
    /// machine standing for the push server.
    /// </summary>
    public class BerkleySocketEngineTests
    {
        [Fact]
        public void APushServerCloseDisconnectsTheEngineAndTellsTheSubscribers()
        {
            TcpListener pushServer = new TcpListener(IPAddress.Loopback, 0);
            pushServer.Start();
            // The instance is cast to the concrete engine to read ConnectionStatus and
            // SocketClient.
            PushEngine engine = (PushEngine)PushEngine.GetInstance();
            // Set from the engine's event handlers; each Wait below gives its step 5 s.
            ManualResetEventSlim connected = new ManualResetEventSlim();
            ManualResetEventSlim disconnected = new ManualResetEventSlim();
            engine.SocketConnectedEvent += (sender, e) => connected.Set();
            engine.SocketDisConnectedEvent += (sender, e) => disconnected.Set();
            try
            {
                engine.Connect("127.0.0.1:" + ((IPEndPoint)pushServer.LocalEndpoint).Port);
                Task<TcpClient> accept = pushServer.AcceptTcpClientAsync();
                Assert.True(accept.Wait(5000), "the engine did not connect to the push server");
                Assert.True(connected.Wait(5000));

                // Closing the server's end is the only trigger; the engine must notice it on its
                // own.
                accept.Result.Close();
                Assert.True(disconnected.Wait(5000), "no disconnect event after the push server closed");
                Assert.Equal("DisConnected", engine.ConnectionStatus.ToString());
                Assert.Null(engine.SocketClient);
            }
            finally
            {
                // A new engine for the next test, without these handlers.
                engine.DisConnect();
                engine.Dispose();
                pushServer.Stop();
            }
        }
    }
}
