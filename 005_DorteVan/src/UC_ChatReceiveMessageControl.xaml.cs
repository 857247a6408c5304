/*
 * Shows one received chat message as a WPF control, coloured from the user's configured
 * receive-bubble colours, and turns user actions on it into calls on the owning ChatScreen or into
 * bubbling routed events. Clicks and menu items for files, images and huddle links go to
 * ChatScreen's download, open and delete methods or to Explorer. Acknowledgement gestures raise
 * MessageTap, MessageInitialsEntered and AcknowledgementReportRequest for ancestors to handle. A
 * per-message check box feeds ChatScreen's delete count and select-all state, and
 * EnterpriceSetting decides whether deletion is offered. Dispatcher timers drive a self-delete
 * countdown with a fade-out, a one-second debounce on typed initials, and a delayed one-time
 * formatting pass over the message text. The owner must assign chatScreenObj before user
 * interaction, since many handlers use it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using DorteVan.Data;
using DorteVan.HelperClasses;
using SeldaTra;
using System.Windows.Controls.Primitives;


namespace DorteVan
{
    #region UC_ChatReceiveMessageControl class

    /// <summary>
    ///     Interaction logic for UC_ChatReceiveMessageControl.xaml
    /// </summary>   

    public partial class UC_ChatReceiveMessageControl : UserControl, IDisposable
    {
        /// <summary>
        /// Context menu built by DeleteMessageSettings when deletion is allowed; set to null
        /// whenever the menu is removed or deletion is refused.
        /// </summary>
        public chatContextMenu moContextMenu;
        /// <summary>
        /// Owning chat screen, assigned from outside after construction. Many handlers dereference
        /// it without a null check, so it must be set before the user can interact; Dispose clears
        /// it.
        /// </summary>
        public ChatScreen chatScreenObj;

        #region "Local Variables"

        public string MsgId { get; set; }
        public MessageData Receivemessage { get; set; }

        /// <summary>
        /// Bubbling routed event raised when the acknowledgement tap area is pressed, so a handler
        /// on any ancestor element can react without holding a reference to this control.
        /// </summary>
        public static readonly RoutedEvent MessageTapEvent =
            EventManager.RegisterRoutedEvent("MessageTap", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(UC_ChatReceiveMessageControl));

        /// <summary>
        /// CLR wrapper so XAML and code can attach handlers with += and -=; the handlers are kept
        /// by the routed event system on this element rather than in a delegate field.
        /// </summary>
        public event RoutedEventHandler MessageTap
        {
            add { AddHandler(MessageTapEvent, value); }
            remove { RemoveHandler(MessageTapEvent, value); }
        }

        /// <summary>
        /// Bubbling routed event raised once typed initials have survived the one-second debounce
        /// in searchTimer_Tick.
        /// </summary>
        public static readonly RoutedEvent MessageInitialsEnteredEvent =
          EventManager.RegisterRoutedEvent("MessageInitialsEntered", RoutingStrategy.Bubble,
              typeof(RoutedEventHandler), typeof(UC_ChatReceiveMessageControl));

        public event RoutedEventHandler MessageInitialsEntered
        {
            add { AddHandler(MessageInitialsEnteredEvent, value); }
            remove { RemoveHandler(MessageInitialsEnteredEvent, value); }
        }

        public bool Acked = false;
        /// <summary>
        /// Ticks once per second during the auto-delete countdown started by StartTimer.
        /// </summary>
        DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Fires after the 500 ms fade to collapse the control, then stops itself.
        /// </summary>
        private DispatcherTimer remove_timer;
        /// <summary>
        /// Debounce timer for the initials box; created on the first text change and reused for
        /// every later one.
        /// </summary>
        private DispatcherTimer _searchTimer;
        /// <summary>
        /// One-shot timer that delays the LookUp formatting pass; once assigned it is never
        /// recreated.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Seconds left in the auto-delete countdown. Each tick shows the value and then decrements
        /// it, so the first tick shows 01:59, and the tick that shows 00:00 (the 120th, about two
        /// minutes after StartTimer) starts the removal.
        /// </summary>
        int tik = 119;
        public bool isVideoConverted = true;
        public bool timerStart = false;
        public string userID = string.Empty;
        /// <summary>
        /// Number of emoji in the message; UserControl_SizeChanged widens the text page by 18 units
        /// for each one.
        /// </summary>
        public int emojiCount = 0;
        #endregion
        #region "Constructor" 

        /// <summary>
        /// Order matters here. InitializeComponent must create the named elements before the colour
        /// refresh touches them, and the message must be stored before CheckEIMMessgaeType reads
        /// it. The delete check box handlers are attached last, so changes to IsChecked made during
        /// construction do not reach the screen's count.
        /// </summary>
        public UC_ChatReceiveMessageControl(MessageData Receivemessage)
        {
            InitializeComponent();

            this.Receivemessage = Receivemessage;
            CheckEIMMessgaeType();

            refreshResourceBundleUI();
            chkDelete.Checked += chkDelete_Checked;
            chkDelete.Unchecked += chkDelete_Unchecked;
        }
        #endregion

        #region "Refesh UI"

        /// <summary>
        /// Applies the configured receive colours: the four bubble surfaces share one background
        /// colour and the two text elements share one foreground colour. BrushConverter turns each
        /// configured colour string into a SolidColorBrush. There is no try/catch here, so a value
        /// it cannot parse throws out of the constructor.
        /// </summary>
        private void refreshResourceBundleUI()
        {
            this.brdrReceiveMSGGrid.Background =
                                                (SolidColorBrush)
                                                    new BrushConverter().ConvertFrom(
                                                        DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
            this.FileControlBorder.Background =
                                                (SolidColorBrush)
                                                    new BrushConverter().ConvertFrom(
                                                        DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
            this.grdshareBorder.Background =
                                                (SolidColorBrush)
                                                    new BrushConverter().ConvertFrom(
                                                        DocUserConfig.document.ConfiguredChatReceiveBubbleColor);
            this.HuddleControl.Background =
                                                (SolidColorBrush)
                                                    new BrushConverter().ConvertFrom(
                                                        DocUserConfig.document.ConfiguredChatReceiveBubbleColor);

            this.txtReceiveBlock.Foreground = (SolidColorBrush)
                                                   new BrushConverter().ConvertFrom(
                                                       DocUserConfig.document.ConfiguredChatReceiveForegroundBubbleColor);
            this.filename.Foreground = (SolidColorBrush)
                                                  new BrushConverter().ConvertFrom(
                                                      DocUserConfig.document.ConfiguredChatReceiveForegroundBubbleColor);
        }

        #endregion

        #region "Misc methods"

        private void CheckEIMMessgaeType()
        {
            try
            {
                if (Receivemessage.subType == "EIM" && Receivemessage.body != string.Empty && !Receivemessage.body.Contains("<a target='_blank' href=\""))
                {
                    Receivemessage.body.Split('<');
                    string tagData = string.Empty;
                    var myRegex = new Regex(@"\b(?:https?://|www\.)\S+\b", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    string message = Receivemessage.body;
                    foreach (Match m in myRegex.Matches(message))
                    {
                        tagData = m.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl CheckEIMMessgaeType" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Starts the auto-delete countdown. It shows the clock, ticks dispatcherTimer every second
        /// and puts the auto-delete notice in both help text blocks. imgshare_Loaded is called
        /// directly so the delete strip takes the image's current width.
        /// </summary>
        public void StartTimer()
        {
            try
            {
                imgClock.Visibility = Visibility.Visible;
                txtClock.Visibility = Visibility.Visible;
                dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

                dispatcherTimer.Tick += dispatcherTimer_Tick;
                dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                dispatcherTimer.Start();
                imgshare_Loaded(null, null);
                txtDeletehelptxt.Text = "This message will auto delete shortly.";
                _txtDeletehelptxt.Text = "This message will auto delete shortly.";
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl StartTimer" + ex.Message, LoggingLevel.Error);
            }

        }

        /// <summary>
        /// Shows the remaining time as minutes and seconds; for example, tik 75 becomes 01:15. When
        /// tik reaches 0, removal starts and the timer stops. tik is still decremented once more,
        /// to -1, but no further ticks follow.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                TimeSpan time = TimeSpan.FromSeconds(tik);
                txtClock.Text = time.ToString(@"mm\:ss");
                if (tik <= 0)
                {
                    start_removal_timer();
                    dispatcherTimer.Stop();
                }
                tik = tik - 1;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl dispatcherTimer_Tick" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Hides the clock and runs a 500 ms storyboard that fades RecieveMessageGrid from opacity
        /// 1 to 0 and shrinks its height and width from this control's current size to 0.
        /// Begin(this) resolves the target name in this control's name scope. The storyboard only
        /// animates the grid, so a separate timer then collapses the control itself.
        /// </summary>
        private void start_removal_timer()
        {
            try
            {
                imgClock.Visibility = Visibility.Collapsed;
                txtClock.Visibility = Visibility.Collapsed;

                Storyboard sb = new Storyboard();
                TimeSpan duration = new TimeSpan(0, 0, 0, 0, 500);

                DoubleAnimation fadeOutAnimation = new DoubleAnimation();
                fadeOutAnimation.From = 1.0;
                fadeOutAnimation.To = 0.0;
                fadeOutAnimation.Duration = new Duration(duration);
                Storyboard.SetTargetName(fadeOutAnimation, RecieveMessageGrid.Name);
                Storyboard.SetTargetProperty(fadeOutAnimation, new PropertyPath(UIElement.OpacityProperty));

                DoubleAnimation resizeHeightAnimation = new DoubleAnimation();
                resizeHeightAnimation.From = this.ActualHeight;
                resizeHeightAnimation.To = 0.0;
                resizeHeightAnimation.Duration = new Duration(duration);
                Storyboard.SetTargetName(resizeHeightAnimation, RecieveMessageGrid.Name);
                Storyboard.SetTargetProperty(resizeHeightAnimation, new PropertyPath(UserControl.HeightProperty));

                DoubleAnimation resizeWidthAnimation = new DoubleAnimation();
                resizeWidthAnimation.From = this.ActualWidth;
                resizeWidthAnimation.To = 0.0;
                resizeWidthAnimation.Duration = new Duration(duration);
                Storyboard.SetTargetName(resizeWidthAnimation, RecieveMessageGrid.Name);
                Storyboard.SetTargetProperty(resizeWidthAnimation, new PropertyPath(UserControl.WidthProperty));

                sb.Children.Add(fadeOutAnimation);
                sb.Children.Add(resizeHeightAnimation);
                sb.Children.Add(resizeWidthAnimation);
                sb.Begin(this);

                // The interval equals the animation duration, so the collapse happens as the fade
                // and shrink reach zero.
                remove_timer = new DispatcherTimer();
                remove_timer.Tick += remove_timer_Elapsed;
                remove_timer.Interval = duration;
                remove_timer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl start_removal_timer" + ex.Message, LoggingLevel.Error);
            }

        }

        /// <summary>
        /// Collapsing the control and zeroing its height frees the layout space the message held
        /// once the fade has finished. Stopping the timer makes this run only once.
        /// </summary>
        private void remove_timer_Elapsed(object sender, EventArgs e)
        {
            try
            {
                this.Visibility = Visibility.Collapsed;
                this.Height = 0;
                remove_timer.Stop();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl remove_timer_Elapsed" + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion

        #region "Control Mouse Events"

        /// <summary>
        /// Shows the receive time only while the pointer is over the message. MouseLeave uses
        /// Hidden rather than Collapsed, so the time keeps its space and the layout does not shift.
        /// </summary>
        private void RecieveMessageGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            this.txtchatReceiveTime.Visibility = Visibility.Visible;
        }

        private void RecieveMessageGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.txtchatReceiveTime.Visibility = Visibility.Hidden;
        }

        #endregion

        private void btnJoinHuddle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var temp = btnJoinHuddle.DataContext as MessageData;
                if (temp != null)
                {
                    List<LinkItem> list = LinkFinder.Find(temp.body);
                    if (list.Count > 0)
                    {
                        string url = chatScreenObj.MainFrameControl.CurrentSite.URL + list[0].Href;
                        if (!url.StartsWith("http"))
                        {
                            url = "https://" + url;
                        }
                        if (!String.IsNullOrEmpty(url))
                        {
                            Helper.StartProcess(url, string.Empty, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl btnJoinHuddle_Click" + ex.Message, LoggingLevel.Error);
            }
        }


        /// <summary>
        /// Forwards to ChatScreen's file click handler with FileControl as the sender, so opening
        /// from the menu behaves like clicking the file bubble.
        /// </summary>
        private void mnuOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    chatScreenObj.FileControl_MouseLeftButtonUp(FileControl, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl mnuOpen_Click" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Same as mnuOpen_Click for the image bubble, passing imgshare as the sender.
        /// </summary>
        private void mnuOpenImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    chatScreenObj.imgshare_MouseLeftButtonUp(imgshare, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl mnuOpenImage_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Shows the downloaded file in Explorer. When OpenFileLocation fails, the user is told the
        /// file is missing and the menu is rebuilt. A video gets a Play entry and a download entry
        /// in place of the locate entry; any other file hides the more menu and shows the download
        /// arrow again.
        /// </summary>
        private void mnuOpenFileloc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageData msgdataobj = null;
                if (FileControl != null && FileControl.Tag != null)
                {
                    msgdataobj = FileControl.Tag as MessageData;
                    if (!OpenFileLocation(msgdataobj))
                    {
                        chatScreenObj.FileNotExistsMessage();
                        if (msgdataobj.contentType.StartsWith("video"))
                        {
                            FilegridMoreMenu.Visibility = Visibility.Visible;
                            imgfileupdown.Visibility = Visibility.Collapsed;
                            manuOpenFileloc.Visibility = Visibility.Collapsed;
                            manuOpen.Header = " Play";
                            menuVideoFileDownload.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            FilegridMoreMenu.Visibility = Visibility.Collapsed;
                            imgfileupdown.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl mnuOpenFileloc_Click" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Image counterpart of mnuOpenFileloc_Click, working on imgshare's Tag. Here a missing
        /// non-video file only hides the download arrow and leaves the image menu unchanged.
        /// </summary>
        private void mnuOpenFilelocImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageData msgdataobj = null;
                if (imgshare != null && imgshare.Tag != null)
                {
                    msgdataobj = imgshare.Tag as MessageData;
                    if (!OpenFileLocation(msgdataobj))
                    {
                        chatScreenObj.FileNotExistsMessage();
                        if (msgdataobj.contentType.StartsWith("video"))
                        {
                            imgfileupdown.Visibility = Visibility.Collapsed;
                            manuOpenFilelocImage.Visibility = Visibility.Collapsed;
                            manuOpenImage.Header = " Play";
                            menuVideoImageFileDownload.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            imgfileupdown.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl mnuOpenFilelocImage_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Returns true only when the message's download_url has a non-null entry in the shared
        /// chat image cache and that path exists on disk. In that case Explorer is started with the
        /// /select switch, which opens the folder with the file highlighted. A null message or URL,
        /// a missing entry, a missing file or any exception gives false, which callers treat as a
        /// file that must be downloaded again.
        /// </summary>
        public bool OpenFileLocation(MessageData msgdataobj)
        {
            try
            {
                if (FileUtilities.FenrodorShareChatImages_Cache != null && msgdataobj != null && msgdataobj.download_url != null &&
                    FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(msgdataobj.download_url)
                    && FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url] != null)
                {
                    if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url]))
                    {
                        string temp = FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url] as String;
                        // Each pair of backslashes becomes one, so a path stored with doubled
                        // separators reaches Explorer as an ordinary Windows path.
                        if (temp.Contains(@"\\"))
                        {
                            temp = temp.Replace(@"\\", @"\");
                        }
                        var argument = "/select, " + temp;
                        System.Diagnostics.Process.Start("explorer.exe", argument);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl OpenFileLocation" + ex.Message, LoggingLevel.Error);
            }
            return false;
        }
        /// <summary>
        /// Downloads the image bubble's file. When CheckBox_Client is false, the download goes
        /// through DownloadChatFiles with true, the flag this control passes for the image bubble
        /// (the file bubble passes false). Otherwise only the attachment URL is requested by
        /// attachment id.
        /// </summary>
        private void menuVideoImageFileDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    var soucecontrol = imgshare;
                    if (soucecontrol.Tag != null && soucecontrol.DataContext != null)
                    {
                        if (!chatScreenObj.CheckBox_Client())
                        {
                            chatScreenObj.DownloadChatFiles(soucecontrol.DataContext, soucecontrol.Tag as MessageData, true, string.Empty);
                        }
                        else
                        {
                            chatScreenObj.GetAttachmentURL((soucecontrol.Tag as MessageData).attachmentId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl menuVideoImageFileDownload_Click" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// File bubble counterpart of menuVideoImageFileDownload_Click, passing false to
        /// DownloadChatFiles.
        /// </summary>
        private void menuVideoFileDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    var soucecontrol = FileControl;
                    if (soucecontrol.Tag != null && soucecontrol.DataContext != null)
                    {
                        if (!chatScreenObj.CheckBox_Client())
                        {
                            chatScreenObj.DownloadChatFiles(soucecontrol.DataContext, soucecontrol.Tag as MessageData, false, string.Empty);
                        }
                        else
                        {
                            chatScreenObj.GetAttachmentURL((soucecontrol.Tag as MessageData).attachmentId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl manuVideoFileDownload_Click" + ex.Message, LoggingLevel.Error);
            }
        }



        /// <summary>
        /// Acknowledgement Functionalities
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtTapAckForMsgBody_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // RaiseEvent starts at this control and bubbles up the tree to every ancestor handler
            // of MessageTap.
            RaiseEvent(new RoutedEventArgs(MessageTapEvent));
        }

        /// <summary>
        /// Debounces typed initials. Each change stops the pending timer and restarts it only when
        /// the text holds two consecutive characters from the class of letters, digits and comma.
        /// The timer is created once, with a one-second interval, on the first change. So "J"
        /// starts nothing, "JD" starts the wait, and each further qualifying edit within the second
        /// pushes the event back by another full second.
        /// </summary>
        private void TxtInitAckForMsgBody_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (_searchTimer != null)
            {
                _searchTimer.Stop();
            }
            else
            {
                if (_searchTimer == null)
                {
                    _searchTimer = new DispatcherTimer();
                    _searchTimer.Tick += searchTimer_Tick;
                    _searchTimer.Interval = TimeSpan.FromSeconds(1);
                }
            }
            Regex regex = new Regex("[A-Z,a-z,0-9]{2}");
            if (regex.IsMatch(txtInitAckForMsgBody.Text))
            {
                _searchTimer.Start();
            }
        }

        private bool textContainsUnallowedCharacter(string T, Char[] UnallowedCharacters)
        {
            var state = false;
            for (int i = 0; i < UnallowedCharacters.Length; i++)
            {
                if (T.Contains(UnallowedCharacters[i].ToString()))
                    state = true;
            }
            return state;
        }

        /// <summary>
        /// Re-checks the text when the second has passed, because it may have been edited. On a
        /// match it raises MessageInitialsEntered once and stops the timer until the next
        /// qualifying edit.
        /// </summary>
        void searchTimer_Tick(object sender, EventArgs e)
        {
            Helper.WriteToLogFile("Inside searchTimer_Tick----", LoggingLevel.Info);
            Regex regex = new Regex("[A-Z,a-z,0-9]{2}");
            if (regex.IsMatch(txtInitAckForMsgBody.Text))
            {
                RaiseEvent(new RoutedEventArgs(MessageInitialsEnteredEvent));
                _searchTimer.Stop();
            }
        }

        /// <summary>
        /// Bubbling routed event requesting the acknowledgement report, raised from
        /// UIElement_OnMouseDown.
        /// </summary>
        public static readonly RoutedEvent AcknowledgementReportRequestEvent =
              EventManager.RegisterRoutedEvent("AcknowledgementReportRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UC_ChatReceiveMessageControl));

        public event RoutedEventHandler AcknowledgementReportRequest
        {
            add { AddHandler(AcknowledgementReportRequestEvent, value); }
            remove { RemoveHandler(AcknowledgementReportRequestEvent, value); }
        }

        /// <summary>
        /// A press that is already marked handled further down the route raises nothing. Marking it
        /// handled here before raising means later handlers on the same mouse route skip it, so one
        /// press requests the report once.
        /// </summary>
        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!e.Handled)
            {
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(AcknowledgementReportRequestEvent));
            }
        }

        /// <summary>
        /// Drops a trailing character that is not a letter, digit or comma, then moves the caret to
        /// the end. Only the last character is examined, so "AB-" becomes "AB" but "A-B" stays as
        /// it is. When a character is removed, writing Text back raises TextChanged, which feeds
        /// the initials debounce.
        /// </summary>
        private void txtInitAckForMsgBody_KeyDown(object sender, KeyEventArgs e)
        {
            string text = txtInitAckForMsgBody.Text;
            if (!string.IsNullOrEmpty(text))
            {
                if (new Regex("[A-Z,a-z,0-9]").IsMatch(text.Substring(text.Length - 1, 1)))
                {

                }
                else
                {
                    text = text.Remove(text.Length - 1);
                }
                txtInitAckForMsgBody.Text = text;

                txtInitAckForMsgBody.CaretIndex = txtInitAckForMsgBody.Text.Length;
            }
        }



        #region "destructor"

        /// <summary>
        /// The finalizer reuses Dispose, so the same cleanup runs even when the owner never calls
        /// Dispose.
        /// </summary>
        ~UC_ChatReceiveMessageControl()
        {
            Dispose();
        }

        /// <summary>
        /// Clears the chat screen reference, detaches and stops the initials timer, then releases
        /// the image element references on the dispatcher.
        /// </summary>
        public void Dispose()
        {
            if (chatScreenObj != null)
            {
                chatScreenObj = null;
            }

            if (_searchTimer != null)
            {
                _searchTimer.Tick -= searchTimer_Tick;
                _searchTimer.IsEnabled = false;
                _searchTimer.Stop();
            }

            // The image fields are cleared through BeginInvoke so the work runs on the control's
            // UI thread, which matters when Dispose is reached from the finalizer thread. The
            // clearing happens later, not before Dispose returns.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    imgshare = null;
                    imgVideoPlay = null;
                    imgfile = null;
                    imgchatUserPhoto = null;
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_ChatReceiveMessageControl Dispose Image Source " + ex.Message.ToString(), LoggingLevel.Error);
                }
            }));
        }
        #endregion

        /// <summary>
        /// Keeps the delete strip 5 units narrower than the shared image. StartTimer also calls
        /// this directly with null arguments.
        /// </summary>
        private void imgshare_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                stackStrShareDelete.Width = imgshare.ActualWidth - 5;
            }
            catch (Exception ex) { }
        }

        public string AttachmentId { get; set; }

        #region "Misc Methods"
        /// <summary>
        /// The guard keeps the computed width positive; an image 4 units wide would otherwise give
        /// -1.
        /// </summary>
        private void imgshare_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (imgshare.ActualWidth > 5)
            {
                stackStrShareDelete.Width = imgshare.ActualWidth - 5;
            }
        }

        /// <summary>
        /// Decides the right-click context menu. A pending leave confirmation, selected text in the
        /// message, or a ticked delete box removes the custom menu. Otherwise, when CheckBox_Client
        /// is false and EnterpriceSetting allows deletion, the existing menu is reused or a new one
        /// is created and built for this control with false. When deletion is refused, the
        /// reference is dropped.
        /// </summary>
        private void DeleteMessageSettings()
        {

            try
            {
                if (chatScreenObj.leaveConfirmation == true ||
                    txtReceiveBlock.Selection.Text.Length > 0 ||
                    (chkDelete.IsChecked == true))
                {
                    if (moContextMenu != null)
                        moContextMenu.DeleteContextMenu(this);

                    moContextMenu = null;
                    return;
                }

                if (chatScreenObj != null && chatScreenObj.MainFrameControl != null)
                {
                    if (!chatScreenObj.CheckBox_Client())
                    {

                        if (EnterpriceSetting())
                        {
                            moContextMenu = null;
                            return;
                        }
                        if (moContextMenu == null)
                            moContextMenu = new chatContextMenu();
                        moContextMenu.CreateContextMenu(this, false);
                    }
                    else
                    {
                        if (moContextMenu != null)
                            moContextMenu.DeleteContextMenu(this);
                        moContextMenu = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl UserControl_MouseRightButtonUp" + ex.Message, LoggingLevel.Error);
            }

        }

        #endregion

        /// <summary>
        /// Right-click entry point. The delete settings are consulted only when CheckBox_Client is
        /// false; otherwise any custom menu is removed.
        /// </summary>
        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (!chatScreenObj.CheckBox_Client())
                {

                    DeleteMessageSettings();
                }
                else
                {
                    if (moContextMenu != null)
                        moContextMenu.DeleteContextMenu(this);
                    moContextMenu = null;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl UserControl_MouseRightButtonUp" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Returns true when deleting is not allowed, and callers then hide or drop the delete
        /// options. For group chats and huddles, a team setting of "A" or "U" allows deletion only
        /// for user type "S" or the conversation's creator, "N" refuses it, and any other value
        /// allows it. For other conversations, a chat setting of "U" or "N" refuses deletion and
        /// anything else allows it. Comparisons ignore case, and an exception yields false.
        /// Example: a group chat with setting "a", user type "m" and a user who is not the creator
        /// gives true.
        /// </summary>
        private bool EnterpriceSetting()
        {

            try
            {


                if (chatScreenObj.conversation.type.ToUpper() == "groupchat".ToUpper() || chatScreenObj.conversation.type.ToUpper() == "huddle".ToUpper())
                {

                    if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "A")
                    {
                        if (chatScreenObj.MainFrameControl.CurrentSite.userType.ToUpper() == "S" || chatScreenObj.conversation.creator_id == chatScreenObj.MainFrameControl.CurrentSite.UserPrimaryID)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "U")
                    {
                        if (chatScreenObj.MainFrameControl.CurrentSite.userType.ToUpper() == "S" || chatScreenObj.conversation.creator_id == chatScreenObj.MainFrameControl.CurrentSite.UserPrimaryID)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "N")
                    {
                        return true;
                    }
                }
                else
                {
                    if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "U")
                    {
                        return true;
                    }
                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "N")
                    {
                        return true;
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SendChatMessageControl EnterpriceSetting" + ex.Message, LoggingLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Deletes this message. A "UJH" message is only hidden locally, after the user answers Yes
        /// to a confirmation worded for several messages when deleteMessgaeCount is above 1. Every
        /// other message goes to sub_ChatScreen.MnuDeleteMessage, and then this control's delete
        /// box is ticked. The image, file and plain branches make the same call; they differ only
        /// in which data must be present for anything to happen.
        /// </summary>
        public void deleteMessage()
        {

            try
            {
                if (Receivemessage.subType == "UJH")
                {
                    if (chatScreenObj.deleteMessgaeCount > 1)
                    {
                        ConnectorHelper.ShowMessage("This will permanently delete the messages from the history. Are you sure you want to delete ?",
                        "FenroDor for Windows", "YesNo", "Question", chatScreenObj.MainFrameControl.tabchatscreen, "", true, false);
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("This will permanently delete the message from the history. Are you sure you want to delete this message?",
                    "FenroDor for Windows", "YesNo", "Question", chatScreenObj.MainFrameControl.tabchatscreen, "", true, false);
                    }
                    // The answer is read from ConnectorHelper.mstrResult after ShowMessage returns
                    // and compared with YES, ignoring case.
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        this.Visibility = Visibility.Collapsed;
                    }
                    return;
                }

                if (chatScreenObj != null)
                {
                    var soucecontrol = imgshare;
                    if (soucecontrol.Tag != null && soucecontrol.DataContext != null)
                    {

                        if (chatScreenObj.sub_ChatScreen != null)
                        {
                            chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
                            CheckForDeleteCheck();
                        }
                    }
                    else
                    {
                        var control = FileControl;
                        if (control.Tag != null && control.DataContext != null)
                        {

                            if (chatScreenObj.sub_ChatScreen != null)
                            {
                                chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
                                CheckForDeleteCheck();
                            }
                        }
                        else if (Receivemessage != null)
                        {
                            if (chatScreenObj.sub_ChatScreen != null)
                            {
                                chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
                                CheckForDeleteCheck();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl menuVideoImageFileDownload_Click Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Delete icon click; takes the same path as the delete menu items.
        /// </summary>
        private void imgDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                deleteMessage();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl imgDelete_MouseLeftButtonUp Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Asks for a folder and downloads the attachment into it. The SelectedPath check, not the
        /// dialog result, decides whether to go on. When FileControl is not visible, the message is
        /// treated as the image bubble and true is passed; otherwise false is passed. When
        /// CheckBox_Client is true, only the attachment URL is requested and the chosen folder is
        /// not used.
        /// </summary>
        public void SaveAsAttachment()
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                // Display the folder selection dialog box
                folderDialog.ShowDialog();

                // Perform limited validation
                if (folderDialog.SelectedPath != string.Empty)
                {
                    if (!chatScreenObj.CheckBox_Client())
                    {
                        if ((FileControl.Visibility) != Visibility.Visible)
                        {
                            chatScreenObj.DownloadChatFiles(this, Receivemessage, true, folderDialog.SelectedPath);
                        }
                        else
                        {
                            chatScreenObj.DownloadChatFiles(this, Receivemessage, false, folderDialog.SelectedPath);
                        }
                    }
                    else                                              
                    {
                        chatScreenObj.GetAttachmentURL(Receivemessage.attachmentId);
                    }                    
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl SaveAsAttachment Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void mnuSaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveAsAttachment();
        }

        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            deleteMessage();
        }

        /// <summary>
        /// Reuses mnuSave_Click, so image and file saves follow one path.
        /// </summary>
        private void mnuSaveImage_Click(object sender, RoutedEventArgs e)
        {
            mnuSave_Click(null, null);
        }

        private void mnuSaveAsImage_Click(object sender, RoutedEventArgs e)
        {
            SaveAsAttachment();
        }

        private void mnuDeleteImage_Click(object sender, RoutedEventArgs e)
        {
            deleteMessage();
        }

        /// <summary>
        /// Menu state after a download, applied to both the file and the image menus: the open and
        /// locate entries appear, the save and download entries disappear, and save-as and delete
        /// stay visible.
        /// </summary>
        public void DownloadedDone()
        {
            manuOpen.Visibility = Visibility.Visible;
            manuOpenFileloc.Visibility = Visibility.Visible;
            menuVideoFileDownload.Visibility = Visibility.Collapsed;
            mnuSave.Visibility = Visibility.Collapsed;
            mnuSaveAs.Visibility = Visibility.Visible;
            mnuDelete.Visibility = Visibility.Visible;

            manuOpenImage.Visibility = Visibility.Visible;
            manuOpenFilelocImage.Visibility = Visibility.Visible;
            menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
            mnuSaveImage.Visibility = Visibility.Collapsed;
            mnuSaveAsImage.Visibility = Visibility.Visible;
            mnuDeleteImage.Visibility = Visibility.Visible;

            imgfileupdown.Visibility = Visibility.Collapsed;
            
            FilegridMoreMenu.Visibility = Visibility.Visible;
            FilegridMoreMenuImage.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Menu state before any download: open and locate are hidden and save is offered. Like
        /// DownloadedDone, it leaves the download arrow hidden and both more menus visible.
        /// </summary>
        public void Defaultmenu()
        {
            manuOpen.Visibility = Visibility.Collapsed;
            manuOpenFileloc.Visibility = Visibility.Collapsed;
            menuVideoFileDownload.Visibility = Visibility.Collapsed;
            mnuSave.Visibility = Visibility.Visible;
            mnuSaveAs.Visibility = Visibility.Visible;
            mnuDelete.Visibility = Visibility.Visible;

            manuOpenImage.Visibility = Visibility.Collapsed;
            manuOpenFilelocImage.Visibility = Visibility.Collapsed;
            menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
            mnuSaveImage.Visibility = Visibility.Visible;
            mnuSaveAsImage.Visibility = Visibility.Visible;
            mnuDeleteImage.Visibility = Visibility.Visible;

            imgfileupdown.Visibility = Visibility.Collapsed;

            FilegridMoreMenu.Visibility = Visibility.Visible;
            FilegridMoreMenuImage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Recomputes delete visibility just before a menu item is pressed, so a change in site
        /// settings since the menu was built is respected.
        /// </summary>
        private void MenuItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (chatScreenObj != null && chatScreenObj.MainFrameControl != null)
            {
                if (EnterpriceSetting())
                {
                    mnuDelete.Visibility = Visibility.Collapsed;
                    mnuDeleteImage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    mnuDelete.Visibility = Visibility.Visible;
                    mnuDeleteImage.Visibility = Visibility.Visible;
                }
            }

        }

        /// <summary>
        /// Saves to the default location through the DownloadChatFiles overload that takes no
        /// folder, choosing between image and file the same way SaveAsAttachment does.
        /// </summary>
        private void mnuSave_Click(object sender, RoutedEventArgs e)
        {
            if (!chatScreenObj.CheckBox_Client())
            {
                if ((FileControl.Visibility) != Visibility.Visible)
                {
                    chatScreenObj.DownloadChatFiles(this, Receivemessage, true);
                }
                else
                {
                    chatScreenObj.DownloadChatFiles(this, Receivemessage, false);
                }
            }
            else
            {
                chatScreenObj.GetAttachmentURL(Receivemessage.attachmentId);
            }
        }
        /// <summary>
        /// Shows the delete check box when the site's delete settings allow it
        /// </summary>
        public void CheckForDelete()
        {
            try
            {
                chkDelete.IsEnabled = true;
                if (EnterpriceSetting())
                {
                    chkDelete.IsEnabled = false;
                    chkDelete.Visibility = Visibility.Collapsed;
                }

                // Only an enabled box that is explicitly unchecked is shown; a null
                // (indeterminate) value is not treated as unchecked. A newly shown box is
                // unselected, so select-all is cleared, with DeleteSelectAll false only while
                // chkSelectAll is reset and true again afterwards.
                if (chkDelete.IsEnabled)
                {
                    if (chkDelete.IsChecked == false)
                    {
                        chkDelete.Visibility = Visibility.Visible;
                        chatScreenObj.DeleteSelectAll = false;
                        chatScreenObj.chkSelectAll.IsChecked = false;
                        chatScreenObj.DeleteSelectAll = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckForDelete Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Unticks the box only when it is enabled and visible. Setting IsChecked raises Unchecked
        /// only when the value actually changes, so repeated calls do not lower the count twice.
        /// </summary>
        public void CheckForDeleteUncheck()
        {
            try
            {
                if (chkDelete.IsEnabled && (chkDelete.Visibility == Visibility.Visible))
                {
                    chkDelete.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Ticking counterpart of CheckForDeleteUncheck; the Checked handler then raises the
        /// screen's count by one for each real change.
        /// </summary>
        public void CheckForDeleteCheck()
        {
            try
            {
                if (chkDelete.IsEnabled && (chkDelete.Visibility == Visibility.Visible))
                {
                    chkDelete.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Lowers the screen's selected count, never below 0, and clears select-all because at
        /// least one message is now unselected. DeleteSelectAll is again held false only while the
        /// box is reset.
        /// </summary>
        private void chkDelete_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj.DeleteMessgaeCount > 0)
                {
                    chatScreenObj.DeleteMessgaeCount--;
                    chatScreenObj.DeleteSelectAll = false;
                    chatScreenObj.chkSelectAll.IsChecked = false;
                    chatScreenObj.DeleteSelectAll = true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Unchecked Ex_" + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Each tick adds one to DeleteMessgaeCount; together with the Unchecked handler this keeps
        /// the count in step with the ticked boxes.
        /// </summary>
        private void chkDelete_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                chatScreenObj.DeleteMessgaeCount++;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Checked Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Gives the id to delete when this message's box is ticked, enabled and visible, and an
        /// empty string otherwise. A "UJH" message is hidden instead and yields an empty string.
        /// The id comes from the image bubble's MessageData first, then from the file bubble's,
        /// then from the received message.
        /// </summary>
        public string GetMsgIdforDelete()
        {
            string msgid = string.Empty;
            try
            {
                if (chkDelete.IsChecked == true && chkDelete.IsEnabled && (chkDelete.Visibility == Visibility.Visible))
                {
                    if (Receivemessage.subType == "UJH")
                    {
                        Visibility = Visibility.Collapsed;
                        return msgid;
                    }

                    var soucecontrol = imgshare;
                    if (soucecontrol.Tag != null && soucecontrol.DataContext != null)
                    {
                        msgid = (soucecontrol.Tag as MessageData).msgID;
                    }
                    else
                    {
                        var control = FileControl;
                        if (control.Tag != null && control.DataContext != null)
                        {
                            msgid = (control.Tag as MessageData).msgID;
                        }
                        else if (Receivemessage != null)
                        {
                            msgid = Receivemessage.msgID;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl GetMsgIdforDelete Ex_" + ex.Message, LoggingLevel.Error);
            }
            return msgid;
        }


        /// <summary>
        /// Starts the formatting pass only on the first text change. Once _timer exists, later
        /// changes do nothing, and LookUp stops the timer after one tick. So LookUp runs once,
        /// about half a second after the first change, at background priority.
        /// </summary>
        private void txtReceiveBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_timer == null)
            {
                _timer = new DispatcherTimer(DispatcherPriority.Background);
                this._timer.Interval = System.TimeSpan.FromSeconds(0.5);
                _timer.Tick += LookUp;
                _timer.Stop();
                _timer.Start();
            }
        }

        #region "Hyperlink"



        /// <summary>
        /// Fits the message width to the chat area, using the chat tab's width when it exists and
        /// the chat screen's width otherwise. After Helper.ChangeRichtextboxWidth sets the page
        /// width, 18 units are added per emoji. If the page then exceeds 80% of the area, it is set
        /// to 60%. Example: an area of 1000 and a width of 760 with 3 emoji gives 814, which is
        /// over 800, so the width becomes 600.
        /// </summary>
        public void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null && chatScreenObj.MainFrameControl != null && txtReceiveBlock != null && txtReceiveBlock.Document != null)
                {
                    var actualChatWidth = chatScreenObj.MainFrameControl.tabchatscreen != null
                        ? chatScreenObj.MainFrameControl.tabchatscreen.ActualWidth
                        : chatScreenObj.ActualWidth;
                    Helper.ChangeRichtextboxWidth(Helper.StringFromRichTextBox(txtReceiveBlock), txtReceiveBlock, actualChatWidth,txtTotalAcknowlegedStatus, "True", chatScreenObj.ConfiguredFontSize);
                    txtReceiveBlock.Document.PageWidth = txtReceiveBlock.Document.PageWidth + (this.emojiCount * 18);

                    if (txtReceiveBlock.Document.PageWidth > (actualChatWidth - (actualChatWidth * .2)))
                        txtReceiveBlock.Document.PageWidth = (double)(actualChatWidth * .60);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl UserControl_SizeChanged Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs once after the text has settled. It stops its timer, passes the text box and
        /// message to Send_Receive_TextHelper, and replaces txtReceiveBlock with the box it
        /// returns. It then recomputes the width, because the content may have changed.
        /// </summary>
        private void LookUp(object sender, EventArgs e)
        {
            try
            {
                _timer.Stop();

                var processText = new Send_Receive_TextHelper(this, Receivemessage, txtReceiveBlock, false);
                txtReceiveBlock = processText.GetData();

                UserControl_SizeChanged(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("setSendChatMessageControl LookUp Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion

        /// <summary>
        /// Sets the delete strip to the full grid width, without the 5-unit margin used for
        /// imgshare. Whichever size handler runs last decides the width.
        /// </summary>
        private void grdshare_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (grdshare.ActualWidth > 5)
                {
                    stackStrShareDelete.Width = grdshare.ActualWidth;
                }
            }
            catch (System.Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl grdshare_SizeChanged Ex_" + ex.Message, LoggingLevel.Error);
            }
        }
    }

    #endregion UC_ChatReceiveMessageControl class
}
