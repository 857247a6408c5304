/*
 * Keeps the Inbox tab's conversations in three observable lists (all, unread only, search hits)
 * and points UC_Inbox.InboxList at whichever one is on screen. A load reads the site URL, fetches
 * on a background thread and hands the text back to the dispatcher. There ShowConversations either
 * replaces the list or appends an older page, skipping ids already listed. _isSendRequest keeps a
 * second request from starting, and _isAllData stops paging. Each list gets its own
 * UC_InboxControl objects, so unread, presence and picture updates walk both lists, and the header
 * badge is the sum of UnreadCount over the list the unread menu picks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using DorteVan.Data;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// The logic of the Inbox tab (UC_Inbox): the recent conversations from the server, all or unread
    /// only, refreshed, paged on scrolling, searched, kept up to date from the chat engine, and opened
    /// in the chat window.
    /// </summary>
    public class InboxHelper
    {
        /// <summary>
        /// The tab whose controls, unread menu and mainFrame the methods here read; set once by the
        /// constructor.
        /// </summary>
        public UC_Inbox uC_Inbox;
        /// <summary>
        /// All conversations as loaded, with older pages appended at the end; the UpdatedAt of its
        /// last item is the key for the next page.
        /// </summary>
        public ObservableCollection<UC_InboxControl> inboxControlCollection = new ObservableCollection<UC_InboxControl>();
        /// <summary>
        /// The conversations asked for with unreadOnly set, filled while the unread menu is
        /// checked; its controls are separate objects from those in the full list.
        /// </summary>
        public ObservableCollection<UC_InboxControl> inboxUnreadOnlyControlCollection = new ObservableCollection<UC_InboxControl>();
        /// <summary>
        /// Rebuilt by every Search from the list the menu picks; it holds the same control objects,
        /// so a change made to a control there shows here too.
        /// </summary>
        public ObservableCollection<UC_InboxControl> searchInboxControlCollection = new ObservableCollection<UC_InboxControl>();

        /// <summary>
        /// Every conversation of the current list is loaded; scrolling asks for no more.
        /// </summary>
        public bool _isAllData;
        /// <summary>
        /// Set by RequestConversations and cleared in ShowConversations after a response without
        /// error; while it is set, SilentRefreshChatInbox and FetchNextMessages return at once.
        /// </summary>
        public bool _isSendRequest;
        public bool _isViewBusy;

        /// <summary>
        /// Receives the chat engine's ack, sent and received events; it is given this instance so
        /// it can reach the lists.
        /// </summary>
        private InboxHelper_Message_Send_Receive message_Send_Receive;

        /// <summary>
        /// Binds the list to all conversations before any load and attaches the chat engine
        /// handlers, which stay attached until UnRegisterEvents runs.
        /// </summary>
        public InboxHelper(UC_Inbox uC_Inbox)
        {
            this.uC_Inbox = uC_Inbox;
            this.uC_Inbox.InboxList.ItemsSource = inboxControlCollection;
            message_Send_Receive = new InboxHelper_Message_Send_Receive(this);
            RegisterEvents();
        }

        private ObservableCollection<UC_InboxControl> CurrentCollection(bool unreadOnly)
        {
            return unreadOnly ? inboxUnreadOnlyControlCollection : inboxControlCollection;
        }

        /// <summary>
        /// Calling this twice attaches each handler twice, so each event would then run twice; it
        /// pairs with UnRegisterEvents.
        /// </summary>
        public void RegisterEvents()
        {
            ChatEngine.AckRecieveEvent += message_Send_Receive.ChatEngine_ackRecieveEvent;
            ChatEngine.MessageSentEvent += message_Send_Receive.ChatEngineMessageSentEvent;
            ChatEngine.MessageRecieveEvent += message_Send_Receive.ChatEngine_MessageRecieveEvent;
        }

        public void UnRegisterEvents()
        {
            ChatEngine.AckRecieveEvent -= message_Send_Receive.ChatEngine_ackRecieveEvent;
            ChatEngine.MessageSentEvent -= message_Send_Receive.ChatEngineMessageSentEvent;
            ChatEngine.MessageRecieveEvent -= message_Send_Receive.ChatEngine_MessageRecieveEvent;
        }

        #region Loading

        /// <summary>
        /// Reads the list (all or unread, as the menu says) again from the top; a user's refresh shows the
        /// loading overlay.
        /// </summary>
        public void SilentRefreshChatInbox(bool showLoading)
        {
            // With a request already out or no site yet, nothing happens and the refresh is not
            // queued.
            if (uC_Inbox.mainFrame == null || uC_Inbox.mainFrame.CurrentSite == null || _isSendRequest)
            {
                return;
            }
            if (showLoading)
            {
                uC_Inbox.BlockUI();
            }
            // An empty updatedFrom asks for the newest page, and replace clears the list before
            // the response is added.
            RequestConversations(string.Empty, uC_Inbox.mnuUnreadChat.IsChecked, true);
        }

        /// <summary>
        /// Asks for the conversations older than the last one listed.
        /// </summary>
        public void FetchNextMessages(bool unreadOnly)
        {
            ObservableCollection<UC_InboxControl> collection = CurrentCollection(unreadOnly);
            // With an empty list there is no item to take a paging key from, so nothing is asked
            // until a refresh brings items.
            if (_isSendRequest || _isAllData || collection.Count == 0 || uC_Inbox.mainFrame == null)
            {
                return;
            }
            // The UpdatedAt of the last listed conversation is the point the server continues
            // from.
            RequestConversations(collection[collection.Count - 1].conversation.UpdatedAt, unreadOnly, false);
        }

        private void RequestConversations(string updatedFrom, bool unreadOnly, bool replace)
        {
            _isSendRequest = true;
            // Read on the calling thread, so the worker thread needs nothing from mainFrame.
            string siteURL = uC_Inbox.mainFrame.CurrentSite.URL;
            Thread requestThread = new Thread(() =>
            {
                // Stays empty when the call throws, so ShowConversations shows the error grid.
                string response = string.Empty;
                try
                {
                    response = new FenroDorJsonConnector(siteURL).GetInboxData(updatedFrom, unreadOnly);
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("InboxHelper RequestConversations = " + ex.Message, LoggingLevel.Error);
                }
                // The lists are bound to the UI, so they are changed on the tab's dispatcher and
                // not on this worker thread.
                uC_Inbox.Dispatcher.BeginInvoke(new Action(() => ShowConversations(response, unreadOnly, replace)));
            });
            // A background thread does not keep the process running at exit.
            requestThread.IsBackground = true;
            requestThread.Start();
        }

        private void ShowConversations(string response, bool unreadOnly, bool replace)
        {
            try
            {
                // An empty response gives no data set at all; a data set with an error table
                // counts as a failure too.
                DataSet result = string.IsNullOrEmpty(response) ? null : FenroDorJsonConnector.GetDataSetFromJSON(response, "Inbox");
                if (result == null || result.Tables.Contains("error"))
                {
                    // The server's error text when it sent one, otherwise the fixed text.
                    uC_Inbox.txtErrorMessage.Text = result != null ? uC_Inbox.mainFrame.getErrorMessageString(result) : "Unable to load the conversations. Please try again.";
                    uC_Inbox.GridError.Visibility = Visibility.Visible;
                    return;
                }
                uC_Inbox.GridError.Visibility = Visibility.Collapsed;
                _isSendRequest = false;
                ObservableCollection<UC_InboxControl> collection = CurrentCollection(unreadOnly);
                // A refresh replaces the whole list; an older page is added after what is already
                // there.
                if (replace)
                {
                    collection.Clear();
                }
                // conversations counts what the server sent, repeats included: a refresh sets
                // _isAllData back to false, and an older page with zero entries sets it true.
                List<InboxConversationData> conversations = InboxConversationData.FromResponse(result);
                foreach (InboxConversationData conversation in conversations)
                {
                    // A conversation already listed is not added again, so a page that repeats one
                    // does not show it twice.
                    if (collection.Any(c => c.id == conversation.Id))
                    {
                        continue;
                    }
                    collection.Add(new UC_InboxControl(conversation, uC_Inbox.mainFrame));
                }
                // An older page that brings nothing new ends the paging.
                _isAllData = !replace && conversations.Count == 0;
                // Also takes the list off the search results when a search was showing.
                uC_Inbox.InboxList.ItemsSource = collection;
                // The badge is the sum of UnreadCount over this list, e.g. conversations with 2, 0
                // and 5 unread give "7".
                uC_Inbox.mainFrame.SetInboxHeaderUnreadMessagesCount(collection.Sum(c => c.conversation.UnreadCount).ToString());
                uC_Inbox.Lblnotification.Text = collection.Count == 0 ? (unreadOnly ? "No unread conversations." : "No conversations yet.") : string.Empty;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InboxHelper ShowConversations = " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                // Runs after the error return as well, so the overlay of a user refresh goes away
                // on that path too.
                uC_Inbox.UnblockUI();
            }
        }

        #endregion

        /// <summary>
        /// Back to all conversations after the unread filter, from the loaded list.
        /// </summary>
        public void AllChat()
        {
            // Nothing is fetched; the full list shows as it was last loaded, with the matching
            // empty text.
            uC_Inbox.InboxList.ItemsSource = inboxControlCollection;
            uC_Inbox.Lblnotification.Text = inboxControlCollection.Count == 0 ? "No conversations yet." : string.Empty;
        }

        /// <summary>
        /// Shows the conversations whose name or last message holds the text; an empty text shows the
        /// whole list again.
        /// </summary>
        public void Search(string searchText)
        {
            // Searches the list the unread menu picks, not the one on screen, so a second search
            // starts again from the full or unread list rather than from earlier hits.
            ObservableCollection<UC_InboxControl> collection = CurrentCollection(uC_Inbox.mnuUnreadChat.IsChecked);
            searchInboxControlCollection.Clear();
            if (string.IsNullOrEmpty(searchText))
            {
                uC_Inbox.txtSearch.Text = string.Empty;
                uC_Inbox.InboxList.ItemsSource = collection;
                return;
            }
            // Both sides are lower-cased, so the match ignores case: "ann" finds a conversation
            // named "Joanna".
            string text = searchText.ToLower();
            foreach (UC_InboxControl uc in collection.Where(c => c.conversation.Name.ToLower().Contains(text) || c.conversation.LastMessage.ToLower().Contains(text)))
            {
                searchInboxControlCollection.Add(uc);
            }
            // The search box shows the term with a "Search: " prefix.
            uC_Inbox.txtSearch.Text = "Search: " + searchText;
            uC_Inbox.InboxList.ItemsSource = searchInboxControlCollection;
        }

        /// <summary>
        /// Opens the conversation in the chat window; its messages count as read.
        /// </summary>
        public void OpenChat(object selectedItem)
        {
            // A selected item of any other type, or a tab without mainFrame, does nothing.
            UC_InboxControl uc = selectedItem as UC_InboxControl;
            if (uc == null || uC_Inbox.mainFrame == null)
            {
                return;
            }
            // A group chat is built on its conversation id; a one-to-one chat gets an empty id and
            // is identified by the other user's id.
            ConversationData chatToDisplay = new ConversationData(uc.group ? uc.id.ToString() : string.Empty);
            chatToDisplay.userName = uc.conversation.Name;
            if (uc.group)
            {
                chatToDisplay.userID = uc.id.ToString();
                chatToDisplay.type = "groupchat";
                chatToDisplay.sub_type = uc.conversation.ConvSubType;
            }
            else
            {
                chatToDisplay.userID = uc.conversation.OtherUserId;
                chatToDisplay.type = "chat";
            }
            uC_Inbox.mainFrame.DisplayChatScreen(chatToDisplay);
            // The push channel is told the chat was read, and the count is set to zero here so the
            // badge falls at once.
            uC_Inbox.mainFrame.pushChannel.SendReadableChat(null, uc.id.ToString(), chatToDisplay.userID, chatToDisplay.type);
            uc.SetUnreadCount(0);
            uC_Inbox.mainFrame.SetInboxHeaderUnreadMessagesCount(CurrentCollection(uC_Inbox.mnuUnreadChat.IsChecked).Sum(c => c.conversation.UnreadCount).ToString());
        }

        /// <summary>
        /// Messages read elsewhere (another device, the chat window) lower the conversation's unread count;
        /// the id is the conversation's or, for a one-to-one chat, the other user's.
        /// </summary>
        public void MarkAsReadMessage(string conversationId, string unreadMessageCount)
        {
            // unreadMessageCount is the number just read: 3 on a conversation with 5 unread leaves
            // 2, while a text that is not a number clears the count.
            int readCount;
            bool hasCount = int.TryParse(unreadMessageCount, out readCount);
            // Both lists are searched because each holds its own control for the same
            // conversation; the id matches a conversation id, or the other user of a one-to-one
            // chat.
            foreach (UC_InboxControl uc in inboxControlCollection.Concat(inboxUnreadOnlyControlCollection).Where(c => c.id.ToString() == conversationId || (!c.group && c.conversation.OtherUserId == conversationId)))
            {
                uc.SetUnreadCount(hasCount ? uc.conversation.UnreadCount - readCount : 0);
            }
            // Recomputed from the list the menu picks, as in ShowConversations.
            uC_Inbox.mainFrame.SetInboxHeaderUnreadMessagesCount(CurrentCollection(uC_Inbox.mnuUnreadChat.IsChecked).Sum(c => c.conversation.UnreadCount).ToString());
        }

        public void SetPresence(DataRow ldrDataRow)
        {
            // Rows without chatColleagueID are ignored; the custom status text goes in as the
            // status text and every other value is empty.
            if (ldrDataRow.Table.Columns.Contains("chatColleagueID"))
            {
                string statusText = ldrDataRow.Table.Columns.Contains("customStatusText") ? ldrDataRow["customStatusText"].ToString() : string.Empty;
                SetPresence(ldrDataRow["chatColleagueID"].ToString(), string.Empty, statusText, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            }
        }

        public void SetPresence(string puserID, string ppresenceID, string pstatusText, string pstruserName, string pstruserImage, string pstrplatform, string customStatusText, string strActiveAt)
        {
            // Only one-to-one entries with that other user change, and only the status text and
            // custom status are passed on.
            foreach (UC_InboxControl uc in inboxControlCollection.Concat(inboxUnreadOnlyControlCollection).Where(c => !c.group && c.conversation.OtherUserId == puserID))
            {
                uc.SetPresence(pstatusText, customStatusText);
            }
        }

        public void SetProfileImage(string Preview_URL, string id, string chatType)
        {
            // "2" is taken as a group as well; a group is matched by conversation id, a person by
            // the other user's id.
            bool isGroup = chatType == "groupchat" || chatType == "2";
            foreach (UC_InboxControl uc in inboxControlCollection.Concat(inboxUnreadOnlyControlCollection).Where(c => isGroup ? (c.group && c.id.ToString() == id) : (!c.group && c.conversation.OtherUserId == id)))
            {
                uc.SetProfileImage(Preview_URL);
            }
        }

        /// <summary>
        /// A message the user sent from a chat window; a conversation not listed yet brings a refresh.
        /// </summary>
        public void UpdateControl(MessageData messageRequest, ConversationData conversationData)
        {
            // Runs on the tab's dispatcher, since the lists are bound to the UI.
            uC_Inbox.Dispatcher.BeginInvoke(new Action(() =>
            {
                int conversationId;
                // Only the full list is searched; an id that is not a number matches nothing.
                List<UC_InboxControl> entries = int.TryParse(conversationData.id, out conversationId)
                    ? inboxControlCollection.Where(c => c.id == conversationId).ToList()
                    : new List<UC_InboxControl>();
                // An unknown conversation leads to a silent refresh, which does nothing while a
                // request is already out.
                if (entries.Count == 0)
                {
                    SilentRefreshChatInbox(false);
                    return;
                }
                foreach (UC_InboxControl uc in entries)
                {
                    // The second argument says whether the chat is a group chat.
                    uc.UpdateInboxControler(messageRequest, conversationData.type == "groupchat");
                }
            }));
        }
    }
}
