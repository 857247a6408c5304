/*
 * Holds the identifiers of one acknowledgement as public string fields; the constructor sets every
 * field to an empty string except toUserId, which starts as null.
 */
namespace DorteVan
{
    public class AckData
    {
        public string toUserId;
        public string id;
        public string message_id;
        public string type;
        public string uniqueId;
        public string jid;
        public string conversation_id;
        public AckData()
        {
            uniqueId = string.Empty;
            id = string.Empty;
            message_id = string.Empty;
            type = string.Empty;
            uniqueId = string.Empty;
            jid = string.Empty;
            conversation_id=string.Empty;
        }
    }
}
