/*
 * Carries one chat message's fields: addressing, body, attachment data, chat-state flags, hyper_
 * values, membership changes, mute and acknowledgement settings. ChatEngine gets instances from
 * the message decoders and checks body, subType and the chat-state flags to decide whether to
 * forward them. The constructor starts the strings it assigns at string.Empty, so checks like body
 * != string.Empty need no null guard. Booleans start false and hyper_ ints start at 0. Clone gives
 * an independent copy because no field holds a mutable object.
 */
using System;
using System.Linq;

namespace DorteVan.Data
{
    [Serializable]
    public class MessageData : ICloneable
    {
        public string to;
        public string from;
        public string otherUserId;
        public string type;
        /// <summary>
        /// ChatEngine compares this against a fixed set of codes to decide which IQ messages to
        /// forward.
        /// </summary>
        public string subType;
        public string id;
        public string msgID;
        public string guid;
        public string platform;
        /// <summary>
        /// An empty body makes ChatEngine drop the message unless a chat-state flag is set. IQ
        /// messages with an empty body are always dropped.
        /// </summary>
        public string body;
        public string userName;
        public bool isOffline;
        public string jid;
        public string videoURLMobile;
        public string videoURL;
        public string size;
        public string preview_small;
        public string preview_medium;
        public string otherUserName;
        public string mlink;
        public string isRealUser;

        //chat attachment data
        public string download_url;
        public string contentType;
        public string contentId;
        public string attachmentName;
        public string attachmentId;

        /// <summary>
        /// Chat-state flags: if any one of them is true, ChatEngine forwards the message even when
        /// its body is empty.
        /// </summary>
        public bool isCompose;
        public bool isInactive;
        public bool isPaused;
        

        public string convName;

        public string hyper_action;
        public int hyper_revision;
        public string hyper_changeSet;
        public int hyper_from_offset;
        public int hyper_to_offset;
        public int hyper_delete_offset;

        public string addedUserIds;
        public string removedUserIds;
        /// <summary>
        /// Stored as text. The constructor starts it at "false" rather than empty, so it is
        /// compared as a string, not a bool.
        /// </summary>
        public string mute;
        public string muteEndTime;

        public string offRecordTime;
        public string offRecord;

        public string groupImage;

        public string userImage;

        /// <summary>
        /// These delivery and ack fields, like the counts below, are kept as strings and start
        /// empty; callers parse them as needed.
        /// </summary>
        public string msg_delivery_status;
        public string is_ack_required;
        public string ack_type;
        public string is_acked;
        public string conversation_members_count;
        public string workflow_participants_count;
        public string is_team_chat;

        public MessageData()
        {
            to = string.Empty;
            from = string.Empty;
            otherUserId = string.Empty;
            type = string.Empty;
            subType = string.Empty;
            id = string.Empty;
            msgID = string.Empty;
            guid = string.Empty;
            platform = string.Empty;
            body = string.Empty;
            userName = string.Empty;
            isOffline = false;
            jid = string.Empty;
            videoURLMobile = string.Empty;
            videoURL = string.Empty;
            videoURL = string.Empty;
            preview_small = string.Empty;
            preview_medium = string.Empty;
            otherUserName = string.Empty;
            mlink = string.Empty;

            isRealUser = string.Empty;

            download_url = string.Empty;
            contentType = string.Empty;
            contentId = string.Empty;
            attachmentName = string.Empty;
            attachmentId = string.Empty;

            isCompose = false;
            isInactive = false;
            isPaused = false;

            convName = string.Empty;

            hyper_action = string.Empty;
            hyper_revision = 0;
            hyper_changeSet = string.Empty;
            hyper_from_offset = 0;
            hyper_to_offset = 0;
            hyper_delete_offset = 0;

            addedUserIds = string.Empty;
            removedUserIds = string.Empty;
            mute = "false";
            muteEndTime = string.Empty;

            groupImage = string.Empty;
            userImage = string.Empty;

            msg_delivery_status = string.Empty;
            is_ack_required = string.Empty;
            ack_type = string.Empty;
            is_acked = string.Empty;
            conversation_members_count = string.Empty;
            workflow_participants_count = string.Empty;
            is_team_chat = string.Empty;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        public MessageData Clone()
        {
            // MemberwiseClone copies each field. Every field is a string, bool or int, and strings
            // are immutable, so the copy shares no mutable state with the original.
            return (MessageData)this.MemberwiseClone();
        }
    }
}
