/*
 * Event data that carries one text message, empty by default.
 */
using System;

namespace NorroVo.Engine
{
    public class SocketNotificationEventArgs : EventArgs
    {
       public string NotificationMessage;
        public SocketNotificationEventArgs()
        {
            NotificationMessage = string.Empty;
        }
    }
}
