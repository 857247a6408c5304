/*
 * Gives the connector one notification channel per response kind: profile dates, conversation
 * renaming, member changes and settings, leaving, starting an adhoc conversation, muting and
 * unmuting, four folder sync list variants and a call-link sync. Each channel is a private event
 * field wrapped by a public event whose add accessor removes the handler before adding it, so a
 * handler is registered at most once however often it subscribes. A matching Raise method calls
 * that field's handlers, passing only a sender, and does nothing when there are none. Nothing is
 * queued, so a listener must subscribe before the Raise call to hear it.
 */
using System;
using FenroDorCommons.Interfaces;

namespace DorteVan
{
    // 05-05-2017 added for <<fenrodor_lagacy_call_sync>> 
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {

        /// <summary>
        /// The backing fields hold the invocation lists and stay private, so outside code reaches
        /// them only through the accessors and Raise methods below. A field is null while it has no
        /// handlers, which is why each Raise method checks it before calling.
        /// </summary>
        private event NotifyGetProfileDateResponseEvent _GetProfileDateResponseEvent;
        private event NotifyGetProfileDatePSResponseEvent _GetProfileDatePSResponseEvent;
        private event NotifyRenameConversationResponseEvent _RenameConversationResponseEvent;
        private event NotifyRemoveMembersResponseEvent _RemoveMembersResponseEvent;
        private event NotifyAddMembersResponseEvent _AddMembersResponseEvent;
        private event NotifyGetMemberInviteSettingResponseEvent _GetMemberInviteSettingResponseEvent;
        private event NotifySetMemberSettingEvent _SetMemberSettingEvent;
        private event NotifyLeaveConversationResponseEvent _LeaveConversationResponseEvent;
        private event NotifyStartNewAdhocConversationResponseEvent _StartNewAdhocConversationResponseEvent;
        private event NotifySetMuteConvResponseEvent _SetMuteConvResponseEvent;
        private event NotifySetUnMuteConvResponseEvent _SetUnMuteConvResponseEvent;
        private event NotifyGetFolderSyncListIfZeroResponseEvent _GetFolderSyncListIfZeroResponseEvent;
        private event NotifyGetFolderSyncListRefreshResponseEvent _GetFolderSyncListRefreshResponseEvent;
        private event NotifyGetFolderSyncListSetupResponseEvent _GetFolderSyncListSetupResponseEvent;
        private event NotifyGetFolderSyncListSelectiveResponseEvent _GetFolderSyncListSelectiveResponseEvent;
        private event NotifyCallLinkSyncApiResponseEvent _CallLinkSyncApiResponseEvent;

        /// <summary>
        /// Custom accessors replace the default add and remove so that subscribing is idempotent;
        /// every public event here repeats this pattern.
        /// </summary>
        public event NotifyGetProfileDateResponseEvent GetProfileDateResponseEvent
        {
            add
            {
                // Removing before adding keeps a single copy: subscribing handler H twice gives
                // [H] on the first add, because -= finds nothing, and on the second add -= empties
                // the list and += restores [H], so a raise calls H once. Duplicates are judged by
                // delegate equality, meaning the same method on the same target, so two separately
                // created closures are not treated as duplicates.
                this._GetProfileDateResponseEvent -= value;
                this._GetProfileDateResponseEvent += value;
            }
            remove
            {
                // Removing a handler that was never added leaves the list unchanged and throws
                // nothing; because add never stores duplicates, one remove fully unsubscribes.
                this._GetProfileDateResponseEvent -= value;
            }
        }
        /// <summary>
        /// Handlers run synchronously on the caller's thread, in list order. The sender is the only
        /// payload, so a handler must get any response data from the sender or elsewhere.
        /// </summary>
        public void RaiseGetProfileDateResponseEvent(object sender)
        {
            // An exception thrown by a handler propagates out of this method, and the handlers
            // after it in the list do not run.
            if (_GetProfileDateResponseEvent != null)
                _GetProfileDateResponseEvent(sender);
        }

        /// <summary>
        /// This event is separate from GetProfileDateResponseEvent, so a handler on one of the two
        /// profile-date events is never called for the other.
        /// </summary>
        public event NotifyGetProfileDatePSResponseEvent GetProfileDatePSResponseEvent
        {
            add
            {
                // Re-adding an existing handler moves it to the end of the list. With [A, B],
                // subscribing A again gives [B] after the removal and [B, A] after the add, so A
                // now runs after B.
                this._GetProfileDatePSResponseEvent -= value;
                this._GetProfileDatePSResponseEvent += value;
            }
            remove
            {
                this._GetProfileDatePSResponseEvent -= value;
            }
        }
        /// <summary>
        /// Like every Raise method here it returns nothing, so the caller cannot tell whether any
        /// handler ran or what it did.
        /// </summary>
        public void RaiseGetProfileDatePSResponseEvent(object sender)
        {
            if (_GetProfileDatePSResponseEvent != null)
                _GetProfileDatePSResponseEvent(sender);
        }

        /// <summary>
        /// Each event has its own delegate type. A delegate instance of one type cannot be
        /// subscribed to another event, even if the signatures match; a method group, however,
        /// converts to either type.
        /// </summary>
        public event NotifyRenameConversationResponseEvent RenameConversationResponseEvent
        {
            add
            {
                this._RenameConversationResponseEvent -= value;
                this._RenameConversationResponseEvent += value;
            }
            remove
            {
                this._RenameConversationResponseEvent -= value;
            }
        }
        /// <summary>
        /// Renaming is reported only to handlers on this event; raising it has no effect on the
        /// membership or leave events.
        /// </summary>
        public void RaiseRenameConversationResponseEvent(object sender)
        {
            if (_RenameConversationResponseEvent != null)
                _RenameConversationResponseEvent(sender);
        }

        /// <summary>
        /// Removals and additions of members are reported on two separate events, so a listener
        /// that tracks membership must subscribe to both.
        /// </summary>
        public event NotifyRemoveMembersResponseEvent RemoveMembersResponseEvent
        {
            add
            {
                this._RemoveMembersResponseEvent -= value;
                this._RemoveMembersResponseEvent += value;
            }
            remove
            {
                this._RemoveMembersResponseEvent -= value;
            }
        }
        /// <summary>
        /// Handlers added while this call is running do not run in it, because the invocation list
        /// is immutable and += builds a new one.
        /// </summary>
        public void RaiseRemoveMembersResponseEvent(object sender)
        {
            if (_RemoveMembersResponseEvent != null)
                _RemoveMembersResponseEvent(sender);
        }

        public event NotifyAddMembersResponseEvent AddMembersResponseEvent
        {
            add
            {
                this._AddMembersResponseEvent -= value;
                this._AddMembersResponseEvent += value;
            }
            remove
            {
                this._AddMembersResponseEvent -= value;
            }
        }
        /// <summary>
        /// A handler that unsubscribes itself during this call still finishes the current round;
        /// the removal only affects later raises.
        /// </summary>
        public void RaiseAddMembersResponseEvent(object sender)
        {
            if (_AddMembersResponseEvent != null)
                _AddMembersResponseEvent(sender);
        }

        /// <summary>
        /// Reading the invite setting and setting a member setting use separate events, so the
        /// result of a set does not reach handlers waiting on the read.
        /// </summary>
        public event NotifyGetMemberInviteSettingResponseEvent GetMemberInviteSettingResponseEvent
        {
            add
            {
                this._GetMemberInviteSettingResponseEvent -= value;
                this._GetMemberInviteSettingResponseEvent += value;
            }
            remove
            {
                this._GetMemberInviteSettingResponseEvent -= value;
            }
        }
        public void RaiseGetMemberInviteSettingResponseEvent(object sender)
        {
            if (_GetMemberInviteSettingResponseEvent != null)
                _GetMemberInviteSettingResponseEvent(sender);
        }

        /// <summary>
        /// This event has no Response suffix, yet it uses the same deduplicating add and
        /// null-checked raise as the others.
        /// </summary>
        public event NotifySetMemberSettingEvent SetMemberSettingEvent
        {
            add
            {
                this._SetMemberSettingEvent -= value;
                this._SetMemberSettingEvent += value;
            }
            remove
            {
                this._SetMemberSettingEvent -= value;
            }
        }
        /// <summary>
        /// Raising is independent of subscription timing: a handler added after this call never
        /// sees the earlier notification.
        /// </summary>
        public void RaiseSetMemberSettingEvent(object sender)
        {
            if (_SetMemberSettingEvent != null)
                _SetMemberSettingEvent(sender);
        }

        public event NotifyLeaveConversationResponseEvent LeaveConversationResponseEvent
        {
            add
            {
                this._LeaveConversationResponseEvent -= value;
                this._LeaveConversationResponseEvent += value;
            }
            remove
            {
                this._LeaveConversationResponseEvent -= value;
            }
        }
        /// <summary>
        /// Leaving raises only this event. Handlers on the member-removal event are not called
        /// unless something raises that event as well.
        /// </summary>
        public void RaiseLeaveConversationResponseEvent(object sender)
        {
            if (_LeaveConversationResponseEvent != null)
                _LeaveConversationResponseEvent(sender);
        }

        public event NotifyStartNewAdhocConversationResponseEvent StartNewAdhocConversationResponseEvent
        {
            add
            {
                this._StartNewAdhocConversationResponseEvent -= value;
                this._StartNewAdhocConversationResponseEvent += value;
            }
            remove
            {
                this._StartNewAdhocConversationResponseEvent -= value;
            }
        }
        /// <summary>
        /// Starting an adhoc conversation reports through this event alone, with the same
        /// sender-only payload as the rest.
        /// </summary>
        public void RaiseStartNewAdhocConversationResponseEvent(object sender)
        {
            if (_StartNewAdhocConversationResponseEvent != null)
                _StartNewAdhocConversationResponseEvent(sender);
        }

        // 13-01-2017 added start
        public event NotifySetMuteConvResponseEvent SetMuteConvResponseEvent
        {
            // Muting and unmuting are separate events, each with its own field, accessors and
            // Raise method; a handler that tracks mute state has to subscribe to both.
            add
            {
                this._SetMuteConvResponseEvent -= value;
                this._SetMuteConvResponseEvent += value;
            }
            remove
            {
                this._SetMuteConvResponseEvent -= value;
            }
        }
        public void RaiseSetMuteConvResponseEvent(object sender)
        {
            // When no handler is subscribed, a mute response raised here is lost, because nothing
            // keeps it for later subscribers.
            if (_SetMuteConvResponseEvent != null)
                _SetMuteConvResponseEvent(sender);
        }

        public event NotifySetUnMuteConvResponseEvent SetUnMuteConvResponseEvent
        {
            add
            {
                this._SetUnMuteConvResponseEvent -= value;
                this._SetUnMuteConvResponseEvent += value;
            }
            remove
            {
                this._SetUnMuteConvResponseEvent -= value;
            }
        }
        /// <summary>
        /// This is the counterpart of RaiseSetMuteConvResponseEvent; raising one never calls
        /// handlers subscribed to the other.
        /// </summary>
        public void RaiseSetUnMuteConvResponseEvent(object sender)
        {
            if (_SetUnMuteConvResponseEvent != null)
                _SetUnMuteConvResponseEvent(sender);
        }
        // 13-01-2017 added end

        // 05-05-2017 added for <<fenrodor_lagacy_call_sync>> - start
        // GetFolderSyncListIfZero
        public event NotifyGetFolderSyncListIfZeroResponseEvent GetFolderSyncListIfZeroResponseEvent
        {
            // The four folder sync list variants (IfZero, Refresh, Setup and Selective) each have
            // their own event, and raising one never calls handlers registered on the others.
            add
            {
                this._GetFolderSyncListIfZeroResponseEvent -= value;
                this._GetFolderSyncListIfZeroResponseEvent += value;
            }
            remove
            {
                this._GetFolderSyncListIfZeroResponseEvent -= value;
            }
        }
        public void RaiseGetFolderSyncListIfZeroResponseEvent(object sender)
        {
            // The same handler may be subscribed to several variants; it is then called once per
            // variant that is raised, because the deduplication only applies within a single
            // event.
            if (_GetFolderSyncListIfZeroResponseEvent != null)
                _GetFolderSyncListIfZeroResponseEvent(sender);
        }
        // GetFolderSyncListRefresh
        public event NotifyGetFolderSyncListRefreshResponseEvent GetFolderSyncListRefreshResponseEvent
        {
            add
            {
                this._GetFolderSyncListRefreshResponseEvent -= value;
                this._GetFolderSyncListRefreshResponseEvent += value;
            }
            remove
            {
                this._GetFolderSyncListRefreshResponseEvent -= value;
            }
        }
        /// <summary>
        /// This raises only the Refresh variant; listeners on the IfZero, Setup or Selective events
        /// are not told.
        /// </summary>
        public void RaiseGetFolderSyncListRefreshResponseEvent(object sender)
        {
            if (_GetFolderSyncListRefreshResponseEvent != null)
                _GetFolderSyncListRefreshResponseEvent(sender);
        }
        // GetFolderSyncListSetup
        public event NotifyGetFolderSyncListSetupResponseEvent GetFolderSyncListSetupResponseEvent
        {
            add
            {
                this._GetFolderSyncListSetupResponseEvent -= value;
                this._GetFolderSyncListSetupResponseEvent += value;
            }
            remove
            {
                this._GetFolderSyncListSetupResponseEvent -= value;
            }
        }
        /// <summary>
        /// This raises only the Setup variant, synchronously, before it returns to the caller.
        /// </summary>
        public void RaiseGetFolderSyncListSetupResponseEvent(object sender)
        {
            if (_GetFolderSyncListSetupResponseEvent != null)
                _GetFolderSyncListSetupResponseEvent(sender);
        }
        // GetFolderSyncListSelective
        public event NotifyGetFolderSyncListSelectiveResponseEvent GetFolderSyncListSelectiveResponseEvent
        {
            add
            {
                this._GetFolderSyncListSelectiveResponseEvent -= value;
                this._GetFolderSyncListSelectiveResponseEvent += value;
            }
            remove
            {
                this._GetFolderSyncListSelectiveResponseEvent -= value;
            }
        }
        /// <summary>
        /// This raises only the Selective variant, with the same null check and exception behaviour
        /// as the other Raise methods.
        /// </summary>
        public void RaiseGetFolderSyncListSelectiveResponseEvent(object sender)
        {
            if (_GetFolderSyncListSelectiveResponseEvent != null)
                _GetFolderSyncListSelectiveResponseEvent(sender);
        }

        // CallLinkSyncApiResponseEvent
        public event NotifyCallLinkSyncApiResponseEvent CallLinkSyncApiResponseEvent
        {
            add
            {
                // This event's add accessor follows the same remove-then-add rule, so repeated
                // subscription by one handler still gives one call per raise.
                this._CallLinkSyncApiResponseEvent -= value;
                this._CallLinkSyncApiResponseEvent += value;
            }
            remove
            {
                this._CallLinkSyncApiResponseEvent -= value;
            }
        }
        public void RaiseCallLinkSyncApiResponseEvent(object sender)
        {
            // As in every Raise method here, the null check and the call read the field
            // separately.
            if (_CallLinkSyncApiResponseEvent != null)
                _CallLinkSyncApiResponseEvent(sender);
        }
        // 05-05-2017 added for <<fenrodor_lagacy_call_sync>> - end
    }
}
