/*
 * Tests ConversationRepository, a static list of conversations, and ChatHistory, which parses a
 * page of server messages and merges it into a conversation. The repository is reset in both the
 * constructor and Dispose because its list is static and would otherwise carry over between tests.
 * The history test parses two pages and adds them newest page first, as the chat screen receives
 * them. It then checks the merged list for order, removal of duplicates, sub types and the unread
 * index.
 */
using System;
using System.Collections.Generic;
using DorteVan;
using DorteVan.Data;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.DorteVanChat
{
    /// <summary>
    /// The conversations the client keeps in memory, and a conversation's history as the chat
    /// screen loads it from the server page by page.
    /// </summary>
    [Collection(ChatCollection.Name)]
    public class ConversationCacheTests : IDisposable
    {
        public ConversationCacheTests()
        {
            ConversationRepository.ResetConversationList();
        }

        public void Dispose()
        {
            ConversationRepository.ResetConversationList();
        }

        /// <summary>
        /// Sets only the id, the colleague id and the name. The tests pass an empty id so that a
        /// conversation is matched by its colleague alone.
        /// </summary>
        private static ConversationData Conversation(string id, string userID, string name)
        {
            ConversationData conversation = new ConversationData(id);
            conversation.userID = userID;
            conversation.userName = name;
            return conversation;
        }

        [Fact]
        public void A_conversation_is_kept_once_by_its_id_or_else_by_its_colleague()
        {
            ConversationRepository.AddConversation(Conversation("conv-1", "u-1", "Ann"));
            // With no id, the repository can match this conversation only by its userID.
            ConversationRepository.AddConversation(Conversation(string.Empty, "u-2", "Bo"));
            // The same conversation again replaces the first copy; so does a colleague's chat
            // that has no id yet.
            ConversationRepository.AddConversation(Conversation("conv-1", "u-1", "Ann Lee"));
            ConversationRepository.AddConversation(Conversation(string.Empty, "u-2", "Bo Park"));

            // Four adds leave two entries: each repeat replaced its earlier copy instead of adding
            // another.
            Assert.Equal(2, ConversationRepository.conversationList.Count);
            Assert.Equal("Ann Lee", ConversationRepository.GetConversation("conv-1").userName);
            Assert.Equal("Bo Park", ConversationRepository.GetConversationWithUserID("u-2").userName);
            // An unknown id gives null rather than throwing.
            Assert.Null(ConversationRepository.GetConversation("conv-9"));

            // Removal is given the stored object, fetched by its id here.
            ConversationRepository.RemoveConversation(ConversationRepository.GetConversation("conv-1"));

            Assert.Null(ConversationRepository.GetConversation("conv-1"));
            Assert.Single(ConversationRepository.conversationList);
        }

        [Fact]
        public void Older_history_pages_go_in_front_and_keep_the_oldest_message_first()
        {
            // Tells the parser which messages are the user's own; the unread check at the end
            // depends on it.
            Constants.LOGGED_IN_USER_ID = "me";
            ConversationData conversation = Conversation("conv-1", "u-1", "Ann");
            conversation.type = "chat";
            // In the newer page the server sends third before second, and second carries an
            // attachment.
            string newest = "{\"ms_response\":{\"messages\":["
                + "{\"user_id\":\"u-1\",\"user_name\":\"Ann\",\"message\":\"third\",\"message_type\":\"chat\",\"created_at\":\"1700000003000\"},"
                + "{\"user_id\":\"me\",\"user_name\":\"Me\",\"message\":\"second\",\"message_type\":\"chat\",\"created_at\":\"1700000002000\","
                + "\"attachment\":{\"id\":\"att-1\",\"filename\":\"a.pdf\",\"size\":\"10\",\"url\":\"https://files.example/a\",\"short_url\":\"\",\"content_type\":\"application/pdf\"}}]}}";
            // The older page holds a system message with a sub type and a second copy of second
            // with the same created_at.
            string older = "{\"ms_response\":{\"messages\":["
                + "{\"user_id\":\"u-1\",\"user_name\":\"Ann\",\"message\":\"Ann renamed the team\",\"message_type\":\"system\",\"message_sub_type\":\"CRN\",\"created_at\":\"1700000001000\"},"
                + "{\"user_id\":\"u-1\",\"user_name\":\"Ann\",\"message\":\"second\",\"message_type\":\"chat\",\"created_at\":\"1700000002000\"}]}}";

            // Parsing alone already puts the page oldest first, so firstPage is checked directly
            // below.
            List<MessageData> firstPage = ChatHistory.ParseMessages(newest, conversation);
            ChatHistory.AddToConversation(conversation, firstPage);
            // Added after the newer page, as when scrolling back, so its messages go in front.
            ChatHistory.AddToConversation(conversation, ChatHistory.ParseMessages(older, conversation));

            // Each page comes back oldest first, whatever order the server sent.
            Assert.Equal("second", firstPage[0].body);
            // The attachment fields are copied onto the message, and to is filled from the
            // conversation id.
            Assert.Equal("att-1", firstPage[0].attachmentId);
            Assert.Equal("https://files.example/a", firstPage[0].download_url);
            Assert.Equal("conv-1", firstPage[0].to);
            // The message both pages hold is kept once; the next page is asked from the oldest.
            Assert.Equal(new[] { "1700000001000", "1700000002000", "1700000003000" }, conversation.messageList.ConvertAll(m => m.msgID).ToArray());
            // Each msgID matches its created_at, so the three ids sort as the timestamps do. The
            // system message keeps its sub type, and a chat message without one gets an empty
            // string.
            Assert.Equal("CRN", conversation.messageList[0].subType);
            Assert.Equal(string.Empty, conversation.messageList[2].subType);
            // Only other people's messages count as unread.
            Assert.False(conversation.messageListDictionary.ContainsKey("1700000002000"));
            // The absent key above also shows that the older page's copy of second, sent by u-1,
            // was dropped as a duplicate before it could enter the unread index.
            Assert.True(conversation.messageListDictionary.ContainsKey("1700000003000"));
        }
    }
}
