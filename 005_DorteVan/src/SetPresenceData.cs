/*
 * Updates a chat screen's presence display from a status string. It picks one of five presence
 * states, then redraws the status icon, the tab header icon and the colored status banner, and
 * sets the 'Active …' label. SetPresenceImage is the entry point. It compares the banner's current
 * text with the exact text each private helper would write, so it can spot a repeated state
 * without stored state and skip the helper. The helpers write straight into the shared ChatScreen
 * controls. The entry point then decides whether the banner is shown and whether the auto-hide
 * timer, which the Online helper starts, keeps running.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SeldaTra;
using System.Windows.Threading;
using System.Windows.Media;
namespace DorteVan
{
    public class SetPresenceData
    {
        /// <summary>
        /// The screen whose named controls, resources, timer and parent tab all methods here read
        /// and write. SetPresenceImage does nothing when it is null, and the private helpers are
        /// only reached after that check.
        /// </summary>
        private ChatScreen chatScreen;
        /// <summary>
        ///  Presence helper for the given chat screen.
        /// </summary>
        /// <param name="chatScreen"></param>
        public SetPresenceData(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        ///  SET PRESENCE
        /// </summary>
        /// <param name="pstatusText">pstatusText</param>
        /// <param name="puserName">puserName</param>
        /// <param name="showPresencePopup">showPresencePopup</param>
        /// <param name="strActiveAt">strActiveAt</param>
        /// <param name="strPresenceString">strPresenceString</param>
        internal void SetPresenceImage(string pstatusText, string puserName, bool showPresencePopup, string strActiveAt, string strPresenceString)
        {
            try
            {
                if (chatScreen != null)
                {
                    string userName = string.Empty;
                    // The user name arrives percent-encoded, so it is unescaped first ('a%20b'
                    // becomes 'a b') and then passed through the helper. The result goes into
                    // every banner text and every repeat check, so both must use this same form. A
                    // null puserName makes UnescapeDataString throw, which the catch below logs.
                    userName = SeldaTra.Helper.GetSpecialCharactersFromString((Uri.UnescapeDataString(puserName)));
                    // Stays true unless the state turns out to be a repeat. It gates the timer and
                    // popup step after the branches.
                    bool IsPresenceChnged = true;
                    // Matching lowercases both sides, so 'BUSY' and 'busy' take the same branch.
                    // Any text matching none of the four names, including an empty string, falls
                    // into the Offline branch. A null pstatusText throws on ToLower and ends in
                    // the catch, leaving the display unchanged.
                    if (pstatusText.ToLower() == "Online".ToLower())
                    {
                        //Check Status Message already online.
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0} is now 'Online'", userName))
                        {
                            // Redraws only when the banner does not already show the Online text.
                            // The helper also starts the hide timer, which the later step leaves
                            // running.
                            OnlinePresence(userName);
                        }
                        else
                        {
                            IsPresenceChnged = false;
                        }
                        // Online formats an empty string instead of strActiveAt and leaves the
                        // label's Tag and Visibility as they were.
                        chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(string.Empty));
                    }
                    else if (pstatusText.ToLower() == "Online On Mobile".ToLower())
                    {
                        // The expected text uses the same format as MobilePresence, so an exact
                        // match means the mobile banner is already showing.
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0} is presently 'Online On Mobile'. Any messages sent by you will be sent over the mobile notification channel. We will deliver your messages again when {1} comes online.", userName, userName))
                        {
                            // MobilePresence always returns false. A change into the mobile state
                            // therefore redraws icons and banner text but skips the timer stop and
                            // the popup step below, and the banner keeps whatever visibility it
                            // had.
                            IsPresenceChnged = MobilePresence(IsPresenceChnged, userName);
                        }
                        else
                        {
                            // On a repeated mobile update the banner is cleared and hidden rather
                            // than left alone. Because the text is then empty, the next mobile
                            // update no longer matches and redraws. Successive mobile updates
                            // therefore alternate between redraw and clear.
                            IsPresenceChnged = false;
                            // Invoke blocks until the UI thread has run these two writes. All
                            // other control writes in this method run directly on the calling
                            // thread.
                            chatScreen.Dispatcher.Invoke(() =>
                            {
                                chatScreen.txtStatusMessage.Text = string.Empty;
                                chatScreen.gridStatusMessage.Visibility = System.Windows.Visibility.Hidden;
                            });
                        }
                        // Tag keeps the raw strActiveAt alongside the formatted text.
                        chatScreen.txtChatUserActiveAt.Tag = strActiveAt;
                        chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
                        chatScreen.txtChatUserActiveAt.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if (pstatusText.ToLower() == "Busy".ToLower())
                    {
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0} has changed presence to 'Busy'. Any message sent by you will be delivered, however {1} may not respond right away.", userName, userName))
                        {
                            BusyPresence(userName);
                        }
                        else
                        {
                            IsPresenceChnged = false;
                        }
                        // Busy updates the label text but, unlike Idle and Mobile, does not set
                        // its Visibility.
                        chatScreen.txtChatUserActiveAt.Tag = strActiveAt;
                        chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
                       
                    }
                    else if (pstatusText.ToLower() == "Idle".ToLower())
                    {
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0}'s computer seems to be 'Idle' and may not be able to respond right away to your messages.", userName))
                        {
                            IdlePresence(userName);
                        }
                        else
                        {
                            IsPresenceChnged = false;
                        }
                        chatScreen.txtChatUserActiveAt.Tag = strActiveAt;
                        chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
                        chatScreen.txtChatUserActiveAt.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        //Check Offline status message already.
                        if (chatScreen.txtStatusMessage.Text != string.Format("{0} is currently 'Offline' and can not receive IM. Messages sent by you now will be delivered when {1} comes back online.", userName, userName))
                        {
                            OfflinePresence(userName);
                        }
                        else
                        {
                            IsPresenceChnged = false;
                        }
                        chatScreen.txtChatUserActiveAt.Tag = strActiveAt;
                        // A missing or '0' active-at value hides the label. Any other value is
                        // formatted and shown.
                        if (string.IsNullOrEmpty(strActiveAt) || strActiveAt == "0")
                        {
                            chatScreen.txtChatUserActiveAt.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            chatScreen.txtChatUserActiveAt.Visibility = System.Windows.Visibility.Visible;
                            chatScreen.txtChatUserActiveAt.Text = string.Format("Active {0}", SeldaTra.Helper.formatMessegeTime(strActiveAt));
                        }

                    }
                    // Set only when a helper actually redrew. It stays false after MobilePresence
                    // because of that helper's return value.
                    if (IsPresenceChnged)
                    {
                        // Any non-Online change stops a still-running hide timer, so a timer
                        // started by an earlier Online change is halted. Online keeps the timer
                        // its helper just started.
                        if (pstatusText.ToLower() != "Online".ToLower())
                        {
                            // Check Presence messge timer enable or disable.
                            if (chatScreen.ChatStatusMessageGridHideTimer.IsEnabled)
                            {
                                chatScreen.ChatStatusMessageGridHideTimer.Stop();
                            }
                        }
                        //Show Presence status according showpresencepopup
                        if (showPresencePopup)
                        {
                            // The banner is made visible only on request. With showPresencePopup
                            // false, the new text and colors are set but the grid keeps its
                            // current visibility.
                            chatScreen.gridStatusMessage.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    
                    // Checked last, so it overrides every branch above: an empty presence string
                    // hides the active-at label whatever the status.
                    if(string.IsNullOrEmpty(strPresenceString)){
                        chatScreen.txtChatUserActiveAt.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception, including the null cases above, is logged with message and
                // stack trace and not rethrown. A failure midway can leave the display partly
                // changed.
                SeldaTra.Helper.WriteToLogFile("SetPresenceData.cs SetPresenceImage ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// SET OFFLINE PRESENCE
        /// </summary>
        /// <param name="userName">userName</param>
        private void OfflinePresence(string userName)
        {
            // Offline uses one image for the screen icon, the tab header and the banner.
            chatScreen.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_offline.png", UriKind.Absolute);
            TabItem tbitem = chatScreen.Parent as TabItem;
            if (tbitem != null)
            {
                // The tab icon changes only when the screen's parent is a TabItem whose header is
                // a TabScreenHeader and the conversation exists. Offline also requires the
                // conversation's userID to differ from '#NEW#', a check the other helpers do not
                // make.
                if (chatScreen.conversation != null && chatScreen.conversation.userID != "#NEW#")
                {
                    TabScreenHeader header = tbitem.Header as TabScreenHeader;
                    if (header != null)
                    {
                        header.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_offline.png", UriKind.Absolute);
                    }
                }
            }
            chatScreen.imgStatus.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality"));
            chatScreen.txtStatusMessage.Text = string.Format("{0} is currently 'Offline' and can not receive IM. Messages sent by you now will be delivered when {1} comes back online.", userName, userName);
            chatScreen.imgstausgridMessage.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_offline.png", UriKind.Absolute);
            chatScreen.imgStatus.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality"));
            // FindResource throws when a key is missing, and that exception reaches the catch in
            // SetPresenceImage.
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("OfflineGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("OfflineBorderColor");
        }

        /// <summary>
        /// SET IDLE PRESENCE
        /// </summary>
        /// <param name="userName">userName</param>
        private void IdlePresence(string userName)
        {
            chatScreen.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_idle.png", UriKind.Absolute);
            TabItem tbitem = chatScreen.Parent as TabItem;
            if (tbitem != null)
            {
                if (chatScreen.conversation != null)
                {
                    TabScreenHeader header = tbitem.Header as TabScreenHeader;
                    if (header != null)
                    {
                        header.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_idle.png", UriKind.Absolute);
                    }
                }
            }
            chatScreen.imgStatus.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality"));
            // SetPresenceImage compares against this exact text to detect a repeated Idle update,
            // so both format strings must change together.
            chatScreen.txtStatusMessage.Text = string.Format("{0}'s computer seems to be 'Idle' and may not be able to respond right away to your messages.", userName);
            chatScreen.imgstausgridMessage.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_idle.png", UriKind.Absolute);
            chatScreen.imgstausgridMessage.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality"));
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("IdleGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("IdleBorderColor");
        }

        /// <summary>
        /// SET BUSY PRESENCE
        /// </summary>
        /// <param name="userName">userName</param>
        private void BusyPresence(string userName)
        {
            chatScreen.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_busy.png", UriKind.Absolute);
            TabItem tbitem = chatScreen.Parent as TabItem;
            if (tbitem != null)
            {
                if (chatScreen.conversation != null)
                {
                    TabScreenHeader header = tbitem.Header as TabScreenHeader;
                    if (header != null)
                    {
                        header.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_busy.png", UriKind.Absolute);
                    }
                }
            }
            // The Busy text here must stay identical to the one SetPresenceImage checks for
            // repeats.
            chatScreen.imgStatus.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality")); chatScreen.txtStatusMessage.Text = string.Format("{0} has changed presence to 'Busy'. Any message sent by you will be delivered, however {1} may not respond right away.", userName, userName);
            chatScreen.imgstausgridMessage.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_busy.png", UriKind.Absolute);
            chatScreen.imgstausgridMessage.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality"));
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("BusyGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("BusyBorderColor");
        }

        /// <summary>
        /// SET MOBILE PRESENCE
        /// </summary>
        /// <param name="IsPresenceChnged">IsPresenceChnged</param>
        /// <param name="userName">userName</param>
        private bool MobilePresence(bool IsPresenceChnged, string userName)
        {
            chatScreen.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_mobile.png", UriKind.Absolute);
            TabItem tbitem = chatScreen.Parent as TabItem;
            if (tbitem != null)
            {
                if (chatScreen.conversation != null)
                {
                    TabScreenHeader header = tbitem.Header as TabScreenHeader;
                    if (header != null)
                    {
                        header.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_mobile.png", UriKind.Absolute);
                    }
                }
            }
            chatScreen.imgStatus.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality"));
            chatScreen.txtStatusMessage.Text = string.Format("{0} is presently 'Online On Mobile'. Any messages sent by you will be sent over the mobile notification channel. We will deliver your messages again when {1} comes online.", userName, userName);
            chatScreen.imgstausgridMessage.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_mobile.png", UriKind.Absolute);
            chatScreen.imgstausgridMessage.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality"));
            // Mobile reuses the Offline banner colors rather than keys of its own.
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("OfflineGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("OfflineBorderColor");
            // The assignment changes only the local parameter. The caller sees the returned value,
            // which is always false.
            return IsPresenceChnged = false;
        }

        /// <summary>
        /// SET Online Presence
        /// </summary>
        /// <param name="userName"></param>
        private void OnlinePresence(string userName)
        {
            chatScreen.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_online.png", UriKind.Absolute);
            chatScreen.imgStatus.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality"));
            TabItem tbitem = chatScreen.Parent as TabItem;
            if (tbitem != null)
            {
                if (chatScreen.conversation != null)
                {
                    TabScreenHeader header = tbitem.Header as TabScreenHeader;
                    if (header != null)
                    {
                        header.imgStatus.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_online.png", UriKind.Absolute);
                    }
                }
            }
            chatScreen.gridStatusMessage.Background = (SolidColorBrush)chatScreen.FindResource("OnlineGridColor");
            chatScreen.gridStatusMessage.BorderBrush = (SolidColorBrush)chatScreen.FindResource("OnlineBorderColor");
            chatScreen.txtStatusMessage.Text = string.Format("{0} is now 'Online'", userName);
            // The hide timer starts on each Online redraw. SetPresenceImage stops it on the next
            // non-Online change.
            chatScreen.ChatStatusMessageGridHideTimer.Start();
            chatScreen.imgstausgridMessage.Source = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_online.png", UriKind.Absolute);
            chatScreen.imgstausgridMessage.Style = (Style)(chatScreen.FindResource("Image14StyleHighQuality"));
        }
    }
}
