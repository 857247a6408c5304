/*
 * Parses canned server answers with the static GetDataSetFromJSON, then reads them through
 * NotificationFeedData and InboxConversationData. One feed answer is shared by the order test and
 * the count test, while the error answer and the inbox answer are built inline. The checks cover
 * how fields are mapped, the defaults for missing fields, the count for each filter, and the rows
 * the inbox reader leaves out.
 */
using System.Collections.Generic;
using System.Data;
using DorteVan;
using DorteVan.Data;
using Xunit;

namespace FenroDor.Tests.DorteVanFeeds
{
    /// <summary>
    /// The server's answers for the Updates tab and the inbox, read through the connector's JSON-to-DataSet
    /// conversion as the feed list and the inbox read them.
    /// </summary>
    public class FeedAnswerTests
    {
        /// <summary>
        /// Two feeds, newest first. The second has no photo, notification or link but does carry
        /// fromUserType, and the counts sit beside the feeds array.
        /// </summary>
        private const string FeedsAnswer = "{\"ms_response\":{\"count\":\"7\",\"primaryCount\":\"4\",\"secondaryCount\":\"3\",\"mentionCount\":\"1\",\"privateMessageCount\":\"2\","
            + "\"feeds\":[{\"feedId\":\"901\",\"fromUser\":\"12\",\"from_user_name\":\"Ann Lee\",\"from_user_photo\":\"https://files.example/12.png\","
            + "\"message_Text\":\"Ann Lee posted an update\",\"notification\":\"Budget is approved\",\"mlink\":\"https://app.example/m/901\","
            + "\"category\":\"post\",\"isRead\":\"N\",\"updated_at\":\"1700000000\"},"
            + "{\"feedId\":\"900\",\"fromUser\":\"15\",\"from_user_name\":\"Bo Chan\",\"message_Text\":\"Bo Chan asked a question\","
            + "\"isRead\":\"Y\",\"fromUserType\":\"N\",\"updated_at\":\"1699990000\"}]}}";

        [Fact]
        public void FeedsComeInTheServersOrderWithSenderLinkAndReadState()
        {
            DataSet answer = FenroDorJsonConnector.GetDataSetFromJSON(FeedsAnswer, string.Empty);

            // Rows are read from the table named feeds, in the order the answer lists them.
            List<NotificationFeedData> feeds = NotificationFeedData.FromResponse(answer, "feeds");

            Assert.Equal(2, feeds.Count);
            Assert.Equal("901", feeds[0].FeedId);
            Assert.Equal("12", feeds[0].SenderUserId);
            Assert.Equal("Ann Lee", feeds[0].SenderName);
            Assert.Equal("Budget is approved", feeds[0].Notification);
            Assert.Equal("https://app.example/m/901", feeds[0].MLink);
            // isRead N reads as unread and Y as read.
            Assert.True(feeds[0].IsUnread);
            // The first row has no fromUserType, so the reader falls back to S.
            Assert.Equal("S", feeds[0].FromUserType);
            Assert.Equal("900", feeds[1].FeedId);
            Assert.False(feeds[1].IsUnread);
            Assert.Equal("N", feeds[1].FromUserType);
            Assert.Equal("1699990000", feeds[1].UpdatedAt);
        }

        [Fact]
        public void TheUnreadCountFollowsTheSelectedFilter()
        {
            DataSet answer = FenroDorJsonConnector.GetDataSetFromJSON(FeedsAnswer, string.Empty);

            // Filter 0 takes the total count field, and each named filter takes its own field.
            Assert.Equal("7", NotificationFeedData.UnreadCount(answer, 0));
            Assert.Equal("4", NotificationFeedData.UnreadCount(answer, Enums.FilterUI.ALERT));
            Assert.Equal("3", NotificationFeedData.UnreadCount(answer, Enums.FilterUI.NOTIFICATION));
            Assert.Equal("1", NotificationFeedData.UnreadCount(answer, Enums.FilterUI.MENTION));
            // The answer has no field for PINNDED, and the result is "0".
            Assert.Equal("0", NotificationFeedData.UnreadCount(answer, Enums.FilterUI.PINNDED));
            Assert.Equal("2", NotificationFeedData.UnreadCount(answer, Enums.FilterUI.MESSAGE));
        }

        [Fact]
        public void AnErrorAnswerListsNoFeedsAndNoCount()
        {
            DataSet answer = FenroDorJsonConnector.GetDataSetFromJSON("{\"ms_errors\":{\"error\":{\"error_code\":\"401\",\"message\":\"Invalid session\"}}}", string.Empty);

            Assert.Empty(NotificationFeedData.FromResponse(answer, "feeds"));
            // The feeds come back as an empty list, but the count comes back as null rather than
            // "0".
            Assert.Null(NotificationFeedData.UnreadCount(answer, 0));
        }

        [Fact]
        public void InboxConversationsKeepTypeLastMessageAndUnreadCount_RowsWithoutAnIdAreLeftOut()
        {
            // Three rows: a group, a row with an empty id, and a one-to-one chat carrying
            // other_user_id.
            string inboxAnswer = "{\"ms_response\":{\"conversations\":["
                + "{\"id\":\"31\",\"name\":\"Design%20Team\",\"conv_type\":\"groupchat\",\"conv_sub_type\":\"STANDARD\",\"last_msg_id\":\"77\","
                + "\"last_msg\":\"See you at 3\",\"last_msg_sender_name\":\"Ann Lee\",\"unread_count\":\"2\",\"is_muted\":\"true\",\"updated_at\":\"1700000100\"},"
                + "{\"id\":\"\",\"name\":\"broken\"},"
                + "{\"id\":\"32\",\"name\":\"Bo Chan\",\"conv_type\":\"chat\",\"other_user_id\":\"15\",\"last_msg\":\"ok\",\"unread_count\":\"0\"}]}}";
            DataSet answer = FenroDorJsonConnector.GetDataSetFromJSON(inboxAnswer, "Inbox");

            List<InboxConversationData> conversations = InboxConversationData.FromResponse(answer);

            // The empty-id row is skipped, so the two remaining rows keep their order in the
            // answer.
            Assert.Equal(2, conversations.Count);
            // id and unread_count are read into int properties.
            Assert.Equal(31, conversations[0].Id);
            // conv_type groupchat makes IsGroup true, and chat makes it false.
            Assert.True(conversations[0].IsGroup);
            // The %20 in the name is decoded to a space.
            Assert.Equal("Design Team", conversations[0].Name);
            Assert.Equal("77", conversations[0].LastMessageId);
            Assert.Equal(2, conversations[0].UnreadCount);
            // is_muted "true" is read as a bool.
            Assert.True(conversations[0].IsMuted);
            Assert.False(conversations[1].IsGroup);
            Assert.Equal("15", conversations[1].OtherUserId);
            Assert.Equal(0, conversations[1].UnreadCount);
        }
    }
}
