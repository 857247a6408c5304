/*
 * Fills a chat screen's header (name, tooltips, picture, presence icon and add-member menu) either
 * from the first row found in the master or colleague list or, when no row is used, from the
 * conversation's own fields. ChatScreenProcess fetches the rows and chooses between
 * SetchascreenData and SetDefaultData. When the list returns no rows for an existing conversation,
 * it also starts an STA thread that builds the chat list. Both fill methods queue their control
 * updates with Dispatcher.BeginInvoke, so the header may not have changed yet when they return.
 * Exceptions are caught and written to the log file rather than rethrown. The single chatScreen
 * reference given to the constructor is the state every method reads and writes.
 */
namespace DorteVan
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Chat screen process data.
    /// </summary>
    public class ChatScreenProcessData
    {
        /// <summary>
        /// The chat screen.
        /// </summary>
        private ChatScreen chatScreen;

        /// <summary>
        /// Initializes a new instance of the <see cref="DorteVan.ChatScreenProcessData"/> class.
        /// </summary>
        /// <param name="chatScreen">CHAT screen.</param>
        public ChatScreenProcessData(ChatScreen chatScreen)
        {
            // Stored without a null check. ChatScreenProcess tests it for null, but SetDefaultData
            // and SetchascreenData dereference it directly.
            this.chatScreen = chatScreen;
        }
        /// <summary>
        /// Rows found leads to SetchascreenData, with SetDefaultData as the fallback if it throws.
        /// An empty row list leads to SetDefaultData plus a background chat-list build unless the
        /// conversation is "#NEW#". A null row list or a null master list leads to SetDefaultData
        /// alone.
        /// </summary>
        public void ChatScreenProcess()
        {
            try
            {

                if (chatScreen != null)
                {
                    // Stays null if the lookup throws, and a null list sends the flow to the
                    // SetDefaultData branch below.
                    List<DataRow> dtrows = null;

                    try
                    {

                        dtrows = chatScreen.GetDataRowfromMasterorColleaguesList();

                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("ChatScreenProcess Ex_" + ex.Message, SeldaTra.LoggingLevel.Exception, null, true);
                    }

                    // If the master list is null, the default header is used even when rows were
                    // returned.
                    if (chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null)
                    {

                        if (dtrows != null)
                        {


                            if (dtrows.Count > 0)
                            {

                                try
                                {
                                    SetchascreenData(dtrows);
                                }
                                catch (Exception ex)
                                {
                                    // A failure while filling from the row falls back to the
                                    // conversation-based header before the error is logged.
                                    SetDefaultData();
                                    SeldaTra.Helper.WriteToLogFile("ChatScreenProcess-SetchascreenData Ex_" + ex.Message, SeldaTra.LoggingLevel.Exception, null, true);
                                }
                            }
                            else
                            {
                                SetDefaultData();
                                // A conversation whose userID or id equals "#NEW#" keeps only the
                                // default header, and no chat-list build is started.
                                if (chatScreen.conversation.userID == "#NEW#" || chatScreen.conversation.id == "#NEW#")
                                {
                                    return;
                                }

                                // One non-empty id is enough: userID "" with id "abc" still starts
                                // the thread, while both empty skips it.
                                if (chatScreen.conversation.userID != string.Empty || chatScreen.conversation.id != string.Empty)
                                {

                                    // The new thread replaces any earlier one held in lthrThread
                                    // without waiting for it. SetApartmentState must come before
                                    // Start, because .NET throws if the apartment state is set on
                                    // a started thread.
                                    chatScreen.lthrThread = new System.Threading.Thread(() =>
                                    {
                                        chatScreen.MainFrameControl.chatColleaguesListControl.createChatList(chatScreen.conversation.type, chatScreen);
                                    });
                                    chatScreen.lthrThread.SetApartmentState(ApartmentState.STA);
                                    chatScreen.lthrThread.Start();
                                }
                            }
                        }
                        else
                        {
                            SetDefaultData();
                        }
                    }
                    else
                    {
                        SetDefaultData();
                    }


                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("ChatScreenProcessData.cs ChatScreenProcess" + ex.Message, SeldaTra.LoggingLevel.Exception, null, true);
            }
        }

        /// <summary>
        /// Builds the header from the conversation alone. All the work runs later on the chat
        /// screen's dispatcher, and nothing happens if conversation is null at that time.
        /// </summary>
        public void SetDefaultData()
        {
            chatScreen.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (chatScreen.conversation != null)
                    {
                        string _ModifiedUserUserID = string.Empty;

                        chatScreen.txtChatUserName.Text = chatScreen.conversation.userName;
                        chatScreen.txtChatUserName.ToolTip = chatScreen.conversation.userName;
                        TabItem crtTabItem = chatScreen.Parent as TabItem;
                        if (crtTabItem != null)
                        {
                            TabScreenHeader crtThumpnailHeader = crtTabItem.Header as TabScreenHeader;
                            if (crtThumpnailHeader != null)
                            {
                                // The tab tooltip is only replaced when the name is non-empty, so
                                // an empty name leaves the previous tooltip.
                                if (chatScreen.txtChatUserName != null && chatScreen.txtChatUserName.Text != string.Empty)
                                {
                                    crtThumpnailHeader.ToolTip = chatScreen.txtChatUserName.Text;
                                }
                            }
                        }
                        chatScreen.txtuserorgroupname = chatScreen.conversation.userName;

                        _ModifiedUserUserID = chatScreen.conversation.userID;

                        // Picture lookup order: first "<data path>\Temp\<userID>.png", then the
                        // same path with no extension, then a built-in pack resource chosen by
                        // conversation type. For userID "42" the first try is ...\Temp\42.png.
                        var ChatProfilePicture = SeldaTra.Helper.GetFenroDorDataPath() + "\\Temp\\" + _ModifiedUserUserID + ".png";
                        if (File.Exists(ChatProfilePicture))
                        {
                            try
                            {
                                chatScreen.ChatImageSource = SeldaTra.Helper.GetBitmapImage(ChatProfilePicture, UriKind.Absolute);
                            }
                            catch (Exception)
                            {
                                // If the cached .png exists but fails to load, the single-user
                                // default picture is used, whatever the conversation type.
                                chatScreen.ChatImageSource = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.Absolute);
                            }

                        }
                        else
                        {
                            var guid = chatScreen.conversation.userID;
                            ChatProfilePicture = SeldaTra.Helper.GetFenroDorDataPath() + "\\Temp\\" + guid;
                            if (File.Exists(ChatProfilePicture))
                            {
                                // This load has no catch of its own. A failure here goes to the
                                // outer catch and skips the placeholder and presence steps below.
                                chatScreen.ChatImageSource = SeldaTra.Helper.GetBitmapImage(ChatProfilePicture, UriKind.RelativeOrAbsolute);
                            }
                            else
                            {
                                if (chatScreen.conversation.type == "groupchat")
                                {
                                    chatScreen.ChatImageSource = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultgroup.png", UriKind.Absolute);
                                }
                                else if (chatScreen.conversation.type == "huddle")
                                {
                                    chatScreen.ChatImageSource = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/huddleTabdefault.png", UriKind.Absolute);
                                }
                                else
                                {
                                    chatScreen.ChatImageSource = SeldaTra.Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.Absolute);
                                }
                                // The placeholder grid is drawn only when no picture file was
                                // found and the userID is not "#NEW#". The header is passed on
                                // even if it is not a TabScreenHeader, so it may be null.
                                if (chatScreen.conversation.userID != "#NEW#")
                                {
                                    TabItem crtNewTabItem = chatScreen.Parent as TabItem;
                                    if (crtNewTabItem != null)
                                    {

                                        TabScreenHeader crtThumpnailHeader = crtNewTabItem.Header as TabScreenHeader;

                                        chatScreen.setPlaceHolderGrid(crtThumpnailHeader, chatScreen.conversation);

                                    }
                                }
                            }
                        }

                        // One-to-one chats are shown as offline, with isevelated "0" and "#" in
                        // the last argument. Group chats and huddles hide the status icon and the
                        // active-at text instead.
                        if (chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle")
                        {
                            string isevelated = "0";
                            // The displayed name is URL-unescaped before special-character
                            // handling, so "Ann%20Lee" becomes "Ann Lee".
                            chatScreen.setPresenceImage("Offline".ToLower(), SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(chatScreen.txtChatUserName.Text)), false, isevelated, "#");
                        }
                        else
                        {
                            chatScreen.imgStatus.Visibility = Visibility.Collapsed;
                            chatScreen.txtChatUserActiveAt.Visibility = Visibility.Collapsed;
                        }

                    }

                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("ChatScreenProcessData.cs SetDefaultData" + ex.Message, SeldaTra.LoggingLevel.Exception, null, true);
                }
            }));
        }

        /// <summary>
        /// Reads only the first row, by column position. Column 1 holds the image path, 2 the name,
        /// 3 the favourite flag, 5 presence, 7 and 8 group types, 9 an alternate image and 39
        /// isevelated. A row with fewer than 40 columns throws in the queued part, and that error
        /// is logged there. The image and txtuserorgroupname are set on the calling thread, and the
        /// rest is queued at Render priority.
        /// </summary>
        public void SetchascreenData(List<DataRow> datarows)
        {
            try
            {
                if (datarows == null || datarows.Count == 0)
                {
                    return;
                }
                // When column 1 starts with "/", a non-empty column 9 takes precedence. With
                // column 1 "/img/a.png" and column 9 "", column 1 is loaded.
                if (datarows[0].ItemArray[1].ToString().StartsWith("/"))
                {
                    try
                    {
                        if (datarows[0].ItemArray[9].ToString() == string.Empty)
                        {

                            chatScreen.ChatImageSource = SeldaTra.Helper.GetBitmapImage(datarows[0].ItemArray[1].ToString(), UriKind.RelativeOrAbsolute);
                        }
                        else
                        {
                            chatScreen.ChatImageSource = SeldaTra.Helper.GetBitmapImage(datarows[0].ItemArray[9].ToString(), UriKind.RelativeOrAbsolute);
                        }
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("ChatScreenProcessData.cs SetchascreenData" + ex.Message, SeldaTra.LoggingLevel.Exception, null, true);
                    }
                }
                else
                {
                    try
                    {
                        chatScreen.ChatImageSource = SeldaTra.Helper.GetBitmapImage(datarows[0].ItemArray[1].ToString(), UriKind.RelativeOrAbsolute);
                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("ChatScreenProcessData.cs SetchascreenData" + ex.Message, SeldaTra.LoggingLevel.Exception, null, true);
                    }
                }
                // Set right away on the calling thread, before the queued update of the visible
                // name runs.
                chatScreen.txtuserorgroupname = datarows[0].ItemArray[2].ToString();

                // Queued on MainFrameControl's dispatcher rather than the chat screen's, at Render
                // priority.
                chatScreen.MainFrameControl.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                {
                    try
                    {
                        // The closure keeps a reference to the list, so it is checked again when
                        // the queued work actually runs.
                        if (datarows == null || datarows.Count == 0)
                        {
                            return;
                        }
                        string _ModifiedUserName = datarows[0].ItemArray[2].ToString();

                        bool updatePhotoFlag = false;

                        // A changed name is written back to the conversation. The placeholder is
                        // redrawn only if the screen sits in a TabItem and the conversation has a
                        // default photo.
                        if (chatScreen.conversation.userName != _ModifiedUserName)
                        {
                            chatScreen.conversation.userName = _ModifiedUserName;
                            updatePhotoFlag = true;
                        }
                        chatScreen.txtChatUserName.Text = _ModifiedUserName;
                        chatScreen.txtChatUserName.ToolTip = _ModifiedUserName;
                        TabItem crtTabItem = chatScreen.Parent as TabItem;
                        if (crtTabItem != null)
                        {
                            TabScreenHeader crtThumpnailHeader = crtTabItem.Header as TabScreenHeader;
                            if (crtThumpnailHeader != null)
                            {
                                if (chatScreen.txtChatUserName != null && chatScreen.txtChatUserName.Text != string.Empty)
                                {
                                    crtThumpnailHeader.ToolTip = chatScreen.txtChatUserName.Text;
                                }
                            }

                            if (updatePhotoFlag && chatScreen.conversation.has_default_photo)
                            {
                                chatScreen.setPlaceHolderGrid(crtThumpnailHeader, chatScreen.conversation);
                            }
                            updatePhotoFlag = false;
                        }

                        chatScreen.groupType = datarows[0].ItemArray[7].ToString();
                        chatScreen.subgroupType = datarows[0].ItemArray[8].ToString();
                        var Isfevoritecolleague = datarows[0].ItemArray[3].ToString();
                        var presence = datarows[0].ItemArray[5].ToString();
                        var isevelated = datarows[0].ItemArray[39].ToString();
                        if (chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle")
                        {

                            string nameforImage = datarows[0].ItemArray[2].ToString();
                            if (nameforImage == string.Empty)
                                nameforImage = chatScreen.txtChatUserName.Text;
                            // The case-insensitive check makes "online" and "ONLINE" pass false as
                            // the third argument, and any other presence value passes true.
                            if (presence.ToUpper() == "Online".ToUpper())
                                chatScreen.setPresenceImage(presence, SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(nameforImage)), false, isevelated, Isfevoritecolleague);
                            else
                                chatScreen.setPresenceImage(presence, SeldaTra.Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(nameforImage)), true, isevelated, Isfevoritecolleague);
                            chatScreen.gridAddMemberToTeam.Visibility = Visibility.Collapsed;
                            chatScreen.mnuAddMembers.Visibility = Visibility.Collapsed;
                            // A current site userType of "G" disables the chat screen's menu for
                            // one-to-one chats.
                            if (chatScreen.MainFrameControl.CurrentSite.userType == "G")
                            {
                                chatScreen.DisableMenu();
                            }
                        }
                        else
                        {
                            chatScreen.imgStatus.Visibility = Visibility.Collapsed;

                            // The menu is shown when AddMemeberToGroup is "Y" in any case or when
                            // the current user created the conversation. In that branch
                            // gridAddMemberToTeam keeps its current visibility.
                            if (chatScreen.AddMemeberToGroup.ToUpper() == "Y" || chatScreen.conversation.creator_id == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID)
                            {
                                chatScreen.mnuAddMembers.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                chatScreen.gridAddMemberToTeam.Visibility = Visibility.Collapsed;
                                chatScreen.mnuAddMembers.Visibility = Visibility.Collapsed;
                            }
                            chatScreen.txtChatUserActiveAt.Visibility = Visibility.Collapsed;
                        }


                    }
                    catch (Exception ex)
                    {
                        SeldaTra.Helper.WriteToLogFile("ChatScreen SetchascreenData--ex1::" + ex.Message, SeldaTra.LoggingLevel.Exception, null, true);
                    }
                }));
            }
            catch (Exception ex)
            {
                // Covers only the synchronous part. Errors in the queued update are logged by the
                // inner catch with the "ex1" message.
                SeldaTra.Helper.WriteToLogFile("ChatScreen SetchascreenData" + ex.Message, SeldaTra.LoggingLevel.Exception, null, true);
            }

        }


    }
}
