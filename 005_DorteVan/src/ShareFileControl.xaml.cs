/*
 * Code-behind for a user control holding id, folder-flag and public-link strings, whose close
 * image raises CustomImageClicked with the control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for ShareFileControl.xaml
    /// </summary>
    public partial class ShareFileControl : UserControl
    {

        public delegate void CustomImageClickedHandler(object sender, EventArgs e);
        private CustomImageClickedHandler CustomImageClickedEvent;
        /// <summary>
        /// Explicit accessors wrap a private delegate field, which is raised only from imgClose's
        /// left-button-down with that mouse event's args.
        /// </summary>
        public event CustomImageClickedHandler CustomImageClicked
        {
            add { CustomImageClickedEvent += value; }
            remove { CustomImageClickedEvent -= value; }
        }

        public string id = string.Empty;
        public string IsFolder = string.Empty;

        public string SharePublicLink = string.Empty;

        public ShareFileControl()
        {
            InitializeComponent();
        }

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CustomImageClickedEvent != null)
            {
                CustomImageClickedEvent(this, e);
            }
        }
    }
}
