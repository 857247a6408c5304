/*
 * Shows one sent chat message (text, shared image, file or huddle link) and handles its
 * acknowledgement panel, attachment menus, delete context menu and per-message delete checkbox.
 * The owning ChatScreen is stored in chatScreenObj, which neither constructor sets, so callers
 * assign it before user input reaches the handlers; most actions, such as downloads, deletion and
 * the file-missing notice, are forwarded to it. The delete checkbox feeds a counter and a
 * select-all checkbox that live on that screen. CheckBox_Client picks between a direct download
 * and asking the screen for an attachment URL. Text formatting is deferred through a
 * DispatcherTimer and is followed by a width recalculation.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DorteVan.Data;
using DorteVan.HelperClasses;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_ChatSendMessageControl.xaml
    /// </summary>
    public partial class UC_ChatSendMessageControl : UserControl, IDisposable
    {   
        public int AcknowlegedCount { get; set; }
        
        private string _totalAcknowleged;
        /// <summary>
        /// Context menu helper for this bubble. The parameterless constructor creates it,
        /// DeleteMessageSettings recreates it on demand, and it is set to null when deletion is not
        /// offered or when Dispose runs.
        /// </summary>
        public chatContextMenu moContextMenu;
        public string MsgId { get; set; }
        /// <summary>
        /// Message this bubble displays. The second constructor sets it, and IntiUI, save, delete
        /// and id lookup read it. Dispose sets it to null, after which those paths fall through
        /// their null checks or into their catch blocks.
        /// </summary>
        public MessageData Sentmessage;
        public ResourceBundle resBundle = ResourceBundle.GetInstance();
        public bool isVideoConverted = true;
        /// <summary>
        /// Owning chat screen. Some handlers test it for null first; others dereference it directly
        /// and rely on their catch block to log the resulting exception.
        /// </summary>
        public ChatScreen chatScreenObj;
        /// <summary>
        /// Bubbling routed event that UIElement_OnMouseDown raises, so an ancestor element can
        /// react by showing the acknowledgement report for this message.
        /// </summary>
        public static readonly RoutedEvent AcknowledgementReportRequestEvent =EventManager.RegisterRoutedEvent("AcknowledgementReportRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UC_ChatSendMessageControl));
        /// <summary>
        /// Number of emoji in the text. UserControl_SizeChanged widens the page by 18 units for
        /// each one before applying the width cap.
        /// </summary>
        public int emojiCount;
        /// <summary>
        /// Created on the first text change and never recreated, so LookUp runs at most once per
        /// control.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// CLR wrapper so the routed event can be subscribed with += and -= like an ordinary event.
        /// </summary>
        public event RoutedEventHandler AcknowledgementReportRequest
        {
            add { AddHandler(AcknowledgementReportRequestEvent, value); }
            remove { RemoveHandler(AcknowledgementReportRequestEvent, value); }
        }

        /// <summary>
        /// Applies colours, creates the context menu and wires the checkbox, but never calls
        /// IntiUI, so Sentmessage stays null and the acknowledgement and delete-note elements keep
        /// their XAML defaults.
        /// </summary>
        public UC_ChatSendMessageControl()
        {
            InitializeComponent();
            refreshResourceBundleUI();
            moContextMenu = new chatContextMenu();

            // These subscriptions keep the screen's selected-for-delete counter in step with this
            // checkbox.
            chkDelete.Unchecked += chkDelete_Unchecked;
            chkDelete.Checked += chkDelete_Checked;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not create moContextMenu;
        /// DeleteMessageSettings creates it lazily when needed.
        /// </summary>
        public UC_ChatSendMessageControl(MessageData Sentmessage)
        {
            InitializeComponent();
            refreshResourceBundleUI();
            // Sentmessage must be assigned before IntiUI runs, because IntiUI reads its fields.
            this.Sentmessage = Sentmessage; 
            IntiUI();

            chkDelete.Unchecked += chkDelete_Unchecked;
            chkDelete.Checked += chkDelete_Checked;
        }

        /// <summary>
        /// Returns true only when the account document has storage_location equal to "BOX" and
        /// user_logged_into_box equal to "TRUE", compared case-insensitively. Any exception,
        /// including a null field hitting ToUpper, is logged and the method returns false, which
        /// sends callers down the direct-download path.
        /// </summary>
        private bool CheckBox_Client()
        {
            try
            {
                SeldaTra.AccountConfiguration MongoAccnt = new SeldaTra.AccountConfiguration(false);
                if (MongoAccnt != null)
                {
                    SeldaTra.AccountDocument objAccountDoc = MongoAccnt.GetDocumentDetails();
                    if (objAccountDoc != null && objAccountDoc.storage_location.ToUpper() == "BOX" && objAccountDoc.user_logged_into_box.ToUpper() == "TRUE")
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SendChatMessageControl CheckBox_Client" + ex.Message, LoggingLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Sets up acknowledgement and auto-delete visuals from the message fields. The
        /// acknowledgement panel starts collapsed and becomes visible only when an acknowledgement
        /// is required.
        /// </summary>
        private void IntiUI()
        {
            try
            {
                PnlAcknowledgement.Visibility = Visibility.Collapsed;
                if (Sentmessage.is_ack_required != null)
                {
                    // Accepts "Y" in any case, or any casing of bool's text form; "y", "TRUE" and
                    // "true" all show the panel, while "N" or "1" leave it collapsed.
                    if (Sentmessage.is_ack_required.ToUpper() == "Y" || String.Equals(Sentmessage.is_ack_required, true.ToString(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        PnlAcknowledgement.Visibility = Visibility.Visible;
                    }
                }

                if (Sentmessage.ack_type != null)
                {
                    // Type "T" hides the delete strip and uses the light acknowledgement icon.
                    // Type "D" shows the auto-delete notes for the text, image and file layouts
                    // with a timer icon. Any other value leaves these elements as XAML defines
                    // them.
                    if (Sentmessage.ack_type.ToUpper() == "T")
                    {
                        stackStrDelete.Visibility = Visibility.Collapsed;
                        
                        ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/ChatAcknowledgementLight.png", UriKind.Absolute));

                    }
                    else if (Sentmessage.ack_type.ToUpper() == "D")
                    {
                        stackStrDelete.Visibility = Visibility.Visible;
                        ImgAcknowledgement.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UserControl/timerBlack.png", UriKind.Absolute));

                        stackStrShareDelete.Visibility = Visibility.Visible; //Image Delete
                        stackStrFile.Visibility = Visibility.Visible; //File Delete
                    }
                }

                //for chat screen
                if (Sentmessage.type == "chat" || Sentmessage.is_team_chat == "N")
                {
                    // One-to-one chats, identified by type "chat" or is_team_chat "N", get
                    // recipient-read wording in all three auto-delete notes; other conversations
                    // keep the XAML text.
                    txtDeleteMsg.Text = "This message will auto delete when the recipient has read it.";
                    _txtDeleteMsg.Text = "This message will auto delete when the recipient has read it.";
                    txtDeleteFileMsg.Text = "This message will auto delete when the recipient has read it.";
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("IntiUI() Ex_1::" + ex.Message, LoggingLevel.Error);
            }
        }

        private void SendMessageGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // The send time appears only while the pointer is over the bubble.
            txtchatSendTime.Visibility = Visibility.Visible;
        }

        private void SendMessageGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hidden rather than Collapsed keeps the time's layout space, so the bubble does not
            // resize as the pointer moves in and out.
            txtchatSendTime.Visibility = Visibility.Hidden;
        }

        private void btnJoinHuddle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageData objMessage = btnJoinHuddle.DataContext as MessageData;
                if (objMessage != null)
                {
                    List<LinkItem> list = LinkFinder.Find(objMessage.body);
                    if (list.Count > 0)
                    {
                        // A null chatScreenObj throws here, and the exception is logged by the
                        // catch block below.
                        String href = chatScreenObj.MainFrameControl.CurrentSite.URL + list[0].Href;

                        if (!href.StartsWith("http"))
                        {
                            href = "https://" + href;
                        }
                        if (!String.IsNullOrEmpty(href))
                        {
                            Helper.StartProcess(href, String.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl btnJoinHuddle_Click Ex_" + ex.Message, LoggingLevel.Error);
            }

        }

        private void mnuOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reuses the screen's click handler for the file grid, passing FileControl as the
                // sender and null event args.
                if (chatScreenObj != null)
                {
                    chatScreenObj.FileControl_MouseLeftButtonUp(FileControl, null);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl mnuOpen_Click Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void mnuOpenImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same forwarding for the shared image, using the screen's image click handler.
                if (chatScreenObj != null)
                {
                    chatScreenObj.imgshare_MouseLeftButtonUp(imgshare, null);
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl mnuOpenImage_Click Ex_2::" + ex.Message, LoggingLevel.Error);
            }
        }

        private void mnuOpenFileloc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageData objmessagedata = null;
                if (FileControl != null && FileControl.Tag != null)
                {
                    objmessagedata = FileControl.Tag as MessageData;


                    // When the file cannot be revealed, whether it is uncached or missing on disk,
                    // the screen shows its not-found notice and the file menu is reset. Video gets
                    // a "Play" entry plus a download entry; other files lose the menu and get the
                    // download arrow back.
                    if (!OpenFileLocation(objmessagedata))
                    {
                        chatScreenObj.FileNotExistsMessage();
                        // A null contentType throws here; the exception is logged and the menus
                        // are left unchanged.
                        if (objmessagedata.contentType.StartsWith("video"))
                        {
                            
                            FilegridMoreMenu.Visibility = Visibility.Visible;
                            imgfileupdown.Visibility = Visibility.Collapsed;
                            manuOpenFileloc.Visibility = Visibility.Collapsed;
                            manuOpen.Header = " Play";
                            menuVideoFileDownload.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            FilegridMoreMenu.Visibility = Visibility.Collapsed;
                            imgfileupdown.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl mnuOpenFileloc_Click Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void mnuOpenFilelocImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageData objmessagedata = null;
                if (imgshare != null && imgshare.Tag != null)
                {
                    objmessagedata = imgshare.Tag as MessageData;


                    // Image counterpart of the file branch above. Unlike the file branch, the
                    // non-video case only hides the download arrow and leaves the menus as they
                    // are.
                    if (!OpenFileLocation(objmessagedata))
                    {
                        chatScreenObj.FileNotExistsMessage();
                        if (objmessagedata.contentType.StartsWith("video"))
                        {
                            imgfileupdown.Visibility = Visibility.Collapsed;
                            manuOpenFilelocImage.Visibility = Visibility.Collapsed;
                            manuOpenImage.Header = " Play";
                            menuVideoImageFileDownload.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            imgfileupdown.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl mnuOpenFilelocImage_Click Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Looks up the local path in the shared cache keyed by download_url. If the file exists,
        /// Explorer opens with "/select," so the file is highlighted, and the method returns true.
        /// It returns false when the cache or URL is null, the key is absent or maps to null, the
        /// file is missing, or an exception occurs.
        /// </summary>
        public bool OpenFileLocation(MessageData msgdataobj)
        {
            try
            {
                if (FileUtilities.FenrodorShareChatImages_Cache != null && msgdataobj != null && msgdataobj.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(msgdataobj.download_url) && FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url] != null)
                {
                    if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url]))
                    {
                        String sfilepath = FileUtilities.FenrodorShareChatImages_Cache[msgdataobj.download_url];
                        // Replaces each pair of consecutive backslashes in the cached path with a
                        // single backslash before the path goes to Explorer.
                        if (sfilepath.Contains("\\\\"))
                        {
                            sfilepath = sfilepath.Replace("\\\\", "\\");
                        }
                        // The path is quoted so that spaces in folder or file names survive as one
                        // argument.
                        string argument = "/select, \"" + sfilepath + "\"";
                        System.Diagnostics.Process.Start("explorer.exe", argument);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl OpenFileLocation Ex_" + ex.Message, LoggingLevel.Error);
            }
            return false;
        }

        private void manuVideoFileDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    // If FileControl is not a Grid, the cast yields null and the Tag access throws
                    // into the catch block.
                    Grid objGrid = FileControl as Grid;
                    if (objGrid.Tag != null && objGrid.DataContext != null)
                    {
                        // The third argument is false here for the file layout; the image variant
                        // below passes true. When CheckBox_Client is true, only the attachmentId
                        // goes to GetAttachmentURL instead of starting a download.
                        if (!CheckBox_Client())
                        {
                            chatScreenObj.DownloadChatFiles(objGrid.DataContext, objGrid.Tag as MessageData, false, "");
                        }
                        else
                        {
                            chatScreenObj.GetAttachmentURL((objGrid.Tag as MessageData).attachmentId);
                        }
                        
                    }

                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SendChatMessageControl manuVideoFileDownload_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        private void menuVideoImageFileDownload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {

                    // Image-layout counterpart of manuVideoFileDownload_Click, passing true as the
                    // download flag.
                    Image objGrid = imgshare as Image;
                    if (objGrid.Tag != null && objGrid.DataContext != null)
                    {
                        if (!CheckBox_Client())
                        {
                            chatScreenObj.DownloadChatFiles(objGrid.DataContext, objGrid.Tag as MessageData, true, "");
                        }
                        else
                        {
                            chatScreenObj.GetAttachmentURL((objGrid.Tag as MessageData).attachmentId);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl menuVideoImageFileDownload_Click Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void menuTextDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
        }

        private void menuImageDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
        }

        private void menuFileControlDeleteMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null)
                {
                    // Passes the message id, this control and the message itself to the screen's
                    // DeleteMessage.
                    Grid objGrid = FileControl as Grid;
                    if (objGrid.Tag != null && objGrid.DataContext != null)
                    {
                        chatScreenObj.DeleteMessage((objGrid.Tag as MessageData).msgID, this, objGrid.Tag as MessageData);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl menuFileControlDeleteMessage_Click Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void UserControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Outside the CheckBox_Client storage mode the menu is rebuilt on every
                // right-click; inside it, any existing menu is removed and the reference is
                // dropped.
                if (!chatScreenObj.CheckBox_Client())
                {
                    DeleteMessageSettings();
                }
                else
                {
                    if (moContextMenu != null)
                    {
                        moContextMenu.DeleteContextMenu(this);
                        moContextMenu = null;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl UserControl_MouseRightButtonUp Ex_" + ex.Message, LoggingLevel.Error);
            }

        }

        private void DeleteMessageSettings()
        {
            try
            {
                // No delete menu is offered while the screen's leaveConfirmation is set, while
                // text is selected in the bubble, or while this message is ticked for bulk delete.
                // In those cases any existing menu is removed.
                if (chatScreenObj.leaveConfirmation || txtSendBlock.Selection.Text.Length > 0 || (chkDelete.IsChecked == true))
                {
                    if (moContextMenu != null)
                    {
                        moContextMenu.DeleteContextMenu(this);
                    }
                    moContextMenu = null;
                }
                else if (chatScreenObj != null  && chatScreenObj.MainFrameControl != null)
                {
                       
                                if (!chatScreenObj.CheckBox_Client())
                                {
                                    // When EnterpriceSetting blocks deletion, only the reference
                                    // is cleared; DeleteContextMenu is not called on this path.
                                    if (EnterpriceSetting())
                                    {
                                        moContextMenu = null;
                                        return;
                                    }
                                    else
                                    {
                                        if (moContextMenu == null)
                                        {
                                            moContextMenu = new chatContextMenu();
                                        }
                                        // The second argument is false on this path; the menu is
                                        // created lazily if an earlier step cleared it.
                                        moContextMenu.CreateContextMenu(this, false);
                                    }
                                }
                                else
                                {
                                    if (moContextMenu != null)
                                    {
                                        moContextMenu.DeleteContextMenu(this);
                                        moContextMenu = null;
                                    }
                                }
                            
                        
                    
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SendChatMessageControl UserControl_MouseRightButtonUp"+ ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Returns true when deleting should be blocked. For group chats and huddles,
        /// domain_setting_delete_team "A" allows deletion only for user type "S" or the
        /// conversation creator, "N" blocks it, and any other value allows it. For other
        /// conversations, domain_setting_delete_chat "U" allows, "N" blocks, and other values
        /// allow. An exception, such as a null setting, logs and allows.
        /// </summary>
        private bool EnterpriceSetting()
        {
            try
            {
                if (chatScreenObj.conversation.type.ToUpper() == "groupchat".ToUpper() || chatScreenObj.conversation.type.ToUpper() == "huddle".ToUpper())
                {
                    if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "A")
                    {
                        // Example: team setting "A", a user type other than "S", and creator_id
                        // different from UserPrimaryID together return true, which blocks
                        // deletion.
                        if (chatScreenObj.MainFrameControl.CurrentSite.userType.ToUpper() == "S" || chatScreenObj.conversation.creator_id == chatScreenObj.MainFrameControl.CurrentSite.UserPrimaryID)
                        {
                            return false;
                        }
                        return true;
                    }
                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_team.ToUpper() == "N")
                    {
                        return true;
                    }
                }

                else
                {
                    if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "U")
                    {
                        return false;
                    }

                    else if (chatScreenObj.MainFrameControl.CurrentSite.domain_setting_delete_chat.ToUpper() == "N")
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SendChatMessageControl EnterpriceSetting" + ex.Message, LoggingLevel.Error);
            }
            return false;
        }

        public void deleteMessage()
        {
            try
            {
                // Messages with subType "UJH" are only hidden locally after confirmation. The
                // prompt uses plural wording when the screen's deleteMessgaeCount is above 1, and
                // no sub-screen call is made for them.
                if (Sentmessage != null && Sentmessage.subType == "UJH")
                {
                    if (chatScreenObj.deleteMessgaeCount > 1)
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("This will permanently delete the messages from the history. Are you sure you want to delete ?", "FenroDor for Windows", "YesNo", "Question", chatScreenObj.MainFrameControl.tabchatscreen);
                    }
                    else
                    {
                        SeldaTra.ConnectorHelper.ShowMessage("This will permanently delete the message from the history. Are you sure you want to delete this message?", "FenroDor for Windows", "YesNo", "Question", chatScreenObj.MainFrameControl.tabchatscreen);
                    }

                    // The answer is read from ConnectorHelper.mstrResult, not from a return value
                    // of ShowMessage.
                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                    {
                        this.Visibility = Visibility.Collapsed;
                    }
                    return;
                }
                if (chatScreenObj != null)
                {
                    // The image layout is checked first, then the file grid, then the plain
                    // message. Each branch calls the sub-screen's MnuDeleteMessage and then ticks
                    // this bubble's delete checkbox.
                    Image objGrid = imgshare as Image;
                    if (objGrid.Tag != null && objGrid.DataContext != null)
                    {
                        if (chatScreenObj.sub_ChatScreen != null)
                        {
                            chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
                            CheckForDeleteCheck();
                        }
                    }
                    else
                    {
                        Grid objGrid1 = FileControl as Grid;

                        if (objGrid1.Tag != null && objGrid1.DataContext != null)
                        {
                            if (chatScreenObj.sub_ChatScreen != null)
                            {
                                chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
                                CheckForDeleteCheck();
                            }
                        }
                        else if (Sentmessage != null)
                        {
                            if (chatScreenObj.sub_ChatScreen != null)
                            {
                                chatScreenObj.sub_ChatScreen.MnuDeleteMessage();
                                CheckForDeleteCheck();
                            }
                        }
                        
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl menuVideoImageFileDownload_Click Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {

            // Clicks are ignored while a send or file progress indicator is visible.
            if (SendProgressBar.Visibility != Visibility.Visible && brderfilepogress.Visibility != Visibility.Visible)
            {
                // Marking the event handled stops further routing of this mouse-down, so the
                // report event is raised only once per click.
                if (!e.Handled)
                {
                    e.Handled = true;
                    this.RaiseEvent(new RoutedEventArgs(AcknowledgementReportRequestEvent));
                }
            }
        }

        #region IDisposable Members

        ~UC_ChatSendMessageControl()
        {
            // The finalizer reuses Dispose, so the UI-side clean-up is queued through the
            // Dispatcher from the finalizer thread as well.
            Dispose();
        }

        /// <summary>
        /// Drops references to the screen, the message and the context menu. Image fields are
        /// cleared through Dispatcher.BeginInvoke so that step runs on the thread that owns the
        /// control.
        /// </summary>
        public void Dispose()
        {
            if (chatScreenObj != null)
            {
                chatScreenObj = null;
            }
            Sentmessage = null;
            moContextMenu = null;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    imgshare = null;
                    imgVideoPlay = null;

                    imgfile = null;
                }
                catch (Exception ex)
                {
                    SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl Dispose Image Source " + ex.Message.ToString(), LoggingLevel.Error);
                }
            }));
        }
        #endregion

        public void refreshResourceBundleUI()
        {
            // BrushConverter parses the configured colour strings, for example "#FF336699". A
            // value it cannot parse makes it throw, and nothing here catches that, so a
            // constructor calling this method would fail. Four containers get the bubble
            // background, and the text and file name get the foreground colour.
            brdSendMSGGrid.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleColor);
            FileControlBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleColor);
            grdshareBorder.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleColor);
            HuddleControl.Background = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleColor);
            txtSendBlock.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleForegroundColor);
            filename.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(DocUserConfig.document.ConfiguredChatSendBubbleForegroundColor);
        }

        private void imgshare_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A width of 5 or less means the grid has not been laid out yet. Once it has, the
                // delete strip takes the grid's width, and images narrower than 200 get a caption
                // 200 wide.
                if (grdshare.ActualWidth > 5)
                {
                    stackStrShareDelete.Width = grdshare.ActualWidth;
                    if (imgshare.ActualWidth < 200)
                    {
                        txtSendBlock_Img.Width = 200;
                    }
                }

            }
            catch (Exception stre)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl imgshare_SourceUpdated " + stre.Message.ToString(), LoggingLevel.Error);
            }
        }

        private void imgDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking the delete image runs the same path as the Delete menu entries.
                deleteMessage();
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl imgDelete_MouseLeftButtonUp " + ex.Message.ToString(), LoggingLevel.Error);
            }
        }

        public void SaveAsAttachment()
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog objDialog = new System.Windows.Forms.FolderBrowserDialog();
                // A cancelled dialog leaves SelectedPath empty, which the next check treats as "do
                // nothing".
                objDialog.ShowDialog();
                if (objDialog.SelectedPath != String.Empty)
                {
                    if (!CheckBox_Client())
                    {
                        // When FileControl is hidden the bubble is showing an image, so true is
                        // passed; a visible FileControl means a file, so false is passed. In
                        // CheckBox_Client mode the chosen folder is not used.
                        if (FileControl.Visibility != Visibility.Visible)
                        {
                            chatScreenObj.DownloadChatFiles(this, Sentmessage, true, objDialog.SelectedPath);
                        }
                        else
                        {
                            chatScreenObj.DownloadChatFiles(this, Sentmessage, false, objDialog.SelectedPath);
                        }
                    }
                    else
                    {
                        chatScreenObj.GetAttachmentURL(Sentmessage.attachmentId);
                    }
                    
                }
            }
            catch (Exception stre)
            {
                SeldaTra.Helper.WriteToLogFile("UC_ChatReceiveMessageControl SaveAsAttachment " + stre.Message.ToString(), LoggingLevel.Error);
            }
        }

        #region MenuItems Events With Style Change

        private void mnuSave_Click(object sender, RoutedEventArgs e)
        {
            // Same image-or-file decision as SaveAsAttachment, but using the overload that takes
            // no folder.
            if (!CheckBox_Client())
            {
                if (FileControl.Visibility != Visibility.Visible)
                {
                    chatScreenObj.DownloadChatFiles(this, Sentmessage, true);
                    return;
                }

                chatScreenObj.DownloadChatFiles(this, Sentmessage, false);
            }
            else
            {
                chatScreenObj.GetAttachmentURL(Sentmessage.attachmentId);
            }
        }

        private void mnuSaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveAsAttachment();
        }



        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            deleteMessage();
        }

        #endregion

        #region MenuItems Events With Text Change

        private void mnuSaveImage_Click(object sender, RoutedEventArgs e)
        {
            // Both arguments are ignored by mnuSave_Click, so passing null is enough.
            mnuSave_Click(null, null);
        }

        private void mnuSaveAsImage_Click(object sender, RoutedEventArgs e)
        {
            SaveAsAttachment();
        }

        private void mnuDeleteImage_Click(object sender, RoutedEventArgs e)
        {
            deleteMessage();
        }
        #endregion

        public void DownloadedDone()
        {
            #region file change

            // Downloaded state for the file menu: Open and Open location are shown, the download
            // entry and Save are hidden, and Save As and Delete stay visible.
            manuOpen.Visibility = Visibility.Visible;
            manuOpenFileloc.Visibility = Visibility.Visible;
            menuVideoFileDownload.Visibility = Visibility.Collapsed;
            mnuSave.Visibility = Visibility.Collapsed;
            mnuSaveAs.Visibility = Visibility.Visible;
            mnuDelete.Visibility = Visibility.Visible;
            #endregion

            #region Image Change

            // Same downloaded state applied to the image menu; the download arrow is also hidden.
            manuOpenImage.Visibility = Visibility.Visible;
            manuOpenFilelocImage.Visibility = Visibility.Visible;
            menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
            mnuSaveImage.Visibility = Visibility.Collapsed;
            mnuSaveAsImage.Visibility = Visibility.Visible;
            mnuDeleteImage.Visibility = Visibility.Visible;
            imgfileupdown.Visibility = Visibility.Collapsed;
            #endregion
            FilegridMoreMenu.Visibility = Visibility.Visible;
            FilegridMoreMenuImage.Visibility = Visibility.Visible;
        }

        public void Defaultmenu()
        {
            // Not-yet-downloaded state: the open entries are hidden, Save and Save As are offered,
            // and both menu buttons are shown.
            manuOpen.Visibility = Visibility.Collapsed;
            manuOpenFileloc.Visibility = Visibility.Collapsed;
            menuVideoFileDownload.Visibility = Visibility.Collapsed;
            mnuSave.Visibility = Visibility.Visible;
            mnuSaveAs.Visibility = Visibility.Visible;
            mnuDelete.Visibility = Visibility.Visible;

            #region Image Change

            manuOpenImage.Visibility = Visibility.Collapsed;
            manuOpenFilelocImage.Visibility = Visibility.Collapsed;
            menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
            mnuSaveImage.Visibility = Visibility.Visible;
            mnuSaveAsImage.Visibility = Visibility.Visible;
            mnuDeleteImage.Visibility = Visibility.Visible;
            imgfileupdown.Visibility = Visibility.Collapsed;
            #endregion
            FilegridMoreMenu.Visibility = Visibility.Visible;
            FilegridMoreMenuImage.Visibility = Visibility.Visible;
        }

        private void MenuItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (chatScreenObj != null && chatScreenObj.MainFrameControl != null)
            {
                // Runs on each press inside the menu, so Delete visibility follows the current
                // policy rather than the policy at creation time.
                if (EnterpriceSetting())
                {
                    mnuDelete.Visibility = Visibility.Collapsed;
                    mnuDeleteImage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    mnuDelete.Visibility = Visibility.Visible;
                    mnuDeleteImage.Visibility = Visibility.Visible;
                }
            }
        }

        #region Selected Code

        /// <summary>
        /// Check for Delete
        /// </summary>
        internal void CheckForDelete()
        {
            try
            {
                // The checkbox is re-enabled first, then disabled and hidden if policy blocks
                // deletion. An enabled, unchecked checkbox is made visible and clears the screen's
                // select-all checkbox.
                chkDelete.IsEnabled = true;
                if (EnterpriceSetting())
                {
                    chkDelete.IsEnabled = false;
                    chkDelete.Visibility = Visibility.Collapsed;
                }
                if (chkDelete.IsEnabled)
                {
                    if (chkDelete.IsChecked == false)
                    {
                        chkDelete.Visibility = Visibility.Visible;
                        // DeleteSelectAll is set false while chkSelectAll is unchecked and set
                        // true again afterwards; chkDelete_Unchecked uses the same sequence.
                        chatScreenObj.DeleteSelectAll = false;
                        chatScreenObj.chkSelectAll.IsChecked = false;
                        chatScreenObj.DeleteSelectAll = true;
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl CheckForDelete Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        internal void CheckForDeleteUncheck()
        {
            try
            {
                // Only an enabled, visible checkbox is changed. Setting IsChecked to false on a
                // checked box raises chkDelete_Unchecked, which lowers the screen's counter.
                if (chkDelete.IsEnabled && chkDelete.Visibility == Visibility.Visible)
                {
                    chkDelete.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        internal void CheckForDeleteCheck()
        {
            try
            {
                // Mirror of CheckForDeleteUncheck. Ticking raises chkDelete_Checked, which raises
                // the counter by one.
                if (chkDelete.IsEnabled && chkDelete.Visibility == Visibility.Visible)
                {
                    chkDelete.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl CheckForDeleteUncheck Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void chkDelete_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // The counter is lowered only while it is above zero, so it never goes negative.
                // Select-all is cleared because at least one message is now unselected.
                if (chatScreenObj.DeleteMessgaeCount > 0)
                {
                    chatScreenObj.DeleteMessgaeCount -= 1;
                    chatScreenObj.DeleteSelectAll = false;
                    chatScreenObj.chkSelectAll.IsChecked = false;
                    chatScreenObj.DeleteSelectAll = true;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Unchecked Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void chkDelete_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Adds one per tick with no upper bound. A null chatScreenObj throws here and is
                // logged.
                chatScreenObj.DeleteMessgaeCount += 1;
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl chkDelete_Checked Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        internal string GetMsgIdforDelete()
        {
            string sMsgId = string.Empty;
            try
            {
                // Returns an id only when the checkbox is ticked, enabled and visible; otherwise
                // it returns the empty string.
                if (chkDelete.IsChecked == true && chkDelete.IsEnabled && chkDelete.Visibility == Visibility.Visible)
                {
                    // Auto-delete messages whose acknowledgement icon Tag reads "DONE", and
                    // messages with subType "UJH", are collapsed locally and return the empty
                    // string instead of an id.
                    if (Sentmessage != null && ((ImgAcknowledgement.Tag != null && (Sentmessage.ack_type != null && Sentmessage.ack_type.ToUpper() == "D" && ImgAcknowledgement.Tag.ToString().ToUpper() == "DONE"))||Sentmessage.subType== "UJH"))
                    {
                        this.Visibility = Visibility.Collapsed;
                        return sMsgId;
                    }

                    // Id priority is the image's Tag message, then the file grid's Tag message,
                    // then Sentmessage.
                    Image objGrid = imgshare as Image;
                    if (objGrid.Tag != null && objGrid.DataContext != null)
                    {
                        sMsgId = (objGrid.Tag as MessageData).msgID;
                        return sMsgId;
                    }
                    else
                    {
                        Grid objGrid1 = FileControl as Grid;
                        if (objGrid1.Tag != null && objGrid1.DataContext != null)
                        {
                            sMsgId = (objGrid1.Tag as MessageData).msgID;
                            return sMsgId;
                        }
                        else if (Sentmessage != null)
                        {
                            sMsgId = Sentmessage.msgID;
                            return sMsgId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl GetMsgIdforDelete Ex_" + ex.Message, LoggingLevel.Error);
            }
            return sMsgId;
        }

#endregion


        private void txtSendBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only the first text change creates and starts the timer; later changes find _timer
            // non-null and do nothing. Background priority with a zero interval defers LookUp
            // until higher-priority dispatcher work has run.
            if (_timer == null)
            {
                _timer = new DispatcherTimer(DispatcherPriority.Background);
                _timer.Interval = TimeSpan.FromSeconds(0.0);
                _timer.Tick += LookUp;
                _timer.Stop();
                _timer.Start();
            }
        }
        private void LookUp(object sender, EventArgs e)
        {
            // Stopping first keeps the tick from repeating, so formatting happens once.
            _timer.Stop();
            Send_Receive_TextHelper objsettext = new Send_Receive_TextHelper(this, Sentmessage, txtSendBlock,true);
            // The helper's result replaces the txtSendBlock reference, and the width pass below
            // then sizes that new box.
            txtSendBlock = objsettext.GetData();
            UserControl_SizeChanged(null, null);
        }

        public void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (chatScreenObj != null && chatScreenObj.MainFrameControl != null && txtSendBlock != null && txtSendBlock.Document != null)
                {
                    // Uses the chat tab's width when a tab is present, otherwise the screen's own
                    // width.
                    double width = chatScreenObj.MainFrameControl.tabchatscreen != null ? chatScreenObj.MainFrameControl.tabchatscreen.ActualWidth : chatScreenObj.ActualWidth;
                    SeldaTra.Helper.ChangeRichtextboxWidth(SeldaTra.Helper.StringFromRichTextBox(txtSendBlock), txtSendBlock, width, txtTotalAcknowlegedStatus, "True", chatScreenObj.ConfiguredFontSize);
                        // Widens the page 18 units per emoji. If the result exceeds 80% of the
                        // width, it drops to 60%. Example at width 1000: 700 + 3×18 = 754 stays;
                        // 790 + 2×18 = 826 exceeds 800 and becomes 600.
                        txtSendBlock.Document.PageWidth = txtSendBlock.Document.PageWidth + emojiCount * 18;
                        if (txtSendBlock.Document.PageWidth > width - (width * 0.2))
                        {
                            txtSendBlock.Document.PageWidth = width * 0.6;
                        }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl UserControl_SizeChanged Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        private void grdshare_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Keeps the image delete strip as wide as the image grid once layout has given the
                // grid a width above 5.
                if (grdshare.ActualWidth > 5)
                {
                    stackStrShareDelete.Width = grdshare.ActualWidth;
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl grdshare_SizeChanged Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

    }
}
