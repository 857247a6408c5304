namespace OfficeConnectUI
{
    /// <summary>
    /// A person invited to co-author a document. A known user is sent by UserID; a typed address
    /// (UserID 0) is sent by EmailID.
    /// </summary>
    public class CoAuthor
    {
        public CoAuthor(string pstrInvitedBy, string pstrInvitedByName)
        {
            InvitedBy = pstrInvitedBy;
            InvitedByName = pstrInvitedByName;
            UserID = 0;
            EmailID = string.Empty;
            Role = string.Empty;
        }

        public int UserID { get; set; }
        public string EmailID { get; set; }
        public string Role { get; set; }
        public string InvitedBy { get; set; }
        public string InvitedByName { get; set; }
    }
}
