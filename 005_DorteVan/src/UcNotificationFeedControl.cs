#region

using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DorteVan.HelperClasses;
using DorteVan.WPFWindow;
using SeldaTra;

#endregion

namespace DorteVan
{
    /// <summary>
    ///     Interaction logic for NotificationFeedControl.xaml
    /// </summary>
    public partial class UcNotificationFeedControl : UserControl, IDisposable
    {
        public delegate void CustomnotificationClickedHandler(object sender, EventArgs e);

        public string Content;
        public bool IsProfileImageSet;
        public string NotificationToolTip;
        public string UserName;

        private Send_Receive_TextHelper send_Receive_TextHelper;

        public UcNotificationFeedControl(MainFrame mainFrameControl)
        {
            InitializeComponent();
            MainFrameControl = mainFrameControl;
            showContactCard = true;
            donotOpenBrowser = false;
        }

        public string FlyOutUrl { get; set; }

        public event CustomnotificationClickedHandler CustomNotificationClicked;

        public string FeedId { get; set; }

        public string FeedMLink { get; set; }

        public bool IsUnReadFeed { get; set; }

        public MainFrame MainFrameControl { get; set; }

        public string SenderUserId { get; set; }

        public string SenderUserProfileImageUrl { get; set; }

        public string StrFeedCategory { get; set; }

        public string StrPresenceStatus { get; set; }

        public string StrStatus { get; set; }

        public bool showContactCard { get; set; }

        public bool donotOpenBrowser { get; set; }

        /// <summary>
        ///     Creates new NotificationFeedControl using the specified data.
        /// </summary>
        public void CreateNotificationBodyControl(string userName, string notificationContent,
            string notificationToolTip,
            string notificationType, string senderUserId, string imageUrl)
        {
            try
            {
                // notificationContent - Content
                UserName = userName;

                // An empty body falls back to the tooltip text, so a feed with only a tooltip
                // still shows something.
                if (string.IsNullOrEmpty(notificationContent))
                {
                    Content = notificationToolTip;
                }
                else
                {
                    Content = notificationContent;
                }

                NotificationToolTip = notificationToolTip;
                SenderUserId = senderUserId;
                // The image and the placeholder carry this control in Tag, so code holding either
                // element can reach the feed entry.
                UserImage.Tag = this;
                TabProfilePlaceHolderGrid.Tag = this;
                SenderUserProfileImageUrl = imageUrl;

                // Mention tags are merged before MentionTags is checked, because that check and
                // FormatMentionsUi both read the merged table.
                MainFrameControl.MergeMentionTagsData();

                if (!string.IsNullOrEmpty(Content))
                {
                    // Only this null check protects FormatMentionsUi, which reads MentionTags.Rows
                    // without checking for null.
                    if (Content.Contains("@") && MainFrameControl.MentionTags != null)
                    {
                        FormatMentionsUi(Content);
                    }
                    else
                    {
                        var paragraph = GetNewParagraph();
                        paragraph = GetMessages(Content, paragraph);
                        NotificationBody.Blocks.Add(paragraph);
                    }
                }

                if (!string.IsNullOrEmpty(notificationToolTip))
                {
                    // The tooltip opens to the left of the entry and stays for 10000 ms, which is
                    // 10 seconds.
                    ToolTipService.SetPlacementTarget(LayoutControlRoot, LayoutControlRoot);
                    ToolTipService.SetPlacement(LayoutControlRoot, PlacementMode.Left);
                    ToolTipService.SetShowDuration(LayoutControlRoot, 10000);
                    tooltiptextblock.Text = notificationToolTip;
                }
                else
                {
                    // With no tooltip text the tooltip is switched off, so an empty box never
                    // appears on hover.
                    ToolTipService.SetIsEnabled(LayoutControlRoot, false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CreateNotificationBodyControl Ex_::" + ex.Message, true);
            }
        }

        public Paragraph GetMessages(string msg, Paragraph para)
        {
            try
            {
                // A new helper is made on every call, and the result is kept in the field.
                send_Receive_TextHelper = new Send_Receive_TextHelper();
                if (send_Receive_TextHelper != null)
                {
                    return send_Receive_TextHelper.GetMessageWithEmoji(msg, para);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_InboxControl GetMessages = " + ex.Message);
            }
            // If emoji parsing throws, the paragraph passed in is returned unchanged.
            return para;
        }

        internal void LoadSearchProgressBar(bool isVisible)
        {
            // The grid is cleared first, so it never holds more than one progress bar, and passing
            // false only removes it.
            profileImageAnimationGrid.Children.Clear();
            if (isVisible)
            {
                var innerProgressBar = new CircularProgressBar();
                innerProgressBar.Height = 24;
                innerProgressBar.Margin = new Thickness(5, 0, 0, 0);
                innerProgressBar.VerticalAlignment = VerticalAlignment.Center;
                profileImageAnimationGrid.Children.Add(innerProgressBar);
            }
        }

        private void imgReadUnread_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Showing or hiding the read/unread icon changes which feeds count as unread, so the
            // "mark all as read" menu is refreshed.
            MainFrameControl.NotificationControl.setMarkAllAsReadMenu();
        }

        private void LayoutControlRoot_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Equals(sender as Image, imgReadUnread))
            {
                // Handling the tunnelling event stops the bubbling MouseLeftButtonUp on
                // LayoutControlRoot, so clicking the icon does not also count as a click on the
                // entry.
                e.Handled = true;
                //when user clicks on read/unread button
                MainFrameControl.NotificationControl.markasReadClicked(this, "FeedControlScreen");
            }
        }

        private void usenamewrapPanelgrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // donotOpenBrowser suppresses the click event to the host, but the reply check below
            // still runs.
            if (CustomNotificationClicked != null && !donotOpenBrowser)
            {
                //when user clicks on the control,open the browser
                CustomNotificationClicked.Invoke(this, e);
            }

            // The reply window is offered only when the current site has messages enabled.
            if (MainFrameControl.CurrentSite.domain_enable_messages)
            {
                CheckUser();
            }
        }

        private void CheckUser()
        {
            try
            {
                // its private message?, then open compose window
                if (StrFeedCategory == "SPD" && MainFrameControl != null &&
                    MainFrameControl.chatColleaguesListControl != null
                    && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    // Single quotes are doubled for the DataTable filter syntax, for example
                    // O'Neil becomes O''Neil, and a null id becomes an empty string.
                    var rowBro =
                        MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" +
                            (SenderUserId ?? string.Empty).Replace("'", "''") + "' and chatconversation_type='chat'");
                    if (rowBro.Count() > 0)
                    {
                        var composeWindow = new ComposeWindow(MainFrameControl, "PRIVATEMESSAGE", SenderUserId, "", "",
                            "False");
                        // ShowDialog blocks until the compose window closes.
                        composeWindow.ShowDialog();
                    }
                }
            }
            catch (Exception Exe)
            {
            }
        }

        private static InlineUIContainer GetNewInlineUiContainer(UIElement childObject)
        {
            return new InlineUIContainer {BaselineAlignment = BaselineAlignment.Center, Child = childObject};
        }

        private static Paragraph GetNewParagraph()
        {
            return new Paragraph() {LineHeight = 0.04};
        }

        private static Run GetNewRun(string text)
        {
            return new Run() {Text = text};
        }

        private static TextBlock GetNewTextBlock(string textBlock)
        {
            return new TextBlock() {Text = textBlock, TextWrapping = TextWrapping.WrapWithOverflow};
        }

        private void FormatMentionsUi(string notificationContent)
        {
            // All whitespace runs, line breaks included, collapse to a single space, so "Hi\r\n
            // @bob" becomes "Hi @bob".
            notificationContent = Regex.Replace(notificationContent, @"\s+", " ").Trim();

            if (!string.IsNullOrEmpty(notificationContent))
            {
                var lines = notificationContent.Split(new[] {'\r', '\n'});

                foreach (var line in lines)
                {
                    var paragraph = GetNewParagraph();

                    var words = line.Split(new[] {' '});

                    var normalText = string.Empty;
                    foreach (var wd in words)
                    {
                        var word = wd;
                        if (word.Contains("@"))
                        {
                            var isTailPersent = false;
                            var isPosesive = false;

                            // The trailing comma is removed before the possessive, so "@bob's,"
                            // becomes "@bob" with both flags set.
                            if (word.EndsWith(","))
                            {
                                word = word.Substring(0, word.Length - 1);

                                isTailPersent = true;
                            }

                            if (word.EndsWith("'s"))
                            {
                                word = word.Substring(0, word.Length - 2);

                                isPosesive = true;
                            }

                            // Seems that mention text is persent, 
                            // so add previously added normal text as well
                            if (!string.IsNullOrEmpty(normalText))
                            {
                                paragraph.Inlines.Add(GetNewRun(normalText));

                                normalText = "";
                            }

                            var isFound = false;

                            // Parse tag and convert to formated text-block
                            for (var i = 0; i < MainFrameControl.MentionTags.Rows.Count; i++)
                            {
                                // Matching ignores case and stops at the first row whose
                                // "@"-prefixed UserMention equals the word.
                                if (
                                    word.Equals("@" + MainFrameControl.MentionTags.Rows[i]["UserMention"],
                                        StringComparison.OrdinalIgnoreCase))
                                {
                                    var tb = GetMentionControl(MainFrameControl.MentionTags.Rows[i]);

                                    paragraph.Inlines.Add(GetNewInlineUiContainer(tb));
                                    // These two inserts put back the comma and the "'s" that were
                                    // removed above, each followed by a space.
                                    paragraph.Inlines.Add(isTailPersent ? "," : " ");
                                    paragraph.Inlines.Add(isPosesive ? "\'s " : " ");

                                    isFound = true;
                                    break;
                                }
                            }

                            if (!isFound)
                            {
                                normalText = string.Format("{0}{1} ", normalText, word);
                            }
                        }
                        else
                        {
                            // Every word is added with a trailing space, so the collected text
                            // always ends in a space.
                            normalText = string.Format("{0}{1} ", normalText, word);
                        }
                    }

                    // Add normal text
                    if (!string.IsNullOrEmpty(normalText))
                    {
                        // Only the text left after the last mention goes through emoji conversion.
                        paragraph = GetMessages(normalText, paragraph);
                    }

                    // Add line to main block
                    NotificationBody.Blocks.Add(paragraph);
                }
            }
        }

        private Border GetMentionControl(DataRow mention)
        {
            var textBlock = GetNewTextBlock(mention["HumanMention"].ToString());
            // Mentions of the logged-in user use their own background and foreground brushes.
            var isLoggedInUser = mention["Id"].ToString() == Constants.LOGGED_IN_USER_ID;

            // FindResource throws if a key is missing, and the caller's catch logs the error.
            var backgroundColor = (SolidColorBrush) (isLoggedInUser
                ? FindResource("MentionText_BackgroundColor_ForLoggedInUser")
                : FindResource("MentionText_BackgroundColor_ForUser"));
            var foregroundColor = (SolidColorBrush) (isLoggedInUser
                ? FindResource("MentionText_ForegroundColor_ForLoggedInUser")
                : FindResource("MentionText_ForegroundColor_ForUser"));

            textBlock.Foreground = foregroundColor;

            // Create mention control by merging styles and back-ground
            var mentionTextBlock = new Border
            {
                CornerRadius = new CornerRadius(3),
                Padding = new Thickness(3, 2, 3, 2),
                Background = backgroundColor,
                Child = textBlock
            };

            return mentionTextBlock;
        }

        /// <summary>
        ///     Disposes the object.
        /// </summary>
        ~UcNotificationFeedControl()
        {
            Dispose();
        }

        public void Dispose()
        {
            UserImage = null;
        }

        private void imgCloseEvent_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Equals(sender as Image, imgCloseEvent))
            {
                // Marking the event as handled keeps the close click from also triggering the
                // entry's own click handler.
                e.Handled = true;
                // The event is saved and hidden first, then the feed with this FeedId is removed
                // from the notification list.
                MainFrameControl.saveAndHideSpeicalEvent(this);
                MainFrameControl.NotificationControl.RemoveFeedIfPResent(FeedId);
            }
        }
    }
}
