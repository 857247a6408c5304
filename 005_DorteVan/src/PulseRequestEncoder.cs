/*
 * Builds XMPP-style XML stanza strings with string.Format from MessageData fields and IDs:
 * acknowledgements, chat messages, chat-state notices and a file-view notice. User names pass
 * through Helper.SetSpecialCharactersFromString, and message bodies and attachment names pass
 * through Helper.escapeSpecialXMLCharacter. The other fields are inserted exactly as given. Each
 * method only returns the string and does not send it.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Linq;

namespace DorteVan
{
    public static class PulseRequestEncoder
    {

        /// <summary>
        /// Chooses the ack type. With no selected conversation it is always F. When the selected
        /// conversation matches conversation_id it is F, or D if isIdle. When it differs it is D.
        /// Example: selected "c1" and conversation_id "c2" give type="D" whatever isIdle is.
        /// </summary>
        public static string CreateACKRequest(string toUser, string id, string conversation_id, string uniqueId, string msgID, string jid, string selectedConversationID, bool isIdle = false)
        {

            string result = string.Empty;
           
            // A null selectedConversationID is not equal to string.Empty, so it takes this branch
            // and is compared like any other ID.
            if (selectedConversationID != string.Empty)
            {
                if (conversation_id == selectedConversationID)
                {
                    result = string.Format(!isIdle ? "<ackMessage toUserId=\"{0}\" id=\"{1}\" type=\"F\" conversation_id=\"{2}\"  uniqueId=\"{3}\" message_id=\"{4}\"><mstag jid=\"{5}\"/></ackMessage>" : "<ackMessage toUserId=\"{0}\" id=\"{1}\" type=\"D\" conversation_id=\"{2}\" uniqueId=\"{3}\" message_id=\"{4}\"><mstag jid=\"{5}\"/></ackMessage>", toUser, id, conversation_id, uniqueId, msgID, jid);
                }
                else
                {
                    result = string.Format(@"<ackMessage toUserId=""{0}"" id=""{1}"" type=""D"" conversation_id=""{2}"" uniqueId=""{3}"" message_id=""{4}""><mstag jid=""{5}""/></ackMessage>", toUser, id, conversation_id, uniqueId, msgID, jid);
                }
            }
            else
            {
                result = string.Format(@"<ackMessage toUserId=""{0}"" id=""{1}"" type=""F"" conversation_id=""{2}""  uniqueId=""{3}"" message_id=""{4}""><mstag jid=""{5}""/></ackMessage>", toUser, id, conversation_id, uniqueId, msgID, jid);


            }
            return result;
        }

        /// <summary>
        /// Creates the message request xml string.
        /// </summary>
        /// <param name="message">The message.</param>
        public static string CreateMessageRequest(MessageData message)
        {
            string retval = string.Empty;
            string messageJID = message.jid;
            // Replaces the jid with Constants.SESSION_ID unless the two match ignoring case.
            // Example: jid "ABC" with session "abc" keeps "ABC", and any other jid becomes the
            // session value.
            if (string.IsNullOrEmpty(messageJID) || messageJID.ToLower() != Constants.SESSION_ID.ToLower())
            {
                messageJID = Constants.SESSION_ID;
            }
            // A null attachmentId differs from string.Empty and so takes the attachment form.
            if (message.attachmentId != string.Empty)
            {
                // isOffline switches the element name between message and offline_message. The
                // attachment_id slot is {4}, which shifts every later placeholder by one compared
                // with the form below.
                retval = string.Format(!message.isOffline ? "<message to=\"{0}\" from=\"{1}\" otherUserId=\"{2}\" type=\"{3}\" attachment_id=\"{4}\"  xml:lang=\"eng\" id=\"{5}\" is_ack_required=\"{11}\" ack_type=\"{12}\"><mstag userName=\"{6}\" msgID=\"{7}\" jid=\"{8}\" platform=\"{9}\" /><body>{10}</body></message>" : "<offline_message to=\"{0}\" from=\"{1}\" otherUserId=\"{2}\" type=\"{3}\" attachment_id=\"{4}\"  xml:lang=\"eng\" id=\"{5}\" is_ack_required=\"{11}\" ack_type=\"{12}\"><mstag userName=\"{6}\" msgID=\"{7}\" jid=\"{8}\" platform=\"{9}\" /><body>{10}</body></offline_message>", message.to, message.from, message.otherUserId, message.type, message.attachmentId, message.id, Helper.SetSpecialCharactersFromString(message.userName), message.msgID, messageJID, message.platform, Helper.escapeSpecialXMLCharacter(message.body), message.is_ack_required, message.ack_type);
            }
            else
            {
                retval = string.Format(!message.isOffline ? "<message to=\"{0}\" from=\"{1}\" otherUserId=\"{2}\" type=\"{3}\" xml:lang=\"eng\" id=\"{4}\" is_ack_required=\"{10}\" ack_type=\"{11}\"><mstag userName=\"{5}\" msgID=\"{6}\" jid=\"{7}\" platform=\"{8}\" /><body>{9}</body></message>" : "<offline_message to=\"{0}\" from=\"{1}\" otherUserId=\"{2}\" type=\"{3}\" xml:lang=\"eng\" id=\"{4}\" is_ack_required=\"{10}\" ack_type=\"{11}\"><mstag userName=\"{5}\" msgID=\"{6}\" jid=\"{7}\" platform=\"{8}\" /><body>{9}</body></offline_message>", message.to, message.from, message.otherUserId, message.type, message.id, Helper.SetSpecialCharactersFromString(message.userName), message.msgID, messageJID, message.platform, Helper.escapeSpecialXMLCharacter(message.body), message.is_ack_required, message.ack_type);    
            }
            return retval;
        }

 #region Chat Indicator-Chat Idle

        public static string CreateInactiveMessageRequest(MessageData message)
        {
            string retval = string.Empty;
            // A chat-state notice using the chatstates namespace. Unlike CreateMessageRequest, it
            // puts message.jid in as given. The format reads only {0} to {4}, so the repeated
            // userName argument does not appear.
            retval = string.Format(@"<message from=""{0}"" to=""{1}"" type=""{2}""><mstag jid=""{3}"" userName=""{4}""/><inactive xmlns=""http://jabber.org/protocol/chatstates""/></message>", message.from, message.to, message.type, message.jid, Helper.SetSpecialCharactersFromString(message.userName), Helper.SetSpecialCharactersFromString(message.userName));
            return retval;
        }
#endregion Chat Indicator- Chat Idle

#region Chat Indicator-chat start

        /// <summary>
        /// Create Compose message request
        /// </summary>
        public static string CreateComposeMessageRequest(MessageData message)
        {
            string retval = string.Empty;
            // Same shape as the inactive notice, with a composing element.
            retval = string.Format(@"<message from=""{0}"" to=""{1}"" type=""{2}""><mstag jid=""{3}"" userName=""{4}""/><composing xmlns=""http://jabber.org/protocol/chatstates""/></message>", message.from, message.to, message.type, message.jid, Helper.SetSpecialCharactersFromString(message.userName), Helper.SetSpecialCharactersFromString(message.userName));
            return retval;
        }

        /// <summary>
        /// Create Message file view clicked message
        /// </summary>
        public static string CreateFileClickedMessageRequest(MessageData message)
        {
            string retval = string.Empty;
            // An iq of type set with an empty id. Its system element is persisted and flagged COF,
            // and its desc text names the user and the escaped attachment name.
            retval = string.Format(@"<iq type=""set"" from=""{0}"" to=""{1}"" id=""""><system jid=""{2}"" userName=""{3}"" msgSubType=""COF"" persist=""true""/><desc>{4} has clicked to view the file ({5}).</desc></iq>", message.from, message.to, message.jid, Helper.SetSpecialCharactersFromString(message.userName), Helper.SetSpecialCharactersFromString(message.userName), Helper.escapeSpecialXMLCharacter(message.attachmentName));
            return retval;
        }

        #endregion

        #region Chat Indicator-Chat Pause

        /// <summary>
        /// Creates the paused message request.
        /// </summary>
        /// <param name="message">The message.</param>
        public static string CreatePausedMessageRequest(MessageData message)
        {
            string retval = string.Empty;
            // Unlike the inactive and composing notices, this one carries an empty id and the
            // sender's platform.
            retval = string.Format(@"<message from=""{0}"" to=""{1}"" type=""{2}"" id=""""><mstag jid=""{3}"" userName=""{4}"" platform=""{5}""/><paused xmlns=""http://jabber.org/protocol/chatstates""/></message>", message.from, message.to, message.type, message.jid, Helper.SetSpecialCharactersFromString(message.userName), message.platform);
            return retval;
        }

        #endregion
    }
}
