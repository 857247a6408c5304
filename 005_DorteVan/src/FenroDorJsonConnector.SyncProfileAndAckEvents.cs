/*
 * Defines fifteen event notifications, each built from the same three parts: a private event, a
 * public event and a public Raise method. Subscribers attach through the public event. Its add
 * accessor forwards to the private event, which combines the handler into a store (wu, wv, through
 * xi). The matching Raise method reads that store directly and invokes it with only a sender
 * object. Each event has its own store, so raising one never reaches another event's handlers.
 */
using System;
using FenroDorCommons.Interfaces;

namespace DorteVan
{
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        /// <summary>
        /// Only this private event's accessors change wu. The public event below routes every add
        /// and remove through it, while the Raise method reads wu without going through it.
        /// </summary>
        private event NotifyCallLinkSyncApiSyncSummaryResponseEvent _CallLinkSyncApiSyncSummaryResponseEvent
        {
            add { wu += value; }
            remove { wu -= value; }
        }

        /// <summary>
        /// Keeps at most one copy of a given delegate in the invocation list. Delegates count as
        /// equal when they have the same method and the same target.
        /// </summary>
        public event NotifyCallLinkSyncApiSyncSummaryResponseEvent CallLinkSyncApiSyncSummaryResponseEvent
        {
            add
            {
                // Removing before adding stops a repeat subscription from doubling. With handlers
                // A and B attached, adding A again leaves the list as B, A, so A moves to the end
                // and still runs once per raise. Removing a delegate that is not in the list does
                // nothing.
                _CallLinkSyncApiSyncSummaryResponseEvent -= value;
                _CallLinkSyncApiSyncSummaryResponseEvent += value;
            }
            remove
            {
                // The list never holds duplicates, so one removal fully detaches a handler.
                _CallLinkSyncApiSyncSummaryResponseEvent -= value;
            }
        }

        /// <summary>
        /// Calls every handler synchronously, in list order, passing the given sender. With no
        /// subscribers it returns without doing anything.
        /// </summary>
        public void RaiseCallLinkSyncApiSyncSummaryResponseEvent(object sender)
        {
            // The store is read into a local once, so the null check and the call see the same
            // list. A handler removed in between cannot make the call hit null.
            var callLinkSyncApiSyncSummaryResponseEvent = this.wu;
            if (callLinkSyncApiSyncSummaryResponseEvent != null)
            {
                // If a handler throws, the exception reaches the caller of this method, and
                // handlers later in the list do not run.
                callLinkSyncApiSyncSummaryResponseEvent(sender);
            }
        }

        /// <summary>
        /// Same shape as the first event, with wv as the store.
        /// </summary>
        private event NotifyCallLinkSyncApiSyncSetupResponseEvent _CallLinkSyncApiSyncSetupResponseEvent
        {
            add { wv += value; }
            remove { wv -= value; }
        }

        public event NotifyCallLinkSyncApiSyncSetupResponseEvent CallLinkSyncApiSyncSetupResponseEvent
        {
            add
            {
                // Two separate lambda expressions or closures give unequal delegates, so this step
                // does not merge them and each runs. Only re-adding an equal delegate, such as the
                // same method group on the same target, is deduplicated.
                _CallLinkSyncApiSyncSetupResponseEvent -= value;
                _CallLinkSyncApiSyncSetupResponseEvent += value;
            }
            remove
            {
                _CallLinkSyncApiSyncSetupResponseEvent -= value;
            }
        }

        public void RaiseCallLinkSyncApiSyncSetupResponseEvent(object sender)
        {
            // Delegate lists are immutable, so this local is a snapshot. A handler added while the
            // raise runs is not called this time, and one removed during the raise still is.
            var callLinkSyncApiSyncSetupResponseEvent = this.wv;
            if (callLinkSyncApiSyncSetupResponseEvent != null)
            {
                // No event data object is built; handlers receive only the sender the caller
                // passes in.
                callLinkSyncApiSyncSetupResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store ww backs this event. As with the others, the public add below is the place where
        /// duplicate subscriptions are collapsed.
        /// </summary>
        private event NotifyCallUnLinkSyncApiResponseEvent _CallUnLinkSyncApiResponseEvent
        {
            add { ww += value; }
            remove { ww -= value; }
        }

        public event NotifyCallUnLinkSyncApiResponseEvent CallUnLinkSyncApiResponseEvent
        {
            add
            {
                _CallUnLinkSyncApiResponseEvent -= value;
                _CallUnLinkSyncApiResponseEvent += value;
            }
            remove
            {
                _CallUnLinkSyncApiResponseEvent -= value;
            }
        }

        public void RaiseCallUnLinkSyncApiResponseEvent(object sender)
        {
            // Same snapshot-then-check step as the other Raise methods.
            var callUnLinkSyncApiResponseEvent = this.ww;
            if (callUnLinkSyncApiResponseEvent != null)
            {
                callUnLinkSyncApiResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store wx backs this event.
        /// </summary>
        private event NotifyCallUnLinkSyncApiReLinkResponseEvent _CallUnLinkSyncApiReLinkResponseEvent
        {
            add { wx += value; }
            remove { wx -= value; }
        }

        public event NotifyCallUnLinkSyncApiReLinkResponseEvent CallUnLinkSyncApiReLinkResponseEvent
        {
            add
            {
                // Re-subscribing an existing handler here also moves it to the end of the list,
                // which changes the order in which handlers run.
                _CallUnLinkSyncApiReLinkResponseEvent -= value;
                _CallUnLinkSyncApiReLinkResponseEvent += value;
            }
            remove
            {
                _CallUnLinkSyncApiReLinkResponseEvent -= value;
            }
        }

        public void RaiseCallUnLinkSyncApiReLinkResponseEvent(object sender)
        {
            var callUnLinkSyncApiReLinkResponseEvent = this.wx;
            if (callUnLinkSyncApiReLinkResponseEvent != null)
            {
                callUnLinkSyncApiReLinkResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store wy backs this event.
        /// </summary>
        private event NotifycallUpgradeToEnterpriseAPIResponseEvent _callUpgradeToEnterpriseAPIResponseEvent
        {
            add { wy += value; }
            remove { wy -= value; }
        }

        public event NotifycallUpgradeToEnterpriseAPIResponseEvent callUpgradeToEnterpriseAPIResponseEvent
        {
            add
            {
                _callUpgradeToEnterpriseAPIResponseEvent -= value;
                _callUpgradeToEnterpriseAPIResponseEvent += value;
            }
            remove
            {
                _callUpgradeToEnterpriseAPIResponseEvent -= value;
            }
        }

        /// <summary>
        /// Callers must use this method's name exactly as written, including its lowercase letter
        /// after Raise.
        /// </summary>
        public void RaisecallUpgradeToEnterpriseAPIResponseEvent(object sender)
        {
            var callUpgradeToEnterpriseAPIResponseEvent = this.wy;
            if (callUpgradeToEnterpriseAPIResponseEvent != null)
            {
                callUpgradeToEnterpriseAPIResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store wz backs this event.
        /// </summary>
        private event NotifyGetProfileInfoResponseEvent _GetProfileInfoResponseEvent
        {
            add { wz += value; }
            remove { wz -= value; }
        }

        public event NotifyGetProfileInfoResponseEvent GetProfileInfoResponseEvent
        {
            add
            {
                _GetProfileInfoResponseEvent -= value;
                _GetProfileInfoResponseEvent += value;
            }
            remove
            {
                _GetProfileInfoResponseEvent -= value;
            }
        }

        public void RaiseGetProfileInfoResponseEvent(object sender)
        {
            // A null store means nobody has subscribed, or every handler has been removed.
            var getProfileInfoResponseEvent = this.wz;
            if (getProfileInfoResponseEvent != null)
            {
                getProfileInfoResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store xa backs this event.
        /// </summary>
        private event NotifySetUserStateResponseEvent _SetUserStateResponseEvent
        {
            add { xa += value; }
            remove { xa -= value; }
        }

        public event NotifySetUserStateResponseEvent SetUserStateResponseEvent
        {
            add
            {
                _SetUserStateResponseEvent -= value;
                _SetUserStateResponseEvent += value;
            }
            remove
            {
                _SetUserStateResponseEvent -= value;
            }
        }

        public void RaiseSetUserStateResponseEvent(object sender)
        {
            // Handlers run on the caller's thread, so a slow handler delays whatever raised the
            // event.
            var setUserStateResponseEvent = this.xa;
            if (setUserStateResponseEvent != null)
            {
                setUserStateResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store xb backs this event.
        /// </summary>
        private event NotifyDeleteChatMessageResponseEvent _DeleteChatMessageResponseEvent
        {
            add { xb += value; }
            remove { xb -= value; }
        }

        public event NotifyDeleteChatMessageResponseEvent DeleteChatMessageResponseEvent
        {
            add
            {
                _DeleteChatMessageResponseEvent -= value;
                _DeleteChatMessageResponseEvent += value;
            }
            remove
            {
                _DeleteChatMessageResponseEvent -= value;
            }
        }

        public void RaiseDeleteChatMessageResponseEvent(object sender)
        {
            var deleteChatMessageResponseEvent = this.xb;
            if (deleteChatMessageResponseEvent != null)
            {
                deleteChatMessageResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store xc backs this event.
        /// </summary>
        private event NotifyDeleteConversationResponseEvent _DeleteConversationResponseEvent
        {
            add { xc += value; }
            remove { xc -= value; }
        }

        public event NotifyDeleteConversationResponseEvent DeleteConversationResponseEvent
        {
            add
            {
                _DeleteConversationResponseEvent -= value;
                _DeleteConversationResponseEvent += value;
            }
            remove
            {
                _DeleteConversationResponseEvent -= value;
            }
        }

        /// <summary>
        /// The sender is passed through unchanged and may be null if the caller passes null.
        /// </summary>
        public void RaiseDeleteConversationResponseEvent(object sender)
        {
            var deleteConversationResponseEvent = this.xc;
            if (deleteConversationResponseEvent != null)
            {
                deleteConversationResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store xd backs this event.
        /// </summary>
        private event NotifyGetAcknowledgedMessageForInitialsResponseEvent _GetAcknowledgedMessageForInitialsResponseEvent
        {
            add { xd += value; }
            remove { xd -= value; }
        }

        public event NotifyGetAcknowledgedMessageForInitialsResponseEvent GetAcknowledgedMessageForInitialsResponseEvent
        {
            add
            {
                _GetAcknowledgedMessageForInitialsResponseEvent -= value;
                _GetAcknowledgedMessageForInitialsResponseEvent += value;
            }
            remove
            {
                _GetAcknowledgedMessageForInitialsResponseEvent -= value;
            }
        }

        public void RaiseGetAcknowledgedMessageForInitialsResponseEvent(object sender)
        {
            var getAcknowledgedMessageForInitialsResponseEvent = this.xd;
            if (getAcknowledgedMessageForInitialsResponseEvent != null)
            {
                getAcknowledgedMessageForInitialsResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store xe backs this event.
        /// </summary>
        private event NotifyGetAcknowledgedMessageResponseEvent _GetAcknowledgedMessageResponseEvent
        {
            add { xe += value; }
            remove { xe -= value; }
        }

        public event NotifyGetAcknowledgedMessageResponseEvent GetAcknowledgedMessageResponseEvent
        {
            add
            {
                _GetAcknowledgedMessageResponseEvent -= value;
                _GetAcknowledgedMessageResponseEvent += value;
            }
            remove
            {
                _GetAcknowledgedMessageResponseEvent -= value;
            }
        }

        public void RaiseGetAcknowledgedMessageResponseEvent(object sender)
        {
            var getAcknowledgedMessageResponseEvent = this.xe;
            if (getAcknowledgedMessageResponseEvent != null)
            {
                getAcknowledgedMessageResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store xf backs this event.
        /// </summary>
        private event NotifyGetSendAckReportResponseEvent _GetSendAckReportResponseEvent
        {
            add { xf += value; }
            remove { xf -= value; }
        }

        public event NotifyGetSendAckReportResponseEvent GetSendAckReportResponseEvent
        {
            add
            {
                _GetSendAckReportResponseEvent -= value;
                _GetSendAckReportResponseEvent += value;
            }
            remove
            {
                _GetSendAckReportResponseEvent -= value;
            }
        }

        public void RaiseGetSendAckReportResponseEvent(object sender)
        {
            var getSendAckReportResponseEvent = this.xf;
            if (getSendAckReportResponseEvent != null)
            {
                getSendAckReportResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store xg backs this event.
        /// </summary>
        private event NotifyGetReceiveAckReportResponseEvent _GetReceiveAckReportResponseEvent
        {
            add { xg += value; }
            remove { xg -= value; }
        }

        public event NotifyGetReceiveAckReportResponseEvent GetReceiveAckReportResponseEvent
        {
            add
            {
                _GetReceiveAckReportResponseEvent -= value;
                _GetReceiveAckReportResponseEvent += value;
            }
            remove
            {
                _GetReceiveAckReportResponseEvent -= value;
            }
        }

        public void RaiseGetReceiveAckReportResponseEvent(object sender)
        {
            var getReceiveAckReportResponseEvent = this.xg;
            if (getReceiveAckReportResponseEvent != null)
            {
                getReceiveAckReportResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store xh backs this event.
        /// </summary>
        private event NotifyGetProfileLevelsAndPointsDataResponseEvent _GetProfileLevelsAndPointsDataResponseEvent
        {
            add { xh += value; }
            remove { xh -= value; }
        }

        public event NotifyGetProfileLevelsAndPointsDataResponseEvent GetProfileLevelsAndPointsDataResponseEvent
        {
            add
            {
                _GetProfileLevelsAndPointsDataResponseEvent -= value;
                _GetProfileLevelsAndPointsDataResponseEvent += value;
            }
            remove
            {
                _GetProfileLevelsAndPointsDataResponseEvent -= value;
            }
        }

        public void RaiseGetProfileLevelsAndPointsDataResponseEvent(object sender)
        {
            var getProfileLevelsAndPointsDataResponseEvent = this.xh;
            if (getProfileLevelsAndPointsDataResponseEvent != null)
            {
                getProfileLevelsAndPointsDataResponseEvent(sender);
            }
        }

        /// <summary>
        /// Store xi backs this event, the last in the file.
        /// </summary>
        private event NotifygetMLinkResponseEvent _getMLinkResponseEvent
        {
            add { xi += value; }
            remove { xi -= value; }
        }

        public event NotifygetMLinkResponseEvent getMLinkResponseEvent
        {
            add
            {
                // Subscribing the same handler to this event twice still gives a single call per
                // raise.
                _getMLinkResponseEvent -= value;
                _getMLinkResponseEvent += value;
            }
            remove
            {
                _getMLinkResponseEvent -= value;
            }
        }

        /// <summary>
        /// Raising with no subscribers is a no-op, so callers need no subscriber check of their
        /// own.
        /// </summary>
        public void RaisegetMLinkResponseEvent(object sender)
        {
            var getMLinkResponseEvent = this.xi;
            if (getMLinkResponseEvent != null)
            {
                getMLinkResponseEvent(sender);
            }
        }
    }
}
