/*
 * A small window that, on a left click or the 1 key, opens a share popup beside gridImage. From
 * that popup the user can copy the short link to the clipboard, which a message popup confirms, or
 * pass docID and docFileName to MainFrameControl. The caller must set the public doc fields and
 * MainFrameControl, because they start empty or null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DorteVan.WPFWindow
{
    /// <summary>
    /// Interaction logic for RoundedAppIcon.xaml
    /// </summary>
    public partial class RoundedAppIcon : Window
    {
        public string docID = string.Empty;
        public string docMlink = string.Empty;
        public string docShortURL = string.Empty;
        public string docPublicURL = string.Empty;
        public string docFileName = string.Empty;
        public MainFrame MainFrameControl;
        public RoundedAppIcon()
        {
            InitializeComponent();
        }
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Both the top-row 1 and keypad 1 open the share popup at the same spot a window click
            // does; any other key closes both popups.
            if ((e.Key == System.Windows.Input.Key.D1) || (e.Key == System.Windows.Input.Key.NumPad1))
            {
                MessagePopup.IsOpen = false;
                SharePopupUI.PlacementTarget = gridImage;
                SharePopupUI.Placement = PlacementMode.Left;
                SharePopupUI.VerticalOffset = -40;
                SharePopupUI.HorizontalOffset = -10;
                SharePopupUI.IsOpen = true;
                e.Handled = true;
                return;
            }
            else
            {
                SharePopupUI.IsOpen = false;
            }
            MessagePopup.IsOpen = false;
           
        }

        private void shareUIViewFileHistory_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            SharePopupUI.IsOpen = false;
            MessagePopup.IsOpen = false;
            if (MainFrameControl != null)
            {
                // When MainFrameControl was never set, the click only closes the popups.
                MainFrameControl.CallDocumentInfofromOfficePlugin(docID, docFileName);
            }
            e.Handled = true;
        }
        private void shareUshareLink_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // docShortURL is copied as it stands, even if it is still empty.
            System.Windows.Clipboard.SetDataObject(docShortURL);
            tblkMessage.Text = "Link copied to clipboard";
            MessagePopup.PlacementTarget = gridImage;
            MessagePopup.Placement = PlacementMode.Left;
            MessagePopup.HorizontalOffset = -10;
            SharePopupUI.IsOpen = false;
            MessagePopup.IsOpen = true;
            e.Handled = true;
        }
        /// <summary>
        /// The same placement values as in Window_KeyDown, so a click and the 1 key show the popup
        /// in one place.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MessagePopup.IsOpen = false;
            SharePopupUI.PlacementTarget = gridImage;
            SharePopupUI.Placement = PlacementMode.Left;
            SharePopupUI.VerticalOffset = -40;
            SharePopupUI.HorizontalOffset = -10;
            SharePopupUI.IsOpen = true;

            e.Handled = true;
        }
    }
}
