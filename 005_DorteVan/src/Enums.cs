using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Small constant sets of the feed and contact screens.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// The Updates tab's feed filters, as MainFrame.setNotificationFilterOption and the push channel
        /// number them (0 is All).
        /// </summary>
        public static class FilterUI
        {
            public const int ALERT = 1;
            public const int NOTIFICATION = 2;
            public const int MENTION = 3;
            public const int PINNDED = 4;
            public const int MESSAGE = 5;
        }
    }

    /// <summary>
    /// The chatType of an address-book contact row: Outlook contacts carry 3, LinkedIn contacts 19,
    /// Google contacts the googleUser type.
    /// </summary>
    public enum ContactType
    {
        Google = (int)Constants.eChatType.googleUser,
        Outlook = (int)Constants.eChatType.OutlookUser,
        Linkedin = 19
    }

    /// <summary>
    /// The chatPresenceType of an address-book contact row: 8 for a contact of the user's own domain or
    /// company, 10 for one to invite, and the two header rows the colleague list adds above each group.
    /// </summary>
    public enum ContactPresenceType
    {
        AllInvite = (int)Constants.eSortingType.Offline,
        Other = (int)Constants.eSortingType.Otherdomain,
        SameGroup = 8,
        Invite = 10
    }

    /// <summary>
    /// The NetworkContactsType of a colleague-list row; teams sort with the colleagues, before the header
    /// rows (1) and the address-book contacts (2).
    /// </summary>
    public enum NetworkContactsType
    {
        Team = 0
    }

    /// <summary>
    /// Constants.loggedInState as the colleague list's picture refresh tests it.
    /// </summary>
    public enum eUserState
    {
        eUserState_Loggedout = Constants.LoginStatus.LOGGED_OUT,
        eUserState_Loggedin = Constants.LoginStatus.LOGGED_IN
    }

    /// <summary>
    /// A file or folder queued for download, the counterpart of UploadFilesorFolderList.
    /// </summary>
    public class DownloadFilesorFolderList
    {
    }
}

namespace DorteVan.MangoControls
{
    /// <summary>
    /// The contact groups of the Gmail invitation screen, on the same chatPresenceType values as the
    /// colleague list's address-book rows.
    /// </summary>
    public enum PresenceType
    {
        OutlookOnlineContact = ContactPresenceType.SameGroup,
        OutlookOnlineHeading = ContactPresenceType.AllInvite,
        OutlookOfflineHeading = ContactPresenceType.Other,
        MobileOnlineContact = ContactPresenceType.Invite,
        MobileOnlineHeading = ContactPresenceType.Other
    }
}

namespace DorteVan.Radical
{
    /// <summary>
    /// The contact groups of the Outlook invitation screen, on the same chatPresenceType values as the
    /// colleague list's address-book rows.
    /// </summary>
    public enum eHeaderpresenceType
    {
        AvailableContact = ContactPresenceType.SameGroup,
        OfflineContact = ContactPresenceType.AllInvite,
        InvitedContact = ContactPresenceType.Invite,
        InviteOtherGroup = ContactPresenceType.Other
    }
}

namespace DorteVan.FenroDorAPI
{
    /// <summary>
    /// The chatType of a colleague row: a colleague one can chat with, a follower, a team.
    /// </summary>
    public enum ConversationType
    {
        FollowerUser = 0,
        Chat = 1,
        GroupChat = 2
    }

    /// <summary>
    /// The chatPresenceType of a colleague row, from the presence text the server gives.
    /// </summary>
    public enum PresenceType
    {
        Online = 1,
        Busy = 2,
        Idle = 3,
        OnlineOnMobile = 4,
        Offline = 5
    }
}
