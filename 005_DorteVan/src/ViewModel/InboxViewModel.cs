/*
 * Loads the inbox's conversations from the server a page at a time and opens a chosen one in the
 * chat screen. FetchNextMessages reads the UpdatedAt of the last item shown and the site URL, then
 * runs the request on a background thread. It posts the parsing back to the UI dispatcher, where
 * each result becomes a ConversationViewModel appended to Conversations. The two flags kept
 * between calls allow only one request at a time and stop paging after an empty page.
 * OpenChatConversation turns a chosen item into a ConversationData and hands it to the main frame.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DorteVan.Data;

namespace DorteVan.ViewModel
{
    /// <summary>
    /// The data of the MVVM inbox view (Views/UcInbox): the recent conversations, paged on scrolling, and
    /// opening one (or a new conversation) in the main frame.
    /// </summary>
    public class InboxViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private readonly MainFrame mainFrame;
        /// <summary>
        /// Set before the worker starts and cleared only on the dispatcher, so scroll calls made
        /// while a page is loading return at once.
        /// </summary>
        private bool isRequestRunning;
        /// <summary>
        /// Can only become true while a request runs, and no request starts once it is true, so it
        /// stays true for the life of this view model.
        /// </summary>
        private bool isAllData;

        public InboxViewModel(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
            Conversations = new ObservableCollection<ConversationViewModel>();
        }

        public ObservableCollection<ConversationViewModel> Conversations { get; private set; }

        /// <summary>
        /// Asks for the conversations older than the last one shown (the first page when none is).
        /// </summary>
        public void FetchNextMessages()
        {
            if (isRequestRunning || isAllData || mainFrame == null || mainFrame.CurrentSite == null)
            {
                return;
            }
            isRequestRunning = true;
            // Empty on the first call; with 20 items shown, the UpdatedAt of item 19 marks where
            // the next page starts.
            string updatedFrom = Conversations.Count > 0 ? Conversations[Conversations.Count - 1].UpdatedAt : string.Empty;
            string siteURL = mainFrame.CurrentSite.URL;
            // The URL and dispatcher are read on the calling thread, so the worker uses these
            // captured values and never touches mainFrame.
            Dispatcher dispatcher = Application.Current.Dispatcher;
            Thread requestThread = new Thread(() =>
            {
                string response = new FenroDorJsonConnector(siteURL).GetInboxData(updatedFrom, false);
                // Conversations is bound to the view, so items are added on the UI thread.
                dispatcher.BeginInvoke(new Action(() =>
                {
                    // Cleared before parsing, so a later fetch can still run even if parsing
                    // throws.
                    isRequestRunning = false;
                    DataSet result = string.IsNullOrEmpty(response) ? null : FenroDorJsonConnector.GetDataSetFromJSON(response, "Inbox");
                    int added = 0;
                    foreach (InboxConversationData conversation in InboxConversationData.FromResponse(result))
                    {
                        ConversationViewModel item = new ConversationViewModel();
                        item.Id = conversation.Id;
                        item.Name = conversation.Name;
                        item.IsGroup = conversation.IsGroup;
                        item.ConvSubType = conversation.ConvSubType;
                        item.OtherUserId = conversation.OtherUserId;
                        item.LastMessage = conversation.LastMessage;
                        item.LastMsgSenderName = conversation.LastMessageSenderName;
                        item.IsUnread = conversation.UnreadCount > 0;
                        item.IsMuted = conversation.IsMuted;
                        item.PhotoUrl = conversation.Photo;
                        item.UpdatedAt = conversation.UpdatedAt;
                        Conversations.Add(item);
                        added++;
                    }
                    // A parsed answer with no rows means the end was reached. An empty or failed
                    // response leaves result null, keeps isAllData false and lets the next scroll
                    // try again.
                    isAllData = result != null && added == 0;
                }));
            });
            // A background thread does not keep the process alive if the app exits while the
            // request is pending.
            requestThread.IsBackground = true;
            requestThread.Start();
        }

        /// <summary>
        /// Opens the conversation in the chat window; with none, starts a new conversation.
        /// </summary>
        public void OpenChatConversation(ConversationViewModel conversation)
        {
            if (mainFrame == null)
            {
                return;
            }
            if (conversation == null)
            {
                // A null item starts a new conversation through the header tab's click handler,
                // called with null sender and arguments.
                mainFrame.headertabUserControl.gridTabConversationImage_MouseLeftButtonDown(null, null);
                return;
            }
            // A group passes its Id to the constructor; a one-to-one chat passes an empty string.
            ConversationData chatToDisplay = new ConversationData(conversation.IsGroup ? conversation.Id.ToString() : string.Empty);
            chatToDisplay.userName = conversation.Name;
            // For a group the chat is addressed by the group Id; for a one-to-one chat, by the
            // other user's Id.
            chatToDisplay.userID = conversation.IsGroup ? conversation.Id.ToString() : conversation.OtherUserId;
            chatToDisplay.type = conversation.IsGroup ? "groupchat" : "chat";
            chatToDisplay.sub_type = conversation.ConvSubType;
            mainFrame.DisplayChatScreen(chatToDisplay);
            // Cleared only after the chat is displayed, so the list stops marking it unread.
            conversation.IsUnread = false;
        }
    }
}
