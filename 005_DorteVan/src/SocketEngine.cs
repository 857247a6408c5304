/*
 * Keeps one static TCP connection to a push service, sending and receiving NUL-terminated UTF-8
 * text. Connect starts a non-blocking connect. Its callback raises socketConnectedEvent and, on
 * success, starts the receive loop. Each receive callback decodes up to 1024 bytes, splits the
 * text on NUL and raises socketRecieveEvent once per message. Send writes a message with a NUL
 * appended, queues sync messages while the sync socket is down, and asks for a reconnect when it
 * finds no connected socket. The socket, the current receive state and the pending-connect flag
 * are shared static fields; SENDLOCK orders sends against socket replacement, and RECIEVELOCK runs
 * receive callbacks one at a time.
 */
using System;
using System.Linq;
using System.Text;

using System.Net.Sockets;
using System.Net.NetworkInformation;
using SeldaTra;
using System.Windows;
using DorteVan.Data;

namespace DorteVan
{
    public static class SocketEngine
    {
        private const int BufferSize = 1024;
        public static bool inConnectingState { get; set; }

        private static string pushURL;


        public delegate void NotifySocketConnectedEvent(object sender, SocketNotificationEventArgs updateInformation);
        private static event NotifySocketRecieveEvent _socketRecieveEvent;
        public delegate void NotifySocketRecieveEvent(object sender, SocketNotificationEventArgs updateInformation);
        private static event NotifySocketConnectedEvent _socketConnectedEvent;
        public static event NotifySocketRecieveEvent socketRecieveEvent
        {
            // Adding first removes the same handler, so subscribing a handler twice still leaves
            // it registered once.
            add { _socketRecieveEvent -= value; _socketRecieveEvent += value; }
            remove { _socketRecieveEvent -= value; }
        }
        /// <summary>
        /// Uses the same remove-then-add scheme, so a handler subscribed through this accessor is
        /// never listed twice.
        /// </summary>
        public static event NotifySocketConnectedEvent socketConnectedEvent
        {
            add { _socketConnectedEvent -= value; _socketConnectedEvent += value; }
            remove { _socketConnectedEvent -= value; }
        }

        /// <summary>
        /// The current socket. Connect replaces it, Disconnect clears it, and Send and the
        /// callbacks read it.
        /// </summary>
        public static Socket client;
        
        public static bool isConnected = false;

        /// <summary>
        /// Reports the isConnected field, not client.Connected.
        /// </summary>
        public static bool ConnectionState()
        {
            return isConnected;
        }


        #region Socket Connecticity Methods
        //Connects to Remote machne (it is a non-blocking approach)
        public static void Connect(string pushURL)
        {
            try
            {
                // Guards against starting a second connect while one is pending; the flag is
                // cleared in ConnectCallback or when starting the connect throws, so a connect
                // that never calls back blocks later attempts.
                if (!inConnectingState)
                {
                    inConnectingState = true;
                    Helper.WriteToLogFile("Connect() with Service Port : " + pushURL, LoggingLevel.RELEASE, null, false);
                    // Under the send lock, which a closed socket's receive callback also takes, so
                    // that callback cannot drop the socket made here.
                    lock (SENDLOCK)
                    {
                        // C# lock is re-entrant, so when Send calls Connect while already holding
                        // SENDLOCK this block does not wait on itself.
                        Disconnect();
                        SocketEngine.pushURL = pushURL;
                        client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // Non-blocking mode; the connect result arrives through ConnectCallback on
                        // a thread-pool thread.
                        client.Blocking = false;
                        // The URL must be "host:port"; without a colon or with a non-numeric port
                        // this throws, the error is logged and inConnectingState is cleared.
                        client.BeginConnect(pushURL.Split(':')[0], Convert.ToInt32(pushURL.Split(':')[1]), new AsyncCallback(ConnectCallback), client);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("ChatEngine.cs - Connect - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.ERROR, null, false);
                inConnectingState = false;
            }
        }

        //trim sockets
        public static void Disconnect()
        {
            try
            {
                // Shutdown and Close run only when the socket reports Connected; otherwise only
                // the reference is cleared.
                if (client != null)
                {
                    if (client.Connected)
                    {
                        client.Shutdown(SocketShutdown.Both);
                        client.Close();
                    }
                    Helper.WriteToLogFile("Local Socket Disconnect() : ", LoggingLevel.RELEASE, null, false);
                    client = null;
                    // Clearing receiveState marks any receive still pending on this socket as
                    // stale, so its callback skips the Disconnect that would otherwise hit the
                    // next socket.
                    receiveState = null;
                }
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("ChatEngine.cs - Disconnect - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.ERROR, null, false);
            }
        }

        public static void StartCloseTimerJob()
        {
        }
        private static void mobjTimerClose_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        private static void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // The flag is cleared first, so a new Connect can start even if the rest of this
                // callback throws.
                inConnectingState = false;
                Helper.WriteToLogFile("ConnectCallback---Local client.Connected:: " + client.Connected, LoggingLevel.RELEASE, null, false);
                // Handlers get "True" or "False" as the message text, before EndConnect is called.
                if (_socketConnectedEvent != null && client != null)
                {
                    SocketNotificationEventArgs args = new SocketNotificationEventArgs();
                    args.notificationMessage = client.Connected.ToString();
                    _socketConnectedEvent(null, args);
                }
                if (client.Connected)
                {
                    // EndConnect completes the connect; keep-alive is then turned on and the first
                    // read starts.
                    client.EndConnect(ar);
                    client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                    Receive();
                }
                else
                {
                    // A failed connect is logged only when a network is available. An error from
                    // GetIsNetworkAvailable counts as no network.
                    bool InternetStatus = false;

                    try
                    {
                        InternetStatus = NetworkInterface.GetIsNetworkAvailable();
                    }
                    catch (System.Exception)
                    {
                    }
                    if (InternetStatus)
                    {
                        Helper.WriteToLogFile("ConnectCallback---Unable to connect to remote machine ", LoggingLevel.ERROR, null, false);
                        StartCloseTimerJob();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("SocketEngine.cs - ConnectCallback - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.ERROR, null, false);
            }
        }
        #endregion

        #region Socket Send
        //sends the message object
        public static bool Send(string data)
        {

            // Messages that start with mfwtosync= are not sent while the sync socket is down. They
            // are queued in FenroDorSync_Events under a lock on that queue, and the call returns
            // false.
            if (data.StartsWith("mfwtosync=") && !Constants.FenroDorSync_Socket_Connected)
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire Constants.FenroDorSync_Events");
                lock (Constants.FenroDorSync_Events)
                {
                    Helper.WriteToLogFileForLock("Lock Constants.FenroDorSync_Events");
                    Helper.WriteToLogFile(" Sync data could not send : " + data, LoggingLevel.RELEASE, null, false);
                    Constants.FenroDorSync_Events.Enqueue(data);
                    Helper.WriteToLogFileForLock("Released Lock Constants.FenroDorSync_Events");
                }
                return false;
            }
            else
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire SENDLOCK");
                lock (SENDLOCK)
                {
                    try
                    {
                        Helper.WriteToLogFileForLock("Lock SENDLOCK");
                        // With no connected socket, the message is dropped and false is returned.
                        // Only the first failure in a row starts a reconnect: three failed sends
                        // make one Connect call and leave connectCountToService at 3, and the next
                        // send that finds a connected socket resets it to 0.
                        if (client == null || !client.Connected)
                        {
                            Helper.WriteToLogFile(" Socket Data could not send: " + data, LoggingLevel.RELEASE, null, false);

                            if (connectCountToService == 0)
                            {
                                Connect(Constants.PUSH_NOTIFICATION_URL);
                            }
                            connectCountToService++;
                            return false;
                        }
                        else
                        {
                            connectCountToService = 0;
                        }

                        Helper.WriteToLogFile("SocketSend() : " + data, LoggingLevel.ERROR, null, false);

                        // Each message ends with a NUL byte, the same delimiter the receive side
                        // splits on.
                        byte[] byteCommand = Encoding.UTF8.GetBytes(data + "\0");
                        client.BeginSend(byteCommand, 0, byteCommand.Length, SocketFlags.None, new AsyncCallback(SendCallback), null);
                        // true means the send was started, not that it finished. SendCallback
                        // completes it and only logs errors.
                        return true;
                    }
                    catch (System.Exception ex)
                    {
                        Helper.WriteToLogFile("ChatEngine.cs - Send - Lock" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.RELEASE, null, true);
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock SENDLOCK");
                    }
                    // Reached only when an exception was caught above.
                    return false;
                }
            }
        }
        static string response = String.Empty;

        /// <summary>
        /// Taken by Send, by Connect while it replaces the socket, and by a receive callback before
        /// it disconnects.
        /// </summary>
        static readonly object SENDLOCK = new object();
        private static void SendCallback(IAsyncResult ar)
        {
            try
            {
                client.EndSend(ar);
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("ChatEngine.cs - SendCallback - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.RELEASE, null, true);
            }
        }
        #endregion

        #region Socket Recieve
        /// <summary>
        /// Starts the read loop for a new connection; each ReceiveCallback issues the next read
        /// itself.
        /// </summary>
        private static void Receive()
        {
            try
            {
                // A fresh StateObject and decoder per connection; the same ones are reused across
                // every read on that connection.
                StateObject state = new StateObject();
                receiveState = state;
                // The decoder keeps the bytes of a UTF-8 character split across two reads and
                // completes it on the next read, which decoding each buffer on its own would not
                // do.
                receiveDecoder = Encoding.UTF8.GetDecoder();
                client.BeginReceive(state.buffer, 0, BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("ChatEngine.cs - Receive - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.RELEASE, null, true);
            }
        }
        /// <summary>
        /// Runs receive callbacks, and so the dispatch of received messages, one at a time.
        /// </summary>
        static readonly object RECIEVELOCK = new object();
        static Decoder receiveDecoder;
        // The state of the current connection's reads; a callback holding another state belongs to
        // a socket already dropped.
        static StateObject receiveState;
        private static void ReceiveCallback(IAsyncResult ar)
        {

            try
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire ReceiveCallback RECIEVELOCK");
                lock (RECIEVELOCK)
                {
                    Helper.WriteToLogFileForLock("Lock ReceiveCallback RECIEVELOCK");
                    StateObject state = (StateObject)ar.AsyncState;
                    int bytesRead = 0;
                    // With no socket left, bytesRead stays 0 and the read is handled as a closed
                    // connection.
                    if (client != null)
                        bytesRead = client.EndReceive(ar);
                    if (bytesRead > 0)
                    {
                        char[] chars = new char[receiveDecoder.GetCharCount(state.buffer, 0, bytesRead)];
                        receiveDecoder.GetChars(state.buffer, 0, bytesRead, chars, 0);
                        state.sb.Append(chars);
                        // Dispatches as soon as any NUL appears; the whole builder is handed over
                        // and cleared, and text after the last NUL is put back for the next read.
                        if (state.sb.Length > 1 && state.sb.ToString().Contains('\0'))
                        {
                            SocketRecieveEvent(state);
                        }

                        // The next read is issued only after dispatch, so handlers for one
                        // connection never overlap.
                        client.BeginReceive(state.buffer, 0, BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
                    }
                    else
                    {
                        // On close, leftover text of more than one character is dispatched even
                        // without a terminating NUL, and the socket is dropped, so the next Send
                        // reconnects.
                        if (state.sb.Length > 1)
                        {
                            SocketRecieveEvent(state);
                        }
                        lock (SENDLOCK)
                        {
                            // The check and the Disconnect happen under SENDLOCK, so Connect
                            // cannot swap the socket in between.
                            if (state == receiveState)
                            {
                                Disconnect();
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Helper.WriteToLogFile("ChatEngine.cs - ReceiveCallback - Lock" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.RELEASE, null, true);
            }
            finally
            {
                Helper.WriteToLogFileForLock("Released Lock ReceiveCallback RECIEVELOCK");
            }
        }
        #endregion

        #region Socket recived response handling
        /// <summary>
        /// Hands each complete message in the builder to socketRecieveEvent subscribers, with its
        /// NUL put back at the end.
        /// </summary>
        private static void SocketRecieveEvent(StateObject state)
        {
            try
            {
                string packet = state.sb.ToString();
                state.sb.Clear();
                string csyncMessge = "CSYNC_INSTRUCTION\" : 0";
                // Packets containing this text are not written to the log, but they are still
                // dispatched.
                if (!packet.Contains(csyncMessge))
                {
                    Helper.WriteToLogFile("SocketRecieve - " + packet, LoggingLevel.ERROR, null, false);
                }
                // Example: "a\0b\0" splits into "a", "b", "" and the trailing empty piece is
                // skipped; "a\0b" gives "a", "b" and "b" is kept in the builder for the next read.
                string[] messagePackets = packet.Split('\0');
                // Split always returns at least one piece. One piece means the text had no NUL,
                // which only happens on the close path, and that text is dispatched whole.
                if (messagePackets.Length > 0)
                {
                    if (messagePackets.Length == 1)
                    {
                        string messagePacket = messagePackets[0];
                        if (_socketRecieveEvent != null)
                        {
                            SocketNotificationEventArgs args = new SocketNotificationEventArgs();
                            args.notificationMessage = messagePacket + '\0';
                            _socketRecieveEvent(null, args);
                        }
                    }
                    else
                    {
                        state.sb.Append(messagePackets[messagePackets.Length - 1]);
                        for (int i = 0; i < messagePackets.Length - 1; i++)
                        {
                            string messagePacket = messagePackets[i];
                            if (_socketRecieveEvent != null)
                            {
                                SocketNotificationEventArgs args = new SocketNotificationEventArgs();
                                // Empty pieces, which come from consecutive NULs, are skipped.
                                if (messagePacket != string.Empty)
                                {
                                    args.notificationMessage = messagePacket + '\0';
                                    _socketRecieveEvent(null, args);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                string m = ex.Message;
                Helper.WriteToLogFile("ChatEngine.cs - SocketRecieveEvent - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.RELEASE, null, true);
            }
        }
        #endregion

        /// <summary>
        /// Counts consecutive sends that found no connected socket; Send reconnects only when the
        /// count is 0.
        /// </summary>
        public static int connectCountToService = 0;
    }
}
