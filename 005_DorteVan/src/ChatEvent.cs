/*
 * Event-argument classes that each carry one payload for a notification: a message, a presence, an
 * acknowledgement, a socket notification text or a selected emoji text. Each constructor fills its
 * public field with a new empty object or string.Empty, so a fresh instance holds no null until a
 * caller overwrites the field.
 */
using System;

namespace DorteVan
{
    public class MessageNotificationEventArgs : EventArgs
    {
        public DorteVan.Data.MessageData message;
        public MessageNotificationEventArgs()
        {
            message = new DorteVan.Data.MessageData();
        }
    }

    public class PresenceNotificationEventArgs : EventArgs
    {
        public DorteVan.Data.PresenceData presence;
        public PresenceNotificationEventArgs()
        {
            presence = new DorteVan.Data.PresenceData();
        }
    }

    public class AckNotificationEventArgs : EventArgs
    {
        public AckData ack;
        public AckNotificationEventArgs()
        {
            ack = new AckData();
        }
    }

    public class SocketNotificationEventArgs : EventArgs
    {
        public string notificationMessage;

        public SocketNotificationEventArgs()
        {
            notificationMessage = string.Empty;
        }
    }

    public class EmojiSelectedEventArgs : EventArgs
    {
        public string EmojiSelectedMessage;

        public EmojiSelectedEventArgs()
        {
            EmojiSelectedMessage = string.Empty;
        }
    }
}
