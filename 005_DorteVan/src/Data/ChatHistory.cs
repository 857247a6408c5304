/*
 * Static conversions between server JSON and the chat model, used by the chat screen's fetch code.
 * Each parser first checks the raw text for "ms_response" and returns null, or an empty list,
 * before calling Json.NET. CreateChatRequest pairs with ParseConversationData to open a one-to-one
 * chat. ParseMessages turns a history reply into MessageData sorted by numeric id, and
 * AddToConversation merges that list into the conversation without duplicates.
 */
using Newtonsoft.Json;
using SeldaTra;
using System.Collections.Generic;
using System.Linq;

namespace DorteVan.Data
{
    /// <summary>
    /// The server's chat replies as the chat screen uses them: a conversation's history, its
    /// members, the one-to-one conversation with a user, and the request that asks for it.
    /// </summary>
    public static class ChatHistory
    {
        /// <summary>
        /// Older messages go in front of the ones the conversation already holds, so its first
        /// message stays the oldest loaded one (the anchor of the next page).
        /// </summary>
        public static void AddToConversation(ConversationData conversation, List<MessageData> oldestFirst)
        {
            // Each page message is checked against every held message by msgID. For example, held
            // [5, 6] and page [3, 4, 5] give older [3, 4], and the list becomes [3, 4, 5, 6].
            List<MessageData> older = oldestFirst.Where(m => !conversation.messageList.Any(k => k.msgID == m.msgID)).ToList();
            conversation.messageList.InsertRange(0, older);
            foreach (MessageData message in older)
            {
                // The dictionary maps msgID to the conversation id only for messages not sent by
                // Constants.LOGGED_IN_USER_ID, and holds each id once.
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
            // Only user_id is set; every other field stays as JSONChatRequest creates it.
            request.ms_request.chat.user_id = userID;
            return JsonConvert.SerializeObject(request);
        }

        public static JSONConversationData ParseConversationData(string response)
        {
            // An empty reply, or any text without "ms_response", gives null without deserializing.
            if (string.IsNullOrEmpty(response) || !response.Contains("ms_response"))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<JSONConversationData>(response);
        }

        public static List<UserData> ParseMembers(string response)
        {
            // Same text check as above: null here means no usable reply, which callers treat
            // differently from a list.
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
                // created_at serves as both msgID and id, and to is the conversation id, so
                // receive-side checks against the conversation id match.
                message.msgID = item.created_at;
                message.to = conversation.id;
                message.id = item.created_at;
                message.type = conversation.type;
                // Missing fields become empty strings, so the screen's comparisons against
                // string.Empty work on history too.
                message.from = item.user_id ?? string.Empty;
                message.userName = item.user_name ?? string.Empty;
                message.body = item.message ?? string.Empty;
                // subType is kept only when message_type is "system". Other messages get an empty
                // subType and are handled as plain messages.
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
                    // short_url is used when it is non-empty; otherwise url is used.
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
            // The sort is by the numeric value of created_at, and ids that don't parse sort as 0.
            // For example, "120", "95" and "x" come out as "x", "95", "120", and ties keep the
            // reply's order.
            return messages.OrderBy(m => TryParseLong(m.msgID)).ToList();
        }

        private static long TryParseLong(string value)
        {
            long result;
            // A value that is non-numeric or too large for a long gives 0.
            return long.TryParse(value, out result) ? result : 0;
        }
    }
}
