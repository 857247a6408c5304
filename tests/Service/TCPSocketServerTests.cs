/*
 * Tests TCPSocketServer against real loopback clients built from FrameSocket: how it frames what
 * clients send, relaying to every client but the sender, and connect and disconnect reporting.
 * Server events are added to BlockingCollections from the server's threads, so the test thread
 * waits on each with a timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using DorteVan;
using Xunit;

namespace FenroDor.Tests.Service
{
    public class TCPSocketServerTests
    {
        [Fact]
        public void RelaysFramedMessagesToAllButTheSender()
        {
            int port = FrameSocket.FreePort();
            var server = new TCPSocketServer(port, 5000);
            var received = new BlockingCollection<SocketMessageReceivedArgs>();
            var connected = new BlockingCollection<SocketConnectArgs>();
            server.ClientConnected += (s, e) => connected.Add(e);
            server.MessageReceived += (s, e) => received.Add(e);
            try
            {
                using (var a = FrameSocket.Connect(port))
                using (var b = FrameSocket.Connect(port))
                {
                    SocketConnectArgs first, second;
                    Assert.True(connected.TryTake(out first, 5000));
                    // Each connection reports its own client ID, which later identifies the
                    // sender.
                    Assert.True(connected.TryTake(out second, 5000));
                    Assert.NotEqual(first.clientID, second.clientID);

                    // A frame split over two writes, two frames in one write, an empty frame, and a
                    // two-byte character across the 1024-byte receive buffer.
                    a.Send("RETRY");
                    // The pause lets "RETRY" arrive on its own, so the server must join it with
                    // the next write into the single frame "RETRYLOGIN&x".
                    System.Threading.Thread.Sleep(200);
                    // This write is 8 + 5 + 1 + 1009 = 1023 bytes before 'é', so its two bytes
                    // straddle the 1024-byte buffer boundary; the empty frame from "\0\0" is
                    // expected to raise no message, since only three are taken.
                    a.Send("LOGIN&x\0ping\0\0" + new string('x', 1009) + "é\0");
                    var messages = Enumerable.Range(0, 3).Select(i =>
                    {
                        SocketMessageReceivedArgs e;
                        Assert.True(received.TryTake(out e, 5000));
                        return e;
                    }).ToList();
                    Assert.Equal(new[] { "RETRYLOGIN&x", "ping", new string('x', 1009) + "é" }, messages.Select(m => m.MessageContent));
                    // Both frames came from client a in the same connection.
                    Assert.Equal(messages[0].clientID, messages[1].clientID);

                    server.SendMessageToAll("hello", messages[0].clientID);
                    Assert.Equal("hello", b.Next());
                    // The sender is excluded, so a receives nothing within 500 ms.
                    Assert.Null(a.Next(500));

                    // Upstream messages already carry their terminator: it is not doubled.
                    server.SendMessageToAll("<message>push</message>\0", -1);
                    // Sender ID -1 matches no client, so both get the push.
                    Assert.Equal("<message>push</message>", a.Next());
                    Assert.Equal("<message>push</message>", b.Next());
                    // No empty frame follows, which would appear if the server added its own '\0'.
                    Assert.Null(b.Next(300));
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the clients do not outlive the test.
                server.CloseAllClientSockets();
            }
        }

        [Fact]
        public void ReportsAClientThatLeavesAndClosesTheRest()
        {
            int port = FrameSocket.FreePort();
            var server = new TCPSocketServer(port, 5000);
            var connected = new BlockingCollection<SocketConnectArgs>();
            var disconnected = new BlockingCollection<SocketEventArgs>();
            server.ClientConnected += (s, e) => connected.Add(e);
            server.ClientDisconnected += (s, e) => disconnected.Add(e);

            var a = FrameSocket.Connect(port);
            SocketConnectArgs first;
            Assert.True(connected.TryTake(out first, 5000));
            var b = FrameSocket.Connect(port);
            // Connecting one at a time ties the first reported ID to a.
            Assert.True(connected.TryTake(out _, 5000));

            a.Dispose();
            SocketEventArgs gone;
            Assert.True(disconnected.TryTake(out gone, 5000));
            // The ID in the disconnect event is the leaving client's.
            Assert.Equal(first.clientID, gone.clientID);
            server.SendMessageToAll("still here", -1);
            Assert.Equal("still here", b.Next());

            server.CloseAllClientSockets();
            Assert.True(b.WaitClosed());
            // After CloseAllClientSockets the remaining client sees its connection closed, and new
            // connections are refused.
            Assert.Throws<System.Net.Sockets.SocketException>(() => FrameSocket.Connect(port));
            b.Dispose();
        }
    }
}
