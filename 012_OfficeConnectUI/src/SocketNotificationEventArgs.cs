/*
 * Event data carrying one notification message string, which starts empty rather than null.
 */
using System;
using System.Windows.Forms;

namespace OfficeConnectUI
{
    public class SocketNotificationEventArgs : System.EventArgs
    {
        public string notificationMessage;
        public SocketNotificationEventArgs()
        {
            this.notificationMessage = string.Empty;
        }
    }
}
