/*
 * Lets the user mute the conversation open in a chat screen for a chosen period. A radio button
 * click stores the chosen label. The mute button checks for a network and runs MuteConversation in
 * the background, which turns the label into local start and end times plus the UTC offset in
 * seconds and sends them through a new JSON connector. The response event returns to the UI thread
 * in OnSetMuteConvResponse, which handles suspension errors, hands the response to the chat screen
 * and closes the window. Window_Closing then restores the chat screen's controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Globalization;
using DorteVan.WPFWindow;
using System.Windows.Threading;
using SeldaTra;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for MuteConvo.xaml
    /// </summary>
    public partial class MuteConvo : Window
    {
        private ChatScreen chatScreen;
        /// <summary>
        /// Holds the Content text of the last clicked radio button; while it is empty, GetEndTime
        /// falls back to 8 hours.
        /// </summary>
        private string muteDifference = string.Empty;
           /// <summary>
           /// Leaves chatScreen unset and only hides the progress bar.
           /// </summary>
           public MuteConvo()
        {
            this.InitializeComponent();
            ProgressBar.Visibility = Visibility.Collapsed;
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        public MuteConvo(ChatScreen chatScreen)
        {
            this.InitializeComponent();
            this.chatScreen = chatScreen;
            this.Title = this.Title + " " + chatScreen.txtChatUserName.Text;
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }
        private void btnMute_Click(object sender, RoutedEventArgs e)
        {
            // Check for internet connection
            bool isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();
            if (isNetworkAvailable)
            {
                ProgressBar.Visibility = Visibility.Visible;
                btnMute.Visibility = System.Windows.Visibility.Collapsed;
                btnCancle.Visibility = System.Windows.Visibility.Collapsed;
                // BeginInvoke on the delegate runs MuteConversation on a thread pool thread, so
                // the UI stays responsive while the progress bar replaces the buttons.
                DoWorkOneArgDelegate method = new DoWorkOneArgDelegate(this.MuteConversation);
                method.BeginInvoke(null, null);
            }
            else
            {
                ConnectorHelper.ShowMessage("No network available!!! Try again.", "FenroDor for Windows", "OK", "Error",
                                 this, "", false, false);
            }
        }

        private void btnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void OnSetMuteConvResponse(object sender)
        {
            // The response event may arrive off the UI thread, so all work is queued on the
            // dispatcher. The handler unsubscribes first, so it runs only once for this connector.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
               
                SoldaFen mReq = (SoldaFen)sender;
                mReq.mobjConnector.SetMuteConvResponseEvent -= OnSetMuteConvResponse;

                string strResponse = mReq.requestData.strResponse;

                if (strResponse != string.Empty)
                {
                    var tempDataSet = mReq.mobjConnector.GetDataSetFromJSON(strResponse);

                    // An 'error' table marks a server-side failure. Only a suspended domain or a
                    // deactivated user is handled here, by closing, starting logout in the
                    // background and showing the server's message.
                    if (tempDataSet.Tables["error"] != null)
                    {
                        bool bIsSuspendedOrUserDeActivated = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);

                        if (bIsSuspendedOrUserDeActivated)
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.Close();
                                UpdateNotificationUIDelegate method = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);

                                method.BeginInvoke(null, null);

                                string error = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                ConnectorHelper.ShowMessage(error, "FenroDor for Windows", "OK", "Error",
                                        chatScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                            }), new object[] { });
                            // Returns from the dispatcher callback, skipping the button reset,
                            // UpdateUI and request cleanup below.
                            return;
                        }
                    }

                }

                ProgressBar.Visibility = Visibility.Collapsed;
                btnMute.Visibility = System.Windows.Visibility.Visible;
                btnCancle.Visibility = System.Windows.Visibility.Visible;
                // An empty string upper-cases to an empty string, never 'OK', so the message shows
                // exactly when the response is empty.
                if (strResponse == string.Empty && strResponse.ToUpper() != "OK")
                {
                    ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR, "FenroDor for Windows", "OK", "Error",
                                     this, "", false, false);
                }
               
                // Queued at Normal priority, so chatScreen.UpdateUI receives the response only
                // after this callback, including the Close below, has finished.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoWorkDelegate(chatScreen.UpdateUI), strResponse);
                this.Close();
                // Releases the request object's data once the response has been handed on.
                mReq.nullifySoldaFenDataObject(mReq);

            }
             ), new object[] { });
        }

        private delegate void UpdateNotificationUIDelegate();

        private delegate void DoWorkDelegate(string result);

        private delegate void UpdateUIDelegate();

        private delegate void DoWorkOneArgDelegate();

        public void MuteConversation()
        {
            // When GetEndTime returns empty for 'Until unmuted', the start time stays empty too,
            // so both are sent blank.
            long muteDifferenceInSeconds = 0L;
            string endtime = GetEndTime();
            string startTime = string.Empty;
            if (endtime != string.Empty)
            {
                startTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }

            long days;
            long hours;
            long minutes;
            long seconds;

            TimeZone localZone = TimeZone.CurrentTimeZone;
            TimeSpan currentOffset = localZone.GetUtcOffset(DateTime.Now);
            days = currentOffset.Days;
            hours = localZone.GetUtcOffset(DateTime.Now).Hours;
            minutes = localZone.GetUtcOffset(DateTime.Now).Minutes;
            seconds = localZone.GetUtcOffset(DateTime.Now).Seconds;

            // Converts the local UTC offset to seconds. For example, UTC+05:30 gives 5*3600 +
            // 30*60 = 19800, and UTC-05:00 gives -18000 because each component carries the sign.
            muteDifferenceInSeconds = days * 24 * 60 * 60 + hours * 60 * 60 + minutes * 60 + seconds;
            string muteTimeZoneOffsel = muteDifferenceInSeconds + "";

            FenroDorJsonConnector jsonConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
            // The handler is attached before SetMuteConvo so the response cannot be missed, and
            // OnSetMuteConvResponse removes it again.
            jsonConnector.SetMuteConvResponseEvent += OnSetMuteConvResponse;
            jsonConnector.SetMuteConvo(chatScreen.conversation.id, startTime, endtime, muteTimeZoneOffsel.ToString());

        }

        /// <summary>
        /// Matches the label case-insensitively and formats local time with the invariant culture.
        /// For example, '1 Week' chosen at 09:15 gives the same clock time seven days later, and
        /// any unmatched label yields 8 hours.
        /// </summary>
        private string GetEndTime()
        {
            string endTime = string.Empty;
            switch (muteDifference.ToUpper())
            {
                case "8 HOURS":
                    endTime = (DateTime.Now.AddHours(8)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    break;
                case "1 DAY":
                    endTime = (DateTime.Now.AddDays(1)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    break;
                case "1 WEEK":
                    endTime = (DateTime.Now.AddDays(7)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    break;
                case "UNTIL UNMUTED":
                    endTime = "";
                    break;
                default:
                    endTime = (DateTime.Now.AddHours(8)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    break;
            }

            return endTime;
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            // The Content text must match a GetEndTime label, ignoring case, to pick anything
            // other than the 8-hour default.
            if (radioButton != null)
                muteDifference = radioButton.Content.ToString();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close, whether from cancel or after the response. It clears the static
            // MainFrame.muteConvo reference and then restores the chat screen's info panel, menus
            // and close control.
            MainFrame.muteConvo = null;
            chatScreen.ProgressBarUpload.Visibility = Visibility.Collapsed;
         
            chatScreen.setTeamMemberBackground(false);
            chatScreen.gridUserEditInfo.Visibility = System.Windows.Visibility.Collapsed;
            chatScreen.gridUserInfo.Visibility = System.Windows.Visibility.Visible;
            chatScreen.gridMemberMenu.IsEnabled = true;
            chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;
            chatScreen.closeGrid.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
