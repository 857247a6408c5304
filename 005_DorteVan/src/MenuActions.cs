/*
 * Drives the menus of one chat screen and carries out what those menus do. The constructor stores
 * the screen, and every method then reads or changes that screen's controls and its conversation
 * object, which is the only state the methods share. The visibility methods choose items from the
 * conversation's type, sub_type and mute flag and from the current site's domain settings, while
 * the mute and unmute helpers dim or restore the items that stay inert while a conversation is
 * muted. Server actions build a JSON service connector, run the request on a worker or queue it on
 * the dispatcher, and post UI changes back through the dispatcher. Whenever a response holds an
 * "error" table and the main frame reports the domain suspended or the user deactivated, a logout
 * starts and the server's message replaces the usual result. The remaining methods swap each menu
 * item's icon between a normal image and a hover image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DorteVan.Data;
using DorteVan.WPFWindow;
using SeldaTra;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace DorteVan
{
    /// <summary>
    /// Has no state of its own beyond the screen it acts on, so one instance per chat screen is
    /// enough and all results show up as changes to that screen's controls.
    /// </summary>
    public class MenuActions
    {
        /// <summary>
        /// Set once by the constructor and never reassigned; most public methods test it for null
        /// and do nothing at all when it is null, while the private helpers and the service-call
        /// methods use it without that test.
        /// </summary>
        ChatScreen chatScreen;
        /// <summary>
        /// Only stores the screen; nothing is read from it until a menu method is called, so the
        /// screen may still be initialising when this runs.
        /// </summary>
        public MenuActions(ChatScreen chatScreen)
        {
            this.chatScreen =chatScreen;
        }

        /// <summary>
        /// Sets up the menu of the screen for the given conversation: team-like types ("groupchat"
        /// and "huddle") hide the direct-chat menu grid, "chat" shows it and arranges the follow
        /// and create-group items, and any other type leaves every menu as it was. Errors are only
        /// logged, so a failure part way leaves the earlier steps applied.
        /// </summary>
        public void CheckMenu(ConversationData conversation, MainFrame mainFrameControl)
        {
            try
            {
                // With no screen there are no controls to change, so the whole method becomes a
                // no-op.
                if (chatScreen != null)
                {
                    // Type strings are compared case-sensitively, so "GroupChat" would fall
                    // through to neither branch.
                    if (conversation.type == "groupchat" || conversation.type == "huddle")
                    {
                        this.chatScreen.gridMoreMenuchat.Visibility = System.Windows.Visibility.Collapsed;

                        // True from the screen's group check means the delete-message item is
                        // hidden; any false result, including the default false on an unknown
                        // setting, shows it.
                        if(chatScreen.CheckDeleteMenuGroupSetting())
                            this.chatScreen.mnuDeleteMessage.Visibility = Visibility.Collapsed;
                        else
                              this.chatScreen.mnuDeleteMessage.Visibility = Visibility.Visible;

                    }
                    // create group conversation menu only should be shown for the direct chat
                    else if (conversation.type == "chat")
                    {
                        // Direct chats use the separate gridMoreMenuchat menu, whose items are the
                        // underscore-prefixed controls such as _mnuDeleteMessage.
                        this.chatScreen.gridMoreMenuchat.Visibility = System.Windows.Visibility.Visible;
                        // When the contact is already followed there is nothing to offer, so the
                        // follow item is hidden and create-group takes the bottom-item style in
                        // its place.
                        if (HelperClasses.ContactCardHelper.GetFollow(conversation.userID, mainFrameControl))
                        {
                            this.chatScreen.mnuFollow.Visibility = System.Windows.Visibility.Collapsed;
                            // Bottom style goes to whichever item is last visible; the else branch
                            // below gives it to mnuFollow instead.
                            chatScreen.SetBottomMenuItem(chatScreen._mnuCreateGroupConversation);
                        }
                        else
                        {
                            // Create-group keeps the simple style here because mnuFollow now sits
                            // below it as the bottom item.
                            chatScreen.SetSimpleMenuItem(chatScreen._mnuCreateGroupConversation);
                            chatScreen.SetBottomMenuItem(chatScreen.mnuFollow);
                            // ToUpper makes "g" and "G" both count; the follow item stays hidden
                            // for that user type. A null user_type throws here, the outer catch
                            // logs it, and the delete-message step below is then skipped.
                            if(conversation.user_type.ToUpper()=="G"){
                                 this.chatScreen.mnuFollow.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else{
                                this.chatScreen.mnuFollow.Visibility = System.Windows.Visibility.Visible;
                            }
                        }
                        // Uses the direct-chat setting and changes _mnuDeleteMessage, the copy of
                        // the item that lives in the direct-chat menu.
                        if (chatScreen.CheckDeleteMenuChatSetting())
                            this.chatScreen._mnuDeleteMessage.Visibility = Visibility.Collapsed;
                        else
                              this.chatScreen._mnuDeleteMessage.Visibility = Visibility.Visible;
                    }
                }
             }
            catch (Exception ex)
            {
                // Any failure in the steps above ends up only in the debug log; the menu keeps
                // whatever state had been reached.
                Helper.WriteToLogFile("CheckMenu.cs CheckMenu" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Returns true when the direct-chat delete-message item must be hidden. Domain setting "U"
        /// gives false, "N" gives true, and any other value, a null screen or an exception all give
        /// the default false. Example: a setting of "n" becomes "N" through ToUpper and returns
        /// true.
        /// </summary>
        public bool CheckDeleteMenuChatSetting()
        {

            try
            {
                // The null check comes before any access, so a missing screen reaches the final
                // return false.
                if (chatScreen != null)
                {
                    // ToUpper makes the comparison case-insensitive; a null domain setting throws,
                    // is logged, and the method returns false.
                    if (chatScreen.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "U")
                        return false;

                    // Checked after "U", but the two values cannot both match, so the order does
                    // not change the result.
                    if (chatScreen.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "N")
                        return true;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckMenu.cs CheckMenu" + ex.Message, LoggingLevel.DEBUG);
            }
            // Reached for every value other than "U" or "N" and after any exception, so unknown
            // settings leave the item visible.
            return false;
        }

        /// <summary>
        /// Returns true when the team delete-message item must be hidden. Setting "N" hides it for
        /// everyone; setting "A" hides it for everyone except a user of type "S" and the
        /// conversation's creator; any other value, a null screen or an exception returns false.
        /// Example: setting "a", userType "m" and a creator id different from the user's gives
        /// true.
        /// </summary>
        public bool CheckDeleteMenuGroupSetting()
        {

            try
            {
                // All checks below read MainFrameControl.CurrentSite and the screen's
                // conversation, so both have to be loaded before this is called.
                if (chatScreen != null)
                {

                    // The "A" setting needs both the user type and the creator id, so it is tested
                    // before the simple "N" case.
                    if (chatScreen.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "A")
                    {
                        // Either condition alone is enough to keep the item: user type "S" in any
                        // letter case, or being the creator of the conversation.
                        if (chatScreen.MainFrameControl.CurrentSite.userType.ToUpper() == "S" || chatScreen.conversation.creator_id == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                            return false;
                        else
                            return true;
                    }

                    // "N" hides the item no matter who the user is.
                    if (chatScreen.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "N")
                        return true;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckMenu.cs CheckDeleteMenuGroupSetting" + ex.Message, LoggingLevel.DEBUG);
            }
            // Falls through here for every other setting value and after an exception, leaving the
            // item visible.
            return false;
        }

        /// <summary>
        /// Marks the conversation as muted and makes the rename, set-picture and leave items look
        /// inactive with 0.3 opacity and an explanatory tooltip. RenameChat, SetGroupPictureChat
        /// and LeaveClick each check conversation.mute and do nothing while it is true, so these
        /// items stop working without being disabled. SetAfterUnMuteMenuItem undoes every step.
        /// </summary>
        public void SetAfterMuteMenuItem()
        {

            try
            {
                if (chatScreen != null)
                {
                    // Shifts the conversation name 35 units to the right; the unmute method sets
                    // the padding back to 0, so the two values must be changed together.
                    chatScreen.txtChatUserName.Padding = new System.Windows.Thickness(35, 0, 0, 0);

                    // The flag is written only when a conversation is loaded; without one only the
                    // visual changes happen.
                    if (chatScreen.conversation!=null)
                    {
                        chatScreen.conversation.mute = true;
                    }

                    // Rename and set-picture dim only their image controls, while the leave item
                    // below dims the whole item.
                    chatScreen.mnuRenameChatImg.Opacity = 0.3;
                    // The same tooltip text goes on all three blocked items so the user learns why
                    // a click does nothing.
                    chatScreen.mnuRenameChat.ToolTip = "Unmute Conversation to activate";
                    // Set true here and cleared in SetAfterUnMuteMenuItem, so the flag always
                    // mirrors the mute state for these three items.
                    chatScreen.mnuRenameChat.IsManipulationEnabled = true;


                    // Same treatment as rename: tooltip, dimmed image, flag set.
                    chatScreen.mnuSetGroupPicture.ToolTip = "Unmute Conversation to activate";
                    chatScreen.mnuSetGroupPictureImg.Opacity = 0.3;
                    chatScreen.mnuSetGroupPicture.IsManipulationEnabled = true;


                    // Leave has no separate image control here, so the opacity goes on the item
                    // itself.
                    chatScreen.mnuLeaveChat.ToolTip = "Unmute Conversation to activate";
                    // Restored to 1 by SetAfterUnMuteMenuItem.
                    chatScreen.mnuLeaveChat.Opacity = 0.3;
                    chatScreen.mnuLeaveChat.IsManipulationEnabled = true;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckMenu.cs SetAfterMuteMenuItem" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Reverses SetAfterMuteMenuItem: clears the mute flag, removes the tooltips, restores full
        /// opacity and resets the styles of the three blocked items. Unlike the mute method it
        /// reads conversation without a null check, so with no conversation it throws after the
        /// padding reset and the remaining items stay dimmed, with the error logged.
        /// </summary>
        public void SetAfterUnMuteMenuItem()
        {
            try
            {
                if (chatScreen != null)
                {
                    // Undoes the 35-unit left padding added while muted.
                    chatScreen.txtChatUserName.Padding = new System.Windows.Thickness(0, 0, 0, 0);

                    // After this RenameChat, SetGroupPictureChat and LeaveClick act on clicks
                    // again.
                    chatScreen.conversation.mute = false;
                    chatScreen.mnuRenameChat.IsManipulationEnabled = false;
                    chatScreen.mnuRenameChat.ToolTip = null;
                    chatScreen.mnuRenameChatImg.Opacity = 1;
                    // FindResource throws when the key is missing, which would stop the method
                    // here and leave the later items still dimmed.
                    chatScreen.mnuRenameChat.Style = (Style)chatScreen.FindResource("SimpleMenuItem");

                    chatScreen.mnuSetGroupPicture.IsManipulationEnabled = false;
                    chatScreen.mnuSetGroupPicture.ToolTip = null;
                    chatScreen.mnuSetGroupPictureImg.Opacity = 1;
                    chatScreen.mnuSetGroupPicture.Style = (Style)chatScreen.FindResource("SimpleMenuItem");

                    chatScreen.mnuLeaveChat.IsManipulationEnabled = false;
                    chatScreen.mnuLeaveChat.ToolTip = null;
                    chatScreen.mnuLeaveChat.Opacity = 1;
                    // Leave gets the single-item style rather than SimpleMenuItem, matching how
                    // setMoreMenuVisibility and LeaveClick treat the lone remaining items.
                    chatScreen.mnuLeaveChat.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckMenu.cs SetAfterUnMuteMenuItem" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Takes a list of member ids that were added or removed; when the current user's own id is
        /// among them and the send box is still enabled, the team-management items are hidden and
        /// the send box is disabled. Example: "12, 34;56" splits on commas, semicolons and spaces
        /// into "12", "34" and "56", so user id "34" matches while "3" does not, because whole
        /// entries are compared, not substrings. A null argument throws at Split and is only
        /// logged.
        /// </summary>
        public void setMenuBaseOnRemoveIDs(string addedOrRemoveIDs)
        {
            try
            {
                // Without a screen the list is never parsed.
                if (chatScreen != null)
                {

                    // The IDs are split into single entries, so only the user's own id matches.
                    // The gridSendBox.IsEnabled check means this block runs at most once, because
                    // it disables that box itself.
                    if (addedOrRemoveIDs != string.Empty && Array.IndexOf(addedOrRemoveIDs.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries), chatScreen.MainFrameControl.CurrentSite.UserPrimaryID) >= 0 && chatScreen.gridSendBox.IsEnabled)
                    {

                        // Hides leave, rename, mute, set-picture, the team list and refresh, the
                        // items that only make sense for a member of the team; LeaveClick hides a
                        // larger set of items after a successful leave.
                        chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                        chatScreen.mnuRenameChat.Visibility = Visibility.Collapsed;
                        chatScreen.mnuMuteConvo.Visibility = Visibility.Collapsed;
                        chatScreen.mnuSetGroupPicture.Visibility = Visibility.Collapsed;
                        chatScreen.btnTeamList.Visibility = Visibility.Collapsed;
                        chatScreen.mnuRefreshChat.Visibility = Visibility.Collapsed;


                        // Disabling the send box stops new messages and, through the IsEnabled
                        // test above, keeps a second matching list from running this block again.
                        chatScreen.gridSendBox.IsEnabled = false;
                        // With most items gone, copy-chat takes the single-item style, the same
                        // one LeaveClick and ConversationHuddleChat give it.
                        chatScreen.mnuCopyChat.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckMenu.cs setMenuBaseOnRemoveIDs" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// True builds the team menu (gridMoreMenu) for the current conversation; false switches
        /// back to the direct-chat menu and hides the team menu. Within the team path, huddles are
        /// handed to ConversationHuddleChat and all other team conversations get rename, leave,
        /// picture and mute items set from sub_type, creator and mute state.
        /// </summary>
        public void setMoreMenuVisibility(bool flag)
        {

            try
            {
                if (chatScreen != null)
                {
                    // Every step inside this branch reads chatScreen.conversation, so a
                    // conversation must be loaded before passing true.
                    if (flag)
                    {
                        // check if Team image is default
                        if (chatScreen.MainFrameControl.chatColleaguesListControl.SetHasDefaultPhotoFlag(chatScreen.conversation.id, chatScreen.conversation.type))
                            chatScreen.mnuSetGroupPicture.Header = " Set Team Picture";
                        else
                            chatScreen.mnuSetGroupPicture.Header = " Change Team Picture";

                        // Huddles get their own reduced menu and skip every step below, including
                        // the mute handling.
                        if (chatScreen.conversation.type == "huddle")
                        {
                            ConversationHuddleChat();

                        }
                        else
                        {
                            // The two menu grids are alternatives: showing one hides the other,
                            // matching the false branch at the end.
                            chatScreen.gridMoreMenuchat.Visibility = System.Windows.Visibility.Collapsed;
                            chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;

                            // Case-sensitive comparison: only the exact text "ADHOC" enables
                            // renaming.
                            if (chatScreen.conversation.sub_type == "ADHOC")
                                chatScreen.mnuRenameChat.Visibility = System.Windows.Visibility.Visible;
                            else
                                chatScreen.mnuRenameChat.Visibility = System.Windows.Visibility.Collapsed;

                            // Same sub_type test again; ADHOC teams decide the leave item by
                            // creator, other teams lose picture and leave altogether.
                            if (chatScreen.conversation.sub_type == "ADHOC")
                            {
                                // The creator of an ADHOC team does not get the leave item; every
                                // other member does.
                                if (chatScreen.conversation.creator_id == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                                    chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                                else
                                    chatScreen.mnuLeaveChat.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                // With set-picture and leave hidden, mute becomes the last item,
                                // so it takes the bottom-item style.
                                chatScreen.mnuMuteConvo.Style = (Style)chatScreen.FindResource("SimpleBottomMenuItem");
                                chatScreen.mnuSetGroupPicture.Visibility = Visibility.Collapsed;
                                chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                            }


                            // The mute flag from the server decides which of the two menu states
                            // is built; ConversationMute also calls SetAfterMuteMenuItem.
                            if (chatScreen.conversation.mute == true)
                            {
                                ConversationMute();
                            }
                            else
                            {
                                // The unmuted state hides the mute indicator grid that
                                // ConversationMute shows.
                                chatScreen.gridMuteConvo.Visibility = Visibility.Collapsed;

                                // This exact header text is what MuteConvo and the mute hover
                                // handlers compare against, so the strings must stay identical.
                                chatScreen.mnuMuteConvo.Header = "Mute Conversation";

                                chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute.png");

                                // Also clears conversation.mute and restores the three blocked
                                // items, so calling it on an already unmuted conversation is
                                // harmless.
                                SetAfterUnMuteMenuItem();
                            }
                        }
                    }
                    else
                    {
                        // Direct-chat mode: none of the team items are touched, only which grid is
                        // visible.
                        chatScreen.gridMoreMenuchat.Visibility = System.Windows.Visibility.Visible;
                        chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
          
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckMenu.cs setMenuBaseOnRemoveIDs" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Builds the huddle menu: hides refresh, rename, picture, leave, invite setting and mute,
        /// leaves copy-chat as the single item and shows the team menu grid. No null check on
        /// chatScreen; it relies on setMoreMenuVisibility having already checked it.
        /// </summary>
        void ConversationHuddleChat()
        {
            try
            {
                // Huddles use the team grid, so the direct-chat grid is hidden first.
                chatScreen.gridMoreMenuchat.Visibility = Visibility.Collapsed;
                chatScreen.mnuRefreshChat.Visibility = Visibility.Collapsed;
                chatScreen.mnuRenameChat.Visibility = Visibility.Collapsed;
                chatScreen.mnuSetGroupPicture.Visibility = Visibility.Collapsed;
                chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                chatScreen.mnuSettingInvite.Visibility = Visibility.Collapsed;
                chatScreen.mnuMuteConvo.Visibility = Visibility.Collapsed;
                // Copy-chat is what remains in the huddle menu, so it gets the single-item style.
                chatScreen.mnuCopyChat.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");

                // Shown last so the menu appears only after all hidden items are already
                // collapsed.
                chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckMenu.cs ConversationHuddleChat" + ex.Message, LoggingLevel.DEBUG);
            }
        }
        /// <summary>
        /// Builds the muted state: shows the mute indicator, switches the mute item to its unmute
        /// header and icon, writes the indicator tooltip from conversation.mute_end_time, then dims
        /// the blocked items. The end time is read as a number when possible and shown formatted;
        /// otherwise its raw text is shown.
        /// </summary>
        void ConversationMute()
        {
            try
            {
                // This indicator is hidden again by UnmuteConversation and GridUnMuteConvo.
                chatScreen.gridMuteConvo.Visibility = System.Windows.Visibility.Visible;

                // MuteConvo sees this header and runs the unmute request on the next click.
                chatScreen.mnuMuteConvo.Header = "Unmute Conversation";

                chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/unmute.png");

                // Placeholder value; it is used for display only when the parse below succeeds and
                // tempFlag becomes true.
                DateTime muteEndTime = System.DateTime.Now;
                string muteDateString = chatScreen.conversation.mute_end_time;
                bool tempFlag = false;

                try
                {
                    // A successful long.Parse turns the server value into a DateTime through
                    // Helper.GetDateTime; a non-numeric, empty or null value throws and is caught
                    // just below.
                    muteEndTime = Helper.GetDateTime(long.Parse(chatScreen.conversation.mute_end_time));
                    tempFlag = true;
                }
                catch (Exception)
                {
                    // On a failed parse the raw text stays in use and tempFlag stays false.
                    muteDateString = chatScreen.conversation.mute_end_time;
                }

                // An empty string or "0" means no end time is known, so the tooltip names no date.
                // Example: "0" parses as a number but still takes the else branch.
                if (chatScreen.conversation.mute_end_time != string.Empty && chatScreen.conversation.mute_end_time != "0")
                {
                    // Parsed values are shown as, for example, "Mar 5, 3:07 PM" with the "MMM d,
                    // h:mm tt" pattern in the current culture; unparsed values are shown as
                    // received.
                    if (tempFlag == true)
                        muteDateString = muteEndTime.ToString("MMM d, h:mm tt");
                    else
                        muteDateString = chatScreen.conversation.mute_end_time;

                    // Tooltip on the mute indicator image, not on the menu item.
                    chatScreen.imageMute.ToolTip = string.Format("This conversation is muted until {0}", muteDateString);

                }
                else
                {

                    // Used when no end time is set.
                    chatScreen.imageMute.ToolTip = "This conversation is muted";
                }


                // Runs after the header and icon switch; it also sets conversation.mute to true.
                SetAfterMuteMenuItem();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckMenu.cs ConversationMute" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        #region "Common Region of menus"

        /// <summary>
        /// Copies the whole visible conversation to the clipboard as plain text, one line per list
        /// item. The loop runs later on the UI thread through Dispatcher.BeginInvoke, so this
        /// method returns before anything is copied. Sent and received messages, date separators
        /// and system messages each get their own line format; any other item type is skipped. The
        /// clipboard is only written when the list holds more than one item.
        /// </summary>
        public void ImgCopyChat_MouseLeftButtonDown()
        {

            try
            {
                if (chatScreen != null)
                {
                    // Called before and after copying so the team-member background is reset
                    // whatever happened in between.
                    chatScreen.setTeamMemberBackground(false);

                    string strSendMessage = string.Empty;
                    string strReceiveMessage = string.Empty;
                    StringBuilder strCopyText = new StringBuilder();
                    // The collection reference is captured here and read only when the queued
                    // delegate runs, so it reflects the list as it is at that later moment.
                    ItemCollection listBoxitemCollection = chatScreen.ChatListBox.Items;

                    // The lambda takes no arguments; everything it needs comes from the captured
                    // locals and chatScreen.
                    chatScreen.Dispatcher.BeginInvoke((MainFrame.UpdateDelegate)(() =>
                    {
                        bool flag = false;
                        string shareMessage = string.Empty;

                        // Items are read in display order, so the text keeps the conversation's
                        // order including separators.
                        for (int i = 0; i < listBoxitemCollection.Count; i++)
                        {
                            // flag marks that the current item has been handled, so the later type
                            // checks are skipped once one type matches.
                            flag = false;
                            string[] arrMessages = null;
                            shareMessage = string.Empty;
                            //checked the message is send or receive
                            if (listBoxitemCollection[i] is UC_ChatSendMessageControl)
                            {
                                // Sent messages carry the current user's own name, taken from the
                                // site, not from the control.
                                flag = true;
                                UC_ChatSendMessageControl ucChatSend = listBoxitemCollection[i] as UC_ChatSendMessageControl;
                                // The time text is split on single spaces and tokens 2 and 3 are
                                // joined without a space to form the stamp. Example: "Today at
                                // 10:42 AM" gives four tokens and the stamp [10:42AM].
                                arrMessages = System.Text.RegularExpressions.Regex.Split(ucChatSend.txtchatSendTime.Text, " ");
                                // Sent messages whose time text has three tokens or fewer are
                                // skipped entirely; received messages are padded instead.
                                if (arrMessages.Length > 3)
                                {
                                    // An empty share text means an ordinary message, whose content
                                    // comes from the rich text block.
                                    if (ucChatSend.txtchatSendShareMessage.Text == string.Empty)
                                    {
                                        // Format is "name [time] : text"; the user name passes
                                        // through Helper.GetSpecialCharactersFromString first.
                                        strSendMessage = string.Format("{0} [{1}] : {2}", Helper.GetSpecialCharactersFromString(chatScreen.MainFrameControl.CurrentSite.UserName), arrMessages[2] + arrMessages[3], Helper.StringFromRichTextBox(ucChatSend.txtSendBlock));
                                    }
                                    else
                                    {
                                        // A share text holds an HTML anchor; the two branches
                                        // below turn a join link or a download link into readable
                                        // text.
                                        shareMessage = ucChatSend.txtchatSendShareMessage.Text;
                                        // Join links are rebuilt as "prefix Click to join - site
                                        // URL + path".
                                        if (shareMessage.Contains("Click here</a> to join"))
                                        {
                                            // Removing the opening of the anchor leaves the link
                                            // target right after the text that precedes it.
                                            shareMessage = shareMessage.Replace("<a target='_blank' href=\"", string.Empty);
                                            string repalceString = string.Empty;
                                            string replaceText = string.Empty;

                                            // The split needs the first '.' to come before the
                                            // first '>'; otherwise the length computed below is
                                            // negative and Substring throws.
                                            int dotIndex = shareMessage.IndexOf('.');
                                            int greterSignIndex = shareMessage.IndexOf('>');
                                            // Everything up to and including the first '.' is kept
                                            // as the lead-in sentence.
                                            repalceString = shareMessage.Substring(0, dotIndex + 1);
                                            // Takes the text after the dot up to one character
                                            // before '>', dropping the closing quote. Example:
                                            // "Meeting started./h/42\">Click here</a> to join" has
                                            // '.' at 15 and '>' at 22, so the length is 22 - 17 =
                                            // 5 and the result is "/h/42".
                                            replaceText = shareMessage.Substring(dotIndex + 1, (greterSignIndex - (dotIndex + 2)));
                                            // The site URL is the base for the join path cut out
                                            // above.
                                            var domainURL = chatScreen.MainFrameControl.CurrentSite.URL;
                                            if (!domainURL.StartsWith("http"))
                                            {
                                                domainURL = "https://" + chatScreen.MainFrameControl.CurrentSite.URL;
                                            }
                                            repalceString = repalceString + " Click to join - " + domainURL + replaceText;
                                            // Share lines end with "\r\n" so the next item starts
                                            // on a new line.
                                            strSendMessage = string.Format("{0} [{1}] : {2}", Helper.GetSpecialCharactersFromString(chatScreen.MainFrameControl.CurrentSite.UserName), arrMessages[2] + arrMessages[3], repalceString) + "\r\n";
                                        }
                                        else
                                        {
                                            // Download links keep their target URL inline:
                                            // removing the anchor opening and its closing text
                                            // leaves only the surrounding text and the address.
                                            shareMessage = shareMessage.Replace("<a target='_blank' href=\"", string.Empty);
                                            // The closing text must match exactly, including the
                                            // leading space before "Click"; any other wording
                                            // stays in the copied text.
                                            shareMessage = shareMessage.Replace("\"> Click here</a> to download", string.Empty);
                                            strSendMessage = string.Format("{0} [{1}] : {2}", chatScreen.MainFrameControl.CurrentSite.UserName, (arrMessages[2] + arrMessages[3]), shareMessage) + "\r\n";
                                        }
                                    }

                                    // Appended only when the time text had more than three tokens.
                                    strCopyText.Append(strSendMessage);
                                }
                            }
                            // Skipped when the item was already handled as a sent message.
                            if (!flag)
                            {
                                // Received messages are handled like sent ones, but the sender
                                // name comes from the control's txtchatUseName.
                                if (listBoxitemCollection[i] is UC_ChatReceiveMessageControl)
                                {
                                    flag = true;
                                    // After the padding below, arrMessages[2] and arrMessages[3]
                                    // always exist, and any padded slot is null, which joins as
                                    // empty text.
                                    UC_ChatReceiveMessageControl ucChatReceive = listBoxitemCollection[i] as UC_ChatReceiveMessageControl;
                                    // A short time text is padded to four tokens, so the missing
                                    // time parts are copied as empty text.
                                    arrMessages = System.Text.RegularExpressions.Regex.Split(ucChatReceive.txtchatReceiveTime.Text, " ");
                                    if (arrMessages.Length < 4)
                                        Array.Resize(ref arrMessages, 4);
                                    // Same plain-or-share split as for sent messages.
                                    if (ucChatReceive.txtchatReceiveShareMessage.Text == string.Empty)
                                    {
                                        // Example: a time text of "Yesterday" is one token, padded
                                        // to four, so the stamp shows as [].
                                        strReceiveMessage = string.Format("{0} [{1}] : {2}", ucChatReceive.txtchatUseName.Text, (arrMessages[2] + arrMessages[3]), Helper.StringFromRichTextBox(ucChatReceive.txtReceiveBlock));
                                    }
                                    else
                                    {
                                        // From here the join and download handling repeats the
                                        // sent-message steps, with the sender's name instead of
                                        // the user's.
                                        shareMessage = ucChatReceive.txtchatReceiveShareMessage.Text;

                                        // The same '.' before '>' requirement holds here.
                                        if (shareMessage.Contains("Click here</a> to join"))
                                        {
                                            shareMessage = shareMessage.Replace("<a target='_blank' href=\"", string.Empty);
                                            string repalceString = string.Empty;
                                            string replaceText = string.Empty;

                                            // Indexes are taken after the anchor opening has been
                                            // removed, as in the sent branch.
                                            int dotIndex = shareMessage.IndexOf('.');
                                            int greterSignIndex = shareMessage.IndexOf('>');
                                            repalceString = shareMessage.Substring(0, dotIndex + 1);
                                            // Same length rule as the sent branch: greterSignIndex
                                            // - dotIndex - 2 characters.
                                            replaceText = shareMessage.Substring(dotIndex + 1, (greterSignIndex - (dotIndex + 2)));
                                            var domainURL = chatScreen.MainFrameControl.CurrentSite.URL;
                                            if (!domainURL.StartsWith("http"))
                                            {
                                                domainURL = "https://" + chatScreen.MainFrameControl.CurrentSite.URL;
                                            }
                                            repalceString = repalceString + " Click to join - " + domainURL + replaceText;
                                            // Sender name from the control is used as shown,
                                            // without the special-character conversion applied to
                                            // the user's own name.
                                            strReceiveMessage = string.Format("{0} [{1}] : {2}", ucChatReceive.txtchatUseName.Text, (arrMessages[2] + arrMessages[3]), repalceString) + "\r\n";
                                        }
                                        else
                                        {
                                            // Download link: only the anchor markup is removed, so
                                            // the URL stays readable in the copy.
                                            shareMessage = shareMessage.Replace("<a target='_blank' href=\"", string.Empty);
                                            shareMessage = shareMessage.Replace("\"> Click here</a> to download", string.Empty);
                                            strReceiveMessage = string.Format("{0} [{1}] : {2}", ucChatReceive.txtchatUseName.Text, (arrMessages[2] + arrMessages[3]), shareMessage) + "\r\n";
                                        }
                                    }
                                    // Every received message is appended, whatever its time text.
                                    strCopyText.Append(strReceiveMessage);
                                }
                            }
                            // Date separators are checked only if the item was neither sent nor
                            // received.
                            if (!flag)
                            {
                                // A separator becomes its own line between message lines.
                                if (listBoxitemCollection[i] is UC_ChatDateSepratorControl)
                                {
                                    flag = true;
                                    UC_ChatDateSepratorControl ucChatDateSep = listBoxitemCollection[i] as UC_ChatDateSepratorControl;
                                    // The date text is framed by 19 dashes on each side.
                                    strReceiveMessage = string.Format("-------------------{0}-------------------", ucChatDateSep.tblkActualDate.Text) + "\r\n";
                                    strCopyText.Append(strReceiveMessage);
                                }
                            }
                            // Last known type; anything else in the list adds nothing.
                            if (!flag)
                            {
                                // System messages are copied as their text only, without name or
                                // time.
                                if (listBoxitemCollection[i] is UC_ChatSystemMessageControl)
                                {
                                    flag = true;
                                    UC_ChatSystemMessageControl ucChatSystemMessage = listBoxitemCollection[i] as UC_ChatSystemMessageControl;
                                    // Each system line ends with "\r\n".
                                    strReceiveMessage = ucChatSystemMessage.txtblkSystemMessage.Text + "\r\n";
                                    strCopyText.Append(strReceiveMessage);
                                }
                            }
                        }
                        // A list with zero or one item copies nothing and shows no confirmation.
                        if (listBoxitemCollection.Count > 1)
                        {
                            try
                            {
                                // Clipboard errors are swallowed by the empty catch so the
                                // confirmation steps below still run.
                                System.Windows.Clipboard.SetDataObject(strCopyText.ToString());

                                //Google Analytics Event
                                GoogleAnalyticsLogger.LogEvent("Message", "Copy Conversation");

                            }
                            catch (Exception)
                            {
                            }
                            // Shows the confirmation banner above the chat.
                            chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
                            chatScreen.txtChatMessage.Text = "Conversation copied to clipboard.";
                            chatScreen.setTeamMemberBackground(false);
                            // The same hide timer is started after every banner this class shows.
                            chatScreen.ChatMessageGridHideTimer.Start();
                        }
                        // Drops the captured reference once the copy is finished.
                        listBoxitemCollection = null;
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("CheckMenu.cs imgCopyChat_MouseLeftButtonDown" + ex.Message, LoggingLevel.DEBUG);
            }

        }


        // open profile window
        public void Mnuinfo_Click()
        {
            // Opens the other user's profile window for any conversation type except "groupchat",
            // reusing one window stored on the main frame. The window is created and wired once;
            // each later call only updates its conversation id and shows the profile again.
            try
            {
                if (chatScreen != null)
                {
                    // "huddle" and "chat" both reach the profile path; only "groupchat" is
                    // excluded.
                    if (chatScreen.conversation.type != "groupchat")
                    {
                        // The window lives on the main frame, so one instance is shared by all
                        // chat screens until its Closed handler runs.
                        if (chatScreen.MainFrameControl.OtherUserProfileWindow == null)
                        {
                            // Created with the conversation id; the id is set again below for the
                            // reuse case.
                            chatScreen.MainFrameControl.OtherUserProfileWindow = new ProfileWindow(chatScreen.MainFrameControl, chatScreen.conversation.id);
                            // The screen's profile_Closed handler is attached once, at creation,
                            // so reuse does not stack handlers.
                            chatScreen.MainFrameControl.OtherUserProfileWindow.Closed += new EventHandler(chatScreen.profile_Closed);
                            chatScreen.MainFrameControl.OtherUserProfileWindow.Owner = chatScreen.MainFrameControl.tabchatscreen;


                        }
                        // Reassigned on every call so a reused window points at the current
                        // conversation.
                        chatScreen.MainFrameControl.OtherUserProfileWindow.conversationID = chatScreen.conversation.id;
                        // The user id and the name shown in the header are passed so the window
                        // shows this contact.
                        chatScreen.MainFrameControl.OtherUserProfileWindow.ShowProfile(false, chatScreen.conversation.userID, false, false, chatScreen.txtChatUserName.Text);
                    }
                    // Resets the member background whether or not the profile was opened.
                    chatScreen.setTeamMemberBackground(false);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_Click" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        #endregion

        #region "Mute Convo Members"
        /// <summary>
        /// Starts an unmute from the mute indicator: hides the indicator, shows the progress bar,
        /// disables the member and rename controls, hides the team menu, then runs
        /// UnmuteConversation on a worker. UnmuteConversation restores these controls when the
        /// server answers, except on the logout path.
        /// </summary>
        public void GridUnMuteConvo()
        {
            try
            {
                if (chatScreen != null)
                {
                    // The progress bar stays until UnmuteConversation hides it.
                    chatScreen.ProgressBarUpload.Visibility = System.Windows.Visibility.Visible;
                    chatScreen.gridMuteConvo.Visibility = System.Windows.Visibility.Collapsed;
                    chatScreen.setTeamMemberBackground(false);

                    // disabled the rename button
                    chatScreen.gridUserEditInfo.Visibility = System.Windows.Visibility.Collapsed;

                    // Both member controls stay disabled until UnmuteConversation turns them back
                    // on.
                    chatScreen.gridMemberMenu.IsEnabled = false;
                    chatScreen.mnuViewMembers.IsEnabled = false;
                    chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Collapsed;
                    // Delegate BeginInvoke runs UnmuteConversation on a thread-pool thread, so the
                    // UI stays free during the request.
                    DoWorkOneArgDelegate downloader = new DoWorkOneArgDelegate(UnmuteConversation);
                    // Neither a callback nor the async result is kept, so the outcome is handled
                    // only inside UnmuteConversation.
                    downloader.BeginInvoke(null, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_Click" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Sends the unmute request and applies the result on the UI thread. A response of "OK" in
        /// any letter case switches the menu back to the unmuted state; anything else shows the
        /// mute indicator again with an error. It can run on a worker (from GridUnMuteConvo or
        /// MuteConvo), so the request happens here and all control changes go through the
        /// dispatcher.
        /// </summary>
        public void UnmuteConversation()
        {
            try
            {
                if (chatScreen != null)
                {
                    // A new connector per call, built from the current site URL.
                    FenroDorJsonConnector serviceConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                    // Blocking call; it runs on the calling thread, so callers start this method
                    // on a worker.
                    string strunMute = serviceConnector.SetUnMuteConvo(chatScreen.conversation.id);
                    // All control access below happens inside this dispatcher callback because the
                    // request may have run off the UI thread.
                    chatScreen.Dispatcher.BeginInvoke(
                       (Action)(() =>
                       {
                           // An "error" table alone does not stop the method; only a suspended
                           // domain or deactivated user ends it here.
                           if (strunMute != string.Empty && serviceConnector.GetDataSetFromJSON(strunMute).Tables["error"] != null)
                           {
                               // The response is parsed again to keep the data set for the logout
                               // message.
                               DataSet tempDataSet = serviceConnector.GetDataSetFromJSON(strunMute);
                               // True means the domain is suspended or the user deactivated, which
                               // forces a logout.
                               bool flag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                               // On this path the method returns before the restore steps below,
                               // so the progress bar and disabled menus stay as they are while the
                               // logout runs.
                               if (flag == true)
                               {
                                   // A second dispatcher post queues the logout and message after
                                   // the current callback finishes.
                                   chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                                   {
                                      // doLogout runs through delegate BeginInvoke on a
                                      // thread-pool thread, not on the UI thread.
                                      UpdateNotificationUIDelegate update = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                       update.BeginInvoke(null, null);
                                       string result = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                       // The message is owned by the main application window
                                       // rather than the chat tab, since the logout takes over the
                                       // app.
                                       ConnectorHelper.ShowMessage(result, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                                       return;
                                   }));
                                   // Leaves the outer callback so none of the normal result
                                   // handling runs.
                                   return;
                               }
                           }
                           // Success is only the literal "OK" in any case; an empty or null
                           // response counts as failure.
                           if (strunMute != null && strunMute != string.Empty && strunMute.ToUpper() == "OK")
                           {
                               // Mirrors the unmuted branch of setMoreMenuVisibility: indicator
                               // hidden, header back to "Mute Conversation", mute icon.
                               chatScreen.gridMuteConvo.Visibility = System.Windows.Visibility.Collapsed;
                               chatScreen.mnuMuteConvo.Header = "Mute Conversation";
                               chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute.png");

                               SetAfterUnMuteMenuItem();
                           }
                           else
                           {
                               // On failure the indicator is shown again because GridUnMuteConvo
                               // hid it before the request.
                               chatScreen.gridMuteConvo.Visibility = System.Windows.Visibility.Visible;
                               ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                           }

                           // From here every non-logout path restores what GridUnMuteConvo
                           // changed.
                           chatScreen.ProgressBarUpload.Visibility = System.Windows.Visibility.Collapsed;

                           chatScreen.setTeamMemberBackground(false);

                           // disabled the rename button
                           chatScreen.gridUserEditInfo.Visibility = System.Windows.Visibility.Collapsed;
                           // Leaves rename edit mode and shows the normal name display.
                           chatScreen.gridUserInfo.Visibility = System.Windows.Visibility.Visible;

                           chatScreen.gridMemberMenu.IsEnabled = true;
                           chatScreen.mnuViewMembers.IsEnabled = true;
                           // Shows the team menu that GridUnMuteConvo hid.
                           chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;

                           // Shows the close control again, as RenameConv does when it leaves edit
                           // mode.
                           chatScreen.closeGrid.Visibility = System.Windows.Visibility.Visible;
                       }));
                }


            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_Click" + ex.Message, LoggingLevel.DEBUG);
            }
        }


        #endregion

        #region "Delete Team"

        /// <summary>
        /// Deletes the team after a plan check and a Yes/No confirmation. If the domain plan lacks
        /// the "DeleteTeam" feature the main frame's upgrade message is shown instead; if the user
        /// confirms, CalldeleteConversationServiceCall runs on a worker.
        /// </summary>
        public void DeleteConv()
        {
            try
            {
                if (chatScreen != null)
                {
                    // The plan check comes first, so users without the feature never see the
                    // confirmation.
                    if (Helper.CheckFeatureIsSupportedByDomainPlan(chatScreen.MainFrameControl.CurrentSite.domain_plan, "DeleteTeam"))
                    {
                        bool flag = false;
                        // The confirmation text warns that deleting the team removes all of its
                        // messages.
                        string s = "Deleting the team will result in all messages being deleted. This operation is irreversible. Are you sure you want to delete the team?";
                        // The answer is read from ConnectorHelper.mstrResult right after this
                        // returns, so ShowMessage has to have set it by then.
                        ConnectorHelper.ShowMessage(s, "FenroDor for Windows", "YesNo", "Question", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                        // Compared in upper case, so only a "Yes" answer in any case proceeds.
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            flag = true;
                        }
                        if (flag)
                        {
                            // Delegate BeginInvoke runs the delete request on a thread-pool
                            // thread.
                            UpdaterDelegate update = new UpdaterDelegate(CalldeleteConversationServiceCall);
                            update.BeginInvoke(null, null);
                        }
                    }
                    else
                    {
                        // Passes the main frame's upgrade message code 4 with the chat tab as
                        // owner.
                        chatScreen.MainFrameControl.showUpgradeToEnterpriserVersionMessage(chatScreen.MainFrameControl.tabchatscreen, 4);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs DeleteConv" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Sends the delete request and reports a failure as a banner. A suspended domain or
        /// deactivated user leads to logout; a response without an "ms_response" table shows the
        /// failure text; a response with one changes nothing here. It runs on a worker, so any UI
        /// change is marshalled through a dispatcher.
        /// </summary>
        public void CalldeleteConversationServiceCall()
        {
            try
            {
                // No null check on chatScreen; DeleteConv has already checked it.
                var serviceConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                var messageResult = serviceConnector.DeleteConversation(chatScreen.conversation.id);
                // Parsed once and reused for both the error check and the success check below.
                var tempDataSet = serviceConnector.GetDataSetFromJSON(messageResult);

                // An empty response skips the error branch and then fails the success check below.
                if (messageResult != string.Empty && tempDataSet.Tables["error"] != null)
                {
                    // The logout path runs only when the main frame flags a suspended domain or
                    // deactivated user.
                    bool flag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                    if (flag == true)
                    {
                        // Queued on the main frame's dispatcher, not the chat screen's, for the
                        // logout and the message.
                        chatScreen.MainFrameControl.Dispatcher.BeginInvoke(
                           (Action)(() =>
                           {
                               try
                               {
                                   UpdateNotificationUIDelegate update = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                   update.BeginInvoke(null, null);
                                   string result = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                   ConnectorHelper.ShowMessage(result, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                               }
                               catch (Exception ex)
                               {
                                   Helper.WriteToLogFile("ChatScreen.CalldeleteConversationServiceCall 1():- " + ex.Message, LoggingLevel.DEBUG);
                               }

                               return;
                           }));
                        // Returns from the worker method so the failure banner below is not shown
                        // as well.
                        return;
                    }
                }
                // Holds the failure text for the banner; success needs no message here.
                string SuccessorErrormsg = string.Empty;
                // The "ms_response" table is the only success signal; any response without it is
                // treated as a failure.
                if (tempDataSet.Tables["ms_response"] == null)
                {
                    SuccessorErrormsg = "Sorry! Unable to delete team conversation at this time. Please try again!";

                    // Invoke rather than BeginInvoke: the worker waits until the banner is set.
                    chatScreen.Dispatcher.Invoke(
                     (Action)(() =>
                     {
                         try
                         {

                             chatScreen.gridChatMessage.Visibility = Visibility.Visible;
                             chatScreen.txtChatMessage.Text = SuccessorErrormsg;
                             chatScreen.ChatMessageGridHideTimer.Start();
                         }
                         catch (Exception ex)
                         {
                             Helper.WriteToLogFile("ChatScreen.CalldeleteConversationServiceCall 2():- " + ex.Message, LoggingLevel.DEBUG);
                         }
                     }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen.CalldeleteConversationServiceCall():- " + ex.Message, LoggingLevel.DEBUG);
            }
        }


        #endregion

        #region "Follow Click"

        /// <summary>
        /// Follows the direct-chat contact. The menu changes at once, hiding the follow item and
        /// making create-group the bottom item, and then the request runs on a new STA thread. If
        /// the server neither errors nor confirms with "Successfully Followed!", the follow item
        /// comes back; success clears search mode, shows a banner and refreshes the colleague list
        /// and the profile window menu.
        /// </summary>
        public void FollowClick()
        {
            try
            {
                if (chatScreen != null)
                {
                    // The menu change happens before the request, so the UI shows the followed
                    // state at once.
                    chatScreen.SetBottomMenuItem(chatScreen._mnuCreateGroupConversation);
                    chatScreen.mnuFollow.Visibility = System.Windows.Visibility.Collapsed;
                    // The lambda reads chatScreen only from this thread for the connector inputs;
                    // all UI work inside goes through the dispatcher.
                    ThreadStart ths = new ThreadStart(() =>
                    {
                        // Connector built inside the thread so construction and the request both
                        // stay off the UI thread.
                        FenroDorJsonConnector serviceConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                        // true asks for a follow; the result is plain text or JSON.
                        string resultString = serviceConnector.setFollowUnFollowFlag(chatScreen.conversation.userID, true);
                        // With an error table and an active account, none of the branches below
                        // run, so the menu stays in the followed state.
                        if (resultString != string.Empty && serviceConnector.GetDataSetFromJSON(resultString).Tables["error"] != null)
                        {
                            DataSet tempDataSet = serviceConnector.GetDataSetFromJSON(resultString);
                            bool flag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                            // A suspended domain or deactivated user leads to logout, as in the
                            // other service calls.
                            if (flag == true)
                            {
                                // Queued on the UI thread because this code runs on the worker
                                // thread.
                                chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    UpdateNotificationUIDelegate update = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                    update.BeginInvoke(null, null);
                                    string result = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                    ConnectorHelper.ShowMessage(result, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);

                                    return;
                                }));
                                return;
                            }
                        }
                        else if ((resultString).ToUpper() == ("Successfully Followed!").ToUpper())
                        {
                            // Success text is compared in upper case on both sides, so only its
                            // letter case may differ.
                            chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                            {

                                // Every step needs the main frame and its footer, so none of them
                                // runs if either is missing.
                                if (chatScreen.MainFrameControl != null && chatScreen.MainFrameControl.footerUserControl != null)
                                {
                                    // Cancels any active search so the refreshed colleague list is
                                    // shown in full.
                                    chatScreen.MainFrameControl.footerUserControl.imgCancelSearch_MouseLeftButtonDown(null, null);
                                    chatScreen.MainFrameControl.isInSearchMode = false;
                                    chatScreen.txtChatMessage.Text = "You are now following " + chatScreen.txtChatUserName.Text;
                                    chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
                                    chatScreen.ChatMessageGridHideTimer.Start();
                                    Helper.WriteToLogFile("calling colleaguelist imgRefresh_MouseLeftButtonUp---15", LoggingLevel.DEBUG, null, false);
                                    // Refreshes the colleague list so the newly followed contact
                                    // shows up there.
                                    chatScreen.MainFrameControl.chatAddMenuBar.imgRefresh_MouseLeftButtonUp(null, null);

                                    // true tells the profile window the contact is now followed.
                                    chatScreen.MainFrameControl.updateProfileWindowMenu(chatScreen.conversation.userID, true);
                                }

                                return;
                            }));
                        }
                        else
                        {
                            // Any other response undoes the change made before the request.
                            chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                // Restyles the items and shows the follow item as the bottom item
                                // again.
                                chatScreen.SetSimpleMenuItem(chatScreen.mnuMuteConvo);
                                chatScreen.SetBottomMenuItem(chatScreen.mnuFollow);
                                chatScreen.mnuFollow.Visibility = System.Windows.Visibility.Visible;
                                return;
                            }));
                        }
                        return;
                    });
                    // A dedicated thread rather than the thread pool; it ends when the lambda
                    // returns.
                    Thread thread = new Thread(ths);
                    // The apartment state has to be set before Start, or SetApartmentState throws.
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs FollowClick" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        #endregion

        #region "Menu Items"

        /// <summary>
        /// Leaves the team after a Yes/No confirmation, but only while the conversation is not
        /// muted. On success the member list is cleared, nearly every menu item is hidden and the
        /// send box is disabled; a server error shows its message. The request itself runs on the
        /// UI thread, queued at Background priority.
        /// </summary>
        public void LeaveClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    // While muted, the whole method does nothing, matching the dimmed leave item.
                    if (!chatScreen.conversation.mute)
                    {
                        // The chat tab owns the confirmation.
                        ConnectorHelper.ShowMessage("Are you sure you want to leave this Team conversation?", "FenroDor for Windows", "YesNo", "Question", chatScreen.MainFrameControl.tabchatscreen, "", false, false);

                        // A "Yes" answer in any case sets the screen flag below.
                        if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                        {
                            // This flag lives on the screen and is not cleared here; the request
                            // is sent whenever it is true.
                            chatScreen.leaveConfirmation = true;
                        }
                        // The flag, not the dialog answer, decides whether the request is sent.
                        if (chatScreen.leaveConfirmation)
                        {
                            // Queued at Background priority, after input and render work already
                            // waiting; the blocking service call then runs on the UI thread.
                            chatScreen.Dispatcher.BeginInvoke(
                                (Action)(() =>
                                {
                                    //  send request for leaveConverstation
                                    FenroDorJsonConnector serviceConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                                    // Returns JSON or an empty string; an empty result skips the
                                    // error check below and then fails at the parse.
                                    string messageResult = serviceConnector.leaveConversation(chatScreen.conversation.id);
                                    // Checks only for the suspended-domain or deactivated-user
                                    // case before the general handling below.
                                    if (messageResult != string.Empty && serviceConnector.GetDataSetFromJSON(messageResult).Tables["error"] != null)
                                    {
                                        DataSet tempDataSet = serviceConnector.GetDataSetFromJSON(messageResult);
                                        bool flag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                        if (flag == true)
                                        {
                                            chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                                            {
                                                UpdateNotificationUIDelegate update = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                                update.BeginInvoke(null, null);
                                                string result = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                                ConnectorHelper.ShowMessage(result, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                                                return;
                                            }));
                                            return;
                                        }
                                    }

                                    // Parsed again for the general checks below.
                                    DataSet ds = serviceConnector.GetDataSetFromJSON(messageResult);
                                    // Any error table now shows the first row's "message" value,
                                    // so an error response has to include at least one row.
                                    if (ds.Tables["error"] != null)
                                    {
                                        // Rows[0] is assumed to exist; an empty table throws
                                        // inside the dispatcher callback.
                                        string errorMessage = ds.Tables["error"].Rows[0]["message"].ToString();
                                        ConnectorHelper.ShowMessage(errorMessage, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                                        return;
                                    }
                                    // "ms_response" is the success signal, as in the delete and
                                    // invite calls.
                                    if (ds.Tables["ms_response"] != null)
                                    {
                                        // Both the visible list and the screen's member collection
                                        // are cleared, so the two stay in step.
                                        chatScreen.btnTeamList.lbMemberList.Items.Clear();
                                        chatScreen.teamMembers.Clear();


                                        // Hides every management and team item, a larger set than
                                        // setMenuBaseOnRemoveIDs hides, since the user has left.
                                        chatScreen.mnuLeaveChat.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuRenameChat.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuMuteConvo.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuSetGroupPicture.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuRefreshChat.Visibility = Visibility.Collapsed;
                                        chatScreen.btnTeamList.Visibility = Visibility.Collapsed;
                                        chatScreen.gridAddMemberToTeam.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuAddMembers.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuHuddle.Visibility = Visibility.Collapsed;
                                        chatScreen._mnuHuddle.Visibility = Visibility.Collapsed;
                                        // The team copy of the delete-message item is hidden here;
                                        // the direct-chat copy is not touched.
                                        chatScreen.mnuDeleteMessage.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuConfigureIntegrations.Visibility = Visibility.Collapsed;

                                        chatScreen._mnuViewFiles.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuViewFiles.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuViewMembers.Visibility = Visibility.Collapsed;
                                        chatScreen.gridSearchButton.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuSecondSeparator.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuThirdSeparator.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuFourthSeparator.Visibility = Visibility.Collapsed;
                                        chatScreen.ImgAcknowledgementRequired.Visibility = Visibility.Collapsed;
                                        chatScreen.mnuCopyChat.Style = (Style)chatScreen.FindResource("SimpleSingleMenuItem");
                                        // Disabling the send box also keeps setMenuBaseOnRemoveIDs
                                        // from running its block later.
                                        chatScreen.gridSendBox.IsEnabled = false;

                                    }
                                    else
                                    {
                                        ConnectorHelper.ShowMessage(Constants.STR_DEFAULT_UNEXPECTED_ERROR, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                                    }
                                }), DispatcherPriority.Background, null);
                        }

                        //it is for other buttons
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs LeaveClick" + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Handles the mute item using its header text. "Mute Conversation" opens the mute options
        /// window, or activates it if one is already open; "Unmute Conversation" runs
        /// UnmuteConversation on a worker; any other header does nothing. The sender must be a
        /// MenuItem, otherwise the cast throws and is logged.
        /// </summary>
        public void MuteConvo(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    // The header text is the only state read; it is kept in step by
                    // ConversationMute, setMoreMenuVisibility and UnmuteConversation.
                    string grd_convMute = ((MenuItem)sender).Header.ToString();

                    // Exact case-sensitive match with the header set by those methods.
                    if (grd_convMute == "Mute Conversation")
                    {
                        // MainFrame.muteConvo is static, so at most one mute window exists across
                        // all chat screens.
                        if (MainFrame.muteConvo == null == true)
                        {
                            chatScreen.setTeamMemberBackground(false);

                            // The window gets the chat screen so it can act on this conversation.
                            MainFrame.muteConvo = new WPFWindow.MuteConvo(chatScreen);
                            MainFrame.muteConvo.Owner = chatScreen.MainFrameControl.tabchatscreen;
                            // Show rather than ShowDialog, so the chat stays usable while the
                            // window is open.
                            MainFrame.muteConvo.Show();
                        }
                        else
                        {
                            // The existing window is brought to front and no second one is
                            // created.
                            MainFrame.muteConvo.Activate();
                        }
                    }
                    // call unmute service call
                    else if (grd_convMute == "Unmute Conversation")
                    {
                        // Unlike GridUnMuteConvo, no progress bar or disabled menus are set first;
                        // UnmuteConversation still re-enables them when it finishes.
                        DoWorkOneArgDelegate downloader = new DoWorkOneArgDelegate(UnmuteConversation);
                        downloader.BeginInvoke(null, null);
                    }
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs MuteConvo" + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Reloads the chat messages: hides the previous-messages control, shows the please-wait
        /// overlay and its animation timer, clears the screen's new-chat flag, then asks the screen
        /// to refresh. The overlay has to be visible before RefreshChatMessages runs.
        /// </summary>
        public void RefreshChat(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    // The previous-messages control may not exist yet, so it is hidden only when
                    // present.
                    if (chatScreen.ucChatPreviousMessageControl != null)
                    {
                        chatScreen.ucChatPreviousMessageControl.Visibility = System.Windows.Visibility.Hidden;
                    }
                    // The overlay is shown first so it covers the list while it reloads.
                    chatScreen.gridPleaseWait.Visibility = Visibility.Visible;
                    // Cleared before the refresh so the reload is not treated as a new chat.
                    chatScreen.tempFlagIsNewChat = false;
                    // The animation timer starts before the refresh call.
                    chatScreen.showPleaseWaitAnimationTimer.Start();
                    // The actual reload; this class does not hide the overlay itself.
                    chatScreen.RefreshChatMessages();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs RefreshChat" + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Switches the header into rename edit mode, unless the conversation is muted. The edit
        /// box is filled with the current name and focused with the caret at the end, and the
        /// member menus, team menu and close control are disabled or hidden until RenameConv
        /// restores them.
        /// </summary>
        public void RenameChat(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    // While muted the click does nothing, matching the dimmed rename item.
                    if (!chatScreen.conversation.mute)
                    {
                        // Edit and display grids are alternatives; RenameConv swaps them back.
                        chatScreen.gridUserEditInfo.Visibility = System.Windows.Visibility.Visible;
                        chatScreen.gridUserInfo.Visibility = System.Windows.Visibility.Collapsed;

                        // Starts from the displayed name so RenameConv can detect an unchanged
                        // name.
                        chatScreen.txtbxRename.Text = chatScreen.txtChatUserName.Text;
                        chatScreen.txtbxRename.Focus();
                        // Places the caret after the last character. Example: "Team A" has length
                        // 6, so the caret goes to index 6.
                        chatScreen.txtbxRename.CaretIndex = chatScreen.txtbxRename.Text.Length;
                        // Member controls stay disabled until RenameConv or UnmuteConversation
                        // re-enables them.
                        chatScreen.gridMemberMenu.IsEnabled = false;
                        chatScreen.mnuViewMembers.IsEnabled = false;
                        chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Collapsed;
                        // Hidden during editing; RenameConv shows it again.
                        chatScreen.closeGrid.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs RefreshChat" + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Lets the user pick an image file and uploads it as the team picture, unless the
        /// conversation is muted. The upload runs on a worker through UploadGroupProfileImage,
        /// which hides the progress bar and shows the team menu again when it finishes.
        /// </summary>
        public void SetGroupPictureChat(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    // While muted nothing happens, matching the dimmed set-picture item.
                    if (!chatScreen.conversation.mute)
                    {
                        chatScreen.setTeamMemberBackground(false);

                        // Read before the dialog opens, so the check below uses the network state
                        // from when the item was clicked.
                        var isNetworkConnected = chatScreen.MainFrameControl.isNetworkAvailable;

                        // Only one file can be chosen.
                        OpenFileDialog dialog = new OpenFileDialog();
                        dialog.Multiselect = false;
                        // Four image types are offered, matched by file extension.
                        dialog.Filter = "JPeg Image(*.JPG)|*.jpg|Bitmap Image(*.BMP)|*.bmp|Png Image(*.PNG)|*.png|Gif Image(*.GIF)|*.gif";

                        // ShowDialog returns false when cancelled, so nothing below runs and only
                        // the background reset happens.
                        if (dialog.ShowDialog().Value == true)
                        {
                            string path = dialog.FileName;
                            string userName = chatScreen.MainFrameControl.CurrentSite.UserName;

                            // Carries the path, conversation id, user id and name to the worker.
                            FileUploadInfo upLoadFile = new FileUploadInfo(path, chatScreen.conversation.id, chatScreen.MainFrameControl.CurrentSite.UserPrimaryID, userName, null, "", "");

                            // Shown before the network check, so it is visible whichever branch
                            // follows.
                            chatScreen.ProgressBarUpload.Visibility = Visibility.Visible;
                            chatScreen.gridMoreMenu.Visibility = Visibility.Collapsed;
                            // The upload starts only when the main frame reports a network.
                            if (isNetworkConnected)
                            {
                                // Delegate BeginInvoke runs the upload on a thread-pool thread
                                // with upLoadFile as its argument.
                                DoWorkDownLoadImage downloader = new DoWorkDownLoadImage(UploadGroupProfileImage);
                                downloader.BeginInvoke(upLoadFile, null, null);
                            }
                            else
                            {
                                // Offline case: only the message is shown here.
                                ConnectorHelper.ShowMessage("No network available!!! Try again.", "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                            }
                        }
                        // Runs whether or not a file was chosen.
                        chatScreen.setTeamMemberBackground(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs RefreshChat" + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Uploads the chosen image on a worker and reports the result on the UI thread. A response
        /// of "ERROR" (any case) or an exception gives a generic failure message; otherwise the
        /// JSON is converted to XML and its SUCCESS element decides between success and the
        /// server's errorMsg. Every path except logout hides the progress bar and shows the team
        /// menu again.
        /// </summary>
        private void UploadGroupProfileImage(FileUploadInfo info)
        {

            try
            {
                // No null check on chatScreen; SetGroupPictureChat has already checked it.
                FenroDorJsonConnector serviceConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                // A new worker is stored on the screen and passed by reference to UploadImage,
                // which receives it for its progress and cancellation support.
                chatScreen.uploadworker = new BackgroundWorker();
                chatScreen.uploadworker.WorkerReportsProgress = true;
                chatScreen.uploadworker.WorkerSupportsCancellation = true;

                // true is passed as the fifth argument; the call blocks this worker thread until
                // the upload finishes.
                string result = serviceConnector.UploadImage(info.FilePath, info.ConversationID, info.UserID, info.UserName, true, ref chatScreen.uploadworker);
                // Same suspended-domain check as the other service calls; other error tables
                // continue to the handling below.
                if (result != string.Empty && serviceConnector.GetDataSetFromJSON(result).Tables["error"] != null)
                {
                    DataSet tempDataSet = serviceConnector.GetDataSetFromJSON(result);
                    bool flag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                    if (flag == true)
                    {
                        chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            UpdateNotificationUIDelegate update = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                            update.BeginInvoke(null, null);
                            string res = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                            ConnectorHelper.ShowMessage(res, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                            return;
                        }));
                        return;
                    }
                }
                // A literal "ERROR" in any case skips XML parsing and shows the generic message.
                if (result.ToUpper() != "ERROR")
                {
                    // DeserializeXmlNode wraps the JSON object's properties in a "root" element.
                    // Example: {"SUCCESS":true} becomes <root><SUCCESS>true</SUCCESS></root>.
                    // Input that is not a JSON object throws and reaches the catch.
                    System.Xml.XmlDocument xmlDoc = JsonConvert.DeserializeXmlNode(result, "root");
                    System.Xml.XmlElement docElem = xmlDoc.DocumentElement;
                    // A missing SUCCESS element makes this indexer return null, the InnerText
                    // access throws, and the catch shows the generic message.
                    string messageSend = docElem["SUCCESS"].InnerText;

                    // Json.NET writes a boolean true as the lowercase text "true", which is what
                    // this compares with.
                    if (messageSend == "true")
                    {
                        #region "update the top image in chat screen"
                        // Success only restores the UI; the picture itself is not changed here.
                        chatScreen.Dispatcher.BeginInvoke(
                             (Action)(() =>
                             {
                                 chatScreen.ProgressBarUpload.Visibility = System.Windows.Visibility.Collapsed;
                                 chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;
                             }));

                        #endregion

                        // Logs an analytics event after the success UI update has been queued.
                        GoogleAnalyticsLogger.LogEvent("Message", "Team Image Updated");

                    }
                    else
                    {
                        // Element names are case-sensitive, so only an element named exactly
                        // "errorMsg" is read.
                        System.Xml.XmlNode nodeError = docElem["errorMsg"];
                        // A present, non-empty errorMsg is shown as is; otherwise the generic text
                        // is used.
                        if (nodeError != null && nodeError.InnerText.Length > 0)
                        {
                            chatScreen.Dispatcher.BeginInvoke(
                               (Action)(() =>
                               {
                                   chatScreen.ProgressBarUpload.Visibility = System.Windows.Visibility.Collapsed;
                                   chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;
                                   ConnectorHelper.ShowMessage(nodeError.InnerText, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                               }));
                        }
                        else
                        {
                            // Failure without a server message.
                            chatScreen.Dispatcher.BeginInvoke(
                               (Action)(() =>
                               {
                                   chatScreen.ProgressBarUpload.Visibility = System.Windows.Visibility.Collapsed;
                                   chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;
                                   ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                               }));
                        }
                    }
                }
                else
                {
                    // "ERROR" response case.
                    chatScreen.Dispatcher.BeginInvoke(
                              (Action)(() =>
                              {
                                  chatScreen.ProgressBarUpload.Visibility = System.Windows.Visibility.Collapsed;
                                  chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;
                                  ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                              }));
                }

            }
            catch (Exception ex)
            {
                // Logs the message and stack trace, then restores the UI like the other failure
                // paths.
                Helper.WriteToLogFile("MenuActions.cs - UploadFile - " + ex.Message + " :: " + ex.StackTrace, LoggingLevel.DEBUG);
                // The catch also marshals to the UI thread because it runs on the worker.
                chatScreen.Dispatcher.BeginInvoke(
                               (Action)(() =>
                               {
                                   chatScreen.ProgressBarUpload.Visibility = System.Windows.Visibility.Collapsed;
                                   chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;
                                   ConnectorHelper.ShowMessage("Unable to upload image. Please try again.", "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                               }));
            }
        }



        #endregion

        #region "Sub Menu Items"

        /// <summary>
        /// Toggles whether members may add others to the team and shows whether the change was
        /// saved. The cached setting AddMemeberToGroup decides the direction: "N" sends "Y", any
        /// other value sends "N". Only a response with an "ms_response" table updates the check
        /// mark and the cache, and the banner follows settingSaved. All of it runs on the UI
        /// thread, including the blocking service calls.
        /// </summary>
        internal void SettingInvite(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Queued on the dispatcher, so the requests run on the UI thread after already
                    // queued work.
                    chatScreen.Dispatcher.BeginInvoke(
                        (Action)(() =>
                        {
                            chatScreen.setTeamMemberBackground(false);
                            string result;
                            FenroDorJsonConnector serviceConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                            result = serviceConnector.GetMemberInviteSetting(chatScreen.conversation.id);

                            // A fresh connector for the update request.
                            serviceConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                            string resultMessage = string.Empty;
                            bool settingSaved = false;
                            // Example: a cached "n" sends "Y"; "Y", "N" or any other value goes to
                            // the else branch and sends "N".
                            if (chatScreen.AddMemeberToGroup.ToUpper() == "N")
                            {
                                // Turns the setting on.
                                resultMessage = serviceConnector.PutIAddMemberSetting(chatScreen.conversation.id, "Y");
                                // An empty response leaves settingSaved false, so the failure
                                // banner is shown.
                                if (resultMessage != string.Empty)
                                {
                                    // The empty check is repeated from the line above; the
                                    // suspended-domain test follows.
                                    if (resultMessage != string.Empty && serviceConnector.GetDataSetFromJSON(resultMessage).Tables["error"] != null)
                                    {
                                        DataSet tempDataSet = serviceConnector.GetDataSetFromJSON(resultMessage);
                                        bool flag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                        if (flag == true)
                                        {
                                            chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                                            {
                                                UpdateNotificationUIDelegate update = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                                update.BeginInvoke(null, null);
                                                string res = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                                ConnectorHelper.ShowMessage(res, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                                                return;
                                            }));
                                            // The return leaves the whole dispatcher callback, so
                                            // on the logout path neither banner is shown.
                                            return;
                                        }
                                    }

                                    // The response is parsed again for the success check.
                                    DataSet tempDataset = serviceConnector.GetDataSetFromJSON(resultMessage);
                                    // Success updates the menu check mark and the cached value
                                    // together, so the next click toggles back.
                                    if (tempDataset.Tables["ms_response"] != null)
                                    {
                                        // The check mark shows the new "Y" state.
                                        chatScreen.mnuSettingInvite.IsChecked = true;
                                        chatScreen.AddMemeberToGroup = "Y";
                                        settingSaved = true;
                                    }
                                }
                            }
                            else
                            {
                                // Turns the setting off; the steps below mirror the "Y" branch.
                                resultMessage = serviceConnector.PutIAddMemberSetting(chatScreen.conversation.id, "N");
                                if (resultMessage != string.Empty)
                                {


                                    if (resultMessage != string.Empty && serviceConnector.GetDataSetFromJSON(resultMessage).Tables["error"] != null)
                                    {
                                        DataSet tempDataSet = serviceConnector.GetDataSetFromJSON(resultMessage);
                                        bool flag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                        if (flag == true)
                                        {
                                            chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                                            {
                                                UpdateNotificationUIDelegate update = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                                update.BeginInvoke(null, null);
                                                string res = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                                ConnectorHelper.ShowMessage(res, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                                                return;
                                            }));
                                            return;
                                        }
                                    }

                                    // Parsed again for the success check, as in the other branch.
                                    DataSet tempDataset = serviceConnector.GetDataSetFromJSON(resultMessage);
                                    if (tempDataset.Tables["ms_response"] != null)
                                    {
                                        // Clears the check mark and caches "N".
                                        chatScreen.mnuSettingInvite.IsChecked = false;
                                        chatScreen.AddMemeberToGroup = "N";
                                        settingSaved = true;
                                    }
                                }
                            }

                            // False when the response was empty or had no "ms_response" table.
                            if (settingSaved)
                            {
                                // Success banner, hidden later by the screen's timer.
                                chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
                                chatScreen.txtChatMessage.Text = "Settings saved successfully.";
                                chatScreen.ChatMessageGridHideTimer.Start();
                            }
                            else
                            {
                                // Failure banner in the same place.
                                chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
                                chatScreen.txtChatMessage.Text = "Fail to save settings.";
                                chatScreen.ChatMessageGridHideTimer.Start();
                            }
                            // Member background reset after both outcomes.
                            chatScreen.setTeamMemberBackground(false);
                        }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs SettingInvite" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        #endregion

        #region "Rename Convo"

        /// <summary>
        /// Confirms the inline rename. An empty name, or one equal to the current name ignoring
        /// case, just leaves edit mode. Otherwise the request is queued on the UI thread: a
        /// "success" table updates the header, the colleague list and the menus and leaves edit
        /// mode, while an "error" table or an unexpected response shows a message and keeps edit
        /// mode open.
        /// </summary>
        public void RenameConv(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Leading and trailing spaces are dropped before any comparison.
                    string strnew_convoname = chatScreen.txtbxRename.Text.Trim();
                    // The displayed name is the reference for the unchanged check.
                    string strOld_convoname = chatScreen.txtChatUserName.Text;
                    // Starts true; either check below can turn it off.
                    bool flag = true;

                    // An empty name counts as no change. Example: old "Sales" and new " sales "
                    // trim to "sales", which matches "SALES" in upper case, so no request is sent
                    // and edit mode simply closes.
                    if (strnew_convoname == string.Empty)
                        flag = false;

                    // check changes made or not
                    if (strnew_convoname.ToUpper() == strOld_convoname.ToUpper())
                        flag = false;


                    // Only a real change reaches the server.
                    if (flag)
                    {
                        // Queued at Background priority; the blocking request then runs on the UI
                        // thread.
                        chatScreen.Dispatcher.BeginInvoke(
                            (Action)(delegate ()
                            {
                                FenroDorJsonConnector serviceConnector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                                // Helper.SetSpecialCharactersFromString converts the name before
                                // sending; the reverse conversion is applied for display below.
                                string result = serviceConnector.renameConversation(chatScreen.conversation.id, Helper.SetSpecialCharactersFromString(strnew_convoname.Trim()));
                                // Only the suspended-domain case is handled here; other error
                                // tables are read further down.
                                if (result != string.Empty && serviceConnector.GetDataSetFromJSON(result).Tables["error"] != null)
                                {
                                    DataSet tempDataSet = serviceConnector.GetDataSetFromJSON(result);
                                    bool isflag = chatScreen.MainFrameControl.checkDomainSuspendedOrUserDeActivated(tempDataSet);
                                    if (isflag == true)
                                    {
                                        chatScreen.Dispatcher.BeginInvoke((Action)(() =>
                                        {
                                            UpdateNotificationUIDelegate update = new UpdateNotificationUIDelegate(chatScreen.MainFrameControl.footerUserControl.doLogout);
                                            update.BeginInvoke(null, null);
                                            string res = chatScreen.MainFrameControl.getErrorMessageString(tempDataSet);
                                            ConnectorHelper.ShowMessage(res, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.mainApplicationWindowObject, "", false, false);
                                            return;
                                        }));
                                        return;
                                    }
                                }


                                // The captured local is replaced with the converted form, so the
                                // header and the colleague-list thread below both use it.
                                strnew_convoname = Helper.GetSpecialCharactersFromString(strnew_convoname);

                                // An empty response skips every branch below, so no message
                                // appears and edit mode stays open.
                                if (result != string.Empty)
                                {
                                    DataSet ds = serviceConnector.GetDataSetFromJSON(result);
                                    // A "success" table is the only path that leaves edit mode.
                                    if (ds.Tables["success"] != null)
                                    {
                                        // The banner shows the server's own text from the first
                                        // row.
                                        var successMessage = ds.Tables["success"].Rows[0]["message"].ToString();
                                        chatScreen.gridChatMessage.Visibility = System.Windows.Visibility.Visible;
                                        chatScreen.txtChatMessage.Text = successMessage;
                                        chatScreen.ChatMessageGridHideTimer.Start();

                                        // The colleague list is updated on a separate STA thread
                                        // while the header updates happen here.
                                        ThreadStart ths = new ThreadStart(() =>
                                        {

                                            chatScreen.MainFrameControl.chatColleaguesListControl.setGroupName(chatScreen.conversation.id, strnew_convoname);
                                            return;
                                        });
                                        Thread thread = new Thread(ths);
                                        thread.SetApartmentState(ApartmentState.STA);
                                        thread.Start();

                                        // Header text and tooltip both take the new name.
                                        chatScreen.txtChatUserName.Text = strnew_convoname;
                                        chatScreen.txtChatUserName.ToolTip = strnew_convoname;

                                        chatScreen.gridUserEditInfo.Visibility = System.Windows.Visibility.Collapsed;
                                        chatScreen.gridUserInfo.Visibility = System.Windows.Visibility.Visible;

                                        chatScreen.gridMemberMenu.IsEnabled = true;
                                        chatScreen.mnuViewMembers.IsEnabled = true;
                                        chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;

                                        chatScreen.closeGrid.Visibility = System.Windows.Visibility.Visible;

                                        return;
                                    }

                                    else if (ds.Tables["error"] != null)
                                    {
                                        // The "field" value is read when that column exists, but
                                        // only the message decides what is shown.
                                        var field = string.Empty;
                                        // Columns.Contains guards against responses without a
                                        // field column.
                                        if (ds.Tables["error"].Columns.Contains("field"))
                                            field = ds.Tables["error"].Rows[0]["field"].ToString();
                                        // Rows[0] must exist; an empty error table throws inside
                                        // the dispatcher callback.
                                        var message = ds.Tables["error"].Rows[0]["message"].ToString();

                                        // A server message is shown trimmed; an empty one falls
                                        // back to the generic text.
                                        if (message != string.Empty)
                                        {
                                            ConnectorHelper.ShowMessage(message.Trim(), "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                                            return;
                                        }

                                        // Returning here keeps edit mode open so the user can
                                        // correct the name.
                                        ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                                        return;
                                    }

                                    // Response with neither a success nor an error table.
                                    ConnectorHelper.ShowMessage(Constants.UNEXPECTED_ERROR_MESSAGE, "FenroDor for Windows", "OK", "Error", chatScreen.MainFrameControl.tabchatscreen, "", false, false);
                                }
                            }), DispatcherPriority.Background, null);
                    }
                    else
                    {

                        // No-change path: leaves edit mode at once, the same restore steps as a
                        // successful rename.
                        chatScreen.gridUserEditInfo.Visibility = System.Windows.Visibility.Collapsed;
                        chatScreen.gridUserInfo.Visibility = System.Windows.Visibility.Visible;
                        chatScreen.gridMemberMenu.IsEnabled = true;
                        chatScreen.mnuViewMembers.IsEnabled = true;
                        chatScreen.gridMoreMenu.Visibility = System.Windows.Visibility.Visible;

                        chatScreen.closeGrid.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs SettingInvite" + ex.Message, LoggingLevel.DEBUG);
            }

        }
        #endregion
        #region "Member List"

        /// <summary>
        /// Rebuilds the team member list in the header on the UI thread at Background priority. One
        /// member control is created per member, with its name, placeholder or cached photo, and
        /// presence; then the add-members and view-members items are shown or hidden. With
        /// startDownloadThread true, a new thread fetches fresh thumbnails and hands them to
        /// RefreshImageThumbnail, which finds each member's control by its DataContext.
        /// </summary>
        public void SetMemberMenuItem(bool startDownloadThread)
        {
            try
            {
                if (chatScreen != null)
                {
                    // Queued so the rebuild runs after work already waiting on the dispatcher.
                    chatScreen.Dispatcher.BeginInvoke(
                        (Action)(() =>
                        {
                            try
                            {

                                // A missing conversation skips everything, including the menu
                                // visibility rules below.
                                if (chatScreen.conversation == null)
                                    return;

                                // Initial value is replaced by each member's cached path inside
                                // the loop.
                                var profileImagePath = "pack://application:,,,/Resources/UserControl/invite.png";

                                // Cleared first so each call rebuilds the list from scratch rather
                                // than appending.
                                chatScreen.btnTeamList.lbMemberList.Items.Clear();
                                UC_TeamMemberControl ucTeamMember = null;

                                int i = 0;
                                // Each member has its own try block, so one bad entry is skipped
                                // while the others are still added.
                                foreach (UserData member in chatScreen.conversation.members)
                                {
                                    try
                                    {
                                        ucTeamMember = new UC_TeamMemberControl();
                                        ucTeamMember.MainFrameControl = chatScreen.MainFrameControl;
                                        ucTeamMember.chatScreenObj = chatScreen;
                                        // The member object is the DataContext;
                                        // RefreshImageThumbnail later finds the control by
                                        // comparing against this same object.
                                        ucTeamMember.DataContext = member;
                                        // The name is URL-unescaped first, then passed through the
                                        // special-character conversion.
                                        ucTeamMember.txtTeamMember.Text = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(member.name));

                                        // Looks up a cached image for the member id; an empty
                                        // string means none is cached.
                                        profileImagePath = Helper.GetImagePath_FromTemp(member.id);
                                        // A default photo or a missing cached image shows the
                                        // coloured initials placeholder instead of a picture.
                                        if (member.has_default_photo.ToUpper() == "TRUE" || profileImagePath == string.Empty)
                                        {
                                            ucTeamMember.gridProfileImage.Visibility = System.Windows.Visibility.Collapsed;
                                            ucTeamMember.gridProfilePlaceHolder.Visibility = System.Windows.Visibility.Visible;
                                            // The placeholder colour depends only on the member
                                            // id, so a member keeps the same colour every time.
                                            var sum = Helper.getSumOfDigits(member.id);
                                            // The resource key is "profilePlaceHolderGridColor"
                                            // plus the sum as an Int16, e.g. ...Color6 for a sum
                                            // of 6; a key that does not exist makes FindResource
                                            // throw and the member is skipped.
                                            ucTeamMember.gridProfilePlaceHolder.Background = chatScreen.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum)) as SolidColorBrush;
                                            ucTeamMember.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(member.name, "chat");
                                        }
                                        else
                                        {
                                            ucTeamMember.gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                                            ucTeamMember.gridProfilePlaceHolder.Visibility = System.Windows.Visibility.Collapsed;
                                            // Photo members get colour 0 and empty initials behind
                                            // the image.
                                            ucTeamMember.gridProfilePlaceHolder.Background = chatScreen.FindResource("profilePlaceHolderGridColor0") as SolidColorBrush;
                                            ucTeamMember.profilePlaceHolderName.Text = "";
                                        }

                                        // Falls back to the bundled default-user image when
                                        // nothing is cached.
                                        if (profileImagePath == null || profileImagePath == string.Empty)
                                        {
                                            profileImagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                                        }
                                        try
                                        {
                                            // The screen's ChatImageSource is overwritten for each
                                            // member, so after the loop it holds the last member's
                                            // image.
                                            chatScreen.ChatImageSource = Helper.GetBitmapImage(profileImagePath, UriKind.RelativeOrAbsolute);
                                            ucTeamMember.imgTeamMember.Source = chatScreen.ChatImageSource;
                                        }
                                        catch (Exception)
                                        {
                                            chatScreen.ChatImageSource = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                                            ucTeamMember.imgTeamMember.Source = chatScreen.ChatImageSource;
                                        }
                                        // A null presence id leaves the presence image visible
                                        // without setting its picture.
                                        if (member.presence_option_id != null)
                                        {
                                            chatScreen.setPresenceImagetoControl(ucTeamMember.imgPresence, member.presence_option_id, member.presence_string);
                                        }
                                        else
                                        {
                                            // Visibility only; no picture is assigned in this
                                            // case.
                                            ucTeamMember.imgPresence.Visibility = System.Windows.Visibility.Visible;
                                        }
                                        chatScreen.btnTeamList.lbMemberList.Items.Add(ucTeamMember);
                                        i++;
                                    }
                                    catch (Exception ex)
                                    {
                                        Helper.WriteToLogFile("SetMemberMenuItem ex2::" + ex.Message, LoggingLevel.DEBUG);
                                    }
                                }

                                #region Add Member to Group & view Member Menu Visibility

                                // The add-members item is shown when the invite setting is "Y" in
                                // any case, or the user created the conversation; otherwise the
                                // add-member grid is hidden as well.
                                if (chatScreen.AddMemeberToGroup.ToUpper() == "Y" || chatScreen.conversation.creator_id == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                                    chatScreen.mnuAddMembers.Visibility = Visibility.Visible;
                                else
                                {
                                    chatScreen.gridAddMemberToTeam.Visibility = System.Windows.Visibility.Collapsed;
                                    chatScreen.mnuAddMembers.Visibility = Visibility.Collapsed;
                                }

                                // Shown only when there is at least one member; an empty list
                                // leaves the item as it was.
                                if (chatScreen.conversation.members.Count > 0)
                                {
                                    chatScreen.mnuViewMembers.Visibility = Visibility.Visible;
                                }
                                #endregion

                                // The thumbnail download is optional, so callers can rebuild the
                                // list from cached images only.
                                if (startDownloadThread)
                                {
                                    // The lambda checks conversation and members again because the
                                    // thread starts after this callback has moved on.
                                    ThreadStart ths1 = new ThreadStart(() =>
                                    {
                                        if (chatScreen.conversation != null && chatScreen.conversation.members != null)
                                        {
                                            try
                                            {
                                                // RefreshImageThumbnail iterates the list returned
                                                // by Clone() rather than conversation.members
                                                // itself.
                                                IList<UserData> templist = chatScreen.conversation.members.Clone();
                                                RefreshImageThumbnail(templist);
                                            }
                                            catch (Exception ex)
                                            {
                                                Helper.WriteToLogFile("SetMemberMenuItem RefreshImageThumbnail ex1::" + ex.Message, LoggingLevel.DEBUG);
                                            }
                                        }
                                        return;
                                    });
                                    // Unlike FollowClick and RenameConv, no apartment state is set
                                    // for this thread.
                                    Thread thread1 = new Thread(ths1);
                                    thread1.Start();
                                }



                            }
                            catch (Exception ex)
                            {
                                Helper.WriteToLogFile("SetMemberMenuItem Chat Screen ex::" + ex.Message, LoggingLevel.DEBUG);
                            }
                        }), DispatcherPriority.Background, null);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs SettingInvite" + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Downloads each member's thumbnail on a worker thread and applies it to that member's
        /// control. A member needs both an id and a photo URL; a failed download falls back to the
        /// default image path. Each result is set on the UI thread through a synchronous Invoke, on
        /// the control whose DataContext is the very same object as the list entry.
        /// </summary>
        private void RefreshImageThumbnail(IList<UserData> list)
        {
            string userID = string.Empty;
            string photoURL = string.Empty;
            string Preview_URL = string.Empty;
            try
            {
                // Each user has its own try block, so one failure only skips that user.
                foreach (var user in list)
                {
                    try
                    {
                        // Both values are kept outside the loop so the catch below can log the
                        // current user's id and URL.
                        photoURL = user.photo;
                        userID = user.id;
                        // Users without an id or a photo URL are skipped and keep whatever image
                        // SetMemberMenuItem gave them.
                        if (userID != null && userID != string.Empty && photoURL != null && photoURL != string.Empty)
                        {
                            try
                            {
                                // Blocking download on this worker thread; it returns the path of
                                // the image to show.
                                Preview_URL = ImageThumbnail.DownlodChatImage(userID, photoURL);
                            }
                            catch (Exception)
                            {
                                // On a failed download the bundled default image is shown instead.
                                Preview_URL = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            }

                            // An empty or null result leaves the control's image unchanged.
                            if (Preview_URL != null && Preview_URL != string.Empty)
                            {
                                // Invoke waits for the UI update, so Preview_URL, which is shared
                                // across iterations, is read before the next user overwrites it.
                                chatScreen.Dispatcher.Invoke(
                                   (Action)(() =>
                                   {
                                       try
                                       {
                                           if (chatScreen.btnTeamList != null && chatScreen.btnTeamList.lbMemberList != null)
                                           {
                                               foreach (var item in chatScreen.btnTeamList.lbMemberList.Items)
                                               {
                                                   if (item != null)
                                                   {
                                                       try
                                                       {
                                                           var ucTmMember = item as UC_TeamMemberControl;
                                                           if (ucTmMember != null)
                                                           {
                                                               // DataContext is typed object, so this is a
                                                               // reference comparison; only the exact object set in
                                                               // SetMemberMenuItem matches.
                                                               if (ucTmMember.DataContext == user)
                                                               {
                                                                   if (Preview_URL != null || Preview_URL != string.Empty)
                                                                   {
                                                                       try
                                                                       {
                                                                           // A path that cannot be loaded falls back to the
                                                                           // default image in the catch.
                                                                           ucTmMember.imgTeamMember.Source = Helper.GetBitmapImage(Preview_URL, UriKind.RelativeOrAbsolute);
                                                                       }
                                                                       catch (Exception ex)
                                                                       {
                                                                           ucTmMember.imgTeamMember.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                                                                           Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Chat Screen Ex1::" + ex.Message, LoggingLevel.DEBUG);
                                                                       }
                                                                       // Each user matches at most one control, so the scan
                                                                       // stops at the first hit.
                                                                       break;
                                                                   }
                                                               }
                                                           }
                                                       }
                                                       catch (Exception ex)
                                                       {
                                                           Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Dispatcher Screen ex1::" + ex.Message, LoggingLevel.DEBUG);
                                                       }
                                                   }
                                               }
                                           }
                                       }
                                       catch (Exception ex)
                                       {
                                           Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Dispatcher Screen ex2::" + ex.Message, LoggingLevel.DEBUG);
                                       }
                                   }));
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Chat Screen ex::" + userID + "::" + Preview_URL + "::" + ex.Message, LoggingLevel.DEBUG);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs RefreshImageThumbnail Chat Screen outer ex::" + ex.Message, LoggingLevel.DEBUG);
            }
        }

        #endregion

        #region "mouse enter on menu"
        /// <summary>
        /// Puts the hover icon on the direct-chat create-group item; this and the handlers below
        /// each build a fresh Image from a pack URI and assign it as the item's icon, with the
        /// leave handler restoring the normal image.
        /// </summary>
        public void _mnuCreateGroupConversation_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    // Same hover image as mnuAddMembers_MouseEnter.
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_addcolleague_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuCreateGroupConversation.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCreateGroupConversation_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the normal create-group icon with the shared 24-unit high-quality style.
        /// </summary>
        internal void _mnuCreateGroupConversation_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_addcolleague.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuCreateGroupConversation.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCreateGroupConversation_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Hover icon for the copy item in the direct-chat menu.
        /// </summary>
        internal void _mnuCopyChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_copy_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuCopyChat.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the direct-chat copy icon.
        /// </summary>
        internal void _mnuCopyChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_copy.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuCopyChat.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Team-menu copy item; this one sets an explicit 24 by 24 size instead of using the style
        /// resource.
        /// </summary>
        internal void mnuCopyChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_copy_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;
                    chatScreen.mnuCopyChat.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the team-menu copy icon at the same explicit size.
        /// </summary>
        internal void mnuCopyChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_copy.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;
                    chatScreen.mnuCopyChat.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Hover icon for the delete-team item, sized explicitly.
        /// </summary>
        internal void mnuDeleteConv_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_menuDeleteLeaveTeam_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;
                    chatScreen.mnuDeleteConv.Icon = imgTemp;
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuCopyChat_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the delete-team icon.
        /// </summary>
        internal void mnuDeleteConv_MouseLeave()
        {


            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_menuDeleteLeaveTeam.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;
                    chatScreen.mnuDeleteConv.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuDeleteConv_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }



        }

        /// <summary>
        /// Hover icon for refresh in the direct-chat menu, using the style resource.
        /// </summary>
        internal void _mnuRefreshChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_menurefresh_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuRefreshChat.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuRefreshChat_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }


        /// <summary>
        /// Restores the direct-chat refresh icon.
        /// </summary>
        internal void _mnuRefreshChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_menurefresh.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");

                    chatScreen._mnuRefreshChat.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuRefreshChat_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Team-menu refresh item with explicit 24 by 24 sizing.
        /// </summary>
        internal void mnuRefreshChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_menurefresh_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;

                    chatScreen.mnuRefreshChat.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuRefreshChat_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the team-menu refresh icon.
        /// </summary>
        internal void mnuRefreshChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_menurefresh.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;
                    chatScreen.mnuRefreshChat.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuRefreshChat_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Hover icon for set-picture; the dimmed image set while muted is a separate control and
        /// is not touched here.
        /// </summary>
        internal void mnuSetGroupPicture_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuEditGrpImage_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;

                    chatScreen.mnuSetGroupPicture.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuSetGroupPicture_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the set-picture icon.
        /// </summary>
        internal void mnuSetGroupPicture_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuEditGrpImage.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;

                    chatScreen.mnuSetGroupPicture.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuSetGroupPicture_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Hover icon for the follow item.
        /// </summary>
        internal void mnuFollow_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuFollow_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");

                    chatScreen.mnuFollow.Icon = imgTemp;
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuFollow_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Restores the follow icon.
        /// </summary>
        internal void mnuFollow_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuFollow.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");

                    chatScreen.mnuFollow.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuFollow_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }


        }

        /// <summary>
        /// Hover icon for the invite setting item; the item's check mark is set separately by
        /// SettingInvite.
        /// </summary>
        internal void mnuSettingInvite_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuInviteOthersSetting_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;

                    chatScreen.mnuSettingInvite.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuSettingInvite_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }


        }
        /// <summary>
        /// Restores the invite setting icon.
        /// </summary>
        internal void mnuSettingInvite_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuInviteOthersSetting.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;

                    chatScreen.mnuSettingInvite.Icon = imgTemp;
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuSettingInvite_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Hover icon for leave; the icon is replaced but the item's own opacity is not, so it
        /// stays dimmed while muted.
        /// </summary>
        internal void mnuLeaveChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuLeaveConvo_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;
                    chatScreen.mnuLeaveChat.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuLeaveChat_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the leave icon.
        /// </summary>
        internal void mnuLeaveChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuLeaveConvo.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;
                    chatScreen.mnuLeaveChat.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuLeaveChat_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }


        /// <summary>
        /// Hover icon for the profile item.
        /// </summary>
        internal void _mnuinfo_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuViewProfile_onhover.png";

                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuinfo.Icon = imgTemp;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }



        /// <summary>
        /// Restores the profile icon.
        /// </summary>
        internal void _mnuinfo_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuViewProfile.png";

                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuinfo.Icon = imgTemp;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuinfo_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }


        /// <summary>
        /// Hover icon for rename.
        /// </summary>
        internal void mnuRenameChat_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_rename_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;

                    chatScreen.mnuRenameChat.Icon = imgTemp;
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuRenameChat_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Restores the rename icon.
        /// </summary>
        internal void mnuRenameChat_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_rename.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Width = 24;
                    imgTemp.Height = 24;

                    chatScreen.mnuRenameChat.Icon = imgTemp;
                }


            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuRenameChat_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Picks the hover icon that matches the mute item's current header, so the hover image
        /// follows the mute state. A header that is not a string makes the cast throw, and the
        /// error is logged.
        /// </summary>
        internal void mnuMuteConvo_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    // "Unmute Conversation" is set by ConversationMute; any other header gets the
                    // mute hover icon.
                    if ((string)chatScreen.mnuMuteConvo.Header == "Unmute Conversation")
                    {
                        chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/unmute_onhover.png");
                    }
                    else
                    {
                        chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute_onhover.png");
                    }
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuMuteConvo_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Same header test as the enter handler, going back to the non-hover icons.
        /// </summary>
        internal void mnuMuteConvo_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    if ((string)chatScreen.mnuMuteConvo.Header == "Unmute Conversation")
                    {
                        chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/unmute.png");
                    }
                    else
                    {
                        chatScreen.setMuteMenuIcon("pack://application:,,,/Resources/UserControl/mute.png");
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuMuteConvo_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Builds the mute item's icon from the given path with the shared 24-unit style; the path
        /// must be an absolute URI.
        /// </summary>
        internal void setMuteMenuIcon(string pimagePath)
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = pimagePath;
                    Image imgTemp = new Image();
                    // A relative path makes the Uri constructor throw; the error is logged and the
                    // icon stays unchanged.
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuMuteConvo.Icon = imgTemp;

                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs setMuteMenuIcon " + ex.Message, LoggingLevel.DEBUG);
            }
        }


        /// <summary>
        /// Opens the direct-chat contact's file history in the browser when Constants.loggedInState
        /// is 1; otherwise it launches the client application instead.
        /// </summary>
        internal void _mnuViewFiles_Click()
        {

            try
            {
                if (chatScreen != null)
                {
                    // Only state 1 builds the address; every other value goes to the client
                    // launcher.
                    if (Constants.loggedInState == 1)
                    {
                        var domainURL = chatScreen.MainFrameControl.CurrentSite.URL;
                        if (!domainURL.StartsWith("http"))
                        {
                            domainURL = "https://" + chatScreen.MainFrameControl.CurrentSite.URL;
                        }
                        // The address is built from the site URL, the conversation's userID and
                        // Constants.SESSION_ID in the query.
                        System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo(string.Format("{0}/oc/users/{1}/chat_history?type=files&felix_session_id={2}",domainURL,chatScreen.conversation.userID,Constants.SESSION_ID));
                        // Process.Start hands the address to the shell, which opens it in the
                        // default browser.
                        System.Diagnostics.Process.Start(sInfo);
                    }
                    else
                    {
                        // Fallback path for any state other than 1.
                        Helper.launchFenroDorClientApplication();
                    }
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuViewFiles_Click " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Hover icon for the direct-chat view-files item.
        /// </summary>
        internal void _mnuViewFiles_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnufile_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");

                    chatScreen._mnuViewFiles.Icon = imgTemp;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuViewFiles_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }



        }

        /// <summary>
        /// Restores the direct-chat view-files icon.
        /// </summary>
        internal void _mnuViewFiles_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnufile.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");

                    chatScreen._mnuViewFiles.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuViewFiles_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Hover icon for the huddle item in the direct-chat menu.
        /// </summary>
        internal void _mnuHuddle_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/huddledefault_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuHuddle.Icon = imgTemp;
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuHuddle_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores that huddle icon.
        /// </summary>
        internal void _mnuHuddle_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/huddledefault.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");

                    chatScreen._mnuHuddle.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuHuddle_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Team-menu huddle item, using the same two images.
        /// </summary>
        internal void mnuHuddle_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/huddledefault_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuHuddle.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuHuddle_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the team-menu huddle icon.
        /// </summary>
        internal void mnuHuddle_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/huddledefault.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuHuddle.Icon = imgTemp;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuHuddle_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Switches the header into add-members mode: the normal header is hidden and the new
        /// header with its close and confirm controls is shown.
        /// </summary>
        internal void mnuAddMembers_Click()
        {
            try
            {
                if (chatScreen != null)
                {
                    // The two headers are alternatives and are swapped together.
                    chatScreen.gridHeader.Visibility = System.Windows.Visibility.Collapsed;
                    chatScreen.gridNewHeader.Visibility = System.Windows.Visibility.Visible;
                    chatScreen.addColleaguecloseGrid.Visibility = System.Windows.Visibility.Visible;
                    chatScreen.addColleagueTickGrid.Visibility = System.Windows.Visibility.Visible;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuAddMembers_Click " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Hover icon for add-members.
        /// </summary>
        internal void mnuAddMembers_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_addcolleague_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuAddMembers.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuAddMembers_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the add-members icon.
        /// </summary>
        internal void mnuAddMembers_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_addcolleague.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuAddMembers.Icon = imgTemp;
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuAddMembers_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Shows the team's members in a modal window. Each member gets the same control setup as
        /// SetMemberMenuItem, plus a " (Guest)" suffix for user type "G", and images come only from
        /// the local cache with no download. The window is created and owned before the null check,
        /// so a missing conversation means it is never shown.
        /// </summary>
        internal void mnuViewMembers_Click()
        {
            try
            {
                if (chatScreen != null)
                {
                    // The owner is the chat tab, so the dialog stays on top of it.
                    TeamMemberWindow _teamMemberWindow = new TeamMemberWindow();
                    _teamMemberWindow.Owner = chatScreen.MainFrameControl.tabchatscreen;
                    // Returns before any member is built and before ShowDialog.
                    if (chatScreen.conversation == null)
                        return;

                    string ProfileImagePath = "pack://application:,,,/Resources/UserControl/invite.png";

                    _teamMemberWindow.lbMemberList.Items.Clear();
                    UC_TeamMemberControl ucTeamMember = null;

                    int i = 0;
                    // Each member is built in its own try block, so one failure skips only that
                    // member.
                    foreach (UserData Member in chatScreen.conversation.members)
                    {
                        try
                        {
                            var userGuestName = string.Empty;
                            // The null check comes first; "g" and "G" both mark a guest.
                            if (Member.user_type != null && Member.user_type.ToUpper() == "G")
                            {
                                userGuestName = " (Guest)";
                            }
                            else
                            {
                                userGuestName = "";
                            }

                            ucTeamMember = new UC_TeamMemberControl();
                            ucTeamMember.MainFrameControl = chatScreen.MainFrameControl;
                            ucTeamMember.chatScreenObj = chatScreen;
                            ucTeamMember.DataContext = Member;
                            // The name is unescaped and converted as in SetMemberMenuItem, then
                            // the guest suffix is appended.
                            ucTeamMember.txtTeamMember.Text = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Member.name)) + userGuestName;

                            ProfileImagePath = Helper.GetImagePath_FromTemp(Member.id);
                            // Placeholder rules match SetMemberMenuItem: a default photo or no
                            // cached image.
                            if (Member.has_default_photo.ToUpper() == "TRUE" || ProfileImagePath == string.Empty)
                            {
                                ucTeamMember.gridProfileImage.Visibility = System.Windows.Visibility.Collapsed;
                                ucTeamMember.gridProfilePlaceHolder.Visibility = System.Windows.Visibility.Visible;
                                // Same id-based colour key as in SetMemberMenuItem, so a member
                                // looks the same in both lists.
                                var sum = Helper.getSumOfDigits(Member.id);
                                ucTeamMember.gridProfilePlaceHolder.Background = chatScreen.FindResource("profilePlaceHolderGridColor" + Convert.ToInt16(sum)) as SolidColorBrush;
                                ucTeamMember.profilePlaceHolderName.Text = Helper.GetUserNameForPlaceHolder(Member.name, "chat");
                            }
                            else
                            {
                                ucTeamMember.gridProfileImage.Visibility = System.Windows.Visibility.Visible;
                                ucTeamMember.gridProfilePlaceHolder.Visibility = System.Windows.Visibility.Collapsed;
                                ucTeamMember.gridProfilePlaceHolder.Background = chatScreen.FindResource("profilePlaceHolderGridColor0") as SolidColorBrush;
                                ucTeamMember.profilePlaceHolderName.Text = string.Empty;

                            }

                            if (ProfileImagePath == null || ProfileImagePath == string.Empty)
                            {
                                ProfileImagePath = "pack://application:,,,/Resources/UserControl/chat_defaultuser.png";
                            }
                            try
                            {
                                // This also overwrites the screen's ChatImageSource, as the header
                                // list does.
                                chatScreen.ChatImageSource = Helper.GetBitmapImage(ProfileImagePath, UriKind.RelativeOrAbsolute);
                                ucTeamMember.imgTeamMember.Source = chatScreen.ChatImageSource;
                            }
                            catch (Exception )
                            {
                                chatScreen.ChatImageSource = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
                                ucTeamMember.imgTeamMember.Source = chatScreen.ChatImageSource;
                            }
                            if (Member.presence_option_id != null)
                            {
                                chatScreen.setPresenceImagetoControl(ucTeamMember.imgPresence, Member.presence_option_id, Member.presence_string);
                            }
                            else
                            {
                                ucTeamMember.imgPresence.Visibility = System.Windows.Visibility.Visible;
                            }
                            // Added to the dialog's own list, not the header list.
                            _teamMemberWindow.lbMemberList.Items.Add(ucTeamMember);
                            i++;
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("mnuViewMembers_Click ex2::" + ex.Message, LoggingLevel.DEBUG);
                        }
                    }

                    // Blocks until the dialog is closed.
                    _teamMemberWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewMembers_Click " + ex.Message, LoggingLevel.DEBUG);
            }

        }

        /// <summary>
        /// Hover icon for view-members.
        /// </summary>
        internal void mnuViewMembers_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_memberMenu_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuViewMembers.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewMembers_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the view-members icon.
        /// </summary>
        internal void mnuViewMembers_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_memberMenu.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuViewMembers.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewMembers_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Team version of view-files: same login-state test and URL prefix, but the address uses
        /// the conversation id under the team path instead of the contact's user id.
        /// </summary>
        internal void mnuViewFiles_Click()
        {
            try
            {
                if (chatScreen != null)
                {
                    // The same loggedInState value 1 gate as _mnuViewFiles_Click.
                    if (Constants.loggedInState == 1)
                    {
                        var domainURL = chatScreen.MainFrameControl.CurrentSite.URL;
                        if (!domainURL.StartsWith("http"))
                        {
                            domainURL = "https://" + chatScreen.MainFrameControl.CurrentSite.URL;
                        }
                        // Built from the site URL, conversation.id and Constants.SESSION_ID.
                        System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo(string.Format("{0}/oc/teams/{1}/chat_history?type=files&felix_session_id={2}",domainURL, chatScreen.conversation.id, Constants.SESSION_ID));
                        System.Diagnostics.Process.Start(sInfo);
                    }
                    else
                    {
                        Helper.launchFenroDorClientApplication();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewFiles_Click " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Hover icon for the team view-files item.
        /// </summary>
        internal void mnuViewFiles_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnufile_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");

                    chatScreen.mnuViewFiles.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewFiles_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Restores the team view-files icon.
        /// </summary>
        internal void mnuViewFiles_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    var imagepath = "pack://application:,,,/Resources/UserControl/chat_mnufile.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuViewFiles.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuViewFiles_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Normal icon for the direct-chat delete-message item.
        /// </summary>
        internal void _mnuDeleteMessage_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuDeleteMessage.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuDeleteMessage.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuDeleteMessage_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Hover icon for the direct-chat delete-message item.
        /// </summary>
        internal void _mnuDeleteMessage_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuDeleteMessage_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen._mnuDeleteMessage.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs _mnuDeleteMessage_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Normal icon for the team delete-message item.
        /// </summary>
        internal void mnuDeleteMessage_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    var imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuDeleteMessage.png";
                    var imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuDeleteMessage.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuDeleteMessage_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Hover icon for the team delete-message item.
        /// </summary>
        internal void mnuDeleteMessage_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    var imagepath = "pack://application:,,,/Resources/UserControl/chat_mnuDeleteMessage_onhover.png";
                    var imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuDeleteMessage.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuDeleteMessage_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Normal icon for the configure-integrations item.
        /// </summary>
        internal void mnuConfigureIntegrations_MouseLeave()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/settings.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuConfigureIntegrations.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuConfigureIntegrations_MouseLeave " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Hover icon for the configure-integrations item.
        /// </summary>
        internal void mnuConfigureIntegrations_MouseEnter()
        {
            try
            {
                if (chatScreen != null)
                {
                    string imagepath = "pack://application:,,,/Resources/UserControl/settings_onhover.png";
                    Image imgTemp = new Image();
                    imgTemp.Source = new BitmapImage(new Uri(imagepath, UriKind.Absolute));
                    imgTemp.Style = (Style)chatScreen.FindResource("Image24StyleHighQuality");
                    chatScreen.mnuConfigureIntegrations.Icon = imgTemp;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MenuActions.cs mnuConfigureIntegrations_MouseEnter " + ex.Message, LoggingLevel.DEBUG);
            }
        }
        #endregion
        #region "Delegate"
        /// <summary>
        /// Takes the upload details so SetGroupPictureChat can start UploadGroupProfileImage on a
        /// thread-pool thread through BeginInvoke.
        /// </summary>
        private delegate void DoWorkDownLoadImage(FileUploadInfo info);
        /// <summary>
        /// Public and parameterless; every logout path wraps footerUserControl.doLogout in it and
        /// calls BeginInvoke.
        /// </summary>
        public delegate void UpdateNotificationUIDelegate();
        /// <summary>
        /// Parameterless; used by DeleteConv to start CalldeleteConversationServiceCall on a
        /// worker.
        /// </summary>
        private delegate void UpdaterDelegate();
        /// <summary>
        /// Parameterless despite its name; GridUnMuteConvo and MuteConvo use it to start
        /// UnmuteConversation through BeginInvoke.
        /// </summary>
        private delegate void DoWorkOneArgDelegate();
        #endregion
    }
}
