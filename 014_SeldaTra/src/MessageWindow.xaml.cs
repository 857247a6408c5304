/*
 * Shows a reusable message dialog whose buttons, icon and optional title line are set from the
 * caption and image keys passed to Show. Show only configures the controls and returns a layout
 * status. The user's answer is written to lstrMsgResult by the button handlers, or by
 * Window_Closing when the window is closed another way, so callers read it after the window
 * closes. The primary button can require the user to type DELETE first, and it can save a
 * preference that hides the delete confirmation.
 */
using Microsoft.Win32;
using System.Windows;
using System;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SeldaTra
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Holds the user's answer: "YES" from the primary button, "NO" from the secondary button,
        /// or "WindowClosed" when the window closes without either. It stays empty until one of
        /// these happens.
        /// </summary>
        public string lstrMsgResult = string.Empty;
        /// <summary>
        /// Names the button layout chosen in Show. It is the value Show returns, not the user's
        /// choice.
        /// </summary>
        string lstrStatus = string.Empty;
        /// <summary>
        /// Set only by the secondary button, so that Window_Closing can tell a cancel from a plain
        /// window close.
        /// </summary>
        bool btnCancelPressed = false;
        public MessageWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Configures the controls without opening the window, and returns the layout status.
        /// Captions are matched after trimming and upper-casing both sides, so " okcancel " matches
        /// "OkCancel". Several captions share one status: DownloadCancel, ProceedCancel,
        /// ProceedSkip, AcceptReject, DeleteCancel and CloseCancel all return "YesNo". A caption
        /// that matches nothing leaves the XAML button defaults in place and returns an empty
        /// string on a fresh window.
        /// </summary>
        public string Show(string pstrErrorMessage, string pstrWindowTitle, string pstrButtonCaption, string pstrImagePath, string contentTile = "", bool displayPreferanceDeleteMessageConfirmation = false)
        {
            // A null caption or image key makes Trim throw. The exception is logged in the catch
            // below, and the status set so far is returned.
            try
            {
                txtBlockMessage.Text = pstrErrorMessage;
                this.Title = pstrWindowTitle;
                // The extra title line is shown only for a non-empty contentTile and is collapsed
                // otherwise.
                if (!string.IsNullOrEmpty(contentTile) && contentTile != string.Empty)
                {
                    txtBlockTitleMessage.Visibility = Visibility.Visible;
                    txtBlockTitleMessage.Text = contentTile;
                }
                else
                    txtBlockTitleMessage.Visibility = Visibility.Collapsed;

                if (pstrButtonCaption.Trim().ToUpper() == "TryAgainCancel".Trim().ToUpper())
                {
                    // Only the status changes here; the button texts keep their XAML values.
                    lstrStatus = "TryAgainCancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "OkCancel".Trim().ToUpper())
                {
                    lstrStatus = "OkCancel";
                    btnTryAgain.Content = "OK";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "OK".Trim().ToUpper())
                {
                    lstrStatus = "OK";
                    btnTryAgain.Content = "OK";
                    btnCancel.Visibility = Visibility.Collapsed;
                    // This is the only single-button layout that centres the primary button.
                    btnTryAgain.HorizontalAlignment = HorizontalAlignment.Center;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "YesNo".Trim().ToUpper())
                {
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Yes";
                    btnCancel.Content = "No";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "DownloadCancel".Trim().ToUpper())
                {
                    // This caption reports "YesNo" even though its buttons read Download and
                    // Cancel.
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Download";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "Upgrade Now".Trim().ToUpper())
                {
                    // Both this caption and "YesCancel" below return "YesCancel".
                    lstrStatus = "YesCancel";
                    btnTryAgain.Content = "Upgrade Now";
                    btnCancel.Content = "Learn More";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "ProceedCancel".Trim().ToUpper())
                {
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Proceed";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "ProceedSkip".Trim().ToUpper())
                {
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Proceed";
                    btnCancel.Content = "Skip";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "AcceptReject".Trim().ToUpper())
                {
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Accept";
                    btnCancel.Content = "Reject";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "DeleteCancel".Trim().ToUpper())
                {
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Delete";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                    // Only the delete layout recolours the primary button, in firebrick with white
                    // text.
                    btnTryAgain.Background = Brushes.Firebrick;
                    btnTryAgain.Foreground = Brushes.White;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "CloseCancel".Trim().ToUpper())
                {
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Close";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "YesCancel".Trim().ToUpper())
                {
                    lstrStatus = "YesCancel";
                    btnTryAgain.Content = "Yes";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "InstallNow_After10Min".Trim().ToUpper())
                {
                    lstrStatus = "InstallNow_After10Min";
                    btnTryAgain.Content = "Install now";
                    btnCancel.Content = "After 10 mins";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "Install now".Trim().ToUpper())
                {
                    lstrStatus = "Install now";
                    btnTryAgain.Content = "Install now";
                    // Like "OK", this leaves only the primary button, but it does not centre it.
                    btnCancel.Visibility = Visibility.Collapsed;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "ViewCancel".Trim().ToUpper())
                {
                    lstrStatus = "ViewCancel";
                    btnTryAgain.Content = "View Log files";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "UpgradeClose".Trim().ToUpper())
                {
                    lstrStatus = "UpgradeClose";
                    btnTryAgain.Content = "Upgrade Now";
                    btnCancel.Content = "Learn more";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "OnlineHelp".Trim().ToUpper())
                {
                    lstrStatus = "OnlineHelp";
                    btnTryAgain.Content = "Online Help";
                    btnCancel.Content = "Close";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "CleanMerge".Trim().ToUpper())
                {
                    lstrStatus = "CleanMerge";
                    btnTryAgain.Content = "Clean Sync";
                    btnCancel.Content = "Merge Sync";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "DraftCancel".Trim().ToUpper())
                {
                    lstrStatus = "DraftCancel";
                    btnTryAgain.Content = "Save as Draft";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
				else if (pstrButtonCaption.Trim().ToUpper() == "Go To My Social Intranet".Trim().ToUpper())
                {
                    lstrStatus = "Go To My Social Intranet";
                    btnTryAgain.Content = "Go To My Social Intranet";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                }

                // The primary button is made visible for every caption, including unmatched ones.
                btnTryAgain.Visibility = Visibility.Visible;

                // Each image key is tested separately; an unmatched key leaves the image source
                // unchanged. The first six images load from the Utility assembly, the last two
                // from DorteVan.
                if (pstrImagePath.Trim().ToUpper() == "GreenCheckMark".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("/Utility;component/Resources/msg_tick.png", UriKind.Relative);
                }
                if (pstrImagePath.Trim().ToUpper() == "Error".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("/Utility;component/Resources/Msg_Error.png", UriKind.Relative);
                }
                if (pstrImagePath.Trim().ToUpper() == "Question".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("/Utility;component/Resources/question_mark_2.png", UriKind.Relative);
                }
                if (pstrImagePath.Trim().ToUpper() == "Exclamation".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("/Utility;component/Resources/Msg_Exclamation.png", UriKind.Relative);
                }
                if (pstrImagePath.Trim().ToUpper() == "FenroDor".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("/Utility;component/Resources/FenroDorIcon.png", UriKind.Relative);
                }
                if (pstrImagePath.Trim().ToUpper() == "OUTLOOKICON".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("/Utility;component/Resources/OutlookContacts.png", UriKind.Relative);
                }
                if (pstrImagePath.Trim().ToUpper() == "DeleteSummary".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("/DorteVan;component/Resources/UserControl/Trash.png", UriKind.RelativeOrAbsolute);
                }
                if (pstrImagePath.Trim().ToUpper() == "Share".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("/DorteVan;component/Resources/UserControl/Share_ContextMenu.png", UriKind.RelativeOrAbsolute);
                }

                // The "don't show again" option appears only when the caller asks for it and the
                // loaded document settings exist with the preference still false.
                if(displayPreferanceDeleteMessageConfirmation)
                {
                    Document lobjDocument = new DocumentConfiguration().GetDocumentDetails();
                    if (lobjDocument != null && !lobjDocument.DeleteConfirmationMessagePreference)
                    {
                        this.savePreferanceDeleteMessageWrap.Visibility = Visibility.Visible;
                    }
                }


            }
            catch (Exception ex)
            {
                // The failure is logged with the method name, and execution falls through to
                // return the status set before the failure.
                Helper.WriteToLogFile("MessageWindow.xaml.cs.Show() " + ex.Message, LoggingLevel.Errors);
            }
            return lstrStatus;
        }

        /// <summary>
        /// Sets "YES" and closes the window. It is also called directly from txtDel_KeyDown with
        /// null arguments, which this method does not use.
        /// </summary>
        public void btnTryAgain_Click(object sender, RoutedEventArgs e)
        {
            // When the typed-confirmation grid is visible, the text must equal "DELETE" exactly.
            // The check is case-sensitive and does not trim. Any other text shows the warning and
            // returns, leaving the window open and lstrMsgResult unchanged.
            if(this.DeleteConfirmationGrid.Visibility == Visibility.Visible)
            {
                var msgFromTextbox = this.txtDel.Text;
                if (msgFromTextbox.Equals("DELETE".ToUpper()))
                {
                    this.lstrMsgResult = "YES";
                }
                else
                {
                    this.deleteMsgWrap.Visibility = Visibility.Visible;
                    return;
                }
            }
            // Execution reaches this point only when no typed confirmation is needed or the text
            // matched, so the answer is "YES".
            this.lstrMsgResult = "YES";
            if(this.lstrMsgResult == "YES")
            {
                var chbChkDontShow = this.chkDeleteMessageConfirmation.IsChecked;
                // IsChecked is a nullable bool, and "== true" excludes both null and false. A
                // disabled checkbox is ignored even when it is ticked.
                if(chbChkDontShow == true && chbChkDontShow != null && this.chkDeleteMessageConfirmation.IsEnabled)
                {
                    // This stores the preference as true and saves it, so later calls to Show find
                    // it set and keep the option hidden.
                    DocUserConfig.document.DeleteConfirmationMessagePreference = true;
                    DocUserConfig.SaveUserDocumentConfig();
                }
            }
            
            // Closing raises Window_Closing. The result "YES" is already non-empty there, so it is
            // kept.
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            lstrMsgResult = "NO";
            // Closing raises Window_Closing. The result "NO" is already non-empty there, so it is
            // kept.
            btnCancelPressed = true;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Keyboard focus starts on the primary button once the window has loaded.
            btnTryAgain.Focus();
        }

        private void txtDel_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key press hides the "type DELETE" warning, so it disappears as soon as the user
            // edits the text.
            if (this.deleteMsgWrap.Visibility == Visibility.Visible)
                this.deleteMsgWrap.Visibility = Visibility.Collapsed;

            // Return acts like clicking the primary button, including the typed-text check.
            if (e.Key == Key.Return)
            {
                this.btnTryAgain_Click(null, null);
            }
        }

        /// <summary>
        /// Runs on every close, including those started by the button handlers. It fills in a
        /// result only when neither button has set one, for example when the title bar close button
        /// is used.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(this.lstrMsgResult == string.Empty && !btnCancelPressed)
            {
                this.lstrMsgResult = "WindowClosed";

            }
        }
    }
}
