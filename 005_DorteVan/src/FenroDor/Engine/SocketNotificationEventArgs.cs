/*
 * Carries one notification message for a socket event; the message starts as an empty string
 * rather than null.
 */
namespace FenroDor.Engine
{
    public class SocketNotificationEventArgs : System.EventArgs
    {
        public string NotificationMessage;

        public SocketNotificationEventArgs()
        {
            NotificationMessage = string.Empty;
        }
    }
}
