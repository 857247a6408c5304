/*
 * Connects the main window to a socket channel and a local sync service, and turns that channel's
 * events into changes in the window. Incoming text messages are matched by prefix on the window's
 * dispatcher. They update connection flags, open screens, queue uploads or save settings, and most
 * other messages are passed on to the push channel. Connect, disconnect and retry events drive a
 * retry countdown and the offline grid, through counters stored on the main frame. A timer sends a
 * heartbeat and pings the sync service, and starts sync when it is configured but not running.
 * Every method reads and writes state that lives on the shared main frame and on static classes.
 */
using System;
using System.Linq;
using System.Timers;
using System.Data;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Forms;
using SeldaTra;
using System.Windows.Interop;
using System.Dynamic;
using System.Windows;
using System.Windows.Threading;
using System.Web;
using FenroDor.Engine;
using System.Runtime.Remoting;

namespace DorteVan
{
    /// <summary>
    /// Has no state of its own apart from the main frame reference. Every handler reads and writes
    /// that frame's fields and controls, or static values, so calls from different threads share
    /// that state.
    /// </summary>
    public class MainFrame_Push_Socket
    {

        /// <summary>
        /// Set once by the constructor. Every public handler checks it for null first and does
        /// nothing when it is missing.
        /// </summary>
        MainFrame mainFrame;


        public MainFrame_Push_Socket(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
        }


        /// <summary>
        /// Runs after the socket reports connected, for example from the retry tick. It does
        /// anything only when the user is logged in. It marks the socket as available, then either
        /// sets a status text prompting the user to configure sync, or resumes or marks as paused a
        /// sync that is already configured. Exceptions are logged and swallowed.
        /// </summary>
        internal void AfterSocketConnect()
        {
            try
            {
                if (mainFrame != null && Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
                {
                    mainFrame.isSocketAvailable = true;
                    // When sync is not configured, only the status string changes. No sync is
                    // started and the notification icon is not changed.
                    if (!MainFrame.isFenroDorSyncConfigured)
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = (Constants.loggedInState == Constants.LoginStatus.LOGGED_IN) ?
                            "Configure Sync to start syncing" : "Not Syncing. Please login to start syncing.";
                    }
                    else if (Constants.loggedInState == Constants.LoginStatus.LOGGED_OUT)
                    {
                        Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Not Syncing. Please login to start syncing.";
                    }
                    else
                    {
                        Helper.WriteToLogFile("Inside AfterSocketConnect", LoggingLevel.Level_1);
                        // Resuming needs three things: a loaded user config, a pause flag of
                        // false, and the check at the next step that the sync process is already
                        // running. If the process is not running nothing happens here, and the
                        // broadcast timer handler starts sync on a later tick.
                        if (DocUserConfig.document != null && DocUserConfig.document.pause == false && MainFrame.isFenroDorSyncConfigured)
                        {
                            if (Helper.IsFenroDorSyncRunning())
                            {
                                mainFrame.SetNotificationIcon("Sync Resuming");

                                // The label shows whatever status string is current at this point.
                                // It is not set to a fixed text here.
                                mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS;
                                mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);

                                mainFrame.fileSyncControl.Start_Sync();
                            }
                        }
                        else if (DocUserConfig.document != null && DocUserConfig.document.pause == true && MainFrame.isFenroDorSyncConfigured)
                        {
                            mainFrame.SetNotificationIcon("Sync Paused");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs AfterSocketConnect= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Replaces the push channel on the main frame with a new one built from the given URLs,
        /// user details and session. Any old channel has its event subscriptions removed before the
        /// reference is dropped, so its handlers stop reaching the frame.
        /// </summary>
        internal void InitializeSocketConnection(string strpush_url, string strUserID, string strUserName, string strUserImgSourceFile, string strSessionID, string secondaryPushUrl)
        {
            try
            {
                if (mainFrame != null)
                {
                    Helper.WriteToLogFile("inside MainFrame InitializeSocketConnection Calling StartClient", LoggingLevel.Level_3);
                    if (mainFrame.pushChannel != null)
                    {
                        // Unsubscribing first means the discarded channel cannot keep raising
                        // events into the frame after the new channel takes over.
                        mainFrame.pushChannel.unSubscribeAllEvents();
                    }
                    mainFrame.pushChannel = null;
                    mainFrame.pushChannel = new PushNotificationChannel(mainFrame, strpush_url, strUserID, strUserName, strUserImgSourceFile, strSessionID, secondaryPushUrl);
                    // The invalid-session subscription is made before StartClient, so the handler
                    // is in place by the time the client starts.
                    mainFrame.pushChannel.subscribeForInvalidSessionEvents();
                    mainFrame.pushChannel.StartClient();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs InitializeSocketConnection Ex_= " + ex.Message, LoggingLevel.Level_1);
            }
        }

        /// <summary>
        /// Handles a connect from the local sync service. The connected flag is set at once, and
        /// the sync menu items are enabled on the dispatcher. Any sync events queued while the
        /// socket was down are then sent by a single background thread.
        /// </summary>
        internal void FenroDorSocketConnected()
        {
            try
            {
                if (mainFrame != null)
                {
                    Constants.FenroDorSync_Socket_Connected = true;

                    if (mainFrame.mainApplicationWindowObject != null)
                    {
                        // Menu changes are posted to the dispatcher because this handler may run
                        // on a non-UI thread. They are skipped when there is no main application
                        // window.
                        mainFrame.Dispatcher.BeginInvoke((Action)delegate
                        {
                            mainFrame.setForceSyncMenuStatus(true);
                            mainFrame.setPauseResumeSyncMenuStatus(true);
                        });
                    }

                    // The SocketConnectedThreadRunning flag keeps a second connect event from
                    // starting a second drain thread while one is still working through the queue.
                    if (Constants.FenroDorSync_Events.Count > 0 && !mainFrame.SocketConnectedThreadRunning)
                    {
                        mainFrame.SocketConnectedThreadRunning = true;
                        Thread FenroDorSocketEventsThread = new Thread(delegate()
                        {
                            string syncMessage = string.Empty;
                            // The Count check is made outside the lock, and only the dequeue runs
                            // inside it, so other code can enqueue while a send or sleep is in
                            // progress. New items added during draining are sent by the same loop.
                            while (Constants.FenroDorSync_Events.Count > 0)
                            {
                                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire FenroDorSocketConnected FenroDorSync_Events", LoggingLevel.Level_3);
                                lock (Constants.FenroDorSync_Events)
                                {
                                    try
                                    {
                                        Helper.WriteToLogFileForLock("Lock  FenroDorSocketConnected FenroDorSync_Events", LoggingLevel.Level_3);
                                        // The dequeued value is kept in a variable declared
                                        // outside the loop, so that it can be used in the send
                                        // below after the lock is released.
                                        syncMessage = Constants.FenroDorSync_Events.Dequeue();
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("FenroDorSocketConnected ex=Lock" + ex.Message, LoggingLevel.Level_1, null, true);
                                    }
                                    finally
                                    {
                                        Helper.WriteToLogFileForLock("Released Lock FenroDorSocketConnected FenroDorSync_Events", LoggingLevel.Level_3);
                                    }
                                }

                                try
                                {
                                    // A failed send stops the loop after logging. The unsent
                                    // messages stay in the queue for the next connect event.
                                    SocketEngine.Send(syncMessage);
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("FenroDorSocketConnected ex=Send" + ex.Message, LoggingLevel.Level_1, null, true);
                                    break;
                                }

                                // Sends are spaced one second apart. For example, three queued
                                // events take about three seconds to drain, plus the send time.
                                Thread.Sleep(1000);
                            }
                            // The flag is cleared when the loop ends. If Send throws, the loop
                            // stops and later connect events can start a new drain thread.
                            mainFrame.SocketConnectedThreadRunning = false;
                        });
                        // The drain thread uses a single-threaded apartment. It is a foreground
                        // thread, because IsBackground is not set.
                        FenroDorSocketEventsThread.SetApartmentState(ApartmentState.STA);
                        FenroDorSocketEventsThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs FenroDorSocketConnected= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Handles a disconnect from the local sync service. Clearing the connected flag and
        /// disabling the force-sync and pause/resume menu items all happen inside one dispatcher
        /// call. So the flag stays true until the dispatcher runs that delegate.
        /// </summary>
        internal void FenroDorSocketDisconnected()
        {
            try
            {
                if (mainFrame != null)
                {
                    mainFrame.Dispatcher.BeginInvoke((Action)delegate
                    {
                        Constants.FenroDorSync_Socket_Connected = false;
                        if (mainFrame.mainApplicationWindowObject != null)
                        {
                            mainFrame.setForceSyncMenuStatus(false);
                            mainFrame.setPauseResumeSyncMenuStatus(false);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs FenroDorSocketDisconnected= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Called when the session is reported invalid. It rebuilds the JSON connector for the
        /// current site and re-authenticates, then updates the network-unavailable grid from the
        /// result.
        /// </summary>
        internal void ReStartePushNotificationChannel()
        {
            try
            {
                if (mainFrame != null)
                {
                    // Once the login retry counter reaches 4 this method returns without doing
                    // anything. So for values 0 to 3 a restart is tried, and from 4 up it is
                    // skipped.
                    if (FenroDorJsonConnector.loginRequestRetryCounter >= 4)
                    {
                        Helper.WriteToLogFile("Inside ReStartePushNotificationChannel() loginRequestRetryCounter > 4----", LoggingLevel.Level_3);
                        return;
                    }

                    // A re-authentication already in progress also blocks a restart, so that two
                    // re-authentications do not overlap.
                    if (Constants.isInReauthenticationProcess)
                    {
                        Helper.WriteToLogFile("Inside ReStartePushNotificationChannel() isInReauthenticationProcess true----", LoggingLevel.Level_3);
                        return;
                    }

                    Helper.WriteToLogFile("ReStartePushNotificationChannel---1: call after invalid  session_id", LoggingLevel.Level_3);
                    
                    if (mainFrame.pushChannel != null)
                    {
                        Helper.WriteToLogFile("calling sendDisconnectRequest() from ReStartePushNotificationChannel", LoggingLevel.Level_3);
                        // The existing channel is asked to disconnect before the connector is
                        // replaced.
                        mainFrame.pushChannel.sendDisconnectRequest(false, null);
                    }
                    
                    // A fresh connector replaces the frame's current one. ReAuthenticate is called
                    // on that new instance with a null first argument and true.
                    mainFrame.mobjConnector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                    Helper.WriteToLogFile("Calling ReAuthenticate()----3", LoggingLevel.Level_3);
                    mainFrame.mobjConnector.ReAuthenticate(null, true);

                    mainFrame.checkJSONResponseAndSetNetworkUnavailableGrid();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs ReStartePushNotificationChannel= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Starts the network-unavailability timer on the dispatcher, but only when the retry
        /// animation timer exists and is stopped. This keeps a countdown that is already running
        /// from being restarted.
        /// </summary>
        internal void RetryConnectingTimer()
        {
            try
            {
                if (mainFrame != null)
                {
                    if (mainFrame != null)
                    {
                        if (mainFrame.showChatRetryTimeAnimationTimer != null && mainFrame.showChatRetryTimeAnimationTimer.IsEnabled == false)
                        {
                            mainFrame.Dispatcher.BeginInvoke(new MainFrame.UpdaterDelegateNew(delegate
                            {

                                mainFrame.startNetworkUnavailabilityTimer();

                            }));

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs RetryConnectingTimer= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Puts the UI into offline mode: the network-unavailable grid, the disabled send button,
        /// the offline logo and the unavailability timer. It then disconnects the push channel and
        /// records the network state. It does nothing unless a push channel exists and the user is
        /// logged in.
        /// </summary>
        internal void ShowNetworkUnavailableGrid(bool isNetworkAvilable)
        {
            try
            {
                if (mainFrame != null && mainFrame.pushChannel != null && Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
                {
                    Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from ShowNetworkUnavailableGrid", LoggingLevel.Level_1);
                    mainFrame.setGridNetworkUnavailableVisibilityBasedOnRetryTimer();
                    if (mainFrame.tabchatscreen != null)
                    {
                        mainFrame.setbtnSendMessageState(false);
                    }

                    Helper.WriteToLogFile("setting setOfflineLogo---ShowNetworkUnavailableGrid(): ", LoggingLevel.Level_1);
                    mainFrame.setOfflineLogo();
                    mainFrame.startNetworkUnavailabilityTimer();

                    // The disconnect request is skipped while the socket engine is in the
                    // Connecting state, so an attempt that is still in progress is not torn down.
                    if (MainFrame.MySocketEngine.ConnectionStatus != SocketConnectionState.Connecting)
                    {
                        Helper.WriteToLogFile("calling sendDisconnectRequest() from showNetworkUnavailableGrid", LoggingLevel.Level_3);
                        mainFrame.pushChannel.sendDisconnectRequest(true, null);
                    }

                    // The passed availability value is applied after the disconnect, both to the
                    // frame's flag and to the sync icons.
                    mainFrame.SetNetworkavailbality(isNetworkAvilable);
                    mainFrame.RefreshFenroDorSyncIcons(isNetworkAvilable);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs ShowNetworkUnavailableGrid= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Heartbeat to the local sync service. The timer is stopped while this runs and restarted
        /// at the end, so ticks do not overlap. If an exception is thrown, the catch logs it and
        /// the timer is still restarted.
        /// </summary>
        internal void mBroadcastTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped before anything else, so a slow send or dispatch cannot overlap
            // with the next Elapsed event. It is restarted in the finally block.
            try
            {
                if (mainFrame != null)
                {
                    MainFrame.mBroadcastTimer.Stop();

                    // This heartbeat is sent on every tick, whether or not sync is configured or
                    // the user is logged in.
                    SocketEngine.Send("MFW is Alive");

                    #region Start Sync

                    // When sync is configured and the user is logged in but the sync process is
                    // not running, StartSync is posted to the dispatcher. The else-if branch below
                    // then does not run on this tick.
                    if (MainFrame.isFenroDorSyncConfigured && !Helper.IsFenroDorSyncRunning() && Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
                    {
                        mainFrame.Dispatcher.BeginInvoke((Action)delegate
                        {

                            Helper.WriteToLogFile("mBroadcastTimer_Elapsed StartSync", LoggingLevel.Level_1);
                            mainFrame.StartSync();
                        });
                      
                    }
                    //added for notifiy the service for session cookie 
                    else if (MainFrame.isFenroDorSyncConfigured && Helper.IsFenroDorSyncRunning() && Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
                    {
                        // On the first tick after previousCookie is empty, it takes the current
                        // session ID without sending anything. So only a later change of session
                        // ID sends a reset.
                        if (mainFrame.previousCookie == string.Empty)
                        {
                            mainFrame.previousCookie = mainFrame.CurrentSite.SessionID;                         
                        }


                        // Example: previousCookie is "A" and the site session is now "B". The
                        // service receives "mfwtosync=ResetFelixId/B", and previousCookie becomes
                        // "B", so the message is not sent again until the session changes once
                        // more.
                        if (mainFrame.previousCookie != mainFrame.CurrentSite.SessionID)
                        {
                            SocketEngine.Send("mfwtosync=ResetFelixId" + "/" + mainFrame.CurrentSite.SessionID);
                            mainFrame.previousCookie = mainFrame.CurrentSite.SessionID;                            
                        }
                    }
                    // The ping is sent whenever sync is configured, including right after
                    // StartSync was posted in the branch above.
                    if (MainFrame.isFenroDorSyncConfigured)
                    {
                        SocketEngine.Send("mfwtosync=ping");
                    }

                    #endregion

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs mBroadcastTimer_Elapsed= " + ex.Message, LoggingLevel.Level_3);
            }
            finally
            {
                // The restart depends only on the frame reference. So the timer keeps running even
                // after an exception was logged in the catch.
                if (mainFrame != null)
                {
                    MainFrame.mBroadcastTimer.Start();
                }
            }
        }

        /// <summary>
        /// Ticks of the retry countdown that is shown in the main window and in the chat tab. When
        /// the socket is connected the countdown ends and AfterSocketConnect runs. Otherwise each
        /// tick counts down NetworkRetryTimer by one, and when it reaches zero a reconnect is made
        /// through Hyperlink_Click. After three reconnects in a row the countdown stops and the
        /// retry link is left enabled.
        /// </summary>
        internal void showChatRetryTimeAnimationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (mainFrame != null)
                {

                    if (MainFrame.MySocketEngine.ConnectionStatus == SocketConnectionState.Connected)
                    {
                        // Resetting the tick counter here means the retry-link counter starts from
                        // zero the next time the countdown runs.
                        mainFrame.fiveSecondCount = 0;
                        Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----6", LoggingLevel.Level_1);
                        mainFrame.showChatRetryTimeAnimationTimer.Stop();
                        AfterSocketConnect();
                        Helper.WriteToLogFile("-----Sockect Connected-----", LoggingLevel.Level_3);
                    }
                    else
                    {
                        // The offline grid is refreshed on every tick while the network flag is
                        // false, whatever the countdown value is.
                        if (!mainFrame.isNetworkAvailable)
                        {
                            Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from showChatRetryTimeAnimationTimer_Tick", LoggingLevel.Level_1);
                            mainFrame.setGridNetworkUnavailableVisibilityBasedOnRetryTimer();
                            if (mainFrame.tabchatscreen != null)
                            {
                                mainFrame.setbtnSendMessageState(false);
                            }

                        }
                        // This count runs on every tick that is not connected, before the branch
                        // on attempts. So the retry link can be enabled even in the middle of a
                        // countdown.
                        FiveSecondCountCheck();

                        // Once retryConnectionTimer has reached 3, further ticks only clear the
                        // countdown text and stop the timer. No new reconnect is made.
                        if (mainFrame.retryConnectionTimer >= 3)
                        {
                            CheckMoreThanThreeSeconds();
                        }
                        else
                        {
                            // Example: NetworkRetryTimer starts at 5. The next five ticks show 4,
                            // 3, 2, 1 and 0 seconds. The tick after that finds 0, shows
                            // "Connecting...", stops the timer and makes a reconnect attempt.
                            if (mainFrame.NetworkRetryTimer > 0)
                            {
                                CheckMoreThanThreeZero();
                            }
                            else if (mainFrame.NetworkRetryTimer <= 0)
                            {
                                mainFrame.txtRetryTimer.Text = "Connecting...";
                                if (mainFrame.tabchatscreen != null)
                                {
                                    mainFrame.tabchatscreen.txtRetryTimer.Text = "Connecting...";
                                }
                                Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----7", LoggingLevel.Level_1);
                                // The timer is stopped before Hyperlink_Click, so the attempt does
                                // not run alongside further countdown ticks. What restarts the
                                // countdown is left to that attempt.
                                mainFrame.showChatRetryTimeAnimationTimer.Stop();

                                if (Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
                                {
                                    Helper.WriteToLogFile("Calling  Hyperlink_Click() from showChatRetryTimeAnimationTimer_Tick", LoggingLevel.Level_3);
                                    // The attempt counter is raised before the reconnect call. The
                                    // third attempt therefore makes the check below true straight
                                    // away.
                                    mainFrame.retryConnectionTimer++;
                                    mainFrame.Hyperlink_Click(null, null);

                                    // Checked right after the third attempt starts, so the retry
                                    // link is enabled and the text is cleared without waiting for
                                    // another tick.
                                    if (mainFrame.retryConnectionTimer >= 3)
                                    {
                                        CheckTimerThreeSeconds();
                                    }
                                }                                
                            }
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs showChatRetryTimeAnimationTimer_Tick= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Used after the third reconnect attempt. It clears the countdown text in both places,
        /// stops the timer, and enables the retry links so the user can try again by hand.
        /// </summary>
        private void CheckTimerThreeSeconds()
        {
            Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from showChatRetryTimeAnimationTimer_Tick retryConnectionTimer >= 3*", LoggingLevel.Level_1);
            mainFrame.setGridNetworkUnavailableVisibilityBasedOnRetryTimer();
            mainFrame.txtRetryTimer.Text = string.Empty;
            if (mainFrame.tabchatscreen != null)
            {
                mainFrame.tabchatscreen.txtRetryTimer.Text = string.Empty;
            }
            Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----8", LoggingLevel.Level_1);
            mainFrame.showChatRetryTimeAnimationTimer.Stop();

            mainFrame.hlinkRetry.IsEnabled = true;
            if (mainFrame.tabchatscreen != null)
            {
                mainFrame.tabchatscreen.hlinkRetry.IsEnabled = true;
            }
        }

        /// <summary>
        /// One countdown step. It lowers NetworkRetryTimer by one and shows the new value in both
        /// retry labels. It also sets the tray icon to normal and shows a "Connecting..." sync
        /// status with the syncing image.
        /// </summary>
        private void CheckMoreThanThreeZero()
        {
            // The value is lowered before it is formatted. A tick that starts at 1 therefore shows
            // "We are re-trying in 0 seconds...".
            mainFrame.NetworkRetryTimer = mainFrame.NetworkRetryTimer - 1;
            mainFrame.txtRetryTimer.Text = string.Format("We are re-trying in {0} seconds...", mainFrame.NetworkRetryTimer);
            if (mainFrame.tabchatscreen != null)
            {
                mainFrame.tabchatscreen.txtRetryTimer.Text = string.Format("We are re-trying in {0} seconds...", mainFrame.NetworkRetryTimer);
            }

            mainFrame.SetNotificationIcon("Normal");
            Constants.FENRODORSYNC_CURRENT_SYNCING_STATUS = "Connecting...";

            mainFrame.FileSyncStatusActivity.lblSyncStatus.Text = "Connecting...";
            mainFrame.FileSyncStatusActivity.imgSyncStatus.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/syncing.png", UriKind.Absolute);
        }

        /// <summary>
        /// Used when a tick arrives and three or more attempts are already counted. Unlike
        /// CheckTimerThreeSeconds, it leaves the retry links as they are.
        /// </summary>
        private void CheckMoreThanThreeSeconds()
        {
            Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from showChatRetryTimeAnimationTimer_Tick retryConnectionTimer >= 3", LoggingLevel.Level_1);
            mainFrame.setGridNetworkUnavailableVisibilityBasedOnRetryTimer();
            mainFrame.txtRetryTimer.Text = string.Empty;
            if (mainFrame.tabchatscreen != null)
            {
                mainFrame.tabchatscreen.txtRetryTimer.Text = string.Empty;
            }
            mainFrame.txtRetryTimer.Text = string.Empty;
            Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----9", LoggingLevel.Level_1);
            mainFrame.showChatRetryTimeAnimationTimer.Stop();
        }

        /// <summary>
        /// Enables the retry links on every sixth tick without a connection. The counter goes 1 to
        /// 5 with no effect, and at 6 it is above 5, so it resets to 0 and enables the links.
        /// </summary>
        private void FiveSecondCountCheck()
        {
            mainFrame.fiveSecondCount++;
            if (mainFrame.fiveSecondCount > 5)
            {
                mainFrame.fiveSecondCount = 0;
                mainFrame.hlinkRetry.IsEnabled = true;
                if (mainFrame.tabchatscreen != null)
                {
                    mainFrame.tabchatscreen.hlinkRetry.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Reacts to the socket engine's connect result. A message of "TRUE" (any letter case,
        /// through ToUpper) means the local socket connected. That resets the engine's connect
        /// counter and runs the invalid-session handler to refresh the session. Any other text
        /// tries to start the local service and connect again, or shows an error dialog if the
        /// service cannot be started.
        /// </summary>
        internal void SocketEngine_socketConnectedEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            try
            {
                if (mainFrame != null)
                {
                    // A null notification message would throw on ToUpper. The outer catch would
                    // log it.
                    if (updateInformation.notificationMessage.ToUpper() != "TRUE")
                    {
                        mainFrame.Dispatcher.BeginInvoke((Action)delegate
                        {
                            Helper.WriteToLogFile("SocketEngine_socketConnectedEvent Local Socket Not Connected restarting the service and calling InvalidSessionHandler_invalidSessionEvent", LoggingLevel.Level_1);
                            // The previousMessageOpen flag is set to true while the error dialog
                            // is shown. Any not-connected event that reaches this check during
                            // that time skips the whole recovery block.
                            if (!ConnectorHelper.previousMessageOpen)
                            {
                                try
                                {
                                    mainFrame.showNetworkUnavailableGrid(mainFrame.isNetworkAvailable);
                                    // The reconnect is made only if StartExeforServiceStart
                                    // reports success.
                                    bool startExe = mainFrame.StartExeforServiceStart();
                                    if (startExe)
                                    {
                                        // This wait runs inside the dispatcher delegate, so the UI
                                        // thread is blocked for five seconds before the engine
                                        // reconnects. It gives the service time to start.
                                        Thread.Sleep(5000);

                                        // The connect counter is reset before Connect, so this
                                        // attempt begins its own count from zero.
                                        SocketEngine.connectCountToService = 0;

                                        SocketEngine.Connect(Constants.PUSH_NOTIFICATION_URL);
                                        if (mainFrame.pushChannel != null)
                                        {
                                            Helper.WriteToLogFile("SocketEngine_socketConnectedEvent calling InvalidSessionHandler_invalidSessionEvent----1", LoggingLevel.Level_1);
                                            mainFrame.pushChannel.InvalidSessionHandler_invalidSessionEvent(null);
                                        }
                                    }
                                    else
                                    {
                                        ConnectorHelper.previousMessageOpen = true;
                                        ConnectorHelper.ShowMessage(Constants.STR_UNABLE_TO_ESTABLISH_SOCKET_CONNECTION_MSG,
                                                                                    "FenroDor for Windows", "OK",
                                                                                    "Error",
                                                                                    (Window)mainFrame.mainApplicationWindowObject, "", false, false);
                                        // The guard is cleared once ShowMessage returns, so a
                                        // later failure can show the dialog again.
                                        ConnectorHelper.previousMessageOpen = false;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Helper.WriteToLogFile("SocketEngine_socketConnectedEvent = Starting windows service" + ex.Message, LoggingLevel.Level_1, null, true);
                                }
                            }
                        });
                    }
                    else
                    {
                        // On success the session refresh runs only when a push channel exists and
                        // the user is logged in. In the same condition, the connect counter is
                        // reset only afterwards.
                        if (mainFrame.pushChannel != null && Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
                        {
                            Helper.WriteToLogFile("SocketEngine_socketConnectedEvent calling InvalidSessionHandler_invalidSessionEvent----2", LoggingLevel.Level_1);
                            mainFrame.pushChannel.InvalidSessionHandler_invalidSessionEvent(null);
                            SocketEngine.connectCountToService = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs SocketEngine_socketConnectedEvent= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Sends each message from the socket to the dispatcher and dispatches it by prefix.
        /// IndexOf(...) == 0 is used as a starts-with test. Connection, disconnection, screen,
        /// upload and sync-list messages are handled here and return early. The "Connecting...",
        /// "showNetworkUnavailableGrid" and "OfficePluginSettings" messages, and messages that
        /// match no prefix, go on to the push channel's OnAddMessage. Nothing is done when no push
        /// channel exists.
        /// </summary>
        internal void SocketEngine_socketRecieveEvent(object sender, SocketNotificationEventArgs updateInformation)
        {
            try
            {
                if (mainFrame != null)
                {
                    mainFrame.Dispatcher.BeginInvoke((Action)delegate
                    {
                        try
                        {
                            if (mainFrame.pushChannel != null)
                            {
                                // The untrimmed text is kept for logging and for OnAddMessage.
                                // Only the copy used for matching has its NUL characters removed.
                                string unTrimmedMessage = updateInformation.notificationMessage;
                                // NUL characters are removed from both ends before matching, so
                                // that padding from the socket buffer does not defeat the prefix
                                // test. Note that this writes back into the shared event args
                                // object.
                                updateInformation.notificationMessage = updateInformation.notificationMessage.Trim(new char[] { '\0' });
                                if (updateInformation.notificationMessage.IndexOf("WEB_SOCKET_CONNECTED") == 0 || (updateInformation.notificationMessage.IndexOf("BERKLEY_SOCKET_CONNECTED") == 0))
                                {
                                    SocketEngine_Socket_Berkley_Message(updateInformation, unTrimmedMessage);
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("CONNECTED") == 0)
                                {
                                    // A plain "CONNECTED" message sets the same flags as the typed
                                    // connected messages, but it does not record a port or change
                                    // the connection status text.
                                    SocketEngine.isConnected = true;
                                    SocketEngine.inConnectingState = false;
                                    mainFrame.isSocketAvailable = true;
                                    if (mainFrame.pushChannel != null)
                                    {
                                        mainFrame.pushChannel.countRestartService = 0;
                                    }
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("Connecting...") == 0)
                                {
                                    // A "Connecting..." message only resets the service restart
                                    // counter, and is then forwarded to the push channel.
                                    if (mainFrame.pushChannel != null)
                                    {
                                        mainFrame.pushChannel.countRestartService = 0;
                                    }
                                }
                                else if (updateInformation.notificationMessage.IndexOf("showNetworkUnavailableGrid") == 0)
                                {
                                    Helper.WriteToLogFile("setting setOfflineLogo---SocketEngine_socketRecieveEvent():showNetworkUnavailableGrid ", LoggingLevel.Level_1);                                    
                                    mainFrame.setOfflineLogo();
                                    Helper.WriteToLogFile("-------Received showNetworkUnavailableGrid on Socket calling showNetworkUnavailableGrid", LoggingLevel.Level_1);

                                    // Here the grid is shown for the frame's current network flag,
                                    // after the offline logo is set, and the message is then also
                                    // forwarded.
                                    mainFrame.showNetworkUnavailableGrid(mainFrame.isNetworkAvailable);
                                }
                                else if (updateInformation.notificationMessage.IndexOf("SOCKET_DISCONNECTED") == 0)
                                {
                                    SocketEngine_Socket_Disconnected_Message(updateInformation, unTrimmedMessage);
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("ShowSettingsScreen") == 0)
                                {
                                    mainFrame.CallSettingswindowfromOfficeplugin();
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("ShowAboutSettingsScreen") == 0)
                                {
                                    mainFrame.CallAboutScreenFromOfficePlugin();
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("ShowDocInfoScreen") == 0)
                                {
                                    SocketEngine_Show_Doc_Info_Message(updateInformation);
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("ShowDocShareScreen") == 0)
                                {
                                    SocketEngine_Show_Doc_Share_Message(updateInformation);
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("ShowDocPermissionShareScreen") == 0)
                                {
                                    SocketEngine_Show_Doc_PermissionShare_Message(updateInformation);
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("ShowChatScreen") == 0)
                                {
                                    SocketEngine_Show_Chat_Message(updateInformation);
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("ShowCommentScreen") == 0)
                                {
                                    // The prefix is skipped along with one separator character. A
                                    // message that is exactly the prefix makes Substring throw,
                                    // and the catch below logs it. An empty payload is ignored.
                                    string strMessage = updateInformation.notificationMessage.Substring(("ShowCommentScreen").Length + 1);
                                    strMessage = strMessage.Substring(0, strMessage.Length);
                                    if (strMessage != string.Empty)
                                    {
                                        mainFrame.ShowCommentScreen(strMessage);
                                    }
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("UploadFile") == 0)
                                {
                                    SocketEngine_File_Upload_Message(updateInformation);
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("fenrodorsync=") == 0)
                                {
                                    // Each line of the message is handed on separately. The first
                                    // line still begins with the "fenrodorsync=" prefix when it is
                                    // passed to AddListRequest.
                                    string[] syncMessages = updateInformation.notificationMessage.Split(new char[] { '\n' });
                                    foreach (string fenroDorSyncMsgSplit in syncMessages)
                                    {
                                        mainFrame.fenrodorsyncHandler.AddListRequest(fenroDorSyncMsgSplit);
                                    }
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("mangosyncfolders=") == 0)
                                {
                                    // Same line-by-line split as for sync list requests. Each
                                    // line, including the first with its prefix, goes to the
                                    // folder parser.
                                    string[] syncMessages = updateInformation.notificationMessage.Split(new char[] { '\n' });
                                    foreach (string fenroDorSyncMsgSplit in syncMessages)
                                    {
                                        mainFrame.FenroDorSync_Folder_Parsing(fenroDorSyncMsgSplit);
                                    }
                                    return;
                                }
                                else if (updateInformation.notificationMessage.IndexOf("OfficePluginSettings") == 0)
                                {
                                    // Settings are applied and the code then falls through, so the
                                    // same message also reaches OnAddMessage.
                                    SocketEngine_Office_Pligin_Settings(updateInformation);
                                }

                                mainFrame.pushChannel.OnAddMessage(unTrimmedMessage);
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any exception in the dispatched handling is logged here. The
                            // messages that fall through are then not forwarded for that message.
                            Helper.WriteToLogFile("SocketEngine_socketRecieveEvent ex=" + ex.Message, LoggingLevel.Level_1, null, true);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs SocketEngine_socketRecieveEvent= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Records which kind of socket connected. The web socket kind saves port choice 2 and
        /// shows the web socket icon. The Berkley kind saves port choice 1. Both then mark the
        /// engine and frame as connected and reset the service restart counter.
        /// </summary>
        private void SocketEngine_Socket_Berkley_Message(SocketNotificationEventArgs updateInformation, string unTrimmedMessage)
        {
            Helper.WriteToLogFile("Received SOCKET_CONNECTED_MESSAGE : " + unTrimmedMessage, false, LoggingLevel.Level_3);
            if (updateInformation.notificationMessage.IndexOf("WEB_SOCKET_CONNECTED") == 0)
            {
                mainFrame.saveLastSuccessFullPort(2);
                mainFrame.WebSocketIconVisibility = Visibility.Visible;
                mainFrame._socketConnectionStatus = "WEB_SOCKET_CONNECTED";
            }
            else if (updateInformation.notificationMessage.IndexOf("BERKLEY_SOCKET_CONNECTED") == 0)
            {
                mainFrame.saveLastSuccessFullPort(1);
                mainFrame._socketConnectionStatus = "BERKLEY_SOCKET_CONNECTED";
            }
            SocketEngine.isConnected = true;
            SocketEngine.inConnectingState = false;
            mainFrame.isSocketAvailable = true;
            if (mainFrame.pushChannel != null)
            {
                mainFrame.pushChannel.countRestartService = 0;
            }
        }

        /// <summary>
        /// Marks the socket as down at once, then updates the UI on the dispatcher. For a logged-in
        /// user this means the offline logo, a socket check in the header, and marking ongoing chat
        /// messages as failed. Otherwise only the offline logo changes.
        /// </summary>
        private void SocketEngine_Socket_Disconnected_Message(SocketNotificationEventArgs updateInformation, string unTrimmedMessage)
        {
            mainFrame._socketConnectionStatus = "SOCKET_DISCONNECTED";
            Helper.WriteToLogFile("Received SOCKET_DISCONNECTED_MESSAGE : " + unTrimmedMessage, LoggingLevel.Level_1);
            mainFrame.isSocketAvailable = false;

            // isConnected is cleared synchronously, before the delegate is queued. The delegate
            // checks it again, so a reconnect in the meantime cancels the offline UI.
            SocketEngine.isConnected = false; 

            if (Constants.loggedInState == Constants.LoginStatus.LOGGED_IN)
            {
                mainFrame.Dispatcher.BeginInvoke((Action)delegate
                {
                    if (!SocketEngine.isConnected)//make sure connection is down ..skip if connection is restored(meantime)
                    {
                        Helper.WriteToLogFile("setting setOfflineLogo---SocketEngine_Socket_Disconnected_Message():SOCKET_DISCONNECTED_MESSAGE ", LoggingLevel.Level_1);
                        mainFrame.setOfflineLogo();
                        mainFrame.headertabUserControl.checkSocketConnectedOrNotAndSetNetworkUnavailableGrid();
                        if (mainFrame.tabchatscreen != null)
                        {
                            mainFrame.tabchatscreen.setAllOnGoingChatMessageStatusToFail();
                        }
                    }
                });
            }
            else
            {
                mainFrame.Dispatcher.BeginInvoke((Action)delegate
                {
                    Helper.WriteToLogFile("setting setOfflineLogo---SocketEngine_Socket_Disconnected_Message():SOCKET_DISCONNECTED_MESSAGE---1", LoggingLevel.Level_1);
                    mainFrame.setOfflineLogo();
                });
            }
        }

        /// <summary>
        /// Expects a payload of exactly two '&amp;'-separated parts: a document id, then a
        /// URI-escaped file path. For example, "42&amp;C%3A%5Cdocs%5Ca.docx" gives id "42" and path
        /// "C:\docs\a.docx". Any other part count leaves both empty, and no screen opens.
        /// </summary>
        private void SocketEngine_Show_Doc_Info_Message(SocketNotificationEventArgs updateInformation)
        {
            string docId = string.Empty;
            string filepath = string.Empty;
            string strMessage = updateInformation.notificationMessage.Substring(("ShowDocInfoScreen").Length + 1);
            string[] messages = strMessage.Split(new char[] { '&' });
            if (messages.Count() == 2)
            {

                docId = messages[0];
                filepath = Uri.UnescapeDataString(messages[1]);
                
            }
            if (docId != string.Empty && filepath != string.Empty)
            {
                mainFrame.CallDocumentInfofromOfficePlugin(docId, filepath);
            }
        }

        /// <summary>
        /// Expects exactly five '&amp;'-separated parts, in this order: document id, escaped file
        /// name, escaped file path, lock flag, and full-sharing flag. The flags go through
        /// Convert.ToBoolean, which accepts "true" or "false" in any case. Other text throws
        /// FormatException, which the receive handler's catch logs.
        /// </summary>
        private void SocketEngine_Show_Doc_Share_Message(SocketNotificationEventArgs updateInformation)
        {
            #region ShowDocShareScreen

            string docId = string.Empty;
            string filename = string.Empty;
            string filepath = string.Empty;
            bool lockstatus = false;
            bool fullsharingpermission = true;
            string strMessage = updateInformation.notificationMessage.Substring(("ShowDocShareScreen").Length + 1);
            string[] messages = strMessage.Split(new char[] { '&' });

            if (messages.Count() == 5)
            {
                docId = messages[0];
                filename = Uri.UnescapeDataString(messages[1]);
                filepath = Uri.UnescapeDataString(messages[2]);
                lockstatus = Convert.ToBoolean(Uri.UnescapeDataString(messages[3]));
                fullsharingpermission = Convert.ToBoolean(Uri.UnescapeDataString(messages[4]));
            }

            // The share window opens only when the id and the file name are both non-empty. That
            // can only happen after a five-part parse.
            if (docId != string.Empty && filename != string.Empty)
            {                
                mainFrame.CallNewShareWindowfromOfficePlugin(docId, filename, filepath, lockstatus, fullsharingpermission);
            }

            #endregion
        }

        /// <summary>
        /// Expects exactly three '&amp;'-separated parts: a document id, then an escaped title and
        /// an escaped file path. The share window is opened with an empty fourth argument, and only
        /// when the id and title are both present.
        /// </summary>
        private void SocketEngine_Show_Doc_PermissionShare_Message(SocketNotificationEventArgs updateInformation)
        {            
            string docId = string.Empty;
            string title = string.Empty;
            string filepath = string.Empty;
            string strMessage = updateInformation.notificationMessage.Substring(("ShowDocPermissionShareScreen").Length + 1);
            string[] messages = strMessage.Split(new char[] { '&' });

            if (messages.Count() == 3)
            {
                docId = messages[0];
                title = Uri.UnescapeDataString(messages[1]);
                filepath = Uri.UnescapeDataString(messages[2]);
            }
            
            if (docId != string.Empty && title != string.Empty)
            {
                mainFrame.CallShareWindowfromFileSearch(docId, title, filepath, string.Empty);
            }
        }

        /// <summary>
        /// Expects exactly four '&amp;'-separated parts: chat type, chat id, title and type. All
        /// except the chat type are URI-unescaped. The chat opens only when the chat type and id
        /// are non-empty, so a three-part message is ignored.
        /// </summary>
        private void SocketEngine_Show_Chat_Message(SocketNotificationEventArgs updateInformation)
        {            
            string chatType = string.Empty;
            string chatId = string.Empty;
            string title = string.Empty;
            string type = string.Empty;
            string strMessage = updateInformation.notificationMessage.Substring(("ShowChatScreen").Length + 1);
            string[] messages = strMessage.Split(new char[] { '&' });

            if (messages.Count() == 4)
            {
                chatType = messages[0];
                chatId = Uri.UnescapeDataString(messages[1]);
                title = Uri.UnescapeDataString(messages[2]);
                type = Uri.UnescapeDataString(messages[3]);
            }
            if (chatType != string.Empty && chatId != string.Empty)
            {
                mainFrame.CallChatfromOfficePlugin(chatType, chatId, title, type);
            }
        }

        /// <summary>
        /// Expects exactly six '&amp;'-separated parts, in this order: a temporary file GUID,
        /// escaped title, escaped cluster reference, escaped size, type, and parent folder id. Any
        /// other count is ignored silently after the first log line.
        /// </summary>
        private void SocketEngine_File_Upload_Message(SocketNotificationEventArgs updateInformation)
        {
            Helper.WriteToLogFile("Received- FILE_UPLOAD_MESSAGE - ", LoggingLevel.Level_1);
            string clusterReference = string.Empty;
            string fileTitle = string.Empty;
            string fileSize = string.Empty;
            string fileType = string.Empty;
            string parentFolderId = string.Empty;
            string temp_fileGuid = string.Empty;
            string strMessage = updateInformation.notificationMessage.Substring(("UploadFile").Length + 1);
            string[] messages = strMessage.Split(new char[] { '&' });

            if (messages.Count() == 6)
            {
                temp_fileGuid = messages[0];
                if (messages[1] != null)
                {
                    // The title, cluster reference and size are each URI-unescaped and then passed
                    // through GetSpecialCharactersFromString. The GUID, type and folder id are
                    // used as received.
                    fileTitle = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(messages[1])));

                }
                if (messages[2] != null)
                {
                    clusterReference = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(messages[2])));

                }
                if (messages[3] != null)
                {
                    fileSize = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(messages[3])));

                }
                if (messages[4] != null)
                {
                    fileType = messages[4];
                }
                if (messages[5] != null)
                {
                    parentFolderId = messages[5].Substring(0, (messages[5]).Length);
                }
                Helper.WriteToLogFile("Received- FILE_UPLOAD_MESSAGE - 1:: " + temp_fileGuid + "::" + fileTitle + "::" + clusterReference, LoggingLevel.Level_1);
                // A single upload entry is queued. The title is wrapped in a one-element array,
                // and no path argument (null) is given.
                mainFrame.setFileUploadQueue(new string[] { fileTitle }, false, fileSize, fileType, null, parentFolderId, temp_fileGuid, clusterReference, true);
            }
        }

        /// <summary>
        /// Reads four '&amp;'-separated flags: Office plugin enabled, auto-lock documents,
        /// co-authoring, and open-tab. Each one is written to the user config, and the config is
        /// saved once if any value changed.
        /// </summary>
        private void SocketEngine_Office_Pligin_Settings(SocketNotificationEventArgs updateInformation)
        {
            Helper.WriteToLogFile("Socket Received OFFICE_PLUGIN_SETTINGS=" + updateInformation.notificationMessage, LoggingLevel.Level_1);
            bool isEnableOfficeplugin = false;
            bool autoLockOfficeDocument = false;
            bool enableCoAuthoring = false;
            bool openFenroDorTab = false;
            string strMessage = updateInformation.notificationMessage.Substring(("OfficePluginSettings").Length + 1);
            string[] messages = strMessage.Split(new char[] { '&' });


            // The payload must have at least four parts. Fewer makes the indexing throw, and the
            // receive handler's catch logs it before any value is stored.
            if (!string.IsNullOrEmpty(messages[0].ToString()))//checking for office plugin on off
            {
                // Any non-empty value other than "false" (in any case) counts as true. So "0" or
                // "no" turn the option on, and an empty part leaves it false.
                isEnableOfficeplugin = ((messages[0].ToString().ToLower() == "false") ? false : true);
            }

            if (!string.IsNullOrEmpty(messages[1].ToString()))//checking for auto lock
            {
                autoLockOfficeDocument = ((messages[1].ToString().ToLower() == "false") ? false : true);
            }

            if (!string.IsNullOrEmpty(messages[2].ToString()))//checking for coAuthoring
            {
                enableCoAuthoring = ((messages[2].ToString().ToLower() == "false") ? false : true);
            }

            if (!string.IsNullOrEmpty(messages[3].ToString()))//checking for OpenFenroDor Tab
            {
                openFenroDorTab = ((messages[3].ToString().ToLower() == "false") ? false : true);
            }

            bool isSave = false;
            // Each field is compared before it is assigned, so an unchanged message does not write
            // the config file.
            if (DocUserConfig.document.isEnableOfficeplugin != isEnableOfficeplugin)
            {
                DocUserConfig.document.isEnableOfficeplugin = isEnableOfficeplugin;
                isSave = true;
            }
            if (DocUserConfig.document.autoLockOfficeDocument != autoLockOfficeDocument)
            {
                DocUserConfig.document.autoLockOfficeDocument = autoLockOfficeDocument;
                isSave = true;
            }
            if (DocUserConfig.document.enableCoAuthoring != enableCoAuthoring)
            {
                DocUserConfig.document.enableCoAuthoring = enableCoAuthoring;
                isSave = true;
            }
            if (DocUserConfig.document.openFenroDorTab != openFenroDorTab)
            {
                DocUserConfig.document.openFenroDorTab = openFenroDorTab;
                isSave = true;
            }

            if (isSave)
            {
                DocUserConfig.SaveUserDocumentConfig();
            }
        }

        /// <summary>
        /// Chooses how the offline UI looks from the socket engine's state. While the engine is
        /// still connecting, a background-retry message is shown and the unavailability timer is
        /// started. Otherwise the header marks the socket as down and the retry countdown is
        /// stopped. Both paths refresh the grid and disable the send button.
        /// </summary>
        internal void setAndStartNetworkUnAvailableTimerBasedOnSocketState()
        {
            try
            {
                if (mainFrame != null)
                {
                    if (SocketEngine.inConnectingState)
                    {
                        mainFrame.txtRetryTimer.Text = "Re-trying in the background.";

                        Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from setAndStartNetworkUnAvailableTimerBasedOnSocketState inConnectingState=true", LoggingLevel.Level_1);
                        mainFrame.setGridNetworkUnavailableVisibilityBasedOnRetryTimer();
                        if (mainFrame.tabchatscreen != null)
                        {
                            // The chat tab copies the main label's text, so both show the same
                            // background-retry message.
                            mainFrame.tabchatscreen.txtRetryTimer.Text = mainFrame.txtRetryTimer.Text.ToString();
                        }

                        mainFrame.startNetworkUnavailabilityTimer();
                        mainFrame.setbtnSendMessageState(false);

                    }
                    else
                    {
                        mainFrame.headertabUserControl.socketConnectionDown = true;
                        Helper.WriteToLogFile("-------Calling setGridNetworkUnavailableVisibilityBasedOnRetryTimer from setAndStartNetworkUnAvailableTimerBasedOnSocketState inConnectingState=false", LoggingLevel.Level_1);
                        mainFrame.setGridNetworkUnavailableVisibilityBasedOnRetryTimer();
                        if (mainFrame.showChatRetryTimeAnimationTimer != null)
                        {
                            Helper.WriteToLogFile("showChatRetryTimeAnimationTimer.Stop()----10", LoggingLevel.Level_1);
                            mainFrame.showChatRetryTimeAnimationTimer.Stop();
                        }
                        mainFrame.setbtnSendMessageState(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs setAndStartNetworkUnAvailableTimerBasedOnSocketState= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Sends the desktop-push flag to the server through a new connector for the current site.
        /// The main frame's response handler is attached before the request, so the reply is
        /// handled when it arrives.
        /// </summary>
        internal void setPushOnDesktopFeedNotificationSetting(Boolean flag)
        {

            try
            {
                if (mainFrame != null)
                {
                    var connector = new FenroDorJsonConnector(mainFrame.CurrentSite.URL);
                    connector.PushOnDesktopFeedResponseEvent += new FenroDorJsonConnector.NotifyPushOnDesktopFeedResponseEvent(mainFrame.OnSetPushOnDesktopAPIResponse);

                    connector.setPushOnDesktopFlag(flag);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs setPushOnDesktopFeedNotificationSetting= " + ex.Message, LoggingLevel.Level_3);
            }
        }

        /// <summary>
        /// Handles the server's reply to the desktop-push request on the dispatcher at background
        /// priority. The reply is parsed as JSON into a DataSet. A suspended domain or deactivated
        /// user leads to a logout and an error dialog. Any other error table sets the desktop-push
        /// flag to the request's updateUI value, and a reply without one sets the inverse. The
        /// preferences label is updated to match.
        /// </summary>
        internal void OnSetPushOnDesktopAPIResponse(object sender)
        {
            try
            {
                if (mainFrame != null)
                {
                    mainFrame.Dispatcher.BeginInvoke((Action)delegate
                    {
                        // The sender is expected to be a SoldaFen. Its connector and request data
                        // provide the response text and the updateUI value.
                        SoldaFen soldaFen = (SoldaFen)sender;
                        soldaFen.mobjConnector.PushOnDesktopFeedResponseEvent -= new FenroDorJsonConnector.NotifyPushOnDesktopFeedResponseEvent(OnSetPushOnDesktopAPIResponse);

                        string strResponse = soldaFen.requestData.strResponse;
                        // The JSON is parsed here for the error check and again just below. An
                        // empty response skips the suspension check completely.
                        if (strResponse != string.Empty && soldaFen.mobjConnector.GetDataSetFromJSON(strResponse).Tables["error"] != null)
                        {
                            DataSet tempDataSet = soldaFen.mobjConnector.GetDataSetFromJSON(strResponse);
                            {

                                bool isDomainOnSuspended = mainFrame.checkDomainSuspendedOrUserDeActivated(tempDataSet);

                                if (isDomainOnSuspended == true)
                                {

                                    // Log out

                                    mainFrame.Dispatcher.BeginInvoke((Action)delegate
                                    {

                                        UpdateNotificationUIDelegate doCallLogout = new UpdateNotificationUIDelegate(mainFrame.footerUserControl.doLogout);
                                        // The logout delegate's BeginInvoke runs doLogout
                                        // asynchronously, so the error dialog below is shown
                                        // without waiting for logout to finish.
                                        doCallLogout.BeginInvoke(null, null);

                                        string isDomainOnSuspendedMessage = mainFrame.getErrorMessageString(tempDataSet);

                                        ConnectorHelper.ShowMessage(isDomainOnSuspendedMessage,
                                                                    "FenroDor for Windows", "OK",
                                                                    "Error",
                                                                    (Window)mainFrame.mainApplicationWindowObject, "", false, false);
                                        
                                    });//end of mainFrame.Dispatcher.BeginInvoke

                                    // Returning here skips the preference update and the final
                                    // cleanup call for this reply.
                                    return;
                                }
                            }
                        }

				
                        DataSet tmpDataSet = soldaFen.mobjConnector.GetDataSetFromJSON(strResponse);
                        bool isChangedValue = soldaFen.requestData.updateUI;
                        if (tmpDataSet != null)
                        {
                            if (tmpDataSet.Tables.Contains("error"))
                            {
                                DataTable dataTableError = tmpDataSet.Tables["error"];

                                // The first row's "message" column is read. An error table with no
                                // rows would throw, and the outer delegate has no catch of its
                                // own.
                                string strErrorMSG = dataTableError.Rows[0]["message"].ToString();

                                // On an error reply, the flag and the config are set to updateUI
                                // itself. On a reply without an error, the inverse is used below.
                                mainFrame.NotificationControl.bln_push_on_desktop = isChangedValue;
                                DocUserConfig.document.push_on_desktop = isChangedValue;

                                string preferenceText = "On";
                                // The label offers the opposite action. When the flag is true the
                                // text reads "Turn Off Secondary notifications", and when it is
                                // false it reads "Turn On".
                                if (mainFrame.NotificationControl.bln_push_on_desktop == true)
                                {
                                    preferenceText = "Off";
                                }

                                if (UC_FooterControl.preferenceWindow != null)
                                {

                                    UC_FooterControl.preferenceWindow.tblkChkSecPush.Text = string.Format("Turn {0} Secondary notifications", preferenceText);
                                }
                            }
                            else
                            {
                                if (tmpDataSet.Tables.Contains("success"))
                                {
                                    DataTable dataTableSuccess = tmpDataSet.Tables["success"];
                                    string strMessage = dataTableSuccess.Rows[0]["message"].ToString();
                                }

                                // no issues on change the flag
                                mainFrame.NotificationControl.bln_push_on_desktop = !isChangedValue;
                                DocUserConfig.document.push_on_desktop = !isChangedValue;

                                string preferenceText = "On";
                                if (mainFrame.NotificationControl.bln_push_on_desktop == true)
                                {
                                    preferenceText = "Off";
                                }

                                if (UC_FooterControl.preferenceWindow != null)
                                {

                                    UC_FooterControl.preferenceWindow.tblkChkSecPush.Text = string.Format("Turn {0} Secondary notifications", preferenceText);
                                }
                            }
                        }

                        // Clears the request object's data after a non-suspended reply has been
                        // handled.
                        soldaFen.nullifySoldaFenDataObject(soldaFen);

                    }//end of mainFrame.Dispatcher.BeginInvoke
                    , DispatcherPriority.Background);
                } //  end of mainframe check
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFileForLock("MainFrame_Push_Socket.cs OnSetPushOnDesktopAPIResponse= " + ex.Message, LoggingLevel.Level_3);
            }
        }


        /// <summary>
        /// Takes no arguments and returns nothing. It wraps the footer's logout method, so that
        /// method can be started with BeginInvoke.
        /// </summary>
        public delegate void UpdateNotificationUIDelegate();
    }

}
