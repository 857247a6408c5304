using System;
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

}
