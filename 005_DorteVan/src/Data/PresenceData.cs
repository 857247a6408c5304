/*
 * Holds one user's presence fields, all starting as empty strings; ChatEngine forwards a decoded
 * presence only when status is non-empty.
 */
using System.Linq;

namespace DorteVan.Data
{
    public class PresenceData
    {
        public string from;
        public string userName;
        public string platform;
        public string isRealUser;
        public string userImage;
        public string show;
        public string status;
        public string activeAt;

        public PresenceData()
        {
            from = string.Empty;
            userName = string.Empty;
            platform = string.Empty;
            isRealUser = string.Empty;
            userImage = string.Empty;
            show = string.Empty;
            status = string.Empty;
            activeAt = string.Empty;
        }
    }
}
