using System;
using System.Collections.Generic;
using System.Data;
using SeldaTra;

namespace DorteVan.Data
{
    /// <summary>
    /// One entry of the Updates tab as the server lists it (my_feeds, mentions, pinned, direct messages,
    /// important dates). The fields carry the names the push channel uses for a live feed: feedId,
    /// fromUser, from_user_name, from_user_photo, message_Text, notification, mlink, category,
    /// fromUserType; isRead and updated_at come with the listed entries only.
    /// </summary>
    public class NotificationFeedData
    {
        public string FeedId = string.Empty;
        public string SenderUserId = string.Empty;
        public string SenderName = string.Empty;
        public string SenderPhoto = string.Empty;
        public string Message = string.Empty;
        public string Notification = string.Empty;
        public string MLink = string.Empty;
        public string Category = string.Empty;
        public string FromUserType = "S";
        public string UpdatedAt = string.Empty;
        public bool IsUnread;

        /// <summary>
        /// The entries of the answer's table (the "feeds" list, or "important_dates" for the special feeds),
        /// in the server's order. An answer without that table gives an empty list.
        /// </summary>
        public static List<NotificationFeedData> FromResponse(DataSet response, string tableName)
        {
            List<NotificationFeedData> feeds = new List<NotificationFeedData>();
            if (response == null || !response.Tables.Contains(tableName))
            {
                return feeds;
            }
            DataTable table = response.Tables[tableName];
            foreach (DataRow row in table.Rows)
            {
                NotificationFeedData feed = new NotificationFeedData();
                feed.FeedId = Read(row, "feedId");
                if (feed.FeedId == string.Empty)
                {
                    feed.FeedId = Read(row, "id");
                }
                feed.SenderUserId = Read(row, "fromUser");
                feed.SenderName = Helper.GetSpecialCharactersFromString(Read(row, "from_user_name"));
                feed.SenderPhoto = Read(row, "from_user_photo");
                feed.Message = Helper.GetSpecialCharactersFromString(Read(row, "message_Text"));
                feed.Notification = Helper.GetSpecialCharactersFromString(Read(row, "notification"));
                feed.MLink = Read(row, "mlink");
                feed.Category = Read(row, "category");
                feed.UpdatedAt = Read(row, "updated_at");
                if (Read(row, "fromUserType") != string.Empty)
                {
                    feed.FromUserType = Read(row, "fromUserType");
                }
                // An entry is unread unless the server says it is read ("Y" or "true").
                string isRead = Read(row, "isRead").ToUpper();
                feed.IsUnread = !(isRead == "Y" || isRead == "TRUE");
                feeds.Add(feed);
            }
            return feeds;
        }

        /// <summary>
        /// The unread count for the selected filter (0 all, 1 primary, 2 secondary, 3 mentions, 4 pinned,
        /// 5 direct messages) from the answer's counters, as the push channel reads them from a live feed;
        /// pinned feeds have no unread count. Null when the answer carries no counters.
        /// </summary>
        public static string UnreadCount(DataSet response, int selectedFilter)
        {
            if (response == null || !response.Tables.Contains("ms_response") || response.Tables["ms_response"].Rows.Count == 0)
            {
                return null;
            }
            DataRow counters = response.Tables["ms_response"].Rows[0];
            switch (selectedFilter)
            {
                case 1:
                    return Read(counters, "primaryCount");
                case 2:
                    return Read(counters, "secondaryCount");
                case 3:
                    return Read(counters, "mentionCount");
                case 4:
                    return "0";
                case 5:
                    return Read(counters, "privateMessageCount");
                default:
                    return Read(counters, "count");
            }
        }

        private static string Read(DataRow row, string column)
        {
            if (row.Table.Columns.Contains(column) && row[column] != DBNull.Value)
            {
                return row[column].ToString();
            }
            return string.Empty;
        }
    }
}
