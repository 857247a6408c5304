using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DorteVan.HelperClasses;
using DorteVan.WPFWindow;
using Hardcodet.Wpf.TaskbarNotification;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_MessageNotificationBalloon.xaml
    /// </summary>
    public partial class UC_MessageNotificationBalloon : UserControl
    {
        /// <summary>
        /// Mainframe control object
        /// </summary>
        private MainFrame MainFrameControl;

        /// <summary>
        /// To get taskbar to close
        /// </summary>
        public Hardcodet.Wpf.TaskbarNotification.TaskbarIcon taskbarIcon_local;

        /// <summary>
        /// To hold popup object
        /// </summary>
        public Popup popup;


        /// <summary>
        /// To check whether the balloon is closing
        /// </summary>
        private bool isClosing = false;

        /// <summary>
        /// To check whether the notification ballon is clicked
        /// </summary>
        private bool Ispopclicked = false;


        /// <summary>
        /// To number off emojis
        /// </summary>
        public int emojiCount { get; set; }

        /// <summary>
        /// To hold the pointer position for feed in notification balloon
        /// </summary>
        public int currentMessagePosition;

        /// <summary>
        /// To hold the custom notification object
        /// </summary>
        public DorteVan.Data.MessageData currentlyViewMessageData;

        /// <summary>
        /// To get value from Resource Bundle
        /// </summary>
        public ResourceBundle resBundle = ResourceBundle.GetInstance();


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pMainFrameControl"></param>
        public UC_MessageNotificationBalloon(MainFrame pMainFrameControl)
        {
            // InitializeComponent must run first, because refreshResourceBundleUI writes to named
            // elements that only exist after it.
            InitializeComponent();

            //To translate the UI elements
            refreshResourceBundleUI();

            // MainFrameControl is set after the resource refresh, so refreshResourceBundleUI must
            // not depend on it.
            this.MainFrameControl = pMainFrameControl;
            // Registers a routed handler for the balloon closing event on this control; the
            // handler body is empty.
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
        }

        /// <summary>
        /// To start the timer when mouse enter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Once CloseTaskIcon has set isClosing, hovering must not revive a balloon that is
            // already fading out.
            if (isClosing) return;
            var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);

            // the call to this method cancels the close timer
            if (taskbarIcon != null)
                taskbarIcon.ResetBalloonCloseTimer();
        }

        /// <summary>
        /// Handler for the balloon closing event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// To close the balloon completely when mouse leave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // A clicked balloon is not given a new close countdown when the pointer leaves.
            if (!Ispopclicked)
            {
                //Start timer, so that notification will be closed once it reaches maximum
                StartTimer();
            }
        }

        /// <summary>
        /// To close the popup when animation is done
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // The FadeOut storyboard only changes opacity, so the hosting popup has to be closed
            // here to actually remove it.
            Popup popup = this.Parent as Popup;
            if (popup != null)
            {
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// To start the timer till the balloon is open
        /// </summary>
        public void StartTimer()
        {
            // get the taskbar from the parent window
            var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);

            // ... and reset its close timer
            if (taskbarIcon != null)
                taskbarIcon.RestartBalloonCloseTimer(6000); // now, the popup will stay for 6000 milliseconds longer
        }

        /// <summary>
        /// Right Arrow to move forward in notification balloon
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Allows a step while position <= Count - 1, so from the last index it moves to Count.
            // ShowFeed would then index past the end, and its catch swallows the error.
            if (currentMessagePosition <= MainFrameControl.MessageControlCollection.Count - 1)
            {
                currentMessagePosition = currentMessagePosition + 1;
                ChkFeedButtonStatus(currentMessagePosition);
                ShowFeed();
            }
        }

        /// <summary>
        /// Left Arrow to go backwards in notification balloon
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stops at index 0; there is no wrap-around to the last message.
            if (currentMessagePosition > 0)
            {
                currentMessagePosition = currentMessagePosition - 1;
                ChkFeedButtonStatus(currentMessagePosition);
                ShowFeed();
            }
        }

        /// <summary>
        /// To quote a value for use inside a DataTable filter expression
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeFilterValue(string value)
        {
            // Doubling single quotes keeps a value like O'Neil from ending the quoted literal in a
            // DataTable.Select expression, giving 'O''Neil'. Null becomes an empty string.
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// To show the notification feed
        /// </summary>
        public void ShowFeed()
        {
            // With an empty collection messageData stays null and the whole display update is
            // skipped.
            DorteVan.Data.MessageData messageData = null;

            if (MainFrameControl.MessageControlCollection.Count > 0)
            {
                // currentMessagePosition must lie in 0..Count-1; an out-of-range index throws and
                // is caught below.
                messageData = MainFrameControl.MessageControlCollection[currentMessagePosition];
            }

            if (messageData != null)
            {
                try
                {
                    string msgs_from = string.Empty;

                    // For group chats the lookup key is the recipient, which is the group; for
                    // direct chats it is the sender.
                    if (messageData.type == "groupchat")
                    {
                        msgs_from = messageData.to;
                    }
                    else
                    {
                        msgs_from = messageData.from;
                    }

                    // Stays empty when the sender is unknown or the colleague list is not loaded,
                    // and then the photo branch is used.
                    string HasDefaultPhoto = string.Empty;
                    if (msgs_from != string.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {
                        var resultrow = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + EscapeFilterValue(msgs_from) + "' and chatconversation_type='" + EscapeFilterValue(messageData.type) + "'");
                        // Only the first matching row is read when there are duplicates.
                        if (resultrow.Length > 0)
                        {
                            HasDefaultPhoto = resultrow[0]["has_default_photo"].ToString();
                        }
                    }

                    long sumofdigits = 0;
                    // The comparison ignores case, so "True" or "TRUE" from the row both select
                    // the coloured placeholder.
                    if (HasDefaultPhoto != string.Empty && HasDefaultPhoto.ToUpper() == "TRUE")
                    {
                        tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Visible;
                        gridProfileImage.Visibility = System.Windows.Visibility.Hidden;
                        sumofdigits = SeldaTra.Helper.getSumOfDigits(msgs_from);
                        // The brush key is built from the digit sum, e.g. a sum of 3 gives
                        // "profilePlaceHolderGridColor3". FindResource throws when no resource has
                        // that key, and Convert.ToInt16 throws for sums above 32767.
                        tabProfilePlaceHolderGrid.Background = (SolidColorBrush)FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sumofdigits));

                        string username = SeldaTra.Helper.GetUserNameForPlaceHolder(messageData.convName, messageData.type);
                        profilePlaceHolderName.Text = username;
                    }
                    else
                    {
                        tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Hidden;
                        gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                    }

                    // Only bodies containing an anchor tag are split around their first link;
                    // other bodies are shown as they are.
                    if (messageData.body.Contains("<a target=") || messageData.body.Contains("<a href="))
                    {
                        StringBuilder strbuil = new StringBuilder();

                        List<SeldaTra.LinkItem> listLink = SeldaTra.LinkFinder.Find(messageData.body);
                        // Keeps the text before the first link; this assumes LinkFinder found at
                        // least one link, and an empty list throws.
                        strbuil.Append(messageData.body.Substring(0, messageData.body.IndexOf(listLink[0].Value))).Append(" ");
                        string clickedoremailmsg = string.Empty;

                        if (messageData.subType == "EIM")
                        {
                            clickedoremailmsg = "View Details";
                        }
                        else
                        {
                            clickedoremailmsg = "Click";
                        }

                        // The text after the link starts at index + link length and runs to the
                        // end, e.g. body length 30, link at 10 with length 12 gives 8 trailing
                        // characters.
                        int index = messageData.body.IndexOf(listLink[0].Value);
                        clickedoremailmsg += messageData.body.Substring(index + listLink[0].Value.Length, messageData.body.Length - listLink[0].Value.Length - index);
                        // "UJH" messages show the link as a Join button instead of inline text.
                        if (messageData.subType != "UJH")
                        {
                            strbuil.Append(clickedoremailmsg);
                            txtUsername.Text = string.Format("{0} says..", messageData.userName);
                            btnJoin.Visibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            btnJoin.Content = clickedoremailmsg;
                            // A label of length 1 or less gives no button.
                            if (clickedoremailmsg.Length > 1)
                            {
                                btnJoin.Visibility = System.Windows.Visibility.Visible;
                                // The button Tag holds the link href; btnJoin_Click later prefixes
                                // it with the site URL.
                                btnJoin.Tag = listLink[0].Href;
                                txtUsername.Text = messageData.userName;
                            }
                            else
                            {
                                btnJoin.Visibility = System.Windows.Visibility.Hidden;
                            }
                        }

                        SetText(strbuil.ToString());
                    }
                    else
                    {
                        //To display emoji and notification message
                        SetText(messageData.body);
                        txtUsername.Text = string.Format("{0} says..", messageData.userName);
                        btnJoin.Visibility = System.Windows.Visibility.Hidden;
                    }

                    //To display user image as thumbnail image
                    string currentstatus = SeldaTra.Helper.GetTempPath() + "\\" + messageData.from + ".png";

                    if (!System.IO.File.Exists(currentstatus))
                    {
                        currentstatus = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                    }

                    Imguser.Source = SeldaTra.Helper.GetBitmapImage(currentstatus, UriKind.RelativeOrAbsolute);

                    // Set only after a successful render; the main-grid click handler uses it to
                    // decide which chat to open.
                    currentlyViewMessageData = messageData;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// To check the page button situation
        /// </summary>
        /// <param name="pMessageCount"></param>
        public void ChkFeedButtonStatus(int pMessageCount)
        {

            // With a single message (Count - 1 == 0) both arrows are hidden. Note that an empty
            // collection gives -1 here, which takes the paging branch.
            if ((MainFrameControl.MessageControlCollection.Count - 1) != 0)
            {
                //First Message
                if (pMessageCount == 0)
                {
                    imgRight.IsEnabled = true;
                    imgLeft.IsEnabled = false;
                    imgRight.Visibility = System.Windows.Visibility.Visible;
                    imgLeft.Visibility = System.Windows.Visibility.Hidden;
                }
                //Last Message
                else if (pMessageCount == MainFrameControl.MessageControlCollection.Count - 1)
                {
                    imgLeft.IsEnabled = true;
                    imgRight.IsEnabled = false;
                    imgRight.Visibility = System.Windows.Visibility.Hidden;
                    imgLeft.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    imgRight.IsEnabled = true;
                    imgLeft.IsEnabled = true;
                    imgRight.Visibility = System.Windows.Visibility.Visible;
                    imgLeft.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                imgRight.IsEnabled = false;
                imgLeft.IsEnabled = false;
                imgRight.Visibility = System.Windows.Visibility.Hidden;
                imgLeft.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// To stop the notification popup setting
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dnshowpoup_Click(object sender, RoutedEventArgs e)
        {
            // The setting is saved before the menus are unchecked, so the choice persists even if
            // a later step throws.
            SeldaTra.DocUserConfig.document.notificationpopup = false;
            SeldaTra.DocUserConfig.SaveUserDocumentConfig();
            MainFrameControl.mainApplicationWindowObject.mnuNotificationpopup.IsChecked = false;
            MainFrameControl.footerUserControl.mnuNotificationPopup.IsChecked = false;
            var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
            if (taskbarIcon != null)
                taskbarIcon.CloseBalloon();
        }

        /// <summary>
        /// Close the ballon when X is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseTaskIcon();
        }

        /// <summary>
        /// Marks the balloon as closing before closing it, so grid_MouseEnter stops resetting the
        /// close timer.
        /// </summary>
        public void CloseTaskIcon()
        {
            try
            {
                var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                isClosing = true;
                if (taskbarIcon != null)
                {
                    if (taskbarIcon.CustomBalloon != null)
                    {
                        taskbarIcon.CloseBalloon();
                    }
                }
                else
                {
                    // Falls back to the stored icon when this control is not inside a TaskbarIcon;
                    // taskbarIcon_local must be set by then or this throws, and the exception is
                    // only logged.
                    if (taskbarIcon_local.CustomBalloon != null)
                    {
                        taskbarIcon_local.CloseBalloon();
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("CloseTaskIcon ex_ " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// To close the notification balloon and open the chat screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Maingrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Requires currentlyViewMessageData, which ShowFeed sets; a click before any feed was
            // shown does nothing.
            if (currentlyViewMessageData == null) return;
            DorteVan.Data.ConversationData cData = null;

            //Get Conversation For Current Colleague
            cData = ConversationRepository.GetConversation(currentlyViewMessageData.to);
            // When no conversation exists yet, a new one is built from the message; the type is
            // matched ignoring case, and anything other than groupchat or huddle falls back to
            // chat.
            if (cData == null)
            {
                cData = new DorteVan.Data.ConversationData(string.Empty);
                cData.id = currentlyViewMessageData.to.ToString();
                cData.userID = currentlyViewMessageData.from.ToString();

                if (currentlyViewMessageData.type.ToUpper() == "groupchat".ToUpper())
                {
                    cData.type = "groupchat";
                    // Group and huddle chats take the conversation name, direct chats take the
                    // sender's user name.
                    cData.userName = currentlyViewMessageData.convName.ToString();
                }
                else if (currentlyViewMessageData.type.ToUpper() == "huddle".ToUpper())
                {
                    cData.type = "huddle";
                    cData.userName = currentlyViewMessageData.convName.ToString();
                }
                else
                {
                    cData.type = "chat";
                    cData.userName = currentlyViewMessageData.userName;
                }
            }
            // The chat screen is opened first, then the main window's balloon is closed.
            MainFrameControl.DisplayChatScreen(cData);
            if (MainFrameControl.mainApplicationWindowObject.MyNotifyIcon != null)
            {
                MainFrameControl.mainApplicationWindowObject.MyNotifyIcon.CloseBalloon();
            }

        }

        /// <summary>
        /// To refresh the UI based on the chosen language
        /// </summary>
        public void refreshResourceBundleUI()
        {
            // The same resource colour is used for the outer border, the setting divider and the
            // settings bar background.
            brdMsgNotification.BorderBrush = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            brdSetting.BorderBrush = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            grdSetting.Background = new SolidColorBrush(SeldaTra.Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        /// <summary>
        /// To join the huddle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnJoin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (btnJoin.Tag != null && btnJoin.Tag.ToString().Length > 0)
                {
                    string huddlelink = MainFrameControl.CurrentSite.URL + btnJoin.Tag.ToString();

                    if (!huddlelink.StartsWith("http"))
                    {
                        huddlelink = "https://" + huddlelink;
                    }
                    // After the concatenation and prefix above, huddlelink is never empty here, so
                    // this check always passes.
                    if (!string.IsNullOrEmpty(huddlelink))
                    {
                        SeldaTra.Helper.StartProcess(huddlelink, string.Empty, false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("btnJoin_Click ex_ " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// To set content in the HTML text area and apply parser and formatting for the content
        /// </summary>
        /// <param name="strBodyMessage">Message Content to the Notification</param>
        internal void SetText(string strBodyMessage)
        {
            try
            {
                // A temporary message that carries only the body is enough for the text helper to
                // format it.
                DorteVan.Data.MessageData dataMessage = new DorteVan.Data.MessageData();
                dataMessage.body = strBodyMessage;

                Send_Receive_TextHelper strHelp = new Send_Receive_TextHelper(this, dataMessage, rtbNotificationBody, false);

                // The helper's returned box replaces the field reference; only the box the helper
                // fills is what ends up on screen.
                rtbNotificationBody = strHelp.GetData();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetText ex_ " + ex.Message, SeldaTra.LoggingLevel.Error);
            }
        }
    }
}
