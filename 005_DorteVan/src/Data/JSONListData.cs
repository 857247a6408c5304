/*
 * Declares the object shapes that messages, attachments, chat requests and member lists take when
 * converted to and from JSON, with every value held as a string. Messages are reached through
 * MSResponse.ms_response.messages, and each message carries an attachment. A chat request nests
 * its user id as ms_request.chat.user_id. The conversation and member responses each wrap a group
 * id and a list of UserData. The constructors create each nested object and list, so these paths
 * are non-null on a new instance.
 */
using System.Collections.Generic;

namespace DorteVan.Data
{
    /// <summary>
    /// Has no access modifier, so it is internal to the assembly. It has no constructor body, so
    /// all its fields start as null. It carries the message fields without the attachment or
    /// acknowledgement fields.
    /// </summary>
    class JSONData
    {
        public string user_name;
        public string user_id;
        public string custom_presence;
        public string message;
        public string message_type;
        public string message_sub_type;
        public string created_at;
        public string updated_at;
        public string to_user_name;
        public string platform;
        public string team_id;
        public string team_name;
        public string is_team_chat;
        public string msg_delivery_status;
        public JSONData() { }
    }

    /// <summary>
    /// The constructor sets all eleven fields to empty strings, so readers get "" rather than null
    /// for a value that was never filled.
    /// </summary>
    public class JSONAttachmentData
    {
        public string id;
        public string filename;
        public string size;
        public string url;
        public string content_type;
        public string short_url;
        public string user_id;
        public string mlink;
        public string video_url;
        public string video_url_mobile;
         public string preview_url2;
        public JSONAttachmentData()
        {
            
            content_type = string.Empty;
            filename = string.Empty;
            id = string.Empty;
            mlink = string.Empty;
            preview_url2 = string.Empty;
            short_url = string.Empty;
            size = string.Empty;
            url = string.Empty;
            user_id = string.Empty;
            video_url = string.Empty;
            video_url_mobile = string.Empty;
        }
    }
    /// <summary>
    /// The constructor creates only attachment; every string field starts as null. Flags such as
    /// is_ack_required and counts such as conversation_members_count are strings and must be parsed
    /// before use.
    /// </summary>
    public class JSONMessageData
    {
        public string user_name;
        public string user_id;
        public string custom_presence;
        public string message;
        public string message_type;
        public string message_sub_type;
        public string created_at;
        public string updated_at;
        public string to_user_name;
        public string platform;
        public string team_id;
        public string team_name;
        public string is_team_chat;
        public JSONAttachmentData attachment;
        public string msg_delivery_status;
        public string is_ack_required;
        public string ack_type;
        public string is_acked;
        public string conversation_members_count;
        public string workflow_participants_count;
        public string external_image_url;
        public string external_title;

        public JSONMessageData() {
            attachment = new JSONAttachmentData();
        }
    }
    /// <summary>
    /// The constructor creates an empty list, so a response with no messages yields Count 0 rather
    /// than null.
    /// </summary>
    public class MSResponseMessages
    {
        public List<JSONMessageData> messages;
        public MSResponseMessages() {
            messages = new List<JSONMessageData>();
        }
    }
    /// <summary>
    /// Outer wrapper whose single field ms_response holds the message list.
    /// </summary>
    public class MSResponse
    {
        public MSResponseMessages ms_response;
        public MSResponse()
        { ms_response = new MSResponseMessages(); }
    }

    public class Chat
    {
        public string user_id;
        public Chat()
        {
            user_id = string.Empty;
        }
    }
    public class MSRequestChat
    {
        public Chat chat;
        public MSRequestChat()
        {
            chat = new Chat();
        }
    }
    /// <summary>
    /// Request body whose chain ms_request.chat.user_id defaults to an empty string.
    /// </summary>
    public class JSONChatRequest
    {
        public MSRequestChat ms_request;
        public JSONChatRequest()
        {
            ms_request = new MSRequestChat();
        }
    }
    /// <summary>
    /// transaction_id, group_id and group_state start empty, and members starts as an empty list.
    /// </summary>
    public class MSResponseConversationData
    {
        public string transaction_id;
        public string group_id;
        public string group_state;
        public List<UserData> members;
        public MSResponseConversationData() { 
            transaction_id=string.Empty;
            group_id=string.Empty;
            group_state=string.Empty;
            members = new List<UserData>();
        }
    }
    public class JSONConversationData
    {
        public MSResponseConversationData ms_response;
        public JSONConversationData() { ms_response = new MSResponseConversationData(); }
    }
  /// <summary>
  /// Same members shape as the conversation response, without the transaction and state fields.
  /// </summary>
  public class MSResponseMembersData
    {
        public string group_id;
        public List<UserData> members;
        public MSResponseMembersData() {
            group_id = string.Empty;
            members = new List<UserData>();
        }
    }
    /// <summary>
    /// Outer wrapper whose ms_response holds the group id and its members.
    /// </summary>
    public class JSONMemebersData
    {
        public MSResponseMembersData ms_response;
        public JSONMemebersData() { ms_response = new MSResponseMembersData(); }
    }
}
