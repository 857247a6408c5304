/*
 * Turns one MessageData into the visible state of an outgoing chat bubble
 * (UC_ChatSendMessageControl) on a ChatScreen, and also finishes a file send from that screen.
 * SetSendChatMessageControl is the entry point: it wires the acknowledgement handler and shows the
 * delivery status. It then renders the body in one of three ways: directly through
 * Helper.AddedURLS, as link or huddle text through CheckLinkFinder, or as an image, video or file
 * card through AttachmentMessage. Last, SetSend or a plain timestamp fills the status icons and
 * time. The helpers share state on chatScreen (sentMessages, sentAttachmentMessages,
 * listFileToUpload, stkAttach) plus a lazily created Send_Receive_TextHelper. SendFileChatMessage
 * either starts a new conversation on an STA thread or clears the pending attachments.
 */
using DorteVan.Data;
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Linq;
using DorteVan.HelperClasses;
using System.Windows.Input;
using System.Windows;
using System.IO;
using System.Windows.Documents;
using System.Threading;
using System.Text;
using Path = System.IO.Path;

namespace DorteVan
{
    /// <summary>
    /// Holds no per-message state of its own; each call configures the control it is given, using
    /// layout, colours and collections owned by the ChatScreen passed to the constructor.
    /// </summary>
    public class SendChatMessageControl
    {
        /// <summary>
        /// Screen whose settings, event handlers and message dictionaries every method reads or
        /// mutates; it is never checked for null, except in SendFileChatMessage.
        /// </summary>
        ChatScreen chatScreen;
        /// <summary>
        /// Created on first need by whichever AttachmentMessage branch renders a caption, then
        /// reused for later messages handled by this instance.
        /// </summary>
        DorteVan.HelperClasses.Send_Receive_TextHelper send_Receive_TextHelper;

        /// <summary>
        /// Only stores the screen reference; the caption helper above stays null until an
        /// attachment caption is rendered.
        /// </summary>
        public SendChatMessageControl(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;

        }

        /// <summary>
        /// method to set the user control group send message control
        /// </summary>
        /// <returns></returns>
        public void SetSendChatMessageControl(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            // Any exception in the steps below is logged and swallowed, so the bubble may be left
            // with only the steps before the failure applied.
            try
            {
                // Each call adds another subscription with +=, so configuring the same control
                // twice makes the acknowledgement handler run twice per event.
                pucChatMessageControl.AcknowledgementReportRequest += new RoutedEventHandler(chatScreen.pucChatMessageControl_AcknowledgementReportRequest);
                pucChatMessageControl.MsgId = pmessage.msgID;
                // The acknowledgement status is shown first, from the message as received, before
                // SetSend may later change icons for sent or self-pushed messages.
                chatScreen.DisplaySendMessageAcknowledgementStatus(pmessage, pucChatMessageControl);

                // True when the sender is the signed-in user's primary ID but the caller did not
                // flag the message as just sent; such messages take the SetSend path with
                // delivered/seen icons instead of the retry/failed icons.
                bool isselfPushMessage = pmessage.from == chatScreen.MainFrameControl.CurrentSite.UserPrimaryID && pblnisSent == false;

                pucChatMessageControl.SendMessageGrid.Visibility = Visibility.Visible;
                pucChatMessageControl.chatScreenObj = chatScreen;

                // Only the subtypes "UFO", "HIR" and "UJH" go through link detection and
                // attachment handling; every other subtype is rendered as text in this branch.
                if (pmessage.subType != "UFO" && pmessage.subType != "HIR" && pmessage.subType != "UJH")
                {
                    // Prefers the chat tab's width when the tab exists, so bubble wrapping follows
                    // the tab rather than the whole screen.
                    double actualWith = chatScreen.MainFrameControl.tabchatscreen != null ? chatScreen.MainFrameControl.tabchatscreen.ActualWidth : chatScreen.ActualWidth;

                    Helper.AddedURLS(pucChatMessageControl.txtSendBlock, pmessage.body, actualWith, true, pucChatMessageControl.txtTotalAcknowlegedStatus, pmessage.is_ack_required, chatScreen.ConfiguredFontSize, chatScreen.ConfiguredChatSendBubbleColor, chatScreen.ConfiguredChatSendBubbleForegroundColor, pucChatMessageControl.brdSendMSGGrid, pucChatMessageControl.FileControlBorder, pucChatMessageControl.HuddeleControl, pucChatMessageControl.grdshareBorder);


                    // Plain-text bubbles clear the share text; CheckLinkFinder instead fills it
                    // with the raw body.
                    pucChatMessageControl.txtchatSendShareMessage.Text = string.Empty;
                }
                else
                {
                    // Link detection runs on the raw body; for "HIR"/"UJH" a found link decides
                    // between the huddle layout and the fallback below.
                    List<LinkItem> items = LinkFinder.Find(pmessage.body);
                    if (items.Count > 0)
                    {

                        // The returned control is the same instance passed in, so this
                        // reassignment does not switch controls.
                        pucChatMessageControl = CheckLinkFinder(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage, isselfPushMessage, items);

                    }
                    else if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                    {
                        // "HIR"/"UJH" bodies without a detectable link fall back to plain
                        // rendering, sized by the screen width alone, not the tab width used
                        // above.
                        Helper.AddedURLS(pucChatMessageControl.txtSendBlock, pmessage.body, chatScreen.ActualWidth, true, pucChatMessageControl.txtTotalAcknowlegedStatus, pmessage.is_ack_required, chatScreen.ConfiguredFontSize, chatScreen.ConfiguredChatSendBubbleColor, chatScreen.ConfiguredChatSendBubbleForegroundColor, pucChatMessageControl.brdSendMSGGrid, pucChatMessageControl.FileControlBorder, pucChatMessageControl.HuddeleControl, pucChatMessageControl.grdshareBorder);

                    }

                    // Runs even after CheckLinkFinder for a "UFO" body with links;
                    // AttachmentMessage then collapses the text block, so the attachment view
                    // wins.
                    if (pmessage.subType == "UFO")
                    {
                        pucChatMessageControl = AttachmentMessage(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage);
                    }

                }
                // Messages just sent from this screen and self-pushed messages get status icons
                // and a time; other messages only get a time.
                if (pblnisSent || isselfPushMessage)
                {
                    pucChatMessageControl = SetSend(pmessage, pucChatMessageControl, pblnisSent, isTypedMessage, isselfPushMessage);
                }
                else
                {
                    // msgID is parsed as a 64-bit integer and divided by 1000 before conversion,
                    // so "123456789000" becomes 123456789; a non-numeric msgID throws and ends in
                    // the catch below.
                    if (pmessage.msgID != null && pmessage.msgID != "")
                    {
                        pucChatMessageControl.txtchatSendTime.Text = chatScreen.GetDateFormat(Helper.GetDateTime(Convert.ToInt64(pmessage.msgID) / 1000), false);
                    }
                }
            }       
            catch (Exception ex)
            {
                // Failures are only logged, with no rethrow, so callers cannot tell whether the
                // bubble was fully set up.
                Helper.WriteToLogFile("SendChatMessageControl.cs SetSendChatMessageControl" + " ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        ///<summary>
        ///Attachment message for user control group send message control
        ///</summary>
        ///<returns></returns>
        private UC_ChatSendMessageControl AttachmentMessage(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage)
        {
            // Picks a layout by contentType prefix: "Sendimage" (inline preview with file-card
            // fallback), "Sendpsd" (file card), or otherwise an image/video tile or a generic file
            // card. Returns the same control it received. A null contentType throws at the first
            // StartsWith and is logged.
            try
            {
                // Hides the normal text bubble; any caption is shown instead in txtSendBlock_Img
                // or txtSendBlock_File.
                pucChatMessageControl.Textborder.Visibility = Visibility.Collapsed;
                pucChatMessageControl.txtSendBlock.Visibility = Visibility.Collapsed;

                // Prefixes are matched case-sensitively with StartsWith, so "Sendimage" must match
                // exactly at the start.
                if (pmessage.contentType.StartsWith("Sendimage"))
                {
                    pucChatMessageControl.grdshare.Visibility = Visibility.Visible;
                    pucChatMessageControl.imgshare.Cursor = Cursors.Arrow;
                    pucChatMessageControl.imgshare.Tag = pmessage;
                    pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                    //load the Image
                    if (pmessage.preview_small != null && pmessage.preview_small != "" && pmessage.attachmentId != "TIF")
                    {
                        try
                        {
                            // If building the bitmap from preview_small throws, the inner catch
                            // switches this bubble to the file-card layout.
                            pucChatMessageControl.imgshare.Source = Helper.GetBitmapImage(pmessage.preview_small, UriKind.RelativeOrAbsolute);

                            // Captions are shown only for a non-empty body without the anchor
                            // markup string; bodies containing it get no caption here.
                            if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                            {
                                if (send_Receive_TextHelper == null)
                                {
                                    send_Receive_TextHelper = new Send_Receive_TextHelper();
                                }
                                pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                                pucChatMessageControl.txtSendBlock_Img.Visibility = Visibility.Visible;
                            }
                        }
                        catch (Exception)
                        {
                            // Fallback for a preview that could not be loaded; anything thrown
                            // here, such as FileInfo on a missing path, goes to the outer catch.
                            pucChatMessageControl.grdshare.Visibility = Visibility.Collapsed;
                            pucChatMessageControl.FileControl.Visibility = Visibility.Visible;
                            pucChatMessageControl.FileControl.Cursor = Cursors.Arrow;
                            pucChatMessageControl.FileControl.Tag = pmessage;
                            pucChatMessageControl.FileControl.DataContext = pucChatMessageControl;
                            // The extension's leading dot is trimmed before the icon lookup, so
                            // ".pdf" is looked up as "pdf"; the prefix makes filepath non-empty,
                            // so the check below always passes.
                            string filepath = "pack://application:,,,/Resources/UserControl/" + Helper.GetChatMediaFileIconFromExtension(Path.GetExtension(pmessage.preview_small).TrimStart(new char[] { '.' }), false);

                            if (filepath != null && filepath != "")
                            {
                                pucChatMessageControl.imgfile.Source = Helper.GetBitmapImage(filepath, UriKind.RelativeOrAbsolute);
                                // The size comes from the local file at preview_small, read
                                // through FileInfo.Length, unlike the generic branch, which uses
                                // pmessage.size.
                                pucChatMessageControl.filename.Text = System.IO.Path.GetFileName(pmessage.preview_small) + " (" + Helper.GetFileSize(new System.IO.FileInfo(pmessage.preview_small).Length) + ")";
                            }

                            if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                            {
                                if (send_Receive_TextHelper == null)
                                {
                                    send_Receive_TextHelper = new Send_Receive_TextHelper();
                                }
                                pucChatMessageControl.txtSendBlock_File = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_File);
                                pucChatMessageControl.txtSendBlock_File.Visibility = Visibility.Visible;
                            }
                        }
                    }
                    else
                    {
                        // Same file-card layout as the catch fallback, used when no inline preview
                        // is attempted.
                        pucChatMessageControl.grdshare.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.FileControl.Visibility = Visibility.Visible;
                        pucChatMessageControl.FileControl.Cursor = Cursors.Arrow;
                        pucChatMessageControl.FileControl.Tag = pmessage;
                        pucChatMessageControl.FileControl.DataContext = pucChatMessageControl;
                        string filepath = "pack://application:,,,/Resources/UserControl/" + Helper.GetChatMediaFileIconFromExtension(Path.GetExtension(pmessage.preview_small).TrimStart(new char[] { '.' }), false);

                        if (filepath != null && filepath != "")
                        {
                            pucChatMessageControl.imgfile.Source = Helper.GetBitmapImage(filepath, UriKind.RelativeOrAbsolute);
                            // FileInfo.Length throws FileNotFoundException when preview_small does
                            // not exist locally; that aborts the rest of this method through the
                            // outer catch.
                            pucChatMessageControl.filename.Text = System.IO.Path.GetFileName(pmessage.preview_small) + " (" + Helper.GetFileSize(new System.IO.FileInfo(pmessage.preview_small).Length) + ")";
                            if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                            {
                                if (send_Receive_TextHelper == null)
                                {
                                    send_Receive_TextHelper = new Send_Receive_TextHelper();
                                }
                                pucChatMessageControl.txtSendBlock_File = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_File);
                                pucChatMessageControl.txtSendBlock_File.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
                else if (pmessage.contentType.StartsWith("Sendpsd"))
                {

                    // The image tile is tagged and bound even though it is collapsed just below,
                    // so its handlers still see this message if it is shown later.
                    pucChatMessageControl.imgshare.Cursor = Cursors.Arrow;
                    pucChatMessageControl.imgshare.Tag = pmessage;
                    pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;

                    pucChatMessageControl.grdshare.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.FileControl.Visibility = Visibility.Visible;
                    pucChatMessageControl.FileControl.Cursor = Cursors.Arrow;
                    pucChatMessageControl.FileControl.Tag = pmessage;
                    pucChatMessageControl.FileControl.DataContext = pucChatMessageControl;
                    // The icon is taken from the Resources/Common folder here, while the other
                    // branches use Resources/UserControl.
                    string filepath = "pack://application:,,,/Resources/Common/" + Helper.GetChatMediaFileIconFromExtension(Path.GetExtension(pmessage.preview_small).TrimStart(new char[] { '.' }), false);
                    if (filepath != null && filepath != "")
                    {
                        pucChatMessageControl.imgfile.Source = Helper.GetBitmapImage(filepath, UriKind.RelativeOrAbsolute);
                        // As in the image fallback, the size is read from the local file at
                        // preview_small.
                        pucChatMessageControl.filename.Text = System.IO.Path.GetFileName(pmessage.preview_small) + " (" + Helper.GetFileSize(new System.IO.FileInfo(pmessage.preview_small).Length) + ")";
                        if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                        {
                            if (send_Receive_TextHelper == null)
                            {
                                send_Receive_TextHelper = new Send_Receive_TextHelper();
                            }
                            pucChatMessageControl.txtSendBlock_File = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_File);
                            pucChatMessageControl.txtSendBlock_File.Visibility = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    // Received or remote media: images and videos with a preview, not named as
                    // .PSD, get a clickable tile and return early; everything else falls through
                    // to the generic file card.
                    if (pmessage.contentType.StartsWith("image") || pmessage.contentType.StartsWith("video"))
                    {
                        // Path.GetExtension on attachmentName drives the .PSD exclusion; ToUpper
                        // makes ".psd" and ".PSD" match alike.
                        if (!string.IsNullOrEmpty(pmessage.preview_small) && Path.GetExtension(pmessage.attachmentName).ToUpper() != ".PSD")
                        {
                            pucChatMessageControl.FileControl.Visibility = Visibility.Collapsed;
                            pucChatMessageControl.grdshare.Visibility = Visibility.Visible;
                            pucChatMessageControl.imgshare.Cursor = Cursors.Hand;
                            pucChatMessageControl.imgshare.Tag = pmessage;
                            pucChatMessageControl.imgshare.DataContext = pucChatMessageControl;
                            // The tile opens media through the screen's shared click handler,
                            // which gets the message from Tag and the bubble from DataContext.
                            pucChatMessageControl.imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);

                            if (pmessage.contentType.StartsWith("video"))
                            {
                                // Videos get a play overlay wired to the same handler, a "Play"
                                // menu label, and a download entry instead of "open file location"
                                // until a cached copy is found.
                                pucChatMessageControl.imgVideoPlay.Visibility = Visibility.Visible;
                                pucChatMessageControl.imgVideoPlay.Tag = pmessage;
                                pucChatMessageControl.imgVideoPlay.DataContext = pucChatMessageControl;
                                pucChatMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                                pucChatMessageControl.manuOpenImage.Header = " Play";
                                pucChatMessageControl.manuOpenFilelocImage.Visibility = Visibility.Collapsed;
                                pucChatMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Visible;
                                pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                            }

                            // The shared cache maps download_url to a local path; only an existing
                            // file at that path counts as downloaded, otherwise the default menu
                            // is shown.
                            if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null)
                            {
                                if (System.IO.File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                                {
                                    if (pmessage.contentType.StartsWith("video"))
                                    {
                                        // A cached video can be opened from its location, so the
                                        // download entry is hidden.
                                        pucChatMessageControl.manuOpenFilelocImage.Visibility = Visibility.Visible;
                                        pucChatMessageControl.menuVideoImageFileDownload.Visibility = Visibility.Collapsed;
                                    }
                                    pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                                    pucChatMessageControl.DownloadedDone();
                                }
                                else
                                {
                                    pucChatMessageControl.Defaultmenu();
                                }
                            }
                            else
                            {
                                pucChatMessageControl.Defaultmenu();
                            }


                            // Built on this thread from the control's parts; the worker thread
                            // below only calls into it.
                            ImageThumbnail imgthumbnail = new ImageThumbnail(chatScreen.MainFrameControl, pucChatMessageControl.fileProgressBar, pucChatMessageControl.imgshare, pucChatMessageControl.FileControl, pucChatMessageControl.imgfileupdown, pucChatMessageControl.FilegridMoreMenuImage, pucChatMessageControl.menuVideoImageFileDownload, pucChatMessageControl.manuOpenFilelocImage, pucChatMessageControl);
                            // The preview is downloaded off the calling thread, preferring
                            // preview_medium and falling back to preview_small when the medium URL
                            // is null or empty.
                            System.Threading.Thread StartTh = new System.Threading.Thread(() =>
                            {
                                if (pmessage.preview_medium != string.Empty && pmessage.preview_medium != null)
                                {
                                    // Saved as "chat_Prev" + attachmentId in png form under the
                                    // app data Temp folder, so repeats of one attachment reuse the
                                    // same name.
                                    imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_medium, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                                }
                                else
                                {
                                    imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_small, "Preview", "png", Helper.GetFenroDorDataPath() + "\\Temp", false);
                                }
                            });
                            // SetApartmentState must be called before Start; the download thread
                            // runs in STA.
                            StartTh.SetApartmentState(System.Threading.ApartmentState.STA);
                            StartTh.Start();

                            if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                            {
                                if (send_Receive_TextHelper == null)
                                {
                                    send_Receive_TextHelper = new Send_Receive_TextHelper();
                                }
                                pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                                pucChatMessageControl.txtSendBlock_Img.Visibility = Visibility.Visible;
                            }
                            // Early return skips the generic file-card setup below, which would
                            // otherwise make FileControl visible over the tile.
                            return pucChatMessageControl;
                        }
                    }

                    // Reached for videos without a preview, .PSD media and all non-media types;
                    // videos start as not converted and expose the download menu.
                    if (pmessage.contentType.StartsWith("video"))
                    {
                        pucChatMessageControl.isVideoConverted = false;
                        pucChatMessageControl.FilegridMoreMenu.Visibility = Visibility.Visible;
                        pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.manuOpenFileloc.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.menuVideoFileDownload.Visibility = Visibility.Visible;
                        pucChatMessageControl.manuOpen.Header = " Play";

                        // Only the first message id seen for an attachmentId is recorded; later
                        // messages for the same attachment leave the entry unchanged.
                        if (!chatScreen.sentAttachmentMessages.Keys.Contains(pmessage.attachmentId))
                        {
                            chatScreen.sentAttachmentMessages.Add(pmessage.attachmentId, pmessage.id);
                        }
                    }
                    if (pmessage.body != string.Empty && !pmessage.body.Contains("<a target='_blank' href=\""))
                    {
                        if (send_Receive_TextHelper == null)
                        {
                            send_Receive_TextHelper = new Send_Receive_TextHelper();
                        }
                        pucChatMessageControl.txtSendBlock_File = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_File);
                        pucChatMessageControl.txtSendBlock_File.Visibility = Visibility.Visible;
                        // Both caption blocks get the same text, as this branch does not know
                        // which layout the bubble will end up showing.
                        pucChatMessageControl.txtSendBlock_Img = send_Receive_TextHelper.GetMessageWithEmoji(pmessage.body, pucChatMessageControl.txtSendBlock_Img);
                        pucChatMessageControl.txtSendBlock_Img.Visibility = Visibility.Visible;
                    }

                    pucChatMessageControl.FileControl.Visibility = Visibility.Visible;
                    pucChatMessageControl.FileControl.Cursor = Cursors.Hand;
                    pucChatMessageControl.FileControl.Tag = pmessage;
                    pucChatMessageControl.FileControl.DataContext = pucChatMessageControl;
                    // Clicks on the card go to the screen's file handler, which finds the message
                    // through Tag as set above.
                    pucChatMessageControl.FileControl.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.FileControl_MouseLeftButtonUp);
                    // Same cache rule as the image tile: the cached entry must exist and point to
                    // an existing local file; all other cases fall back to Defaultmenu.
                    if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null)
                        if (FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null)
                        {
                            if (System.IO.File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                            {
                                if (pmessage.contentType.StartsWith("video"))
                                {
                                    // A cached video swaps its download entry for "open file
                                    // location", as in the tile branch.
                                    pucChatMessageControl.manuOpenFileloc.Visibility = Visibility.Visible;
                                    pucChatMessageControl.menuVideoFileDownload.Visibility = Visibility.Collapsed;
                                }
                                pucChatMessageControl.FilegridMoreMenu.Visibility = Visibility.Visible;
                                pucChatMessageControl.imgfileupdown.Visibility = Visibility.Collapsed;
                                pucChatMessageControl.DownloadedDone();
                            }
                            else
                            {
                                pucChatMessageControl.Defaultmenu();
                            }
                        }
                        else
                        {
                            pucChatMessageControl.Defaultmenu();
                        }
                    else
                    {
                        pucChatMessageControl.Defaultmenu();
                    }
                    // The icon comes from attachmentName's extension, not from the preview path
                    // used in the "Send" branches.
                    string fileicon = Helper.GetChatMediaFileIconFromExtension(Path.GetExtension(pmessage.attachmentName).TrimStart(new char[] { '.' }), false);
                    string filepath = "pack://application:,,,/Resources/UserControl/" + fileicon;
                    if (filepath != null && filepath != "")
                    {
                        pucChatMessageControl.imgfile.Source = Helper.GetBitmapImage(filepath, UriKind.RelativeOrAbsolute);
                        // The size label uses pmessage.size through Convert.ToInt64; a non-numeric
                        // size throws and leaves the name and icon unset.
                        pucChatMessageControl.filename.Text = pmessage.attachmentName + " (" + Helper.GetFileSize(Convert.ToInt64(pmessage.size)) + ")";
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs only the message text, without a stack trace, and returns the control as
                // far as it was configured.
                SeldaTra.Helper.WriteToLogFile("setSendChatMessageControl Image share Error Ex_" + ex.Message, LoggingLevel.Error);
            }
            return pucChatMessageControl;
        }
        ///<summary>
        ///Link and huddle message for user control group send message control
        ///</summary>
        ///<returns></returns>
        private UC_ChatSendMessageControl CheckLinkFinder(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage, bool isselfPushMessage, List<LinkItem> items)
        {
            // Called only when LinkFinder found at least one link; only items[0] is used, and
            // later links stay as plain text. Returns the same control it received.
            try
            {
                StringBuilder sb = new StringBuilder();

                // The raw body, link included, goes to the share text regardless of which layout
                // is chosen below.
                pucChatMessageControl.txtchatSendShareMessage.Text = pmessage.body;
                // Set when the huddle layout is used; otherwise the body is rebuilt as a document
                // with a hyperlink.
                bool yes = false;


                if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                {
                    if (items.Count > 0)
                    {
                        // Splits the body around the first occurrence of the link's text. For
                        // "Join AAA now" and link "AAA": IndexOf gives 5, the prefix is "Join ",
                        // and the tail Substring(8, 4) is " now". This yields "Join  Click now".
                        // If the text is not found, IndexOf returns -1 and Substring throws into
                        // the catch.
                        string text = pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value));
                        sb.Append(text).Append(" ");

                        sb.Append("Click");
                        int pos = pmessage.body.IndexOf(items[0].Value);
                        sb.Append(pmessage.body.Substring(pos + items[0].Value.Length, pmessage.body.Length - items[0].Value.Length - pos));
                        yes = true;
                    }
                }
                if (yes)
                {
                    // The join button reads the message from DataContext, so the huddle card needs
                    // no hyperlink of its own.
                    pucChatMessageControl.btnJoinHuddle.DataContext = pmessage;
                    pucChatMessageControl.Textborder.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.txtSendBlock.Visibility = Visibility.Collapsed;
                    pucChatMessageControl.HuddleControl.Visibility = Visibility.Visible;
                    // The huddle card shows the rebuilt text with "Click" in place of the link.
                    pucChatMessageControl.tblkhuddlemsg.Text = sb.ToString();
                }
                else
                {
                    // The visible link is replaced by a "Click here" hyperlink; the prefix and
                    // tail remain plain runs created by Helper.CreateTextComponent.
                    Paragraph pPara = new Paragraph();
                    string text = pmessage.body.Substring(0, pmessage.body.IndexOf(items[0].Value));
                    pPara.Inlines.Add(Helper.CreateTextComponent(text));
                    sb.Append(text).Append(" ");

                    Run pRun = new Run("Click here");

                    var hyperlink = new System.Windows.Documents.Hyperlink(pRun);

                    // The click handler is chosen by subtype, and the message is passed through
                    // the hyperlink's DataContext.
                    if (pmessage.subType == "HIR" || pmessage.subType == "UJH")
                    {
                        hyperlink.Click += new RoutedEventHandler(chatScreen.hyperLinkHuddle_Click);
                    }
                    else
                    {
                        hyperlink.Click += new RoutedEventHandler(chatScreen.hyperLink_Click);
                    }

                    hyperlink.DataContext = pmessage;

                    pPara.Inlines.Add(hyperlink);
                    // sb mirrors the displayed text, including the spaces, so the width
                    // measurement below matches what is rendered.
                    sb.Append("Click here ");

                    int position = pmessage.body.IndexOf(items[0].Value);

                    pPara.Inlines.Add(Helper.CreateTextComponent(pmessage.body.Substring(position + items[0].Value.Length, pmessage.body.Length - items[0].Value.Length - position)));
                    sb.Append(pmessage.body.Substring(position + items[0].Value.Length, pmessage.body.Length - items[0].Value.Length - position));

                    FlowDocument pFlowDocument = new FlowDocument();

                    pFlowDocument.Blocks.Add(pPara);

                    pucChatMessageControl.txtSendBlock.Document = pFlowDocument;
                    // IsDocumentEnabled lets the embedded hyperlink take clicks inside the rich
                    // text box.
                    pucChatMessageControl.txtSendBlock.IsDocumentEnabled = true;

                    // Page width is the measured text width plus 20, then capped below.
                    pucChatMessageControl.txtSendBlock.Document.PageWidth = Helper.MeasureString(sb.ToString(), pucChatMessageControl.txtSendBlock, chatScreen.ConfiguredFontSize) + 20;
                    double actualWith = chatScreen.ActualWidth;
                    // A screen not yet laid out reports width 0, so 400 is used instead, giving a
                    // cap of 0.6 * 400 = 240.
                    if (actualWith == 0)
                    {
                        actualWith = 400.00;
                    }
                    // Example: a measured width of 300 gives PageWidth 320; 320 + 20 = 340 exceeds
                    // 240, so PageWidth becomes 0.6 * 400 + 20 = 260.
                    if (pucChatMessageControl.txtSendBlock.Document.PageWidth + 20 > (actualWith * 0.6))
                    {
                        pucChatMessageControl.txtSendBlock.Document.PageWidth = (actualWith * 0.6 + 20);     //To fit text within the textbox
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SendChatMessageControl.cs CheckLinkFinder ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
            }
            return pucChatMessageControl;
        }

        ///<summary>
        ///for user control group send message control
        ///</summary>
        ///<returns></returns>
        private UC_ChatSendMessageControl SetSend(MessageData pmessage, UC_ChatSendMessageControl pucChatMessageControl, bool pblnisSent, bool isTypedMessage, bool isselfPushMessage)
        {
            // Registers own sent messages in chatScreen.sentMessages and sets delivery icons and
            // time. One-to-one chats and groupchat/huddle conversations differ only in how
            // self-pushed messages show acknowledgement. Returns the same control it received.
            try
            {
                // Conversation types other than "groupchat" and "huddle" get delivered/seen
                // handling for self-pushed messages.
                if (chatScreen.conversation.type != "groupchat" && chatScreen.conversation.type != "huddle")
                {

                    // Only messages sent from this screen are registered, keyed by pmessage.id;
                    // the ContainsKey check keeps the first control stored for an id.
                    if (!isselfPushMessage)
                        if (!chatScreen.sentMessages.ContainsKey(pmessage.id))
                        {
                            chatScreen.sentMessages.Add(pmessage.id, pucChatMessageControl);
                        }

                    if (isselfPushMessage)
                    {
                        // An empty status is treated as "Delivered"; a null status stays null and
                        // shows the half acknowledgement.
                        if (pmessage.msg_delivery_status == string.Empty)
                        {
                            pmessage.msg_delivery_status = "Delivered";
                        }
                        pucChatMessageControl.imgRefreshSend.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.imgChatClose.Visibility = Visibility.Collapsed;

                        // "SEEN" is matched case-insensitively through ToUpper and shows the full
                        // acknowledgement; any other status shows the half one.
                        if (pmessage.msg_delivery_status != null && pmessage.msg_delivery_status.ToUpper() == "SEEN")
                        {
                            pucChatMessageControl.imgHalfAck.Visibility = Visibility.Collapsed;
                            pucChatMessageControl.imgFullAck.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            pucChatMessageControl.imgHalfAck.Visibility = Visibility.Visible;
                            pucChatMessageControl.imgFullAck.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // A message sent while the socket is disconnected shows the retry icon;
                        // otherwise it shows the close icon and records an analytics event
                        // labelled as a failed attachment send.
                        if (ChatScreen.MySocketEngine.ConnectionStatus == FenroDor.Engine.SocketConnectionState.DisConnected)
                        {
                            pucChatMessageControl.imgRefreshSend.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            pucChatMessageControl.imgChatClose.Visibility = Visibility.Visible;
                            GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                        }
                    }
                }
                else
                {
                    // Same registration rule as for one-to-one chats.
                    if (!isselfPushMessage)
                    {
                        if (!chatScreen.sentMessages.ContainsKey(pmessage.id))
                        {
                            chatScreen.sentMessages.Add(pmessage.id, pucChatMessageControl);
                        }
                    }
                    // In group and huddle conversations, self-pushed messages always show the half
                    // acknowledgement, whatever msg_delivery_status says.
                    if (isselfPushMessage)
                    {
                        pucChatMessageControl.imgRefreshSend.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.imgChatClose.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.imgFullAck.Visibility = Visibility.Collapsed;
                        pucChatMessageControl.imgHalfAck.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (ChatScreen.MySocketEngine.ConnectionStatus == FenroDor.Engine.SocketConnectionState.DisConnected)
                        {
                            pucChatMessageControl.imgRefreshSend.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            pucChatMessageControl.imgChatClose.Visibility = Visibility.Visible;
                            GoogleAnalyticsLogger.LogEvent("Message", "Attachment Sent", "Failed");
                        }
                    }
                }

                // Just-sent messages are stamped with the local time; others use the time derived
                // from msgID (divided by 1000, as in SetSendChatMessageControl) or the local time
                // when msgID is empty.
                if (pblnisSent)
                {
                    pucChatMessageControl.txtchatSendTime.Text = chatScreen.GetDateFormat(DateTime.Now, false);
                }
                else
                {
                    if (pmessage.msgID != null && pmessage.msgID != "")
                    {
                        pucChatMessageControl.txtchatSendTime.Text = chatScreen.GetDateFormat(Helper.GetDateTime(Convert.ToInt64(pmessage.msgID) / 1000), false);
                    }
                    else
                    {
                        pucChatMessageControl.txtchatSendTime.Text = chatScreen.GetDateFormat(DateTime.Now, false);
                    }
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SendChatMessageControl.cs SetSend ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
            }
            return pucChatMessageControl;
        }

        /// <summary>
        /// Finishes a file send. For a conversation still marked "#NEW#" it collects recipients and
        /// starts the conversation on a separate STA thread. Otherwise it calls UpdataChatFile and
        /// then resets the pending upload list and the attachment panel.
        /// </summary>
        public void SendFileChatMessage()
        {
            try
            {
                if (chatScreen != null)
                {
                    // "#NEW#" marks a conversation with no user yet; recipients must be gathered
                    // before anything can be sent.
                    if (chatScreen.conversation.userID == "#NEW#")
                    {

                        String strUSERIDs = String.Empty;
                        String strMailIDs = String.Empty;
                        int intMessageID = -1;
                        string conversationID = String.Empty;
                        string conversatinScreenName = string.Empty;

                        // Fills all five values from the screen; intMessageID is not used
                        // afterwards.
                        chatScreen.GetUserIDs(out strUSERIDs, out strMailIDs, out intMessageID, out conversationID, out conversatinScreenName);



                        // Nothing is started when both the user IDs and the mail IDs are empty.
                        if (strUSERIDs != String.Empty || strMailIDs != String.Empty)
                        {
                            // handleStartNewConversation runs on its own thread with a null first
                            // argument; the apartment state is set before Start, as required.
                            Thread CreateGroupThread = new System.Threading.Thread(new ThreadStart(() =>
                            {
                                chatScreen.handleStartNewConversation(null, string.Empty, strUSERIDs, strMailIDs, conversationID, conversatinScreenName);
                            }));
                            CreateGroupThread.SetApartmentState(ApartmentState.STA);
                            CreateGroupThread.Start();
                        }
                    }
                    else
                    {
                        // UpdataChatFile is called before the pending list is replaced with a new
                        // empty list and the attachment panel is emptied.
                        chatScreen.UpdataChatFile("");
                        chatScreen.listFileToUpload = new List<string>();

                        if (chatScreen.stkAttach.Children.Count > 0)
                        {
                            // RemoveRange from 0 over the full count clears every attachment
                            // element; the Count check skips the call when the panel is already
                            // empty.
                            chatScreen.stkAttach.Children.RemoveRange(0, chatScreen.stkAttach.Children.Count);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed send leaves the pending attachments
                // in place.
                SeldaTra.Helper.WriteToLogFile("SendChatMessageControl.cs SendFileChatMessage ::" + ex.Message + " :: " + ex.StackTrace, LoggingLevel.Error);
            }

        }
    }
}
