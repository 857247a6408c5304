/*
 * Keeps one TCP connection to a "host:port" address and marks the end of each message with a NUL
 * character in both directions. Connect drops any previous socket and starts an asynchronous
 * connect. On success, ConnectCallback raises the connected event, turns on keep-alive and starts
 * the receive loop. If the connect fails while the network is up, it arms a 15-second timer whose
 * handler calls Connect again. ReceiveCallback decodes incoming bytes into one StateObject per
 * connection and passes finished NUL-terminated messages to SocketRecieveEvent, which raises the
 * receive event once per message; a zero-byte read or a receive error raises the disconnected
 * event.
 */
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System;
using System.Net.NetworkInformation;
using SeldaTra;
using System.Timers;

namespace OfficeConnectUI
{
    public class SocketEngine
    {
        /// <summary>
        /// Byte count requested by every BeginReceive call, so StateObject.buffer must hold at
        /// least this many bytes.
        /// </summary>
        private const int BufferSize = 1024;

        /// <summary>
        /// The "host:port" string from the last Connect call, kept so the retry timer can reconnect
        /// to the same address.
        /// </summary>
        private string pushURL;

        public Socket client;

        /// <summary>
        /// True while an asynchronous connect is pending, so Connect ignores further calls;
        /// ConnectCallback clears it, and so does the catch in Connect when starting the connect
        /// throws.
        /// </summary>
        public bool inConnectingState { get;  set; }

        /// <summary>
        /// Retry timer, created on first use by StartCloseTimerJob and then reused for later
        /// attempts.
        /// </summary>
        public Timer mobjTimerClose;

        private string response = string.Empty;

        /// <summary>
        /// Makes concurrent Send calls run one at a time, so one thread's connection check and
        /// BeginSend are not interleaved with another's.
        /// </summary>
        private object SENDLOCK = new object();

        public delegate void NotifySocketConnectedEvent(object sender, SocketNotificationEventArgs updateInformation);
        public delegate void NotifySocketDisConnectedEvent(object sender, SocketNotificationEventArgs updateInformation);
        public delegate void NotifySocketRecieveEvent(object sender, SocketNotificationEventArgs updateInformation);


        private event NotifySocketRecieveEvent _socketRecieveEvent;

        public event NotifySocketRecieveEvent socketRecieveEvent
        {
            add
            {
                // Removing the handler before adding it means subscribing the same delegate twice
                // still leaves it called only once per raise; the other two events use the same
                // pattern.
                this._socketRecieveEvent -= value;
                this._socketRecieveEvent += value;
            }
            remove
            {
                this._socketRecieveEvent -= value;
            }
        }

        private event NotifySocketConnectedEvent _socketConnectedEvent;

        public event NotifySocketConnectedEvent socketConnectedEvent
        {
            add
            {
                this._socketConnectedEvent -= value;
                this._socketConnectedEvent += value;
            }
            remove
            {
                this._socketConnectedEvent -= value;
            }
        }

        /// <summary>
        /// Declared with the connected delegate type; it is raised with empty event args when the
        /// connection ends.
        /// </summary>
        private event NotifySocketConnectedEvent _socketDisConnectedEvent;

        public event NotifySocketConnectedEvent socketDisConnectedEvent
        {
            add
            {
                this._socketDisConnectedEvent -= value;
                this._socketDisConnectedEvent += value;
            }
            remove
            {
                this._socketDisConnectedEvent -= value;
            }
        }


        /// <summary>
        /// Socket.Connected reflects the outcome of the most recent socket operation rather than
        /// probing the peer, so this can report true for a connection the peer has already dropped.
        /// </summary>
        public bool ConnectionState()
        {
            if (this.client != null && this.client.Connected)
                return true;

            return false;
        }
        public void Connect(string pushURL)
        {
            try
            {
                if (!inConnectingState)
                {
                    inConnectingState = true;
                    // Drops the previous socket before a new one replaces it in the client field.
                    this.Disconnect();
                    this.pushURL = pushURL;
                    client = new Socket(AddressFamily.InterNetwork,
                    SocketType.Stream, ProtocolType.Tcp);

                    client.Blocking = false;
                    client.BeginConnect(pushURL.Split(':')[0], Convert.ToInt32(pushURL.Split(':')[1]),
                        new AsyncCallback(ConnectCallback), client);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatEngine.cs - Connect - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
                inConnectingState = false;
            }
        }

        /// <summary>
        /// The field is set to null whether or not the socket was connected; Shutdown and Close run
        /// only for a connected socket.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (this.client == null)
                    return;

                if (this.client.Connected)
                {
                    this.client.Shutdown(SocketShutdown.Both);
                    this.client.Close();
                }
                this.client = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatEngine.cs - Disconnect - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Arms a one-shot 15-second reconnect attempt; the Elapsed handler is attached only when
        /// the timer is first created, so repeated calls do not stack handlers.
        /// </summary>
        public void StartCloseTimerJob()
        {
            Helper.WriteToLogFile("StartCloseTimerJob---Unable to connect to remote machine ", LoggingLevel.Info);
            if (mobjTimerClose == null)
            {
                mobjTimerClose = new System.Timers.Timer();
                mobjTimerClose.Elapsed += new System.Timers.ElapsedEventHandler(mobjTimerClose_Elapsed);
            }
            mobjTimerClose.Interval = 15000;
            mobjTimerClose.Start();
            mobjTimerClose.Enabled = true;
        }
        /// <summary>
        /// Runs on a thread-pool thread and stops the timer first, so it fires once per arming. It
        /// calls Connect only when a network is available, then reports client.Connected as text to
        /// connected-event subscribers whether or not a reconnect was started.
        /// </summary>
        void mobjTimerClose_Elapsed(object sender, ElapsedEventArgs e)
        {
            mobjTimerClose.Enabled = false;
            mobjTimerClose.Stop();
            bool IsNetAvilable = NetworkInterface.GetIsNetworkAvailable();
            if (IsNetAvilable)
            {
                Helper.WriteToLogFile("mobjTimerClose_Elapsed---Calling  Connect" + pushURL, LoggingLevel.Info);
                Connect(pushURL);
            }
            if (_socketConnectedEvent != null)
            {
                SocketNotificationEventArgs recievedata = new SocketNotificationEventArgs();
                recievedata.notificationMessage = client.Connected.ToString();
                _socketConnectedEvent(null, recievedata);
            }
        }


        /// <summary>
        /// Clears inConnectingState first so that a later retry can call Connect. On success it
        /// notifies subscribers, cancels any pending retry, finishes the connect, enables
        /// keep-alive and starts receiving. On failure it restarts the retry timer, but only when a
        /// network is available; otherwise nothing here schedules another attempt.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                inConnectingState = false;
                Helper.WriteToLogFile("ConnectCallback---client.Connected:: " + client.Connected, LoggingLevel.Info);
                if (client.Connected)
                {
                    if (_socketConnectedEvent != null && client != null)
                    {
                        SocketNotificationEventArgs recievedata = new SocketNotificationEventArgs();
                        recievedata.notificationMessage = client.Connected.ToString();
                        _socketConnectedEvent(null, recievedata);
                    }
                    if (mobjTimerClose != null && mobjTimerClose.Enabled)
                    {
                        mobjTimerClose.Enabled = false;
                        mobjTimerClose.Stop();
                    }
                    client.EndConnect(ar);
                    client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                    // Starts the receive loop, which ReceiveCallback keeps going by posting a new
                    // receive after each chunk.
                    Receive();
                }
                else
                {
                    bool IsNetAvilable = NetworkInterface.GetIsNetworkAvailable();
                    if (IsNetAvilable)
                    {
                        Helper.WriteToLogFile("ConnectCallback---Unable to connect to remote machine ", LoggingLevel.Info);
                        if (mobjTimerClose != null && mobjTimerClose.Enabled)
                        {
                            mobjTimerClose.Enabled = false;
                            mobjTimerClose.Stop();
                        }

                        StartCloseTimerJob();
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("SocketEngine.cs - ConnectCallback - " + e.Message + " :: " + e.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Returns false when there is no connected socket or BeginSend throws; true only means the
        /// send was queued, and SendCallback finishes it. Text is sent as UTF-8 followed by a zero
        /// byte, so "hi" goes out as the three bytes 0x68 0x69 0x00.
        /// </summary>
        public bool Send(string data)
        {
            lock (SENDLOCK)
            {
                try
                {
                    if (client == null || !client.Connected)
                        return false;

                    byte[] sendBytes = Encoding.UTF8.GetBytes(data + '\0');
                    client.BeginSend(sendBytes, 0, sendBytes.Length, 0,
                      new AsyncCallback(SendCallback), null);
                    return true;
                }
                catch (Exception e)
                {
                    Helper.WriteToLogFile("ChatEngine.cs - Send - " + e.Message + " :: " + e.StackTrace, LoggingLevel.Error);
                }
                return false;
            }

        }

        /// <summary>
        /// Finishes the send on the current client socket and writes the byte count to the console.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                int bytesSent = client.EndSend(ar);
                Console.WriteLine("Sent {0} bytes to server.", bytesSent);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("ChatEngine.cs - SendCallback - " + e.Message + " :: " + e.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Creates one StateObject per connection; its buffer, decoder and StringBuilder carry
        /// partial messages from one read to the next.
        /// </summary>
        private void Receive()
        {
            try
            {
                if (client != null)
                {
                    StateObject state = new StateObject();
                    client.BeginReceive(state.buffer, 0, BufferSize, 0,
                    new AsyncCallback(ReceiveCallback), state);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("ChatEngine.cs - Receive - " + e.Message + " :: " + e.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Each chunk is decoded and appended to the same state, and the receive is posted again
        /// with that state, so text after the last NUL is kept for the next read.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                if (client != null)
                {
                    StateObject state = (StateObject)ar.AsyncState;

                    int bytesRead = client.EndReceive(ar);

                    if (bytesRead > 0)
                    {
                        char[] chars = new char[state.decoder.GetCharCount(state.buffer, 0, bytesRead)];
                        state.decoder.GetChars(state.buffer, 0, bytesRead, chars, 0);
                        state.sb.Append(chars);
                        // Messages are dispatched only once a NUL has arrived and the buffer holds
                        // more than one character. A lone "\0" therefore waits; if "a\0" arrives
                        // next, "\0a\0" splits into "", "a" and "", which raises "\0" and "a\0".
                        if (state.sb.Length > 1 && state.sb.ToString().Contains('\0'))
                        {
                            SocketRecieveEvent(state);
                        }
                        client.BeginReceive(state.buffer, 0, BufferSize, 0,
                            new AsyncCallback(ReceiveCallback), state);
                    }
                    else
                    {
                        // A zero-byte read means the peer closed the connection; any buffered text
                        // longer than one character is delivered before the socket is dropped and
                        // subscribers are told.
                        if (state.sb.Length > 1)
                        {
                            SocketRecieveEvent(state);
                        }
                        this.Disconnect();
                        if (_socketDisConnectedEvent != null)
                        {
                            _socketDisConnectedEvent(null, new SocketNotificationEventArgs());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure here logs the error and raises the disconnected event; no new
                // receive is posted, so the loop ends.
                Helper.WriteToLogFile("ChatEngine.cs - ReceiveCallback - " + e.Message + " :: " + e.StackTrace, LoggingLevel.Error);
                if (_socketDisConnectedEvent != null)
                {
                    _socketDisConnectedEvent(null, new SocketNotificationEventArgs());
                }
            }
        }


        /// <summary>
        /// Takes everything buffered and clears the buffer, then splits it on NUL. Every piece
        /// except the last is a finished message and is raised with its NUL added back; the last
        /// piece is put back in the buffer and is empty when the text ended with NUL. For example,
        /// "a\0b\0c" raises "a\0" and "b\0" and keeps "c".
        /// </summary>
        private void SocketRecieveEvent(StateObject state)
        {
            string content = state.sb.ToString();

            state.sb.Clear();

            string[] splitContent = content.Split('\0');

            if (splitContent.Length > 0)
            {
                // Split returns a single piece only when the text has no NUL, which happens only
                // on the connection-closed path; the whole text is then raised with a NUL added.
                if (splitContent.Length == 1)
                {
                    string sContent = splitContent[0];
                    if (_socketRecieveEvent != null)
                    {
                        SocketNotificationEventArgs recievedata = new SocketNotificationEventArgs();
                        recievedata.notificationMessage = sContent+'\0';
                        _socketRecieveEvent(null, recievedata);
                    }

                }
                else
                {
                    for (int index = 0; index < splitContent.Length - 1; index++)
                    {
                        string sContent = splitContent[index];
                        if (_socketRecieveEvent != null)
                        {
                            SocketNotificationEventArgs recievedata = new SocketNotificationEventArgs();
                            recievedata.notificationMessage = sContent+'\0';
                            _socketRecieveEvent(null, recievedata);
                        }
                    }

                    state.sb.Append(splitContent[splitContent.Length - 1]);
                }
            }
        }
    }
}
