/*
 * Exposes sixteen response events of the connector, each paired with a public Raise method that
 * calls its subscribers with a sender object. Every event has explicit add and remove accessors
 * over its own delegate field. Each add first removes the incoming handler, so subscribing the
 * same handler again does not make it run twice. Raising an event with no subscribers does
 * nothing, and handlers run synchronously on the thread that calls the Raise method.
 */
using FenroDorCommons.Interfaces;
using DorteVan.Properties;
using Newtonsoft.Json;
using System;
using System.Net.NetworkInformation;
using System.Web;

namespace DorteVan
{
    public partial class FenroDorJsonConnector : IMangoDataService, IDisposable
    {
        #region Events

        /// <summary>
        /// Subscriptions are kept unique per handler: adding handler H twice leaves the field
        /// holding H once, so a single raise calls H once.
        /// </summary>
        public event NotifySearchColleaguesListChatScreenResponseEvent SearchColleaguesListChatScreenResponseEvent
        {
            add
            {
                // Removing before adding is what keeps duplicates out; removing a handler that is
                // not present leaves the field unchanged, so a first subscription acts as a plain
                // add.
                vn -= value;
                vn += value;
            }
            remove
            {
                // Undoes the single copy the add accessor allows; removing a handler that was
                // never added leaves the field as it was.
                vn -= value;
            }
        }

        public void RaiseSearchColleaguesListChatScreenResponseEvent(object sender)
        {
            // The null-conditional call reads the field once, so with no subscribers this is a
            // no-op rather than a NullReferenceException.
            vn?.Invoke(sender);
        }

        public event NotifySearchColleaguesListComposeWindowScreenResponseEvent SearchColleaguesListComposeWindowScreenResponseEvent
        {
            add
            {
                vo -= value;
                // Because a repeated subscription removes then appends, subscribing an existing
                // handler again moves it to the end of the call order. With A then B subscribed,
                // adding A again makes a raise call B before A.
                vo += value;
            }
            remove
            {
                vo -= value;
            }
        }

        public void RaiseSearchColleaguesListComposeWindowScreenResponseEvent(object sender)
        {
            // The only argument forwarded to handlers is sender, so anything they need must be
            // reachable through it.
            vo?.Invoke(sender);
        }

        public event NotifySearchColleaguesListComposeTeamWindowScreenResponseEvent SearchColleaguesListComposeTeamWindowScreenResponseEvent
        {
            add
            {
                // Same remove-then-add pattern as the events above, applied to its own field so
                // the screens' subscriber lists stay separate.
                vp -= value;
                vp += value;
            }
            remove
            {
                vp -= value;
            }
        }

        public void RaiseSearchColleaguesListComposeTeamWindowScreenResponseEvent(object sender)
        {
            vp?.Invoke(sender);
        }

        public event NotifyGetMLinkResponseEvent GetMLinkResponseEvent
        {
            add
            {
                vq -= value;
                vq += value;
            }
            remove
            {
                vq -= value;
            }
        }

        public void RaiseGetMLinkResponseEvent(object sender)
        {
            // Any code holding the connector can fire this event, since the Raise method is public
            // and not limited to the connector itself.
            vq?.Invoke(sender);
        }

        public event NotifyGetDocumentInfoResponseEvent GetDocumentInfoResponseEvent
        {
            add
            {
                vr -= value;
                vr += value;
            }
            remove
            {
                vr -= value;
            }
        }

        public void RaiseGetDocumentInfoResponseEvent(object sender)
        {
            vr?.Invoke(sender);
        }

        public event NotifySharePermissionResponseEvent SharePermissionResponseEvent
        {
            add
            {
                // Share responses use two separate events and fields, so a handler on this one is
                // not called when the relative-path variant is raised.
                vs -= value;
                vs += value;
            }
            remove
            {
                vs -= value;
            }
        }

        public void RaiseSharePermissionResponseEvent(object sender)
        {
            vs?.Invoke(sender);
        }

        public event NotifySharePermissionRelativePathResponseEvent SharePermissionRelativePathResponseEvent
        {
            add
            {
                vt -= value;
                vt += value;
            }
            remove
            {
                vt -= value;
            }
        }

        public void RaiseSharePermissionRelativePathResponseEvent(object sender)
        {
            vt?.Invoke(sender);
        }

        public event NotifyRestoreDocumentVerResponseEvent RestoreDocumentVerResponseEvent
        {
            add
            {
                // Each event's field is touched only by its own accessors and Raise method in this
                // file, so events do not share subscribers.
                vu -= value;
                vu += value;
            }
            remove
            {
                vu -= value;
            }
        }

        public void RaiseRestoreDocumentVerResponseEvent(object sender)
        {
            vu?.Invoke(sender);
        }

        public event NotifyShareRoleResponseEvent ShareRoleResponseEvent
        {
            add
            {
                vv -= value;
                vv += value;
            }
            remove
            {
                vv -= value;
            }
        }

        public void RaiseShareRoleResponseEvent(object sender)
        {
            vv?.Invoke(sender);
        }

        public event NotifyGetTeamAllResponseEvent GetTeamAllResponseEvent
        {
            add
            {
                vw -= value;
                vw += value;
            }
            remove
            {
                vw -= value;
            }
        }

        public void RaiseGetTeamAllResponseEvent(object sender)
        {
            vw?.Invoke(sender);
        }

        public event NotifyGetTeamGroupResponseEvent GetTeamGroupResponseEvent
        {
            add
            {
                vx -= value;
                vx += value;
            }
            remove
            {
                vx -= value;
            }
        }

        public void RaiseGetTeamGroupResponseEvent(object sender)
        {
            vx?.Invoke(sender);
        }

        public event NotifyGetUserInfoResponseEvent GetUserInfoResponseEvent
        {
            add
            {
                // A handler subscribed here is not called by RaiseGetUserInfoCSResponseEvent,
                // which invokes a different field.
                vy -= value;
                vy += value;
            }
            remove
            {
                vy -= value;
            }
        }

        public void RaiseGetUserInfoResponseEvent(object sender)
        {
            vy?.Invoke(sender);
        }

        public event NotifyGetUserInfoCSResponseEvent GetUserInfoCSResponseEvent
        {
            add
            {
                vz -= value;
                vz += value;
            }
            remove
            {
                vz -= value;
            }
        }

        public void RaiseGetUserInfoCSResponseEvent(object sender)
        {
            vz?.Invoke(sender);
        }

        public event NotifyChangePasswordResponseEvent ChangePasswordResponseEvent
        {
            add
            {
                wa -= value;
                wa += value;
            }
            remove
            {
                wa -= value;
            }
        }

        /// <summary>
        /// Exceptions thrown by a handler propagate out of this call and stop later handlers in the
        /// list from running.
        /// </summary>
        public void RaiseChangePasswordResponseEvent(object sender)
        {
            wa?.Invoke(sender);
        }

        public event NotifyStartNewConversationResponseEvent StartNewConversationResponseEvent
        {
            add
            {
                wc -= value;
                wc += value;
            }
            remove
            {
                wc -= value;
            }
        }

        public void RaiseStartNewConversationResponseEvent(object sender)
        {
            wc?.Invoke(sender);
        }

        public event NotifySetProfileResponseEvent SetProfileResponseEvent
        {
            add
            {
                // Like every add accessor here, this relies on delegate equality: the same method
                // on the same target counts as a duplicate, while a new lambda instance may not.
                wd -= value;
                wd += value;
            }
            remove
            {
                wd -= value;
            }
        }

        public void RaiseSetProfileResponseEvent(object sender)
        {
            // Raising with no subscribers does nothing; each subscriber is invoked in order with
            // only the sender.
            wd?.Invoke(sender);
        }

        #endregion
    }
}
