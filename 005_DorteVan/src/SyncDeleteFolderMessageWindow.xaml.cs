using System.Windows;
using System.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for SyncDeleteFolderMessageWindow.xaml
    /// </summary>
    public partial class SyncDeleteFolderMessageWindow : Window
    {
        public SyncDeleteFolderMessageWindow()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Result read by the caller after the window closes. Stays false unless OK is pressed, so
        /// closing any other way counts as not deleting.
        /// </summary>
        public bool confirmDeleteFiles = false;

        /// <summary>
        /// Trigger when user confirm to delete files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            confirmDeleteFiles = true;
            this.Close();
        }


        /// <summary>
        /// Trigger when user cancel to delete files
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Set again so a reused window does not keep an earlier true after Cancel.
            confirmDeleteFiles = false;
            this.Close();
        }
    }
}
