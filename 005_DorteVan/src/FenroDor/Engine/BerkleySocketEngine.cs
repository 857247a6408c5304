/*
 * Keeps one TCP connection to a host:port push endpoint behind a lazily created singleton, and
 * sends and receives text in which each message ends with a NUL character. Connect starts a
 * non-blocking asynchronous connect. ConnectCallback marks the engine connected, raises the
 * connected event and starts the receive loop. While data keeps arriving, each ReceiveCallback
 * decodes bytes into the state's buffer, hands complete NUL-terminated messages to
 * SocketRecieveEvent and starts the next read. Connect, Send, DisConnect and the callbacks all
 * share _socketClient and _connectionStatus, and _sendlock orders socket creation, sends and the
 * end-of-stream disconnect. Failures are mostly logged and swallowed, so listeners see them only
 * as disconnected events.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Linq;
using SeldaTra;

namespace FenroDor.Engine
{
    public class BerkleySocketEngine : SocketEngine
    {
        /// <summary>
        /// Largest number of bytes one read may return. BeginReceive is told to fill up to this
        /// many bytes of the state's buffer, so that buffer must be at least this long.
        /// </summary>
        private const int BufferSize = 1024;
        
        /// <summary>
        /// Singleton slot filled by GetInstance and cleared by DisposeSocketEngine. After it is
        /// cleared, the next GetInstance builds a fresh engine with no socket and a DisConnected
        /// state.
        /// </summary>
        private static BerkleySocketEngine _berkleySocketEngine;

        private Socket _socketClient;
        public Socket SocketClient
        {
            get
            {
                return _socketClient;
            }
            private set
            {
                _socketClient = value;
            }
        }

        /// <summary>
        /// Guards socket creation in Connect, every Send, and the end-of-stream disconnect in
        /// ReceiveCallback, so a send does not run while Connect is assigning a new socket.
        /// </summary>
        private readonly object _sendlock = new object();

        /// <summary>
        /// Goes from DisConnected to Connecting in Connect, to Connected in ConnectCallback, and
        /// back to DisConnected in DisConnect, Send or a failed connect.
        /// </summary>
        private SocketConnectionState _connectionStatus = SocketConnectionState.DisConnected;
        public SocketConnectionState ConnectionStatus
        {
            get
            {
                return _connectionStatus;
            }
        }

        private BerkleySocketEngine()
        {
        }

        /// <summary>
        /// Returns the shared engine, creating it on first use and again after DisposeSocketEngine
        /// has cleared it.
        /// </summary>
        public static SocketEngine GetInstance()
        {
            return _berkleySocketEngine ?? (_berkleySocketEngine = new BerkleySocketEngine());
        }
        #region ISocketEngine Implementation

        /// <summary>
        /// An empty argument keeps the PushUrl stored earlier, so a reconnect can call Connect()
        /// with no argument.
        /// </summary>
        public override void Connect(string pushUrl = "")
        {
            if (!String.IsNullOrEmpty(pushUrl))
            {
                PushUrl = pushUrl;
            }
            
            // This check sits outside the try block, so a missing URL is the one Connect failure
            // that is thrown to the caller instead of being logged.
            if (String.IsNullOrEmpty(PushUrl))
            {
                throw new Exception("PushUrl is missing");
            }
            
            try
            {
                //DisConnect if socket is already connected.
                if (ConnectionStatus == SocketConnectionState.Connected)
                {
                    Helper.WriteToLogFile(" Connect Calling DisConnect(): ", LoggingLevel.Error);                    
                    DisConnect();
                }

                // After the disconnect above, this branch also runs for an engine that was
                // Connected. An engine still Connecting skips it, so a second Connect during a
                // pending connect does nothing.
                if (ConnectionStatus == SocketConnectionState.DisConnected)
                {
                    Helper.WriteToLogFile("Setting _connectionStatus Connecting---1", LoggingLevel.Debug);
                    _connectionStatus = SocketConnectionState.Connecting;
                    if (_socketClient == null)
                    {
                        lock (_sendlock)
                        {
                            // Checked again under the lock because another thread may have created
                            // the socket between the outer check and taking the lock.
                            if (_socketClient == null)
                            {
                                if (!String.IsNullOrEmpty(pushUrl))
                                {
                                    PushUrl = pushUrl;
                                }

                                // IPv4 TCP in non-blocking mode. The connect is completed in
                                // ConnectCallback, not here.
                                _socketClient = new Socket(AddressFamily.InterNetwork,
                                    SocketType.Stream,
                                    ProtocolType.Tcp)
                                    {
                                        Blocking = false
                                    };

                                // PushUrl must be host:port; for example host:5222 splits into
                                // host and 5222. A value with no colon or a non-numeric port
                                // throws here. The catch below logs it, and the state stays at
                                // Connecting.
                                _socketClient.BeginConnect(PushUrl.Split(':')[0],
                                    Convert.ToInt32(PushUrl.Split(':')[1]),
                                    ConnectCallback,
                                    _socketClient);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" BerkleySocketEngine Connect Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Does nothing, and raises no event, when there is no socket. Otherwise it shuts down and
        /// closes a connected socket, resets the state, drops the reference so Connect builds a new
        /// socket, and raises the disconnected event.
        /// </summary>
        public override void DisConnect()
        {

            Helper.WriteToLogFile("DisConnect : ", LoggingLevel.Debug);
            try
            {
                if (SocketClient != null)
                {
                    if (SocketClient.Connected)
                    {
                        SocketClient.Shutdown(SocketShutdown.Both);
                        SocketClient.Close();
                    }
                    Helper.WriteToLogFile("Setting _connectionStatus DisConnected---1", LoggingLevel.Debug);
                    _connectionStatus = SocketConnectionState.DisConnected;

                    SocketClient = null;

                    RaiseSocketDisConnectedEvent();
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(" BerkleySocketEngine DisConnect Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Returns true once BeginSend has queued the bytes, not when they are delivered. With no
        /// connected socket it marks the engine disconnected, raises the event and returns false.
        /// It also returns false if queueing throws.
        /// </summary>
        public override Boolean Send(String data)
        {
            lock (_sendlock)
                try
                {
                    if (SocketClient == null || !SocketClient.Connected)
                    {
                        Helper.WriteToLogFile("BerkleySocketEngine Not able to send message  : " + data, LoggingLevel.Debug);
                        if(SocketClient == null)
                            Helper.WriteToLogFile("BerkleySocketEngine SocketClient is NULL", LoggingLevel.Debug);
                        Helper.WriteToLogFile("Setting _connectionStatus DisConnected---2", LoggingLevel.Debug);
                        _connectionStatus = SocketConnectionState.DisConnected;

                        RaiseSocketDisConnectedEvent();
                    }
                    else if (SocketClient != null)
                    {
                        Helper.WriteToLogFile("BerkleySocketEngine send >>>> : " + data, LoggingLevel.Debug);
                        // The trailing NUL ends the message, and the receive side splits on it;
                        // for example "ping" goes out as five bytes.
                        var byteData = Encoding.UTF8.GetBytes(data + '\0');
                        SocketClient.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, SendCallback, null);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile(" BerkleySocketEngine Send Exception : " + ex.Message, LoggingLevel.Error);
                }
            return false;
        }

        /// <summary>
        /// Disconnects only a Connected engine, then clears the singleton so the next GetInstance
        /// returns a new one. A Connecting engine is dropped without its socket being closed.
        /// </summary>
        public override void DisposeSocketEngine()
        {
            if (_berkleySocketEngine != null)
            {
                if (_berkleySocketEngine.ConnectionStatus == SocketConnectionState.Connected)
                {
                    Helper.WriteToLogFile(" DisposeSocketEngine Calling DisConnect() : ", LoggingLevel.Error);
                   
                    _berkleySocketEngine.DisConnect();
                }

                _berkleySocketEngine = null;
            }
        }
        #endregion

        #region SocketClient Events
        /// <summary>
        /// Connect callback
        /// </summary>
        /// <param name="ar"></param>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // The socket's Connected flag decides success. On success, listeners hear of the
                // connection before EndConnect completes it, and the receive loop starts last.
                if (SocketClient.Connected)
                {
                    Helper.WriteToLogFile("Setting _connectionStatus Connected---1", LoggingLevel.Debug);
                    _connectionStatus = SocketConnectionState.Connected;

                    RaiseSocketConnectedEvent();

                    // Complete the connection.
                    SocketClient.EndConnect(ar);

                    // keep-alive lets a connection that was lost and regained later be detected
                    SocketClient.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.KeepAlive,true);
                    
                
                    Receive();
                }
                else
                {
                    Helper.WriteToLogFile("Setting _connectionStatus DisConnected---3", LoggingLevel.Debug);
                    _connectionStatus = SocketConnectionState.DisConnected;
                    
                    RaiseSocketDisConnectedEvent();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("BerkleySocketEngine ConnectCallback Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Send Callback
        /// </summary>
        /// <param name="ar"></param>
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // A send may finish after DisConnect has cleared the socket; EndSend is then
                // skipped.
                if (SocketClient != null)
                {
                    SocketClient.EndSend(ar);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("BerkleySocketEngine SendCallback Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Receive
        /// </summary>
        private void Receive()
        {
            try
            {
                // Each receive loop gets one state object. It holds the socket the loop started
                // on, so the end-of-stream path can tell that socket from a newer one.
                var state = new StateObject();
                state.WorkSocket = SocketClient;

                SocketClient.BeginReceive(state.Buffer, 0, BufferSize, SocketFlags.None, ReceiveCallback, state);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("BerkleySocketEngine Receive Exception : " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Receive Callback
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                var state = (StateObject)ar.AsyncState;

                int bytesRead = 0;

                if (SocketClient != null)
                {
                    bytesRead = SocketClient.EndReceive(ar);
                }

                // A read of zero bytes means the peer closed the connection; the loop stops, any
                // leftover text is delivered without starting another read, and the socket is
                // disconnected, unless it was already dropped or replaced by a newer one.
                if (bytesRead > 0)
                {
                    // Sizes the char array for exactly this read's bytes, then appends the decoded
                    // text to the text still waiting from earlier reads.
                    var chars = new char[state.Decoder.GetCharCount(state.Buffer, 0, bytesRead)];
                    state.Decoder.GetChars(state.Buffer, 0, bytesRead, chars, 0);
                    state.Sb.Append(chars);

                    // Dispatches only once a NUL has arrived and more than one char is buffered.
                    // For example "ab" waits, while "ab\0c" raises "ab\0" and keeps "c" for the
                    // next read.
                    if (state.Sb.Length > 1 && state.Sb.ToString().Contains('\0'))
                    {
                        SocketRecieveEvent(state);
                    }

                    // The next read reuses the same state, so partial text carries over. If
                    // DisConnect has cleared the socket in the meantime, the loop simply ends.
                    if (SocketClient != null)
                    {
                        SocketClient.BeginReceive(state.Buffer, 0, BufferSize, SocketFlags.None, ReceiveCallback, state);
                    }
                }
                else
                {
                    // Leftover text is flushed through SocketRecieveEvent, which adds a terminator
                    // even if none arrived.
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
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("BerkleySocketEngine ReceiveCallback Exception_" + ex.Message, LoggingLevel.Error);
                // An exception in EndReceive, decoding or dispatch ends this loop. A Connected
                // engine is torn down through DisConnect; otherwise listeners only get the
                // disconnected event.
                if (ConnectionStatus == SocketConnectionState.Connected)
                {
                    Helper.WriteToLogFile("BerkleySocketEngine Calling Disconnect() from ReceiveCallback---1", LoggingLevel.Error);
                    
                    DisConnect();
                }
                else
                {
                    Helper.WriteToLogFile("BerkleySocketEngine Calling RaiseSocketDisConnectedEvent() from ReceiveCallback---2", LoggingLevel.Error);
                    
                    RaiseSocketDisConnectedEvent();
                }
            }
        }

        /// <summary>
        /// Socket Receive Event
        /// </summary>
        /// <param name="state"></param>
        private void SocketRecieveEvent(StateObject state)
        {
            // Takes the whole buffered text and clears the buffer before splitting, so only the
            // part after the last NUL is put back.
            String socketRecivedData = state.Sb.ToString();
            state.Sb.Clear();

            String[] socketDataMessages = socketRecivedData.Split('\0');
            if (socketDataMessages.Length > 0)
            {
                // One part means no NUL was buffered, which happens only on the end-of-stream
                // flush. The text is raised with a terminator added.
                if (socketDataMessages.Length == 1)
                {
                    var message = socketDataMessages[0];

                    RaiseSocketRecievedEvent(message + '\0');
                }
                else
                {
                    // Each part before the last was followed by a NUL and is raised with it
                    // restored. For example "a\0b\0" splits into a, b and an empty string: it
                    // raises "a\0" and "b\0" and puts back nothing.
                    for (int i = 0; i < socketDataMessages.Length - 1; i++)
                    {
                        var message = socketDataMessages[i];
                        RaiseSocketRecievedEvent(message + '\0');
                    }
                    state.Sb.Append(socketDataMessages[socketDataMessages.Length - 1]);
                }
            }
        }
        #endregion
    }
}
