/*
 * Runs ChatEngine against a loopback TcpListener that plays the push server. The constructor
 * starts the listener on a free port, builds the BerkleySocket engine and subscribes to
 * ChatEngine's static events. Each handler queues its event in a BlockingCollection, so the test
 * thread can wait with a timeout. Every test calls Connect first, which connects the engine,
 * accepts its socket, waits for the Connected status and then starts ChatEngine. Frames go both
 * ways as UTF-8 text ended by a NUL byte, and Dispose stops ChatEngine, removes the handlers,
 * disposes the engine and closes both sockets.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DorteVan;
using Xunit;

namespace FenroDor.Tests.DorteVanChat
{
    /// <summary>
    /// Frames from a push server on this machine, through the TCP push transport, sorted by
    /// ChatEngine into message, presence and acknowledgement events.
    /// </summary>
    [Collection(ChatCollection.Name)]
    public class ChatEngineFrameTests : IDisposable
    {
        /// <summary>
        /// This is the bound on every wait, so a missing event fails the test after ten seconds
        /// instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        private readonly TcpListener pushServer;
        private readonly FenroDor.Engine.SocketEngine engine;
        private readonly BlockingCollection<MessageNotificationEventArgs> messages = new BlockingCollection<MessageNotificationEventArgs>();
        private readonly BlockingCollection<PresenceNotificationEventArgs> presences = new BlockingCollection<PresenceNotificationEventArgs>();
        private readonly BlockingCollection<AckNotificationEventArgs> acks = new BlockingCollection<AckNotificationEventArgs>();
        /// <summary>
        /// Connect sets this; it stays null if a test fails before the accept, which is why Dispose
        /// checks it.
        /// </summary>
        private Socket client;

        public ChatEngineFrameTests()
        {
            // Port 0 lets the system pick a free port, which Connect reads back from
            // LocalEndpoint.
            pushServer = new TcpListener(IPAddress.Loopback, 0);
            pushServer.Start();
            engine = TcpPushEngine();
            ChatEngine.MessageRecieveEvent += OnMessage;
            ChatEngine.PresenceRecieveEvent += OnPresence;
            ChatEngine.AckRecieveEvent += OnAck;
        }

        public void Dispose()
        {
            // The handlers on the static events are removed so a later test's events do not land
            // in this instance's queues.
            ChatEngine.StopEngine();
            ChatEngine.MessageRecieveEvent -= OnMessage;
            ChatEngine.PresenceRecieveEvent -= OnPresence;
            ChatEngine.AckRecieveEvent -= OnAck;
            engine.DisposeSocketEngine();
            if (client != null)
            {
                client.Close();
            }
            pushServer.Stop();
        }

        /// <summary>
        /// The engine the push channel takes for a "host:port" push URL. The service (003) holds
        /// enums of the same full names, so the transport type is named through the client's own
        /// assembly.
        /// </summary>
        private static FenroDor.Engine.SocketEngine TcpPushEngine()
        {
            // The enum is found by name in SocketEngine's own assembly and parsed from
            // "BerkleySocket", and GetInstance is picked by that enum as its parameter type.
            Type socketTypes = typeof(FenroDor.Engine.SocketEngine).Assembly.GetType("FenroDor.Engine.SupportedSocketTypes");
            return (FenroDor.Engine.SocketEngine)typeof(FenroDor.Engine.SocketEngine)
                .GetMethod("GetInstance", new[] { socketTypes })
                .Invoke(null, new[] { Enum.Parse(socketTypes, "BerkleySocket") });
        }

        private void OnMessage(object sender, MessageNotificationEventArgs e) { messages.Add(e); }
        private void OnPresence(object sender, PresenceNotificationEventArgs e) { presences.Add(e); }
        private void OnAck(object sender, AckNotificationEventArgs e) { acks.Add(e); }

        private void Connect()
        {
            engine.Connect("127.0.0.1:" + ((IPEndPoint)pushServer.LocalEndpoint).Port);
            // AcceptSocket blocks until the engine's connection arrives, and it gives the socket
            // Push writes to.
            client = pushServer.AcceptSocket();
            // ConnectionStatus is compared through ToString, so its enum type is never named here.
            Assert.True(SpinWait.SpinUntil(() => engine.ConnectionStatus.ToString() == "Connected", Wait));
            ChatEngine.StartEngine();
        }

        private void Push(params string[] frames)
        {
            foreach (string frame in frames)
            {
                // The NUL byte after each frame is the delimiter the transport splits frames on.
                client.Send(Encoding.UTF8.GetBytes(frame + "\0"));
            }
        }

        [Fact]
        public void Frames_are_sorted_by_their_tag_and_the_empty_ones_dropped()
        {
            Connect();
            // Of the eight frames, the empty message and the XYZ iq are expected to be dropped.
            // The presence and the ack go to their own queues, and the remaining four reach the
            // message queue in the order they were sent.
            Push(
                "<message to=\"conv-7\" from=\"u-2\" type=\"chat\" id=\"conv-7\"><mstag userName=\"Bo\" msgID=\"1\" jid=\"s\" platform=\"13\"/><body></body></message>",
                "<iq type=\"set\" to=\"conv-7\"><system userId=\"u-2\" msgSubType=\"XYZ\" msgID=\"2\"/><desc>unknown kind</desc></iq>",
                "<presence from=\"u-2\"><mstag userName=\"Bo\"/><show>Online</show><status>Online</status></presence>",
                "<ackMessage toUserId=\"u-1\" id=\"conv-7\" type=\"F\" conversation_id=\"conv-7\" uniqueId=\"g\" message_id=\"3\"><mstag jid=\"s\"/></ackMessage>",
                "<message to=\"conv-7\" from=\"u-2\" type=\"chat\" id=\"conv-7\"><mstag userName=\"Bo\" msgID=\"4\" jid=\"s\" platform=\"13\"/><body>hi</body></message>",
                "<message from=\"u-2\" to=\"conv-7\" type=\"chat\"><mstag jid=\"s\" userName=\"Bo\"/><composing xmlns=\"http://jabber.org/protocol/chatstates\"/></message>",
                "<iq type=\"set\" to=\"conv-7\"><system userId=\"u-2\" msgSubType=\"CRN\" msgID=\"5\" convName=\"New name\"/><desc>renamed</desc></iq>",
                "<data to=\"conv-7\" from=\"u-2\" jid=\"s\"><body>{\"type\":\"a\",\"rev\":\"0\",\"changeset\":\"h\",\"from\":\"0\",\"to\":\"1\"}</body></data>");

            PresenceNotificationEventArgs presence;
            AckNotificationEventArgs ack;
            MessageNotificationEventArgs message, compose, system, data;
            Assert.True(presences.TryTake(out presence, Wait));
            Assert.True(acks.TryTake(out ack, Wait));
            // Messages are taken in arrival order: the chat, the typing notice, the CRN iq, then
            // the data frame.
            Assert.True(messages.TryTake(out message, Wait));
            Assert.True(messages.TryTake(out compose, Wait));
            Assert.True(messages.TryTake(out system, Wait));
            Assert.True(messages.TryTake(out data, Wait));

            Assert.Equal("u-2", presence.presence.from);
            Assert.Equal("Online", presence.presence.status);
            Assert.Equal("3", ack.ack.message_id);
            // The empty message and the iq of an unknown kind never reach the listeners.
            Assert.Equal("4", message.message.msgID);
            Assert.Equal("hi", message.message.body);
            Assert.True(compose.message.isCompose);
            Assert.Equal("CRN", system.message.subType);
            // The type and changeset fields of the data frame's JSON body surface as hyper_action
            // and hyper_changeSet.
            Assert.Equal("a", data.message.hyper_action);
            Assert.Equal("h", data.message.hyper_changeSet);
            // This short wait shows that no fifth message came, so neither dropped frame turned up
            // late.
            Assert.False(messages.TryTake(out message, TimeSpan.FromMilliseconds(300)));
        }

        [Fact]
        public void A_character_split_over_two_reads_arrives_whole()
        {
            Connect();
            byte[] frames = Encoding.UTF8.GetBytes("<presence from=\"u-2\"><mstag userName=\"Bo\"/><show>Online</show><status>Online</status></presence>\0<message to=\"conv-7\" from=\"u-2\" type=\"chat\" id=\"conv-7\"><mstag userName=\"Bo\" msgID=\"4\" jid=\"s\" platform=\"13\"/><body>caf\u00e9</body></message>\0");
            // The first read ends inside the two bytes of the e-acute.
            int split = Array.IndexOf(frames, (byte)0xC3) + 1;
            // The first chunk holds the whole presence frame and ends with 0xC3, the lead byte of
            // the two-byte é (C3 A9 in UTF-8).
            client.Send(frames, 0, split, SocketFlags.None);
            PresenceNotificationEventArgs presence;
            // Waiting for the presence ensures the first chunk was read on its own before the rest
            // is sent.
            Assert.True(presences.TryTake(out presence, Wait));
            // The second chunk starts with the continuation byte A9, so the decoder must carry the
            // partial character across reads.
            client.Send(frames, split, frames.Length - split, SocketFlags.None);

            MessageNotificationEventArgs message;
            Assert.True(messages.TryTake(out message, Wait));
            // Any byte lost or decoded alone at the split would show up as a different string
            // here.
            Assert.Equal("caf\u00e9", message.message.body);
        }

        [Fact]
        public void A_sent_chat_message_reaches_the_push_server_framed_and_is_reported_sent()
        {
            BlockingCollection<MessageNotificationEventArgs> sent = new BlockingCollection<MessageNotificationEventArgs>();
            // The handler is subscribed before Connect, so the report cannot fire before anyone
            // listens.
            ChatEngine.NotifyMessageSendEvent onSent = (sender, e) => sent.Add(e);
            ChatEngine.MessageSentEvent += onSent;
            try
            {
                Connect();
                string stanza = "<message to=\"conv-7\" from=\"u-1\" type=\"chat\" id=\"m-1\"><mstag userName=\"Ann\" msgID=\"9\" jid=\"s\" platform=\"13\"/><body>hello</body></message>";

                // The typing notice goes first, so the wire carries two frames but only the chat
                // is reported.
                ChatEngine.SendChatMessage("<message from=\"u-1\" to=\"conv-7\" type=\"chat\"><mstag jid=\"s\" userName=\"Ann\"/><composing xmlns=\"http://jabber.org/protocol/chatstates\"/></message>");
                ChatEngine.SendChatMessage(stanza);

                byte[] buffer = new byte[2048];
                // The receive timeout makes Receive throw instead of blocking forever if the
                // frames never arrive.
                client.ReceiveTimeout = (int)Wait.TotalMilliseconds;
                StringBuilder received = new StringBuilder();
                // Splitting "a\0b\0" on NUL gives three parts, the last one empty. Reading
                // therefore continues until both frames are in and the buffer ends with the chat's
                // closing tag.
                while (!received.ToString().EndsWith("</message>\0") || received.ToString().Split('\0').Length < 3)
                {
                    int read = client.Receive(buffer);
                    received.Append(Encoding.UTF8.GetString(buffer, 0, read));
                }
                MessageNotificationEventArgs report;
                Assert.True(sent.TryTake(out report, Wait));

                // The chat stanza is the last frame on the wire and goes out unchanged, followed
                // by its NUL.
                Assert.EndsWith(stanza + "\0", received.ToString());
                // The typing notice went out too but is no sent message.
                Assert.Equal("hello", report.message.body);
                Assert.Equal("conv-7", report.message.to);
                // A second report within the short wait would mean the typing notice was counted
                // as sent.
                Assert.False(sent.TryTake(out report, TimeSpan.FromMilliseconds(300)));
            }
            finally
            {
                // The handler is removed in finally so that a failed assert does not leave it on
                // the static event for later tests.
                ChatEngine.MessageSentEvent -= onSent;
            }
        }
    }
}
