/*
 * Shows a simple window that takes its background colour from the shared resource bundle, logs its
 * screen name for analytics and closes on OK.
 */
using System.Windows;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Interaction logic for NewTeamChat.xaml
    /// </summary>
    public partial class NewTeamChat : Window
    {
        public ResourceBundle resBundle = ResourceBundle.GetInstance();

        public NewTeamChat()
        {
            InitializeComponent();
            refreshResourceBundleUI();
            GoogleAnalyticsLogger.LogScreen(this.GetType().Name);
        }

        private void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        public void refreshResourceBundleUI()
        {
            // The colour string comes from the 'DefaultMSForegroundColor' key and is converted by
            // Helper.returnBrushColor.
            grdNewTeamChat.Background = new System.Windows.Media.SolidColorBrush(Helper.returnBrushColor(resBundle.GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
        }
    }
}
