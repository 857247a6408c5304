/*
 * Handles ChatEngine frames for one chat screen, and the receive handler does all its work inside
 * a dispatcher callback because it changes WPF controls. A frame that does not belong to the
 * screen's conversation is dropped. Otherwise it takes one of three routes: hyper_action frames
 * feed the live preview, empty state frames drive the typing indicator, and any other frame is
 * stored, drawn, scrolled to and, when it comes from the other person, answered with a read
 * receipt. ApplyChangeSet, ShowTypingIndicator and HideTypingIndicator share livePreview,
 * typingShown and the screen's inactiveDisplayTypingTimer.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Windows;

namespace DorteVan
{
    /// <summary>
    /// What an open chat screen does with the frames ChatEngine hands on: messages of its own
    /// conversation are shown and answered with a read receipt, chat states and live text show
    /// as "typing", presence of the other person updates the header.
    /// </summary>
    public class ChatScreen_ChatEngine
    {
        /// <summary>
        /// The owning screen, set once in the constructor. Every handler reads its conversation and
        /// changes its controls and timer.
        /// </summary>
        private ChatScreen chatScreen;
        /// <summary>
        /// Text built up from the other person's hyper_action change sets. It is emptied on
        /// revision 0 and whenever the indicator is hidden.
        /// </summary>
        private string livePreview = string.Empty;
        /// <summary>
        /// True only while this class has made gridStatusMessage visible, so HideTypingIndicator
        /// collapses the grid once and skips it otherwise.
        /// </summary>
        private bool typingShown;

        public ChatScreen_ChatEngine(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        public void ChatEngine_messageRecieveEvent(object sender, MessageNotificationEventArgs updateInformation)
        {
            // The message is read on the event's thread, but every check and screen change waits
            // for the dispatcher callback.
            MessageData message = updateInformation.message;
            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    ConversationData conversation = chatScreen.conversation;
                    // Frames arriving before the screen has a conversation are ignored, as are
                    // frames whose to is another conversation's id.
                    if (conversation == null || message == null || message.to != conversation.id)
                    {
                        return;
                    }
                    string myID = chatScreen.MainFrameControl.CurrentSite.UserPrimaryID;
                    // Live-text frames never enter the history; the user's own echoes are dropped
                    // so they don't preview their own typing.
                    if (!string.IsNullOrEmpty(message.hyper_action))
                    {
                        if (message.from != myID)
                        {
                            ApplyChangeSet(message);
                        }
                        return;
                    }
                    // A frame whose body is exactly empty and has no subType acts only through its
                    // flags. isCompose shows "is typing...", isPaused or isInactive hides it, and
                    // anything else changes nothing.
                    if (message.body == string.Empty && string.IsNullOrEmpty(message.subType))
                    {
                        if (message.from == myID)
                        {
                            return;
                        }
                        if (message.isCompose)
                        {
                            ShowTypingIndicator(message.userName, string.Empty);
                        }
                        else if (message.isPaused || message.isInactive)
                        {
                            HideTypingIndicator();
                        }
                        return;
                    }

                    // A real message from the other person ends their typing display before it is
                    // drawn.
                    if (message.from != myID)
                    {
                        HideTypingIndicator();
                    }
                    // These two system subtypes set the conversation's mute flag. Only UMC carries
                    // an end time; UUC leaves mute_end_time as it was.
                    if (message.subType == "UMC")
                    {
                        conversation.mute = true;
                        conversation.mute_end_time = message.muteEndTime;
                    }
                    else if (message.subType == "UUC")
                    {
                        conversation.mute = false;
                    }
                    // The message becomes currentMessage and joins the conversation before
                    // UpdateChatMessage draws it and the view scrolls down.
                    chatScreen.currentMessage = message;
                    conversation.AddMessage(message);
                    chatScreen.UpdateChatMessage(message, false);
                    chatScreen.ScrollIntoBottom();

                    // A read receipt goes out only for plain messages, meaning an empty subType,
                    // from the other person, and only when a push channel exists.
                    if (message.from != myID && string.IsNullOrEmpty(message.subType) && chatScreen.MainFrameControl.pushChannel != null)
                    {
                        chatScreen.MainFrameControl.pushChannel.SendReadableChat(message, conversation.id, conversation.userID, conversation.type);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed so that one bad frame does not escape
                    // the dispatcher callback.
                    Helper.WriteToLogFile("ChatScreen_ChatEngine messageRecieveEvent Ex_" + ex.Message, LoggingLevel.Error);
                }
            }));
        }

        /// <summary>
        /// Presence of the other person of a one-to-one conversation.
        /// </summary>
        public void UpdatePresenceStatus(PresenceData presence)
        {
            ConversationData conversation = chatScreen.conversation;
            // Group screens and presence from any user other than the conversation's userID are
            // ignored.
            if (presence == null || conversation == null || conversation.type != ChatMode.chat || presence.from != conversation.userID)
            {
                return;
            }
            // When the presence has no userName, the conversation's own name is shown.
            chatScreen.setPresenceImage(presence.status, presence.userName ?? conversation.userName, true, presence.activeAt, presence.show);
        }

        private void ApplyChangeSet(MessageData message)
        {
            // Revision 0 starts a fresh text; higher revisions are applied on top of the text
            // collected so far.
            if (message.hyper_revision == 0)
            {
                livePreview = string.Empty;
            }
            livePreview = PulseMessageDecoder.ApplyChangeSet(livePreview, message);
            // An empty result hides the indicator, which empties livePreview again. Otherwise it
            // shows as "name: preview".
            if (livePreview.Length == 0)
            {
                HideTypingIndicator();
            }
            else
            {
                ShowTypingIndicator(message.userName, livePreview);
            }
        }

        private void ShowTypingIndicator(string userName, string preview)
        {
            // A name taken from the frame is URL-unescaped, then passed through
            // GetSpecialCharactersFromString; an empty name falls back to the conversation's user
            // name.
            string name = string.IsNullOrEmpty(userName) ? chatScreen.conversation.userName : Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(userName));
            // For example, with name "Ann", an empty preview gives "Ann is typing..." and a
            // preview of "hel" gives "Ann: hel".
            chatScreen.txtStatusMessage.Text = string.IsNullOrEmpty(preview) ? name + " is typing..." : name + ": " + preview;
            chatScreen.setProfileImageForTypingIndicator();
            chatScreen.gridStatusMessage.Visibility = Visibility.Visible;
            typingShown = true;
            // Stop then Start restarts the timer, so its interval counts from the latest frame.
            chatScreen.inactiveDisplayTypingTimer.Stop();
            chatScreen.inactiveDisplayTypingTimer.Start();
        }

        public void HideTypingIndicator()
        {
            // Runs even when nothing is shown, so a later change set with a nonzero revision is
            // applied to empty text.
            livePreview = string.Empty;
            chatScreen.inactiveDisplayTypingTimer.Stop();
            if (typingShown)
            {
                typingShown = false;
                chatScreen.gridStatusMessage.Visibility = Visibility.Collapsed;
            }
        }
    }
}
