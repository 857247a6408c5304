/*
 * Configures and runs a general message dialog with one message, an optional icon, and a primary
 * and a secondary button. A caller sets everything through Show, which matches a layout keyword
 * case-insensitively, relabels or hides the buttons and returns a status string describing the
 * layout; Show itself never opens the window. The primary button sets lstrMsgResult to "YES" and
 * closes, while the secondary button closes without setting it. So an unchanged empty result means
 * the user declined or closed the window. When the delete confirmation grid is visible, the
 * primary button also requires the typed word DELETE.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// Result read by the caller after the dialog closes: "YES" from the primary button,
        /// otherwise left as it was.
        /// </summary>
        public string lstrMsgResult = string.Empty;
        /// <summary>
        /// Layout name returned by Show; several keywords share the value "YesNo", and an unknown
        /// keyword leaves whatever a previous Show call set, initially empty.
        /// </summary>
        private string lstrStatus = string.Empty;

        public MessageWindow()
        {
            this.InitializeComponent();
            // log this page in google analytics
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        /// <summary>
        /// Display Message window
        /// </summary>
        /// <param name="pstrErrorMessage"></param>
        /// <param name="pstrWindowTitle"></param>
        /// <param name="pstrButtonCaption"></param>
        /// <param name="pstrImagePath"></param>
        /// <returns></returns>
        public string Show(string pstrErrorMessage, string pstrWindowTitle, string pstrButtonCaption, string pstrImagePath)
        {
            // A null caption or image argument throws on Trim and lands in the catch, which logs
            // it; the status set so far is still returned.
            try
            {
                txtBlockMessage.Text = pstrErrorMessage;
                this.Title = pstrWindowTitle;

                // TryAgain Cancel
                if (pstrButtonCaption.Trim().ToUpper() == "TryAgainCancel".Trim().ToUpper())
                {
                    // TryAgainCancel keeps the button labels from the XAML and only reveals
                    // Cancel.
                    lstrStatus = "TryAgainCancel";
                    btnCancel.Visibility = Visibility.Visible ;
                }
                    // OK Cancel
                else if (pstrButtonCaption.Trim().ToUpper() == "OkCancel".Trim().ToUpper())
                {
                    lstrStatus = "OkCancel";
                    btnTryAgain.Content = "OK";
                    btnCancel.Visibility = Visibility.Visible;
                }
                    // Only OK
                else if (pstrButtonCaption.Trim().ToUpper() == "OK".Trim().ToUpper())
                {
                    lstrStatus = "OK";
                    btnTryAgain.Content = "OK";
                    btnCancel.Visibility = Visibility.Collapsed;
                    // With Cancel collapsed, the single button is centred.
                    btnTryAgain.HorizontalAlignment = HorizontalAlignment.Center;
                }
                    // Yes No
                else if (pstrButtonCaption.Trim().ToUpper() == "YesNo".Trim().ToUpper())
                {
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Yes";
                    btnCancel.Content = "No";
                    btnCancel.Visibility = Visibility.Visible;
                }
                // Download Cancel
                else if (pstrButtonCaption.Trim().ToUpper() == "DownloadCancel".Trim().ToUpper())
                {
                    // The Download, Proceed, Accept, Delete and Close layouts all report "YesNo",
                    // so the caller can tell only that there were two buttons, not which labels
                    // were shown.
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Download";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
                    // Proceed Cancel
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
                // Accept Reject
                else if (pstrButtonCaption.Trim().ToUpper() == "AcceptReject".Trim().ToUpper())
                {
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Accept";
                    btnCancel.Content = "Reject";
                    btnCancel.Visibility = Visibility.Visible;
                }
                    // DeleteCancel
                else if (pstrButtonCaption.Trim().ToUpper() == "DeleteCancel".Trim().ToUpper())
                {
                    lstrStatus = "YesNo";
                    btnTryAgain.Content = "Delete";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                    // Destructive action: the primary button is painted Firebrick with white text.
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

                else if (pstrButtonCaption.Trim().ToUpper() == "InstallNow_After10Min".Trim().ToUpper())
                {
                    lstrStatus = "InstallNow_After10Min";
                    btnTryAgain.Content = "Install now";
                    btnCancel.Content = "After 10 mins";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "ViewCancel".Trim().ToUpper())
                {
                    lstrStatus = "ViewCancel";
                    btnTryAgain.Content = "View Log files";
                    btnCancel.Content = "Cancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
                // The primary button is made visible for every keyword, including unrecognized
                // ones, which keep the XAML labels.
                btnTryAgain.Visibility = Visibility.Visible;

                // The image checks are independent ifs, but the keywords differ, so at most one
                // matches; any other value leaves the image from the XAML.
                if (pstrImagePath.Trim().ToUpper() == "GreenCheckMark".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/msg_tick.png", UriKind.Absolute);
                }
                if (pstrImagePath.Trim().ToUpper() == "Error".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/Msg_Error.png", UriKind.Absolute);
                }
                if (pstrImagePath.Trim().ToUpper() == "Question".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/question_mark_2.png", UriKind.Absolute);
                }
                if (pstrImagePath.Trim().ToUpper() == "Exclamation".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/Msg_Exclamation.png", UriKind.Absolute);
                }

                if (pstrImagePath.Trim().ToUpper() == "FenroDor".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/FenroDor.ico", UriKind.Absolute);
                }
                if (pstrImagePath.Trim().ToUpper() == "OUTLOOKICON".Trim().ToUpper())
                {
                    imgMessages.Source = Helper.GetBitmapImage("pack://application:,,,/Resources/Common/OutlookContacts.png", UriKind.Absolute);
                }


            }    
	        catch (Exception ex)
            {
                Helper.WriteToLogFile("MessageWindow.xaml.cs.Show() " + ex.Message, LoggingLevel.Error, null, true);
            }
            return lstrStatus;
        }

        /// <summary>
        /// Event Handler of OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnTryAgain_Click(object sender, RoutedEventArgs e)
        {
            // Typed-confirmation mode: the text must equal DELETE exactly, case-sensitive and
            // untrimmed. Anything else shows the warning and keeps the dialog open with no result
            // set.
            if (DeleteConfirmationGrid.Visibility == System.Windows.Visibility.Visible)
            {
                String lstrDeletes = txtDel.Text;
                if (lstrDeletes.Equals("DELETE".ToUpper()))
                {
                    lstrMsgResult = "YES";
                }
                else { 
                    deleteMsgWrap.Visibility = System.Windows.Visibility.Visible;
                    return; 
                }
            }
            else
            { lstrMsgResult = "YES"; }

            this.Close();
        }

        /// <summary>
        /// Closes without touching lstrMsgResult, so the caller sees the value from before,
        /// normally empty.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (btnTryAgain != null)
                {
                    // Focusing the primary button on load sends keyboard input to it first.
                    btnTryAgain.Focus();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MessageWindow.xaml.cs.Window_Loaded() " + ex.Message, LoggingLevel.Error, null, true);
            }
        }

        private void txtDel_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key hides the wrong-text warning, so it disappears as soon as the user edits the
            // confirmation.
            if (deleteMsgWrap.Visibility == System.Windows.Visibility.Visible)
            { deleteMsgWrap.Visibility = System.Windows.Visibility.Collapsed; }

            // Return submits through the primary button handler, which ignores its sender and
            // event arguments, so nulls are passed.
            if (e.Key == Key.Return)
            {
                btnTryAgain_Click(null, null);
            }
        }
    }
}
