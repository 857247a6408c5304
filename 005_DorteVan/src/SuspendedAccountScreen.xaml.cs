/*
 * Shows a suspended-account window with the support email address as text and as a hyperlink;
 * clicking the link starts a mailto: process and the button just closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for SuspendedAccountScreen.xaml
    /// </summary>
    public partial class SuspendedAccountScreen : Window
    {
        public SuspendedAccountScreen()
        {
            InitializeComponent();
            SupportEmailLink.NavigateUri = new Uri("http://" + Constants.SupportEmail);
            SupportEmailDiplaTextBlock.Text = Constants.SupportEmail;

            // log this page in google analytics
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        /// <summary>
        /// Builds the mailto: target straight from the support address and passes no extra
        /// arguments.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Helper.StartProcess("mailto:" + Constants.SupportEmail, String.Empty, false, false);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
