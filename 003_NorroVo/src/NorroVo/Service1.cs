/*
 * Relays messages between local clients on a TCP socket server and a remote push server, reached
 * through either a web socket engine or a Berkley socket engine, and runs the whole relay as a
 * Windows service. A local RETRYLOGIN message carries twelve '&'-separated login fields;
 * GetUserAccountDetails stores them, and a session id must be present before ConnectToServer will
 * connect. When an engine reports it is connected, a subscribe stanza is sent and a 5-second
 * watchdog waits for the reply, while a 30-second heartbeat and a 15-second reconnect timer keep
 * the link alive. A 90-second checker drops the remote link once local clients stop sending. The
 * flags isLoggedOut and isFenroDorConnected decide whether those timers keep running.
 */
using System;
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;
using System.Diagnostics;
using System.Threading;
using System.IO.IsolatedStorage;
using System.Security;
using System.Timers;
using System.Linq;
using DorteVan;
using NorroVo.Engine;
using FenroDor.Engine;
using SeldaTra;

namespace NorroVo
{
    /// <summary>
    /// Holds all relay state in one instance; the two engine caches and the event log are static,
    /// so they are shared by every instance.
    /// </summary>
    public class Service1 : ServiceBase
    {
        #region Web Socket Objects
        /// <summary>
        /// Seconds, not milliseconds: it is multiplied by 1000 for the timer interval and compared
        /// directly with TotalSeconds in the checker.
        /// </summary>
        private const double socketConnectionTimeout = 90;
        /// <summary>
        /// Values of lastSuccessfullPort. 1 makes the Berkley engine (pushURL) the first choice; 2
        /// or any other value, including the default 0, makes the web socket engine
        /// (secondaryPushURL) the first choice.
        /// </summary>
        public const int PRIMARY_PUSH_URL = 1;
        public const int SECONDARY_PUSH_URL = 2;
        /// <summary>
        /// Address the Berkley socket engine connects to; filled from field 0 of the login message.
        /// </summary>
        private string pushURL;
        /// <summary>
        /// Address the web socket engine connects to; filled from field 5 of the login message.
        /// </summary>
        public string secondaryPushURL { get; set; }
        /// <summary>
        /// This and the four proxy properties below are copied into ProxyPreferences at the end of
        /// each GetUserAccountDetails call, even when the message was rejected and they are empty.
        /// </summary>
        public string isNoProxySelected { get; set; }
        public string proxyServerPort { get; set; }
        public string proxyServerURL { get; set; }
        public string proxyUserName { get; set; }
        public string proxyUserPassword { get; set; }

        /// <summary>
        /// Cached engines, one per transport. Both are set to null before the current engine is
        /// disposed, so the next Create method builds a fresh one instead of reusing a disposed
        /// object.
        /// </summary>
        private static SocketEngine WebSocketEngineObj;
        private static SocketEngine BerkleySocketEngineObj;

        #endregion Web Socket Objects
       
        /// <summary>
        /// Local TCP server; every status string and every remote message reaches the local clients
        /// through its SendMessageToAll.
        /// </summary>
        private TCPSocketServer socketServer;
        private string sessionID;
        private string userID;
        private string userName;
        private string userPhoto;
        private System.Timers.Timer heartBeatTimer;
        private System.Timers.Timer reConnectTimer;
        private System.Timers.Timer socketConnectionTimeoutChecker;

        /// <summary>
        /// Set when a MSSUB_001 subscription error arrives. Cleared by RETRYLOGIN and by any remote
        /// message starting with "&lt;iq". While true, the heartbeat and reconnect timers stop
        /// themselves and a disconnect does not start reconnecting.
        /// </summary>
        private bool isLoggedOut;
        /// <summary>
        /// Set by RETRYLOGIN and by every connected event; cleared only by CLOSECONNECTION. When
        /// false, the heartbeat and reconnect timers stop on their next tick.
        /// </summary>
        private bool isFenroDorConnected=false;

        /// <summary>
        /// Time of the last local message. It stays DateTime.MinValue until the first message, so a
        /// checker tick before any message sees a gap far above 90 seconds.
        /// </summary>
        DateTime pingReceivedTime;
        /// <summary>
        /// Calls SocketEngine.GetInstance() on every access, so each null check and status read in
        /// this class asks again instead of using a stored reference.
        /// </summary>
        public static SocketEngine MySocketEngine
        {
            get
            {
                return SocketEngine.GetInstance();
            }
        }

        private bool _webSocketTried = false;
        /// <summary>
        /// Flips on every ConnectToSocketEngine call. False means the next attempt uses the
        /// preferred engine; true means it uses the other one.
        /// </summary>
        private bool lastSuccessSocketTried;
        /// <summary>
        /// Preference taken from field 11 of the login message; see PRIMARY_PUSH_URL.
        /// </summary>
        private int lastSuccessfullPort;
        /// <summary>
        /// Lock taken by ConnectToServer so that only one thread at a time runs its
        /// connect-and-wait sequence.
        /// </summary>
        private object objTempLock = new object();

        /// <summary>
        /// Counts the subscribe retries after a subscription got no response
        /// </summary>
        public int retrySubScribeFailTimer;

        /// <summary>
        /// Subscribe-reply watchdog. It is created on first use with its Elapsed handler attached
        /// once, and its handler stops it after a single tick.
        /// </summary>
        public System.Timers.Timer mobjSocketConnectionTimer;
        private StackTrace _stackTrace;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// InitializeComponent creates this log without a Source, so the first EventLogger call
        /// sees an empty Source and swaps in the log built by CreateEventLog.
        /// </summary>
        private static EventLog eventLog1;


        /// <summary>
        /// Creates the heartbeat and reconnect timers but does not start them; only the 90-second
        /// activity checker starts running here. Any exception is logged rather than thrown.
        /// </summary>
        public Service1()
        {
            try
            {
                InitializeComponent();
                this.sessionID = string.Empty;
                this.userID = string.Empty;
                this.pushURL = string.Empty;
                this.secondaryPushURL = string.Empty;
                // 30 000 ms; the heartbeat timer is started only once a subscription is sent.
                this.heartBeatTimer = new System.Timers.Timer(30.0 * 1000);
                this.heartBeatTimer.Elapsed += new ElapsedEventHandler(heartBeatTimer_Elapsed);
                this.heartBeatTimer.AutoReset = true;

                // 15 000 ms; the reconnect timer is started only by a disconnect event.
                this.reConnectTimer = new System.Timers.Timer(15 * 1000);
                this.reConnectTimer.Elapsed += new ElapsedEventHandler(reConnectTimer_Elapsed);
                this.reConnectTimer.AutoReset = true;
                StartSocketConnectionTimeoutChecker();
            }
            catch (Exception ex)
            {
                EventLogger("Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// Gets the details about user
        /// </summary>
        /// <param name="loginMessage"></param>
        public void GetUserAccountDetails(string loginMessage)
        {
            try
            {
                //Initialize all the value first
                this.pushURL = string.Empty;
                this.sessionID = string.Empty;
                this.userID = string.Empty;
                this.userName = string.Empty;
                this.userPhoto = string.Empty;
                this.secondaryPushURL = string.Empty;
                this.isNoProxySelected = string.Empty;
                this.proxyServerPort = string.Empty;
                this.proxyServerURL = string.Empty;
                this.proxyUserName = string.Empty;
                this.proxyUserPassword = string.Empty;
                this.lastSuccessfullPort = 0;

                // The string is split before anything is unescaped, so a "%26" inside a field
                // stays part of that field and only becomes '&' after unescaping.
                string[] tempArray = loginMessage.Split('&');
                // Exactly 12 fields are required. With any other count every value stays empty, so
                // ConnectToServer refuses to connect because the session id is empty.
                if (tempArray.Count() == 12)
                {
                    // Only the values that go into the XML stanzas (subscribe, heartbeat) are
                    // escaped; the push addresses and proxy settings are used as sent.
                    this.pushURL = Uri.UnescapeDataString(tempArray[0]);
                    this.sessionID = SecurityElement.Escape(Uri.UnescapeDataString(tempArray[1]));
                    this.userID = SecurityElement.Escape(Uri.UnescapeDataString(tempArray[2]));
                    this.userName = SecurityElement.Escape(Uri.UnescapeDataString(tempArray[3]));
                    this.userPhoto = SecurityElement.Escape(Uri.UnescapeDataString(tempArray[4]));
                    this.secondaryPushURL = Uri.UnescapeDataString(tempArray[5]);
                    this.isNoProxySelected = Uri.UnescapeDataString(tempArray[6]);
                    this.proxyServerPort = Uri.UnescapeDataString(tempArray[7]);
                    this.proxyServerURL = Uri.UnescapeDataString(tempArray[8]);
                    this.proxyUserName = Uri.UnescapeDataString(tempArray[9]);
                    this.proxyUserPassword = Uri.UnescapeDataString(tempArray[10]);
                    // Example: a last field of "1" gives lastSuccessfullPort = 1, so the Berkley
                    // engine is tried first. A non-numeric field throws here after the earlier
                    // fields are already set, and the ProxyPreferences assignments below are then
                    // skipped.
                    this.lastSuccessfullPort = Convert.ToInt32(tempArray[11]);
                }
                ProxyPreferences.IsNoProxySelected = this.isNoProxySelected;
                ProxyPreferences.ProxyServerPort = this.proxyServerPort;
                ProxyPreferences.ProxyServerUrl = this.proxyServerURL;
                ProxyPreferences.ProxyUserName = this.proxyUserName;
                ProxyPreferences.ProxyUserPassword = this.proxyUserPassword;
            }
            catch (Exception ex)
            {
                EventLogger("GetUserAccountDetails Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// To Make a connection with the server
        /// </summary>
        public void ConnectToServer()
        {
            // An empty session id means no usable login has been received, so clients are told
            // SOCKET_DISCONNECTED&1 and nothing is attempted.
            if (!string.IsNullOrEmpty(this.sessionID))
            {
                // This unlocked check lets a caller return at once when an engine is already
                // connected or connecting. The check is repeated after the lock is taken because
                // another thread may have connected in the meantime.
                if (MySocketEngine == null || MySocketEngine.ConnectionStatus == SocketConnectionState.DisConnected)
                {
                    bool pLockWasTaken = false;
                    object objSyncObject = null;
                    try
                    {
                        //Nested ifs are used deliberately so as to make non-blocking call for second request
                        Monitor.Enter(objSyncObject = this.objTempLock, ref pLockWasTaken);

                        if (MySocketEngine == null || MySocketEngine.ConnectionStatus == SocketConnectionState.DisConnected)
                        {
                            // Each call switches engines, so the retry below goes to the other
                            // transport. With lastSuccessfullPort 1, the first attempt is Berkley
                            // and the retry is web socket.
                            ConnectToSocketEngine();
                            //Wait for connection
                            WaitForFiveSeconds();
                            // The retry is skipped once a subscription error has set isLoggedOut.
                            if (MySocketEngine != null && MySocketEngine.ConnectionStatus != SocketConnectionState.Connected && !isLoggedOut)
                            {
                                ConnectToSocketEngine();
                                //Wait for connection
                                WaitForFiveSeconds();
                                if (MySocketEngine != null && MySocketEngine.ConnectionStatus != SocketConnectionState.Connected)
                                    this.socketServer.SendMessageToAll("Connection failed...", -1);
                            }
                        }
                    }
                    finally
                    {
                        if (pLockWasTaken)
                        {
                            Monitor.Exit(objSyncObject);
                        }
                    }
                }
            }
            else
            {
                EventLogger("sessionID is missing");
                this.socketServer.SendMessageToAll("SOCKET_DISCONNECTED&1", -1);
            }
        }

        /// <summary>
        /// To wait for the socket to connect
        /// </summary>
        public void WaitForFiveSeconds()
        {
            // Broadcasts "Connecting..." and then blocks the calling thread for 1500 ms. While it
            // sleeps, ConnectToServer still holds its lock. Exceptions are swallowed.
            try
            {
                this.socketServer.SendMessageToAll("Connecting...", -1);
                Thread.Sleep(1500);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the local server and attaches the three handlers, as OnStart does, but without
        /// removing handlers first.
        /// </summary>
        public void CallOnStart()
        {
            // Constants.ServicePort is the local port the clients connect to; the second argument
            // is passed through to TCPSocketServer as given.
            this.socketServer = new TCPSocketServer(Constants.ServicePort, 5000);
            this.socketServer.ClientConnected += new TCPSocketServer.SocketConnectedHandler(server_ClientConnected);
            this.socketServer.ClientDisconnected += new TCPSocketServer.SocketClosedHandler(server_ClientDisconnected);
            this.socketServer.MessageReceived += new TCPSocketServer.SocketMessageReceivedHandler(server_MessageReceived);
        }
        protected override void OnStart(string[] args)
        {
            try
            {
                this.socketServer = new TCPSocketServer(Constants.ServicePort, 5000);

                // Removing each handler before adding it means each one is attached at most once.
                this.socketServer.ClientConnected -= new TCPSocketServer.SocketConnectedHandler(server_ClientConnected);
                this.socketServer.ClientDisconnected -= new TCPSocketServer.SocketClosedHandler(server_ClientDisconnected);
                this.socketServer.MessageReceived -= new TCPSocketServer.SocketMessageReceivedHandler(server_MessageReceived);

                this.socketServer.ClientConnected += new TCPSocketServer.SocketConnectedHandler(server_ClientConnected);
                this.socketServer.ClientDisconnected += new TCPSocketServer.SocketClosedHandler(server_ClientDisconnected);
                this.socketServer.MessageReceived += new TCPSocketServer.SocketMessageReceivedHandler(server_MessageReceived);
            }
            catch (Exception ex)
            {
                EventLogger("Exception : " + ex.Message);
            }
        }

        /// <summary>
        /// All steps share one try block, so an exception in any step, such as a null
        /// MySocketEngine, skips the later steps and is only logged.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                //remove the event hanlders
                socketServer.ClientConnected -= new TCPSocketServer.SocketConnectedHandler(server_ClientConnected);
                socketServer.ClientDisconnected -= new TCPSocketServer.SocketClosedHandler(server_ClientDisconnected);
                socketServer.MessageReceived -= new TCPSocketServer.SocketMessageReceivedHandler(server_MessageReceived);

                MySocketEngine.SocketConnectedEvent -= new NotifySocketConnectedEvent(MySocketEngine_SocketConnectedEvent);
                MySocketEngine.SocketDisConnectedEvent -= new NotifySocketDisConnectedEvent(MySocketEngine_SocketDisConnectedEvent);
                MySocketEngine.SocketRecievedEvent -= new NotifySocketRecievedEvent(MySocketEngine_SocketRecievedEvent);

                if (heartBeatTimer.Enabled)
                    heartBeatTimer.Stop();

                if (reConnectTimer.Enabled)
                    reConnectTimer.Stop();

                // The engine is disconnected before the local clients are closed.
                MySocketEngine.DisConnect();
                socketServer.CloseAllClientSockets();
            }
            catch (Exception ex)
            {
                EventLogger("Exception : " + ex.Message);
            }
        }

        protected virtual void OnShutdown()
        {
        }

        #region SocketConnectionStatusTimerJob

        /// <summary>
        /// To Start Timer Job
        /// </summary>
        private void StartSocketConnectionTimeoutChecker()
        {

            // The checker is created only when the field is null, so calling this on every local
            // message is cheap. After the checker has nulled itself, the next local message builds
            // a new one.
            if (socketConnectionTimeoutChecker == null)
            {
                socketConnectionTimeoutChecker = new System.Timers.Timer(socketConnectionTimeout * 1000);
                socketConnectionTimeoutChecker.Enabled = true;
                // The handler is removed before it is added so a timer never holds it twice.
                socketConnectionTimeoutChecker.Elapsed -= new ElapsedEventHandler(socketConnectionTimeoutChecker_Elapsed);
                socketConnectionTimeoutChecker.Elapsed += new ElapsedEventHandler(socketConnectionTimeoutChecker_Elapsed);
                socketConnectionTimeoutChecker.AutoReset = true;
            }


        }

        /// <summary>
        /// To Check First ping is received within standard timespan
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void socketConnectionTimeoutChecker_Elapsed(Object sender, ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;
            // Example: last local message at 10:00:00 and a tick at 10:01:35 gives 95 s, which
            // exceeds 90, so the remote link is torn down. Because the timer ticks every 90 s, up
            // to about 180 s of silence can pass before this happens.
            double timeDiff = (now - this.pingReceivedTime).TotalSeconds;
            if (timeDiff > socketConnectionTimeout)
            {
                // When the engine is already disconnected, nothing is done and the checker keeps
                // ticking.
                if (MySocketEngine != null && MySocketEngine.ConnectionStatus != SocketConnectionState.DisConnected)
                {
                    EventLogger("Inside socketConnectionTimeoutChecker_Elapsed : Diconnecting the socket as Client is not running");
                    // The engine caches are cleared before Dispose so that no later connect reuses
                    // the disposed engine.
                    BerkleySocketEngineObj = null;
                    WebSocketEngineObj = null;
                    MySocketEngine.DisConnect();
                    MySocketEngine.Dispose();
                    // The checker destroys itself; StartSocketConnectionTimeoutChecker recreates
                    // it on the next local message.
                    socketConnectionTimeoutChecker.Stop();
                    socketConnectionTimeoutChecker.Enabled = false;
                    socketConnectionTimeoutChecker = null;
                }
            }
        }

        #endregion SocketConnectionStatusTimerJob

        private void reConnectTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            try
            {
                // The timer stops itself once CLOSECONNECTION or a subscription error has ended
                // the session. Otherwise it retries every 15 s, and ConnectToServer returns at
                // once if an engine is no longer disconnected.
                if (!isFenroDorConnected || this.isLoggedOut)
                {
                    this.reConnectTimer.Stop();
                }
                else
                {
                    ConnectToServer();
                }
            }
            catch (Exception ex)
            {
                EventLogger("Exception : " + ex.Message);
            }
        }

        private void heartBeatTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            try
            {
                // Stops itself under the same conditions as the reconnect timer.
                if (!isFenroDorConnected || this.isLoggedOut)
                {
                    this.heartBeatTimer.Stop();
                }
                else
                {
                    string heartbeatMessage = "<heartbeat-message userId=\"{0}\" type=\"request\" jid=\"{1}\" platform=\"13\"/>";
                    // userID and sessionID were XML-escaped in GetUserAccountDetails, so they can
                    // be placed straight into the attributes.
                    heartbeatMessage = string.Format(heartbeatMessage, this.userID, this.sessionID);
                    MySocketEngine.Send(heartbeatMessage);
                    EventLogger("heartBeatTimer_Elapsed::userId=" + this.userID);
                }
            }
            catch (Exception ex)
            {
                EventLogger("Exception : " + ex.Message);
            }
        }

        void server_MessageReceived(TCPSocketServer socketServer, SocketMessageReceivedArgs e)
        {
            // Every local message counts as a sign of life: it makes sure the activity checker
            // exists and resets the time it compares against.
            StartSocketConnectionTimeoutChecker();
            pingReceivedTime = DateTime.Now;
            try
            {
                //If user is trying to reconnect or some thing like that
                if (e.MessageContent.IndexOf("RETRYLOGIN") == 0)
                {
                   isFenroDorConnected=true;
                    this.isLoggedOut = false;
                    // Skips the keyword plus one separator character. Example: "RETRYLOGIN" is 10
                    // characters, so parsing starts at index 11. A message of exactly "RETRYLOGIN"
                    // makes Substring throw, and the catch logs it.
                    int startIndex = "RETRYLOGIN".Length + 1;
                    GetUserAccountDetails(e.MessageContent.Substring(startIndex, e.MessageContent.Length - startIndex));
                    EventLogger("RETRYLOGIN::" + (string.IsNullOrEmpty(this.sessionID) ? "no session" : "session received"));

                    // With a live link, the connected handler is run again with "True" so the
                    // subscribe stanza is re-sent using the newly received session.
                    if (MySocketEngine != null && MySocketEngine.ConnectionStatus == SocketConnectionState.Connected)
                    {
                        SocketNotificationEventArgs arg = new SocketNotificationEventArgs() { NotificationMessage =true.ToString() };
                        MySocketEngine_SocketConnectedEvent(MySocketEngine, arg);
                    }
                    else if ((MySocketEngine == null || MySocketEngine.ConnectionStatus == SocketConnectionState.DisConnected) && (this.reConnectTimer == null || !this.reConnectTimer.Enabled))
                        ConnectToServer();
                }
                    
                
                //If user is trying to close the connection, close socket connections and time
                else if (e.MessageContent.IndexOf("CLOSECONNECTION") == 0)
                {
                    // Clearing this flag also stops any timer that ticks before the explicit stops
                    // below.
                    isFenroDorConnected = false;
                    MySocketEngine.DisConnect();
                    StopSocketConnectionStatusTimerJob();
                    if (this.heartBeatTimer.Enabled)
                        this.heartBeatTimer.Stop();
                    if (this.reConnectTimer.Enabled)
                        this.reConnectTimer.Stop();
                    EventLogger("CLOSECONNECTION");
                    socketServer.SendMessageToAll("SOCKET_DISCONNECTED&2", -1);                    
                    // Resetting these makes the next connect start again with the preferred engine
                    // and a fresh watchdog retry count.
                    this.lastSuccessSocketTried = false;
                    this.retrySubScribeFailTimer = 0;
                }
                //Check whether user is trying to ping
                else if (e.MessageContent.IndexOf('<') == 0)
                {
                    MySocketEngine.Send(e.MessageContent);
                }

                else
                {
                    // Any other text is relayed to the local clients. The sender's id is passed
                    // where every other broadcast passes -1.
                    socketServer.SendMessageToAll(e.MessageContent, e.clientID);
                }
            }
            catch (Exception ex)
            {
                EventLogger("Exception : " + ex.Message);
            }
        }

        private bool doNotWriteLog;
        /// <summary>
        /// Used for custom event logger
        /// </summary>
        public void EventLogger(string pMessage, EventLogEntryType entryType)
        {
            EventLogger(pMessage, 2, entryType);
        }

        /// <summary>
        /// Frame 0 is this method and frame 1 is its caller, so the default of 1 logs the method
        /// that called EventLogger. Logged lines look like "&lt;engine type&gt; : &lt;status&gt; :
        /// &lt;class&gt; : &lt;method&gt; : &lt;message&gt;". Every exception is swallowed, so
        /// logging never throws to the caller.
        /// </summary>
        public void EventLogger(string pMessage = "", int requiredStackFrameNumber = 1, EventLogEntryType entryType = EventLogEntryType.Information)
        {

            try
            {
                try
                {
                    if (eventLog1 == null || string.IsNullOrEmpty(eventLog1.Source))
                    {
                        eventLog1 = CreateEventLog();
                    }
                }
                catch (Exception)
                {
                    // Once set, this flag is never cleared, so one failure to create the log turns
                    // logging off for the rest of the process.
                    doNotWriteLog = true;
                }


                if (!doNotWriteLog && eventLog1 != null)
                {
                    _stackTrace = new StackTrace();
                    StackFrame stackFrame = _stackTrace.GetFrame(requiredStackFrameNumber);
                    string methodName = stackFrame.GetMethod().Name;
                    Type callingClassType = stackFrame.GetMethod().DeclaringType;
                    string socketEengineInfo = "";
                    if (MySocketEngine != null)
                    {
                        socketEengineInfo = MySocketEngine.GetType().Name + " : " + MySocketEngine.ConnectionStatus + " : ";
                    }
                    string messageToBeLogged = socketEengineInfo + callingClassType + " : " + methodName + " : " + pMessage;
                    eventLog1.WriteEntry(messageToBeLogged, entryType);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns null, and switches logging off for good, when the Windows "eventlog" service is
        /// stopped or stopping, or when its status cannot be read.
        /// </summary>
        private EventLog CreateEventLog()
        {
            if (!doNotWriteLog)
            {
                try
                {
                    ServiceController sc = new ServiceController("eventlog");
                    if (sc.Status.Equals(ServiceControllerStatus.Stopped) || sc.Status.Equals(ServiceControllerStatus.StopPending))
                    {
                        doNotWriteLog = true;
                    }
                }
                catch (Exception)
                {
                    doNotWriteLog = true;
                }
            }

            if (doNotWriteLog)
            {
                return null;
            }

            EventLog eLog = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(eLog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(eLog)).EndInit();
            // With ServiceName "FenroDor" from InitializeComponent, this gives the source
            // "FenroDorService" in the log "FenroDorEventLogs", created the first time it is
            // missing.
            string serviceName = this.ServiceName;
            if (!System.Diagnostics.EventLog.SourceExists(serviceName + "Service"))
            {
                System.Diagnostics.EventLog.CreateEventSource(serviceName + "Service", serviceName + "EventLogs");
            }
            eLog.Source = serviceName + "Service";
            eLog.Log = serviceName + "EventLogs";
            // Old entries are overwritten when the log is full instead of new writes failing.
            eLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 1);
            return eLog;
        }


        /// <summary>
        /// A local client disconnecting only produces a log entry; the remote link is left as it
        /// is.
        /// </summary>
        void server_ClientDisconnected(TCPSocketServer socketServer, SocketEventArgs e)
        {
            EventLogger("e.clientID.ToString() : " + e.clientID.ToString());
        }

        void server_ClientConnected(TCPSocketServer socketServer, SocketConnectArgs e)
        {
            // Every new local connection sends "CONNECTED" to all local clients.
            socketServer.SendMessageToAll("CONNECTED", -1);
        }

        private void MySocketEngine_SocketRecievedEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            try
            {
                // Any "<iq" reply from the server counts as proof the session is alive again, so
                // the logged-out state is lifted.
                if (this.isLoggedOut && updateInformation.NotificationMessage.IndexOf("<iq") == 0)
                    this.isLoggedOut = false;
                // Heartbeat replies are logged and then dropped; they are not forwarded to
                // clients.
                if (updateInformation.NotificationMessage.IndexOf("<heartbeat") == 0)
                {
                    EventLogger(updateInformation.NotificationMessage);
                    return;
                }

                // A result that carries connect_uri is the reply to the subscribe stanza, so the
                // 5-second watchdog stops and its retry count is reset.
                if (updateInformation.NotificationMessage.IndexOf("<iq from=\"-1\" type=\"result\" id=\"\" connect_uri=") == 0)
                {
                    StopSocketConnectionStatusTimerJob();
                }
                else if (updateInformation.NotificationMessage.IndexOf("<iq from=\"-1\" type=\"error\" id=\"\"><error type=\"modify\"><code>MSSUB_001") == 0 || updateInformation.NotificationMessage.IndexOf("<message type=\"error\" from=\"-1\" id=\"\"><error type=\"modify\"><code>MSSUB_001") == 0)
                {
                    if (this.heartBeatTimer.Enabled)
                        this.heartBeatTimer.Stop();
                    if (this.reConnectTimer.Enabled)
                        this.reConnectTimer.Stop();
                    StopSocketConnectionStatusTimerJob();
                    this.isLoggedOut = true;
                }

                // Every remote message except heartbeats reaches the clients, including the
                // subscribe result and the error.
                this.socketServer.SendMessageToAll(updateInformation.NotificationMessage, -1);
            }

            catch (Exception ex)
            {
                EventLogger("Exception : " + ex.Message);
            }
        }

        private void MySocketEngine_SocketDisConnectedEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            try
            {
                EventLogger("MySocketEngine_SocketDisConnectedEvent : " + updateInformation.NotificationMessage);
                this.socketServer.SendMessageToAll("SOCKET_DISCONNECTED&3", -1);
                if (this.heartBeatTimer.Enabled)
                    this.heartBeatTimer.Stop();
                // Reconnecting starts only for a session that has not been logged out, and only if
                // the timer is not already running.
                if (!this.isLoggedOut && !reConnectTimer.Enabled)
                    this.reConnectTimer.Start();

                // The activity checker is destroyed here; the next local message rebuilds it.
                if (socketConnectionTimeoutChecker != null)
                {
                    socketConnectionTimeoutChecker.Stop();
                    socketConnectionTimeoutChecker.Enabled = false;
                    socketConnectionTimeoutChecker = null;
                }

                if (sender is WebSocketEngine)
                {
                    _webSocketTried = false;
                }
            }

            catch (Exception ex)
            {
                EventLogger("Exception : " + ex.Message);
            }
        }

        private void MySocketEngine_SocketConnectedEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            try
            {
                isFenroDorConnected = true;

                // The checker is restarted only if it still exists; after a disconnect it stays
                // null until a local message arrives.
                if (socketConnectionTimeoutChecker != null)
                    StartSocketConnectionTimeoutChecker();

                if (socketConnectionTimeoutChecker != null)
                {
                    socketConnectionTimeoutChecker.Start();
                }
                // Any NotificationMessage other than "true" in any case means the connect failed.
                // The RETRYLOGIN path passes true.ToString(), which is "True" and becomes "TRUE".
                // Null arguments skip this check and are treated as success.
                if (updateInformation != null && updateInformation.NotificationMessage.ToUpper() != "TRUE")
                {
                    if (heartBeatTimer.Enabled)
                        this.heartBeatTimer.Stop();

                    this.socketServer.SendMessageToAll("SOCKET_DISCONNECTED&4", -1);
                    return;
                }
                if (!string.IsNullOrEmpty(this.sessionID))
                {
                    // Tells the clients which transport won before subscribing.
                    if (MySocketEngine is WebSocketEngine)
                    {
                        this.socketServer.SendMessageToAll("WEB_SOCKET_CONNECTED", -1);
                    }
                    else if (MySocketEngine is BerkleySocketEngine)
                    {
                        this.socketServer.SendMessageToAll("BERKLEY_SOCKET_CONNECTED", -1);
                    }
                    string subscribeMessage = "<iq type=\"set\" from=\"{0}\" to=\"-1\"><pubsub xmlns=\"http://jabber.org/protocol/pubsub\"><subscribe platform=\"13\" jid=\"{1}\" userName=\"{2}\" userImage=\"{3}\" chat_file_upload_push=\"false\"></subscribe></pubsub></iq>";
                    // The four values were XML-escaped when the login was parsed, so they are
                    // inserted into the stanza as they are.
                    subscribeMessage = string.Format(subscribeMessage, this.userID, this.sessionID, this.userName, this.userPhoto);
                    MySocketEngine.Send(subscribeMessage);
                    // Must follow the Send: if no connect_uri result arrives within 5 s, the
                    // watchdog drops this engine and tries again.
                    StartSocketConnectionStatusJob();

                    if (!this.heartBeatTimer.Enabled)
                        this.heartBeatTimer.Start();

                    if (this.reConnectTimer.Enabled)
                        this.reConnectTimer.Stop();
                }
                else
                {
                    EventLogger("sessionID is missing");
                    this.socketServer.SendMessageToAll("SOCKET_DISCONNECTED&5", -1);
                    if (this.reConnectTimer.Enabled)
                        this.reConnectTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                EventLogger("Exception : " + ex.Message);
            }
        }
                
        /// <summary>
        /// Disposes the current engine and clears both caches, so the chosen Create method always
        /// builds a new engine. Example with lastSuccessfullPort 2: the first call uses web socket,
        /// the second Berkley, the third web socket again.
        /// </summary>
        private void ConnectToSocketEngine()
        {
            if (MySocketEngine != null)
            {
                BerkleySocketEngineObj = null;
                WebSocketEngineObj = null;
                MySocketEngine.Dispose();
            }
            
            EventLogger("Inside ConnectToSocketEngine---lastSuccessfullPort::" + this.lastSuccessfullPort + "::lastSuccessSocketTried::" + this.lastSuccessSocketTried);

            //To give other socket higher priority if earlier succeeded
            if (!lastSuccessSocketTried)
            {
                switch (this.lastSuccessfullPort)
                {
                    case PRIMARY_PUSH_URL:
                        CreateAndConnectToBerkelySocket();
                        break;
                    case SECONDARY_PUSH_URL:
                    default:
                        CreateAndConnectToWebSocket();
                        break;
                }
                this.lastSuccessSocketTried = true;
            }
            else
            {
                switch (this.lastSuccessfullPort)
                {
                    case PRIMARY_PUSH_URL:
                        CreateAndConnectToWebSocket();
                        break;
                    case SECONDARY_PUSH_URL:
                    default:
                        CreateAndConnectToBerkelySocket();
                        break;
                }
                this.lastSuccessSocketTried = false;
            }
        }

        /// <summary>
        /// To connect to websocket
        /// </summary>
        private void CreateAndConnectToWebSocket()
        {
            // This status text goes to the local clients, not to the log.
            this.socketServer.SendMessageToAll("Inside CreateAndConnectToWebSocket", -1);
            if (WebSocketEngineObj == null)
            {
                // Built only when the cache is empty, and it is then given this service as its
                // BaseService.
                WebSocketEngineObj = SocketEngine.GetInstance(SupportedSocketTypes.WebSocket);
                WebSocketEngineObj.BaseService = this;
            }
            
            // The handlers are removed and re-added so an engine that is reused never raises each
            // event twice.
            WebSocketEngineObj.SocketConnectedEvent -= new NotifySocketConnectedEvent(MySocketEngine_SocketConnectedEvent);
            WebSocketEngineObj.SocketDisConnectedEvent -= new NotifySocketDisConnectedEvent(MySocketEngine_SocketDisConnectedEvent);
            WebSocketEngineObj.SocketRecievedEvent -= new NotifySocketRecievedEvent(MySocketEngine_SocketRecievedEvent);
            
            WebSocketEngineObj.SocketConnectedEvent += new NotifySocketConnectedEvent(MySocketEngine_SocketConnectedEvent);
            WebSocketEngineObj.SocketDisConnectedEvent += new NotifySocketDisConnectedEvent(MySocketEngine_SocketDisConnectedEvent);
            WebSocketEngineObj.SocketRecievedEvent += new NotifySocketRecievedEvent(MySocketEngine_SocketRecievedEvent);

            EventLogger("Connecting to CreateAndConnectToWebSocket : " + this.secondaryPushURL);
            // The web socket transport always uses secondaryPushURL.
            WebSocketEngineObj.Connect(this.secondaryPushURL);
        }

        /// <summary>
        /// To connect to Berkley Socket
        /// </summary>
        private void CreateAndConnectToBerkelySocket()
        {
            this.socketServer.SendMessageToAll("Inside CreateAndConnectToBerkelySocket", -1);
            if (BerkleySocketEngineObj == null)
            {
                BerkleySocketEngineObj = SocketEngine.GetInstance(SupportedSocketTypes.BerkleySocket);
                BerkleySocketEngineObj.BaseService = this;
            }

            BerkleySocketEngineObj.SocketConnectedEvent -= new NotifySocketConnectedEvent(MySocketEngine_SocketConnectedEvent);
            BerkleySocketEngineObj.SocketDisConnectedEvent -= new NotifySocketDisConnectedEvent(MySocketEngine_SocketDisConnectedEvent);
            BerkleySocketEngineObj.SocketRecievedEvent -= new NotifySocketRecievedEvent(MySocketEngine_SocketRecievedEvent);

            BerkleySocketEngineObj.SocketConnectedEvent += new NotifySocketConnectedEvent(MySocketEngine_SocketConnectedEvent);
            BerkleySocketEngineObj.SocketDisConnectedEvent += new NotifySocketDisConnectedEvent(MySocketEngine_SocketDisConnectedEvent);
            BerkleySocketEngineObj.SocketRecievedEvent += new NotifySocketRecievedEvent(MySocketEngine_SocketRecievedEvent);

            EventLogger("Connecting to CreateAndConnectToBerkelySocket : " + this.pushURL);
            // The Berkley transport always uses pushURL.
            BerkleySocketEngineObj.Connect(this.pushURL);
        }

        #region Socket Connection Status Timer Job

        /// <summary>
        /// To Start Timer Job
        /// </summary>
        public void StartSocketConnectionStatusJob()
        {
            Console.WriteLine("StartSocketConnectionStatusJob---to check subscribe request's response is getting or not");
            if (mobjSocketConnectionTimer == null)
            {
                mobjSocketConnectionTimer = new System.Timers.Timer();
                mobjSocketConnectionTimer.Elapsed += new ElapsedEventHandler(mobjSocketConnectionTimer_Elapsed);
            }

            // 5000 ms to receive the subscribe result. The retry counter is not reset here, so a
            // second timeout in a row still counts as the second.
            mobjSocketConnectionTimer.Interval = 5000;
            mobjSocketConnectionTimer.Start();
            mobjSocketConnectionTimer.Enabled = true;
        }

        /// <summary>
        /// To Stop Timer Job
        /// </summary>
        public void StopSocketConnectionStatusTimerJob()
        {
            Console.WriteLine("StopSocketConnectionStatusTimerJob---");
            if (mobjSocketConnectionTimer != null)
            {
                mobjSocketConnectionTimer.Enabled = false;
                mobjSocketConnectionTimer.Stop();
            }
            // Clearing the counter means a successful subscribe, a CLOSECONNECTION or a
            // subscription error gives the next timeout its one retry again.
            this.retrySubScribeFailTimer = 0;
        }

        /// <summary>
        /// To Check Subscription Response is received within standard timespan
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mobjSocketConnectionTimer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            Console.WriteLine("mobjSocketConnectionTimer_Elapsed---Closing connection and forcing with next available port");
            // The watchdog stops before anything else so it fires only once per subscribe.
            mobjSocketConnectionTimer.Enabled = false;
            mobjSocketConnectionTimer.Stop();
            MySocketEngine.DisConnect();
            // First timeout in a row: count it and reconnect, which switches to the other engine.
            // Second timeout in a row: reset the count and ask the clients to show that the
            // network is unavailable.
            if (this.retrySubScribeFailTimer == 0)
            {
                this.retrySubScribeFailTimer++;
                ConnectToSocketEngine();
            }
            else
            {
                this.retrySubScribeFailTimer = 0;
                this.socketServer.SendMessageToAll("showNetworkUnavailableGrid", -1);
            }
        }

        #endregion Socket Connection Status Timer Job

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets ServiceName, which CreateEventLog uses to name the event source and log; the
        /// eventLog1 created here has no Source and is replaced on first use.
        /// </summary>
        private void InitializeComponent()
        {
            eventLog1 = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(eventLog1)).BeginInit();
            this.ServiceName = "FenroDor";
            ((System.ComponentModel.ISupportInitialize)(eventLog1)).EndInit();
        }

        #endregion Component Designer generated code
    }

    #region Program
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Registers a single Service1 with the service control manager; ServiceBase.Run blocks
            // until the service stops.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new Service1() 
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
    #endregion Program
}
