/*
 * Keeps one process-wide socket engine and routes the shared events through it. GetInstance(type)
 * records the requested type and stores the singleton of WebSocketEngine or BerkleySocketEngine.
 * The parameterless GetInstance returns that stored engine, which is null before any selection and
 * after disposal. Subclasses implement Connect, DisConnect and Send, and they report activity
 * through the protected Raise methods.
 */
using System;

namespace FenroDor.Engine
{
    public abstract class SocketEngine : ISocketEngine, IDisposable
    {
        private static SocketEngine _socketEngine = null;
        private static SupportedSocketTypes _currentSocketType;

        public event NotifySocketConnectedEvent SocketConnectedEvent;

        public event NotifySocketDisConnectedEvent SocketDisConnectedEvent;

        public event NotifySocketRecievedEvent SocketRecievedEvent;

        public static SocketEngine GetInstance(SupportedSocketTypes requiredSocketEngineType)
        {
            // The type is recorded before the check. For a value that matches neither branch, the
            // previously stored engine is returned.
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
        

        public static SocketEngine GetInstance()
        {
            return _socketEngine;
        }

        /// <summary>
        /// Derived from the stored engine's actual class, overwriting the recorded type. When no
        /// engine is stored, it returns the last requested type.
        /// </summary>
        public SupportedSocketTypes currentSocketType
        {
            get {
                if (_socketEngine is WebSocketEngine)
                    _currentSocketType = SupportedSocketTypes.WebSocket;
                if (_socketEngine is BerkleySocketEngine)
                    _currentSocketType = SupportedSocketTypes.BerkleySocket;
                return _currentSocketType;
            }
        }

        /// <summary>
        /// Reports DisConnected when no engine is stored or when the engine is neither known
        /// subclass.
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
        /// Static, so one push URL is shared by every engine instance.
        /// </summary>
        protected static string PushUrl
        {
            get;
            set;
        }
        public abstract void Connect(string pushUrl = "");

        public abstract void DisConnect();

        public abstract bool Send(string data);

        /// <summary>
        /// Works only while an engine is stored. It then checks both singletons, whichever one is
        /// current, disposes each one that is not DisConnected, and finally clears the stored
        /// engine.
        /// </summary>
        public virtual void DisposeSocketEngine()
        {
            if (_socketEngine != null)
            {
                if(WebSocketEngine.GetInstance().ConnectionStatus != SocketConnectionState.DisConnected)
                    WebSocketEngine.GetInstance().DisposeSocketEngine();
                if(BerkleySocketEngine.GetInstance().ConnectionStatus != SocketConnectionState.DisConnected)
                    BerkleySocketEngine.GetInstance().DisposeSocketEngine();
                _socketEngine = null;
            }
        }
        public void Dispose()
        {
            DisposeSocketEngine();
        }

        /// <summary>
        /// Each Raise method passes the stored engine as the sender, not this. Both the connected
        /// and the disconnected notifications carry the text "True".
        /// </summary>
        protected void RaiseSocketConnectedEvent()
        {
            if (this.SocketConnectedEvent != null)
            {
                SocketNotificationEventArgs args = new SocketNotificationEventArgs();
                args.NotificationMessage = true.ToString();
                this.SocketConnectedEvent(_socketEngine, args);
            }
        }
        protected void RaiseSocketDisConnectedEvent()
        {
            if (this.SocketDisConnectedEvent != null)
            {
                SocketNotificationEventArgs args = new SocketNotificationEventArgs();
                args.NotificationMessage = true.ToString();
                this.SocketDisConnectedEvent(_socketEngine, args);
            }
        }
        protected void RaiseSocketRecievedEvent(string result)
        {
            if (this.SocketRecievedEvent != null)
            {
                SocketNotificationEventArgs args = new SocketNotificationEventArgs();
                args.NotificationMessage = result;
                // The received text is passed on as NotificationMessage exactly as given.
                this.SocketRecievedEvent(_socketEngine, args);
            }
        }
    }
}
