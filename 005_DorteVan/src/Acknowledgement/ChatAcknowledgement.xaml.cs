/*
 * Dialog that lets the user choose how recipients must acknowledge a chat message, either by
 * initials ("D") or by a tap ("T"), and writes the choice back to the ChatScreen it was opened
 * from. The constructor preselects the matching radio button from the screen's current type, and
 * the two Checked handlers keep the buttons exclusive. OK stores the result and calls SetActType
 * before closing. On load, the signed-in user's picture and names are copied into two preview
 * panels, which the preview links reveal.
 */
using DorteVan.Properties;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DorteVan.Acknowledgement
{
    /// <summary>
    /// Interaction logic for ChatAcknowledgement.xaml
    /// </summary>
    public partial class ChatAcknowledgement : Window
    {
        public Image ImgchatUserPhoto;

        public ChatScreen CurrentChatScreen { get; set; }

        public SeldaTra.ResourceBundle ResBundle = SeldaTra.ResourceBundle.GetInstance();

        public ChatAcknowledgement(ChatScreen currentChatScreen)
        {
            InitializeComponent();
            CurrentChatScreen = currentChatScreen;
            InitUI();
			SeldaTra.GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
		}

        private void InitUI()
        {
            // The stored type is compared case-insensitively; null or any other value leaves both
            // buttons untouched.
            if (CurrentChatScreen != null && CurrentChatScreen.AcknowledgementType != null)
            {
                if (CurrentChatScreen.AcknowledgementType.ToUpper() == "D")
                {
                    RdbInitialsAck.IsChecked = true;
                    RdbTapAck.IsChecked = false;
                }
                else if (CurrentChatScreen.AcknowledgementType.ToUpper() == "T")
                {
                    RdbTapAck.IsChecked = true;
                    RdbInitialsAck.IsChecked = false;
                }
            }

        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // With neither button checked, the flag becomes the string "FALSE" and the type is
            // cleared. Otherwise the flag becomes "TRUE" and the type follows the checked button.
            if (RdbTapAck.IsChecked == false && RdbInitialsAck.IsChecked == false)
            {
                CurrentChatScreen.IsAcknowledgementRequired = false.ToString().ToUpper();
                CurrentChatScreen.AcknowledgementType = "";
            }
            else
            {
                CurrentChatScreen.IsAcknowledgementRequired = true.ToString().ToUpper();

                if (RdbInitialsAck.IsChecked == true)
                {
                    CurrentChatScreen.AcknowledgementType = "D";
                }
                else if (RdbTapAck.IsChecked == true)
                {
                    CurrentChatScreen.AcknowledgementType = "T";
                }
            }

            // SetActType runs after both fields are written, so it sees the final choice.
            // CurrentChatScreen must be non-null here, unlike in InitUI and Window_Loaded, which
            // check for null.
            CurrentChatScreen.SetActType();
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (CurrentChatScreen != null)
            {

                // Both previews show the same header image, the same placeholder initials and the
                // current site's user name.
                imgUserDelete.Source = CurrentChatScreen.MainFrameControl.headertabUserControl.imgUser.Source;
                imgUserRecipient.Source = CurrentChatScreen.MainFrameControl.headertabUserControl.imgUser.Source;
                ProfilePlaceHolderNameDelete.Text = CurrentChatScreen.MainFrameControl.headertabUserControl.profilePlaceHolderName.Text;
                TxtchatUseName.Text = CurrentChatScreen.MainFrameControl.CurrentSite.UserName;

                ProfilePlaceHolderNameReceipt.Text = CurrentChatScreen.MainFrameControl.headertabUserControl.profilePlaceHolderName.Text;
                TxtchatUseNameRecipient.Text = CurrentChatScreen.MainFrameControl.CurrentSite.UserName;

            }
        }

        /// <summary>
        /// Each Checked handler unchecks the other button, which keeps the pair exclusive.
        /// </summary>
        private void RdbInitialsAck_Checked(object sender, RoutedEventArgs e)
        {
            RdbTapAck.IsChecked = false;
        }

        private void RdbTapAck_Checked(object sender, RoutedEventArgs e)
        {
            RdbInitialsAck.IsChecked = false;
        }

        /// <summary>
        /// Each preview link hides itself and shows its sample grid.
        /// </summary>
        private void DeletePreview_Click(object sender, RoutedEventArgs e)
        {
            txtSeePreviewDelete.Visibility = Visibility.Collapsed;
            gridDelete.Visibility = Visibility.Visible;
        }
        private void ReceiptPreview_Click(object sender, RoutedEventArgs e)
        {
            txtSeePreviewRequest.Visibility = Visibility.Collapsed;
            gridRecipite.Visibility = Visibility.Visible;
        }
    }


    /// <summary>
    /// An AttachedProperty for RadioButton, which inherits the value of the
    /// submit command from its parent elements.
    /// </summary>
    public static class RadioButtonExtender
    {
       
        /// <summary>
        /// Getter and setter for the attached SubmitValue string, whose default is null. Because
        /// the metadata sets Inherits, a value set on a parent element flows down to the
        /// RadioButtons below it unless they set their own.
        /// </summary>
        [System.Windows.AttachedPropertyBrowsableForType(typeof(RadioButton))]
        public static string GetSubmitValue(RadioButton obj)
        {
            return (string)obj.GetValue(SubmitValueProperty);
        }

        public static void SetSubmitValue(RadioButton obj, string value)
        {
            obj.SetValue(SubmitValueProperty, value);
        }

        // Using a DependencyProperty as the backing store for SubmitValue.  This enables animation, styling, binding, etc...
        public static DependencyProperty SubmitValueProperty =
            DependencyProperty.RegisterAttached("SubmitValue", typeof(string), typeof(RadioButtonExtender),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
    }
}
