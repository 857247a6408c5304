namespace FenroDor.Engine
{
    using System;

    /// <summary>
    /// Raised when the socket has connected.
    /// </summary>
    public delegate void NotifySocketConnectedEvent(object sender, SocketNotificationEventArgs updateInformation);

    /// <summary>
    /// Raised when the socket has disconnected.
    /// </summary>
    public delegate void NotifySocketDisConnectedEvent(object sender, SocketNotificationEventArgs updateInformation);

    /// <summary>
    /// Raised when data has been received on the socket.
    /// </summary>
    public delegate void NotifySocketRecievedEvent(object sender, SocketNotificationEventArgs updateInformation);

    /// <summary>
    /// Contract for the push socket engine.
    /// </summary>
    public interface ISocketEngine : IDisposable
    {
        /// <summary>
        /// Gets the current connection state.
        /// </summary>
        SocketConnectionState ConnectionStatus { get; }

        /// <summary>
        /// Raised after a connection is established.
        /// </summary>
        event NotifySocketConnectedEvent SocketConnectedEvent;

        event NotifySocketDisConnectedEvent SocketDisConnectedEvent;

        /// <summary>
        /// Delivers each piece of received data to subscribers.
        /// </summary>
        event NotifySocketRecievedEvent SocketRecievedEvent;

        /// <summary>
        /// Connects to the given push url.
        /// </summary>
        void Connect(string pushUrl);

        /// <summary>
        /// Closes the connection.
        /// </summary>
        void DisConnect();

        /// <summary>
        /// Sends data over the socket.
        /// </summary>
        bool Send(string data);
    }
}
