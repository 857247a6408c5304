/*
 * Fills in one received-message bubble control from a MessageData record, using the chat screen
 * for settings, event handlers, the colleague list and the message registry.
 * SetReceiveChatMessageControl is the entry point: Init first marks the grid visible and stores
 * identity and event hooks, then the body is rendered by a branch chosen from the message subType,
 * then the sender name is set and SetData picks the avatar and time label. CheckLinkFinder turns
 * the first link in a body into a huddle panel or a clickable paragraph, and AttachmentMessage
 * builds either a thumbnail or a file card and starts a background preview download. Each method
 * logs its exceptions instead of rethrowing, so a failure can leave the control partly filled.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Data;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Text;

namespace DorteVan
{
    /// <summary>
    /// ReceiveChatMessageControl
    /// </summary>
    public class ReceiveChatMessageControl
    {
        /// <summary>
        /// chatScreenVar
        /// </summary>
        private ChatScreen chatScreen;

        /// <summary>
        /// send_Receive_TextHelper
        /// </summary>
        private HelperClasses.Send_Receive_TextHelper send_Receive_TextHelper;

        /// <summary>
        /// ReceiveChatMessageControl
        /// </summary>
        public ReceiveChatMessageControl(ChatScreen chatScreen)
        {
            // The screen is kept for the object's lifetime; every method reads widths, fonts,
            // colors, handlers and shared lists from it, and there is no null check.
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// SetReceiveChatMessageControl
        /// </summary>
        public void SetReceiveChatMessageControl(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            // Any exception in the whole pipeline is logged and swallowed, so steps after the
            // failing one (user name, avatar, time) are skipped.
            try
            {
                // Init runs before any content branch so the control already carries userID, MsgId
                // and its event subscriptions.
                Init(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
                // Exact, case-sensitive comparison: any subType other than these four, including
                // null, is rendered as plain text through Helper.AddedURLS with the screen width,
                // ack flag, configured font size and receive bubble colors.
                if (pmessage.subType != "UFO" && pmessage.subType != "HIR" && pmessage.subType != "UJH" && pmessage.subType != "EIM")
                {
                    Helper.AddedURLS(pucChatMessageControl.txtReceiveBlock, pmessage.body, chatScreen.ActualWidth, false, pucChatMessageControl.txtTotalAcknowlegedStatus, pmessage.is_ack_required, chatScreen.ConfiguredFontSize, chatScreen.ConfiguredChatReceiveBubbleColor, chatScreen.ConfiguredChatReceiveBubbleForegroundColor, pucChatMessageControl.brdrReceiveMSGGrid, pucChatMessageControl.FileControlBorder, pucChatMessageControl.HuddeleControl, pucChatMessageControl.grdshareBorder);
                    // The share-message text is only filled by CheckLinkFinder, so plain messages
                    // get it emptied here.
                    pucChatMessageControl.txtchatReceiveShareMessage.Text = string.Empty;
                }
                else
                {
                    // Only the first LinkItem found is used later; the rest of the list is
                    // ignored.
                    List<LinkItem> _list = LinkFinder.Find(pmessage.body);
                    if (_list.Count > 0)
                    {
                        // Reached only with a non-empty list, which CheckLinkFinder relies on when
                        // it reads items[0].
                        pucChatMessageControl = CheckLinkFinder(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage, _list);
                    }
                    else if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                    {
                        Helper.AddedURLS(pucChatMessageControl.txtReceiveBlock, pmessage.body, chatScreen.ActualWidth, false, pucChatMessageControl.txtTotalAcknowlegedStatus, pmessage.is_ack_required, chatScreen.ConfiguredFontSize, chatScreen.ConfiguredChatReceiveBubbleColor, chatScreen.ConfiguredChatReceiveBubbleForegroundColor, pucChatMessageControl.brdrReceiveMSGGrid, pucChatMessageControl.FileControlBorder, pucChatMessageControl.HuddeleControl, pucChatMessageControl.grdshareBorder);
                    }
                    // Checked separately from the link test, so a UFO body that contains a link
                    // passes through CheckLinkFinder and then AttachmentMessage, which collapses
                    // txtReceiveBlock again.
                    if (pmessage.subType == "UFO")
                    {
                        pucChatMessageControl = AttachmentMessage(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
                    }
                }
                // Set after the content branches for every subType, but only if none of them
                // threw.
                pucChatMessageControl.txtchatUseName.Text = pmessage.userName;
                // SetData runs last so the avatar and time are applied to the fully built bubble.
                SetData(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReceiveChatMessageControl.cs try catch::" + ex.Message);
            }
        }

        /// <summary>
        /// SetData
        /// </summary>
        private void SetData(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            // Stays null unless the colleague lookup below runs, which sends the flow to the
            // file-based avatar search.
            DataRow[] dataRow = null;
            try
            {
                // Unlike the exact comparison in SetReceiveChatMessageControl, this EIM test
                // ignores case; a null or empty subType skips it.
                if ((!(string.IsNullOrEmpty(pmessage.subType))) && (pmessage.subType.ToUpper() == "EIM"))
                {
                    // The bundled image is the default; a download is attempted only when
                    // groupImage names something else, and a null groupImage throws here and ends
                    // in the default-user image set by the catch.
                    var Imagepath_EIM = "pack://application:,,,/Resources/UserControl/s.png";
                    if ((!(pmessage.groupImage.Equals("pack://application:,,,/Resources/UserControl/s.png"))))
                    {
                        Imagepath_EIM = ImageThumbnail.DownlodChatImage(pmessage.from, pmessage.groupImage);
                    }
                    if (Imagepath_EIM.StartsWith("/"))
                        pucChatMessageControl.imgchatUserPhoto.Source = (Helper.GetBitmapImage(Imagepath_EIM, UriKind.RelativeOrAbsolute));
                    else
                        pucChatMessageControl.imgchatUserPhoto.Source = (Helper.GetBitmapImage(Imagepath_EIM, UriKind.RelativeOrAbsolute));

                    // A real image is shown, so the image grid is made visible and the initials
                    // placeholder hidden.
                    pucChatMessageControl.gridProfileImage.Visibility = Visibility.Visible;
                    pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // The lookup runs only when the master list exists and no fetch is in
                    // progress; single quotes in the sender id are doubled for the DataTable
                    // filter (a'b becomes 'a''b'), a null sender becomes an empty string, and the
                    // row must also be of conversation type 'chat'.
                    if (chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList != null && !UC_ChatColleaguesList.IsFetchStarted)
                        dataRow = chatScreen.MainFrameControl.chatColleaguesListControl.chatColleagueMasterList.Select("[chatColleagueID] = '" + (pmessage.from ?? string.Empty).Replace("'", "''") + "' and [chatconversation_type]='chat'");

                    // Only the first matching row is used, even if the filter returns several.
                    if ((dataRow != null) && (dataRow.Length > 0))
                    {
                        string hasDefaultPhoto = dataRow[0]["has_default_photo"].ToString();
                        string gridProfilePlaceHolderVisibility = dataRow[0]["gridProfilePlaceHolderVisibility"].ToString();
                        // Both fields are read as text and upper-cased, so "True"/"true" or
                        // "Visible"/"visible" choose the placeholder instead of the stored photo.
                        if (hasDefaultPhoto.ToUpper() == "TRUE" || gridProfilePlaceHolderVisibility.ToUpper() == "Visible".ToUpper())
                        {
                            chatScreen.setChatReceiveControlPlaceHolder(pucChatMessageControl, pmessage.from);
                        }
                        else
                        {
                            // The stored chatPhoto path is loaded as is, with RelativeOrAbsolute.
                            if (dataRow[0]["chatPhoto"].ToString().StartsWith("/"))
                                pucChatMessageControl.imgchatUserPhoto.Source = (Helper.GetBitmapImage(dataRow[0]["chatPhoto"].ToString(), UriKind.RelativeOrAbsolute));
                            else
                                pucChatMessageControl.imgchatUserPhoto.Source = (Helper.GetBitmapImage(dataRow[0]["chatPhoto"].ToString(), UriKind.RelativeOrAbsolute));

                            pucChatMessageControl.gridProfileImage.Visibility = Visibility.Visible;
                            pucChatMessageControl.gridProfilePlaceHolder.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // With no colleague row, the avatar is looked for on disk in the Temp
                        // folder under the data path.
                        string Imagepath = string.Empty;
                        if (chatScreen.conversation.type == "chat")
                        {
                            // In a one-to-one "chat" conversation the file is named by the
                            // conversation's user ID; in any other conversation type, by the
                            // message sender.
                            Imagepath = chatScreen.conversation.userID;
                        }
                        else
                        {
                            Imagepath = pmessage.from;
                        }
                        string imagepath = Helper.GetFenroDorDataPath() + "\\Temp\\" + Imagepath + ".png";
                        if (File.Exists(imagepath))
                        {
                            // GetMaxImagePathID may return another path for the same image; it
                            // replaces the .png path only if that file exists, and the result is
                            // loaded as an absolute URI.
                            var latestpath = Helper.GetMaxImagePathID(imagepath);
                            if (File.Exists(latestpath))
                                imagepath = latestpath;
                            pucChatMessageControl.imgchatUserPhoto.Source = (Helper.GetBitmapImage(imagepath, UriKind.Absolute));
                        }
                        else
                        {
                            // Second candidate is the bare name with no extension, loaded as
                            // RelativeOrAbsolute.
                            imagepath = Helper.GetFenroDorDataPath() + "\\Temp\\" + Imagepath;
                            if (File.Exists(imagepath))
                                pucChatMessageControl.imgchatUserPhoto.Source = (Helper.GetBitmapImage(imagepath, UriKind.RelativeOrAbsolute));
                            else
                            {
                                // With neither file present, the bundled default picture is set
                                // and the screen's placeholder routine is also applied for the
                                // sender.
                                pucChatMessageControl.imgchatUserPhoto.Source = (Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.Absolute));
                                chatScreen.setChatReceiveControlPlaceHolder(pucChatMessageControl, pmessage.from);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any avatar failure is logged and falls back to the bundled default-user picture.
                Helper.WriteToLogFile("ReceiveChatMessageControl.cs SetData::" + ex.Message);
                pucChatMessageControl.imgchatUserPhoto.Source = (Helper.GetBitmapImage("pack://application:,,,/Resources/UserControl/chat_defaultuser.png", UriKind.Absolute));
            }
            // Outside the try, so the time is set even after an avatar failure; typed messages
            // skip it. msgID must parse as a whole number: integer division by 1000 drops the last
            // three digits, e.g. 1500000000123 becomes 1500000000, and a non-numeric id throws
            // into the caller's catch.
            if (!isTypedMessage)
            {
                pucChatMessageControl.txtchatReceiveTime.Text = chatScreen.GetDateFormat(Helper.GetDateTime((Convert.ToInt64(pmessage.msgID)) / 1000), false);
            }
        }

        /// <summary>
        /// CheckLinkFinder
        /// </summary>
        private UC_ChatReceiveMessageControl CheckLinkFinder(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage, List<LinkItem> items)
        {
            // Errors are logged and the same control is returned either way, so the caller's
            // reference never changes.
            try
            {
                StringBuilder _stringBuilder = new StringBuilder();
                // The full raw body, link included, goes into the share-message text.
                pucChatMessageControl.txtchatReceiveShareMessage.Text = pmessage.body;
                bool _isLink = false;

                // HIR and UJH become a huddle panel; items is never empty here because the caller
                // checks the count first.
                if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                {
                    if (items.Count > 0)
                    {
                        _stringBuilder.Append(pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value))).Append(" ").Append("Click");
                        int _startIndex = pmessage.body.IndexOf(items[0].Value);
                        // The tail length is body length minus link length minus start index, i.e.
                        // everything after the link (17 − 8 − 5 = 4 characters in the example).
                        _stringBuilder.Append(pmessage.body.Substring((_startIndex + items[0].Value.Length), (pmessage.body.Length - items[0].Value.Length) - _startIndex));
                        _isLink = true;
                    }
                }
                // True only for HIR and UJH, so the else branch handles UFO and EIM bodies.
                if (_isLink == true)
                {
                    // The join button carries the message as its DataContext for its click
                    // handling.
                    pucChatMessageControl.btnJoinHuddle.DataContext = pmessage;
                    // The plain text views are hidden and the huddle panel shows the built
                    // sentence instead.
                    pucChatMessageControl.Textborder.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.txtReceiveBlock.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.HuddleControl.Visibility = Visibility.Visible;
                    pucChatMessageControl.tblkhuddlemsg.Text = _stringBuilder.ToString();
                }
                else
                {
                    #region ClickableChatSection

                    // The paragraph is three inlines: text before the first link, a hyperlink
                    // replacing the link, and text after it.
                    Paragraph _clickableChatSection = new Paragraph();
                    _clickableChatSection.Inlines.Add(Helper.CreateTextComponent(pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value))));
                    // The builder mirrors the visible text only to measure the bubble width later.
                    _stringBuilder.Append(pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value))).Append(" ");
                    // The link label is "View Details" for EIM and "Click here" otherwise, but the
                    // builder always appends "Click here " for measuring.
                    string _clickAsLink = "Click here";
                    if (pmessage.subType == "EIM")
                    {
                        _clickAsLink = "View Details";
                    }
                    Run _run = new Run(_clickAsLink);
                    Hyperlink _hyperlinkClickHere = new Hyperlink(_run);
                    _hyperlinkClickHere.Foreground = (SolidColorBrush)(chatScreen.MainFrameControl.Resources["DefaultMSForegroundColor"]);
                    // Huddle-type subtypes get the huddle click handler; the rest (UFO here) get
                    // the general link handler, and both receive the message as DataContext.
                    if (pmessage.subType == "HIR" || pmessage.subType == "UJH" || pmessage.subType == "EIM")
                    {
                        _hyperlinkClickHere.Click += new RoutedEventHandler(chatScreen.hyperLinkHuddle_Click);
                    }
                    else
                    {
                        _hyperlinkClickHere.Click += new RoutedEventHandler(chatScreen.hyperLink_Click);
                    }
                    _hyperlinkClickHere.DataContext = pmessage;
                    _clickableChatSection.Inlines.Add(_hyperlinkClickHere);
                    _stringBuilder.Append("Click here ");
                    int _startIndex = pmessage.body.IndexOf(items[0].Value);
                    _clickableChatSection.Inlines.Add(Helper.CreateTextComponent(pmessage.body.Substring((_startIndex + items[0].Value.Length), (pmessage.body.Length - items[0].Value.Length) - _startIndex)));
                    _stringBuilder.Append(pmessage.body.Substring((_startIndex + items[0].Value.Length), (pmessage.body.Length - items[0].Value.Length) - _startIndex));
                    FlowDocument _flowDocument = new FlowDocument();
                    _flowDocument.Blocks.Add(_clickableChatSection);
                    pucChatMessageControl.txtReceiveBlock.Document = _flowDocument;
                    pucChatMessageControl.txtReceiveBlock.IsDocumentEnabled = true;
                    // Page width is the measured text width plus 35, which sets how wide the
                    // bubble lays out.
                    pucChatMessageControl.txtReceiveBlock.Document.PageWidth = (double)Helper.MeasureString(_stringBuilder.ToString(), pucChatMessageControl.txtReceiveBlock, chatScreen.ConfiguredFontSize) + 35;
                    double _width = chatScreen.ActualWidth;
                    // ActualWidth is 0 before the screen is laid out, so 450 is used for the cap
                    // below.
                    if (_width == 0)
                    {
                        _width = 450;
                    }
                    // Caps wide bubbles: with width 450, 60% is 270; a page width of 335 gives 355
                    // > 270, so it becomes 290.
                    if ((pucChatMessageControl.txtReceiveBlock.Document.PageWidth + 20) > (_width * .6))
                    {
                        pucChatMessageControl.txtReceiveBlock.Document.PageWidth = (_width * .6) + 20;
                    }

                    #endregion ClickableChatSection
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReceiveChatMessageControl.cs CheckLinkFinder " + ex.Message);
            }
            return pucChatMessageControl;
        }

        /// <summary>
        /// AttachmentMessage
        /// </summary>
        private UC_ChatReceiveMessageControl AttachmentMessage(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            // Attachments use one of two layouts; the plain text block is hidden in both.
            try
            {
                pucChatMessageControl.Textborder.Visibility = Visibility.Collapsed;
                pucChatMessageControl.txtReceiveBlock.Visibility = Visibility.Collapsed;
                // Thumbnail layout needs an image or video content type, a non-empty small
                // preview, and an extension other than .PSD in any case; everything else becomes a
                // file card.
                if ((pmessage.contentType.StartsWith("image") || pmessage.contentType.StartsWith("video")) && !string.IsNullOrEmpty(pmessage.preview_small) && !Path.GetExtension(pmessage.attachmentName).ToUpper().Equals(".PSD"))
                {
                    pucChatMessageControl.grdshare.Visibility = Visibility.Visible;
                    // The shared click handler gets the message through Tag and the bubble through
                    // DataContext, on both the image and the play overlay.
                    pucChatMessageControl.imgshare.Tag = pmessage;
                    pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                    pucChatMessageControl.imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                    // Videos show a play overlay and a "Play" menu item; the open-location item
                    // stays hidden until the file is found locally.
                    if (pmessage.contentType.StartsWith("video"))
                    {
                        pucChatMessageControl.imgVideoPlay.Visibility = Visibility.Visible;
                        pucChatMessageControl.imgVideoPlay.Tag = pmessage;
                        pucChatMessageControl.imgVideoPlay.DataContext = pucChatMessageControl;
                        pucChatMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                        pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.manuOpenFilelocImage.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.manuOpenImage.Header = " Play";
                        pucChatMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Visible;
                    }
                    // A cached local path for the download URL that still exists on disk marks the
                    // attachment as downloaded; a missing entry or missing file restores the
                    // default menu.
                    if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && (FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null))
                    {
                        if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                        {
                            if (pmessage.contentType.StartsWith("video"))
                            {
                                pucChatMessageControl.manuOpenFilelocImage.Visibility = Visibility.Visible;
                                pucChatMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
                            }
                            pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                            pucChatMessageControl.DownloadedDone();
                        }
                        else
                            pucChatMessageControl.Defaultmenu();
                    }
                    else
                        pucChatMessageControl.Defaultmenu();
                    // The thumbnail helper receives the bubble's progress bar, image, menus and
                    // the bubble itself so the download can update them.
                    ImageThumbnail imgthumbnail = new ImageThumbnail(chatScreen.MainFrameControl, pucChatMessageControl.imageProgressBar, pucChatMessageControl.imgshare, pucChatMessageControl.FileControl, pucChatMessageControl.imgfileupdown, pucChatMessageControl.FilegridMoreMenuImage, pucChatMessageControl.menuVideoImageFileDownload, pucChatMessageControl.manuOpenFilelocImage, pucChatMessageControl);
                    // The preview is fetched on a separate thread, preferring the medium preview
                    // and falling back to the small one, saved as "chat_Prev<attachmentId>" png
                    // under the Temp folder.
                    Thread threadDownload = new Thread(() =>
                    {
                        if (pmessage.preview_medium != string.Empty && pmessage.preview_medium != null)
                            imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_medium, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                        else
                            imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_small, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                    });
                    // The apartment state must be set before Start; the thread is not joined, so
                    // this method returns before the preview arrives.
                    threadDownload.SetApartmentState(ApartmentState.STA);
                    threadDownload.Start();
                    // A caption is shown only for a non-empty body without an anchor tag.
                    if ((pmessage.body != string.Empty) && !pmessage.body.Contains("<a target='_blank' href=\""))
                    {
                        // One text helper is created lazily and reused for every later message
                        // rendered by this instance.
                        if (send_Receive_TextHelper == null)
                        {
                            send_Receive_TextHelper = new HelperClasses.Send_Receive_TextHelper();
                        }
                        // GetMessageWithEmoji returns the block to use, which replaces the
                        // control's own reference.
                        pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body,
                            pucChatMessageControl.txtSendBlock_Img);
                        pucChatMessageControl.txtSendBlock_Img.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // The bubble is registered by msgID only once; a duplicate msgID keeps the
                    // first control registered.
                    if (!chatScreen.ReceiveMessages.ContainsKey(pmessage.msgID))
                    {
                        chatScreen.ReceiveMessages.Add(pmessage.msgID, pucChatMessageControl);
                    }
                    pucChatMessageControl.grdshare.Visibility = Visibility.Collapsed;
                    // File card layout: hand cursor, message in Tag and bubble in DataContext for
                    // the file click handler.
                    pucChatMessageControl.FileControl.Visibility = Visibility.Visible;
                    pucChatMessageControl.FileControl.Cursor = Cursors.Hand;
                    pucChatMessageControl.FileControl.Tag = pmessage;
                    pucChatMessageControl.FileControl.DataContext = pucChatMessageControl;
                    pucChatMessageControl.FileControl.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.FileControl_MouseLeftButtonUp);
                    // Videos shown as files get the "Play" menu item and the download item;
                    // open-location waits for a local copy.
                    if (pmessage.contentType.StartsWith("video"))
                    {
                        pucChatMessageControl.FilegridMoreMenu.Visibility = Visibility.Visible;
                        pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.manuOpenFileloc.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.manuOpen.Header = " Play";
                        pucChatMessageControl.menuVideoFileDownload.Visibility = Visibility.Visible;
                    }
                    // The caption is written into both the file block and the image block.
                    if ((pmessage.body != string.Empty) && !pmessage.body.Contains("<a target='_blank' href=\""))
                    {
                        if (send_Receive_TextHelper == null)
                        {
                            send_Receive_TextHelper = new HelperClasses.Send_Receive_TextHelper();
                        }
                        pucChatMessageControl.txtSendBlock_File = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body,
                            pucChatMessageControl.txtSendBlock_File);
                        pucChatMessageControl.txtSendBlock_File.Visibility = Visibility.Visible;

                        pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body,
                            pucChatMessageControl.txtSendBlock_Img);
                        pucChatMessageControl.txtSendBlock_Img.Visibility = Visibility.Visible;
                    }
                    // Same cache check as the thumbnail branch, but a found file also makes the
                    // more-menu visible.
                    if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && (FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null))
                    {
                        if (File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                        {
                            if (pmessage.contentType.StartsWith("video"))
                            {
                                pucChatMessageControl.manuOpenFileloc.Visibility = Visibility.Visible;
                                pucChatMessageControl.menuVideoFileDownload.Visibility = Visibility.Collapsed;
                            }
                            pucChatMessageControl.FilegridMoreMenu.Visibility = Visibility.Visible;
                            pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                            pucChatMessageControl.DownloadedDone();
                        }
                        else
                            pucChatMessageControl.Defaultmenu();
                    }
                    else
                        pucChatMessageControl.Defaultmenu();
                    // The icon name comes from the extension without its dot, e.g. "report.pdf"
                    // passes "pdf"; the size is parsed as a 64-bit number and formatted by
                    // GetFileSize.
                    string uri = "pack://application:,,,/Resources/UserControl/" + Helper.GetChatMediaFileIconFromExtension(Path.GetExtension(pmessage.attachmentName).TrimStart('.'), false);
                    if (uri != null && uri != "")
                    {
                        pucChatMessageControl.imgfile.Source = (Helper.GetBitmapImage(uri, UriKind.RelativeOrAbsolute));
                        pucChatMessageControl.filename.Text = pmessage.attachmentName + " (" + Helper.GetFileSize(Convert.ToInt64(pmessage.size)) + ")";
                    }
                    // The analytics event is logged only for the file card layout, not for
                    // thumbnails.
                    GoogleAnalyticsLogger.LogEvent("Message", "Attachment Received", "file type : " + pmessage.contentType.ToString());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReceiveChatMessageControl.cs AttachmentMessage " + ex.Message);
            }
            return pucChatMessageControl;
        }

        /// <summary>
        /// Init
        /// </summary>
        private void Init(MessageData pmessage, UC_ChatReceiveMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            // Failures here are logged and SetReceiveChatMessageControl carries on with content
            // rendering.
            try
            {
                pucChatMessageControl.RecieveMessageGrid.Visibility = Visibility.Visible;
                // Sender, screen and message id are stored on the bubble for its own later use.
                pucChatMessageControl.userID = pmessage.from;
                pucChatMessageControl.chatScreenObj = chatScreen;
                pucChatMessageControl.MsgId = pmessage.msgID;
                // Handlers are attached with +=, so each call on the same control adds another
                // subscription.
                pucChatMessageControl.AcknowledgementReportRequest += new RoutedEventHandler(chatScreen.pucChatMessageControl_AcknowledgementReportRequest);
                pucChatMessageControl.MessageTap += new RoutedEventHandler(chatScreen.ChatMessageControl_MessageTap);
                pucChatMessageControl.MessageInitialsEntered += new RoutedEventHandler(chatScreen.ChatMessageControlOnMessageInitialsEntered);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReceiveChatMessageControl.cs Init::" + ex.Message);
            }
        }
    }
}
