/*
 * Turns the inbox answer, already loaded as a DataSet, into InboxConversationData objects, one per
 * usable row of its "conversations" table. Every column goes through Read, which turns a missing
 * column or DBNull into an empty string, so absent fields end up as defaults. Only the id decides
 * whether a row is kept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SeldaTra;

namespace DorteVan.Data
{
    /// <summary>
    /// One recent conversation of the inbox (/api/conversations.json and /api/conversations/unread.json),
    /// read from the answer's "conversations" list with the column names the colleague list reads there
    /// (id, name, photo, conv_sub_type, is_muted) and the last message's fields.
    /// </summary>
    public class InboxConversationData
    {
        /// <summary>
        /// Parsed from the "id" column; a row whose id fails int.TryParse produces no object.
        /// </summary>
        public int Id;
        public string Name = string.Empty;
        public string Photo = string.Empty;
        /// <summary>
        /// True only when conv_type is exactly "groupchat".
        /// </summary>
        public bool IsGroup;
        public string ConvSubType = string.Empty;
        public string OtherUserId = string.Empty;
        public string LastMessageId = string.Empty;
        public string LastMessage = string.Empty;
        public string LastMessageSenderId = string.Empty;
        public string LastMessageSenderName = string.Empty;
        public string LastMessageCreatedAt = string.Empty;
        /// <summary>
        /// 0 when unread_count is missing or not a number, since TryParse leaves 0 on failure.
        /// </summary>
        public int UnreadCount;
        /// <summary>
        /// True for "true" in any letter case, such as "True" or "TRUE"; anything else, including
        /// an empty value, is false.
        /// </summary>
        public bool IsMuted;
        public string UpdatedAt = string.Empty;

        /// <summary>
        /// The conversations of the answer in the server's order; rows without a numeric id are left out.
        /// </summary>
        public static List<InboxConversationData> FromResponse(DataSet response)
        {
            List<InboxConversationData> conversations = new List<InboxConversationData>();
            // A null DataSet, or one without the table, gives an empty list rather than null.
            if (response == null || !response.Tables.Contains("conversations"))
            {
                return conversations;
            }
            foreach (DataRow row in response.Tables["conversations"].Rows)
            {
                int id;
                if (!int.TryParse(Read(row, "id"), out id))
                {
                    continue;
                }
                InboxConversationData conversation = new InboxConversationData();
                conversation.Id = id;
                // The name is URL-unescaped, then passed through GetSpecialCharactersFromString.
                // The last message and the sender name only go through the latter.
                conversation.Name = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Read(row, "name")));
                conversation.Photo = Read(row, "photo");
                conversation.IsGroup = Read(row, "conv_type") == "groupchat";
                conversation.ConvSubType = Read(row, "conv_sub_type");
                conversation.OtherUserId = Read(row, "other_user_id");
                conversation.LastMessageId = Read(row, "last_msg_id");
                conversation.LastMessage = Helper.GetSpecialCharactersFromString(Read(row, "last_msg"));
                conversation.LastMessageSenderId = Read(row, "last_msg_sender_id");
                conversation.LastMessageSenderName = Helper.GetSpecialCharactersFromString(Read(row, "last_msg_sender_name"));
                conversation.LastMessageCreatedAt = Read(row, "last_msg_created_at");
                int unread;
                int.TryParse(Read(row, "unread_count"), out unread);
                conversation.UnreadCount = unread;
                // Read returns an empty string for a missing column, so ToLower always gets a
                // string here.
                conversation.IsMuted = Read(row, "is_muted").ToLower() == "true";
                conversation.UpdatedAt = Read(row, "updated_at");
                conversations.Add(conversation);
            }
            return conversations;
        }

        private static string Read(DataRow row, string column)
        {
            // The column must exist in the row's table and hold a non-DBNull value; any other case
            // returns an empty string.
            if (row.Table.Columns.Contains(column) && row[column] != DBNull.Value)
            {
                return row[column].ToString();
            }
            return string.Empty;
        }
    }
}
