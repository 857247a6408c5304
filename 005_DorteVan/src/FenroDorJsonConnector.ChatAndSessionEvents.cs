/*
 * Declares one notification per kind of server response, each built from three layers: a private
 * event whose accessors forward to a backing member, a public event that subscribes through the
 * private one, and a public Raise method that calls the backing member with the sender. Callers
 * subscribe to a public event, and code that has handled the matching response calls the Raise
 * method to notify them. Every public add accessor removes a handler before adding it, so a
 * handler subscribed repeatedly still runs once per raise. Dispose only resets the server URL
 * field.
 */
using System;

namespace DorteVan
{
    /// <summary>
    /// Encapsulate communicating with FenroDor Json webservice.
    /// </summary>
    public partial class FenroDorJsonConnector : FenroDorCommons.Interfaces.IMangoDataService, IDisposable
    {
        #region Declare event for TeamMemberList


        /// <summary>
        /// Private event whose accessors pass every add and remove straight to xj, so the public
        /// event below and RaiseGetTeamMemberListResponseEvent work on the same subscriber list.
        /// </summary>
        private event NotifyGetTeamMemberListResponseEvent _GetTeamMemberListResponseEvent
        {
            add { xj += value; }
            remove { xj -= value; }
        }

        public event NotifyGetTeamMemberListResponseEvent GetTeamMemberListResponseEvent
        {
            add
            {
                // Removing before adding keeps each handler at most once. Subscribing H twice goes
                // from empty to [H] on the first add, then from [H] to empty to [H] on the second,
                // so one raise calls H once. Removing a handler that is not present leaves the
                // list unchanged.
                _GetTeamMemberListResponseEvent -= value;
                _GetTeamMemberListResponseEvent += value;
            }
            remove
            {
                // Removing a single occurrence is enough because the add accessor never stores
                // duplicates.
                _GetTeamMemberListResponseEvent -= value;
            }
        }

        /// <summary>
        /// Calls the subscribed handlers synchronously on the calling thread, in subscription
        /// order, with sender as the only argument. If a handler throws, the exception reaches the
        /// caller and the handlers after it do not run.
        /// </summary>
        public void RaiseGetTeamMemberListResponseEvent(object sender)
        {
            // With no subscribers this check fails and nothing is called.
            if (xj != null)
            {
                xj(sender);
            }
        }

        #endregion

        #region Declare event for ConversationData


        /// <summary>
        /// Same forwarding pattern as the team-member event, backed by xk. Both the public event
        /// and the Raise method below go through it.
        /// </summary>
        private event NotifyGetConversationDataResponseEvent _GetConversationDataResponseEvent
        {
            add { xk += value; }
            remove { xk -= value; }
        }

        public event NotifyGetConversationDataResponseEvent GetConversationDataResponseEvent
        {
            add
            {
                // De-duplicating subscribe: any earlier copy of the handler is dropped before it
                // is added again.
                _GetConversationDataResponseEvent -= value;
                _GetConversationDataResponseEvent += value;
            }
            remove
            {
                _GetConversationDataResponseEvent -= value;
            }
        }

        /// <summary>
        /// Notifies conversation-data subscribers synchronously with sender, and does nothing when
        /// there are none.
        /// </summary>
        public void RaiseGetConversationDataResponseEvent(object sender)
        {
            if (xk != null)
            {
                xk(sender);
            }
        }

        #endregion

        #region Declare event for ConversationMessages


        /// <summary>
        /// Forwards to xl, which RaiseGetConversationMessagesResponseEvent checks and calls.
        /// </summary>
        private event NotifyGetConversationMessagesResponseEvent _GetConversationMessagesResponseEvent
        {
            add { xl += value; }
            remove { xl -= value; }
        }

        public event NotifyGetConversationMessagesResponseEvent GetConversationMessagesResponseEvent
        {
            add
            {
                // Remove-then-add keeps a handler registered once, however often it subscribes.
                _GetConversationMessagesResponseEvent -= value;
                _GetConversationMessagesResponseEvent += value;
            }
            remove
            {
                _GetConversationMessagesResponseEvent -= value;
            }
        }

        /// <summary>
        /// Runs the conversation-message handlers in order on the caller's thread.
        /// </summary>
        public void RaiseGetConversationMessagesResponseEvent(object sender)
        {
            if (xl != null)
            {
                xl(sender);
            }
        }

        #endregion

        #region Declare event for SendFenroDorInvitation


        /// <summary>
        /// Forwards invitation-response subscriptions to xm.
        /// </summary>
        private event NotifySendFenroDorInvitationResponseEvent _SendFenroDorInvitationResponseEvent
        {
            add { xm += value; }
            remove { xm -= value; }
        }

        public event NotifySendFenroDorInvitationResponseEvent SendFenroDorInvitationResponseEvent
        {
            add
            {
                // Same single-registration rule as the other public events.
                _SendFenroDorInvitationResponseEvent -= value;
                _SendFenroDorInvitationResponseEvent += value;
            }
            remove
            {
                _SendFenroDorInvitationResponseEvent -= value;
            }
        }

        /// <summary>
        /// Calls xm with sender only when something is subscribed.
        /// </summary>
        public void RaiseSendFenroDorInvitationResponseEvent(object sender)
        {
            if (xm != null)
            {
                xm(sender);
            }
        }

        #endregion

        #region Declare event for ShareFile


        /// <summary>
        /// Forwards file-share subscriptions to xn.
        /// </summary>
        private event NotifyShareFileResponseEvent _ShareFileResponseEvent
        {
            add { xn += value; }
            remove { xn -= value; }
        }

        public event NotifyShareFileResponseEvent ShareFileResponseEvent
        {
            add
            {
                _ShareFileResponseEvent -= value;
                _ShareFileResponseEvent += value;
            }
            remove
            {
                _ShareFileResponseEvent -= value;
            }
        }

        /// <summary>
        /// Notifies file-share subscribers synchronously. A throwing handler stops the remaining
        /// ones and propagates to the caller.
        /// </summary>
        public void RaiseShareFileResponseEvent(object sender)
        {
            if (xn != null)
            {
                xn(sender);
            }
        }

        #endregion

        #region Declare event for ShareFile1


        /// <summary>
        /// Uses its own delegate type and forwards to xo rather than xn. Handlers subscribed here
        /// are therefore separate from those on ShareFileResponseEvent, and each Raise method
        /// reaches only its own list.
        /// </summary>
        private event NotifyShareFile1ResponseEvent _ShareFile1ResponseEvent
        {
            add { xo += value; }
            remove { xo -= value; }
        }

        public event NotifyShareFile1ResponseEvent ShareFile1ResponseEvent
        {
            add
            {
                _ShareFile1ResponseEvent -= value;
                _ShareFile1ResponseEvent += value;
            }
            remove
            {
                _ShareFile1ResponseEvent -= value;
            }
        }

        /// <summary>
        /// Raises only the ShareFile1 list.
        /// </summary>
        public void RaiseShareFile1ResponseEvent(object sender)
        {
            if (xo != null)
            {
                xo(sender);
            }
        }

        #endregion

        #region Declare event for MakePublic


        /// <summary>
        /// Forwards make-public subscriptions to xp.
        /// </summary>
        private event NotifyMakePublicResponseEvent _MakePublicResponseEvent
        {
            add { xp += value; }
            remove { xp -= value; }
        }

        public event NotifyMakePublicResponseEvent MakePublicResponseEvent
        {
            add
            {
                _MakePublicResponseEvent -= value;
                _MakePublicResponseEvent += value;
            }
            remove
            {
                _MakePublicResponseEvent -= value;
            }
        }

        /// <summary>
        /// Calls xp with sender when it is not null.
        /// </summary>
        public void RaiseMakePublicResponseEvent(object sender)
        {
            if (xp != null)
            {
                xp(sender);
            }
        }

        #endregion

        #region Declare event for Logout


        /// <summary>
        /// Forwards logout-response subscriptions to xq.
        /// </summary>
        private event NotifyLogoutResponseEvent _LogoutResponseEvent
        {
            add { xq += value; }
            remove { xq -= value; }
        }

        public event NotifyLogoutResponseEvent LogoutResponseEvent
        {
            add
            {
                _LogoutResponseEvent -= value;
                _LogoutResponseEvent += value;
            }
            remove
            {
                _LogoutResponseEvent -= value;
            }
        }

        /// <summary>
        /// Notifies logout subscribers in subscription order on the calling thread.
        /// </summary>
        public void RaiseLogoutResponseEvent(object sender)
        {
            if (xq != null)
            {
                xq(sender);
            }
        }

        #endregion

        #region Get Portal Details


        /// <summary>
        /// Despite the region title, this event carries domain-information responses and forwards
        /// to xr.
        /// </summary>
        private event NotifyGetDomainInformationResponseEvent _GetDomainInformationResponseEvent
        {
            add { xr += value; }
            remove { xr -= value; }
        }

        public event NotifyGetDomainInformationResponseEvent GetDomainInformationResponseEvent
        {
            add
            {
                _GetDomainInformationResponseEvent -= value;
                _GetDomainInformationResponseEvent += value;
            }
            remove
            {
                _GetDomainInformationResponseEvent -= value;
            }
        }

        /// <summary>
        /// Calls xr with sender when handlers are attached.
        /// </summary>
        public void RaiseGetDomainInformationResponseEvent(object sender)
        {
            if (xr != null)
            {
                xr(sender);
            }
        }

        #endregion

        #region Declare event for RichTextBoxsearch result - Mention


        /// <summary>
        /// Forwards subscriptions for colleague search results to xs.
        /// </summary>
        private event NotifySearchColleaguesListRichTextBoxResponseEvent _SearchColleaguesListRichTextBoxResponseEvent
        {
            add { xs += value; }
            remove { xs -= value; }
        }

        public event NotifySearchColleaguesListRichTextBoxResponseEvent SearchColleaguesListRichTextBoxResponseEvent
        {
            add
            {
                _SearchColleaguesListRichTextBoxResponseEvent -= value;
                _SearchColleaguesListRichTextBoxResponseEvent += value;
            }
            remove
            {
                _SearchColleaguesListRichTextBoxResponseEvent -= value;
            }
        }

        /// <summary>
        /// Runs the colleague-search handlers synchronously. With none subscribed it returns
        /// without effect.
        /// </summary>
        public void RaiseSearchColleaguesListRichTextBoxResponseEvent(object sender)
        {
            if (xs != null)
            {
                xs(sender);
            }
        }

        #endregion

        #region Declare event for ReLogin in case of timeout from server


        /// <summary>
        /// Forwards re-login subscriptions to xt.
        /// </summary>
        private event NotifyReLoginResponseEvent _ReLoginResponseEvent
        {
            add { xt += value; }
            remove { xt -= value; }
        }

        public event NotifyReLoginResponseEvent ReLoginResponseEvent
        {
            add
            {
                _ReLoginResponseEvent -= value;
                _ReLoginResponseEvent += value;
            }
            remove
            {
                _ReLoginResponseEvent -= value;
            }
        }

        /// <summary>
        /// Calls xt with sender only when it is not null.
        /// </summary>
        public void RaiseReLoginResponseEvent(object sender)
        {
            if (xt != null)
            {
                xt(sender);
            }
        }

        #endregion

        #region Declare event for forgot password


        /// <summary>
        /// Lower-case private name, but the same forwarding to xu as the other private events.
        /// </summary>
        private event NotifyForgotPasswordResponseEvent _forgotPasswordResponseEvent
        {
            add { xu += value; }
            remove { xu -= value; }
        }

        public event NotifyForgotPasswordResponseEvent ForgotPasswordResponseEvent
        {
            add
            {
                _forgotPasswordResponseEvent -= value;
                _forgotPasswordResponseEvent += value;
            }
            remove
            {
                _forgotPasswordResponseEvent -= value;
            }
        }

        /// <summary>
        /// Notifies forgot-password subscribers synchronously with sender.
        /// </summary>
        public void RaiseForgotPasswordResponseEvent(object sender)
        {
            if (xu != null)
            {
                xu(sender);
            }
        }

        #endregion

        /// <summary>
        /// Resets only mstrServerURL. Event subscriptions are left as they are, so handlers
        /// attached before Dispose stay attached.
        /// </summary>
        public void Dispose()
        {
            mstrServerURL = string.Empty;
        }

        #region Declare event for DocumentInfo


        /// <summary>
        /// Forwards document-info subscriptions to xv.
        /// </summary>
        private event NotifyDocumentInfoResponseEvent _DocumentInfoResponseEvent
        {
            add { xv += value; }
            remove { xv -= value; }
        }

        public event NotifyDocumentInfoResponseEvent DocumentInfoResponseEvent
        {
            add
            {
                _DocumentInfoResponseEvent -= value;
                _DocumentInfoResponseEvent += value;
            }
            remove
            {
                _DocumentInfoResponseEvent -= value;
            }
        }

        /// <summary>
        /// Calls xv with sender when handlers exist.
        /// </summary>
        public void RaiseDocumentInfoResponseEvent(object sender)
        {
            if (xv != null)
            {
                xv(sender);
            }
        }

        #endregion

        #region Declare event for PushOnDesktopFeed


        /// <summary>
        /// Forwards desktop-feed subscriptions to xw.
        /// </summary>
        private event NotifyPushOnDesktopFeedResponseEvent _PushOnDesktopFeedResponseEvent
        {
            add { xw += value; }
            remove { xw -= value; }
        }

        public event NotifyPushOnDesktopFeedResponseEvent PushOnDesktopFeedResponseEvent
        {
            add
            {
                _PushOnDesktopFeedResponseEvent -= value;
                _PushOnDesktopFeedResponseEvent += value;
            }
            remove
            {
                _PushOnDesktopFeedResponseEvent -= value;
            }
        }

        /// <summary>
        /// Runs the desktop-feed handlers in order on the caller's thread.
        /// </summary>
        public void RaisePushOnDesktopFeedResponseEvent(object sender)
        {
            if (xw != null)
            {
                xw(sender);
            }
        }

        #endregion

        #region Declare event for Mark Folder Synched


        /// <summary>
        /// Forwards folder-synched subscriptions to xx.
        /// </summary>
        private event NotifyMarkFolderSynchedResponseEvent _MarkFolderSynchedResponseEvent
        {
            add { xx += value; }
            remove { xx -= value; }
        }

        public event NotifyMarkFolderSynchedResponseEvent MarkFolderSynchedResponseEvent
        {
            add
            {
                _MarkFolderSynchedResponseEvent -= value;
                _MarkFolderSynchedResponseEvent += value;
            }
            remove
            {
                _MarkFolderSynchedResponseEvent -= value;
            }
        }

        /// <summary>
        /// Calls xx with sender only when it is not null.
        /// </summary>
        public void RaiseMarkFolderSynchedResponseEvent(object sender)
        {
            if (xx != null)
            {
                xx(sender);
            }
        }

        #endregion

        #region Declare event for Pending folders to be Synched or Finished Sync


        /// <summary>
        /// Forwards pending-sync-folder subscriptions to xy.
        /// </summary>
        private event NotifyPendingSyncFoldersResponseEvent _PendingSyncFoldersResponseEvent
        {
            add { xy += value; }
            remove { xy -= value; }
        }

        public event NotifyPendingSyncFoldersResponseEvent PendingSyncFoldersResponseEvent
        {
            add
            {
                _PendingSyncFoldersResponseEvent -= value;
                _PendingSyncFoldersResponseEvent += value;
            }
            remove
            {
                _PendingSyncFoldersResponseEvent -= value;
            }
        }

        /// <summary>
        /// Notifies pending-sync subscribers synchronously. An exception from one handler skips the
        /// handlers after it.
        /// </summary>
        public void RaisePendingSyncFoldersResponseEvent(object sender)
        {
            if (xy != null)
            {
                xy(sender);
            }
        }

        #endregion

        #region Declare event for HashTag


        /// <summary>
        /// Forwards hashtag subscriptions to xz. Because this event is private, only code inside
        /// the class can subscribe through it.
        /// </summary>
        private event NotifyHashTagResponseEvent _HashTagResponseEvent
        {
            add { xz += value; }
            remove { xz -= value; }
        }

        #endregion
    }
}
