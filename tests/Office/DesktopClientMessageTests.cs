/*
 * Checks the text DesktopClientMessage builds for the desktop client and how SocketEngine carries
 * text over a loopback TCP connection. SendOverPushSocket starts a listener on a free port,
 * connects a SocketEngine to it, sends one message and reads raw bytes until a NUL arrives. Fields
 * then strips that terminator and the prefix and splits the rest. Values that may hold '&' must
 * arrive percent-escaped so the split still gives the fixed field count; the tests check this by
 * unescaping. The last two tests drive SocketEngine's events from the server side: a close by the
 * server, and a UTF-8 character split across two writes.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using OfficeConnectUI;
using OfficeConnectUI.MSOffice;
using Xunit;

namespace FenroDor.Tests.Office
{
    /// <summary>
    /// The requests a document hands to the desktop client go over the push socket as text ended by
    /// a NUL; the client takes the text after "Prefix=" and splits it on '&amp;' into a fixed number
    /// of fields.
    /// </summary>
    public class DesktopClientMessageTests
    {
        private static string SendOverPushSocket(string message)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint so no
            // fixed port is needed.
            TcpListener service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            try
            {
                SocketEngine engine = new SocketEngine();
                engine.Connect("127.0.0.1:" + ((IPEndPoint)service.LocalEndpoint).Port);
                // The listener's backlog holds the engine's connection until it is accepted here,
                // so Connect may run first without blocking the test.
                using (TcpClient client = service.AcceptTcpClient())
                {
                    Stopwatch wait = Stopwatch.StartNew();
                    // Polls every 20 ms for up to 5 s so Send is not tried before the engine
                    // reports itself connected; on timeout the loop just ends and the Send assert
                    // decides.
                    while (!engine.ConnectionState() && wait.ElapsedMilliseconds < 5000)
                    {
                        Thread.Sleep(20);
                    }
                    Assert.True(engine.Send(message));
                    // Without a timeout, a message that never brings its NUL would block Read for
                    // good; with 5000 ms, Read throws instead and the test fails.
                    client.ReceiveTimeout = 5000;
                    StringBuilder received = new StringBuilder();
                    byte[] buffer = new byte[1024];
                    // TCP may deliver the message in pieces, so chunks are appended until the NUL
                    // terminator shows up; a read of 0 means the peer closed first and fails the
                    // assert.
                    while (!received.ToString().Contains("\0"))
                    {
                        int read = client.GetStream().Read(buffer, 0, buffer.Length);
                        Assert.True(read > 0);
                        received.Append(Encoding.UTF8.GetString(buffer, 0, read));
                    }
                    engine.Disconnect();
                    return received.ToString();
                }
            }
            finally
            {
                // Runs even when an assert throws, so the port is released.
                service.Stop();
            }
        }

        /// <summary>
        /// TrimEnd drops the trailing NUL, StartsWith guards the prefix, and Substring skips the
        /// prefix plus the one separator character after it. For example,
        /// "ShowDocInfoScreen=42&amp;R%26D.docx" gives ["42", "R%26D.docx"].
        /// </summary>
        private static string[] Fields(string received, string prefix)
        {
            string text = received.TrimEnd('\0');
            Assert.StartsWith(prefix, text);
            return text.Substring(prefix.Length + 1).Split('&');
        }

        [Fact]
        public void ShowChatScreen_KeepsANameWithAnAmpersandInOneField()
        {
            // The name holds '&', so if it went out unescaped the split would give five fields and
            // fail the count of four; the empty last argument still takes a field.
            string received = SendOverPushSocket(DesktopClientMessage.ShowChatScreen("17", "Ann & Bo", "chat", string.Empty));

            Assert.EndsWith("\0", received);
            string[] fields = Fields(received, "ShowChatScreen");
            Assert.Equal(4, fields.Length);
            Assert.Equal("17", fields[0]);
            Assert.Equal("Ann & Bo", Uri.UnescapeDataString(fields[1]));
            Assert.Equal("chat", Uri.UnescapeDataString(fields[2]));
        }

        [Fact]
        public void ShowDocShareScreen_SendsFiveFieldsWithReadableFlags()
        {
            // Both the file name and the link contain '&' (the link twice), so only escaping keeps
            // the count at five; the flags travel as text that Convert.ToBoolean can parse.
            string[] fields = Fields(SendOverPushSocket(DesktopClientMessage.ShowDocShareScreen("42", "Q&A.pptx", "https://fenrodor.example/s/AbC?x=1&y=2", true, true)), "ShowDocShareScreen");

            Assert.Equal(5, fields.Length);
            Assert.Equal("Q&A.pptx", Uri.UnescapeDataString(fields[1]));
            Assert.Equal("https://fenrodor.example/s/AbC?x=1&y=2", Uri.UnescapeDataString(fields[2]));
            Assert.True(Convert.ToBoolean(fields[3]));
            Assert.True(Convert.ToBoolean(fields[4]));
        }

        [Fact]
        public void DocumentInfoAndPermissionScreens_CarryIdAndName()
        {
            // These two messages are checked directly, without the socket, so there is no NUL and
            // TrimEnd has nothing to remove.
            string[] info = Fields(DesktopClientMessage.ShowDocInfoScreen("42", "R&D.docx"), "ShowDocInfoScreen");
            string[] permission = Fields(DesktopClientMessage.ShowDocPermissionShareScreen("42", "R&D.docx", "https://fenrodor.example/s/Q"), "ShowDocPermissionShareScreen");

            Assert.Equal(new[] { "42", "R&D.docx" }, new[] { info[0], Uri.UnescapeDataString(info[1]) });
            Assert.Equal(3, permission.Length);
            Assert.Equal("R&D.docx", Uri.UnescapeDataString(permission[1]));
        }

        [Fact]
        public void FormatFolderPath_TurnsTheBreadcrumbIntoFolderNames()
        {
            // The breadcrumb repeats name, <_~_>, id, <_/_>; only the names remain, joined by '/',
            // so ids 11 and 12 drop out. Spaces around a plain name are trimmed, and null stays
            // null.
            Assert.Equal("Team/Plans", DesktopClientMessage.FormatFolderPath("Team<_~_>11<_/_>Plans<_~_>12<_/_>"));
            Assert.Equal("Reports", DesktopClientMessage.FormatFolderPath(" Reports "));
            Assert.Null(DesktopClientMessage.FormatFolderPath(null));
        }

        [Fact]
        public void PushSocketClosedByTheServer_IsReportedAsADisconnect()
        {
            TcpListener service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            try
            {
                ManualResetEventSlim disconnected = new ManualResetEventSlim();
                SocketEngine engine = new SocketEngine();
                // The handler is attached before Connect so that an immediate close by the server
                // cannot slip past it.
                engine.socketDisConnectedEvent += (sender, e) => disconnected.Set();
                engine.Connect("127.0.0.1:" + ((IPEndPoint)service.LocalEndpoint).Port);
                // Accepting and closing at once makes the engine's receive side reach end of
                // stream, which it must report as the disconnect event and a false
                // ConnectionState.
                service.AcceptTcpClient().Close();

                Assert.True(disconnected.Wait(5000));
                Assert.False(engine.ConnectionState());
            }
            finally
            {
                service.Stop();
            }
        }

        [Fact]
        public void PushMessageSplitInsideACharacter_ArrivesWhole()
        {
            TcpListener service = new TcpListener(IPAddress.Loopback, 0);
            service.Start();
            try
            {
                // Carries each message from the engine's receive event to the test thread, which
                // waits on it with TryTake timeouts.
                System.Collections.Concurrent.BlockingCollection<string> received = new System.Collections.Concurrent.BlockingCollection<string>();
                SocketEngine engine = new SocketEngine();
                engine.socketRecieveEvent += (sender, e) => received.Add(e.notificationMessage);
                engine.Connect("127.0.0.1:" + ((IPEndPoint)service.LocalEndpoint).Port);
                using (TcpClient client = service.AcceptTcpClient())
                {
                    byte[] packet = Encoding.UTF8.GetBytes("A\0Caf\u00e9.txt\0");
                    // The first read ends inside the two bytes of the e-acute.
                    client.GetStream().Write(packet, 0, 6);
                    string first, second;
                    // The first message must come through alone, while the single byte of the
                    // split character is held back rather than decoded early.
                    Assert.True(received.TryTake(out first, 5000));
                    client.GetStream().Write(packet, 6, packet.Length - 6);
                    Assert.True(received.TryTake(out second, 5000));
                    // The second message arrives with its NUL terminator still on it and with the
                    // character whole.
                    Assert.Equal("Caf\u00e9.txt\0", second);
                    engine.Disconnect();
                }
            }
            finally
            {
                service.Stop();
            }
        }
    }
}
