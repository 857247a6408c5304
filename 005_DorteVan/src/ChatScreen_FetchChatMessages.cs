using DorteVan.Data;
using Newtonsoft.Json;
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
        public const int PageSize = 10;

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
                if (conversation == null || conversation.id == string.Empty || conversation.id == "#NEW#")
                {
                    return;
                }
                FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                string response = connector.GetConversationMessages(conversation.id, PageSize, lastMessageID ?? string.Empty);
                List<MessageData> messages = ParseMessages(response, conversation);

                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        AddToConversation(conversation, messages);
                        // UpdateChatMessagesList inserts every message just below the
                        // previous-messages row, so it takes them newest first.
                        List<MessageData> newestFirst = new List<MessageData>(messages);
                        newestFirst.Reverse();
                        chatScreen.updateChatMessages.UpdateChatMessagesList(newestFirst);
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
                        StopPleaseWait();
                    }
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen_FetchChatMessages FetchChatMessages Ex_" + ex.Message, LoggingLevel.Error);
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
            string response = connector.GetConversationData(CreateChatRequest(conversation.userID));
            JSONConversationData data = ParseConversationData(response);
            if (data == null || string.IsNullOrEmpty(data.ms_response.group_id))
            {
                chatScreen.Dispatcher.BeginInvoke(new Action(StopPleaseWait));
                return;
            }
            conversation.id = data.ms_response.group_id;
            conversation.group_state = data.ms_response.group_state;
            if (data.ms_response.members != null && data.ms_response.members.Count > 0)
            {
                conversation.members = data.ms_response.members;
            }
            if (ConversationRepository.GetConversation(conversation.id) == null)
            {
                ConversationRepository.AddConversation(conversation);
            }
            lock (ChatManager.conversationList)
            {
                if (!ChatManager.conversationList.Contains(conversation.id))
                {
                    ChatManager.conversationList.Add(conversation.id);
                }
            }
            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                chatScreen.uniqueChatId = conversation.id;
                chatScreen.UnSubscribeForChatEvents();
                chatScreen.SubscribeForChatEvents();
            }));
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
                string response = connector.GetMembersData(conversation.id, conversation.type, conversation.sub_type);
                List<UserData> members = ParseMembers(response);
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
                chatScreen.ChatListBox.Items.Clear();
                chatScreen.sentMessages.Clear();
                chatScreen.ReceiveMessages.Clear();
                chatScreen.conversation.messageList.Clear();
                chatScreen.conversation.messageListDictionary.Clear();
                chatScreen.SetChatPreviousMessageControl();
                chatScreen.lthrFetchThread = new System.Threading.Thread(() => FetchChatMessages(string.Empty, null, true, true));
                chatScreen.lthrFetchThread.Start();
            }));
        }

        private void StopPleaseWait()
        {
            chatScreen.showPleaseWaitAnimationTimer.Stop();
            chatScreen.gridPleaseWait.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Older messages go in front of the ones the conversation already holds, so its first
        /// message stays the oldest loaded one (the anchor of the next page).
        /// </summary>
        internal static void AddToConversation(ConversationData conversation, List<MessageData> oldestFirst)
        {
            List<MessageData> older = oldestFirst.Where(m => !conversation.messageList.Any(k => k.msgID == m.msgID)).ToList();
            conversation.messageList.InsertRange(0, older);
            foreach (MessageData message in older)
            {
                if (message.from != Constants.LOGGED_IN_USER_ID && !conversation.messageListDictionary.ContainsKey(message.msgID))
                {
                    conversation.messageListDictionary.Add(message.msgID, conversation.id);
                }
            }
        }

        /// <summary>
        /// The request body of /api/chats.json for a one-to-one conversation with a user.
        /// </summary>
        public static string CreateChatRequest(string userID)
        {
            JSONChatRequest request = new JSONChatRequest();
            request.ms_request.chat.user_id = userID;
            return JsonConvert.SerializeObject(request);
        }

        public static JSONConversationData ParseConversationData(string response)
        {
            if (string.IsNullOrEmpty(response) || !response.Contains("ms_response"))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<JSONConversationData>(response);
        }

        public static List<UserData> ParseMembers(string response)
        {
            if (string.IsNullOrEmpty(response) || !response.Contains("ms_response"))
            {
                return null;
            }
            JSONMemebersData data = JsonConvert.DeserializeObject<JSONMemebersData>(response);
            return data.ms_response.members;
        }

        /// <summary>
        /// The messages of a get_history reply, oldest first, as the message controls show them.
        /// The creation time in milliseconds is the message id. Messages without one are left out.
        /// </summary>
        public static List<MessageData> ParseMessages(string response, ConversationData conversation)
        {
            List<MessageData> messages = new List<MessageData>();
            if (string.IsNullOrEmpty(response) || !response.Contains("ms_response"))
            {
                return messages;
            }
            MSResponse data = JsonConvert.DeserializeObject<MSResponse>(response);
            if (data == null || data.ms_response == null || data.ms_response.messages == null)
            {
                return messages;
            }
            foreach (JSONMessageData item in data.ms_response.messages)
            {
                if (string.IsNullOrEmpty(item.created_at))
                {
                    continue;
                }
                MessageData message = new MessageData();
                message.msgID = item.created_at;
                message.to = conversation.id;
                message.id = conversation.id;
                message.type = conversation.type;
                message.from = item.user_id ?? string.Empty;
                message.userName = item.user_name ?? string.Empty;
                message.body = item.message ?? string.Empty;
                message.subType = item.message_type == "system" ? (item.message_sub_type ?? string.Empty) : string.Empty;
                message.platform = item.platform ?? string.Empty;
                message.otherUserName = item.to_user_name ?? string.Empty;
                message.msg_delivery_status = item.msg_delivery_status ?? string.Empty;
                message.is_ack_required = item.is_ack_required ?? string.Empty;
                message.ack_type = item.ack_type ?? string.Empty;
                message.is_acked = item.is_acked ?? string.Empty;
                message.conversation_members_count = item.conversation_members_count ?? string.Empty;
                message.workflow_participants_count = item.workflow_participants_count ?? string.Empty;
                message.is_team_chat = item.is_team_chat ?? string.Empty;
                if (item.attachment != null && !string.IsNullOrEmpty(item.attachment.id))
                {
                    message.attachmentId = item.attachment.id;
                    message.attachmentName = item.attachment.filename;
                    message.size = item.attachment.size;
                    message.download_url = string.IsNullOrEmpty(item.attachment.short_url) ? item.attachment.url : item.attachment.short_url;
                    message.contentType = item.attachment.content_type;
                    message.mlink = item.attachment.mlink;
                    message.videoURL = item.attachment.video_url;
                    message.videoURLMobile = item.attachment.video_url_mobile;
                    message.preview_small = item.attachment.preview_url2;
                    message.preview_medium = item.attachment.preview_url2;
                }
                messages.Add(message);
            }
            return messages.OrderBy(m => TryParseLong(m.msgID)).ToList();
        }

        private static long TryParseLong(string value)
        {
            long result;
            return long.TryParse(value, out result) ? result : 0;
        }
    }
}
