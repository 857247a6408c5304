/*
 * Window shown for a suspended account: on creation it logs its own type name as a screen view,
 * the hyperlink opens a mail message to support through the system's mailto handler, and the
 * button closes the window.
 */
using SeldaTra;
using System.Windows;
using System.Windows.Controls;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for SuspendedAccountScreen.xaml
    /// </summary>
    public partial class SuspendedAccountScreen : Window
    {
        public SuspendedAccountScreen()
        {
            InitializeComponent();
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        private void Hyperlink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("mailto:support@fenrodor.example");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
