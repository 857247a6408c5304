namespace FenroDor.Engine
{
    /// <summary>
    /// Class is used to refere socket connection state.
    /// </summary>
    public enum SocketConnectionState
    {
        /// <summary>
        /// Reports the socket's current connection state.
        /// </summary>
        Connected,

        Connecting,

        DisConnected
    }

    /// <summary>
    /// Kinds of sockets the engine can work with.
    /// </summary>
    public enum SupportedSocketTypes
    {
        WebSocket,

        BerkleySocket
    }
}
