using System;
using System.Text;
using WebSocketSharp;
using SeldaTra;
using Logger = WebSocketSharp.Logger;
using LogLevel = WebSocketSharp.LogLevel;

namespace FenroDor.Engine
{
    public class WebSocketEngine : SocketEngine
    {
        private const string WebSocketPrefix = "wss://";
       
        /// <summary>
        /// Singleton slot cleared by DisposeSocketEngine, so the next GetInstance makes a fresh
        /// engine with no client.
        /// </summary>
        private static WebSocketEngine _webSocketEngine;

        public SocketConnectionState ConnectionStatus
        {
            get
            {
                return _connectionStatus;
            }
        }

        private WebSocket WebSocketClient { get; set; }

        private readonly object _sendlock = new object();

        private SocketConnectionState _connectionStatus = SocketConnectionState.DisConnected;
        
        private WebSocketEngine()
        {
        }

   

        public static SocketEngine GetInstance()
        {
            return _webSocketEngine ?? (_webSocketEngine = new WebSocketEngine());
        }

        #region ISocketEngine Implementation
        /// <summary>
        /// An empty argument keeps the stored PushUrl. Errors, including the missing-URL exception
        /// below, are logged and not thrown to the caller.
        /// </summary>
        public override void Connect(string pushUrl = "")
        {
            try
            {
                if (!String.IsNullOrEmpty(pushUrl))
                {
                    PushUrl = pushUrl;
                }

               
                if (PushUrl == null || !PushUrl.StartsWith(WebSocketPrefix))
                {
                    PushUrl = WebSocketPrefix + PushUrl;
                }

                // Built from the configured proxy host and port even when no proxy is used;
                // SetProxy decides whether it is applied.
                var proxyUrl = $"http://{DocUserConfig.document.proxyServerURL}:{DocUserConfig.document.proxyServerPort}";
                if (String.IsNullOrEmpty(PushUrl))
                {
                    throw new Exception("PushUrl is missing");
                }

                // From Connected or Connecting, the state is left as it is, but a connect is still
                // started.
                if (ConnectionStatus == SocketConnectionState.DisConnected)
                {
                    _connectionStatus = SocketConnectionState.Connecting;
                }
                // An existing client is reused, so a changed PushUrl takes effect only on a
                // freshly made engine.
                CreateWebSocketClient(proxyUrl);

                WebSocketClient?.ConnectAsync();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WebSocketEngine Connect Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Only asks the client to close. The state change and the disconnected event come later
        /// from MyWebSocket_OnClose. Nothing is done while the engine is already DisConnected.
        /// </summary>
        public override void DisConnect()
        {
            if (ConnectionStatus != SocketConnectionState.DisConnected && (WebSocketClient != null))
            {
                WebSocketClient.CloseAsync();
            }
        }

        /// <summary>
        /// Returns true once the bytes are handed to the client. In any state other than Connected,
        /// it marks the engine DisConnected, raises the event and returns false.
        /// </summary>
        public override Boolean Send(String data)
        {
            lock (_sendlock)
                try
                {
                    if (ConnectionStatus == SocketConnectionState.Connected)
                    {
                        Helper.WriteToLogFile("WebSocket Send >>>> : " + data, LoggingLevel.Debug);
                        // The trailing NUL matches the message ending the TCP engine uses. The
                        // byte-array overload sends the message as a binary frame.
                        var byteData = Encoding.UTF8.GetBytes(data + '\0');
                        WebSocketClient.Send(byteData);
                        return true;
                    }
                    else
                    {
                        Helper.WriteToLogFile("WebSocket Not able to send message  : " + data, LoggingLevel.Error);
                        _connectionStatus = SocketConnectionState.DisConnected;

                        RaiseSocketDisConnectedEvent();
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("WebSocketEngine Send Exception : " + ex.Message, LoggingLevel.Error);
                }
            return false;
        }

        /// <summary>
        /// Detaches the handlers, closes the web socket and drops the singleton.
        /// </summary>
        public override void DisposeSocketEngine()
        {
            try
            {

                // Setting DisConnected and detaching the handlers before CloseAsync means the
                // close that follows raises no event through this instance.
                if (_webSocketEngine != null)
                {
                    Helper.WriteToLogFile("DisConnect() setting Disconnect Status --5", LoggingLevel.Debug);
                    _connectionStatus = SocketConnectionState.DisConnected;
                    UnSubscribeWebSocketClientEvents();
                    WebSocketClient?.CloseAsync();
                    _webSocketEngine = null;
                }
            }
            catch (Exception ex)
                {
                Helper.WriteToLogFile("WebSocketEngine DisposeSocketEngine Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion

        #region Websocket Client Events
        /// <summary>
        /// Runs under the send lock, so a client is never created or resubscribed while a send is
        /// in progress.
        /// </summary>
        private void CreateWebSocketClient(String proxyUrl)
        {
            lock (_sendlock)
                try
                {
                    if (WebSocketClient == null)
                    {
                        WebSocketClient = new WebSocket(PushUrl);
                    }

                    SetProxy(proxyUrl);

                    SubscribeWebSocketClientEvents();
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("WebSocketEngine CreateWebSocketClient Exception : " + ex.Message, LoggingLevel.Error);
                }
        }

        private void SubscribeWebSocketClientEvents()
        {
            // Detaching first keeps each handler attached only once, however many times Connect
            // runs on the same client.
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
        /// Set Proxy
        /// </summary>
        private void SetProxy(string proxyUrl)
        {
            // Applies the proxy only for the ManualProxy setting with a non-empty proxy host,
            // passing the configured user name and password.
            if (DocUserConfig.document.isNoProxySelected=="ManualProxy"
                && !string.IsNullOrEmpty(DocUserConfig.document.proxyServerURL))
            {
                WebSocketClient.SetProxy(proxyUrl, DocUserConfig.document.proxyUserName, DocUserConfig.document.proxyUserPassword);
                Helper.WriteToLogFile("WebSocket Socket Connecting through Prxy ManualProxy : " + proxyUrl, LoggingLevel.Debug);
            }
        }

        private void MyWebSocket_OnOpen(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("OpenEventArgs : " + e, LoggingLevel.Debug);
            try
            {
                // Any open, including one after a reconnect, sets Connected and tells listeners.
                _connectionStatus = SocketConnectionState.Connected;
                RaiseSocketConnectedEvent();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WebSocketEngine MyWebSocket_OnOpen  Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        private void MyWebSocket_OnMessage(object sender, MessageEventArgs e)
        {
            try
            {
                var data = "";
                // Only binary frames are decoded as UTF-8; any other frame is raised as an empty
                // string. Decoded text is passed on whole and is not split on NUL.
                if (e.IsBinary)
                {
                    data = Encoding.UTF8.GetString(e.RawData);
                }
                RaiseSocketRecievedEvent(data);
                Helper.WriteToLogFile("WebSocket Receive <<<< : " + data, LoggingLevel.Debug);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WebSocketEngine MyWebSocket_OnMessage Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        private void MyWebSocket_OnClose(object sender, CloseEventArgs e)
        {
            Helper.WriteToLogFile("CloseEventArgs : " + e.Reason, LoggingLevel.Debug);
            try
            {
                // Only a close from Connected raises the disconnected event. A close while
                // Connecting just resets the state, and a close while already DisConnected does
                // nothing.
                if (_connectionStatus == SocketConnectionState.Connected)
                {
                    Helper.WriteToLogFile("DisConnect() setting Disconnect Status --6", LoggingLevel.Debug);
                    _connectionStatus = SocketConnectionState.DisConnected;
                    RaiseSocketDisConnectedEvent();
                }
                else if (_connectionStatus == SocketConnectionState.Connecting)
                {
                    Helper.WriteToLogFile("DisConnect() setting Disconnect Status --7", LoggingLevel.Debug);
                    _connectionStatus = SocketConnectionState.DisConnected;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("WebSocketEngine  MyWebSocket_OnClose Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Unlike a close, an error always raises the disconnected event, whatever the state was.
        /// </summary>
        private void MyWebSocket_OnError(object sender, ErrorEventArgs e)
        {
            Helper.WriteToLogFile("ErrorEventArgs : " + e.Message, LoggingLevel.Debug);
            if (_connectionStatus == SocketConnectionState.Connected)
            {
                Helper.WriteToLogFile("DisConnect() setting Disconnect Status --8", LoggingLevel.Debug);
                _connectionStatus = SocketConnectionState.DisConnected;
            }
            else if (_connectionStatus == SocketConnectionState.Connecting)
            {
                Helper.WriteToLogFile("DisConnect() setting Disconnect Status --9", LoggingLevel.Debug);
                _connectionStatus = SocketConnectionState.DisConnected;
            }
            RaiseSocketDisConnectedEvent();
        }
        #endregion
    }
}
