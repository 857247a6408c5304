/*
 * Lets callers subscribe to special-feed-list, mark-everything-as-read and hashtag response
 * notifications, and sends two queued server requests: fetching the special feed list and marking
 * all unread feeds as read. Each public event removes a handler before adding it, so subscribing
 * twice leaves one registration. Each public event forwards to a private event that keeps its
 * handlers in the `ya` or `yb` field through a lock-free compare-and-swap loop. The request
 * methods build a URL from `mstrServerURL`, configure a `SoldaFenWrapper` and hand the call to its
 * queue with a transaction type, returning before any response is read. The matching `Raise`
 * method then calls whatever handlers are stored, passing the sender straight through.
 */
namespace DorteVan
{
    using FenroDorCommons.Interfaces;
    using SeldaTra;
    using System;
    using System.Collections.Generic;
    using System.IO.Compression;
    using System.Windows.Forms;
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        /// <summary>
        /// Static, so one value is shared by every connector instance in the process; it starts as
        /// "DATASET".
        /// </summary>
        public static string strOutputType = "DATASET";
        private static string mstrLastFolderID = string.Empty;
        /// <summary>
        /// Starts as `default(DateTime)`, which is `DateTime.MinValue`, until some code assigns a
        /// real time.
        /// </summary>
        public static DateTime mdtStart = default(DateTime);
        public static bool mblnIsOpenClicked = false;
        public static bool mblnIsNetWorkConnected = false;

        /// <summary>
        /// Starts at 1 rather than 0, and, being static, keeps its count across connector
        /// instances.
        /// </summary>
        public static int loginRequestRetryCounter = 1;

        /// <summary>
        /// The add accessor removes the handler and then adds it again. Removing a handler that is
        /// not registered changes nothing, so a handler added twice ends up listed once and runs
        /// once per raise.
        /// </summary>
        public event NotifyHashTagResponseEvent HashTagResponseEvent
        {
            add
            {
                this._HashTagResponseEvent -= value;
                this._HashTagResponseEvent += value;
            }
            remove
            {
                this._HashTagResponseEvent -= value;
            }
        }
        /// <summary>
        /// Does nothing when `xz` is null, which is the case before any subscription; otherwise it
        /// passes `sender` to `xz` unchanged.
        /// </summary>
        public void RaiseHashTagResponseEvent(object sender)
        {
            if (this.xz != null)
            {
                xz(sender);
            }
        }

        /// <summary>
        /// Backing event for `SpecialFeedListResponseEvent`. Handlers live in `ya`, and both
        /// accessors update that field with a compare-and-swap retry loop instead of a lock, so
        /// concurrent subscribe and unsubscribe calls do not lose each other's changes.
        /// </summary>
        private event NotifySpecialFeedListResponseEvent _SpecialFeedListResponseEvent
        {
            add
            {
                // The current list is read once before the loop; each retry starts again from the
                // value the failed swap reported.
                NotifySpecialFeedListResponseEvent notifySpecialFeedListResponseEvent = this.ya;
                NotifySpecialFeedListResponseEvent notifySpecialFeedListResponseEvent2;
                do
                {
                    notifySpecialFeedListResponseEvent2 = notifySpecialFeedListResponseEvent;
                    // `Delegate.Combine` with a null current list returns `value` itself, so the
                    // first subscriber becomes the whole list.
                    NotifySpecialFeedListResponseEvent value2 = (NotifySpecialFeedListResponseEvent)System.Delegate.Combine(notifySpecialFeedListResponseEvent2, value);
                    // The swap only succeeds if `ya` still holds the list this pass read. For
                    // example, if `ya` held A and another thread changed it to A+C, the exchange
                    // returns A+C. That differs from A, so the loop rebuilds A+C+B instead of
                    // overwriting C.
                    notifySpecialFeedListResponseEvent = System.Threading.Interlocked.CompareExchange<NotifySpecialFeedListResponseEvent>(ref this.ya, value2, notifySpecialFeedListResponseEvent2);
                }
                while (notifySpecialFeedListResponseEvent != notifySpecialFeedListResponseEvent2);
            }
            remove
            {
                NotifySpecialFeedListResponseEvent notifySpecialFeedListResponseEvent = this.ya;
                NotifySpecialFeedListResponseEvent notifySpecialFeedListResponseEvent2;
                do
                {
                    notifySpecialFeedListResponseEvent2 = notifySpecialFeedListResponseEvent;
                    // `Delegate.Remove` drops the last occurrence of `value`. If it was the only
                    // handler the result is null, so the raise method then skips the call.
                    NotifySpecialFeedListResponseEvent value2 = (NotifySpecialFeedListResponseEvent)System.Delegate.Remove(notifySpecialFeedListResponseEvent2, value);
                    notifySpecialFeedListResponseEvent = System.Threading.Interlocked.CompareExchange<NotifySpecialFeedListResponseEvent>(ref this.ya, value2, notifySpecialFeedListResponseEvent2);
                }
                while (notifySpecialFeedListResponseEvent != notifySpecialFeedListResponseEvent2);
            }
        }
        /// <summary>
        /// Public face of the private event, with the same remove-then-add step that keeps a
        /// handler from being registered twice.
        /// </summary>
        public event NotifySpecialFeedListResponseEvent SpecialFeedListResponseEvent
        {
            add
            {
                this._SpecialFeedListResponseEvent -= value;
                this._SpecialFeedListResponseEvent += value;
            }
            remove
            {
                this._SpecialFeedListResponseEvent -= value;
            }
        }
        /// <summary>
        /// Invokes every handler in `ya` in subscription order, or does nothing when no handler is
        /// registered.
        /// </summary>
        public void RaiseSpecialFeedListResponseEvent(object sender)
        {
            if (this.ya != null)
            {
                ya(sender);
            }
        }

        /// <summary>
        /// Queues a GET request for the special feed list and returns at once. `strResponse` is
        /// never reassigned, so the return value is always an empty string. Any result has to reach
        /// callers through the transaction tagged `ETransSpecialFeedList`, not through this return
        /// value.
        /// </summary>
        public string getSpecialFeedList()
        {
            Helper.WriteToLogFile("Helper.cs -  getSpecialFeedList", LoggingLevel.Info, null, false);
            SoldaFenWrapper soldaFenWrapper;
            string strResponse = string.Empty;
            // Plain concatenation, so `mstrServerURL` is expected to have no trailing slash. A
            // server URL S gives S followed by
            // `/api/users/notifications/get_important_dates.json`, and a trailing slash in S would
            // produce a double slash.
            string strURL = this.mstrServerURL + "/api/users/notifications/get_important_dates.json";
            string strRequestData = string.Empty;
            // The wrapper is obtained with this connector, the timer-request flag, the base URL
            // and the full endpoint URL.
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, this.mstrServerURL, strURL);
            // `updateUI` and the form name are set on the wrapper before the request is queued, so
            // the queued call sees them; setting them afterwards could leave it using earlier
            // values.
            soldaFenWrapper.updateUI = true;
            soldaFenWrapper.mstrFormName = this.FormName;
            // The request body is empty. `serverError` and the transaction type go along with the
            // request, so the response can be routed by type once it comes back.
            soldaFenWrapper.GetResponseUsingQueue(GET_METHOD, strRequestData, this.serverError, TransactionType.ETransSpecialFeedList, false);
            return strResponse;
        }

        /// <summary>
        /// Same compare-and-swap backing pattern as the special feed event, here storing
        /// mark-everything-as-read handlers in `yb`.
        /// </summary>
        private event NotifyMarkEverythingAsReadResponseEvent _MarkEverythingAsReadResponseEvent
        {
            add
            {
                NotifyMarkEverythingAsReadResponseEvent notifyMarkEverythingAsReadResponseEvent = this.yb;
                NotifyMarkEverythingAsReadResponseEvent notifyMarkEverythingAsReadResponseEvent2;
                do
                {
                    notifyMarkEverythingAsReadResponseEvent2 = notifyMarkEverythingAsReadResponseEvent;
                    NotifyMarkEverythingAsReadResponseEvent value2 = (NotifyMarkEverythingAsReadResponseEvent)System.Delegate.Combine(notifyMarkEverythingAsReadResponseEvent2, value);
                    // A failed exchange returns the newer list from `yb`, and the loop retries the
                    // combine on top of it.
                    notifyMarkEverythingAsReadResponseEvent = System.Threading.Interlocked.CompareExchange<NotifyMarkEverythingAsReadResponseEvent>(ref this.yb, value2, notifyMarkEverythingAsReadResponseEvent2);
                }
                while (notifyMarkEverythingAsReadResponseEvent != notifyMarkEverythingAsReadResponseEvent2);
            }
            remove
            {
                NotifyMarkEverythingAsReadResponseEvent notifyMarkEverythingAsReadResponseEvent = this.yb;
                NotifyMarkEverythingAsReadResponseEvent notifyMarkEverythingAsReadResponseEvent2;
                do
                {
                    notifyMarkEverythingAsReadResponseEvent2 = notifyMarkEverythingAsReadResponseEvent;
                    // Removing the only handler leaves `yb` null, which the raise method treats as
                    // having no subscribers.
                    NotifyMarkEverythingAsReadResponseEvent value2 = (NotifyMarkEverythingAsReadResponseEvent)System.Delegate.Remove(notifyMarkEverythingAsReadResponseEvent2, value);
                    notifyMarkEverythingAsReadResponseEvent = System.Threading.Interlocked.CompareExchange<NotifyMarkEverythingAsReadResponseEvent>(ref this.yb, value2, notifyMarkEverythingAsReadResponseEvent2);
                }
                while (notifyMarkEverythingAsReadResponseEvent != notifyMarkEverythingAsReadResponseEvent2);
            }
        }
        /// <summary>
        /// Re-subscribing the same handler leaves a single registration, because it is removed
        /// before being added.
        /// </summary>
        public event NotifyMarkEverythingAsReadResponseEvent MarkEverythingAsReadResponseEvent
        {
            add
            {
                this._MarkEverythingAsReadResponseEvent -= value;
                this._MarkEverythingAsReadResponseEvent += value;
            }
            remove
            {
                this._MarkEverythingAsReadResponseEvent -= value;
            }
        }
        /// <summary>
        /// Calls the handlers in `yb` with the given sender, or does nothing when there are none.
        /// </summary>
        public void RaiseMarkEverythingAsReadResponseEvent(object sender)
        {
            if (this.yb != null)
            {
                yb(sender);
            }
        }

        /// <summary>
        /// Queues a PUT with an empty body to mark all unread feeds as read. Unlike
        /// `getSpecialFeedList` it writes no log entry. It also returns an empty string that is
        /// never reassigned, so its outcome is only available through the
        /// `ETransMarkEverythingAsRead` transaction.
        /// </summary>
        public string markEverythingAsRead()
        {
            SoldaFenWrapper soldaFenWrapper;
            string strResponse = string.Empty;
            string strURL = this.mstrServerURL + "/api/feeds/mark_all_unread_as_read.json";
            string strRequestData = string.Empty;
            soldaFenWrapper = SoldaFenWrapper.GetInstance(this, mblnIsTimerRequest, this.mstrServerURL, strURL);
            soldaFenWrapper.updateUI = true;
            soldaFenWrapper.mstrFormName = this.FormName;
            // PUT is used here where the special feed request uses GET. The wrapper setup before
            // this call is otherwise the same.
            soldaFenWrapper.GetResponseUsingQueue(PUT_METHOD, strRequestData, this.serverError, TransactionType.ETransMarkEverythingAsRead, false);
            return strResponse;
        }
        /// <summary>
        /// Every notification delegate below has the same `(object sender)` signature, yet each is
        /// a distinct type. A delegate instance of one type cannot be assigned to an event of
        /// another without conversion, though a method group with this signature fits any of them.
        /// </summary>
        public delegate void NotifyAddMembersResponseEvent(object sender);
        public delegate void NotifyAdhocListResponseEvent(object sender);
        public delegate void NotifyCallLinkSyncApiResponseEvent(object sender);
        public delegate void NotifyCallLinkSyncApiSyncSetupResponseEvent(object sender);
        public delegate void NotifyCallLinkSyncApiSyncSummaryResponseEvent(object sender);
        public delegate void NotifyCallUnLinkSyncApiReLinkResponseEvent(object sender);
        public delegate void NotifyCallUnLinkSyncApiResponseEvent(object sender);
        public delegate void NotifyChangePasswordResponseEvent(object sender);
        public delegate void NotifyClientUpgradeResponseEvent(object sender);
        public delegate void NotifyDeleteChatMessageResponseEvent(object sender);
        public delegate void NotifyDeleteConversationResponseEvent(object sender);
        public delegate void NotifyDocumentInfoResponseEvent(object sender);
        public delegate void NotifyFollowChatScreenResponseEvent(object sender);
        public delegate void NotifyFollowNotificationScreenResponseEvent(object sender);
        public delegate void NotifyFollowProfileScreenResponseEvent(object sender);
        public delegate void NotifyFollowerListResponseEvent(object sender);
        public delegate void NotifyForgotPasswordResponseEvent(object sender);
        public delegate void NotifyGetAcknowledgedMessageForInitialsResponseEvent(object sender);
        public delegate void NotifyGetAcknowledgedMessageResponseEvent(object sender);
        public delegate void NotifyGetConversationDataResponseEvent(object sender);
        public delegate void NotifyGetConversationMessagesResponseEvent(object sender);
        public delegate void NotifyGetDocumentInfoResponseEvent(object sender);
        public delegate void NotifyGetDomainInformationResponseEvent(object sender);
        public delegate void NotifyGetFolderSyncListIfZeroResponseEvent(object sender);
        public delegate void NotifyGetFolderSyncListRefreshResponseEvent(object sender);
        public delegate void NotifyGetFolderSyncListSelectiveResponseEvent(object sender);
        public delegate void NotifyGetFolderSyncListSetupResponseEvent(object sender);
        public delegate void NotifyGetMLinkResponseEvent(object sender);
        public delegate void NotifyGetMemberInviteSettingResponseEvent(object sender);
        public delegate void NotifyGetProfileDatePSResponseEvent(object sender);
        public delegate void NotifyGetProfileDateResponseEvent(object sender);
        public delegate void NotifyGetProfileInfoResponseEvent(object sender);
        public delegate void NotifyGetProfileLevelsAndPointsDataResponseEvent(object sender);
        public delegate void NotifyGetReceiveAckReportResponseEvent(object sender);
        public delegate void NotifyGetSendAckReportResponseEvent(object sender);
        public delegate void NotifyGetTeamAllResponseEvent(object sender);
        public delegate void NotifyGetTeamGroupResponseEvent(object sender);
        public delegate void NotifyGetTeamMemberListResponseEvent(object sender);
        public delegate void NotifyGetUserInfoCSResponseEvent(object sender);
        public delegate void NotifyGetUserInfoResponseEvent(object sender);
        public delegate void NotifyGoogleAuthLoginResponseEvent(object sender);
        public delegate void NotifyHashTagResponseEvent(object sender);
        public delegate void NotifyLeaveConversationResponseEvent(object sender);
        public delegate void NotifyLoginResponseEvent(object sender);
        public delegate void NotifyLogoutResponseEvent(object sender);
        public delegate void NotifyMakePublicResponseEvent(object sender);
        public delegate void NotifyMarkAllFeedsAsReadResponseEvent(object sender);
        public delegate void NotifyMarkEverythingAsReadResponseEvent(object sender);
        public delegate void NotifyMarkFolderSynchedResponseEvent(object sender);
        public delegate void NotifyNotificationFeedListResponseEvent(object sender);
        public delegate void NotifyNotificationUnReadFeedListResponseEvent(object sender);
        public delegate void NotifyPendingSyncFoldersResponseEvent(object sender);
        public delegate void NotifyPostPrivateMessageResponseEvent(object sender);
        public delegate void NotifyPushOnDesktopFeedResponseEvent(object sender);
        public delegate void NotifyReLoginResponseEvent(object sender);
        public delegate void NotifyRemoveMembersResponseEvent(object sender);
        public delegate void NotifyRenameConversationResponseEvent(object sender);
        public delegate void NotifyRestoreDocumentVerResponseEvent(object sender);
        public delegate void NotifySearchColleaguesListChatScreenResponseEvent(object sender);
        public delegate void NotifySearchColleaguesListComposeTeamWindowScreenResponseEvent(object sender);
        public delegate void NotifySearchColleaguesListComposeWindowScreenResponseEvent(object sender);
        public delegate void NotifySearchColleaguesListResponseEvent(object sender);
        public delegate void NotifySearchColleaguesListRichTextBoxResponseEvent(object sender);
        public delegate void NotifySearchColleaguesListShareFileScreenResponseEvent(object sender);
        public delegate void NotifySendFenroDorInvitationResponseEvent(object sender);
        public delegate void NotifySetMemberSettingEvent(object sender);
        public delegate void NotifySetMuteConvResponseEvent(object sender);
        public delegate void NotifySetProfileResponseEvent(object sender);
        public delegate void NotifySetUnMuteConvResponseEvent(object sender);
        public delegate void NotifySetUserStateResponseEvent(object sender);
        public delegate void NotifyShareFile1ResponseEvent(object sender);
        public delegate void NotifyShareFileResponseEvent(object sender);
        public delegate void NotifySharePermissionRelativePathResponseEvent(object sender);
        public delegate void NotifySharePermissionResponseEvent(object sender);
        public delegate void NotifyShareRoleResponseEvent(object sender);
        /// <summary>
        /// The delegate type behind both the public and the private special feed list events and
        /// the `ya` list they update.
        /// </summary>
        public delegate void NotifySpecialFeedListResponseEvent(object sender);
        public delegate void NotifyStartNewAdhocConversationResponseEvent(object sender);
        public delegate void NotifyStartNewConversationResponseEvent(object sender);
        public delegate void NotifyTeamGroupListResponseEvent(object sender);
        public delegate void NotifyWhtsNewChatResponseEvent(object sender);
        public delegate void NotifycallUpgradeToEnterpriseAPIResponseEvent(object sender);
        public delegate void NotifygetMLinkResponseEvent(object sender);
        public delegate void NotifymarkFeedAsReadFromPopupResponseEvent(object sender);
        public delegate void NotifymarkFeedAsReadResponseEvent(object sender);
    }
}
