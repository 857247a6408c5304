/*
 * Maintains the desktop client's push connection and turns each push message into UI changes on
 * the main frame. StartClient and StartEngine connect either a web socket or a Berkeley socket,
 * switching type between attempts. On connect a pubsub subscribe is sent and a 5-second watchdog
 * waits for its result, which then starts a 25-second heartbeat run by a static BackgroundWorker.
 * Received text is buffered until it ends in a NUL character, parsed into a DataSet and routed by
 * its table names. Tray balloons are serialized through an exclusively opened shared file, a
 * 5-second retry timer and the workstation lock state.
 */
using DorteVan.Data;
using FenroDor.Engine;
using FenroDorCommons.Model;
using DorteVan;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml;
using System.Timers;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Hardcodet.Wpf.TaskbarNotification;


namespace DorteVan
{
    /// <summary>
    /// System.Timers callbacks here run on pool threads, and the socket handlers may too, so almost
    /// every UI change is posted through MainFrameControl.Dispatcher.BeginInvoke. Fields such as
    /// sMessage, QNotifyIcon, Notificationpopup and the timers are read and written from both the
    /// dispatcher thread and those callbacks.
    /// </summary>
    public class PushNotificationChannel
    {
        /// <summary>
        /// The values 1 and 2 are the same numbers ConnectToSocketEngine switches on when it reads
        /// CurrentSite.lastSuccessfullPort.
        /// </summary>
        public const int PRIMARY_PUSH_URL = 1;
        public const int SECONDARY_PUSH_URL = 2;

        /// <summary>
        /// The main frame whose Dispatcher, controls and CurrentSite every handler in this class
        /// reads or updates. The constructor sets it, and nothing here checks it for null before
        /// use.
        /// </summary>
        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        } MainFrame mobjMainFrameControl;
		private DoWorkDownLoadImage lobjWorker;
		/// <summary>
		/// Not cached: each access calls SocketEngine.GetInstance() with no type argument.
		/// Connection-status checks, sends and unhooking therefore go to whatever instance the
		/// engine library currently returns, not to WebSocketEngineObj or BerkleySocketEngineObj.
		/// </summary>
		public static FenroDor.Engine.SocketEngine MySocketEngine { get { return FenroDor.Engine.SocketEngine.GetInstance(); } }

        private string pushURL { get; set; }
        /// <summary>
        /// URL for the Berkeley socket, taken from the constructor's pPushURL argument.
        /// </summary>
        private string socketURL { get; set; }
        /// <summary>
        /// URL for the web socket connection, taken from the constructor's secondaryPushUrl
        /// argument.
        /// </summary>
        private string SecondaryPushUrl { get; set; }
        /// <summary>
        /// Sender id placed in the subscribe, unsubscribe, heartbeat and presence messages. It is
        /// also compared with incoming feed senders to decide whether a feed counts as unread.
        /// </summary>
        private string userID { get; set; }
        private string userName { get; set; }
        private string userPhoto { get; set; }
        private string sessionID { get; set; }
        /// <summary>
        /// Set when a push begins with the MSSUB_001 error prefix. It is cleared again by the next
        /// received message that starts with "&lt;iq".
        /// </summary>
        bool isLoggedOut=false;
        private System.Timers.Timer heartBeatTimer;
        private System.Timers.Timer reConnectTimer;
        private System.Timers.Timer socketConnectionTimeoutChecker;
        private bool isFenroDorConnected = false;
        /// <summary>
        /// Counts consecutive watchdog expiries, flipping between 0 and 1: the first expiry
        /// reconnects once, and the second shows the network-unavailable grid and resets it.
        /// StopSocketConnectionStatusTimerJob also resets it to 0.
        /// </summary>
        public int retrySubScribeFailTimer = 0;
        /// <summary>
        /// Watchdog started after each subscribe. It fires 5 seconds later unless a subscribe
        /// result stops it first.
        /// </summary>
        public System.Timers.Timer mobjSocketConnectionTimer = null;
        public static int retrycount = 0;
        private bool _webSocketTried = false;
        /// <summary>
        /// Alternation flag for ConnectToSocketEngine. False means "try the socket type tied to the
        /// last successful port"; true means "try the other type". Each call flips it, and a
        /// successful subscribe resets it to false.
        /// </summary>
        private bool lastSuccessSocketTried = false;
        /// <summary>
        /// Typed engine instances created on demand. ConnectToSocketEngine clears both before
        /// disposing the shared engine, so the next Create call asks GetInstance for a fresh one.
        /// </summary>
        public FenroDor.Engine.SocketEngine WebSocketEngineObj = null;
        public FenroDor.Engine.SocketEngine BerkleySocketEngineObj = null;
        public int countRestartService = 0;
       
        /// <summary>
        /// Heartbeat timer. setHeartbeatTimer replaces it with a new instance, and
        /// closeHeartBeatJob stops it and sets it to null.
        /// </summary>
        public System.Timers.Timer mobjTimer = null;
        /// <summary>
        /// Static, so it is shared by every PushNotificationChannel instance. The constructor tears
        /// down any worker left by an earlier instance before creating its own, and
        /// unSubscribeAllEvents and the logged-out heartbeat path set it to null.
        /// </summary>
        private static BackgroundWorker sendHeartBeatJob = null;
        /// <summary>
        /// Delegate wrapping OnAddMessage, rebuilt by StartClient. OnRecievedData uses it to post
        /// decoded socket text to the dispatcher.
        /// </summary>
        private event AddMessage m_AddMessage;
        private FenroDorJsonConnector lobjConnector;
        /// <summary>
        /// Retry timer for the tray balloon queue. It auto-resets every 5 seconds while
        /// ISNotificationQReady cannot open the shared file, and is stopped once the file opens.
        /// </summary>
        private System.Timers.Timer NotificationQtimer;
        /// <summary>
        /// Gate so the invalid-username/password handler logs out at most once. The dispatched
        /// action sets it to false, and nothing in this class sets it back to true.
        /// </summary>
        public bool IslogoutprocessEnabled = true;
        /// <summary>
        /// Balloon currently shown in the tray, or null. popup_Closed and closenotificatioPopup
        /// clear it, and ShowNotifyIcon replaces it.
        /// </summary>
        private UC_PopupNotification Notificationpopup;
        /// <summary>
        /// Accumulates push fragments until one ends with "\0". It is set to null before parsing,
        /// so the next message starts from an empty buffer.
        /// </summary>
        private string sMessage;
        
        /// <summary>
        /// True when a balloon is waiting to be shown. SetNextNotifyIcon consumes it;
        /// SetActiveNotifyIconProp, the retry timer and a failed queue-file open set it.
        /// </summary>
        public bool QNotifyIcon;
        /// <summary>
        /// Tracks workstation lock state from SystemEvents_SessionSwitch. While it is true, new
        /// balloons are only queued.
        /// </summary>
        private bool SystemLocked;
        /// <summary>
        /// Receive buffer for the raw socket path. Each BeginReceive reads at most 2000 bytes into
        /// it, and OnRecievedData decodes it before re-arming.
        /// </summary>
        private byte[] m_byBuff = new byte[2000];
        public string fullstring = string.Empty;
        /// <summary>
        /// Handle on the shared notification queue file. Holding it open marks this process as
        /// owning the tray balloon; ResetNotificationQ closes it.
        /// </summary>
        FileStream stream;

        private delegate void DoWorkDownLoadImage(string pstrURL, System.Windows.Controls.Image pimgControl, string pstrFileName);
        private delegate void UpdateChatColleagueUIDelegate();

        /// <summary>
        /// Stores the session and user identity used in outgoing XML, prepares the balloon retry
        /// timer and a fresh heartbeat worker, and hooks workstation lock events. No connection is
        /// made here; StartClient does that.
        /// </summary>
        public PushNotificationChannel(MainFrame objMainFrame, string pPushURL, string pUserID, string puserName, string puserPhoto, string pSessionID, string secondaryPushUrl)
        {
            Helper.WriteToLogFile("PushNotificationChannel---1: " + pUserID + "::" + puserName, LoggingLevel.Diagnostic);
            MainFrameControl = objMainFrame;
            userID = pUserID;
            userName=puserName;
            userPhoto=puserPhoto;
            sessionID = pSessionID;
            socketURL = pPushURL;
            SecondaryPushUrl = secondaryPushUrl;
            // Interval 5000 with AutoReset true, so once started it ticks every 5 seconds until
            // ISNotificationQReady stops it.
            NotificationQtimer = new System.Timers.Timer();
            NotificationQtimer.Interval = 5000;
            NotificationQtimer.Elapsed += new ElapsedEventHandler(NotificationQtimer_Tick);
            NotificationQtimer.AutoReset = true;
            // Because sendHeartBeatJob is static, a worker left by an earlier channel would still
            // carry that channel's DoWork handler. Closing it and removing the handler first means
            // only this instance's handler runs.
            if (sendHeartBeatJob != null)
            {
                Helper.WriteToLogFile("Calling closeHeartBeatJob---1", LoggingLevel.Release);
                closeHeartBeatJob();
                sendHeartBeatJob.DoWork -= new DoWorkEventHandler(sendHeartBeatJob_DoWork);
                sendHeartBeatJob = null;
            }
            sendHeartBeatJob = new BackgroundWorker();
            sendHeartBeatJob.DoWork += new DoWorkEventHandler(sendHeartBeatJob_DoWork);
            // CancelAsync in closeHeartBeatJob throws InvalidOperationException unless
            // WorkerSupportsCancellation is true, so this must be set before the worker is used.
            sendHeartBeatJob.WorkerSupportsCancellation = true;
            
            // SessionSwitch is a static system event that keeps this instance reachable.
            // unSubscribeAllEvents removes the handler.
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
        }

        #region Event 'Handling'

        /// <summary>
        /// This Function will be triggered when it receives the response from the chat client
        /// </summary>
        /// <param name="sender">Chat Engine's Object</param>
        /// <param name="updateInformation">Message fired while chat engine is triggering the chat client</param>
        void ChatEngine_socketRecieveEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            // Marshals the engine's message onto the UI thread, because OnAddMessage touches WPF
            // controls that may only be used on the dispatcher thread.
            MainFrameControl.Dispatcher.BeginInvoke((Action)(() =>
            {
                OnAddMessage(updateInformation.notificationMessage);
            }), new object[] { });
        }

        #endregion

        /// <summary>
        /// Entry point for connecting. It rebuilds m_AddMessage, skips everything when the user
        /// document says not logged in (LoggedInState 0), and otherwise runs StartEngine. Any
        /// exception is only logged, so a failed start leaves the channel idle.
        /// </summary>
        public void StartClient()
        {
            try
            {
                Helper.WriteToLogFile("PushChannel StartClient---1: " + MainFrameControl.NetworkRetryTimer, LoggingLevel.Release);
                m_AddMessage = new AddMessage(OnAddMessage);
                if (DocUserConfig.document.LoggedInState == 0)
                {
                    return;
                }
                StartEngine();
            }
            catch (Exception excp)
            {
                Helper.WriteToLogFile("StartClient exception : " + excp.Message.Trim(), LoggingLevel.Release, true);
            }
        }

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription per handler even
        /// if this is called repeatedly. Delegates to the same method on the same instance compare
        /// equal, so the removal matches an earlier add.
        /// </summary>
        public void subscribeForInvalidSessionEvents()
        {
            InvalidSessionHandler.invalidSessionEvent -= new InvalidSessionHandler.NotifyInvalidSessionEvent(InvalidSessionHandler_invalidSessionEvent);
            InvalidSessionHandler.invalidUsernamePasswordEvent -= new InvalidSessionHandler.NotifyInvalidUsernamePasswordEvent(InvalidSessionHandler_invalidUsernamePasswordEvent);
            InvalidSessionHandler.invalidSessionEvent += new InvalidSessionHandler.NotifyInvalidSessionEvent(InvalidSessionHandler_invalidSessionEvent);
            InvalidSessionHandler.invalidUsernamePasswordEvent += new InvalidSessionHandler.NotifyInvalidUsernamePasswordEvent(InvalidSessionHandler_invalidUsernamePasswordEvent);
        }

        /// <summary>
        /// Full teardown of this instance: invalid-session handlers, the balloon retry timer, the
        /// heartbeat worker and timer (closeHeartBeatJob also stops the engine), the subscribe
        /// watchdog and the SessionSwitch hook. The timers are set to null afterwards, so later
        /// calls that use them need a new instance.
        /// </summary>
        public void unSubscribeAllEvents()
        {
            InvalidSessionHandler.invalidSessionEvent -= new InvalidSessionHandler.NotifyInvalidSessionEvent(InvalidSessionHandler_invalidSessionEvent);
            InvalidSessionHandler.invalidUsernamePasswordEvent -= new InvalidSessionHandler.NotifyInvalidUsernamePasswordEvent(InvalidSessionHandler_invalidUsernamePasswordEvent);
           
            if (NotificationQtimer != null)
            {
                if (NotificationQtimer.Enabled)
                {
                    NotificationQtimer.Stop();
                }
                NotificationQtimer.Elapsed -= new ElapsedEventHandler(NotificationQtimer_Tick);
            }
            NotificationQtimer = null;

            if (sendHeartBeatJob != null)
            {
                Helper.WriteToLogFile("Calling closeHeartBeatJob---3", LoggingLevel.Release);
                closeHeartBeatJob();
                sendHeartBeatJob.DoWork -= new DoWorkEventHandler(sendHeartBeatJob_DoWork);
            }
            sendHeartBeatJob = null;

            if (mobjSocketConnectionTimer != null)
            {
                mobjSocketConnectionTimer.Stop();
                mobjSocketConnectionTimer.Elapsed -= mobjSocketConnectionTimer_Elapsed;
            }
            mobjSocketConnectionTimer = null;
            SystemEvents.SessionSwitch -= new SessionSwitchEventHandler(SystemEvents_SessionSwitch);
        }
       

        /// <summary>
        /// Makes at most two connection attempts, each followed by WaitForFiveSeconds. Because
        /// ConnectToSocketEngine flips its flag, the second attempt uses the other socket type. If
        /// neither attempt reports Connected, the offline state is shown on the UI thread.
        /// </summary>
        public void StartEngine()
        {
            Action lDisableNetworkUnavailableBasedOnSocketState = null;
            Helper.WriteToLogFile("Inside StartEngine---: ", LoggingLevel.Release);
            // Without a session id there is nothing to subscribe with, so no connection is
            // attempted.
            if (string.IsNullOrEmpty(SeldaTra.Constants.SESSION_ID) )
            {
                return;
            }
            
            ConnectToSocketEngine();
            WaitForFiveSeconds();
              // Connection status is sampled right after the wait. A connect that completes later
              // still raises SocketConnectedEvent, which subscribes and clears the offline UI even
              // if this branch already showed it.
              if (MySocketEngine != null && MySocketEngine.ConnectionStatus != SocketConnectionState.Connected)
            {
                ConnectToSocketEngine();
                WaitForFiveSeconds();
                if (MySocketEngine != null && MySocketEngine.ConnectionStatus != SocketConnectionState.Connected)
                {
                    // Offline UI: offline logo, cleared retry countdowns on the main frame and
                    // chat tab, and the "can't connect" text.
                    MainFrameControl.Dispatcher.BeginInvoke(lDisableNetworkUnavailableBasedOnSocketState = () =>
                    {
                        Helper.WriteToLogFile("setting setOfflineLogo---StartEngine(): ", LoggingLevel.Release);
                        MainFrameControl.setOfflineLogo();
                        MainFrameControl.txtRetryTimer.Text = string.Empty;
                        if (MainFrameControl.tabchatscreen != null)
                        {
                            MainFrameControl.tabchatscreen.txtRetryTimer.Text = string.Empty;
                        }

                        MainFrameControl.txtCantConnect.Visibility = Visibility.Visible;
                        // Automatic retry only while MainFrame.retryConnectionTimer is below 3;
                        // StopSocketConnectionStatusTimerJob and a custom_presence push reset it
                        // to 0.
                        if (MainFrameControl.retryConnectionTimer < 3)
                        {
                            MainFrameControl.RetryConnectingTimer();
                        }
                    });
                }
            }
        }
        
        /// <summary>
        /// Chooses and connects one socket type, flipping lastSuccessSocketTried each call. With
        /// lastSuccessfullPort 1: the first call uses Berkeley, the next uses the web socket (if
        /// useAdvanceSocketToConnect, otherwise Berkeley again). With 2 or any other value: the
        /// first call uses the web socket (or Berkeley without the setting), the next uses
        /// Berkeley.
        /// </summary>
        private void ConnectToSocketEngine()
        {
            // The previous connection is disposed and the typed references dropped before a new
            // one is made. The Create methods then fetch new typed instances from GetInstance
            // instead of reusing the disposed engine.
            if (MySocketEngine != null)
            {
                WebSocketEngineObj = null;
                BerkleySocketEngineObj = null;
                MySocketEngine.Dispose();
            }
            if (!lastSuccessSocketTried)
            {
                int lastPort = MainFrameControl.CurrentSite.lastSuccessfullPort;
                switch (lastPort)
                {
                    case 1:
                        CreateAndConnectToBerkelySocket();
                        break;
                    case 2:
                    default:
                        {
                            if (DocUserConfig.document.useAdvanceSocketToConnect)
                            {
                                CreateAndConnectToWebSocket();
                            }
                            else
                            {
                                CreateAndConnectToBerkelySocket();

                            }
                        }
                        break;
                }
                // Marks that the last-successful type has been tried, so the next call takes the
                // else branch with the other type.
                lastSuccessSocketTried = true;
            }
            else
            {
                int lastPort = MainFrameControl.CurrentSite.lastSuccessfullPort;
                switch (lastPort)
                {
                    case 1:
                        {
                            if (DocUserConfig.document.useAdvanceSocketToConnect)
                            {
                                CreateAndConnectToWebSocket();
                            }
                            else
                            {
                                CreateAndConnectToBerkelySocket();

                            }
                        }
                        break;
                    case 2:
                    default:
                        {
                            CreateAndConnectToBerkelySocket();
                        }
                        break;
                }
                // Back to false, so a third call tries the last-successful type again.
                lastSuccessSocketTried = false;
            }
        }

        /// <summary>
        /// Gets a web-socket engine, attaches this channel's three handlers and connects to
        /// SecondaryPushUrl. Nothing happens without a session id.
        /// </summary>
        private void CreateAndConnectToWebSocket()
        {
            if (!string.IsNullOrEmpty(SeldaTra.Constants.SESSION_ID))
            {
                Helper.WriteToLogFile("Connecting to CreateAndConnectToWebSocket---::" +SecondaryPushUrl, LoggingLevel.Release);
                Console.WriteLine("Connecting to CreateAndConnectToWebSocket---::" + SecondaryPushUrl);
                if (WebSocketEngineObj == null)
                {
                    WebSocketEngineObj = FenroDor.Engine.SocketEngine.GetInstance(FenroDor.Engine.SupportedSocketTypes.WebSocket);
                }
                // Removing before adding leaves exactly one copy of each handler, even though the
                // same engine object may be reused across reconnects.
                WebSocketEngineObj.SocketConnectedEvent -= SocketEngine_SocketConnectedEvent;
                WebSocketEngineObj.SocketDisConnectedEvent -= SocketEngine_SocketDisConnectedEvent;
                WebSocketEngineObj.SocketRecievedEvent -= SocketEngine_SocketRecieveEvent;

                WebSocketEngineObj.SocketConnectedEvent += SocketEngine_SocketConnectedEvent;
                WebSocketEngineObj.SocketDisConnectedEvent += SocketEngine_SocketDisConnectedEvent;
                WebSocketEngineObj.SocketRecievedEvent += SocketEngine_SocketRecieveEvent;
                WebSocketEngineObj.Connect(SecondaryPushUrl);

            }
        }

        /// <summary>
        /// Handles every received push. Control-level replies are checked by prefix first (IndexOf
        /// == 0 means "starts with"): a heartbeat reply only rechecks the current tab; a subscribe
        /// result starts the heartbeat and stops the watchdog; an MSSUB_001 error stops the
        /// watchdog and marks the session logged out. All but heartbeat replies then go to
        /// OnAddMessage.
        /// </summary>
        private void SocketEngine_SocketRecieveEvent(object sender, FenroDor.Engine.SocketNotificationEventArgs updateInformation)
        {
            Action lRemoveNetworkUnaviable = null;
            try
            {

                MainFrameControl.Dispatcher.BeginInvoke(lRemoveNetworkUnaviable = () =>
                {
                    try
                    {
                        if (updateInformation != null)
                        {
                            Helper.WriteToLogFile("Socket Recieve <<<< : " + updateInformation.NotificationMessage, LoggingLevel.Diagnostic);
                            if (isLoggedOut == true && updateInformation.NotificationMessage.IndexOf("<iq") == 0)
                            {
                                isLoggedOut = false;
                            }
                            // The return means heartbeat replies never reach OnAddMessage. Getting
                            // one proves the link works, so CheckErroOnTab retries any tab that is
                            // showing an error.
                            if (updateInformation.NotificationMessage.IndexOf("<heartbeat") == 0)
                            {
                                CheckErroOnTab();
                                return;
                            }
                            else if (updateInformation.NotificationMessage.IndexOf("<iq from=\"-1\" type=\"result\" id=\"\" connect_uri=") == 0)
                            {
                                // The subscribe result is the signal that the server accepted this
                                // session. Heartbeats every 25 seconds begin only now, and the
                                // watchdog is stopped so it does not force a reconnect.
                                setHeartbeatTimer(25);
                                StopSocketConnectionStatusTimerJob();
                            }
                            else if (updateInformation.NotificationMessage.IndexOf("<iq from=\"-1\" type=\"error\" id=\"\"><error type=\"modify\"><code>MSSUB_001") == 0 || updateInformation.NotificationMessage.IndexOf("<message type=\"error\" from=\"-1\" id=\"\"><error type=\"modify\"><code>MSSUB_001") == 0)
                            {
                                // The error push still falls through to OnAddMessage, whose
                                // error-table branch restarts the whole push channel.
                                StopSocketConnectionStatusTimerJob();
                                isLoggedOut = true;
                            }

                            OnAddMessage(updateInformation.NotificationMessage);

                        }
                    }
                    catch (Exception excp)
                    {
                        Helper.WriteToLogFile("SocketEngine_SocketRecieveEvent exception : " + excp.Message.Trim(), LoggingLevel.Release);
                    }

                });
            }
            catch (Exception excp)
            {
                Helper.WriteToLogFile("SocketEngine_SocketRecieveEvent 1 exception : " + excp.Message.Trim(), LoggingLevel.Release);
            }
        }

        /// <summary>
        /// On disconnect: unhook this channel from the engine, stop the heartbeat
        /// (closeHeartBeatJob also calls StopEngine), and then on the UI thread confirm whether the
        /// network itself is gone before showing the unavailable grid.
        /// </summary>
        private void SocketEngine_SocketDisConnectedEvent(object sender, FenroDor.Engine.SocketNotificationEventArgs updateInformation)
        {
            Action lShowNetworkUnavailableGrid = null;



            try
            {
                Helper.WriteToLogFile("SocketEngine_SocketDisConnectedEvent::", LoggingLevel.Diagnostic);
                MySocketEngine.SocketConnectedEvent -= new NotifySocketConnectedEvent(SocketEngine_SocketConnectedEvent);
                MySocketEngine.SocketDisConnectedEvent -= new NotifySocketDisConnectedEvent(SocketEngine_SocketDisConnectedEvent);
                MySocketEngine.SocketRecievedEvent -= new NotifySocketRecievedEvent(SocketEngine_SocketRecieveEvent);

                Helper.WriteToLogFile("Calling closeHeartBeatJob---7", LoggingLevel.Release);
                closeHeartBeatJob();

                MainFrameControl.Dispatcher.BeginInvoke(lShowNetworkUnavailableGrid = () =>
                    {
                        try
                        {
                            Helper.WriteToLogFile("*************************SocketEngine_SocketDisConnectedEvent----Checking Network::", LoggingLevel.Diagnostic);
                            // No network probe during logout or application exit, so an
                            // intentional disconnect does not mark the network unavailable.
                            if (MainFrameControl.isInLogoutProcess == false && MainFrameControl.mainApplicationWindowObject.exitClicked == false)
                            {
                                if (MainFrameControl.isNetworkAvailable == true)
                                {
                                    // Helper.CheckConnection runs inside the dispatched action, so
                                    // it executes on the UI thread. Its result decides whether the
                                    // grid shows the no-network or the can't-connect variant.
                                    if (Helper.CheckConnection(MainFrameControl.CurrentSite.URL) == false)
                                    {
                                        Helper.WriteToLogFile("*************************SocketEngine_SocketDisConnectedEvent----Network Not Available---setting isNetworkAvailable = false", LoggingLevel.Release);
                                        MainFrameControl.isNetworkAvailable = false;
                                    }
                                }
                            }
                            

                            // The grid is shown only if the engine is still disconnected when this
                            // queued action runs; a reconnect that finished in the meantime
                            // suppresses it.
                            if (MySocketEngine.ConnectionStatus == SocketConnectionState.DisConnected
                                && MainFrameControl.isInLogoutProcess == false
                                && MainFrameControl.mainApplicationWindowObject.exitClicked == false)
                            {
                                Helper.WriteToLogFile("*************************SocketEngine_SocketDisConnectedEvent----calling showNetworkUnavailableGrid", LoggingLevel.Diagnostic);
                                MainFrameControl.showNetworkUnavailableGrid(MainFrameControl.isNetworkAvailable);
                            }

                        }
                        catch (Exception excp)
                        {
                            Helper.WriteToLogFile("SocketEngine_SocketDisConnectedEvent exception : " + excp.Message.Trim(), LoggingLevel.Release);
                        } 

                    });
           
                _webSocketTried = false;
            }
            catch (Exception excp)
            {
                Helper.WriteToLogFile("OnConnect exception : " + excp.Message.Trim(), LoggingLevel.Release);
            }
        }

        /// <summary>
        /// After a connect event the engine state is re-read. If it is really connected and a
        /// session exists, the chat engine starts, a subscribe request goes out, the 5-second
        /// watchdog starts and the offline UI is cleared. Otherwise the main frame's socket-state
        /// timer takes over.
        /// </summary>
        private void SocketEngine_SocketConnectedEvent(object sender, FenroDor.Engine.SocketNotificationEventArgs updateInformation)
        {
            string sendData;
            Action lPreferMoreForegroundSocket = null, lPreferMoreBackgroundSocket = null;
            Helper.WriteToLogFile("OnConnect---1: " + updateInformation.NotificationMessage + "::" + MySocketEngine.currentSocketType.ToString(), LoggingLevel.Release);
            try
            {
                if (MySocketEngine.ConnectionStatus == SocketConnectionState.Connected && (!string.IsNullOrEmpty(SeldaTra.Constants.SESSION_ID)))
                {
                    ChatEngine.StartEngine();
                    // Placeholders: {0} the sender user id, {1} the session id as jid, {2} and {3}
                    // the escaped user name and photo. SecurityElement.Escape replaces XML special
                    // characters such as & and quotes, so a name like "A & B" becomes "A &amp; B"
                    // and keeps the attribute valid.
                    sendData = "<iq type=\"set\" from=\"{0}\" to=\"-1\"><pubsub xmlns=\"http://jabber.org/protocol/pubsub\"><subscribe platform=\"13\" jid=\"{1}\" userName=\"{2}\" userImage=\"{3}\" chat_file_upload_push=\"false\"></subscribe></pubsub></iq>";
                    sendData = string.Format(sendData, userID, SeldaTra.Constants.SESSION_ID, SecurityElement.Escape(userName), SecurityElement.Escape(userPhoto));
                    MySocketEngine.Send(sendData);
                    // The watchdog starts only after Send, so the 5 seconds count from the
                    // subscribe request. SocketEngine_SocketRecieveEvent stops it when the
                    // matching result arrives.
                    StartSocketConnectionStatusJob();
                    MainFrameControl.Dispatcher.BeginInvoke(lPreferMoreForegroundSocket = () =>
                    {
                        MainFrameControl.collapseNetworkUnavailableGrid();
                        if (MainFrameControl.showChatRetryTimeAnimationTimer != null)
                        {
                            MainFrameControl.txtRetryTimer.Text = string.Empty;
                            Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----2", LoggingLevel.Release);
                            MainFrameControl.showChatRetryTimeAnimationTimer.Stop();
                        }
                    }); 
                }
                else
                {
                    MainFrameControl.Dispatcher.BeginInvoke(lPreferMoreBackgroundSocket = () =>
                    {
                        //collapse based on connection  status
                        MainFrameControl.setAndStartNetworkUnAvailableTimerBasedOnSocketState();
                    });
                        
                }
            }
            catch (Exception excp)
            {
                Helper.WriteToLogFile("OnConnect exception : " + excp.Message.Trim(), LoggingLevel.Release);
            }
        }

        /// <summary>
        /// Creates the watchdog once and reuses it afterwards. Each call restarts a 5-second
        /// countdown, so a new subscribe replaces any pending one.
        /// </summary>
        public void StartSocketConnectionStatusJob()
        {
            Helper.WriteToLogFile("StartSocketConnectionStatusJob---to check subscribe request's response is getting or not", LoggingLevel.Diagnostic);
            if (mobjSocketConnectionTimer == null)
            {
                mobjSocketConnectionTimer = new System.Timers.Timer();
                mobjSocketConnectionTimer.Elapsed += new ElapsedEventHandler(mobjSocketConnectionTimer_Elapsed);
            }
            mobjSocketConnectionTimer.Interval = 5000;
            mobjSocketConnectionTimer.Start();
            mobjSocketConnectionTimer.Enabled = true;
        }

        /// <summary>
        /// Runs when no subscribe result arrived within 5 seconds. The watchdog is disabled, the
        /// current connection is torn down without an unsubscribe (sendRequest false), and on the
        /// UI thread the first expiry in a row reconnects while the second shows the unavailable
        /// grid. Example: counter 0 → reconnect, counter 1; if that also times out → grid, counter
        /// back to 0.
        /// </summary>
        void mobjSocketConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Action mHandleConnectionIssueAction = null;
            try
            {
                Helper.WriteToLogFile("mobjSocketConnectionTimer_Elapsed---Closing connection and forcing with next available port",LoggingLevel.Diagnostic);
                
                // AutoReset is left at its default true, so the timer is disabled explicitly here.
                // Without that, it would keep firing every 5 seconds and tear down each new
                // connection.
                mobjSocketConnectionTimer.Enabled = false;
                mobjSocketConnectionTimer.Stop();
                Helper.WriteToLogFile("mobjSocketConnectionTimer_Elapsed---Sending Disconnect Request - Calling StopEngine", LoggingLevel.Release);
                // Uses the session id stored on CurrentSite rather than the global one. With
                // sendRequest false, this only stops the engine and heartbeat.
                sendDisconnectRequest(false,MainFrameControl.CurrentSite.SessionID);


                MainFrameControl.Dispatcher.BeginInvoke(mHandleConnectionIssueAction = () =>
                {
                    try
                    {
                        Helper.WriteToLogFile("setting setOfflineLogo---mobjSocketConnectionTimer_Elapsed(): ", LoggingLevel.Release);
                        MainFrameControl.setOfflineLogo();

                        if (retrySubScribeFailTimer == 0)
                        {
                            retrySubScribeFailTimer++;
                            ConnectToSocketEngine();
                        }
                        else
                        {
                            retrySubScribeFailTimer = 0;
                            Helper.WriteToLogFile("***********mobjSocketConnectionTimer_Elapsed()----calling showNetworkUnavailableGrid: ", LoggingLevel.Release);
                            MainFrameControl.showNetworkUnavailableGrid(MainFrameControl.isNetworkAvailable);
                        }
                    }
                    catch (Exception excp)
                    {
                        Helper.WriteToLogFile("mobjSocketConnectionTimer_Elapsed  : " + excp.Message.Trim(), LoggingLevel.Release);
                    }
                });
            }
            catch (Exception excp)
            {
                Helper.WriteToLogFile("mobjSocketConnectionTimer_Elapsed exception : " + excp.Message.Trim(), LoggingLevel.Release);
            }
        }

        /// <summary>
        /// Called when the subscribe result arrives. It stops the watchdog and resets the main
        /// frame's retry count, the subscribe-fail counter and the socket alternation, so the next
        /// outage starts fresh from the last-successful socket type.
        /// </summary>
        public void StopSocketConnectionStatusTimerJob()
        {
            try
            {
                Helper.WriteToLogFile("StopSocketConnectionStatusTimerJob---", LoggingLevel.Diagnostic);
                if (mobjSocketConnectionTimer != null)
                {
                    mobjSocketConnectionTimer.Enabled = false;
                    mobjSocketConnectionTimer.Stop();
                }
                MainFrameControl.retryConnectionTimer = 0;
                retrySubScribeFailTimer=0;
                lastSuccessSocketTried=false;
            }
            catch (Exception excp)
            {
                Helper.WriteToLogFile("StopSocketConnectionStatusTimerJob==" + excp.Message, LoggingLevel.Release);
            }
        }

        /// <summary>
        /// Same wiring as CreateAndConnectToWebSocket, but with the Berkeley engine type and
        /// socketURL (the constructor's primary push URL).
        /// </summary>
        private void CreateAndConnectToBerkelySocket()
        {
            if (!string.IsNullOrEmpty(SeldaTra.Constants.SESSION_ID))
            {
                Helper.WriteToLogFile("Connecting to CreateAndConnectToBerkelySocket---::" + socketURL, LoggingLevel.Release);
                if (BerkleySocketEngineObj == null)
                {
                    BerkleySocketEngineObj = FenroDor.Engine.SocketEngine.GetInstance(FenroDor.Engine.SupportedSocketTypes.BerkleySocket);
                }

                // Removing before adding keeps at most one copy of each handler on a reused engine
                // instance.
                BerkleySocketEngineObj.SocketConnectedEvent -= SocketEngine_SocketConnectedEvent;
                BerkleySocketEngineObj.SocketDisConnectedEvent -= SocketEngine_SocketDisConnectedEvent;
                BerkleySocketEngineObj.SocketRecievedEvent -= SocketEngine_SocketRecieveEvent;
                BerkleySocketEngineObj.SocketConnectedEvent += SocketEngine_SocketConnectedEvent;
                BerkleySocketEngineObj.SocketDisConnectedEvent += SocketEngine_SocketDisConnectedEvent;
                BerkleySocketEngineObj.SocketRecievedEvent += SocketEngine_SocketRecieveEvent;


                BerkleySocketEngineObj.Connect(socketURL);
            }
        }

        /// <summary>
        /// Queues a "Connecting..." label on the main frame and chat tab, then blocks the calling
        /// thread for 1500 ms so the connect has a moment to finish before StartEngine samples its
        /// state. If the caller is the dispatcher thread, the queued label update runs only after
        /// the caller returns.
        /// </summary>
        public void WaitForFiveSeconds()
        {
            Action LShowConnectingToNetwork = null;
           
            try
            {
                MainFrameControl.Dispatcher.BeginInvoke(LShowConnectingToNetwork = () =>
                    {
                        MainFrameControl.txtRetryTimer.Text = "Connecting...";
                        if (MainFrameControl.tabchatscreen != null)
                        {
                            MainFrameControl.tabchatscreen.txtRetryTimer.Text = "Connecting...";
                        }
                        
                    });
                Thread.Sleep(1500);
                
            }
            catch (Exception)
            {
                
               
            }
        }

        #region InvalidSessionHandler_Events Listeners

        /// <summary>
        /// Handles the invalid username/password event once per channel: the first call dispatches
        /// a message box titled "Unable To Connect" followed by a logout through the footer's menu
        /// handler, and later calls do nothing.
        /// </summary>
        public void InvalidSessionHandler_invalidUsernamePasswordEvent(object sender)
        {
            FenroDorJsonConnector lMAConnector ;
            Action lhandleFenroDorUsernameInvalid = null;
            try
            {
                if (IslogoutprocessEnabled == true)
                {
                    MainFrameControl.Dispatcher.BeginInvoke(lhandleFenroDorUsernameInvalid = () =>
                    {
                        try
                        {
                            // Cleared on the UI thread before the message box, so events raised
                            // while the box is open are ignored.
                            IslogoutprocessEnabled = false;
                            string responseData = string.Empty;
                            lMAConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                            DataSet resultDataSet = lMAConnector.GetDataSetFromJSON(responseData);
                            var errorMsg = Constants.UNEXPECTED_ERROR_MESSAGE;
                            if (resultDataSet != null)
                            {
                                if (resultDataSet.Tables.Contains("error"))
                                {
                                    var errorTable = resultDataSet.Tables["error"];
                                    if (errorTable.Columns.Contains("message"))
                                    {
                                        errorMsg = errorTable.Rows[0]["message"].ToString();
                                    }
                                }
                                else if (resultDataSet.Tables.Contains("access"))
                                {
                                    errorMsg = MainFrameControl.getErrorMessageString(resultDataSet);
                                }
                            }


                            if (responseData.Contains("ACCOUNT_SUSPENDED"))
                            {
                                ConnectorHelper.ShowMessage(errorMsg, "Unable To Connect", "OK", "Error", this.MainFrameControl.mainApplicationWindowObject);

                            }
                            else if (responseData.Contains("DOMAIN_SUSPENDED"))
                            {
                                ConnectorHelper.ShowMessage(errorMsg, "Unable To Connect", "OK", "Error", this.MainFrameControl.mainApplicationWindowObject);
                            }
                            else
                            {
                                ConnectorHelper.ShowMessage(errorMsg, "Unable To Connect", "OK", "Error", this.MainFrameControl.mainApplicationWindowObject);
                            }
                            // Logout goes through the footer's menu click handler with null
                            // arguments, so it runs the same path as a user-initiated logout.
                            Helper.WriteToLogFile("calling mnuLogout_Click() from InvalidSessionHandler_invalidUsernamePasswordEvent----", LoggingLevel.Release);
                            MainFrameControl.footerUserControl.mnuLogout_Click(null, null);
                        }
                        catch (Exception exp)
                        {
                            Helper.WriteToLogFile("InvalidSessionHandler_invalidUsernamePasswordEvent1  : " + exp.Message.Trim(), LoggingLevel.Release);
                        }
                    });


                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("InvalidSessionHandler_invalidUsernamePasswordEvent  : " + exp.Message.Trim(), LoggingLevel.Release);
            }
        }

        /// <summary>
        /// Reacts to a server-side invalid session. When logged in with a session id, it reloads
        /// the account document, rebuilds CurrentSite, disconnects any stale stored session, stops
        /// the engine and asks the main frame to build a new socket connection with the current
        /// SESSION_ID. When not logged in, it only disconnects.
        /// </summary>
        public void InvalidSessionHandler_invalidSessionEvent(object sender)
        {
            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (Constants.loggedInState == 1)
                    {
                        // An empty global session id means re-login has not produced one yet, so
                        // the unavailable grid is shown instead of reconnecting.
                        if (string.IsNullOrEmpty(SeldaTra.Constants.SESSION_ID))
                        {
                            Helper.WriteToLogFile("InvalidSessionHandler_invalidSessionEvent  - SESSION_ID Empty setting showNetworkUnavailableGrid", LoggingLevel.Release);
                            MainFrameControl.showNetworkUnavailableGrid(MainFrameControl.isNetworkAvailable);
                            return;
                        }
                        // This sleep runs inside the dispatched action and so blocks the UI thread
                        // for one second before the account document is re-read.
                        System.Threading.Thread.Sleep(1000);
                        AccountConfiguration docController = new AccountConfiguration(false);
                        AccountDocument userDocument = docController.GetDocumentDetails();
                        MainFrameControl.CurrentSite = MainFrameControl.GetSite(userDocument);
                        MainFrameControl.firstTimeLaunch = false;
                        Helper.WriteToLogFile("InvalidSessionHandler_invalidSessionEvent :- sendDisconnectRequest", LoggingLevel.Diagnostic);
                        
                        // The stored session differs from the live one only after a re-login.
                        // Sending the disconnect with the stored id tears down state tied to the
                        // old session; with sendRequest false, no unsubscribe is actually sent.
                        if (MainFrameControl.CurrentSite.SessionID != SeldaTra.Constants.SESSION_ID)
                        {
                            sendDisconnectRequest(false,MainFrameControl.CurrentSite.SessionID);
                        }
                        StopEngine(false);
                        Helper.WriteToLogFile("Calling  InitializeSocketConnection() from InvalidSessionHandler_invalidSessionEvent", LoggingLevel.Release);
                        MainFrameControl.InitializeSocketConnection(MainFrameControl.CurrentSite.pushURL, MainFrameControl.CurrentSite.UserPrimaryID, MainFrameControl.CurrentSite.UserName, MainFrameControl.CurrentSite.UserPhoto, SeldaTra.Constants.SESSION_ID,MainFrameControl.CurrentSite.secondaryPushUrl);
                    }
                    else
                    {
                        // With no logged-in state there is nothing to rebuild, so the current
                        // engine and heartbeat are just stopped.
                        sendDisconnectRequest(false);
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("Inside InvalidSessionHandler_invalidSessionEvent  Ex_: " + ex.Message.Trim(), LoggingLevel.Release);
                }
            }));
        }

        #endregion

        /// <summary>
        /// Disconnects the shared engine if it is connected, stops the chat engine and detaches
        /// this channel's handlers. The parameter is not read. Unhooking after DisConnect means the
        /// handlers may or may not see the disconnect event, depending on when the engine raises
        /// it.
        /// </summary>
        public void StopEngine(bool pdonotsendclosemessage=false)
        {
            Helper.WriteToLogFile("Calling ChatEngine.StopEngine from StopEngine() : ", LoggingLevel.Release);
            
            if (MySocketEngine != null && MySocketEngine.ConnectionStatus == SocketConnectionState.Connected)
            {
                Helper.WriteToLogFile("Calling Disconnect()  from StopEngine ",LoggingLevel.Release);
                MySocketEngine.DisConnect();
            }
            ChatEngine.StopEngine();
            if (MySocketEngine != null)
            {
                MySocketEngine.SocketConnectedEvent -= new NotifySocketConnectedEvent(SocketEngine_SocketConnectedEvent);
                MySocketEngine.SocketDisConnectedEvent -= new NotifySocketDisConnectedEvent(SocketEngine_SocketDisConnectedEvent);
                MySocketEngine.SocketRecievedEvent -= new NotifySocketRecievedEvent(SocketEngine_SocketRecieveEvent);
            }
        }

        /// <summary>
        /// Completion callback for the raw Socket receive started by SetupRecieveCallback. A
        /// positive byte count is decoded as UTF-8 from the shared buffer, posted to OnAddMessage
        /// on the UI thread, and the next receive is armed. A count of 0 means the peer closed, so
        /// the socket is shut down and closed.
        /// </summary>
        public void OnRecievedData(IAsyncResult ar)
        {
            Helper.WriteToLogFile("OnRecievedData------1: ", LoggingLevel.Diagnostic);
            Socket sock = (Socket)ar.AsyncState;
            try
            {
                int nBytesRec = sock.EndReceive(ar);
                if (nBytesRec > 0)
                {
                    // Decoding happens before SetupRecieveCallback re-arms the receive, because
                    // the next BeginReceive writes into the same m_byBuff.
                    String sRecieved = Encoding.UTF8.GetString(m_byBuff, 0, nBytesRec);
                    MainFrameControl.Dispatcher.BeginInvoke(m_AddMessage, sRecieved.Trim());
                    SetupRecieveCallback(sock);
                }
                else
                {
                    Helper.WriteToLogFile("OnRecievedData------2:Client " + sock.RemoteEndPoint + " disconnected", LoggingLevel.Diagnostic);
                    sock.Shutdown(SocketShutdown.Both);
                    sock.Close();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OnRecievedData exception : " + ex.Message.Trim(), LoggingLevel.Release, true);
            }
        }


        /// <summary>
        /// Central push parser. Fragments are appended to sMessage until the text ends with "\0";
        /// then the whole message is read as XML into a DataSet. ReadXml in Auto mode turns each
        /// repeated or attributed element into a table named after it, with attributes as columns.
        /// The first matching branch by table name handles the message, and an exception anywhere
        /// is logged and the message dropped.
        /// </summary>
        public void OnAddMessage(string sMessagelocal)
        {
            // Null, empty and the two sync-prefixed strings are skipped before buffering, so they
            // never join a partial message.
            if (sMessagelocal == null || sMessagelocal == string.Empty || sMessagelocal.StartsWith("mfwtosync=") || sMessagelocal.StartsWith("fenrodorsync=")) 
                return;
            // Example: "<iq ...>" arrives, has no trailing NUL and waits in sMessage; then
            // "...</iq>\0" arrives, and the concatenation is parsed as one message.
            sMessage += sMessagelocal ;
            if (sMessage != null && sMessage != string.Empty && sMessage.EndsWith("\0"))
            {
                try
                {
                    string strfrom = string.Empty;
                    string msgCount = sMessage.Trim();
                    DataSet ds = new DataSet();
                   
                    try
                    {
                       
                            // The buffer is cleared before parsing, so a message that fails to
                            // parse is discarded by the catch below instead of blocking every
                            // later fragment.
                            sMessage = null;
                            XmlTextReader xmlReader = new XmlTextReader(new StringReader(msgCount));
                            // Read() positions the reader on the first node before DataSet.ReadXml
                            // consumes the rest of the document.
                            xmlReader.Read();
                            ds.ReadXml(xmlReader, XmlReadMode.Auto);
                       
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    //Collect Thumbnail List
                    List<ImageThumbnailList> ImageParamList = new List<ImageThumbnailList>();

                    #region Session timeout
                    // An error table ends the chain whatever the code: only MSSUB_001 acts
                    // (restarting the push channel and logging an analytics event), and any other
                    // error code is silently ignored because the else-if branches below are
                    // skipped.
                    if (ds != null && ds.Tables.Contains("error"))
                    {
                        if (ds.Tables["error"].Rows[0]["code"].ToString().ToUpper() == "MSSUB_001")
                        {
                            sMessage = null;
                            // Clearing the reauthentication flag before the restart lets the
                            // restarted channel begin a new reauthentication.
                            if (Constants.isInReauthenticationProcess == true)
                            {
                                Helper.WriteToLogFile("Setting isInReauthenticationProcess=false----4", LoggingLevel.Diagnostic);
                                Constants.isInReauthenticationProcess = false;
                            }
                            Helper.WriteToLogFile("Calling ReStartePushNotificationChannel----1", LoggingLevel.Release);
                            MainFrameControl.ReStartePushNotificationChannel();
                            GoogleAnalyticsLogger.LogEvent("Connectivity", "Connectivity Fail", "On Invalid session", null, false);
                            return;
                        }
                    }
                    #endregion

                    #region Feeds Received
                    else if (ds != null && ds.Tables.Contains("feedMessage") && ds.Tables.Contains("message"))
                    {

                        // A feed deletion (isDelete "Y") or an attachment delete action marks the
                        // matching feeds read in the list and refreshes the unread badge. It does
                        // not create a new notification entry.
                        if (ds.Tables["feedMessage"].Rows[0]["isDelete"].ToString() == "Y" || (ds.Tables.Contains("attachment") && ds.Tables["attachment"].Rows[0]["action"].ToString() == "delete"))
                        {
                            // The filter compares each control's FeedId with feedMessage.feedId.
                            // Where is lazy, so the comparison runs during the foreach below.
                            var notificationToBeMarkedAsRead = MainFrameControl.NotificationControl.notificationControlCollection.Where(feeds => feeds.FeedId == ds.Tables["feedMessage"].Rows[0]["feedId"].ToString());

                            if (notificationToBeMarkedAsRead != null)
                            {
                                foreach (UcNotificationFeedControl nfc in notificationToBeMarkedAsRead)
                                {
                                    nfc.IsUnReadFeed = false;
                                    nfc.imgReadUnread.Visibility = Visibility.Collapsed;
                                }
                            }

                            // count is passed twice: as the out variable's initial value and as
                            // the "All" count. setUnreadNotificationcount overwrites the out value
                            // with the count for the selected filter.
                            string Unreadcount = ds.Tables["feedMessage"].Rows[0]["count"].ToString();
                            string AllUnreadcount = ds.Tables["feedMessage"].Rows[0]["count"].ToString();
                            string PrimaryUnreadcount = ds.Tables["feedMessage"].Rows[0]["primaryCount"].ToString();
                            string SecondaryUnreadcount = ds.Tables["feedMessage"].Rows[0]["secondaryCount"].ToString();
                            string MentionsUnreadcount = ds.Tables["feedMessage"].Rows[0]["mentionCount"].ToString();
                            string DirectMessageUnreadcount = ds.Tables["feedMessage"].Rows[0]["privateMessageCount"].ToString();
                            setUnreadNotificationcount(out Unreadcount, AllUnreadcount, PrimaryUnreadcount, SecondaryUnreadcount, MentionsUnreadcount, DirectMessageUnreadcount);
                            // A zero count hides the header badge; any other value shows it. The
                            // text is set in both cases so its Tag always holds the latest count.
                            if (Unreadcount == "0")
                            {
                                SetUnreadFeedsCountText(Unreadcount.ToString());
                                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = Visibility.Hidden;

                            }
                            else
                            {
                                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = Visibility.Visible;
                                SetUnreadFeedsCountText(Unreadcount.ToString());
                            }

                            // An open tray balloon shows its own unread count, so it is refreshed
                            // here too.
                            if (this.Notificationpopup!=null)
                            {
                                this.Notificationpopup.SetNotifyIconUnreadcount();
                            }

                        }
                        else
                        {
                            // Collects mention markup from mention_tag and comment_mention_tag
                            // params into MainFrame.MentionTags. Example: the value "@[A][B](C)"
                            // loses "@[", then "][" and "](" become "|" and ")" is removed, giving
                            // "A|B|C". That yields HumanMention A, UserMention B and Id C.
                            if (ds.Tables.Contains("param") &&
                                ds.Tables["param"].Columns.Contains("name") &&
                                ds.Tables["param"].Columns.Contains("value"))
                            {
                                var dtParams = ds.Tables["param"];
                                for (int i = 0; i < dtParams.Rows.Count; i++)
                                {
                                    const string MENTION_TAG = "mention_tag";
                                    const string COMMENT_MENTION_TAG = "comment_mention_tag";
                                    if (dtParams.Rows[i]["name"].ToString() == MENTION_TAG ||
                                        dtParams.Rows[i]["name"].ToString() == COMMENT_MENTION_TAG)
                                    {
                                        string mentionTags = dtParams.Rows[i]["value"].ToString();
                                        if (mentionTags.Contains("@["))
                                        {
                                            // Several mention tags can share one value separated
                                            // by '|'. Only pieces starting with "@[" are parsed;
                                            // the rest are skipped.
                                            var tags = mentionTags.Split('|').ToList();
                                            foreach (string tag in tags)
                                            {
                                                if (tag.StartsWith("@["))
                                                {
                                                    string humanTag = tag.Replace("@[", "");
                                                    humanTag = humanTag.Replace("][", "|");
                                                    humanTag = humanTag.Replace("](", "|");
                                                    humanTag = humanTag.Replace(")", "");

                                                    var humanTags = humanTag.Split('|').ToList();
                                                    // The mention table is created on first use, so
                                                    // MentionTags stays null until a mention arrives.
                                                    if (MainFrameControl.MentionTags == null)
                                                        MainFrameControl.MentionTags = MainFrameControl.CreateMentionTagsTable();
                                                    DataRow dr = MainFrameControl.MentionTags.NewRow();
                                                    dr["Id"] = humanTags[2];
                                                    dr["UserMention"] = humanTags[1];
                                                    dr["HumanMention"] = humanTags[0];

                                                    if (MainFrameControl.MentionTags.AsEnumerable().All(e => e["Id"] != dr["Id"]))
                                                        MainFrameControl.MentionTags.Rows.Add(dr);

                                                   

                                                }

                                            }
                                        }
                                    }


                                }
                            }

                            // Builds the new feed's list control. The code below fills its text,
                            // sender, category, placeholder or photo, link, id and unread state
                            // before it is shown.
                            UcNotificationFeedControl uc1 = new UcNotificationFeedControl(MainFrameControl);

                            string uName = string.Empty, UserID = string.Empty;
                            string ResultText = string.Empty, ResultFrom = string.Empty;
                            // With a notification table, the sender line and text come from it.
                            // Otherwise they come from message.message_Text and
                            // feedMessage.notification. Both pass through
                            // GetSpecialCharactersFromString before display.
                            if (ds.Tables.Contains("notification"))
                            {
                                ResultFrom = SeldaTra.Helper.GetSpecialCharactersFromString(ds.Tables["notification"].Rows[0]["message"].ToString());
                                ResultText = SeldaTra.Helper.GetSpecialCharactersFromString(ds.Tables["notification"].Rows[0]["notification_Text"].ToString());
                            }
                            else
                            {
                                ResultFrom = SeldaTra.Helper.GetSpecialCharactersFromString(ds.Tables["message"].Rows[0]["message_Text"].ToString());
                                ResultText = SeldaTra.Helper.GetSpecialCharactersFromString(ds.Tables["feedMessage"].Rows[0]["notification"].ToString());
                            }


                            // Senders default to type "S"; only an explicit "N" (any case) hides
                            // the contact card on the feed control.
                            var fromUserType = "S";
                            if (ds.Tables["message"].Columns.Contains("fromUserType"))
                            {
                                fromUserType = ds.Tables["message"].Rows[0]["fromUserType"].ToString();
                            }
                            if (fromUserType.ToUpper() == "N")
                            {
                                uc1.showContactCard = false;
                            }
                            strfrom = ds.Tables["feedMessage"].Rows[0]["from"].ToString();
                            // The DataTableCollection indexer falls back to a case-insensitive
                            // match when no table is named exactly "Message", so this reads the
                            // same message table used above. An empty fromUser falls back to
                            // feedMessage.from.
                            UserID = ds.Tables["Message"].Rows[0]["fromUser"].ToString();
                            if (UserID == string.Empty)
                            {
                                UserID = strfrom;
                            }
                            uc1.SenderUserId = UserID;
                            string strfrom_user_photo = string.Empty;

                            // from_user_name from the param table becomes the displayed sender
                            // name; without it uName stays empty.
                            if (ds.Tables.Contains("param"))
                            {
                                DataRow[] dr = ds.Tables["param"].Select("name = 'from_user_name'");
                                if (dr != null && dr.Length > 0)
                                {

                                    uName = dr[0]["value"].ToString();

                                }
                                dr = ds.Tables["param"].Select("name = 'FolderId'");
                                if (dr != null && dr.Count() > 0)
                                {
                                    string FolderId = dr[0]["value"].ToString();
                                }
                            }
                            // strfrom_user_photo is still empty at this point. The sender photo
                            // URL is applied afterwards through SenderUserProfileImageUrl and the
                            // thumbnail list.
                            uc1.CreateNotificationBodyControl(uName, ResultFrom, ResultText, string.Empty, UserID, strfrom_user_photo); 

                            string strFeedCategory = string.Empty;
                            if (ds.Tables["feedMessage"].Columns.Contains("category"))
                            {
                                strFeedCategory = ds.Tables["feedMessage"].Rows[0]["category"].ToString();
                            }

                            uc1.StrFeedCategory = strFeedCategory;

                            string isPrimary = string.Empty, isSecondary = string.Empty, isMention = string.Empty, isPrivateMessage = string.Empty;

                            // Everything up to uc1.FeedId is set only when the message carries a
                            // param table. Without it the photo, placeholder, link, feed id,
                            // unread counts and the
                            // isPrimary/isSecondary/isMention/isPrivateMessage flags stay unset,
                            // so only filter 0 will list the feed.
                            if (ds.Tables.Contains("param"))
                            {
                                DataRow[] dr = ds.Tables["param"].Select("name = 'from_user_photo'");
                                if (dr != null && dr.Length > 0)
                                {
                                    strfrom_user_photo = dr[0]["value"].ToString();

                                    uc1.SenderUserProfileImageUrl = strfrom_user_photo;

                                    // The photo is not downloaded here. An entry goes into
                                    // ImageParamList, and ImageThumbnail at the end of this branch
                                    // loads every listed image on a background thread.
                                    ImageThumbnailList imgparam = new ImageThumbnailList();
                                    imgparam.ImageControl = uc1.UserImage;
                                  
                                    imgparam.SenderUserId = UserID;
                                    imgparam.SenderUserProfileImageURL = strfrom_user_photo;
                                    imgparam.userControl = uc1;
                                    ImageParamList.Add(imgparam);
                                }

                                //For placeholders
                                string has_default_photo = string.Empty, gridProfileImageVisibility = string.Empty, strKey = string.Empty;

                                // The chat colleague master list supplies the default-photo flag,
                                // image visibility and screen name for this sender, matched by id
                                // with conversation type chat. If no row matches, all three stay
                                // empty.
                                if (UserID != string.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                                {
                                    var rowsArray = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + UserID + "' and chatconversation_type='chat'");
                                    if (rowsArray.Length > 0)
                                    {
                                        has_default_photo = rowsArray[0]["has_default_photo"].ToString();
                                        gridProfileImageVisibility = rowsArray[0]["gridProfileImageVisibility"].ToString().ToUpper();
                                        strKey = rowsArray[0]["chatScreenname"].ToString().ToUpper();
                                    }
                                }

                                // Without a colleague row, the placeholder initials are built from
                                // the from_user_name param.
                                if (strKey == string.Empty)
                                {
                                    strKey = uName;
                                }

                                long sumOfDigitsOfcolleagueId = 0;
                                // A placeholder is shown when the sender has no colleague row
                                // (empty flag), is flagged as having the default photo, or has its
                                // image grid collapsed. Its color is the brush resource
                                // "profilePlaceHolderGridColor" followed by the number
                                // getSumOfDigits returns for the user id; a result of 6, for
                                // example, looks up profilePlaceHolderGridColor6.
                                if (has_default_photo == string.Empty || has_default_photo.ToUpper() == "TRUE" || gridProfileImageVisibility.ToUpper() == Visibility.Collapsed.ToString().ToUpper())
                                {
                                    uc1.TabProfilePlaceHolderGrid.Visibility = Visibility.Visible;
                                    uc1.gridProfileImage.Visibility = Visibility.Collapsed;

                                    sumOfDigitsOfcolleagueId = SeldaTra.Helper.getSumOfDigits(UserID);
                                    uc1.TabProfilePlaceHolderGrid.Background = (System.Windows.Media.Brush)MainFrameControl.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sumOfDigitsOfcolleagueId));

                                    {
                                        var strPlaceHolderText = strKey;
                                        var placeHolderText = SeldaTra.Helper.GetUserNameForPlaceHolder(strPlaceHolderText, "chat");
                                        uc1.profilePlaceHolderName.Text = placeHolderText;
                                    }
                                }
                                else
                                {
                                    uc1.TabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                                    uc1.gridProfileImage.Visibility = Visibility.Visible;
                                }

                                // The mlink param, when present, becomes the link the feed control
                                // opens.
                                dr = ds.Tables["param"].Select("name = 'mlink'");
                                if (dr != null && dr.Length > 0)
                                {
                                    string mlink = dr[0]["value"].ToString();
                                    uc1.FeedMLink = mlink;
                                }

                                string UpdateUnreadPostFeedId = ds.Tables["feedMessage"].Rows[0]["feedId"].ToString();

                                string Unreadcount = ds.Tables["feedMessage"].Rows[0]["count"].ToString();
                                string AllUnreadcount = ds.Tables["feedMessage"].Rows[0]["count"].ToString();
                                string PrimaryUnreadcount = ds.Tables["feedMessage"].Rows[0]["primaryCount"].ToString();
                                string SecondaryUnreadcount = ds.Tables["feedMessage"].Rows[0]["secondaryCount"].ToString();
                                string MentionsUnreadcount = ds.Tables["feedMessage"].Rows[0]["mentionCount"].ToString();
                                string DirectMessageUnreadcount = ds.Tables["feedMessage"].Rows[0]["privateMessageCount"].ToString();
                                // These Y/N flags decide whether the feed belongs to the Primary,
                                // Secondary, Mentions or Messages filter in the switch below.
                                isPrimary = ds.Tables["feedMessage"].Rows[0]["isPrimary"].ToString();
                                isSecondary = ds.Tables["feedMessage"].Rows[0]["isSecondary"].ToString();
                                isMention = ds.Tables["feedMessage"].Rows[0]["isMention"].ToString();
                                isPrivateMessage = ds.Tables["feedMessage"].Rows[0]["isPrivateMessage"].ToString();
                                setUnreadNotificationcount(out Unreadcount, AllUnreadcount, PrimaryUnreadcount, SecondaryUnreadcount, MentionsUnreadcount, DirectMessageUnreadcount);

                                // Same badge rule as in the delete branch: "0" hides the header
                                // badge, other values show it, and the text is refreshed either
                                // way.
                                if (Unreadcount == "0")
                                {
                                    SetUnreadFeedsCountText(Unreadcount.ToString());
                                    MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = Visibility.Hidden;

                                }
                                else
                                {
                                    MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = Visibility.Visible;
                                    SetUnreadFeedsCountText(Unreadcount.ToString());

                                }

                                uc1.FeedId = UpdateUnreadPostFeedId;
                            }

                            uc1.CustomNotificationClicked += new UcNotificationFeedControl.CustomnotificationClickedHandler(uc1_CustomNotificationClicked);
                       
                            // A feed authored by the logged-in user is shown already read; all
                            // others get the unread marker.
                            if (UserID != this.userID)
                            {
                                uc1.IsUnReadFeed = true;
                                uc1.imgReadUnread.Visibility = Visibility.Visible;

                            }
                            else
                            {
                                uc1.IsUnReadFeed = false;
                                uc1.imgReadUnread.Visibility = Visibility.Collapsed;
                            }
                          
                            #region "Add feed's"
                            bool isnotificationExist = false;

                            // Filter 0 lists every feed; 1, 2, 3 and 5 list it only if isPrimary,
                            // isSecondary, isMention or isPrivateMessage is "Y" (any case); 4
                            // never lists it. Any other filter value leaves it unlisted.
                            switch (MainFrameControl.NotificationControl.selectedFilter)
                            {

                                case 0:
                                    isnotificationExist = true;
                                    break;
                                case 1:
                                    if (isPrimary.ToUpper() == "Y")
                                    {
                                        isnotificationExist = true;
                                    }
                                    break;
                                case 2:
                                    if (isSecondary.ToUpper() == "Y")
                                    {
                                        isnotificationExist = true;
                                    }
                                    break;
                                case 3:
                                    if (isMention.ToUpper() == "Y")
                                    {
                                        isnotificationExist = true;
                                    }
                                    break;
                                case 5:
                                    if (isPrivateMessage.ToUpper() == "Y")
                                    {
                                        isnotificationExist = true;
                                    }
                                    break;
                                case 4:
                                    isnotificationExist = false;
                                    break;

                            }


                            if (isnotificationExist)
                            {
                                MainFrameControl.NotificationControl.AddRuntimeNotification(uc1);
                            }
                            #endregion
                            // Only feeds from other users trigger a balloon or sound;
                            // self-authored feeds update the list silently.
                            if (UserID != MainFrameControl.CurrentSite.UserPrimaryID)
                            {
                                if (MainFrameControl.mainApplicationWindowObject.mnuNotificationpopup.IsChecked)
                                {
                                    if (MainFrameControl.mainApplicationWindowObject != null)
                                    {
                                        if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon != null)
                                        {
                                            if (SystemLocked == false)
                                            {
                                                // With no balloon on screen the feed is shown now. A
                                                // feed that was not added to the list is passed in
                                                // directly, because ShowNotifyIcon otherwise takes
                                                // its feed from the list. When a balloon is already
                                                // up, the feed is queued through
                                                // SetActiveNotifyIconProp.
                                                if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.CustomBalloon == null)
                                                {
                                                        if (isnotificationExist == false)
                                                        {
                                                            ShowNotifyIcon(ImageParamList, uc1);
                                                        }
                                                        else
                                                        {
                                                            ShowNotifyIcon(ImageParamList);
                                                        }
                                                        if (this.Notificationpopup != null)
                                                        {
                                                            this.Notificationpopup.SetNotifyIconUnreadcount();
                                                        }
                                                }
                                                else
                                                {
                                                    // A balloon is visible but this channel has no popup
                                                    // reference, so it tries to take the queue file. If
                                                    // that fails, the 5-second retry timer starts.
                                                    if (this.Notificationpopup == null)
                                                    {
                                                        ISNotificationQReady();
                                                    }
                                                    SetActiveNotifyIconProp();
                                                }
                                            }
                                            else
                                            {
                                                // While the workstation is locked the balloon is
                                                // only queued; SystemEvents_SessionSwitch shows it
                                                // after unlock.
                                                SetActiveNotifyIconProp();
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // With tray popups turned off, a feed still plays the feed
                                    // sound when sounds are enabled.
                                    if (MainFrameControl.notificationSoundEnable)
                                    {
                                        MainFrameControl.TogglePlayback("Feed");

                                    }
                                }

                            }

                            Helper.WriteToLogFile("Thubnail issue Pushnotification ProfilePIC 1st "+" UserID :: "+ UserID +
                                "::"+"Local Path :: Default PhotoUrl- > "+ MainFrameControl.headertabUserControl.has_default_photo  +" Server Path :: "+ strfrom_user_photo, LoggingLevel.Release);
                            // ShowNotifyIcon appends the balloon's image to the same
                            // ImageParamList, so this single background job fills both the list
                            // control's and the balloon's sender photo.
                            ImageThumbnail feedThumbnail = new ImageThumbnail(ImageParamList, MainFrameControl);
                            feedThumbnail.CallBacgroundThredtoSetThumbnail();

                        }
                    }
                    #endregion

                    #region Chat Notification Recieved
                    else if (ds != null && ds.Tables.Contains("iq"))
                    {
                        // custom_presence appears in the server's reply to this client's own
                        // subscription, and receiving it is treated as a confirmed connection. The
                        // network is marked available, reauthentication is cleared, the login
                        // retry counter is reset to 1, own presence and status are applied, the
                        // retry animation stops, the colleague list and current tab are refreshed
                        // and the online logo is shown.
                        if (ds.Tables["iq"].Columns.Contains("custom_presence"))
                        {
                            Helper.WriteToLogFile("*************************PushNotification---setting isNetworkAvailable=true", LoggingLevel.Release);
                            MainFrameControl.isNetworkAvailable = true;
                            if (Constants.isInReauthenticationProcess == true)
                            {
                                Helper.WriteToLogFile("Setting isInReauthenticationProcess=false----1", LoggingLevel.Diagnostic);
                                Constants.isInReauthenticationProcess = false;
                                FenroDorJsonConnector.loginRequestRetryCounter = 1;
                            }

                            string subPresenceTolUserStatus = ds.Tables["iq"].Rows[0]["custom_presence"].ToString();
                            string statusText = string.Empty;
                            if (ds.Tables["iq"].Columns.Contains("custom_status"))
                            {
                                statusText = ds.Tables["iq"].Rows[0]["custom_status"].ToString();
                            }
                            // An empty custom status from the server falls back to the status text
                            // saved locally in Constants.
                            if ((statusText == string.Empty) && (Constants.STR_CUSTOMSTATUS_TEXT != string.Empty))
                            {
                                statusText = Constants.STR_CUSTOMSTATUS_TEXT;
                            }
                            if (subPresenceTolUserStatus != string.Empty)
                            {
                                Helper.WriteToLogFile("PushNotification---Subscribe Response presence for self  ::" + subPresenceTolUserStatus + "::" + statusText, LoggingLevel.Release);
                                MainFrameControl.headertabUserControl.SetPresenceandCustomStatus(subPresenceTolUserStatus, statusText);
                                MainFrameControl.mainApplicationWindowObject.ResetPresenceTimer();
                                // refresh chats
                                MainFrameControl.SilentRefreshChatInbox();
                            }
                            // stop circular progress.
                            if (MainFrameControl.showChatRetryTimeAnimationTimer != null)
                            {
                                Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----1", LoggingLevel.Release);
                                MainFrameControl.showChatRetryTimeAnimationTimer.Stop();
                                MainFrameControl.showChatRetryTimeAnimationTimer.IsEnabled = false;
                            }

                            //set default retry timer value

                            MainFrameControl.retryConnectionTimer = 0;

                            // On the first launch the colleague list is loaded elsewhere, so it is
                            // refreshed here only on reconnects.
                            if (MainFrameControl.firstTimeLaunch == false)
                            {
                                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---1", LoggingLevel.Release);
                                MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                            }

                            MainFrameControl.SetOnlineLogo();

                            // refreshCurrentTab is a one-shot flag. It is cleared before use and
                            // refreshes the notification tab only if that tab is selected.
                            if (Constants.refreshCurrentTab)
                            {
                                Constants.refreshCurrentTab = false;
                                if (MainFrameControl.selectedTab == (int)SeldaTra.RequestType.Request_Notification)
                                {
                                    MainFrameControl.notificationheaderControl.mnuRefresh_Click(null, null);
                                }                               

                            }
                        }
                        else if (ds.Tables["iq"].Columns.Contains("type") && ds.Tables.Contains("system"))
                        {
                            // The first matching branch wins: any subtype other than UUN, USC and
                            // UDC that arrives with iq type "set" is handled here as an image or
                            // system-message update. UUP takes the user id and image from the
                            // system table (type chat). UTP takes the conversation id from iq.to
                            // and the conversation image (type groupchat). Other subtypes keep
                            // iq.to and an empty image.
                            if (ds.Tables["iq"].Rows[0]["type"].ToString() == "set" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() != "UUN" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() != "USC" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() != "UDC")
                            {
                                string strUserId = string.Empty, strUserImage = string.Empty, strConvoId = string.Empty, strSystemMsg = string.Empty, type = string.Empty, MsgToUsername = string.Empty;

                                strConvoId = ds.Tables["system"].Rows[0]["msgSubType"].ToString();

                                MsgToUsername = strUserId = ds.Tables["iq"].Rows[0]["to"].ToString();
                                if (strConvoId.ToUpper() == "UUP")
                                {
                                    strUserId = ds.Tables["system"].Rows[0]["userId"].ToString();
                                    strUserImage = ds.Tables["system"].Rows[0]["userImage"].ToString();
                                    type = "chat";

                                }
                                else if (strConvoId.ToUpper() == "UTP")
                                {
                                    strUserId = ds.Tables["iq"].Rows[0]["to"].ToString();
                                    strUserImage = ds.Tables["system"].Rows[0]["convImage"].ToString();
                                    type = "groupchat";

                                }

                                if (ds.Tables["iq"].Columns.Contains("desc"))
                                {
                                    strSystemMsg = SeldaTra.Helper.GetSpecialCharactersFromString(ds.Tables["iq"].Rows[0]["desc"].ToString());
                                }


                                // When the changed image is the logged-in user's own, the account
                                // document is rewritten with the new image in the photo position.
                                // Then the document is re-read, CurrentSite and LOGGED_IN_USER_ID
                                // are rebuilt, and the header (and profile window, if open)
                                // thumbnail is reloaded.
                                if (strUserId == this.userID && strUserImage != string.Empty)
                                {
                                    AccountConfiguration docController = new AccountConfiguration(false);
                                    AccountDocument userDocument = docController.GetDocumentDetails();
                                    docController.Add("FenroDor", userDocument.pstrURL, userDocument.pstrUserID, userDocument.pstrPassword, userDocument.pstrDomain, userDocument.pstrAuthenticationKey, userDocument.pintRank, userDocument.pblnStatus, userDocument.pblnisAD, userDocument.pblnIsInviteSetting, userDocument.pblnemployeeInvitFlag, userDocument.pblnemployeeModeratorFlag, userDocument.pstrCookies, userDocument.pblnisFenroDorite, strUserImage, userDocument.pUserName, userDocument.pUserPrimaryID, userDocument.pSessionID, userDocument.ppushURL, userDocument.EmailID, userDocument.userType, userDocument.domain_email_name, userDocument.domain_plan, userDocument.domainenable_sync, userDocument.has_default_photo, userDocument.userenable_sync, userDocument.psecondaryPushUrl, userDocument.lastSuccessPushURL, userDocument.ISPremiumAccount, userDocument.pstrUsersDomainURLS, userDocument.domain_setting_delete_chat, userDocument.domain_setting_delete_team, userDocument.domain_enable_messages, userDocument.domain_enable_poll, userDocument.domain_enable_question, userDocument.enable_status_update, userDocument.profile_label_singular, userDocument.profile_label_plural, userDocument.msg_settings, userDocument.huddle_enabled, userDocument.storage_location, userDocument.user_logged_into_box);
                                    userDocument = docController.GetDocumentDetails();
                                    MainFrameControl.CurrentSite = MainFrameControl.GetSite(userDocument);
                                    Constants.LOGGED_IN_USER_ID = MainFrameControl.CurrentSite.UserPrimaryID;

                                    //For Placeholder Image
                                    if (MainFrameControl.headertabUserControl.gridProfilePlaceHolder.Visibility == Visibility.Visible)
                                    {
                                        // A visible header placeholder means the user had the
                                        // default photo; the flag is cleared so the real image is
                                        // shown once it loads.
                                        MainFrameControl.setHasDefaultPhotoFlagToFalse();
                                    }
                                    ImageThumbnailList imgparam = new ImageThumbnailList();
                                    imgparam.ImageControl = MainFrameControl.headertabUserControl.imgUser;
                                    if (MainFrameControl.LoggedInUserProfileWindow != null)
                                    {
                                        imgparam.profile = MainFrameControl.LoggedInUserProfileWindow;
                                    }
                                    imgparam.SenderUserId = strUserId;
                                    imgparam.SenderUserProfileImageURL = strUserImage;
                                    ImageParamList.Add(imgparam);
                                    Helper.WriteToLogFile("Thubnail issue Pushnotification ProfilePIC "+" UserID :: "+ strUserId +
                                        "Local Path :: Default PhotoUrl- > "+ MainFrameControl.headertabUserControl.has_default_photo  +" Server Path :: "+ imgparam.SenderUserProfileImageURL, LoggingLevel.Release);
                                    ImageThumbnail profileThumbnail = new ImageThumbnail(ImageParamList, MainFrameControl);
                                    profileThumbnail.CallBacgroundThredtoSetThumbnail();
                                }
                                //update user's list
                                if (mobjMainFrameControl.chatColleaguesListControl != null && strUserImage != string.Empty)
                                {
                                    mobjMainFrameControl.chatColleaguesListControl.UpdateImageThumbnail(strUserId, strUserImage, type);
                                }
                                //update chat window thumbnail and system messages
                                if (mobjMainFrameControl.tabchatscreen != null && strSystemMsg != string.Empty)
                                {
                                    // The chat screen gets the new image plus the system message
                                    // only for UUP and UTP, and only when a description was sent.
                                    if (strConvoId.ToUpper() == "UTP" || strConvoId.ToUpper() == "UUP")
                                    {                                        
                                        mobjMainFrameControl.tabchatscreen.UpdateChatImageThumbnailAndAddSytemMessage(strUserId, strUserImage, strSystemMsg, MsgToUsername);
                                    }
                                }
                            }
                            else if (ds.Tables["iq"].Rows[0]["type"].ToString() == "set" && ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "UUN")
                            {
                                string strUserId = string.Empty, strUserImage = string.Empty, strConvoId = string.Empty, strSystemMsg = string.Empty, userName = string.Empty, type= string.Empty;
                                strConvoId = ds.Tables["system"].Rows[0]["msgSubType"].ToString();
                                strUserId = ds.Tables["system"].Rows[0]["userId"].ToString();
                                strUserImage = ds.Tables["system"].Rows[0]["userImage"].ToString();
                                userName = SeldaTra.Helper.GetSpecialCharactersFromString(ds.Tables["system"].Rows[0]["userName"].ToString());
                                type = "chat";
                                if (mobjMainFrameControl.chatColleaguesListControl != null && userName != string.Empty)
                                {
                                    System.Threading.Thread UpdateChatColleagueUI = new System.Threading.Thread(() =>
                                    {
                                        mobjMainFrameControl.chatColleaguesListControl.UpdateUserName(strUserId, userName,type);

                                    });
                                    UpdateChatColleagueUI.SetApartmentState(System.Threading.ApartmentState.STA);
                                    UpdateChatColleagueUI.Start();
                                }

                                if (mobjMainFrameControl.NotificationControl != null && userName != string.Empty)
                                {
                                    System.Threading.Thread UpdateNotificationControlUI = new System.Threading.Thread(() =>
                                    {
                                        mobjMainFrameControl.NotificationControl.UpdateUserName(strUserId, userName, type);

                                    });
                                    UpdateNotificationControlUI.SetApartmentState(System.Threading.ApartmentState.STA);
                                    UpdateNotificationControlUI.Start();
                                }

                            }
                            else if (ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "USC")
                            {
                                sMessage = null;
                                MainFrameControl.showSystemTrayNotification = true;
                                Helper.WriteToLogFile("calling mnuLogout_Click() from MSG_SUB_TYPE_USC----", LoggingLevel.Release);
                                MainFrameControl.footerUserControl.mnuLogout_Click(null, null);
                                return;
                            }
                            else if (ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "UMC")
                            {
                                string convoId = ds.Tables["iq"].Rows[0]["to"].ToString();
                                string endTime = ds.Tables["system"].Rows[0]["mute_end_time"].ToString();

                                if(convoId != null && convoId!= string.Empty && mobjMainFrameControl.chatColleaguesListControl != null && this.userName != string.Empty)
                                {
                                    System.Threading.Thread MuteUnMuteCheck = new System.Threading.Thread(() =>
                                    {
                                        MainFrameControl.chatColleaguesListControl.MuteConvo(convoId, endTime);
                                        
                                    });
                                    MuteUnMuteCheck.SetApartmentState(System.Threading.ApartmentState.STA);
                                    MuteUnMuteCheck.Start();
                                }
                            }
                            else if (ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "UUC")
                            {
                                string convoId = ds.Tables["iq"].Rows[0]["to"].ToString();
                                if (convoId != null && convoId != string.Empty && mobjMainFrameControl.chatColleaguesListControl != null && this.userName != string.Empty)
                                {
                                    System.Threading.Thread MuteUnMuteCheck = new System.Threading.Thread(() =>
                                    {
                                        MainFrameControl.chatColleaguesListControl.UnMuteConvo(convoId);
                                    });
                                    MuteUnMuteCheck.SetApartmentState(System.Threading.ApartmentState.STA);
                                    MuteUnMuteCheck.Start();
                                }
                            }
                            else if (ds.Tables["system"].Rows[0]["msgSubType"].ToString().ToUpper() == "UDC")
                            {
                                string convoId = ds.Tables["iq"].Rows[0]["to"].ToString();
                                string msg = ds.Tables["iq"].Rows[0]["desc"].ToString();
                                if (convoId != null && convoId != string.Empty && mobjMainFrameControl.tabchatscreen != null)
                                {
                                    mobjMainFrameControl.tabchatscreen.DeleteConversationFromPush(convoId);
                                    MainFrameControl.txtMessage.Text = msg;
                                    MainFrameControl.gridMessage.Visibility = Visibility.Visible;
                                    MainFrameControl.MessageGridHideTimer.Start();                                    
                                }
                            }
                        }
                    }
                    #endregion

                    #region Feed mark as read All Received
                    else if (ds != null && ds.Tables.Contains("feedMessage"))
                    {
                        if (ds.Tables["feedMessage"].Rows[0]["isMarkAsRead"].ToString() == "Y")
                        {
                            var notificationToBeMarkedAsRead = MainFrameControl.NotificationControl.notificationControlCollection.Where(feeds => feeds.FeedId == ds.Tables["feedMessage"].Rows[0]["feedId"].ToString());
                            if (notificationToBeMarkedAsRead != null)
                            {
                                foreach (UcNotificationFeedControl nfc in notificationToBeMarkedAsRead)
                                {
                                    nfc.IsUnReadFeed = false;
                                    nfc.imgReadUnread.Visibility = Visibility.Collapsed;
                                   
                                    // While the list is in read/unread mode, each matching control
                                    // adds one to FeedsCountToBeRead.
                                    if (MainFrameControl.NotificationControl.IsReadUnreadNotification == true)
                                    {
                                        MainFrameControl.NotificationControl.FeedsCountToBeRead++;
                                    }
                                }
                            }

                            string Unreadcount = ds.Tables["feedMessage"].Rows[0]["count"].ToString();
                            string AllUnreadcount = ds.Tables["feedMessage"].Rows[0]["count"].ToString();
                            string PrimaryUnreadcount = ds.Tables["feedMessage"].Rows[0]["primaryCount"].ToString();
                            string SecondaryUnreadcount = ds.Tables["feedMessage"].Rows[0]["secondaryCount"].ToString();
                            string MentionsUnreadcount = ds.Tables["feedMessage"].Rows[0]["mentionCount"].ToString();
                            string DirectMessageUnreadcount = ds.Tables["feedMessage"].Rows[0]["privateMessageCount"].ToString();
                            setUnreadNotificationcount(out Unreadcount, AllUnreadcount, PrimaryUnreadcount, SecondaryUnreadcount, MentionsUnreadcount, DirectMessageUnreadcount);

                            if (Unreadcount == "0")
                            {
                                SetUnreadFeedsCountText(Unreadcount.ToString());
                                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = Visibility.Visible;
                                SetUnreadFeedsCountText(Unreadcount.ToString());

                            }

                            if (this.Notificationpopup != null)
                            {
                                this.Notificationpopup.ReadUnreadVisiblity();
                                this.Notificationpopup.SetNotifyIconUnreadcount();
                            }                            
                            // The mark-all menu state is recomputed after the counts above have
                            // been queued, because this action is posted to the dispatcher after
                            // setUnreadNotificationcount's.
                            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                MainFrameControl.NotificationControl.setMarkAllAsReadMenu();
                            }));

                        }
                        else
                        {
                            if (ds.Tables["feedMessage"].Rows[0]["isMarkAllAsRead"].ToString() == "Y")
                            {
                                MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                                {                                
                                    // Mark-all-as-read reloads the feed tab from the last update
                                    // time, with the list switched to read/unread mode first.
                                    MainFrameControl.NotificationControl.IsReadUnreadNotification = true;
                                    MainFrameControl.NotificationControl.ShowMangoNotificationFeedTab(string.Empty, 0, MainFrameControl.NotificationControl.lastFeed_updated_at);
                                }));
                            }
                            string Unreadcount = ds.Tables["feedMessage"].Rows[0]["count"].ToString();
                            string AllUnreadcount = ds.Tables["feedMessage"].Rows[0]["count"].ToString();
                            string PrimaryUnreadcount = ds.Tables["feedMessage"].Rows[0]["primaryCount"].ToString();
                            string SecondaryUnreadcount = ds.Tables["feedMessage"].Rows[0]["secondaryCount"].ToString();
                            string MentionsUnreadcount = ds.Tables["feedMessage"].Rows[0]["mentionCount"].ToString();
                            string DirectMessageUnreadcount = ds.Tables["feedMessage"].Rows[0]["privateMessageCount"].ToString();
                            setUnreadNotificationcount(out Unreadcount, AllUnreadcount, PrimaryUnreadcount, SecondaryUnreadcount, MentionsUnreadcount, DirectMessageUnreadcount);

                            if (Unreadcount == "0")
                            {
                                SetUnreadFeedsCountText(Unreadcount.ToString());
                                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = Visibility.Visible;
                                SetUnreadFeedsCountText(Unreadcount.ToString());
                            }
                            
                            if (this.Notificationpopup != null)
                            {
                                this.Notificationpopup.SetNotifyIconUnreadcount();
                            }
                        }

                    }
                    #endregion

                    #region Presence Related
                    else if (ds != null && ds.Tables.Contains("presence"))
                    {
                        string presenceFrom = ds.Tables["presence"].Rows[0]["from"].ToString();
                        string presenceID = ds.Tables["presence"].Rows[0]["show"].ToString();
                        string statusText = ds.Tables["presence"].Rows[0]["status"].ToString();
                        string customStatusText = string.Empty;
                        if (ds.Tables["presence"].Columns.Contains("custom-status"))
                        {
                            customStatusText = ds.Tables["presence"].Rows[0]["custom-status"].ToString();
                        }
                        string strplatform = ds.Tables["mstag"].Rows[0]["platform"].ToString();
                        string struserImage = ds.Tables["mstag"].Rows[0]["userImage"].ToString();
                        string struserName = ds.Tables["mstag"].Rows[0]["userName"].ToString();
                        string stractive_at = "0";
                        if (ds.Tables["presence"].Columns.Contains("active_at"))
                        {
                            stractive_at = ds.Tables["presence"].Rows[0]["active_at"].ToString();
                        }

                        // Own presence changes the header only when a status text is present, and
                        // also resets the presence timer.
                        if (MainFrameControl.CurrentSite.UserPrimaryID == presenceFrom)
                        {

                            Helper.WriteToLogFile("PushNotification---received presence for self  ::" + statusText + "::" + presenceID, LoggingLevel.Release);
                            if (statusText != string.Empty)
                            {
                                MainFrameControl.headertabUserControl.SetPresenceandCustomStatus(statusText, customStatusText);
                                MainFrameControl.mainApplicationWindowObject.ResetPresenceTimer();
                            }
                        }
                        // Colleague list and profile updates run on a new STA thread so the parser
                        // returns quickly. The balloon and sound are posted back to the
                        // dispatcher, and the MVVM Light Messenger broadcast reaches any object
                        // registered for UserPresence.
                        System.Threading.Thread UpdateChatColleagueUI = new System.Threading.Thread(delegate()
                        {
                            
                        try
                        {
                            MainFrameControl.chatColleaguesListControl.setPresenceForID(presenceFrom, presenceID, statusText, struserName, struserImage,strplatform,customStatusText,stractive_at);
                            MainFrameControl.setPresenceInProfileScreen(presenceFrom, presenceID, statusText, customStatusText, stractive_at);
                             MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (MainFrameControl.CurrentSite.UserPrimaryID != presenceFrom)
                                {
                                    MainFrameControl.ShowPresenceNotifyIcon(presenceFrom, statusText,struserName);
                                    if (MainFrameControl.PresenceSoundEnable)
                                    {
                                      MainFrameControl.TogglePlayback("Presence");
                                    }
                                }
                            }));

                            Messenger.Default.Send<UserPresence>(new UserPresence() { UserId = presenceFrom, PresenceId = presenceID, StatusText = statusText, UserName = struserName, UserImage = struserImage, Platform = strplatform, CustomStatusText = customStatusText });


                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("PushNotification---setPresenceForID Ex_::" + ex.ToString(), LoggingLevel.Release, true);
                        }
                        
                     

                        });
                        UpdateChatColleagueUI.SetApartmentState(System.Threading.ApartmentState.STA);
                        UpdateChatColleagueUI.Start();

                        

                    }
                    #endregion


                    #region Chat Read Notification
                    else if (ds != null && ds.Tables.Contains("mark-as-read") && MainFrameControl != null && MainFrameControl.InboxControl != null)
                    {

                        try
                        {
                            string strReadCount = ds.Tables["mark-as-read"].Rows[0]["count"].ToString();
                            string strfromUserPrimaryID = ds.Tables["mark-as-read"].Rows[0]["to"].ToString();
                            MainFrameControl.InboxControl.MarkAsReadMessage(strfromUserPrimaryID, strReadCount);
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("PushNotification---OnAddMessage Ex_::" + ex.ToString(), LoggingLevel.Release, true);
                        }
                    }

                    #endregion
                    else if (ds != null && ds.Tables.Contains("mark-msg-as-acked"))
                    {
                        if (MainFrameControl != null && MainFrameControl.tabchatscreen != null)
                            MainFrameControl.tabchatscreen.SetAckedMsgCount(ds.Tables["mark-msg-as-acked"].Rows[0]);
                    }
                    else if (ds.Tables.Contains("mark-msg-as-acked") && MainFrameControl != null && MainFrameControl.tabchatscreen != null)
                    {
                        MainFrameControl.tabchatscreen.SetAckedMsgCount(ds.Tables["mark-msg-as-acked"].Rows[0]);
                    }
                    else if (ds.Tables.Contains("serverAction"))
                    {
                        string type = string.Empty;
                        if (ds.Tables["serverAction"].Columns.Contains("type"))
                        {
                            type = ds.Tables["serverAction"].Rows[0]["type"].ToString();                            
                        }
                        string action = string.Empty;
                        if (ds.Tables["serverAction"].Columns.Contains("action"))
                        {
                            action = ds.Tables["serverAction"].Rows[0]["action"].ToString();
                        }
                        string interval = string.Empty;
                        if (ds.Tables["serverAction"].Columns.Contains("interval"))
                        {
                            interval = ds.Tables["serverAction"].Rows[0]["interval"].ToString();
                        }
                        string message = string.Empty;
                        if (ds.Tables["serverAction"].Columns.Contains("message"))
                        {
                            message = ds.Tables["serverAction"].Rows[0]["message"].ToString();
                        }
                        MainFrameControl.processServerAction(type, action, interval, message);
                    }
                }
                catch (Exception excp)
                {
                    Helper.WriteToLogFile("OnAddMessage Exception : " + excp.ToString() + "::" + excp.StackTrace, LoggingLevel.Release, true);
                }

            }
        }

        /// <summary>
        /// The exact count is kept in Tag while the visible text is capped. Example: "150" gives
        /// Tag "150" and text "99+"; "7" shows "7". A value Convert.ToInt64 cannot parse throws,
        /// and OnAddMessage's catch logs it.
        /// </summary>
        private void SetUnreadFeedsCountText(string countValue)
        {
            MainFrameControl.headertabUserControl.UnreadFeedsCount.Tag = countValue;
            if (Convert.ToInt64(countValue) > 99)
            {
                MainFrameControl.headertabUserControl.UnreadFeedsCount.Text = "99+";
            }
            else
            {
                MainFrameControl.headertabUserControl.UnreadFeedsCount.Text = countValue;
            }
        }

        /// <summary>
        /// Returns through the out parameter the unread count matching the selected filter, and
        /// posts the filter menu labels. Example: filter 2 with secondaryCount "3" returns "3".
        /// Filter 4 always returns "0", and an unlisted filter value keeps the All count. Each
        /// label reads plain when its count is "0" and "Label (n)" otherwise.
        /// </summary>
        private void setUnreadNotificationcount(out string UnreadNotificationcount, string UnreadAllNotificationcount, string UnreadPrimaryNotificationcount, string UnreadSecondaryNotificationcount, string UnreadMentionsNotificationcount, string UnreadDirectMessageNotificationcount)
        {
            var selectedFilter = MainFrameControl.NotificationControl.selectedFilter;
            UnreadNotificationcount = UnreadAllNotificationcount;
            switch (selectedFilter)
            {
                case 0:
                    UnreadNotificationcount = UnreadAllNotificationcount;
                    break;
                case 1:
                    UnreadNotificationcount = UnreadPrimaryNotificationcount;
                    break;
                case 2:
                    UnreadNotificationcount = UnreadSecondaryNotificationcount;
                    break;
                case 3:
                    UnreadNotificationcount = UnreadMentionsNotificationcount;
                    break;
                case 4:
                    UnreadNotificationcount = "0";
                    break;
                case 5:
                    UnreadNotificationcount = UnreadDirectMessageNotificationcount;
                    break;

            }

            MainFrameControl.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (UnreadAllNotificationcount == "0")
                    {
                        MainFrameControl.notificationheaderControl.mnuAllFeeds.Header = "All";
                    }
                    else
                    {
                        MainFrameControl.notificationheaderControl.mnuAllFeeds.Header = string.Format("All ({0})", UnreadAllNotificationcount);
                    }

                    // The notification control stores the All count in both properties, not the
                    // filter-specific value returned through the out parameter.
                    MainFrameControl.NotificationControl.UnreadNotificationcount = UnreadAllNotificationcount;
                    MainFrameControl.NotificationControl.UnreadAllNotificationcount = UnreadAllNotificationcount;

                    if (UnreadPrimaryNotificationcount == "0")
                    {
                        MainFrameControl.notificationheaderControl.mnuPrimaryFeed.Header = "Primary";
                    }
                    else
                    {
                        MainFrameControl.notificationheaderControl.mnuPrimaryFeed.Header = string.Format("Primary ({0})", UnreadPrimaryNotificationcount);
                    }

                    if (UnreadSecondaryNotificationcount == "0")
                    {
                        MainFrameControl.notificationheaderControl.mnuSecondaryFeed.Header = "Secondary";
                    }
                    else
                    {
                        MainFrameControl.notificationheaderControl.mnuSecondaryFeed.Header = string.Format("Secondary ({0})", UnreadSecondaryNotificationcount);
                    }

                    if (UnreadMentionsNotificationcount == "0")
                    {
                        MainFrameControl.notificationheaderControl.mnuMentionsFeed.Header = "Mentions";
                    }
                    else
                    {
                        MainFrameControl.notificationheaderControl.mnuMentionsFeed.Header = string.Format("Mentions ({0})", UnreadMentionsNotificationcount);
                    }
                    if (UnreadDirectMessageNotificationcount == "0")
                    {
                        MainFrameControl.notificationheaderControl.mnuDirectMessage.Header = "Messages";

                    }
                    else
                    {
                        MainFrameControl.notificationheaderControl.mnuDirectMessage.Header = string.Format("Messages ({0})", UnreadDirectMessageNotificationcount);
                    }
          
                }));
        }



        /// <summary>
        /// Shows the next queued balloon. It acts only when unlocked and something is queued; the
        /// queued flag is cleared before dispatch so repeated triggers do not show the same balloon
        /// twice. On the UI thread it shows a balloon if none is visible, or otherwise tries to
        /// take the queue file.
        /// </summary>
        public void SetNextNotifyIcon()
        {
            Action ShowNotifyIconAsync = null;
            try
            {
                if (SystemLocked == false)
                {
                    if (QNotifyIcon)
                    {
                        QNotifyIcon = false;
                        MainFrameControl.Dispatcher.BeginInvoke(ShowNotifyIconAsync = () =>
                            {
                                if (MainFrameControl.mainApplicationWindowObject.mnuNotificationpopup.IsChecked)
                                {
                                    if (MainFrameControl.mainApplicationWindowObject != null)
                                    {
                                        if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon != null)
                                        {
                                            if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.CustomBalloon == null)
                                            {
                                                    // A fresh list collects the balloon's photo entry
                                                    // added by ShowNotifyIcon, and a background
                                                    // ImageThumbnail then loads it.
                                                    List<ImageThumbnailList> ImageParamList = new List<ImageThumbnailList>();
                                                    ShowNotifyIcon(ImageParamList);
                                                    if (this.Notificationpopup != null)
                                                    {
                                                        this.Notificationpopup.SetNotifyIconUnreadcount();
                                                    }
                                                    ImageThumbnail popupThumbnail = new ImageThumbnail(ImageParamList, MainFrameControl);
                                                    popupThumbnail.CallBacgroundThredtoSetThumbnail();
                                            }
                                            else
                                            {
                                                if (this.Notificationpopup == null)
                                                {
                                                    ISNotificationQReady();
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                            );

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Pushnotification SetNextNotifyIcon " + ex.Message.ToString() + "::" + ex.StackTrace, LoggingLevel.Release, true);

            }
        }


        /// <summary>
        /// Called when a feed arrives while a balloon is already visible or the screen is locked.
        /// It enables the popup's right arrow, adds one to its FeedCount and refreshes its count,
        /// then marks a balloon as queued for SetNextNotifyIcon.
        /// </summary>
        public void SetActiveNotifyIconProp()
        {
            try
            {
                if (this.Notificationpopup != null)
                {
                    this.Notificationpopup.imgRight.IsEnabled = true;
                    this.Notificationpopup.imgRight.Visibility = Visibility.Visible;
                    this.Notificationpopup.FeedCount++;
                    this.Notificationpopup.SetNotifyIconUnreadcount();
                }
                QNotifyIcon = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Pushnotification SetActiveNotifyIconProp " + ex.Message.ToString() + "::" + ex.StackTrace, LoggingLevel.Release, true);

            }
        }
        /// <summary>
        /// Lock suppresses new balloons; unlock immediately shows any that were queued while
        /// locked. Other switch reasons are ignored.
        /// </summary>
        void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            try
            {
                if (e.Reason == SessionSwitchReason.SessionLock)
                {
                    SystemLocked = true;
                }
                else if (e.Reason == SessionSwitchReason.SessionUnlock)
                {
                    SystemLocked = false;
                    SetNextNotifyIcon();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Pushnotification SystemEvents_SessionSwitch " + ex.Message.ToString() + "::" + ex.StackTrace, LoggingLevel.Release, true);
            }
        }



        /// <summary>
        /// Shows a balloon only if this process can take the shared queue file and the feed list is
        /// not empty. The feed comes from pNotificationFeedControl or, when that is null, from the
        /// list at the index GetSPDCount returns. Its photo entry goes into ImageParamList, and it
        /// slides in for 6000 ms. Any exception releases the file.
        /// </summary>
        public void ShowNotifyIcon(List<ImageThumbnailList> ImageParamList, UcNotificationFeedControl pNotificationFeedControl = null)
        {            
            try
            {
                if (ISNotificationQReady() && MainFrameControl.NotificationControl.notificationControlCollection.Count > 0)
                {
                    Notificationpopup = null;
                    // The same value serves as the popup's count argument and, when no control is
                    // passed, as the list index of the feed shown; a value outside the list throws
                    // and is caught below.
                    int count = MainFrameControl.NotificationControl.GetSPDCount(MainFrameControl.NotificationControl.notificationControlCollection);
                    if (pNotificationFeedControl == null)
                    {
                        Notificationpopup = new UC_PopupNotification(MainFrameControl, count);
                    }
                    else
                    {
                        Notificationpopup = new UC_PopupNotification(MainFrameControl, count, pNotificationFeedControl);

                    }
                    string colleagueId =string.Empty, has_default_photo=string.Empty,gridProfileImageVisibility=string.Empty, strKey = string.Empty;
                    UcNotificationFeedControl notificationObj = null;
                    if (pNotificationFeedControl == null)
                    {
                         notificationObj = MainFrameControl.NotificationControl.notificationControlCollection[count];
                    }
                    else
                    {
                        notificationObj = pNotificationFeedControl;
                    }
                    
                    // Photo and placeholder setup run only when the feed has a profile image URL;
                    // otherwise the balloon is shown with the popup's own defaults.
                    if (notificationObj.SenderUserProfileImageUrl != null)
                    {
                        ImageThumbnailList imgparam = new ImageThumbnailList();
                        imgparam.ImageControl = Notificationpopup.Imguser;
                        imgparam.SenderUserId = notificationObj.SenderUserId;
                        colleagueId = imgparam.SenderUserId;

                        imgparam.SenderUserProfileImageURL = notificationObj.SenderUserProfileImageUrl;
                        Notificationpopup.strFeedCategory = notificationObj.StrFeedCategory;
                        imgparam.userControl = Notificationpopup;
                        ImageParamList.Add(imgparam);

                             //For placeholders
                            
                            if (colleagueId != string.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                            {
                                var rowsArray = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + colleagueId + "' and chatconversation_type='chat'");
                                if (rowsArray.Length > 0)
                                {
                                    has_default_photo = rowsArray[0]["has_default_photo"].ToString();
                                    gridProfileImageVisibility = rowsArray[0]["gridProfileImageVisibility"].ToString().ToUpper();
                                    strKey = rowsArray[0]["chatScreenname"].ToString().ToUpper();
                                }
                            }

                            if (strKey == string.Empty)
                            {
                                strKey = notificationObj.UserName;
                            }                            
                        
                             long sumOfDigitsOfcolleagueId = 0;
							// Same placeholder rule as for feed list entries: no colleague row, a
							// default-photo flag or a collapsed image grid selects the colored
							// initials, with the color chosen by getSumOfDigits of the sender id.
							if (has_default_photo == string.Empty || has_default_photo.ToUpper() == "TRUE" || gridProfileImageVisibility.ToUpper() == Visibility.Collapsed.ToString().ToUpper())
							{
								Notificationpopup.tabProfilePlaceHolderGrid.Visibility = Visibility.Visible;
								Notificationpopup.gridProfileImage.Visibility = Visibility.Collapsed;

								sumOfDigitsOfcolleagueId = SeldaTra.Helper.getSumOfDigits(colleagueId);
								Notificationpopup.tabProfilePlaceHolderGrid.Background = (System.Windows.Media.Brush)MainFrameControl.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sumOfDigitsOfcolleagueId));

								{
									var strPlaceHolderText = strKey;
									var placeHolderText = SeldaTra.Helper.GetUserNameForPlaceHolder(strPlaceHolderText, "chat");
									Notificationpopup.profilePlaceHolderName.Text = placeHolderText;
								}
							}
							else
							{
								Notificationpopup.tabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
								Notificationpopup.gridProfileImage.Visibility = Visibility.Visible;
							}
                    }
                    // The timeout argument is in milliseconds, so the balloon closes itself after
                    // 6 seconds unless the user interacts with it.
                    MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.ShowCustomBalloon(Notificationpopup, System.Windows.Controls.Primitives.PopupAnimation.Slide, 6000);
                    if (MainFrameControl.notificationSoundEnable)
                    {
                        MainFrameControl.TogglePlayback("Feed");
                    }

                    // The popup's parent taskbar icon supplies the live balloon popup. Hooking its
                    // Closed event is what releases the queue file and shows the next balloon.
                    TaskbarIcon nfi = TaskbarIcon.GetParentTaskbarIcon(Notificationpopup);
                    if (nfi != null)
                    {
                            Notificationpopup.popup = nfi.CustomBalloon;
                    }

                        Notificationpopup.popup.Closed += new EventHandler(popup_Closed);
                }
            }
            catch (Exception ex)
            {
                ResetNotificationQ();
                Helper.WriteToLogFile("Pushnotification ShowNotifyIcon " + ex.Message.ToString() + "::" + ex.StackTrace, LoggingLevel.Release, true);
            }
        }

        /// <summary>
        /// Tries to become the single balloon owner by opening the shared queue file with
        /// FileShare.None. While one handle is open, any further open of that file, from this
        /// process or another, fails. On success the retry timer stops. On failure any held handle
        /// is closed, the 5-second retry timer starts and a balloon is marked as queued.
        /// </summary>
        public bool ISNotificationQReady()
        {
            try
            {
                string Notificationpath = SeldaTra.Helper.GetSharedNotificationQFile(false);
                // OpenOrCreate means the file need not exist beforehand; its contents are never
                // written, only the exclusive handle matters.
                stream = File.Open(Notificationpath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                if (NotificationQtimer.Enabled == true)
                {
                    NotificationQtimer.Stop();
                }
                return true;
            }
            catch (Exception)
            {
                ResetNotificationQ();
                if (NotificationQtimer.Enabled == false)
                {
                    NotificationQtimer.Start();
                }
                QNotifyIcon = true;
                return false;

            }
        }

        /// <summary>
        /// Timer callback on a pool thread: it re-marks a balloon as queued and retries;
        /// SetNextNotifyIcon marshals the UI part to the dispatcher.
        /// </summary>
        void NotificationQtimer_Tick(object sender, ElapsedEventArgs e)
        {
            try
            {
                QNotifyIcon = true;
                SetNextNotifyIcon();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Pushnotification NotificationQtimer_Tick " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Release, true);
            }
        }
        /// <summary>
        /// Closing the handle releases the exclusive lock, letting this or another process take the
        /// next balloon.
        /// </summary>
        public void ResetNotificationQ()
        {
            try
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Pushnotification ResetNotificationQ " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Release, true);
            }

        }
        /// <summary>
        /// Closes the current tray balloon, if the notify icon exists, and drops the popup
        /// reference so the next feed opens a new one.
        /// </summary>
        public void closenotificatioPopup()
        {
            try
            {
                if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon != null)
                {
                    MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.CloseBalloon();
                }
                Notificationpopup = null;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Pushnotification closenotificatioPopup " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Release, true);
            }
        }
        /// <summary>
        /// After a balloon closes, the popup reference is dropped, the queue file is released and
        /// any queued balloon is shown. Releasing must come first, because SetNextNotifyIcon
        /// reopens the same file.
        /// </summary>
        void popup_Closed(object sender, EventArgs e)
        {
            try
            {
                Notificationpopup = null;
                ResetNotificationQ();
                SetNextNotifyIcon();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Pushnotification popup_Closed " + ex.ToString() + "::" + ex.StackTrace, LoggingLevel.Release, true);
            }
        }

        #region Notification Event`

        /// <summary>
        /// Clicking a feed entry is forwarded to the notification control with the clicked
        /// UcNotificationFeedControl.
        /// </summary>
        void uc1_CustomNotificationClicked(object sender, EventArgs e)
        {
            Helper.WriteToLogFile(string.Format("notificationControlClicked 1 -"), LoggingLevel.Diagnostic);
            mobjMainFrameControl.NotificationControl.notificationControlClicked(sender as UcNotificationFeedControl);
        }
        void uc1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            mobjMainFrameControl.NotificationControl.notificationControl_MouseEnter(sender, e);
        }
        #endregion

        /// <summary>
        /// Starts one asynchronous receive of up to m_byBuff.Length bytes; OnRecievedData completes
        /// it and calls back here for the next one. Because the buffer is shared, only one receive
        /// may be outstanding at a time.
        /// </summary>
        public void SetupRecieveCallback(Socket sock)
        {
            try
            {
                Helper.WriteToLogFile("SetupRecieveCallback---1:", LoggingLevel.Diagnostic);
                AsyncCallback receivedData = new AsyncCallback(OnRecievedData);
                sock.BeginReceive(m_byBuff, 0, m_byBuff.Length, SocketFlags.None, receivedData, sock);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("SetupRecieveCallback---Exceptio:" + e.Message, LoggingLevel.Release, true);
            }
        }

       
        /// <summary>
        /// A null session id means the current global one, and an empty one skips the send. An
        /// unsubscribe is sent only when sendRequest is true and the engine is connected. The
        /// engine and heartbeat are stopped in every case.
        /// </summary>
        public void sendDisconnectRequest(bool sendRequest,string strSessionID=null)
        {
            try
            {
                if (strSessionID==null)
                    strSessionID = SeldaTra.Constants.SESSION_ID;
                if (strSessionID != string.Empty)
                {
                    if (sendRequest == true && MySocketEngine.ConnectionStatus == SocketConnectionState.Connected)
                    {
                        Helper.WriteToLogFile("sendDisconnectRequest Function Call with "+sendRequest+"::"+MySocketEngine.ConnectionStatus, LoggingLevel.Release);

                        // Placeholders: {0} the sender user id, {1} the platform value passed
                        // below, {2} the session id as jid, {3} the user name passed through
                        // SetSpecialCharactersFromString.
                        string sendData = "<iq type=\"set\" from=\"{0}\" to=\"-1\"><pubsub xmlns=\"http://jabber.org/protocol/pubsub\"><unsubscribe platform=\"{1}\" jid=\"{2}\" closeConnectionOnLastSession=\"true\" userName=\"{3}\"/></pubsub></iq>";
                        sendData = string.Format(sendData, userID, "13", strSessionID, SeldaTra.Helper.SetSpecialCharactersFromString(MainFrameControl.CurrentSite.UserName));

                        MySocketEngine.Send(sendData);
                    }

                }

                StopEngine();
                Helper.WriteToLogFile("Calling closeHeartBeatJob---2", LoggingLevel.Release);
                // closeHeartBeatJob calls StopEngine(true) again; on an already disconnected
                // engine that second call only stops the chat engine and removes the handlers
                // again.
                closeHeartBeatJob();
                Helper.WriteToLogFile("sendDisconnectRequest Function Call Successfully", LoggingLevel.Diagnostic);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("sendDisconnectRequest==" + ex.Message, LoggingLevel.Release, true);
            }
        }

        /// <summary>
        /// Replaces the heartbeat timer with a new one that fires every pTimeInSeconds seconds; the
        /// subscribe result passes 25, which gives an interval of 25000 ms. The old timer's handler
        /// is removed before it is dropped so it cannot fire into this channel again.
        /// </summary>
        public void setHeartbeatTimer(int pTimeInSeconds)
        {
            Helper.WriteToLogFile("setHeartbeatTimer---30 sec: ", LoggingLevel.Diagnostic);
            if (mobjTimer != null)
            {
                Helper.WriteToLogFile("Inside setHeartbeatTimer---Stoping mobjTimer ", LoggingLevel.Diagnostic);
                mobjTimer.Elapsed -= new ElapsedEventHandler(mobjTimer_Elapsed);
                mobjTimer.Stop();
                mobjTimer.Enabled = false;
            }
            mobjTimer = null;
            mobjTimer = new System.Timers.Timer();
            mobjTimer.Elapsed -= new ElapsedEventHandler(mobjTimer_Elapsed);
            mobjTimer.Elapsed += new System.Timers.ElapsedEventHandler(mobjTimer_Elapsed);

            mobjTimer.Interval = 1000 * pTimeInSeconds;
            mobjTimer.Start();
            mobjTimer.Enabled = true;
        }

        /// <summary>
        /// Stops the timer while scheduling, starts the worker unless the previous heartbeat is
        /// still running (that tick is then skipped), and restarts the timer. If closeHeartBeatJob
        /// has just set mobjTimer to null, the resulting exception is caught and logged.
        /// </summary>
        void mobjTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                mobjTimer.Stop();
                if (sendHeartBeatJob.IsBusy == false)
                {
                    sendHeartBeatJob.RunWorkerAsync();
                }
                mobjTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mobjTimer_Elapsed COOKIE----Ex_:: " + ex.Message, LoggingLevel.Diagnostic);
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread and does nothing while the main frame reports no
        /// network. When logged in, it sends one heartbeat; a failed send is followed by a
        /// connectivity probe. When not logged in, it dismantles this channel and clears
        /// MainFrame.pushChannel.
        /// </summary>
        private void sendHeartBeatJob_DoWork(object sender, DoWorkEventArgs e)
        {
            Action ShowNoNetwork = null;
            if (MainFrameControl.isNetworkAvailable)
            {
                if (Constants.loggedInState == 1)
                {
                    try
                    {
                        Helper.WriteToLogFile("sendHeartBeatJob_DoWork----", LoggingLevel.Diagnostic);
                        // Placeholders: {0} the sender user id, {1} the session id as jid.
                        // SocketEngine_SocketRecieveEvent recognises the reply by its "<heartbeat"
                        // prefix.
                        string requestString = "<heartbeat-message userId=\"{0}\" type=\"request\" jid=\"{1}\" platform=\"13\"/>";
                        requestString = string.Format(requestString, userID, SeldaTra.Constants.SESSION_ID);
                        if (MySocketEngine.Send(requestString) == false)
                        {
                            Helper.WriteToLogFile("*************************sendHeartBeatJob_DoWork----Fail---Checking Network", LoggingLevel.Diagnostic);
                            // A failed send with the site unreachable means the network is down:
                            // the heartbeat is stopped and the no-network grid shown on the UI
                            // thread. If the site is reachable, only the socket is bad, so the
                            // client is restarted.
                            if (Helper.CheckConnection(MainFrameControl.CurrentSite.URL) == false)
                            {
                                Helper.WriteToLogFile("*************************sendHeartBeatJob_DoWork----Fail---Network Not Available", LoggingLevel.Diagnostic);
                                MainFrameControl.Dispatcher.BeginInvoke(ShowNoNetwork = () =>
                                {

                                    Helper.WriteToLogFile("Calling closeHeartBeatJob---4", LoggingLevel.Release);
                                    closeHeartBeatJob();
                                    MainFrameControl.isNetworkAvailable = false;
                                    Helper.WriteToLogFile("*************************sendHeartBeatJob_DoWork----Fail---Network Not Available::closeHeartBeatJob---3---ShowNetworkUnavailableGrid", LoggingLevel.Release);
                                    MainFrameControl.showNetworkUnavailableGrid(false);

                                });
                            }
                            else
                            {
                                Helper.WriteToLogFile("*************************sendHeartBeatJob_DoWork----Fail::Network Available calling startclient", LoggingLevel.Diagnostic);
                                closeHeartBeatJobAndStartClient();
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("sendHeartBeatJob_DoWork----Exception::closeHeartBeatJob---1" + ex.Message, LoggingLevel.Release, true);
                        // Any exception while sending is treated like a broken socket and restarts
                        // the client from this worker thread.
                        closeHeartBeatJobAndStartClient();
                    }
                }
                else
                {
                    Helper.WriteToLogFile("sendHeartBeatJob_DoWork----Exception::closeHeartBeatJob---5", LoggingLevel.Diagnostic);
                    closeHeartBeatJob();
                    if (sendHeartBeatJob != null)
                    {
                        sendHeartBeatJob.DoWork -= new DoWorkEventHandler(sendHeartBeatJob_DoWork);
                        sendHeartBeatJob = null;
                    }

                    // Logged out: this channel unsubscribes everything and removes itself from the
                    // main frame, so a later login must build a new channel.
                    if (MainFrameControl.pushChannel != null)
                    {
                        MainFrameControl.pushChannel.unSubscribeAllEvents();
                    }
                    MainFrameControl.pushChannel = null;
                }
            }
        }

        /// <summary>
        /// Restarts the connection: stop the engine and heartbeat, then StartClient. StartClient
        /// runs StartEngine's two connection attempts, each with a 1.5-second wait, on the calling
        /// thread.
        /// </summary>
        public void closeHeartBeatJobAndStartClient()
        {
            StopEngine();
            Helper.WriteToLogFile("Calling closeHeartBeatJob---6", LoggingLevel.Release);
            closeHeartBeatJob();
            StartClient();
        }

        /// <summary>
        /// Requests cancellation of a running heartbeat worker, stops and drops the heartbeat timer
        /// with its handler removed, and stops the engine. CancelAsync only sets the worker's
        /// CancellationPending flag.
        /// </summary>
        public void closeHeartBeatJob()
        {
            if (sendHeartBeatJob != null)
            {
                if (sendHeartBeatJob.IsBusy)
                {
                    Helper.WriteToLogFile("closeHeartBeatJob CancelAsync::", LoggingLevel.Diagnostic);
                    sendHeartBeatJob.CancelAsync();
                }
            }
            if (mobjTimer != null)
            {
                Helper.WriteToLogFile("closeHeartBeatJob StopTimer::", LoggingLevel.Diagnostic);
                mobjTimer.Enabled = false;
                mobjTimer.Stop();
                mobjTimer.Elapsed -= new ElapsedEventHandler(mobjTimer_Elapsed);
            }
            mobjTimer = null;
            StopEngine(true);
        }

        /// <summary>
        /// Posts the presence message to the UI thread and sends it only while the network is
        /// marked available. Success records the new presence in Constants.AppPresence; either way
        /// InProcessPresence is cleared. The catch covers only the BeginInvoke call, not the send.
        /// </summary>
        public void SetPresenceStatus(string UserID,string SessionID,string UserName, string intPresence, string stringPresence, string customStatusText=null)
        {
            Action PushPresenceStatus = null;
            try
            {
            MainFrameControl.Dispatcher.BeginInvoke(PushPresenceStatus = () =>
            {
                if (MainFrameControl.isNetworkAvailable)
                {
                    Helper.WriteToLogFile("SetPresenceStatus COOKIE----:: " + UserID + "::" + UserName + "::" + stringPresence + "::" + customStatusText, LoggingLevel.Diagnostic);
                    String strPresenceMessage = string.Empty;
                    if (string.IsNullOrEmpty(customStatusText) == false)
                    {
                        // The custom status is URI-unescaped and then XML-escaped. Example:
                        // "Out%20%26%20about" becomes "Out & about" and then "Out &amp; about".
                        // The from attribute uses this channel's userID field; the UserID
                        // parameter is only logged.
                        strPresenceMessage = "<presence from=\"{0}\" to=\"\" xml:lang=\"en\"> <mstag jid=\"{1}\" userName=\"{2}\"/><show>{3}</show><status>{4}</status><custom-status>{5}</custom-status></presence>";
                        strPresenceMessage = string.Format(strPresenceMessage, userID, SessionID, SeldaTra.Helper.SetSpecialCharactersFromString(UserName), intPresence, stringPresence, SecurityElement.Escape(Uri.UnescapeDataString(customStatusText)));
                    }
                    else
                    {
                        strPresenceMessage = "<presence from=\"{0}\" to=\"\" xml:lang=\"en\"> <mstag jid=\"{1}\" userName=\"{2}\"/><show>{3}</show><status>{4}</status><custom-status></custom-status></presence>";
                        strPresenceMessage = string.Format(strPresenceMessage, userID, SessionID, SeldaTra.Helper.SetSpecialCharactersFromString(UserName), intPresence, stringPresence);
                    }
                    if (MySocketEngine.Send(strPresenceMessage))
                    {
                        Constants.AppPresence = stringPresence;
                        Constants.InProcessPresence = false;

                    }
                    else
                    {
                        Constants.InProcessPresence = false;
                        Helper.WriteToLogFile("SetPresenceStatus:: is In Process", LoggingLevel.Diagnostic);
                    }
                }
            });
            }
            catch (Exception)
            {
                Constants.InProcessPresence = false;
            }
        }


        /// <summary>
        /// Called on each heartbeat reply. If the selected tab (inbox, colleagues or notifications)
        /// is showing its error or empty panel while the network is up, that tab is reloaded. Other
        /// tabs are left alone.
        /// </summary>
        void CheckErroOnTab()
        {
            try
            {
                Helper.WriteToLogFile("Inside CheckErroOnTab:: = " + MainFrameControl.selectedTab, LoggingLevel.Diagnostic);

                switch (MainFrameControl.selectedTab)
                {
                    case ((int)SeldaTra.RequestType.Request_Message):
                        if (MainFrameControl.isNetworkAvailable == true && MainFrameControl.InboxControl != null)
                        {

                            if (MainFrameControl.InboxControl.GridError.Visibility == Visibility.Visible)
                            {
                                // The inbox helper's pending-request flag is cleared so the silent
                                // refresh is not skipped as a duplicate.
                                MainFrameControl.InboxControl.inboxHelper._isSendRequest=false;
                                MainFrameControl.SilentRefreshChatInbox();
                                Helper.WriteToLogFile("Inside CheckErroOnTab Inbox = " , LoggingLevel.Diagnostic);
                            }
                        }
                        break;

                    case ((int)SeldaTra.RequestType.Request_ChatColleagues):
                        if (MainFrameControl.isNetworkAvailable == true &&  MainFrameControl.chatColleaguesListControl != null)
                        {
                            if (MainFrameControl.emptyColleaguesPanel.Visibility == Visibility.Visible)
                            {
                                Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---2", LoggingLevel.Release);
                                MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);
                                Helper.WriteToLogFile("Inside CheckErroOnTab Chat = " , LoggingLevel.Diagnostic);
                            }
                        }
                        break;

                    case ((int)SeldaTra.RequestType.Request_Notification):
                        if (MainFrameControl.isNetworkAvailable == true && MainFrameControl.NotificationControl != null)
                        {
                            if (MainFrameControl.emptyNotificationPanel.Visibility == Visibility.Visible)
                            {
                                MainFrameControl.NotificationControl.ShowMangoNotificationFeedTab(string.Empty, 0, MainFrameControl.NotificationControl.lastFeed_updated_at);
                                Helper.WriteToLogFile("Inside CheckErroOnTab Update = " , LoggingLevel.Diagnostic);
                            }
                        }
                        break;

                    default:
                        break;

                }

            }
            catch (Exception excp)
            {
                Helper.WriteToLogFile("OnAddMessage CheckErroOnTab : " + excp.ToString() + "::" + excp.StackTrace, LoggingLevel.Release, true);
            }
        }

        /// <summary>
        /// Sends a read acknowledgement built by PulseRequestEncoder. With a message, it
        /// acknowledges that message unless the logged-in user sent it. Without one, it
        /// acknowledges the conversation with message id "0" unless the partner is the logged-in
        /// user. If the engine is missing, the client is restarted instead.
        /// </summary>
        public void SendReadableChat(MessageData pMessageObj, string conversationId, string conversationUserid,string type)
        {
            Action SendChatMessage = null;
            try
            {
                MainFrameControl.Dispatcher.BeginInvoke(SendChatMessage = () =>
                    {
                        try
                        {
                        if (MySocketEngine != null)
                        {
                            string sendData = string.Empty;
                            if (pMessageObj != null)
                            {

                                if (pMessageObj.from != SeldaTra.Constants.LOGGED_IN_USER_ID)
                                {
                                   
                                    sendData = PulseRequestEncoder.CreateACKRequest(pMessageObj.from, pMessageObj.id, pMessageObj.to, pMessageObj.guid, pMessageObj.msgID, SeldaTra.Constants.SESSION_ID, string.Empty, false);

                                }
                            }
                            else
                            {
                                if (conversationUserid != SeldaTra.Constants.LOGGED_IN_USER_ID)
                                    sendData = PulseRequestEncoder.CreateACKRequest(conversationUserid, string.Empty, conversationId, string.Empty, "0", SeldaTra.Constants.SESSION_ID, string.Empty, false);

                            }

                            // For a skipped own message, sendData is still empty here and that
                            // empty string is what gets passed to Send.
                            MySocketEngine.Send(sendData);

                        }
                        else
                        {
                            Helper.WriteToLogFile("inside SendReadableChat MySocketEngine is Null Calling StartClient", LoggingLevel.Diagnostic);

                            closeHeartBeatJobAndStartClient();
                        }
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("SendReadableChat: Ex_1::" + ex.Message, LoggingLevel.Release);
                        }
    });
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendReadableChat: Ex_" + ex.Message, LoggingLevel.Release);
            }
        }
    }
}
