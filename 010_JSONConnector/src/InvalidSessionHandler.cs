/*
 * Provides two static notifications, one for an invalid session and one for a rejected username or
 * password, that other code subscribes to and raises. The add accessors keep each handler
 * subscribed at most once, and raising passes a null sender.
 */
namespace JSONConnector
{
    public static class InvalidSessionHandler
    {
        public delegate void NotifyInvalidSessionEvent(object sender);
        private static event NotifyInvalidSessionEvent _invalidSessionEvent;
        public static event NotifyInvalidSessionEvent invalidSessionEvent
        {
            add
            {
                // Removing first makes repeated subscription idempotent; without it, a handler
                // added twice would run twice per raise.
                _invalidSessionEvent -= value;
                _invalidSessionEvent += value;
            }
            remove
            {
                _invalidSessionEvent -= value;
            }

        }

        public static void RaiseInvalidSessionEvent()
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (_invalidSessionEvent != null)
                _invalidSessionEvent(null);
        }

        public delegate void NotifyInvalidUsernamePasswordEvent(object sender);
        private static event NotifyInvalidUsernamePasswordEvent _invalidUsernamePasswordEvent;
        public static event NotifyInvalidUsernamePasswordEvent invalidUsernamePasswordEvent
        {
            add
            {
                // Same remove-then-add rule as the session event.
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

    }
}
