/*
 * Fills chatScreen.teamMembers, the suggestion list of the chat screen's colleague search box.
 * SetTeamMemberCombo clears and rebuilds the list from the one-to-one rows of the colleague master
 * table, filtered by the typed text and by IsAlreadyIn. SearchColleagues queries the server on a
 * worker thread and builds its entries there. On the dispatcher it appends those that are not the
 * signed-in user, not excluded and not already suggested, then signals that population is
 * complete. SetTeamMemberCombo clears the list, so calling it after a search drops the server
 * results. Both methods rebind ItemsSource so the box shows the changed list.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;

namespace DorteVan.WPFWindow.ChatScreen_SubHelper
{
    /// <summary>
    /// The suggestions of the chat screen's colleague search box: the colleagues of the chat
    /// tab's list, and colleagues found on the server for what was typed.
    /// </summary>
    public class ChatScreen_Search
    {
        /// <summary>
        /// The owning screen, whose main frame, selected members, conversation and search box both
        /// methods read and update.
        /// </summary>
        private ChatScreen chatScreen;

        public ChatScreen_Search(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// Fills the suggestions from the colleague list: every one-to-one colleague who is not
        /// chosen yet and is not a member of this conversation.
        /// </summary>
        public void SetTeamMemberCombo(string searchText)
        {
            try
            {
                // Without the main frame or the colleague list, the current suggestions are left
                // as they are.
                if (chatScreen.MainFrameControl == null || chatScreen.MainFrameControl.chatColleaguesListControl == null)
                {
                    return;
                }
                DataTable master = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList;
                if (master == null)
                {
                    return;
                }
                DataRow[] rows;
                // Select runs under a lock on the table object, so it is serialized with any other
                // code that locks the same table.
                lock (master)
                {
                    // Only one-to-one colleague rows are offered; group conversation rows are left
                    // out.
                    rows = master.Select("chatconversation_type='chat'");
                }
                // Cleared before refilling, which also drops server results from an earlier
                // search.
                chatScreen.teamMembers.Clear();
                foreach (DataRow row in rows)
                {
                    ChatScreen.TeamOrFollowersList member = CreateMember(row);
                    if (IsAlreadyIn(member.ID))
                    {
                        continue;
                    }
                    // Case-insensitive substring match in the current culture: "ann" matches
                    // "Joanna". Empty text keeps every row.
                    if (!string.IsNullOrEmpty(searchText) && member.Name.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) < 0)
                    {
                        continue;
                    }
                    chatScreen.teamMembers.Add(member);
                }
                chatScreen.IsChatCalliuguelistPresent = chatScreen.teamMembers.Count > 0;
                // Setting the same list instance again would not count as a change, so the source
                // is set to null first to force a rebind.
                chatScreen.ColleagueSearch.ItemsSource = null;
                chatScreen.ColleagueSearch.ItemsSource = chatScreen.teamMembers;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen_Search SetTeamMemberCombo Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Asks the server for colleagues matching the text and adds the ones not suggested yet.
        /// Runs on the search worker.
        /// </summary>
        public void SearchColleagues(string searchText)
        {
            try
            {
                FenroDorJsonConnector connector = new FenroDorJsonConnector(chatScreen.MainFrameControl.CurrentSite.URL);
                string response = connector.getSearchColleaguesList(searchText);
                if (string.IsNullOrEmpty(response))
                {
                    return;
                }
                DataSet result = connector.GetDataSetFromJSON(response);
                // The reply's list is taken from either a "users" or a "colleagues" table.
                DataTable users = result.Tables["users"] ?? result.Tables["colleagues"];
                if (users == null)
                {
                    return;
                }
                List<ChatScreen.TeamOrFollowersList> found = new List<ChatScreen.TeamOrFollowersList>();
                foreach (DataRow row in users.Rows)
                {
                    // Columns are the same for every row, so if "id" or "name" is missing the loop
                    // stops at the first row and nothing is suggested.
                    if (!users.Columns.Contains("id") || !users.Columns.Contains("name"))
                    {
                        break;
                    }
                    ChatScreen.TeamOrFollowersList member = new ChatScreen.TeamOrFollowersList();
                    member.ID = row["id"].ToString();
                    member.Name = Helper.GetSpecialCharactersFromString(row["name"].ToString());
                    member.Conversation_ID = string.Empty;
                    // Without a has_default_photo column the colleague is treated as having the
                    // default photo.
                    member.hasDefaultPhoto = users.Columns.Contains("has_default_photo") ? row["has_default_photo"].ToString() : "true";
                    member.profileName = Helper.GetUserNameForPlaceHolder(member.Name, "chat");
                    found.Add(member);
                }
                // Only the finished list is handed to the UI thread, which alone changes
                // teamMembers and the box.
                chatScreen.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (ChatScreen.TeamOrFollowersList member in found)
                    {
                        // Skips the signed-in user, anyone already chosen or already a member, and
                        // any ID already suggested, for example by SetTeamMemberCombo.
                        if (member.ID != chatScreen.MainFrameControl.CurrentSite.UserPrimaryID && !IsAlreadyIn(member.ID) && !chatScreen.teamMembers.Any(m => m.ID == member.ID))
                        {
                            chatScreen.teamMembers.Add(member);
                        }
                    }
                    chatScreen.searchExecuted = true;
                    chatScreen.ColleagueSearch.ItemsSource = null;
                    chatScreen.ColleagueSearch.ItemsSource = chatScreen.teamMembers;
                    // Tells the search box that the suggestions for this text are ready.
                    chatScreen.ColleagueSearch.PopulateComplete();
                }));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChatScreen_Search SearchColleagues Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// True when the ID is already in the text box's chosen members. For a conversation that is
        /// not one-to-one (ChatMode.chat), it is also true when the ID is already a member. A
        /// one-to-one conversation's member list is ignored.
        /// </summary>
        private bool IsAlreadyIn(string id)
        {
            if (chatScreen.checkMemberObjectPresentInTextBox(id))
            {
                return true;
            }
            return chatScreen.conversation != null && chatScreen.conversation.members != null && chatScreen.conversation.type != ChatMode.chat
                && chatScreen.conversation.members.Any(member => member.id == id);
        }

        /// <summary>
        /// Maps a master-list row to a suggestion. A row with the default photo ("true" in any
        /// case) shows a coloured placeholder with initials; otherwise it shows the image.
        /// </summary>
        private ChatScreen.TeamOrFollowersList CreateMember(DataRow row)
        {
            ChatScreen.TeamOrFollowersList member = new ChatScreen.TeamOrFollowersList();
            member.ID = row["chatColleagueID"].ToString();
            member.Name = row["chatScreenname"].ToString();
            member.Conversation_ID = row["chatconversation_id"].ToString();
            member.hasDefaultPhoto = row["has_default_photo"].ToString();
            member.TeamType = row["conv_sub_type"].ToString();
            member.ImageFilePath = row["chatPhoto"].ToString();
            if (member.hasDefaultPhoto.ToUpper() == "TRUE")
            {
                member.gridProfileImageVisibility = "Collapsed";
                member.gridProfilePlaceHolderVisibility = "Visible";
                member.borderPlaceHolderColor = row["gridProfilePlaceHolderColor"].ToString();
                member.profileName = row["ProfileNameForPlaceholder"].ToString();
            }
            else
            {
                member.gridProfileImageVisibility = "Visible";
                member.gridProfilePlaceHolderVisibility = "Collapsed";
                member.profileName = string.Empty;
            }
            try
            {
                // If the photo cannot be loaded, the bundled default avatar is used instead.
                member.Imagebitmap = Helper.GetBitmapImage(member.ImageFilePath, UriKind.RelativeOrAbsolute);
            }
            catch (Exception)
            {
                member.Imagebitmap = Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.RelativeOrAbsolute);
            }
            return member;
        }
    }
}
