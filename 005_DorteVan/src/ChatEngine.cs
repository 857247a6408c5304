/*
 * Bridges the shared socket engine and the chat UI. Once StartEngine subscribes to the socket
 * engine's receive event, each incoming text is classified by the element name at its start,
 * decoded into presence, ack or message data, and republished through one of the static events.
 * Outgoing stanzas go through SendChatMessage, which raises the send event for chat messages that
 * were sent and have a body. Every event here is raised with a null sender. Subscribers are held
 * in static fields, so they stay attached until removed.
 */
using System;
using System.Text;
using System.Net.Sockets;
using DorteVan.Data;
using SeldaTra;
using FenroDor;
using FenroDor.Engine;
using System.Windows;

namespace DorteVan
{
    public static class ChatEngine
    {
        // Delegates for sending and notification events to the UI
        public delegate void NotifyMessageSendEvent(object sender, MessageNotificationEventArgs updateInformation);

        /// <summary>
        /// Backing field for MessageSentEvent; only SendChatMessage raises it.
        /// </summary>
        private static event NotifyMessageSendEvent _messageSendEvent;

        static public event NotifyMessageSendEvent MessageSentEvent
        {
            add
            {
                // Removing before adding keeps each handler registered at most once, so
                // subscribing the same handler twice does not make it fire twice. Removing a
                // handler that is not present does nothing. All four events use this guard.
                _messageSendEvent -= value;
                _messageSendEvent += value;
            }
            remove { _messageSendEvent -= value; }
        }

        public delegate void NotifyMessageRecieveEvent(object sender, MessageNotificationEventArgs updateInformation);

        /// <summary>
        /// Backing field for MessageRecieveEvent; the receive handler raises it for message, iq and
        /// data texts.
        /// </summary>
        private static event NotifyMessageRecieveEvent _messageRecieveEvent;

        static public event NotifyMessageRecieveEvent MessageRecieveEvent
        {
            add
            {
                _messageRecieveEvent -= value;
                _messageRecieveEvent += value;
            }
            remove { _messageRecieveEvent -= value; }
        }

        public delegate void NotifyPresenceRecieveEvent(object sender, PresenceNotificationEventArgs updateInformation);

        /// <summary>
        /// Raised by the receive handler only for presence texts whose decoded status is non-empty.
        /// </summary>
        private static event NotifyPresenceRecieveEvent _presenceRecieveEvent;

        static public event NotifyPresenceRecieveEvent PresenceRecieveEvent
        {
            add
            {
                _presenceRecieveEvent -= value;
                _presenceRecieveEvent += value;
            }
            remove { _presenceRecieveEvent -= value; }
        }

        public delegate void NotifyAckRecieveEvent(object sender, AckNotificationEventArgs updateInformation);

        /// <summary>
        /// Raised only for ack texts whose decoded conversation_id is non-empty.
        /// </summary>
        private static event NotifyAckRecieveEvent _ackRecieveEvent;

        static public event NotifyAckRecieveEvent AckRecieveEvent
        {
            add
            {
                _ackRecieveEvent -= value;
                _ackRecieveEvent += value;
            }
            remove { _ackRecieveEvent -= value; }
        }

        #region private Fields

        /// <summary>
        /// Resolves the socket engine singleton on every access rather than caching it, so each use
        /// goes through GetInstance.
        /// </summary>
        private static FenroDor.Engine.SocketEngine MySocketEngine
        {
            get
            {
                return FenroDor.Engine.SocketEngine.GetInstance();
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Subscribes the receive handler to the socket engine; until this runs, none of the
        /// private receive events can fire. Does nothing when GetInstance returns null.
        /// </summary>
        public static void StartEngine()
        {
            SeldaTra.Helper.WriteToLogFile("Inside ChatEngine StartEngine---: " + MySocketEngine, LoggingLevel.Exception, null, false);
            if (MySocketEngine != null)
            {
                MySocketEngine.SocketRecievedEvent += new NotifySocketRecievedEvent(SocketEngine_socketRecieveEvent);
            }
        }
        public static void StopEngine()
        {
            SeldaTra.Helper.WriteToLogFile("Inside ChatEngine StopEngine---: " + MySocketEngine, LoggingLevel.Exception, null, false);
            if (MySocketEngine != null)
            {
                // A new delegate over the same static method compares equal to the one added in
                // StartEngine, so this removes that subscription.
                MySocketEngine.SocketRecievedEvent -= new NotifySocketRecievedEvent(SocketEngine_socketRecieveEvent);
            }
        }

        private static void SocketEngine_socketRecieveEvent(object sender, FenroDor.Engine.SocketNotificationEventArgs updateInformation)
        {
            // Drops the last character of the received text before matching; for example, a
            // 20-character text becomes 19 characters.
            string scoketResponse = updateInformation.NotificationMessage.Substring(0, updateInformation.NotificationMessage.Length - 1);
            // Matching checks where the keyword first occurs: index 1 means it directly follows
            // the first character, as in "<presence ...". The first matching branch wins, and text
            // that matches no branch raises nothing.
            if (scoketResponse.IndexOf("presence") == 1)
            {
                PresenceData presenceData = PulsePresenceDecoder.DecodePresence(scoketResponse);
                PresenceNotificationEventArgs argument = new PresenceNotificationEventArgs();
                // A presence with an empty status is dropped without notifying anyone.
                if (presenceData.status != string.Empty)
                {
                    argument.presence = presenceData;
                    if (_presenceRecieveEvent != null)
                        _presenceRecieveEvent(null, argument);
                }
            }
            else if (scoketResponse.IndexOf("ackMessage") == 1)
            {
                AckData ackData = PulseAckDecoder.DecodeAck(scoketResponse);
                AckNotificationEventArgs argument = new AckNotificationEventArgs();

                if (ackData.conversation_id != string.Empty)
                {
                    argument.ack = ackData;
                    if (_ackRecieveEvent != null)
                        _ackRecieveEvent(null, argument);
                }
            }
            else if (scoketResponse.IndexOf("message") == 1)
            {
                MessageData messageData = PulseMessageDecoder.DecodeMessage(scoketResponse);
                MessageNotificationEventArgs argument = new MessageNotificationEventArgs();

                // A message is forwarded if it has a body or any of the three chat-state flags is
                // set, so a state-only message with no body still reaches subscribers.
                if (messageData.body != string.Empty || messageData.isInactive || messageData.isCompose || messageData.isPaused)
                {
                    argument.message = messageData;
                    if (_messageRecieveEvent != null)
                        _messageRecieveEvent(null, argument);
                }
            }
            else if (scoketResponse.IndexOf("iq") == 1)
            {
                MessageData messageData = PulseMessageDecoder.DecodeIQMessage(scoketResponse);
                MessageNotificationEventArgs argument = new MessageNotificationEventArgs();

                // IQ texts reach subscribers through the same message event, but only when the
                // body is non-empty and subType is one of the listed codes; any other subType is
                // dropped.
                if (!String.IsNullOrEmpty(messageData.body) && (messageData.subType == "UFO" || messageData.subType == "COF" || messageData.subType == "ACM" || messageData.subType == "CRN"
                    || messageData.subType == "LEC" || messageData.subType == "RRM" || messageData.subType == "VCC" || messageData.subType == "UUN" || messageData.subType == "HIR" || messageData.subType == "UJH" || messageData.subType == "UMC" ||
                    messageData.subType == "UUC" || messageData.subType == "ULH" || messageData.subType == "EIM"))
                {
                    argument.message = messageData;
                    if (_messageRecieveEvent != null)
                        _messageRecieveEvent(null, argument);
                }
            }
            else if (scoketResponse.IndexOf("<data") == 0)
            {
                // A text starting with "<data" at index 0 is forwarded with no body or content
                // check.
                MessageData messageData = PulseMessageDecoder.DecodeDataMessage(scoketResponse);
                MessageNotificationEventArgs argument = new MessageNotificationEventArgs();
                argument.message = messageData;
                if (_messageRecieveEvent != null)
                    _messageRecieveEvent(null, argument);
            }
        }

        /// <summary>
        /// Sends a stanza on the push transport. A chat message with a body that went out is
        /// also handed to MessageSentEvent (the inbox shows it as the conversation's last
        /// message).
        /// </summary>
        public static void SendChatMessage(string sendMessageText)
        {
            if (MySocketEngine != null)
            {
                // The send event is raised only when Send reports success, a handler is
                // subscribed, and the text starts with a message or offline_message element. The
                // decoded body must also be non-empty.
                bool sent = MySocketEngine.Send(sendMessageText);
                if (sent && _messageSendEvent != null && (sendMessageText.StartsWith("<message") || sendMessageText.StartsWith("<offline_message")))
                {
                    MessageData messageData = PulseMessageDecoder.DecodeMessage(sendMessageText);
                    if (messageData.body != string.Empty)
                    {
                        MessageNotificationEventArgs argument = new MessageNotificationEventArgs();
                        argument.message = messageData;
                        _messageSendEvent(null, argument);
                    }
                }
            }
        }
        #endregion
    }
    #region ChatSchedular
    /// <summary>
    /// Pairs a fixed 1024-byte buffer with a StringBuilder for accumulating text. Each instance
    /// allocates its own buffer.
    /// </summary>
    public class StateObject
    {
        public const int BufferSize = 1024;
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder sb = new StringBuilder();
    }
    #endregion
}
