using System.Windows;
using System.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for SyncCleanMegeConfirmationWindow.xaml
    /// </summary>
    public partial class SyncCleanMegeConfirmationWindow : Window
    {
        public SyncCleanMegeConfirmationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Result read by the caller after the window closes. Stays 1 when closed by OK or the
        /// title bar; only Cancel sets -1 to exit sync.
        /// </summary>
        public int syncOptionSelected = 1; //-1:Exit sync

        /// <summary>
        /// Trigger when user confirm to close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            syncOptionSelected = -1;
            this.Close();
        }

        /// <summary>
        /// Checking the merge option hides any error message shown earlier.
        /// </summary>
        private void chkMergeFolder_Checked(object sender, RoutedEventArgs e)
        {
            this.lblErrorMessage.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
