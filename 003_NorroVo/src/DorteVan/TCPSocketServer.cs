using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Text;

namespace DorteVan
{
    #region TCP Socket Server Classes

    /// <summary>
    /// Stores the state of the Socket connection and is passed around for 
    /// async calls. We create one of these for each connection and keep
    /// it around until the Disconnected event fires.
    /// </summary>    
    public class StateObject
    {
        public Socket socket = null;  // Client socket.
        public const int BufferSize = 1024;  // Size of receive buffer.
        public int id = 0;
        public StringBuilder sb = new StringBuilder();  // Holds data being sent
        public byte[] buffer = new byte[BufferSize];  // Receive buffer.
    }

    /// <summary>
    /// The passed parameter object for the Client Connected Event.
    /// </summary>
    public class SocketConnectArgs
    {
        public int clientID = 0;
        public IPAddress ConnectedIP;
    }

    /// <summary>
    /// The passed parameter object for the MessageReceived Event.
    /// </summary>
    public class SocketMessageReceivedArgs
    {
        public string MessageContent = String.Empty;
        public int clientID = 0;
    }

    /// <summary>
    /// The passed parameter object for the Client Disconnected Event.
    /// </summary>
    public class SocketEventArgs
    {
        public int clientID = 0;
    }
    #endregion

    /// <summary>
    /// The service's local socket hub. It listens on this machine's loopback address, accepts any
    /// number of clients and gives each an id. Messages in both directions are UTF-8 text, each
    /// terminated by '\0' (the framing the local clients' SocketEngine uses); every complete message
    /// a client sends is raised through MessageReceived without its terminator.
    /// </summary>
    public class TCPSocketServer
    {
        public delegate void SocketConnectedHandler(TCPSocketServer socketServer, SocketConnectArgs e);
        public delegate void SocketClosedHandler(TCPSocketServer socketServer, SocketEventArgs e);
        public delegate void SocketMessageReceivedHandler(TCPSocketServer socketServer, SocketMessageReceivedArgs e);

        public event SocketConnectedHandler ClientConnected;
        public event SocketClosedHandler ClientDisconnected;
        public event SocketMessageReceivedHandler MessageReceived;

        private Socket listener;
        private readonly Dictionary<int, ClientState> clients = new Dictionary<int, ClientState>();
        private readonly object clientsLock = new object();
        private int lastClientID = 0;

        /// <summary>
        /// A client's StateObject with the decoder that keeps a UTF-8 character split between two
        /// reads whole.
        /// </summary>
        private class ClientState : StateObject
        {
            public Decoder decoder = Encoding.UTF8.GetDecoder();
        }

        /// <summary>
        /// Starts listening at once; backlog is the length of the queue of pending connections.
        /// </summary>
        public TCPSocketServer(int port, int backlog)
        {
            // Binds to the IPv4 loopback address only, so only processes on this machine can
            // connect.
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(new IPEndPoint(IPAddress.Loopback, port));
            listener.Listen(backlog);
            // Each accept completion starts the next accept, which forms the accept loop. Closing
            // the listener ends the loop.
            listener.BeginAccept(AcceptCallback, listener);
        }

        private void AcceptCallback(IAsyncResult ar)
        {
            Socket listeningSocket = (Socket)ar.AsyncState;
            ClientState state = new ClientState();
            try
            {
                state.socket = listeningSocket.EndAccept(ar);
            }
            catch (Exception)
            {
                // The listener was closed.
                return;
            }
            try
            {
                // The next accept is posted before the client is registered and ClientConnected is
                // raised, so a slow handler does not hold up other clients. If posting throws, no
                // further clients are accepted.
                listeningSocket.BeginAccept(AcceptCallback, listeningSocket);
            }
            catch (Exception)
            {
            }

            // Ids start at 1 and are handed out under the lock, so accepts that finish together
            // get distinct ids. They also differ from the -1 that SendMessageToAll takes as "no
            // sender".
            lock (clientsLock)
            {
                state.id = ++lastClientID;
                clients.Add(state.id, state);
            }
            // The client is already in the table when this event is raised, so a handler that
            // broadcasts also reaches the new client.
            if (ClientConnected != null)
            {
                ClientConnected(this, new SocketConnectArgs() { clientID = state.id, ConnectedIP = ((IPEndPoint)state.socket.RemoteEndPoint).Address });
            }
            try
            {
                // Reading starts only after ClientConnected returns, so handlers see the connect
                // before any message from that client.
                state.socket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, ReceiveCallback, state);
            }
            catch (Exception)
            {
                RemoveClient(state);
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            ClientState state = (ClientState)ar.AsyncState;
            int bytesRead = 0;
            try
            {
                // A failed read leaves bytesRead at 0 and is handled like the peer closing the
                // connection.
                bytesRead = state.socket.EndReceive(ar);
            }
            catch (Exception)
            {
            }
            if (bytesRead <= 0)
            {
                RemoveClient(state);
                return;
            }

            // The decoder keeps the bytes of a character that is cut off at the end of a read. If
            // é (C3 A9) arrives as C3 in one read and A9 in the next, the first call yields
            // nothing for it and the second yields é.
            char[] chars = new char[state.decoder.GetCharCount(state.buffer, 0, bytesRead)];
            state.decoder.GetChars(state.buffer, 0, bytesRead, chars, 0);
            state.sb.Append(chars);

            // Every piece before the last '\0' is a whole message; the rest waits for more data.
            string received = state.sb.ToString();
            // For example, with "a\0b\0c" buffered, end is 3, "a" and "b" are raised, and "c"
            // stays in sb.
            int end = received.LastIndexOf('\0');
            if (end >= 0)
            {
                state.sb.Remove(0, end + 1);
                foreach (string message in received.Substring(0, end).Split('\0'))
                {
                    // Empty pieces, which come from two terminators in a row, are dropped.
                    if (message.Length > 0 && MessageReceived != null)
                    {
                        MessageReceived(this, new SocketMessageReceivedArgs() { MessageContent = message, clientID = state.id });
                    }
                }
            }

            // The next read is posted only after the handlers return, so one client's messages are
            // delivered one at a time and in order.
            try
            {
                state.socket.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, ReceiveCallback, state);
            }
            catch (Exception)
            {
                RemoveClient(state);
            }
        }

        /// <summary>
        /// Sends the message, '\0'-terminated (upstream messages already end in one), to every
        /// connected client except senderID (-1: to all). A client that can no longer be written to
        /// is dropped.
        /// </summary>
        public void SendMessageToAll(string message, int senderID)
        {
            // "hi" is sent as "hi\0". "hi\0" is sent unchanged rather than getting a second
            // terminator.
            byte[] data = Encoding.UTF8.GetBytes(message.EndsWith("\0") ? message : message + '\0');
            List<ClientState> receivers;
            lock (clientsLock)
            {
                // The table is copied under the lock and sends happen outside it, so removals by
                // failing sends cannot change the table during the loop.
                receivers = new List<ClientState>(clients.Values);
            }
            foreach (ClientState state in receivers)
            {
                if (state.id == senderID)
                    continue;
                try
                {
                    state.socket.BeginSend(data, 0, data.Length, SocketFlags.None, SendCallback, state);
                }
                catch (Exception)
                {
                    RemoveClient(state);
                }
            }
        }

        private void SendCallback(IAsyncResult ar)
        {
            ClientState state = (ClientState)ar.AsyncState;
            try
            {
                state.socket.EndSend(ar);
            }
            catch (Exception)
            {
                RemoveClient(state);
            }
        }

        /// <summary>
        /// Stops listening and closes every client socket.
        /// </summary>
        public void CloseAllClientSockets()
        {
            List<ClientState> closing;
            lock (clientsLock)
            {
                // Clearing the table first means later RemoveClient calls from failing callbacks
                // find nothing. As a result, no ClientDisconnected is raised during shutdown.
                closing = new List<ClientState>(clients.Values);
                clients.Clear();
            }
            try
            {
                // Closing the listener makes the pending EndAccept throw, which ends the accept
                // loop.
                listener.Close();
            }
            catch (Exception)
            {
            }
            foreach (ClientState state in closing)
            {
                CloseSocket(state.socket);
            }
        }

        private void RemoveClient(ClientState state)
        {
            bool removed;
            lock (clientsLock)
            {
                // Remove returns true only for the first caller. A client dropped by both its read
                // and a send is therefore closed and reported once.
                removed = clients.Remove(state.id);
            }
            if (removed)
            {
                CloseSocket(state.socket);
                if (ClientDisconnected != null)
                {
                    ClientDisconnected(this, new SocketEventArgs() { clientID = state.id });
                }
            }
        }

        private static void CloseSocket(Socket socket)
        {
            try
            {
                // Shutdown throws on a socket that is already down; that exception is ignored so
                // Close still runs.
                if (socket.Connected)
                    socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            socket.Close();
        }
    }

}
