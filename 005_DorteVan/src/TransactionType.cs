/*
 * Enumerates the kinds of requests sent to the server, often with one member for each screen that
 * makes the request. No member has an explicit value, so each takes its position counted from
 * zero: ETransLogin is 0, ETransGoogleLogin is 1, and ETransMarkEverythingAsRead is the last.
 */
namespace DorteVan
{
    /// <summary>
    /// Kinds of requests sent to the server.
    /// </summary>
    public enum TransactionType
    {
        /// <summary>
        /// Sign-in requests come first. Inserting a member anywhere shifts the numeric value of
        /// every member after it.
        /// </summary>
        ETransLogin,
        ETransGoogleLogin,
        ETransNotificationFeedList,
        ETransNotificationUnReadFeedList,
        ETransClientUpgrade,
        ETransFollowActionNotificationScreen,
        ETransFollowActionChatScreen,
        ETransFollowActionProfileScreen,
        ETransPostPrivateMessage,
        ETransPostNewFeed,
        ETransPostNewFeedInGroup,
        ETransMarkAsReadFeed,
        ETransMarkAsReadFeedFromPopup,
        ETransMarkAllAsReadFeed,
        ETransGetFollowerList,
        ETransGetTeamGroupList,
        ETransGetAdhocList,
        ETransWhatsNewChat,
        /// <summary>
        /// Several search members differ only by the screen in their names, which keeps a separate
        /// request kind for each caller.
        /// </summary>
        ETransSearchColleagueList,
        ETransSearchColleagueListChatScreen,
        ETransSearchColleagueListComposeWindowScreen,
        ETransSearchColleagueListComposeTeamWindowScreen,
        ETransSearchColleagueListShareFileScreen,
        ETransGetMLink,
        ETransGetDocumetInfo,
        ETransSharePermission,
        ETransSharePermissionWithRelativePath,
        ETransRestoreDocumentVersion,
        ETransGetRole,
        ETransGetTeamAll,
        ETransGetTeamGroup,
        ETransGetUserInfo,
        ETransGetUserInfoCS,
        ETransChangePassword,
        /// <summary>
        /// Conversation management requests, from starting a conversation to muting or leaving one,
        /// are grouped in this run.
        /// </summary>
        ETransStartNewConversation,
        ETransSetProfile,
        ETransGetProfileDate,
        ETransGetProfileDatePS,
        ETransRenameConversation,
        ETransAddMember,
        ETransRemoveMember,
        ETransInviteSetting,
        ETransSetAddMemberSetting,
        ETransLeaveConversation,
        ETransStartNewAdhocConversation,
        ETransMuteConversation,
        ETransUnMuteConversation,
        /// <summary>
        /// Folder sync list requests are split by suffix into four separate members.
        /// </summary>
        ETransGetFolderSyncListIfZero,
        ETransGetFolderSyncListRefresh,
        ETransGetFolderSyncListSetup,
        ETransGetFolderSyncListSelectiveSync,
        ETransReLinkSync,
        ETransLinkSyncSummary,
        ETransLinkSyncSetup,
        ETransUnLinkSync,
        ETransUnLinkReSync,
        ETransUpgradeToEnterprise,
        ETransGetProfileInfo,
        ETransSetUserState,
        ETransDeleteMessage,
        ETransDeleteConversation,
        ETransAckMessageInitials,
        ETransAckMessage,
        ETransSendAckMessageReport,
        ETransReceiveAckMessageReport,
        ETransGetProfileLevelsAndPointsData,
        ETransGetMLinkSingle,
        ETransGetTeamMemberList,
        ETransGetConversationData,
        ETransGetConversationMessages,
        ETransInviteResponse,
        ETransShareFileResponse,
        ETransMakePublic,
        ETransShareFile1Response,
        /// <summary>
        /// Logout, re-login and the members after them are not grouped with related requests above.
        /// Their position here only sets their numeric values.
        /// </summary>
        ETransLogout,
        ETransSearchColleagueListRichTextBoxScreen,
        ETransReLogin,
        ETransForgotPassword,
        ETransUpdateFeedSettings,
        ETransMarkFolderSynched,
        ETransGetPendingSyncFoldersList,
        ETransGetHashTagList,
        ETransSpecialFeedList,
        ETransMarkEverythingAsRead
    }
}
