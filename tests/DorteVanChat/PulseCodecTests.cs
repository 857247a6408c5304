/*
 * Round-trips stanzas through PulseRequestEncoder and the Pulse decoders, checking that each field
 * written as an attribute or element comes back out, including characters that XML must escape.
 * The constructor sets a fixed session id, which the encoder writes as jid, so the tests can look
 * for it. ChatMessage builds one fully filled message, and most tests change a field or two before
 * encoding it. Presence and system stanzas are decoded from handwritten text. The live-text test
 * applies changesets to a string one frame at a time.
 */
using DorteVan;
using DorteVan.Data;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanChat
{
    /// <summary>
    /// The push channel's stanzas as PulseRequestEncoder builds them and the Pulse decoders read
    /// them back.
    /// </summary>
    [Collection(ChatCollection.Name)]
    public class PulseCodecTests
    {
        public PulseCodecTests()
        {
            // This value is static. The encoder writes it into each message's jid in place of the
            // message's own.
            Constants.SESSION_ID = "sess-42";
        }

        private static MessageData ChatMessage()
        {
            MessageData message = new MessageData();
            message.to = "conv-7";
            message.id = "conv-7";
            message.from = "u-1";
            message.otherUserId = "u-2";
            message.type = "groupchat";
            message.msgID = "1700000000123";
            message.userName = "Ann Lee";
            message.platform = "13";
            // The body holds <, & and quotes, so the round trip also checks escaping.
            message.body = "a < b & \"c\"";
            message.is_ack_required = "true";
            message.ack_type = "T";
            return message;
        }

        [Fact]
        public void A_sent_message_decodes_to_what_was_sent()
        {
            MessageData sent = ChatMessage();
            // Given a different value so the test can show that it is not used.
            sent.jid = "stale-jid";

            string stanza = PulseRequestEncoder.CreateMessageRequest(sent);
            MessageData received = PulseMessageDecoder.DecodeMessage(stanza);

            // A message that is not offline is encoded as a message element.
            Assert.StartsWith("<message ", stanza);
            Assert.Equal("conv-7", received.to);
            Assert.Equal("u-1", received.from);
            Assert.Equal("u-2", received.otherUserId);
            Assert.Equal("groupchat", received.type);
            Assert.Equal("1700000000123", received.msgID);
            Assert.Equal("Ann Lee", received.userName);
            Assert.Equal(sent.body, received.body);
            Assert.Equal("true", received.is_ack_required);
            Assert.Equal("T", received.ack_type);
            // The session's jid always goes out, not the one the message carried.
            Assert.Contains("jid=\"sess-42\"", stanza);
        }

        [Fact]
        public void An_offline_message_with_an_attachment_keeps_the_attachment_id()
        {
            MessageData sent = ChatMessage();
            // The offline flag changes the element name, and the attachment id goes out as an
            // attribute.
            sent.isOffline = true;
            sent.attachmentId = "att-9";

            string stanza = PulseRequestEncoder.CreateMessageRequest(sent);
            MessageData received = PulseMessageDecoder.DecodeMessage(stanza);

            Assert.StartsWith("<offline_message ", stanza);
            Assert.Contains("attachment_id=\"att-9\"", stanza);
            Assert.Equal(sent.body, received.body);
            Assert.Equal("1700000000123", received.msgID);
        }

        [Fact]
        public void Chat_states_decode_as_typing_flags_without_a_body()
        {
            MessageData sent = ChatMessage();
            sent.jid = "sess-42";

            // Each chat-state request decodes to a message with only its own flag set and an empty
            // body.
            MessageData composing = PulseMessageDecoder.DecodeMessage(PulseRequestEncoder.CreateComposeMessageRequest(sent));
            MessageData paused = PulseMessageDecoder.DecodeMessage(PulseRequestEncoder.CreatePausedMessageRequest(sent));
            MessageData inactive = PulseMessageDecoder.DecodeMessage(PulseRequestEncoder.CreateInactiveMessageRequest(sent));

            Assert.True(composing.isCompose);
            Assert.Equal(string.Empty, composing.body);
            Assert.True(paused.isPaused);
            Assert.True(inactive.isInactive);
            Assert.False(inactive.isCompose);
        }

        [Fact]
        public void A_read_receipt_names_the_message_and_the_session_in_their_places()
        {
            // Shown in the open conversation: type F; for another conversation or while idle: D.
            string seen = PulseRequestEncoder.CreateACKRequest("u-2", "conv-7", "conv-7", "guid-1", "1700000000123", "sess-42", "conv-7");
            // The last argument differs from the message's conversation, conv-7, so the receipt
            // type is D.
            string delivered = PulseRequestEncoder.CreateACKRequest("u-2", "conv-7", "conv-7", "guid-1", "1700000000123", "sess-42", "conv-8");
            // The trailing true marks the client as idle, which gives D even though the
            // conversations match.
            string idle = PulseRequestEncoder.CreateACKRequest("u-2", "conv-7", "conv-7", "guid-1", "1700000000123", "sess-42", "conv-7", true);

            // Only the first receipt is decoded in full; the other two are checked for their type
            // alone.
            AckData ack = PulseAckDecoder.DecodeAck(seen);

            Assert.Equal("u-2", ack.toUserId);
            Assert.Equal("conv-7", ack.conversation_id);
            Assert.Equal("guid-1", ack.uniqueId);
            Assert.Equal("1700000000123", ack.message_id);
            Assert.Equal("sess-42", ack.jid);
            Assert.Equal("F", ack.type);
            Assert.Equal("D", PulseAckDecoder.DecodeAck(delivered).type);
            Assert.Equal("D", PulseAckDecoder.DecodeAck(idle).type);
        }

        [Fact]
        public void A_presence_stanza_decodes()
        {
            // In this handwritten presence stanza the sender is the from attribute, profile fields
            // are mstag attributes, and the state is in child elements.
            string stanza = "<presence from=\"u-2\"><mstag jid=\"s\" userName=\"Bo\" isRealUser=\"Y\" userImage=\"img.png\" platform=\"13\"/>"
                + "<show>Busy</show><status>Busy</status><active_at>1700000000</active_at></presence>";

            PresenceData presence = PulsePresenceDecoder.DecodePresence(stanza);

            Assert.Equal("u-2", presence.from);
            Assert.Equal("Bo", presence.userName);
            Assert.Equal("img.png", presence.userImage);
            Assert.Equal("Busy", presence.show);
            Assert.Equal("Busy", presence.status);
            // active_at comes back as the same text, unconverted.
            Assert.Equal("1700000000", presence.activeAt);
        }

        [Fact]
        public void A_system_iq_decodes_its_sub_type_and_members()
        {
            // The iq's from is -1, but the decoded message takes from out of the system element's
            // userId and takes its body from desc.
            string stanza = "<iq type=\"set\" from=\"-1\" to=\"conv-7\" id=\"\"><system userId=\"u-1\" userName=\"Ann\" msgSubType=\"UMC\" type=\"groupchat\" msgID=\"1700000000999\""
                + " addedUserIds=\"u-3,u-4\" removedUserIds=\"u-5\" mute_end_time=\"2030-01-01\" convName=\"Team\"/><desc>Ann muted the team</desc></iq>";

            MessageData message = PulseMessageDecoder.DecodeIQMessage(stanza);

            Assert.Equal("conv-7", message.to);
            Assert.Equal("UMC", message.subType);
            Assert.Equal("u-1", message.from);
            Assert.Equal("groupchat", message.type);
            Assert.Equal("1700000000999", message.msgID);
            Assert.Equal("u-3,u-4", message.addedUserIds);
            Assert.Equal("u-5", message.removedUserIds);
            Assert.Equal("2030-01-01", message.muteEndTime);
            Assert.Equal("Team", message.convName);
            Assert.Equal("Ann muted the team", message.body);
        }

        [Fact]
        public void A_file_click_notice_carries_a_file_name_with_an_ampersand()
        {
            MessageData sent = ChatMessage();
            // The ampersand must be escaped in the stanza and restored on decoding.
            sent.attachmentName = "Q&A.docx";

            // The file-click notice goes out as an iq and is read with the iq decoder, with its
            // body built from the sender's name and the file name.
            MessageData received = PulseMessageDecoder.DecodeIQMessage(PulseRequestEncoder.CreateFileClickedMessageRequest(sent));

            Assert.Equal("COF", received.subType);
            Assert.Equal("Ann Lee has clicked to view the file (Q&A.docx).", received.body);
        }

        [Fact]
        public void Live_text_changesets_rebuild_the_typed_text()
        {
            // The changesets HyperRealTime sends while "Hello world" is typed, edited and cut.
            string[] frames =
            {
                "<data to=\"conv-7\" from=\"u-2\" jid=\"s\"><body>{\"type\":\"a\",\"rev\":\"0\",\"changeset\":\"Hello word\",\"from\":\"0\",\"to\":\"10\"}</body></data>",
                "<data to=\"conv-7\" from=\"u-2\" jid=\"s\"><body>{\"type\":\"r\",\"rev\":\"1\",\"changeset\":\"world\",\"from\":\"6\",\"to\":\"11\",\"delete\":\"4\"}</body></data>",
                "<data to=\"conv-7\" from=\"u-2\" jid=\"s\"><body>{\"type\":\"d\",\"rev\":\"2\",\"changeset\":\"\",\"from\":\"11\",\"to\":\"5\"}</body></data>",
            };
            // Starts empty; each frame's changeset is applied to the text the previous frame left
            // behind.
            string text = string.Empty;
            // The first frame is also decoded on its own, to check the fields the decoder fills
            // in.
            MessageData first = PulseMessageDecoder.DecodeDataMessage(frames[0]);

            // Trace: a inserts "Hello word" over 0 to 10. r at 6 deletes 4 characters ("word") and
            // puts "world" there, giving "Hello world". d from 11 back to 5 removes " world",
            // leaving "Hello".
            foreach (string frame in frames)
            {
                text = PulseMessageDecoder.ApplyChangeSet(text, PulseMessageDecoder.DecodeDataMessage(frame));
            }

            Assert.Equal("conv-7", first.to);
            Assert.Equal("u-2", first.from);
            Assert.Equal("a", first.hyper_action);
            // The offsets come back as numbers, not text.
            Assert.Equal(10, first.hyper_to_offset);
            Assert.Equal("Hello", text);
        }
    }
}
