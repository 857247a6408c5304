/*
 * Defines the shared engine base and a raw TCP engine that carries '\0'-terminated UTF-8 text to
 * and from a "host:port" target held in PushUrl. SocketEngine.GetInstance(type) picks one of two
 * lazily built singletons and stores it as the current engine, which the base ConnectionStatus and
 * every raised event's sender refer to. BerkleySocketEngine.Connect starts an asynchronous connect
 * on a non-blocking socket; ConnectCallback marks it connected and calls Receive, and
 * ReceiveCallback re-arms the read with one StateObject until a zero-byte read. SocketRecieveEvent
 * splits the decoded text on '\0', raises one event per complete message and keeps the unfinished
 * tail for the next read. _sendlock serializes Send, socket creation and the check that drops a
 * closed socket.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using FenroDor.Engine;
namespace NorroVo.Engine
{
    /// <summary>
    /// Per-connection receive state, passed as the async state of each read. It holds the socket
    /// read from, the buffer each read fills and the text gathered until a '\0' terminator arrives.
    /// The same instance is reused for the whole read loop, so partial messages carry over between
    /// reads.
    /// </summary>
    public class StateObject
    {
        /// <summary>
        /// Size of each read, in bytes. Receive passes the engine's own BufferSize of the same
        /// value, 1024, as the read count.
        /// </summary>
        public const int BufferSize = 1024;
        /// <summary>
        /// Set by Receive to the socket this loop reads from. ReceiveCallback compares it with the
        /// engine's current socket to see whether the socket was replaced.
        /// </summary>
        public Socket WorkSocket;
        public byte[] Buffer = new byte[BufferSize];
        /// <summary>
        /// Holds decoded text not yet dispatched, which may include a trailing partial message.
        /// </summary>
        public StringBuilder Sb = new StringBuilder();
        /// <summary>
        /// A stateful decoder keeps the leading bytes of a UTF-8 character that is split across two
        /// reads. For example, when a read ends on the first byte of a two-byte character, that
        /// character is emitted after the next read.
        /// </summary>
        public Decoder Decoder = Encoding.UTF8.GetDecoder();
    }
    /// <summary>
    /// Abstract base for both transports. It holds the static current engine, the shared PushUrl
    /// and the three notification events.
    /// </summary>
    public abstract class SocketEngine : ISocketEngine, IDisposable
    {
        /// <summary>
        /// The engine most recently chosen by GetInstance(type). It is null before any choice and
        /// after DisposeSocketEngine.
        /// </summary>
        private static SocketEngine _socketEngine = null;
        private static SupportedSocketTypes _currentSocketType;
        #region Public Variables
        public abstract void Connect(string pushUrl = "");
        public abstract void DisConnect();
        public abstract bool Send(string data);
        /// <summary>
        /// Both subclasses declare their own ConnectionStatus, which hides this one. This property
        /// reads the current static engine, not this instance, by casting to its concrete type so
        /// the subclass property is used. It returns DisConnected when no engine is chosen.
        /// </summary>
        public SocketConnectionState ConnectionStatus
        {
            get
            {
                SocketConnectionState status = SocketConnectionState.DisConnected;
                if (_socketEngine is WebSocketEngine)
                {
                    status = ((WebSocketEngine)_socketEngine).ConnectionStatus;
                }

                if (_socketEngine is BerkleySocketEngine)
                {
                    status = ((BerkleySocketEngine)_socketEngine).ConnectionStatus;
                }

                return status;
            }
           
        }
        /// <summary>
        /// Records the requested type and replaces the current engine with that type's singleton. A
        /// type that matches neither branch leaves the previous engine in place and returns it.
        /// </summary>
        public static SocketEngine GetInstance(SupportedSocketTypes requiredSocketEngineType)
        {
            _currentSocketType = requiredSocketEngineType;
            if (_currentSocketType == SupportedSocketTypes.WebSocket)
            {
                _socketEngine = WebSocketEngine.GetInstance();
            }
            if (_currentSocketType == SupportedSocketTypes.BerkleySocket)
            {
                _socketEngine = BerkleySocketEngine.GetInstance();
            }
            return _socketEngine;
        }

        /// <summary>
        /// Returns the current engine without choosing one. It is null until GetInstance(type) has
        /// run.
        /// </summary>
        public static SocketEngine GetInstance()
        {
            return _socketEngine;
        }

        /// <summary>
        /// Asks each concrete singleton that is not DisConnected to dispose itself. It then
        /// disconnects the current engine if it is still Connected and clears it. Each
        /// GetInstance() here builds its engine if none exists.
        /// </summary>
        public virtual void DisposeSocketEngine()
        {
            if (_socketEngine != null)
            {
                if (WebSocketEngine.GetInstance().ConnectionStatus != SocketConnectionState.DisConnected)
                {
                    WebSocketEngine.GetInstance().DisposeSocketEngine();
                }
                if (BerkleySocketEngine.GetInstance().ConnectionStatus != SocketConnectionState.DisConnected)
                {
                    BerkleySocketEngine.GetInstance().DisposeSocketEngine();
                }
                if (_socketEngine.ConnectionStatus == SocketConnectionState.Connected)
                {
                    _socketEngine.DisConnect();
                }
                _socketEngine = null;
            }
        }
        #endregion

        /// <summary>
        /// IDisposable entry point. It runs the virtual DisposeSocketEngine, so the subclass
        /// override is the one used.
        /// </summary>
        public void Dispose()
        {
            DisposeSocketEngine();
        }

        #region Notification Events

        public event NotifySocketConnectedEvent SocketConnectedEvent;
        public event NotifySocketDisConnectedEvent SocketDisConnectedEvent;
        public event NotifySocketRecievedEvent SocketRecievedEvent;

        /// <summary>
        /// Notifies subscribers with the message "True". The sender is the current static engine,
        /// not necessarily this instance.
        /// </summary>
        protected void RaiseSocketConnectedEvent()
        {
            if (SocketConnectedEvent != null)
            {
                var args = new SocketNotificationEventArgs();
                args.NotificationMessage = (true).ToString();
                SocketConnectedEvent(_socketEngine, args);
            }
        }

        /// <summary>
        /// Logs and then notifies subscribers with "True". BaseService must already be set, because
        /// it is used before the subscriber check.
        /// </summary>
        protected void RaiseSocketDisConnectedEvent()
        {
            this.BaseService.EventLogger("", System.Diagnostics.EventLogEntryType.Error);
            if (SocketDisConnectedEvent != null)
            {
                var args = new SocketNotificationEventArgs();
                args.NotificationMessage = (true).ToString();
                SocketDisConnectedEvent(_socketEngine, args);

            }
        }

        /// <summary>
        /// Passes received text to subscribers unchanged. The TCP engine appends '\0' to each
        /// message before calling this.
        /// </summary>
        protected void RaiseSocketRecievedEvent(string result)
        {
            if (SocketRecievedEvent != null)
            {
                var args = new SocketNotificationEventArgs();
                args.NotificationMessage = result;
                SocketRecievedEvent(_socketEngine, args);
            }
        }
        #endregion

        /// <summary>
        /// Target of every log call. It must be set before Connect, DisConnect or Send, because
        /// each of them logs through it.
        /// </summary>
        public Service1 BaseService { get; set; }

        /// <summary>
        /// Static, so both engines read and write the same value. Connect stores a non-empty
        /// argument here and reuses it on later calls.
        /// </summary>
        protected static string PushUrl { get; set; }
    }
    /// <summary>
    /// Singleton TCP transport. Each outgoing message is sent as UTF-8 followed by one '\0' byte.
    /// </summary>
    public class BerkleySocketEngine : SocketEngine
    {
        private const int BufferSize = 1024;
        public Socket SocketClient { get; private set; }
        private static BerkleySocketEngine _berkleySocketEngine = null;
        /// <summary>
        /// Guards socket creation in Connect, the whole of Send and the socket-replacement check in
        /// ReceiveCallback.
        /// </summary>
        private object _sendlock=new object();
        SocketConnectionState _connectionStatus = SocketConnectionState.DisConnected;
        /// <summary>
        /// Hides the base property and reads this instance's own state.
        /// </summary>
        public SocketConnectionState ConnectionStatus
        {
            get
            {
                return this._connectionStatus;
            }
           
        }
        private BerkleySocketEngine()
        {

        }

        /// <summary>
        /// Builds the engine the first time it is called and returns the same instance until
        /// DisposeSocketEngine clears it.
        /// </summary>
        public static SocketEngine GetInstance()
        {
            _berkleySocketEngine = _berkleySocketEngine ?? new BerkleySocketEngine();
            return _berkleySocketEngine;
        }
        #region Public Methods
        /// <summary>
        /// PushUrl must have the form "host:port". For example, "host:5000" connects to host on
        /// port 5000. An empty argument reuses the stored URL, and a missing URL throws to the
        /// caller before the try block.
        /// </summary>
        public override void Connect(string pushUrl="")
        {
            if (!string.IsNullOrEmpty(pushUrl))
                SocketEngine.PushUrl = pushUrl;
            if (string.IsNullOrEmpty(PushUrl))
                throw new Exception("PushUrl is missing");
            try
            {
                // Drops any earlier socket first, which sets the status to DisConnected and
                // SocketClient to null. This lets the checks below build a fresh socket.
                DisConnect();
                if (this.ConnectionStatus == SocketConnectionState.DisConnected)
                {
                    this._connectionStatus = SocketConnectionState.Connecting;
                    // The null check is repeated under the lock so two concurrent Connect calls
                    // cannot both create a socket.
                    if (SocketClient == null)
                    {
                        lock (_sendlock)
                        {
                            if (SocketClient == null)
                            {
                                if (!string.IsNullOrEmpty(pushUrl))
                                    SocketEngine.PushUrl = pushUrl;
                                SocketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                                // The connect is asynchronous, so Connect returns while the status
                                // is still Connecting. ConnectCallback settles the status later.
                                SocketClient.Blocking = false;
                                SocketClient.BeginConnect(SocketEngine.PushUrl.Split(':')[0], Convert.ToInt32(SocketEngine.PushUrl.Split(':')[1]),
                                                      ConnectCallback, SocketClient);
                            }

                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors such as a URL without a ":port" part are logged here and not rethrown.
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Calls Shutdown and Close only while the socket reports Connected; otherwise it just
        /// drops the reference. In both cases the status becomes DisConnected.
        /// </summary>
        public override void DisConnect()
        {
            this.BaseService.EventLogger("DisConnect", System.Diagnostics.EventLogEntryType.Error);
            try
            {
                if (SocketClient != null)
                {
                    if (SocketClient.Connected)
                    {
                        SocketClient.Shutdown(SocketShutdown.Both);
                        SocketClient.Close();
                    }
                    SocketClient = null;
                }
                this._connectionStatus = SocketConnectionState.DisConnected;

            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Returns true once the send is queued, not when it is delivered. A missing or unconnected
        /// socket marks the engine DisConnected, raises the disconnect event and returns false.
        /// </summary>
        public override bool Send(string data)
        {
            lock (_sendlock)
            {
                try
                {
                    if (SocketClient == null || !SocketClient.Connected)
                    {
                        this.BaseService.EventLogger("BerkleySocketEngine Not able to send message -- 1  : " + data, System.Diagnostics.EventLogEntryType.Error);
                        if(SocketClient == null)
                        {
                            this.BaseService.EventLogger("BerkleySocketEngine SocketClient is NULL", System.Diagnostics.EventLogEntryType.Error);
                        }
                        else
                        {
                            this.BaseService.EventLogger("BerkleySocketEngine SocketClient.Connected : "+ SocketClient.Connected, System.Diagnostics.EventLogEntryType.Error);
                        }
                        this._connectionStatus = SocketConnectionState.DisConnected;
                        RaiseSocketDisConnectedEvent();
                    }
                    else
                    {
                        if (SocketClient != null)
                        {
                            // Adds the terminator the receiver splits on. For example, "hi"
                            // becomes the three bytes 0x68 0x69 0x00.
                            var dataBuffer = Encoding.UTF8.GetBytes(data + '\0');
                            SocketClient.BeginSend(dataBuffer, 0, dataBuffer.Length, SocketFlags.None, SendCallback, null);

                            return true;
                        }
                    }
                }
                catch (Exception exception)
                {
                    this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
                }
            }
            return false;
        }

        /// <summary>
        /// Disconnects only a Connected engine, then clears the singleton so the next GetInstance
        /// builds a new one.
        /// </summary>
        public override void DisposeSocketEngine()
        {
            if (_berkleySocketEngine != null)
            {
                if (_berkleySocketEngine.ConnectionStatus == SocketConnectionState.Connected)
                {
                    _berkleySocketEngine.DisConnect();
                }
                _berkleySocketEngine = null;
            }
        }

        #endregion

        #region Receive Callbacks
        /// <summary>
        /// Runs on connect completion.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // If the connect failed, Connected is false and the status falls back to
                // DisConnected without a disconnect event.
                if (SocketClient.Connected)
                {
                    this._connectionStatus = SocketConnectionState.Connected;
                    RaiseSocketConnectedEvent();
                    SocketClient.EndConnect(ar);
                    // Turns on TCP keep-alive for the open socket, then Receive starts the read
                    // loop.
                    SocketClient.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                    Receive();
                }
                else
                {
                    this._connectionStatus = SocketConnectionState.DisConnected;
                }

            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Completes a send queued by Send. Errors are only logged.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                if (SocketClient != null)
                    SocketClient.EndSend(ar);
            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Creates one StateObject for the whole life of this socket's read loop and starts the
        /// first read into its buffer.
        /// </summary>
        private void Receive()
        {
            try
            {
                var state = new StateObject();
                state.WorkSocket = SocketClient;
                SocketClient.BeginReceive(state.Buffer, 0, BufferSize, SocketFlags.None, ReceiveCallback, state);
            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Runs each time a read completes. The current socket ends the read, and a positive count
        /// appends the decoded text and starts the next read with the same state.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                var state = (StateObject)ar.AsyncState;
                int bytesRead = 0;
                if (SocketClient != null)
                    bytesRead = SocketClient.EndReceive(ar);
                // A read of zero bytes means the peer closed the stream. The loop stops here, any
                // text still buffered is delivered once, and the socket is dropped and subscribers
                // told, unless this socket was already dropped or replaced by a newer one.
                if (bytesRead > 0)
                {
                    // Sizes the array from the decoder so any bytes of an unfinished character are
                    // held back for the next read.
                    var chars = new char[state.Decoder.GetCharCount(state.Buffer, 0, bytesRead)];
                    state.Decoder.GetChars(state.Buffer, 0, bytesRead, chars, 0);
                    state.Sb.Append(chars);
                    // Dispatches only when a terminator has arrived. A buffer holding just one
                    // character, even a lone '\0', waits for more data.
                    if (state.Sb.Length > 1 && state.Sb.ToString().Contains('\0'))
                    {
                        SocketRecieveEvent(state);
                    }

                    // Re-arms the read while a socket exists. Without this, no later data would be
                    // received.
                    if (SocketClient != null)
                        SocketClient.BeginReceive(state.Buffer, 0, BufferSize, SocketFlags.None,
                                                                                  ReceiveCallback, state);
                }
                else
                {
                    // On close, leftover text of two or more characters is delivered once, even if
                    // it has no terminator.
                    if (state.Sb.Length > 1)
                    {
                        SocketRecieveEvent(state);
                    }
                    // Under the lock that Connect makes a new socket under, so that socket is
                    // never the one dropped here.
                    lock (_sendlock)
                    {
                        if (state.WorkSocket == SocketClient)
                        {
                            DisConnect();
                            RaiseSocketDisConnectedEvent();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }
        #endregion
        #region Common Methods
        /// <summary>
        /// Splits the buffer on '\0' and raises every piece except the last, each with '\0' added
        /// back. For example, "a\0b\0c" raises "a\0" and "b\0" and keeps "c", and "a\0b\0" keeps
        /// "".
        /// </summary>
        private void SocketRecieveEvent(StateObject state)
        {
            var result = state.Sb.ToString();
            state.Sb.Clear();
            var splitArr = result.Split('\0');

            if (splitArr.Length > 0)
            {
                // One piece means the text had no terminator. That happens only on the close path,
                // and the whole text is raised as one message.
                if (splitArr.Length == 1)
                {
                    var message = splitArr[0];
                    RaiseSocketRecievedEvent(message + '\0');
                    return;
                }

                //Process all messages, except last message
                for (var i = 0; i < splitArr.Length - 1; ++i)
                {
                    // Each complete message is raised in arrival order.
                    var message = splitArr[i];
                    RaiseSocketRecievedEvent(message + '\0');
                }

                //Append last message
                state.Sb.Append(splitArr[splitArr.Length - 1]);
            }
        }
        #endregion
    }
}
