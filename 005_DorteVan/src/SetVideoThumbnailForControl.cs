/*
 * Turns a chat message control into a video preview bubble and fetches its thumbnail image.
 * SetVideoThumbnailForcontrol picks the send or receive variant from isSent. Each variant casts
 * the control, copies the preview URLs onto the message object the control already holds, and
 * wires click handlers to the chat screen. It sets the Play and download menu items, and switches
 * to the open-location menu when the local cache already has the file. It then hands the control's
 * image, progress bar and menu parts to an ImageThumbnail and downloads the preview on a new STA
 * thread, so the call returns before the image arrives.
 */
using System;
using System.Windows.Input;

namespace DorteVan
{
    public class SetVideoThumbnailForControl
    {
        /// <summary>
        /// Supplies MainFrameControl and the shared imgshare_MouseLeftButtonUp handler. The entry
        /// method does nothing when it is null.
        /// </summary>
        private ChatScreen chatScreen;

        public SetVideoThumbnailForControl(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// To set video thumbnail for control
        /// </summary>
        /// <param name="pucChatMessageControl">Send and Receive UserControl</param>
        /// <param name="pmessage">message Data</param>
        /// <param name="isSent">isSend</param>
        public void SetVideoThumbnailForcontrol(object pucChatMessageControl , DorteVan.Data.MessageData pmessage , bool isSent)
        {
            try
            {
                if (chatScreen != null)
                {
                    UC_ChatSendMessageControl pSendMessageControl = null;
                    UC_ChatReceiveMessageControl pReceiveMessageControl = null;

                    // The null locals are only placeholders: each variant overwrites its parameter
                    // by casting pucChatMessageControl. If the control type does not match isSent,
                    // the cast yields null and the resulting exception is logged inside that
                    // variant.
                    if (isSent)
                    {
                        //to set send message control 
                        SendMessageControl(pSendMessageControl, pucChatMessageControl, pmessage, isSent);
                    }
                    else
                    {
                        //to set receive message control 
                        ReceiveMessageControl(pReceiveMessageControl, pucChatMessageControl, pmessage, isSent);
                    }               
                }
            }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetVideoThumbnailForControl.cs SetVideoThumbnailForcontrol" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        /// To set Receive message control data
        /// </summary>
        /// <param name="pReceiveMessageControl">To set Receive message control</param>
        /// <param name="pucChatMessageControl">Send and Receive UserControl</param>
        /// <param name="pmessage">message Data</param>
        /// <param name="isSent">isSend</param>
        private void ReceiveMessageControl(UC_ChatReceiveMessageControl pReceiveMessageControl , object pucChatMessageControl , DorteVan.Data.MessageData pmessage , bool isSent)
        {
            try
            {
                // A control that is not a UC_ChatReceiveMessageControl casts to null, and the next
                // line throws into the catch.
                pReceiveMessageControl = pucChatMessageControl as UC_ChatReceiveMessageControl;
                pReceiveMessageControl.grdshare.Visibility = System.Windows.Visibility.Visible;
                pReceiveMessageControl.FileControl.Visibility = System.Windows.Visibility.Collapsed;
                // The message object read from FileControl.Tag is updated in place, so its new
                // preview URLs are visible to anything else holding it. A Tag that is not
                // MessageData makes the next line throw.
                DorteVan.Data.MessageData Sentmessage = pReceiveMessageControl.FileControl.Tag as DorteVan.Data.MessageData;
                Sentmessage.preview_medium = pmessage.preview_medium;
                Sentmessage.preview_small = pmessage.preview_small;
                pReceiveMessageControl.imgshare.Tag = Sentmessage;
                pReceiveMessageControl.imgshare.DataContext = pucChatMessageControl;
                // Each call adds another subscription of the chat screen's handler to imgshare.
                pReceiveMessageControl.imgshare.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                // Only content types beginning with 'video', such as 'video/mp4', get the play
                // overlay, the Play menu and the download item. A null contentType throws here.
                if (pmessage.contentType.StartsWith("video"))
                {
                    pReceiveMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                    pReceiveMessageControl.imgVideoPlay.Tag = Sentmessage;
                    pReceiveMessageControl.imgVideoPlay.DataContext = pucChatMessageControl;
                    pReceiveMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                    pReceiveMessageControl.manuOpenImage.Header = (" Play");
                    pReceiveMessageControl.manuOpenFilelocImage.Visibility = System.Windows.Visibility.Collapsed;
                    pReceiveMessageControl.menuVideoImageFileDownload.Visibility = System.Windows.Visibility.Visible;
                    pReceiveMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                    pReceiveMessageControl.txtSendBlock_Img = pReceiveMessageControl.txtSendBlock_File; 
                }
                // Counts as a cache hit only when the map exists, holds a non-null path for this
                // download_url, and that file exists on disk. A video hit then swaps the download
                // item for open-location.
                if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null && System.IO.File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                {
                    if (pmessage.contentType.StartsWith("video"))
                    {
                        pReceiveMessageControl.manuOpenFilelocImage.Visibility = System.Windows.Visibility.Visible;
                        pReceiveMessageControl.menuVideoImageFileDownload.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    pReceiveMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Built on the calling thread from this bubble's own parts and the control itself,
                // then shared with the download thread below.
                ImageThumbnail imgthumbnail = new ImageThumbnail(chatScreen.MainFrameControl, pReceiveMessageControl.imageProgressBar
                  , pReceiveMessageControl.imgshare, pReceiveMessageControl.FileControl, pReceiveMessageControl.imgfileupdown, pReceiveMessageControl.FilegridMoreMenuImage, pReceiveMessageControl.menuVideoImageFileDownload, pReceiveMessageControl.manuOpenFilelocImage, pucChatMessageControl);
                // The download runs outside this try block on another thread, so an exception
                // there is not caught or logged here. The medium preview is used when non-empty,
                // else the small one. Either is requested as 'chat_Prev' plus attachmentId, type
                // png, in the Temp folder under the data path.
                System.Threading.Thread mangoTempFilesZipBuilderThread = new System.Threading.Thread(delegate()
                {
                    if (pmessage.preview_medium != string.Empty && pmessage.preview_medium != null)
                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_medium, "Preview", "png", SeldaTra.Helper.GetFenroDorDataPath() + "\\Temp", false);
                    else
                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_small, "Preview", "png", SeldaTra.Helper.GetFenroDorDataPath() + "\\Temp", false);
                });
                // SetApartmentState must be called before Start. STA is the apartment WPF objects
                // require.
                mangoTempFilesZipBuilderThread.SetApartmentState(System.Threading.ApartmentState.STA);
                mangoTempFilesZipBuilderThread.Start(); 
              }
            catch (Exception ex)
            {
                SeldaTra.Helper.WriteToLogFile("SetVideoThumbnailForControl.cs ReceiveMessageControl" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }

        /// <summary>
        ///  To set Send message control data
        /// </summary>
        /// <param name="pSendMessageControl">To set Send message control</param>
        /// <param name="pucChatMessageControl">Send and Receive UserControl</param>
        /// <param name="pmessage">message Data</param>
        /// <param name="isSent">isSend</param>
        private void SendMessageControl(UC_ChatSendMessageControl pSendMessageControl, object pucChatMessageControl , DorteVan.Data.MessageData pmessage , bool isSent)
        {
            try
            {
                pSendMessageControl = pucChatMessageControl as UC_ChatSendMessageControl;
                // The send control also receives the chat screen, which the receive path does not
                // set.
                pSendMessageControl.chatScreenObj = chatScreen;
                // Unlike the receive path, the play overlay and Play menu are set without checking
                // contentType. Here contentType is read only in the cache test below.
                pSendMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                pSendMessageControl.FileControl.Visibility = System.Windows.Visibility.Collapsed;
                pSendMessageControl.grdshare.Visibility = System.Windows.Visibility.Visible;
                pSendMessageControl.imgshare.Cursor = Cursors.Hand;
                pSendMessageControl.imgVideoPlay.Visibility = System.Windows.Visibility.Visible;
                // Sentmessage comes from the control's own property rather than FileControl.Tag,
                // and its preview URLs are overwritten in place.
                DorteVan.Data.MessageData Sentmessage = pSendMessageControl.Sentmessage;
                Sentmessage.preview_medium = pmessage.preview_medium;
                Sentmessage.preview_small = pmessage.preview_small;
                pSendMessageControl.imgVideoPlay.Tag = Sentmessage;
                pSendMessageControl.imgVideoPlay.DataContext = pSendMessageControl;
                // Only the play overlay gets the click handler here, and each call adds another
                // subscription. imgshare gets a hand cursor but no handler from this method.
                pSendMessageControl.imgVideoPlay.MouseLeftButtonUp += new MouseButtonEventHandler(chatScreen.imgshare_MouseLeftButtonUp);
                pSendMessageControl.manuOpenImage.Header = (" Play");
                pSendMessageControl.manuOpenFilelocImage.Visibility = System.Windows.Visibility.Collapsed;
                pSendMessageControl.menuVideoImageFileDownload.Visibility = System.Windows.Visibility.Visible;
                pSendMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                pSendMessageControl.txtSendBlock_Img = pSendMessageControl.txtSendBlock_File; 

                // Same cache test as the receive path: a video already on disk switches the menu
                // to open-location.
                if (FileUtilities.FenrodorShareChatImages_Cache != null && pmessage.download_url != null && FileUtilities.FenrodorShareChatImages_Cache.ContainsKey(pmessage.download_url) && FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url] != null && System.IO.File.Exists(FileUtilities.FenrodorShareChatImages_Cache[pmessage.download_url]))
                {
                    if (pmessage.contentType.StartsWith("video"))
                    {
                        pSendMessageControl.manuOpenFilelocImage.Visibility = System.Windows.Visibility.Visible;
                        pSendMessageControl.menuVideoImageFileDownload.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    pSendMessageControl.imgfileupdown.Visibility = System.Windows.Visibility.Collapsed;
                }

                // The send bubble supplies fileProgressBar where the receive bubble supplies
                // imageProgressBar. The other parts correspond.
                ImageThumbnail imgthumbnail = new ImageThumbnail(chatScreen.MainFrameControl, pSendMessageControl.fileProgressBar
                 , pSendMessageControl.imgshare, pSendMessageControl.FileControl, pSendMessageControl.imgfileupdown, pSendMessageControl.FilegridMoreMenuImage, pSendMessageControl.menuVideoImageFileDownload, pSendMessageControl.manuOpenFilelocImage, pucChatMessageControl);
                // Same preview choice and file name as the receive path, again running outside the
                // surrounding try.
                System.Threading.Thread mangoTempFilesZipBuilderThread = new System.Threading.Thread(delegate()
                {
                    if (pmessage.preview_medium != string.Empty && pmessage.preview_medium != null)
                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_medium, "Preview", "png", SeldaTra.Helper.GetFenroDorDataPath() + "\\Temp", false);
                    else
                        imgthumbnail.DownlodChatShareImage("chat_Prev" + pmessage.attachmentId, pmessage.preview_small, "Preview", "png", SeldaTra.Helper.GetFenroDorDataPath() + "\\Temp", false);
                });
                mangoTempFilesZipBuilderThread.SetApartmentState(System.Threading.ApartmentState.STA);
                mangoTempFilesZipBuilderThread.Start(); 
            }
            catch (Exception ex)
            {
                // Logs only ex.Message, without the stack trace, and does not rethrow.
                SeldaTra.Helper.WriteToLogFile("SetVideoThumbnailForControl.cs SendMessageControl" + ex.Message, SeldaTra.LoggingLevel.Error, null, true);
            }
        }
    }
}
