/*
 * Code-behind for an inbox list control that hands nearly all list work to an InboxHelper built in
 * the constructor, and keeps only view concerns for itself. Those concerns are restoring the saved
 * unread/all filter, opening a chat when a row is selected, asking for more rows when the list
 * reaches its bottom, and showing a busy overlay with an animated loading label. BlockUI and
 * UnblockUI share state with the helper: unblocking clears the helper's request and busy flags
 * along with this control's own IsViewBusy. Presence and profile-image updates are queued on the
 * dispatcher before they reach the helper, and most handlers log exceptions instead of rethrowing
 * them.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DorteVan.Data;
using SeldaTra;
using Application = System.Windows.Application;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_Inbox.xaml
    /// </summary>
    public partial class UC_Inbox
    {
        #region Declaration

        /// <summary>
        /// Created in InitHelpers; if creation throws, it stays null and every later call into it
        /// fails inside that caller's catch block and is only logged.
        /// </summary>
        public InboxHelper inboxHelper;
        /// <summary>
        /// Never assigned in this class; the unread-filter check and search cancel skip their work
        /// while it is null.
        /// </summary>
        public MainFrame mainFrame;
        /// <summary>
        /// Set by BlockUI and cleared by UnblockUI; the queued presence and image updates also
        /// clear it when their helper call throws.
        /// </summary>
        public bool IsViewBusy = false;
        public bool IsDirty;
        /// <summary>
        /// Drives the dot animation of the loading label; a new timer is made by each StartLoading
        /// and the reference is dropped in UnblockUI.
        /// </summary>
        DispatcherTimer dispatcherTimer;

        #endregion Declaration

        #region Constructor

        public UC_Inbox()
        {
            InitializeComponent();
            InitUI();
            // The helper is created after InitUI, once the component and its menu check marks
            // exist, and it receives this control.
            InitHelpers();
        }
        private void InitUI()
        {
            try
            {
                // Restores the filter saved by the menu handlers, leaving exactly one of the two
                // menu items checked.
                if(DocUserConfig.document.Inbox_Filter_Unread)
                {
                    mnuUnreadChat.IsChecked = true;
                    mnuAllChat.IsChecked = false;
                }
                else
                {
                    mnuUnreadChat.IsChecked = false;
                    mnuAllChat.IsChecked = true;
                }
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox InitUI = " + ex.Message, LoggingLevel.Error);
            }
        }
        private void InitHelpers()
        {
            try
            {
                inboxHelper = new InboxHelper(this);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox initHelpers = " + ex.Message, LoggingLevel.Error);

            }
        }
        #endregion Constructor

        #region Events

        private void InboxList_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (InboxList.SelectedItems.Count > 0)
                {
                    // Only the first selected item is opened.
                    inboxHelper.OpenChat(InboxList.SelectedItems[0]);
                    // Clearing the selection lets a click on the same conversation raise
                    // SelectionChanged again; the clear itself re-enters this handler with no
                    // selected items, which the count check ignores.
                    InboxList.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox InboxList_OnSelectionChanged = " + ex.Message, LoggingLevel.Error);
            }
        }
        private void InboxList_OnScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            try
            {
                // Once the helper reports that all data is loaded, scrolling stops requesting
                // pages until a refresh resets the flag.
                if(!inboxHelper._isAllData)
                {
                    System.Windows.Controls.ScrollViewer scrollViewer = e.OriginalSource as System.Windows.Controls.ScrollViewer;

                    // Fires within one unit of the bottom, e.g. ScrollableHeight 500 and
                    // VerticalOffset 499.5 qualifies; the visibility test keeps a list too short
                    // to scroll (ScrollableHeight 0, offset 0) from matching on every scroll
                    // event.
                    if (scrollViewer.ComputedVerticalScrollBarVisibility != Visibility.Collapsed && scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 1)
                    {
                        // Passes the current filter so the next page matches what is shown.
                        inboxHelper.FetchNextMessages(mnuUnreadChat.IsChecked);
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox InboxList_OnScrollChanged = " + ex.Message, LoggingLevel.Error);
            }
        }
        internal void GridRefresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clearing _isAllData re-enables paging for the reloaded list; the manual refresh
                // passes true where the programmatic refresh below passes false.
                inboxHelper._isAllData = false;
                inboxHelper.SilentRefreshChatInbox(true);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox GridRefresh_MouseLeftButtonUp = " + ex.Message, LoggingLevel.Error);
            }
        }
        internal void SilentRefreshChatInbox()
        {
            try
            {
                inboxHelper._isAllData = false;
                inboxHelper.SilentRefreshChatInbox(false);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox SilentRefreshChatInbox = " + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion Events

        #region Methods

        internal void Cleanup()
        {
            try
            {
                // Unblocking first re-enables the control and stops the loading timer before the
                // collections are emptied and the helper's events unregistered.
                UnblockUI();
                inboxHelper.inboxControlCollection.Clear();
                inboxHelper.searchInboxControlCollection.Clear();
                inboxHelper.UnRegisterEvents();
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Cleanup = " + ex.Message, LoggingLevel.Error);
            }
        }
        internal void MarkAsReadMessage(string conversationId, string unreadMessageCount)
        {
            try
            {
                inboxHelper.MarkAsReadMessage(conversationId, unreadMessageCount);
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox MarkAsReadMessage = " + ex.Message, LoggingLevel.Error);
            }
        }

        internal void Search(string str)
        {
            try
            {
                inboxHelper.Search(str);
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Search = " + ex.Message, LoggingLevel.Error);
            }
        }
        internal void BlockUI()
        {
            try
            {
                // Disabling the whole control blocks input while the overlay is up, and any
                // earlier error panel is hidden so it does not show beneath the loading view.
                IsEnabled = false;
                gridLoading.Visibility = Visibility.Visible;
                lblLoading.Visibility = Visibility.Visible;
                GridError.Visibility = Visibility.Collapsed;
                IsViewBusy = true;
                StartLoading();
            }
            catch(Exception ex)
            {
                // If a step fails, UnblockUI reverses the partial block so the control is not left
                // disabled.
                UnblockUI();
                Helper.WriteToLogFile("UC_Inbox BlockUI = " + ex.Message, LoggingLevel.Error);
            }
        }
        private void StartLoading()
        {
            try
            {
                lblLoading.Content = "Loading..";
                // Ticks every 200 ms on the UI thread, so the tick handler may change the label
                // directly.
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Tick += dispatcherTimer_Tick;
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox StartLoading = " + ex.Message, LoggingLevel.Error);
            }
        }
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Counts the dots beyond "Loading.": the initial "Loading.." gives 1.
                int i = lblLoading.Content.ToString().Replace("Loading.", string.Empty).Length;
                // The extra-dot count cycles 1, 2, … 6, then 0, so the label grows to seven dots
                // and restarts at one.
                if (i < 6)
                {
                    i = i + 1;
                }
                else
                {
                    i = 0;
                }
                // PadRight adds i dots to the eight-character "Loading.", e.g. i = 3 gives
                // "Loading....".
                lblLoading.Content = "Loading.".PadRight("Loading.".Length + i, '.');
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox dispatcherTimer_Tick = " + ex.Message, LoggingLevel.Error);
            }
        }
        internal void UnblockUI()
        {
            try
            {
                IsEnabled = true;
                gridLoading.Visibility = Visibility.Collapsed;
                lblLoading.Visibility = Visibility.Collapsed;
                IsViewBusy = false;
                // Resetting the helper's request and busy flags lets it start the next request
                // once the view is usable again.
                inboxHelper._isSendRequest = false;
                inboxHelper._isViewBusy = false;
                inboxHelper._isSendRequest = false;
                // Only a running timer is stopped and released; one already stopped keeps its
                // reference.
                if (dispatcherTimer != null && dispatcherTimer.IsEnabled)
                {
                    dispatcherTimer.Stop();
                    dispatcherTimer = null;
                }
            }
            catch(Exception ex)
            {
                IsViewBusy = false;
                Helper.WriteToLogFile("UC_Inbox UnblockUI = " + ex.Message, LoggingLevel.Error);
            }
        }
        internal void SetPresence(DataRow ldrDataRow)
        {
            // BeginInvoke queues the update on the UI thread and returns at once, so the caller
            // may be on any thread and does not wait; failures are caught and logged inside the
            // queued action.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    inboxHelper.SetPresence(ldrDataRow);
                }
                catch(Exception ex)
                {
                    IsViewBusy = false;
                    Helper.WriteToLogFile("UC_Inbox SetPresence = " + ex.Message, LoggingLevel.Error);
                }
            }));
           
        }
        internal void SetPresence(string puserID, string ppresenceID, string pstatusText, string pstruserName, string pstruserImage, string pstrplatform, string customStatusText, string strActiveAt)
        {
            // Same queued pattern as the DataRow overload, but passing the presence fields one by
            // one.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    inboxHelper.SetPresence(puserID, ppresenceID, pstatusText, pstruserName,
                   pstruserImage, pstrplatform, customStatusText, strActiveAt);
                }catch(Exception ex)
                {
                    IsViewBusy = false;
                    Helper.WriteToLogFile("UC_Inbox SetPresence2 = " + ex.Message, LoggingLevel.Error);
                }
            }));
        }
        public void SetProfileImage(string Preview_URL, string id, string chatType)
        {
            // Queued on the UI thread like the presence updates, with failures logged inside the
            // queued action.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    inboxHelper.SetProfileImage(Preview_URL, id, chatType);
                }
                catch(Exception ex)
                {
                    IsViewBusy = false;
                    Helper.WriteToLogFile("UC_Inbox SetProfileImage = " + ex.Message, LoggingLevel.Error);
                }
            }));
        }
        internal void UpdateInbox(MessageData messageRequest, ConversationData conversationData)
        {
            try
            {
                // Unlike the presence and image methods, this reaches the helper on the caller's
                // thread without dispatcher queuing.
                inboxHelper.UpdateControl(messageRequest, conversationData);
            }catch(Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox UpdateInbox = " + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion Methods

        #region mnuEvents

        public void mnuAllChat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mnuAllChat.IsChecked = true;
                mnuUnreadChat.IsChecked = false;

                // With nothing loaded, choosing all chats triggers a full refresh; otherwise the
                // helper re-filters what it already holds.
                if (inboxHelper.inboxControlCollection.Count == 0)
                {
                    SilentRefreshChatInbox();
                }
                else
                {
                    inboxHelper.AllChat();
                }

                // Saved after the list work, so InitUI restores this filter on the next load.
                DocUserConfig.document.Inbox_Filter_Unread = false;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Search = " + ex.Message, LoggingLevel.Error);
            }
        }
        public void mnuUnreadChat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty unread-count text in the header blocks the unread filter: the upgrade
                // notice shows for four seconds, the menu is reset to all chats, and the saved
                // filter is left unchanged.
                if (mainFrame != null && mainFrame.headertabUserControl != null && mainFrame.headertabUserControl.UnreadMessagesCount.Text == string.Empty)
                {
                    gridUpgradeMessage.Visibility = Visibility.Visible;
                    StartTimer();
                    mnuAllChat.IsChecked = true;
                    mnuUnreadChat.IsChecked = false;
                    return;
                }

                mnuAllChat.IsChecked = false;
                mnuUnreadChat.IsChecked = true;

                // Always refreshes here, whatever is already loaded, unlike the all-chats path.
                SilentRefreshChatInbox();
                DocUserConfig.document.Inbox_Filter_Unread = true;
                DocUserConfig.SaveUserDocumentConfig();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Search = " + ex.Message, LoggingLevel.Error);
            }
        }

        private void StartTimer()
        {
            try
            {
                // A background thread sleeps 4000 ms and then queues the hide on the UI thread, so
                // the notice disappears without blocking the dispatcher; if the user already
                // closed it, the hide changes nothing visible.
                var thread = new Thread(() =>
                {
                    Thread.Sleep(4000);
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        gridUpgradeMessage.Visibility = Visibility.Collapsed;
                    }));
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox StartTimer = " + ex.Message, LoggingLevel.Error);
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Lets the user dismiss the upgrade notice before the four-second timer hides it.
                gridUpgradeMessage.Visibility = Visibility.Collapsed;
            }
            catch(Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox Image_MouseLeftButtonUp = " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion mnuEvents

        private void BtnStartConversation_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover swaps the text to black; BtnStartConversation_OnMouseLeave sets it back to
            // white.
            BtnConversation.Foreground = Brushes.Black;
        }

        private void BtnStartConversation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the header's conversation-tab handler with null arguments; with mainFrame
                // unset this throws and is only logged.
                mainFrame.headertabUserControl.gridTabConversationImage_MouseLeftButtonDown(null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox BtnStartConversation_Click = " + ex.Message, LoggingLevel.Error);
            }
        }

        private void BtnStartConversation_OnMouseLeave(object sender, MouseEventArgs e)
        {
            BtnConversation.Foreground = Brushes.White;
        }

        private void imgCancelSearch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Cancelling is delegated to the footer control, and is skipped while the frame or
                // footer is missing.
                if (mainFrame != null && mainFrame.footerUserControl != null)
                {
                    mainFrame.footerUserControl.CancelSearch();

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Inbox imgCancelSearch_MouseLeftButtonUps = " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
