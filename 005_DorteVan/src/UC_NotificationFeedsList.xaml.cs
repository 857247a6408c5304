/*
 * Keeps the Updates tab's feeds in notificationControlCollection, which the list box shows except
 * while a search puts a filtered copy in its place. Each request goes out through a new
 * FenroDorJsonConnector. The matching response handler unsubscribes itself, parses the JSON into a
 * DataSet, and queues the UI work to the dispatcher, where ShowFeeds or the special-feed handler
 * edits the collection. Special feeds are kept as a block at the start of the list: first pages
 * leave them alone, live feeds are inserted after them using GetSPDCount, and each special-feed
 * response replaces them. MyFeedsCount, lintFinalRowCount, lastFeed_updated_at and
 * isFeedRequestRunning steer paging. Read state changes in the list first and is put back when the
 * server answers a single mark-read with an error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorteVan.Data;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// The Updates tab's list of feeds (MainFrame.NotificationControl). It asks the server for the feeds
    /// of the selected filter (0 all, 1 primary, 2 secondary, 3 mentions, 4 pinned, 5 direct messages),
    /// pages further on scrolling, keeps the special feeds (important dates) on top, takes live feeds
    /// from the push channel, marks feeds read and opens a clicked feed in the feed browser beside the
    /// window or the pop-up.
    /// </summary>
    public partial class UC_NotificationFeedsList : UserControl, IDisposable
    {
        /// <summary>
        /// Feeds with this category count as special. GetSPDCount counts them at the top,
        /// first-page reloads keep them, and the special-feed response replaces them.
        /// </summary>
        public const string SPECIAL_FEED_CATEGORY = "SPD";

        /// <summary>
        /// The browser window a clicked feed opens in; one for the program.
        /// </summary>
        public static ChromiumBrowser FeedWebBrowser;

        /// <summary>
        /// True while a feed opened by a click (in the list or a pop-up) is showing.
        /// </summary>
        public static bool IspopupClick;

        /// <summary>
        /// ShowMangoNotificationFeedTab returns while this is unset, but the response and click
        /// handlers use it without checking.
        /// </summary>
        public MainFrame MainFrameControl { get; set; }
        /// <summary>
        /// The full list of feeds. Search shows a filtered copy instead and setItemSource shows
        /// this one again. Feeds added while a search is shown go into this collection and only
        /// appear once the search is cleared.
        /// </summary>
        public ObservableCollection<UcNotificationFeedControl> notificationControlCollection = new ObservableCollection<UcNotificationFeedControl>();

        /// <summary>
        /// Compared against the Enums.FilterUI values. Any value matching none of them requests all
        /// feeds, together with the special feeds.
        /// </summary>
        public int selectedFilter;
        public bool bln_push_on_desktop;
        public bool bln_push_secondary_feed;
        public string FEEDS_TAB_ORDER = string.Empty;
        /// <summary>
        /// The UpdatedAt of the last feed of the latest page, sent with later requests. It is kept
        /// when a page comes back empty or its last feed has no timestamp.
        /// </summary>
        public string lastFeed_updated_at = string.Empty;
        /// <summary>
        /// Set true after a bulk read change, just before the reload, and reset to false when that
        /// reload's first page arrives.
        /// </summary>
        public bool IsReadUnreadNotification;
        /// <summary>
        /// The unread count of the all-feeds filter. It is updated only when a page arrives while
        /// filter 0 is selected.
        /// </summary>
        public string UnreadAllNotificationcount = string.Empty;
        /// <summary>
        /// The unread count of the most recent page, whatever the filter; the header badge shows
        /// the same text.
        /// </summary>
        public string UnreadNotificationcount = string.Empty;
        /// <summary>
        /// Feeds added by pages and by live pushes since the last first page, excluding special
        /// feeds and skipped duplicates. It is the offset of the next page, so 25 listed feeds
        /// request offset "25".
        /// </summary>
        public int MyFeedsCount;
        /// <summary>
        /// The size of the last page received, duplicates included. A value of 0 stops paging on
        /// scroll.
        /// </summary>
        public int lintFinalRowCount;
        public int FeedsCountToBeRead;
        /// <summary>
        /// How many times the current first page has been asked for again. ShowFeeds reads it to
        /// limit retries.
        /// </summary>
        public int NotificationRequestRetryTimer;

        /// <summary>
        /// True from the start of a feed request until ShowFeeds handles its answer. While it is
        /// true, scroll paging, the visibility reload and the network reload are skipped.
        /// </summary>
        private bool isFeedRequestRunning;
        /// <summary>
        /// The latest thumbnail job. LoadFeedImages replaces it and cancelImageThumbnailJob cancels
        /// it.
        /// </summary>
        private ImageThumbnail imageThumbnailJob;

        public UC_NotificationFeedsList()
        {
            InitializeComponent();
            // The binding is set once here; setItemSource restores it after a search.
            lstNotificationFeeds.ItemsSource = notificationControlCollection;
            IsVisibleChanged += UC_NotificationFeedsList_IsVisibleChanged;
        }

        /// <summary>
        /// The Updates tab shown while signed in with nothing listed yet asks for the feeds.
        /// </summary>
        private void UC_NotificationFeedsList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This event also fires when the control is hidden. The IsVisible test limits loading
            // to becoming visible while empty and with no request running.
            if (IsVisible && notificationControlCollection.Count == 0 && !isFeedRequestRunning)
            {
                ShowMangoNotificationFeedTab(string.Empty, 0, lastFeed_updated_at);
            }
        }

        /// <summary>
        /// MainFrame's empty-updates panel shows while nothing is listed; the push channel asks for the
        /// feeds again on its heartbeat while it shows.
        /// </summary>
        private void ShowEmptyPanel()
        {
            if (MainFrameControl != null)
            {
                // The panel and its message follow the full collection, not the filtered search
                // copy.
                bool isEmpty = notificationControlCollection.Count == 0;
                MainFrameControl.emptyNotificationPanel.Visibility = isEmpty ? Visibility.Visible : Visibility.Collapsed;
                MainFrameControl.txtNotificationMessage.Text = isEmpty ? "No updates to show." : string.Empty;
            }
        }

        #region Fetch feeds

        /// <summary>
        /// Asks for the feeds of the selected filter. An empty (or "0") offset reloads the list from the
        /// top, together with the special feeds when all feeds are shown; another offset asks for the next
        /// page after the feeds already listed. pintRetryCount counts the retries of a failed first page.
        /// </summary>
        public void ShowMangoNotificationFeedTab(string pstrOffset, int pintRetryCount, string pstrUpdatedAt)
        {
            try
            {
                // A call while signed out or without a site does nothing. It sets no flag and
                // shows no progress.
                if (MainFrameControl == null || MainFrameControl.CurrentSite == null || Constants.loggedInState != Constants.LoginStatus.LOGGED_IN)
                {
                    return;
                }
                // The retry count is stored so ShowFeeds can decide whether to retry once this
                // request's answer arrives.
                NotificationRequestRetryTimer = pintRetryCount;
                isFeedRequestRunning = true;
                feedsProgressBar.Visibility = Visibility.Visible;
                // The full-window waiting animation appears only for an empty list. Later pages
                // show just the progress bar.
                if (notificationControlCollection.Count == 0)
                {
                    MainFrameControl.gridFetchWaitingAnimation.Visibility = Visibility.Visible;
                }
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                // Every request uses its own connector, and the response handler unsubscribes from
                // it again.
                connector.NotificationFeedListResponseEvent += OnNotificationFeedListResponse;
                switch (selectedFilter)
                {
                    case Enums.FilterUI.ALERT:
                        connector.getPrimaryReadFeedList(pstrOffset, pstrUpdatedAt, true);
                        break;
                    case Enums.FilterUI.NOTIFICATION:
                        connector.getSecondaryReadFeedList(pstrOffset, pstrUpdatedAt, true);
                        break;
                    case Enums.FilterUI.MENTION:
                        connector.getMentionsFeedList(pstrOffset, pstrUpdatedAt, true);
                        break;
                    case Enums.FilterUI.PINNDED:
                        connector.getPinnedFeedList(pstrOffset, pstrUpdatedAt, true);
                        break;
                    case Enums.FilterUI.MESSAGE:
                        connector.getPrivateMessageFeedList(pstrOffset, pstrUpdatedAt, true);
                        break;
                    default:
                        connector.getNotificationFeedList(pstrOffset, pstrUpdatedAt, true);
                        // Special feeds are requested only with the first page of all feeds, in
                        // parallel with it. The two answers can arrive in either order and still
                        // leave the specials on top. ShowFeeds keeps special feeds and appends the
                        // others, while the special handler inserts from index 0.
                        if (pstrOffset == string.Empty || pstrOffset == "0")
                        {
                            FenroDorJsonConnector specialConnector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                            specialConnector.SpecialFeedListResponseEvent += OnSpecialFeedListResponse;
                            specialConnector.getSpecialFeedList();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Cleared so that later scrolling or reloads are not blocked by a request that
                // never went out.
                isFeedRequestRunning = false;
                Helper.WriteToLogFile("UC_NotificationFeedsList ShowMangoNotificationFeedTab " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// The UI changes are queued with Dispatcher.BeginInvoke, so they run on the control's
        /// thread whichever thread raises this event.
        /// </summary>
        public void OnNotificationFeedListResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            request.mobjConnector.NotificationFeedListResponseEvent -= OnNotificationFeedListResponse;
            string response = request.requestData.strResponse;
            // The response and the offset are read before nullifySoldaFenDataObject is called on
            // the request. The queued lambda only uses these captured values.
            string offset = request.requestData.strOffsetValue;
            // An empty response becomes a null DataSet, which ShowFeeds treats like an error.
            DataSet feedsDataSet = string.IsNullOrEmpty(response) ? null : request.mobjConnector.GetDataSetFromJSON(response);
            request.nullifySoldaFenDataObject(request);
            Dispatcher.BeginInvoke(new Action(() => ShowFeeds(feedsDataSet, offset)));
        }

        private void ShowFeeds(DataSet feedsDataSet, string offset)
        {
            try
            {
                // Cleared before anything else, so paging works again even after an error.
                isFeedRequestRunning = false;
                feedsProgressBar.Visibility = Visibility.Collapsed;
                MainFrameControl.gridFetchWaitingAnimation.Visibility = Visibility.Collapsed;
                MainFrameControl.notificationheaderControl.imgRefresh.IsEnabled = true;
                // The same first-page test as in the request: an empty offset or "0".
                bool isFirstPage = offset == string.Empty || offset == "0";

                if (feedsDataSet == null || feedsDataSet.Tables.Contains("error"))
                {
                    if (feedsDataSet != null && MainFrameControl.checkDomainSuspendedOrUserDeActivated(feedsDataSet))
                    {
                        // doLogout starts through the delegate's BeginInvoke, so the error message
                        // below appears without waiting for the logout to finish.
                        new MainFrame_Push_Socket.UpdateNotificationUIDelegate(MainFrameControl.footerUserControl.doLogout).BeginInvoke(null, null);
                        ConnectorHelper.ShowMessage(MainFrameControl.getErrorMessageString(feedsDataSet), "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false);
                        return;
                    }
                    // A first page that did not come is asked for again, three times at most.
                    if (isFirstPage && NotificationRequestRetryTimer < 3)
                    {
                        // The retry keeps the same offset. Starting from 0, the retries run with
                        // counts 1, 2 and 3, and a failure at count 3 ends the retries.
                        ShowMangoNotificationFeedTab(offset, NotificationRequestRetryTimer + 1, lastFeed_updated_at);
                    }
                    // The empty panel updates even while a retry is pending, so an empty list
                    // shows its message until a page arrives.
                    ShowEmptyPanel();
                    return;
                }

                // The mentions in the listed feeds ("@[Human][user](id)") come as a table of their own,
                // which MainFrame merges into the mention tags the feed texts are shown with.
                if (feedsDataSet.Tables.Contains("mention_tags"))
                {
                    // A copy is kept, so MainFrame's table does not depend on the response
                    // DataSet.
                    MainFrameControl.MentionTagsFromNotifications = feedsDataSet.Tables["mention_tags"].Copy();
                }
                // The feeds are read from the response's "feeds" table.
                List<NotificationFeedData> feeds = NotificationFeedData.FromResponse(feedsDataSet, "feeds");
                if (isFirstPage)
                {
                    // Special feeds stay on top; everything else is replaced by the new first page.
                    foreach (UcNotificationFeedControl oldFeed in notificationControlCollection.Where(f => f.StrFeedCategory != SPECIAL_FEED_CATEGORY).ToList())
                    {
                        // Removing them one by one updates the bound list box for each removal.
                        notificationControlCollection.Remove(oldFeed);
                    }
                    // The counters restart with the first page, so the next scroll offset counts
                    // only the feeds of this reload.
                    MyFeedsCount = 0;
                    IsReadUnreadNotification = false;
                    FeedsCountToBeRead = 0;
                }
                // The count includes duplicates. A page made only of feeds already listed
                // therefore still lets scrolling continue, while an empty page sets it to 0 and
                // stops paging.
                lintFinalRowCount = feeds.Count;

                List<ImageThumbnailList> imageParamList = new List<ImageThumbnailList>();
                foreach (NotificationFeedData feed in feeds)
                {
                    // Duplicates are matched by FeedId. A feed pushed live and then returned on a
                    // page is listed once and does not raise MyFeedsCount.
                    if (notificationControlCollection.Any(f => f.FeedId == feed.FeedId))
                    {
                        continue;
                    }
                    // Page feeds are appended, so later pages go below the feeds already listed.
                    notificationControlCollection.Add(CreateFeedControl(feed, imageParamList));
                    MyFeedsCount++;
                }
                // The stored timestamp changes only when the page's last feed carries one.
                if (feeds.Count > 0 && feeds[feeds.Count - 1].UpdatedAt != string.Empty)
                {
                    lastFeed_updated_at = feeds[feeds.Count - 1].UpdatedAt;
                }

                // A null result leaves the stored counts and the header badge unchanged.
                string unreadCount = NotificationFeedData.UnreadCount(feedsDataSet, selectedFilter);
                if (unreadCount != null)
                {
                    UnreadNotificationcount = unreadCount;
                    if (selectedFilter == 0)
                    {
                        UnreadAllNotificationcount = unreadCount;
                    }
                    MainFrameControl.headertabUserControl.UnreadFeedsCount.Text = unreadCount;
                    // A count of "0" or an empty count hides the badge but keeps its space,
                    // because Hidden is used rather than Collapsed.
                    MainFrameControl.headertabUserControl.UnreadFeedsCountBorder.Visibility = (unreadCount == "0" || unreadCount == string.Empty) ? Visibility.Hidden : Visibility.Visible;
                }

                ShowEmptyPanel();
                setMarkAllAsReadMenu();
                // Photos download after the rows exist, so the placeholders show until each image
                // arrives.
                LoadFeedImages(imageParamList);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationFeedsList ShowFeeds " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// Important dates (birthdays, anniversaries) go on top of all feeds, except those the user closed.
        /// </summary>
        public void OnSpecialFeedListResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            // The connector is used only once, so its handler is removed before the answer is
            // processed.
            request.mobjConnector.SpecialFeedListResponseEvent -= OnSpecialFeedListResponse;
            string response = request.requestData.strResponse;
            DataSet specialDataSet = string.IsNullOrEmpty(response) ? null : request.mobjConnector.GetDataSetFromJSON(response);
            request.nullifySoldaFenDataObject(request);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // All current special feeds are replaced on every answer, so repeated reloads
                    // never list them twice.
                    foreach (UcNotificationFeedControl oldFeed in notificationControlCollection.Where(f => f.StrFeedCategory == SPECIAL_FEED_CATEGORY).ToList())
                    {
                        notificationControlCollection.Remove(oldFeed);
                    }
                    List<ImageThumbnailList> imageParamList = new List<ImageThumbnailList>();
                    int position = 0;
                    foreach (NotificationFeedData feed in NotificationFeedData.FromResponse(specialDataSet, "important_dates"))
                    {
                        // Feeds whose id is a key of MainFrame's mstrSpeicalEventDateDictionary
                        // are left out.
                        if (MainFrameControl.mstrSpeicalEventDateDictionary.ContainsKey(feed.FeedId))
                        {
                            continue;
                        }
                        // Each one is marked special and read. GetSPDCount then counts it, and
                        // mark-all-as-read skips it.
                        feed.Category = SPECIAL_FEED_CATEGORY;
                        feed.IsUnread = false;
                        UcNotificationFeedControl uc = CreateFeedControl(feed, imageParamList);
                        // Only special feeds get the close button, because CreateFeedControl hides
                        // it for every feed.
                        uc.imgCloseEvent.Visibility = Visibility.Visible;
                        // position++ keeps the server's order: the first special goes to index 0,
                        // the second to index 1, and all of them go above the regular feeds.
                        notificationControlCollection.Insert(position++, uc);
                    }
                    ShowEmptyPanel();
                    LoadFeedImages(imageParamList);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_NotificationFeedsList OnSpecialFeedListResponse " + ex.Message, LoggingLevel.Error, null, true);
                }
            }));
        }

        private UcNotificationFeedControl CreateFeedControl(NotificationFeedData feed, List<ImageThumbnailList> imageParamList)
        {
            UcNotificationFeedControl uc = new UcNotificationFeedControl(MainFrameControl);
            // The feed's texts and sender details go to the control first; the fields and handlers
            // below are set afterwards.
            uc.CreateNotificationBodyControl(feed.SenderName, feed.Message, feed.Notification, string.Empty, feed.SenderUserId, feed.SenderPhoto);
            uc.FeedId = feed.FeedId;
            uc.FeedMLink = feed.MLink;
            uc.StrFeedCategory = feed.Category;
            // Only a FromUserType of "N", in any case, turns the contact card off.
            uc.showContactCard = feed.FromUserType.ToUpper() != "N";
            uc.IsUnReadFeed = feed.IsUnread;
            uc.imgReadUnread.Visibility = feed.IsUnread ? Visibility.Visible : Visibility.Collapsed;
            uc.imgCloseEvent.Visibility = Visibility.Collapsed;
            // Dispose detaches these handlers again.
            uc.CustomNotificationClicked += new UcNotificationFeedControl.CustomnotificationClickedHandler(uc_CustomNotificationClicked);
            uc.MouseEnter += notificationControl_MouseEnter;
            SetPlaceHolder(uc, feed.SenderUserId, feed.SenderName);
            // A feed with no photo URL gets no download and keeps the initials set by
            // SetPlaceHolder.
            if (feed.SenderPhoto != string.Empty)
            {
                ImageThumbnailList imgparam = new ImageThumbnailList();
                imgparam.ImageControl = uc.UserImage;
                imgparam.SenderUserId = feed.SenderUserId;
                imgparam.SenderUserProfileImageURL = feed.SenderPhoto;
                imgparam.userControl = uc;
                imageParamList.Add(imgparam);
            }
            return uc;
        }

        /// <summary>
        /// Initials on the sender's colour stand in for a sender without a photo of their own, as the push
        /// channel does for a live feed.
        /// </summary>
        private void SetPlaceHolder(UcNotificationFeedControl uc, string userId, string userName)
        {
            string has_default_photo = string.Empty;
            string strKey = userName;
            // Without a sender id, or without the colleague list, the feed's own sender name is
            // used and initials are shown.
            if (userId != string.Empty && MainFrameControl.chatColleaguesListControl != null && MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
            {
                // Single quotes are doubled for the DataTable filter, so an id a'b is matched as
                // 'a''b'.
                DataRow[] rowsArray = MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + userId.Replace("'", "''") + "' and chatconversation_type='chat'");
                if (rowsArray.Length > 0)
                {
                    has_default_photo = rowsArray[0]["has_default_photo"].ToString();
                    strKey = rowsArray[0]["chatScreenname"].ToString();
                }
            }
            // A sender missing from the colleague list keeps an empty flag and so gets initials.
            if (has_default_photo == string.Empty || has_default_photo.ToUpper() == "TRUE")
            {
                uc.TabProfilePlaceHolderGrid.Visibility = Visibility.Visible;
                uc.gridProfileImage.Visibility = Visibility.Collapsed;
                // The colour key uses the same getSumOfDigits scheme as the inbox rows, so a
                // sender gets the same colour in both places.
                uc.TabProfilePlaceHolderGrid.Background = (System.Windows.Media.Brush)MainFrameControl.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(Helper.getSumOfDigits(userId)));
                // The colleague's screen name is preferred for the initials; otherwise the feed's
                // sender name is used.
                uc.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(strKey.ToUpper(), "chat");
            }
            else
            {
                uc.TabProfilePlaceHolderGrid.Visibility = Visibility.Collapsed;
                uc.gridProfileImage.Visibility = Visibility.Visible;
            }
        }

        private void LoadFeedImages(List<ImageThumbnailList> imageParamList)
        {
            // An empty list starts no job and keeps the previous job reference.
            if (imageParamList.Count > 0)
            {
                imageThumbnailJob = new ImageThumbnail(imageParamList, MainFrameControl);
                imageThumbnailJob.CallBacgroundThredtoSetThumbnail();
            }
        }

        public void cancelImageThumbnailJob()
        {
            if (imageThumbnailJob != null)
            {
                // The flag is set and, while the worker is still busy, CancelAsync is requested.
                // The reference is dropped in either case.
                imageThumbnailJob.IsdownloadCancelled = true;
                if (imageThumbnailJob.Imagedownloadthred != null && imageThumbnailJob.Imagedownloadthred.IsBusy)
                {
                    imageThumbnailJob.Imagedownloadthred.CancelAsync();
                }
                imageThumbnailJob = null;
            }
        }

        private void lstNotificationFeeds_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged bubbles from the list's own ScrollViewer. The as cast ignores events
            // from other sources.
            ScrollViewer scrollViewer = e.OriginalSource as ScrollViewer;
            // The next page is asked for at the bottom, unless the last page came back empty.
            if (scrollViewer != null && !isFeedRequestRunning && lintFinalRowCount > 0 && MyFeedsCount > 0
                && scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible && scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 1)
            {
                // The offset is the number of non-special feeds listed, and the retry count starts
                // again at 0.
                ShowMangoNotificationFeedTab(MyFeedsCount.ToString(), 0, lastFeed_updated_at);
            }
        }

        #endregion

        #region Live feeds

        /// <summary>
        /// A feed from the push channel goes on top, below the special feeds, unless it is listed already.
        /// </summary>
        public void AddRuntimeNotification(UcNotificationFeedControl uc)
        {
            // A feed already listed is removed first, so an updated feed moves to the top instead
            // of appearing twice.
            if (uc.FeedId != null && notificationControlCollection.Any(f => f.FeedId == uc.FeedId))
            {
                RemoveFeedIfPResent(uc.FeedId);
            }
            uc.MouseEnter += notificationControl_MouseEnter;
            // The insertion index comes after the specials. With two special feeds on top, a live
            // feed goes to index 2.
            notificationControlCollection.Insert(GetSPDCount(notificationControlCollection), uc);
            // Live feeds count toward the paging offset like page feeds do.
            MyFeedsCount++;
            ShowEmptyPanel();
            setMarkAllAsReadMenu();
        }

        /// <summary>
        /// The number of special feeds at the top of the list, which is the index of the newest feed.
        /// </summary>
        public int GetSPDCount(ObservableCollection<UcNotificationFeedControl> feeds)
        {
            int count = 0;
            // Counting stops at the first regular feed, so a special feed lower down the list is
            // not counted.
            while (count < feeds.Count && feeds[count].StrFeedCategory == SPECIAL_FEED_CATEGORY)
            {
                count++;
            }
            return count;
        }

        public void RemoveFeedIfPResent(string feedId)
        {
            foreach (UcNotificationFeedControl feed in notificationControlCollection.Where(f => f.FeedId == feedId).ToList())
            {
                notificationControlCollection.Remove(feed);
                // Every copy with the id is removed, and the count is never lowered below 0.
                MyFeedsCount = Math.Max(0, MyFeedsCount - 1);
            }
            setMarkAllAsReadMenu();
        }

        public void UpdateUserName(string userId, string userName, string type)
        {
            // Every listed feed from this sender gets the new name.
            foreach (UcNotificationFeedControl feed in notificationControlCollection.Where(f => f.SenderUserId == userId))
            {
                feed.UserName = userName;
                if (feed.TabProfilePlaceHolderGrid.Visibility == Visibility.Visible)
                {
                    // The initials change only where the placeholder is showing; feeds with a
                    // photo keep their image.
                    feed.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(userName.ToUpper(), type);
                }
            }
        }

        public void UpdateUserImage(string userId, string imageUrl, bool hasOwnPhoto)
        {
            List<ImageThumbnailList> imageParamList = new List<ImageThumbnailList>();
            foreach (UcNotificationFeedControl feed in notificationControlCollection.Where(f => f.SenderUserId == userId))
            {
                feed.SenderUserProfileImageUrl = imageUrl;
                // The photo grid and the initials grid are switched in opposite directions.
                feed.TabProfilePlaceHolderGrid.Visibility = hasOwnPhoto ? Visibility.Collapsed : Visibility.Visible;
                feed.gridProfileImage.Visibility = hasOwnPhoto ? Visibility.Visible : Visibility.Collapsed;
                if (hasOwnPhoto)
                {
                    ImageThumbnailList imgparam = new ImageThumbnailList();
                    imgparam.ImageControl = feed.UserImage;
                    imgparam.SenderUserId = userId;
                    imgparam.SenderUserProfileImageURL = imageUrl;
                    imgparam.userControl = feed;
                    imageParamList.Add(imgparam);
                }
            }
            // All photos of this sender are downloaded in one thumbnail job.
            LoadFeedImages(imageParamList);
        }

        /// <summary>
        /// New colleagues change the names that mentions show, so they are merged again on the next feed.
        /// </summary>
        public void ChatColleaguesListControlColleaguesFetched(object sender, string message)
        {
            if (MainFrameControl != null)
            {
                // Only the merge flag is reset here; the listed feeds keep their current text.
                MainFrameControl.IsColleaguesMentionDataMerged = false;
            }
        }

        /// <summary>
        /// Back on the network, a list that never loaded is asked for again.
        /// </summary>
        public void NetworkChange_NetworkAvailabilityChanged(bool isNetworkAvailable)
        {
            // Unlike the other reloads, this one sends an empty timestamp.
            if (isNetworkAvailable && notificationControlCollection.Count == 0 && !isFeedRequestRunning)
            {
                ShowMangoNotificationFeedTab(string.Empty, 0, string.Empty);
            }
        }

        #endregion

        #region Read state

        public void markasReadClicked(UcNotificationFeedControl uc, string screenName)
        {
            try
            {
                // A feed that is already read, or has no id, sends nothing to the server.
                if (uc == null || !uc.IsUnReadFeed || string.IsNullOrEmpty(uc.FeedId))
                {
                    return;
                }
                uc.IsUnReadFeed = false;
                uc.imgReadUnread.Visibility = Visibility.Collapsed;
                // uc may be a pop-up's control, so the list's controls with the same FeedId are
                // marked read too.
                foreach (UcNotificationFeedControl feed in notificationControlCollection.Where(f => f.FeedId == uc.FeedId))
                {
                    feed.IsUnReadFeed = false;
                    feed.imgReadUnread.Visibility = Visibility.Collapsed;
                }
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                // The screen name selects which connector event reports the answer. The response
                // handler unsubscribes from both events.
                if (screenName == "PopupControlScreen")
                {
                    connector.markFeedAsReadFromPopupResponseEvent += OnMarkFeedAsReadResponse;
                }
                else
                {
                    connector.markFeedAsReadResponseEvent += OnMarkFeedAsReadResponse;
                }
                connector.markFeedAsRead(uc.FeedId, screenName);
                // The menu is updated right away, before the server has answered.
                setMarkAllAsReadMenu();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationFeedsList markasReadClicked " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// The server's answer to a mark-read; the new unread counts come through the push channel. A feed
        /// the server refused is shown unread again.
        /// </summary>
        public void OnMarkFeedAsReadResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            request.mobjConnector.markFeedAsReadResponseEvent -= OnMarkFeedAsReadResponse;
            // Both events are unsubscribed because either one may have been used for this request.
            request.mobjConnector.markFeedAsReadFromPopupResponseEvent -= OnMarkFeedAsReadResponse;
            string response = request.requestData.strResponse;
            // The feed id is captured so the queued revert can find the feed.
            string feedId = request.requestData.strFeedIDForMarkRead;
            DataSet result = string.IsNullOrEmpty(response) ? null : request.mobjConnector.GetDataSetFromJSON(response);
            request.nullifySoldaFenDataObject(request);
            // Only an explicit error table reverts the feed. An empty response leaves it shown as
            // read.
            if (result != null && result.Tables.Contains("error"))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (UcNotificationFeedControl feed in notificationControlCollection.Where(f => f.FeedId == feedId))
                    {
                        feed.IsUnReadFeed = true;
                        feed.imgReadUnread.Visibility = Visibility.Visible;
                    }
                    setMarkAllAsReadMenu();
                }));
            }
        }

        /// <summary>
        /// Marks every unread feed of the list read.
        /// </summary>
        public void mnumarlAllReadclicked()
        {
            try
            {
                // Only feeds with an id that are listed in the full collection are included, even
                // while a search shows fewer.
                List<UcNotificationFeedControl> unreadFeeds = notificationControlCollection.Where(f => f.IsUnReadFeed && !string.IsNullOrEmpty(f.FeedId)).ToList();
                if (unreadFeeds.Count == 0)
                {
                    return;
                }
                foreach (UcNotificationFeedControl feed in unreadFeeds)
                {
                    feed.IsUnReadFeed = false;
                    feed.imgReadUnread.Visibility = Visibility.Collapsed;
                }
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                connector.MarkAllFeedsAsReadResponseEvent += OnMarkAllFeedsAsReadResponse;
                // The ids are sent comma-separated, for example "12,15,20".
                connector.markAllFeedsAsRead(string.Join(",", unreadFeeds.Select(f => f.FeedId)));
                setMarkAllAsReadMenu();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationFeedsList mnumarlAllReadclicked " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        public void OnMarkAllFeedsAsReadResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            request.mobjConnector.MarkAllFeedsAsReadResponseEvent -= OnMarkAllFeedsAsReadResponse;
            OnReadStateChangedOnServer(request);
        }

        /// <summary>
        /// Marks every unread feed of the user read on the server, listed or not.
        /// </summary>
        public void mnuMarkEverythingAsReadclick()
        {
            try
            {
                // Nothing changes in the list here. The reload after the server's answer shows the
                // new state.
                FenroDorJsonConnector connector = new FenroDorJsonConnector(MainFrameControl.CurrentSite.URL);
                connector.MarkEverythingAsReadResponseEvent += OnMarkEverythingAsReadResponse;
                connector.markEverythingAsRead();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_NotificationFeedsList mnuMarkEverythingAsReadclick " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        public void OnMarkEverythingAsReadResponse(object sender)
        {
            SoldaFen request = (SoldaFen)sender;
            request.mobjConnector.MarkEverythingAsReadResponseEvent -= OnMarkEverythingAsReadResponse;
            OnReadStateChangedOnServer(request);
        }

        /// <summary>
        /// After a bulk change the list and its counts are read again from the server; an error is shown.
        /// </summary>
        private void OnReadStateChangedOnServer(SoldaFen request)
        {
            string response = request.requestData.strResponse;
            DataSet result = string.IsNullOrEmpty(response) ? null : request.mobjConnector.GetDataSetFromJSON(response);
            request.nullifySoldaFenDataObject(request);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result != null && result.Tables.Contains("error"))
                {
                    // The error is shown, but the reload below still runs.
                    ConnectorHelper.ShowMessage(MainFrameControl.getErrorMessageString(result), "FenroDor for Windows", "OK", "Error", MainFrameControl.mainApplicationWindowObject, "", false, false);
                }
                IsReadUnreadNotification = true;
                // A fresh first page brings back the server's read state and unread counts.
                ShowMangoNotificationFeedTab(string.Empty, 0, lastFeed_updated_at);
            }));
        }

        /// <summary>
        /// "Mark all as read" is active only while an unread feed is listed.
        /// </summary>
        public void setMarkAllAsReadMenu()
        {
            if (MainFrameControl == null || MainFrameControl.notificationheaderControl == null)
            {
                return;
            }
            // The check runs over the full collection, special feeds included.
            bool anyUnread = notificationControlCollection.Any(f => f.IsUnReadFeed);
            MainFrameControl.notificationheaderControl.mnuallasread.IsEnabled = anyUnread;
            // The image is dimmed to half opacity while there is nothing to mark.
            MainFrameControl.notificationheaderControl.imgMarkAllAsRead.Opacity = anyUnread ? 1 : 0.5;
        }

        #endregion

        #region Search

        /// <summary>
        /// Shows only the feeds whose sender or text holds the search text (any case).
        /// </summary>
        public void Search(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                setItemSource();
                return;
            }
            // Text and fields are compared in lower case using the current culture.
            string text = searchText.ToLower();
            // The filtered copy is a snapshot. Feeds added or removed later do not change it until
            // the search is cleared.
            lstNotificationFeeds.ItemsSource = new ObservableCollection<UcNotificationFeedControl>(notificationControlCollection.Where(f =>
                (f.UserName != null && f.UserName.ToLower().Contains(text)) ||
                (f.Content != null && f.Content.ToLower().Contains(text)) ||
                (f.NotificationToolTip != null && f.NotificationToolTip.ToLower().Contains(text))));
        }

        public void setItemSource()
        {
            // The empty panel is recomputed, because during a search it could disagree with what
            // the list showed.
            lstNotificationFeeds.ItemsSource = notificationControlCollection;
            ShowEmptyPanel();
        }

        #endregion

        #region Opening a feed

        void uc_CustomNotificationClicked(object sender, EventArgs e)
        {
            // A sender that is not a feed control becomes null, which notificationControlClicked
            // ignores.
            notificationControlClicked(sender as UcNotificationFeedControl);
        }

        public void notificationControl_MouseEnter(object sender, MouseEventArgs e)
        {
            UcNotificationFeedControl uc = sender as UcNotificationFeedControl;
            // Only feeds with a link get the hand cursor.
            if (uc != null && !string.IsNullOrEmpty(uc.FeedMLink))
            {
                uc.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// A feed clicked in the list opens beside the main window and counts as read.
        /// </summary>
        public void notificationControlClicked(UcNotificationFeedControl uc)
        {
            if (uc == null)
            {
                return;
            }
            // The browser is placed using the main window's position and size.
            Window owner = MainFrameControl.mainApplicationWindowObject;
            ShowFeedBrowser(uc, owner.Top, owner.Left, owner.ActualWidth, owner.ActualHeight, null);
            // The feed is marked read even when ShowFeedBrowser opens nothing because the feed has
            // no link.
            markasReadClicked(uc, "FeedControlScreen");
        }

        /// <summary>
        /// A feed clicked in a pop-up opens beside the pop-up; the pop-up hears when the browser closes.
        /// </summary>
        public void NotificationClick(Grid popupGrid, UcNotificationFeedControl uc, UC_PopupNotification popup)
        {
            // Without a control, the pop-up's current feed at index FeedCount is used, but only
            // when that index is within its list.
            if (uc == null && popup.notificationControlCollection != null && popup.FeedCount < popup.notificationControlCollection.Count)
            {
                uc = popup.notificationControlCollection[popup.FeedCount];
            }
            if (uc == null)
            {
                return;
            }
            // PointToScreen returns screen coordinates. Y and X are passed as top and left.
            Point topLeft = popupGrid.PointToScreen(new Point(0, 0));
            ShowFeedBrowser(uc, topLeft.Y, topLeft.X, popupGrid.ActualWidth, popupGrid.ActualHeight, popup);
            markasReadClicked(uc, "PopupControlScreen");
        }

        private void ShowFeedBrowser(UcNotificationFeedControl uc, double top, double left, double width, double height, UC_PopupNotification popup)
        {
            // A feed without a link, or one flagged donotOpenBrowser, opens nothing; the caller
            // still marks it read.
            if (string.IsNullOrEmpty(uc.FeedMLink) || uc.donotOpenBrowser)
            {
                return;
            }
            if (FeedWebBrowser == null)
            {
                // The browser is created on first use and then reused for every later feed.
                FeedWebBrowser = new ChromiumBrowser();
            }
            // The flag is set before the browser shows, so it is already true when the browser
            // appears.
            StartIntercepting();
            FeedWebBrowser.ShowBrowser(uc.FeedMLink, null, url =>
            {
                // The browser reports an empty address when it closes.
                if (url == string.Empty)
                {
                    // The flag is cleared on close, and a pop-up that opened the feed is told
                    // through its closed handler.
                    IspopupClick = false;
                    if (popup != null)
                    {
                        popup.WebBrowserControlPopup_Closed(null, null);
                    }
                }
            }, top, left, width, height);
            FeedWebBrowser.Show();
        }

        /// <summary>
        /// From now on clicks elsewhere leave open menus alone while the feed shows.
        /// </summary>
        public void StartIntercepting()
        {
            IspopupClick = true;
        }

        /// <summary>
        /// The feed browser closes and clicks elsewhere close menus again.
        /// </summary>
        public static void StopIntercepting()
        {
            // Static, so it can be called without an instance of the list.
            IspopupClick = false;
            if (FeedWebBrowser != null)
            {
                // isLoadedinProcess is reset before the browser's deactivation handler runs.
                FeedWebBrowser.isLoadedinProcess = false;
                FeedWebBrowser.ChromiumBrowser_Deactivated(null, null);
            }
        }

        public void PopUpCloseProcess()
        {
            // Pop-ups go through this wrapper to reach the static StopIntercepting.
            StopIntercepting();
        }

        #endregion

        public void Dispose()
        {
            // The image downloads are cancelled first, so no thumbnail is set on a feed control
            // being disposed.
            cancelImageThumbnailJob();
            StopIntercepting();
            foreach (UcNotificationFeedControl feed in notificationControlCollection)
            {
                // Live feeds never had CustomNotificationClicked attached here; removing a handler
                // that was never added changes nothing.
                feed.CustomNotificationClicked -= uc_CustomNotificationClicked;
                feed.MouseEnter -= notificationControl_MouseEnter;
                feed.Dispose();
            }
            // The counters and timestamp are reset with the list, so a later load starts again
            // from the first page.
            notificationControlCollection.Clear();
            MyFeedsCount = 0;
            lintFinalRowCount = 0;
            lastFeed_updated_at = string.Empty;
        }
    }
}
