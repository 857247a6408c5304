/*
 * Starts a background download of a chat message's attachment. The message control is matched as
 * either a received or a sent message control, and from it the code picks either the image-style
 * or the file-style progress bar, menu grid and menu items, plus the shared image, file grid and
 * up/down icon. These controls go into an ImageThumbnail, which a new STA thread uses to download
 * into the chosen folder or the main frame's default download path. The thread and the
 * ImageThumbnail are added to the ChatScreen's download lists before the thread starts.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using DorteVan;
using SeldaTra;

namespace DorteVan
{
    public class DownloadChat_Files_Media
    {
        /// <summary>
        /// Supplies MainFrameControl and the two lists that keep the started download threads and
        /// their ImageThumbnail objects.
        /// </summary>
        private ChatScreen chatScreen;
        public DownloadChat_Files_Media(ChatScreen chatScreen)
        {
            this.chatScreen = chatScreen;
        }

        /// <summary>
        /// A non-empty selectLocation becomes the destination and is passed with true; an empty one
        /// falls back to the default path with false. IsVideoPreview sends a non-image attachment
        /// to the image-style controls.
        /// </summary>
        public void DownloadChatFiles(object chatmessagecontrol, Data.MessageData Messagedata, bool IsVideoPreview, string selectLocation)
        {
            try
            {
                if(chatScreen != null)
                { 
                    ProgressBar progressBarControl = null;
                    System.Windows.Controls.Image imagecontrol = null;
                    Grid FileControl = null;
                    System.Windows.Controls.Image imgfileupdown = null;
                    Grid gridmenu = null;
                    System.Windows.Controls.MenuItem menuitemfileVideoDownload = null;
                    System.Windows.Controls.MenuItem manuOpenFilelocImagefile = null;

                    if (chatmessagecontrol != null && Messagedata != null)
                    {
                        // The as-casts return null for a non-matching type, so the
                        // received-message check runs first and the sent-message cast is tried
                        // only when it fails.
                        var chatReceive = chatmessagecontrol as UC_ChatReceiveMessageControl;

                        if (chatReceive == null)
                        {
                            var chatSend = chatmessagecontrol as UC_ChatSendMessageControl;
                            if (chatSend != null)
                            {
                                // On sent messages only, a .PSD attachment uses the file-style
                                // controls even when its content type starts with "image". For
                                // example, "plan.psd" with an image content type gets
                                // fileProgressBar here, but imageProgressBar on a received
                                // message.
                                if ((Messagedata.contentType.StartsWith("image") || IsVideoPreview)
                                    && !Path.GetExtension(Messagedata.attachmentName).ToUpper().Equals(".PSD"))
                                {
                                    progressBarControl = chatSend.imageProgressBar;
                                    gridmenu = chatSend.FilegridMoreMenuImage;
                                    menuitemfileVideoDownload = chatSend.menuVideoImageFileDownload;
                                    manuOpenFilelocImagefile = chatSend.manuOpenFilelocImage;
                                }
                                else
                                {
                                    progressBarControl = chatSend.fileProgressBar;
                                    gridmenu = chatSend.FilegridMoreMenu;
                                    menuitemfileVideoDownload = chatSend.menuVideoFileDownload;
                                    manuOpenFilelocImagefile = chatSend.manuOpenFileloc;
                                }

                                imagecontrol = chatSend.imgshare;
                                FileControl = chatSend.FileControl;
                                imgfileupdown = chatSend.imgfileupdown;
                            }
                        }
                        else
                        {
                            if (Messagedata.contentType.StartsWith("image") || IsVideoPreview)
                            {
                                progressBarControl = chatReceive.imageProgressBar;
                                gridmenu = chatReceive.FilegridMoreMenuImage;
                                menuitemfileVideoDownload = chatReceive.menuVideoImageFileDownload;
                                manuOpenFilelocImagefile = chatReceive.manuOpenFilelocImage;
                            }
                            else
                            {
                                progressBarControl = chatReceive.fileProgressBar;
                                gridmenu = chatReceive.FilegridMoreMenu;
                                menuitemfileVideoDownload = chatReceive.menuVideoFileDownload;
                                manuOpenFilelocImagefile = chatReceive.manuOpenFileloc;
                            }
                            imagecontrol =chatReceive.imgshare;
                            FileControl = chatReceive.FileControl;
                            imgfileupdown = chatReceive.imgfileupdown;
                        }

                        string downloadurl = string.Empty;
                        downloadurl = Messagedata.download_url;
                        // The extension without its dot, e.g. "report.pdf" gives ".pdf", then
                        // "pdf".
                        string URLextension = Path.GetExtension(Messagedata.attachmentName).TrimStart('.');
                        // Both controls are disabled before the download thread is created.
                        imagecontrol.IsEnabled = false;
                        FileControl.IsEnabled = false;
                        ImageThumbnail imgthumbnail = new ImageThumbnail(chatScreen.MainFrameControl,progressBarControl, imagecontrol,FileControl, imgfileupdown, gridmenu,menuitemfileVideoDownload, manuOpenFilelocImagefile,chatmessagecontrol);
                        Thread t_downloadfile = new Thread(new ThreadStart(() =>
                        {

                            // The action is "DownloadVideo" for content types starting with
                            // "video" and "Download" for everything else, including images.
                            string Act="Download";

                            if (Messagedata.contentType.StartsWith("video"))
                            {
                                Act = "DownloadVideo";
                            }
                            // For example, "D:\\Saved" downloads there with true, while "" uses
                            // MainFrameControl.downloadDefaultPath with false.
                            if (selectLocation.Length > 0)
                            {
                                imgthumbnail.DownlodChatShareImage(Path.GetFileNameWithoutExtension(Messagedata.attachmentName), downloadurl, Act, URLextension, selectLocation,true);
                            }
                            else
                            {
                                imgthumbnail.DownlodChatShareImage(Path.GetFileNameWithoutExtension(Messagedata.attachmentName), downloadurl, Act, URLextension, chatScreen.MainFrameControl.downloadDefaultPath,false);
                            }

                        }));
                        // Both lists are updated before Start, so the thread and its
                        // ImageThumbnail are already tracked when the download begins.
                        chatScreen.downloadthread.Add(t_downloadfile);
                        chatScreen.backdownloadthred.Add(imgthumbnail);
                        // The apartment state can only be set before Start; setting it afterwards
                        // throws ThreadStateException. STA lets the thread create WPF objects.
                        t_downloadfile.SetApartmentState(ApartmentState.STA);
                        t_downloadfile.Start();

                    }
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged, without a stack trace. Exceptions thrown later
                // inside the download thread are not caught by this handler.
                SeldaTra.Helper.WriteToLogFile("DownloadChat_Files_Media.cs DownloadChatFiles" + ex.Message);
            }
        }
    }
}
