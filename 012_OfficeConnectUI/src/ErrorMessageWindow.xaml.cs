using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace OfficeConnectUI
{
    /// <summary>
    /// Message box of the library. SetImageProperty picks the icon and, for an upload conflict, shows
    /// the extra action button (MergeButton) whose click the caller wires.
    /// </summary>
    public partial class ErrorMessageWindow : Window
    {
        public ErrorMessageWindow()
        {
            InitializeComponent();
        }

        public string ErrorMessage
        {
            get { return txtErrorMessage.Text; }
            set { txtErrorMessage.Text = value; }
        }

        /// <summary>
        /// "ERROR", "INFO", "ERROR-MERGE" (offers Merge) or "ERROR-OVERWRITE-LOCAL" (offers Overwrite
        /// Local Version). Any other value shows the error icon.
        /// </summary>
        public void SetImageProperty(string pstrType)
        {
            string lstrImage = "error.png";
            MergeButton.Visibility = Visibility.Collapsed;
            switch (pstrType.Trim().ToUpper())
            {
                case "INFO":
                    lstrImage = "info.png";
                    break;
                case "ERROR-MERGE":
                    MergeButton.Content = "Merge";
                    MergeButton.Visibility = Visibility.Visible;
                    break;
                case "ERROR-OVERWRITE-LOCAL":
                    MergeButton.Content = "Overwrite Local Version";
                    MergeButton.Visibility = Visibility.Visible;
                    break;
            }
            imgInfo.Source = new BitmapImage(new Uri("pack://application:,,,/OfficeConnectUI;component/Resources/" + lstrImage, UriKind.Absolute));
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
