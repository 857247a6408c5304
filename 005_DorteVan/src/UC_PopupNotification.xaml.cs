/*
 * Shows one notification feed item inside a taskbar balloon popup, taking its data from the feed
 * collection owned by the main frame's notification control. A constructor stores that shared
 * collection and a start index. ShowFeed then picks the item, chooses a profile photo or a
 * coloured placeholder from the colleague table, and renders the content through GetIndentFeed,
 * which turns @mentions into styled chips when mention tags are loaded. The arrow handlers move
 * FeedCount, clear the current item and refresh the arrows before calling ShowFeed again.
 * Ispopclicked records whether the item was clicked open, and ClosePopup, mouse leave and
 * WebBrowserControlPopup_Closed use it to choose between tearing down the opened view and
 * restarting the balloon close timer.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Timers;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Interop;
using System.Web;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using SeldaTra;
using Hardcodet.Wpf.TaskbarNotification;
using System.Diagnostics;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using GalaSoft.MvvmLight.Command;
using System.Text.RegularExpressions;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_PopupNotification.xaml
    /// </summary>
    public partial class UC_PopupNotification : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind to BalloonText; the default value
        /// is an empty string.
        /// </summary>
        public static readonly DependencyProperty BalloonTextProperty =
         DependencyProperty.Register("BalloonText", typeof(string), typeof(UC_PopupNotification),
           new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Set in the constructor and read everywhere else: it supplies the feed collection, the
        /// colleague table, the mention tags and the notification control.
        /// </summary>
        private readonly MainFrame MainFrameControl;
        /// <summary>
        /// Index into notificationControlCollection of the feed being shown. It starts at the
        /// constructor's NotificationIndex and is moved by the arrow handlers.
        /// </summary>
        public int FeedCount;
        /// <summary>
        /// Set once CloseTaskIcon starts, so that hovering during closing does not reset the
        /// balloon timer in grid_MouseEnter.
        /// </summary>
        private bool isClosing;

        /// <summary>
        /// True after the notification is clicked. It decides whether ClosePopup runs its teardown
        /// and whether mouse leave restarts the timer or calls StartIntercepting instead.
        /// </summary>
        bool Ispopclicked = false;

        /// <summary>
        /// Holds the same collection reference as the notification control's list, so items added
        /// or removed there change the Count checks here.
        /// </summary>
        public ObservableCollection<UcNotificationFeedControl> notificationControlCollection;
        private int NotificationIndex;

        public Popup popup;
        /// <summary>
        /// Used instead of the parent taskbar icon when GetParentTaskbarIcon returns null, in
        /// CloseTaskIcon, dnshowpoup_Click and grid_MouseEnter.
        /// </summary>
        public TaskbarIcon taskbarIcon_local;
        /// <summary>
        /// The feed item currently displayed. When it is null, ShowFeed takes the item at
        /// FeedCount, which is why the arrow handlers clear it before reloading.
        /// </summary>
        public UcNotificationFeedControl uc;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        /// <summary>
        /// Opens the popup at a collection index. The right arrow (previous feed) starts disabled
        /// and collapsed, while the left arrow keeps its XAML state. Any exception during setup is
        /// shown in a message box instead of being thrown.
        /// </summary>
        public UC_PopupNotification(MainFrame MainFrameControl, int NotificationIndex)
        {
            try
            {
                // Load the page components from the UserControl xaml file

                InitializeComponent();
                // Runs right after InitializeComponent because it writes to named XAML borders
                // that only exist from then on.
                refreshResourceBundleUI();
                this.MainFrameControl = MainFrameControl;
                // Needs MainFrameControl.NotificationControl to exist already; otherwise the
                // exception ends up in the message box below.
                this.notificationControlCollection = this.MainFrameControl.NotificationControl.notificationControlCollection;

                imgRight.IsEnabled = false;
                imgRight.Visibility = Visibility.Collapsed;

                this.FeedCount = NotificationIndex;

                // ShowFeed must follow the collection and FeedCount assignments, since it reads
                // both.
                ShowFeed();
                TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error - PopupNotification");
            }
        }

        /// <summary>
        /// Shows one given feed item. Both arrow grids are collapsed, so no navigation is offered.
        /// Because uc is set first, ShowFeed displays this item instead of looking one up by index.
        /// </summary>
        public UC_PopupNotification(MainFrame MainFrameControl, int NotificationIndex, UcNotificationFeedControl pNotificationFeedControl)
        {
            try
            {
                // Load the page components from the UserControl xaml file

                InitializeComponent();
                refreshResourceBundleUI();
                this.MainFrameControl = MainFrameControl;
                this.notificationControlCollection = this.MainFrameControl.NotificationControl.notificationControlCollection;
                this.uc = pNotificationFeedControl;
                gridimgRight.Visibility = Visibility.Collapsed;
                gridimgLeft.Visibility = Visibility.Collapsed;
                imgRight.IsEnabled = false;
                imgRight.Visibility = Visibility.Collapsed;

                this.FeedCount = NotificationIndex;

                ShowFeed();
                TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Error - PopupNotification");
            }
        }

        public string strFeedCategory { get; set; }

        /// <summary>
        ///     This Method is get feed
        /// </summary>

        public void ShowFeed()
        {
            // Nothing is rendered when the collection is empty or FeedCount is negative. An index
            // at or past Count would throw from the indexer.
            if ((notificationControlCollection.Count > 0) && (FeedCount >= 0))
            {
                // An item passed to the constructor takes precedence over the index.
                if (uc == null)
                    uc = notificationControlCollection[FeedCount];

                if (uc != null)
                {
                    String strUserID = uc.SenderUserId;
                    string strUserImage = String.Empty;
                    string strProfileImgVisibility = String.Empty;
                    string strUserName = String.Empty;
                    // Single quotes in the sender ID are doubled so the DataTable filter string
                    // stays well formed, for example ab'c becomes ab''c. Only rows whose
                    // conversation type is chat match. A null ID passes the empty check, and the
                    // ?? turns it into an empty string inside the filter.
                    if (strUserID != String.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {
                        DataRow[] arrUserInfoRow = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + (strUserID ?? String.Empty).Replace("'", "''") + "' and chatconversation_type='chat'");
                        if (arrUserInfoRow.Length > 0)
                        {
                            strUserImage = arrUserInfoRow[0]["has_default_photo"].ToString();
                        }
                    }

                    if (strUserID != String.Empty && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {
                        // This lookup also reads the placeholder visibility flag and the screen
                        // name (both upper-cased), and it overwrites the photo flag set above.
                        DataRow[] rowsUserImage = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + (strUserID ?? String.Empty).Replace("'", "''") + "' and chatconversation_type='chat'");
                        if (rowsUserImage.Length > 0)
                        {
                            strUserImage = rowsUserImage[0]["has_default_photo"].ToString();
                            strProfileImgVisibility = rowsUserImage[0]["gridProfileImageVisibility"].ToString().ToUpper();
                            strUserName = rowsUserImage[0]["chatScreenname"].ToString().ToUpper();
                        }
                    }
                    // Falls back to the feed item's own user name when no colleague row was found.
                    if (strUserName == String.Empty)
                    {
                        strUserName = uc.UserName;
                    }
                    long sumOfDigits = 0;
                    // The placeholder is shown when no photo flag was found, when
                    // has_default_photo reads "true" in any letter case, or when the colleague row
                    // marks the profile image grid as collapsed. Otherwise the photo grid is
                    // shown.
                    if (strUserImage == String.Empty || strUserImage.ToUpper() == "TRUE" || strProfileImgVisibility.ToUpper() == "collapsed".ToUpper())
                    {
                        tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Visible;
                        gridProfileImage.Visibility = System.Windows.Visibility.Hidden;
                        sumOfDigits = SeldaTra.Helper.getSumOfDigits(strUserID);
                        // The value from getSumOfDigits, converted to Int16, is appended to the
                        // resource key, so 7 selects profilePlaceHolderGridColor7. FindResource
                        // throws if no resource has that key.
                        tabProfilePlaceHolderGrid.Background = (SolidColorBrush)this.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sumOfDigits));
                        string userName = strUserName;
                        String prifileUserName = SeldaTra.Helper.GetUserNameForPlaceHolder(userName, "chat");
                        profilePlaceHolderName.Text = prifileUserName;
                    }
                    else
                    {
                        tabProfilePlaceHolderGrid.Visibility = System.Windows.Visibility.Hidden;
                        gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                    }
                    // Refreshes the read marker, body and tooltip, then reuses the feed control's
                    // image source so both show the same picture.
                    ReadUnreadVisiblity();
                    GetIndentFeed(uc.UserName, uc.Content, uc.NotificationToolTip);
                    Imguser.Source = uc.UserImage.Source;

                }
                // Follows visibility changes of the feed item's own unread marker, so marking it
                // read elsewhere also updates this popup through ReadUnreadVisiblity.
                uc.imgReadUnread.IsVisibleChanged += new DependencyPropertyChangedEventHandler(imgReadUnread_IsVisibleChanged);
            }
        }

        void imgReadUnread_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ReadUnreadVisiblity();
        }

        /// <summary>
        /// Copies the item's IsUnReadFeed flag onto this popup's marker; uc must already be set.
        /// </summary>
        public void ReadUnreadVisiblity()
        {

            if (uc.IsUnReadFeed)
            {
                imgReadUnread.Visibility = Visibility.Visible;
            }
            else
            {
                imgReadUnread.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        ///     This Method is to show notification
        /// </summary>

        public void GetIndentFeed(string pstrUserName, string pstrContent, string notificationToolTip)
        {
            // Empty content skips this whole block, so the body keeps what was rendered before.
            // Null content passes this test, clears the body and merges mention data, but the
            // IsNullOrEmpty check below then renders nothing.
            if (pstrContent != string.Empty)
            {
                NotificationBody.Blocks.Clear();
                // Called before MentionTags is read in the check below.
                MainFrameControl.MergeMentionTagsData();

                if (!string.IsNullOrEmpty(pstrContent))
                {
                    // Mentions are only formatted when the text contains '@' and the mention table
                    // exists. Otherwise the whole content goes in as one plain run.
                    if (pstrContent.Contains("@") && MainFrameControl.MentionTags != null)
                    {
                        FormatMentionsUi(pstrContent);
                    }
                    else
                    {
                        var rtag = GetNewParagraph();
                        rtag.Inlines.Add(GetNewRun(pstrContent));
                        NotificationBody.Blocks.Add(rtag);
                    }
                }
            }
            // With tooltip text, the tooltip is placed to the left of the control and stays up for
            // 7000 ms. Without text, the tooltip on Maingrid is disabled.
            if (!string.IsNullOrEmpty(notificationToolTip) && notificationToolTip != "")
            {
                ToolTipService.SetPlacementTarget(Maingrid, this);
                ToolTipService.SetPlacement(Maingrid, System.Windows.Controls.Primitives.PlacementMode.Left);
                ToolTipService.SetShowDuration(Maingrid, 7000);
                tooltiptextblock.Text = notificationToolTip;
            }
            else
            {
                ToolTipService.SetIsEnabled(Maingrid, false);
            }
        }

        /// <summary>
        ///     This Method is navigate forward feed
        /// </summary>
        private void imgLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Moves to the next index, toward the end of the collection, and does nothing on the
            // last item. ClosePopup runs first to tear down any opened view, and uc is cleared so
            // ShowFeed reads the new index.
            if (FeedCount != notificationControlCollection.Count - 1)
            {
                FeedCount++;
                ClosePopup();
                uc = null;
                ChkFeedButtonStatus();
                ShowFeed();
            }
        }

        /// <summary>
        ///     This Method is navigate previous feed
        /// </summary>
        private void imgRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Moves to the previous index and does nothing at index 0, using the same close,
            // clear, arrow update and reload order as the forward handler.
            if (FeedCount != 0)
            {
                FeedCount--;
                ClosePopup();
                uc = null;
                ChkFeedButtonStatus();
                ShowFeed();
            }
        }

        /// <summary>
        ///     This Method is to enable & disable navigation button
        /// </summary>

        public void ChkFeedButtonStatus()
        {
            // There are three states. At index 0 only the left arrow shows and the push channel's
            // QNotifyIcon flag is cleared. At the last index only the right arrow shows. Otherwise
            // both show. With a single item, index 0 matches first, so the left arrow shows, but
            // its handler does nothing because 0 is also the last index.
            if (FeedCount == 0)
            {
                imgRight.IsEnabled = false;
                imgLeft.IsEnabled = true;
                imgRight.Visibility = Visibility.Collapsed;
                imgLeft.Visibility = Visibility.Visible;
                MainFrameControl.pushChannel.QNotifyIcon = false;
                gridimgRight.Visibility = Visibility.Collapsed;
                gridimgLeft.Visibility = Visibility.Visible;
            }
            else if (FeedCount == notificationControlCollection.Count - 1)
            {
                imgLeft.IsEnabled = false;
                imgRight.IsEnabled = true;
                imgRight.Visibility = Visibility.Visible;
                imgLeft.Visibility = Visibility.Collapsed;
                gridimgRight.Visibility = Visibility.Visible;
                gridimgLeft.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgRight.IsEnabled = true;
                imgLeft.IsEnabled = true;
                imgRight.Visibility = Visibility.Visible;
                imgLeft.Visibility = Visibility.Visible;
                gridimgRight.Visibility = Visibility.Visible;
                gridimgLeft.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        ///     This Method is to show & hide popup notification
        /// </summary>
        private void dnshowpoup_Click(object sender, RoutedEventArgs e)
        {
            // Turns notification popups off for the user: it saves the setting, unchecks both menu
            // entries that mirror it, then closes the balloon.
            DocUserConfig.document.notificationpopup = false;
            SeldaTra.DocUserConfig.SaveUserDocumentConfig();
            MainFrameControl.mainApplicationWindowObject.mnuNotificationpopup.IsChecked = false;
            MainFrameControl.footerUserControl.mnuNotificationPopup.IsChecked = false;
            TaskbarIcon taskIcon = TaskbarIcon.GetParentTaskbarIcon(this) ?? taskbarIcon_local;
            // Falls back to the local taskbar icon when there is no parent, as CloseTaskIcon does.
            if (taskIcon != null)
                taskIcon.CloseBalloon();

        }

        /// <summary>
        ///     This Method is called when a notification balloon starts closing.
        /// </summary>

        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        ///     This Method is close notification popup when click on cross button
        /// </summary>

        private void imgClose_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CloseTaskIcon();
        }

        public void CloseTaskIcon()
        {
            try
            {
                // Hides the progress bar and tears down any clicked view before marking the
                // control as closing. The balloon is closed only when a custom balloon is present,
                // on the parent taskbar icon or else the local one. Exceptions are logged, not
                // thrown.
                SearchProgressBar.Visibility = System.Windows.Visibility.Hidden;
                ClosePopup();
                TaskbarIcon taskIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                isClosing = true;
                if (taskIcon != null)
                {
                    if (taskIcon.CustomBalloon != null)
                    {
                        taskIcon.CloseBalloon();
                    }
                }
                else
                {
                    if (taskbarIcon_local.CustomBalloon != null)
                    {
                        taskbarIcon_local.CloseBalloon();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CloseTaskIcon ex_ " + ex.Message, LoggingLevel.Debug, null, true);
            }
        }

        /// <summary>
        ///     MouseEnter Method to reset popup timer
        /// </summary>
        private void grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hovering while the control is not closing resets the countdown, so the balloon stays
            // open while the pointer is over it.
            if (isClosing)
                return;

            TaskbarIcon taskIcon = TaskbarIcon.GetParentTaskbarIcon(this) ?? taskbarIcon_local;
            if (taskIcon != null)
                taskIcon.ResetBalloonCloseTimer();
        }

        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // Closes the hosting Popup when the fade-out ends. The cast throws if the parent is
            // some other element, and a null parent is ignored.
            Popup pp = (Popup)this.Parent;
            if (pp != null)
            {
                pp.IsOpen = false;
            }
        }

        /// <summary>
        ///     MouseLeave Method to enable popup timer
        /// </summary>
        private void grid_MouseLeave_1(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // On leave, a popup that was not clicked restarts the close timer; a clicked popup
            // calls the notification control's StartIntercepting instead.
            if (this.Ispopclicked == false)
            {
                StartTimer();
            }
            else
            {
                MainFrameControl.NotificationControl.StartIntercepting();
            }
        }

        public void StartTimer()
        {
            // Queued on the control's dispatcher so the restart runs on the UI thread. It gives
            // the balloon 6000 ms before closing, and only the parent taskbar icon is used here,
            // not taskbarIcon_local.
            this.Dispatcher.BeginInvoke(new MainFrame.UpdateDelegate(() =>
            {
                TaskbarIcon taskIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                if (taskIcon != null)
                {
                    taskIcon.RestartBalloonCloseTimer(6000);
                }

            }));
        }

        /// <summary>
        ///     This Method is to click on Notification
        /// </summary>
        private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked flag is set before the hand-off. The shared feed browser is deactivated,
            // then the notification control opens the item anchored to Maingrid.
            Ispopclicked = true;
            if (UC_NotificationFeedsList.FeedWebBrowser != null)
            {
                UC_NotificationFeedsList.FeedWebBrowser.ChromiumBrowser_Deactivated(null, null);
            }

            MainFrameControl.NotificationControl.NotificationClick(Maingrid, uc, this);
        }

        public void ClosePopup()
        {
            // Acts only after a click. The flag is reset first, so repeated calls do nothing, and
            // then the opened view is closed and the feed browser deactivated.
            if (Ispopclicked == true)
            {
                Ispopclicked = false;
                if (MainFrameControl.NotificationControl != null)
                {
                    MainFrameControl.NotificationControl.PopUpCloseProcess();
                }
                if (UC_NotificationFeedsList.FeedWebBrowser != null)
                {
                    UC_NotificationFeedsList.FeedWebBrowser.ChromiumBrowser_Deactivated(null, null);
                }
            }

        }

        public void WebBrowserControlPopup_Closed(object sender, EventArgs e)
        {
            // When the opened view closes, the timer restarts if the pointer is off grid. The
            // clicked flag is cleared if the pointer is off Maingrid, so the next mouse leave
            // takes the timer path.
            if (Ispopclicked == true && grid.IsMouseOver == false)
            {
                StartTimer();
            }
            if (Maingrid.IsMouseOver == false && Ispopclicked == true)
            {
                Ispopclicked = false;
            }
        }

        private void imgReadUnread_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Hides the marker at once, then reports the item as read to the notification control
            // together with the name of the source screen.
            imgReadUnread.Visibility = Visibility.Collapsed;
            MainFrameControl.NotificationControl.markasReadClicked(uc, "PopupControlScreen");
        }

        public void SetNotifyIconUnreadcount()
        {
            // The badge is hidden when the header's unread count text is exactly "0"; otherwise
            // that text is copied onto it.
            if (MainFrameControl.headertabUserControl.UnreadFeedsCount.Text == "0")
            {
                Unreadnoticount.Visibility = Visibility.Hidden;
            }
            else
            {
                Unreadnoticount.Visibility = Visibility.Visible;
                Unreadnoticount.Text = MainFrameControl.headertabUserControl.UnreadFeedsCount.Text;
            }
        }

        public void refreshResourceBundleUI()
        {
            // Both borders take the colour named by DefaultMSForegroundColor in the common
            // resource bundle.
            brdPopupNotification.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
            brdSetting.BorderBrush = new SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }

        public string BalloonText
        {
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }

        #region "Notification Mention Control"

        /// <summary>
        /// Wraps a UI element so it can sit inline within a paragraph, vertically centred on the
        /// text line.
        /// </summary>
        private static InlineUIContainer GetNewInlineUiContainer(UIElement childObject)
        {
            return new InlineUIContainer()
            {
                BaselineAlignment = BaselineAlignment.Center,
                Child = childObject
            };
        }

        /// <summary>
        /// Plain and mention content both use this factory, so every body paragraph gets the same
        /// LineHeight of 0.04.
        /// </summary>
        private static Paragraph GetNewParagraph()
        {
            return new Paragraph()
            {
                LineHeight = 0.04
            };
        }

        private static Run GetNewRun(string text)
        {
            return new Run()
            {
                Text = text
            };
        }

        /// <summary>
        /// Mention labels use WrapWithOverflow text wrapping.
        /// </summary>
        private static TextBlock GetNewTextBlock(string textBlock)
        {
            return new TextBlock()
            {
                Text = textBlock,
                TextWrapping = TextWrapping.WrapWithOverflow,
            };
        }

        private void FormatMentionsUi(string notificationContent)
        {
            // Every run of whitespace, including line breaks, becomes one space before the split.
            // For example, "Hi\n @ann, see" becomes "Hi @ann, see", so the CR/LF split below
            // yields a single paragraph.
            notificationContent = Regex.Replace(notificationContent, @"\s+", " ").Trim();
            if (!string.IsNullOrEmpty(notificationContent))
            {
                String[] paragraphs = notificationContent.Split(new char[] { '\r', '\n' });
                Paragraph tag;

                foreach (String paragraph in paragraphs)
                {
                    tag = GetNewParagraph();

                    // Words without '@' build up in tempStr, each with a trailing space. Before a
                    // '@' word is handled, the pending text is written as a run so the word order
                    // is kept.
                    String[] word = paragraph.Split(' ');
                    String tempStr = String.Empty;
                    foreach (String w in word)
                    {
                        String NotificationWord = w;
                        if (NotificationWord.Contains("@"))
                        {
                            var IsCommaPresent = false;
                            var IsAposPresent = false;
                            // A trailing comma is stripped first, then a trailing 's. For example,
                            // "@ann's," becomes "@ann's" and then "@ann".
                            if (NotificationWord.EndsWith(","))
                            {
                                NotificationWord = NotificationWord.Substring(0, NotificationWord.Length - 1);
                                IsCommaPresent = true;
                            }
                            if (NotificationWord.EndsWith("'s"))
                            {
                                NotificationWord = NotificationWord.Substring(0, NotificationWord.Length - 2);
                                IsAposPresent = true;
                            }

                            if (!String.IsNullOrEmpty(tempStr))
                            {
                                tag.Inlines.Add(GetNewRun(tempStr));
                                tempStr = "";
                            }
                            bool IsAddedMentionTag = false;
                            // Scans MentionTags in order and matches "@" plus UserMention without
                            // regard to case; the first match wins. A matched word becomes a chip
                            // followed by two inline strings, the comma or a space and then "'s "
                            // or a space, so "@ann," yields the chip, "," and " ".
                            for (int i = 0; i < MainFrameControl.MentionTags.Rows.Count; i++)
                            {
                                if (NotificationWord.Equals("@" + MainFrameControl.MentionTags.Rows[i]["UserMention"], StringComparison.OrdinalIgnoreCase))
                                {
                                    Border border = GetMentionControl(MainFrameControl.MentionTags.Rows[i]);
                                    tag.Inlines.Add(GetNewInlineUiContainer(border));
                                    tag.Inlines.Add(IsCommaPresent ? "," : " ");
                                    tag.Inlines.Add(IsAposPresent ? "'s " : " ");
                                    IsAddedMentionTag = true;
                                    break;
                                }
                            }
                            // An unmatched '@' word goes back into the plain text in its stripped
                            // form, without the removed comma or 's.
                            if (!IsAddedMentionTag)
                            {
                                tempStr = string.Format("{0}{1} ", tempStr, NotificationWord);
                            }
                        }
                        else
                        {
                            tempStr = string.Format("{0}{1} ", tempStr, w);
                        }
                    }

                    // Writes the plain text left after the last word.
                    if (!String.IsNullOrEmpty(tempStr))
                    {
                        tag.Inlines.Add(GetNewRun(tempStr));
                    }

                    NotificationBody.Blocks.Add(tag);
                }
            }
        }

        private Border GetMentionControl(DataRow mention)
        {
            // The chip shows HumanMention. A row whose Id equals Constants.LOGGED_IN_USER_ID gets
            // the logged-in-user brushes, other rows get the general mention brushes, and the
            // border has rounded 3-unit corners with padding.
            var txt = GetNewTextBlock(mention["HumanMention"].ToString());
            var isLoggedInUser = mention["Id"].ToString() == Constants.LOGGED_IN_USER_ID;
            var backgroundBrush = (SolidColorBrush)(isLoggedInUser ? this.FindResource("MentionText_BackgroundColor_ForLoggedInUser") : this.FindResource("MentionText_BackgroundColor_ForUser"));
            var foregroundBrush = (SolidColorBrush)(isLoggedInUser ? this.FindResource("MentionText_ForegroundColor_ForLoggedInUser") : this.FindResource("MentionText_ForegroundColor_ForUser"));
            txt.Foreground = foregroundBrush;
            Border border = new Border()
            {
                CornerRadius = new CornerRadius(3),
                Padding = new Thickness(3, 2, 3, 2),
                Background = backgroundBrush,
                Child = txt
            };
            return border;
        }
        #endregion
    }
}
