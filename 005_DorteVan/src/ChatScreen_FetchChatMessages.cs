/*
 * Fetches run synchronously on the screen's fetch threads: a connector request, parsing, and then
 * a BeginInvoke that applies the result to the screen. FetchConversationData resolves a server id
 * for a new one-to-one chat and records it in ConversationRepository and
 * ChatManager.conversationList. It then queues resubscription to chat events and the sending of
 * waiting messages on the dispatcher, and loads the first page on the same thread.
 * RefreshChatMessages clears the screen and the model on the dispatcher before starting a new
 * thread for the first page. After a page is handled, or its fetch throws, the please-wait grid is
 * hidden through StopPleaseWait.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// Loads a conversation from the server for its chat screen: the conversation itself for a
    /// colleague never talked to, its members, and its history ten messages at a time. Runs on
    /// the screen's fetch threads; the screen is updated through its dispatcher.
    /// </summary>
    public class ChatScreen_FetchChatMessages
    {
        /// <summary>
        /// Count of messages asked for in each GetConversationMessages request.
        /// </summary>
        public const int PageSize = 10;

        /// <summary>
        /// Owning screen, whose conversation, dispatcher and controls every method uses.
        /// </summary>
        private ChatScreen chatScreen;

        public ChatScreen_FetchChatMessages(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// One page of history: the newest messages when lastMessageID is empty, else the ones
        /// before it.
        /// </summary>
        public void FetchChatMessages(string lastMessageID, Grid previousMessageGrid, bool isFirstFetch, bool scrollToBottom)
        {
            try
            {
                ConversationData conversation = chatScreen.conversation;
                // With an empty id or "#NEW#" the method returns before any request and leaves the
                // screen unchanged.
                if (conversation == null || conversation.id == string.Empty || conversation.id == "#NEW#")
                {
                    return;
                }
                FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                // A null lastMessageID is sent as empty, which asks for the newest page.
                string response = connector.GetConversationMessages(conversation.id, PageSize, lastMessageID ?? string.Empty);
                // Parsing happens on the fetch thread; only the finished list crosses to the
                // dispatcher.
                List<MessageData> messages = ChatHistory.ParseMessages(response, conversation);

                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // The page goes into the model first, in front of the held messages, so
                        // the conversation's first message is the anchor for the next older page.
                        ChatHistory.AddToConversation(conversation, messages);
                        // UpdateChatMessagesList inserts every message just below the
                        // previous-messages row, so it takes them newest first.
                        List<MessageData> newestFirst = new List<MessageData>(messages);
                        // For example, a page [t1, t2, t3] becomes [t3, t2, t1]; inserting each
                        // one below the previous-messages row leaves t1 on top.
                        newestFirst.Reverse();
                        chatScreen.updateChatMessages.UpdateChatMessagesList(newestFirst);
                        // The first load and a refresh jump to the bottom. An older page scrolls
                        // to the previous-messages control instead, and only when that control
                        // exists and a grid was passed.
                        if (isFirstFetch || scrollToBottom)
                        {
                            chatScreen.ScrollIntoBottom();
                        }
                        else if (previousMessageGrid != null && chatScreen.ucChatPreviousMessageControl != null)
                        {
                            chatScreen.ScrollToItem(chatScreen.ucChatPreviousMessageControl);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("ChatScreen_FetchChatMessages FetchChatMessages UI Ex_" + ex.Message, LoggingLevel.Error);
                    }
                    finally
                    {
                        // In finally, so the please-wait grid is hidden even when drawing throws.
                        StopPleaseWait();
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen_FetchChatMessages FetchChatMessages Ex_" + ex.Message, LoggingLevel.Error);
                // This catch runs on the fetch thread, so hiding the wait grid is marshalled to
                // the dispatcher.
                chatScreen.Dispatcher.BeginInvoke(new Action(StopPleaseWait));
            }
        }

        /// <summary>
        /// A colleague picked from the list who has no conversation id yet: the server opens (or
        /// finds) the one-to-one conversation, then its history is loaded.
        /// </summary>
        public void FetchConversationData()
        {
            ConversationData conversation = chatScreen.conversation;
            FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
            // The request body is built from the conversation's userID, so that value must be set
            // before this call.
            string response = connector.GetConversationData(ChatHistory.CreateChatRequest(conversation.userID));
            JSONConversationData data = ChatHistory.ParseConversationData(response);
            // Without a group_id, only the wait grid is hidden. The conversation keeps no id, and
            // no history is requested.
            if (data == null || string.IsNullOrEmpty(data.ms_response.group_id))
            {
                chatScreen.Dispatcher.BeginInvoke(new Action(StopPleaseWait));
                return;
            }
            conversation.id = data.ms_response.group_id;
            conversation.group_state = data.ms_response.group_state;
            // Members are replaced only by a non-empty list; an empty or missing list keeps what
            // the conversation had.
            if (data.ms_response.members != null && data.ms_response.members.Count > 0)
            {
                conversation.members = data.ms_response.members;
            }
            // Stored in the repository only if no conversation with this id is held there yet.
            if (ConversationRepository.GetConversation(conversation.id) == null)
            {
                ConversationRepository.AddConversation(conversation);
            }
            // The check and the add run under the list's own lock, so callers that lock it too
            // never list the id twice.
            lock (ChatManager.conversationList)
            {
                if (!ChatManager.conversationList.Contains(conversation.id))
                {
                    ChatManager.conversationList.Add(conversation.id);
                }
            }
            // The screen takes the new id, subscribes to chat events again and sends waiting
            // messages. BeginInvoke does not wait, so the history request below can start first.
            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                chatScreen.uniqueChatId = conversation.id;
                chatScreen.UnSubscribeForChatEvents();
                chatScreen.SubscribeForChatEvents();
                chatScreen.SendYetToBeSentMessages();
            }));
            // The first page loads on this same thread with isFirstFetch true, so it scrolls to
            // the bottom.
            FetchChatMessages(string.Empty, null, true, false);
        }

        /// <summary>
        /// The members of a team, for its member list and menus.
        /// </summary>
        public void FetchMembersData()
        {
            try
            {
                ConversationData conversation = chatScreen.conversation;
                if (conversation == null || conversation.id == string.Empty || conversation.id == "#NEW#")
                {
                    return;
                }
                FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                // Besides the id, the request carries the conversation's type and sub_type.
                string response = connector.GetMembersData(conversation.id, conversation.type, conversation.sub_type);
                List<UserData> members = ChatHistory.ParseMembers(response);
                // A null result, meaning a reply without "ms_response", leaves the members and the
                // menu untouched.
                if (members != null)
                {
                    conversation.members = members;
                    chatScreen.SetMemberMenuItem();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen_FetchChatMessages FetchMembersData Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Refresh: the list is emptied down to the previous-messages row and the newest page is
        /// loaded again.
        /// </summary>
        public void RefreshChatMessages()
        {
            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Screen items, the screen's sent and received collections, and the model's list
                // and dictionary are all emptied. AddToConversation then sees nothing held and
                // takes the refetched page whole.
                chatScreen.ChatListBox.Items.Clear();
                chatScreen.sentMessages.Clear();
                chatScreen.ReceiveMessages.Clear();
                chatScreen.conversation.messageList.Clear();
                chatScreen.conversation.messageListDictionary.Clear();
                chatScreen.SetChatPreviousMessageControl();
                // The new thread is kept in lthrFetchThread. Both isFirstFetch and scrollToBottom
                // are true, so the refreshed page lands at the bottom.
                chatScreen.lthrFetchThread = new System.Threading.Thread(() => FetchChatMessages(string.Empty, null, true, true));
                chatScreen.lthrFetchThread.Start();
            }));
        }

        private void StopPleaseWait()
        {
            // Stops the animation timer as well as collapsing the wait grid.
            chatScreen.showPleaseWaitAnimationTimer.Stop();
            chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
        }
    }
}
