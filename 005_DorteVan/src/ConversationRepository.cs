using System.Collections.Generic;
using System.Linq;

namespace DorteVan
{
    /// <summary>
    /// In-memory cache of open conversations, held in one static list shared by every caller.
    /// </summary>
    public static class ConversationRepository
    {
        public static List<DorteVan.Data.ConversationData> conversationList = new List<DorteVan.Data.ConversationData>();

        /// <summary>
        /// Get a conversation from the list with a conversation id.
        /// </summary>
        /// <param name="conversationID">conversation id to look for.</param>
        /// <returns>Return a conversation or null if the conversation is not in the list</returns>
        public static DorteVan.Data.ConversationData GetConversation(string conversationID)
        {
            // Linear search that returns the first entry whose id matches exactly, including case.
            foreach (var data in conversationList)
            {
                if (data.id == conversationID)
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the conversation with user ID.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        public static DorteVan.Data.ConversationData GetConversationWithUserID(string userID)
        {
            foreach (var data in conversationList)
            {
                if (data.userID == userID)
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Add a conversation to the list.
        /// </summary>
        /// <param name="conversation">The conversation to add to the list.</param>
        public static void AddConversation(DorteVan.Data.ConversationData conversation)
        {
            DorteVan.Data.ConversationData convToRemove = null;

            // An entry with a non-empty id replaces any entry with the same id. With an empty id
            // the match is by userID instead. The replacement goes to the end of the list and does
            // not keep its old position.
            if (conversation.id != string.Empty)
                convToRemove = GetConversation(conversation.id);
            else
                convToRemove = GetConversationWithUserID(conversation.userID);

            if (convToRemove == null)
            {
                conversationList.Add(conversation);
            }
            else
            {
                //-- remove the data from the list.
                conversationList.Remove(convToRemove);
                conversationList.Add(conversation);
            }
        }

        /// <summary>
        /// Remove a conversation from the list
        /// </summary>
        /// <param name="conversation">The conversation to remove from the list.</param>
        public static void RemoveConversation(DorteVan.Data.ConversationData conversation)
        {
            if (conversation != null)
            {
                // The break is required because removing during the Where enumeration would throw
                // on the next step. At most one entry with that id is removed.
                foreach (var data in conversationList.Where(data => data.id == conversation.id))
                {
                    conversationList.Remove(data);
                    break;
                }
            }
        }

        internal static void RemoveConversation(string chatId)
        {
            // Same rule as above: only the first match is removed, and the break stops the
            // enumeration before it can throw.
            foreach (var data in conversationList.Where(data => data.id == chatId))
            {
                conversationList.Remove(data);
                break;
            }
        }

        public static void ResetConversationList()
        {
            conversationList.Clear();
        }
    }
}
