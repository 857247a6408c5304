/*
 * Holds one conversation's metadata, its member list and its messages, plus a dictionary of
 * message IDs that stops repeated messages from being added twice. The constructor sets every
 * other string to empty and creates the collections, so callers can compare against string.Empty
 * and add items without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DorteVan.Data
{
    [Serializable]
    public class ConversationData : ICloneable
    {
        public string id;
        public string creator_id;
        public string userID;
        public string userName;
        public string group_state;
        public string type;
        public string sub_type;
        public string removeIDs = string.Empty;
        public List<UserData> members;
        public List<MessageData> messageList;
        /// <summary>
        /// Maps a message ID to this conversation's id. AddMessage fills it only for messages from
        /// other users.
        /// </summary>
        public Dictionary<string, string> messageListDictionary;
        public bool mute;
        public string mute_end_time;
        public bool has_default_photo = true;
        public int coworkerCount;
        public string is_default;
        public string user_type;

        public ConversationData(string conversationID)
        {
            id = conversationID;
            creator_id = string.Empty;
            userID = string.Empty;
            userName = string.Empty;
            group_state = string.Empty;
            type = string.Empty;
            sub_type = string.Empty;
            messageList = new List<MessageData>();
            members = new List<UserData>();
            messageListDictionary = new Dictionary<string, string>();
            mute = false;
            mute_end_time = string.Empty;
            is_default = string.Empty;
            has_default_photo = true;
            coworkerCount = 1;
            user_type = string.Empty;
        }
        public void AddMessage(MessageData message)
        {
            // Null messages and messages with a null msgID are ignored, and a message whose msgID
            // is already in the dictionary is skipped.
            if (message != null && message.msgID != null && !messageListDictionary.ContainsKey(message.msgID))
            {
                messageList.Add(message);
                // Only messages from other users are recorded in the dictionary, so the duplicate
                // check does not cover the logged-in user's own messages. Those are appended on
                // every call.
                if (message.from != SeldaTra.Constants.LOGGED_IN_USER_ID)
                {
                    messageListDictionary.Add(message.msgID, this.id);
                }
            }
        }
        object ICloneable.Clone()
        {
            return Clone();
        }
        public ConversationData Clone()
        {
            // MemberwiseClone is shallow: the clone shares members, messageList and
            // messageListDictionary with the original, so adding a message through either one
            // affects both.
            return (ConversationData)this.MemberwiseClone();
        }
    }
}
