using System;
using System.Text;
using WebSocketSharp;
using FenroDor.Engine;
namespace NorroVo.Engine
{
    public class WebSocketEngine : SocketEngine
    {
        private const string WebSocketPrefix = "wss://";
        /// <summary>
        /// Lazily built singleton, cleared by DisposeSocketEngine.
        /// </summary>
        private static WebSocketEngine _webSocketEngine;
        /// <summary>
        /// Hides the base property and reads this instance's state.
        /// </summary>
        public SocketConnectionState ConnectionStatus
        {
            get
            {
                return this._connectionStatus;
            }
           
        }
        /// <summary>
        /// Created once by CreateWebSocketClient and reused by later Connect calls, so its URL is
        /// the PushUrl at first creation.
        /// </summary>
        private WebSocket WebSocketClient { get; set; }
        /// <summary>
        /// Serializes sends and client creation.
        /// </summary>
        private readonly object _sendlock = new object();
        SocketConnectionState _connectionStatus = SocketConnectionState.DisConnected;

        #region Constructor
        private WebSocketEngine()
        {
        }

        public static SocketEngine GetInstance()
        {
            _webSocketEngine = _webSocketEngine ?? new WebSocketEngine();
            return _webSocketEngine;
        }
        #endregion Constructor

        #region Public Methods
        public override void Connect(string pushUrl="")
        {
            try
            {
                if (!string.IsNullOrEmpty(pushUrl))
                    SocketEngine.PushUrl = pushUrl;
                if (SocketEngine.PushUrl == null || !SocketEngine.PushUrl.StartsWith(WebSocketPrefix, StringComparison.Ordinal))
                    SocketEngine.PushUrl = WebSocketPrefix + SocketEngine.PushUrl;

                var proxyUrl = String.Format("http://{0}:{1}", ProxyPreferences.ProxyServerUrl,ProxyPreferences.ProxyServerPort);
                if (string.IsNullOrEmpty(PushUrl))
                    throw new Exception("PushUrl is missing");
                // Moves to Connecting only from DisConnected. OnOpen later sets Connected, while
                // OnClose or OnError returns the status to DisConnected.
                if (this.ConnectionStatus == SocketConnectionState.DisConnected)
                {
                    this._connectionStatus = SocketConnectionState.Connecting;

                }
                CreateWebSocketClient(proxyUrl);
                if (WebSocketClient != null)
                    WebSocketClient.ConnectAsync();
            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Only requests an asynchronous close; the status changes when OnClose runs. An engine
        /// that is already DisConnected does nothing.
        /// </summary>
        public override void DisConnect()
        {
            if (this.ConnectionStatus != SocketConnectionState.DisConnected)
            {
                if (WebSocketClient != null)
                    WebSocketClient.CloseAsync();
            }
        }

        /// <summary>
        /// Sends only while Connected, returning true after the frame is handed to the client.
        /// Otherwise it logs, marks DisConnected, raises the disconnect event and returns false.
        /// </summary>
        public override bool Send(string data)
        {
            try
            {
                lock (_sendlock)
                {
                    if (this.ConnectionStatus == SocketConnectionState.Connected)
                    {
                            var dataBuffer = Encoding.UTF8.GetBytes(data + '\0');
                            WebSocketClient.Send(dataBuffer);
                            return true;
                    }
                    this.BaseService.EventLogger("WebSocket Not able to send message  : " + data, System.Diagnostics.EventLogEntryType.Error);
                    this._connectionStatus = SocketConnectionState.DisConnected;
                    RaiseSocketDisConnectedEvent();
                }
            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
            return false;
        }

        /// <summary>
        /// Detaches the handlers, closes the web socket, then clears the singleton so the next
        /// GetInstance builds a new engine.
        /// </summary>
        public override void DisposeSocketEngine()
        {
            try
            {
                if(_webSocketEngine!=null)
                {
                    // The handlers are removed before the close is requested, so the close raises
                    // no OnClose notification.
                    this._connectionStatus = SocketConnectionState.DisConnected;
                    UnSubscribeWebSocketClientEvents();
                    if (WebSocketClient != null)
                        WebSocketClient.CloseAsync();
                    _webSocketEngine = null;
                }
            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }
        #endregion Public Methods

        #region Common Methods

        /// <summary>
        /// Under the lock, the client is created at most once, and the proxy and handlers are
        /// applied again on each Connect.
        /// </summary>
        private void CreateWebSocketClient(string proxyUrl)
        {
            lock (_sendlock)
            {
                try
                {
                    if (WebSocketClient == null)
                    {
                        WebSocketClient = new WebSocket(SocketEngine.PushUrl);
                    }
                    SetProxy(proxyUrl);
                    SubscribeWebSocketClientEvents();
                }
                catch (Exception exception)
                {
                    this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
                }
            }
        }

        private void SubscribeWebSocketClientEvents()
        {
            // Removing the handlers first keeps repeated Connect calls from attaching each one
            // twice, which would raise every event twice.
            UnSubscribeWebSocketClientEvents();
            WebSocketClient.OnOpen += MyWebSocket_OnOpen;
            WebSocketClient.OnClose += MyWebSocket_OnClose;
            WebSocketClient.OnMessage += MyWebSocket_OnMessage;
            WebSocketClient.OnError += MyWebSocket_OnError;
        }

        private void UnSubscribeWebSocketClientEvents()
        {
            if (WebSocketClient != null)
            {
                WebSocketClient.OnOpen -= MyWebSocket_OnOpen;
                WebSocketClient.OnClose -= MyWebSocket_OnClose;
                WebSocketClient.OnMessage -= MyWebSocket_OnMessage;
                WebSocketClient.OnError -= MyWebSocket_OnError;
            }
        }

        /// <summary>
        /// Applies the proxy only when the stored mode text equals "ManualProxy" and a proxy server
        /// is given, passing the stored user name and password.
        /// </summary>
        private void SetProxy(string proxyUrl)
        {
            if (ProxyPreferences.IsNoProxySelected == ProxyPreferencesTypes.ManualProxy.ToString() && !string.IsNullOrEmpty(ProxyPreferences.ProxyServerUrl))
            {
                WebSocketClient.SetProxy(proxyUrl, ProxyPreferences.ProxyUserName, ProxyPreferences.ProxyUserPassword);
            }
        }

        #endregion Common Methods

        #region Websocket Events
        /// <summary>
        /// Marks the engine Connected and notifies subscribers.
        /// </summary>
        private void MyWebSocket_OnOpen(object sender, EventArgs e)
        {

            this.BaseService.EventLogger("OpenEventArgs : " + e, System.Diagnostics.EventLogEntryType.Error);
            try
            {
                this._connectionStatus = SocketConnectionState.Connected;
                RaiseSocketConnectedEvent();
            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Only binary frames are decoded; a text frame is forwarded as an empty string. The '\0'
        /// that Send appends is not removed.
        /// </summary>
        private void MyWebSocket_OnMessage(object sender, MessageEventArgs e)
        {
            try
            {
                string result = "";
                if (e.IsBinary)
                {
                    result = Encoding.UTF8.GetString(e.RawData);
                }
               
                RaiseSocketRecievedEvent(result);

            }
            catch (Exception exception)
            {
                this.BaseService.EventLogger("Exception : " + exception.Message, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Raises the disconnect event only for a connection that was open. A close while still
        /// Connecting just resets the status without an event.
        /// </summary>
        private void MyWebSocket_OnClose(object sender, CloseEventArgs e)
        {
            this.BaseService.EventLogger("CloseEventArgs : " +e.Reason, System.Diagnostics.EventLogEntryType.Error);
            try
            {
                if (this._connectionStatus == SocketConnectionState.Connected)
                {
                    this.BaseService.EventLogger("SocketConnectionState : " + _connectionStatus, System.Diagnostics.EventLogEntryType.Error);
                    this._connectionStatus = SocketConnectionState.DisConnected;
                    RaiseSocketDisConnectedEvent();
                }
                else if (this._connectionStatus == SocketConnectionState.Connecting)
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
        /// Resets Connected or Connecting to DisConnected and always raises the disconnect event,
        /// whatever the earlier state.
        /// </summary>
        private void MyWebSocket_OnError(object sender, ErrorEventArgs e)
        {

            this.BaseService.EventLogger("ErrorEventArgs : " +e.Message, System.Diagnostics.EventLogEntryType.Error);
            if (this._connectionStatus == SocketConnectionState.Connected)
            {
                this.BaseService.EventLogger("SocketConnectionState : " + _connectionStatus, System.Diagnostics.EventLogEntryType.Error);
                this._connectionStatus = SocketConnectionState.DisConnected;

            }
            else if (this._connectionStatus == SocketConnectionState.Connecting)
            {
                this._connectionStatus = SocketConnectionState.DisConnected;
            }
            RaiseSocketDisConnectedEvent();
        }
        #endregion Websocket Events
    }
}
