/*
 * Shows the sync state line of the panel and its pause check box. Saved tick counts are turned
 * into Last Sync or Since times, and check changes go to the main window's pause/resume handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Hardcodet.Wpf.TaskbarNotification;
using DorteVan.WPFWindow;
using SeldaTra;
using Image = System.Windows.Controls.Image;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for UC_FileSyncStatusActivity.xaml
    /// </summary>
    public partial class UC_FileSyncStatusActivity : UserControl
    {

        private MainFrame mobjMainFrameControl;

        public MainFrame MainFrameControl
        {
            get { return mobjMainFrameControl; }
            set { mobjMainFrameControl = value; }
        }

        public UC_FileSyncStatusActivity()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Set this to true before changing the check box in code so the next check change skips
        /// the handler; the handler then resets it.
        /// </summary>
        public bool ignoreSyncStatus = false;

        public void setLastSyncTimeToHeader()
        {
            if (MainFrame.lastSyncFileTime != string.Empty)
            {
                // The stored value is a tick count; for example, ticks for 5 March 15:07 format as
                // Mar 05 3:07 PM. A null string is not empty and converts to 0, giving Jan 01
                // 12:00 AM.
                DateTime dt = new DateTime(Convert.ToInt64(MainFrame.lastSyncFileTime));
                lblSyncProgress.Text = "Last Sync: " + dt.ToString("MMM dd h:mm tt");

            }
        }
        public void setPauseSyncTimeToHeader()
        {
            if (MainFrame.pauseSyncTime != string.Empty)
            {
                DateTime dt = new DateTime(Convert.ToInt64(MainFrame.pauseSyncTime));
                lblSyncProgress.Text = "Since: " + dt.ToString("MMM dd h:mm tt");

            }
        }

        private void ChkPauseButton_CheckChanged(object sender, RoutedEventArgs e)
        {
            if (!ignoreSyncStatus)
                MainFrameControl.mainApplicationWindowObject.mnuSyncSummary_Pause_Resume_Click(null, null);
            else
                ignoreSyncStatus = false;
        }
    }
}
