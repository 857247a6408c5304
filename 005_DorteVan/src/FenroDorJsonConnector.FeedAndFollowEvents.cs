/*
 * Lets other code subscribe to, unsubscribe from and trigger sixteen kinds of response
 * notifications on the connector, each keyed by its own delegate type. Each kind is built from
 * three members. A private event's accessors combine handlers into a backing delegate field. A
 * public event routes subscriptions through that private event and drops duplicates. A public
 * Raise method invokes the backing field synchronously with only a sender argument. The public
 * event and its Raise method share that backing field, so anything added through the public
 * accessor is what the matching Raise call invokes.
 */
using FenroDorCommons.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Xml.XPath;
using WebSocketSharp;

namespace DorteVan
{
    public partial class FenroDorJsonConnector : IDisposable, IMangoDataService
    {
        /// <summary>
        /// The accessors write straight into ux with delegate combination. The public event below
        /// can then remove and re-add through one named member, and ux stays the single delegate
        /// that the matching Raise method reads.
        /// </summary>
        private event NotifyNotificationFeedListResponseEvent _NotificationFeedListResponseEvent
        {
            add { ux += value; }
            remove { ux -= value; }
        }
        public event NotifyNotificationFeedListResponseEvent NotificationFeedListResponseEvent
        {
            add
            {
                // Removing before adding keeps at most one copy of a handler in the list. For
                // example, if handler h is subscribed twice, the first add removes nothing and
                // leaves [h]. The second add removes h and adds it again, so the list is still
                // [h], and one raise calls h once, not twice.
                _NotificationFeedListResponseEvent -= value;
                // Because the handler is added after the removal, subscribing again moves it to
                // the end of the invocation order.
                _NotificationFeedListResponseEvent += value;
            }
            remove
            {
                // Since the add accessor keeps at most one copy, a single removal fully
                // unsubscribes a handler. Removing a handler that was never added leaves the list
                // unchanged.
                _NotificationFeedListResponseEvent -= value;
            }
        }
        public void RaiseNotificationFeedListResponseEvent(object sender)
        {
            // ux is null when nothing is subscribed or every handler has been removed, and
            // invoking null would throw a NullReferenceException. Handlers run on the caller's
            // thread in subscription order. An exception in one handler skips the later handlers
            // and reaches the caller of this Raise method.
            if (ux != null)
                ux(sender);
        }
        /// <summary>
        /// Same pattern for the unread feed list response, kept in uy, which is separate from the
        /// full feed list field ux.
        /// </summary>
        private event NotifyNotificationUnReadFeedListResponseEvent _NotificationUnReadFeedListResponseEvent
        {
            add { uy += value; }
            remove { uy -= value; }
        }
        public event NotifyNotificationUnReadFeedListResponseEvent NotificationUnReadFeedListResponseEvent
        {
            add
            {
                // The remove-then-add order matters: reversing it would remove the handler just
                // added and leave nothing subscribed.
                _NotificationUnReadFeedListResponseEvent -= value;
                _NotificationUnReadFeedListResponseEvent += value;
            }
            remove
            {
                _NotificationUnReadFeedListResponseEvent -= value;
            }
        }
        public void RaiseNotificationUnReadFeedListResponseEvent(object sender)
        {
            // The sender is passed through as given, and the handler receives nothing else, so any
            // response data must be reached through the sender or through state shared elsewhere.
            if (uy != null)
                uy(sender);
        }
        /// <summary>
        /// The client upgrade response uses the same private wrapper, backed by uz.
        /// </summary>
        private event NotifyClientUpgradeResponseEvent _ClientUpgradeResponseEvent
        {
            add { uz += value; }
            remove { uz -= value; }
        }
        public event NotifyClientUpgradeResponseEvent ClientUpgradeResponseEvent
        {
            add
            {
                _ClientUpgradeResponseEvent -= value;
                _ClientUpgradeResponseEvent += value;
            }
            remove
            {
                _ClientUpgradeResponseEvent -= value;
            }
        }
        public void RaiseClientUpgradeResponseEvent(object sender)
        {
            // With no subscribers this call does nothing and reports nothing to the caller.
            if (uz != null)
                uz(sender);
        }
        /// <summary>
        /// The three "Follow…Screen" kinds (notification, chat, profile) each have their own
        /// delegate type and field (va, vb, vc). Raising one never calls handlers of the others.
        /// </summary>
        private event NotifyFollowNotificationScreenResponseEvent _FollowNotificationScreenResponseEvent
        {
            add { va += value; }
            remove { va -= value; }
        }
        public event NotifyFollowNotificationScreenResponseEvent FollowNotificationScreenResponseEvent
        {
            add
            {
                _FollowNotificationScreenResponseEvent -= value;
                _FollowNotificationScreenResponseEvent += value;
            }
            remove
            {
                _FollowNotificationScreenResponseEvent -= value;
            }
        }
        public void RaiseFollowNotificationScreenResponseEvent(object sender)
        {
            if (va != null)
                va(sender);
        }
        private event NotifyFollowChatScreenResponseEvent _FollowChatScreenResponseEvent
        {
            add { vb += value; }
            remove { vb -= value; }
        }
        public event NotifyFollowChatScreenResponseEvent FollowChatScreenResponseEvent
        {
            add
            {
                // A handler subscribed to the chat screen event is not affected by subscribing it
                // to the notification or profile screen events.
                _FollowChatScreenResponseEvent -= value;
                _FollowChatScreenResponseEvent += value;
            }
            remove
            {
                _FollowChatScreenResponseEvent -= value;
            }
        }
        public void RaiseFollowChatScreenResponseEvent(object sender)
        {
            if (vb != null)
                vb(sender);
        }
        private event NotifyFollowProfileScreenResponseEvent _FollowProfileScreenResponseEvent
        {
            add { vc += value; }
            remove { vc -= value; }
        }
        public event NotifyFollowProfileScreenResponseEvent FollowProfileScreenResponseEvent
        {
            add
            {
                _FollowProfileScreenResponseEvent -= value;
                _FollowProfileScreenResponseEvent += value;
            }
            remove
            {
                _FollowProfileScreenResponseEvent -= value;
            }
        }
        public void RaiseFollowProfileScreenResponseEvent(object sender)
        {
            if (vc != null)
                vc(sender);
        }
        /// <summary>
        /// The private message response is kept in vd under the same rules.
        /// </summary>
        private event NotifyPostPrivateMessageResponseEvent _PostPrivateMessageResponseEvent
        {
            add { vd += value; }
            remove { vd -= value; }
        }
        public event NotifyPostPrivateMessageResponseEvent PostPrivateMessageResponseEvent
        {
            add
            {
                _PostPrivateMessageResponseEvent -= value;
                _PostPrivateMessageResponseEvent += value;
            }
            remove
            {
                _PostPrivateMessageResponseEvent -= value;
            }
        }
        public void RaisePostPrivateMessageResponseEvent(object sender)
        {
            if (vd != null)
                vd(sender);
        }
        /// <summary>
        /// The two lower-case "mark…" events and the "MarkAll…" event below keep the member names
        /// exactly as declared, so subscribers must use that casing.
        /// </summary>
        private event NotifymarkFeedAsReadResponseEvent _markFeedAsReadResponseEvent
        {
            add { ve += value; }
            remove { ve -= value; }
        }
        public event NotifymarkFeedAsReadResponseEvent markFeedAsReadResponseEvent
        {
            add
            {
                _markFeedAsReadResponseEvent -= value;
                _markFeedAsReadResponseEvent += value;
            }
            remove
            {
                _markFeedAsReadResponseEvent -= value;
            }
        }
        public void RaisemarkFeedAsReadResponseEvent(object sender)
        {
            if (ve != null)
                ve(sender);
        }
        /// <summary>
        /// The popup variant has its own field vf. A handler that must react to a feed being marked
        /// read from either place has to subscribe to both events.
        /// </summary>
        private event NotifymarkFeedAsReadFromPopupResponseEvent _markFeedAsReadFromPopupResponseEvent
        {
            add { vf += value; }
            remove { vf -= value; }
        }
        public event NotifymarkFeedAsReadFromPopupResponseEvent markFeedAsReadFromPopupResponseEvent
        {
            add
            {
                _markFeedAsReadFromPopupResponseEvent -= value;
                _markFeedAsReadFromPopupResponseEvent += value;
            }
            remove
            {
                _markFeedAsReadFromPopupResponseEvent -= value;
            }
        }
        public void RaisemarkFeedAsReadFromPopupResponseEvent(object sender)
        {
            if (vf != null)
                vf(sender);
        }
        /// <summary>
        /// Marking all feeds as read goes through vg, apart from the single-feed fields ve and vf.
        /// </summary>
        private event NotifyMarkAllFeedsAsReadResponseEvent _MarkAllFeedsAsReadResponseEvent
        {
            add { vg += value; }
            remove { vg -= value; }
        }
        public event NotifyMarkAllFeedsAsReadResponseEvent MarkAllFeedsAsReadResponseEvent
        {
            add
            {
                _MarkAllFeedsAsReadResponseEvent -= value;
                _MarkAllFeedsAsReadResponseEvent += value;
            }
            remove
            {
                _MarkAllFeedsAsReadResponseEvent -= value;
            }
        }
        public void RaiseMarkAllFeedsAsReadResponseEvent(object sender)
        {
            if (vg != null)
                vg(sender);
        }
        /// <summary>
        /// The follower, team group and adhoc list responses use vh, vi and vj in the same
        /// three-member pattern.
        /// </summary>
        private event NotifyFollowerListResponseEvent _FollowerListResponseEvent
        {
            add { vh += value; }
            remove { vh -= value; }
        }
        public event NotifyFollowerListResponseEvent FollowerListResponseEvent
        {
            add
            {
                _FollowerListResponseEvent -= value;
                _FollowerListResponseEvent += value;
            }
            remove
            {
                _FollowerListResponseEvent -= value;
            }
        }
        public void RaiseFollowerListResponseEvent(object sender)
        {
            if (vh != null)
                vh(sender);
        }
        private event NotifyTeamGroupListResponseEvent _TeamGroupListResponseEvent
        {
            add { vi += value; }
            remove { vi -= value; }
        }
        public event NotifyTeamGroupListResponseEvent TeamGroupListResponseEvent
        {
            add
            {
                _TeamGroupListResponseEvent -= value;
                _TeamGroupListResponseEvent += value;
            }
            remove
            {
                _TeamGroupListResponseEvent -= value;
            }
        }
        /// <summary>
        /// Like every Raise method here, it returns nothing to the caller and does not tell it
        /// whether any handler ran.
        /// </summary>
        public void RaiseTeamGroupListResponseEvent(object sender)
        {
            if (vi != null)
                vi(sender);
        }
        private event NotifyAdhocListResponseEvent _AdhocListResponseEvent
        {
            add { vj += value; }
            remove { vj -= value; }
        }
        public event NotifyAdhocListResponseEvent AdhocListResponseEvent
        {
            add
            {
                _AdhocListResponseEvent -= value;
                _AdhocListResponseEvent += value;
            }
            remove
            {
                _AdhocListResponseEvent -= value;
            }
        }
        public void RaiseAdhocListResponseEvent(object sender)
        {
            if (vj != null)
                vj(sender);
        }
        /// <summary>
        /// The "WhtsNewChat" name is used as declared, and its handlers are kept in vk.
        /// </summary>
        private event NotifyWhtsNewChatResponseEvent _WhtsNewChatResponseEvent
        {
            add { vk += value; }
            remove { vk -= value; }
        }
        public event NotifyWhtsNewChatResponseEvent WhtsNewChatResponseEvent
        {
            add
            {
                _WhtsNewChatResponseEvent -= value;
                _WhtsNewChatResponseEvent += value;
            }
            remove
            {
                _WhtsNewChatResponseEvent -= value;
            }
        }
        public void RaiseWhtsNewChatResponseEvent(object sender)
        {
            if (vk != null)
                vk(sender);
        }
        /// <summary>
        /// The two colleague search responses are separate. vl serves the general search, and vm
        /// serves the search raised for the file sharing screen.
        /// </summary>
        private event NotifySearchColleaguesListResponseEvent _SearchColleaguesListResponseEvent
        {
            add { vl += value; }
            remove { vl -= value; }
        }
        public event NotifySearchColleaguesListResponseEvent SearchColleaguesListResponseEvent
        {
            add
            {
                _SearchColleaguesListResponseEvent -= value;
                _SearchColleaguesListResponseEvent += value;
            }
            remove
            {
                _SearchColleaguesListResponseEvent -= value;
            }
        }
        public void RaiseSearchColleaguesListResponseEvent(object sender)
        {
            if (vl != null)
                vl(sender);
        }
        private event NotifySearchColleaguesListShareFileScreenResponseEvent _SearchColleaguesListShareFileScreenResponseEvent
        {
            add { vm += value; }
            remove { vm -= value; }
        }
        public event NotifySearchColleaguesListShareFileScreenResponseEvent SearchColleaguesListShareFileScreenResponseEvent
        {
            add
            {
                // As with the other public events, calling this add accessor repeatedly with the
                // same handler still leaves it invoked once per raise.
                _SearchColleaguesListShareFileScreenResponseEvent -= value;
                _SearchColleaguesListShareFileScreenResponseEvent += value;
            }
            remove
            {
                _SearchColleaguesListShareFileScreenResponseEvent -= value;
            }
        }
        public void RaiseSearchColleaguesListShareFileScreenResponseEvent(object sender)
        {
            // This is the last of the sixteen Raise methods, and it follows the same null check
            // and synchronous invocation as the others.
            if (vm != null)
                vm(sender);
        }
    }
}
