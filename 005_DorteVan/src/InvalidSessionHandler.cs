/*
 * Five independent notification channels let any part of the program broadcast session, login,
 * sync-limit and inbox-tab failures to whoever listens. Each channel pairs a private backing event
 * with a public event whose accessors keep a given handler subscribed at most once, and a Raise
 * method that fires it. Raisers need no reference to listeners, and every raise passes null as the
 * sender.
 */
namespace DorteVan
{
    public static class InvalidSessionHandler
    {
        public delegate void NotifyInvalidSessionEvent(object sender);
        private static event NotifyInvalidSessionEvent _invalidSessionEvent;
        public static event NotifyInvalidSessionEvent invalidSessionEvent
        {
            add
            {
                // Removing before adding means subscribing the same handler twice still leaves one
                // copy, so it runs once per raise; removing a handler that is not present does
                // nothing.
                _invalidSessionEvent -= value;
                _invalidSessionEvent += value;
            }
            remove
            {
                // Because add never stores duplicates, one removal fully unsubscribes the handler.
                _invalidSessionEvent -= value;
            }
        }

        public static void RaiseInvalidSessionEvent()
        {
            // The null check skips the call when no handler is subscribed, since invoking a null
            // delegate would throw NullReferenceException; handlers receive null as sender.
            if (_invalidSessionEvent != null)
                _invalidSessionEvent(null);
        }

        public delegate void NotifyInvalidUsernamePasswordEvent(object sender);
        /// <summary>
        /// The explicit null matches the default that the other backing events get implicitly.
        /// </summary>
        private static event NotifyInvalidUsernamePasswordEvent _invalidUsernamePasswordEvent = null;
        public static event NotifyInvalidUsernamePasswordEvent invalidUsernamePasswordEvent
        {
            add
            {
                _invalidUsernamePasswordEvent -= value;
                _invalidUsernamePasswordEvent += value;
            }
            remove
            {
                _invalidUsernamePasswordEvent -= value;
            }
        }
        
        public static void RaiseInvalidUsernamePasswordEvent()
        {
            if (_invalidUsernamePasswordEvent != null)
                _invalidUsernamePasswordEvent(null);
        }
        /// <summary>
        /// The Google channel is separate from the general invalid-session channel, so raising one
        /// never reaches the other's subscribers.
        /// </summary>
        public delegate void NotifyInvalidGoogleSessionEvent(object sender);
        private static event NotifyInvalidGoogleSessionEvent _invalidGoogleSessionEvent;
        public static event NotifyInvalidGoogleSessionEvent invalidGoogleSessionEvent
        {
            add
            {
                _invalidGoogleSessionEvent -= value;
                _invalidGoogleSessionEvent += value;
            }
            remove
            {
                _invalidGoogleSessionEvent -= value;
            }
        }

        public static void RaiseInvalidGoogleSessionEvent()
        {
            if (_invalidGoogleSessionEvent != null)
                _invalidGoogleSessionEvent(null);
        }

        /// <summary>
        /// The inbox-tab variant is likewise its own channel with its own subscriber list.
        /// </summary>
        public delegate void NotifyInvalidSessionEventInboxTab(object sender);
        private static event NotifyInvalidSessionEventInboxTab _invalidSessionEventInboxTab;
        public static event NotifyInvalidSessionEventInboxTab invalidSessionEventInboxTab
        {
            add
            {
                _invalidSessionEventInboxTab -= value;
                _invalidSessionEventInboxTab += value;
            }
            remove
            {
                _invalidSessionEventInboxTab -= value;
            }
        }

        public static void RaiseInvalidSessionEventInboxTab()
        {
            if (_invalidSessionEventInboxTab != null)
                _invalidSessionEventInboxTab(null);
        }
        /// <summary>
        /// The sync-limit channel keeps the same once-per-handler rule.
        /// </summary>
        public delegate void NotifySyncLimitExceededEvent(object sender);
        private static event NotifySyncLimitExceededEvent _SyncLimitExceededEvent;
        public static event NotifySyncLimitExceededEvent SyncLimitExceededEvent
        {
            add
            {
                _SyncLimitExceededEvent -= value;
                _SyncLimitExceededEvent += value;
            }
            remove
            {
                _SyncLimitExceededEvent -= value;
            }
        }

        public static void RaiseSyncLimitExceededEvent()
        {
            if (_SyncLimitExceededEvent != null)
                _SyncLimitExceededEvent(null);
        }
    }
}
