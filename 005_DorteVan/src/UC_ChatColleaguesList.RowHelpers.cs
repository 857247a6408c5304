using DorteVan.Data;
using SeldaTra;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan
{
    /// <summary>
    /// The row helpers the colleague list fills its tables with, its picture refresh, its
    /// Outlook contacts, and opening a chat from a row.
    /// </summary>
    public partial class UC_ChatColleaguesList
    {
        /// <summary>
        /// The presence columns of a colleague row from its presence string: the image, its
        /// sort type (1 online, 2 busy, 3 idle, 4 mobile, 5 offline) and which icon shows.
        /// </summary>
        public void setPresenceVisibilityRow(string presenceString, DataRow row)
        {
            string presence = (presenceString ?? string.Empty).ToLower();
            bool isMobile = presence == "online on mobile";
            if (presence == "online")
            {
                row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_online.png";
                row["chatPresenceType"] = 1;
            }
            else if (isMobile)
            {
                row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_mobile.png";
                row["chatPresenceType"] = 4;
            }
            else if (presence == "busy")
            {
                row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_busy.png";
                row["chatPresenceType"] = 2;
            }
            else if (presence == "idle")
            {
                row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_idle.png";
                row["chatPresenceType"] = 3;
            }
            else
            {
                row["chatPresenceImage"] = "pack://application:,,,/Resources/UserControl/chat_offline.png";
                row["chatPresenceType"] = 5;
            }
            row["chatPresenceImageVisibility"] = isMobile ? "Collapsed" : "Visible";
            row["chatPresenceImageMobileVisibility"] = isMobile ? "Visible" : "Collapsed";
            row["chatPresenceImageTeamVisibility"] = "Collapsed";
            row["chatPresenceImageOutlookVisibility"] = "Collapsed";
        }

        /// <summary>
        /// A team row shows the team icon, not a presence.
        /// </summary>
        public void setGroupPresenceIconVisibility(DataRow row)
        {
            row["chatPresenceImageVisibility"] = "Collapsed";
            row["chatPresenceImageMobileVisibility"] = "Collapsed";
            row["chatPresenceImageTeamVisibility"] = "Visible";
            row["chatPresenceImageOutlookVisibility"] = "Collapsed";
        }

        /// <summary>
        /// Picture or place holder for row i of the server's table: with no photo of its own the
        /// row shows the initials on the colour of its id's digit sum. The type ("chat" or
        /// "groupchat") also gives the row's chatType, which the people and team lists select by.
        /// </summary>
        public void setImageOrProfilePlaceHolderRow(DataTable sourceTable, DataRow row, int i, string name, string type)
        {
            row["chatType"] = type == "chat" ? (int)Constants.eNetworkContactsType.OneToOne : (int)Constants.eNetworkContactsType.GroupChat;
            bool hasDefaultPhoto = true;
            if (sourceTable.Columns.Contains("has_default_photo"))
            {
                hasDefaultPhoto = sourceTable.Rows[i]["has_default_photo"].ToString().ToUpper() != "FALSE";
            }
            row["has_default_photo"] = hasDefaultPhoto;
            if (hasDefaultPhoto)
            {
                long sum = Helper.getSumOfDigits(row["chatColleagueID"].ToString());
                row["ProfileNameForPlaceholder"] = Helper.GetUserNameForPlaceHolder(name, type).ToUpper();
                row["gridProfilePlaceHolderColor"] = Helper.ProfilePlaceHolderGridColor[sum % Helper.ProfilePlaceHolderGridColor.Length];
                row["gridProfileImageVisibility"] = "Collapsed";
                row["gridProfilePlaceHolderVisibility"] = "Visible";
            }
            else
            {
                row["ProfileNameForPlaceholder"] = string.Empty;
                row["gridProfileImageVisibility"] = "Visible";
                row["gridProfilePlaceHolderVisibility"] = "Collapsed";
            }
        }

        /// <summary>
        /// Downloads the pictures named in the preview-URL table and puts them into the rows of
        /// the master list (or, for a search, of the search list).
        /// </summary>
        public void RefreshImageThumbnail(DataTable previewUrlTable, bool isSearch = false)
        {
            try
            {
                for (int i = 0; i < previewUrlTable.Rows.Count; i++)
                {
                    if (Constants.loggedInState == 0)
                    {
                        break;
                    }
                    try
                    {
                        DataRow previewRow = previewUrlTable.Rows[i];
                        string colleagueID = previewRow["chatColleagueID"].ToString();
                        string conversationType = previewRow["chatconversation_type"].ToString();
                        string photoURL = previewRow["chatPhoto"].ToString();
                        if (colleagueID == string.Empty || photoURL == string.Empty || photoURL.StartsWith("pack://"))
                        {
                            continue;
                        }
                        string savePath = ImageThumbnail.DownlodChatImage(colleagueID, photoURL);
                        if (string.IsNullOrEmpty(savePath))
                        {
                            continue;
                        }
                        DataTable target = isSearch ? chatColleagueList : chatColleagueMasterList;
                        if (target == null)
                        {
                            continue;
                        }
                        DataRow[] rows = target.Select("chatColleagueID='" + colleagueID.Replace("'", "''") + "' and chatconversation_type='" + conversationType.Replace("'", "''") + "'");
                        lock (target)
                        {
                            UpdateImageToMasterList(rows, savePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Helper.WriteToLogFile("RefreshImageThumbnail row Ex_" + ex.Message, LoggingLevel.Error);
                    }
                }
                if (Application.Current != null && Constants.loggedInState == 1)
                {
                    Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                    {
                        MainFrame.SaveImageFileDictionary();
                    }));
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RefreshImageThumbnail Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// The contacts of Outlook's contact folder: rows for the same-domain and other-domain
        /// contacts, merged into the colleague list.
        /// </summary>
        public void CreateOutlookContactList(DataTable parentMasterList)
        {
            outlookObj = new Microsoft.Office.Interop.Outlook.Application();
            Folder_Contacts = outlookObj.GetNamespace("MAPI").GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);
            OutlookItems = Folder_Contacts.Items;
            if (chatOutlookColleagueMasterList == null)
            {
                chatOutlookColleagueMasterList = InitializeDatatable_listview(new DataTable());
            }
            else
            {
                chatOutlookColleagueMasterList.Clear();
            }
            int sameDomainContactCount;
            int otherDomainContactCount;
            createColleagueItemFromOutlookContacts(OutlookItems, chatOutlookColleagueMasterList, parentMasterList, out sameDomainContactCount, out otherDomainContactCount);
            MergeOutlookcontacts(parentMasterList);
            if (sameDomainContactCount > 0)
                Addoutlooksamegroupheader(chatOutlookColleagueMasterList, GetSameGroupDomainNameHeader());
            if (otherDomainContactCount > 0)
                AddoutlookOthergroupheader(chatOutlookColleagueMasterList);
        }

        /// <summary>
        /// A click on a colleague, team or Outlook contact row opens its chat.
        /// </summary>
        private void colleagueListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListView listView = sender as ListView;
            DataRowView rowView = listView == null ? null : listView.SelectedItem as DataRowView;
            if (rowView == null)
            {
                return;
            }
            listView.SelectedItem = null;
            DataRow row = rowView.Row;
            string conversationType = row["chatconversation_type"].ToString();
            string colleagueID = row["chatColleagueID"].ToString();
            if (colleagueID == string.Empty)
            {
                return;
            }
            // Only the program's own colleagues and teams (network type 0) and Outlook contacts
            // open a chat; header rows and the Google/LinkedIn contacts have their own buttons.
            if (row["chatPresenceString"].ToString() == "Outlook")
            {
                ConversationData contact = new ConversationData(colleagueID);
                contact.userID = colleagueID;
                contact.userName = row["chatScreenname"].ToString();
                contact.type = ChatMode.outlookchat;
                InitiliazeChatScreen(contact);
            }
            else if (row["NetworkContactsType"].ToString() != "0")
            {
                return;
            }
            else if (conversationType == ChatMode.groupchat)
            {
                ConversationData team = new ConversationData(row["chatconversation_id"].ToString() != string.Empty ? row["chatconversation_id"].ToString() : colleagueID);
                team.userName = row["chatScreenname"].ToString();
                team.type = ChatMode.groupchat;
                team.sub_type = row["conv_sub_type"].ToString();
                team.creator_id = row["creator_id"].ToString();
                InitiliazeChatScreen(team);
            }
            else
            {
                CrateTabChatScreen(row);
            }
        }
    }
}
