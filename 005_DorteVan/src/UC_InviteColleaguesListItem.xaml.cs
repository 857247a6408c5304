using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_InviteColleaguesListItem.xaml
    /// </summary>
    public partial class UC_InviteColleaguesListItem : UserControl
    {
        /// <summary>
        /// Backing field for MainFrameControl; it stays null until the creator assigns it.
        /// </summary>
        private MainFrame mobjMainFrameControl;
        public MainFrame MainFrameControl
        {
            get
            {
                return mobjMainFrameControl;
            }
            set
            {
                mobjMainFrameControl = value;
            }
        }
        /// <summary>
        /// MainFrameControl must be set before the share button is clicked, since the click handler
        /// uses it without a null check.
        /// </summary>
        public UC_InviteColleaguesListItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// To convert String into Color code
        /// </summary>
        System.Windows.Media.BrushConverter bc = new System.Windows.Media.BrushConverter();


        /// <summary>
        /// To set properties on mouse enter of the button 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShareMessage_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover colour; BrushConverter parses the ARGB hex string into a new brush on every
            // mouse enter.
            btnShareMessage.Foreground = (Brush)bc.ConvertFrom("#FF15ADE2");
        }

        /// <summary>
        /// To set properties on mouse leave button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShareMessage_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the same white foreground that the XAML sets, so hover and leave stay
            // symmetric.
            btnShareMessage.Foreground = System.Windows.Media.Brushes.White;
        }

        /// <summary>
        /// To open invite colleagues windows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnShareMessage_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the menu bar's invite handler with null arguments, so that handler must not
            // read its sender or event args.
            MainFrameControl.chatAddMenuBar.mnuInviteColleagues_Click(null, null);
        }
    }
}
